/*
 * Runs end-to-end HTTP tests against the example site served on loopback. SiteFixture copies the
 * library under test into the site's bin folder, picks a free port, starts serve.sh and polls the
 * login page until it answers. Dispose stops the script. SiteTests drives the site through
 * helpers: Get and Body make plain requests, and PostBack replays a page's hidden fields so form
 * posts are accepted. Login and Click build their form posts on top of PostBack.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace PELVETRO.Common.Tests
{
    // 在 127.0.0.1 上用 example/serve.sh 启动示例站点 (nginx + fastcgi-mono-server4), 测试结束后停止
    public class SiteFixture : IDisposable
    {
        /// <summary>
        /// The shell process running serve.sh; Dispose signals it by its id.
        /// </summary>
        private Process m_Process;

        public SiteFixture()
        {
            // Walks up from the test binaries' folder until an ancestor holds example/serve.sh;
            // SiteDir becomes that ancestor's example folder.
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "example", "serve.sh")))
            {
                dir = dir.Parent;
            }
            SiteDir = Path.Combine(dir.FullName, "example");
            Directory.CreateDirectory(Path.Combine(SiteDir, "bin"));
            // Overwrites bin/PELVETRO.Common.dll with the assembly that defines PageBase, so the
            // site runs the library built alongside these tests.
            File.Copy(typeof(PageBase).Assembly.Location, Path.Combine(SiteDir, "bin", "PELVETRO.Common.dll"), true);

            // Binding to port 0 lets the OS choose a free port; the listener is stopped right
            // after reading it so serve.sh can bind that same port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            BaseURL = "http://127.0.0.1:" + port;

            // serve.sh gets the port as its only argument and runs from SiteDir; NOBUILD=1 is
            // handed over through the environment for the script to read.
            ProcessStartInfo info = new ProcessStartInfo("bash", "serve.sh " + port);
            info.WorkingDirectory = SiteDir;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.EnvironmentVariables["NOBUILD"] = "1";
            m_Process = Process.Start(info);
            // Both output streams are redirected and drained asynchronously with empty handlers,
            // so the child cannot stall on a full pipe while its output is discarded.
            m_Process.OutputDataReceived += delegate { };
            m_Process.ErrorDataReceived += delegate { };
            m_Process.BeginOutputReadLine();
            m_Process.BeginErrorReadLine();

            // Polls the login page up to 120 times, one second apart, and only a 200 ends the
            // wait. A refused connection surfaces through .Result as AggregateException and counts
            // as not ready yet.
            for (int i = 0; i < 120; i++)
            {
                try
                {
                    using (HttpClient client = new HttpClient())
                    {
                        if (client.GetAsync(BaseURL + "/manager/login.aspx").Result.StatusCode == HttpStatusCode.OK)
                            return;
                    }
                }
                catch (AggregateException)
                {
                }
                Thread.Sleep(1000);
            }
            // The process is stopped here before throwing, because a constructor that throws
            // leaves no fixture object to dispose later.
            Dispose();
            throw new InvalidOperationException("example site did not start on " + BaseURL);
        }

        public string SiteDir { get; private set; }
        public string BaseURL { get; private set; }

        public void Dispose()
        {
            // Sends SIGTERM through the kill command and waits for kill itself, then gives the
            // script up to 30 seconds to exit; the result of that wait is not checked.
            Process.Start("kill", "-TERM " + m_Process.Id).WaitForExit();
            m_Process.WaitForExit(30000);
        }
    }

    /// <summary>
    /// xUnit builds one SiteFixture for all tests here and a new SiteTests instance per test, so
    /// each test gets its own client and cookies and starts signed out.
    /// </summary>
    public class SiteTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture m_Site;
        private readonly HttpClient m_Client;

        public SiteTests(SiteFixture p_Site)
        {
            m_Site = p_Site;
            HttpClientHandler handler = new HttpClientHandler();
            // Redirects are not followed, so tests can assert the 302 status and the Location
            // header. The cookie container carries the session cookie between the requests of one
            // test.
            handler.AllowAutoRedirect = false;
            handler.CookieContainer = new CookieContainer();
            m_Client = new HttpClient(handler);
        }

        private HttpResponseMessage Get(string p_strPath)
        {
            // Blocks on .Result, so network failures come out as AggregateException.
            return m_Client.GetAsync(m_Site.BaseURL + p_strPath).Result;
        }

        private static string Body(HttpResponseMessage p_Response)
        {
            return p_Response.Content.ReadAsStringAsync().Result;
        }

        // 回发: 带上页面的隐藏字段 (__VIEWSTATE, __EVENTVALIDATION) 和给定的字段
        private HttpResponseMessage PostBack(string p_strPath, Dictionary<string, string> p_Fields, string p_strFileName, byte[] p_FileBytes)
        {
            MultipartFormDataContent content = new MultipartFormDataContent();
            // The pattern only matches hidden inputs written with type, name, id and value in
            // exactly that order; inputs with any other attribute order are not copied.
            foreach (Match m in Regex.Matches(Body(Get(p_strPath)), "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            {
                content.Add(new StringContent(m.Groups[2].Value), m.Groups[1].Value);
            }
            // Caller fields are added after the hidden ones, so a duplicate name is sent twice
            // rather than replaced.
            foreach (KeyValuePair<string, string> field in p_Fields)
            {
                content.Add(new StringContent(field.Value), field.Key);
            }
            if (p_strFileName != null)
            {
                // The file always goes under the field name fuPhoto; p_FileBytes is used only when
                // a file name is given.
                content.Add(new ByteArrayContent(p_FileBytes), "fuPhoto", p_strFileName);
            }
            return m_Client.PostAsync(m_Site.BaseURL + p_strPath, content).Result;
        }

        private HttpResponseMessage Login(string p_strName, string p_strPassword)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            fields["txtName"] = p_strName;
            fields["txtPassword"] = p_strPassword;
            // Including btnLogin in the post marks the login button as the one that submitted the
            // form.
            fields["btnLogin"] = "登录";
            return PostBack("/manager/login.aspx", fields, null, null);
        }

        private HttpResponseMessage Click(string p_strButton, string p_strFileName, byte[] p_FileBytes)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            // The button's name in the post selects which handler runs on index.aspx; file
            // arguments pass through to PostBack unchanged.
            fields[p_strButton] = "x";
            return PostBack("/manager/index.aspx", fields, p_strFileName, p_FileBytes);
        }

        [Fact]
        public void AnonymousManagerPageGoesToLoginWithDefaultTheme()
        {
            // An anonymous request for the manager page must redirect to login, and the login page
            // itself must use the default theme.
            HttpResponseMessage response = Get("/manager/index.aspx");
            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            Assert.Equal("/manager/login.aspx", response.Headers.Location.OriginalString);
            Assert.Contains("App_Themes/default/default.css", Body(Get("/manager/login.aspx")));
        }

        [Fact]
        public void SignedInUserSeesRightsIdAndScripts()
        {
            // A successful login answers with a redirect to index.aspx rather than a page.
            Assert.Equal("/manager/index.aspx", Login("admin", "admin123").Headers.Location.OriginalString);
            string body = Body(Get("/manager/index.aspx?id=42"));
            Assert.Contains("App_Themes/default/default.css", body);
            Assert.Contains("<span id=\"lblUser\">admin</span>", body);
            // These are the rights the page must report for admin: read and delete, but not write.
            Assert.Contains("READ True, WRITE False, DELETE True", body);
            // The query value id=42 must be echoed back in lblID.
            Assert.Contains("<span id=\"lblID\">42</span>", body);
            // The confirm text arrives HTML-encoded in the attribute, with apostrophes written as
            // &#39;.
            Assert.Contains("onclick=\"javascript:return window.confirm(&#39;是否删除选中的纪录！&#39;);\"", body);
            Assert.Contains("document.onkeydown=KeyDownScript;", body);
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            HttpResponseMessage response = Login("admin", "wrong");
            // A refused login stays on the page with status 200 and an alert. The session remains
            // anonymous, so index.aspx still redirects to login.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains("alert('用户名或密码错误');", Body(response));
            Assert.Equal("/manager/login.aspx", Get("/manager/index.aspx").Headers.Location.OriginalString);
        }

        [Fact]
        public void UserWithoutReadGoesToMessagePage()
        {
            Login("guest", "guest123");
            HttpResponseMessage response = Get("/manager/index.aspx");
            // guest signs in but lacks read rights, so index.aspx redirects to the message page
            // with code 10000, and that page uses the WebDefault theme.
            Assert.Equal("/msg.aspx?msgcode=10000", response.Headers.Location.OriginalString);
            string body = Body(Get("/msg.aspx?msgcode=10000"));
            Assert.Contains("App_Themes/WebDefault/WebDefault.css", body);
            Assert.Contains("消息代码: 10000", body);
        }

        [Fact]
        public void LogoutBringsBackLoginRedirect()
        {
            Login("admin", "admin123");
            Assert.Equal(HttpStatusCode.OK, Get("/manager/index.aspx").StatusCode);
            // btnLogout posts back to index.aspx and is answered with a redirect to login. After
            // that, the same cookies no longer count as signed in.
            Assert.Equal("/manager/login.aspx", Click("btnLogout", null, null).Headers.Location.OriginalString);
            Assert.Equal("/manager/login.aspx", Get("/manager/index.aspx").Headers.Location.OriginalString);
        }

        [Fact]
        public void FrontEndPageNeedsUserAndTakesWebDefaultTheme()
        {
            // An anonymous front-end request is sent to the manager index, which in turn redirects
            // to login as the first test shows.
            Assert.Equal("/manager/index.aspx", Get("/default.aspx").Headers.Location.OriginalString);
            Login("admin", "admin123");
            string body = Body(Get("/default.aspx"));
            Assert.Contains("App_Themes/WebDefault/WebDefault.css", body);
            // The front-end page must carry a script that checks keyCode 8, the Backspace key.
            Assert.Contains("if(event.keyCode == 8)", body);
            Assert.Contains("欢迎, admin", body);
        }

        [Fact]
        public void UploadSavesAllowedTypeOnly()
        {
            Login("admin", "admin123");
            // Posts a 2048-byte .gif. The label must read original name, saved name, URL, size and
            // extension separated by bars, and the size must show as 2 for 2048 bytes.
            string body = Body(Click("btnUpload", "photo.gif", new byte[2048]));
            // The backreference \1 requires the URL to end with the same saved name captured in
            // group 1.
            Match m = Regex.Match(body, "<span id=\"lblUpload\">photo\\|([^|]+)\\|/userfiles/image/userphoto/\\1\\|2\\|.gif</span>");
            Assert.True(m.Success, body);
            // The saved file must exist under userfiles/image/userphoto with all 2048 bytes; it is
            // then deleted so the next run starts clean.
            string saved = Path.Combine(m_Site.SiteDir, "userfiles", "image", "userphoto", m.Groups[1].Value);
            Assert.Equal(2048, new FileInfo(saved).Length);
            File.Delete(saved);

            // A .txt file is refused, and each of the label's five fields is empty.
            Assert.Contains("<span id=\"lblUpload\">||||</span>", Body(Click("btnUpload", "notes.txt", new byte[10])));
            // 两参数的形式不保存服务器会执行的文件
            Assert.Contains("<span id=\"lblUpload\"></span>", Body(Click("btnUploadAny", "page.aspx", new byte[10])));
            // Checks the whole upload directory, so an .aspx file left there by any earlier run
            // would also fail this test.
            Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(saved), "*.aspx"));
        }
    }
}
