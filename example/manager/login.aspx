<%@ Page Language="C#" Inherits="PELVETRO.Common.PageBase" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="PELVETRO.Common" %>
<%@ Import Namespace="PELVETRO.Model.Manager" %>
<script runat="server">
    // 示例用户: 用户名 -> { CreateDbPassword 生成的密码, index.aspx 上的权限 }
    static readonly string[][] m_Users = new string[][] {
        new string[] { "admin", SecureUtil.CreateDbPassword("admin123"), ((int)(ConstData.RIGHT.READ | ConstData.RIGHT.DELETE)).ToString() },
        new string[] { "guest", SecureUtil.CreateDbPassword("guest123"), ((int)ConstData.RIGHT.WRITE).ToString() }
    };

    void btnLogin_Click(object sender, EventArgs e)
    {
        foreach (string[] user in m_Users)
        {
            if (user[0] == txtName.Text && SecureUtil.ComparePasswords(user[1], txtPassword.Text))
            {
                Userinfo info = new Userinfo();
                info.THEME = "default";
                Userinfo = info;
                DataTable table = new DataTable();
                table.Columns.Add("ADDRESS");
                table.Columns.Add("RIGHT");
                table.Rows.Add("/manager/index.aspx", user[2]);
                DataSet rights = new DataSet();
                rights.Tables.Add(table);
                UserModuleRight = rights;
                FormsAuthentication.SetAuthCookie(user[0], false);
                Response.Redirect("index.aspx");
            }
        }
        ShowMessage("用户名或密码错误");
    }
</script>
<html>
<head runat="server"><title>登录</title></head>
<body>
<form id="form1" runat="server">
    用户名 <asp:TextBox ID="txtName" runat="server" />
    密码 <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
    <asp:Button ID="btnLogin" runat="server" Text="登录" OnClick="btnLogin_Click" />
</form>
</body>
</html>
