<%@ Page Language="C#" Inherits="BraraRia.N_MISPRO.StartPage" %>
<%-- Stands in for the missing framework: the start page. It lists the registered menu entries (AddModuleInfo)
     that are active and that the signed-in user (Web.config appSettings) may open. --%>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>SalesQuote</title></head>
<body>
  <p>User: <%= HttpUtility.HtmlEncode(CurSession.UserId) %> <%= HttpUtility.HtmlEncode(CurSession.UserName) %></p>
  <ul id="menu">
<% foreach (BraraRia.N_MISPRO.ModuleInfo m in MenuEntries()) { %>
    <li><a href="<%= HttpUtility.HtmlAttributeEncode(PageUrl(m)) %>" data-umid="<%= m.Umid %>"><%= HttpUtility.HtmlEncode(m.Name) %></a></li>
<% } %>
  </ul>
<% if (!AnyRegistered) { %>
  <p id="nomodule">No module is registered.</p>
<% } %>
</body>
</html>
