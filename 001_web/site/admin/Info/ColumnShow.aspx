<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.CMS.admin_Info_ColumnShow" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>网站栏目</title>
<script type="text/javascript" src="/admin/js/common.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="t_header"><strong>网站栏目</strong>&nbsp;&nbsp;<a href="ColumnAdd.aspx">添加栏目</a></div>
<table width="100%">
<tr><td id="show_content" runat="server"></td></tr>
</table>
</form>
</body>
</html>
