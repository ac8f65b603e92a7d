<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.Blog.admin_ModifyPassword" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>修改密码</title>
<script type="text/javascript" src="/admin/js/common.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="t_header"><strong>修改密码</strong></div>
<table width="100%" cellspacing="1" cellpadding="3">
<tr><td align="right">旧密码：</td><td><asp:TextBox ID="oldPassword" runat="server" TextMode="Password" /><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="oldPassword" Display="Dynamic" ErrorMessage="请输入旧密码" /><asp:RegularExpressionValidator ID="RegularExpressionValidator2" runat="server" ControlToValidate="oldPassword" Display="Dynamic" ErrorMessage="密码为6-32位" ValidationExpression="[\s\S]{6,32}" /><asp:Label ID="Label1" runat="server" ForeColor="Red" /></td></tr>
<tr><td align="right">新密码：</td><td><asp:TextBox ID="Password1" runat="server" TextMode="Password" /><asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="Password1" Display="Dynamic" ErrorMessage="请输入新密码" /><asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="Password1" Display="Dynamic" ErrorMessage="密码为6-32位" ValidationExpression="[\s\S]{6,32}" /></td></tr>
<tr><td align="right">确认密码：</td><td><asp:TextBox ID="Password2" runat="server" TextMode="Password" /><asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="Password2" Display="Dynamic" ErrorMessage="请再次输入新密码" /><asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="Password2" ControlToCompare="Password1" Display="Dynamic" ErrorMessage="两次输入的密码不一致" /></td></tr>
<tr><td align="right">&nbsp;</td><td><asp:Button ID="Button1" runat="server" Text="修 改" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
