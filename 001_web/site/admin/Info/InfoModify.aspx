<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.CMS.admin_Info_InfoModify" %>
<%@ Register TagPrefix="FCKeditorV2" Namespace="FredCK.FCKeditorV2" Assembly="FredCK.FCKeditorV2" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>修改信息</title>
<script type="text/javascript" src="/admin/js/common.js"></script>
</head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
<div id="pLocation" runat="server"></div>
<table width="100%">
<tr><td id="pTitle" runat="server"></td></tr>
</table>
<table width="100%" cellspacing="1" cellpadding="3">
<tr><td align="right">标题：</td><td><asp:TextBox ID="Title" runat="server" Width="400" /><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="Title" Display="Dynamic" ErrorMessage="请输入标题" /></td></tr>
<tr><td align="right">缩略图：</td><td><asp:FileUpload ID="FileUpload1" runat="server" />&nbsp;<asp:Label ID="OldInfoPic" runat="server" /></td></tr>
<tr><td align="right">简介：</td><td><asp:TextBox ID="Intro" runat="server" TextMode="MultiLine" Rows="3" Width="400" /></td></tr>
<tr><td align="right">内容：</td><td><FCKeditorV2:FCKeditor ID="Content" runat="server" /></td></tr>
<tr><td align="right">作者：</td><td><asp:TextBox ID="Author" runat="server" /></td></tr>
<tr><td align="right">来源：</td><td><asp:TextBox ID="CopyFrom" runat="server" /></td></tr>
<tr><td align="right">关键字：</td><td><asp:TextBox ID="Keywords" runat="server" Width="400" /></td></tr>
<tr><td align="right">描述：</td><td><asp:TextBox ID="Description" runat="server" Width="400" /></td></tr>
<tr><td align="right">发布时间：</td><td><asp:TextBox ID="PubTime" runat="server" /></td></tr>
<tr><td align="right">&nbsp;</td><td><asp:Button ID="Button1" runat="server" Text="保 存" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
