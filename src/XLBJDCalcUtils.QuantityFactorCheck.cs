/*
 * Recomputes factor values that depend on how much of one product a quote contains in total, and
 * writes them onto the quote's lines. BJSLYZZCheck first reads which factors of the quote's
 * classification are flagged for this per-product check. It then keeps each listed factor of
 * condition types 2, 3, 6, E, G, F and H whose "exists" query from XLBJD_YZZCheck.GetBJSLTJYS_SQL
 * returns a row. Check_UpdBJSLYZZ unpacks that result and passes the surviving lists to
 * CalcWithBJSLYZZCheck. That method runs the "selectBJDXH" query per factor and writes each
 * returned YZZ into the matching XLXSBJDYZZ0_YZZn column. Every step clears and refills the one
 * shared SqlBuilder, so calls must not overlap on it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPROAS;
using BraraRia.N_MODEL;
using BraraRia.N_PUBLIC;
using BraraRia.N_WORKFLOW;
namespace BraraRia.SalesQuote
{
    public partial class XLBJDCalcUtils
    {
        /// <summary>
        /// Nothing is written when no factor passes the check, because the dictionary is then
        /// empty. sBJFLID is used only for the check; the write step looks the classification up
        /// again from sBJDID, and sBJU002 is only forwarded.
        /// </summary>
        public static void Check_UpdBJSLYZZ(TDatabase dberp, SqlBuilder SQL, string sBJDID, string sBJFLID, string sBJU002, string sBJU003)
        {
            Dictionary<string, string> dicBJSLYZZ = BJSLYZZCheck(dberp, SQL, sBJDID, sBJFLID, sBJU003);
            if (dicBJSLYZZ.Count>0)
            {
                // A type with no passing factor keeps an empty string. Split(',') turns that into
                // one empty item, which the write step skips because it does not start with "BJ".
                string sTJYSList2 = "";
                string sTJYSList3 = "";
                string sTJYSList6 = "";
                string sTJYSListE = "";
                string sTJYSListF = "";
                string sTJYSListG = "";
                string sTJYSListH = "";
                if (dicBJSLYZZ.ContainsKey("sTJYSList2")) sTJYSList2 = dicBJSLYZZ["sTJYSList2"];
                if (dicBJSLYZZ.ContainsKey("sTJYSList3")) sTJYSList3 = dicBJSLYZZ["sTJYSList3"];
                if (dicBJSLYZZ.ContainsKey("sTJYSList6")) sTJYSList6 = dicBJSLYZZ["sTJYSList6"];
                if (dicBJSLYZZ.ContainsKey("sTJYSListE")) sTJYSListE = dicBJSLYZZ["sTJYSListE"];
                if (dicBJSLYZZ.ContainsKey("sTJYSListF")) sTJYSListF = dicBJSLYZZ["sTJYSListF"];
                if (dicBJSLYZZ.ContainsKey("sTJYSListG")) sTJYSListG = dicBJSLYZZ["sTJYSListG"];
                if (dicBJSLYZZ.ContainsKey("sTJYSListH")) sTJYSListH = dicBJSLYZZ["sTJYSListH"];

                // The lists are passed by position in the order 2, 3, 6, E, F, G, H, which must
                // match this parameter order even though BJSLYZZCheck builds them in the order 2,
                // 3, 6, E, G, F, H.
                CalcWithBJSLYZZCheck(dberp, SQL, sBJDID, sTJYSList2, sTJYSList3, sTJYSList6, sTJYSListE,
                                     sTJYSListF, sTJYSListG, sTJYSListH, sBJU002, sBJU003, false);
            }

        }

        /// <summary>
        /// 按报价产品校验的数量因子：同一产品(型号、规格、标准、电压等级)在报价单中的合计数量决定档次，
        /// 对各类型(2、3、6、E、F、G、H)列出的因子，把按合计数量重算出的因子值(XLBJD_YZZCheck 的 selectBJDXH 查询)
        /// 写回各明细行的 XLXSBJDYZZ0。唯一的调用方传 bReCalc=false，之后自行重算明细价格，这里不再重算。
        /// </summary>
        public static void CalcWithBJSLYZZCheck(TDatabase dberp, SqlBuilder SQL, string sBJDID, string sTJYSList2, string sTJYSList3, string sTJYSList6,
            string sTJYSListE, string sTJYSListF, string sTJYSListG, string sTJYSListH, string sBJU002, string sBJU003, bool bReCalc)
        {
            // The classification id is derived from the quote here and is not taken from any
            // caller.
            string sBJFLID = XLBJDUtils.GetBJFLXXByBJDID(sBJDID).XLXSBJFL_BJFLID;
            Dictionary<string, string> dicList = new Dictionary<string, string>();
            // Each key is the condition-type code handed to GetBJSLTJYS_SQL, and each value is
            // that type's comma-separated factor ids.
            dicList.Add("2", sTJYSList2); dicList.Add("3", sTJYSList3); dicList.Add("6", sTJYSList6); dicList.Add("E", sTJYSListE);
            dicList.Add("F", sTJYSListF); dicList.Add("G", sTJYSListG); dicList.Add("H", sTJYSListH);
            foreach (string sTJYS in dicList.Keys)
            {
                foreach (string sYZID in dicList[sTJYS].Split(','))
                {
                    // The column number comes from removing "BJ" from the id, so "BJ7" gives 7 and
                    // column XLXSBJDYZZ0_YZZ7. Replace removes every "BJ" in the id, not only the
                    // leading one.
                    string sCol = sYZID.Trim().Replace("BJ", "");
                    // Only ids starting with "BJ" whose remainder converts to a number from 1
                    // through 20 reach the update. For example, "BJ0", "BJ21" and an empty item
                    // are all skipped.
                    if (!sYZID.Trim().StartsWith("BJ") || N_MISPRO.Utility.CMISproConvert.StrToInt(sCol) < 1 || N_MISPRO.Utility.CMISproConvert.StrToInt(sCol) > 20) continue;
                    SQL.Clear();
                    // In "selectBJDXH" mode, each returned row gives a quote line number in BJDXH
                    // and the value to store in YZZ.
                    XLBJD_YZZCheck.GetBJSLTJYS_SQL(SQL, sBJDID, sBJFLID, sTJYS, sYZID.Trim(), sBJU003, "selectBJDXH");
                    DataSet ds = dberp.OpenDataSet(SQL);
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        // The builder is cleared again because it still holds the select text; the
                        // rows are already read into ds.
                        SQL.Clear();
                        // Only the column name is concatenated into the statement, and the values
                        // travel as parameters. If the select returned no rows, no line is touched
                        // for this factor.
                        SQL.Add("update XLXSBJDYZZ0 set XLXSBJDYZZ0_YZZ" + sCol + "=:pYZZ where XLXSBJDYZZ0_BJDID=:pBJDID and XLXSBJDYZZ0_XH=:pXH");
                        // YZZ is converted through its string form to a float, and BJDXH to an int
                        // to match XLXSBJDYZZ0_XH.
                        SQL.ParamByName("pYZZ").Value = N_MISPRO.Utility.CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["YZZ"].ToString());
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        SQL.ParamByName("pXH").Value = N_MISPRO.Utility.CMISproConvert.StrToInt(ds.Tables[0].Rows[i]["BJDXH"].ToString());
                        dberp.ExecSQL(SQL);
                    }
                }
            }
        }
        /// <summary>
        /// Returns a map from the list names sTJYSList2, sTJYSList3, sTJYSList6, sTJYSListE,
        /// sTJYSListF, sTJYSListG and sTJYSListH to comma-joined factor ids. A key is present only
        /// when at least one of its factors is flagged and passes its exists query.
        /// </summary>
        public static Dictionary<string, string> BJSLYZZCheck(TDatabase dberp, SqlBuilder SQL,string sBJDID,string sBJFLID,string sBJU003)
        {
            Dictionary<string, string> dicBJSLYZZ=new Dictionary<string,string>();
            SQL.Clear();
            // Because of the left join combined with isnull(...,'N')='Y', a factor that has no
            // 'BJD' row in XLXSTZYZ counts as not flagged and is dropped.
            SQL.Add("select XLXSBJFLYZ_YZID from XLXSBJFLYZ");
            SQL.Add("  left join XLXSTZYZ on XLXSTZYZ_YZID=XLXSBJFLYZ_YZID and XLXSTZYZ_MXBH='BJD'");
            SQL.Add(" where XLXSBJFLYZ_BJFLID=:pBJFLID");
            SQL.Add("   and isnull(XLXSTZYZ_ABJCPJYYZZ,'N')='Y'");
            SQL.Add(" order by XLXSTZYZ_XSXH,XLXSBJFLYZ_YZID");
            SQL.ParamByName("pBJFLID").Value = sBJFLID;
            DataSet ds = dberp.OpenDataSet(SQL);
            Dictionary<string, string> dicABJCPJYYZZ = new Dictionary<string, string>();
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                // Only the keys are used, as a membership set. Add throws if the same trimmed id
                // comes back twice, for example when several 'BJD' rows in XLXSTZYZ match one
                // factor.
                dicABJCPJYYZZ.Add(ds.Tables[0].Rows[i]["XLXSBJFLYZ_YZID"].ToString().Trim(), "");
            }
            // When no factor is flagged, the method returns an empty map and neither the condition
            // lists nor any exists query is read.
            if (dicABJCPJYYZZ.Keys.Count == 0) return dicBJSLYZZ;

            Dictionary<string, string> dicBJSLTJYZList = new Dictionary<string, string>();
            // GetDicTJYZList fills the comma lists per condition type for the classification. Only
            // the keys it adds are processed below.
            XLBJDUtils.GetDicTJYZList(dberp, SQL, sBJFLID, ref dicBJSLTJYZList);

            string sYZID;
            bool bFit;
            string[] arrBJSLTJYZ;

            // Every block below follows one pattern for one condition type. An id is kept only if
            // it was flagged above and its exists query finds a row. Kept ids are appended in list
            // order, so if BJ3 and BJ5 pass, the value becomes "BJ3,BJ5".
            if (dicBJSLTJYZList.ContainsKey("sTJYSList2"))
            {
                string sBJSLTJYZ = dicBJSLTJYZList["sTJYSList2"];
                arrBJSLTJYZ = sBJSLTJYZ.Split(',');
                for (int i = 0; i < arrBJSLTJYZ.Length; i++)
                {
                    sYZID = arrBJSLTJYZ[i].Trim();
                    if(dicABJCPJYYZZ.ContainsKey(sYZID))
                    {
                        bFit= CheckBJDTJYS2(dberp, SQL, sBJDID, sBJFLID, sYZID, sBJU003);
                        if (bFit)
                        {
                            if (!dicBJSLYZZ.ContainsKey("sTJYSList2")) dicBJSLYZZ.Add("sTJYSList2", sYZID);
                            else dicBJSLYZZ["sTJYSList2"] = dicBJSLYZZ["sTJYSList2"] + "," + sYZID;
                        }
                    }
                }
            }
            if (dicBJSLTJYZList.ContainsKey("sTJYSList3"))
            {
                string sBJSLTJYZ = dicBJSLTJYZList["sTJYSList3"];
                arrBJSLTJYZ = sBJSLTJYZ.Split(',');
                for (int i = 0; i < arrBJSLTJYZ.Length; i++)
                {
                    sYZID = arrBJSLTJYZ[i].Trim();
                    if(dicABJCPJYYZZ.ContainsKey(sYZID))
                    {
                        bFit = CheckBJDTJYS3(dberp, SQL, sBJDID, sBJFLID, sYZID, sBJU003);
                        if (bFit)
                        {
                            if (!dicBJSLYZZ.ContainsKey("sTJYSList3")) dicBJSLYZZ.Add("sTJYSList3", sYZID);
                            else dicBJSLYZZ["sTJYSList3"] = dicBJSLYZZ["sTJYSList3"] + "," + sYZID;
                        }
                    }

                }
            }
            if (dicBJSLTJYZList.ContainsKey("sTJYSList6"))
            {
                string sBJSLTJYZ = dicBJSLTJYZList["sTJYSList6"];
                arrBJSLTJYZ = sBJSLTJYZ.Split(',');
                for (int i = 0; i < arrBJSLTJYZ.Length; i++)
                {
                    sYZID = arrBJSLTJYZ[i].Trim();
                    if(dicABJCPJYYZZ.ContainsKey(sYZID))
                    {
                        bFit = CheckBJDTJYS6(dberp, SQL, sBJDID, sBJFLID, sYZID, sBJU003);
                        if (bFit)
                        {
                            if (!dicBJSLYZZ.ContainsKey("sTJYSList6")) dicBJSLYZZ.Add("sTJYSList6", sYZID);
                            else dicBJSLYZZ["sTJYSList6"] = dicBJSLYZZ["sTJYSList6"] + "," + sYZID;
                        }
                    }

                }
            }
            if (dicBJSLTJYZList.ContainsKey("sTJYSListE"))
            {
                string sBJSLTJYZ = dicBJSLTJYZList["sTJYSListE"];
                arrBJSLTJYZ = sBJSLTJYZ.Split(',');
                for (int i = 0; i < arrBJSLTJYZ.Length; i++)
                {
                    sYZID = arrBJSLTJYZ[i].Trim();
                    if (dicABJCPJYYZZ.ContainsKey(sYZID))
                    {
                        bFit = CheckBJDTJYSE(dberp, SQL, sBJDID, sBJFLID, sYZID, sBJU003);
                        if (bFit)
                        {
                            if (!dicBJSLYZZ.ContainsKey("sTJYSListE")) dicBJSLYZZ.Add("sTJYSListE", sYZID);
                            else dicBJSLYZZ["sTJYSListE"] = dicBJSLYZZ["sTJYSListE"] + "," + sYZID;
                        }
                    }
                }
            }
            // G is checked before F here, which changes only the sequence of queries, since each
            // type has its own key.
            if (dicBJSLTJYZList.ContainsKey("sTJYSListG"))
            {
                string sBJSLTJYZ = dicBJSLTJYZList["sTJYSListG"];
                arrBJSLTJYZ = sBJSLTJYZ.Split(',');
                for (int i = 0; i < arrBJSLTJYZ.Length; i++)
                {
                    sYZID = arrBJSLTJYZ[i].Trim();
                    if (dicABJCPJYYZZ.ContainsKey(sYZID))
                    {
                        bFit = CheckBJDTJYSG(dberp, SQL, sBJDID, sBJFLID, sYZID, sBJU003);
                        if (bFit)
                        {
                            if (!dicBJSLYZZ.ContainsKey("sTJYSListG")) dicBJSLYZZ.Add("sTJYSListG", sYZID);
                            else dicBJSLYZZ["sTJYSListG"] = dicBJSLYZZ["sTJYSListG"] + "," + sYZID;
                        }
                    }
                }
            }
            if (dicBJSLTJYZList.ContainsKey("sTJYSListF"))
            {
                string sBJSLTJYZ = dicBJSLTJYZList["sTJYSListF"];
                arrBJSLTJYZ = sBJSLTJYZ.Split(',');
                for (int i = 0; i < arrBJSLTJYZ.Length; i++)
                {
                    sYZID = arrBJSLTJYZ[i].Trim();
                    if (dicABJCPJYYZZ.ContainsKey(sYZID))
                    {
                        // Type F goes through CheckConditionTypeF, which builds the same exists
                        // query with code "F".
                        bFit = CheckConditionTypeF(dberp, SQL, sBJDID, sBJFLID, sYZID, sBJU003);
                        if (bFit)
                        {
                            if (!dicBJSLYZZ.ContainsKey("sTJYSListF")) dicBJSLYZZ.Add("sTJYSListF", sYZID);
                            else dicBJSLYZZ["sTJYSListF"] = dicBJSLYZZ["sTJYSListF"] + "," + sYZID;
                        }
                    }
                }
            }
            if (dicBJSLTJYZList.ContainsKey("sTJYSListH"))
            {
                string sBJSLTJYZ = dicBJSLTJYZList["sTJYSListH"];
                arrBJSLTJYZ = sBJSLTJYZ.Split(',');
                for (int i = 0; i < arrBJSLTJYZ.Length; i++)
                {
                    sYZID = arrBJSLTJYZ[i].Trim();
                    if (dicABJCPJYYZZ.ContainsKey(sYZID))
                    {
                        bFit = CheckBJDTJYSH(dberp, SQL, sBJDID, sBJFLID, sYZID, sBJU003);
                        if (bFit)
                        {
                            if (!dicBJSLYZZ.ContainsKey("sTJYSListH")) dicBJSLYZZ.Add("sTJYSListH", sYZID);
                            else dicBJSLYZZ["sTJYSListH"] = dicBJSLYZZ["sTJYSListH"] + "," + sYZID;
                        }
                    }
                }
            }


            return dicBJSLYZZ;
        }
        /// <summary>
        /// Each of these checks differs only in the condition-type code it passes. It returns true
        /// when the "exists" query yields at least one row, and it clears the shared builder first
        /// because the caller reuses it.
        /// </summary>
        public static bool CheckBJDTJYS2(TDatabase dberp, SqlBuilder SQL,string sBJDID,string sBJFLID,string sYZID,string sBJU003)
        {
            SQL.Clear();
            XLBJD_YZZCheck.GetBJSLTJYS_SQL(SQL, sBJDID, sBJFLID, "2", sYZID, sBJU003, "exists");
            DataSet ds = dberp.OpenDataSet(SQL);
            if (ds.Tables[0].Rows.Count > 0)  return true;
            else return false;
        }
        /// <summary>
        /// This is the type 3 variant of the same exists test.
        /// </summary>
        public static bool CheckBJDTJYS3(TDatabase dberp, SqlBuilder SQL, string sBJDID, string sBJFLID, string sYZID, string sBJU003)
        {
            SQL.Clear();
            XLBJD_YZZCheck.GetBJSLTJYS_SQL(SQL, sBJDID, sBJFLID, "3", sYZID, sBJU003, "exists");
            DataSet ds = dberp.OpenDataSet(SQL);
            if (ds.Tables[0].Rows.Count > 0) return true;
            else return false;
        }
        /// <summary>
        /// This is the type 6 variant of the same exists test.
        /// </summary>
        public static bool CheckBJDTJYS6(TDatabase dberp, SqlBuilder SQL, string sBJDID, string sBJFLID, string sYZID, string sBJU003)
        {
            SQL.Clear();
            XLBJD_YZZCheck.GetBJSLTJYS_SQL(SQL, sBJDID, sBJFLID, "6", sYZID, sBJU003, "exists");
            DataSet ds = dberp.OpenDataSet(SQL);
            if (ds.Tables[0].Rows.Count > 0) return true;
            else return false;
        }
        /// <summary>
        /// This is the type E variant of the same exists test.
        /// </summary>
        public static bool CheckBJDTJYSE(TDatabase dberp, SqlBuilder SQL, string sBJDID, string sBJFLID, string sYZID, string sBJU003)
        {
            SQL.Clear();
            XLBJD_YZZCheck.GetBJSLTJYS_SQL(SQL, sBJDID, sBJFLID, "E", sYZID, sBJU003, "exists");
            DataSet ds = dberp.OpenDataSet(SQL);
            if (ds.Tables[0].Rows.Count > 0) return true;
            else return false;
        }
        /// <summary>
        /// This is the type G variant of the same exists test.
        /// </summary>
        public static bool CheckBJDTJYSG(TDatabase dberp, SqlBuilder SQL, string sBJDID, string sBJFLID, string sYZID, string sBJU003)
        {
            SQL.Clear();
            XLBJD_YZZCheck.GetBJSLTJYS_SQL(SQL, sBJDID, sBJFLID, "G", sYZID, sBJU003, "exists");
            DataSet ds = dberp.OpenDataSet(SQL);
            if (ds.Tables[0].Rows.Count > 0) return true;
            else return false;
        }
        public static bool CheckConditionTypeF(TDatabase dberp, SqlBuilder SQL, string sBJDID, string sBJFLID, string sYZID, string sBJU003)
        {
            SQL.Clear();
            XLBJD_YZZCheck.GetBJSLTJYS_SQL(SQL, sBJDID, sBJFLID, "F", sYZID, sBJU003, "exists");
            DataSet ds = dberp.OpenDataSet(SQL);
            if (ds.Tables[0].Rows.Count > 0) return true;
            else return false;
        }
        /// <summary>
        /// This is the type H variant of the same exists test. Like the others, it discards the
        /// rows and uses only whether any were returned.
        /// </summary>
        public static bool CheckBJDTJYSH(TDatabase dberp, SqlBuilder SQL, string sBJDID, string sBJFLID, string sYZID, string sBJU003)
        {
            SQL.Clear();
            XLBJD_YZZCheck.GetBJSLTJYS_SQL(SQL, sBJDID, sBJFLID, "H", sYZID, sBJU003, "exists");
            DataSet ds = dberp.OpenDataSet(SQL);
            if (ds.Tables[0].Rows.Count > 0) return true;
            else return false;
        }
    }
}
