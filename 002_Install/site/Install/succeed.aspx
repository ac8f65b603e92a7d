<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.Install.Install_succeed" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>Mimero Blog 安装完成</title>
</head>
<body>
<form id="form1" runat="server">
<table width="600" align="center" style="margin-top:40px;font-size:12px;">
<tr><th>安装完成</th></tr>
<tr id="errID" runat="server"><td>Mimero Blog 已安装完成，安装程序已删除。<a href="/admin/Default.aspx">进入后台</a></td></tr>
</table>
</form>
</body>
</html>
