<%@ Page Language="C#" Inherits="PELVETRO.Common.PageBaseWeb" %>
<html>
<head runat="server"><title>消息</title></head>
<body>
    <p>消息代码: <%= Server.HtmlEncode(Request.QueryString["msgcode"]) %></p>
</body>
</html>
