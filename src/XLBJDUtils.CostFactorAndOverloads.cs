/*
 * Static helpers on the DBERP database, each building named-parameter SQL with SqlBuilder.
 * GetMaterialCostFactor is the main computation. It resolves a GYFLBM code, reads DTCLID, XLTXID
 * and KZWH from XLXHB, and sets three flags from XLXSCLQD. It then takes the first XLXSBJDYZZI row
 * in range that the model id allows and adds FeatureSpec ElementValues to its YZZ. The two sync
 * methods run in a fixed order: first a MERGE adds missing XLGGIDs to XLXSBJXLGGTHB, then an
 * UPDATE fills that table's derived columns. Most remaining methods are thin overloads that
 * forward to longer ones with an empty trailing string.
 */
using System;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.TableCache;
using BraraRia.N_MODEL;
using BraraRia.N_CONTROL;
using BraraRia.CYVILIA_N_CPBH;
using System.Collections.Generic;
using BraraRia.N_PUBLIC;
using System.Linq;
using BraraRia.CYVILIA_N_JDDY;
using System.ComponentModel.Design;
using System.Configuration;
using System.Data;


namespace BraraRia.SalesQuote
{
    public partial class XLBJDUtils
    {
        /// <summary>
        /// Filters XLBZ by the description after it passes through RemoveTrailingAsterisks, and
        /// uses only the first row returned. The result is 'XLBZ_XLBZID|XLBZ_XLBZID|XLBZ_XLBZLXMC'
        /// with each part trimmed, so the first two fields are the same id: id 'A1' with type name
        /// 'T' gives 'A1|A1|T'. With no matching row it returns an empty string.
        /// </summary>
        public static string GetSeriesIdByDescription(string sXLBZMS)
        {
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder tsql = new SqlBuilder(dberp);
            tsql.Clear();
            tsql.Add(" select XLBZ_XLBZID,XLBZ_XLBZLXMC FROM XLBZ WHERE XLBZ_XLBZMS=:pBZMS ");
            tsql.ParamByName("pBZMS").Value = RemoveTrailingAsterisks(sXLBZMS);
            DataSet dsTmp = dberp.OpenDataSet(tsql);
            if (dsTmp.Tables[0].Rows.Count > 0)
            {
                return dsTmp.Tables[0].Rows[0]["XLBZ_XLBZID"].ToString().Trim() + "|" + dsTmp.Tables[0].Rows[0]["XLBZ_XLBZID"].ToString().Trim() + "|" + dsTmp.Tables[0].Rows[0]["XLBZ_XLBZLXMC"].ToString().Trim() ;
            }
            return "";
        }
        /// <summary>
        /// 更新绝缘保输出数量
        /// </summary>
        /// <param name="sBJDID"></param>
        /// <param name="sBJDXHList"></param>
        /// <param name="sJMBGS"></param>
        public static void UpdateJMBGS(string sBJDID, string sBJDXHList, string sJMBGS)
        {
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder tsql = new SqlBuilder(dberp);
            tsql.Clear();
            // Sets XLXSBJDMX_JMBGS on the detail rows of quote sBJDID, all in one UPDATE
            // statement.
            tsql.Add(" update XLXSBJDMX set XLXSBJDMX_JMBGS=:pJMBGS  ");
            tsql.Add(" where XLXSBJDMX_BJDID=:pBJDID ");
            // An empty sBJDXHList adds no XH filter, so every row of the quote is updated. A
            // non-empty list adds the condition that CMISproDataBase.GetWhereEqual builds for it.
            // A null list throws at Equals.
            if(!sBJDXHList.Equals(""))
            {
                tsql.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
            }
            // Both values are trimmed before binding, and a null sJMBGS or sBJDID throws here
            // before any SQL runs.
            tsql.ParamByName("pJMBGS").Value = sJMBGS.Trim();
            tsql.ParamByName("pBJDID").Value = sBJDID.Trim();
            dberp.ExecSQL(tsql);
        }
        /// <summary>
        /// Returns true when XLXSJGBMX has a row matching model, spec, standard and level for the
        /// chosen JGBID filter, and false otherwise. A blank XLXSJGBMX_DYDJID column is compared as
        /// ' ', so the caller must pass ' ' to match such rows, because the trimmed parameter of a
        /// ' ' argument is still compared against ' '.
        /// </summary>
        public static bool ISExistJGBMX(string sJGBID, string sJGCIDS, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID)
        {
            bool result = false;
            // A true IsJGEJGB(sJGBID) short-circuits: the method returns true without opening the
            // database.
            if (IsJGEJGB(sJGBID)) return true;
            var dberp = TContextDatabases.GetDatabase("DBERP");
            var tsql = new SqlBuilder(dberp);
            tsql.Clear();
            tsql.Add(" select 1 from XLXSJGBMX ");
            // A non-blank sJGCIDS selects the MXBH 'JGC' join and, at the matching branch below, a
            // JGBID filter built from that list. Otherwise the join uses MXBH 'JGB' and the single
            // sJGBID is bound. Both branches test the same condition, so they stay paired.
            if (!sJGCIDS.Trim().Equals(""))
                tsql.Add(" left join XLXSJGB on XLXSJGB_MXBH='JGC' and XLXSJGB_JGBID=XLXSJGBMX_JGBID");
            else
            {
                tsql.Add(" left join XLXSJGB on XLXSJGB_MXBH='JGB' and XLXSJGB_JGBID=XLXSJGBMX_JGBID");
            }
            tsql.Add(" where XLXSJGBMX_XLXHID=:pXLXHID and XLXSJGBMX_XLGGID=:pXLGGID and XLXSJGBMX_XLBZID=:pXLBZID and isnull(XLXSJGBMX_DYDJID,' ')=:pDYDJID ");
            if (!sJGCIDS.Trim().Equals(""))
                tsql.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGCIDS.Trim()));
            else
            {
                tsql.Add("   and XLXSJGBMX_JGBID = :pJGBID ");
                tsql.ParamByName("pJGBID").Value = sJGBID.Trim();
            }
            tsql.ParamByName("pXLXHID").Value = sXLXHID.Trim();
            tsql.ParamByName("pXLGGID").Value = sXLGGID.Trim();
            tsql.ParamByName("pXLBZID").Value = sXLBZID.Trim();
            tsql.ParamByName("pDYDJID").Value = sDYDJID.Trim();
            var dsTmp = dberp.OpenDataSet(tsql);
            if (dsTmp.Tables[0].Rows.Count > 0)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Returns true as soon as input contains any pattern as an ordinal, case-sensitive
        /// substring, and false for an empty array. An empty pattern matches every input, so a
        /// comma list such as 'A,,B' split here matches any model id.
        /// </summary>
        private static bool ContainsAny(string input, string[] patterns)
        {
            foreach (string pattern in patterns)
            {
                if (input.Contains(pattern))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the adjusted YZZ factor, or 0 at any of four exits: when no GYFLBM is found,
        /// when the conductor type is neither T nor L, when no factor row matches, or when every
        /// matching row is excluded by its model-id lists. XLTZList is read only, and each
        /// FeatureSpec may add its ElementValue at most once per pass.
        /// </summary>
        public static double GetMaterialCostFactor(string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID,List<FeatureSpec> XLTZList)
        {
            string sGYFLBM = string.Empty;
            string sDTCLID = string.Empty;
            string sXLTXID = string.Empty;
            string sKZWH = string.Empty;
            bool bKZD = false;
            bool bKZDCH = false;
            double fZXJM = 0;
            bool bJHCL = false;

            //获取XXJGID
            Dictionary<string, string> retAll = GetXXJGIDByXLGGID(sXLGGID, sXLXHID);
            // The dictionary must hold a ZXJM key, or the indexer throws KeyNotFoundException. The
            // converted value only feeds the ZXJMXX/ZXJMSX range filter of the factor query.
            fZXJM = CMISproConvert.StrToFloat(retAll["ZXJM"]);
            

            #region 获取工艺分类编码

            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder tsql = new SqlBuilder(dberp);
            DataSet ds = null;
            // For these two system ids, GYFLBM is the CableCodeDict entry keyed by the CPMLMC of
            // the XLXSBJXHML row for this model and level. Every other system reads
            // XLGYFL_XTGYFLBM through XLJGCZBML rows linked to this item's XLXSCLQD rows.
            if (SystemInfoUtils.GetSystem().Id.Trim().Equals("0574000503") || SystemInfoUtils.GetSystem().Id.Trim().Equals("0574000504"))
            {
                tsql.Clear();
                tsql.Add("select XLXSCPML_CPMLMC from XLXSBJXHML left join XLXSCPML on XLXSCPML_CPMLID=XLXSBJXHML_CPMLID where XLXSBJXHML_XLXHID=:XLXSBJXHML_XLXHID and XLXSBJXHML_DYDJID=:XLXSBJXHML_DYDJID ");
                tsql.ParamByName("XLXSBJXHML_XLXHID").Value = sXLXHID;
                tsql.ParamByName("XLXSBJXHML_DYDJID").Value = sDYDJID;
                ds = dberp.OpenDataSet(tsql);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // A CPMLMC missing from CableCodeDict leaves sGYFLBM empty, which makes the
                    // method return 0 below. With several rows, only the first is used.
                    if (CableCodeDict.ContainsKey(ds.Tables[0].Rows[0]["XLXSCPML_CPMLMC"].ToString().Trim()))
                        sGYFLBM = CableCodeDict[ds.Tables[0].Rows[0]["XLXSCPML_CPMLMC"].ToString().Trim()];
                }
                else
                {
                    // When the model has no XLXSBJXHML row, the same lookup is retried with the
                    // fixed XLXHID '--' and the same DYDJID.
                    tsql.Clear();
                    tsql.Add("select XLXSCPML_CPMLMC from XLXSBJXHML left join XLXSCPML on XLXSCPML_CPMLID=XLXSBJXHML_CPMLID where XLXSBJXHML_XLXHID=:XLXSBJXHML_XLXHID and XLXSBJXHML_DYDJID=:XLXSBJXHML_DYDJID ");
                    tsql.ParamByName("XLXSBJXHML_XLXHID").Value = "--";
                    tsql.ParamByName("XLXSBJXHML_DYDJID").Value = sDYDJID;
                    ds = dberp.OpenDataSet(tsql);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        if (CableCodeDict.ContainsKey(ds.Tables[0].Rows[0]["XLXSCPML_CPMLMC"].ToString().Trim()))
                            sGYFLBM = CableCodeDict[ds.Tables[0].Rows[0]["XLXSCPML_CPMLMC"].ToString().Trim()];
                    }
                }
            }
            else
            {
                tsql.Clear();
                tsql.Add("select XLGYFL_XTGYFLBM from XLJGCZBML left join XLGYFL on XLJGCZBML_GYFLBM=XLGYFL_GYFLBM  where exists(select 1 from XLXSCLQD where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID and XLXSCLQD_JGCZBID=XLJGCZBML_JGCZBID and XLXSCLQD_JGCZBBBID=XLJGCZBML_JGCZBBBID  )");
                tsql.ParamByName("pXLXHID").Value = sXLXHID;
                tsql.ParamByName("pXLGGID").Value = sXLGGID;
                tsql.ParamByName("pXLBZID").Value = sXLBZID;
                tsql.ParamByName("pDYDJID").Value = sDYDJID;
                ds = dberp.OpenDataSet(tsql);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    sGYFLBM = ds.Tables[0].Rows[0]["XLGYFL_XTGYFLBM"].ToString().Trim();
                }
            }
            #endregion

