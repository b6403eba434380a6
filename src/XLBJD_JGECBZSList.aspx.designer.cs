namespace BraraRia.SalesQuote
{
    public partial class XLBJD_JGECBZSList
    {
        protected global::System.Web.UI.WebControls.Table AddTable;

        protected global::BraraRia.N_CONTROL.gtButton btnTZJG;

        protected global::BraraRia.N_CONTROL.gtButton btnRefreshCLHQTZ;

        protected global::System.Web.UI.WebControls.LinkButton lblBJCP;

        protected global::BraraRia.N_CONTROL.gtLabel lblCLCB;

        protected global::BraraRia.N_CONTROL.gtNumTextBox txtCLCB;

        protected global::BraraRia.N_CONTROL.gtLabel lblDW;

        protected global::BraraRia.N_CONTROL.gtGridView grdContentGrid;

        protected global::System.Web.UI.WebControls.HiddenField txtBJCLID;

        protected global::System.Web.UI.WebControls.HiddenField txtBJCLMC;

        protected global::System.Web.UI.WebControls.HiddenField txtWLXX;
    }
}
