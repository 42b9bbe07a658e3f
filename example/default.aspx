<%@ Page Language="C#" Inherits="PELVETRO.Common.PageBaseWeb" %>
<script runat="server">
    void Page_Load(object sender, EventArgs e)
    {
        PageBeginDisableBackspace();
    }
</script>
<html>
<head runat="server"><title>前台</title></head>
<body>
<form id="form1" runat="server">
    <p>欢迎, <%= Server.HtmlEncode(UserID) %></p>
</form>
</body>
</html>
