<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.CMS.admin_mainQuit" %>
