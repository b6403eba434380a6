<%@ Page Language="C#" %>
<%-- Stands in for the missing framework: the start page. --%>
<html><head><title>SalesQuote</title></head><body><h1>SalesQuote</h1></body></html>
