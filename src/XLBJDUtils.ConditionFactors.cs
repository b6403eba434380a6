/*
 * Looks up per-factor values, keyed by factor id YZID, for a quote (报价单) from the DBERP database.
 * Each GetBJDYZZ* method reads one factor-value table and keeps only the factors enrolled for
 * quote class sBJFLID in XLXSBJFLYZ. Before walking the rows, the methods read the output tax rate
 * from session option BJU055 and the flag from IsQuoteRecalcFlagged(sBJDID). When the flag is
 * false and the rate is non-zero, rows whose XLXSTZYZ_JJFS is "JJ" are divided by 1 + rate.
 * GetBJDYZZH, 5 and 7 rank rows by a PX priority column and keep the first match per factor, while
 * 4, 8 and, through FillBJDYZZ, 0, 1 and 2 let later rows overwrite earlier ones. Factors with no
 * matching row come from InitdicYZZ, either as its starting dictionary or as zero entries added at
 * the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using BraraRia.N_WORKFLOW;
using BraraRia.N_MISPRO.FlowCore;
using BraraRia.N_MODEL;
using BraraRia.N_CONTROL.Data;
using BraraRia.N_MISPRO.Public;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPROAS.BankSrv;
using System.Windows.Forms;


namespace BraraRia.SalesQuote
{
    /// <summary>
    /// 报价单计算工具类
    /// </summary>
    public partial class XLBJDUtils
    {

        /// <summary>
        /// 取得零件表对应报价单因子
        /// </summary>
        /// <param name="sBJFLID"></param>
        /// <param name="sXLXHID"></param>
        /// <param name="sDYDJID"></param>
        /// <param name="sXLYSID"></param>
        /// <param name="fZXJM"></param>
        /// <param name="fBJSL"></param>
        /// <param name="sBJDJLDW">报价单中零件表子件的报价单计量单位</param>
        /// <param name="sBJU003">报价单计算计量单位设置参数（1标准计量单位，2采购计量单位，3生产成本单位，4工序计量单位）</param>
        /// <param name="sBJDID"></param>
        /// <returns></returns>
        public static Dictionary<string, double> GetBJDYZZH(string sBJFLID, string sXLXHID, string sDYDJID, string sXLYSID, double fZXJM, double fBJSL, string sBJDJLDW, string sBJU003, string sBJDID)
        {
            //报价单計量單位設置,只對價格部件BJDBJSL*計量單位換算
            //取得設置的計算單位
            string sJSDW = NormalizeUnit(sBJDJLDW, sBJU003);

            // LenJLDWTD is used only for its keys. A calculation unit that is "M", "Km" or one of
            // those keys counts as a length unit, and only then does a matched factor get a
            // non-zero value below. Any other unit stores 0 for every matched factor.
            Dictionary<string, double> LenJLDWTD = XLBJDUtils.GetLenJLDWTD();
            // dic gets one value per factor id. In the loop, the first row accepted for an id
            // wins, so the order of the rows decides priority.
            Dictionary<string, double> dic = new Dictionary<string, double>();

            // fHSBL starts at 1 but is replaced at once by GetJLDWHSBL_SL for the calculation unit
            // sJSDW. It scales the per-quantity value worked out below.
            double fHSBL = 1;
            //主件零件表報價數量對應的長度換算
            fHSBL = XLBJDUtils.GetJLDWHSBL_SL(sJSDW, sBJU003);

            //取得因子Z值
            if (sXLYSID.Contains("|"))
                sXLYSID = sXLYSID.Split('|')[0];
            // The split just above keeps only the colour id before the first '|', so "C1|C2" is
            // matched as "C1". A value without '|' is used as it is.
            TDatabase DB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(DB);
            #region 取得部件因子值
            // When fBJSL is 0 the whole lookup is skipped, which also keeps the fYZZ / fBJSL
            // division below from dividing by zero. The result then holds only the zero entries
            // added from InitdicYZZ(sBJFLID, "H").
            if (fBJSL != 0)
            {
                SQL.Clear();
                // PX ranks rows by how specific they are: 1 when both grade DYDJID and colour
                // XLYSID are non-blank, 2 for grade only, 3 for colour only and 4 for neither.
                // isnull(..., ' ') makes a null column count as blank, so every row gets a PX.
                SQL.Add("select XLXSBJDYZZH_YZZ,XLXSBJDYZZH_YZID,XLXSBJDYZZH_XLXHID,XLXSBJDYZZH_DYDJID,XLXSBJDYZZH_XLYSID,XLXSTZYZ_JJFS, ");//PX=1 定额等级+系列颜色  PX=2:定额等级
                SQL.Add("case  WHEN isnull(XLXSBJDYZZH_DYDJID, ' ') <> ' ' and isnull(XLXSBJDYZZH_XLYSID,' ') <> ' ' then 1 ");//PX=3 系列颜色
                SQL.Add("      WHEN isnull(XLXSBJDYZZH_DYDJID, ' ') <> ' ' and isnull(XLXSBJDYZZH_XLYSID,' ') = ' ' then 2 ");//PX=4 无定额等级+无系列颜色
                SQL.Add("      WHEN isnull(XLXSBJDYZZH_DYDJID, ' ') = ' ' and isnull(XLXSBJDYZZH_XLYSID,' ') <> ' ' then 3 ");
                SQL.Add("      WHEN isnull(XLXSBJDYZZH_DYDJID, ' ') = ' ' and isnull(XLXSBJDYZZH_XLYSID,' ') = ' ' then 4 end as PX");
                SQL.Add(" from XLXSBJDYZZH,XLXSTZYZ");
                // A row is kept only when its factor is defined in XLXSTZYZ for the same price
                // table JGBID with XLXSTZYZ_MXBH 'BJD' and is enrolled for class sBJFLID. The
                // other table methods in this class use the same two conditions.
                SQL.Add(" where XLXSTZYZ_JGBID=XLXSBJDYZZH_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZH_YZID and XLXSTZYZ_MXBH='BJD'");
                SQL.Add("   and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID=:pBJFLID and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
                SQL.Add("   and XLXSBJDYZZH_XLXHID=:pXLXHID ");  //系列型号
                // The diameter band includes both ends, and an upper bound of 0 means no upper
                // limit. The quantity band on the next line includes the lower bound but not the
                // upper, so with bands 0–100 and 100–0 a quantity of 100 falls only in the second.
                SQL.Add("   and XLXSBJDYZZH_ZXJMXX<=:pZXJM and ((XLXSBJDYZZH_ZXJMSX<>0 and XLXSBJDYZZH_ZXJMSX>=:pZXJM) or XLXSBJDYZZH_ZXJMSX=0)");
                SQL.Add("   and XLXSBJDYZZH_BJSLXX<=:pBJSL and ((XLXSBJDYZZH_BJSLSX<>0 and XLXSBJDYZZH_BJSLSX>:pBJSL) or XLXSBJDYZZH_BJSLSX=0)");
                // Sorting by PX first puts the most specific rows ahead, and the first-wins
                // ContainsKey checks in the loop rely on that order.
                SQL.Add(" order by PX,XLXSBJDYZZH_YZID");
                SQL.ParamByName("pBJFLID").Value = sBJFLID.Trim();
                SQL.ParamByName("pXLXHID").Value = sXLXHID;
                SQL.ParamByName("pZXJM").Value = fZXJM;
                SQL.ParamByName("pBJSL").Value = fBJSL;
                DataSet ds = DB.OpenDataSet(SQL);
                #region 价格计算处理
                //取得销项税率
                CMISproSession session = CMISproSessionManager.GetCurrentSession();
                // BJU055 is read as a percentage: "13" gives 0.13, and an empty or null option
                // gives 0. Text that double.Parse cannot read throws.
                double fXXSL = string.IsNullOrEmpty(session.GetOption(100860000, "BJU055")) ? 0 : double.Parse(session.GetOption(100860000, "BJU055")) / 100;
                //销项税率判断
                bool IsFS = fXXSL == 0;
                //判断报价单是否含税
                bool blHS = IsQuoteRecalcFlagged(sBJDID);
                //报价单是否含税或原料仓是否含税取销项税量
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    // For a row whose XLXSTZYZ_JJFS is "JJ", the value is made tax-exclusive when
                    // blHS is false and a rate is set. With rate 0.13, 113 becomes 113 / 1.13 =
                    // 100 before RoundX with 6. No GetHSBL ratio is applied in this method,
                    // because unit scaling comes from fHSBL instead.
                    double fYZZ = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLXSBJDYZZH_YZZ"].ToString());
                    if (ds.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim() == "JJ")
                    {
                        if (!blHS && !IsFS)
                        {
                            fYZZ = NumberUtils.RoundX(fYZZ / (1 + fXXSL), 6);
                        }

                    }


                    // Each PX branch accepts a row only if its conditions equal the caller's
                    // values. A PX 1 row whose grade or colour differs is skipped, which leaves
                    // the factor free for a less specific row later. The trimmed column is
                    // compared with the argument as it was passed.
                    if (ds.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("1"))
                    {
                        if (ds.Tables[0].Rows[i]["XLXSBJDYZZH_DYDJID"].ToString().Trim().Equals(sDYDJID)
                            && ds.Tables[0].Rows[i]["XLXSBJDYZZH_XLYSID"].ToString().Trim().Equals(sXLYSID))
                        {
                            if (!dic.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZH_YZID"].ToString().Trim()))
                            {
                                // The stored value is spread over the quote quantity and scaled:
                                // fYZZ 50, fBJSL 200 and fHSBL 1 give 50 / 200 * 1 = 0.25. A
                                // non-length unit still takes the factor id with 0, so rows of
                                // lower priority cannot fill it later.
                                if (sJSDW.Equals("M") || sJSDW.Equals("Km") || LenJLDWTD.ContainsKey(sJSDW))//长度计量单位转换
                                    dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZH_YZID"].ToString().Trim(), NumberUtils.RoundX(fYZZ / fBJSL * fHSBL, 6));
                                else
                                    dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZH_YZID"].ToString().Trim(), 0);
                            }
                        }
                    }
                    // PX 2 rows need only the grade to match, and they reach dic only for factors
                    // that no PX 1 row has filled.
                    if (ds.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("2"))
                    {
                        if (ds.Tables[0].Rows[i]["XLXSBJDYZZH_DYDJID"].ToString().Trim().Equals(sDYDJID))
                        {
                            if (!dic.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZH_YZID"].ToString().Trim()))
                            {
                                if (sJSDW.Equals("M") || sJSDW.Equals("Km") || LenJLDWTD.ContainsKey(sJSDW))//长度计量单位转换
                                    dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZH_YZID"].ToString().Trim(), NumberUtils.RoundX(fYZZ / fBJSL * fHSBL, 6));
                                else
                                    dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZH_YZID"].ToString().Trim(), 0);
                            }
                        }
                    }
                    // PX 3 rows need only the colour to match, and they fill factors left open by
                    // the PX 1 and PX 2 rows.
                    if (ds.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("3"))
                    {
                        if (ds.Tables[0].Rows[i]["XLXSBJDYZZH_XLYSID"].ToString().Trim().Equals(sXLYSID))
                        {
                            if (!dic.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZH_YZID"].ToString().Trim()))
                            {
                                if (sJSDW.Equals("M") || sJSDW.Equals("Km") || LenJLDWTD.ContainsKey(sJSDW))//长度计量单位转换
                                    dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZH_YZID"].ToString().Trim(), NumberUtils.RoundX(fYZZ / fBJSL * fHSBL, 6));
                                else
                                    dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZH_YZID"].ToString().Trim(), 0);
                            }
                        }
                    }
                    // PX 4 rows have no condition and serve as the fallback for any factor still
                    // missing.
                    if (ds.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("4"))
                    {
                        if (!dic.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZH_YZID"].ToString().Trim()))
                        {
                            if (sJSDW.Equals("M") || sJSDW.Equals("Km") || LenJLDWTD.ContainsKey(sJSDW))//长度计量单位转换
                                dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZH_YZID"].ToString().Trim(), NumberUtils.RoundX(fYZZ / fBJSL * fHSBL, 6));
                            else
                                dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZH_YZID"].ToString().Trim(), 0);
                        }
                    }
                }
                #endregion
            }
            #endregion

            #region 取得报价类别因子
            // Each factor id from InitdicYZZ with "H" that was not matched above is added as 0.
            // Only the keys of that dictionary are used, not its values.
            Dictionary<string, double> dic0 = InitdicYZZ(sBJFLID, "H");
            foreach (string sYZID in dic0.Keys)//不含的因子加入到dic中
            {
                if (!dic.ContainsKey(sYZID))
                {
                    dic.Add(sYZID, 0);
                }
            }
            #endregion

            return dic;
        }

        /// <summary>
        /// 取报价单因子处理4(按已设置报价单因子逻辑。)
        /// </summary>
        /// <param name="sBJFLID"></param>
        /// <param name="sXLXHID"></param>
        /// <param name="sBJDJLDW">报价单因子的计量单位</param>
        /// <param name="sBJU003">报价单计量单位设置参数</param>
        /// <param name="sXLGGID"></param>
        /// <param name="sXLBZID"></param>
        /// <param name="sDYDJID"></param>
        /// <returns></returns>
        public static Dictionary<string, double> GetBJDYZZ4(string sBJFLID, string sXLXHID, string sBJDJLDW, string sBJU003, string sXLGGID, string sXLBZID, string sDYDJID, string sBJDID)
        {
            // Reads the type-4 factor values for model sXLXHID with no range or priority
            // condition. Values start from InitdicYZZ(sBJFLID, "4"), and each row replaces the
            // entry for its factor.
            TDatabase DB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(DB);
            SQL.Add("select XLXSBJDYZZ4_YZZ,XLXSBJDYZZ4_YZID,XLXSTZYZ_JJFS from XLXSBJDYZZ4,XLXSTZYZ");
            SQL.Add(" where XLXSTZYZ_JGBID=XLXSBJDYZZ4_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZ4_YZID and XLXSTZYZ_MXBH='BJD'");
            SQL.Add("   and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID=:pBJFLID and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
            SQL.Add("   and XLXSBJDYZZ4_XLXHID =:pXLXHID  ");
            // Ordering by factor id keeps duplicate rows of one factor together, and the last of
            // them is the value left in dic.
            SQL.Add(" order by XLXSBJDYZZ4_YZID");
            SQL.ParamByName("pBJFLID").Value = sBJFLID.Trim();
            SQL.ParamByName("pXLXHID").Value = sXLXHID;

            DataSet ds = DB.OpenDataSet(SQL);

            // Because dic starts from InitdicYZZ, a factor that the table lacks keeps its starting
            // value.
            Dictionary<string, double> dic = InitdicYZZ(sBJFLID, "4");
            #region 价格计算处理
            //取得销项税率
            CMISproSession session = CMISproSessionManager.GetCurrentSession();
            double fXXSL = string.IsNullOrEmpty(session.GetOption(100860000, "BJU055")) ? 0 : double.Parse(session.GetOption(100860000, "BJU055")) / 100;
            //销项税率判断
            bool IsFS = fXXSL == 0;
            //判断报价单是否含税
            bool blHS = IsQuoteRecalcFlagged(sBJDID);
            //报价单是否含税或原料仓是否含税取销项税量
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                double fYZZ = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLXSBJDYZZ4_YZZ"].ToString());
                if (ds.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim() == "JJ")
                {
                    // JJ values are first multiplied by the unit ratio from GetHSBL and then made
                    // tax-exclusive. With ratio 2 and rate 0.13, 56.5 * 2 = 113, and 113 / 1.13 =
                    // 100. The ratio is fetched again for each JJ row.
                    fYZZ = fYZZ * GetHSBL(sBJDJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
                    if (!blHS && !IsFS)
                    {
                        fYZZ = NumberUtils.RoundX(fYZZ / (1 + fXXSL), 6);
                    }

                }
                // Adds a new factor or overwrites an existing one, including a value that came
                // from InitdicYZZ.
                if (!dic.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZ4_YZID"].ToString().Trim()))
                {
                    dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZ4_YZID"].ToString().Trim(), fYZZ);
                }
                else
                {
                    dic[ds.Tables[0].Rows[i]["XLXSBJDYZZ4_YZID"].ToString().Trim()] = fYZZ;
                }
            }
            #endregion
            return dic;
        }

        /// <summary>
        /// 取报价单因子处理5(适用用水量) 
        /// </summary>
        /// <param name="sBJFLID"></param>
        /// <param name="sXSQYID"></param>
        /// <param name="sXLXHID"></param>
        /// <param name="sXLBZID"></param>
        /// <param name="sDYDJID"></param>
        /// <param name="fZXJM"></param>
        /// <param name="sBJDJLDW">报价单因子的计量单位</param>
        /// <param name="sBJU003">报价单计量单位设置参数</param>
        /// <param name="sXLGGID"></param>
        /// <returns></returns>
        public static Dictionary<string, double> GetBJDYZZ5(string sBJFLID, string sXSQYID, string sXLXHID, string sXLBZID,
            string sDYDJID, double fZXJM, string sBJDJLDW, string sBJU003, string sXLGGID, string sBJDID)
        {
            // Reads the type-5 values for a model and grade within a diameter band. For each
            // factor it then picks the most specific row by sales region sXSQYID and series
            // standard sXLBZID.
            TDatabase DB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(DB);
            Dictionary<string, double> dic = new Dictionary<string, double>();
            #region 取得部件因子值
            SQL.Clear();
            SQL.Add("select XLXSBJDYZZ5_YZZ,XLXSBJDYZZ5_YZID,XLXSTZYZ_JJFS, ");
            // PX is 1 for region plus standard, 2 for region only, 3 for standard only and 4 for
            // neither. These tests have no isnull, so a row with a null region or standard gets a
            // null PX. Its text is then empty, and it matches none of the branches below.
            SQL.Add("case  WHEN XLXSBJDYZZ5_XSQYID<>' ' and XLXSBJDYZZ5_XLBZID<>' ' then 1 ");//PX=1 销售区域+系列标准
            SQL.Add("      WHEN XLXSBJDYZZ5_XSQYID<>' ' and XLXSBJDYZZ5_XLBZID=' ' then 2 ");//PX=2:销售区域
            SQL.Add("      WHEN XLXSBJDYZZ5_XSQYID=' ' and XLXSBJDYZZ5_XLBZID<>' ' then 3 ");//PX=3:系列标准
            SQL.Add("      WHEN XLXSBJDYZZ5_XSQYID=' ' and XLXSBJDYZZ5_XLBZID=' ' then 4 ");//PX=4 无区域+无标准
            SQL.Add("      END AS PX,XLXSBJDYZZ5_XSQYID,XLXSBJDYZZ5_XLBZID ");
            SQL.Add("      from XLXSBJDYZZ5,XLXSTZYZ ");
            SQL.Add(" where XLXSTZYZ_JGBID=XLXSBJDYZZ5_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZ5_YZID and XLXSTZYZ_MXBH='BJD'");
            SQL.Add("   and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID=:pBJFLID and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
            // Grade is an exact SQL filter here rather than a PX condition. The diameter band
            // includes both ends, and an upper bound of 0 means no limit.
            SQL.Add("   and XLXSBJDYZZ5_XLXHID=:pXLXHID and XLXSBJDYZZ5_DYDJID=:pDYDJID");//系列型号 定额等级
            SQL.Add("   and XLXSBJDYZZ5_ZXJMXX<=:pZXJM and ((XLXSBJDYZZ5_ZXJMSX<>0 and XLXSBJDYZZ5_ZXJMSX>=:pZXJM) or XLXSBJDYZZ5_ZXJMSX=0)");
            SQL.Add(" order by PX,XLXSBJDYZZ5_YZID "); 
            SQL.ParamByName("pBJFLID").Value = sBJFLID.Trim();
            SQL.ParamByName("pXLXHID").Value = sXLXHID;
            SQL.ParamByName("pDYDJID").Value = sDYDJID;
            SQL.ParamByName("pZXJM").Value = fZXJM;
            DataSet ds = DB.OpenDataSet(SQL);
            #region 价格计算处理
            //取得销项税率
            CMISproSession session = CMISproSessionManager.GetCurrentSession();
            double fXXSL = string.IsNullOrEmpty(session.GetOption(100860000, "BJU055")) ? 0 : double.Parse(session.GetOption(100860000, "BJU055")) / 100;
            //销项税率判断
            bool IsFS = fXXSL == 0;
            //判断报价单是否含税
            bool blHS = IsQuoteRecalcFlagged(sBJDID);
            //报价单是否含税或原料仓是否含税取销项税量
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                double fYZZ = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLXSBJDYZZ5_YZZ"].ToString());
                if (ds.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim() == "JJ")
                {
                    // As in GetBJDYZZ4, JJ values are scaled by GetHSBL and then made
                    // tax-exclusive, and this happens before the PX selection.
                    fYZZ = fYZZ * GetHSBL(sBJDJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
                    if (!blHS && !IsFS)
                    {
                        fYZZ = NumberUtils.RoundX(fYZZ / (1 + fXXSL), 6);
                    }

                }

                // Rows arrive ordered by PX, and each branch adds only a factor that is still
                // absent, so the first matching row in priority order wins. For example, a factor
                // with a PX 2 row for the caller's region and a PX 4 row takes the PX 2 value.
                if (ds.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("1"))
                {
                    if (ds.Tables[0].Rows[i]["XLXSBJDYZZ5_XSQYID"].ToString().Trim().Equals(sXSQYID)
                        && ds.Tables[0].Rows[i]["XLXSBJDYZZ5_XLBZID"].ToString().Trim().Equals(sXLBZID))
                    {
                        if (!dic.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZ5_YZID"].ToString().Trim()))
                        {
                            dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZ5_YZID"].ToString().Trim(), fYZZ);
                        }
                    }
                }
                // PX 2 rows match on region alone.
                if (ds.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("2"))
                {
                    if (ds.Tables[0].Rows[i]["XLXSBJDYZZ5_XSQYID"].ToString().Trim().Equals(sXSQYID))
                    {
                        if (!dic.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZ5_YZID"].ToString().Trim()))
                        {
                            dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZ5_YZID"].ToString().Trim(), fYZZ);
                        }
                    }
                }
                // PX 3 rows match on series standard alone.
                if (ds.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("3"))
                {
                    if (ds.Tables[0].Rows[i]["XLXSBJDYZZ5_XLBZID"].ToString().Trim().Equals(sXLBZID))
                    {
                        if (!dic.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZ5_YZID"].ToString().Trim()))
                        {
                            dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZ5_YZID"].ToString().Trim(), fYZZ);
                        }
                    }
                }
                // PX 4 rows apply to any factor not yet filled.
                if (ds.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("4"))
                {
                    if (!dic.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZ5_YZID"].ToString().Trim()))
                    {
                        dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZ5_YZID"].ToString().Trim(), fYZZ);
                    }
                }
            }
            #endregion
            // Factors with no accepted row are added as 0 from the keys of InitdicYZZ(sBJFLID,
            // "5").
            Dictionary<string, double> dic0 = InitdicYZZ(sBJFLID, "5");//不含的因子加入到dic中
            foreach (string sYZID in dic0.Keys)
            {
                if (!dic.ContainsKey(sYZID))
                {
                    dic.Add(sYZID, 0);
                }
            }
            #endregion
            return dic;
        }

        /// <summary>
        /// 取报价单因子处理6
        /// </summary>
        /// <param name="sBJFLID"></param>
        /// <param name="fBJSL">报价单因子中间处理中的BJSL</param>
        /// <param name="sBJDJLDW">报价单因子的计量单位（新建类型时无此值）</param>
        /// <param name="sBJU003">报价单计量单位设置参数(新建类型时传入100)</param>
        /// <returns></returns>
        public static Dictionary<string, double> GetBJDYZZ6(string sBJFLID, double fBJSL, string sBJDJLDW, string sBJU003, string sBJDID)
        {
            //报价单計量單位設置,只對價格部件BJDBJSL*計量單位換算
            //取得設置的計算單位
            string sJSDW = NormalizeUnit(sBJDJLDW, sBJU003);
            // The calculation unit decides the outcome. Only "M", "Km" or a key of LenJLDWTD
            // produce a value below. For any other unit, new factors get 0 and existing entries
            // keep their InitdicYZZ value.
            Dictionary<string, double> LenJLDWTD = XLBJDUtils.GetLenJLDWTD();

            // dic starts from InitdicYZZ(sBJFLID, "6"), and that is the result when the query
            // returns no rows or fBJSL is 0.
            Dictionary<string, double> dic = InitdicYZZ(sBJFLID, "6");
            TDatabase DB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(DB);
            SQL.Add("select XLXSBJDYZZ6_YZZ,XLXSBJDYZZ6_YZID,XLXSTZYZ_JJFS from XLXSBJDYZZ6,XLXSTZYZ");
            SQL.Add(" where XLXSTZYZ_JGBID=XLXSBJDYZZ6_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZ6_YZID and XLXSTZYZ_MXBH='BJD'");
            SQL.Add("   and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID=:pBJFLID and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
            // Only a quantity band applies, with an inclusive lower bound, an exclusive upper
            // bound, and an upper bound of 0 meaning no limit. There is no model or grade filter
            // here.
            SQL.Add("   and XLXSBJDYZZ6_BJSLXX<=:pBJSL and ((XLXSBJDYZZ6_BJSLSX<>0 and XLXSBJDYZZ6_BJSLSX>:pBJSL) or XLXSBJDYZZ6_BJSLSX=0)");
            SQL.Add(" order by XLXSBJDYZZ6_YZID");
            SQL.ParamByName("pBJFLID").Value = sBJFLID.Trim();
            SQL.ParamByName("pBJSL").Value = fBJSL;
            DataSet ds = DB.OpenDataSet(SQL);
            #region 价格计算处理
            //取得销项税率
            CMISproSession session = CMISproSessionManager.GetCurrentSession();
            double fXXSL = string.IsNullOrEmpty(session.GetOption(100860000, "BJU055")) ? 0 : double.Parse(session.GetOption(100860000, "BJU055")) / 100;
            //销项税率判断
            bool IsFS = fXXSL == 0;
            //判断报价单是否含税
            bool blHS = IsQuoteRecalcFlagged(sBJDID);
            //报价单是否含税或原料仓是否含税取销项税量
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                // The tax step is the same as in the other methods, but no GetHSBL ratio is
                // applied to JJ values in this method.
                double fYZZ = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLXSBJDYZZ6_YZZ"].ToString());
                if (ds.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim() == "JJ")
                {
                    if (!blHS && !IsFS)
                    {
                        fYZZ = NumberUtils.RoundX(fYZZ / (1 + fXXSL), 6);
                    }

                }
                // With fBJSL 0 no row is stored, which avoids the division. Otherwise the value is
                // taken per 100 units of quote quantity: fYZZ 2 and fBJSL 400 give 2 * 100 / 400 =
                // 0.5, with no RoundX.
                if (fBJSL != 0)
                {
                    if (!dic.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZ6_YZID"].ToString().Trim()))
                    {
                        if (sJSDW.Equals("M") || sJSDW.Equals("Km") || LenJLDWTD.ContainsKey(sJSDW))//长度计量单位转换
                            dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZ6_YZID"].ToString().Trim(), fYZZ * 100 / fBJSL);
                        else
                            dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZ6_YZID"].ToString().Trim(), 0);
                    }
                    else
                    {
                        // For a factor already present, only a length unit overwrites. A later
                        // duplicate row for the same factor replaces the earlier one.
                        if (sJSDW.Equals("M") || sJSDW.Equals("Km") || LenJLDWTD.ContainsKey(sJSDW))
                            dic[ds.Tables[0].Rows[i]["XLXSBJDYZZ6_YZID"].ToString().Trim()] = fYZZ * 100 / fBJSL;
                    }
                }
            }
            #endregion
            return dic;
        }

        /// <summary>
        /// 取报价单因子处理7
        /// </summary>
        /// <param name="sBJFLID"></param>
        /// <param name="sXLXHID"></param>
        /// <param name="sDYDJID"></param>
        /// <param name="sXXJGID"></param>
        /// <param name="fZXJM"></param>
        /// <param name="sBJDJLDW">报价单因子的计量单位</param>
        /// <param name="sBJU003">报价单计量单位设置参数</param>
        /// <param name="sXLGGID"></param>
        /// <param name="sXLBZID"></param>
        /// <returns></returns>
        public static Dictionary<string, double> GetBJDYZZ7(string sBJFLID, string sXLXHID, string sDYDJID, string sXXJGID, double fZXJM,
            string sBJDJLDW, string sBJU003, string sXLGGID, string sXLBZID, string sBJDID)
        {
            // Collects type-7 values for the model within a diameter band. For each factor it then
            // picks the most specific row by grade sDYDJID and box structure sXXJGID.
            Dictionary<string, double> dic = new Dictionary<string, double>();
            dic.Clear();
            TDatabase DB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(DB);
            SQL.Add("select XLXSBJDYZZ7_YZZ,XLXSBJDYZZ7_YZID,XLXSTZYZ_JJFS, ");
            // PX is 1 for grade plus box structure, 2 for grade only, 3 for box structure only and
            // 4 for neither. A null grade or structure gives a null PX, and such a row matches
            // none of the branches below.
            SQL.Add(" case  WHEN XLXSBJDYZZ7_DYDJID<>' ' and XLXSBJDYZZ7_XXJGID<>' ' then 1 ");//PX=1 定额等级+箱型结构
            SQL.Add("   WHEN XLXSBJDYZZ7_DYDJID<>' ' and XLXSBJDYZZ7_XXJGID=' ' then 2 ");//PX=2:定额等级
            SQL.Add("   WHEN XLXSBJDYZZ7_DYDJID=' ' and XLXSBJDYZZ7_XXJGID<>' ' then 3 ");//PX=3 箱型结构
            SQL.Add("   WHEN XLXSBJDYZZ7_DYDJID=' ' and XLXSBJDYZZ7_XXJGID=' ' then 4 ");//PX=4 无定额等级+无箱型结构
            SQL.Add("   END AS PX,XLXSBJDYZZ7_DYDJID,XLXSBJDYZZ7_XXJGID ");
            SQL.Add("   from XLXSBJDYZZ7,XLXSTZYZ ");
            SQL.Add(" where XLXSTZYZ_JGBID=XLXSBJDYZZ7_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZ7_YZID and XLXSTZYZ_MXBH='BJD'");
            SQL.Add("   and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID=:pBJFLID and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
            SQL.Add("   and XLXSBJDYZZ7_XLXHID=:pXLXHID ");//系列型号
            // The diameter band includes both ends, and an upper bound of 0 means no limit.
            SQL.Add("   and XLXSBJDYZZ7_ZXJMXX<=:pZXJM and ((XLXSBJDYZZ7_ZXJMSX<>0 and XLXSBJDYZZ7_ZXJMSX>=:pZXJM) or XLXSBJDYZZ7_ZXJMSX=0)");
            SQL.Add(" order by PX,XLXSBJDYZZ7_YZID");
            SQL.ParamByName("pBJFLID").Value = sBJFLID.Trim();
            SQL.ParamByName("pXLXHID").Value = sXLXHID;
            SQL.ParamByName("pZXJM").Value = fZXJM;
            DataSet ds = DB.OpenDataSet(SQL);
            #region 价格计算处理
            //取得销项税率
            CMISproSession session = CMISproSessionManager.GetCurrentSession();
            double fXXSL = string.IsNullOrEmpty(session.GetOption(100860000, "BJU055")) ? 0 : double.Parse(session.GetOption(100860000, "BJU055")) / 100;
            //销项税率判断
            bool IsFS = fXXSL == 0;
            //判断报价单是否含税
            bool blHS = IsQuoteRecalcFlagged(sBJDID);
            //报价单是否含税或原料仓是否含税取销项税量
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                double fYZZ = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLXSBJDYZZ7_YZZ"].ToString());
                if (ds.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim() == "JJ")
                {
                    // JJ values are scaled by GetHSBL and then made tax-exclusive, as in
                    // GetBJDYZZ5.
                    fYZZ = fYZZ * GetHSBL(sBJDJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
                    if (!blHS && !IsFS)
                    {
                        fYZZ = NumberUtils.RoundX(fYZZ / (1 + fXXSL), 6);
                    }

                }

                // Ordering by PX together with the add-only-if-absent checks makes the first
                // matching row in priority order the value for its factor.
                if (ds.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("1"))
                {
                    if (ds.Tables[0].Rows[i]["XLXSBJDYZZ7_DYDJID"].ToString().Trim().Equals(sDYDJID)
                        && ds.Tables[0].Rows[i]["XLXSBJDYZZ7_XXJGID"].ToString().Trim().Equals(sXXJGID))
                    {
                        if (!dic.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZ7_YZID"].ToString().Trim()))
                        {
                            dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZ7_YZID"].ToString().Trim(), fYZZ);
                        }
                    }
                }
                // PX 2 rows match on grade alone.
                if (ds.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("2"))
                {
                    if (ds.Tables[0].Rows[i]["XLXSBJDYZZ7_DYDJID"].ToString().Trim().Equals(sDYDJID))
                    {
                        if (!dic.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZ7_YZID"].ToString().Trim()))
                        {
                            dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZ7_YZID"].ToString().Trim(), fYZZ);
                        }
                    }
                }
                // PX 3 rows match on box structure alone.
                if (ds.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("3"))
                {
                    if (ds.Tables[0].Rows[i]["XLXSBJDYZZ7_XXJGID"].ToString().Trim().Equals(sXXJGID))
                    {
                        if (!dic.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZ7_YZID"].ToString().Trim()))
                        {
                            dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZ7_YZID"].ToString().Trim(), fYZZ);
                        }
                    }
                }
                // PX 4 rows apply to any factor not yet filled.
                if (ds.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("4"))
                {
                    if (!dic.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZ7_YZID"].ToString().Trim()))
                    {
                        dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZ7_YZID"].ToString().Trim(), fYZZ);
                    }
                }
            }
            #endregion

            // Factors with no accepted row are added as 0 from the keys of InitdicYZZ(sBJFLID,
            // "7").
            Dictionary<string, double> dic0 = InitdicYZZ(sBJFLID, "7");//不含的因子加入到dic中
            foreach (string sYZID in dic0.Keys)
            {
                if (!dic.ContainsKey(sYZID))
                {
                    dic.Add(sYZID, 0);
                }
            }
            return dic;
        }

        /// <summary>
        /// 取报价单因子处理8(工序) 
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, double> GetBJDYZZ8(string sBJFLID, string sFKQXNR, string sBJDJLDW, string sBJU003,
            string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID, string sBJDID)
        {
            // Reads the type-8 values keyed by sFKQXNR, matched exactly and untrimmed, with no
            // range or priority. The result starts from InitdicYZZ(sBJFLID, "8"), and each row
            // overwrites its factor.
            TDatabase DB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(DB);
            SQL.Add("select XLXSBJDYZZ8_YZZ,XLXSBJDYZZ8_YZID,XLXSTZYZ_JJFS from XLXSBJDYZZ8,XLXSTZYZ");
            SQL.Add(" where XLXSTZYZ_JGBID=XLXSBJDYZZ8_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZ8_YZID and XLXSTZYZ_MXBH='BJD'");
            SQL.Add("   and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID=:pBJFLID and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
            SQL.Add("   and XLXSBJDYZZ8_FKQXNR =:pFKQXNR  ");
            SQL.Add(" order by XLXSBJDYZZ8_YZID");
            SQL.ParamByName("pBJFLID").Value = sBJFLID.Trim();
            SQL.ParamByName("pFKQXNR").Value = sFKQXNR;
            DataSet ds = DB.OpenDataSet(SQL);
            Dictionary<string, double> dic = InitdicYZZ(sBJFLID, "8");
            #region 价格计算处理
            //取得销项税率
            CMISproSession session = CMISproSessionManager.GetCurrentSession();
            double fXXSL = string.IsNullOrEmpty(session.GetOption(100860000, "BJU055")) ? 0 : double.Parse(session.GetOption(100860000, "BJU055")) / 100;
            //销项税率判断
            bool IsFS = fXXSL == 0;
            //判断报价单是否含税
            bool blHS = IsQuoteRecalcFlagged(sBJDID);
            //报价单是否含税或原料仓是否含税取销项税量
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                double fYZZ = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLXSBJDYZZ8_YZZ"].ToString());
                if (ds.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim() == "JJ")
                {
                    // JJ values are multiplied by the GetHSBL ratio and then made tax-exclusive
                    // when the flag is false and the rate is non-zero.
                    fYZZ = fYZZ * GetHSBL(sBJDJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
                    if (!blHS && !IsFS)
                    {
                        fYZZ = NumberUtils.RoundX(fYZZ / (1 + fXXSL), 6);
                    }

                }
                // Adds or replaces the factor, so the last row for a factor id decides its value.
                if (!dic.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZ8_YZID"].ToString().Trim()))
                {
                    dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZ8_YZID"].ToString().Trim(), fYZZ);
                }
                else
                {
                    dic[ds.Tables[0].Rows[i]["XLXSBJDYZZ8_YZID"].ToString().Trim()] = fYZZ;
                }
            }
            #endregion
            return dic;
        }
            /// <summary>
        /// 取报价单因子处理0(无条件因子：价格表设定的默认值 XLXSBJDYZZ_YZZ)
        /// </summary>
        public static Dictionary<string, double> GetBJDYZZ0(string sBJFLID, bool bWGCP, bool bWGCPBZChanged, string sBJDJLDW, string sBJU003, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID, string sBJDID)
        {
            // Reads unconditional default values: only factors whose XLXSTZYZ_TJYS is null or
            // blank are taken from XLXSBJDYZZ. The columns are aliased YZZ and YZID because
            // FillBJDYZZ reads those names.
            TDatabase DB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(DB);
            SQL.Add("select XLXSBJDYZZ_YZZ as YZZ,XLXSBJDYZZ_YZID as YZID,XLXSTZYZ_JJFS from XLXSBJDYZZ,XLXSTZYZ");
            SQL.Add(" where XLXSTZYZ_JGBID=XLXSBJDYZZ_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZ_YZID and XLXSTZYZ_MXBH='BJD' and isnull(XLXSTZYZ_TJYS,' ')=' '");
            SQL.Add("   and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID=:pBJFLID and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
            SQL.Add(" order by XLXSBJDYZZ_YZID");
            SQL.ParamByName("pBJFLID").Value = sBJFLID.Trim();
            // The starting dictionary comes from InitdicYZZ with an empty type string, and the
            // rows are merged into it by FillBJDYZZ.
            return FillBJDYZZ(DB.OpenDataSet(SQL), InitdicYZZ(sBJFLID, ""), sBJDJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID, sBJDID);
        }

        /// <summary>
        /// 取报价单因子处理1(按票据类型 XLXSBJDYZZ1_PJLX)
        /// </summary>
        public static Dictionary<string, double> GetBJDYZZ1(string sBJFLID, string sPJLX, string sBJDJLDW, string sBJU003, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID, string sBJDID)
        {
            // Reads the type-1 values for document type sPJLX, which is trimmed before matching.
            // The YZZ and YZID aliases are the column names FillBJDYZZ reads.
            TDatabase DB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(DB);
            SQL.Add("select XLXSBJDYZZ1_YZZ as YZZ,XLXSBJDYZZ1_YZID as YZID,XLXSTZYZ_JJFS from XLXSBJDYZZ1,XLXSTZYZ");
            SQL.Add(" where XLXSTZYZ_JGBID=XLXSBJDYZZ1_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZ1_YZID and XLXSTZYZ_MXBH='BJD'");
            SQL.Add("   and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID=:pBJFLID and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
            SQL.Add("   and XLXSBJDYZZ1_PJLX=:pPJLX");
            SQL.Add(" order by XLXSBJDYZZ1_YZID");
            SQL.ParamByName("pBJFLID").Value = sBJFLID.Trim();
            SQL.ParamByName("pPJLX").Value = sPJLX.Trim();
            return FillBJDYZZ(DB.OpenDataSet(SQL), InitdicYZZ(sBJFLID, "1"), sBJDJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID, sBJDID);
        }

        /// <summary>
        /// 取报价单因子处理2(按电压档、导体材料、报价数量档；XLXSBJDYZZ2BSY1 中的产品用途不适用)
        /// </summary>
        public static Dictionary<string, double> GetBJDYZZ2(string sBJFLID, string sDYDJID, double fBJSL, string sXLXHID, string sBJDJLDW, string sBJU003, string sXLGGID, string sXLBZID, string sBJDID)
        {
            // dic is built first, so both the early return and the normal path return the
            // InitdicYZZ(sBJFLID, "2") values as the base.
            Dictionary<string, double> dic = InitdicYZZ(sBJFLID, "2");
            TDatabase DB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(DB);
            // If the model's product use XLXHB_CPYT is listed in XLXSBJDYZZ2BSY1, the type-2
            // lookup is skipped and only the base values are returned.
            SQL.Add("select XLXHB_CPYT from XLXHB where XLXHB_XLXHID =:pXLXHID and XLXHB_CPYT in (select XLXSBJDYZZ2BSY1_CPYT from XLXSBJDYZZ2BSY1)");
            SQL.ParamByName("pXLXHID").Value = sXLXHID;
            if (DB.OpenDataSet(SQL).Tables[0].Rows.Count > 0)
                return dic;
            SQL.Clear();
            // Rules for the model's conductor material come after the blank (any material) rules, so they overwrite them.
            SQL.Add("select XLXSBJDYZZ2_YZZ as YZZ,XLXSBJDYZZ2_YZID as YZID,XLXSTZYZ_JJFS,case when XLXSBJDYZZ2_DTCLID=' ' then 2 else 1 end as PX");
            SQL.Add("  from XLXSBJDYZZ2,XLXSTZYZ,");
            // DY is the grade's voltage in volts: the larger of the two voltage columns, times 1
            // when the unit is 'V' and times 1000 otherwise, so 10 with unit 'kV' gives 10000. If
            // sDYDJID has no row in XLDYDJB, this derived table is empty, the join yields nothing,
            // and only the base values come back.
            SQL.Add("       (select (case when XLDYDJB_XXLXDY>XLDYDJB_XXXXDY then XLDYDJB_XXLXDY else XLDYDJB_XXXXDY end)*(case XLDYDJB_DYJLDW when 'V' then 1 else 1000 end) as DY");
            SQL.Add("          from XLDYDJB where XLDYDJB_DYDJID=:pDYDJID) DYDJB");
            SQL.Add(" where XLXSTZYZ_JGBID=XLXSBJDYZZ2_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZ2_YZID and XLXSTZYZ_MXBH='BJD'");
            SQL.Add("   and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID=:pBJFLID and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
            // The voltage and quantity bands both include the lower bound, exclude the upper one,
            // and treat an upper bound of 0 as unlimited. For example, with bands 0–1000 and
            // 1000–0, a DY of 1000 falls in the second.
            SQL.Add("   and XLXSBJDYZZ2_DYXX<=DY and ((XLXSBJDYZZ2_DYSX<>0 and XLXSBJDYZZ2_DYSX>DY) or XLXSBJDYZZ2_DYSX=0)");
            SQL.Add("   and XLXSBJDYZZ2_BJSLXX<=:pBJSL and ((XLXSBJDYZZ2_BJSLSX<>0 and XLXSBJDYZZ2_BJSLSX>:pBJSL) or XLXSBJDYZZ2_BJSLSX=0)");
            // A blank material matches any model. Otherwise the material must equal the model's
            // XLXHB_DTCLID.
            SQL.Add("   and (XLXSBJDYZZ2_DTCLID=' ' or XLXSBJDYZZ2_DTCLID=(select XLXHB_DTCLID from XLXHB where XLXHB_XLXHID=:pXLXHID))");
            SQL.Add(" order by PX desc,XLXSBJDYZZ2_YZID");
            SQL.ParamByName("pBJFLID").Value = sBJFLID.Trim();
            SQL.ParamByName("pDYDJID").Value = sDYDJID;
            SQL.ParamByName("pBJSL").Value = fBJSL;
            SQL.ParamByName("pXLXHID").Value = sXLXHID;
            return FillBJDYZZ(DB.OpenDataSet(SQL), dic, sBJDJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID, sBJDID);
        }

        /// <summary>
        /// 把查询出的因子值(列 YZID、YZZ、XLXSTZYZ_JJFS)写入因子字典，后出现的行覆盖前面的行；
        /// 加价(JJ)因子按计量单位换算，报价单不含税时去掉销项税，同 GetBJDYZZ4。
        /// </summary>
        private static Dictionary<string, double> FillBJDYZZ(DataSet ds, Dictionary<string, double> dic, string sBJDJLDW, string sBJU003, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID, string sBJDID)
        {
            // The tax handling matches the other methods: the rate comes from BJU055 as a
            // percentage, and the flag from IsQuoteRecalcFlagged(sBJDID).
            CMISproSession session = CMISproSessionManager.GetCurrentSession();
            double fXXSL = string.IsNullOrEmpty(session.GetOption(100860000, "BJU055")) ? 0 : double.Parse(session.GetOption(100860000, "BJU055")) / 100;
            bool IsFS = fXXSL == 0;
            bool blHS = IsQuoteRecalcFlagged(sBJDID);
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                double fYZZ = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["YZZ"].ToString());
                if (ds.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim() == "JJ")
                {
                    // GetHSBL is called once for each JJ row, always with the same arguments.
                    fYZZ = fYZZ * GetHSBL(sBJDJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
                    if (!blHS && !IsFS)
                        fYZZ = NumberUtils.RoundX(fYZZ / (1 + fXXSL), 6);
                }
                // The indexer adds a missing id or replaces an existing one, so the last row per
                // factor, in the query's order, decides the value. The dictionary passed in is
                // changed in place and returned.
                dic[ds.Tables[0].Rows[i]["YZID"].ToString().Trim()] = fYZZ;
            }
            return dic;
        }
    }

}