            #region 工艺分类编码判断
            // No GYFLBM from either branch ends the method with 0 before any of the remaining
            // queries run.
            if (string.IsNullOrEmpty(sGYFLBM))
            {
                return 0;
            }
            tsql.Clear();
            // KZWH joins the right-trimmed KZCLID with WHCLID: 'K1 ' and 'W2' give 'K1W2'. This
            // exact string is compared for equality with the FeatureValue of specs of that type
            // further on.
            tsql.Add("select XLXHB_DTCLID,XLXHB_XLTXID,rtrim(XLXHB_KZCLID)||XLXHB_WHCLID as KZWH from XLXHB where XLXHB_XLXHID=:pXLXHID ");
            tsql.ParamByName("pXLXHID").Value = sXLXHID;
            ds = dberp.OpenDataSet(tsql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                sDTCLID = ds.Tables[0].Rows[0]["XLXHB_DTCLID"].ToString().Trim();
                if (sDTCLID == "LH") sDTCLID = "L";//兼顾退市的型号
                sXLTXID = ds.Tables[0].Rows[0]["XLXHB_XLTXID"].ToString().Trim();
                sKZWH = ds.Tables[0].Rows[0]["KZWH"].ToString().Trim();
            }
            // A missing XLXHB row leaves sDTCLID empty, so it also returns 0 here. Only 'T' and
            // 'L' continue, with 'LH' already mapped to 'L'.
            if (sDTCLID != "T" && sDTCLID != "L")
            {
                return 0;
            }
            tsql.Clear();
            // The next three queries only set flags for the FeatureSpec passes. bJHCL is set when
            // an XLXSCLQD row's JGCZB has BJCLID 'N-2'. bKZD and bKZDCH are set when a row links
            // in XLXHGGGXB to BZGXID '3-50-03' or '3-50-04'.
            tsql.Add("select 1 from XLXSCLQD where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID ");
            tsql.Add("   and exists(select 1 from XLJGCZBLM where XLJGCZBLM_JGCZBID=XLXSCLQD_JGCZBID and  XLJGCZBLM_JGCZBBBID=XLXSCLQD_JGCZBBBID and XLJGCZBLM_BJCLID='N-2' ) ");
            tsql.ParamByName("pXLXHID").Value = sXLXHID;
            tsql.ParamByName("pXLGGID").Value = sXLGGID;
            tsql.ParamByName("pXLBZID").Value = sXLBZID;
            tsql.ParamByName("pDYDJID").Value = sDYDJID;
            ds = dberp.OpenDataSet(tsql);
            if (ds.Tables[0].Rows.Count > 0) bJHCL = true;

