<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.CMS.admin_System_SConfig" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>网站设置</title>
<script type="text/javascript" src="/admin/js/common.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="t_header"><strong>网站设置</strong></div>
<table width="100%" cellspacing="1" cellpadding="3">
<tr><td align="right">网站名称：</td><td><asp:TextBox ID="SiteName" runat="server" Width="400" /></td></tr>
<tr><td align="right">关键字：</td><td><asp:TextBox ID="SiteKey" runat="server" Width="400" /></td></tr>
<tr><td align="right">描述：</td><td><asp:TextBox ID="SiteDes" runat="server" Width="400" /></td></tr>
<tr><td align="right">自动生成：</td><td><asp:RadioButton ID="IsAuto1" runat="server" GroupName="IsAuto" Text="是" /><asp:RadioButton ID="IsAuto2" runat="server" GroupName="IsAuto" Text="否" /></td></tr>
<tr><td align="right">文件后缀：</td><td><asp:DropDownList ID="FileSuffix" runat="server"><asp:ListItem>.html</asp:ListItem><asp:ListItem>.htm</asp:ListItem><asp:ListItem>.shtml</asp:ListItem></asp:DropDownList></td></tr>
<tr><td align="right">首页模板：</td><td id="sIndexTemplate" runat="server"></td></tr>
<tr><td align="right">&nbsp;</td><td><asp:Button ID="Button1" runat="server" Text="保 存" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
