/*
 * Writes matched series model, specification, voltage and colour values into the XLWBBJDMX import
 * detail rows of one (WBBJDID, BJDID) pair, and loads the lookup lists and dictionaries used to
 * check those values. Each writer takes a shared TDatabase and SqlBuilder, clears the builder,
 * binds the pair once, and runs one statement per row or per dictionary entry. Because the builder
 * is shared, a call must not run while another caller still needs that builder's SQL text or
 * parameters. The static loaders each clear their output list or dictionary before filling it, so
 * callers can pass the same collection again. RecoverCPXX fills shared static collections on its
 * first call and reuses them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using BraraRia.N_MODEL;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MODEL.Service;

using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;

using BraraRia.N_MISPROAS;
using BraraRia.N_MISPROAS.Utility;

namespace BraraRia.SalesQuote
{
    public partial class BidDetailImportList : BraraRia.N_MODEL.Page.OperationBase
    {
        #region 通过系列规格，比较出唯一的信息
        /// <summary>
        /// 通过系列规格，比较出唯一的信息
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="dicMCTCH"></param>
        /// <param name="ErrorNo"></param>
        private void MatchForXLWL(TDatabase dberp, SqlBuilder SQL, Dictionary<string, string> dicMCTCH, ref string ErrorNo)
        {
            // Only the values of dicMCTCH are used. Each value is an import line number (DRHH),
            // and each produces one MERGE that changes only the rows with that line number. The
            // pair is taken from the class members wbBjdId and sSELBJDID, not from parameters. An
            // empty dictionary runs no SQL and leaves ErrorNo unchanged.
            foreach (var item in dicMCTCH)
            {
                // ErrorNo is passed by ref, so after at least one entry the caller sees "1".
                ErrorNo = "1";

                #region 获取业务相关数据

                //获取 XLWBBJDMX.DRHH 对应的物料信息并更新型号和规格
                SQL.Clear();

                // The MERGE builds its source from the detail row's material (WLID) joined to
                // XLXLB. It then writes that material's model, specification, standard, voltage
                // and colour back onto the same detail row, matched on BJDID, WBBJDID and DRHH.
                SQL.Add(" merge into XLWBBJDMX tar ");
                SQL.Add(" using ( ");
                SQL.Add("       select XLWBBJDMX_WBBJDID as WBBJDID ,XLWBBJDMX_BJDID as BJDID,XLWBBJDMX_DRHH as DRHH, ");
                SQL.Add("             XLWBBJDMX_WLID as WLID,  ");
                // When XSBJXHTH has a non-blank replacement model for the material's model, that
                // replacement is used; otherwise the XLXLB model is kept. The code treats null and
                // a single space the same way through isnull(...,' ') = ' '.
                SQL.Add("             case when isnull(XSBJXHTH_BJXLXHID,' ') = ' ' then XLXLB_XLXHID else XSBJXHTH_BJXLXHID end as XLXHID,  ");

                // The specification's multiplication sign is normalised to the form chosen by
                // multiplySignMode. With mode "B", '3×95' becomes '3*95'; with any other mode,
                // '3*95' becomes '3×95'.
                if (multiplySignMode.Equals("B"))
                {
                    SQL.Add("           replace( XLXLB_XLGGID,'×','*') as XLGGID,  ");
                }
                else
                {
                    SQL.Add("           replace( XLXLB_XLGGID,'*','×') as XLGGID,  ");
                }

                SQL.Add("             XLXLB_XLBZID as XLBZID,XLXLB_DYDJID as DYDJID, ");
                SQL.Add("             XLXLB_XLYSID as XLYSID ");
                SQL.Add("            from XLWBBJDMX  ");
                // Both joins are left joins. A material with no XLXLB row still matches, and its
                // target columns are set to null.
                SQL.Add("            left join XLXLB on XLWBBJDMX_WLID=XLXLB_WLID  ");
                SQL.Add("            left join XSBJXHTH on XSBJXHTH_XLXHID=XLXLB_XLXHID  ");
                SQL.Add("           where 1=1 ");
                SQL.Add("       and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pXLBJDID   ");
                // Rows with a blank material are skipped, so they keep whatever model and
                // specification they already had.
                SQL.Add("       and isnull(XLWBBJDMX_WLID,' ') <> ' '  ");
                // The line number is added through CMISproDataBase.GetWhereEqual and not bound as
                // a parameter. Only pWBBJDID and pXLBJDID are bound.
                SQL.Add("       and " + CMISproDataBase.GetWhereEqual("XLWBBJDMX_DRHH", item.Value));
                SQL.Add("       ) sor   ");
                SQL.Add(" on (  ");
                SQL.Add("           sor.BJDID = XLWBBJDMX_BJDID        ");
                SQL.Add("       and sor.WBBJDID = XLWBBJDMX_WBBJDID        ");
                SQL.Add("       and sor.DRHH = XLWBBJDMX_DRHH        ");
                // The pair filter is repeated in the ON clause, so the target side is limited to
                // the same pair as the source.
                SQL.Add("       and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pXLBJDID  ");
                SQL.Add("   )  ");
                SQL.Add(" when matched then update set  ");
                SQL.Add("  XLWBBJDMX_XLXHID = sor.XLXHID, XLWBBJDMX_XLGGID = sor.XLGGID,   ");
                SQL.Add("  XLWBBJDMX_XLBZID = sor.XLBZID, XLWBBJDMX_DYDJID = sor.DYDJID,   ");
                SQL.Add("  XLWBBJDMX_XLYSID = sor.XLYSID   ");

                SQL.ParamByName("pWBBJDID").Value = wbBjdId;
                SQL.ParamByName("pXLBJDID").Value = sSELBJDID;

                dberp.ExecSQL(SQL);
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// UpdateData
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="sWBBJDID"></param>
        /// <param name="sSELBJDID"></param>
        /// <param name="ds"></param>
        private void UpdateData(TDatabase dberp, SqlBuilder SQL,
            string sWBBJDID, string sSELBJDID, DataSet ds)
        {

            #region 业务操作
            // This writes model, specification, voltage, product voltage and XDBZ for every row of
            // the first table in ds, matched on the pair plus each row's DRHH. The statement text
            // is built once, and only the per-row parameters change inside the loop.
            SQL.Clear();
            SQL.Add("update XLWBBJDMX ");
            SQL.Add(" set XLWBBJDMX_XLXHID=:pXLWBBJDMX_XLXHID,XLWBBJDMX_XLGGID=:pXLWBBJDMX_XLGGID,XLWBBJDMX_DYDJID=:pXLWBBJDMX_DYDJID,XLWBBJDMX_BJCPDYDJID=:pXLWBBJDMX_BJCPDYDJID,XLWBBJDMX_XDBZ=:pXLWBBJDMX_XDBZ  ");

            if (ds.Tables[0].Columns.Contains("XLWBBJDMX_XLYSID"))
            {
                SQL.Add(" ,XLWBBJDMX_XLYSID=:pXLWBBJDMX_XLYSID ");
            }

            SQL.Add("  where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID and XLWBBJDMX_DRHH = :pDRHH ");

            // The pair parameters are set once before the loop and are reused by every row's
            // execution.
            SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
            SQL.ParamByName("pBJDID").Value = sSELBJDID;

            for (int ei = 0; ei < ds.Tables[0].Rows.Count; ei++)
            {
                SQL.ParamByName("pDRHH").Value = ds.Tables[0].Rows[ei]["XLWBBJDMX_DRHH"].ToString().Trim();
                // The model is trimmed, passed through XLBJDUtils.SubStringFunc with 40, and
                // upper-cased. The specification uses 60, and the voltage values use 20.
                SQL.ParamByName("pXLWBBJDMX_XLXHID").Value = XLBJDUtils.SubStringFunc(ds.Tables[0].Rows[ei]["XLWBBJDMX_XLXHID"].ToString().Trim(), 40).ToUpper();
                SQL.ParamByName("pXLWBBJDMX_XLGGID").Value = XLBJDUtils.SubStringFunc(ds.Tables[0].Rows[ei]["XLWBBJDMX_XLGGID"].ToString().Trim(), 60);
                string sDYDJID = XLBJDUtils.SubStringFunc(ds.Tables[0].Rows[ei]["XLWBBJDMX_DYDJID"].ToString().Trim(), 20);
                // An empty voltage is stored as a single space. This matches the blank convention
                // the SQL in this class tests with isnull(...,' ') = ' '.
                SQL.ParamByName("pXLWBBJDMX_DYDJID").Value = sDYDJID.Equals("") ? (" ") : sDYDJID;

                if (ds.Tables[0].Columns.Contains("XLWBBJDMX_XLYSID"))
                {
                    SQL.ParamByName("pXLWBBJDMX_XLYSID").Value = ds.Tables[0].Rows[ei]["XLWBBJDMX_XLYSID"].ToString().Trim();
                }
                SQL.ParamByName("pXLWBBJDMX_BJCPDYDJID").Value = XLBJDUtils.SubStringFunc(ds.Tables[0].Rows[ei]["XLWBBJDMX_BJCPDYDJID"].ToString().Trim(), 20);
                SQL.ParamByName("pXLWBBJDMX_XDBZ").Value = ds.Tables[0].Rows[ei]["XLWBBJDMX_XDBZ"].ToString().Trim();

                dberp.ExecSQL(SQL);
            }

            #endregion
        }

        /// <summary>
        /// UpdateWBBJDXHDY
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="sWBBJDID"></param>
        /// <param name="sSELBJDID"></param>
        /// <param name="ds"></param>
        private void UpdateWBBJDXHDY(TDatabase dberp, SqlBuilder SQL,
            string sWBBJDID, string sSELBJDID, DataSet ds)
        {

            #region 业务操作
            // This is a narrower form of UpdateData. It writes only the model, voltage and XDBZ,
            // and leaves specification, product voltage and colour untouched.
            SQL.Clear();
            SQL.Add("update XLWBBJDMX ");
            SQL.Add(" set XLWBBJDMX_XLXHID=:pXLWBBJDMX_XLXHID,XLWBBJDMX_DYDJID=:pXLWBBJDMX_DYDJID,XLWBBJDMX_XDBZ=:pXLWBBJDMX_XDBZ  ");
            SQL.Add("  where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID and XLWBBJDMX_DRHH = :pDRHH ");

            SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
            SQL.ParamByName("pBJDID").Value = sSELBJDID;

            for (int ei = 0; ei < ds.Tables[0].Rows.Count; ei++)
            {
                // Each row must carry XLWBBJDMX_DRHH, XLWBBJDMX_XLXHID, XLWBBJDMX_DYDJID and
                // XLWBBJDMX_XDBZ columns; the lookups are by column name.
                SQL.ParamByName("pDRHH").Value = ds.Tables[0].Rows[ei]["XLWBBJDMX_DRHH"].ToString().Trim();
                SQL.ParamByName("pXLWBBJDMX_XLXHID").Value = XLBJDUtils.SubStringFunc(ds.Tables[0].Rows[ei]["XLWBBJDMX_XLXHID"].ToString().Trim(), 40).ToUpper();
                string sDYDJID = XLBJDUtils.SubStringFunc(ds.Tables[0].Rows[ei]["XLWBBJDMX_DYDJID"].ToString().Trim(), 20);
                SQL.ParamByName("pXLWBBJDMX_DYDJID").Value = sDYDJID.Equals("") ? (" ") : sDYDJID;
                SQL.ParamByName("pXLWBBJDMX_XDBZ").Value = ds.Tables[0].Rows[ei]["XLWBBJDMX_XDBZ"].ToString().Trim();

                dberp.ExecSQL(SQL);
            }

            #endregion
        }

        /// <summary>
        /// UpdateCPYS
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="sWBBJDID"></param>
        /// <param name="sSELBJDID"></param>
        /// <param name="ds"></param>
        private void UpdateCPYS(TDatabase dberp, SqlBuilder SQL,
            string sWBBJDID, string sSELBJDID, DataSet ds)
        {

            #region 业务操作
            // This writes model, specification, standard, voltage and colour for each row. Unlike
            // UpdateData, it always sets colour, so the table must have an XLWBBJDMX_XLYSID
            // column.
            SQL.Clear();
            SQL.Add("update XLWBBJDMX ");
            SQL.Add(" set XLWBBJDMX_XLXHID=:pXLWBBJDMX_XLXHID,XLWBBJDMX_XLGGID=:pXLWBBJDMX_XLGGID,XLWBBJDMX_XLBZID= :pXLWBBJDMX_XLBZID,XLWBBJDMX_DYDJID=:pXLWBBJDMX_DYDJID,XLWBBJDMX_XLYSID=:pXLWBBJDMX_XLYSID ");
            SQL.Add("  where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID and XLWBBJDMX_DRHH = :pDRHH ");

            SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
            SQL.ParamByName("pBJDID").Value = sSELBJDID;

            for (int ei = 0; ei < ds.Tables[0].Rows.Count; ei++)
            {
                SQL.ParamByName("pDRHH").Value = ds.Tables[0].Rows[ei]["XLWBBJDMX_DRHH"].ToString().Trim();
                SQL.ParamByName("pXLWBBJDMX_XLXHID").Value = XLBJDUtils.SubStringFunc(ds.Tables[0].Rows[ei]["XLWBBJDMX_XLXHID"].ToString().Trim(), 40).ToUpper();
                SQL.ParamByName("pXLWBBJDMX_XLGGID").Value = XLBJDUtils.SubStringFunc(ds.Tables[0].Rows[ei]["XLWBBJDMX_XLGGID"].ToString().Trim(), 60);
                SQL.ParamByName("pXLWBBJDMX_XLBZID").Value = ds.Tables[0].Rows[ei]["XLWBBJDMX_XLBZID"].ToString().Trim();
                // When GetOption(100860043, "BJU028") returns "Y", the standard read from the row
                // is overwritten with a single space. The option is read again for every row.
                if (GetOption(100860043, "BJU028") == "Y") SQL.ParamByName("pXLWBBJDMX_XLBZID").Value = " ";
                string sDYDJID = XLBJDUtils.SubStringFunc(ds.Tables[0].Rows[ei]["XLWBBJDMX_DYDJID"].ToString().Trim(), 20);
                SQL.ParamByName("pXLWBBJDMX_DYDJID").Value = sDYDJID.Equals("") ? (" ") : sDYDJID;
                SQL.ParamByName("pXLWBBJDMX_XLYSID").Value = ds.Tables[0].Rows[ei]["XLWBBJDMX_XLYSID"].ToString().Trim();

                dberp.ExecSQL(SQL);
            }

            #endregion
        }

        /// <summary>
        /// RecoverData
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="sWBBJDID"></param>
        /// <param name="sSELBJDID"></param>
        private void RecoverData(TDatabase dberp, SqlBuilder SQL, string sWBBJDID, string sSELBJDID)
        {
            // The quote settings and the page flags are passed to XLBJD_WBBJDDRList.GetDRLM. That
            // call returns the ordered set of exported column codes, and this method turns those
            // codes into the numbered XLWBBJDNR_LMNRnn content columns it reads.
            QuoteSettings bjpzxx = XLBJDUtils.GetQuoteConfigByMdId(100860000);//当版本为0的时候
            string sCPML = bjpzxx.SalesProductFlag;//铜铝使用方法
            string sPWQD = bjpzxx.SalesPositionChannel;//铜铝使用描述
            string sYZ = PageParam.GetRTrimString("XSYZ");//页面是否导入铜
            string sYXJ = PageParam.GetRTrimString("XSYXJ");//页面是否导入铝
            string sYSCP = PageParam.GetRTrimString("XSYSCP");//是否绞线
            string sBH = PageParam.GetRTrimString("XSBH");//是导入标花
            string sCPBJXJ = PageParam.GetRTrimString("XSCPBJXJ");//是否根据尺寸进行匹配标花
            bool bJXhyw = false;//是否绝缘和套的参数
            // These defaults (1, 2 and 3) are kept when the returned keys do not include the
            // matching code.
            int iYZLM = 1;
            int iYXJLM = 2;
            int iYXJSIGLM = 3;
            string sHTBH = "";//合同编号
            if (!string.IsNullOrEmpty(PageParam.GetRTrimString("HTBH")))
            {
                sHTBH = PageParam.GetRTrimString("HTBH");
            }
            Dictionary<string, string> dicxdrlm = XLBJD_WBBJDDRList.GetDRLM(sYXJ, sYSCP, sYZ, sBH, sCPBJXJ, sCPML, sPWQD, bJXhyw, sSELBJDID);

            //取得导出的时候铜的列
            int i = 1;
            // Positions are counted from 1 in the enumeration order of the returned keys. For
            // example, with keys "3","1","5","8","9", code "1" is at position 2, "8" at 4 and "9"
            // at 5.
            foreach (string icLM in dicxdrlm.Keys)
            {
                if (icLM.Equals("1")) iYZLM = i;//铜所在的栏目位置

                if (icLM.Equals("8")) iYXJLM = i;//铝所在的栏目位置

                if (icLM.Equals("9")) iYXJSIGLM = i;//铝绞线所在的栏目位置

                i++;
            }

            // A position is padded to two digits to form the column suffix. Position 4 gives "04",
            // which selects XLWBBJDNR_LMNR04; position 12 gives "12".
            string yzLM = iYZLM.ToString().PadLeft(2, '0');//铜所在的栏目位置
            string yxjLM = iYXJLM.ToString().PadLeft(2, '0');//铝所在的栏目位置
            string yxjsignLM = iYXJSIGLM.ToString().PadLeft(2, '0');//铝绞线所在的栏目位置
            #region 回复型号
            SQL.Clear();
            // The restore runs only when the pair has a header row whose Excel file, sheet and
            // picture name are all blank. Otherwise nothing is changed.
            SQL.Add("   select 1 from XLWBBJDML  ");
            SQL.Add("       where 1=1  ");
            SQL.Add("           and isnull(XLWBBJDML_EXCEL,' ' ) = ' ' and isnull(XLWBBJDML_SHEET,' ' ) = ' ' and isnull(XLWBBJDML_PICNAME, ' ') = ' ' ");
            SQL.Add("           and XLWBBJDML_WBBJDID=:pWBBJDID and XLWBBJDML_BJDID=:pBJDID  ");
            SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
            SQL.ParamByName("pBJDID").Value = sSELBJDID;
            DataSet dstemp = dberp.OpenDataSet(SQL);
            if (dstemp.Tables[0].Rows.Count > 0)
            {
                SQL.Clear();

                // This first MERGE handles import content rows where the code-"1" and code-"8"
                // columns are filled and the code-"9" column is blank. It copies the code-"8"
                // column into the detail row's model, matched by line number.
                SQL.Add(" merge into XLWBBJDMX tar ");
                SQL.Add(" using ( ");
                SQL.Add("       select XLWBBJDNR_WBBJDID as WBBJDID ,XLWBBJDNR_BJDID as BJDID,XLWBBJDNR_DRHH as DRHH, ");
                SQL.Add(string.Format("              XLWBBJDNR_LMNR{0},XLWBBJDNR_LMNR{1},XLWBBJDNR_LMNR{2} ", yzLM, yxjLM, yxjsignLM));
                SQL.Add("            from XLWBBJDNR  ");
                SQL.Add("           where 1=1 ");
                SQL.Add("       and XLWBBJDNR_WBBJDID=:pWBBJDID and XLWBBJDNR_BJDID=:pBJDID  ");
                SQL.Add(string.Format("       and isnull(XLWBBJDNR_LMNR{0}, ' ') <>' ' and isnull(XLWBBJDNR_LMNR{1}, ' ') <>' ' and isnull(XLWBBJDNR_LMNR{2}, ' ') = ' '  ", yzLM, yxjLM, yxjsignLM));
                SQL.Add("       ) sor   ");
                SQL.Add(" on (  ");
                SQL.Add("           sor.BJDID = XLWBBJDMX_BJDID        ");
                SQL.Add("       and sor.WBBJDID = XLWBBJDMX_WBBJDID        ");
                SQL.Add("       and sor.DRHH = XLWBBJDMX_DRHH        ");
                SQL.Add("       and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID  ");
                SQL.Add("   )  ");
                SQL.Add(" when matched then update set  ");
                SQL.Add(string.Format("  XLWBBJDMX_XLXHID = sor.XLWBBJDNR_LMNR{0}   ", yxjLM));

                SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                SQL.ParamByName("pBJDID").Value = sSELBJDID;

                dberp.ExecSQL(SQL);
                #endregion

                #region 回复规格
                SQL.Clear();

                // This second MERGE is the mirror case: the code-"1" and code-"9" columns are
                // filled and the code-"8" column is blank. The code-"9" column is copied into the
                // detail row's specification. A content row fits at most one of the two filters,
                // so no row is written by both.
                SQL.Add(" merge into XLWBBJDMX tar ");
                SQL.Add(" using ( ");
                SQL.Add("       select XLWBBJDNR_WBBJDID as WBBJDID ,XLWBBJDNR_BJDID as BJDID,XLWBBJDNR_DRHH as DRHH, ");
                SQL.Add(string.Format("              XLWBBJDNR_LMNR{0},XLWBBJDNR_LMNR{1},XLWBBJDNR_LMNR{2} ", yzLM, yxjLM, yxjsignLM));
                SQL.Add("            from XLWBBJDNR  ");
                SQL.Add("           where 1=1 ");
                SQL.Add("       and XLWBBJDNR_WBBJDID=:pWBBJDID and XLWBBJDNR_BJDID=:pBJDID  ");
                SQL.Add(string.Format("       and isnull(XLWBBJDNR_LMNR{0}, ' ') <>' ' and isnull(XLWBBJDNR_LMNR{1}, ' ') = ' ' and isnull(XLWBBJDNR_LMNR{2}, ' ') <>' '  ", yzLM, yxjLM, yxjsignLM));
                SQL.Add("       ) sor   ");
                SQL.Add(" on (  ");
                SQL.Add("           sor.BJDID = XLWBBJDMX_BJDID        ");
                SQL.Add("       and sor.WBBJDID = XLWBBJDMX_WBBJDID        ");
                SQL.Add("       and sor.DRHH = XLWBBJDMX_DRHH        ");
                SQL.Add("       and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID  ");
                SQL.Add("   )  ");
                SQL.Add(" when matched then update set  ");
                SQL.Add(string.Format("  XLWBBJDMX_XLGGID = sor.XLWBBJDNR_LMNR{0}   ", yxjsignLM));

                SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                SQL.ParamByName("pBJDID").Value = sSELBJDID;

                dberp.ExecSQL(SQL);
                #endregion
            }
        }

        /// <summary>
        /// UpdateMLYCL
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="sWBBJDID"></param>
        /// <param name="sSELBJDID"></param>
        /// <param name="sYCL"></param>
        private void UpdateMLYCL(TDatabase dberp, SqlBuilder SQL,
            string sWBBJDID, string sSELBJDID, string sYCL)
        {
            #region 业务操作
            // Sets XLWBBJDML_YCL on every header row of the pair to the given value. The pair is
            // not checked for existence, so a missing pair updates nothing.
            SQL.Clear();
            SQL.Add("update XLWBBJDML ");
            SQL.Add(" set XLWBBJDML_YCL=:pYCL  ");
            SQL.Add("  where XLWBBJDML_WBBJDID=:pWBBJDID and XLWBBJDML_BJDID=:pBJDID ");

            SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
            SQL.ParamByName("pBJDID").Value = sSELBJDID;
            SQL.ParamByName("pYCL").Value = sYCL;
            dberp.ExecSQL(SQL);
            #endregion
        }

        /// <summary>
        /// 获取接收的和报价机构ID列表中的
        /// </summary>
        /// <param name="sJGBID"></param>
        /// <param name="sMXBH"></param>
        /// <returns></returns>
        public static string GetJGCIDS(string sJGBID, string sMXBH)
        {
            // The result starts with the given ID, and the XLXSJGB_JGCIDS value of the first
            // matching XLXSJGB row is appended after a comma. For example, "A" with a stored "B,C"
            // gives "A,B,C".
            string sJGCIDS = sJGBID;

            // This method opens its own "DBERP" database and builder, so it can be called without
            // one.
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");

            SqlBuilder SQL = new SqlBuilder(dberp);

            //读取机构产品表
            SQL.Add("SELECT XLXSJGB_JGCIDS from XLXSJGB ");
            SQL.Add("where XLXSJGB_MXBH=:pMXBH ");
            SQL.Add(" and XLXSJGB_JGBID = :pJGBID ");

            SQL.ParamByName("pMXBH").Value = sMXBH;
            SQL.ParamByName("pJGBID").Value = sJGBID;

            DataSet ds = dberp.OpenDataSet(SQL);

            if (ds.Tables[0].Rows.Count > 0)
            {
                sJGCIDS = sJGCIDS + "," + ds.Tables[0].Rows[0][0].ToString().Trim();
            }

            // All leading and trailing commas are removed. An empty sJGBID with a stored "B" gives
            // ",B", which becomes "B". With no matching row, only the given ID remains.
            sJGCIDS = sJGCIDS.TrimStart(',').TrimEnd(',');

            return sJGCIDS;
        }

        #region 整理产品信息
        /// <summary>
        /// 整理产品信息
        /// </summary>
        /// <param name="sCPXX"></param>
        public static void RecoverCPXX(ref string sCPXX)
        {
            // The three static collections are filled only when the dictionary is empty, so they
            // are built on the first call and reused afterwards.
            if (dicXLXHKZHZ.Count == 0)
            {
                dicXLXHKZHZ.Clear();
                // Each key is a two-digit code with a space on both sides, and its value drops the
                // leading space. This joins the code to the preceding text.
                dicXLXHKZHZ.Add(" 22 ", "22 ");
                dicXLXHKZHZ.Add(" 23 ", "23 ");
                dicXLXHKZHZ.Add(" 32 ", "32 ");
                dicXLXHKZHZ.Add(" 33 ", "33 ");
                dicXLXHKZHZ.Add(" 42 ", "42 ");
                dicXLXHKZHZ.Add(" 43 ", "43 ");
                dicXLXHKZHZ.Add(" 62 ", "62 ");
                dicXLXHKZHZ.Add(" 63 ", "63 ");
                dicXLXHKZHZ.Add(" 72 ", "72 ");
                dicXLXHKZHZ.Add(" 73 ", "73 ");
                lstCPXXHZ.Clear();
                lstCPXXHZ.Add(" 22");
                lstCPXXHZ.Add(" 23");
                lstCPXXHZ.Add(" 32");
                lstCPXXHZ.Add(" 33");
                lstCPXXHZ.Add(" 42");
                lstCPXXHZ.Add(" 43");
                lstCPXXHZ.Add(" 62");
                lstCPXXHZ.Add(" 63");
                lstCPXXHZ.Add(" 72");
                lstCPXXHZ.Add(" 73");
                deviceSuffixList.Clear();
                deviceSuffixList.Add("P2-22");
                deviceSuffixList.Add("P2-23");
                deviceSuffixList.Add("P2-32");
                deviceSuffixList.Add("P2-33");
                deviceSuffixList.Add("P2-42");
                deviceSuffixList.Add("P2-43");
                deviceSuffixList.Add("P2-62");
                deviceSuffixList.Add("P2-63");
                deviceSuffixList.Add("P2-72");
                deviceSuffixList.Add("P2-73");
                deviceSuffixList.Add("P3-22");
                deviceSuffixList.Add("P3-23");
                deviceSuffixList.Add("P3-32");
                deviceSuffixList.Add("P3-33");
                deviceSuffixList.Add("P3-42");
                deviceSuffixList.Add("P3-43");
                deviceSuffixList.Add("P3-62");
                deviceSuffixList.Add("P3-63");
                deviceSuffixList.Add("P3-72");
                deviceSuffixList.Add("P3-73");
                deviceSuffixList.Add("-B1");
                deviceSuffixList.Add("-B2");
                deviceSuffixList.Add("-Z");
            }

            // Every key is applied with string.Replace to the whole text, and the result is
            // written back through ref. For example, "YJV 22 3×95" becomes "YJV22 3×95". A code at
            // the very end, such as "YJV 22", has no trailing space and is not matched.
            foreach (string sSL in dicXLXHKZHZ.Keys)
            {
                sCPXX = sCPXX.Replace(sSL, dicXLXHKZHZ[sSL]);
            }

            foreach (string sSL in lstCPXXHZ)
            {
                if (sCPXX.EndsWith(sSL))
                {
                    sCPXX.TrimEnd(' ');
                    break;
                }
            }
        }
        #endregion

    #region 获取型号对
        /// <summary>
        /// 获取型号对
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="dicXLWBBJDXHDZB"></param>
        public static void GetXLWBBJDXHDZB(TDatabase dberp, SqlBuilder SQL,
            ref Dictionary<string, string> dicXLWBBJDXHDZB)
        {
            #region 获取信联型号和外部型号和机构产品表
            // The whole XLWBBJDXHDZB table is loaded with no filter. The key is the trimmed,
            // upper-cased external model, and the value is the trimmed internal model.
            dicXLWBBJDXHDZB.Clear();

            SQL.Clear();
            SQL.Add("select XLWBBJDXHDZB_WBXLXHID,XLWBBJDXHDZB_XLXHID from XLWBBJDXHDZB ");

            DataSet dsStd = dberp.OpenDataSet(SQL);

            if (dsStd.Tables[0].Rows.Count > 0)
            {
                for (int ti = 0; ti < dsStd.Tables[0].Rows.Count; ti++)
                {
                    // When two rows share an external model after trimming and upper-casing, the
                    // first row read wins and the later rows are ignored.
                    if (!dicXLWBBJDXHDZB.ContainsKey(dsStd.Tables[0].Rows[ti]["XLWBBJDXHDZB_WBXLXHID"].ToString().Trim().ToUpper()))
                    {
                        dicXLWBBJDXHDZB.Add(dsStd.Tables[0].Rows[ti]["XLWBBJDXHDZB_WBXLXHID"].ToString().Trim().ToUpper(), dsStd.Tables[0].Rows[ti]["XLWBBJDXHDZB_XLXHID"].ToString().Trim());
                    }
                }
            }
            #endregion
        }
    #endregion

    #region 获取报价型号列表
        /// <summary>
        /// 获取报价型号列表
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="sJGBID"></param>
        /// <param name="sJGCIDS"></param>
        /// <param name="lstBJXHList"></param>
        public static void GetBJXHList(TDatabase dberp, SqlBuilder SQL,
            string sJGBID, string sJGCIDS, ref List<string> lstBJXHList)
        {
            #region 获取信联型号和外部型号和机构产品表
            lstBJXHList.Clear();

            SQL.Clear();
            // When XLBJDUtils.IsJGEJGB returns true for the ID, the models come from XLXSCLQD rows
            // whose WPID is 'ZZZZ', and sJGCIDS is ignored.
            if (XLBJDUtils.IsJGEJGB(sJGBID))//去排除的清单中获取
            {
                SQL.Add("select distinct XLXSCLQD_XLXHID from XLXSCLQD where XLXSCLQD_WPID='ZZZZ'");
            }
            else
            {

                SQL.Add(" select distinct XLXSJGBMX_XLXHID from XLXSJGBMX where 1=1 ");

                // A non-blank sJGCIDS, such as the comma-joined text built by GetJGCIDS, is turned
                // into a filter clause by CMISproDataBase.GetWhereEqual. A blank sJGCIDS falls
                // back to binding sJGBID alone.
                if (!sJGCIDS.Trim().Equals(""))
                    SQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGCIDS.Trim()));
                else
                {
                    SQL.Add("                                        and XLXSJGBMX_JGBID = :pJGBID ");
                    SQL.ParamByName("pJGBID").Value = sJGBID;
                }
            }

            DataSet dsStd = dberp.OpenDataSet(SQL);

            if (dsStd.Tables[0].Rows.Count > 0)
            {
                for (int ti = 0; ti < dsStd.Tables[0].Rows.Count; ti++)
                {
                    // Values are trimmed and upper-cased after the SQL DISTINCT, so callers
                    // compare against upper-case models.
                    lstBJXHList.Add(dsStd.Tables[0].Rows[ti][0].ToString().Trim().ToUpper());
                }
            }
            #endregion
        }
    #endregion

    #region 获取信联型号的列表
        /// <summary>
        /// 获取信联型号的列表
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="lstXLXHID"></param>
        private void GetXLXHIDList(TDatabase dberp, SqlBuilder SQL,
            ref List<string> lstXLXHID)
        {
            // This loads the enabled models: rows whose XLXHB_TYBZ is not 'Y', with null counted
            // as 'N'. They are ordered by ID, trimmed and upper-cased. It matches the first part
            // of the static overload below.
            lstXLXHID.Clear();

            SQL.Clear();
            SQL.Add(" select XLXHB_XLXHID from XLXHB where isnull(XLXHB_TYBZ,'N')<>'Y' order by XLXHB_XLXHID ");

            DataSet dsStd = dberp.OpenDataSet(SQL);

            if (dsStd.Tables[0].Rows.Count > 0)
            {
                for (int ti = 0; ti < dsStd.Tables[0].Rows.Count; ti++)
                {
                    lstXLXHID.Add(dsStd.Tables[0].Rows[ti][0].ToString().Trim().ToUpper());
                }
            }
        }

        /// <summary>
        /// 获取信联型号的列表
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="lstXLXHID"></param>
        public static void GetXLXHIDList(TDatabase dberp, SqlBuilder SQL, bool bWBXLXHID,
            ref List<string> lstXLXHID)
        {
            #region 获取信联型号的列表
            // The list starts with the enabled XLXHB models. It then gains the external models
            // from XLWBBJDXHGGDZB and from XLWBBJDXHDZB, so both internal and external model names
            // are accepted by one lookup.
            lstXLXHID.Clear();

            SQL.Clear();
            SQL.Add(" select XLXHB_XLXHID from XLXHB where isnull(XLXHB_TYBZ,'N')<>'Y' order by XLXHB_XLXHID ");

            DataSet dsStd = dberp.OpenDataSet(SQL);

            if (dsStd.Tables[0].Rows.Count > 0)
            {
                for (int ti = 0; ti < dsStd.Tables[0].Rows.Count; ti++)
                {
                    lstXLXHID.Add(dsStd.Tables[0].Rows[ti][0].ToString().Trim().ToUpper());
                }
            }
            #endregion

            #region 获取外部型号的信联型号
            // The external models are appended after the internal ones, in the order of each
            // query.
            SQL.Clear();
            SQL.Add(" select distinct XLWBBJDXHGGDZB_WBXLXHID from XLWBBJDXHGGDZB order by XLWBBJDXHGGDZB_WBXLXHID ");

            dsStd = dberp.OpenDataSet(SQL);

            if (dsStd.Tables[0].Rows.Count > 0)
            {
                for (int ti = 0; ti < dsStd.Tables[0].Rows.Count; ti++)
                {
                    if (!lstXLXHID.Contains(dsStd.Tables[0].Rows[ti][0].ToString().Trim()))
                        lstXLXHID.Add(dsStd.Tables[0].Rows[ti][0].ToString().Trim().ToUpper());
                }
            }
            #endregion

            #region 获取外部型号的信联型号
            SQL.Clear();
            SQL.Add(" select distinct XLWBBJDXHDZB_WBXLXHID from XLWBBJDXHDZB order by XLWBBJDXHDZB_WBXLXHID ");

            dsStd = dberp.OpenDataSet(SQL);

            if (dsStd.Tables[0].Rows.Count > 0)
            {
                for (int ti = 0; ti < dsStd.Tables[0].Rows.Count; ti++)
                {
                    if (!lstXLXHID.Contains(dsStd.Tables[0].Rows[ti][0].ToString().Trim()))
                        lstXLXHID.Add(dsStd.Tables[0].Rows[ti][0].ToString().Trim().ToUpper());
                }
            }
            #endregion
        }
    #endregion

    #region 获取信联规格ID列表
        /// <summary>
        /// 获取信联规格ID列表
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="lstXLGGID"></param>
        public static void GetXLGGIDList(TDatabase dberp, SqlBuilder SQL,
            ref List<string> lstXLGGID)
        {
            #region 获取信联规格ID列表
            // The specification IDs are trimmed but, unlike the model and voltage lists, not
            // upper-cased. Disabled and blank specifications are excluded.
            lstXLGGID.Clear();

            SQL.Clear();
            SQL.Add(" select XLGGB_XLGGID from XLGGB where isnull(XLGGB_TYBZ,'N')<>'Y' and isnull(XLGGB_XLGGID,' ') <>' ' order by XLGGB_XLGGID ");

            DataSet dsStd = dberp.OpenDataSet(SQL);

            if (dsStd.Tables[0].Rows.Count > 0)
            {
                for (int ti = 0; ti < dsStd.Tables[0].Rows.Count; ti++)
                {
                    lstXLGGID.Add(dsStd.Tables[0].Rows[ti][0].ToString().Trim());
                }
            }
            #endregion
        }
    #endregion

    #region 获取电压等级列表
        /// <summary>
        /// 获取电压等级列表
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="lstDYDJID"></param>
        public static void GetDYDJIDList(TDatabase dberp, SqlBuilder SQL,
            ref List<string> lstDYDJID)
        {
            #region 获取电压等级列表
            lstDYDJID.Clear();

            SQL.Clear();
            // The list follows XLDYDJB_XH order rather than ID order. DISTINCT covers both
            // selected columns, so one voltage ID stored with two different XH values appears
            // twice.
            SQL.Add(" select distinct XLDYDJB_DYDJID,XLDYDJB_XH from XLDYDJB where isnull(XLDYDJB_TYBZ,' ')<>'Y' order by XLDYDJB_XH ");

            DataSet dsStd = dberp.OpenDataSet(SQL);

            if (dsStd.Tables[0].Rows.Count > 0)
            {
                for (int ti = 0; ti < dsStd.Tables[0].Rows.Count; ti++)
                {
                    lstDYDJID.Add(dsStd.Tables[0].Rows[ti][0].ToString().Trim().ToUpper());
                }
            }
            #endregion
        }
    #endregion

    #region 获取字典
        /// <summary>
        /// 获取字典
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetdicXLYS()
        {
            // This builds a colour-name to colour-ID dictionary from XLYSB, opening its own
            // "DBERP" database.
            Dictionary<string, string> ropxlys = new Dictionary<string, string>();
            #region 业务操作
            ropxlys.Clear();
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            // Rows come longest name first, then by XLYSB_YSZH descending, then by XLYSB_XSXH.
            // When two rows have the same name, the first in this order keeps its ID.
            SQL.Add(" select XLYSB_XLYSID,XLYSB_XLYSMC from XLYSB where 1=1 order by LEN(XLYSB_XLYSMC) DESC,XLYSB_YSZH DESC,XLYSB_XSXH ");
            DataSet ds = dberp.OpenDataSet(SQL);
            for (int ei = 0; ei < ds.Tables[0].Rows.Count; ei++)
            {
                string sYSID = ds.Tables[0].Rows[ei]["XLYSB_XLYSID"].ToString().Trim();
                string sYSMC = ds.Tables[0].Rows[ei]["XLYSB_XLYSMC"].ToString().Trim();
                // Empty names are skipped, and a name already present is not overwritten.
                if (!ropxlys.ContainsKey(sYSMC) && !sYSMC.Equals(""))
                {
                    ropxlys.Add(sYSMC, sYSID);
                }
            }

            // The second pass adds each name with every "色" removed, for example "红色" also as "红".
            // It runs after all full names are in, so a shortened key never replaces a full name
            // already added.
            for (int ei = 0; ei < ds.Tables[0].Rows.Count; ei++)
            {
                string sYSID = ds.Tables[0].Rows[ei]["XLYSB_XLYSID"].ToString().Trim();
                string sYSMC = ds.Tables[0].Rows[ei]["XLYSB_XLYSMC"].ToString().Trim().Replace("色", "");
                if (!ropxlys.ContainsKey(sYSMC) && !sYSMC.Equals(""))
                {
                    ropxlys.Add(sYSMC, sYSID);
                }
            }

            #region 特殊的色彩替换 【绿黄、黄绿】增加双色
            // If neither "双" nor "双色" is present yet, both are added with the ID of "绿黄", or of
            // "黄绿" when "绿黄" is missing. If neither of those names exists, nothing is added.
            if (!ropxlys.ContainsKey("双") && !ropxlys.ContainsKey("双色"))
            {
                if (ropxlys.ContainsKey("绿黄"))
                {
                    string sysid = ropxlys["绿黄"];
                    ropxlys.Add("双色", sysid);
                    ropxlys.Add("双", sysid);
                }
                else if (ropxlys.ContainsKey("黄绿"))
                {
                    string sysid = ropxlys["黄绿"];
                    ropxlys.Add("双色", sysid);
                    ropxlys.Add("双", sysid);
                }
            }
            #endregion
            #endregion

            return ropxlys;
        }
    #endregion

    #region 检查型号不合格和规格不合格
        /// <summary>
        /// 检查型号不合格
        /// </summary>
        /// <param name="sXLXHID"></param>
        /// <returns></returns>
        private string getXHBHG(string sXLXHID)
        {
            // Returns "Y" only when the model is non-blank and no XLXHB row has exactly that ID. A
            // blank model returns "N". Single quotes are doubled before the value is placed in the
            // SQL text.
            string sbhg = "N";
            if (!sXLXHID.Trim().Equals(""))
            {
                if (!CMISproDataBase.ExistsRecord("DBERP", string.Format("select 1 from XLXHB WHERE XLXHB_XLXHID = '{0}' ", sXLXHID.Replace("'", "''"))))
                    sbhg = "Y";
            }
            return sbhg;
        }

        /// <summary>
        ///  检查规格不合格
        /// </summary>
        /// <param name="sXLGGID"></param>
        /// <returns></returns>
        private string getGGBHG(string sXLGGID)
        {
            // This works like getXHBHG but against XLGGB. In the SQL, '*' in the given
            // specification is replaced with '×' before comparing, so "3*95" is accepted when
            // "3×95" is stored.
            string sbhg = "N";
            if (!sXLGGID.Trim().Equals(""))
            {
                if (!CMISproDataBase.ExistsRecord("DBERP", string.Format("select 1 from XLGGB WHERE XLGGB_XLGGID = replace('{0}','*','×') ", sXLGGID.Replace("'", "''"))))
                    sbhg = "Y";
            }
            return sbhg;
        }

        #endregion
    }


}
