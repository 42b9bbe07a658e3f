/*
 * Builds JavaScript snippets as strings for pages to write into responses or attributes: alerts,
 * confirms, redirects of the current or parent window or a named frame, modal dialogs, and a
 * full-screen window that replaces the current one. Message text has CRLF pairs removed and is
 * JavaScript-string-encoded. URLs and frame names are inserted as given.
 */
using System;
using System.Text;

namespace PELVETRO.Common
{
   public  class ScriptUtil
    {
       public ScriptUtil()
       {
       }
       /// <summary>
       /// Removing "\r\n" joins lines with no separator, so "a\r\nb" alerts "ab"; a lone "\n"
       /// survives and is encoded as an escape.
       /// </summary>
       public static string GetAlertScript(string message)
       {
           message = System.Web.HttpUtility.JavaScriptStringEncode(message.Replace("\r\n", ""));
           return "<script>window.alert(\"" + message + "\");</script>";
       }

       public static string GetAlertRedirectScript(string message, string urlPage)
       {
           message = System.Web.HttpUtility.JavaScriptStringEncode(message.Replace("\r\n", ""));
           return "<script>window.alert(\"" + message + "\");location.href = '" + urlPage + "';</script>";
       }
       public static string GetAlertRedirectParentScript(string message, string urlPage)
       {
           message = System.Web.HttpUtility.JavaScriptStringEncode(message.Replace("\r\n", ""));
           return "<script>window.alert(\"" + message + "\");parent.location.href = '" + urlPage + "';</script>";
       }
       public static string GetRedirectScript(string urlPage)
       {
           return "<script>location.href = '" + urlPage + "'</script>";
       }

       public static string GetRedirectScriptInFrame(string urlPage, string p_strFrameName)
       {
           return "<script>" + p_strFrameName + ".location.href = '" + urlPage + "'</script>";
       }
  
       public static string GetRedirectParentScript(string urlPage)
       {
           return "<script>parent.location.href = '" + urlPage + "';</script>";
       }
       /// <summary>
       /// Returns bare statements for an onclick attribute, without script tags; returning the
       /// confirm result lets Cancel stop the click.
       /// </summary>
       public static string GetConfirmAttribute(string message)
       {
           message = System.Web.HttpUtility.JavaScriptStringEncode(message.Replace("\r\n", ""));
           return "return confirm('" + message + "');";
       }
       /// <summary>
       /// The confirm result is discarded, so this only shows the dialog.
       /// </summary>
       public static string GetConfirmScript(string message)
       {
           message = System.Web.HttpUtility.JavaScriptStringEncode(message.Replace("\r\n", ""));
           return "<script>confirm('" + message + "');</script>";
       }

       /// <summary>
       /// Default size 700 by 600 pixels.
       /// </summary>
       public static string GetModalWindowScript(string p_strURL)
       {
           return GetModalWindowScript(p_strURL, 700, 600);
       }

       public static string GetModalWindowScript(string p_strURL, int p_nWidth, int p_nHeight)
       {
           // Returns a statement without script tags that stores the dialog's return value in a
           // script variable named str for following code.
           return string.Format("var str=window.showModalDialog('{0}','','scroll:no;status:no;center:yes;help:no;minimize:no;maximize:no;close:no;dialogWidth:{1}px; dialogHeight:{2}px');",
               p_strURL, p_nWidth, p_nHeight);
       }

       /// <summary>
       /// An empty message skips the alert, since encoding leaves "" empty. The script opens a
       /// blank top-level window, moves it to the corner, sizes it to the screen and loads url into
       /// it. It then clears opener and closes the parent and current windows so only the new one
       /// remains.
       /// </summary>
       public static string GetLogonWindowScript(string message, string url)
       {
           message = System.Web.HttpUtility.JavaScriptStringEncode(message.Replace("\r\n", ""));
           StringBuilder strScript = new StringBuilder();
           strScript.Append("<script language=javascript>");

           if (message != "")
           {
               strScript.Append("window.alert(\"" + message + "\");");
           }
           strScript.Append("newwindow = window.top.open('');");
           strScript.Append("newwindow.moveTo(0,0);");
           strScript.Append("newwindow.resizeTo(screen.width,screen.height);");
           strScript.Append("newwindow.location='" + url + "';");
           strScript.Append("window.opener=null;");
           strScript.Append("parent.close();");
           strScript.Append("window.close();");
           strScript.Append("self.close();");
           strScript.Append("</script>");
           return strScript.ToString();
       }
       /// <summary>
       /// Same pattern as GetLogonWindowScript, but the new window first opens home.htm with scroll
       /// bars and resizing before switching to url, and the parent is not closed.
       /// </summary>
       public static string GetFullWindowScript(string url)
       {
           StringBuilder strScript = new StringBuilder();
           strScript.Append("<script language=javascript>");
           strScript.Append("newwindow = window.open('home.htm','','scrollbars,resizable=yes');");
           strScript.Append("newwindow.moveTo(0,0);");
           strScript.Append("newwindow.resizeTo(screen.width,screen.height);");
           strScript.Append("newwindow.location='" + url + "';");
           strScript.Append("window.opener=null;");
           strScript.Append("window.close();");
           strScript.Append("</script>");
           return strScript.ToString();
       }

    }
}
