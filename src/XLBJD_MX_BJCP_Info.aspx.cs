/*
 * A dialog page that batch-sets either the cable standard or the customer material code on the
 * detail lines of a cable sales quote. Which of the two it sets depends on whether the opening
 * page passed txtPLSZKHWLID in PageParam. Page_Load binds the page to CableQuoteDetailEntity and
 * turns off the master toolbar, and InitControl fills the combos on first load from PageParam and
 * the pricing category. btnOK_Click validates the input and asks a yes/no confirmation across
 * postbacks. It then writes the values into owner-page controls named by PageParam, clicks the
 * owner's refresh button and closes itself.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using BraraRia.N_MISPRO.DBPro;
using BraraRia.N_MISPRO.DBPro.DataAccess;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_CONTROL;
using BraraRia.N_MODEL.Page;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// 表映射类
    /// </summary>
    [TableMap(DB = "DBERP", DbTableName = "XLXSBJDMX", Umid = 100860174, IsWorkFlow = false)]
    public class CableQuoteDetailEntity : EntityManager
    {
        public CableQuoteDetailEntity()
            : base()
        {
        }
    }

    /// <summary>
    /// 实体信息
    /// </summary>
    public class XLBJD_MX_BJCPInfo : SingleCardBase
    {
        protected Table ContentTable;
        protected gtToolButton ConfirmButton;
        protected gtToolButton CancelButton;
        protected gtLabel ScopeLabel;
        protected gtComboBox ScopeComboBox;
        protected HtmlTableRow ScopeRow;
        protected HtmlTableRow StandardRow;
        protected gtLabel StandardLabel;
        protected gtComboBox StandardComboBox;
        protected HtmlTableRow CustomerCodeRow;
        protected gtLabel CustomerCodeLabel;
        protected gtTextBox CustomerCodeTextBox;

        /// <summary>
        /// 母版页
        /// </summary>
        public MasterSingleCard Master
        {
            get
            {
                // Casts the base master to MasterSingleCard, so running this page under any other
                // master throws InvalidCastException.
                return (MasterSingleCard)base.Master;
            }
        }

        //替换实体标志
        private CableQuoteDetailEntity entity = new CableQuoteDetailEntity();
        /// <summary>
        /// 页面初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            //进行业务流程配
            this.UMID = 100860174;  //功能点ID值
            this.UMName = "线缆销售报价单";

            this.CurMaster = Master;
            this.CurEntity = (EntityManager)this.entity;  //加⼊删除,保存,修改,查询,复制时的验证数据来源
           
            // Fixes the dialog size at 420 wide by 180 high.
            PageHeight = 180;
            PageWidth = 420;
            // All nine toolbar buttons are disabled, so the page acts only through its own confirm
            // and cancel handlers.
            Master.EnableAttachBtn = false;
            Master.EnableCancelBtn = false;
            Master.EnableCopyBtn = false;
            Master.EnableDeleteBtn = false;
            Master.EnableEditBtn = false;
            Master.EnableInsertBtn = false;
            Master.EnablePrintBtn = false;
            Master.EnableRefreshBtn = false;
            Master.EnableSaveBtn = false;
           
            // InitPage runs on every request, but the controls are filled only on first load so
            // postbacks keep the user's selections.
            this.InitPage();
            if (!IsPostBack)
            {
                InitControl();
            }
        }

        private void InitControl()
        {
            // The pricing category from BJFLID decides whether standards are shown by description
            // or by type name.
            PricingCategoryInfo bjflxx = XLBJDUtils.GetBJFLXX(PageParam.GetRTrimString("BJFLID"));
            //调价范围
            ScopeComboBox.ClearItems();
            // The scope list is built conditionally. "N" (checked records) is added only when
            // PLSZAll is "N", and "Y" (whole document) only outside customer-code mode. For
            // example, PLSZAll="N" in customer-code mode yields just "N".
            if (PageParam.GetRTrimString("PLSZAll").Equals("N"))
                ScopeComboBox.Items.Add(new ListItem("勾选记录", "N"));
            if (!PageParam.ContainsKey("txtPLSZKHWLID"))
                ScopeComboBox.Items.Add(new ListItem("整单记录", "Y"));
            ScopeComboBox.SelectedIndex = 0;

            string whr = string.Empty;
            // With a non-empty BJDID, standards are limited to ids shorter than 10 characters or
            // ids listed in the requisition details linked to that quote. Single quotes are
            // doubled to keep the SQL literal intact.
            if (PageParam.ContainsKey("BJDID"))
            {
                if (!PageParam.GetRTrimString("BJDID").Equals(""))
                    whr = string.Format(@"and (len(XLBZ_XLBZID) <10 or exists(select 1 from XLXSBJYLZDMX left join XLXSBJYLZD on XLXSBJYLZDMX_SQDH = XLXSBJYLZD_SQDH where XLXSBJYLZD_BJDID ='{0}' and XLXSBJYLZDMX_XLBZID = XLBZ_XLBZID))"
                , PageParam.GetRTrimString("BJDID").Replace("'", "''"));
            }

            // Both queries order by XLBZ_PX then ID and differ only in the Name column:
            // XLBZ_XLBZMS for description, XLBZ_XLBZLXMC otherwise.
            if (bjflxx.IsSeriesDescriptionShown())
                TComboBox.SetComboBox("DBERP", StandardComboBox, @" select XLBZ_XLBZID as ID,XLBZ_XLBZMS as Name from XLBZ where 1=1 " + whr + "  order by XLBZ_PX,ID ", true);
            else
                TComboBox.SetComboBox("DBERP", StandardComboBox, @" select XLBZ_XLBZID as ID,XLBZ_XLBZLXMC as Name from XLBZ where 1=1 " + whr + " order by XLBZ_PX,ID ", true);
           
            //服务从客户物料编码判断
            if (PageParam.ContainsKey("txtPLSZKHWLID"))
            {
                // Customer-code mode swaps the standard row for the customer-code text row.
                StandardRow.Visible = false;
                CustomerCodeRow.Visible = true;

                if (bjflxx.IsSeriesDescriptionShown())
                {
                    StandardLabel.Text = "线缆标准描述"; 
                }
            }
            else
            {
                StandardRow.Visible = true;
                CustomerCodeRow.Visible = false;
            }
        }

        protected void btnOK_Click(object sender, EventArgs e)
        {
            PricingCategoryInfo bjflxx = XLBJDUtils.GetBJFLXX(PageParam.GetRTrimString("BJFLID"));
            // Each check shows a message and returns before any confirmation is registered.
            if (ScopeComboBox.SelectedValue.Trim().Equals(""))
            {
                this.ShowMessage("调价范围--不允许为空！");
                return;
            }

            if (PageParam.ContainsKey("txtPLSZKHWLID"))
            {
                if (CustomerCodeTextBox.Text.Trim().Equals(""))
                {
                    this.ShowMessage("客户物料编码--不允许为空！");
                    return;
                }
                Confirm.Register("IsQD", "将按[" + CustomerCodeTextBox.Text.Trim() + "]批量更新整单/勾选明细客户物料编码，是否继续？");
            }
            else
            {
                if (StandardComboBox.SelectedValue.Trim().Equals(""))
                {
                    if (bjflxx.IsSeriesDescriptionShown())
                        this.ShowMessage("线缆标准描述--不允许为空！");
                    else
                        this.ShowMessage("线缆标准--不允许为空！");
                    return;
                }
                Confirm.Register("IsQD", "将按[" + StandardComboBox.SelectedValue + "|" + StandardComboBox.SelectedItem.Text + "]批量更新整单/勾选明细标准，是否继续？");
            }

            // The confirmation offers Yes/No buttons.
            Confirm.ShowBtnText = TConfirm.cBtnText.YN;
            // IsQD drives a three-step flow. When empty (first click), the dialog asks and posts
            // back. When "N", it clears and waits. Any other value proceeds, and Clear runs only
            // for "Y".
            if (Confirm.GetValue("IsQD").Trim().Equals(""))
            {
                Confirm.Ask("IsQD");//弹出提示框

            }
            else if (Confirm.GetValue("IsQD").Trim().Equals("N"))
            {
                //不确定，等待下一动作；
                Confirm.Clear();
            }
            else
            {
                if (Confirm.GetValue("IsQD").Trim().Equals("Y"))
                {
                    Confirm.Clear();
                }
                // Actions are queued on the owner window. Each value is set before its refresh
                // button is clicked, so the value is in place when the owner handler runs. Execute
                // then emits the queued script, including CloseSelf.
                DialogOperationScript dos = new DialogOperationScript(this); //取明细中的行对象
                // The scope value goes into the owner control whose id arrives as txtPLSZAllCID.
                dos.SetOwnerControlValue(PageParam.GetRTrimString("txtPLSZAllCID"), ScopeComboBox.SelectedValue.Trim());
                if (PageParam.ContainsKey("txtPLSZKHWLID"))
                {
                    dos.SetOwnerControlValue(PageParam.GetRTrimString("txtPLSZKHWLID"), CustomerCodeTextBox.Text.Trim());
                    dos.ClickOwnerButton(PageParam.GetRTrimString("btnRefreshKHWL"));
                }
                else
                {
                    dos.SetOwnerControlValue(PageParam.GetRTrimString("txtPLSZBZID"), StandardComboBox.SelectedValue.Trim());
                    dos.ClickOwnerButton(PageParam.GetRTrimString("btnRefreshPLTZBZ"));
                }

                dos.CloseSelf();  //关闭自己的页面
                dos.Execute();// 执行
            }
        }

        /// <summary>
        /// Cancel closes the dialog without writing anything to the owner page.
        /// </summary>
        protected void btnQX_Click(object sender, EventArgs e)
        {
            this.CloseWindow();
        }
    }
}
