<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.Install.Install_step2" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>Mimero Blog 安装向导 - 环境检测</title>
</head>
<body>
<form id="form1" runat="server">
<table width="600" align="center" style="margin-top:40px;font-size:12px;">
<tr><th>第一步：环境检测</th></tr>
<tr><td id="checkID" runat="server"></td></tr>
<tr id="errID" runat="server"><td align="center"><a href="step3.aspx">下一步</a></td></tr>
</table>
</form>
</body>
</html>
