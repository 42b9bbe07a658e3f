/*
 * Gives web pages shared access to the signed-in user's session data, checks page permissions, and
 * emits client scripts for alerts, windows and key handling. On each request OnPreInit records the
 * current URL and sets the theme; derived pages then call PageBegin or PageBeginDisableBackspace,
 * which redirects when no user is in session and registers one key-handling script. CheckRight
 * finds the current path in the ADDRESS column of the first table in UserModuleRight and caches
 * that row's bitmask in view state. The script helpers register blocks under fixed keys, so each
 * kind of alert or window is emitted at most once per response.
 */
using System;
using System.Text;
using System.Web.Security;
using System.Data;
using System.Web.UI.WebControls;
using PELVETRO.Model.Manager;
using System.Web.UI;

namespace PELVETRO.Common
{
    public class PageBaseWeb : System.Web.UI.Page
    {
        private const string LOGIN_PAGE = "login.aspx";



        /// <summary>
        /// Num, Filter and Sort are plain per-instance values that no logic here reads or writes.
        /// </summary>
        private int m_nNum = 0;
        private string m_strFilter = "";
        private string m_strSort = "";

        /// <summary>
        /// Both URL fields are filled by ProcessCurrentPageURL and stay empty until OnPreInit or
        /// PageBegin runs it.
        /// </summary>
        private string m_strCurrentPageURL = "";
        private string m_strCurrentPageAbsoluteURL = "";
        private string m_strHistoryPageAbsoluteURL = "";
        /// <summary>
        /// -1 is also the value QueryID reports when the id parameter is absent or not an integer.
        /// </summary>
        private int m_nQueryID = -1;

        public PageBaseWeb()
        {
        }

        public string WebRoot
        {
            get 
            {
                // Trimming the trailing slash turns a root application "/" into "" and leaves
                // "/app" as it is, so WebRoot + "/page.aspx" gives a path with a single slash
                // either way.
                return Request.ApplicationPath.TrimEnd('/');
            }
        }

        protected override void OnPreInit(EventArgs e)
        {
            
            base.OnPreInit(e);
            this.ProcessCurrentPageURL();

            // ASP.NET accepts a Theme assignment only at or before PreInit, so the theme has to be
            // set here and not in Load.
            this.Theme = "WebDefault";

            if (this.Userinfo != null && this.Userinfo.THEME != null)
            {
                
                
            }
            else
            {

                if (CurrentPageURL.IndexOf(PageBaseWeb.LOGIN_PAGE) < 1)
                {
                    return;
                }
            }

        }



        public void Logout()
        {
            // The forms ticket is removed first, then the typed entries and finally every other
            // session item, including UserDetail, which ClearSession leaves in place.
            FormsAuthentication.SignOut();
            this.ClearSession();
            this.Session.Clear();
        }

        public DataSet UserModuleRight
        {
            // Null until a caller stores the rights; GetCurrentPageRight treats null as no rights
            // at all.
            get{return (DataSet)this.Session["UserModuleRight"];}
            set{ this.Session["UserModuleRight"] = value;}
        }

        public string UserID
        {
            // Read from the authentication ticket rather than the session, so it can still hold a
            // name after ClearSession.
            get { return User.Identity.Name; }
        }

        public PELVETRO.Model.Manager.Userinfo Userinfo
        {
            // PageBegin treats a null value here as not signed in and redirects.
            get{return (PELVETRO.Model.Manager.Userinfo)this.Session["Userinfo"];}
            set{this.Session["Userinfo"] = value;}
        }

        public PELVETRO.Model.Manager.UserDetail UserDetail
        {
            get { return (PELVETRO.Model.Manager.UserDetail)this.Session["UserDetail"]; }
            set { this.Session["UserDetail"] = value; }
        }

        public void ClearSession()
        {
            // Only these two entries are reset; UserDetail and any other session items stay until
            // Session.Clear.
            this.UserModuleRight = null;
            this.Userinfo = null;
        }

        public int Num
        {
            set { m_nNum = value; }
            get { return m_nNum; }
        }

        public string Filter
        {
            set { m_strFilter = value; }
            get { return m_strFilter; }
        }

        public string Sort
        {
            set { m_strSort = value; }
            get { return m_strSort; }
        }

        public string CurrentPageURL
        {
            get { return m_strCurrentPageURL; }
        }

        public string CurrentPageAbsoluteURL
        {
            get { return m_strCurrentPageAbsoluteURL; }
        }

