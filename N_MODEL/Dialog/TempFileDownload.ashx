<%@ WebHandler Language="C#" Class="BraraRia.N_MODEL.Dialog.TempFileDownload" %>
<%-- Stands in for the missing framework: the download of an export from the temp folder, at the path the module links to (class in stubs/Pages/TempFileDownload.cs). --%>
