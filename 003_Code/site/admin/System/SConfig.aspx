<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.Blog.admin_System_SConfig" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>博客设置</title>
<script type="text/javascript" src="/admin/js/common.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="t_header"><strong>博客设置</strong>&nbsp;&nbsp;<a href="?create=true">重新生成全部静态页面</a></div>
<table width="100%" cellspacing="1" cellpadding="3">
<tr><td align="right">博客名称：</td><td><asp:TextBox ID="BlogName" runat="server" Width="400" /></td></tr>
<tr><td align="right">关键字：</td><td><asp:TextBox ID="Keywords" runat="server" Width="400" /></td></tr>
<tr><td align="right">描述：</td><td><asp:TextBox ID="Description" runat="server" Width="400" /></td></tr>
<tr><td align="right">&nbsp;</td><td><asp:Button ID="Button1" runat="server" Text="保 存" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