        public string HistoryPageAbsoluteURL
        {
            get { return m_strHistoryPageAbsoluteURL; }
        }

        public int QueryID
        {
            get
            {
                // The id is re-read on every get; a missing id keeps the previous field value, and
                // a value that fails TryParse (which writes 0) is set back to -1, so "?id=abc"
                // gives -1 and "?id=42" gives 42.
                if (Request.QueryString["id"] != null)
                {
                    if (!int.TryParse(Request.QueryString["id"], out m_nQueryID))
                        m_nQueryID = -1;
                }

                return m_nQueryID;
            }
        }

        public void InialDeleteButton(System.Web.UI.WebControls.Button p_DelButton)
        {
            // The confirm result is returned from onclick, so choosing Cancel stops the click and
            // no postback happens.
            p_DelButton.Attributes.Add("onclick", "javascript:return window.confirm('是否删除选中的纪录！');");
        }

        public void InialDeleteButton(System.Web.UI.WebControls.Button p_DelButton, string p_strMessage)
        {
            // The message is JS-encoded so quotes or backslashes in it cannot end the
            // single-quoted literal early.
            p_DelButton.Attributes.Add("onclick", "javascript:return window.confirm('" + JsEncode(p_strMessage) + "');");
        }

        private static string JsEncode(string p_strValue)
        {
            // JavaScriptStringEncode escapes quotes, backslashes and control characters but adds
            // no surrounding quotes, which is why every caller wraps its result in single quotes.
            return System.Web.HttpUtility.JavaScriptStringEncode(p_strValue);
        }

        /// <summary>
        /// Derived pages call one of these two entry points; the plain one registers the
        /// Enter/Backspace script, the other one only blocks Backspace.
        /// </summary>
        public void PageBegin()
        {
            this.PageBegin(false);
        }

        public void PageBeginDisableBackspace()
        {
            this.PageBegin(true);
        }

        private void PageBegin(bool p_bDisableBackspace)
        {
            // Runs again here so the URL fields are current even if a page calls PageBegin without
            // relying on OnPreInit.
            this.ProcessCurrentPageURL();

            if (this.Userinfo == null)
            {
                FormsAuthentication.SignOut();
                // The one-argument Response.Redirect ends the response, so the script registration
                // below is reached only when a user is in session.
                Response.Redirect("~/manager/index.aspx");
            }

            if (p_bDisableBackspace == true)
            {
                RegisterBackspaceDisableScript();
            }
            else
            {
                RegisterKeyDownScript();
            }
        }

        public void RedirectError(string msgcode)
        {
            // msgcode is appended as given, so it must already be safe to place in a query string.
            Response.Redirect("/msg.aspx?msgcode=" + msgcode);
            this.Response.End();

        }

        public bool CheckRight(ConstData.RIGHT right)
        {

            // The right is looked up once and kept in view state under "CurrentPageRight", so
            // postbacks of the same page skip the session table scan.
            object oRight = this.ViewState["CurrentPageRight"];
            int nRight = 0;
            //null
            if (oRight == null)
            {
                //get the right from db
                nRight = GetCurrentPageRight();
                this.ViewState["CurrentPageRight"] = nRight;
            }
            else
            {
                // View state holds the int boxed, so it is read back through its string form.
                nRight = int.Parse(oRight.ToString());

            }

            // All bits of the requested right must be set: with nRight 5 (READ|UPDATE), UPDATE
            // gives 5&4=4 and passes, WRITE gives 5&2=0 and fails; NO_RIGHT always passes because
            // anything & 0 is 0.
            return (int)right == (nRight & (int)right);

        }

        private int GetCurrentPageRight()
        {
            //page not in db or empty table
            if (this.UserModuleRight == null || this.UserModuleRight.Tables[0] == null || this.UserModuleRight.Tables[0].Rows.Count < 1)
            {
                return (int)ConstData.RIGHT.NO_RIGHT;
            }
            else
            {

                // The first row whose lowercased ADDRESS contains the current lowercased path
                // wins, so a match is by substring, not equality, and row order matters when
                // several addresses contain the same path.
                foreach (DataRow row in this.UserModuleRight.Tables[0].Rows)
                {

                    //if name is equals the current，return with right value 
                    string tmpModule = row["ADDRESS"].ToString().ToLower();

                    if (tmpModule.IndexOf(GetCurrentPageURL()) >= 0)
                    {
                        // The RIGHT column is read as text and parsed, so any non-numeric value
                        // there throws.
                        return int.Parse(row["RIGHT"].ToString());
                    }
                }
                return (int)ConstData.RIGHT.NO_RIGHT;

            }


        }


