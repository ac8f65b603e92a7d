<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.Blog.admin_Diary_PageAdd" %>
<%@ Register TagPrefix="FCKeditorV2" Namespace="FredCK.FCKeditorV2" Assembly="FredCK.FCKeditorV2" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>添加单页</title>
<script type="text/javascript" src="/admin/js/common.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="t_header"><strong>添加单页</strong>&nbsp;&nbsp;<a href="PageShow.aspx">返回单页列表</a></div>
<table width="100%" cellspacing="1" cellpadding="3">
<tr><td align="right">标题：</td><td><asp:TextBox ID="Title" runat="server" Width="400" /></td></tr>
<tr><td align="right">内容：</td><td><FCKeditorV2:FCKeditor ID="Content" runat="server" /></td></tr>
<tr><td align="right">生成目录：</td><td><asp:TextBox ID="HtmlDir" runat="server" /></td></tr>
<tr><td align="right">生成文件：</td><td><asp:TextBox ID="HtmlFile" runat="server" />(.htm)<asp:Label ID="Label1" runat="server" ForeColor="Red" /></td></tr>
<tr><td align="right">&nbsp;</td><td><asp:Button ID="Button1" runat="server" Text="添 加" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
