/*
 * Backs a small dialog for adjusting one quote material's price on a quote. The material's rows in
 * XLXSBJCL decide which of three cases applies. Page_Load configures the dialog and, on the first
 * request only, InitControls classifies the material named by BJCLID through XLXSBJCL_JGYBJCLID
 * and fills either the base-plus-derived panel (table2) or the derived panel (table3) from page
 * parameters. The text-changed handlers keep each panel's no-tax and tax-included prices in step
 * using that panel's VAT rate. btnQR_Click repeats the same classification and writes the prices
 * into V_XLXSBJDCLHQ for the current quote, material version and person; in the derived case it
 * also pushes the price to linked materials and their items in V_XLXSBJDWLHQ, then clicks the
 * caller's callback button and closes itself.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MODEL.Page;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// Single-card page whose toolbar is switched off; its work is done by the btnQR and btnQX
    /// buttons and by the text-changed handlers of the price boxes.
    /// </summary>
    public class XLBJD_JGFLDInfo : BraraRia.N_MODEL.Page.SingleCardBase
    {
        protected System.Web.UI.WebControls.Table tbl1;
        protected gtToolButton btnQR;
        protected gtToolButton btnQX;
        /// <summary>
        /// Panel for the 基准+衍生 case (ltype 0). InitControls shows it only in that case, and
        /// btnQR_Click reads its JGL and JC boxes only in that case.
        /// </summary>
        protected HtmlTable table2;
        protected gtLabel GtLabel4;
        /// <summary>
        /// Loaded with every XLXSBJCL material; InitControls preselects the JGYBJCLID of the first
        /// classification row. btnQR_Click does not read it when saving.
        /// </summary>
        protected gtComboBox cbxJGYLID;
        protected gtLabel lblZZSL;
        /// <summary>
        /// VAT rate in percent for table2; the recalculation handlers divide it by 100, so 13 means
        /// a factor of 1.13.
        /// </summary>
        protected gtNumTextBox txtJGLZZSL;
        protected gtLabel lblZZSLTag;
        protected gtLabel GtLabel13;
        /// <summary>
        /// Base no-tax price. It is multiplied by the JGBL1 ratio when txtJGLCLJG is derived, and
        /// it is saved as WSJG1.
        /// </summary>
        protected gtNumTextBox txtJCCLJG;
        protected gtLabel GtLabel14;
        protected gtLabel GtLabel15;
        protected gtNumTextBox txtJCHSJG;
        protected gtLabel GtLabel16;
        protected gtLabel GtLabel12;
        protected gtComboBox cbxJGLID;
        protected gtLabel lblWSJGF;
        /// <summary>
        /// No-tax surcharge typed by the user; its text-changed handler recomputes the other three
        /// table2 prices from it.
        /// </summary>
        protected gtNumTextBox txtJGLWSJGF;
        protected gtLabel lblWSJGFRMB;
        protected gtLabel lblHSJGF;
        protected gtNumTextBox txtJGLHSJGF;
        protected gtLabel lblHSJGFRMB;
        protected gtLabel GtLabel1;
        protected gtNumTextBox txtJGLCLJG;
        protected gtLabel GtLabel2;
        protected gtLabel GtLabel3;
        protected gtNumTextBox txtJGLHSJG;
        protected gtLabel GtLabel5;
        /// <summary>
        /// Panel for the 衍生 case (ltype 1): a VAT rate plus a no-tax/tax-included price pair that
        /// btnQR_Click saves and propagates to linked materials and items.
        /// </summary>
        protected HtmlTable table3;
        protected gtLabel GtLabel7;
        protected gtNumTextBox txtJGYLZZSL;
        protected gtLabel GtLabel8;
        protected gtLabel GtLabel6;
        protected gtNumTextBox txtJGYLCLJG;
        protected gtLabel GtLabel9;
        protected gtLabel GtLabel10;
        protected gtNumTextBox txtJGYLHSJG;
        protected gtLabel GtLabel11;

        /// <summary>
        /// Handed to the base class as CurEntity in Page_Load; nothing else in this page reads or
        /// writes it.
        /// </summary>
        private OrgDepartment entity = new OrgDepartment();

        /// <summary>
        /// Runs on every request, including postbacks. The page identity, toolbar flags and decimal
        /// places are therefore reapplied each time before base.InitPage, and only the filling of
        /// controls is limited to the first request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // UMID and UMName identify this page to the base class and are used exactly as
            // written.
            this.UMID = 100860174;
            this.UMName = "线缆销售报价单";

            this.CurMaster = Master;
            this.CurEntity = (EntityManager)entity;
            PageHeight = 180;
            PageWidth = 420;

            // Every master toolbar button is switched off, so in this page a save happens through
            // btnQR on the page itself.
            Master.EnableAttachBtn = false;
            Master.EnableCancelBtn = false;
            Master.EnableCopyBtn = false;
            Master.EnableDeleteBtn = false;
            Master.EnableEditBtn = false;
            Master.EnableInsertBtn = false;
            Master.EnablePrintBtn = false;
            Master.EnableRefreshBtn = false;
            Master.EnableSaveBtn = false;

            // Every price box gets the precision XLBJDUtils.BJCLPriceDecimal, which is the same
            // precision the recalculation handlers round to, so the boxes show exactly the rounded
            // results.
            this.txtJCCLJG.DecimalPlaces = XLBJDUtils.BJCLPriceDecimal;
            this.txtJCHSJG.DecimalPlaces = XLBJDUtils.BJCLPriceDecimal;
            this.txtJGLWSJGF.DecimalPlaces = XLBJDUtils.BJCLPriceDecimal;
            this.txtJGLHSJGF.DecimalPlaces = XLBJDUtils.BJCLPriceDecimal;
            this.txtJGLCLJG.DecimalPlaces = XLBJDUtils.BJCLPriceDecimal;
            this.txtJGLHSJG.DecimalPlaces = XLBJDUtils.BJCLPriceDecimal;
            this.txtJGYLCLJG.DecimalPlaces = XLBJDUtils.BJCLPriceDecimal;
            this.txtJGYLHSJG.DecimalPlaces = XLBJDUtils.BJCLPriceDecimal;
            // Called after CurMaster, CurEntity and the page size have been assigned, so the base
            // class has those values when it initializes.
            base.InitPage();
            // Filling only on the first request keeps the values the user typed across postbacks;
            // running InitControls again would reset them to the page parameters.
            if (!IsPostBack)
            {
                InitControls();
            }
        }

        /// <summary>
        /// Classifies the material named by the BJCLID parameter and shows the matching panel.
        /// ltype starts at 0, becomes 1 if any returned row has a blank XLXSBJCL_JGYBJCLID, and
        /// becomes 2 when the query returns no rows. With an empty BJCLID the query is skipped and
        /// ltype stays 0.
        /// </summary>
        private void InitControls()
        {   
            int ltype = 0;
            DataSet ldsTable = null;
            string lbjclid = PageParam.GetRTrimString("BJCLID");//材料号
            string ljgbid = PageParam.GetRTrimString("JGBID");//价格本号
            string lbjdid = PageParam.GetRTrimString("BJDID");//报价单号
            string lbjdhqly = PageParam.GetRTrimString("BJDHQLY");//报价单获取来源
            string lbjly = PageParam.GetRTrimString("BJLY");//报价单获取来源
            string lbjflid = PageParam.GetRTrimString("BJFLID");//报价单分类ID
            string lbjrq = PageParam.GetRTrimString("BJRQ");//报价日期
            // All statements go to the database registered as DBERP, and one SqlBuilder is cleared
            // and reused for each of them.
            TDatabase lDatabase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder lSQL = new SqlBuilder(lDatabase);
            if (!lbjclid.Equals(""))
            {
                lSQL.Clear();
                // Returns the material's own row plus every row whose JGYBJCLID points at it,
                // ordered by JGYBJCLID. Example: for material M with a blank JGYBJCLID and two
                // rows pointing at M, three rows come back and the blank one makes ltype 1. If M
                // itself points at another material, no row is blank and ltype stays 0.
                lSQL.Add(" select XLXSBJCL_JGYBJCLID,XLXSBJCL_BJCLID,XLXSBJCL_BJCLMC from XLXSBJCL where (XLXSBJCL_BJCLID = :pBJCLID or XLXSBJCL_JGYBJCLID = :pBJCLID) order by XLXSBJCL_JGYBJCLID ");
                lSQL.ParamByName("pBJCLID").Value = lbjclid;
                ldsTable = lDatabase.OpenDataSet(lSQL);
                if (ldsTable.Tables[0].Rows.Count > 0)
                {
                    for (int j = 0; j < ldsTable.Tables[0].Rows.Count; j++)
                    {
                        // One blank JGYBJCLID is enough; later rows in the loop never set ltype
                        // back to 0.
                        if (ldsTable.Tables[0].Rows[j]["XLXSBJCL_JGYBJCLID"].ToString().Trim().Equals(""))
                        {
                            ltype = 1;
                        }
                    }
                }
                else { ltype = 2; }
            }

            if (0 == ltype)//基准+衍生
            {
                this.table2.Style["display"] = "block";
                this.table3.Style["display"] = "none";
                // StrToFloat turns each trimmed page parameter into a double for the five JGL
                // boxes, and ZZSL becomes the VAT percentage used by the handlers.
                txtJGLZZSL.Value = CMISproConvert.StrToFloat(PageParam.GetRTrimString("ZZSL"));
                txtJGLCLJG.Value = CMISproConvert.StrToFloat(PageParam.GetRTrimString("CLJG"));
                txtJGLHSJG.Value = CMISproConvert.StrToFloat(PageParam.GetRTrimString("HSJG"));
                txtJGLWSJGF.Value = CMISproConvert.StrToFloat(PageParam.GetRTrimString("WSJGF"));
                txtJGLHSJGF.Value = CMISproConvert.StrToFloat(PageParam.GetRTrimString("HSJGF"));

                string ltmp = ldsTable.Tables[0].Rows[0]["XLXSBJCL_JGYBJCLID"].ToString().Trim();
                // Both combos are loaded with the full material list before SelectedValue is set,
                // because the selection needs its item to be present in the list.
                TComboBox.SetComboBox("DBERP", cbxJGYLID, "select XLXSBJCL_BJCLID,XLXSBJCL_BJCLMC from XLXSBJCL where 1=1 order by XLXSBJCL_BJCLID", false);
                TComboBox.SetComboBox("DBERP", cbxJGLID, "select XLXSBJCL_BJCLID,XLXSBJCL_BJCLMC from XLXSBJCL where 1=1 order by XLXSBJCL_BJCLID", false);
                // Rows[0] is the first row in JGYBJCLID order, so the preselected entry is the
                // smallest JGYBJCLID among the returned rows.
                cbxJGYLID.SelectedValue = ldsTable.Tables[0].Rows[0]["XLXSBJCL_JGYBJCLID"].ToString().Trim();
                cbxJGLID.SelectedValue = lbjclid;
                // JCCLJG and JCHSJG are the base prices that the table2 handlers multiply by
                // JGBL1.
                txtJCCLJG.Value = CMISproConvert.StrToFloat(PageParam.GetRTrimString("JCCLJG"));
                txtJCHSJG.Value = CMISproConvert.StrToFloat(PageParam.GetRTrimString("JCHSJG"));
            }
            else if (1 == ltype)//衍生
            {
                // Only table3 is shown. It reads the same ZZSL, CLJG and HSJG parameters as
                // table2, but into its own JGYL boxes.
                this.table2.Style["display"] = "none";
                this.table3.Style["display"] = "block";
                txtJGYLZZSL.Value = CMISproConvert.StrToFloat(PageParam.GetRTrimString("ZZSL"));
                txtJGYLCLJG.Value = CMISproConvert.StrToFloat(PageParam.GetRTrimString("CLJG"));
                txtJGYLHSJG.Value = CMISproConvert.StrToFloat(PageParam.GetRTrimString("HSJG"));
            }
            else//独立
            {
                // For ltype 2 both panels are hidden and nothing is filled; btnQR_Click writes
                // nothing in this case either.
                this.table2.Style["display"] = "none";
                this.table3.Style["display"] = "none";
            }
        }
        #region//按钮事件
        /// <summary>
        /// Saves the edited prices. It rebuilds ltype with the same query and rules as
        /// InitControls, so the branch taken matches the panel the user saw. It then reads the
        /// existing V_XLXSBJDCLHQ row to choose between update and insert. A failed price check
        /// returns before the closing script and leaves the dialog open; an exception is shown as a
        /// message and the closing script still runs.
        /// </summary>
        protected void btnQR_Click(object sender, EventArgs e)
        {
            int ltype = 0;
            DataSet ldsTable = null;
            string lbjclid = PageParam.GetRTrimString("BJCLID");//材料号
            string ljgbid = PageParam.GetRTrimString("JGBID");//价格本号
            string lbjdid = PageParam.GetRTrimString("BJDID");//报价单号
            string lwlvid = PageParam.GetRTrimString("WLVID");//物料版本号
            string lclvid = PageParam.GetRTrimString("CLVID");//材料版本号
            string lbjdhqly = PageParam.GetRTrimString("BJDHQLY");//报价单获取来源
            string lbjly = PageParam.GetRTrimString("BJLY");//报价单获取来源
            string lbjflid = PageParam.GetRTrimString("BJFLID");//报价单分类ID
            string lbjrq = PageParam.GetRTrimString("BJRQ");//报价日期
            string ljgybjclid1 = PageParam.GetRTrimString("JGYBJCLID1");//价格衍生材料编号
            // JGBL1 comes from the page parameters, not from any control, and is written unchanged
            // as the ratio in the ltype 0 case.
            double ljgbl1 = CMISproConvert.StrToFloat(PageParam.GetRTrimString("JGBL1"));//价格衍生比例
            TDatabase lDatabase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder lSQL = new SqlBuilder(lDatabase);

            if (!lbjclid.Equals(""))
            {
                lSQL.Clear();
                lSQL.Add(" select XLXSBJCL_JGYBJCLID,XLXSBJCL_BJCLID,XLXSBJCL_BJCLMC from XLXSBJCL where (XLXSBJCL_BJCLID = :pBJCLID or XLXSBJCL_JGYBJCLID = :pBJCLID) order by XLXSBJCL_JGYBJCLID ");
                lSQL.ParamByName("pBJCLID").Value = lbjclid;
                ldsTable = lDatabase.OpenDataSet(lSQL);
                if (ldsTable.Tables[0].Rows.Count > 0)
                {
                    for (int j = 0; j < ldsTable.Tables[0].Rows.Count; j++)
                    {
                        if (ldsTable.Tables[0].Rows[j]["XLXSBJCL_JGYBJCLID"].ToString().Trim().Equals("")) 
                        { ltype = 1; }
                    }
                }
                else { ltype = 2; }
            }
           
            try
            {
                lSQL.Clear();
                // Looks up the row this save will change. Its presence decides update versus
                // insert in both branches, and the key is quote id, material id, material version
                // CLVID and the session's RYID.
                lSQL.Add(" select V_XLXSBJDCLHQ_WSJG,V_XLXSBJDCLHQ_HSJG from V_XLXSBJDCLHQ where V_XLXSBJDCLHQ_BJCLID = :pBJCLID and V_XLXSBJDCLHQ_BJDID = :pBJDID ");
                lSQL.Add(" and V_XLXSBJDCLHQ_ID = :pCLVID and V_XLXSBJDCLHQ_TZRYID = :pRYID ");
                lSQL.ParamByName("pBJCLID").Value = lbjclid;
                lSQL.ParamByName("pBJDID").Value = lbjdid;
                lSQL.ParamByName("pCLVID").Value = lclvid;
                // Because tSession.RYID is part of the key, each person keeps separate rows for
                // the same quote and material.
                lSQL.ParamByName("pRYID").Value = tSession.RYID;
                DataSet ldsGetData = lDatabase.OpenDataSet(lSQL);

                
                if (0 == ltype)//基准+衍生
                {
                    #region//保存基准材料报价
                    //检查价格合法性
                    if(txtJGLCLJG.Value<0.000)
                    {
                        ShowMessage("无税材料价格不允许小于0！");
                        return;
                    }
                    if (txtJGLHSJG.Value < 0.000)
                    {
                        ShowMessage("含税材料价格不允许小于0！");
                        return;
                    }
                    //1 写入报价单材料获取表
                    if (ldsGetData.Tables[0].Rows.Count > 0)
                    {
                        // Updates the two prices, the two surcharges, the base prices WSJG1/HSJG1
                        // and the ratio JGBL1, plus who changed the row and when. It uses the same
                        // four-part key as the lookup.
                        lSQL.Clear();
                        lSQL.Add(" update V_XLXSBJDCLHQ ");
                        lSQL.Add(" set V_XLXSBJDCLHQ_WSJG = :XLXSBJDCLHQ_WSJG,V_XLXSBJDCLHQ_HSJG=:XLXSBJDCLHQ_HSJG,V_XLXSBJDCLHQ_WSJGF= :XLXSBJDCLHQ_WSJGF, V_XLXSBJDCLHQ_HSJGF=:XLXSBJDCLHQ_HSJGF, ");
                        lSQL.Add(" V_XLXSBJDCLHQ_WSJG1=:V_XLXSBJDCLHQ_WSJG1,V_XLXSBJDCLHQ_HSJG1=:V_XLXSBJDCLHQ_HSJG1,V_XLXSBJDCLHQ_JGBL1=:V_XLXSBJDCLHQ_JGBL1, ");
                        lSQL.Add(" V_XLXSBJDCLHQ_WHRID = :XLXSBJDCLHQ_WHRID, V_XLXSBJDCLHQ_WHR = :XLXSBJDCLHQ_WHR, V_XLXSBJDCLHQ_WHSJ = :XLXSBJDCLHQ_WHSJ");
                        lSQL.Add("  where V_XLXSBJDCLHQ_BJDID =:pBJDID and V_XLXSBJDCLHQ_BJCLID = :pBJCLID and V_XLXSBJDCLHQ_ID = :pCLVID and V_XLXSBJDCLHQ_TZRYID = :pRYID ");
                        lSQL.ParamByName("XLXSBJDCLHQ_WSJG").Value = txtJGLCLJG.Value;
                        lSQL.ParamByName("XLXSBJDCLHQ_HSJG").Value = txtJGLHSJG.Value;
                        lSQL.ParamByName("XLXSBJDCLHQ_WSJGF").Value = txtJGLWSJGF.Value;
                        lSQL.ParamByName("XLXSBJDCLHQ_HSJGF").Value = txtJGLHSJGF.Value;
                        // txtJCCLJG and txtJCHSJG go to WSJG1/HSJG1, the base columns that the
                        // WSJG = WSJG1 × JGBL1 + WSJGF formula in the 衍生 branch uses.
                        lSQL.ParamByName("V_XLXSBJDCLHQ_WSJG1").Value = txtJCCLJG.Value;
                        lSQL.ParamByName("V_XLXSBJDCLHQ_HSJG1").Value = txtJCHSJG.Value;
                        lSQL.ParamByName("V_XLXSBJDCLHQ_JGBL1").Value = ljgbl1;
                        lSQL.ParamByName("XLXSBJDCLHQ_WHR").Value = tSession.UserName;
                        lSQL.ParamByName("XLXSBJDCLHQ_WHRID").Value = tSession.UserId;
                        lSQL.ParamByName("XLXSBJDCLHQ_WHSJ").Value = System.DateTime.Now.ToString();
                        lSQL.ParamByName("pBJCLID").Value = lbjclid;
                        lSQL.ParamByName("pBJDID").Value = lbjdid;
                        lSQL.ParamByName("pCLVID").Value = lclvid;
                        lSQL.ParamByName("pRYID").Value = tSession.RYID;
                        lDatabase.ExecSQL(lSQL);
                    }
                    else
                    {
                        // A new row also records JGYBJCLID1 from the page parameter and the person
                        // id, number and name. TIMESTAMP comes from MISproUtils.GetServerTime,
                        // while WHSJ uses DateTime.Now.
                        lSQL.Clear();
                        lSQL.Add(" insert into V_XLXSBJDCLHQ(  ");
                        lSQL.Add("  V_XLXSBJDCLHQ_BJCLID,V_XLXSBJDCLHQ_BJDID, V_XLXSBJDCLHQ_WSJG,V_XLXSBJDCLHQ_HSJG, V_XLXSBJDCLHQ_WSJGF,V_XLXSBJDCLHQ_HSJGF, ");
                        lSQL.Add("  V_XLXSBJDCLHQ_JGYBJCLID1,V_XLXSBJDCLHQ_WSJG1,V_XLXSBJDCLHQ_HSJG1,V_XLXSBJDCLHQ_JGBL1, ");
                        lSQL.Add("  V_XLXSBJDCLHQ_ID,V_XLXSBJDCLHQ_TZRYID,V_XLXSBJDCLHQ_TZRYGH,V_XLXSBJDCLHQ_TZRYMC,V_XLXSBJDCLHQ_TIMESTAMP,V_XLXSBJDCLHQ_WHRID, V_XLXSBJDCLHQ_WHR, V_XLXSBJDCLHQ_WHSJ  )");
                        lSQL.Add(" values(");
                        lSQL.Add("  :XLXSBJDCLHQ_BJCLID, :XLXSBJDCLHQ_BJDID, :XLXSBJDCLHQ_WSJG,:XLXSBJDCLHQ_HSJG, :XLXSBJDCLHQ_WSJGF, :XLXSBJDCLHQ_HSJGF,");
                        lSQL.Add("  :V_XLXSBJDCLHQ_JGYBJCLID1,:V_XLXSBJDCLHQ_WSJG1,:V_XLXSBJDCLHQ_HSJG1,:V_XLXSBJDCLHQ_JGBL1, ");
                        lSQL.Add("  :pCLVID,:pRYID,:pRYGH,:pRYMC,:pTIMESTAMP, :XLXSBJDCLHQ_WHRID, :XLXSBJDCLHQ_WHR, :XLXSBJDCLHQ_WHSJ )");
                        lSQL.ParamByName("XLXSBJDCLHQ_BJCLID").Value = lbjclid;
                        lSQL.ParamByName("XLXSBJDCLHQ_BJDID").Value = lbjdid;
                        lSQL.ParamByName("pCLVID").Value = lclvid;
                        lSQL.ParamByName("pRYID").Value = tSession.RYID;
                        // pRYGH and pRYMC receive the session UserId and UserName, the same values
                        // that are written to WHRID and WHR.
                        lSQL.ParamByName("pRYGH").Value = tSession.UserId;
                        lSQL.ParamByName("pRYMC").Value = tSession.UserName;
                        lSQL.ParamByName("pTIMESTAMP").Value = MISproUtils.GetServerTime();
                        lSQL.ParamByName("XLXSBJDCLHQ_WSJG").Value = txtJGLCLJG.Value;
                        lSQL.ParamByName("XLXSBJDCLHQ_HSJG").Value = txtJGLHSJG.Value;
                        lSQL.ParamByName("XLXSBJDCLHQ_WSJGF").Value = txtJGLWSJGF.Value;
                        lSQL.ParamByName("XLXSBJDCLHQ_HSJGF").Value = txtJGLHSJGF.Value;
                        lSQL.ParamByName("V_XLXSBJDCLHQ_JGYBJCLID1").Value = ljgybjclid1;
                        lSQL.ParamByName("V_XLXSBJDCLHQ_WSJG1").Value = txtJCCLJG.Value;
                        lSQL.ParamByName("V_XLXSBJDCLHQ_HSJG1").Value = txtJCHSJG.Value;
                        lSQL.ParamByName("V_XLXSBJDCLHQ_JGBL1").Value = ljgbl1;
                        lSQL.ParamByName("XLXSBJDCLHQ_WHR").Value = tSession.UserName;
                        lSQL.ParamByName("XLXSBJDCLHQ_WHRID").Value = tSession.UserId;
                        lSQL.ParamByName("XLXSBJDCLHQ_WHSJ").Value = System.DateTime.Now;
                        lDatabase.ExecSQL(lSQL);
                    }
                    #endregion
                }
                else if (1 == ltype)   //衍生
                {
                    #region//保存衍生材料报价
                    //检查价格合法性
                    if (txtJGYLCLJG.Value < 0.000)
                    {
                        ShowMessage("无税材料价格不允许小于0！");
                        return;
                    }
                    if (txtJGYLHSJG.Value < 0.000)
                    {
                        ShowMessage("含税材料价格不允许小于0！");
                        return;
                    }
                    //1 写入报价单材料获取表
                    if (ldsGetData.Tables[0].Rows.Count > 0)
                    {
                        // For ltype 1 only the two prices and the change stamp are written; the
                        // surcharges, base prices and ratio of the existing row keep their stored
                        // values.
                        lSQL.Clear();
                        lSQL.Add(" update V_XLXSBJDCLHQ ");
                        lSQL.Add(" set V_XLXSBJDCLHQ_WSJG = :XLXSBJDCLHQ_WSJG,V_XLXSBJDCLHQ_HSJG=:XLXSBJDCLHQ_HSJG, ");
                        lSQL.Add(" V_XLXSBJDCLHQ_WHRID = :XLXSBJDCLHQ_WHRID, V_XLXSBJDCLHQ_WHR = :XLXSBJDCLHQ_WHR, V_XLXSBJDCLHQ_WHSJ = :XLXSBJDCLHQ_WHSJ");
                        lSQL.Add("  where V_XLXSBJDCLHQ_BJDID =:pBJDID and V_XLXSBJDCLHQ_BJCLID = :pBJCLID and V_XLXSBJDCLHQ_ID = :pCLVID and V_XLXSBJDCLHQ_TZRYID = :pRYID ");
                        lSQL.ParamByName("XLXSBJDCLHQ_WSJG").Value = txtJGYLCLJG.Value;
                        lSQL.ParamByName("XLXSBJDCLHQ_HSJG").Value = txtJGYLHSJG.Value;
                        lSQL.ParamByName("XLXSBJDCLHQ_WHR").Value = tSession.UserName;
                        lSQL.ParamByName("XLXSBJDCLHQ_WHRID").Value = tSession.UserId;
                        lSQL.ParamByName("XLXSBJDCLHQ_WHSJ").Value = System.DateTime.Now;
                        lSQL.ParamByName("pBJCLID").Value = lbjclid;
                        lSQL.ParamByName("pBJDID").Value = lbjdid;
                        lSQL.ParamByName("pCLVID").Value = lclvid;
                        lSQL.ParamByName("pRYID").Value = tSession.RYID;
                        lDatabase.ExecSQL(lSQL);
                    }
                    else
                    {
                        // A new ltype 1 row carries only the two prices and the person and time
                        // fields; this insert sets no surcharge, base price or ratio.
                        lSQL.Clear();
                        lSQL.Add(" insert into V_XLXSBJDCLHQ(  ");
                        lSQL.Add("  V_XLXSBJDCLHQ_BJCLID,V_XLXSBJDCLHQ_BJDID, V_XLXSBJDCLHQ_WSJG,V_XLXSBJDCLHQ_HSJG, ");
                        lSQL.Add("  V_XLXSBJDCLHQ_ID,V_XLXSBJDCLHQ_TZRYID,V_XLXSBJDCLHQ_TZRYGH,V_XLXSBJDCLHQ_TZRYMC,V_XLXSBJDCLHQ_TIMESTAMP,V_XLXSBJDCLHQ_WHRID, V_XLXSBJDCLHQ_WHR, V_XLXSBJDCLHQ_WHSJ  )");
                        lSQL.Add(" values(");
                        lSQL.Add("  :XLXSBJDCLHQ_BJCLID, :XLXSBJDCLHQ_BJDID, :XLXSBJDCLHQ_WSJG,:XLXSBJDCLHQ_HSJG,");
                        lSQL.Add("  :pCLVID,:pRYID,:pRYGH,:pRYMC,:pTIMESTAMP, :XLXSBJDCLHQ_WHRID, :XLXSBJDCLHQ_WHR, :XLXSBJDCLHQ_WHSJ )");
                        lSQL.ParamByName("XLXSBJDCLHQ_BJCLID").Value = lbjclid;
                        lSQL.ParamByName("XLXSBJDCLHQ_BJDID").Value = lbjdid;
                        lSQL.ParamByName("pCLVID").Value = lclvid;
                        lSQL.ParamByName("pRYID").Value = tSession.RYID;
                        lSQL.ParamByName("pRYGH").Value = tSession.UserId;
                        lSQL.ParamByName("pRYMC").Value = tSession.UserName;
                        lSQL.ParamByName("pTIMESTAMP").Value = MISproUtils.GetServerTime();
                        lSQL.ParamByName("XLXSBJDCLHQ_WSJG").Value = txtJGYLCLJG.Value;
                        lSQL.ParamByName("XLXSBJDCLHQ_HSJG").Value = txtJGYLHSJG.Value;
                        lSQL.ParamByName("XLXSBJDCLHQ_WHR").Value = tSession.UserName;
                        lSQL.ParamByName("XLXSBJDCLHQ_WHRID").Value = tSession.UserId;
                        lSQL.ParamByName("XLXSBJDCLHQ_WHSJ").Value = System.DateTime.Now;
                        lDatabase.ExecSQL(lSQL);
                    }

                    // lSameBJCLMC and lSameWLMC gather names for the final message, joined by 、.
                    // lbjclid1 is the linked material being processed, and lWSJGF/lHSJGF are its
                    // surcharges, reset on each row so one row's values never carry into the next.
                    string lSameBJCLMC = "";
                    string lSameWLMC = "";
                    string lbjclid1 = "";
                    double lWSJGF = 0.0;
                    double lHSJGF = 0.0;
                    if (ldsTable.Tables[0].Rows.Count > 0)
                    {
                        // Walks the classification rows again. In this branch the rows with a
                        // non-blank JGYBJCLID are the materials linked to this one, and each of
                        // them receives the entered prices as its base prices.
                        for (int i = 0; i < ldsTable.Tables[0].Rows.Count; i++)
                        {
                            lWSJGF = 0.0;
                            lHSJGF = 0.0;
                            lbjclid1 = ldsTable.Tables[0].Rows[i]["XLXSBJCL_BJCLID"].ToString().Trim();
                            if (!ldsTable.Tables[0].Rows[i]["XLXSBJCL_JGYBJCLID"].ToString().Trim().Equals(""))
                            {
                                // The name is appended once per matching row, so a name shared by
                                // two rows appears twice in the message.
                                lSameBJCLMC = lSameBJCLMC + ldsTable.Tables[0].Rows[i]["XLXSBJCL_BJCLMC"].ToString().Trim() + "、";
                                lSQL.Clear();
                                // Checks whether the linked material already has a row for this
                                // quote, material version and person.
                                lSQL.Add("select 1 from V_XLXSBJDCLHQ where V_XLXSBJDCLHQ_BJDID =:pBJDID  and V_XLXSBJDCLHQ_BJCLID = :pBJCLID    ");
                                lSQL.Add(" and V_XLXSBJDCLHQ_ID = :pCLVID and V_XLXSBJDCLHQ_TZRYID = :pRYID ");
                                lSQL.ParamByName("pBJDID").Value = lbjdid;
                                lSQL.ParamByName("pCLVID").Value = lclvid;
                                lSQL.ParamByName("pRYID").Value = tSession.RYID;
                                lSQL.ParamByName("pBJCLID").Value = lbjclid1;
                                DataSet ldsData = lDatabase.OpenDataSet(lSQL);
                                if (ldsData.Tables[0].Rows.Count > 0)
                                {
                                    #region//更新
                                    // Only WSJG1/HSJG1 change here: the entered prices become the
                                    // linked material's base prices, and its own WSJG/HSJG are
                                    // rebuilt from them further down.
                                    lSQL.Clear();
                                    lSQL.Add(" update V_XLXSBJDCLHQ ");
                                    lSQL.Add(" set V_XLXSBJDCLHQ_WSJG1 = :XLXSBJDCLHQ_WSJG,V_XLXSBJDCLHQ_HSJG1=:XLXSBJDCLHQ_HSJG, ");
                                    lSQL.Add("   V_XLXSBJDCLHQ_WHRID = :XLXSBJDCLHQ_WHRID, V_XLXSBJDCLHQ_WHR = :XLXSBJDCLHQ_WHR, V_XLXSBJDCLHQ_WHSJ = :XLXSBJDCLHQ_WHSJ");
                                    lSQL.Add("  where V_XLXSBJDCLHQ_BJDID =:pBJDID and V_XLXSBJDCLHQ_ID = :pCLVID and V_XLXSBJDCLHQ_TZRYID = :pRYID and V_XLXSBJDCLHQ_BJCLID = :pBJCLID ");
                                    lSQL.ParamByName("XLXSBJDCLHQ_WSJG").Value = txtJGYLCLJG.Value;
                                    lSQL.ParamByName("XLXSBJDCLHQ_HSJG").Value = txtJGYLHSJG.Value;
                                    lSQL.ParamByName("XLXSBJDCLHQ_WHR").Value = tSession.UserName;
                                    lSQL.ParamByName("XLXSBJDCLHQ_WHRID").Value = tSession.UserId;
                                    lSQL.ParamByName("XLXSBJDCLHQ_WHSJ").Value = System.DateTime.Now;
                                    lSQL.ParamByName("pBJCLID").Value = lbjclid1;
                                    lSQL.ParamByName("pBJDID").Value = lbjdid;
                                    lSQL.ParamByName("pCLVID").Value = lclvid;
                                    lSQL.ParamByName("pRYID").Value = tSession.RYID;
                                    lDatabase.ExecSQL(lSQL);
                                    #endregion
                                }
                                else
                                {
                                    // When no row exists yet, the surcharges and JGYBJCLID1 for
                                    // the linked material are read from XLXSCLHQ. The row taken is
                                    // the one whose YXQS is the latest start not after the quote
                                    // date BJRQ. Example: with starts S1 < S2 and BJRQ between
                                    // them, S1 is chosen.
                                    string lbjclid11 = String.Empty;
                                    lSQL.Clear();
                                    lSQL.Add("   select XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF,XLXSCLHQ_JGYBJCLID1 ");
                                    lSQL.Add("   from XLXSCLHQ ");
                                    lSQL.Add("   where XLXSCLHQ_JGBID= :pJGBID ");
                                    lSQL.Add("   and XLXSCLHQ_BJCLID=:pBJCLID  ");
                                    lSQL.Add("  and XLXSCLHQ_YXQS=");
                                    lSQL.Add("   (");
                                    lSQL.Add("       select max(XLXSCLHQ_YXQS) as maxYXQS");
                                    lSQL.Add("           from XLXSCLHQ");
                                    lSQL.Add("       where XLXSCLHQ_JGBID= :pJGBID ");
                                    lSQL.Add("           and XLXSCLHQ_BJCLID=:pBJCLID");
                                    lSQL.Add("           and XLXSCLHQ_YXQS<=:pYXQS");
                                    lSQL.Add("   )");
                                    // lFLSQL tests whether the page's own material BJCLID is
                                    // listed in XLXSBJFLBJRHQCL for the quote category BJFLID.
                                    SqlBuilder lFLSQL = new SqlBuilder(lDatabase);
                                    lFLSQL.Add(" select 1  from XLXSBJFLBJRHQCL   where XLXSBJFLBJRHQCL_BJCLID = :pBJCLID and XLXSBJFLBJRHQCL_BJFLID = :pBJFLID  ");
                                    lFLSQL.ParamByName("pBJCLID").Value = lbjclid;
                                    lFLSQL.ParamByName("pBJFLID").Value = lbjflid;
                                    bool lbjflExists = lDatabase.OpenDataSet(lFLSQL).Tables[0].Rows.Count > 0;
                                    // When that link exists or BJDHQLY is "2", the lookup uses the
                                    // fixed price-book id in the code; otherwise it uses the
                                    // page's JGBID. If the chosen price book has no row, the
                                    // surcharges stay 0 and JGYBJCLID1 stays empty.
                                    if (lbjflExists || lbjdhqly.Equals("2"))
                                    {
                                        lSQL.ParamByName("pJGBID").Value = "ZZZZZZZZ";
                                        lSQL.ParamByName("pBJCLID").Value = lbjclid1;
                                        lSQL.ParamByName("pYXQS").Value = lbjrq;
                                        DataSet ldsCLHQWSJ = lDatabase.OpenDataSet(lSQL);
                                        if (ldsCLHQWSJ.Tables[0].Rows.Count > 0)
                                        {
                                            lHSJGF = CMISproConvert.StrToFloat(ldsCLHQWSJ.Tables[0].Rows[0]["XLXSCLHQ_HSJGF"].ToString().Trim());
                                            lWSJGF = CMISproConvert.StrToFloat(ldsCLHQWSJ.Tables[0].Rows[0]["XLXSCLHQ_WSJGF"].ToString().Trim());
                                            lbjclid11 = ldsCLHQWSJ.Tables[0].Rows[0]["XLXSCLHQ_JGYBJCLID1"].ToString().Trim();
                                        }
                                    }
                                    else
                                    {
                                        lSQL.ParamByName("pJGBID").Value = ljgbid;
                                        lSQL.ParamByName("pBJCLID").Value = lbjclid1;
                                        lSQL.ParamByName("pYXQS").Value = lbjrq;
                                        DataSet ldsCLHQJGB = lDatabase.OpenDataSet(lSQL);
                                        if (ldsCLHQJGB.Tables[0].Rows.Count > 0)
                                        {
                                            lHSJGF = CMISproConvert.StrToFloat(ldsCLHQJGB.Tables[0].Rows[0]["XLXSCLHQ_HSJGF"].ToString().Trim());
                                            lWSJGF = CMISproConvert.StrToFloat(ldsCLHQJGB.Tables[0].Rows[0]["XLXSCLHQ_WSJGF"].ToString().Trim());
                                            lbjclid11 = ldsCLHQJGB.Tables[0].Rows[0]["XLXSCLHQ_JGYBJCLID1"].ToString().Trim();
                                        }
                                    }

                                    // The new row stores the entered prices as WSJG1/HSJG1, the
                                    // looked-up surcharges and JGYBJCLID1, and a ratio of 1.
                                    // isnull turns a null surcharge or ratio parameter into 0.
                                    lSQL.Clear();
                                    lSQL.Add(" insert into V_XLXSBJDCLHQ(  ");
                                    lSQL.Add("  V_XLXSBJDCLHQ_BJCLID,V_XLXSBJDCLHQ_BJDID, V_XLXSBJDCLHQ_WSJG1,V_XLXSBJDCLHQ_HSJG1,V_XLXSBJDCLHQ_WSJGF,V_XLXSBJDCLHQ_HSJGF,");
                                    lSQL.Add("  V_XLXSBJDCLHQ_JGYBJCLID1,V_XLXSBJDCLHQ_JGBL1,");
                                    lSQL.Add("  V_XLXSBJDCLHQ_ID,V_XLXSBJDCLHQ_TZRYID,V_XLXSBJDCLHQ_TZRYGH,V_XLXSBJDCLHQ_TZRYMC,V_XLXSBJDCLHQ_TIMESTAMP,V_XLXSBJDCLHQ_WHRID, V_XLXSBJDCLHQ_WHR, V_XLXSBJDCLHQ_WHSJ  )");
                                    lSQL.Add("   VALUES(:pBJCLID,:pBJDID, :XLXSBJDCLHQ_WSJG,:XLXSBJDCLHQ_HSJG, ");
                                    lSQL.Add("  isnull(:XLXSBJDCLHQ_WSJGF,0),isnull(:XLXSBJDCLHQ_HSJGF,0), ");
                                    lSQL.Add("  :XLXSBJDCLHQ_JGYBJCLID1, isnull(:XLXSBJDCLHQ_JGBL1,0), ");
                                    lSQL.Add("  :pCLVID,:pRYID,:pRYGH,:pRYMC,:pTIMESTAMP,:XLXSBJDCLHQ_WHRID, :XLXSBJDCLHQ_WHR, :XLXSBJDCLHQ_WHSJ)");
                                    lSQL.ParamByName("XLXSBJDCLHQ_WSJG").Value = txtJGYLCLJG.Value;
                                    lSQL.ParamByName("XLXSBJDCLHQ_HSJG").Value = txtJGYLHSJG.Value;
                                    lSQL.ParamByName("XLXSBJDCLHQ_WSJGF").Value = lWSJGF;
                                    lSQL.ParamByName("XLXSBJDCLHQ_HSJGF").Value = lHSJGF;
                                    lSQL.ParamByName("XLXSBJDCLHQ_JGYBJCLID1").Value = lbjclid11;//最后一个衍生材料编号，从基价库中获取
                                    // With the ratio at 1, the recalculation below gives the
                                    // entered price plus the surcharge.
                                    lSQL.ParamByName("XLXSBJDCLHQ_JGBL1").Value = 1;
                                    lSQL.ParamByName("XLXSBJDCLHQ_WHR").Value = tSession.UserName;
                                    lSQL.ParamByName("XLXSBJDCLHQ_WHRID").Value = tSession.UserId;
                                    lSQL.ParamByName("XLXSBJDCLHQ_WHSJ").Value = System.DateTime.Now;
                                    lSQL.ParamByName("pBJCLID").Value = lbjclid1;
                                    lSQL.ParamByName("pBJDID").Value = lbjdid;
                                    lSQL.ParamByName("pCLVID").Value = lclvid;
                                    lSQL.ParamByName("pRYID").Value = tSession.RYID;
                                    lSQL.ParamByName("pRYGH").Value = tSession.UserId;
                                    lSQL.ParamByName("pRYMC").Value = tSession.UserName;
                                    lSQL.ParamByName("pTIMESTAMP").Value = MISproUtils.GetServerTime();
                                    lDatabase.ExecSQL(lSQL);
                                }

                                //报价单材料获取表中没有材料，报价环节获取
                                //1 更新单价
                                lSQL.Clear();
                                // Rebuilds the linked material's prices as base × ratio +
                                // surcharge. Example: WSJG1 100, JGBL1 1 and WSJGF 5 give WSJG
                                // 105, and the tax-included column is built the same way from
                                // HSJG1 and HSJGF. This runs after both the update path and the
                                // insert path, so the row ends consistent either way.
                                lSQL.Add(" update V_XLXSBJDCLHQ set V_XLXSBJDCLHQ_WSJG=V_XLXSBJDCLHQ_WSJG1*V_XLXSBJDCLHQ_JGBL1+V_XLXSBJDCLHQ_WSJGF, ");
                                lSQL.Add(" \t\t\t\t\t       V_XLXSBJDCLHQ_HSJG=V_XLXSBJDCLHQ_HSJG1*V_XLXSBJDCLHQ_JGBL1+V_XLXSBJDCLHQ_HSJGF ");
                                lSQL.Add("  where V_XLXSBJDCLHQ_BJDID =:pBJDID and V_XLXSBJDCLHQ_ID = :pCLVID and V_XLXSBJDCLHQ_TZRYID = :pRYID and V_XLXSBJDCLHQ_BJCLID = :pBJCLID ");
                                lSQL.ParamByName("pBJCLID").Value = lbjclid1;
                                lSQL.ParamByName("pBJDID").Value = lbjdid;
                                lSQL.ParamByName("pCLVID").Value = lclvid;
                                lSQL.ParamByName("pRYID").Value = tSession.RYID;
                                lDatabase.ExecSQL(lSQL);

                                //2 更新用到当前衍生材料的物料的其他物料价格
                                lSQL.Clear();
                                // Lists every item-to-material link whose material has
                                // XLXSBJCL_BJHQ '2' and a JGYBJCLID that is neither null nor a
                                // single space. The result does not depend on the loop, so the
                                // same list is read again for each linked material and then
                                // filtered in code.
                                lSQL.Add(" SELECT XLXSBJCLWL_WLID,XLXSBJCLWL_BJCLID,XLXSBJCL_BJCLMC FROM XLXSBJCLWL ");
                                lSQL.Add(" left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSBJCLWL_BJCLID ");
                                lSQL.Add(" WHERE XLXSBJCL_BJHQ = '2' and isnull(XLXSBJCL_JGYBJCLID,' ') <> ' '  ");

                                DataSet ldsBJCLWL = lDatabase.OpenDataSet(lSQL);
                                if (ldsBJCLWL.Tables[0].Rows.Count > 0)
                                {
                                    for (int w = 0; w < ldsBJCLWL.Tables[0].Rows.Count; w++)//每一个衍生材料
                                    {
                                        // Only the links to the linked material now being
                                        // processed are used.
                                        if (ldsBJCLWL.Tables[0].Rows[w]["XLXSBJCLWL_BJCLID"].ToString().Trim().Equals(lbjclid1))
                                        {
                                            // Contains is a substring test on the joined text, so
                                            // a name that is already part of the collected text is
                                            // not added again.
                                            if (!lSameWLMC.Contains(ldsBJCLWL.Tables[0].Rows[w]["XLXSBJCL_BJCLMC"].ToString().Trim()))
                                            {
                                                lSameWLMC = lSameWLMC + ldsBJCLWL.Tables[0].Rows[w]["XLXSBJCL_BJCLMC"].ToString().Trim() + "、";
                                            }
                                            string lwlid = ldsBJCLWL.Tables[0].Rows[w]["XLXSBJCLWL_WLID"].ToString().Trim();
                                            lSQL.Clear();
                                            // Checks for this item's row in V_XLXSBJDWLHQ for the
                                            // quote, the item version WLVID and the person. Item
                                            // rows are keyed by WLVID, whereas material rows use
                                            // CLVID.
                                            lSQL.Add("select 1 from V_XLXSBJDWLHQ where V_XLXSBJDWLHQ_BJDID=:pBJDID and V_XLXSBJDWLHQ_WLID=:pWLID ");
                                            lSQL.Add(" and V_XLXSBJDWLHQ_ID = :pWLVID and V_XLXSBJDWLHQ_TZRYID = :pRYID ");
                                            lSQL.ParamByName("pBJDID").Value = lbjdid;
                                            lSQL.ParamByName("pWLVID").Value = lwlvid;
                                            lSQL.ParamByName("pRYID").Value = tSession.RYID;
                                            lSQL.ParamByName("pWLID").Value = lwlid;
                                            DataSet ldsWLHQData = lDatabase.OpenDataSet(lSQL);

                                            if (ldsWLHQData.Tables[0].Rows.Count > 0)
                                            {
                                                // As with materials, an existing item row only has
                                                // its base prices WSJG1/HSJG1 replaced by the
                                                // entered prices.
                                                lSQL.Clear();
                                                lSQL.Add(" update V_XLXSBJDWLHQ ");
                                                lSQL.Add(" set V_XLXSBJDWLHQ_WSJG1 = :XLXSBJDWLHQ_WSJG,V_XLXSBJDWLHQ_HSJG1=:XLXSBJDWLHQ_HSJG, ");
                                                lSQL.Add("     V_XLXSBJDWLHQ_WHRID = :XLXSBJDWLHQ_WHRID, V_XLXSBJDWLHQ_WHR = :XLXSBJDWLHQ_WHR, V_XLXSBJDWLHQ_WHSJ = :XLXSBJDWLHQ_WHSJ");
                                                lSQL.Add("  where V_XLXSBJDWLHQ_BJDID=:pBJDID and V_XLXSBJDWLHQ_ID = :pWLVID and V_XLXSBJDWLHQ_TZRYID = :pRYID and V_XLXSBJDWLHQ_WLID=:pWLID ");
                                                lSQL.ParamByName("XLXSBJDWLHQ_WSJG").Value = txtJGYLCLJG.Value;
                                                lSQL.ParamByName("XLXSBJDWLHQ_HSJG").Value = txtJGYLHSJG.Value;
                                                lSQL.ParamByName("XLXSBJDWLHQ_WHR").Value = tSession.UserName;
                                                lSQL.ParamByName("XLXSBJDWLHQ_WHRID").Value = tSession.UserId;
                                                lSQL.ParamByName("XLXSBJDWLHQ_WHSJ").Value = System.DateTime.Now;
                                                lSQL.ParamByName("pBJDID").Value = lbjdid;
                                                lSQL.ParamByName("pWLVID").Value = lwlvid;
                                                lSQL.ParamByName("pRYID").Value = tSession.RYID;
                                                lSQL.ParamByName("pWLID").Value = lwlid;
                                                lDatabase.ExecSQL(lSQL);
                                            }
                                            else
                                            {
                                                #region//从缓存表中获取(只有基准对应的买入物料在缓存表中有数据，因为缓存表目前只缓存基准材料对应的得到的物料价格。)
                                                // The INSERT with SELECT copies the surcharges,
                                                // JGYBJCLID1 and ratio from the XLXSWLHQ row whose
                                                // JGBID is a single space and whose YXQS is the
                                                // latest start not after BJRQ, among rows still
                                                // valid on BJRQ (YXQZ not before it, or null). If no
                                                // such row exists, the SELECT yields nothing and no
                                                // item row is inserted.
                                                lSQL.Clear();
                                                lSQL.Add(" insert into V_XLXSBJDWLHQ(  ");
                                                lSQL.Add("  V_XLXSBJDWLHQ_BJDID,V_XLXSBJDWLHQ_WLID, V_XLXSBJDWLHQ_WSJG1,V_XLXSBJDWLHQ_HSJG1, V_XLXSBJDWLHQ_WSJGF,V_XLXSBJDWLHQ_HSJGF,");
                                                lSQL.Add("  V_XLXSBJDWLHQ_JGYBJCLID1,V_XLXSBJDWLHQ_JGBL1, ");
                                                lSQL.Add("  V_XLXSBJDWLHQ_ID,V_XLXSBJDWLHQ_TZRYID,V_XLXSBJDWLHQ_TZRYGH,V_XLXSBJDWLHQ_TZRYMC,V_XLXSBJDWLHQ_TIMESTAMP,V_XLXSBJDWLHQ_WHRID, V_XLXSBJDWLHQ_WHR, V_XLXSBJDWLHQ_WHSJ)");
                                                lSQL.Add(" SELECT  ");
                                                lSQL.Add("  :XLXSBJDWLHQ_BJDID,:pWLID,:XLXSBJDWLHQ_WSJG,:XLXSBJDWLHQ_HSJG,");
                                                lSQL.Add("  isnull(XLXSWLHQ_WSJGF,0),isnull(XLXSWLHQ_HSJGF,0), ");
                                                lSQL.Add("  isnull(XLXSWLHQ_JGYBJCLID1,' '),isnull(XLXSWLHQ_JGBL1,0), ");
                                                lSQL.Add("  :pWLVID,:pRYID,:pRYGH,:pRYMC,:pTIMESTAMP,:XLXSBJDWLHQ_WHRID, :XLXSBJDWLHQ_WHR, :XLXSBJDWLHQ_WHSJ ");
                                                lSQL.Add("   from XLXSWLHQ ");
                                                lSQL.Add("  where XLXSWLHQ_JGBID=' '");
                                                lSQL.Add("   and XLXSWLHQ_WLID=:pWLID");
                                                lSQL.Add("   and XLXSWLHQ_YXQS=");
                                                lSQL.Add("  (");
                                                lSQL.Add("       select max(XLXSWLHQ_YXQS) as maxYXQS");
                                                lSQL.Add("       from XLXSWLHQ");
                                                lSQL.Add("       where XLXSWLHQ_JGBID=' ' ");
                                                lSQL.Add("       and XLXSWLHQ_WLID=:pWLID");
                                                lSQL.Add("       and XLXSWLHQ_YXQS<=:pBJRQ ");
                                                lSQL.Add("       and (XLXSWLHQ_YXQZ>=:pBJRQ or XLXSWLHQ_YXQZ is null)");
                                                lSQL.Add("   )");
                                                lSQL.ParamByName("XLXSBJDWLHQ_BJDID").Value = lbjdid;
                                                lSQL.ParamByName("pWLVID").Value = lwlvid;
                                                lSQL.ParamByName("pRYID").Value = tSession.RYID;
                                                lSQL.ParamByName("pRYGH").Value = tSession.UserId;
                                                lSQL.ParamByName("pRYMC").Value = tSession.UserName;
                                                lSQL.ParamByName("pTIMESTAMP").Value = MISproUtils.GetServerTime();
                                                lSQL.ParamByName("pWLID").Value = lwlid;
                                                lSQL.ParamByName("XLXSBJDWLHQ_WSJG").Value = txtJGYLCLJG.Value;
                                                lSQL.ParamByName("XLXSBJDWLHQ_HSJG").Value = txtJGYLHSJG.Value;
                                                lSQL.ParamByName("XLXSBJDWLHQ_WHR").Value = tSession.UserName;
                                                lSQL.ParamByName("XLXSBJDWLHQ_WHRID").Value = tSession.UserId;
                                                lSQL.ParamByName("XLXSBJDWLHQ_WHSJ").Value = System.DateTime.Now;
                                                lSQL.ParamByName("pBJRQ").Value = lbjrq;
                                                lDatabase.ExecSQL(lSQL);
                                                #endregion
                                            }

                                            lSQL.Clear();
                                            // Applies the same base × ratio + surcharge formula to
                                            // the item row; if the insert found no source row,
                                            // this update matches nothing.
                                            lSQL.Add(" update V_XLXSBJDWLHQ set V_XLXSBJDWLHQ_WSJG=V_XLXSBJDWLHQ_WSJG1*V_XLXSBJDWLHQ_JGBL1+V_XLXSBJDWLHQ_WSJGF, ");
                                            lSQL.Add(" \t\t\t\t\t       V_XLXSBJDWLHQ_HSJG=V_XLXSBJDWLHQ_HSJG1*V_XLXSBJDWLHQ_JGBL1+V_XLXSBJDWLHQ_HSJGF ");
                                            lSQL.Add("  where V_XLXSBJDWLHQ_BJDID=:pBJDID and V_XLXSBJDWLHQ_ID = :pWLVID and V_XLXSBJDWLHQ_TZRYID = :pRYID and V_XLXSBJDWLHQ_WLID=:pWLID ");
                                            lSQL.ParamByName("pBJDID").Value = lbjdid;
                                            lSQL.ParamByName("pWLVID").Value = lwlvid;
                                            lSQL.ParamByName("pRYID").Value = tSession.RYID;
                                            lSQL.ParamByName("pWLID").Value = lwlid;
                                            lDatabase.ExecSQL(lSQL);

                                        }
                                    }
                                }
                            }
                        }
                        // TrimEnd removes the trailing 、 left by the joins, so "A、B、" becomes
                        // "A、B". An empty string stays empty, and that is what the checks below
                        // test.
                        lSameBJCLMC = lSameBJCLMC.TrimEnd('、');
                        lSameWLMC = lSameWLMC.TrimEnd('、');
                        // Shows one message naming the adjusted materials, the materials whose
                        // items were adjusted (lSameWLMC holds XLXSBJCL_BJCLMC values from the
                        // item links), or both. No message appears when no linked material was
                        // found.
                        if (!lSameBJCLMC.Equals("") && !lSameWLMC.Equals(""))
                        { ShowMessage("已同步调整 " + lSameBJCLMC + " 的材料价格！\r\n已同步调整 " + lSameWLMC + " 的对应物料价格！"); }
                        else if (!lSameBJCLMC.Equals(""))
                        { ShowMessage("已同步调整 " + lSameBJCLMC + " 的材料价格！"); }
                        else if (!lSameWLMC.Equals(""))
                        { ShowMessage("已同步调整 " + lSameWLMC + " 的对应物料价格！"); }
                    }
                    #endregion
                }
                else
                {
                    //独立数据
                }

            }
            catch (System.Exception ex)
            {
                // The exception text is appended to the message and execution falls through to the
                // closing script, so the dialog closes even after a failure. No transaction is
                // opened in this method, so statements that already ran stay written.
                ShowMessage("调整出现错误，请联系系统管理员！" + ex);
            }

            // Clicks the caller's control named by the CallBackCtrlID parameter and then closes
            // this dialog; the script is sent only when Execute is called.
            DialogOperationScript dialog = new DialogOperationScript(this);
            dialog.ClickOwnerButton(PageParam.GetRTrimString("CallBackCtrlID"));
            dialog.CloseSelf();
            dialog.Execute();
            return;
        }
        /// <summary>
        /// Closes the window without writing anything.
        /// </summary>
        protected void btnQX_Click(object sender, EventArgs e)
        {
            CloseWindow();
        }
        #endregion
        #region//重新计算
        /// <summary>
        /// Recomputes the other three table2 prices when the no-tax surcharge changes, reading
        /// JGBL1 from the page parameters each time. Example: WSJGF 10, JCCLJG 100, JGBL1 1 and
        /// ZZSL 13 give CLJG 110 and HSJGF 11.3; with JCHSJG 113, HSJG becomes 124.3.
        /// </summary>
        protected void txtJGLWSJGF_OnTextChanged(object sender, EventArgs e)
        {
            double ljgbl1 = CMISproConvert.StrToFloat(PageParam.GetRTrimString("JGBL1"));//价格衍生比例
            txtJGLCLJG.Value = NumberUtils.RoundX(txtJGLWSJGF.Value + txtJCCLJG.Value * ljgbl1, XLBJDUtils.BJCLPriceDecimal);
            // HSJGF has to be set before the next line, which adds it to the base tax-included
            // price.
            txtJGLHSJGF.Value = NumberUtils.RoundX(txtJGLWSJGF.Value * (1 + txtJGLZZSL.Value / 100), XLBJDUtils.BJCLPriceDecimal);
            txtJGLHSJG.Value = NumberUtils.RoundX(txtJGLHSJGF.Value + txtJCHSJG.Value * ljgbl1, XLBJDUtils.BJCLPriceDecimal);
        }
        /// <summary>
        /// Reverse of the handler above. Starting from the tax-included surcharge it sets HSJG,
        /// divides by 1 + ZZSL/100 to get WSJGF, and then rebuilds CLJG from that WSJGF. Example:
        /// HSJGF 11.3 at ZZSL 13 gives WSJGF 10.
        /// </summary>
        protected void txtJGLHSJGF_OnTextChanged(object sender, EventArgs e)
        {
            double ljgbl1 = CMISproConvert.StrToFloat(PageParam.GetRTrimString("JGBL1"));//价格衍生比例
            txtJGLHSJG.Value = NumberUtils.RoundX(txtJGLHSJGF.Value + txtJCHSJG.Value * ljgbl1, XLBJDUtils.BJCLPriceDecimal);
            // Each step rounds to BJCLPriceDecimal, so CLJG is built from the rounded WSJGF rather
            // than from the exact quotient.
            txtJGLWSJGF.Value = NumberUtils.RoundX(txtJGLHSJGF.Value / (1 + txtJGLZZSL.Value / 100), XLBJDUtils.BJCLPriceDecimal);
            txtJGLCLJG.Value = NumberUtils.RoundX(txtJGLWSJGF.Value + txtJCCLJG.Value * ljgbl1, XLBJDUtils.BJCLPriceDecimal);
        }
        #endregion
        #region//重新计算
        /// <summary>
        /// Table3 keeps only its price pair in step: tax-included = no-tax × (1 + rate/100), so 100
        /// at 13 gives 113, rounded to BJCLPriceDecimal.
        /// </summary>
        protected void txtJGYLCLJG_OnTextChanged(object sender, EventArgs e)
        {
            txtJGYLHSJG.Value = NumberUtils.RoundX(txtJGYLCLJG.Value * (1 + txtJGYLZZSL.Value / 100), XLBJDUtils.BJCLPriceDecimal);
        }
        /// <summary>
        /// Inverse of the handler above: 113 at 13 gives 100, rounded to BJCLPriceDecimal.
        /// </summary>
        protected void txtJGYLHSJG_OnTextChanged(object sender, EventArgs e)
        {
            txtJGYLCLJG.Value = NumberUtils.RoundX(txtJGYLHSJG.Value / (1 + txtJGYLZZSL.Value / 100), XLBJDUtils.BJCLPriceDecimal);
        }
        #endregion
        //主工具栏
        public MasterSingleCard Master
        {
            // Casts the page's master page to MasterSingleCard. On a master of another type the
            // cast throws InvalidCastException, and this already happens in Page_Load, which reads
            // this property first.
            get
            {
                return (MasterSingleCard)this.Page.Master;
            }
        }
    }
}
