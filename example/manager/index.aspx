<%@ Page Language="C#" Inherits="PELVETRO.Common.PageBase" %>
<%@ Import Namespace="PELVETRO.Common" %>
<script runat="server">
    void Page_Load(object sender, EventArgs e)
    {
        PageBegin();
        lblUser.Text = UserID;
        lblRight.Text = "READ " + CheckRight(ConstData.RIGHT.READ) + ", WRITE " + CheckRight(ConstData.RIGHT.WRITE)
            + ", DELETE " + CheckRight(ConstData.RIGHT.DELETE);
        lblID.Text = QueryID.ToString();
        InialDeleteButton(btnDelete);
    }

    void btnLogout_Click(object sender, EventArgs e)
    {
        Logout();
        Response.Redirect("login.aspx");
    }

    void btnUpload_Click(object sender, EventArgs e)
    {
        string[] result = SecureUtil.UploadFile(fuPhoto, ConstData.DEFAULT_USER_PHOTO_DIR,
            new string[] { ".gif", ".jpg", ".png" }, ConstData.DEFAULT_IMAGE);
        lblUpload.Text = Server.HtmlEncode(string.Join("|", result));
    }

    void btnUploadAny_Click(object sender, EventArgs e)
    {
        lblUpload.Text = Server.HtmlEncode(SecureUtil.UploadFile(fuPhoto, ConstData.DEFAULT_USER_PHOTO_DIR));
    }
</script>
<html>
<head runat="server"><title>首页</title></head>
<body>
<form id="form1" runat="server">
    <p>用户: <asp:Label ID="lblUser" runat="server" /></p>
    <p>权限: <asp:Label ID="lblRight" runat="server" /></p>
    <p>ID: <asp:Label ID="lblID" runat="server" /></p>
    <p><asp:Button ID="btnDelete" runat="server" Text="删除" />
       <asp:Button ID="btnLogout" runat="server" Text="退出" OnClick="btnLogout_Click" /></p>
    <p><asp:FileUpload ID="fuPhoto" runat="server" />
       <asp:Button ID="btnUpload" runat="server" Text="上传" OnClick="btnUpload_Click" />
       <asp:Button ID="btnUploadAny" runat="server" Text="上传任意文件" OnClick="btnUploadAny_Click" />
       <asp:Label ID="lblUpload" runat="server" /></p>
</form>
</body>
</html>
