/*
 * Helpers for sales quotes built from external quotes. Thin overloads forward to fuller versions,
 * adding an empty string argument. The "查单" handlers link external quote details to a quote inside
 * one transaction on the DBERP database. Fixed code-to-label tables back the model and spec
 * adjustment screens. The remaining methods look up codes, sync the spec replacement table and
 * merge material prices into a quote. Methods that take a TDatabase and SqlBuilder from the caller
 * clear the builder first, so the caller can reuse one builder across calls.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.CControl;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using Newtonsoft.Json;
using BraraRia.N_MISPRO.CModel;
using System.Data.SqlClient;
using System.Web.Script.Serialization;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDUtils
    {
        public static Dictionary<string, double> GetBJDYZZK(string sBJFLID, double fBJSL, string sBJDJLDW, string sBJU003, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID)
        {
            // Forwards to the overload that takes one more trailing string, passing an empty
            // string for it.
            return GetBJDYZZK(sBJFLID, fBJSL, sBJDJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID, "");
        }

        public static Dictionary<string, double> GetBJDYZZL(string sBJFLID, string sXLBZID, double fBJSL, string sBJDJLDW, string sBJU003, string sXLXHID, string sXLGGID, string sDYDJID)
        {
            // Same forwarding pattern: the extra trailing string argument is given as empty.
            return GetBJDYZZL(sBJFLID, sXLBZID, fBJSL, sBJDJLDW, sBJU003, sXLXHID, sXLGGID, sDYDJID, "");
        }

        public static Dictionary<string, double> GetStandardRatios(string sBZPFYZID,
                                                                string sXLXHID, string sXLGGID, string sXLBZID,
                                                                string sDYDJID, string sBJDJLDW, string sBJU003)
        {
            // Forwards to GetBJDBZPFYZZ with an empty string appended after sBJU003; no other
            // argument is changed.
            return GetBJDBZPFYZZ(sBZPFYZID, sXLXHID, sXLGGID, sXLBZID, sDYDJID, sBJDJLDW, sBJU003, "");
        }


        public static Dictionary<string, double> GetProductRatios(string sCPWJPFYZID, string sXLXHID, string sXLGGID, string sXLBZID,
                                                     string sDYDJID, string sBJDJLDW, string sBJU003, double fBJSL)
        {
            // Forwards to GetBJDCPWJPFYZZ with an empty string inserted just before fBJSL,
            // matching that method's parameter order.
            return GetBJDCPWJPFYZZ(sCPWJPFYZID, sXLXHID, sXLGGID, sXLBZID, sDYDJID, sBJDJLDW, sBJU003, "", fBJSL);
        } 


        /// <summary>
        /// 转换进制
        /// </summary>
        /// <param name="i">需转换数字</param>
        /// <returns></returns>
        public static string int10Convert36(int i)
        {
            // Digits are gathered least-significant first and reversed at the end. For example,
            // 100 gives 100 % 36 = 28, which is 'S' (28 - 10 + 65), leaving i = 2. Then '2' is
            // added, giving "S2", which reverses to "2S".
            string value = "";
            char c;
            int t;
            // Values 0 to 35 skip the loop and become a single character, so 0 yields "0" and 35
            // yields "Z".
            while (i > 35)
            {
                t = i % 36;
                // Remainders 0 to 9 map to ASCII '0' to '9' (offset 48), and 10 to 35 map to 'A'
                // to 'Z' (offset 65 after subtracting 10).
                c = t <= 9 ? Convert.ToChar(t + 48) : Convert.ToChar(t - 10 + 65);
                value = value + c.ToString();
                i = i / 36;
            }
            c = i <= 9 ? Convert.ToChar(i + 48) : Convert.ToChar(i - 10 + 65);
            value = value + c.ToString();
            char[] sIchar = value.ToCharArray();
            Array.Reverse(sIchar);
            return new string(sIchar);
        }

        /// <summary>
        /// PC端点击‘查单’按钮时的关联逻辑（仅PC端使用）
        /// </summary>
        /// <param name="sWBBJDID">外部报价单ID</param>
        /// <param name="sXLBJDID">报价单ID</param>
        /// <param name="dicLMBH">栏目编号</param>
        /// <param name="tSession"></param>
        /// <param name="sBJU003"></param>
        /// <param name="sDefaultXLBZID">默认芯数</param>
        /// <param name="sErrMsg">错误信息</param>
        /// <returns>true:成功 false:失败</returns>  
        public static bool DobtnWBBJDMX_Click(string sWBBJDID, string sXLBJDID, Dictionary<string, string> dicLMBH, CMISproSession tSession,
                                              string sBJU003, string sDefaultXLBZID,
                                              ref string sErrMsg)
        {
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Clear();
            // Existence check: if this external quote is already linked to this quote, nothing is
            // inserted and the method still reports success.
            SQL.Add("select top 1 XLWBBJDMX_BJDID from XLWBBJDMX where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
            SQL.ParamByName("pWBBJDID").Value = sWBBJDID ?? "";
            SQL.ParamByName("pBJDID").Value = sXLBJDID ?? "";
            if (dberp.OpenDataSet(SQL).Tables[0].Rows.Count == 0)
            {
                try
                {
                    // The insert runs in a transaction so that a failure part-way leaves no
                    // partial detail rows behind.
                    dberp.BeginTrans();

                    XLWBBJDUtils.InsXLWBBJDMX(dberp, SQL, sWBBJDID, sXLBJDID, tSession,
                                              ref sErrMsg);
                    // InsXLWBBJDMX reports failure through sErrMsg rather than by throwing.
                    // Throwing here routes that failure to the catch block so the transaction is
                    // rolled back. If sErrMsg is null at this point, the Equals call throws and is
                    // handled the same way.
                    if (!sErrMsg.Equals(""))
                    {
                        throw new Exception(sErrMsg);
                    }

                    dberp.CommitTrans();
                    return true;
                }
                catch (Exception ex)
                {
                    // The caller's message is replaced by a fixed prompt plus the exception text.
                    // That text carries any message raised from the insert.
                    sErrMsg = "自动生成报价单明细失败，请检查指定的报价单栏目是否正确！" + ex.ToString();
                    dberp.RollbackTrans();
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// PC端点击‘查单’按钮时的关联逻辑（仅PC端使用）
        /// 增加参数数组
        /// </summary>
        /// <param name="sWBBJDID"></param>
        /// <param name="sXLBJDID"></param>
        /// <param name="dicLMBH"></param>
        /// <param name="tSession"></param>
        /// <param name="sBJU003"></param>
        /// <param name="sErrMsg"></param>
        /// <returns></returns>
        public static bool DobtnWBBJDMX_Click(string[] sWBBJDID, string sXLBJDID, Dictionary<string, string> dicLMBH, CMISproSession tSession,
                                              string sBJU003, string sDefaultXLBZID,
                                              ref string sErrMsg)
        {
            // An empty array is treated as failure before the database is touched.
            if (sWBBJDID.Length < 1) return false;

            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Clear();
            // Only the first external quote ID is checked. If it is already linked, the method
            // returns true and none of the other IDs are inserted.
            SQL.Add("select top 1 XLWBBJDMX_BJDID from XLWBBJDMX where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
            SQL.ParamByName("pWBBJDID").Value = sWBBJDID[0] ?? "";
            SQL.ParamByName("pBJDID").Value = sXLBJDID ?? "";
            if (dberp.OpenDataSet(SQL).Tables[0].Rows.Count == 0)
            {
                try
                {
                    dberp.BeginTrans();
                    // All IDs share one transaction and one SqlBuilder, so each insert must run to
                    // completion before the next reuses the builder.
                    for (int i = 0; i < sWBBJDID.Length; i++)
                        XLWBBJDUtils.InsXLWBBJDMX(dberp, SQL, sWBBJDID[i], sXLBJDID, tSession,
                                                  ref sErrMsg);
                    // The error text is checked once, after every insert has run. Whatever it
                    // holds then decides whether the whole batch commits or is rolled back.
                    if (!sErrMsg.Equals(""))
                    {
                        throw new Exception(sErrMsg);
                    }

                    dberp.CommitTrans();
                    return true;
                }
                catch (Exception ex)
                {
                    sErrMsg = "自动生成报价单明细失败，请检查指定的报价单栏目是否正确！" + ex.ToString();
                    dberp.RollbackTrans();
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        public static string FetEmptyStr(string str)
        {
            // Blank or whitespace-only input becomes a single space, the same marker the SQL here
            // treats as empty (isnull(x,' ')<>' '). str must not be null, because Trim is called
            // on it.
            if (str.Trim().Equals(""))
            {
                return " ";
            }
            else
            {
                return str;
            }
        }

        /// <summary>
        /// 供分装界面添加常用规格使用
        /// 规格条组默认值-默认值设置
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetSpecDefaultRules()
        {
            // Keys are rule codes and values are the labels shown on the screen. Dictionary.Add
            // throws on a repeated key, so each code must be unique.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("1", "去除非数值字符");
            dic.Add("2", "1*截面");
            dic.Add("3", "x/X替换为*");
            dic.Add("6", "x/X替换为×");
            dic.Add("4", "去除.0");
            dic.Add("7", "去除mm2、mm");
            dic.Add("8", "E或者PE替换为1或1*");
            dic.Add("9", "去除空格");
            return dic;
        }

        /// <summary>
        /// 供分装界面自动生成型号使用
        /// 设置常用型号-替换设置
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetModelDefaultRules()
        {
            // The codes match those in GetModelExtraRules, plus "5" (remove spaces) and "6"
            // (remove Chinese characters).
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("0", "NH-替换为N-");
            dic.Add("1", "ZR-替换为ZC-");
            dic.Add("2", "ZN-替换为ZCN-");
            dic.Add("3", "WDZ-替换为WDZC-");
            dic.Add("4", "WDZN-替换为WDZCN-");
            dic.Add("8", "NH-替换为ZCN-");
            dic.Add("9", "ZRC-替换为ZC-");
            dic.Add("A", "ZRB-替换为ZB-");
            dic.Add("B", "ZRA-替换为ZA-");
            dic.Add("C", "ZRN-替换为ZCN-");
            dic.Add("D", "ZRNH-替换为ZCN-");
            dic.Add("5", "去除空格");
            dic.Add("6", "去除中文");
            dic.Add("7", "型号替换");
            return dic;
        }

        /// <summary>
        /// 供分装界面自动生成型号使用
        /// 设置常用型号-替换详细设置
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetModelExtraRules()
        {
            // The same table as GetModelDefaultRules but without codes "5" and "6". Only
            // replacement-type rules remain for the detailed settings.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("0", "NH-替换为N-");
            dic.Add("1", "ZR-替换为ZC-");
            dic.Add("2", "ZN-替换为ZCN-");
            dic.Add("3", "WDZ-替换为WDZC-");
            dic.Add("4", "WDZN-替换为WDZCN-");
            dic.Add("8", "NH-替换为ZCN-");
            dic.Add("9", "ZRC-替换为ZC-");
            dic.Add("A", "ZRB-替换为ZB-");
            dic.Add("B", "ZRA-替换为ZA-");
            dic.Add("C", "ZRN-替换为ZCN-");
            dic.Add("D", "ZRNH-替换为ZCN-");
            dic.Add("7", "型号替换");

            return dic;
        }

        /// <summary>
        /// 按外部报价单明细中的规格同步规格替换表
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="tSession"></param>
        /// <param name="sWBBJDID"></param>
        public static void SyncSpecCodesFromQuote(TDatabase dberp, CMISproSession tSession, string sWBBJDID)
        {
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Clear();
            // Adds each distinct, non-blank spec ID found in this external quote's detail rows
            // that is not yet in the replacement table, stamped with the current user and time.
            // Specs already present are left unchanged.
            SQL.Add("merge into XLXSBJXLGGTHB tag");
            SQL.Add("using(");
            SQL.Add("select distinct XLWBBJDMX_XLGGID as XLGGID from XLWBBJDMX where XLWBBJDMX_WBBJDID=:pWBBJDID and isnull(XLWBBJDMX_XLGGID,' ')<>' '");
            SQL.Add(") sor");
            SQL.Add("on(sor.XLGGID=tag.XLXSBJXLGGTHB_XLGGID)");
            SQL.Add("when not matched then insert(XLXSBJXLGGTHB_XLGGID,XLXSBJXLGGTHB_WHR,XLXSBJXLGGTHB_WHRID,XLXSBJXLGGTHB_WHSJ) values(sor.XLGGID,:pWHR,:pWHRID,:pWHSJ)");
            SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
            SQL.ParamByName("pWHR").Value = tSession.UserName;
            SQL.ParamByName("pWHRID").Value = tSession.UserId;
            SQL.ParamByName("pWHSJ").Value = DateTime.Now;
            dberp.ExecSQL(SQL);

            SQL.Clear();
            // Fills the "×" form (CH) and the "*" form (XH) of the spec for every row whose CH
            // column is blank, across the whole table and not only this quote's specs. For
            // example, "3*2.5" yields CH "3×2.5" and XH "3*2.5".
            SQL.Add("update XLXSBJXLGGTHB set XLXSBJXLGGTHB_XLGGIDCH=replace(XLXSBJXLGGTHB_XLGGID,'*','×'),");
            SQL.Add("XLXSBJXLGGTHB_XLGGIDXH=replace(XLXSBJXLGGTHB_XLGGID,'×','*') where isnull(XLXSBJXLGGTHB_XLGGIDCH,' ')=' '");
            dberp.ExecSQL(SQL);
        }

        /// <summary>
        /// 供分装界面自动生成型号、规格使用
        /// 按调整类型返回替换规则
        /// </summary>
        /// <param name="sTZLX"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetAdjustmentRules(string sTZLX)
        {
            // sTZLX is trimmed before comparison, so " 01" matches. It must not be null. Any code
            // other than "01" or "02" returns an empty dictionary.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            //自动生成型号
            if (sTZLX.Trim().Equals("01"))
            {
                dic.Add("0", "NH-替换为N-");
                dic.Add("1", "ZR-替换为ZC-");
                dic.Add("2", "ZN-替换为ZCN-");
                dic.Add("C", "ZRN-替换为ZCN-");
                dic.Add("D", "ZRNH-替换为ZCN-");
                dic.Add("3", "WDZ-替换为WDZC-");
                dic.Add("4", "WDZN-替换为WDZCN-");
                dic.Add("8", "NH-替换为ZCN-");
                dic.Add("9", "ZRC-替换为ZC-");
                dic.Add("A", "ZRB-替换为ZB-");
                dic.Add("B", "ZRA-替换为ZA-");
                // Codes E to M extend the model rules beyond the set returned by
                // GetModelDefaultRules.
                dic.Add("E", "WDZ-替换为WDZB-");
                dic.Add("F", "WDZC-替换为WDZB-");
                dic.Add("G", "N-替换为NH-");
                dic.Add("H", "ZR-A-替换为ZA-");
                dic.Add("I", "ZR-B-替换为ZB-");
                dic.Add("J", "ZR-C-替换为ZC-");
                dic.Add("K", "WD-替换为WDZC-");
                dic.Add("L", "NHA-替换为ZAN-");
                dic.Add("M", "WDZB2-替换为WDZA-");

                dic.Add("5", "去除空格");
                dic.Add("6", "去除中文");
                dic.Add("7", "型号替换");
                //型号替换规则
                TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder SQL = new SqlBuilder(dberp);
                SQL.Clear();
                SQL.Add(" SELECT XLXHTHGZ_XH,XLXHTHGZ_THQ,XLXHTHGZ_THH FROM XLXHTHGZ WHERE 1=1 ");
                DataSet rsDS = dberp.OpenDataSet(SQL);
                for (int i = 0; i < rsDS.Tables[0].Rows.Count; i++)
                {
                    // Rules from the table are keyed "N" plus their sequence number, which keeps
                    // them apart from the fixed single-character codes. A row with XH "1", THQ
                    // "A-" and THH "B-" becomes "N1" → "A-替换为B-". Two rows with the same trimmed
                    // XH make Add throw.
                    string key = "N" + rsDS.Tables[0].Rows[i]["XLXHTHGZ_XH"].ToString().Trim();
                    string thz = rsDS.Tables[0].Rows[i]["XLXHTHGZ_THQ"].ToString().Trim() + "替换为" + rsDS.Tables[0].Rows[i]["XLXHTHGZ_THH"].ToString().Trim();
                    dic.Add(key, thz);
                }
            }
            //自动生成规格
            else if (sTZLX.Trim().Equals("02"))
            {
                dic.Clear();
                dic.Add("1", "去除非数值字符");
                dic.Add("2", "1*截面");
                dic.Add("3", "x/X替换为*");
                dic.Add("6", "x/X替换为×");
                dic.Add("4", "去除.0");
                dic.Add("7", "去除mm2、mm");
                dic.Add("8", "E或者PE替换为1或1*");
                dic.Add("A", "（）替换为()");
                dic.Add("B", "芯替换为*1");
                dic.Add("9", "去除空格");
            }
            return dic;
        }

        /// <summary>
        /// 获取JGBBJBM
        /// </summary>
        /// <param name="sBJFLID"></param>
        /// <returns></returns>
        public static string GetPriceBasisCode(string sBJFLID)
        {
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Clear();
            SQL.Add("select XLXSBJFL_JGBBJBM from XLXSBJFL where XLXSBJFL_BJFLID = :pBJFLID ");
            // sBJFLID is trimmed before the lookup and must not be null.
            SQL.ParamByName("pBJFLID").Value = sBJFLID.Trim();
            DataSet ds = dberp.OpenDataSet(SQL);
            // The first matching row's code is returned, trimmed. An unknown category yields an
            // empty string.
            if (ds.Tables[0].Rows.Count > 0) return ds.Tables[0].Rows[0]["XLXSBJFL_JGBBJBM"].ToString().Trim(); else return "";
        }

        /// <summary>
        /// 获取正确的芯数编码
        /// </summary>
        /// <param name="sValue"></param>
        /// <param name="sDefaultXLBZID"></param>
        /// <returns></returns>
        public static string GetStandardIdFromValue(string sValue, string sDefaultXLBZID, Dictionary<string, string> dicXLBZ)
        {
            string s = "";
            string sTmp = sValue;
            // Resolution order: an exact key (an ID) first, then an exact value (a display name),
            // then the part before a "|". Input that matches none of these yields an empty string.
            if (!sTmp.Equals(""))
            {
                //xlxsbj的芯数栏目可以放芯数ID和芯数，
                if (dicXLBZ.ContainsKey(sTmp))
                {
                    s = sTmp;
                }
                else if (dicXLBZ.ContainsValue(sTmp))
                {
                    // The loop does not stop at the first hit, so if several keys share the same
                    // value, the last one enumerated is returned.
                    foreach (string key in dicXLBZ.Keys)
                    {
                        if (dicXLBZ[key].Equals(sTmp))
                        {
                            s = key;
                        }
                    }
                }
                else
                {
                    //如果有竖线，说明要以竖线左边识别芯数ID。
                    if (sTmp.IndexOf('|') > 0)
                    {
                        s = sTmp.Split(new char[] { '|' })[0];
                    }
                }
            }
            else
            {
                //不为FirstBZ就使用指定默认芯数
                if (!sDefaultXLBZID.Equals("FirstBZ"))
                {
                    s = sDefaultXLBZID;
                }
            }
            return s;
        }

        /// <summary>
        /// 获取明细编号为JZJ的因子ID组
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetJzjPlanIdMap()
        {
            Dictionary<string, string> dicJZJYZID = new Dictionary<string, string>();
            TZYZCache YZCache = new TZYZCache();
            // With the cache disabled, an empty map is returned and no database fallback is tried.
            if (YZCache.CacheEnabled)
            {
                YZCache = (TZYZCache)YZCache.GetData(null);
                for (int i = 0; i < YZCache.dtXLXSTZYZ.Rows.Count; i++)
                {
                    // Maps factor ID to factor name for rows whose detail code is "JZJ". A
                    // repeated factor ID among those rows makes Add throw.
                    if (YZCache.dtXLXSTZYZ.Rows[i]["XLXSTZYZ_MXBH"].ToString().Trim() == "JZJ")
                        dicJZJYZID.Add(YZCache.dtXLXSTZYZ.Rows[i]["XLXSTZYZ_YZID"].ToString().Trim(), YZCache.dtXLXSTZYZ.Rows[i]["XLXSTZYZ_YZMC"].ToString().Trim());
                }
            }
            return dicJZJYZID;
        }

        /// <summary>
        /// 按报价单材料和物料的关系插入或更新物料的报价单行情
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="tSession"></param>
        /// <returns></returns>
        public static void InsertMaterialQuoteFromItem(TDatabase dberp, SqlBuilder SQL, string sBJDID, string sWLVID, string sCLVID,
                                                 CMISproSession tSession, string sJGBID, string sBJRQ, string sWHR, string sWHRID)
        {
            // The caller's builder is cleared first, so it may hold an earlier statement. The
            // statement runs on the caller's dberp, so it joins any transaction the caller has
            // open.
            SQL.Clear();
            SQL.Add("merge into V_XLXSBJDWLHQ ");
            SQL.Add("using ");
            SQL.Add("( ");
            SQL.Add("select :pBJDID as BJDID,XLXSBJCLWL_WLID as WLID, ");
            // The price falls back to the material's own market price when the quote has no price
            // for its source material. Otherwise it is source price × ratio JGBL1 plus the fixed
            // add-on. For example, 60 × 1.1 + 2 = 68. A null ratio makes the product 0, leaving
            // only the add-on.
            SQL.Add("case when V_XLXSBJDCLHQ_BJCLID is null then isnull(XLXSWLHQ_WSJG,0) else isnull(V_XLXSBJDCLHQ_WSJG*XLXSWLHQ_JGBL1,0)+isnull(XLXSWLHQ_WSJGF,0) end as WSJG, ");
            SQL.Add("case when V_XLXSBJDCLHQ_BJCLID is null then isnull(XLXSWLHQ_HSJG,0) else isnull(V_XLXSBJDCLHQ_HSJG*XLXSWLHQ_JGBL1,0)+isnull(XLXSWLHQ_HSJGF,0) end as HSJG, ");
            SQL.Add("isnull(XLXSWLHQ_WSJGF,0) as WSJGF,isnull(XLXSWLHQ_HSJGF,0) as HSJGF, ");
            SQL.Add("isnull(V_XLXSBJDCLHQ_WSJG,0) as WSJG1,isnull(V_XLXSBJDCLHQ_HSJG,0) as HSJG1,isnull(XLXSWLHQ_JGBL1,0) as JGBL1,isnull(XLXSWLHQ_JGYBJCLID1,' ') as JGYBJCLID1 ");

            SQL.Add("from XLXSBJCLWL ");
            SQL.Add("left join ");
            SQL.Add(" (select XLXSWLHQ_WLID,XLXSWLHQ_WSJG,XLXSWLHQ_HSJG,XLXSWLHQ_WSJGF,XLXSWLHQ_HSJGF,");
            SQL.Add("         XLXSWLHQ_JGYBJCLID1,XLXSWLHQ_WSJG1,XLXSWLHQ_HSJG1,XLXSWLHQ_JGBL1 ");
            // With an organisation price list, only that list's rows are used. Otherwise the rows
            // come from the blank price list, restricted to those valid on sBJRQ.
            if (HasOrgPriceList(sJGBID))
            {
                SQL.Add("  from XLXSWLHQ");
                SQL.Add("  where XLXSWLHQ_JGBID= :pJGBID ");
                SQL.ParamByName("pJGBID").Value = sJGBID;
            }
            else
            {
                SQL.Add("   from XLXSWLHQ,");
                SQL.Add("   (");
                // For each material, this picks the latest start date among rows valid on the
                // quote date. The outer join then keeps the row or rows with that date.
                SQL.Add("    select XLXSWLHQ_WLID as WLID,max(XLXSWLHQ_YXQS) as maxYXQS");
                SQL.Add("     from XLXSWLHQ");
                SQL.Add("    where XLXSWLHQ_JGBID=' '");
                SQL.Add("      and XLXSWLHQ_YXQS<=:pBJRQ and(XLXSWLHQ_YXQZ>=:pBJRQ or XLXSWLHQ_YXQZ is null)");
                SQL.Add("     group by XLXSWLHQ_WLID");
                SQL.Add("   ) a ");
                SQL.Add("  where XLXSWLHQ_JGBID=' ' ");
                SQL.Add("  and XLXSWLHQ_WLID=WLID ");
                SQL.Add("  and XLXSWLHQ_YXQS=maxYXQS ");
            }
            SQL.Add(" ) c on XLXSWLHQ_WLID=XLXSBJCLWL_WLID ");
            SQL.Add("left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSBJCLWL_BJCLID ");
            // The source-material price is looked up for this quote, material-price version sCLVID
            // and the current person only.
            SQL.Add("left join V_XLXSBJDCLHQ on V_XLXSBJDCLHQ_BJDID=:pBJDID and V_XLXSBJDCLHQ_ID=:pCLVID  and V_XLXSBJDCLHQ_TZRYID=:pRYID and V_XLXSBJDCLHQ_BJCLID=XLXSBJCL_JGYBJCLID ");
            // Only materials marked BJHQ = '2' that name a source material are merged. Other
            // materials are left untouched.
            SQL.Add("where XLXSBJCL_BJHQ = '2' and isnull(XLXSBJCL_JGYBJCLID,' ') <> ' ' ");
            // A target row is identified by quote, material, version sWLVID and the current
            // person. Each person therefore keeps separate adjusted prices.
            SQL.Add(") B on (V_XLXSBJDWLHQ_BJDID=B.BJDID and V_XLXSBJDWLHQ_WLID=B.WLID and V_XLXSBJDWLHQ_ID=:pWLVID  and V_XLXSBJDWLHQ_TZRYID=:pRYID) ");
            SQL.Add("when matched then ");
            // On update, the newly computed add-on is swapped for the row's existing one (B.WSJG -
            // B.WSJGF + current WSJGF), so manual add-ons survive a refresh. For example, 68 - 2 +
            // 5 = 71.
            SQL.Add("update set V_XLXSBJDWLHQ_WSJG=B.WSJG-B.WSJGF+V_XLXSBJDWLHQ_WSJGF,V_XLXSBJDWLHQ_HSJG=B.HSJG-B.HSJGF+V_XLXSBJDWLHQ_HSJGF, ");
            SQL.Add("           V_XLXSBJDWLHQ_WSJG1=B.WSJG1,V_XLXSBJDWLHQ_HSJG1=B.HSJG1,V_XLXSBJDWLHQ_JGBL1=B.JGBL1,");
            SQL.Add("           V_XLXSBJDWLHQ_WHR=:pWHR,V_XLXSBJDWLHQ_WHRID=:pWHRID,V_XLXSBJDWLHQ_WHSJ=:pWHSJ,V_XLXSBJDWLHQ_JGYBJCLID1=B.JGYBJCLID1 ");
            SQL.Add("when not matched then ");
            SQL.Add("insert (V_XLXSBJDWLHQ_BJDID,V_XLXSBJDWLHQ_WLID,V_XLXSBJDWLHQ_WSJG,V_XLXSBJDWLHQ_HSJG,V_XLXSBJDWLHQ_WSJGF,V_XLXSBJDWLHQ_HSJGF,");
            SQL.Add("V_XLXSBJDWLHQ_JGYBJCLID1,V_XLXSBJDWLHQ_WSJG1,V_XLXSBJDWLHQ_HSJG1,V_XLXSBJDWLHQ_JGBL1,");
            SQL.Add("V_XLXSBJDWLHQ_ID,V_XLXSBJDWLHQ_TZRYID,V_XLXSBJDWLHQ_TZRYGH,V_XLXSBJDWLHQ_TZRYMC,V_XLXSBJDWLHQ_TIMESTAMP,V_XLXSBJDWLHQ_WHR,V_XLXSBJDWLHQ_WHRID,V_XLXSBJDWLHQ_WHSJ) ");
            SQL.Add("values (B.BJDID,B.WLID,B.WSJG,B.HSJG,B.WSJGF,B.HSJGF,");
            SQL.Add("B.JGYBJCLID1,B.WSJG1,B.HSJG1,B.JGBL1,");
            SQL.Add(":pWLVID,:pRYID,:pRYGH,:pRYMC,:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ) ");
            SQL.ParamByName("pBJDID").Value = sBJDID;
            SQL.ParamByName("pWLVID").Value = sWLVID;
            SQL.ParamByName("pCLVID").Value = sCLVID;
            SQL.ParamByName("pRYID").Value = tSession.RYID;
            SQL.ParamByName("pRYGH").Value = tSession.UserId;
            SQL.ParamByName("pRYMC").Value = tSession.UserName;
            // The row timestamp comes from the server clock, while the maintenance time below uses
            // the local clock.
            SQL.ParamByName("pTIMESTAMP").Value = MISproUtils.GetServerTime();
            SQL.ParamByName("pBJRQ").Value = sBJRQ;
            SQL.ParamByName("pWHR").Value = sWHR;
            SQL.ParamByName("pWHRID").Value = sWHRID;
            SQL.ParamByName("pWHSJ").Value = DateTime.Now;
            dberp.ExecSQL(SQL);
        }
    }
}
