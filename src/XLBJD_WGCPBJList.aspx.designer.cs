namespace BraraRia.SalesQuote
{

    public partial class XLBJD_WGCPBJList
    {
        protected global::System.Web.UI.WebControls.Table CustomButton;

        protected global::BraraRia.N_CONTROL.gtToolButton btnAll;

        protected global::BraraRia.N_CONTROL.gtToolButton btnClear;

        protected global::BraraRia.N_CONTROL.gtToolButton btnDCWGCP;

        protected global::BraraRia.N_CONTROL.gtButton btnRefresh;

        protected global::BraraRia.N_CONTROL.gtGridView grdGrid;

        protected global::System.Web.UI.WebControls.HiddenField txtWGCPYZZList;

        protected global::System.Web.UI.WebControls.HiddenField txtFWGCPYZZList;
    }
}
