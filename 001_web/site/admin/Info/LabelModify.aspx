<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.CMS.admin_Info_LabelModify" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>修改标签</title>
<script type="text/javascript" src="/admin/js/common.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="t_header"><strong>修改标签</strong>&nbsp;&nbsp;<a href="LabelShow.aspx">返回标签列表</a></div>
<table width="100%" cellspacing="1" cellpadding="3">
<tr><td align="right">标签名称：</td><td><asp:TextBox ID="LabelName" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="LabelName" Display="Dynamic" ErrorMessage="请输入标签名称" /><asp:Label ID="Label1" runat="server" ForeColor="Red" /></td></tr>
<tr><td align="right">标签内容：</td><td><asp:TextBox ID="LabelContent" runat="server" TextMode="MultiLine" Rows="10" Width="98%" /></td></tr>
<tr><td align="right">&nbsp;</td><td><asp:Button ID="Button1" runat="server" Text="保 存" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
