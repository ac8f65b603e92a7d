<%@ Page Language="C#" AutoEventWireup="true" Inherits="Mimero.CMS.common_IndexUpdate" %>
