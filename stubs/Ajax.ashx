<%@ WebHandler Language="C#" Class="BraraRia.N_MISPRO.AjaxHandler" %>
<%-- Stands in for the missing framework: the Ajax handler (class BraraRia.N_MISPRO.AjaxHandler in stubs/App/AjaxHandler.cs).
     Call: GET or POST service=<registered service>&method=<public static method>&args=<JSON array of arguments>;
     answer: the return value as JSON, or an HTTP error status with {"error": "..."}. --%>
