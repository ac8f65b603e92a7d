<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.Blog.admin_Diary_PageModify" %>
<%@ Register TagPrefix="FCKeditorV2" Namespace="FredCK.FCKeditorV2" Assembly="FredCK.FCKeditorV2" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>修改单页</title>
<script type="text/javascript" src="/admin/js/common.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div id="pLocation" runat="server">当前位置：单页管理&nbsp;&gt;&gt;&nbsp;修改单页</div>
<table width="100%" cellspacing="1" cellpadding="3">
<tr><td align="right">标题：</td><td><asp:TextBox ID="Title" runat="server" Width="400" /><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="Title" Display="Dynamic" ErrorMessage="请输入标题" /></td></tr>
<tr><td align="right">内容：</td><td><FCKeditorV2:FCKeditor ID="Content" runat="server" /></td></tr>
<tr><td align="right">生成目录：</td><td><asp:TextBox ID="HtmlDir" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="HtmlDir" Display="Dynamic" ErrorMessage="请输入生成目录" /><asp:Label ID="Label2" runat="server" ForeColor="Red" /></td></tr>
<tr><td align="right">生成文件：</td><td><asp:TextBox ID="HtmlFile" runat="server" />(.htm)<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="HtmlFile" Display="Dynamic" ErrorMessage="请输入生成文件" /><asp:Label ID="Label1" runat="server" ForeColor="Red" /></td></tr>
<tr><td align="right">&nbsp;</td><td><asp:Button ID="Button1" runat="server" Text="保 存" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
