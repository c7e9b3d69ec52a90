<%@ Application Language="C#" Inherits="PrePay.Web.Global" %>
