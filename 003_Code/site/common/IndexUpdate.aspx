<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.Blog.common_IndexUpdate" %>