            tsql.Clear();

            tsql.Add("select 1 from XLXSCLQD where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID ");
            tsql.Add("   and exists(select 1 from XLXHGGGXB where XLXHGGGXB_JGCZBID=XLXSCLQD_JGCZBID and  XLXHGGGXB_JGCZBBBID=XLXSCLQD_JGCZBBBID and XLXHGGGXB_JGCZBXH=XLXSCLQD_JGCZBXH and XLXHGGGXB_DRHH=XLXSCLQD_DRHH and XLXHGGGXB_BZGXID='3-50-03'  ) ");
            tsql.ParamByName("pXLXHID").Value = sXLXHID;
            tsql.ParamByName("pXLGGID").Value = sXLGGID;
            tsql.ParamByName("pXLBZID").Value = sXLBZID;
            tsql.ParamByName("pDYDJID").Value = sDYDJID;
            ds = dberp.OpenDataSet(tsql);
            if (ds.Tables[0].Rows.Count > 0) bKZD = true;
            tsql.Clear();
            tsql.Add("select 1 from XLXSCLQD where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID ");
            tsql.Add("   and exists(select 1 from XLXHGGGXB where XLXHGGGXB_JGCZBID=XLXSCLQD_JGCZBID and  XLXHGGGXB_JGCZBBBID=XLXSCLQD_JGCZBBBID and XLXHGGGXB_JGCZBXH=XLXSCLQD_JGCZBXH and XLXHGGGXB_DRHH=XLXSCLQD_DRHH and XLXHGGGXB_BZGXID='3-50-04'  ) ");

