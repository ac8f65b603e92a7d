<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.Blog.admin_Diary_CategoryModify" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>修改分类</title>
<script type="text/javascript" src="/admin/js/common.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="t_header"><strong>修改分类</strong>&nbsp;&nbsp;<a href="CategoryShow.aspx">返回分类列表</a></div>
<table width="100%" cellspacing="1" cellpadding="3">
<tr><td align="right">分类名称：</td><td><asp:TextBox ID="CategoryName" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="CategoryName" Display="Dynamic" ErrorMessage="请输入分类名称" /><asp:Label ID="Label1" runat="server" ForeColor="Red" /></td></tr>
<tr><td align="right">分类目录：</td><td><asp:TextBox ID="CategoryDir" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="CategoryDir" Display="Dynamic" ErrorMessage="请输入分类目录" /><asp:Label ID="Label2" runat="server" ForeColor="Red" /></td></tr>
<tr><td align="right">&nbsp;</td><td><asp:Button ID="Button1" runat="server" Text="保 存" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
