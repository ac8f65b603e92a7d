<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.CMS.admin_Info_InfoShow" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>信息列表</title>
<script type="text/javascript" src="/admin/js/common.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div id="pLocation" runat="server"></div>
<table width="100%">
<tr><td id="pTitle" runat="server"></td></tr>
<tr><td id="show_content" runat="server"></td></tr>
<tr><td><asp:Button ID="Button1" runat="server" Text="删除选中信息" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