        public void ExitSystem()
        {
            // Clears the session entries, writes the script that ScriptUtil.GetLogonWindowScript
            // builds for "index.aspx", and ends the response so no page markup follows it.
            if (this.UserID != null) this.ClearSession();
            this.Response.Write(ScriptUtil.GetLogonWindowScript("", "index.aspx"));
            this.Response.End();
        }

        private string GetCurrentPageURL()
        {

            // Decoding and lowercasing the local path lets it compare case-insensitively against
            // the lowercased ADDRESS values and ignores the query string.
            return System.Web.HttpUtility.UrlDecode(Request.Url.LocalPath).ToLower();
        }

        private string GetCurrentPageAbsoluteURL()
        {

            // Undoes GetHistoryURL: "a.aspx?&history" loses its last 8 characters to become
            // "a.aspx?", and TrimEnd then drops the lone '?' to give "a.aspx".
            string url = System.Web.HttpUtility.UrlDecode(Request.Url.AbsoluteUri);
            if (url.EndsWith("&history"))
            {
                url = url.Substring(0, url.Length - 8);
            }

            return url.TrimEnd('?');
        }

        public void ProcessCurrentPageURL()
        {
            // Called from both OnPreInit and PageBegin; it only recomputes both fields from the
            // current request.
            m_strCurrentPageURL = GetCurrentPageURL();
            m_strCurrentPageAbsoluteURL = GetCurrentPageAbsoluteURL();
        }

        private string GetHistoryURL(string p_strURL)
        {
            // "a.aspx" becomes "a.aspx?&history" and "a.aspx?id=3" becomes "a.aspx?id=3&history",
            // both of which GetCurrentPageAbsoluteURL strips back.
            if (p_strURL.LastIndexOf('?') >= 0)
            {
                return p_strURL + "&history";
            }
            else
            {
                return p_strURL + "?&history";
            }
        }

        private void RegisterKeyDownScript()
        {
            // Both key scripts use this same key.
            string funcName = "KeyDownScript";

            StringBuilder browserJSStrBuilder = new StringBuilder();

            browserJSStrBuilder.Append("<script language=\"javascript\">");
            browserJSStrBuilder.Append(Environment.NewLine);
            browserJSStrBuilder.AppendFormat("function {0}()", funcName);
            browserJSStrBuilder.Append(Environment.NewLine);
            browserJSStrBuilder.Append("{");
            browserJSStrBuilder.Append(Environment.NewLine);
            // Enter outside buttons and text areas has its key code rewritten to that of Tab, so
            // the keystroke moves between fields instead of submitting the form.
            browserJSStrBuilder.Append("if(event.keyCode == 13 && event.srcElement.type!='button'  && event.srcElement.type!='submit' && event.srcElement.type!='reset'  && event.srcElement.type!='textarea'  )");
            browserJSStrBuilder.Append(Environment.NewLine);
            browserJSStrBuilder.Append("event.keyCode=9;");
            browserJSStrBuilder.Append(Environment.NewLine);
            // Backspace outside text inputs and text areas has its default cancelled and the
            // browser sent to HistoryPageAbsoluteURL.
            browserJSStrBuilder.Append("if(event.keyCode == 8 && event.srcElement.type!='textarea' && event.srcElement.type!='text')");
            browserJSStrBuilder.Append(Environment.NewLine);
            browserJSStrBuilder.Append("{");
            browserJSStrBuilder.Append(Environment.NewLine);
            browserJSStrBuilder.Append("window.event.returnValue = false;");
            browserJSStrBuilder.Append(Environment.NewLine);
            browserJSStrBuilder.AppendFormat("location.href ='{0}';",HistoryPageAbsoluteURL);
            browserJSStrBuilder.Append(Environment.NewLine);
            browserJSStrBuilder.Append("}");
            browserJSStrBuilder.Append(Environment.NewLine);
            browserJSStrBuilder.Append("};");
            browserJSStrBuilder.Append(Environment.NewLine);
            // Assigning document.onkeydown replaces any handler set there earlier rather than
            // adding to it.
            browserJSStrBuilder.AppendFormat("document.onkeydown={0};",funcName);
            browserJSStrBuilder.Append(Environment.NewLine);
            browserJSStrBuilder.Append("</script>");
            browserJSStrBuilder.Append(Environment.NewLine);

            
            // Both key scripts register under the page's own type and this key, and
            // ClientScriptManager keeps only the first block registered under a type and key, so a
            // page emits at most one of the two.
            if (!ClientScript.IsClientScriptBlockRegistered(funcName)) ClientScript.RegisterClientScriptBlock(this.GetType(), funcName, browserJSStrBuilder.ToString());
        }

