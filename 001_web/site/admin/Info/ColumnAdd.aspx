<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.CMS.admin_Info_ColumnAdd" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>添加栏目</title>
<script type="text/javascript" src="/admin/js/common.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="t_header"><strong>添加栏目</strong>&nbsp;&nbsp;<a href="ColumnShow.aspx">返回栏目列表</a></div>
<table width="100%" cellspacing="1" cellpadding="3">
<tr><td align="right">栏目类型：</td><td><asp:DropDownList ID="ColumnType" runat="server"><asp:ListItem Value="2">信息栏目</asp:ListItem><asp:ListItem Value="3">单页栏目</asp:ListItem><asp:ListItem Value="1">频道栏目(无信息)</asp:ListItem></asp:DropDownList></td></tr>
<tr><td align="right">上级栏目：</td><td id="sParentID" runat="server"></td></tr>
<tr><td align="right">栏目名称：</td><td><asp:TextBox ID="ColumnName" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="ColumnName" Display="Dynamic" ErrorMessage="请输入栏目名称" /><asp:Label ID="Label1" runat="server" ForeColor="Red" /></td></tr>
<tr><td align="right">栏目目录：</td><td><asp:TextBox ID="ColumnDir" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="ColumnDir" Display="Dynamic" ErrorMessage="请输入栏目目录" /><asp:Label ID="Label2" runat="server" ForeColor="Red" /></td></tr>
<tr><td align="right">列表模板：</td><td id="sColumnTemplate" runat="server"></td></tr>
<tr><td align="right">内容模板：</td><td id="sInfoTemplate" runat="server"></td></tr>
<tr><td align="right">关键字：</td><td><asp:TextBox ID="Keywords" runat="server" Width="400" /></td></tr>
<tr><td align="right">描述：</td><td><asp:TextBox ID="Description" runat="server" Width="400" /></td></tr>
<tr><td align="right">&nbsp;</td><td><asp:Button ID="Button1" runat="server" Text="保 存" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
