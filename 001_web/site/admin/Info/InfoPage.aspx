<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.CMS.admin_Info_InfoPage" %>
<%@ Register TagPrefix="FCKeditorV2" Namespace="FredCK.FCKeditorV2" Assembly="FredCK.FCKeditorV2" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>单页内容</title>
<script type="text/javascript" src="/admin/js/common.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div id="pLocation" runat="server"></div>
<table width="100%">
<tr><td id="pTitle" runat="server"></td></tr>
</table>
<table width="100%" cellspacing="1" cellpadding="3">
<tr><td align="right">标题：</td><td><asp:TextBox ID="Title" runat="server" Width="400" /><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="Title" Display="Dynamic" ErrorMessage="请输入标题" /><asp:Label ID="InfoID" runat="server" Text="0" Visible="false" /></td></tr>
<tr><td align="right">内容：</td><td><FCKeditorV2:FCKeditor ID="Content" runat="server" /></td></tr>
<tr><td align="right">关键字：</td><td><asp:TextBox ID="Keywords" runat="server" Width="400" /></td></tr>
<tr><td align="right">描述：</td><td><asp:TextBox ID="Description" runat="server" Width="400" /></td></tr>
<tr><td align="right">&nbsp;</td><td><asp:Button ID="Button1" runat="server" Text="保 存" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