        public void RegisterBackspaceDisableScript()
        {
            string funcName = "KeyDownScript";

            StringBuilder browserJSStrBuilder = new StringBuilder();

            browserJSStrBuilder.Append("<script language=\"javascript\">");
            browserJSStrBuilder.Append(Environment.NewLine);
            browserJSStrBuilder.AppendFormat("function {0}()", funcName);
            browserJSStrBuilder.Append(Environment.NewLine);
            browserJSStrBuilder.Append("{");
            browserJSStrBuilder.Append(Environment.NewLine);
            // Unlike the script above, Backspace is cancelled in every element, text boxes
            // included.
            browserJSStrBuilder.Append("if(event.keyCode == 8)");
            browserJSStrBuilder.Append(Environment.NewLine);
            browserJSStrBuilder.Append("{");
            browserJSStrBuilder.Append(Environment.NewLine);
            browserJSStrBuilder.Append("window.event.returnValue = false;");
            browserJSStrBuilder.Append(Environment.NewLine);
            browserJSStrBuilder.Append("}");
            browserJSStrBuilder.Append(Environment.NewLine);
            browserJSStrBuilder.Append("};");
            browserJSStrBuilder.Append(Environment.NewLine);
            browserJSStrBuilder.AppendFormat("document.onkeydown={0};", funcName);
            browserJSStrBuilder.Append(Environment.NewLine);
            browserJSStrBuilder.Append("</script>");
            browserJSStrBuilder.Append(Environment.NewLine);

            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(funcName)) this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), funcName, browserJSStrBuilder.ToString());
        }

        /// <summary>
        /// Builds keydown checks that cancel several key combinations; the text ends with a lone
        /// closing brace, so it is valid script only after an opening function header.
        /// </summary>
        private string GetDisableKeyString()
        {
            StringBuilder strReturn = new StringBuilder();

            strReturn.Append("if ((window.event.altKey)&&((window.event.keyCode==37)||(window.event.keyCode==39)))");
            strReturn.Append("event.returnValue=false;");
            strReturn.Append(Environment.NewLine);
            strReturn.Append("if ((event.keyCode==8)||(event.keyCode==116)||(event.ctrlKey && event.keyCode==82))");
            strReturn.Append("{");
            strReturn.Append("event.keyCode=0;");
            strReturn.Append("event.returnValue=false;");
            strReturn.Append("}");
            strReturn.Append(Environment.NewLine);
            strReturn.Append("if ((event.ctrlKey)&&(event.keyCode==78))");
            strReturn.Append("event.returnValue=false;");
            strReturn.Append(Environment.NewLine);
            strReturn.Append("if ((event.shiftKey)&&(event.keyCode==121))");
            strReturn.Append("event.returnValue=false;");
            strReturn.Append(Environment.NewLine);
            strReturn.Append("if (window.event.srcElement.tagName == \"A\" && window.event.shiftKey)");
            strReturn.Append("event.returnValue=false;");
            strReturn.Append(Environment.NewLine);
            strReturn.Append("if ((window.event.altKey)&&(window.event.keyCode==115))");
            strReturn.Append("{");
            strReturn.Append("window.showModelessDialog(\"about:blank\",\"\",\"dialogWidth:1px;dialogheight:1px\");");
            strReturn.Append("return false;");
            strReturn.Append("}");
            strReturn.Append(Environment.NewLine);
            strReturn.Append("if((event.ctrlKey)&&(event.keyCode==65))");
            strReturn.Append("return false;");
            strReturn.Append(Environment.NewLine);
            strReturn.Append("}");
            strReturn.Append(Environment.NewLine);

            return strReturn.ToString();
        }

        public void ShowMessage(string msg)
        {
            // Both newline forms become ';' so a multi-line message fits in one alert literal.
            msg = msg.Replace("\r\n", ";");
            msg = msg.Replace("\n", ";");
            string script = "<script language='javascript'>alert('" + JsEncode(msg) + "');</script>";
            // Under the key "ShowMessageBox" only the first message of a response is emitted;
            // later calls in the same response are ignored.
            if (!this.ClientScript.IsStartupScriptRegistered("ShowMessageBox"))
            {
                this.ClientScript.RegisterStartupScript(this.GetType(), "ShowMessageBox", script);
            }
        }

        public void ShowMessage(string msg, string strURLRedirect)
        {
            msg = msg.Replace("\r\n", ";");
            msg = msg.Replace("\n", ";");
            // The redirect URL is JS-encoded too, and navigation happens only after the alert is
            // dismissed.
            string script = "<script language='javascript'>alert('" + JsEncode(msg) + "');location.href='" + JsEncode(strURLRedirect) + "';</script>";
            if (!this.ClientScript.IsStartupScriptRegistered("ShowMessageBox"))
            {
                this.ClientScript.RegisterStartupScript(this.GetType(), "ShowMessageBox", script);
            }
        }

        #region 打开js窗口
        public void OpenWindow(string strURL)
        {
            // Opens an 800x600 window at the top-left corner with no toolbars or resizing.
            string script = "<script language='javascript'>window.open('" + JsEncode(strURL) + "','_blank','height=600, width=800, top=0, left=0, toolbar=no, menubar=no, scrollbars=no, resizable=no,location=no, status=no');</script>";
            // All three overloads share the key "openModallessWindow", so only the first window
            // requested in a response opens.
            if (!this.ClientScript.IsStartupScriptRegistered("openModallessWindow"))
            {
                this.ClientScript.RegisterStartupScript(this.GetType(), "openModallessWindow", script);
            }
        }
        public void OpenWindow(string strURL, int nWidth, int nHeight)
        {
            string script = "<script language='javascript'>window.open('" + JsEncode(strURL) + "','_blank','height=" + nHeight.ToString() + ", width=" + nWidth.ToString() + ", top=0, left=0, toolbar=no, menubar=no, scrollbars=no, resizable=no,location=no, status=no');</script>";
            if (!this.ClientScript.IsStartupScriptRegistered("openModallessWindow"))
            {
                this.ClientScript.RegisterStartupScript(this.GetType(), "openModallessWindow", script);
            }
        }
        public void OpenWindow(string strURL, int nWidth, int nHeight, int top, int left, string toolbar, string menubar, string scrollbars, string resizable, string location, string status)
        {
            // top and left are ints inserted as they are, while the string feature values are
            // JS-encoded before joining the feature list.
            string script = "<script language='javascript'>window.open('" + JsEncode(strURL) +
                "','_blank','height=" + nHeight.ToString() + ", width=" + nWidth.ToString() + ", top=" + top + ", left=" + left +
                ", toolbar=" + JsEncode(toolbar) + ", menubar=" + JsEncode(menubar) + ", scrollbars=" + JsEncode(scrollbars) + ", resizable=" + JsEncode(resizable) + ",location=" + JsEncode(location) +
                ", status=" + JsEncode(status) + "');</script>";
            if (!this.ClientScript.IsStartupScriptRegistered("openModallessWindow"))
            {
                this.ClientScript.RegisterStartupScript(this.GetType(), "openModallessWindow", script);
            }
        }

        #endregion 打开js窗口

        #region ModalWindow

        public void OpenModalWindow(string strURL)
        {
            // Defaults to a centred 630x560 dialog without status bar or help.
            string script = "<script language='javascript'>window.showModalDialog('" + JsEncode(strURL) + "','','status:no;center:yes;help:no;minimize:no;maximize:no;close:no;dialogWidth:630px; dialogHeight:560px');</script>";
            // This key differs from the one for non-modal windows, so one window of each kind can
            // be opened in the same response.
            if (!this.ClientScript.IsStartupScriptRegistered("openModalWindow"))
            {
                this.ClientScript.RegisterStartupScript(this.GetType(), "openModalWindow", script);
            }
        }
        public void OpenModalWindow(string strURL, int nWidth, int nHeight)
        {
            string script = "<script language='javascript'>window.showModalDialog('" + JsEncode(strURL) + "','','status:no;center:yes;help:no;minimize:no;maximize:no;close:no;dialogWidth:" + nWidth.ToString() + "px; dialogHeight:" + nHeight.ToString() + "px');</script>";
            if (!this.ClientScript.IsStartupScriptRegistered("openModalWindow"))
            {
                this.ClientScript.RegisterStartupScript(this.GetType(), "openModalWindow", script);
            }
        }
        #endregion ModalWindow




    }
}
