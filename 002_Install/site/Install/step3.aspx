<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.Install.Install_step3" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>Mimero Blog 安装向导 - 数据库设置</title>
</head>
<body>
<form id="form1" runat="server">
<table width="600" align="center" style="margin-top:40px;font-size:12px;">
<tr><th colspan="2">第二步：数据库设置</th></tr>
<tr><td colspan="2" id="TipID" runat="server">请填写 SQL Server 数据库的连接信息，数据库须已建好或可由此帐号创建。</td></tr>
<tr><td align="right">数据库名称：</td><td><asp:TextBox ID="SqlName" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="SqlName" Display="Dynamic" ErrorMessage="请输入数据库名称" /></td></tr>
<tr><td align="right">数据库帐号：</td><td><asp:TextBox ID="SqlUsername" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="SqlUsername" Display="Dynamic" ErrorMessage="请输入数据库帐号" /></td></tr>
<tr><td align="right">数据库密码：</td><td><asp:TextBox ID="SqlPassword" runat="server" TextMode="Password" /><asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="SqlPassword" Display="Dynamic" ErrorMessage="请输入数据库密码" /></td></tr>
<tr><td align="right">数据库地址：</td><td><asp:TextBox ID="SqlIP" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="SqlIP" Display="Dynamic" ErrorMessage="请输入数据库地址" /></td></tr>
<tr id="errID" runat="server"><td>&nbsp;</td><td><asp:Button ID="Button1" runat="server" Text="下一步" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
