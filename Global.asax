<%@ Application Language="C#" %>
<script runat="server">
    // Application start: the module's Mac class registers its menu entries, pages and Ajax services.
    void Application_Start(object sender, EventArgs e)
    {
        Type mac = Type.GetType("BraraRia.SalesQuote.Mac, BraraRia.SalesQuote");
        if (mac != null) Activator.CreateInstance(mac);
    }
</script>
