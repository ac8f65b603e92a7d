<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.CMS.admin_System_AdminShow" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>后台帐号</title>
<script type="text/javascript" src="/admin/js/common.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="t_header"><strong>后台帐号</strong>&nbsp;&nbsp;<a href="AdminAdd.aspx">添加帐号</a></div>
<table width="100%">
<tr><td id="show_content" runat="server"></td></tr>
</table>
</form>
</body>
</html>
