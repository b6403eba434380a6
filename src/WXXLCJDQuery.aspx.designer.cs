using System.Web.UI.WebControls;

using BraraRia.N_CONTROL;

namespace BraraRia.SalesQuote
{
    public partial class WXXLCJDQuery
    {
        protected Table QueryTable;
        protected gtLabel GtLabel2;
        protected gtTextBox txtCJBH;
        protected gtLabel GtLabel4;
        protected gtComboBox cbxGH;
        protected gtLabel GtLabel6;
        protected gtComboBox cbxSSQY;
        protected gtLabel GtLabel7;
        protected gtComboBox cbxHY;
        protected gtLabel GtLabel3;
        protected gtDateTimeTextBox datCJRQS;
        protected gtLabel GtLabel1;
        protected gtDateTimeTextBox datCJRQZ;
        protected gtLabel GtLabel5;
        protected gtComboBox cbxZT;
        protected gtLabel GtLabel8;
        protected gtComboBox cbxDRBZ;
    }
}
