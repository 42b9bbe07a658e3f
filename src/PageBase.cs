/*
 * Base class for the site's pages. Before the page builds, it picks the page theme from the user
 * stored in session. It checks the user's read right against a per-module rights table in session,
 * and it offers helpers that emit client-side script for alerts, confirmations, new windows and
 * keyboard handling. Pages call PageBegin or PageBeginDisableBackspace early: that refreshes the
 * current URL fields, redirects users without read right and registers one keydown script. The
 * right found for a page is cached in view state, so postbacks skip the table scan. The session
 * keys Userinfo, UserDetail and UserModuleRight are shared with any other code reading that
 * session.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using PELVETRO.Model.Manager;
using System.Data.SqlClient;
using System.Security;

namespace PELVETRO.Common
{
    public class PageBase : System.Web.UI.Page
    {
        public PageBase()
        {
        }
        #region property

        /// <summary>
        /// Trailing slash is stripped so callers can append "/path"; for an application at the site
        /// root ApplicationPath is "/", this yields an empty string, and the login redirect becomes
        /// "/manager/login.aspx".
        /// </summary>
        public string WebRoot
        {
            get
            {
                return Request.ApplicationPath.TrimEnd('/');
            }
        }
        #region private member
        /// <summary>
        /// Matched as a substring of the lower-cased local path in OnPreInit.
        /// </summary>
        private const string LOGIN_PAGE="login.aspx";
        /// <summary>
        /// Sentinel that QueryID returns when the id parameter is missing or not an integer.
        /// </summary>
        private const int INVALID_INT = -1;
        /// <summary>
        /// Per-request paging and sort state; pages are created per request, so these start as 0
        /// and empty strings on every request.
        /// </summary>
        private int m_nNum = 0;
        private string m_strFilter = "";
        private string m_strSort = "";   
        /// <summary>
        /// Filled by ProcessCurrentPageURL; empty until it runs.
        /// </summary>
        private string m_strCurrentPageURL = "";
        private string m_strCurrentPageAbsoluteURL = "";
        private string m_strHistoryPageAbsoluteURL = "";
        private int m_nQueryID = INVALID_INT;
        #endregion
        #region InitializePageBase
        /// <summary>
        /// ASP.NET only accepts a Theme change during PreInit, which is why the user check lives
        /// here; ProcessCurrentPageURL runs first so CurrentPageURL is ready for the login-page
        /// test.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            //设置Theme主题
            ProcessCurrentPageURL();
            // A stored user with a theme gets that theme; any other request, including one whose
            // session has lost Userinfo, is sent to login unless it is the login page itself.
            if (Userinfo != null && Userinfo.THEME != null)
            {
                this.Theme = Userinfo.THEME;
            }
            else
            {
                // IndexOf below 1 treats both "not found" (-1) and a match at position 0 as not
                // the login page; "/manager/login.aspx" matches at 9 and so falls through to the
                // default theme.
                if (CurrentPageURL.IndexOf(LOGIN_PAGE) < 1)
                {
                    Response.Redirect(WebRoot +@"/manager/login.aspx");
                    // Stops further processing of this request after the redirect.
                    Response.End();
                }
                else
                    Theme = "default";
            }
        }
        #endregion


        //系统退出
        public void Logout()
        {
            // Drops the forms ticket, then empties and abandons the session, so the next request
            // has no Userinfo and OnPreInit sends it to login.
            FormsAuthentication.SignOut();
            ClearSession();
            HttpContext.Current.Session.Abandon();
        }
        //系统权限
        public DataSet UserModuleRight
        {
            get
            {
                // Null when the session has no entry, which GetCurrentPageRight treats as no
                // right; the first table is read for ADDRESS and RIGHT columns.
                return (DataSet)System.Web.HttpContext.Current.Session["UserModuleRight"];
            }
            set
            {
                System.Web.HttpContext.Current.Session["UserModuleRight"] = value;
            }
        }
        //用户ID
        public string UserID
        {
            get
            {
                // Read from the request's principal rather than from session, so it does not
                // depend on the Userinfo entry.
                return this.User.Identity.Name;
            }
        }
        //用户信息
        public Userinfo Userinfo
        {
            get
            {
                // The cast yields null when the key is missing and throws InvalidCastException if
                // another type was stored under the same key.
                return (Userinfo)System.Web.HttpContext.Current.Session["Userinfo"];
            }
            set
            {
                System.Web.HttpContext.Current.Session["Userinfo"] = value;
            }
        }
        //用户详细信息
        public PELVETRO.Model.Manager.UserDetail UserDetail
        {
            get
            {
                return (PELVETRO.Model.Manager.UserDetail)System.Web.HttpContext.Current.Session["UserDetail"];
            }
            set
            {
                System.Web.HttpContext.Current.Session["UserDetail"] = value;
            }
        }
        //清除Session
        public void ClearSession()
        {
            // Session.Clear then removes every remaining key, UserDetail included.
            UserModuleRight = null;
            Userinfo = null;
            System.Web.HttpContext.Current.Session.Clear();
        }

        //分页排序
        public int Num
        {
            get { return m_nNum; }
            set { m_nNum = value; }
        }

        public string Filter
        {
            get { return m_strFilter; }
            set { m_strFilter = value; }
        }

        public string Sort
        {
            get { return m_strSort; }
            set { m_strSort = value; }
        }

        //CurrentPageURL
        public string CurrentPageURL
        {
            get{return m_strCurrentPageURL;}
        }
        public string CurrentPageAbsoluteURL
        {
            get { return m_strCurrentPageAbsoluteURL; }
        }
        public string HistoryPageAbsoluteURL
        {
            get { return m_strHistoryPageAbsoluteURL; }
        }

        //QueryID
        public int QueryID
        {
            get
            {
                // Parsed on each read; without an id parameter the field keeps its last value,
                // which starts at -1.
                if (Request.QueryString["id"] != null)
                {
                    // On a non-numeric value such as "abc", TryParse writes 0, so the field is set
                    // back to -1 explicitly.
                    if (!int.TryParse(Request.QueryString["id"], out m_nQueryID))
                        m_nQueryID = INVALID_INT;
                }
                return m_nQueryID;
            }
        }
        //删除提示
        public void InialDeleteButton(Button p_DelButton)
        {
            // Returning the confirm result from onclick cancels the postback when the user picks
            // Cancel.
            p_DelButton.Attributes.Add("onclick", "javascript:return window.confirm('是否删除选中的纪录！');");
        }
        public void InialDeleteButton(Button p_DelButton, string p_strMessage)
        {
            // The message is JavaScript-string-encoded so quotes or line breaks in it cannot end
            // the single-quoted literal.
            p_DelButton.Attributes.Add("onclick", "javascript:return window.confirm('" + HttpUtility.JavaScriptStringEncode(p_strMessage) + "');");
        }

        #endregion

        #region Helper

        /// <summary>
        /// Runs the login and read-right checks, then registers the script that turns Enter into
        /// Tab and blocks Backspace outside text fields.
        /// </summary>
        public void PageBegin()
        {
            PageBegin(false);
        }

        /// <summary>
        /// Same checks, but registers the script that blocks Backspace everywhere, text fields
        /// included.
        /// </summary>
        public void PageBeginDisableBackspace()
        {
            PageBegin(true);
        }

        private void PageBegin(bool p_bDisableBackspace)
        {
            ProcessCurrentPageURL();
            // Without a user name the forms ticket is dropped and the user goes to the manager
            // index page.
            if (UserID == null)
            {
                FormsAuthentication.SignOut();
                Response.Redirect("~/manager/index.aspx");
            }
            else
            {
                // Only a user whose right value contains every READ bit for this page continues;
                // others go to the message page with code 10000.
                if (!CheckRight(ConstData.RIGHT.READ))
                {
                    //验证用户权限
                    Response.Redirect("/msg.aspx?msgcode=10000");
                    Response.End();
                }
            }
            // Both script builders register under the key "KeyDownScript", so whichever runs first
            // on a page wins and the other is ignored.
            if (p_bDisableBackspace)
            {
                RegisterBackspaceDisableScript();
            }
            else
            {
                RegisterKeyDownScript();
            }
        }

        /// <summary>
        /// Goes to /msg.aspx rooted at the site, not under WebRoot, and ends the response.
        /// </summary>
        public void RedirectError(string msgcode)
        {
            Response.Redirect("/msg.aspx?msgcode=" + msgcode);
            Response.End();
        }
        //检验用户权限
        public bool CheckRight(ConstData.RIGHT right)
        {
            // Check viewstate first
            Object objRight = this.ViewState["CurrentPageRight"];
            int nRight = 0;

            // The right is looked up once per page and cached in view state, so later postbacks of
            // that page reuse it even if the session rights change.
            if (objRight == null)
            {
                // Check the database
                nRight = GetCurrentPageRight();
                this.ViewState["CurrentPageRight"] = nRight;
            }
            else
            {
                nRight = int.Parse(objRight.ToString());
            }
            // True only when every bit of the requested right is set: with right 2 and nRight 6, 2
            // & 6 = 2 gives true; with nRight 5, 2 & 5 = 0 gives false.
            return right == (ConstData.RIGHT)((int)right & nRight);
        }

        private int GetCurrentPageRight()
        {
            // No rights data or an empty first table means no right.
            if ((null == UserModuleRight) || (null == UserModuleRight.Tables[0]) || (UserModuleRight.Tables[0].Rows.Count < 1))
            {
                return (int)ConstData.RIGHT.NO_RIGHT;
            }

            // Rows are scanned in order and the first whose lower-cased ADDRESS contains the
            // current local path wins; an ADDRESS of "/Manager/User/List.aspx" matches
            // "/manager/user/list.aspx", and a longer address that merely contains the path
            // matches too.
            foreach (DataRow drow in UserModuleRight.Tables[0].Rows)
            {
                string strADDRESS = drow["ADDRESS"].ToString().ToLower();
                if (strADDRESS.IndexOf(GetCurrentPageURL()) >= 0)
                {
                    // The RIGHT column must hold an integer string, otherwise int.Parse throws.
                    return int.Parse(drow["RIGHT"].ToString());
                }
            }
            return (int)ConstData.RIGHT.NO_RIGHT;
        }


        //系统退出
        public void ExitSystem()
        {
            // Session is cleared only when a user name is present; the forms ticket is not signed
            // out here, unlike Logout.
            if (UserID != null)
            {
                ClearSession();
            }
            // Writes a script that opens index.aspx in a new top window and closes this one, then
            // ends the response so the page itself is not rendered.
            Response.Write(ScriptUtil.GetLogonWindowScript("", "index.aspx"));
            Response.End();
        }

        private string GetCurrentPageURL()
        {
            // Decoded, lower-cased local path without query string; "/Manager/User%20List.aspx"
            // becomes "/manager/user list.aspx". This is the form compared with ADDRESS and
            // LOGIN_PAGE.
            return HttpUtility.UrlDecode(Request.Url.LocalPath).ToLower();
        }

        private string GetCurrentPageAbsoluteURL()
        {
            string strCurPage = HttpUtility.UrlDecode(Request.Url.AbsoluteUri);
            // Removes the 8-character "&history" marker and then a trailing "?", so
            // ".../list.aspx?&history" becomes ".../list.aspx".
            if (strCurPage.EndsWith("&history"))
            {
                strCurPage = strCurPage.Substring(0, strCurPage.Length - 8);
            }

            return strCurPage.TrimEnd('?');
        }

        public void ProcessCurrentPageURL()
        {
            m_strCurrentPageURL = GetCurrentPageURL();
            m_strCurrentPageAbsoluteURL = GetCurrentPageAbsoluteURL();
        }

        private string GetHistoryURL(string p_strURL)
        {
            // Adds the marker GetCurrentPageAbsoluteURL strips: "a.aspx?id=3" becomes
            // "a.aspx?id=3&history", and "a.aspx" becomes "a.aspx?&history".
            if (p_strURL.LastIndexOf('?') >= 0)
            {
                return p_strURL + "&history";
            }
            else
            {
                return p_strURL + "?&history";
            }
        }

        /// <summary>
        /// Builds a document keydown handler that turns Enter (13) into Tab (9) on fields other
        /// than buttons, text areas and password boxes, and cancels Backspace (8) outside text
        /// inputs.
        /// </summary>
        private void RegisterKeyDownScript()
        {
            const string LABEL_NAME_KEYDOWN = "KeyDownScript";
            StringBuilder stbContent = new StringBuilder();
            stbContent.Append("<script language=\"javascript\">");
            stbContent.Append(Environment.NewLine);
            stbContent.AppendFormat("function {0}()", LABEL_NAME_KEYDOWN);
            stbContent.Append(Environment.NewLine);
            stbContent.Append("{");
            stbContent.Append(Environment.NewLine);
            stbContent.Append("if(event.keyCode == 13 && event.srcElement.type!='button'  && event.srcElement.type!='submit' && event.srcElement.type!='reset'  && event.srcElement.type!='textarea' && event.srcElement.type!='password'  )");
            stbContent.Append(Environment.NewLine);
            stbContent.Append("event.keyCode=9;");
            stbContent.Append(Environment.NewLine);
            stbContent.Append("if(event.keyCode == 8 && event.srcElement.type!='textarea' && event.srcElement.type!='text' && event.srcElement.type!='password' )"); //禁止退格键 作用于Firefox、Opera
            stbContent.Append(Environment.NewLine);
            stbContent.Append("{");
            stbContent.Append(Environment.NewLine);
            stbContent.Append("window.event.returnValue = false;");
            stbContent.Append(Environment.NewLine);
            stbContent.Append(Environment.NewLine);
            stbContent.Append("}");
            stbContent.Append(Environment.NewLine);
            stbContent.Append("};");
            stbContent.Append(Environment.NewLine);
            stbContent.AppendFormat("document.onkeydown={0};", LABEL_NAME_KEYDOWN);
            stbContent.Append(Environment.NewLine);
            stbContent.Append("</script>");
            stbContent.Append(Environment.NewLine);

            // Registered once per page; a later call from either builder is ignored.
            if (!ClientScript.IsClientScriptBlockRegistered(LABEL_NAME_KEYDOWN))
                ClientScript.RegisterClientScriptBlock(this.GetType(),
                    LABEL_NAME_KEYDOWN, stbContent.ToString());
        }

        /// <summary>
        /// Unlike RegisterKeyDownScript, this cancels every Backspace, inside text inputs as well,
        /// and leaves Enter alone.
        /// </summary>
        public void RegisterBackspaceDisableScript()
        {
            const string LABEL_NAME_KEYDOWN = "KeyDownScript";
            StringBuilder stbContent = new StringBuilder();
            stbContent.Append("<script language=\"javascript\">");
            stbContent.Append(Environment.NewLine);
            stbContent.AppendFormat("function {0}()", LABEL_NAME_KEYDOWN);
            stbContent.Append(Environment.NewLine);
            stbContent.Append("{");
            stbContent.Append(Environment.NewLine);
            stbContent.Append("if(event.keyCode == 8)"); //禁止退格键 作用于Firefox、Opera
            stbContent.Append(Environment.NewLine);
            stbContent.Append("{");
            stbContent.Append(Environment.NewLine);
            stbContent.Append("window.event.returnValue = false;");
            stbContent.Append(Environment.NewLine);
            stbContent.Append("}");
            stbContent.Append(Environment.NewLine);
            stbContent.Append("};");
            stbContent.Append(Environment.NewLine);
            stbContent.AppendFormat("document.onkeydown={0};", LABEL_NAME_KEYDOWN);
            stbContent.Append(Environment.NewLine);
            stbContent.Append("</script>");
            stbContent.Append(Environment.NewLine);

            // Same key as RegisterKeyDownScript, so only the first of the two registered on a page
            // takes effect.
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(LABEL_NAME_KEYDOWN))
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(),
                    LABEL_NAME_KEYDOWN, stbContent.ToString());
        }

        private string GetDisableKeyString()
        {
            // Disable arrow key navigation, F5 key and space bar
            StringBuilder stbContent = new StringBuilder();
            stbContent.Append("if ((window.event.altKey)&&((window.event.keyCode==37)||(window.event.keyCode==39)))");
            stbContent.Append("event.returnValue=false;");
            stbContent.Append(Environment.NewLine);
            stbContent.Append("if ((event.keyCode==8)||(event.keyCode==116)||(event.ctrlKey && event.keyCode==82))");
            stbContent.Append("{");
            stbContent.Append("event.keyCode=0;");
            stbContent.Append("event.returnValue=false;");
            stbContent.Append("}");
            stbContent.Append(Environment.NewLine);
            stbContent.Append("if ((event.ctrlKey)&&(event.keyCode==78))");
            stbContent.Append("event.returnValue=false;");
            stbContent.Append(Environment.NewLine);
            stbContent.Append("if ((event.shiftKey)&&(event.keyCode==121))");
            stbContent.Append("event.returnValue=false;");
            stbContent.Append(Environment.NewLine);
            stbContent.Append("if (window.event.srcElement.tagName == \"A\" && window.event.shiftKey)");
            stbContent.Append("event.returnValue=false;");
            stbContent.Append(Environment.NewLine);
            stbContent.Append("if ((window.event.altKey)&&(window.event.keyCode==115))");
            stbContent.Append("{");
            stbContent.Append("window.showModelessDialog(\"about:blank\",\"\",\"dialogWidth:1px;dialogheight:1px\");");
            stbContent.Append("return false;");
            stbContent.Append("}");
            stbContent.Append(Environment.NewLine);
            stbContent.Append("if((event.ctrlKey)&&(event.keyCode==65))");
            stbContent.Append("return false;");
            stbContent.Append(Environment.NewLine);
            stbContent.Append("}");
            stbContent.Append(Environment.NewLine);
            return stbContent.ToString();
        }
        #endregion

        #region Javascript
        /// <summary>
        /// 弹出消息框
        /// </summary>
        /// <param name="msg"></param>
        public void ShowMessage(string msg)
        {
            // A startup script runs after the form's elements exist; the key "ShowMessageBox"
            // means only the first message per response is shown and later calls are dropped.
            string script = "<script language='javascript'>alert('" + HttpUtility.JavaScriptStringEncode(msg) + "');</script>";
            if (!ClientScript.IsStartupScriptRegistered("ShowMessageBox"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "ShowMessageBox", script);
            }
        }
        /// <summary>
        /// 弹出消息框,关闭后，重定向
        /// </summary>
        /// <param name="msg">提示信息</param>
        /// <param name="strURLRedirect">要重定向的URL</param>
        public void ShowMessage(string msg, string strURLRedirect)
        {
            // Line breaks become ";" before encoding, so "a\r\nb" alerts "a;b"; replacing "\r\n"
            // first keeps it from becoming two semicolons.
            msg = msg.Replace("\r\n", ";");
            msg = msg.Replace("\n", ";");
            // The redirect URL goes into a single-quoted literal as given, so it must not contain
            // a single quote.
            string script = "<script language='javascript'>alert('" + HttpUtility.JavaScriptStringEncode(msg) + "');location.href='" + strURLRedirect + "';</script>";
            if (!ClientScript.IsStartupScriptRegistered("ShowMessageBox"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "ShowMessageBox", script);
            }
        }
        /// <summary>
        /// 系统给的默认新窗口，800*600
        /// </summary>
        /// <param name="strURL">新窗口的URL</param>
        public void OpenWindow(string strURL)
        {
            // Opens strURL in a new 800 by 600 window at the top-left corner with no toolbar, menu
            // or scroll bars. All three OpenWindow overloads share the key "openModallessWindow",
            // so only one window opens per response.
            string script = "<script language='javascript'>window.open('" + strURL + "','_blank','height=600, width=800, top=0, left=0, toolbar=no, menubar=no, scrollbars=no, resizable=no,location=no, status=no');</script>";
            if (!ClientScript.IsStartupScriptRegistered("openModallessWindow"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "openModallessWindow", script);
            }
        }

        /// <summary>
        /// 打开一个自定义大小的窗口
        /// </summary>
        /// <param name="strURL">定向新窗口的URL</param>
        /// <param name="nWidth">新窗口的宽度</param>
        /// <param name="nHeight">新窗口的高度</param>
        public void OpenWindow(string strURL, int nWidth, int nHeight)
        {
            // Sizes become pixel numbers in the features string; width 640 and height 480 give
            // "height=480, width=640".
            string script = "<script language='javascript'>window.open('" + strURL + "','_blank','height=" + nHeight.ToString() + ", width=" + nWidth.ToString() + ", top=0, left=0, toolbar=no, menubar=no, scrollbars=no, resizable=no,location=no, status=no');</script>";
            if (!ClientScript.IsStartupScriptRegistered("openModallessWindow"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "openModallessWindow", script);
            }
        }
        /// <summary>
        /// 打开一个非模式窗口
        /// </summary>
        /// <param name="strURL"></param>
        /// <param name="nWidth"></param>
        /// <param name="nHeight"></param>
        /// <param name="top"></param>
        /// <param name="left"></param>
        /// <param name="toolbar"></param>
        /// <param name="menubar"></param>
        /// <param name="scrollbars"></param>
        /// <param name="resizable"></param>
        /// <param name="location"></param>
        /// <param name="status"></param>
        public void OpenWindow(string strURL, int nWidth, int nHeight, int top, int left, string toolbar, string menubar, string scrollbars, string resizable, string location, string status)
        {
            // String features are inserted verbatim, so callers pass the yes/no or 1/0 values
            // window.open expects.
            string script = "<script language='javascript'>window.open('" + strURL + "','_blank','height=" + nHeight.ToString() + ", width=" + nWidth.ToString();
                script += ", top=" + top + ", left=" + left + ", toolbar=" + toolbar + ", menubar=" + menubar + ", scrollbars=" + scrollbars + ", resizable=" + resizable + ",location=" + location + ", status=" + status;
            script += "');</script>";

            if (!ClientScript.IsStartupScriptRegistered("openModallessWindow"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "openModallessWindow", script);
            }
        }

        /// <summary>
        /// 以默认大小打开一个模式窗口
        /// </summary>
        /// <param name="strURL">要打开的目标URL</param>

        public void OpenModalWindow(string strURL)
        {
            // Default dialog is 630 by 560 pixels; both overloads share the key "openModalWindow",
            // so only one dialog opens per response.
            string script = "<script language='javascript'>window.showModalDialog('" + strURL + "','','status:no;center:yes;help:no;minimize:no;maximize:no;close:no;dialogWidth:630px; dialogHeight:560px');</script>";
            if (!ClientScript.IsStartupScriptRegistered("openModalWindow"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "openModalWindow", script);
            }
        }

        /// <summary>
        /// 打开一个自定义大小的模式窗口
        /// </summary>
        /// <param name="strURL">要打开的目标URL</param>
        /// <param name="nWidth">窗口的宽度</param>
        /// <param name="nHeight">窗口的高度</param>
        public void OpenModalWindow(string strURL, int nWidth, int nHeight)
        {
            string script = "<script language='javascript'>window.showModalDialog('" + strURL + "','','status:no;center:yes;help:no;minimize:no;maximize:no;close:no;dialogWidth:" + nWidth.ToString() + "px; dialogHeight:" + nHeight.ToString() + "px');</script>";
            if (!ClientScript.IsStartupScriptRegistered("openModalWindow"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "openModalWindow", script);
            }
        }

        #endregion
    }

}
