<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.Blog.admin_Diary_CategoryShow" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>日志分类</title>
<script type="text/javascript" src="/admin/js/common.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="t_header"><strong>日志分类</strong>&nbsp;&nbsp;<a href="CategoryAdd.aspx">添加分类</a></div>
<table width="100%">
<tr><td id="show_content" runat="server"></td></tr>
</table>
</form>
</body>
</html>
