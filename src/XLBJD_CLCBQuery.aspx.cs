/*
 * Code-behind for a quote query options page. Every load hands the master page, options table and
 * a CableQuoteFieldSet to the SingleQueryBase properties before InitPage runs. Only the first
 * request adjusts option visibility.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using BraraRia.N_MODEL;
using BraraRia.N_CONTROL;
using BraraRia.N_MODEL.Page;

namespace BraraRia.SalesQuote
{
    public partial class XLBJD_CLCBQuery : SingleQueryBase
    {
        private CableQuoteFieldSet queryentity = new CableQuoteFieldSet();

        public MasterSingleQuery Master
        {
            get
            {
                // Throws InvalidCastException if the page runs under a master page of another
                // type.
                return (MasterSingleQuery)base.Master;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            this.UMID = 100860174;
            this.UMName = "线缆销售报价单表价 ";
            this.CurMaster = this.Master;
            this.CurQueryTable = this.QueryTalbe;
            this.CurQueryEntity = (TBaseNamedQuery)this.queryentity;
            this.InitPage();//注意这个语句一定要放在页面初始化的第一句，之后的语句才可以正确调用URL中的参数
            if (!IsPostBack)
            {
                InitControl();
            }
        }

        /// <summary>
        /// 根据授权状况初始化控件的可见性
        /// </summary> 
        private void InitControl()
        {
            // Because of Trim, " N " also hides the option, while any other value, including
            // empty, keeps it shown.
            if (this.txtJGBLX.Text.Trim().Equals("N"))
            {
                lblZSJJZC.Visible = false;
                chkZSJJZC.Visible = false;
            }

            //GYBZ
            if (!BraraRia.N_MISPRO.TableCache.DSActiveModule.IsActiveModule(102109001))
            {
                // Hiding the whole row also hides the chkXSGYBZ checkbox it contains.
                this.tbrXSGYBZ.Visible = false;
            }
        }
    }
}
