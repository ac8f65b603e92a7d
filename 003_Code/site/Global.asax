<%@ Application Inherits="Mimero.Blog.global_asax" %>
