<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.Blog.admin_SecurityURL" %>
