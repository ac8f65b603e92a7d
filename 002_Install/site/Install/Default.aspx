<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.Install.Install_Default" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>Mimero Blog 安装向导</title>
</head>
<body>
<div style="width:600px;margin:40px auto;font-size:12px;line-height:22px;">
<h2>欢迎使用 Mimero Blog 安装向导</h2>
<p>安装向导将检查目录权限，连接数据库，创建数据表和管理员帐号。</p>
<p>第一步：环境检测 &gt; 第二步：数据库设置 &gt; 第三步：管理员帐号 &gt; 完成</p>
<p><a href="step2.aspx">开始安装</a></p>
</div>
</body>
</html>