            tsql.ParamByName("pXLXHID").Value = sXLXHID;
            tsql.ParamByName("pXLGGID").Value = sXLGGID;
            tsql.ParamByName("pXLBZID").Value = sXLBZID;
            tsql.ParamByName("pDYDJID").Value = sDYDJID;
            ds = dberp.OpenDataSet(tsql);
            if (ds.Tables[0].Rows.Count > 0) bKZDCH = true;

            tsql.Clear();
            // Candidate rows match GYFLBM, DTLX (the DTCLID), DYDJID and a ZXJM inside [ZXJMXX,
            // ZXJMSX], where ZXJMSX 0 means no upper bound. For example, ZXJM 35 matches 25..50
            // and 25..0 but not 50..0. Ordering by YZID decides the winner, because the loop
            // returns on the first row that passes the model-id lists.
            tsql.Add("select XLXSBJDYZZI_YZZ,XLXSBJDYZZI_YZID,XLXSTZYZ_JJFS,XLXSBJDYZZI_XHBHZF1,XLXSBJDYZZI_XHBHZF2,XLXSBJDYZZI_XHBBHZF from XLXSBJDYZZI,XLXSTZYZ");
            tsql.Add(" where XLXSTZYZ_JGBID=XLXSBJDYZZI_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZI_YZID and XLXSTZYZ_MXBH='BJD'");
            tsql.Add("   and XLXSBJDYZZI_GYFLBM =:pGYFLBM  ");
            tsql.Add("   and XLXSBJDYZZI_DTLX =:pDTLX  ");
            tsql.Add("   and XLXSBJDYZZI_DYDJID =:pDYDJID  ");
            tsql.Add("   and XLXSBJDYZZI_ZXJMXX<=:pZXJM and ((XLXSBJDYZZI_ZXJMSX<>0 and XLXSBJDYZZI_ZXJMSX>=:pZXJM) or XLXSBJDYZZI_ZXJMSX=0)");
            tsql.Add(" order by XLXSBJDYZZI_YZID");
            tsql.ParamByName("pGYFLBM").Value = sGYFLBM;
            tsql.ParamByName("pDTLX").Value = sDTCLID;
            tsql.ParamByName("pDYDJID").Value = sDYDJID;
            tsql.ParamByName("pZXJM").Value = fZXJM;
            ds = dberp.OpenDataSet(tsql);
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                // 判断型号版本是否满足
                string xhzf1 = ds.Tables[0].Rows[i]["XLXSBJDYZZI_XHBHZF1"].ToString();
                string xhzf2 = ds.Tables[0].Rows[i]["XLXSBJDYZZI_XHBHZF2"].ToString();
                string xhbzf = ds.Tables[0].Rows[i]["XLXSBJDYZZI_XHBBHZF"].ToString();
                // XHBHZF1 and XHBHZF2 are comma lists, and the model id must contain at least one
                // entry of each non-empty list. XHBBHZF is a list it must contain none of. A row
                // failing any test is skipped, and the next YZID is tried.
                if (!string.IsNullOrEmpty(xhzf1) && !ContainsAny(sXLXHID, xhzf1.Split(',')))
                {
                    continue; // 检查当前型号版本是否满足条件
                }
                if (!string.IsNullOrEmpty(xhzf2) && !ContainsAny(sXLXHID, xhzf2.Split(',')))
                {
                    continue; // 检查当前型号版本是否满足条件
                }
                if (!string.IsNullOrEmpty(xhbzf) && ContainsAny(sXLXHID, xhbzf.Split(',')))
                {
                    continue; // 检查当前型号版本是否满足条件
                }
                // fBZZ starts at the row's YZZ, and fBZZ0 keeps that start so the code can tell
                // afterwards whether the first pass added anything.
                double fBZZ = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLXSBJDYZZI_YZZ"].ToString());
                double fBZZ0 = fBZZ;
                // The first pass adds ElementValue for every FeatureSpec whose ProcessCategoryCode
                // equals this GYFLBM and whose type-specific condition holds. Specs whose
                // ModelVersionNo list matches the model id are skipped. Several qualifying specs
                // all add up, for example YZZ 1.0 plus 0.1 and 0.05 gives 1.15.
                foreach (FeatureSpec bds in XLTZList)
                {
                    FeatureSpec Xltz = bds;
                    // 判断型号版本是否满足
                    if (!string.IsNullOrEmpty(Xltz.ModelVersionNo) && ContainsAny(sXLXHID, Xltz.ModelVersionNo.Split(',')))
                    {
                        continue; // 检查当前型号版本是否满足条件
                    }

                    if (Xltz.ProcessCategoryCode.Equals(sGYFLBM))
                    {
                        if (Xltz.FeatureType == "线缆特性")
                        {
                            // This is a substring test on XLTXID plus '-'. FeatureValue 'A-'
                            // matches XLTXID 'A' and also 'BA', and an empty FeatureValue matches
                            // every XLTXID.
                            if ((sXLTXID + "-").Contains(Xltz.FeatureValue)) fBZZ += Xltz.ElementValue;
                        }
                        else if (Xltz.FeatureType == "铠装外护")
                        {
                            if (Xltz.FeatureValue == sKZWH) fBZZ += Xltz.ElementValue;
                        }
                        else if (Xltz.FeatureType == "标准工序")
                        {
                            if (Xltz.FeatureValue == "3-50-03" && bKZD) fBZZ += Xltz.ElementValue;
                            if (Xltz.FeatureValue == "3-50-04" && bKZDCH) fBZZ += Xltz.ElementValue;
                        }
                        else if (Xltz.FeatureType == "报价材料")
                        {
                            if (Xltz.FeatureValue == "N-2" && bJHCL) fBZZ += Xltz.ElementValue;
                        }
                    }
                }
                // Specs with an empty ProcessCategoryCode are applied only when no GYFLBM-specific
                // spec changed the value. A specific spec that did add, but whose additions sum to
                // exactly zero, also lets this second pass run.
                if (fBZZ == fBZZ0)
                {
                    foreach (FeatureSpec bds in XLTZList)
                    {
                        FeatureSpec Xltz = bds;
                        // 判断型号版本是否满足
                        if (!string.IsNullOrEmpty(Xltz.ModelVersionNo) && ContainsAny(sXLXHID, Xltz.ModelVersionNo.Split(',')))
                        {
                            continue; // 检查当前型号版本是否满足条件
                        }
                        // This pass uses the same four FeatureType rules as the first pass, so a
                        // change to one pass must be made in both to keep them consistent.
                        if (Xltz.ProcessCategoryCode.Equals(""))
                        {
                            if (Xltz.FeatureType == "线缆特性")
                            {
                                if ((sXLTXID + "-").Contains(Xltz.FeatureValue)) fBZZ += Xltz.ElementValue;
                            }
                            else if (Xltz.FeatureType == "铠装外护")
                            {
                                if (Xltz.FeatureValue == sKZWH) fBZZ += Xltz.ElementValue;
                            }
                            else if (Xltz.FeatureType == "标准工序")
                            {
                                if (Xltz.FeatureValue == "3-50-03" && bKZD) fBZZ += Xltz.ElementValue;
                                if (Xltz.FeatureValue == "3-50-04" && bKZDCH) fBZZ += Xltz.ElementValue;
                            }
                            else if (Xltz.FeatureType == "报价材料")
                            {
                                if (Xltz.FeatureValue == "N-2" && bJHCL) fBZZ += Xltz.ElementValue;
                            }
                        }
                    }
                }
                // Returns inside the loop, so later factor rows are never read once one row passes
                // the model-id lists.
                return fBZZ;
            }
            // Reached when the factor query returns no rows, or when each row it returns is
            // skipped by its model-id lists.
            return 0;
            #endregion
        }

        /// <summary>
        /// Reads the UseXLXSBJXLGGTHB appSetting. The result is true only for 'Y' in any letter
        /// case, and false when the key is absent or holds any other value.
        /// </summary>
        public static bool IsSpecGroupSyncEnabled()
        {
            bool bResult = false;
            if (System.Configuration.ConfigurationManager.AppSettings["UseXLXSBJXLGGTHB"] != null)
            {
                bResult = System.Configuration.ConfigurationManager.AppSettings["UseXLXSBJXLGGTHB"].ToString().ToUpper() == "Y";
            }
            return bResult;
        }

        /// <summary>
        /// 更新型号规格替换表-基价查询
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="tSession"></param>
        /// <param name="sJGBID"></param>
        public static void SyncSpecGroupsFromJointGroups(TDatabase dberp, CMISproSession tSession, string sJGBID)
        {
            SqlBuilder tsql = new SqlBuilder(dberp);
            tsql.Clear();
            // Inserts each distinct non-blank XLGGID found in the XLXSJGBMX rows of sJGBID that
            // XLXSBJXLGGTHB does not yet hold. Each insert records maintainer name, maintainer id
            // and the current time. Existing rows are not changed, so repeated calls add nothing
            // new, and a null session stores empty strings.
            tsql.Add("merge into XLXSBJXLGGTHB tag");
            tsql.Add("using(");
            tsql.Add("select distinct XLXSJGBMX_XLGGID as XLGGID from XLXSJGBMX");
            tsql.Add("where XLXSJGBMX_JGBID=:pJGBID and isnull(XLXSJGBMX_XLGGID, ' ') <> ' '");
            tsql.Add(") sor");
            tsql.Add("on(sor.XLGGID = tag.XLXSBJXLGGTHB_XLGGID)");
            tsql.Add("when not matched then");
            tsql.Add("insert(XLXSBJXLGGTHB_XLGGID,XLXSBJXLGGTHB_WHR,XLXSBJXLGGTHB_WHRID,XLXSBJXLGGTHB_WHSJ)");
            tsql.Add("values(sor.XLGGID,:XLXSBJXLGGTHB_WHR,:XLXSBJXLGGTHB_WHRID,:XLXSBJXLGGTHB_WHSJ)");
            tsql.ParamByName("pJGBID").Value = sJGBID;
            tsql.ParamByName("XLXSBJXLGGTHB_WHR").Value = tSession != null ? tSession.UserName : "";
            tsql.ParamByName("XLXSBJXLGGTHB_WHRID").Value = tSession != null ? tSession.UserId : "";
            tsql.ParamByName("XLXSBJXLGGTHB_WHSJ").Value = DateTime.Now;
            dberp.ExecSQL(tsql);
            tsql.Clear();
            // Fills both derived columns for every row whose XLGGIDCH is still blank, including
            // rows just inserted. XLGGIDCH turns each '*' into '×', and XLGGIDXH turns each '×'
            // into '*', so '3*2.5' gives '3×2.5' and '3*2.5'. This step covers the whole table,
            // not only this JGBID.
            tsql.Add("update XLXSBJXLGGTHB");
            tsql.Add("set XLXSBJXLGGTHB_XLGGIDCH = replace(XLXSBJXLGGTHB_XLGGID, '*', '×'),");
            tsql.Add("    XLXSBJXLGGTHB_XLGGIDXH = replace(XLXSBJXLGGTHB_XLGGID, '×', '*')");
            tsql.Add("where isnull(XLXSBJXLGGTHB_XLGGIDCH, ' ') = ' '");
            dberp.ExecSQL(tsql);
        }
        /// <summary>
        /// 更新型号规格替换表-报价单
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="tSession"></param>
        /// <param name="sBJDID"></param>
        public static void SyncSpecGroupsFromQuoteDetails(TDatabase dberp, CMISproSession tSession, string sBJDID)
        {
            // Runs the full sync with no XH list and minimum 0, so every detail row of the quote
            // is a source.
            SyncSpecGroupsFromQuoteDetails(dberp, tSession, sBJDID, "", 0);
        }
        /// <summary>
        /// 更新型号规格替换表-报价单
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="tSession"></param>
        /// <param name="sBJDID"></param>
        public static void SyncSpecGroupsFromQuoteDetails(TDatabase dberp, CMISproSession tSession, string sBJDID, string sBJDXHList, int minBJDXH)
        {
            SqlBuilder tsql = new SqlBuilder(dberp);
            tsql.Clear();
            tsql.Add("merge into XLXSBJXLGGTHB tag");
            tsql.Add("using(");
            tsql.Add("select distinct XLXSBJDMX_XLGGID as XLGGID from XLXSBJDMX");
            tsql.Add("where XLXSBJDMX_BJDID=:pBJDID and isnull(XLXSBJDMX_XLGGID, ' ') <> ' '");
            // The XH filters combine: a non-empty list keeps only its XH values, and a non-zero
            // minBJDXH also requires XH at or above it. With an empty list and minimum 5, rows
            // with XH 5, 6 and above are sources.
            if (!sBJDXHList.Equals(""))
            {
                tsql.Add("  and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
            }
            // Zero switches the minimum off, so a floor of 0 can't be asked for, while negative
            // values are still applied as a bound.
            if (minBJDXH != 0)
            {
                tsql.Add("and  XLXSBJDMX_XH >= :minBJDXH");
                tsql.ParamByName("minBJDXH").Value = minBJDXH;
            }
            tsql.Add(") sor");
            tsql.Add("on(sor.XLGGID = tag.XLXSBJXLGGTHB_XLGGID)");
            tsql.Add("when not matched then");
            tsql.Add("insert(XLXSBJXLGGTHB_XLGGID,XLXSBJXLGGTHB_WHR,XLXSBJXLGGTHB_WHRID,XLXSBJXLGGTHB_WHSJ)");
            tsql.Add("values(sor.XLGGID,:XLXSBJXLGGTHB_WHR,:XLXSBJXLGGTHB_WHRID,:XLXSBJXLGGTHB_WHSJ)");
            tsql.ParamByName("pBJDID").Value = sBJDID;
            tsql.ParamByName("XLXSBJXLGGTHB_WHR").Value = tSession != null ? tSession.UserName : "";
            tsql.ParamByName("XLXSBJXLGGTHB_WHRID").Value = tSession != null ? tSession.UserId : "";
            tsql.ParamByName("XLXSBJXLGGTHB_WHSJ").Value = DateTime.Now;
            dberp.ExecSQL(tsql);
            tsql.Clear();
            // This is the same derived-column fill as the JGBID variant, and it also covers blank
            // rows from other quotes.
            tsql.Add("update XLXSBJXLGGTHB");
            tsql.Add("set XLXSBJXLGGTHB_XLGGIDCH = replace(XLXSBJXLGGTHB_XLGGID, '*', '×'),");
            tsql.Add("    XLXSBJXLGGTHB_XLGGIDXH = replace(XLXSBJXLGGTHB_XLGGID, '×', '*')");
            tsql.Add("where isnull(XLXSBJXLGGTHB_XLGGIDCH, ' ') = ' '");
            dberp.ExecSQL(tsql);
        }

        /// <summary>
        /// 获取报价单含税标志
        /// </summary>
        /// <param name="sBJDID"></param>
        /// <returns></returns>
        public static bool IsQuoteRecalcFlagged(string sBJDID)
        {
            // An empty id returns true without querying the database, and a null id throws at
            // Equals.
            if (sBJDID.Equals(""))
            {
                return true;
            }
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder tsql = new SqlBuilder(dberp);
            tsql.Clear();
            tsql.Add("select XLXSBJD_JZBJHS from XLXSBJD where XLXSBJD_BJDID = :pBJDID");
            tsql.ParamByName("pBJDID").Value = sBJDID.Trim();
            DataSet dsTmp = dberp.OpenDataSet(tsql);
            if (dsTmp.Tables[0].Rows.Count > 0)
            {
                // True only when XLXSBJD_JZBJHS trims to exactly 'Y', compared case-sensitively. A
                // missing quote row gives false, unlike the empty-id case above.
                return dsTmp.Tables[0].Rows[0]["XLXSBJD_JZBJHS"].ToString().Trim().Equals("Y");
            }
            return false;
        }
        /// <summary>
        /// 拆分报价材料
        /// </summary>
        /// <param name="sBJFLID"></param>
        /// <param name="bWGCP"></param>
        /// <param name="bWGCPBZChanged"></param>
        /// <param name="sBJDJLDW"></param>
        /// <param name="sBJU003"></param>
        /// <param name="sXLXHID"></param>
        /// <param name="sXLGGID"></param>
        /// <param name="sXLBZID"></param>
        /// <param name="sDYDJID"></param>
        /// <returns></returns>
        public static Dictionary<string, double> GetBJDYZZ0(string sBJFLID, bool bWGCP, bool bWGCPBZChanged, string sBJDJLDW, string sBJU003, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID)
        {
            // Forwards every argument unchanged and adds an empty string as the trailing argument
            // of the ten-parameter overload.
            return GetBJDYZZ0(sBJFLID, bWGCP, bWGCPBZChanged, sBJDJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID, "");
        }
        /// <summary>
        /// 规则库替换-绝缘保
        /// </summary>
        /// <param name="sBJFLID">工序</param>
        /// <param name="sPJLX">拼接类型</param>
        /// <param name="sBJDJLDW">报价单位</param>
        /// <param name="sBJU003">取值</param>
        /// <param name="sXLXHID">型号ID</param>
        /// <param name="sXLGGID">规格</param>
        /// <param name="sXLBZID">标准</param>
        /// <param name="sDYDJID">绝缘等级ID</param>
        /// <returns></returns>
        public static Dictionary<string, double> GetBJDYZZ1(string sBJFLID, string sPJLX, string sBJDJLDW, string sBJU003, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID)
        {
            // Like the wrapper above, it forwards in declared order with an empty trailing string.
            return GetBJDYZZ1(sBJFLID, sPJLX, sBJDJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID, "");
        }
        /// <summary>
        /// 规则库替换-绝缘保
        /// </summary>
        public static Dictionary<string, double> GetBJDYZZ2(string sBJFLID, string sDYDJID, double fBJSL, string sXLXHID, string sBJDJLDW, string sBJU003, string sXLGGID, string sXLBZID)
        {
            // Arguments pass in the order they are declared here, which differs between these
            // wrappers. Because most are strings, a swap between two of them would still compile.
            return GetBJDYZZ2(sBJFLID, sDYDJID,fBJSL, sXLXHID, sBJDJLDW, sBJU003, sXLGGID, sXLBZID,"");
        }
        /// <summary>
        /// 规则库替换-绝缘保
        /// </summary>
        public static Dictionary<string, double> GetBJDYZZ3(string sBJFLID, double fBJSL, string sXLXHID, string sXLGGID, string sXLBZID,string sDYDJID, string sBJDJLDW, string sBJU003)
        {
            return GetBJDYZZ3(sBJFLID, fBJSL, sXLXHID, sXLGGID, sXLBZID, sDYDJID, sBJDJLDW, sBJU003, "");
        }
        /// <summary>
        /// 绝缘保工序E-挤塑
        /// </summary>
        public static Dictionary<string, double> GetBJDYZZE(string sBJFLID, string sXLXHID, string sDYDJID, double fZXJM, double fBJSL, string sBJDJLDW, string sBJU003, string sXLGGID, string sXLBZID)
        {
            return GetBJDYZZE(sBJFLID, sXLXHID, sDYDJID, fZXJM, fBJSL,sBJDJLDW, sBJU003, sXLGGID, sXLBZID, "");
        }

        /// <summary>
        /// 绝缘保工序G-塑料管焊接
        /// </summary>
        public static Dictionary<string, double> GetBJDYZZG(string sBJFLID, string sXLXHID, string sDYDJID, string sXXJGID, double fZXJM, double fBJSL, string sBJDJLDW, string sBJU003)
        {
            return GetBJDYZZG(sBJFLID, sXLXHID, sDYDJID, sXXJGID, fZXJM, fBJSL, sBJDJLDW, sBJU003, "");
        }
        /// <summary>
        /// 绝缘保工序F-橡胶挤压
        /// </summary>
        public static Dictionary<string, double> GetQuoteCoefficientsByPlant(string sBJFLID, string sDYDJID,string sXXJGID,double fBJSL,string sBJDJLDW,string sBJU003)
        {
            // Passes a single space, not an empty string, as sXLXHID, and forwards to the
            // seven-parameter overload.
            return GetQuoteCoefficientsByPlant(sBJFLID, " ", sDYDJID, sXXJGID, fBJSL, sBJDJLDW, sBJU003);
        }
        public static Dictionary<string, double> GetQuoteCoefficientsByPlant(string sBJFLID, string sXLXHID, string sDYDJID, string sXXJGID, double fBJSL, string sBJDJLDW, string sBJU003)
        {
            // Delegates to GetQuoteTypeFValues, a method of another name, with an empty trailing
            // string.
            return GetQuoteTypeFValues(sBJFLID, sXLXHID, sDYDJID, sXXJGID, fBJSL, sBJDJLDW, sBJU003, "");
        }
        /// <summary>
        /// 绝缘保 工序H挤压硅橡胶
        /// </summary>
        public static Dictionary<string, double> GetBJDYZZH(string sBJFLID, string sXLXHID, string sDYDJID,string sXLYSID,double fZXJM, double fBJSL,  string sBJDJLDW, string sBJU003)
        {
            return GetBJDYZZH(sBJFLID, sXLXHID, sDYDJID, sXLYSID, fZXJM, fBJSL, sBJDJLDW, sBJU003, "");
        }
        /// <summary>
        /// 绝缘保 规则替换-内衬挤出-工序D内衬挤出
        /// </summary>
        public static Dictionary<string, double> GetBJDYZZ4(string sBJFLID, string sXLXHID, string sBJDJLDW, string sBJU003, string sXLGGID, string sXLBZID,string sDYDJID)
        {
            return GetBJDYZZ4(sBJFLID, sXLXHID, sBJDJLDW, sBJU003, sXLGGID, sXLBZID, sDYDJID, "");
        }
        /// <summary>
        /// 绝缘保 规则替换-绝缘类型判断-工序D颜色喷印
        /// </summary>
        public static Dictionary<string, double> GetBJDYZZ5(string sBJFLID, string sXSQYID,string sXLXHID, string sXLBZID,string sDYDJID, double fZXJM, string sBJDJLDW, string sBJU003, string sXLGGID)
        {
            return GetBJDYZZ5(sBJFLID, sXSQYID, sXLXHID, sXLBZID, sDYDJID, fZXJM, sBJDJLDW, sBJU003, sXLGGID, "");
        }
        /// <summary>
        /// 绝缘保 规则替换-分捆-工序D分捆
        /// </summary>
        public static Dictionary<string, double> GetBJDYZZ6(string sBJFLID, double fBJSL, string sBJDJLDW, string sBJU003)
        {
            return GetBJDYZZ6(sBJFLID, fBJSL, sBJDJLDW, sBJU003, "");
        }
        /// <summary>
        /// 绝缘保 规则替换-工序D-编织
        /// 绝缘保 规则替换-工序E-编织钢丝铠装
        /// </summary>
        public static Dictionary<string, double> GetBJDYZZ7(string sBJFLID, string sXLXHID, string sDYDJID, string sXXJGID,double fZXJM, string sBJDJLDW, string sBJU003, string sXLGGID, string sXLBZID)
        {
            return GetBJDYZZ7(sBJFLID, sXLXHID, sDYDJID, sXXJGID, fZXJM, sBJDJLDW, sBJU003, sXLGGID, sXLBZID, "");
        }
        /// <summary>
        /// 绝缘保 规则替换-金属缆成圆-工序B/S镀锡软铜绞
        /// </summary>
        public static Dictionary<string, double> GetBJDYZZ8(string sBJFLID, string sFKQXNR, string sBJDJLDW, string sBJU003,string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID)
        {
            return GetBJDYZZ8(sBJFLID, sFKQXNR, sBJDJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID, "");
        }
        /// <summary>
        /// 绝缘保 规则替换-合丝-工序A合丝
        /// </summary>
        public static Dictionary<string, double> GetBJDYZZ9(string sBJFLID, string sXLXHID, string sDYDJID,string sBJDJLDW, string sBJU003, string sXLGGID, string sXLBZID)
        {
            return GetBJDYZZ9(sBJFLID, sXLXHID, sDYDJID, sBJDJLDW, sBJU003, sXLGGID, sXLBZID,"");
        }
        /// <summary>
        /// 绝缘保 规则替换-非变直径-工序I非变计算
        /// </summary>
        public static Dictionary<string, double> GetBJDYZZA(string sBJFLID, string sXLXHID,string sXLGGID,string sXLBZID, string sDYDJID, string sBJDJLDW, string sBJU003)
        {
            return GetBJDYZZA(sBJFLID, sXLXHID, sXLGGID, sXLBZID, sDYDJID, sBJDJLDW, sBJU003, "");
        }
        /// <summary>
        /// 绝缘保 规则替换-带轴-工序J
        /// </summary>
        public static Dictionary<string, double> GetQuoteCoefficientsByWarehouse(string sBJFLID,string sSYDWID, string sBJDJLDW, string sBJU003,string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID)
        {
            // Delegates to GetBudgetAmountsTypeB with the arguments in the same order and an empty
            // trailing string.
            return GetBudgetAmountsTypeB(sBJFLID, sSYDWID, sBJDJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID, "");
        }
        /// <summary>
        /// 绝缘保规则替换-线芯异色捆-工序D
        /// </summary>
        public static Dictionary<string, double> GetBJDYZZD(string sBJFLID, string sXLYSID, string sBJDJLDW, string sBJU003,string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID)
        {
            // Forwards in declared order and adds an empty string as the final argument of the
            // longer GetBJDYZZD overload.
            return GetBJDYZZD(sBJFLID, sXLYSID, sBJDJLDW, sBJU003,sXLXHID, sXLGGID, sXLBZID,sDYDJID, "");
        }
    }
}
