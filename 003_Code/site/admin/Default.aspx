<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.Blog.admin_Default" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>Mimero Blog 后台登录</title>
</head>
<body>
<form id="form1" runat="server">
<table align="center" style="margin-top:80px;font-size:12px;">
<tr><th colspan="2">Mimero Blog 后台登录</th></tr>
<tr>
<td>登录邮箱：</td>
<td><asp:TextBox ID="Email" runat="server" MaxLength="64" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="Email" Display="Dynamic" ErrorMessage="请输入登录邮箱" />
<asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="Email" Display="Dynamic" ErrorMessage="邮箱格式不正确" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" />
<asp:Label ID="Label1" runat="server" ForeColor="Red" /></td>
</tr>
<tr>
<td>登录密码：</td>
<td><asp:TextBox ID="Password" runat="server" TextMode="Password" MaxLength="32" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="Password" Display="Dynamic" ErrorMessage="请输入登录密码" />
<asp:RegularExpressionValidator ID="RegularExpressionValidator2" runat="server" ControlToValidate="Password" Display="Dynamic" ErrorMessage="密码为6-32位" ValidationExpression="[\s\S]{6,32}" />
<asp:Label ID="Label2" runat="server" ForeColor="Red" /></td>
</tr>
<tr><td>&nbsp;</td><td><asp:CheckBox ID="CheckBox1" runat="server" Text="记住登录邮箱" /></td></tr>
<tr><td>&nbsp;</td><td><asp:Button ID="Button1" runat="server" Text="登 录" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
