<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.Blog.common_Diary_CommentNum" %>
