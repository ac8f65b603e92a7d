<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.Blog.admin_Diary_DiaryModify" %>
<%@ Register TagPrefix="FCKeditorV2" Namespace="FredCK.FCKeditorV2" Assembly="FredCK.FCKeditorV2" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>修改日志</title>
<script type="text/javascript" src="/admin/js/common.js"></script>
</head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
<div id="pLocation" runat="server">当前位置：日志管理&nbsp;&gt;&gt;&nbsp;修改日志</div>
<table width="100%" cellspacing="1" cellpadding="3">
<tr><td align="right">分类：</td><td id="sCategoryID" runat="server"></td></tr>
<tr><td align="right">标题：</td><td><asp:TextBox ID="Title" runat="server" Width="400" /><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="Title" Display="Dynamic" ErrorMessage="请输入标题" /></td></tr>
<tr><td align="right">图片：</td><td><asp:FileUpload ID="FileUpload1" runat="server" />&nbsp;<asp:Label ID="OldDiaryPic" runat="server" /></td></tr>
<tr><td align="right">内容：</td><td><FCKeditorV2:FCKeditor ID="Content" runat="server" /></td></tr>
<tr><td align="right">标签：</td><td><asp:TextBox ID="KeyTag" runat="server" Width="400" /></td></tr>
<tr><td align="right">&nbsp;</td><td><asp:Button ID="Button1" runat="server" Text="保 存" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
