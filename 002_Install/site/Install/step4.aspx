<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.Install.Install_step4" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>Mimero Blog 安装向导 - 管理员帐号</title>
</head>
<body>
<form id="form1" runat="server">
<table width="600" align="center" style="margin-top:40px;font-size:12px;">
<tr><th colspan="2">第三步：管理员帐号</th></tr>
<tr><td colspan="2" id="TipID" runat="server">请设置博客的管理员帐号。</td></tr>
<tr><td align="right">登录邮箱：</td><td><asp:TextBox ID="Email" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="Email" Display="Dynamic" ErrorMessage="请输入登录邮箱" /><asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="Email" Display="Dynamic" ErrorMessage="邮箱格式不正确" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" /></td></tr>
<tr><td align="right">密码：</td><td><asp:TextBox ID="Password1" runat="server" TextMode="Password" /><asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="Password1" Display="Dynamic" ErrorMessage="请输入密码" /><asp:RegularExpressionValidator ID="RegularExpressionValidator2" runat="server" ControlToValidate="Password1" Display="Dynamic" ErrorMessage="密码为6-32位" ValidationExpression="[\s\S]{6,32}" /></td></tr>
<tr><td align="right">确认密码：</td><td><asp:TextBox ID="Password2" runat="server" TextMode="Password" /><asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="Password2" Display="Dynamic" ErrorMessage="请再次输入密码" /><asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="Password2" ControlToCompare="Password1" Display="Dynamic" ErrorMessage="两次输入的密码不一致" /></td></tr>
<tr><td>&nbsp;</td><td><asp:CheckBox ID="CheckBox1" runat="server" Checked="true" Text="添加测试数据" /></td></tr>
<tr id="errID" runat="server"><td>&nbsp;</td><td><asp:Button ID="Button1" runat="server" Text="开始安装" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
