/*
 * Lets one user adjust the material and goods price rows of one BJDID and then re-derives the
 * figures of that record from them. On first load the saved rows of XLXSBJDCLHQ and XLXSBJDWLHQ
 * are copied into the working tables V_XLXSBJDCLHQ and V_XLXSBJDWLHQ under fresh ids, which two
 * hidden fields carry across postbacks. Each price cell edit in DetailGrid is written straight
 * into that working copy. Saving asks for confirmation, then in one DBERP transaction replaces the
 * saved rows with the working copy and runs one of several recalculation paths over XLXSBJD and
 * XLXSBJDMX, before refreshing the opener and closing. Other buttons refresh the working copy
 * through XLBJDUtils helpers or open child dialogs that call back to reload the grid.
 */
using System;using System.Collections;using System.Configuration;using System.Data;using System.Linq;using System.Web;using System.Web.Security;using System.Web.UI;using System.Web.UI.HtmlControls;using System.Web.UI.WebControls;using System.Web.UI.WebControls.WebParts;using System.Xml.Linq;using BraraRia.N_CONTROL;using BraraRia.N_MISPRO;using BraraRia.N_MISPRO.Data;using BraraRia.N_MISPRO.Utility;using BraraRia.N_MODEL;using BraraRia.N_MODEL.Page;namespace BraraRia.SalesQuote {	public class MaterialQuoteAdjustList:OperationBase {		protected void Page_Load(Object sender,EventArgs e) {
            this.UMID=100860174;
            this.UMName="线缆销售报价单";
            this.CurMaster=this.Master;
            this.Tabs=Tab;

            this.PageHeight=600;
            this.PageWidth=850;

            this.CurMaster.BtnQueryVisible=false;
            this.CurMaster.BtnReportVisible=false;

            // Ties the pager, DetailGrid, the entity filter object and the UPSHD update panel into
            // one list set, registered before InitPage is called.
            this.AddListSetMap(new ListSet(DetailPager.ID,null,DetailGrid,entity,UPSHD));

            this.CustomPageSize=1000;

            this.InitPage();

            // The working copy must exist, and MaterialQuoteViewId must hold its id, before
            // Master_OnQuery reads that id a few lines below. Postbacks skip this step, so cell
            // edits already written into the copy are kept rather than overwritten by a fresh
            // copy.
            if(!IsPostBack) this.InsertVHQB(PageParam.GetRTrimString("BJDID"));

            DetailGrid.EnabledToolBar=false;
            this.CurMaster.PnlBill.Visible=false;
            this.CurMaster.PnlQuery.Visible=false;

            // This check sits outside the IsPostBack test, so with no JGBIDS parameter the
            // SYJGB_HSJG column is hidden on every request, not only the first.
            if(PageParam.GetRTrimString("JGBIDS").Equals("")) {
                DetailGrid.FindColumnByFieldName("SYJGB_HSJG").Visible=false;
            	}

            if(!IsPostBack) {
                this.Master_OnQuery();
                this.GridDataBind();

                this.InitControl();

                // When the caller passes a BJCLID, the first grid row whose XLXSBJCL_BJCLID equals
                // it becomes the selected row. With no match the index stays at -1, the value
                // Master_OnQuery sets.
                if(!PageParam.GetRTrimString("BJCLID").Equals("")) {
                    for(int i=0;i<DetailGrid.Rows.Count;i++) {
                        if(DetailGrid.GetValueByFieldName("XLXSBJCL_BJCLID",i).Trim().Equals(PageParam.GetRTrimString("BJCLID"))) {
                            DetailGrid.SelectedIndex=i;
                            break;
                        	}
                    	}
                	}
            	}

            // Price columns get their decimal places from XLBJDUtils.BJCLPriceDecimal on every
            // request. grdSHD_CalculateField rounds to the same precision, so the shown values and
            // the stored values agree.
            DetailGrid.FindColumnByFieldName("CLJG").NumberDecimalPlace=XLBJDUtils.BJCLPriceDecimal;
            DetailGrid.FindColumnByFieldName("HSJG").NumberDecimalPlace=XLBJDUtils.BJCLPriceDecimal;
            DetailGrid.FindColumnByFieldName("WSJGF").NumberDecimalPlace=XLBJDUtils.BJCLPriceDecimal;
            DetailGrid.FindColumnByFieldName("HSJGF").NumberDecimalPlace=XLBJDUtils.BJCLPriceDecimal;
            DetailGrid.FindColumnByFieldName("SYJGB_HSJG").NumberDecimalPlace=XLBJDUtils.BJCLPriceDecimal;
            }

        /// <summary>
        /// Copies the page parameters and session values into the entity filter before the base
        /// query runs. sVID and sRYID point the query at this user's working-copy id.
        /// </summary>
        protected override void Master_OnQuery() {
            entity.sBJDID=PageParam.GetRTrimString("BJDID");
            entity.sVID=MaterialQuoteViewId.Value;
            entity.sRYID=CurSession.RYID;

            entity.sBJRQ=PageParam.GetRTrimString("BJRQ");
            entity.sBJFLID=PageParam.GetRTrimString("BJFLID");

            entity.sJGBID=PageParam.GetRTrimString("JGBID");
            entity.sJGBIDS=PageParam.GetRTrimString("JGBIDS");
            entity.sBJDHQLY=PageParam.GetRTrimString("BJDHQLY");
            // bHSBZ is true only for an exact "Y". Any other value, including an empty one, gives
            // false.
            entity.bHSBZ=PageParam.GetRTrimString("HSBZ").Equals("Y");

            entity.sTBJCLID=PageParam.GetRTrimString("TBJCLID");
            entity.sLBJCLID=PageParam.GetRTrimString("LBJCLID");

            entity.sTJ=PageParam.GetRTrimString("TJ");
            entity.sLJ=PageParam.GetRTrimString("LJ");

            entity.sBJU057=CurSession.GetOption(100860000,"BJU057");

            base.Master_OnQuery();

            // Every query clears the selection. Callers that need to keep it, such as
            // btnCallBack_Click, must save the index before the call and restore it afterwards.
            DetailGrid.SelectedIndex=-1;
        	}

        protected override void GridDataBind() {
            base.GridDataBind();
        	}

        protected override bool DataLogicValid() {
            return base.DataLogicValid();
        	}

        /// <summary>
        /// Saves the working copy and recalculates. Returning false keeps the page open. The
        /// confirmation exchange relies on this: the first pass only asks and returns false, and a
        /// later request on which Confirm.GetValue holds the answer gets past the prompt. The steps
        /// run in this order: a zero-price check, the confirmation, then one DBERP transaction that
        /// rebuilds the saved price rows, writes TJ and LJ, recalculates and commits, and finally
        /// the opener is refreshed and the dialog closed.
        /// </summary>
        protected override bool Master_OnOK() {
            if(!base.Master_OnOK()) return false;

            // The label texts fall back to fixed words when JGBBJBM or BJBM is missing. sBJBMParam
            // keeps the raw BJBM, so the prompts below can tell an absent name from a given one.
            string sJGBBJBM=string.IsNullOrEmpty(PageParam.GetRTrimString("JGBBJBM"))?"表价":PageParam.GetRTrimString("JGBBJBM");
            string sBJBM=string.IsNullOrEmpty(PageParam.GetRTrimString("BJBM"))?"报价":PageParam.GetRTrimString("BJBM");
            string sBJBMParam=PageParam.GetRTrimString("BJBM");
            string sTBJCLID=PageParam.GetRTrimString("TBJCLID").Trim();
            string sLBJCLID=PageParam.GetRTrimString("LBJCLID").Trim();

            // The zero-price check runs only when at least one of TBJCLID and LBJCLID is given,
            // and it flags only rows whose CLJG parses to exactly 0. Each flagged row adds
            // "BJCLID|BJCLMC" to the list, joined by "、". One message then names them all and
            // saving is refused. If TBJCLID and LBJCLID are the same id, a zero row is listed
            // twice.
            if(!sTBJCLID.Equals("")||!sLBJCLID.Equals("")) {
                string sZeroCL="";
                for(int i=0;i<DetailGrid.NewRows.Count;i++) {
                    string sRowBJCLID=DetailGrid.GetValueByFieldName("XLXSBJCL_BJCLID",DetailGrid.NewRows[i]).ToString().Trim();
                    string sRowBJCLMC=DetailGrid.GetValueByFieldName("XLXSBJCL_BJCLMC",DetailGrid.NewRows[i]).ToString().Trim();
                    double dCLJG=CMISproConvert.StrToFloat(DetailGrid.GetValueByFieldName("CLJG",DetailGrid.NewRows[i]).ToString().Trim());

                    if(!sTBJCLID.Equals("")&&sRowBJCLID==sTBJCLID&&dCLJG==0) {
                        if(!sZeroCL.Equals("")) sZeroCL+="、";
                        sZeroCL+=sRowBJCLID+"|"+sRowBJCLMC;
                    	}
                    if(!sLBJCLID.Equals("")&&sRowBJCLID==sLBJCLID&&dCLJG==0) {
                        if(!sZeroCL.Equals("")) sZeroCL+="、";
                        sZeroCL+=sRowBJCLID+"|"+sRowBJCLMC;
                    	}
                	}

                if(!sZeroCL.Equals("")) {
                    this.ShowMessage(sZeroCL+"价格不允许为0！");
                    return false;
                	}
            	}

            string sConfirm="";
            bool bCalcAfterHQ=false;
            // The prompt and the recalculation path are chosen together. When IsJGEJGB is true for
            // JGBID, or JGBTJYS is "3", bCalcAfterHQ later selects CalcAfterBJDHQChange. Every
            // other case goes through RecalculateBidMaterialCost. The LJJCLLX branches only change
            // the wording: their three rate formulas match what UpdateLJJCL applies for types 2, 3
            // and 4.
            if(XLBJDUtils.IsJGEJGB(PageParam.GetRTrimString("JGBID"))||PageParam.GetRTrimString("JGBTJYS").Equals("3")) {
                sConfirm="将使用调整后的材料行情重算"+sJGBBJBM+"，进而重算"+sBJBM+"。是否继续？";
                bCalcAfterHQ=true;
            	}
            else if(PageParam.GetRTrimString("LJJCLLX").Equals("2")) {
                if(sBJBMParam.Equals("")) sConfirm="将材料行情代入公式“sum(材料价格*材料用量)”，重新计算报价单行情料价，将重新计算的报价单行情料价代入公式“料价价差率=(报价-报价单行情料价)/报价*100”，重新计算料价价差率或报价。是否继续？";
                else sConfirm="将材料行情代入公式“sum(材料价格*材料用量)”，重新计算"+sBJBMParam+"，将重新计算的"+sBJBMParam+"代入公式“"+sBJBMParam+"价差率=("+sBJBM+"-"+sBJBMParam+")/"+sBJBM+"*100”，重新计算"+sBJBMParam+"价差率或"+sBJBM+"。是否继续？";
            	}
            else if(PageParam.GetRTrimString("LJJCLLX").Equals("3")) {
                if(sBJBMParam.Equals("")) sConfirm="将材料行情代入公式“sum(材料价格*材料用量)”，重新计算报价单行情料价，将重新计算的报价单行情料价代入公式“料价价差率=(报价-报价单行情料价)/报价单行情料价*100”，重新计算料价价差率或报价。是否继续？";
                else sConfirm="将材料行情代入公式“sum(材料价格*材料用量)”，重新计算"+sBJBMParam+"，将重新计算的"+sBJBMParam+"代入公式“"+sBJBMParam+"价差率=("+sBJBM+"-"+sBJBMParam+")/"+sBJBMParam+"*100”，重新计算"+sBJBMParam+"价差率或"+sBJBM+"。是否继续？";
            	}
            else if(PageParam.GetRTrimString("LJJCLLX").Equals("4")) {
                if(sBJBMParam.Equals("")) sConfirm="将材料行情代入公式“sum(材料价格*材料用量)”，重新计算报价单行情料价，将重新计算的报价单行情料价代入公式“料价价差率=(报价单行情料价)/报价*100”，重新计算料价价差率或报价。是否继续？";
                else sConfirm="将材料行情代入公式“sum(材料价格*材料用量)”，重新计算"+sBJBMParam+"，将重新计算的"+sBJBMParam+"代入公式“"+sBJBMParam+"价差率=("+sBJBMParam+")/"+sBJBM+"*100”，重新计算"+sBJBMParam+"价差率或"+sBJBM+"。是否继续？";
            	}
            else {
                if(sBJBMParam.Equals("")) sConfirm="将材料行情代入公式“sum(材料价格*材料用量)”，重新计算报价单行情料价。是否继续？";
                else sConfirm="将材料行情代入公式“sum(材料价格*材料用量)”，重新计算"+sBJBMParam+"。是否继续？";
            	}

            // Confirm works as a two-pass exchange. An empty answer means the question has not yet
            // been asked, so Ask shows it and saving stops. "N" clears the answer and cancels. "Y"
            // clears it, so the next save asks again, and then falls through to the database work.
            // Any other value also falls through, without clearing.
            Confirm.Register("IsQD",sConfirm);
            Confirm.ShowBtnText=TConfirm.cBtnText.YesNo;
            if(Confirm.GetValue("IsQD").Trim().Equals("")) {
                Confirm.Ask("IsQD");
                return false;
            	}
            else if(Confirm.GetValue("IsQD").Trim().Equals("N")) {
                Confirm.Clear();
                return false;
            	}
            if(Confirm.GetValue("IsQD").Trim().Equals("Y")) Confirm.Clear();

            TDatabase dberp=TContextDatabases.GetDatabase("DBERP");
            string sBJDID=PageParam.GetRTrimString("BJDID");
            // An empty BJDID skips all database work but still returns true once the user has
            // confirmed.
            if(sBJDID.Equals("")) return true;

            string sErrStep="";
            try {
                // Everything from here to CommitTrans runs in one transaction on DBERP. The catch
                // block rolls it back and shows sErrStep in front of the exception text. The
                // recalculation helpers fill sErrStep through their ref parameter.
                dberp.BeginTrans();

                SqlBuilder SQL=new SqlBuilder(dberp);

                SQL.Clear();
                // The saved material and goods price rows of this BJDID are removed first. The
                // rows inserted next by InsertMaterialQuoteFromItem and InsertHQB then replace the
                // old rows instead of being added beside them.
                SQL.Add("delete from XLXSBJDCLHQ where XLXSBJDCLHQ_BJDID=:pBJDID");
                SQL.ParamByName("pBJDID").Value=sBJDID;
                dberp.ExecSQL(SQL);

                SQL.Clear();
                SQL.Add("delete from XLXSBJDWLHQ where XLXSBJDWLHQ_BJDID=:pBJDID");
                SQL.ParamByName("pBJDID").Value=sBJDID;
                dberp.ExecSQL(SQL);

                XLBJDUtils.InsertMaterialQuoteFromItem(dberp,SQL,sBJDID,this.GoodsQuoteViewId.Value,this.MaterialQuoteViewId.Value,CurSession,
                    PageParam.GetRTrimString("JGBID"),PageParam.GetRTrimString("BJRQ"),CurSession.UserName,CurSession.UserId);
                // InsertHQB copies the working rows named by the two hidden-field ids into the
                // saved tables and then deletes those working rows. After a commit, the hidden ids
                // no longer match any working data.
                this.InsertHQB(dberp,sBJDID,CurSession.RYID,this.MaterialQuoteViewId.Value,this.GoodsQuoteViewId.Value);

                // TJ and LJ are read from HSJG when HSBZ is "Y" and from CLJG otherwise. Because
                // of the else-if, a row that matches TBJCLID never sets LJ, so equal TBJCLID and
                // LBJCLID leave LJ at 0. An id with no matching row also leaves its value at 0,
                // and that 0 is written to XLXSBJD below.
                double dTJ=0,dLJ=0;
                for(int i=0;i<DetailGrid.NewRows.Count;i++) {
                    string sRowBJCLID=DetailGrid.GetValueByFieldName("XLXSBJCL_BJCLID",DetailGrid.NewRows[i]).ToString().Trim();
                    string sPriceField=PageParam.GetRTrimString("HSBZ").Equals("Y")?"HSJG":"CLJG";
                    if(sRowBJCLID==PageParam.GetRTrimString("TBJCLID")) {
                        dTJ=CMISproConvert.StrToFloat(DetailGrid.GetValueByFieldName(sPriceField,DetailGrid.NewRows[i]).ToString().Trim());
                    	}
                    else if(sRowBJCLID==PageParam.GetRTrimString("LBJCLID")) {
                        dLJ=CMISproConvert.StrToFloat(DetailGrid.GetValueByFieldName(sPriceField,DetailGrid.NewRows[i]).ToString().Trim());
                    	}
                	}

                // The XLXSBJD update runs only when at least one of the two ids is given. It then
                // writes both columns, so the column of a missing id is overwritten with 0.
                if(!PageParam.GetRTrimString("TBJCLID").Equals("")||!PageParam.GetRTrimString("LBJCLID").Equals("")) {
                    SQL.Clear();
                    SQL.Add("update XLXSBJD set XLXSBJD_TJ=:pTJ,XLXSBJD_LJ=:pLJ");
                    SQL.Add(" where XLXSBJD_BJDID=:pBJDID");
                    SQL.ParamByName("pTJ").Value=dTJ;
                    SQL.ParamByName("pLJ").Value=dLJ;
                    SQL.ParamByName("pBJDID").Value=sBJDID;
                    dberp.ExecSQL(SQL);
                	}

                // CalcAfterBJDHQChange covers the flagged cases in a single call. None of the
                // XLXSBJDMX follow-up steps of the other branch, including UpdateXLXSBJD, run
                // after it.
                if(bCalcAfterHQ) {
                    XLBJDCalcUtils.CalcAfterBJDHQChange(dberp,SQL,sBJDID,1,this.GetOption(100860000,"BJU002"),this.GetOption(100860000,"BJU003"),this.GetOption(100860000,"BJU018"),
                        CurSession.UserId,CurSession.UserName,ref sErrStep);
                	}
                else {
                    XLBJDCalcUtils.RecalculateBidMaterialCost(dberp,SQL,sBJDID,1,PageParam.GetRTrimString("HSBZ").Equals("Y"),
                        PageParam.GetRTrimString("JGBID"),PageParam.GetRTrimString("JGBIDS"),PageParam.GetRTrimString("JSBLFS"),
                        this.GetOption(100860000,"BJU002"),this.GetOption(100860000,"BJU003"),this.GetOption(100860000,"BJU018"),
                        CurSession.UserId,CurSession.UserName,ref sErrStep);

                    // The detailed rebuild below runs only when the BJFL record's
                    // QuoteAcquireCalcFlag is "Y" and the JGBID catalog item's SettlementSource is
                    // "A". Otherwise the lighter path through UpdateLJJCL and UpdateBJLJJCL is
                    // used.
                    string sJJLY=XLBJDUtils.GetCatalogItemById(PageParam.GetRTrimString("JGBID")).SettlementSource;
                    string sABJDHQJSBJ=XLBJDUtils.GetBJFLXX(PageParam.GetRTrimString("BJFLID")).QuoteAcquireCalcFlag;
                    if(sABJDHQJSBJ=="Y"&&sJJLY=="A") {
                        SQL.Clear();
                        // This branch re-reads its settings from the stored XLXSBJD row, joined to
                        // its XLXSJGB and XLXSBJFL rows, instead of taking them from page
                        // parameters. A missing XLXSBJD row rolls the transaction back and returns
                        // false without any message.
                        SQL.Add("select XLXSBJD_JGBID,XLXSJGB_MXBH,XLXSJGB_JGBIDS,XLXSJGB_JGCIDS,XLXSJGB_BJLY,XLXSJGB_TJYS,XLXSJGB_JSBLFS, ");
                        SQL.Add(" XLXSBJD_BJFLID,XLXSBJFL_BJDHQLY,XLXSBJFL_TZCLHQ,XLXSBJFL_JGBTJYSS,XLXSBJFL_BJJCLLX,XLXSBJFL_LJJCLLX,XLXSBJFL_CPBJMRXSWS,");
                        SQL.Add(" XLXSBJFL_ZDXJJCLLX,XLXSBJFL_JYF,XLXSBJFL_YFWLID,XLXSBJFL_BJHYF,XLXSBJFL_ZDXJGS,XLXSBJFL_JSJGS,");
                        SQL.Add(" XLXSBJD_JZBJHS,XLXSBJD_BJRQ");
                        SQL.Add(" from XLXSBJD ");
                        SQL.Add(" left join XLXSJGB on XLXSJGB_JGBID=XLXSBJD_JGBID ");
                        SQL.Add(" left join XLXSBJFL on XLXSBJFL_BJFLID=XLXSBJD_BJFLID");
                        SQL.Add(" where XLXSBJD_BJDID=:pBJDID");
                        SQL.ParamByName("pBJDID").Value=sBJDID;
                        DataSet dsBJD=dberp.OpenDataSet(SQL);
                        if(dsBJD.Tables[0].Rows.Count==0) {
                            dberp.RollbackTrans();
                            return false;
                        	}

                        string sBJU002=this.GetOption(100860000,"BJU002");
                        // BJU002 is a count of decimal places, clamped to 0..8, and it becomes 5
                        // when the option is empty. For example, "12" becomes 8 and "-3" becomes
                        // 0. UpdateLJJCL applies the same rule to its own argument.
                        int iBJU002=string.IsNullOrEmpty(sBJU002)?5:CMISproConvert.StrToInt(sBJU002);
                        if(iBJU002<0) iBJU002=0;
                        else if(iBJU002>8) iBJU002=8;

                        DataRow drBJD=dsBJD.Tables[0].Rows[0];
                        bool bJZBJHS=drBJD["XLXSBJD_JZBJHS"].ToString().Trim().Equals("Y");
                        string sBJRQ=drBJD["XLXSBJD_BJRQ"].ToString().Trim();
                        string sJGBID=drBJD["XLXSBJD_JGBID"].ToString().Trim();
                        string sBJFLID=drBJD["XLXSBJD_BJFLID"].ToString().Trim();
                        string sBJJCLLX=drBJD["XLXSBJFL_BJJCLLX"].ToString().Trim();
                        string sLJJCLLX=drBJD["XLXSBJFL_LJJCLLX"].ToString().Trim();
                        string sCPBJMRXSWS=drBJD["XLXSBJFL_CPBJMRXSWS"].ToString().Trim();
                        string sZDXJGS=drBJD["XLXSBJFL_ZDXJGS"].ToString().Trim();
                        string sJSJGS=drBJD["XLXSBJFL_JSJGS"].ToString().Trim();

                        // InsertCLCBandJJYZ is called before UpdateBJDMX, so the cost data is
                        // written before the detail rows are updated. It receives
                        // TControlState.Edit and the stored JZBJHS flag.
                        XLBJDInfo.InsertCLCBandJJYZ(dberp,SQL,TControlState.Edit,sBJDID,sJGBID,sBJRQ,CurSession.UserId,CurSession.UserName,this.GetOption(100860000,"BJU003"),bJZBJHS);
                        XLBJDUtils.UpdateBJDMX(dberp,SQL,sBJFLID,sBJDID,iBJU002,sBJJCLLX,sLJJCLLX,sCPBJMRXSWS,"",1);

                        // The auto-price step runs when ZDXJGS contains any of the tokens CLCB,
                        // JGBJJ, JGBBJ or CPBJ, matched as substrings. UpdateJSJGS then runs when
                        // JSJGS contains one of those tokens, or when the auto-price step has just
                        // run. Both calls receive the raw option text sBJU002, not the clamped
                        // iBJU002.
                        bool bZDXJGS=false;
                        if(sZDXJGS.Contains("CLCB")||sZDXJGS.Contains("JGBJJ")||sZDXJGS.Contains("JGBBJ")||sZDXJGS.Contains("CPBJ")) {
                            XLBJDUtils.UpdateAutoQuotePrices(dberp,SQL,sBJDID,sBJFLID,sBJU002,"",1);
                            bZDXJGS=true;
                        	}
                        if(sJSJGS.Contains("CLCB")||sJSJGS.Contains("JGBJJ")||sJSJGS.Contains("JGBBJ")||sJSJGS.Contains("CPBJ")||bZDXJGS) {
                            XLBJDUtils.UpdateJSJGS(dberp,SQL,sBJDID,sBJFLID,sBJU002,"",1);
                        	}
                    	}
                    else {
                        // Without the detailed rebuild, the line rates and amounts are recomputed
                        // from the page's JCLLX, LJJCLLX and CPBJMRXSWS parameters. The BJLJJCL
                        // rate is then recomputed, which happens only when BJLJJCLLX is "1".
                        UpdateLJJCL(dberp,SQL,sBJDID,PageParam.GetRTrimString("JCLLX"),PageParam.GetRTrimString("LJJCLLX"),PageParam.GetRTrimString("CPBJMRXSWS"),this.GetOption(100860000,"BJU002"));
                        UpdateBJLJJCL(dberp,SQL,sBJDID,PageParam.GetRTrimString("BJLJJCLLX"));

                        SQL.Clear();
                        // In this branch only the CPBJ token triggers the follow-up price steps. A
                        // BJFLID with no XLXSBJFL row skips them without a message.
                        SQL.Add("select XLXSBJFL_ZDXJGS,XLXSBJFL_JSJGS from XLXSBJFL where XLXSBJFL_BJFLID=:pBJFLID");
                        SQL.ParamByName("pBJFLID").Value=PageParam.GetRTrimString("BJFLID");
                        DataSet dsBJFL=dberp.OpenDataSet(SQL);
                        if(dsBJFL.Tables[0].Rows.Count>0) {
                            bool bZDXJGS=false;
                            if(dsBJFL.Tables[0].Rows[0]["XLXSBJFL_ZDXJGS"].ToString().Trim().Contains("CPBJ")) {
                                XLBJDUtils.UpdateAutoQuotePrices(dberp,SQL,sBJDID,PageParam.GetRTrimString("BJFLID"),this.GetOption(100860000,"BJU002"),"",1);
                                bZDXJGS=true;
                            	}
                            if(dsBJFL.Tables[0].Rows[0]["XLXSBJFL_JSJGS"].ToString().Trim().Contains("CPBJ")||bZDXJGS) {
                                XLBJDUtils.UpdateJSJGS(dberp,SQL,sBJDID,PageParam.GetRTrimString("BJFLID"),this.GetOption(100860000,"BJU002"),"",1);
                            	}
                        	}
                    	}

                    // UpdateXLXSBJD runs after both branches of the RecalculateBidMaterialCost
                    // path. It takes its values from page parameters.
                    XLBJDUtils.UpdateXLXSBJD(dberp,SQL,sBJDID,PageParam.GetRTrimString("JCLLX"),PageParam.GetRTrimString("LJJCLLX"),PageParam.GetRTrimString("ZDXJJCLLX"),
                        PageParam.GetRTrimString("JYF"),PageParam.GetRTrimString("YSJDID"),PageParam.GetRTrimString("GYSID"),PageParam.GetRTrimString("YFWLID"),PageParam.GetRTrimString("BJHYF"));
                	}

                dberp.CommitTrans();

                // After the commit, the script clicks the opener's button whose client id arrived
                // as btnRefreshCID, then closes this dialog. Both steps are queued on the script
                // object and carried out by Execute.
                DialogOperationScript script=new DialogOperationScript(this);
                script.ClickOwnerButton(PageParam.GetRTrimString("btnRefreshCID"));
                script.CloseSelf();
                script.Execute();
            	}
            catch(Exception ex) {
                this.ShowMessage(sErrStep+" "+ex.Message);
                dberp.RollbackTrans();
                return false;
            	}

            return true;
        	}

        /// <summary>
        /// Replaces the stored codes "1" and "2" in the XLXSBJCL_BJHQ cell with text made of the
        /// code and a label, and leaves other codes as they are. btnSZHQ_Click compares against the
        /// full "2|" text, and btnWLHQ_Click against the part before "|". Changing this display
        /// format therefore changes both of those checks.
        /// </summary>
        protected override void Grid_RowDataBound(object sender,GridViewRowEventArgs e) {
            if(e.Row.RowType==DataControlRowType.DataRow) {
            	if(DetailGrid.GetCellByFieldName("XLXSBJCL_BJHQ",e.Row).Text.Trim().Equals("1")) DetailGrid.GetCellByFieldName("XLXSBJCL_BJHQ",e.Row).Text="1|材料行情";
                else if(DetailGrid.GetCellByFieldName("XLXSBJCL_BJHQ",e.Row).Text.Trim().Equals("2")) DetailGrid.GetCellByFieldName("XLXSBJCL_BJHQ",e.Row).Text="2|物料行情";
                }

            base.Grid_RowDataBound(sender,e);
        	}

        /// <summary>
        /// Runs when a grid price cell is edited. It keeps CLJG and HSJG of the row apart by the
        /// factor 1+XLXSBJCL_ZZSL/100 and returns the derived value through ResultPairs. It then
        /// writes both prices into this user's working copy: an update when a working row already
        /// exists, an insert otherwise.
        /// </summary>
        protected void grdSHD_CalculateField(object sender,CalculateFieldEventArgs e) {
            TDatabase dberp=TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL=new SqlBuilder(dberp);

            string sBJDID=PageParam.GetRTrimString("BJDID");
            // The working copy is the one whose id is held in the hidden field, the same id that
            // save copies from.
            string sVID=this.MaterialQuoteViewId.Value;
            // The user's RYID is the TZRYID key of the working row, the same key InsertVHQB and
            // InsertHQB use.
            string sTZRYID=CurSession.RYID;

            string sBJCLID=e.RowData["XLXSBJCL_BJCLID"].ToString().Trim();
            string sWSJG=e.RowData["CLJG"].ToString().Trim();
            string sHSJG=e.RowData["HSJG"].ToString().Trim();
            string sWSJGF=e.RowData["WSJGF"].ToString().Trim();
            string sHSJGF=e.RowData["HSJGF"].ToString().Trim();

            double tmpPrice,tmpPrice2;
            // Editing CLJG derives HSJG as the edited value times (1+ZZSL/100), rounded to
            // BJCLPriceDecimal places. For example, CLJG 100 with ZZSL 13 gives HSJG 100*1.13 =
            // 113. The stored CLJG comes from the row data.
            if(e.EventFieldName.Equals("CLJG")) {
                tmpPrice=NumberUtils.RoundX(CMISproConvert.StrToFloat(sWSJG),XLBJDUtils.BJCLPriceDecimal);

                tmpPrice2=NumberUtils.RoundX(CMISproConvert.StrToFloat(e.EventFieldValue)*(1+CMISproConvert.StrToFloat(e.RowData["XLXSBJCL_ZZSL"].ToString().Trim(),0)/100),XLBJDUtils.BJCLPriceDecimal);
                sWSJG=tmpPrice.ToString();
                sHSJG=tmpPrice2.ToString();

                // Only the derived price and the maintenance name, id and time go back to the
                // grid. The edited field itself is not returned.
                e.ResultPairs.Add("HSJG",tmpPrice2.ToString());

                e.ResultPairs.Add("V_XLXSBJDCLHQ_WHR",CurSession.UserName);
                e.ResultPairs.Add("V_XLXSBJDCLHQ_WHRID",CurSession.UserId);
                e.ResultPairs.Add("V_XLXSBJDCLHQ_WHSJ",DateTime.Now.ToString().Trim());
                }
            else if(e.EventFieldName.Equals("HSJG")) {
                // Editing HSJG divides instead. For example, HSJG 113 with ZZSL 13 gives CLJG
                // 113/1.13 = 100, again rounded to BJCLPriceDecimal places.
                tmpPrice=NumberUtils.RoundX(CMISproConvert.StrToFloat(e.EventFieldValue)/(1+CMISproConvert.StrToFloat(e.RowData["XLXSBJCL_ZZSL"].ToString().Trim(),0)/100),XLBJDUtils.BJCLPriceDecimal);
                tmpPrice2=NumberUtils.RoundX(CMISproConvert.StrToFloat(sHSJG),XLBJDUtils.BJCLPriceDecimal);
                sWSJG=tmpPrice.ToString();
                sHSJG=tmpPrice2.ToString();

                e.ResultPairs.Add("CLJG",tmpPrice.ToString());

                e.ResultPairs.Add("V_XLXSBJDCLHQ_WHR",CurSession.UserName);
                e.ResultPairs.Add("V_XLXSBJDCLHQ_WHRID",CurSession.UserId);
                e.ResultPairs.Add("V_XLXSBJDCLHQ_WHSJ",DateTime.Now.ToString().Trim());
                }
            else {
            	// An edit to any other column keeps both prices as read from the row and only
            	// rounds them.
            	tmpPrice=NumberUtils.RoundX(CMISproConvert.StrToFloat(sWSJG),XLBJDUtils.BJCLPriceDecimal);
            	tmpPrice2=NumberUtils.RoundX(CMISproConvert.StrToFloat(sHSJG),XLBJDUtils.BJCLPriceDecimal);
            	sWSJG=tmpPrice.ToString();
            	sHSJG=tmpPrice2.ToString();
            	}

            // A working row is keyed by BJCLID, BJDID, the working-copy id and the user's RYID.
            // Copies of the same BJDID held by different users therefore stay separate.
            SQL.Clear();
            SQL.Add(" select 1 from V_XLXSBJDCLHQ where V_XLXSBJDCLHQ_BJCLID = :pBJCLID and V_XLXSBJDCLHQ_BJDID = :pBJDID and V_XLXSBJDCLHQ_ID = :pVID and V_XLXSBJDCLHQ_TZRYID = :pRYID ");
            SQL.ParamByName("pBJCLID").Value=sBJCLID;
            SQL.ParamByName("pBJDID").Value=sBJDID;
            SQL.ParamByName("pVID").Value=sVID;
            SQL.ParamByName("pRYID").Value=sTZRYID;

            DataSet dsTmp=dberp.OpenDataSet(SQL);
            // The update branch rewrites only the two prices and the maintenance fields. WSJGF and
            // HSJGF are set only when the row is first inserted in the else branch.
            if(dsTmp.Tables[0].Rows.Count>0) {
            	SQL.Clear();
                SQL.Add(" update V_XLXSBJDCLHQ ");
                SQL.Add(" set V_XLXSBJDCLHQ_WSJG = :XLXSBJDCLHQ_WSJG,V_XLXSBJDCLHQ_HSJG=:XLXSBJDCLHQ_HSJG, ");
                SQL.Add(" V_XLXSBJDCLHQ_WHRID = :XLXSBJDCLHQ_WHRID, V_XLXSBJDCLHQ_WHR = :XLXSBJDCLHQ_WHR, V_XLXSBJDCLHQ_WHSJ = :XLXSBJDCLHQ_WHSJ");
                SQL.Add("  where V_XLXSBJDCLHQ_BJDID =:pBJDID and V_XLXSBJDCLHQ_BJCLID = :pBJCLID and V_XLXSBJDCLHQ_ID = :pVID and V_XLXSBJDCLHQ_TZRYID = :pRYID ");

                SQL.ParamByName("XLXSBJDCLHQ_WSJG").Value=sWSJG;
            	SQL.ParamByName("XLXSBJDCLHQ_HSJG").Value=sHSJG;

            	SQL.ParamByName("XLXSBJDCLHQ_WHR").Value=CurSession.UserName;
            	SQL.ParamByName("XLXSBJDCLHQ_WHRID").Value=CurSession.UserId;
            	SQL.ParamByName("XLXSBJDCLHQ_WHSJ").Value=DateTime.Now;
            	
                SQL.ParamByName("pBJCLID").Value=sBJCLID;
                SQL.ParamByName("pBJDID").Value=sBJDID;
                SQL.ParamByName("pVID").Value=sVID;
                SQL.ParamByName("pRYID").Value=sTZRYID;

                dberp.ExecSQL(SQL);
            	}
			else {
            	// A new working row takes TZRYGH and TZRYMC from the session and TIMESTAMP from
            	// MISproUtils.GetServerTime. The maintenance time WHSJ comes from DateTime.Now on
            	// the web server.
            	SQL.Clear();
                SQL.Add(" insert into V_XLXSBJDCLHQ(  ");
                SQL.Add("  V_XLXSBJDCLHQ_BJCLID,V_XLXSBJDCLHQ_BJDID, V_XLXSBJDCLHQ_WSJG,V_XLXSBJDCLHQ_HSJG, V_XLXSBJDCLHQ_WSJGF,V_XLXSBJDCLHQ_HSJGF, ");
                SQL.Add("  V_XLXSBJDCLHQ_ID,V_XLXSBJDCLHQ_TZRYID,V_XLXSBJDCLHQ_TZRYGH,V_XLXSBJDCLHQ_TZRYMC,V_XLXSBJDCLHQ_TIMESTAMP,V_XLXSBJDCLHQ_WHRID, V_XLXSBJDCLHQ_WHR, V_XLXSBJDCLHQ_WHSJ  )");
                SQL.Add(" values(");
                SQL.Add("  :XLXSBJDCLHQ_BJCLID, :XLXSBJDCLHQ_BJDID, :XLXSBJDCLHQ_WSJG,:XLXSBJDCLHQ_HSJG, :XLXSBJDCLHQ_WSJGF, :XLXSBJDCLHQ_HSJGF,");
                SQL.Add("  :pVID,:pRYID,:pRYGH,:pRYMC,:pTIMESTAMP,:XLXSBJDCLHQ_WHRID, :XLXSBJDCLHQ_WHR, :XLXSBJDCLHQ_WHSJ )");

                SQL.ParamByName("XLXSBJDCLHQ_BJCLID").Value=sBJCLID;
                SQL.ParamByName("XLXSBJDCLHQ_BJDID").Value=sBJDID;
                SQL.ParamByName("pVID").Value=sVID;
                SQL.ParamByName("pRYID").Value=sTZRYID;
                SQL.ParamByName("pRYGH").Value=CurSession.UserId;
                SQL.ParamByName("pRYMC").Value=CurSession.UserName;
                SQL.ParamByName("pTIMESTAMP").Value=MISproUtils.GetServerTime();
                SQL.ParamByName("XLXSBJDCLHQ_WSJG").Value=sWSJG;
                SQL.ParamByName("XLXSBJDCLHQ_HSJG").Value=sHSJG;
                SQL.ParamByName("XLXSBJDCLHQ_WSJGF").Value=sWSJGF;
                SQL.ParamByName("XLXSBJDCLHQ_HSJGF").Value=sHSJGF;

                SQL.ParamByName("XLXSBJDCLHQ_WHR").Value=CurSession.UserName;
            	SQL.ParamByName("XLXSBJDCLHQ_WHRID").Value=CurSession.UserId;
            	SQL.ParamByName("XLXSBJDCLHQ_WHSJ").Value=DateTime.Now;

                dberp.ExecSQL(SQL);
				}
        	}

        /// <summary>
        /// Chooses which goods-price button shows. When the BJFLID record has TZWLHQ "Y",
        /// AdjustGoodsQuoteButton is shown in place of GoodsQuoteButton. Otherwise
        /// AdjustGoodsQuoteButton is hidden, and GoodsQuoteButton shows only if the XLXSBJCL query
        /// returns a row with BJHQ "2".
        /// </summary>
        private void InitControl() {
            TDatabase dberp=TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL=new SqlBuilder(dberp);

            SQL.Clear();
            SQL.Add("select 1 from XLXSBJFL where XLXSBJFL_BJFLID=:pBJFLID and XLXSBJFL_TZWLHQ='Y'");
            SQL.ParamByName("pBJFLID").Value=PageParam.GetRTrimString("BJFLID");
            if(dberp.OpenDataSet(SQL).Tables[0].Rows.Count>0) {
            	this.AdjustGoodsQuoteButton.Visible=true;
            	this.GoodsQuoteButton.Visible=false;
            	}
            else {
            	this.AdjustGoodsQuoteButton.Visible=false;

            	SQL.Clear();
	            SQL.Add("select  top 1 XLXSBJCL_BJHQ from XLXSBJCL where XLXSBJCL_BJHQ = '2' ");
	            DataSet dsMain=dberp.OpenDataSet(SQL);
	            if(dsMain.Tables[0].Rows.Count>0) {
	            	this.GoodsQuoteButton.Visible=true;
	            	}
            	else {
            		this.GoodsQuoteButton.Visible=false;
            		}
            	}
        	}

        /// <summary>
        /// Returns the trimmed BJCLMC for an id, or "" when no row matches. btnUpdCLHQ_Click and
        /// the menu handler treat that "" as meaning that TBJCLID or LBJCLID names no material.
        /// </summary>
        private string GetBJCLMC(string sBJCLID) {
            TDatabase dberp=TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL=new SqlBuilder(dberp);

            SQL.Clear();
            SQL.Add(" select XLXSBJCL_BJCLMC from XLXSBJCL ");
            SQL.Add(" where XLXSBJCL_BJCLID = :XLXSBJCL_BJCLID ");
            SQL.ParamByName("XLXSBJCL_BJCLID").Value=sBJCLID;
            DataSet dsTmp=dberp.OpenDataSet(SQL);
            if(dsTmp.Tables[0].Rows.Count>0) {
                return dsTmp.Tables[0].Rows[0]["XLXSBJCL_BJCLMC"].ToString().Trim();
            	}
            else {
                return "";
                }
        	}

        /// <summary>
        /// Recomputes the XLXSBJDMX rows of one BJDID in three statements, and only for LJJCLLX
        /// "2", "3" or "4"; other values do nothing. Rows whose CLCBJCLSDBZ is not "Y" get a new
        /// rate CLCBJCL derived from their amount. Rows with CLCBJCLSDBZ "Y" and BJSDBZ not "Y"
        /// keep their rate instead and get a new amount, unit price and JGBBJ difference derived
        /// from it: first exactly, then with CPBJ snapped to CPBJMRXSWS decimals.
        /// </summary>
        public static void UpdateLJJCL(TDatabase dberp,SqlBuilder SQL,string sBJDID,string sJCLLX,string sLJJCLLX,string sCPBJMRXSWS,string sBJU002) {
            // iBJU002 sets the rounding places of the JGBBJJCE differences and is one input to the
            // CPBJ rounding below.
            int iBJU002=string.IsNullOrEmpty(sBJU002)?5:CMISproConvert.StrToInt(sBJU002);
            if(iBJU002<0) iBJU002=0;
            else if(iBJU002>8) iBJU002=8;

            if(sLJJCLLX.Equals("2")||sLJJCLLX.Equals("3")||sLJJCLLX.Equals("4")) {
            	SQL.Clear();
            	// The rate compares the amount BJJE with the cost BJDHQCLCB*BJSL. With BJJE 1000
            	// and a cost of 800, type 2 gives 100*(1000-800)/1000 = 20, type 3 gives
            	// 100*200/800 = 25, and type 4 gives 100*800/1000 = 80. A zero denominator yields
            	// a rate of 0 instead of an error.
            	if(sLJJCLLX.Equals("2")) SQL.Add("update XLXSBJDMX set XLXSBJDMX_CLCBJCL=RoundFix(case when XLXSBJDMX_BJJE=0 then 0 else 100*(XLXSBJDMX_BJJE-RoundFix(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL,2))/XLXSBJDMX_BJJE end,2)");
            	else if(sLJJCLLX.Equals("3")) SQL.Add("update XLXSBJDMX set XLXSBJDMX_CLCBJCL=RoundFix(case when XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL=0 then 0 else 100*(XLXSBJDMX_BJJE-RoundFix(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL,2))/(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL) end,2)");
                else SQL.Add("update XLXSBJDMX set XLXSBJDMX_CLCBJCL=RoundFix(case when XLXSBJDMX_BJJE=0 then 0 else 100*(RoundFix(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL,2))/XLXSBJDMX_BJJE end,2)");
                SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID");
                SQL.Add("   and XLXSBJDMX_CLCBJCLSDBZ<>'Y'");
                SQL.ParamByName("pBJDID").Value=sBJDID;
                dberp.ExecSQL(SQL);

                string sExp="";
                // sExp turns each rate back into an amount from the cost. Type 2 gives
                // 800/(1-20/100) = 1000, type 3 gives 800*(1+25/100) = 1000, and type 4 gives
                // 800/(80/100) = 1000. The guards return 0 where the division would be by zero,
                // and for types 2 and 3 also when BJSL is 0.
                if(sLJJCLLX.Equals("2")) sExp="RoundFix(case WHEN XLXSBJDMX_CLCBJCL = 100  OR XLXSBJDMX_BJSL=0 THEN 0 else XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL/(1-XLXSBJDMX_CLCBJCL/100.0) END,2)";
                else if(sLJJCLLX.Equals("3")) sExp="RoundFix(case WHEN XLXSBJDMX_BJSL=0 THEN 0 else XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL*(1+XLXSBJDMX_CLCBJCL/100.0) END,2)";
                else sExp="RoundFix(case WHEN XLXSBJDMX_CLCBJCL = 0 THEN 0 else XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL/(XLXSBJDMX_CLCBJCL/100.0) END,2)";

                SQL.Clear();
                SQL.Add(" update XLXSBJDMX set ");
                // TZBJJE is kept out of the unit price: TZQBJJE and CPBJ use sExp minus TZBJJE,
                // while BJJE takes the whole sExp. CPBJ is rounded to the larger of CPBJMRXSWS and
                // iBJU002 places, so 2 and 5 give 5 places. TZCPBJ is the percent change of that
                // unit price against TZQCPBJ, and it is 0 when TZQCPBJ or BJSL is 0.
                SQL.Add(" XLXSBJDMX_TZQBJJE=RoundFix("+sExp+" - XLXSBJDMX_TZBJJE,2),");
                SQL.Add(" XLXSBJDMX_CPBJ=case when XLXSBJDMX_BJSL = 0 then 0 else RoundFix(("+sExp+" - XLXSBJDMX_TZBJJE)/XLXSBJDMX_BJSL,"+Math.Max(CMISproConvert.StrToInt(sCPBJMRXSWS),iBJU002)+" ) end, ");
                SQL.Add(" XLXSBJDMX_TZCPBJ=case when XLXSBJDMX_TZQCPBJ=0 or XLXSBJDMX_BJSL = 0 then 0 else 100*(("+sExp+" - XLXSBJDMX_TZBJJE)/XLXSBJDMX_BJSL-XLXSBJDMX_TZQCPBJ)/XLXSBJDMX_TZQCPBJ end,");
                SQL.Add(" XLXSBJDMX_BJJE="+sExp+",");

                // JCLLX picks how the amount is compared with the JGBBJ total JGBBJ*BJSL. "1"
                // measures the difference as a share of the new amount. "2" measures it as a share
                // of the JGBBJ total, with the sign reversed. "3" uses a plain ratio and sets the
                // difference amount to 0. "4" measures it as a share of the JGBBJ total. Any other
                // value sets both columns to 0.
                if(sJCLLX.Equals("1")) {
                    SQL.Add("XLXSBJDMX_JGBBJJCL =case when "+sExp+"=0.0 then 0.0 else RoundFix(100*("+sExp+"-XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/("+sExp+"),2) end,");
                    SQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix("+sExp+"-RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2),"+iBJU002+")  ");
            		}
            	else if(sJCLLX.Equals("2")) {
                    SQL.Add("XLXSBJDMX_JGBBJJCL =case when XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL-"+sExp+")/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                    SQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix(RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)-"+sExp+","+iBJU002+") ");
            		}
            	else if(sJCLLX.Equals("3")) {
                    SQL.Add("XLXSBJDMX_JGBBJJCL =case when "+sExp+"=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/("+sExp+"),2) end,");
                    SQL.Add("XLXSBJDMX_JGBBJJCE =0  ");
            		}
            	else if(sJCLLX.Equals("4")) {
                    SQL.Add("XLXSBJDMX_JGBBJJCL =case when XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*("+sExp+" - XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                    SQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix("+sExp+" - RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2),"+iBJU002+") ");
            		}
            	else {
                    SQL.Add("XLXSBJDMX_JGBBJJCL=0,");
                    SQL.Add("XLXSBJDMX_JGBBJJCE=0 ");
                	}

                // The filter limits this statement to rows with a fixed rate (CLCBJCLSDBZ "Y")
                // that are not marked BJSDBZ "Y", which is the opposite set to the first
                // statement.
                SQL.Add(" from ");
                SQL.Add(" XLXSBJDMX");
                SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID  ");
                SQL.Add("   and XLXSBJDMX_BJSDBZ<>'Y'");
                SQL.Add("   and XLXSBJDMX_CLCBJCLSDBZ='Y'");
                SQL.ParamByName("pBJDID").Value=sBJDID;
                dberp.ExecSQL(SQL);

                // sPower is 10 to the power of minus CPBJMRXSWS, formatted with nine decimals.
                // With CPBJMRXSWS 2 it is 0.010000000, and RoundFix(CPBJ/sPower,0)*sPower keeps
                // CPBJ to steps of 0.01. sJE rebuilds the amount from that snapped unit price:
                // snapped CPBJ times BJSL, rounded to 2 places, plus TZBJJE.
                string sPower=Math.Pow(10,-1*CMISproConvert.StrToFloat(sCPBJMRXSWS)).ToString("F9");
                string sJE=string.Format("(RoundFix(RoundFix(XLXSBJDMX_CPBJ/{0},0)*{0}*XLXSBJDMX_BJSL,2)+XLXSBJDMX_TZBJJE)",sPower);

                // Within one UPDATE, every column read on the right-hand side sees the row as it
                // was before the statement. Each expression here therefore reads the CPBJ written
                // by the previous statement and snaps it again itself, rather than seeing the new
                // CPBJ.
                SQL.Clear();
                SQL.Add(" update XLXSBJDMX set ");
                SQL.Add(string.Format(" XLXSBJDMX_CPBJ=RoundFix(XLXSBJDMX_CPBJ/{0},0)*{0},",sPower));
                SQL.Add(string.Format(" XLXSBJDMX_TZCPBJ=case when XLXSBJDMX_TZQCPBJ=0 then 0 else 100*(RoundFix(XLXSBJDMX_CPBJ/{0},0)*{0}-XLXSBJDMX_TZQCPBJ)/XLXSBJDMX_TZQCPBJ end,",sPower));
                SQL.Add(string.Format(" XLXSBJDMX_TZQBJJE=RoundFix(RoundFix(XLXSBJDMX_CPBJ/{0},0)*{0}*XLXSBJDMX_BJSL,2),",sPower));
                SQL.Add(" XLXSBJDMX_BJJE="+sJE+",");

                if(sJCLLX.Equals("1")) {
                    SQL.Add("XLXSBJDMX_JGBBJJCL =case when "+sJE+"=0.0 then 0.0 else RoundFix(100*("+sJE+"-XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/("+sJE+"),2) end,");
                    SQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix("+sJE+"-RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2),"+iBJU002+"), ");
            		}
            	else if(sJCLLX.Equals("2")) {
                    SQL.Add("XLXSBJDMX_JGBBJJCL =case when XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL-"+sJE+")/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                    SQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix(RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)-"+sJE+","+iBJU002+"), ");
            		}
            	else if(sJCLLX.Equals("3")) {
                    SQL.Add("XLXSBJDMX_JGBBJJCL =case when "+sJE+"=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/("+sJE+"),2) end,");
                    SQL.Add("XLXSBJDMX_JGBBJJCE =0, ");
            		}
            	else if(sJCLLX.Equals("4")) {
                    SQL.Add("XLXSBJDMX_JGBBJJCL =case when XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*("+sJE+" - XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                    SQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix("+sJE+" - RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2),"+iBJU002+"), ");
            		}
            	else {
                    SQL.Add("XLXSBJDMX_JGBBJJCL=0,");
                    SQL.Add("XLXSBJDMX_JGBBJJCE=0,");
                	}

                // The rate CLCBJCL is finally recomputed from the snapped amount sJE with the
                // formula of its type. After rounding, the stored rate can therefore move slightly
                // away from the rate these rows were fixed at.
                if(sLJJCLLX.Equals("2")) SQL.Add("XLXSBJDMX_CLCBJCL =case when "+sJE+"=0.0 then 0.0 else RoundFix(100*("+sJE+"-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/("+sJE+"),2) end");
                else if(sLJJCLLX.Equals("3")) SQL.Add("XLXSBJDMX_CLCBJCL =case when XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*("+sJE+"-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL),2) end");
                else SQL.Add("XLXSBJDMX_CLCBJCL =case when "+sJE+"=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/("+sJE+"),2) end");

	            SQL.Add(" from XLXSBJDMX");
	            SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID  ");
                SQL.Add("   and XLXSBJDMX_BJSDBZ<>'Y'");
                SQL.Add("   and XLXSBJDMX_CLCBJCLSDBZ='Y'");
	            SQL.ParamByName("pBJDID").Value=sBJDID;
	            dberp.ExecSQL(SQL);
            	}
        	}

        /// <summary>
        /// Acts only for BJLJJCLLX "1" and otherwise does nothing. It sets JGBBJLJJCL on every
        /// XLXSBJDMX row of the BJDID to the percent by which JGBBJ exceeds BJDHQCLCB, both taken
        /// times BJSL. For example, JGBBJ 50, cost 40 and BJSL 10 give 100*(500-400)/500 = 20. A
        /// zero JGBBJ total yields 0.
        /// </summary>
        public static void UpdateBJLJJCL(TDatabase dberp,SqlBuilder SQL,string sBJDID,string sBJLJJCLLX) {
            if(sBJLJJCLLX.Equals("1")) {
                SQL.Clear();
                SQL.Add("update XLXSBJDMX set XLXSBJDMX_JGBBJLJJCL =case XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ when 0 then 0 else RoundFix((XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ - XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/ (XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) * 100,2) end  ");
                SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID ");
                SQL.ParamByName("pBJDID").Value=sBJDID;
                dberp.ExecSQL(SQL);
            	}
        	}

        /// <summary>
        /// Builds this user's working copy of one BJDID. The same steps run for the material table
        /// and then the goods table. The user's earlier working rows for that BJDID are deleted,
        /// and one more than the GetMaxXH result becomes the new working id. That id is stored in
        /// the hidden field for later postbacks, and the saved rows are copied in under it with the
        /// user's RYID, UserId and UserName and the server time. Maintenance fields are copied
        /// unchanged from the saved rows.
        /// </summary>
        private void InsertVHQB(string sBJDID) {
        	TDatabase dberp=TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL=new SqlBuilder(dberp);

            SQL.Clear();
            SQL.Add(" delete from V_XLXSBJDCLHQ where V_XLXSBJDCLHQ_TZRYID = :pTZRYID and V_XLXSBJDCLHQ_BJDID = :pBJDID ");
            SQL.ParamByName("pTZRYID").Value=CurSession.RYID;
            SQL.ParamByName("pBJDID").Value=sBJDID;
            dberp.ExecSQL(SQL);

            int iTmp=CMISproDataBase.GetMaxXH("DBERP","V_XLXSBJDCLHQ","V_XLXSBJDCLHQ_ID","")+1;
            this.MaterialQuoteViewId.Value=iTmp.ToString().Trim();

            SQL.Clear();
            SQL.Add(" insert into V_XLXSBJDCLHQ(V_XLXSBJDCLHQ_BJDID,V_XLXSBJDCLHQ_BJCLID,V_XLXSBJDCLHQ_WSJG,V_XLXSBJDCLHQ_HSJG,V_XLXSBJDCLHQ_WSJGF,V_XLXSBJDCLHQ_HSJGF, ");
            SQL.Add(" V_XLXSBJDCLHQ_JGYBJCLID1,V_XLXSBJDCLHQ_WSJG1,V_XLXSBJDCLHQ_HSJG1,V_XLXSBJDCLHQ_JGBL1, ");
            SQL.Add(" V_XLXSBJDCLHQ_ID,V_XLXSBJDCLHQ_TZRYID,V_XLXSBJDCLHQ_TZRYGH,V_XLXSBJDCLHQ_TZRYMC,V_XLXSBJDCLHQ_TIMESTAMP,V_XLXSBJDCLHQ_WHR,V_XLXSBJDCLHQ_WHRID,V_XLXSBJDCLHQ_WHSJ)");
            SQL.Add(" select XLXSBJDCLHQ_BJDID,XLXSBJDCLHQ_BJCLID,XLXSBJDCLHQ_WSJG,XLXSBJDCLHQ_HSJG,XLXSBJDCLHQ_WSJGF,XLXSBJDCLHQ_HSJGF, ");
            SQL.Add(" XLXSBJDCLHQ_JGYBJCLID1,XLXSBJDCLHQ_WSJG1,XLXSBJDCLHQ_HSJG1,XLXSBJDCLHQ_JGBL1, ");
            SQL.Add(" :V_XLXSBJDCLHQ_ID,:V_XLXSBJDCLHQ_TZRYID,:V_XLXSBJDCLHQ_TZRYGH,:V_XLXSBJDCLHQ_TZRYMC,:V_XLXSBJDCLHQ_TIMESTAMP,XLXSBJDCLHQ_WHR,XLXSBJDCLHQ_WHRID,XLXSBJDCLHQ_WHSJ ");
            SQL.Add(" from XLXSBJDCLHQ where XLXSBJDCLHQ_BJDID = :pBJDID ");
            SQL.ParamByName("V_XLXSBJDCLHQ_ID").Value=this.MaterialQuoteViewId.Value;
            SQL.ParamByName("V_XLXSBJDCLHQ_TZRYID").Value=CurSession.RYID;
            SQL.ParamByName("V_XLXSBJDCLHQ_TZRYGH").Value=CurSession.UserId;
            SQL.ParamByName("V_XLXSBJDCLHQ_TZRYMC").Value=CurSession.UserName;
            SQL.ParamByName("V_XLXSBJDCLHQ_TIMESTAMP").Value=MISproUtils.GetServerTime();
            SQL.ParamByName("pBJDID").Value=sBJDID;
            dberp.ExecSQL(SQL);

            SQL.Clear();
            SQL.Add(" delete from V_XLXSBJDWLHQ where V_XLXSBJDWLHQ_TZRYID = :pTZRYID and V_XLXSBJDWLHQ_BJDID = :pBJDID ");
            SQL.ParamByName("pTZRYID").Value=CurSession.RYID;
            SQL.ParamByName("pBJDID").Value=sBJDID;
            dberp.ExecSQL(SQL);

            int iTmp2=CMISproDataBase.GetMaxXH("DBERP","V_XLXSBJDWLHQ","V_XLXSBJDWLHQ_ID","")+1;
            this.GoodsQuoteViewId.Value=iTmp2.ToString().Trim();

            SQL.Clear();
            SQL.Add(" insert into V_XLXSBJDWLHQ(V_XLXSBJDWLHQ_BJDID,V_XLXSBJDWLHQ_WLID,V_XLXSBJDWLHQ_WSJG,V_XLXSBJDWLHQ_HSJG,V_XLXSBJDWLHQ_WSJGF,V_XLXSBJDWLHQ_HSJGF, ");
            SQL.Add(" V_XLXSBJDWLHQ_JGYBJCLID1,V_XLXSBJDWLHQ_WSJG1,V_XLXSBJDWLHQ_HSJG1,V_XLXSBJDWLHQ_JGBL1, ");
            SQL.Add(" V_XLXSBJDWLHQ_ID,V_XLXSBJDWLHQ_TZRYID,V_XLXSBJDWLHQ_TZRYGH,V_XLXSBJDWLHQ_TZRYMC,V_XLXSBJDWLHQ_TIMESTAMP,V_XLXSBJDWLHQ_WHR,V_XLXSBJDWLHQ_WHRID,V_XLXSBJDWLHQ_WHSJ)");
            SQL.Add(" select XLXSBJDWLHQ_BJDID,XLXSBJDWLHQ_WLID,XLXSBJDWLHQ_WSJG,XLXSBJDWLHQ_HSJG,XLXSBJDWLHQ_WSJGF,XLXSBJDWLHQ_HSJGF, ");
            SQL.Add(" XLXSBJDWLHQ_JGYBJCLID1,XLXSBJDWLHQ_WSJG1,XLXSBJDWLHQ_HSJG1,XLXSBJDWLHQ_JGBL1, ");
            SQL.Add(" :V_XLXSBJDWLHQ_ID,:V_XLXSBJDWLHQ_TZRYID,:V_XLXSBJDWLHQ_TZRYGH,:V_XLXSBJDWLHQ_TZRYMC,:V_XLXSBJDWLHQ_TIMESTAMP,XLXSBJDWLHQ_WHR,XLXSBJDWLHQ_WHRID,XLXSBJDWLHQ_WHSJ ");
            SQL.Add(" from XLXSBJDWLHQ where XLXSBJDWLHQ_BJDID = :pBJDID ");
            SQL.ParamByName("V_XLXSBJDWLHQ_ID").Value=this.GoodsQuoteViewId.Value;
            SQL.ParamByName("V_XLXSBJDWLHQ_TZRYID").Value=CurSession.RYID;
            SQL.ParamByName("V_XLXSBJDWLHQ_TZRYGH").Value=CurSession.UserId;
            SQL.ParamByName("V_XLXSBJDWLHQ_TZRYMC").Value=CurSession.UserName;
            SQL.ParamByName("V_XLXSBJDWLHQ_TIMESTAMP").Value=MISproUtils.GetServerTime();
            SQL.ParamByName("pBJDID").Value=sBJDID;
            dberp.ExecSQL(SQL);
            }

        /// <summary>
        /// Moves a working copy into the saved tables within the caller's transaction. Rows that
        /// match the BJDID, the user id and the working id are inserted into XLXSBJDCLHQ or
        /// XLXSBJDWLHQ, then deleted from V_XLXSBJDCLHQ or V_XLXSBJDWLHQ. Nothing checks for saved
        /// rows already present, which is why Master_OnOK deletes them first. The per-user columns
        /// such as TZRYID and TIMESTAMP are not carried over.
        /// </summary>
        private void InsertHQB(TDatabase dberp,string sBJDID,string sTZRYID,string sCLVID,string sWLVID) {
            SqlBuilder SQL=new SqlBuilder(dberp);

            SQL.Clear();
            SQL.Add(" insert into XLXSBJDCLHQ(XLXSBJDCLHQ_BJDID,XLXSBJDCLHQ_BJCLID,XLXSBJDCLHQ_WSJG,XLXSBJDCLHQ_HSJG,XLXSBJDCLHQ_WSJGF,XLXSBJDCLHQ_HSJGF, ");
            SQL.Add(" XLXSBJDCLHQ_JGYBJCLID1,XLXSBJDCLHQ_WSJG1,XLXSBJDCLHQ_HSJG1,XLXSBJDCLHQ_JGBL1, ");
            SQL.Add(" XLXSBJDCLHQ_WHR,XLXSBJDCLHQ_WHRID,XLXSBJDCLHQ_WHSJ)");
            SQL.Add(" select V_XLXSBJDCLHQ_BJDID,V_XLXSBJDCLHQ_BJCLID,V_XLXSBJDCLHQ_WSJG,V_XLXSBJDCLHQ_HSJG,V_XLXSBJDCLHQ_WSJGF,V_XLXSBJDCLHQ_HSJGF, ");
            SQL.Add(" V_XLXSBJDCLHQ_JGYBJCLID1,V_XLXSBJDCLHQ_WSJG1,V_XLXSBJDCLHQ_HSJG1,V_XLXSBJDCLHQ_JGBL1, ");
            SQL.Add(" V_XLXSBJDCLHQ_WHR,V_XLXSBJDCLHQ_WHRID,V_XLXSBJDCLHQ_WHSJ ");
            SQL.Add(" from V_XLXSBJDCLHQ where V_XLXSBJDCLHQ_BJDID = :pBJDID and V_XLXSBJDCLHQ_TZRYID = :pTZRYID and V_XLXSBJDCLHQ_ID = :pCLVID ");
            SQL.ParamByName("pBJDID").Value=sBJDID;
            SQL.ParamByName("pTZRYID").Value=sTZRYID;
            SQL.ParamByName("pCLVID").Value=sCLVID;
            dberp.ExecSQL(SQL);

            SQL.Clear();
            SQL.Add(" delete from V_XLXSBJDCLHQ where V_XLXSBJDCLHQ_TZRYID = :pTZRYID and V_XLXSBJDCLHQ_BJDID = :pBJDID and V_XLXSBJDCLHQ_ID = :pCLVID  ");
            SQL.ParamByName("pTZRYID").Value=sTZRYID;
            SQL.ParamByName("pBJDID").Value=sBJDID;
            SQL.ParamByName("pCLVID").Value=sCLVID;
            dberp.ExecSQL(SQL);

            SQL.Clear();
            SQL.Add(" insert into XLXSBJDWLHQ(XLXSBJDWLHQ_BJDID,XLXSBJDWLHQ_WLID,XLXSBJDWLHQ_WSJG,XLXSBJDWLHQ_HSJG,XLXSBJDWLHQ_WSJGF,XLXSBJDWLHQ_HSJGF, ");
            SQL.Add(" XLXSBJDWLHQ_JGYBJCLID1,XLXSBJDWLHQ_WSJG1,XLXSBJDWLHQ_HSJG1,XLXSBJDWLHQ_JGBL1, ");
            SQL.Add(" XLXSBJDWLHQ_WHR,XLXSBJDWLHQ_WHRID,XLXSBJDWLHQ_WHSJ)");
            SQL.Add(" select V_XLXSBJDWLHQ_BJDID,V_XLXSBJDWLHQ_WLID,V_XLXSBJDWLHQ_WSJG,V_XLXSBJDWLHQ_HSJG,V_XLXSBJDWLHQ_WSJGF,V_XLXSBJDWLHQ_HSJGF, ");
            SQL.Add(" V_XLXSBJDWLHQ_JGYBJCLID1,V_XLXSBJDWLHQ_WSJG1,V_XLXSBJDWLHQ_HSJG1,V_XLXSBJDWLHQ_JGBL1, ");
            SQL.Add(" V_XLXSBJDWLHQ_WHR,V_XLXSBJDWLHQ_WHRID,V_XLXSBJDWLHQ_WHSJ ");
            SQL.Add(" from V_XLXSBJDWLHQ where V_XLXSBJDWLHQ_BJDID = :pBJDID and V_XLXSBJDWLHQ_TZRYID = :pTZRYID and V_XLXSBJDWLHQ_ID = :pWLVID ");
            SQL.ParamByName("pBJDID").Value=sBJDID;
            SQL.ParamByName("pTZRYID").Value=sTZRYID;
            SQL.ParamByName("pWLVID").Value=sWLVID;
            dberp.ExecSQL(SQL);

            SQL.Clear();
            SQL.Add(" delete from V_XLXSBJDWLHQ where V_XLXSBJDWLHQ_TZRYID = :pTZRYID and V_XLXSBJDWLHQ_BJDID = :pBJDID and V_XLXSBJDWLHQ_ID = :pWLVID ");
            SQL.ParamByName("pTZRYID").Value=CurSession.RYID;
            SQL.ParamByName("pBJDID").Value=sBJDID;
            SQL.ParamByName("pWLVID").Value=sWLVID;
            dberp.ExecSQL(SQL);
            }

        /// <summary>
        /// Returns the V_XLXSBJDCLHQ_ID of the first row found for the user and BJDID, or "" when
        /// the user has no working material rows.
        /// </summary>
        private string GetVID(string sBJDID,string sTZRYID) {
            string sVID="";
            TDatabase dberp=TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL=new SqlBuilder(dberp);

            SQL.Clear();
            SQL.Add(" select V_XLXSBJDCLHQ_ID from V_XLXSBJDCLHQ where V_XLXSBJDCLHQ_TZRYID = :pTZRYID and V_XLXSBJDCLHQ_BJDID = :pBJDID ");

            SQL.ParamByName("pTZRYID").Value=sTZRYID;
            SQL.ParamByName("pBJDID").Value=sBJDID;

            DataSet dsMain=dberp.OpenDataSet(SQL);
            if(dsMain.Tables[0].Rows.Count>0) {
                sVID=dsMain.Tables[0].Rows[0]["V_XLXSBJDCLHQ_ID"].ToString().Trim();
            	}

            return sVID;
        	}

        /// <summary>
        /// Opens the XLBJD_JGFLDInfo.aspx dialog for the selected row. It requires a selection and
        /// refuses rows shown with BJHQ code 2. It also refuses materials that are neither some
        /// row's JGYBJCLID nor carry a non-blank JGYBJCLID of their own. The dialog receives the
        /// row's prices, both working-copy ids and btnCallBack's client id.
        /// </summary>
        protected void btnSZHQ_Click(object sender,EventArgs e) {
            if(DetailGrid.SelectedIndex<0) {
                this.ShowMessage("请选择需要处理的记录！");
                return;
            	}

            if(DetailGrid.GetValueByFieldName("XLXSBJCL_BJHQ",DetailGrid.NewRows[DetailGrid.SelectedIndex]).Trim().Equals("2|物料行情")) {
                this.ShowMessage("仅能选择“报价行情”为“1|材料行情”的报价材料！");
                return;
            	}

            TDatabase dberp=TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL=new SqlBuilder(dberp);

            string sBJCLID=DetailGrid.GetValueByFieldName("XLXSBJCL_BJCLID",DetailGrid.NewRows[DetailGrid.SelectedIndex]).Trim();
            string sCLJG=DetailGrid.GetValueByFieldName("CLJG",DetailGrid.NewRows[DetailGrid.SelectedIndex]).Trim();
            string sHSJG=DetailGrid.GetValueByFieldName("HSJG",DetailGrid.NewRows[DetailGrid.SelectedIndex]).Trim();
            string sZZSL=DetailGrid.GetValueByFieldName("XLXSBJCL_ZZSL",DetailGrid.NewRows[DetailGrid.SelectedIndex]).Trim();
            string sWSJGF=DetailGrid.GetValueByFieldName("WSJGF",DetailGrid.NewRows[DetailGrid.SelectedIndex]).Trim();
            string sHSJGF=DetailGrid.GetValueByFieldName("HSJGF",DetailGrid.NewRows[DetailGrid.SelectedIndex]).Trim();
            string sJGYBJCLID1=DetailGrid.GetValueByFieldName("V_XLXSBJDCLHQ_JGYBJCLID1",DetailGrid.NewRows[DetailGrid.SelectedIndex]).Trim();
            string sJGBL1="";
            string sJCCLJG="";
            string sJCHSJG="";

            SQL.Clear();
            SQL.Add(" select 1 from XLXSBJCL  "+
                " where XLXSBJCL_JGYBJCLID = :pJGYBJCLID or (XLXSBJCL_BJCLID  =:pBJCLID and isnull(XLXSBJCL_JGYBJCLID,' ') <>' ' ) ");
            SQL.ParamByName("pJGYBJCLID").Value=sBJCLID;
            SQL.ParamByName("pBJCLID").Value=sBJCLID;

            if(dberp.OpenDataSet(SQL).Tables[0].Rows.Count==0) {
                this.ShowMessage("当前报价材料非加工料或加工原料！");
                return;
                }

            // When the row has a JGYBJCLID1, JCCLJG and JCHSJG are taken from the grid row whose
            // BJCLID equals it. If several rows match, the last one wins. With no match, both stay
            // empty.
            if(!sJGYBJCLID1.Trim().Equals("")) {
                sJGBL1=DetailGrid.GetValueByFieldName("V_XLXSBJDCLHQ_JGBL1",DetailGrid.NewRows[DetailGrid.SelectedIndex]).Trim();
                foreach(GridViewRow row in DetailGrid.NewRows) {
                    if(DetailGrid.GetValueByFieldName("XLXSBJCL_BJCLID",row).ToString().Trim().Equals(sJGYBJCLID1.Trim())) {
                        sJCCLJG=DetailGrid.GetValueByFieldName("CLJG",row).ToString().Trim();
                        sJCHSJG=DetailGrid.GetValueByFieldName("HSJG",row).ToString().Trim();
                        }
                    }
                }

            TPageParams Param=new TPageParams();
            Param.UrlPath="XLBJD_JGFLDInfo.aspx";
            Param.Title="设置加工料/加工原料行情";
            Param.AddString("BJCLID",sBJCLID);
            Param.AddString("CLJG",sCLJG);
            Param.AddString("HSJG",sHSJG);
            Param.AddString("ZZSL",sZZSL);
            Param.AddString("WSJGF",sWSJGF);
            Param.AddString("HSJGF",sHSJGF);
            Param.AddString("JCCLJG",sJCCLJG);
            Param.AddString("JCHSJG",sJCHSJG);
            Param.AddString("JGYBJCLID1",sJGYBJCLID1);
            Param.AddString("JGBL1",sJGBL1);
            Param.AddString("JGBID",PageParam.GetRTrimString("JGBID"));
            Param.AddString("BJDHQLY",PageParam.GetRTrimString("BJDHQLY"));
            Param.AddString("BJLY",PageParam.GetRTrimString("BJLY"));
            Param.AddString("BJRQ",PageParam.GetRTrimString("BJRQ"));
            Param.AddString("BJFLID",PageParam.GetRTrimString("BJFLID"));
            Param.AddString("BJDID",PageParam.GetRTrimString("BJDID"));
            Param.AddString("CLVID",MaterialQuoteViewId.Value);
            Param.AddString("WLVID",GoodsQuoteViewId.Value);
            Param.AddString("CallBackCtrlID",this.btnCallBack.ClientID.Trim());

            this.OpenDialog(Param);
        	}

        /// <summary>
        /// Opens XLBJD_WLHQList.aspx for the selected row, but only when the part of its
        /// XLXSBJCL_BJHQ text before "|" is "2", the form Grid_RowDataBound produces. Unlike
        /// btnSZHQ_Click, it passes neither working-copy id nor a callback control.
        /// </summary>
        protected void btnWLHQ_Click(object sender,EventArgs e) {
            if(DetailGrid.SelectedIndex<0) {
                this.ShowMessage("请选择需要处理的记录！");
                return;
            	}

            string sBJCLID=DetailGrid.GetValueByFieldName("XLXSBJCL_BJCLID",DetailGrid.NewRows[DetailGrid.SelectedIndex]).Trim();

            if(!DetailGrid.GetValueByFieldName("XLXSBJCL_BJHQ",DetailGrid.NewRows[DetailGrid.SelectedIndex]).Trim().Split('|')[0].Equals("2")) {
                this.ShowMessage("仅能选择“报价行情”为“2|物料行情”的报价材料！");
                return;
            	}

            TPageParams Param=new TPageParams();
            Param.UrlPath="XLBJD_WLHQList.aspx";
            Param.AddString("BJCLID",sBJCLID);
            Param.AddString("JGBID",PageParam.GetRTrimString("JGBID"));
            Param.AddString("BJDHQLY",PageParam.GetRTrimString("BJDHQLY"));
            Param.AddString("BJLY",PageParam.GetRTrimString("BJLY"));
            Param.AddString("BJRQ",PageParam.GetRTrimString("BJRQ"));
            Param.AddString("BJFLID",PageParam.GetRTrimString("BJFLID"));
            Param.AddString("BJDID",PageParam.GetRTrimString("BJDID"));

            this.OpenDialog(Param);
        	}

        /// <summary>
        /// Reloads the grid for dialogs that call back: it re-runs the query and binding, then
        /// restores the selected index that Master_OnQuery cleared. The index is positional, so if
        /// the reload changed the row order it points at a different material.
        /// </summary>
        protected void btnCallBack_Click(object sender,EventArgs e) {
            int iOldSelIndex=DetailGrid.SelectedIndex;

            this.Master_OnQuery();
            this.GridDataBind();
            this.BillAreaUpdate();
            this.FormAreaUpdate();

            DetailGrid.SelectedIndex=iOldSelIndex;
        	}

        /// <summary>
        /// Refreshes the working copy through InsertBjdMaterialPrices with today's date, each run
        /// in its own transaction. If neither TBJCLID nor LBJCLID resolves to a name, one
        /// confirmation guards a single run. Otherwise the question names the materials found: "N"
        /// runs with the TBJCLID, LBJCLID, TJ and LJ parameters, and "Y" runs with empty ids and
        /// zero values. An error rolls back and returns before the re-query. Success re-queries the
        /// grid and reports completion.
        /// </summary>
        protected void btnUpdCLHQ_Click(object sender,EventArgs e) {
            TDatabase dberp=TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL=new SqlBuilder(dberp);

            string sBJDID=PageParam.GetRTrimString("BJDID");
            if(sBJDID.Equals("")) return;

            string sTBJCLID=PageParam.GetRTrimString("TBJCLID");
            string sLBJCLID=PageParam.GetRTrimString("LBJCLID");
            string sTBJCLMC=GetBJCLMC(sTBJCLID);
            string sLBJCLMC=GetBJCLMC(sLBJCLID);

            if(sTBJCLMC.Equals("")&&sLBJCLMC.Equals("")) {
                Confirm.Register("IsQD","将使用今天最新的材料行情进行更新，是否继续？");
                if(Confirm.GetValue("IsQD").Trim().Equals("")) {
                    Confirm.Ask("IsQD");
                    return;
                	}
                else if(Confirm.GetValue("IsQD").Trim().Equals("N")) {
                    Confirm.Clear();
                    return;
                	}
                else if(Confirm.GetValue("IsQD").Trim().Equals("Y")) {
                    Confirm.Clear();
                    try {
                        dberp.BeginTrans();
                        XLBJDUtils.InsertBjdMaterialPrices(dberp,SQL,PageParam.GetRTrimString("BJDHQLY"),
                            sBJDID,this.GoodsQuoteViewId.Value,this.MaterialQuoteViewId.Value,CurSession,
                            DateTime.Now.ToShortDateString(),PageParam.GetRTrimString("HSBZ").Equals("Y"),
                            sTBJCLID,sLBJCLID,
                            CMISproConvert.StrToFloat(PageParam.GetRTrimString("TJ")),
                            CMISproConvert.StrToFloat(PageParam.GetRTrimString("LJ")),
                            CurSession.UserName,CurSession.UserId,
                            PageParam.GetRTrimString("JGBID")
                            );
                        dberp.CommitTrans();
                    	}
                    catch(Exception ex) {
                        dberp.RollbackTrans();
                        this.ShowMessage(ex.Message);
                        return;
                    	}
                    }
            	}
            else {
                if(!string.IsNullOrEmpty(sTBJCLMC)&&string.IsNullOrEmpty(sLBJCLMC)) {
                    Confirm.Register("IsQD",string.Format("是否同步更新“{0}”？",sTBJCLMC));
                	}
                else if(string.IsNullOrEmpty(sTBJCLMC)&&!string.IsNullOrEmpty(sLBJCLMC)) {
                    Confirm.Register("IsQD",string.Format("是否同步更新“{0}”？",sLBJCLMC));
                	}
                else if(!string.IsNullOrEmpty(sTBJCLMC)&&!string.IsNullOrEmpty(sLBJCLMC)) {
                    Confirm.Register("IsQD",string.Format("是否同步更新“{0}、{1}”？",sTBJCLMC,sLBJCLMC));
                	}
                else return;

                if(Confirm.GetValue("IsQD").Trim().Equals("")) {
                    Confirm.Ask("IsQD");
                    return;
                	}
                else if(Confirm.GetValue("IsQD").Trim().Equals("N")) {
                    Confirm.Clear();
                    try {
                        dberp.BeginTrans();
                        XLBJDUtils.InsertBjdMaterialPrices(dberp,SQL,PageParam.GetRTrimString("BJDHQLY"),
                            sBJDID,this.GoodsQuoteViewId.Value,this.MaterialQuoteViewId.Value,CurSession,
                            DateTime.Now.ToShortDateString(),PageParam.GetRTrimString("HSBZ").Equals("Y"),
                            sTBJCLID,sLBJCLID,
                            CMISproConvert.StrToFloat(PageParam.GetRTrimString("TJ")),
                            CMISproConvert.StrToFloat(PageParam.GetRTrimString("LJ")),
                            CurSession.UserName,CurSession.UserId,
                            PageParam.GetRTrimString("JGBID")
                            );
                        dberp.CommitTrans();
                    	}
                    catch(Exception ex) {
                        dberp.RollbackTrans();
                        this.ShowMessage(ex.Message);
                        return;
                    	}
                    }
                else if(Confirm.GetValue("IsQD").Trim().Equals("Y")) {
                    Confirm.Clear();
                    try {
                        dberp.BeginTrans();
                        XLBJDUtils.InsertBjdMaterialPrices(dberp,SQL,PageParam.GetRTrimString("BJDHQLY"),
                            sBJDID,this.GoodsQuoteViewId.Value,this.MaterialQuoteViewId.Value,CurSession,
                            DateTime.Now.ToShortDateString(),PageParam.GetRTrimString("HSBZ").Equals("Y"),
                            "","",0,0,
                            CurSession.UserName,CurSession.UserId,
                            PageParam.GetRTrimString("JGBID")
                            );
                        dberp.CommitTrans();
                    	}
                    catch(Exception ex) {
                        dberp.RollbackTrans();
                        this.ShowMessage(ex.Message);
                        return;
                    	}
                    }
            	}

            this.Master_OnQuery();
            this.GridDataBind();
            this.FormAreaUpdate();

            this.ShowMessage("更新完成！");
        	}

        /// <summary>
        /// Handles the update menu. Only the item "CGHQ" acts; for any other item value the method
        /// ends after the two name lookups. It follows the same confirmation rules as
        /// btnUpdCLHQ_Click but calls InsertXLXSBJDCLHQ_WLHQ_WithCGHQ_V, which takes no database
        /// handle. The re-query and the final message run whenever the prompt is not being asked
        /// and the first-branch answer is not "N".
        /// </summary>
        protected void btnUpdCLHQ_MenuItemClick(object sender,String ItemIndex) {
            string sBJDID=PageParam.GetRTrimString("BJDID");
            if(sBJDID.Equals("")) return;

            string sTBJCLID=PageParam.GetRTrimString("TBJCLID");
            string sLBJCLID=PageParam.GetRTrimString("LBJCLID");

            string sTBJCLMC=GetBJCLMC(sTBJCLID);
            string sLBJCLMC=GetBJCLMC(sLBJCLID);

            switch(ItemIndex) {
            	case "CGHQ":
                    if(sTBJCLMC.Equals("")&&sLBJCLMC.Equals("")) {
	                    Confirm.Register("IsQD","将使用的采购行情进行更新，是否继续？");
	                    if(Confirm.GetValue("IsQD").Trim().Equals("")) {
	                        Confirm.Ask("IsQD");
	                        return;
	                    	}
	                    else if(Confirm.GetValue("IsQD").Trim().Equals("N")) {
	                        Confirm.Clear();
	                        return;
	                    	}
	                    else if(Confirm.GetValue("IsQD").Trim().Equals("Y")) {
	                        Confirm.Clear();
	                        XLBJDUtils.InsertXLXSBJDCLHQ_WLHQ_WithCGHQ_V(PageParam.GetRTrimString("BJDID"),this.GoodsQuoteViewId.Value,this.MaterialQuoteViewId.Value,
	                            CurSession,DateTime.Now.ToShortDateString(),PageParam.GetRTrimString("HSBZ").Equals("Y"),
	                            sTBJCLID,sLBJCLID,
	                            CMISproConvert.StrToFloat(PageParam.GetRTrimString("TJ")),
	                            CMISproConvert.StrToFloat(PageParam.GetRTrimString("LJ")),
	                            CurSession.UserName,CurSession.UserId,
	                            PageParam.GetRTrimString("JGBID")
	                            );
	                    	}
		            	}
                    else {
		                if(!string.IsNullOrEmpty(sTBJCLMC)&&string.IsNullOrEmpty(sLBJCLMC)) {
		                    Confirm.Register("IsQD",string.Format("是否同步更新“{0}”？",sTBJCLMC));
		                	}
		                else if(string.IsNullOrEmpty(sTBJCLMC)&&!string.IsNullOrEmpty(sLBJCLMC)) {
		                    Confirm.Register("IsQD",string.Format("是否同步更新“{0}”？",sLBJCLMC));
		                	}
		                else if(!string.IsNullOrEmpty(sTBJCLMC)&&!string.IsNullOrEmpty(sLBJCLMC)) {
		                    Confirm.Register("IsQD",string.Format("是否同步更新“{0}、{1}”？",sTBJCLMC,sLBJCLMC));
		                	}
		                else return;

                        if(Confirm.GetValue("IsQD").Trim().Equals("")) {
	                        Confirm.Ask("IsQD");
	                        return;
	                    	}
	                    else if(Confirm.GetValue("IsQD").Trim().Equals("N")) {
	                        Confirm.Clear();
	                        XLBJDUtils.InsertXLXSBJDCLHQ_WLHQ_WithCGHQ_V(PageParam.GetRTrimString("BJDID"),this.GoodsQuoteViewId.Value,this.MaterialQuoteViewId.Value,
	                            CurSession,DateTime.Now.ToShortDateString(),PageParam.GetRTrimString("HSBZ").Equals("Y"),
	                            sTBJCLID,sLBJCLID,
	                            CMISproConvert.StrToFloat(PageParam.GetRTrimString("TJ")),
	                            CMISproConvert.StrToFloat(PageParam.GetRTrimString("LJ")),
	                            CurSession.UserName,CurSession.UserId,
	                            PageParam.GetRTrimString("JGBID")
	                            );
	                    	}
	                    else if(Confirm.GetValue("IsQD").Trim().Equals("Y")) {
	                        Confirm.Clear();
	                        XLBJDUtils.InsertXLXSBJDCLHQ_WLHQ_WithCGHQ_V(PageParam.GetRTrimString("BJDID"),this.GoodsQuoteViewId.Value,this.MaterialQuoteViewId.Value,
	                            CurSession,DateTime.Now.ToShortDateString(),PageParam.GetRTrimString("HSBZ").Equals("Y"),
	                            "","",0,0,
	                            CurSession.UserName,CurSession.UserId,
	                            PageParam.GetRTrimString("JGBID")
	                            );
	                    	}
		            	}

                    this.Master_OnQuery();
		            this.GridDataBind();
		            this.FormAreaUpdate();
		            this.ShowMessage("已完成'1|材料行情'类报价材料的更新！");

		            break;
            	}
        	}

        /// <summary>
        /// Opens XLBJD_WLHQTZList.aspx with BJRQ, BJDID and both working-copy ids. Unlike
        /// btnSZHQ_Click, it passes no callback control id.
        /// </summary>
        protected void btnTZWLHQ_Click(object sender,EventArgs e) {
            TPageParams Param=new TPageParams();
            Param.UrlPath="XLBJD_WLHQTZList.aspx";
            Param.AddString("BJRQ",PageParam.GetRTrimString("BJRQ"));
            Param.AddString("BJDID",PageParam.GetRTrimString("BJDID"));
            Param.AddString("WLVID",this.GoodsQuoteViewId.Value);
            Param.AddString("CLVID",this.MaterialQuoteViewId.Value);

            this.OpenDialog(Param);
        	}

        /// <summary>
        /// Exposes the page's master page as a MasterOperation, which Page_Load stores in
        /// CurMaster. The direct cast throws InvalidCastException if the page runs under a master
        /// of another type.
        /// </summary>
        public MasterOperation Master {
			get { return (MasterOperation)Page.Master;}
			}

        protected Table CustomButton;
        protected gtToolButton SetProcessedMaterialButton;
        protected gtToolButton GoodsQuoteButton;
        protected gtToolButton AdjustGoodsQuoteButton;
        protected gtToolButton UpdateMaterialQuoteButton;
        protected gtButton btnCallBack;
        protected gtPageControl Tab;
        protected gtPagePanel DetailPager;
        protected UpdatePanel UPSHD;
        protected gtAjaxGridView DetailGrid;
        /// <summary>
        /// Holds the id of this user's working rows in V_XLXSBJDCLHQ. InsertVHQB sets it on first
        /// load, and the hidden field carries it across postbacks. Master_OnQuery,
        /// grdSHD_CalculateField and Master_OnOK all key on it.
        /// </summary>
        protected HiddenField MaterialQuoteViewId;
        /// <summary>
        /// Holds the working-copy id for V_XLXSBJDWLHQ. It is passed to InsertHQB, the XLBJDUtils
        /// helpers and the dialogs, but Master_OnQuery does not use it.
        /// </summary>
        protected HiddenField GoodsQuoteViewId;

        /// <summary>
        /// Filter object filled by Master_OnQuery and registered with DetailGrid in Page_Load. A
        /// new instance is created on each request, so its values come only from that method.
        /// </summary>
        private MaterialPriceQuery entity=new MaterialPriceQuery();
		}
	}
