namespace BraraRia.SalesQuote
{
    public partial class XLBJD_CLCBQuery
    {
        protected global::System.Web.UI.WebControls.Table QueryTalbe;

        protected global::System.Web.UI.WebControls.TableCell TableCell2;

        protected global::BraraRia.N_CONTROL.gtCheckBox chkXSFBJYY;

        protected global::System.Web.UI.WebControls.TableCell TableCell1;

        protected global::BraraRia.N_CONTROL.gtCheckBox chkZSBJZC;

        protected global::System.Web.UI.WebControls.TableCell lblZSJJZC;

        protected global::BraraRia.N_CONTROL.gtCheckBox chkZSJJZC;

        protected global::System.Web.UI.WebControls.TableCell TableCell3;

        protected global::BraraRia.N_CONTROL.gtCheckBox chkBXSCLCB;

        protected global::System.Web.UI.WebControls.TableRow tbrXSGYBZ;

        protected global::System.Web.UI.WebControls.TableCell TableCell4;

        protected global::BraraRia.N_CONTROL.gtCheckBox chkXSGYBZ;

        protected global::BraraRia.N_CONTROL.gtLabel GtLabel3;

        protected global::BraraRia.N_CONTROL.gtTextBox txtJGBLX;
    }
}
