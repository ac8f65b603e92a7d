<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.Blog.admin_Diary_TemplateShow" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>模板管理</title>
<script type="text/javascript" src="/admin/js/common.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="t_header"><strong>模板管理</strong>&nbsp;&nbsp;<a href="TemplateAdd.aspx">添加模板</a></div>
<table width="100%">
<tr><td id="show_content" runat="server"></td></tr>
</table>
</form>
</body>
</html>
