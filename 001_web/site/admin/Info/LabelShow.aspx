<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.CMS.admin_Info_LabelShow" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>标签管理</title>
<script type="text/javascript" src="/admin/js/common.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="t_header"><strong>标签管理</strong>&nbsp;&nbsp;<a href="LabelAdd.aspx">添加标签</a></div>
<table width="100%">
<tr><td id="show_content" runat="server"></td></tr>
<tr><td><asp:Button ID="Button1" runat="server" Text="删除选中标签" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
