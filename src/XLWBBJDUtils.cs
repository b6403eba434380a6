/*
 * Turns imported rows stored as generic content lines in XLWBBJDNR, together with the column
 * mapping in XLWBBJDLM, into typed detail rows in XLWBBJDMX and numeric factor rows in
 * XLWBBJDMXYZZ. It can then copy those factor values into XLXSBJDYZZ0 of a quote. Dynamic factors
 * come from a comma list in quote configuration 100860043. A factor's position in that list fixes
 * its lower-case column key and its YZZ slot, up to 20, and the factor ids in XLXSBJFLYZ for the
 * quote's BJFLID narrow which of them apply. InsXLWBBJDMX writes the detail rows and then calls
 * InsXLWBBJDMXYZZ, while CopyWBBJDYZZToBJDYZZ0, UpdateCPMLMC and ConvertWBBJDMX_XLBZID work on
 * rows that already exist. Helpers that take a TDatabase and a SqlBuilder reuse the caller's
 * connection and builder and clear the builder before each statement; the others fetch DBERP by
 * name themselves.
 */
using System;
using System.Collections.Generic;
using System.Data;

using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;


namespace BraraRia.SalesQuote
{
    /// <summary>
    /// Holds only static members and no instance state. Methods that receive dberp and SQL run
    /// inside whatever transaction the caller has begun, while DeleteXLWBBJD begins and ends its
    /// own.
    /// </summary>
    public class XLWBBJDUtils
    {
        /// <summary>
        /// The value is wrapped in commas at both ends, so every entry, first and last included,
        /// sits between two commas.
        /// </summary>
        public static string sTSDYDJIDList = ",AC10KV,";//带电等级则取值为AC10KV

        //外部电压等级对照<外部电压等级(大写),电压等级>，按外部电压等级长度倒序
        public static Dictionary<string, string> GetDYDJTH()
        {
            // Builds a lookup from XLWBBJDDYDZB. The key is the first column, upper-cased and
            // trimmed, and the value is the second column, trimmed. Dictionary.Add throws
            // ArgumentException when two rows collapse to the same key; for example "ab" and " AB
            // " both become "AB". The table must therefore stay unique under that normalisation.
            // An empty table yields an empty dictionary.
            Dictionary<string, string> dic = new Dictionary<string, string>();

            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Clear();
            // The query sorts by key length, longest first, and rows are added to the dictionary
            // in that same order.
            SQL.Add("select XLWBBJDDYDZB_WBDYDJID,XLWBBJDDYDZB_DYDJID from XLWBBJDDYDZB order by LEN(XLWBBJDDYDZB_WBDYDJID) DESC ");

            DataSet ds = dberp.OpenDataSet(SQL);
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    dic.Add(ds.Tables[0].Rows[i]["XLWBBJDDYDZB_WBDYDJID"].ToString().ToUpper().Trim(), ds.Tables[0].Rows[i]["XLWBBJDDYDZB_DYDJID"].ToString().Trim());
                }
            }

