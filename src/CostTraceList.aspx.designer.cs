namespace BraraRia.SalesQuote
{
    public partial class CostTraceList
    {
        protected global::System.Web.UI.WebControls.Table AddTable;
        protected global::BraraRia.N_CONTROL.gtButton AdjustPriceButton;
        protected global::BraraRia.N_CONTROL.gtButton RefreshPriceButton;
        protected global::System.Web.UI.WebControls.LinkButton ProductCodeLink;
        protected global::BraraRia.N_CONTROL.gtLabel CompositeRateLabel;
        protected global::BraraRia.N_CONTROL.gtLabel PricedProductLabel;
        protected global::BraraRia.N_CONTROL.gtLabel MaterialCostLabel;
        protected global::BraraRia.N_CONTROL.gtNumTextBox MaterialCostBox;
        protected global::BraraRia.N_CONTROL.gtLabel UnitLabel;
        protected global::BraraRia.N_CONTROL.gtGridView grdContentGrid;
        protected global::System.Web.UI.WebControls.HiddenField txtBJCLID;
        protected global::System.Web.UI.WebControls.HiddenField MaterialNameField;
        protected global::System.Web.UI.WebControls.HiddenField MaterialInfoField;

        public new global::BraraRia.N_MODEL.Page.MasterSingleGrid Master
        {
            get
            {
                return (global::BraraRia.N_MODEL.Page.MasterSingleGrid)base.Master;
            }
        }
    }
}
