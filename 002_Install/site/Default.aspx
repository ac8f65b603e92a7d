<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.Install._Default" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>Mimero Blog</title>
</head>
<body>
<form id="form1" runat="server">
<a href="/Install/">安装 Mimero Blog</a>
</form>
</body>
</html>