            return dic;
        }

        //新的询价整理报价单编号
        public static string GetNewWBBJDID()
        {
            // Numbering is handed entirely to CMISproDataBase.GetYWBHByN for column
            // XLWBBJDML_WBBJDID of table XLWBBJDML on DBERP, with 6 as its last argument. This
            // method adds no check of its own.
            return CMISproDataBase.GetYWBHByN("DBERP", "XLWBBJDML", "XLWBBJDML_WBBJDID", 6);
        }

        //系统参数中维护了动态栏目字段
        private static string[] GetWBBJDDRYZPZList()
        {
            // The list is read from the ExternalQuoteOperatorRule setting of quote configuration
            // 100860043. Its order matters: position 0 becomes key "a" and slot YZZ01, position 1
            // becomes key "b" and slot YZZ02, and so on. Several methods below rely on that same
            // position mapping.
            string sValue = XLBJDUtils.GetQuoteConfigByMdId(100860043).ExternalQuoteOperatorRule.Trim();

            // A blank setting gives an empty array, which every caller here treats as "no dynamic
            // factors" and returns early. Split neither trims items nor drops empty ones, so "X,
            // Y,,Z" yields four items, including " Y" and "". Callers trim each item and skip
            // blanks themselves.
            if (sValue.Equals("")) return new string[0];
            else return sValue.Split(',');
        }
        public static string[] GetWBBJDDRYZList()
        {
            // Returns the configured list unfiltered and in configured order, with any padding or
            // blank items exactly as stored.
            return GetWBBJDDRYZPZList();
        }
        /// <summary>
        /// XLXSBJFLYZ存在的因子且参数配置维护因子
        /// </summary>
        public static string[] GetWBBJDDRYZList(string sBJDID)
        {
            // Narrows the configured list to the factor ids that XLXSBJFLYZ lists for the quote's
            // BJFLID. Each early exit returns an empty array: a blank quote id, an empty
            // configuration, a blank BJFLID, or a BJFLID with no factors. A null sBJDID throws on
            // Trim.
            if (sBJDID.Trim().Equals("")) return new string[0];

            string[] drPackageYzList = GetWBBJDDRYZPZList();
            if (drPackageYzList.Length == 0) return new string[0];

            // The BJFLID comes from XLBJDUtils.GetBJFLXXByBJDID and is trimmed, so a padded value
            // counts as found.
            string sBJFLID = XLBJDUtils.GetBJFLXXByBJDID(sBJDID).XLXSBJFL_BJFLID.Trim();
            if (sBJFLID.Equals("")) return new string[0];

            Dictionary<string, bool> dicBJFLYZ = GetBJFLYZDict(sBJFLID);
            if (dicBJFLYZ.Count == 0) return new string[0];

            List<string> lst = new List<string>();
            // Configured order is kept, and a duplicate in the configuration stays duplicated.
            // Items that do not match are dropped, so an id's position in this result is not its
            // configured position. Code that needs slot numbers must index the full configured
            // list, as CopyWBBJDYZZToBJDYZZ0 does.
            foreach (string sYZID in drPackageYzList)
            {
                string sVal = sYZID.Trim();
                if (!sVal.Equals("") && dicBJFLYZ.ContainsKey(sVal))
                {
                    lst.Add(sVal);
                }
            }
            return lst.ToArray();
        }

        private static Dictionary<string, bool> GetBJFLYZDict(string sBJFLID)
        {
            // The dictionary serves as a set: every value is true and only ContainsKey is
            // consulted. Blank ids are skipped and a repeated id is kept once, so duplicate rows
            // in XLXSBJFLYZ do not throw.
            Dictionary<string, bool> dicBJFLYZ = new Dictionary<string, bool>();

            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Add("select XLXSBJFLYZ_YZID from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID=:pBJFLID");
            // The id is trimmed before binding, so a padded BJFLID still matches.
            SQL.ParamByName("pBJFLID").Value = sBJFLID.Trim();

            DataSet ds = dberp.OpenDataSet(SQL);
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                string sVal = ds.Tables[0].Rows[i]["XLXSBJFLYZ_YZID"].ToString().Trim();
                if (!sVal.Equals("") && !dicBJFLYZ.ContainsKey(sVal))
                    dicBJFLYZ.Add(sVal, true);
            }

            return dicBJFLYZ;
        }

        //报价单明细因子列代码
        public static string GetWBBJDYZZLMKey(int iIndex)
        {
            // Turns a zero-based slot index into a one-letter key by adding 97, the character code
            // of 'a'. For example, 0 gives "a", 2 gives "c" and 19 gives "t". Callers here keep
            // the index below 20, so only "a" to "t" are produced.
            return ((char)(97 + iIndex)).ToString();
        }

        //字母且小写
        public static bool IsWBBJDYZZLM(string sKey)
        {
            // Lower-case single letters mark factor columns in XLWBBJDLM_ZDLMLX, while the fixed
            // column kinds used by InsXLWBBJDMX are digits and upper-case letters. The test is
            // therefore case-sensitive: "c" passes, while "C", "" and "cc" fail.
            return sKey.Length == 1 && sKey[0] >= 'a' && sKey[0] <= 'z';
        }

        //a=0...z=25
        public static int GetWBBJDYZZIndexByLMKey(string sKey)
        {
            // The inverse of GetWBBJDYZZLMKey: "c" gives 2 and "z" gives 25. Anything that is not
            // a single lower-case letter gives -1, which InsXLWBBJDMXYZZ filters out with its
            // range check.
            if (!IsWBBJDYZZLM(sKey)) return -1;
            return sKey[0] - 97;
        }

        //两位数是和XLWBBJDMXYZZ_YZZ01...XLWBBJDMXYZZ_YZZ20对应
        public static bool IsWBBJDMXYZZField(string sField)
        {
            // The prefix is 16 characters and the total must be 18, so exactly two characters
            // remain to parse. "XLWBBJDMXYZZ_YZZ07" yields 7 and passes. "XLWBBJDMXYZZ_YZZ00" and
            // "XLWBBJDMXYZZ_YZZ21" parse but fail the 1 to 20 range, and "XLWBBJDMXYZZ_YZZ7" fails
            // the length test.
            if (!sField.StartsWith("XLWBBJDMXYZZ_YZZ") || sField.Length != 18) return false;

            int n = 0;

            return int.TryParse(sField.Substring(16), out n) && n >= 1 && n <= 20;
        }

        //获取报价来源明细显示因子栏目的名称
        //<key,名称>
        public static Dictionary<string, string> GetWBBJDYZZGDLM()
        {
            // Passes an empty id, and the overload below returns an empty dictionary for a blank
            // id, so this form always returns an empty dictionary.
            return GetWBBJDYZZGDLM("");
        }
        public static Dictionary<string, string> GetWBBJDYZZGDLM(string sBJDID)
        {
            // Returns display names for the factor slots of one quote, keyed by the slot letter
            // from GetWBBJDYZZLMKey. Keys follow configured positions rather than a compacted
            // count, so gaps are possible. For example, with configuration "P,Q,R" and a BJFLID
            // that lists only P and R, the result has keys "a" and "c".
            Dictionary<string, string> dic = new Dictionary<string, string>();
            if (sBJDID.Trim().Equals("")) return dic;

            string[] drPackageYzList = GetWBBJDDRYZPZList();
            if (drPackageYzList.Length == 0) return dic;//没有定义动态因子

            //获取需要展现的动态栏目
            string sBJFLID = XLBJDUtils.GetBJFLXXByBJDID(sBJDID).XLXSBJFL_BJFLID.Trim();
            if (sBJFLID.Equals("")) return dic;

            Dictionary<string, bool> dicBJFLYZ = GetBJFLYZDict(sBJFLID);
            if (dicBJFLYZ.Count == 0) return dic;

            List<string> lst = new List<string>();
            int i = 0;
            // Only the first 20 configured positions are considered, matching the 20 YZZ slots of
            // XLWBBJDMXYZZ. A factor configured at position 21 or later never gets a column.
            for (i = 0; i < drPackageYzList.Length && i < 20; i++)
            {
                string sVal = drPackageYzList[i].Trim();
                if (!sVal.Equals("") && dicBJFLYZ.ContainsKey(sVal))
                    lst.Add(sVal);
            }
            // If none of the first 20 configured factors is listed for the BJFLID, the name query
            // is skipped entirely.
            if (lst.Count == 0) return dic;

            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);

            SQL.Add("select XLXSTZYZ_YZID, XLXSTZYZ_YZMC from XLXSTZYZ ");
            // Names come only from XLXSTZYZ rows whose XLXSTZYZ_MXBH is 'BJD'. The id filter is
            // built by CMISproDataBase.GetWhereEqual from the comma-joined ids.
            SQL.Add(" where XLXSTZYZ_MXBH='BJD' and " + CMISproDataBase.GetWhereEqual("XLXSTZYZ_YZID", string.Join(",", lst.ToArray())));
            SQL.Add(" order by XLXSTZYZ_YZID ");

            DataSet ds = dberp.OpenDataSet(SQL);

            Dictionary<string, string> dic_YZMC = new Dictionary<string, string>();
            for (i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                // Add throws if the query returns two rows with the same trimmed id, so XLXSTZYZ
                // must hold one 'BJD' row per factor id.
                dic_YZMC.Add(ds.Tables[0].Rows[i]["XLXSTZYZ_YZID"].ToString().Trim(), ds.Tables[0].Rows[i]["XLXSTZYZ_YZMC"].ToString().Trim());
            }
            // A second pass over the configured list is needed because each key must come from the
            // configured index i. A listed factor that has no name row is left out rather than
            // given an empty name.
            for (i = 0; i < drPackageYzList.Length && i < 20; i++)
            {
                string sVal = drPackageYzList[i].Trim();
                if (!sVal.Equals("") && dicBJFLYZ.ContainsKey(sVal) && dic_YZMC.ContainsKey(sVal))
                {
                    dic.Add(GetWBBJDYZZLMKey(i), dic_YZMC[sVal]);
                }
            }

            return dic;
        }

        //根据询价整理报价单栏目插入XLWBBJDMXYZZ表
        public static void InsXLWBBJDMXYZZ(TDatabase dberp, SqlBuilder SQL, string sWBBJDID, string sXLBJDID)
        {
            // Writes one XLWBBJDMXYZZ row per imported content line of the WBBJDID and BJDID pair,
            // holding 20 numeric factor values. It uses the unfiltered configured list, so its
            // slot numbers match GetWBBJDYZZGDLM and CopyWBBJDYZZToBJDYZZ0. The caller owns dberp,
            // the shared SqlBuilder and any transaction.
            string[] drPackageYZ = GetWBBJDDRYZList();
            if (drPackageYZ.Length == 0) return;

            // For example, 25 configured factors give cc = 20 and 3 give cc = 3. Slots at or
            // beyond cc are always written as 0.
            int cc = (drPackageYZ.Length > 20 ? 20 : drPackageYZ.Length);//最多20个因子

            Dictionary<int, string> dic = new Dictionary<int, string>();

            SQL.Clear();
            SQL.Add("select XLWBBJDLM_ZDLMLX, XLWBBJDLM_LMBH from XLWBBJDLM ");
            SQL.Add(" where XLWBBJDLM_WBBJDID=:pWBBJDID and XLWBBJDLM_BJDID=:pBJDID ");
            SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
            SQL.ParamByName("pBJDID").Value = sXLBJDID;

            DataSet ds = dberp.OpenDataSet(SQL);
            bool bHasYZZ = false;

            int i = 0;
            string sKey = "";
            int iIndex = 0;
            // For each lower-case column kind whose slot lies below cc, records the XLWBBJDLM_LMBH
            // value, which names the XLWBBJDNR_LMNR column holding that factor. If two rows carry
            // the same kind, the later row overwrites the earlier one.
            for (i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sKey = ds.Tables[0].Rows[i]["XLWBBJDLM_ZDLMLX"].ToString().Trim();
                if (IsWBBJDYZZLM(sKey))
                {
                    iIndex = GetWBBJDYZZIndexByLMKey(sKey);
                    if (iIndex >= 0 && iIndex < cc)
                    {
                        dic[iIndex] = ds.Tables[0].Rows[i]["XLWBBJDLM_LMBH"].ToString().Trim();
                        bHasYZZ = true;
                    }
                }
            }
            // When no factor column is mapped, the method returns before the delete, so existing
            // XLWBBJDMXYZZ rows for the pair are left as they are.
            if (!bHasYZZ) return; //没有因子栏目

            SQL.Clear();
            // Existing rows are removed first, so rerunning the step replaces the rows for each
            // XLWBBJDNR_DRHH instead of adding to them.
            SQL.Add("delete from XLWBBJDMXYZZ where XLWBBJDMXYZZ_WBBJDID=:pWBBJDID and XLWBBJDMXYZZ_BJDID=:pBJDID");
            SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
            SQL.ParamByName("pBJDID").Value = sXLBJDID;
            dberp.ExecSQL(SQL);


            SQL.Clear();
            SQL.Add("select XLWBBJDNR_DRHH");
            // Builds one YZZnn alias per slot. For example, slot index 2 mapped to LMBH "07" adds
            // ",isnull(rtrim(XLWBBJDNR_LMNR07),0.0) as YZZ03", and an unmapped slot 4 adds ",0.0
            // as YZZ05". LMBH is pasted into the column name, so it must be the exact suffix of an
            // existing LMNR column.
            for (i = 0; i < cc; i++)
            {
                if (dic.ContainsKey(i))
                    SQL.Add(string.Format(",isnull(rtrim(XLWBBJDNR_LMNR{0}),0.0) as YZZ{1}", dic[i], (i + 1).ToString().PadLeft(2, '0')));
                else
                    SQL.Add(string.Format(",0.0 as YZZ{0}", (i + 1).ToString().PadLeft(2, '0')));
            }
            SQL.Add(" from XLWBBJDNR where XLWBBJDNR_WBBJDID=:pWBBJDID and XLWBBJDNR_BJDID=:pBJDID order by XLWBBJDNR_DRHH");
            SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
            SQL.ParamByName("pBJDID").Value = sXLBJDID;

            DataSet dsSrc = dberp.OpenDataSet(SQL);

            SQL.Clear();
            // The insert statement is built once with all 20 YZZ columns and parameters. It is
            // then executed once per source row, with only the parameter values changed.
            SQL.Add("insert into XLWBBJDMXYZZ(XLWBBJDMXYZZ_WBBJDID,XLWBBJDMXYZZ_DRHH,XLWBBJDMXYZZ_BJDID");
            for (i = 1; i <= 20; i++)
            {
                SQL.Add(string.Format(",XLWBBJDMXYZZ_YZZ{0}", i.ToString().PadLeft(2, '0')));
            }
            SQL.Add(") values(:pWBBJDID,:pDRHH,:pBJDID");
            for (i = 1; i <= 20; i++)
            {
                SQL.Add(string.Format(",:pYZZ{0}", i.ToString().PadLeft(2, '0')));
            }
            SQL.Add(")");
            for (i = 0; i < dsSrc.Tables[0].Rows.Count; i++)
            {
                SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                SQL.ParamByName("pDRHH").Value = dsSrc.Tables[0].Rows[i]["XLWBBJDNR_DRHH"];
                SQL.ParamByName("pBJDID").Value = sXLBJDID;

                // Each value is trimmed and converted with CMISproConvert.StrToFloat. Slots from
                // cc+1 up to 20 are bound to 0.0, so every insert supplies all 20 values.
                for (int k = 1; k <= 20; k++)
                {
                    string sField = "YZZ" + k.ToString().PadLeft(2, '0');
                    if (k <= cc && dsSrc.Tables[0].Columns.Contains(sField))
                        SQL.ParamByName("pYZZ" + k.ToString().PadLeft(2, '0')).Value = CMISproConvert.StrToFloat(dsSrc.Tables[0].Rows[i][sField].ToString().Trim());
                    else
                        SQL.ParamByName("pYZZ" + k.ToString().PadLeft(2, '0')).Value = 0.0;
                }
                dberp.ExecSQL(SQL);
            }
        }

        //把询价整理中传出的报价单因子传给小因子的0值字段
        public static void CopyWBBJDYZZToBJDYZZ0(TDatabase dberp, SqlBuilder SQL, string sBJDID, string sWBBJDID, string sSELBJDID)
        {
            // Copies factor values from the XLWBBJDMXYZZ rows of sWBBJDID under quote sSELBJDID
            // into the XLXSBJDYZZ0 rows of quote sBJDID. It reads slot k as configured position k,
            // so the configured list must be the same as when InsXLWBBJDMXYZZ wrote the rows.
            if (sBJDID.Trim().Equals("")) return;

            //当前配置有什么动态因子
            string[] drPackageYZ = GetWBBJDDRYZPZList();
            if (drPackageYZ.Length == 0) return;

            string[] drDongtaiYz = GetWBBJDDRYZList(sBJDID);
            if (drDongtaiYz.Length == 0) return;

            // cc bounds the slots read. It is taken from the full configured length so that slot
            // numbers stay aligned with the positions InsXLWBBJDMXYZZ wrote.
            int cc = (drPackageYZ.Length > 20 ? 20 : drPackageYZ.Length);

            //<因子ID,是否存在因子，如果报价单中没有的因子不要去拷贝数据>
            Dictionary<string, bool> dicBJFLYZ = new Dictionary<string, bool>();
            // Builds the set of factor ids accepted for the target quote's BJFLID, from the
            // filtered list. Factors outside this set are never written to the target quote.
            foreach (string sYZID in drDongtaiYz)
            {
                string sVal = sYZID.Trim();
                if (!sVal.Equals("") && !dicBJFLYZ.ContainsKey(sVal))
                    dicBJFLYZ.Add(sVal, true);
            }

            SQL.Clear();
            SQL.Add("select XLWBBJDMXYZZ_WBBJDID,XLWBBJDMXYZZ_DRHH,XLWBBJDMXYZZ_BJDID ");
            SQL.Add("  ,XLWBBJDMXYZZ_YZZ01,XLWBBJDMXYZZ_YZZ02,XLWBBJDMXYZZ_YZZ03,XLWBBJDMXYZZ_YZZ04,XLWBBJDMXYZZ_YZZ05 ");
            SQL.Add("  ,XLWBBJDMXYZZ_YZZ06,XLWBBJDMXYZZ_YZZ07,XLWBBJDMXYZZ_YZZ08,XLWBBJDMXYZZ_YZZ09,XLWBBJDMXYZZ_YZZ10 ");
            SQL.Add("  ,XLWBBJDMXYZZ_YZZ11,XLWBBJDMXYZZ_YZZ12,XLWBBJDMXYZZ_YZZ13,XLWBBJDMXYZZ_YZZ14,XLWBBJDMXYZZ_YZZ15 ");
            SQL.Add("  ,XLWBBJDMXYZZ_YZZ16,XLWBBJDMXYZZ_YZZ17,XLWBBJDMXYZZ_YZZ18,XLWBBJDMXYZZ_YZZ19,XLWBBJDMXYZZ_YZZ20 ");
            SQL.Add("  ,XLXSBJDMX_XH as BJMXH from XLWBBJDMXYZZ ");
            // The left join finds the detail line of target quote sBJDID that came from the same
            // WBBJDID and content line. Its XLXSBJDMX_XH becomes BJMXH, the line number used in
            // the update's where clause. pSELBJDID selects the source rows and pBJDID the target,
            // and the two ids may differ.
            SQL.Add(" left join XLXSBJDMX on XLXSBJDMX_WBBJDID=XLWBBJDMXYZZ_WBBJDID ");
            SQL.Add("   and XLXSBJDMX_DRHH=XLWBBJDMXYZZ_DRHH and XLXSBJDMX_BJDID=:pBJDID ");
            SQL.Add(" where XLWBBJDMXYZZ_WBBJDID=:pWBBJDID and XLWBBJDMXYZZ_BJDID=:pSELBJDID ");
            SQL.Add(" order by XLWBBJDMXYZZ_DRHH ");
            SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
            SQL.ParamByName("pSELBJDID").Value = sSELBJDID;
            SQL.ParamByName("pBJDID").Value = sBJDID;


            DataSet dsSrc = dberp.OpenDataSet(SQL);

            if (dsSrc.Tables[0].Rows.Count == 0) return;

            for (int i = 0; i < dsSrc.Tables[0].Rows.Count; i++)
            {
                int iBJMXH = CMISproConvert.StrToInt(dsSrc.Tables[0].Rows[i]["BJMXH"].ToString().Trim());
                // Source rows with no matching target line, or with a line number of zero or less,
                // produce no update.
                if (iBJMXH <= 0) continue;

                SQL.Clear();
                SQL.Add("update XLXSBJDYZZ0 set ");

                bool bFirst = true;
                for (int k = 0; k < cc; k++)
                {
                    // For example, configured position 0 holding "BJ12" reads source column
                    // XLWBBJDMXYZZ_YZZ01 and writes target column XLXSBJDYZZ0_YZZ12, because every
                    // "BJ" in the id is removed to form the suffix. The stripped id must name an
                    // existing XLXSBJDYZZ0 column.
                    string sYZID = drPackageYZ[k].Trim();
                    if (!dicBJFLYZ.ContainsKey(sYZID)) continue;//如果报价单分类因子没有这个因子，那就不要了

                    string sSorYZ = string.Format("XLWBBJDMXYZZ_YZZ{0}", (k + 1).ToString().PadLeft(2, '0'));
                    string sTarYZ = string.Format("XLXSBJDYZZ0_YZZ{0}", sYZID.Replace("BJ", ""));

                    double fVal = CMISproConvert.StrToFloat(dsSrc.Tables[0].Rows[i][sSorYZ].ToString().Trim());

                    if (bFirst)
                    {
                        // bFirst keeps the comma off the first assignment, giving "A=1,B=2" rather
                        // than ",A=1,B=2".
                        SQL.Add(string.Format("{0}={1}", sTarYZ, fVal));
                        bFirst = false;
                    }
                    else
                        SQL.Add(string.Format(",{0}={1}", sTarYZ, fVal));
                }
                // When no factor in the first cc positions is accepted, no UPDATE is issued for
                // that row, since a SET with no assignments is not valid SQL.
                if (bFirst) continue;//没有需要更新的因子直接下一条

                SQL.Add(" where XLXSBJDYZZ0_BJDID=:pBJDID and XLXSBJDYZZ0_XH=:pXH ");
                SQL.ParamByName("pBJDID").Value = sBJDID;
                SQL.ParamByName("pXH").Value = iBJMXH;

                dberp.ExecSQL(SQL);
            }
        }

        /// <summary>
        /// 删除询价整理报价单
        /// </summary>
        public static bool DeleteXLWBBJD(string sWBBJDID, string sXLBJDID, out string sErrorMsg)
        {
            // Deletes one WBBJDID and BJDID pair from all five tables inside a transaction it
            // fetches and controls itself, committing only after every delete has succeeded. On
            // any exception it rolls back, fills sErrorMsg and returns false, so the five tables
            // change together or not at all.
            sErrorMsg = "";
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            try
            {
                dberp.BeginTrans();
                SQL.Clear();
                SQL.Add("delete from XLWBBJDML ");
                SQL.Add("  where XLWBBJDML_WBBJDID=:pWBBJDID and XLWBBJDML_BJDID=:pBJDID ");
                SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                SQL.ParamByName("pBJDID").Value = sXLBJDID;
                dberp.ExecSQL(SQL);

                SQL.Clear();
                SQL.Add("delete from XLWBBJDLM ");
                SQL.Add("  where XLWBBJDLM_WBBJDID=:pWBBJDID and XLWBBJDLM_BJDID=:pBJDID ");
                SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                SQL.ParamByName("pBJDID").Value = sXLBJDID;
                dberp.ExecSQL(SQL);

                SQL.Clear();
                SQL.Add("delete from XLWBBJDNR ");
                SQL.Add("  where XLWBBJDNR_WBBJDID=:pWBBJDID and XLWBBJDNR_BJDID=:pBJDID ");
                SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                SQL.ParamByName("pBJDID").Value = sXLBJDID;
                dberp.ExecSQL(SQL);

                SQL.Clear();
                SQL.Add("delete from XLWBBJDMX ");
                SQL.Add("  where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
                SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                SQL.ParamByName("pBJDID").Value = sXLBJDID;
                dberp.ExecSQL(SQL);

                SQL.Clear();
                SQL.Add("delete from XLWBBJDMXYZZ ");
                SQL.Add("  where XLWBBJDMXYZZ_WBBJDID=:pWBBJDID and XLWBBJDMXYZZ_BJDID=:pBJDID ");
                SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                SQL.ParamByName("pBJDID").Value = sXLBJDID;
                dberp.ExecSQL(SQL);

                dberp.CommitTrans();

                return true;
            }
            catch (Exception e)
            {
                // The exception's full ToString output, including the stack trace, is appended to
                // the message.
                sErrorMsg = "删除失败！" + e;
                dberp.RollbackTrans();
                return false;
            }
        }

        /// <summary>
        /// 根据询价整理报价单栏目插入询价整理报价单明细和明细因子值
        /// </summary>
        public static void InsXLWBBJDMX(TDatabase dberp, SqlBuilder SQL, string sWBBJDID, string sXLBJDID, CMISproSession tSession, ref string sErrMsg)
        {
            // Turns the content lines in XLWBBJDNR into XLWBBJDMX rows with a single INSERT ...
            // SELECT. Its columns depend on which column kinds XLWBBJDLM maps and on
            // XLWBBJDML_SJLY; factor rows are then rebuilt. Errors are not thrown: the message
            // goes to sErrMsg, which callers must check, and any rollback is left to the caller.
            QuoteSettings xLXSBJPZXX = XLBJDUtils.GetQuoteConfigByMdId(100860000); //bj_sys.dbo.XLXSBJPZ where XLXSBJPZ_BJPZID=100860000
            QuoteSettings xLXSBJPZXXWBBJD = XLBJDUtils.GetQuoteConfigByMdId(100860043);

            string sKHJSLY = "";
            // sKHJSLY is "1" only when CustomerSource is KHXX and CustomerRestriction is Q. The
            // name lookup below treats "2" and "" alike and reads from KH.
            if (xLXSBJPZXX.CustomerSource.Equals("KHXX") && xLXSBJPZXX.CustomerRestriction.Equals("Q"))
            {
                sKHJSLY = "1";
            }
            else if (xLXSBJPZXX.CustomerSource.Equals("KH") && xLXSBJPZXX.CustomerRestriction.Equals("Q"))
            {
                sKHJSLY = "2";
            }
            string sSJLY = "";
            // Below, the value "B" turns × in the spec into *, and any other value turns * into ×.
            string sWBBJDBZClx = tSession.GetOption(102579000, "XLJGU007"); //报价计算BZ类型  A:自动根据物料规格；B:手工 
            string sWBBJDJXYS = tSession.GetOption(100860043, "BJU028");
            string sDefaultBZ = XLBJDUtils.GetDefaultXLBZID();
            // An empty default becomes a single space, and the marker "FirstBZ" also becomes a
            // space in the SQL literal. Single quotes are doubled because sDefaultBZSql is pasted
            // inside '...' in the SELECT, so a default of O'X is written as 'O''X'.
            sDefaultBZ = sDefaultBZ.Equals("") ? " " : sDefaultBZ;
            string sDefaultBZSql = (sDefaultBZ.Equals("FirstBZ") ? " " : sDefaultBZ).Replace("'", "''");
            Dictionary<string, string> dicBZ = new Dictionary<string, string>();
            dicBZ.Clear();

            SQL.Clear();
            SQL.Add("select XLBZ_XLBZID,XLBZ_XLBZLXMC from XLBZ where 1 = 1 ");
            DataSet dsBZ = dberp.OpenDataSet(SQL);
            if (dsBZ.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dsBZ.Tables[0].Rows.Count; i++)
                {
                    dicBZ.Add(dsBZ.Tables[0].Rows[i]["XLBZ_XLBZID"].ToString().Trim(), dsBZ.Tables[0].Rows[i]["XLBZ_XLBZLXMC"].ToString().Trim());
                }
            }

            Dictionary<string, string> dicYSB = new Dictionary<string, string>();
            dicYSB.Clear();
            SQL.Clear();
            SQL.Add("select XLYSB_XLYSID,XLYSB_XLYSMC from XLYSB where 1=1");
            DataSet ds_YSB = dberp.OpenDataSet(SQL);
            if (ds_YSB.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds_YSB.Tables[0].Rows.Count; i++)
                {
                    dicYSB.Add(ds_YSB.Tables[0].Rows[i]["XLYSB_XLYSID"].ToString().Trim(), ds_YSB.Tables[0].Rows[i]["XLYSB_XLYSMC"].ToString().Trim());
                }
            }

            int iNRHHS = 0;
            int iNRHHZ = 0;
            string sKey = "";
            Dictionary<string, string> dicXLWBBJDLM = new Dictionary<string, string>();
            dicXLWBBJDLM.Clear();
            SQL.Clear();
            // The XLWBBJDML and XLXSBJD columns repeat on every row of this join, so only row 0 is
            // read for them. The loop then maps each column kind to its LMBH.
            SQL.Add(" select XLWBBJDLM_ZDLMLX,XLWBBJDLM_LMBH,XLWBBJDML_NRHHS,XLWBBJDML_NRHHZ,XLWBBJDML_SJLY,XLXSBJD_KH  ");
            SQL.Add("  from XLWBBJDLM ");
            SQL.Add(" left join XLWBBJDML on XLWBBJDML_WBBJDID = XLWBBJDLM_WBBJDID and  XLWBBJDML_BJDID = XLWBBJDLM_BJDID ");
            SQL.Add(" left join XLXSBJD on XLWBBJDLM_BJDID = XLXSBJD_BJDID ");
            SQL.Add(" where 1=1 ");
            SQL.Add("   and XLWBBJDLM_WBBJDID=:pWBBJDID and XLWBBJDLM_BJDID=:pXLBJDID ");
            SQL.Add(" order by XLWBBJDLM_ZDLMLX ");
            SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
            SQL.ParamByName("pXLBJDID").Value = sXLBJDID;
            DataSet ds = dberp.OpenDataSet(SQL);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // XLWBBJDML_NRHHS and XLWBBJDML_NRHHZ bound the content lines copied, inclusive at
                // both ends. With no rows both stay 0, but that case ends at the "no columns"
                // branch below.
                iNRHHS = CMISproConvert.StrToInt(ds.Tables[0].Rows[0]["XLWBBJDML_NRHHS"].ToString());
                iNRHHZ = CMISproConvert.StrToInt(ds.Tables[0].Rows[0]["XLWBBJDML_NRHHZ"].ToString());
                sSJLY = ds.Tables[0].Rows[0]["XLWBBJDML_SJLY"].ToString();
                sKey = ds.Tables[0].Rows[0]["XLXSBJD_KH"].ToString();

                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    if (!ds.Tables[0].Rows[i]["XLWBBJDLM_ZDLMLX"].ToString().Trim().Equals(""))
                    {
                        // Add throws on a duplicate column kind, and blank kinds are skipped.
                        // Kinds 1 to 9, A to P and Z drive the fixed columns below, and lower-case
                        // kinds are read later by InsXLWBBJDMXYZZ.
                        dicXLWBBJDLM.Add(ds.Tables[0].Rows[i]["XLWBBJDLM_ZDLMLX"].ToString().Trim(), ds.Tables[0].Rows[i]["XLWBBJDLM_LMBH"].ToString().Trim());
                    }
                }
            }

            string sKHID = "";

            SQL.Clear();
            // The id is looked up by the name in XLXSBJD_KH, taking the first match. It stays ""
            // when no name matches and is used only by the KHWL join below.
            if (sKHJSLY.Equals("1"))
            {
                SQL.Add(" select KHXX_YKHID AS KHID  ");
                SQL.Add("  from KHXX ");
                SQL.Add("  where KHXX_MC=:pKHMC ");
                SQL.ParamByName("pKHMC").Value = sKey;
            }
            else
            {
                SQL.Add(" select KH_KHID AS KHID  ");
                SQL.Add("  from KH ");
                SQL.Add("  where KH_MC=:pKHMC ");
                SQL.ParamByName("pKHMC").Value = sKey;
            }

            DataSet dsKHID = dberp.OpenDataSet(SQL);
            if (dsKHID.Tables[0].Rows.Count > 0)
            {
                sKHID = dsKHID.Tables[0].Rows[0][0].ToString().Trim();
            }

            // With no mapped columns, nothing is deleted or inserted and only sErrMsg is set.
            if (dicXLWBBJDLM.Count == 0)
            {
                sErrMsg = "请先指定报价单栏目！";
            }
            else
            {
                try
                {
                    //删除明细表
                    SQL.Clear();
                    // Existing detail and factor rows of the pair are removed first, so rerunning
                    // the import replaces earlier output. These deletes have already run if a
                    // later step in this block fails.
                    SQL.Add("delete from XLWBBJDMX where 1=1 ");
                    SQL.Add("      and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pXLBJDID ");
                    SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                    SQL.ParamByName("pXLBJDID").Value = sXLBJDID;
                    dberp.ExecSQL(SQL);

                    //一并删除因子子表
                    SQL.Clear();
                    SQL.Add("delete from XLWBBJDMXYZZ where 1=1 ");
                    SQL.Add("      and XLWBBJDMXYZZ_WBBJDID=:pWBBJDID and XLWBBJDMXYZZ_BJDID=:pXLBJDID ");
                    SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                    SQL.ParamByName("pXLBJDID").Value = sXLBJDID;
                    dberp.ExecSQL(SQL);

                    //插入明细表
                    SQL.Clear();
                    // The INSERT column list and the SELECT list below are built by parallel
                    // chains of conditions and must stay in the same order under the same
                    // conditions. Adding a column to one list but not the other, or in a different
                    // place, shifts every later value into the wrong column. Each fragment ends
                    // with a comma because the WHR, WHRID and WHSJ columns always close both
                    // lists.
                    SQL.Add("insert into XLWBBJDMX(XLWBBJDMX_BJDID,XLWBBJDMX_WBBJDID,XLWBBJDMX_DRHH,");
                    if (dicXLWBBJDLM.ContainsKey("4"))
                    {
                        //XLWBBJDMX_JLDW:计量单位
                        SQL.Add("XLWBBJDMX_JLDW, ");
                    }
                    if (dicXLWBBJDLM.ContainsKey("5"))
                    {
                        //XLWBBJDMX_BJSL:报价数量
                        SQL.Add("XLWBBJDMX_BJSL, ");
                    }
                    if (dicXLWBBJDLM.ContainsKey("6"))
                    {
                        //XLWBBJDMX_CPBJ:产品报价
                        SQL.Add("XLWBBJDMX_CPBJ, ");
                    }
                    if (dicXLWBBJDLM.ContainsKey("7"))
                    {
                        //XLWBBJDMX_BZ:备注
                        SQL.Add("XLWBBJDMX_BZ, ");
                    }
                    // Kind A is skipped for BJWL and KHWL because those sources add
                    // XLWBBJDMX_XLYSID in their own block, and naming the column twice in one
                    // INSERT fails.
                    if (dicXLWBBJDLM.ContainsKey("A") && !sSJLY.Equals("BJWL") && !sSJLY.Equals("KHWL"))
                    {
                        //XLWBBJDMX_XLYSID:询料颜色
                        SQL.Add("XLWBBJDMX_XLYSID, ");
                    }
                    if (dicXLWBBJDLM.ContainsKey("B"))
                    {
                        //XLWBBJDMX_YXJG:预选价格
                        SQL.Add("XLWBBJDMX_YXJG, ");
                    }
                    if (dicXLWBBJDLM.ContainsKey("C"))
                    {
                        SQL.Add("XLWBBJDMX_YZ, ");
                    }
                    if (dicXLWBBJDLM.ContainsKey("D"))
                    {
                        SQL.Add("XLWBBJDMX_YSCP, ");
                    }
                    if (dicXLWBBJDLM.ContainsKey("E"))
                    {
                        SQL.Add("XLWBBJDMX_FBH, ");
                    }
                    if (dicXLWBBJDLM.ContainsKey("F"))
                    {
                        //XLWBBJDMX_WGCPBZ:外购产品标志
                        SQL.Add("XLWBBJDMX_WGCPBZ, ");
                    }
                    if (dicXLWBBJDLM.ContainsKey("G"))
                    {
                        //XLWBBJDMX_CPBJXJ:产品报价小计
                        SQL.Add("XLWBBJDMX_CPBJXJ, ");
                    }
                    if (dicXLWBBJDLM.ContainsKey("H"))
                    {
                        //XLWBBJDMX_BJJEXJ:报价金额小计
                        SQL.Add("XLWBBJDMX_BJJEXJ, ");
                    }
                    if (dicXLWBBJDLM.ContainsKey("I"))
                    {
                        //XLWBBJDMX_ZHCPMLMC:综合产品目录名称
                        SQL.Add("XLWBBJDMX_ZHCPMLMC, ");
                    }
                    if (dicXLWBBJDLM.ContainsKey("J"))
                    {
                        //XLWBBJDMX_CPMLMC:产品目录名称
                        SQL.Add("XLWBBJDMX_CPMLMC, ");
                    }
                    if (dicXLWBBJDLM.ContainsKey("K"))
                    {
                        SQL.Add("XLWBBJDMX_PWQDID, ");
                    }
                    if (dicXLWBBJDLM.ContainsKey("L"))
                    {
                        SQL.Add("XLWBBJDMX_PWQDWLMC, ");
                    }
                    if (dicXLWBBJDLM.ContainsKey("M"))
                    {
                        SQL.Add("XLWBBJDMX_PWQDMS, ");
                    }
                    if (dicXLWBBJDLM.ContainsKey("N"))
                    {
                        //XLWBBJDMX_GWWLBM国网物料编码
                        SQL.Add("XLWBBJDMX_GWWLBM, ");
                    }
                    if (dicXLWBBJDLM.ContainsKey("O"))
                    {
                        SQL.Add("XLWBBJDMX_JMBGS, ");
                    }
                    if (dicXLWBBJDLM.ContainsKey("P"))
                    {
                        SQL.Add("XLWBBJDMX_LSJGBBJ, ");
                    }
                    //从询料单中带入询价整理报价单
                    if (sSJLY.Equals("BJCP") || sSJLY.Equals("BJTP") || sSJLY.Equals("XSHT"))
                    {
                        SQL.Add(" XLWBBJDMX_DYDJID,XLWBBJDMX_XLBZID,");
                        SQL.Add(" XLWBBJDMX_XLXHID,XLWBBJDMX_XLGGID,XLWBBJDMX_BJCP,");
                    }
                    else if (sSJLY.Equals("BJWL"))
                    {
                        SQL.Add("XLWBBJDMX_BJCP,XLWBBJDMX_WLID,XLWBBJDMX_XLXHID,XLWBBJDMX_XLGGID,XLWBBJDMX_XLBZID,XLWBBJDMX_DYDJID,XLWBBJDMX_XLYSID, ");
                    }
                    else if (sSJLY.Equals("KHWL"))
                    {
                        SQL.Add("XLWBBJDMX_BJCP,XLWBBJDMX_KHWLID,XLWBBJDMX_WLID,XLWBBJDMX_XLXHID,XLWBBJDMX_XLGGID,XLWBBJDMX_XLBZID,XLWBBJDMX_DYDJID,XLWBBJDMX_XLYSID, ");
                    }

                    SQL.Add(" XLWBBJDMX_WHR,XLWBBJDMX_WHRID,XLWBBJDMX_WHSJ) ");
                    SQL.Add("select XLWBBJDNR_BJDID,XLWBBJDNR_WBBJDID,XLWBBJDNR_DRHH,");
                    if (dicXLWBBJDLM.ContainsKey("4"))
                    {
                        // Normalises unit spelling: any case of km gives 'Km', m or M gives 'M',
                        // any case of kg gives 'Kg', and t or T gives 'T'. Null or blank gives '
                        // ', and any other value passes through unchanged.
                        SQL.Add(string.Format("case when isnull(XLWBBJDNR_LMNR{0},' ')=' ' then ' ' when XLWBBJDNR_LMNR{0} in ('km','KM','Km','kM') then 'Km' when XLWBBJDNR_LMNR{0} in ('m','M') then 'M' when XLWBBJDNR_LMNR{0} in ('kg','KG','Kg','kG') then 'Kg' when XLWBBJDNR_LMNR{0} in ('t','T') then 'T' else XLWBBJDNR_LMNR{0} end as XLWBBJDMX_JLDW,", dicXLWBBJDLM["4"]));
                    }
                    if (dicXLWBBJDLM.ContainsKey("5"))
                    {
                        // The text is right-trimmed and a null becomes 0.0. The text is not
                        // checked here, so conversion into the target column decides what happens
                        // to non-numeric input.
                        SQL.Add(string.Format("isnull(rtrim(XLWBBJDNR_LMNR{0}),0.0) as XLWBBJDMX_BJSL,", dicXLWBBJDLM["5"]));
                    }
                    if (dicXLWBBJDLM.ContainsKey("6"))
                    {
                        SQL.Add(string.Format("isnull(rtrim(XLWBBJDNR_LMNR{0}),0.0) as XLWBBJDMX_CPBJ,", dicXLWBBJDLM["6"]));
                    }
                    if (dicXLWBBJDLM.ContainsKey("7"))
                    {
                        SQL.Add(string.Format("XLWBBJDNR_LMNR{0} as XLWBBJDMX_BZ,", dicXLWBBJDLM["7"]));
                    }
                    if (dicXLWBBJDLM.ContainsKey("A") && !sSJLY.Equals("BJWL") && !sSJLY.Equals("KHWL"))
                    {
                        // With ExternalQuotePricePrecision set to Y, the colour CASE also consults
                        // aliases g, h and i. Those are joined further down only under that same
                        // flag, so the CASE and the joins must change together.
                        if (xLXSBJPZXXWBBJD.ExternalQuotePricePrecision.Equals("Y"))
                        {
                            // The first non-blank match wins, in this order: d by id, e by name, f
                            // by "id|name", then g, h and i. No match gives ' '.
                            SQL.Add(" case when isnull(d.XLYSB_XLYSID,' ')<>' ' then d.XLYSB_XLYSID when isnull(e.XLYSB_XLYSID,' ')<>' ' then e.XLYSB_XLYSID when isnull(f.XLYSB_XLYSID,' ')<>' ' then f.XLYSB_XLYSID ");
                            SQL.Add(" when isnull(g.XLYSB_XLYSID,' ')<>' ' then g.XLYSB_XLYSID when isnull(h.XLYSB_XLYSID,' ')<>' ' then h.XLYSB_XLYSID when isnull(i.XLYSB_XLYSID,' ')<>' ' then i.XLYSB_XLYSID else ' ' end as XLWBBJDMX_XLYSID,");
                        }
                        else
                            SQL.Add("case when isnull(d.XLYSB_XLYSID,' ')<>' ' then d.XLYSB_XLYSID when isnull(e.XLYSB_XLYSID,' ')<>' ' then e.XLYSB_XLYSID when isnull(f.XLYSB_XLYSID,' ')<>' ' then f.XLYSB_XLYSID  else ' ' end as XLWBBJDMX_XLYSID,");
                    }
                    if (dicXLWBBJDLM.ContainsKey("B"))
                    {
                        SQL.Add(string.Format("isnull(rtrim(XLWBBJDNR_LMNR{0}),0.0) as XLWBBJDMX_YXJG,", dicXLWBBJDLM["B"]));
                    }
                    if (dicXLWBBJDLM.ContainsKey("C"))
                    {
                        SQL.Add(string.Format("XLWBBJDNR_LMNR{0} as XLWBBJDMX_YZ,", dicXLWBBJDLM["C"]));
                    }
                    if (dicXLWBBJDLM.ContainsKey("D"))
                    {
                        SQL.Add(string.Format("XLWBBJDNR_LMNR{0} as XLWBBJDMX_YSCP,", dicXLWBBJDLM["D"]));
                    }
                    if (dicXLWBBJDLM.ContainsKey("E"))
                    {
                        SQL.Add(string.Format("XLWBBJDNR_LMNR{0} as XLWBBJDMX_FBH,", dicXLWBBJDLM["E"]));
                    }
                    if (dicXLWBBJDLM.ContainsKey("F"))
                    {
                        // Exactly three listed values give 'Y'. Every other value, null included,
                        // gives 'N'.
                        SQL.Add(string.Format("case XLWBBJDNR_LMNR{0} when '外购' then 'Y' when '是' then 'Y' when 'Y' then 'Y' else 'N' end as XLWBBJDMX_WGCPBZ,", dicXLWBBJDLM["F"]));
                    }
                    if (dicXLWBBJDLM.ContainsKey("G"))
                    {
                        SQL.Add(string.Format("isnull(rtrim(XLWBBJDNR_LMNR{0}),0.0) as XLWBBJDMX_CPBJXJ,", dicXLWBBJDLM["G"]));
                    }
                    if (dicXLWBBJDLM.ContainsKey("H"))
                    {
                        SQL.Add(string.Format("isnull(rtrim(XLWBBJDNR_LMNR{0}),0.0) as XLWBBJDMX_BJJEXJ,", dicXLWBBJDLM["H"]));
                    }
                    if (dicXLWBBJDLM.ContainsKey("I"))
                    {
                        SQL.Add(string.Format("XLWBBJDNR_LMNR{0} as XLWBBJDMX_ZHCPMLMC,", dicXLWBBJDLM["I"]));
                    }
                    if (dicXLWBBJDLM.ContainsKey("J"))
                    {
                        SQL.Add(string.Format("XLWBBJDNR_LMNR{0} as XLWBBJDMX_CPMLMC,", dicXLWBBJDLM["J"]));
                    }
                    if (dicXLWBBJDLM.ContainsKey("K"))
                    {
                        SQL.Add(string.Format("XLWBBJDNR_LMNR{0} as XLWBBJDMX_PWQDID,", dicXLWBBJDLM["K"]));
                    }
                    if (dicXLWBBJDLM.ContainsKey("L"))
                    {
                        SQL.Add(string.Format("XLWBBJDNR_LMNR{0} as XLWBBJDMX_PWQDWLMC,", dicXLWBBJDLM["L"]));
                    }
                    if (dicXLWBBJDLM.ContainsKey("M"))
                    {
                        SQL.Add(string.Format("XLWBBJDNR_LMNR{0} as XLWBBJDMX_PWQDMS,", dicXLWBBJDLM["M"]));
                    }
                    if (dicXLWBBJDLM.ContainsKey("N"))
                    {
                        SQL.Add(string.Format("XLWBBJDNR_LMNR{0} as XLWBBJDMX_GWWLBM,", dicXLWBBJDLM["N"]));
                    }
                    if (dicXLWBBJDLM.ContainsKey("O"))
                    {
                        SQL.Add(string.Format("XLWBBJDNR_LMNR{0} as XLWBBJDMX_JMBGS,", dicXLWBBJDLM["O"]));
                    }
                    if (dicXLWBBJDLM.ContainsKey("P"))
                    {
                        SQL.Add(string.Format("isnull(rtrim(XLWBBJDNR_LMNR{0}),0.0) as XLWBBJDMX_LSJGBBJ,", dicXLWBBJDLM["P"]));
                    }
                    if (sSJLY.Equals("BJCP") || sSJLY.Equals("BJTP") || sSJLY.Equals("XSHT"))
                    {
                        if (dicXLWBBJDLM.ContainsKey("2"))//电压等级
                        {
                            // Every K becomes k and every v becomes V anywhere in the text, so
                            // "10KV" and "10kv" both become "10kV". Null becomes ' '.
                            SQL.Add(string.Format("replace(replace(isnull(XLWBBJDNR_LMNR{0},' '),'K','k'),'v','V') as XLWBBJDMX_DYDJID,", dicXLWBBJDLM["2"]));//kV大小写修正处理
                        }
                        else
                        {
                            //XLWBBJDMX_DYDJID该列必填
                            SQL.Add("' ' as XLWBBJDMX_DYDJID, ");
                        }
                        // Packaging is resolved first by id (a), then by type name (b), then by
                        // "id|name" (c). If none matches, it falls back to the default literal
                        // prepared above.
                        if (dicXLWBBJDLM.ContainsKey("3"))//包装类型
                        {
                            SQL.Add(string.Format("case when isnull(a.XLBZ_XLBZID,' ')<>' ' then a.XLBZ_XLBZID when isnull(b.XLBZ_XLBZID,' ')<>' ' then b.XLBZ_XLBZID when isnull(c.XLBZ_XLBZID,' ')<>' ' then c.XLBZ_XLBZID else '{0}' end as XLWBBJDMX_XLBZID,", sDefaultBZSql));

                        }
                        else
                        {
                            //XLWBBJDMX_XLBZID该列必填
                            SQL.Add(string.Format("'{0}' as XLWBBJDMX_XLBZID, ", sDefaultBZSql));
                        }
                        if (dicXLWBBJDLM.ContainsKey("8"))
                        {
                            // XLXHID is stored upper-cased whatever case the content used.
                            SQL.Add(string.Format("upper(XLWBBJDNR_LMNR{0}) as XLWBBJDMX_XLXHID,", dicXLWBBJDLM["8"]));
                        }
                        else
                        {
                            //XLWBBJDMX_XLXHID该列必填
                            SQL.Add("' ' as XLWBBJDMX_XLXHID, ");
                        }
                        if (dicXLWBBJDLM.ContainsKey("9"))
                        {
                            SQL.Add(string.Format("XLWBBJDNR_LMNR{0} as XLWBBJDMX_XLGGID,", dicXLWBBJDLM["9"]));
                        }
                        else
                        {
                            //XLWBBJDMX_XLGGID该列必填
                            SQL.Add("' ' as XLWBBJDMX_XLGGID, ");
                        }
                        if (dicXLWBBJDLM.ContainsKey("1"))//技术名称
                        {
                            SQL.Add(string.Format("XLWBBJDNR_LMNR{0} as XLWBBJDMX_BJCP,", dicXLWBBJDLM["1"]));
                        }
                        else
                        {
                            //XLWBBJDMX_BJCP该列必填
                            SQL.Add("' ' as XLWBBJDMX_BJCP, ");
                        }
                    }
                    else if (sSJLY.Equals("BJWL"))
                    {
                        // Builds the BJCP text from the XLXLB row. When its DYDJID is blank or
                        // '--', the text is XLXHID, a space and the spec, where XLXHID is replaced
                        // by XSBJXHTH_BJXLXHID when that is set. Otherwise the text is XLXHID,
                        // '-', DYDJID, a space and the spec. For example, XLXHID "M1", DYDJID "V2"
                        // and spec "3*4" give "M1-V2 3*4".
                        SQL.Add(" case when (ISNULL(XLXLB_DYDJID,' ') = ' ' or ISNULL(XLXLB_DYDJID,' ') = '--') then rtrim(case when isnull(XSBJXHTH_BJXLXHID,' ') = ' ' then XLXLB_XLXHID else XSBJXHTH_BJXLXHID end)||' '||rtrim(XLXLB_XLGGID) else rtrim(XLXLB_XLXHID)||'-'||rtrim(XLXLB_DYDJID)||' '||rtrim(XLXLB_XLGGID) end as XLWBBJDMX_BJCP,");
                        // BJWL always reads the WLID from content column 01, regardless of the
                        // column mapping.
                        SQL.Add("XLWBBJDNR_LMNR01 as XLWBBJDMX_WLID, ");
                        SQL.Add("isnull(case when isnull(XSBJXHTH_BJXLXHID,' ') = ' ' then XLXLB_XLXHID else XSBJXHTH_BJXLXHID end,' ') as XLWBBJDMX_XLXHID, ");
                        // Spec symbols are normalised in one direction only: with option B, ×
                        // becomes *; otherwise * becomes ×.
                        if (sWBBJDBZClx.Equals("B"))//报价计算BZ类型  A:自动根据物料规格；B:手工
                        {
                            SQL.Add("replace(isnull(XLXLB_XLGGID,' '),'×','*') as XLWBBJDMX_XLGGID, ");
                        }
                        else
                        {
                            SQL.Add("replace(isnull(XLXLB_XLGGID,' '),'*','×') as XLWBBJDMX_XLGGID, ");
                        }
                        SQL.Add("isnull(XLXLB_XLBZID,' ') as XLWBBJDMX_XLBZID, ");
                        SQL.Add("isnull(XLXLB_DYDJID,' ') as XLWBBJDMX_DYDJID, ");
                        SQL.Add("XLXLB_XLYSID as XLWBBJDMX_XLYSID, ");
                    }
                    else if (sSJLY.Equals("KHWL"))
                    {
                        SQL.Add(" case when (ISNULL(XLXLB_DYDJID,' ') = ' ' or ISNULL(XLXLB_DYDJID,' ') = '--') then rtrim(case when isnull(XSBJXHTH_BJXLXHID,' ') = ' ' then XLXLB_XLXHID else XSBJXHTH_BJXLXHID end)||' '||rtrim(XLXLB_XLGGID) else rtrim(XLXLB_XLXHID)||'-'||rtrim(XLXLB_DYDJID)||' '||rtrim(XLXLB_XLGGID) end as XLWBBJDMX_BJCP,");
                        // Indexing with "Z" throws KeyNotFoundException when kind Z is not mapped.
                        // The catch below turns that into sErrMsg, by which time the earlier
                        // deletes have already run. The first expression fills XLWBBJDMX_KHWLID
                        // and the second fills XLWBBJDMX_WLID, matching the column order above.
                        SQL.Add(string.Format(" XLWBBJDNR_LMNR{0},XLXLB_WLID AS XLWBBJDMX_WLID, ", dicXLWBBJDLM["Z"]));
                        SQL.Add("isnull(case when isnull(XSBJXHTH_BJXLXHID,' ') = ' ' then XLXLB_XLXHID else XSBJXHTH_BJXLXHID end,' ') as XLWBBJDMX_XLXHID, ");
                        if (sWBBJDBZClx.Equals("B"))//报价计算BZ类型  A:自动根据物料规格；B:手工
                        {
                            SQL.Add("replace(isnull(XLXLB_XLGGID,' '),'×','*') as XLWBBJDMX_XLGGID, ");
                        }
                        else
                        {
                            SQL.Add("replace(isnull(XLXLB_XLGGID,' '),'*','×') as XLWBBJDMX_XLGGID, ");
                        }
                        SQL.Add("isnull(XLXLB_XLBZID,' ') as XLWBBJDMX_XLBZID, ");
                        SQL.Add("isnull(XLXLB_DYDJID,' ') as XLWBBJDMX_DYDJID, ");
                        SQL.Add("XLXLB_XLYSID as XLWBBJDMX_XLYSID, ");
                    }
                    // WHR, WHRID and WHSJ are bound once, so every row this statement inserts
                    // carries the identical timestamp. ConvertWBBJDMX_XLBZID filters on exactly
                    // that stamp.
                    SQL.Add(" :XLWBBJDMX_WHR,:XLWBBJDMX_WHRID,:XLWBBJDMX_WHSJ ");
                    SQL.Add(" from XLWBBJDNR");
                    //关联处理
                    if (dicXLWBBJDLM.ContainsKey("3"))
                    {
                        SQL.Add(string.Format(" left join XLBZ a on a.XLBZ_XLBZID=XLWBBJDNR_LMNR{0}", dicXLWBBJDLM["3"]));
                        SQL.Add(string.Format(" left join XLBZ b on b.XLBZ_XLBZLXMC=XLWBBJDNR_LMNR{0}", dicXLWBBJDLM["3"]));
                        // Alias c matches a stored value of the form "id|name", with both parts
                        // right-trimmed.
                        SQL.Add(string.Format(" left join XLBZ c on rtrim(c.XLBZ_XLBZID)||'|'||rtrim(c.XLBZ_XLBZLXMC)=XLWBBJDNR_LMNR{0}", dicXLWBBJDLM["3"]));//历史报价带回包装类型又同时包含编号和名称,添加处理逻辑
                    }
                    if (dicXLWBBJDLM.ContainsKey("A"))
                    {
                        SQL.Add(string.Format(" left join XLYSB d on d.XLYSB_XLYSID=XLWBBJDNR_LMNR{0}", dicXLWBBJDLM["A"]));
                        SQL.Add(string.Format(" left join XLYSB e on e.XLYSB_XLYSMC=XLWBBJDNR_LMNR{0}", dicXLWBBJDLM["A"]));
                        SQL.Add(string.Format(" left join XLYSB f on rtrim(f.XLYSB_XLYSID)||'|'||rtrim(f.XLYSB_XLYSMC)=XLWBBJDNR_LMNR{0}", dicXLWBBJDLM["A"]));//历史报价带回颜色同时包含编码和名称，添加处理逻辑
                        if (xLXSBJPZXXWBBJD.ExternalQuotePricePrecision.Equals("Y"))
                        {
                            // Alias g compares the content with colour names that have one
                            // character removed. Aliases h and i map one fixed content value,
                            // after the same character is stripped, to two specific colour rows.
                            SQL.Add(string.Format(" left join (select replace(XLYSB_XLYSMC,'色','') as YSMC,XLYSB_XLYSID from XLYSB where XLYSB_XLYSMC like '%色%') g on g.YSMC=XLWBBJDNR_LMNR{0}", dicXLWBBJDLM["A"]));//询料单颜色后边带'色'关联不上，做补充处理
                            SQL.Add(string.Format(" left join (select '双' as YSMC,XLYSB_XLYSID from XLYSB where XLYSB_XLYSMC = '绿黄' ) h on h.YSMC = replace(XLWBBJDNR_LMNR{0},'色','') ", dicXLWBBJDLM["A"]));
                            SQL.Add(string.Format(" left join (select '双' as YSMC,XLYSB_XLYSID from XLYSB where XLYSB_XLYSMC = '黄绿' ) i on i.YSMC = replace(XLWBBJDNR_LMNR{0},'色','') ", dicXLWBBJDLM["A"]));//询料单颜色后边带'色'关联不上，做补充处理
                        }
                    }
                    if (sSJLY.Equals("BJWL"))
                    {
                        SQL.Add("   left join XLXLB on XLXLB_WLID=XLWBBJDNR_LMNR01 ");
                        SQL.Add("   left join XSBJXHTH on XSBJXHTH_XLXHID=XLXLB_XLXHID ");
                    }
                    else if (sSJLY.Equals("KHWL"))
                    {
                        // KHWL is matched for sKHID against the upper-cased content value, then
                        // resolved to its XLXLB row through KHWL_WLID.
                        SQL.Add(string.Format("    left join KHWL ON KHWL_KHID=:pKHID and KHWL_KHWLID=upper(XLWBBJDNR_LMNR{0}) ", dicXLWBBJDLM["Z"]));
                        SQL.Add("    left join XLXLB ON XLXLB_WLID=KHWL_WLID ");
                        SQL.Add("    left join XSBJXHTH on XSBJXHTH_XLXHID=XLXLB_XLXHID ");
                        SQL.ParamByName("pKHID").Value = sKHID;
                    }

                    SQL.Add("      where XLWBBJDNR_WBBJDID=:pWBBJDID and XLWBBJDNR_BJDID=:pXLBJDID ");
                    // Only content lines inside the XLWBBJDML range are imported.
                    SQL.Add("        and XLWBBJDNR_DRHH>=:pNRHHS and XLWBBJDNR_DRHH<=:pNRHHZ");
                    SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                    SQL.ParamByName("pXLBJDID").Value = sXLBJDID;
                    SQL.ParamByName("pNRHHS").Value = iNRHHS;
                    SQL.ParamByName("pNRHHZ").Value = iNRHHZ;
                    SQL.ParamByName("XLWBBJDMX_WHR").Value = tSession.UserName;
                    SQL.ParamByName("XLWBBJDMX_WHRID").Value = tSession.UserId;
                    SQL.ParamByName("XLWBBJDMX_WHSJ").Value = DateTime.Now;
                    dberp.ExecSQL(SQL);

                    // With option BJU028 set to Y, the packaging just derived is cleared to '' on
                    // every detail row of the pair. ConvertWBBJDMX_XLBZID then skips those rows,
                    // because it ignores blank values.
                    if (sWBBJDJXYS == "Y")
                    {
                        SQL.Clear();
                        SQL.Add("   update XLWBBJDMX set XLWBBJDMX_XLBZID=''    where 1=1 ");
                        SQL.Add("      and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pXLBJDID ");
                        SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                        SQL.ParamByName("pXLBJDID").Value = sXLBJDID;
                        dberp.ExecSQL(SQL);
                    }

                    //同步XLXSBJXLGGTHB
                    XLBJDUtils.SyncSpecCodesFromQuote(dberp, tSession, sWBBJDID);

                    //一并插入因子子表
                    InsXLWBBJDMXYZZ(dberp, SQL, sWBBJDID, sXLBJDID);

                }
                catch (Exception e)
                {
                    // Any exception from the deletes, the insert, the clean-up,
                    // SyncSpecCodesFromQuote or InsXLWBBJDMXYZZ ends here. This method leaves any
                    // rollback to the caller.
                    sErrMsg = e.ToString().Trim();
                }
            }
        }

        /// <summary>
        /// 引导数据折叠之后，在EXCEL数据导入更新综合产品目录
        /// </summary>
        public static void UpdateCPMLMC(TDatabase dberp, SqlBuilder SQL, string sWBBJDID, string sXLBJDID, string sDRHHList, int VnewID)
        {
            //XLWBBJDMX_CPMLMC--目录判断取XLXSBJXHML实际值，
            //XLWBBJDMX_ZHCPMLMC---取XLXSBJXHML_CPMLID找XLXSCPML_CPMLMC，因为后台会取最上级的综合目录作综合目录处理，所以需要取用XLXSCPML_CPMLIDS取存在关系里面的最小的一个ZHCPMLMC最为综合目录
            SQL.Clear();
            // Fills catalogue names only on rows where both XLWBBJDMX_CPMLMC and
            // XLWBBJDMX_ZHCPMLMC are blank, so names already present are never overwritten.
            SQL.Add(" merge into XLWBBJDMX tar ");
            SQL.Add(" using (  ");
            SQL.Add("    SELECT  XLWBBJDMX_WBBJDID,XLWBBJDMX_BJDID, XLWBBJDMX_DRHH,");
            SQL.Add("           isnull(CPMLMC,' ') as CPMLMC,isnull(ZHCPMLMC,' ') as ZHCPMLMC    ");
            SQL.Add("       from XLWBBJDMX   ");
            // The catalogue id comes from the XLXSBJXHML row that matches both XLXHID and DYDJID
            // (A). When that id is missing or blank, the row for the same XLXHID with DYDJID ' '
            // (B) is used instead.
            SQL.Add("               left join XLXSBJXHML A on A.XLXSBJXHML_XLXHID = XLWBBJDMX_XLXHID and A.XLXSBJXHML_DYDJID = isnull(XLWBBJDMX_DYDJID, ' ')   ");//将DYDJ空格统一，先取带电压等级，否则取次级
            SQL.Add("               left join XLXSBJXHML B on B.XLXSBJXHML_XLXHID = XLWBBJDMX_XLXHID and B.XLXSBJXHML_DYDJID = ' '    ");
            // ZHCPMLMC is the lowest name by MIN among catalogue rows whose comma list
            // XLXSCPML_CPMLIDS contains the id. Both sides are wrapped in commas, so id 2 matches
            // ",1,2," but not ",12,". When no row contains the id, the result is null, which the
            // outer select turns into ' '.
            SQL.Add(" left join \r\n                        (select DY.XLXSCPML_CPMLID as CPMLID ,DY.XLXSCPML_CPMLMC as CPMLMC ,min(ZH.XLXSCPML_CPMLMC) as ZHCPMLMC\r\n\t                        from XLXSCPML DY \r\n\t                        left join  XLXSCPML ZH  on   ','||rtrim(ZH.XLXSCPML_CPMLIDS)||',' like '%,'||rtrim(DY.XLXSCPML_CPMLID)||',%' \r\n\t                        group by DY.XLXSCPML_CPMLID,DY.XLXSCPML_CPMLMC\r\n                        ) CPML on CPML.CPMLID = case when ISNULL(A.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(B.XLXSBJXHML_CPMLID,' ') else ISNULL(A.XLXSBJXHML_CPMLID,' ') end ");
            SQL.Add("       where  1=1  ");
            SQL.Add("       and XLWBBJDMX_BJDID = :pBJDID  ");
            SQL.Add("       and XLWBBJDMX_WBBJDID = :pWBBJDID  ");
            // Only whether sDRHHList is empty matters; its contents are not read. When it is not
            // empty, rows are limited to the DRHH values that V_XLWBBJDMX holds under VnewID, in
            // both the source query and the ON clause.
            if (!sDRHHList.Equals(""))
            {
                SQL.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
                SQL.ParamByName("pNewID").Value = VnewID;
            }
            SQL.Add(" ) sor ");
            SQL.Add(" on( ");
            SQL.Add("  1=1   ");
            SQL.Add("  and sor.XLWBBJDMX_BJDID = tar.XLWBBJDMX_BJDID   ");
            SQL.Add("  and sor.XLWBBJDMX_WBBJDID = tar.XLWBBJDMX_WBBJDID   ");
            SQL.Add("  and sor.XLWBBJDMX_DRHH = tar.XLWBBJDMX_DRHH   ");
            SQL.Add("  and (isnull(tar.XLWBBJDMX_CPMLMC, ' ')= ' ' and isnull(tar.XLWBBJDMX_ZHCPMLMC, ' ')= ' ' )  "); //只更新目录为空的材料
            if (!sDRHHList.Equals(""))
            {
                SQL.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=sor.XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
                SQL.ParamByName("pNewID").Value = VnewID;
            }
            SQL.Add(" ) ");
            SQL.Add(" when matched then update set  ");
            SQL.Add(" XLWBBJDMX_CPMLMC = sor.CPMLMC, ");
            SQL.Add(" XLWBBJDMX_ZHCPMLMC = sor.ZHCPMLMC ");
            SQL.ParamByName("pBJDID").Value = sXLBJDID;
            SQL.ParamByName("pWBBJDID").Value = sWBBJDID;

            dberp.ExecSQL(SQL);
        }

        /// <summary>
        /// 转换询价整理报价单明细包装
        /// </summary>
        public static void ConvertWBBJDMX_XLBZID(TDatabase dberp, SqlBuilder SQL, string sWBBJDID, string sXLBJDID, string sDateTime, string sGH)
        {
            // Rewrites XLWBBJDMX_XLBZID on the rows stamped with WHRID sGH and WHSJ sDateTime,
            // using XLBJDUtils.GetStandardIdFromValue with the XLBZ id-to-name map and the
            // default. sDateTime must convert to exactly the timestamp that InsXLWBBJDMX stored.
            string sDefaultBZ = XLBJDUtils.GetDefaultXLBZID();
            Dictionary<string, string> dicBZ = new Dictionary<string, string>();
            dicBZ.Clear();

            SQL.Clear();
            SQL.Add("select XLBZ_XLBZID,XLBZ_XLBZLXMC from XLBZ where 1 = 1 ");
            DataSet dsBZ = dberp.OpenDataSet(SQL);
            if (dsBZ.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dsBZ.Tables[0].Rows.Count; i++)
                {
                    // Add throws if XLBZ holds two ids that are equal after trimming.
                    dicBZ.Add(dsBZ.Tables[0].Rows[i]["XLBZ_XLBZID"].ToString().Trim(), dsBZ.Tables[0].Rows[i]["XLBZ_XLBZLXMC"].ToString().Trim());
                }
            }

            string sBZId = "";

            SQL.Clear();
            SQL.Add(" select XLWBBJDMX_BJDID,XLWBBJDMX_WBBJDID,XLWBBJDMX_DRHH,  ");
            SQL.Add("            XLWBBJDMX_BJCP,XLWBBJDMX_DYDJID,XLWBBJDMX_XLBZID,XLWBBJDMX_JLDW,XLWBBJDMX_BJSL,XLWBBJDMX_CPBJ,XLWBBJDMX_BZ,XLWBBJDMX_XLXHID,XLWBBJDMX_XLGGID,  ");
            SQL.Add("            XLWBBJDMX_WHR,XLWBBJDMX_WHRID,XLWBBJDMX_WHSJ ");
            SQL.Add("   from  XLWBBJDMX ");
            SQL.Add("      where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
            SQL.Add("   and  XLWBBJDMX_WHRID =:pXLWBBJDMX_WHRID and XLWBBJDMX_WHSJ=:pXLWBBJDMX_WHSJ ");
            SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
            SQL.ParamByName("pBJDID").Value = sXLBJDID;
            SQL.ParamByName("pXLWBBJDMX_WHRID").Value = sGH;
            SQL.ParamByName("pXLWBBJDMX_WHSJ").Value = CMISproConvert.StrToDateTime(sDateTime);


            DataSet dataSet = dberp.OpenDataSet(SQL);
            if (dataSet.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dataSet.Tables[0].Rows.Count; i++)
                {
                    // Rows with a blank packaging value are left untouched. An empty result from
                    // the conversion is stored as a single space.
                    if (!dataSet.Tables[0].Rows[i]["XLWBBJDMX_XLBZID"].ToString().Trim().Equals(""))
                    {
                        sBZId = XLBJDUtils.GetStandardIdFromValue(dataSet.Tables[0].Rows[i]["XLWBBJDMX_XLBZID"].ToString().Trim(), sDefaultBZ, dicBZ);

                        SQL.Clear();
                        SQL.Add("update XLWBBJDMX set XLWBBJDMX_XLBZID = :pXLWBBJDMX_XLBZID ");
                        SQL.Add("   where 1= 1  ");
                        SQL.Add("      and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
                        SQL.Add("      and XLWBBJDMX_DRHH=:pDRHH ");
                        SQL.ParamByName("pXLWBBJDMX_XLBZID").Value = sBZId.Equals("") ? " " : sBZId;
                        SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                        SQL.ParamByName("pBJDID").Value = sXLBJDID;
                        SQL.ParamByName("pDRHH").Value = dataSet.Tables[0].Rows[i]["XLWBBJDMX_DRHH"].ToString().Trim();

                        dberp.ExecSQL(SQL);

                    }

                }
            }

        }

        /// <summary>
        /// 根据综合产品目录ID获取询价整理报价单主键
        /// </summary>
        public static string GetWBBJDListByMLFZH(string sBJDID, string sMLFZH)
        {
            // Returns the WBBJDID values of quote sBJDID that have the given XLWBBJDML_MLFZH,
            // sorted and comma-joined, for example "S1,S2". No match gives "", and TrimEnd removes
            // only the separator added after the last id.
            string sReturn = string.Empty;

            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Clear();
            SQL.Add(" select XLWBBJDML_WBBJDID from XLWBBJDML where XLWBBJDML_BJDID=:pBJDID  and XLWBBJDML_MLFZH=:pMLFZH  order by XLWBBJDML_WBBJDID ");
            SQL.ParamByName("pBJDID").Value = sBJDID;
            SQL.ParamByName("pMLFZH").Value = sMLFZH;
            DataSet dsAct = dberp.OpenDataSet(SQL);
            if (dsAct.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dsAct.Tables[0].Rows.Count; i++)
                    sReturn += dsAct.Tables[0].Rows[i][0].ToString().Trim() + ",";
            }

            return sReturn.TrimEnd(',');
        }

        /// <summary>
        /// 删除询价整理导入表格末尾的空行
        /// </summary>
        public static void DeleteInValidEmptyRow(ref DataSet aDataExcel)
        {
            // Removes blank rows from the bottom of the first table only, stopping at the first
            // row that has any non-blank cell; blank rows above that row are kept. For example,
            // with rows 0 to 4 where rows 1, 3 and 4 are blank, rows 4 and 3 are removed and row 1
            // stays. A cell counts as blank when its ToString output trims to "", which includes
            // DBNull.
            int i = 0, j = 0;

            int icc = aDataExcel.Tables[0].Rows.Count;
            // Walking backwards means RemoveAt never shifts a row that has not been visited yet.
            // An empty table skips the loop.
            for (i = icc - 1; i >= 0; i--)
            {
                bool isAllEmpty = true;
                for (j = 0; j < aDataExcel.Tables[0].Columns.Count; j++)
                {
                    if (!aDataExcel.Tables[0].Rows[i][j].ToString().Trim().Equals(""))
                    {
                        isAllEmpty = false;
                        break;
                    }
                }
                if (isAllEmpty)
                {
                    //内存中去掉空行
                    aDataExcel.Tables[0].Rows.RemoveAt(i);
                }
                else
                {
                    //从下往上找，找到不为空直接退出循环
                    break;
                }
            }

        }

    }
}
