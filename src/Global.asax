<%@ Application Inherits="PELVOMEX.Services.Global" Language="C#" %>
