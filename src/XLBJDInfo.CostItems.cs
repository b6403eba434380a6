/*
 * Builds the cost data for one quote after checking that module 102579008 is active and that the
 * user may open it. The quote configuration chooses which of two branches run. The list-processing
 * branch drops list rows (XLXSCLQD) of this quote that no longer match a quote-detail line. It
 * then adds one list row for each new model/spec/packaging/voltage group and starts and submits a
 * workflow instance for that row, writing the workflow state back after each step. The
 * result-expression branch then inserts price-table rows (XLXSJGBMX) whose costs are summed from
 * list quantities, loss rates and ratios. One SqlBuilder is cleared and reused for each statement,
 * and the cost query reads XLXSCLQD after the first branch has changed it in the same call.
 */
using System;
using System.Collections.Generic;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;

using Newtonsoft.Json;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO.TableCache;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_WORKFLOW;
using System.Linq;
using System.Data;
using BraraRia.N_PUBLIC;
using BraraRia.N_MODEL.Page;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// 报价单实体。
    /// </summary>
    public partial class XLBJDInfo:BDOBillBase
    {
    /// <summary>
        /// 将清单处理及结果表达式明细插入数据库
        /// </summary>
        /// <param name="dberp">数据库上下文</param>
        /// <param name="SQL">SQL</param>
        /// <param name="sBJDID">报价单ID</param>
        /// <param name="sJGBID">价格表ID</param>
        /// <param name="sJGCIDS">价格场景IDS</param>
    public static void InsertCostItems(TDatabase dberp, SqlBuilder SQL, string sBJDID, string sJGBID, string sJGCIDS, CMISproSession cSession)
    {
      // The same ID serves as the module ID here and as the workflow UMID below; without an active
      // module and the Open right the method returns before touching the database.
      UserRight r = OpRightUtils.GetUserRight(cSession.UserId, 102579008);
                //模块权限
                bool tmpIsOpen = DSActiveModule.IsActiveModule(102579008) && r.Open;
      if (!tmpIsOpen)
        return;

      // Both branches stay off unless the configuration enables them, so an empty
      // MaterialCostCalcMethod leaves the database untouched after the right check.
      bool gObBxtjJGCLCL = false;
      bool gObBxtjJGCLYL = false;
      // This option value becomes the unit (XLXSJGBMX_JLDW) of every price-table row inserted at
      // the end.
      string BJU003 = cSession.GetOption(100860000, "BJU003");
      // Only the keys of this map are used here: they extend the length-unit filter of the
      // price-table insert.
      Dictionary<string, double> gLenJLDWCZBLMap = XLBJDUtils.GetLenJLDWTD();

      QuoteSettings gXLXSBJPZXX = XLBJDUtils.GetQuoteConfigByMdId(100860014);
      if (!string.IsNullOrEmpty(gXLXSBJPZXX.MaterialCostCalcMethod))
      {
        string gStr1 = gXLXSBJPZXX.MaterialCostCalcMethod;
        // Tested by substring, so a value such as "0,1" turns on both branches and "1" alone only
        // the result-expression insert.
        if (gStr1.Contains("0")) //选中了"清单处理"
          gObBxtjJGCLCL = true;

        if (gStr1.Contains("1")) //选中了"结果表达式"
          gObBxtjJGCLYL = true;
      }

      //提交清单处理流程
      if (TWorkflow.Utils.QYWFByWFVID("XLXSBJCLYL") && gObBxtjJGCLCL)
      {
        // This instance is reused for every stale row below, being reloaded by WFInfo each time.
        TWorkflow wf = new TWorkflow(cSession);
        wf.UMID = 102579008;//权限ID
        wf.CurUserID = cSession.UserId;
        string sWFID = wf.GetWFID("XLXSBJCLYL");//根据流程模板VID获取wfid
        // Only list rows currently at node 0010 of this workflow are candidates for removal.
        string sWPID = TWorkflow.Utils.WFGetYHSWID(sWFID, "0010");//获取提交明细工作节点id

        // Selects this quote's list rows at node 0010 whose detail line (sequence, model, spec,
        // packaging, voltage) is gone from XLXSBJDMX.
        SQL.Clear();
        //筛选出报价单中有，作废了的报价单记录
        SQL.Add("select XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID,");
        SQL.Add("       XLXSCLQD_WFID,XLXSCLQD_WFINST,XLXSCLQD_WFAWAITER");
        SQL.Add("  from XLXSCLQD");
        SQL.Add(" where XLXSCLQD_WFID=:pWFID");
        SQL.Add("   and " + CMISproDataBase.GetWhereEqual("XLXSCLQD_WPID", sWPID));
        SQL.Add("   and XLXSCLQD_BJDID=:pBJDID");
        SQL.Add("   and not exists(select 1 from XLXSBJDMX where XLXSBJDMX_BJDID=:pBJDID and XLXSBJDMX_XH=XLXSCLQD_BJDXH");
        // Null packaging or voltage IDs on the detail are compared as a single space, the form in
        // which list rows store a blank voltage ID.
        SQL.Add("                  and XLXSBJDMX_XLXHID=XLXSCLQD_XLXHID and XLXSBJDMX_XLGGID=XLXSCLQD_XLGGID and isnull(XLXSBJDMX_XLBZID,' ')=XLXSCLQD_XLBZID and isnull(XLXSBJDMX_DYDJID,' ')=XLXSCLQD_DYDJID)");
        SQL.ParamByName("pWFID").Value = sWFID;
        SQL.ParamByName("pBJDID").Value = sBJDID;

        DataSet dataSet1 = dberp.OpenDataSet(SQL);

        // 删除无效的清单记录
        if (dataSet1.Tables[0].Rows.Count > 0)
        {
          //将审批中的流程作废，状态打开
          Dictionary<double, string> tmp = new Dictionary<double, string>();

          for (int i = 0; i < dataSet1.Tables[0].Rows.Count; ++i)
          {
            double gFWFWFINST = CMISproConvert.StrToFloat(dataSet1.Tables[0].Rows[i]["XLXSCLQD_WFINST"].ToString());
            // The awaiter field holds comma-wrapped user IDs; e.g. ",U01,U02," is trimmed to
            // "U01,U02" and split, so "U01" is taken.
            string gFWFAWAITER = dataSet1.Tables[0].Rows[i]["XLXSCLQD_WFAWAITER"].ToString().Trim().TrimStart(',').TrimEnd(',').Split(',')[0].Trim();
            wf.WFInfo(sWFID, gFWFWFINST, gFWFAWAITER);
            bool gObRight = wf.WFRights.HasRight(TWFRight.RG_OPEN);
            // Instances are deleted only where that user holds the open right; other stale rows
            // and their workflows are kept.
            if (gObRight)
            {
              wf.WFDelete(sWFID, gFWFWFINST);
              tmp.Add(gFWFWFINST, sWFID);
            }
          }

          // Only rows whose workflow was just deleted are removed from XLXSCLQD.
          if (tmp.Keys.Count > 0)
          {
            SQL.Clear();
            SQL.Add("delete from XLXSCLQD");
            SQL.Add(" where XLXSCLQD_WFID=:pWFID");
            SQL.Add("   and (");
            bool gftag = true;
            // Instance numbers are written inline as an OR chain, e.g. instances 12 and 15 give "(
            // XLXSCLQD_WFINST=12 or XLXSCLQD_WFINST=15 )".
            foreach (double s in tmp.Keys)
            {
              double tinst = (double)s;
              if (gftag)
              {
                SQL.Add(string.Format(" XLXSCLQD_WFINST={0} ", tinst));
                gftag = false;
              }
              else
                SQL.Add(string.Format(" or XLXSCLQD_WFINST={0} ", tinst));
            }
            SQL.Add("  )");
            SQL.ParamByName("pWFID").Value = sWFID;
            dberp.ExecSQL(SQL);
          }
        }

        //并插入提交的流程
        SQL.Clear();
        // Groups this quote's detail lines by model, spec, packaging and voltage, keeping the
        // lowest sequence. It skips groups already present in XLXSCLQD for any quote, since that
        // check has no quote filter, and needs the model in XLXHB and the mapped spec in XLGGB.
        SQL.Add("select min(XLXSBJDMX_XH) as minXH,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID ");
        SQL.Add("from XLXSBJDMX ");
        SQL.Add("left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSBJDMX_XLGGID ");
        SQL.Add("where XLXSBJDMX_BJDID=:pBJDID ");
        SQL.Add("  and not exists(select 1 from XLXSCLQD where XLXSCLQD_XLXHID=XLXSBJDMX_XLXHID and XLXSCLQD_XLGGID=XLXSBJDMX_XLGGID ");
        SQL.Add("                                          and XLXSCLQD_XLBZID=isnull(XLXSBJDMX_XLBZID,' ') and XLXSCLQD_DYDJID=isnull(XLXSBJDMX_DYDJID,' ')) ");
        SQL.Add("  and exists(select 1 from XLXHB where XLXHB_XLXHID = XLXSBJDMX_XLXHID )");
        SQL.Add("  and exists(select 1 from XLGGB where XLGGB_XLGGID = XLXSBJXLGGTHB_XLGGIDCH )");
        SQL.Add("group by XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID ");
        SQL.Add("order by minXH");
        SQL.ParamByName("pBJDID").Value = sBJDID;

        DataSet dataSet2 = dberp.OpenDataSet(SQL);


        // Rows come in minXH order, so list rows and workflows are created in detail-line order.
        for (int i = 0; i < dataSet2.Tables[0].Rows.Count; ++i)
        {
          // A blank voltage ID becomes a single space so the row matches the isnull(...,' ')
          // comparisons in the other queries.
          string cyjlxid = dataSet2.Tables[0].Rows[i]["XLXSBJDMX_DYDJID"].ToString().Trim().Equals("") ? " " : dataSet2.Tables[0].Rows[i]["XLXSBJDMX_DYDJID"].ToString().Trim();

          SQL.Clear();
          SQL.Add("insert into XLXSCLQD(XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID,XLXSCLQD_BZ,XLXSCLQD_WHR,XLXSCLQD_WHRID,XLXSCLQD_WHSJ,");
          SQL.Add("XLXSCLQD_BJDID,XLXSCLQD_BJDXH,");
          SQL.Add("XLXSCLQD_CLJGBL01,XLXSCLQD_CLJGBL02,XLXSCLQD_CLJGBL03,XLXSCLQD_CLJGBL04,XLXSCLQD_CLJGBL05,XLXSCLQD_CLJGBL06,XLXSCLQD_CLJGBL07,XLXSCLQD_CLJGBL08,XLXSCLQD_CLJGBL09,XLXSCLQD_CLJGBL10,");
          SQL.Add("XLXSCLQD_CLJGBL11,XLXSCLQD_CLJGBL12,XLXSCLQD_CLJGBL13,XLXSCLQD_CLJGBL14,XLXSCLQD_CLJGBL15,XLXSCLQD_CLJGBL16,XLXSCLQD_CLJGBL17,XLXSCLQD_CLJGBL18,XLXSCLQD_CLJGBL19,XLXSCLQD_CLJGBL20,");
          SQL.Add("XLXSCLQD_CLJGBL21,XLXSCLQD_CLJGBL22,XLXSCLQD_CLJGBL23,XLXSCLQD_CLJGBL24,XLXSCLQD_CLJGBL25,XLXSCLQD_CLJGBL26,XLXSCLQD_CLJGBL27,XLXSCLQD_CLJGBL28,XLXSCLQD_CLJGBL29,XLXSCLQD_CLJGBL30,");
          SQL.Add("XLXSCLQD_CLJGBL31,XLXSCLQD_CLJGBL32,XLXSCLQD_CLJGBL33,XLXSCLQD_CLJGBL34,XLXSCLQD_CLJGBL35,XLXSCLQD_CLJGBL36,XLXSCLQD_CLJGBL37,XLXSCLQD_CLJGBL38,XLXSCLQD_CLJGBL39,XLXSCLQD_CLJGBL40,");
          SQL.Add("XLXSCLQD_CLJGBL41,XLXSCLQD_CLJGBL42,XLXSCLQD_CLJGBL43,XLXSCLQD_CLJGBL44,XLXSCLQD_CLJGBL45,XLXSCLQD_CLJGBL46,XLXSCLQD_CLJGBL47,XLXSCLQD_CLJGBL48,XLXSCLQD_CLJGBL49,XLXSCLQD_CLJGBL50,");
          SQL.Add("XLXSCLQD_CLJGBL51,XLXSCLQD_CLJGBL52,XLXSCLQD_CLJGBL53,XLXSCLQD_CLJGBL54,XLXSCLQD_CLJGBL55,XLXSCLQD_CLJGBL56,XLXSCLQD_CLJGBL57,XLXSCLQD_CLJGBL58,XLXSCLQD_CLJGBL59,XLXSCLQD_CLJGBL60,");
          SQL.Add("XLXSCLQD_CLJGBL61,XLXSCLQD_CLJGBL62,XLXSCLQD_CLJGBL63,XLXSCLQD_CLJGBL64,XLXSCLQD_CLJGBL65,XLXSCLQD_CLJGBL66,XLXSCLQD_CLJGBL67,XLXSCLQD_CLJGBL68,XLXSCLQD_CLJGBL69,XLXSCLQD_CLJGBL70,");
          SQL.Add("XLXSCLQD_CLJGBL71,XLXSCLQD_CLJGBL72,XLXSCLQD_CLJGBL73,XLXSCLQD_CLJGBL74,XLXSCLQD_CLJGBL75,XLXSCLQD_CLJGBL76,XLXSCLQD_CLJGBL77,XLXSCLQD_CLJGBL78,XLXSCLQD_CLJGBL79,XLXSCLQD_CLJGBL80) ");
          SQL.Add("values(:XLXSCLQD_XLXHID,:XLXSCLQD_XLGGID,:XLXSCLQD_XLBZID,:XLXSCLQD_DYDJID,:XLXSCLQD_BZ,:XLXSCLQD_WHR,:XLXSCLQD_WHRID,:XLXSCLQD_WHSJ,");
          SQL.Add("       :XLXSCLQD_BJDID,:XLXSCLQD_BJDXH,");
          // All 80 ratio columns start at 1.0; the cost formula multiplies by them, so a fresh row
          // leaves costs unscaled.
          SQL.Add("       1.0,1.0,1.0,1.0,1.0,1.0,1.0,1.0,1.0,1.0,");
          SQL.Add("       1.0,1.0,1.0,1.0,1.0,1.0,1.0,1.0,1.0,1.0,");
          SQL.Add("       1.0,1.0,1.0,1.0,1.0,1.0,1.0,1.0,1.0,1.0,");
          SQL.Add("       1.0,1.0,1.0,1.0,1.0,1.0,1.0,1.0,1.0,1.0,");
          SQL.Add("       1.0,1.0,1.0,1.0,1.0,1.0,1.0,1.0,1.0,1.0,");
          SQL.Add("       1.0,1.0,1.0,1.0,1.0,1.0,1.0,1.0,1.0,1.0,");
          SQL.Add("       1.0,1.0,1.0,1.0,1.0,1.0,1.0,1.0,1.0,1.0,");
          SQL.Add("       1.0,1.0,1.0,1.0,1.0,1.0,1.0,1.0,1.0,1.0)");
          SQL.ParamByName("XLXSCLQD_XLXHID").Value = dataSet2.Tables[0].Rows[i]["XLXSBJDMX_XLXHID"].ToString().Trim();
          SQL.ParamByName("XLXSCLQD_XLGGID").Value = dataSet2.Tables[0].Rows[i]["XLXSBJDMX_XLGGID"].ToString().Trim();
          SQL.ParamByName("XLXSCLQD_XLBZID").Value = dataSet2.Tables[0].Rows[i]["XLXSBJDMX_XLBZID"].ToString().Trim();
          SQL.ParamByName("XLXSCLQD_DYDJID").Value = cyjlxid;
          // E.g. quote BJ01 with minXH 3 gives the remark "由报价单明细记录[BJ01|3]自动生成。", the same format
          // the price-table insert builds in SQL.
          SQL.ParamByName("XLXSCLQD_BZ").Value = string.Format("由报价单明细记录[{0}]自动生成。", sBJDID + "|" + dataSet2.Tables[0].Rows[i]["minXH"].ToString().Trim());
          SQL.ParamByName("XLXSCLQD_WHR").Value = cSession.UserName;
          SQL.ParamByName("XLXSCLQD_WHRID").Value = cSession.UserId;
          SQL.ParamByName("XLXSCLQD_WHSJ").Value = System.DateTime.Now;
          SQL.ParamByName("XLXSCLQD_BJDID").Value = sBJDID;
          SQL.ParamByName("XLXSCLQD_BJDXH").Value = dataSet2.Tables[0].Rows[i]["minXH"].ToString().Trim();
          dberp.ExecSQL(SQL);
          //自动提交
          TWorkflow wf2 = new TWorkflow(cSession);
          // A fresh workflow object per row; WFNewInst creates the instance whose state is written
          // next.
          wf2.UMID = 102579008;//权限ID
          wf2.CurUserID = cSession.UserId;
          string newsWFID = wf2.GetWFID("XLXSBJCLYL");//流程模板VID
          wf2.WFNewInst(newsWFID, cSession.UserId);

          SQL.Clear();
          // Records the start state; the row is found by its four group columns, not by quote ID.
          SQL.Add("update XLXSCLQD set XLXSCLQD_WPID=:pWPID, " +
            "XLXSCLQD_WFAWAITER=:pWFAWAITER, XLXSCLQD_WFHANDLER=:pWFHANDLER ,XLXSCLQD_WFINST=:pWFINST," +
            "XLXSCLQD_WFID=:pWFID,XLXSCLQD_ACTNAME=:pACTNAME " +
            "where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID " +
            "and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID");
          SQL.ParamByName("pWPID").Value = wf2.WPID;
          SQL.ParamByName("pWFAWAITER").Value = wf2.Awaiter;
          SQL.ParamByName("pWFHANDLER").Value = wf2.Handler;
          SQL.ParamByName("pWFINST").Value = wf2.WFInst;
          SQL.ParamByName("pWFID").Value = wf2.WFID;
          SQL.ParamByName("pACTNAME").Value = wf2.GetWFActionName(TWFAction.wfaSTART);
          SQL.ParamByName("pXLXHID").Value = dataSet2.Tables[0].Rows[i]["XLXSBJDMX_XLXHID"].ToString().Trim();
          SQL.ParamByName("pXLGGID").Value = dataSet2.Tables[0].Rows[i]["XLXSBJDMX_XLGGID"].ToString().Trim();
          SQL.ParamByName("pXLBZID").Value = dataSet2.Tables[0].Rows[i]["XLXSBJDMX_XLBZID"].ToString().Trim();
          SQL.ParamByName("pDYDJID").Value = cyjlxid;
          dberp.ExecSQL(SQL);

          string sWFID1 = wf2.WFID;
          double nWFInst = wf2.WFInst;
          string sNextWPID = wf2.Awaiter;
          string sCurAwaiter = "";
          wf2.Enabled = true;
          // Awaiter has a leading comma, so index 1 is the first user: ",U01,U02," splits into "",
          // "U01", "U02", "". With no comma, index 1 throws and the current user is used instead.
          String[] sWPTemp = sNextWPID.Split(',');
          String sNextUserid;
          try
          {
            sNextUserid = sWPTemp[1];
          }
          catch
          {
            sNextUserid = cSession.UserId;
          }
          wf2.CurUserID = sNextUserid;
          // The instance is loaded as that next user before it is submitted on their behalf.
          wf2.WFInfo(sWFID1, nWFInst, sNextUserid);
          TWFActionParam param = new TWFActionParam();
          param.sOpinion = "报价单自动提交！";
          param.sNextWFID = sWFID1;
          string npid = "";
          TStrings ss = new TStrings();
          // Next nodes after the start node come back as name=value lines; the name of the second
          // line is taken, and with fewer than two lines npid stays empty.
          ss.Text = wf2.WFGetNextWFP(sWFID1, wf2.WFGetStartWPID(sWFID1));
          try
          {
            if (ss.Count > 1)
            {
              npid = ss.Names(1).Trim();
            }
          }
          catch
          {
            // On a failure here the row is left in its start state and the next group is
            // processed.
            continue;
          }
          param.sNextWPID = npid;
          param.sNextNotifier = "";
          // For the end node "ZZZZ", or an awaiter that is empty or longer than 250 characters,
          // submission is skipped and the row keeps the start-state values.
          if (!npid.Trim().Equals("ZZZZ"))
          {
            sCurAwaiter = wf2.WFGetNextAwaiter(sWFID1, npid);
            if (sCurAwaiter.Trim().Equals("") || sCurAwaiter.Trim().Length > 250)
            {
              continue;
            }
          }
          else
          {
            continue;
          }
          // Wrapped in commas, the same format parsed at 89 and 206.
          param.sNextAwaiter = "," + sCurAwaiter + ",";
          // Workflow state is "9" when the next node is a stop node, otherwise "0"; node state "9"
          // when this user's work on the instance is done.
          if (!wf2.WFIsStopWPID(sWFID1, npid))
            param.sWFState = "0";
          else
            param.sWFState = "9";
          if (wf2.WFWorkIsDone(sWFID1, nWFInst, sNextUserid))
          {
            param.sWPState = "9";
          }
          else
          {
            param.sWPState = "0";
          }
          wf2.WFSubmit(sWFID1, nWFInst, sNextUserid, param);

          // Runs through the workflow's own database object wf2.dbe rather than dberp, recording
          // the post-submit state with the submit action name.
          SqlBuilder wfSQL = new SqlBuilder(wf2.dbe);
          wfSQL.Add("update XLXSCLQD set XLXSCLQD_WPID=:pWPID, " +
            "XLXSCLQD_WFAWAITER=:pWFAWAITER, XLXSCLQD_WFHANDLER=:pWFHANDLER ,XLXSCLQD_WFINST=:pWFINST," +
            "XLXSCLQD_WFID=:pWFID,XLXSCLQD_ACTNAME=:pACTNAME " +
            "where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID " +
              "and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID");
          wfSQL.ParamByName("pWPID").Value = wf2.WPID;
          wfSQL.ParamByName("pWFAWAITER").Value = wf2.Awaiter;
          wfSQL.ParamByName("pWFHANDLER").Value = wf2.Handler;
          wfSQL.ParamByName("pWFINST").Value = wf2.WFInst;
          wfSQL.ParamByName("pWFID").Value = wf2.WFID;
          wfSQL.ParamByName("pACTNAME").Value = wf2.GetWFActionName(TWFAction.wfaSUBMIT);
          wfSQL.ParamByName("pXLXHID").Value = dataSet2.Tables[0].Rows[i]["XLXSBJDMX_XLXHID"].ToString().Trim();
          wfSQL.ParamByName("pXLGGID").Value = dataSet2.Tables[0].Rows[i]["XLXSBJDMX_XLGGID"].ToString().Trim();
          wfSQL.ParamByName("pXLBZID").Value = dataSet2.Tables[0].Rows[i]["XLXSBJDMX_XLBZID"].ToString().Trim();
          wfSQL.ParamByName("pDYDJID").Value = cyjlxid;
          wf2.dbe.ExecSQL(wfSQL);
        }
      }

      //报价单明细记录的计量单位为Km，m，千米，米
      if (!(sJGCIDS.Trim().Equals("") && !XLBJDUtils.IsJGEJGB(sJGBID.Trim())) && gObBxtjJGCLYL)
      {
        // Runs only when result expression is chosen and either scene IDs were passed or IsJGEJGB
        // holds for the price table.
        SQL.Clear();
        SQL.Add("insert into XLXSJGBMX( ");
        SQL.Add("XLXSJGBMX_JGBID,XLXSJGBMX_XH, ");
        SQL.Add("XLXSJGBMX_XLXHID,XLXSJGBMX_XLGGID,XLXSJGBMX_XLBZID,XLXSJGBMX_DYDJID, ");
        SQL.Add("XLXSJGBMX_YXQS,XLXSJGBMX_YXQZ,XLXSJGBMX_JLDW, ");
        SQL.Add("XLXSJGBMX_WSJJ,XLXSJGBMX_HSJJ,XLXSJGBMX_WSBJ,XLXSJGBMX_HSBJ, ");
        SQL.Add("XLXSJGBMX_BZ,XLXSJGBMX_WHRID,XLXSJGBMX_WHR,XLXSJGBMX_WHSJ) ");
        SQL.Add("select :pJGBID as JGBID, ");
        // New sequences continue from the table's current maximum, e.g. max 5 and three groups
        // give 6, 7, 8 in minXH order.
        SQL.Add("(select isnull(max(XLXSJGBMX_XH),0.0) from XLXSJGBMX where XLXSJGBMX_JGBID=:pJGBID)+row_number() ");
        SQL.Add("over(order by minXH) as XH, ");
        SQL.Add("XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,a.XLXSJGB_YXQS as JGBYXQS,a.XLXSJGB_YXQZ as JGBYXQZ,:pBJU003,");
        // Both the cost and price columns get the same computed cost; a group with no matching
        // list row gets 0.
        SQL.Add("isnull(WSCLCB,0.0) as WSCLCB,isnull(CLCB,0.0) as CLCB, ");
        SQL.Add("isnull(WSCLCB,0.0) as WSCPJJ,isnull(CLCB,0.0) as CPJJ, ");
        // Builds in SQL the same remark text as the list insert.
        SQL.Add("'由报价单明细记录['||rtrim(XLXSBJDMX_BJDID)||'|'||rtrim(convert(char,minXH))||']自动生成。' as BZ, ");
        SQL.Add(":pWHRID,:pWHR,:pWHSJ ");
        SQL.Add("from ");
        // Validity dates come from the quote's own price table via XLXSBJD_JGBID; with no 'JGB'
        // row there nothing is inserted, and each extra row repeats every group.
        SQL.Add("(select XLXSJGB_YXQS,XLXSJGB_YXQZ from XLXSJGB where XLXSJGB_MXBH='JGB' and XLXSJGB_JGBID=(select XLXSBJD_JGBID from XLXSBJD where XLXSBJD_BJDID=:pBJDID)) a, ");
        SQL.Add("(select XLXSBJDMX_BJDID,min(XLXSBJDMX_XH) as minXH,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,XLXSBJXLGGTHB_XLGGIDCH ");
        SQL.Add(" from XLXSBJDMX left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSBJDMX_XLGGID where XLXSBJDMX_BJDID=:pBJDID ");
        // Four fixed length units plus one numbered parameter per map key, bound below in the same
        // key order.
        SQL.Add(" and (XLXSBJDMX_JLDW in ('Km','M','千米','米')  "); //先插入计量单位为m，km的
        int jldwIndex = 0;
        foreach (string s in gLenJLDWCZBLMap.Keys)
        {
          SQL.Add(string.Format(" or XLXSBJDMX_JLDW=:pJLDW{0}", jldwIndex));
          jldwIndex++;
        }
        SQL.Add(" )");
        SQL.Add(" group by XLXSBJDMX_BJDID,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,XLXSBJXLGGTHB_XLGGIDCH ");
        SQL.Add(") c ");
        SQL.Add("left join ");
        #region 计算成本
        // For each list row, sums over its material lines price × quantity × (1 + loss%/100) ×
        // ratio, where the column is picked by the label "第01列" to "第80列". E.g. label 第03列, price
        // 10, SL03 2, SHL03 5, CLJGBL03 1.0 gives 10×2×1.05×1.0 = 21.
        SQL.Add(" (");
        SQL.Add(" select XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID,");
        SQL.Add(" sum(");
        SQL.Add(" isnull(XLXSCLHQ_WSJG,0.0)");
        SQL.Add("     *(case ");
        // A label that matches no column makes the CASE null, and SUM ignores that term.
        for (int i = 1; i <= 80; i++)
          SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then XLXSCLQD_SL{1} ",
            "第" + i.ToString().PadLeft(2, '0') + "列", i.ToString().PadLeft(2, '0')));
        SQL.Add("     end)");
        SQL.Add("     *(1+(case ");
        for (int i = 1; i <= 80; i++)
          SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then XLXSCLQD_SHL{1} ",
            "第" + i.ToString().PadLeft(2, '0') + "列", i.ToString().PadLeft(2, '0')));
        SQL.Add("       end)/100.0)");
        SQL.Add("     *(case ");
        for (int i = 1; i <= 80; i++)
          SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then XLXSCLQD_CLJGBL{1} ",
            "第" + i.ToString().PadLeft(2, '0') + "列", i.ToString().PadLeft(2, '0')));
        SQL.Add("       end)");
        SQL.Add(" ) as WSCLCB,");
        SQL.Add(" sum(");
        SQL.Add(" isnull(XLXSCLHQ_HSJG,0.0)");
        SQL.Add("     *(case ");
        for (int i = 1; i <= 80; i++)
          SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then XLXSCLQD_SL{1} ",
            "第" + i.ToString().PadLeft(2, '0') + "列", i.ToString().PadLeft(2, '0')));
        SQL.Add("     end)");
        SQL.Add("     *(1+(case ");
        for (int i = 1; i <= 80; i++)
          SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then XLXSCLQD_SHL{1} ",
            "第" + i.ToString().PadLeft(2, '0') + "列", i.ToString().PadLeft(2, '0')));
        SQL.Add("       end)/100.0)");
        SQL.Add("     *(case ");
        for (int i = 1; i <= 80; i++)
          SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then XLXSCLQD_CLJGBL{1} ",
            "第" + i.ToString().PadLeft(2, '0') + "列", i.ToString().PadLeft(2, '0')));
        SQL.Add("       end)");
        SQL.Add(" ) as CLCB");
        SQL.Add(" from XLXSCLQD,XLJGCZBLM");
        SQL.Add(" left join XLXSBJCL on XLXSBJCL_BJCLID=XLJGCZBLM_BJCLID");
        SQL.Add(" left join");
        SQL.Add(" (");
        SQL.Add(" select XLXSCLHQ_BJCLID,XLXSCLHQ_WSJG,XLXSCLHQ_HSJG");
        SQL.Add(" from XLXSCLHQ");
        // Prices are taken from XLXSCLHQ for the target price table; a missing price counts as 0.
        SQL.Add(" where XLXSCLHQ_JGBID=:pJGBID");
        SQL.Add(" ) b on XLXSCLHQ_BJCLID=XLXSBJCL_BJCLID");
        // Material lines are tied to list rows by JGCZBID and version, and lines with a blank
        // label are excluded.
        SQL.Add(" where XLJGCZBLM_JGCZBID=XLXSCLQD_JGCZBID and XLXSCLQD_JGCZBBBID = XLJGCZBLM_JGCZBBBID and isnull(XLJGCZBLM_CLQDL,' ')<>' '");
        SQL.Add(" group by XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID");
        SQL.Add(" ) lf on XLXSCLQD_XLXHID=XLXSBJDMX_XLXHID and XLXSCLQD_XLGGID=XLXSBJDMX_XLGGID and XLXSCLQD_XLBZID=isnull(XLXSBJDMX_XLBZID,' ') and XLXSCLQD_DYDJID=isnull(XLXSBJDMX_DYDJID,' ') ");
        #endregion 计算成本
        SQL.Add("where XLXSBJDMX_BJDID=:pBJDID ");
        SQL.Add("  and exists(select 1 from XLXHB where XLXHB_XLXHID = XLXSBJDMX_XLXHID )");
        SQL.Add("  and exists(select 1 from XLGGB where XLGGB_XLGGID = XLXSBJXLGGTHB_XLGGIDCH )");
        // Groups already in the target price table are skipped, so a repeated call adds no
        // duplicates.
        SQL.Add("  and not exists(select 1 from XLXSJGBMX where XLXSJGBMX_JGBID=:pJGBID and XLXSJGBMX_XLXHID=XLXSBJDMX_XLXHID and XLXSJGBMX_XLGGID=XLXSBJDMX_XLGGID ");
        SQL.Add("                                          and isnull(XLXSJGBMX_XLBZID,' ')=isnull(XLXSBJDMX_XLBZID,' ') and isnull(XLXSJGBMX_DYDJID,' ')=isnull(XLXSBJDMX_DYDJID,' ')) ");
        SQL.ParamByName("pJGBID").Value = sJGBID;
        SQL.ParamByName("pBJU003").Value = BJU003;
        jldwIndex = 0;
        foreach (string s in gLenJLDWCZBLMap.Keys)
        {
          SQL.ParamByName("pJLDW" + jldwIndex).Value = s;
          jldwIndex++;
        }
        SQL.ParamByName("pWHRID").Value = cSession.UserId;
        SQL.ParamByName("pWHR").Value = cSession.UserName;
        SQL.ParamByName("pWHSJ").Value = System.DateTime.Now;
        SQL.ParamByName("pBJDID").Value = sBJDID;

        dberp.ExecSQL(SQL);
      }
    }

    /// <summary>
        /// 将材料成本、价格略值插入数据库
        /// </summary>
        /// <param name="tmpState">页面状态</param>
        /// <param name="sBJDID">报价单ID</param>
        /// <param name="sJGBID">价格表ID</param>
        /// <param name="sUserID">当前配置用户ID</param>
        /// <param name="sUserMC">当前配置用户名称</param>
        /// <param name="sBJU003">BJU003选项值</param>
        /// <param name="bHSBZ">是否含税报价</param>
    public static void InsertCLCBandJJYZ(TControlState tmpState,string sBJDID, string sJGBID,
      string sUserID, string sUserMC, string sBJU003, bool bHSBZ)
    {
      // Opens DBERP with a fresh SqlBuilder and forwards to the overload, adding the quote date
      // from GetQuoteDate.
      TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
      SqlBuilder SQL = new SqlBuilder(dberp);
      InsertCLCBandJJYZ(dberp, SQL, tmpState, sBJDID, sJGBID, GetQuoteDate(sBJDID), sUserID, sUserMC, sBJU003, bHSBZ);
    }
    }
}
