/*
 * Maintains submit flags and builds document numbers for sales quotes. It also offers lookups that
 * quote entry uses for pricing, labels, cable structure and button sizing. UpdateTJBZ resolves a
 * quote to its group root through GetYBJDID, loads every quote in that group and rewrites
 * XLXSBJD_TJBZ according to the view action. The GetBJDID overloads read a rule list from
 * GetBMYSLIST, collect the parts it names into a dictionary and hand it to CMISproDataBase.NewDH,
 * optionally appending a three-digit code from getTJTZM. The price helpers select the JGF price
 * table whose validity range covers the quote date, then query its detail rows through the spec
 * mapping table; most helpers open their own DBERP database through TContextDatabases and keep no
 * state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using System.Data;
using BraraRia.N_WORKFLOW;
using BraraRia.N_CONTROL;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// 销售报价单-通用
    /// </summary>
    public partial class XLBJDUtils
    {
        /// <summary>
        /// 修改XLXSBJD表TJBZ（提交状态）
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="sBJDID"></param>
        public static void UpdateTJBZ(TDatabase dberp, SqlBuilder SQL, string sBJDID, string sViewState)
        {
            // Group root: for a quote whose status is Z this is the ID held in XLXSBJD_YBJDIDS,
            // otherwise sBJDID itself; GetYBJDID opens its own DBERP database rather than using
            // dberp.
            string sYBJDID = GetYBJDID(sBJDID);

            // The caller's SqlBuilder is reused for every statement here, so it is cleared before
            // each new query or update and any text it held on entry is discarded.
            SQL.Clear();
            SQL.Add(" select XLXSBJD_BJDID,XLXSBJD_ZT,ISNULL(XLXSBJD_TJBZ,'N') as TJBZ,");
            // FKBZ is Y when a BJD row exists with the same ID as the quote, N otherwise.
            SQL.Add(" case when isnull(BJD_BJDID, ' ')<>' ' then 'Y' else 'N' end as FKBZ ");
            SQL.Add(" from XLXSBJD ");
            SQL.Add(" left join BJD on BJD_BJDID=XLXSBJD_BJDID ");
            // Loads the root quote, every quote whose XLXSBJD_YBJDIDS points at the root, and the
            // current quote, sorted by ID so that the last row holds the highest ID in the group.
            SQL.Add(" where XLXSBJD_BJDID = :pYBJDID or XLXSBJD_YBJDIDS = :pYBJDID or XLXSBJD_BJDID =:pBJDID order by XLXSBJD_BJDID ");
            SQL.ParamByName("pYBJDID").Value = sYBJDID;
            SQL.ParamByName("pBJDID").Value = sBJDID;
            DataSet dsBJD = dberp.OpenDataSet(SQL);

            // With no matching rows nothing is updated, whatever the view state.
            if (dsBJD.Tables[0].Rows.Count > 0)
            {
                // Any view state other than Insert, Delete or DoBJFK leaves all flags unchanged.
                if (sViewState.Equals("Insert") || sViewState.Equals("Delete"))
                {
                    // fkbz becomes true if any row in the group, the current quote and its
                    // predecessor included, has a BJD match.
                    bool fkbz = false;
                    for (int i = 0; i < dsBJD.Tables[0].Rows.Count; i++)
                    {
                        if (dsBJD.Tables[0].Rows[i]["FKBZ"].ToString().Trim().Equals("Y"))
                            fkbz = true;
                    }

                    // Insert and Delete only change flags when the current quote is the last row
                    // of the sorted group and at least one row sits before it; otherwise the
                    // method returns without writing.
                    int iSLRow = dsBJD.Tables[0].Rows.Count - 1;
                    string sSLBJDID = dsBJD.Tables[0].Rows[iSLRow]["XLXSBJD_BJDID"].ToString().Trim();
                    // The row ID is trimmed before comparison; sBJDID itself is compared as passed
                    // in.
                    if (sSLBJDID.Equals(sBJDID))
                    {
                        if (iSLRow != 0)
                        {
                            // The row just before the current quote is its immediate predecessor
                            // by ID; only that one row is touched, not the rest of the group.
                            int iSSLRow = iSLRow - 1;
                            string sSSLBJDID = dsBJD.Tables[0].Rows[iSSLRow]["XLXSBJD_BJDID"].ToString().Trim();
                            string sSSLFKBZ = dsBJD.Tables[0].Rows[iSSLRow]["FKBZ"].ToString().Trim();
                            if (sViewState.Equals("Insert"))
                            {
                                // Insert with a predecessor lacking a BJD match clears that
                                // predecessor's flag; if the group has any BJD match the current
                                // quote's own flag is cleared as well. Example: rows A (no match)
                                // and B (current) with no matches anywhere: A gets TJBZ N and B is
                                // left as it is.
                                if (sSSLFKBZ.Equals("N"))
                                {
                                    SQL.Clear();
                                    SQL.Add(" update XLXSBJD set ");
                                    SQL.Add(" XLXSBJD_TJBZ = 'N' ");
                                    SQL.Add(" where XLXSBJD_BJDID = :pBJDID ");
                                    SQL.ParamByName("pBJDID").Value = sSSLBJDID;
                                    dberp.ExecSQL(SQL);
                                }
                                if (fkbz)
                                {
                                    SQL.Clear();
                                    SQL.Add(" update XLXSBJD set ");
                                    SQL.Add(" XLXSBJD_TJBZ = 'N' ");
                                    SQL.Add(" where XLXSBJD_BJDID = :pBJDID ");
                                    SQL.ParamByName("pBJDID").Value = sBJDID;
                                    dberp.ExecSQL(SQL);
                                }
                            }
                            else if (sViewState.Equals("Delete"))
                            {
                                    // Delete with no BJD match anywhere in the group sets the
                                    // predecessor's flag to Y; with any match present no row is
                                    // changed.
                                    if (!fkbz)
                                    {
                                        SQL.Clear();
                                        SQL.Add(" update XLXSBJD set ");
                                        SQL.Add(" XLXSBJD_TJBZ = 'Y' ");
                                        SQL.Add(" where XLXSBJD_BJDID = :pBJDID ");
                                        SQL.ParamByName("pBJDID").Value = sSSLBJDID;
                                        dberp.ExecSQL(SQL);
                                    }
                            }
                        }
                    }

                }
                else if (sViewState.Equals("DoBJFK"))
                {
                    // DoBJFK marks the current quote Y unconditionally, then clears the flag on
                    // other group members.
                    SQL.Clear();
                    SQL.Add(" update XLXSBJD set ");
                    SQL.Add(" XLXSBJD_TJBZ = 'Y' ");
                    SQL.Add(" where XLXSBJD_BJDID = :pBJDID ");
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    dberp.ExecSQL(SQL);

                    for (int i = 0; i < dsBJD.Tables[0].Rows.Count; i++)
                    {
                        // Only other quotes without a BJD match are reset; quotes with a match
                        // keep their flag, and the extra TJBZ = 'Y' condition makes the update
                        // change nothing for rows already N. Example: group A (match), B (no
                        // match, Y), C (current) leaves A unchanged, B becomes N and C becomes Y.
                        if (!dsBJD.Tables[0].Rows[i]["XLXSBJD_BJDID"].ToString().Trim().Equals(sBJDID)
                            && dsBJD.Tables[0].Rows[i]["FKBZ"].ToString().Trim().Equals("N"))
                        {
                            SQL.Clear();
                            SQL.Add(" update XLXSBJD set ");
                            SQL.Add(" XLXSBJD_TJBZ = 'N' ");
                            SQL.Add(" where XLXSBJD_BJDID = :pBJDID ");
                            SQL.Add("   and XLXSBJD_TJBZ = 'Y'");
                            SQL.ParamByName("pBJDID").Value = dsBJD.Tables[0].Rows[i]["XLXSBJD_BJDID"].ToString().Trim();
                            dberp.ExecSQL(SQL);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取报价单应报价单号
        /// </summary>
        /// <param name="sBJDID"></param>
        /// <returns></returns>
        public static string GetYBJDID(string sBJDID)
        {
            // Defaults to the input ID, which is returned when the quote is not found or its
            // status is not Z.
            string sYbjdid = sBJDID;

            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);

            SQL.Clear();
            // Only the first returned row is read; XLXSBJD_BJDID is used as a single-row key here.
            SQL.Add(" select XLXSBJD_ZT,XLXSBJD_YBJDIDS from XLXSBJD where XLXSBJD_BJDID = :pBJDID ");
            SQL.ParamByName("pBJDID").Value = sBJDID;
            DataSet sYbjd = dberp.OpenDataSet(SQL);

            if (sYbjd.Tables[0].Rows.Count > 0)
            {
                //比价状态
                if (sYbjd.Tables[0].Rows[0]["XLXSBJD_ZT"].ToString().Trim().Equals("Z"))
                {
                    // Status Z returns whatever XLXSBJD_YBJDIDS holds, trimmed, so the result can
                    // be empty when that column is empty.
                    sYbjdid = sYbjd.Tables[0].Rows[0]["XLXSBJD_YBJDIDS"].ToString().Trim();
                }
            }

            return sYbjdid;
        }

        /// <summary>
        /// 生成报价单号（地域21+报价分类TZM3+省区5+业务员工号5+流水7位）
        /// </summary>
        /// <param name="sXZQHID"></param>
        /// <param name="sBJFLID"></param>
        /// <param name="sSYDWID"></param>
        /// <param name="sBJDID"></param>
        /// <returns></returns>
        public static void GetBJDID(string sXZQHID, string sBJFLID, string sSYDWID, ref string sBJDID, ref string sError)
        {
            // Calls the overload below with a fixed iPZMDID of 100860000, so the number rule comes
            // from that configuration.
            GetBJDID(sXZQHID, sBJFLID, sSYDWID, 100860000, ref sBJDID, ref sError);
        }

        public static void GetBJDID(string sXZQHID, string sBJFLID, string sSYDWID, int iPZMDID, double dTJ, ref string sBJDID, ref string sError)
        {
            // Builds the base number first through the overload below, which may set sError and
            // leave sBJDID as it was passed in.
            GetBJDID(sXZQHID, sBJFLID, sSYDWID, iPZMDID, ref sBJDID, ref sError);
            string sBMYSJH = GetBMYSLIST(iPZMDID);
            // A rule list containing TJ appends three digits derived from dTJ. Example: dTJ 2.5
            // becomes 25 after the scaling below, getTJTZM gives "025", and a 17-character base
            // number becomes exactly 20 characters; anything beyond 20 characters is cut off, so
            // the end of the suffix is lost when the base is longer than 17.
            if (sBMYSJH.Contains("TJ"))
            {
                // Rounds to one decimal with NumberUtils.RoundX and multiplies by ten, turning one
                // decimal place into an integer value.
                dTJ = NumberUtils.RoundX(dTJ, 1) * 10;
                sBJDID = sBJDID + getTJTZM(dTJ);
                if (sBJDID.Length > 20) sBJDID = sBJDID.Substring(0, 20);
            }
        }

        public static string getTJTZM(double dTJ)
        {
            // After truncating to int, the value is split into hundreds, tens and ones. Example:
            // 123 gives 1, 2, 3 and "123"; 45 gives "045". For 1000 or more the hundreds part has
            // several digits, so 1234 yields "12" + "3" + "4" = "1234".
            if (dTJ == 0)
                return "000";
            else
            {
                int iTmp = (int)dTJ;
                int i100Wei = 0;
                string sResult = "0";
                i100Wei = iTmp / 100;
                sResult = i100Wei.ToString().Trim();
                iTmp = iTmp - 100 * i100Wei;
                int i10Wei = 0;
                string sResult2 = "0";
                i10Wei = iTmp / 10;
                sResult2 = i10Wei.ToString().Trim();
                iTmp = iTmp - 10 * i10Wei;
                int i1Wei = 0;
                string sResult3 = "0";
                i1Wei = iTmp / 1;
                sResult3 = i1Wei.ToString().Trim();
                return sResult + sResult2 + sResult3;
            }
        }

        /// <summary>
        /// 生成报价单号（地域21+报价分类TZM3+省区5+业务员工号5+流水7位）
        /// </summary>
        /// <param name="sXZQHID"></param>
        /// <param name="sBJFLID"></param>
        /// <param name="sSYDWID"></param>
        /// <param name="sBJDID"></param>
        /// <returns></returns>
        public static void GetBJDID(string sXZQHID, string sBJFLID, string sSYDWID, int iPZMDID, ref string sBJDID, ref string sError)
        {
            // Collects the number parts named by the rule list; keys XMD, BJFL and SYDW are only
            // added when the matching token appears in the list.
            string sXMD = "";
            Dictionary<string, string> d = new Dictionary<string, string>();
            d.Clear();
            // The rule list is a string tested with Contains, so each token is matched as a
            // substring of it.
            string sBMYSJH = GetBMYSLIST(iPZMDID);
            if (sBMYSJH.Contains("XZQHID"))
            {
                string sPROVINCE = string.Empty;
                string sCITY = string.Empty;
                TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder SQL = new SqlBuilder(dberp);
                SQL.Clear();
                // Joins the region to its parent row via XZQH_FID, so PROJC is the parent's short
                // name and CITYJC the region's own.
                SQL.Add("select a.XZQH_XZQHID,a.XZQH_FID,a.XZQH_PROVINCE,a.XZQH_CITY,a.XZQH_SSJC as CITYJC,b.XZQH_SSJC as PROJC from XZQH a ");
                SQL.Add("   left join XZQH b on b.XZQH_XZQHID = a.XZQH_FID ");
                SQL.Add("   where a.XZQH_XZQHID = :pXZQHID ");
                // Code 86 is excluded, so passing it behaves like an unknown region and fails the
                // check below.
                SQL.Add("    and a.XZQH_XZQHID <> '86' ");
                SQL.ParamByName("pXZQHID").Value = sXZQHID;
                DataSet dsXZQH = dberp.OpenDataSet(SQL);
                if (dsXZQH.Tables[0].Rows.Count > 0)
                {
                    // XMD is the parent short name followed by the region short name; a missing
                    // parent contributes an empty string.
                    sXMD = dsXZQH.Tables[0].Rows[0]["PROJC"].ToString().Trim() + dsXZQH.Tables[0].Rows[0]["CITYJC"].ToString().Trim();
                    sPROVINCE = dsXZQH.Tables[0].Rows[0]["XZQH_PROVINCE"].ToString().Trim();
                    sCITY = dsXZQH.Tables[0].Rows[0]["XZQH_CITY"].ToString().Trim();
                }
                // Province and city must both be filled; otherwise sError is set and the method
                // returns before NewDH, leaving sBJDID as passed in. The two checks below return
                // early in the same way.
                if (sPROVINCE.Trim().Equals("") || sCITY.Trim().Equals(""))
                {
                    sError = "销售报价业务配置已经配置报价单号生成规则，项目所在地不允许为空！";
                    return;
                }
                d.Add("XMD", sXMD);
            }

            if (sBMYSJH.Contains("BJFLTZM"))
            {
                // An unknown category, or one whose code is empty, gives "" and stops number
                // generation.
                string sBJFL = getBJFLTZM(sBJFLID);
                if (sBJFL.Equals(""))
                {
                    sError = "销售报价业务配置已经配置报价单号生成规则，报价分类特征码不允许为空！";
                    return;
                }
                d.Add("BJFL", sBJFL);
            }

            if (sBMYSJH.Contains("SYDWID"))
            {
                // Only an exact empty string is rejected; the value is used as given, without
                // trimming.
                if (sSYDWID.Equals(""))
                {
                    sError = "销售报价业务配置已经配置报价单号生成规则，销售单位不允许为空！";
                    return;
                }
                d.Add("SYDW", sSYDWID);
            }

            // NewDH receives the field name, today's date without time and the collected parts; an
            // empty dictionary is passed when the rule names none of the tokens.
            sBJDID = CMISproDataBase.NewDH("XLXSBJD_BJDID", DateTime.Now.Date, d);
        }

        /// <summary>
        /// 获取报价分类特征码
        /// </summary>
        /// <param name="sBJFLID"></param>
        /// <returns></returns>
        public static string getBJFLTZM(string sBJFLID)
        {
            // Returns "" when the category has no row; a null ID is queried as "".
            string sResult = string.Empty;
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Add("select XLXSBJFL_BJFLTZM  from XLXSBJFL where XLXSBJFL_BJFLID = :pBJFLID");
            SQL.ParamByName("pBJFLID").Value = sBJFLID ?? "";
            DataSet dsBJFL = dberp.OpenDataSet(SQL);
            if (dsBJFL.Tables[0].Rows.Count > 0)
            {
                sResult = dsBJFL.Tables[0].Rows[0][0].ToString().Trim();
            }
            return sResult;
        }

        /// <summary>
        /// CP-型号+规格-防爆等级
        /// </summary>
        /// <param name="sXLXHID"></param>
        /// <param name="sXLGGID"></param>
        /// <param name="sDYDJID"></param>
        /// <returns></returns>
        public static string GroupBJCPXX(string sXLXHID, string sXLGGID, string sDYDJID)
        {
            // The result stays empty unless both model and spec are non-empty after trimming.
            // Examples with model A and spec B: grade "" gives "A B", grade C gives "A-C B", and
            // grade "--" gives "A B" again.
            string sResult = "";
            sXLXHID = sXLXHID.Trim();
            sXLGGID = sXLGGID.Trim();
            sDYDJID = sDYDJID.Trim();

            if (sDYDJID.Equals(""))
            {
                if (!sXLXHID.Equals("") && !sXLGGID.Equals(""))
                {
                    sResult = sXLXHID + " " + sXLGGID;
                }
            }
            else
            {
                if (!sXLXHID.Equals("") && !sXLGGID.Equals(""))
                {
                    if (!sDYDJID.Equals("--"))
                    {
                        sResult = sXLXHID + "-" + sDYDJID + " " + sXLGGID;
                    }
                    else
                    {
                        sResult = sXLXHID + " " + sXLGGID;
                    }
                }
            }

            return sResult;
        }
        /// <summary>
        /// 判断系列型号规格是否存在价格表明细（现数据库只存在子系列下价格表明细）
        /// </summary>
        /// <returns></returns>
        public static bool IsJGFJGBMX(string sBJRQ, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID)
        {
            // Price table lookup shared with GetJGBJJ_JGF and GetJGFID: a JGF table whose start
            // date is not after sBJRQ and whose end date is null or not before it; if several
            // qualify, the first returned row is used.
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Clear();
            SQL.Add("select XLXSJGB_JGBID from XLXSJGB where XLXSJGB_MXBH='JGF' and XLXSJGB_YXQS<=:pBJRQ and (XLXSJGB_YXQZ is null or XLXSJGB_YXQZ>=:pBJRQ)");
            SQL.ParamByName("pBJRQ").Value = sBJRQ ?? "";
            DataSet dsJGBXX = dberp.OpenDataSet(SQL);
            // Without a valid price table no detail check is made and the answer is false.
            if (dsJGBXX.Tables[0].Rows.Count > 0)
            {
                string sJGBID = dsJGBXX.Tables[0].Rows[0]["XLXSJGB_JGBID"].ToString().Trim();
                SQL.Clear();
                // The spec is matched against XLXSBJXLGGTHB_XLGGIDCH through the mapping table
                // rather than against the detail row's own XLGGID.
                SQL.Add("select 1 from XLXSJGBMX left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSJGBMX_XLGGID where XLXSJGBMX_JGBID=:pJGBID and XLXSJGBMX_XLXHID = :pXLXHID and XLXSBJXLGGTHB_XLGGIDCH = :pXLGGID and XLXSJGBMX_XLBZID = :pXLBZID and XLXSJGBMX_DYDJID = :pDYDJID");
                SQL.ParamByName("pJGBID").Value = sJGBID;
                SQL.ParamByName("pXLXHID").Value = sXLXHID ?? "";
                // '*' in the input is replaced by '×' before matching the stored spec.
                SQL.ParamByName("pXLGGID").Value = sXLGGID.Replace('*', '×');
                SQL.ParamByName("pXLBZID").Value = sXLBZID ?? "";
                // An empty grade is sent as a single space, so it matches detail rows whose grade
                // is stored as a space.
                SQL.ParamByName("pDYDJID").Value = (sDYDJID.Equals("") ? " " : sDYDJID);
                if (dberp.OpenDataSet(SQL).Tables[0].Rows.Count > 0)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }
        /// <summary>
        ///是否存在价格表中
        /// </summary>
        /// <param name="sXLXHID"></param>
        /// <param name="sXLGGID"></param>
        /// <param name="sXLBZID"></param>
        /// <param name="sDYDJID"></param>
        /// <returns></returns>
        public static bool IsWGCP(string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID)
        {
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            // True only on an exact match of all four fields in XLWGCP; null arguments are sent as
            // "".
            SQL.Add("select 1 from XLWGCP where XLWGCP_XLXHID=:pXLXHID and XLWGCP_XLGGID=:pXLGGID and  XLWGCP_XLBZID =:pXLBZID and  XLWGCP_DYDJID=:pDYDJID ");
            SQL.ParamByName("pXLXHID").Value = sXLXHID ?? "";
            SQL.ParamByName("pXLGGID").Value = sXLGGID ?? "";
            SQL.ParamByName("pXLBZID").Value = sXLBZID ?? "";
            SQL.ParamByName("pDYDJID").Value = sDYDJID ?? "";
            if (dberp.OpenDataSet(SQL).Tables[0].Rows.Count > 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// 获取含税未税JJ、BJ,返回当前价格表JLDW
        /// </summary>
        /// <param name="sBJRQ"></param>
        /// <param name="sXLXHID"></param>
        /// <param name="sXLGGID"></param>
        /// <param name="sXLBZID"></param>
        /// <param name="sDYDJID"></param>
        /// <param name="bHSBZ"></param>
        /// <param name="dJGFJJ"></param>
        /// <param name="dJGFBJ"></param>
        /// <param name="sJGFJLDW"></param>

        public static void GetJGBJJ_JGF(string sBJRQ, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID, bool bHSBZ, string sBJU018, ref double dJGFJJ, ref double dJGFBJ, ref string sJGFJLDW)
        {
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Clear();
            // When no valid price table or no matching detail row exists, the ref outputs keep the
            // values the caller passed in.
            SQL.Add("select XLXSJGB_JGBID from XLXSJGB where XLXSJGB_MXBH='JGF' and XLXSJGB_YXQS<=:pBJRQ and (XLXSJGB_YXQZ is null or XLXSJGB_YXQZ>=:pBJRQ)");
            SQL.ParamByName("pBJRQ").Value = sBJRQ ?? "";
            DataSet dsJGBXX = dberp.OpenDataSet(SQL);
            if (dsJGBXX.Tables[0].Rows.Count > 0)
            {
                string sJGBID = dsJGBXX.Tables[0].Rows[0]["XLXSJGB_JGBID"].ToString().Trim();
                SQL.Clear();
                // Each detail row carries eight prices: tax-included (HS) and tax-excluded (WS)
                // versions of JJ and BJ, each also in an M variant, plus the unit JLDW.
                SQL.Add("select XLXSJGBMX_HSJJ,XLXSJGBMX_WSJJ,XLXSJGBMX_HSJJM,XLXSJGBMX_WSJJM,XLXSJGBMX_HSBJ,XLXSJGBMX_WSBJ,XLXSJGBMX_HSBJM,XLXSJGBMX_WSBJM,XLXSJGBMX_JLDW from XLXSJGBMX ");
                SQL.Add(" left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSJGBMX_XLGGID ");
                SQL.Add(" where XLXSJGBMX_JGBID = :pJGBID ");
                SQL.Add(" and XLXSJGBMX_XLXHID = :pXLXHID ");
                SQL.Add(" and XLXSBJXLGGTHB_XLGGIDCH = :pXLGGID ");
                SQL.Add(" and XLXSJGBMX_XLBZID = :pXLBZID ");
                SQL.Add(" and XLXSJGBMX_DYDJID = :pDYDJID ");
                SQL.ParamByName("pJGBID").Value = sJGBID;
                SQL.ParamByName("pXLXHID").Value = sXLXHID;
                // Spec and grade are normalised the same way as in IsJGFJGBMX: '*' becomes '×' and
                // an empty grade becomes a single space.
                SQL.ParamByName("pXLGGID").Value = sXLGGID.Replace('*', '×');
                SQL.ParamByName("pXLBZID").Value = sXLBZID;
                SQL.ParamByName("pDYDJID").Value = (sDYDJID.Equals("") ? " " : sDYDJID);
                dsJGBXX = dberp.OpenDataSet(SQL);
                if (dsJGBXX.Tables[0].Rows.Count > 0)
                {
                    double dJGFJJHS = CMISproConvert.StrToFloat(dsJGBXX.Tables[0].Rows[0]["XLXSJGBMX_HSJJ"].ToString().Trim());
                    double dJGFJJWS = CMISproConvert.StrToFloat(dsJGBXX.Tables[0].Rows[0]["XLXSJGBMX_WSJJ"].ToString().Trim());
                    double dJGFJJHSM = CMISproConvert.StrToFloat(dsJGBXX.Tables[0].Rows[0]["XLXSJGBMX_HSJJM"].ToString().Trim());
                    double dJGFJJWSM = CMISproConvert.StrToFloat(dsJGBXX.Tables[0].Rows[0]["XLXSJGBMX_WSJJM"].ToString().Trim());
                    double dJGFBJHS = CMISproConvert.StrToFloat(dsJGBXX.Tables[0].Rows[0]["XLXSJGBMX_HSBJ"].ToString().Trim());
                    double dJGFBJWS = CMISproConvert.StrToFloat(dsJGBXX.Tables[0].Rows[0]["XLXSJGBMX_WSBJ"].ToString().Trim());
                    double dJGFBJHSM = CMISproConvert.StrToFloat(dsJGBXX.Tables[0].Rows[0]["XLXSJGBMX_HSBJM"].ToString().Trim());
                    double dJGFBJWSM = CMISproConvert.StrToFloat(dsJGBXX.Tables[0].Rows[0]["XLXSJGBMX_WSBJM"].ToString().Trim());
                    sJGFJLDW = dsJGBXX.Tables[0].Rows[0]["XLXSJGBMX_JLDW"].ToString().Trim();

                    // The M columns are used only when sBJU018 is "Y" and the upper-cased unit is
                    // in MeterEquivalentUnits. Example: sBJU018 "Y", a listed unit and bHSBZ true
                    // give HSJJM and HSBJM; sBJU018 "N" gives HSJJ and HSBJ with the table's own
                    // unit.
                    if (sBJU018.Equals("Y") && MeterEquivalentUnits.Contains(sJGFJLDW.ToUpper()))
                    {
                        // bHSBZ true selects the tax-included prices, false the tax-excluded ones.
                        if (bHSBZ)
                        {
                            dJGFJJ = dJGFJJHSM;
                            dJGFBJ = dJGFBJHSM;
                        }
                        else
                        {
                            dJGFJJ = dJGFJJWSM;
                            dJGFBJ = dJGFBJWSM;
                        }
                        // The returned unit becomes M whenever the M price columns were chosen, in
                        // place of the table's own unit.
                        sJGFJLDW = "M";
                    }
                    else
                    {
                        if (bHSBZ)
                        {
                            dJGFJJ = dJGFJJHS;
                            dJGFBJ = dJGFBJHS;
                        }
                        else
                        {
                            dJGFJJ = dJGFJJWS;
                            dJGFBJ = dJGFBJWS;
                        }
                    }
                }
            }
        }

        public static string GetJGFID(string sBJRQ)
        {
            // Returns the ID of the JGF price table valid on sBJRQ, or "" when none is; the date
            // is passed as a string parameter and compared by the database.
            string sJGBID = "";
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Clear();
            SQL.Add("select XLXSJGB_JGBID from XLXSJGB where XLXSJGB_MXBH='JGF' and XLXSJGB_YXQS<=:pBJRQ and (XLXSJGB_YXQZ is null or XLXSJGB_YXQZ>=:pBJRQ)");
            SQL.ParamByName("pBJRQ").Value = sBJRQ ?? "";
            DataSet dsJGBXX = dberp.OpenDataSet(SQL);
            if (dsJGBXX.Tables[0].Rows.Count > 0)
            {
                sJGBID = dsJGBXX.Tables[0].Rows[0]["XLXSJGB_JGBID"].ToString().Trim();
            }
            return sJGBID;
        }

        public static int GetBtnLength(ref string sText, bool bDropDown)
        {
            // Width starts at 70 with a dropdown and 58 without; every branch below sets it again.
            int iBtn_Length = 0;
            if (bDropDown)
            {
                iBtn_Length = 70;//权宜之策
            }
            else
            {
                iBtn_Length = 58;
            }
            List<string> lSrc = new List<string>();
            // Byte length uses Encoding.Default, so the thresholds below depend on the process's
            // default encoding.
            byte[] bytes = Encoding.Default.GetBytes(sText);
            int iCJ = 0;
            // iCJ counts characters that are not CJK ideographs; each character is trimmed first,
            // so whitespace becomes "" and also counts as non-Chinese. lSrc keeps the trimmed
            // characters for rebuilding short text.
            for (int i = 0; i < sText.Length; i++)//计算非中文个数
            {
                string str = sText.ToCharArray()[i].ToString().Trim();
                lSrc.Add(str);
                bool bCJ = IsChinese(str);
                if (!bCJ)
                {
                    iCJ++;
                }
            }
            if (bDropDown)
            {
                // Text made only of ideographs and at most 4 bytes long gets width 58 and, when it
                // has two or more characters, is rewritten to its first two characters joined
                // directly; sText is a ref parameter, so the caller's text changes.
                if (iCJ == 0)
                {
                    if (bytes.Length <= 4)
                    {
                        iBtn_Length = 58;
                        if (lSrc.Count >= 2)
                        {
                            sText = lSrc[0] + lSrc[1];
                        }
                    }
                    else if (bytes.Length >= 6)
                    {
                        // Six bytes or more widen the button by 6 per byte beyond 6. Example: 10
                        // bytes gives (10-6)*6+70 = 94 here and 82 in the branch without a
                        // dropdown. Exactly 5 bytes, or 4 or fewer with non-Chinese characters
                        // present, keep the base width.
                        iBtn_Length = ((bytes.Length - 6) * 6) + 70;
                    }
                    else
                    {
                        iBtn_Length = 70;
                    }
                }
                else
                {
                    if (bytes.Length >= 6)
                    {
                        iBtn_Length = ((bytes.Length - 6) * 6) + 70;
                    }
                    else
                    {
                        iBtn_Length = 70;
                    }
                }
            }
            else
            {
                if (iCJ == 0)
                {
                    if (bytes.Length <= 4)
                    {
                        iBtn_Length = 58;
                        if (lSrc.Count >= 2)
                        {
                            // Without a dropdown the same short all-ideograph text is rewritten
                            // with a space between its first two characters, so characters X and Y
                            // become "X Y".
                            sText = lSrc[0] + " " + lSrc[1];
                        }
                    }
                    else if (bytes.Length >= 6)
                    {
                        iBtn_Length = ((bytes.Length - 6) * 6) + 58;
                    }
                    else
                    {
                        iBtn_Length = 58;
                    }
                }
                else
                {
                    if (bytes.Length >= 6)
                    {
                        iBtn_Length = ((bytes.Length - 6) * 6) + 58;
                    }
                    else
                    {
                        iBtn_Length = 58;
                    }
                }
            }
            return iBtn_Length;
        }

        /// <summary>
        /// 判断是否为中文
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsChinese(string str)
        {
            // The anchors make this true only for a string of exactly one character in
            // U+4E00–U+9FA5; empty and longer strings return false.
            System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex(@"^[\u4e00-\u9fa5]$");
            if (rx.IsMatch(str))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// 判断是否工号是销售员
        /// </summary>
        /// <param name="sGH"></param>
        /// <returns></returns>
        public static bool IsXSY(string sGH)
        {
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            // True when the job number exists in XSY and its stop flag is not Y; a null flag
            // counts as N.
            SQL.Add("select XSY_TXY from XSY where XSY_GH =:pGH and isnull(XSY_TYBZ,'N') <> 'Y' ");
            SQL.ParamByName("pGH").Value = sGH ?? "";
            return dberp.OpenDataSet(SQL).Tables[0].Rows.Count > 0;
        }

        /// <summary>
        /// 判断工号是否经销商
        /// </summary>
        /// <param name="sGH"></param>
        /// <returns></returns>
        public static bool IsJXS(string sGH)
        {
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            // Same existence test against JXSXX, with a null stop flag again counting as N.
            SQL.Add(" select JXSXX_KHID from JXSXX where JXSXX_GH=:pGH and isnull(JXSXX_TYBZ,'N') <> 'Y' ");
            SQL.ParamByName("pGH").Value = sGH ?? "";
            return dberp.OpenDataSet(SQL).Tables[0].Rows.Count > 0;
        }

        /// <summary>
        /// 获取产品未加成本价
        /// </summary>
        /// <param name="sXLXHID"></param>
        /// <param name="sXLGGID"></param>
        /// <param name="sXLBZID"></param>
        /// <param name="sDYDJID"></param>
        /// <returns></returns>
        public static double GetCPBJ(string sBJDID, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID)
        {
            double dBJ = 0;

            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            // DISTINCT collapses repeated detail lines that carry the same price.
            SQL.Add("select distinct XLXSBJDMX_CPBJ from XLXSBJDMX ");
            SQL.Add("where XLXSBJDMX_BJDID= :pBJDID and XLXSBJDMX_XLXHID = :pXLXHID and  XLXSBJDMX_XLGGID = :pXLGGID and XLXSBJDMX_XLBZID= :pXLBZID and XLXSBJDMX_DYDJID = :pDYDJID");
            SQL.ParamByName("pBJDID").Value = sBJDID;
            SQL.ParamByName("pXLXHID").Value = sXLXHID;
            SQL.ParamByName("pXLGGID").Value = sXLGGID;
            SQL.ParamByName("pXLBZID").Value = sXLBZID;
            SQL.ParamByName("pDYDJID").Value = sDYDJID;
            DataSet dsBJD = dberp.OpenDataSet(SQL);
            // A value is returned only when exactly one distinct price is found; no rows or
            // several differing prices both give 0. Example: two lines both priced 12.5 give 12.5,
            // lines priced 12.5 and 13 give 0.
            if (dsBJD.Tables[0].Rows.Count == 1)
                dBJ = CMISproConvert.StrToFloat(dsBJD.Tables[0].Rows[0][0].ToString().Trim(), 0);
            return dBJ;
        }

        /// <summary>
        /// 通过标签获取关联客户
        /// </summary>
        /// <param name="sXLBZID"></param>
        /// <returns></returns>
        public static string GetGYKH(string sXLBZID)
        {
            // Only the first matching row is read; "" when the label has no mapping.
            string sGYKH = "";

            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Clear();
            SQL.Add(" select XLBZGYKHDZB_GYKH from XLBZGYKHDZB where XLBZGYKHDZB_XLBZID = :pXLBZID ");
            SQL.ParamByName("pXLBZID").Value = sXLBZID;
            DataSet dsGYKH = dberp.OpenDataSet(SQL);
            if (dsGYKH.Tables[0].Rows.Count > 0)
            {
                sGYKH = dsGYKH.Tables[0].Rows[0]["XLBZGYKHDZB_GYKH"].ToString().Trim();
            }

            return sGYKH;
        }

        /// <summary>
        /// 判断标签DZSC标志是否为Y
        /// </summary>
        /// <param name="sXLBZID"></param>
        /// <returns></returns>
        public static bool ISDZBZ(string sXLBZID)
        {
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Add(" select 1 from XLBZ where XLBZ_DZSC='Y' and XLBZ_XLBZID = :pXLBZID");
            // True only when the label's XLBZ_DZSC is exactly Y; the ID is trimmed before the
            // query.
            SQL.ParamByName("pXLBZID").Value = sXLBZID.Trim();
            if (dberp.OpenDataSet(SQL).Tables[0].Rows.Count > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 按规格(及型号的规格解读规则)取线芯结构：XXJGID 线芯结构ID、ZXJM 主线截面(单体截面组合的第一截面)、GGZXS 规格总芯数；
        /// 没有该规格时 XXJGID 为空，ZXJM、GGZXS 为 0
        /// </summary>
        /// <param name="sXLGGID">规格</param>
        /// <param name="sXLXHID">型号</param>
        /// <returns></returns>
        public static Dictionary<string, string> GetXXJGIDByXLGGID(string sXLGGID, string sXLXHID)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Defaults cover the no-match case with an empty structure ID and "0" for both
            // numbers, so callers can always read all three keys.
            dic.Add("XXJGID", "");
            dic.Add("ZXJM", "0");
            dic.Add("GGZXS", "0");
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Add(" select XLGGB_XXJGID,isnull(XLGGB_GGZXS,0) as GGZXS,isnull(XLDTJMZHB_DTJM1,0) as ZXJM from XLGGB ");
            SQL.Add("  left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
            SQL.Add(" where XLGGB_XLGGID=:pXLGGID ");
            // The spec must carry the interpretation rule of the model in XLXHB; an unknown model
            // falls back to rule '0'. The spec is trimmed and '*' replaced by '×' before matching.
            SQL.Add("   and XLGGB_XLGGJDGZ=isnull((select XLXHB_XLGGJDGZ from XLXHB where XLXHB_XLXHID=:pXLXHID),'0') ");
            SQL.ParamByName("pXLGGID").Value = sXLGGID.Trim().Replace("*", "×");
            SQL.ParamByName("pXLXHID").Value = sXLXHID.Trim();
            DataSet ds = dberp.OpenDataSet(SQL);
            // Only the first row is read when several specs match.
            if (ds.Tables[0].Rows.Count > 0)
            {
                dic["XXJGID"] = ds.Tables[0].Rows[0]["XLGGB_XXJGID"].ToString().Trim();
                // ZXJM is the first cross-section of the joined combination; isnull makes it 0
                // when no combination row joins.
                dic["ZXJM"] = ds.Tables[0].Rows[0]["ZXJM"].ToString().Trim();
                dic["GGZXS"] = ds.Tables[0].Rows[0]["GGZXS"].ToString().Trim();
            }
            return dic;
        }

        /// <summary>
        /// 取型号的导体材料ID(XLXHB_DTCLID)，没有该型号时为空
        /// </summary>
        public static string GetDTCLIDByXLXHID(string sXLXHID)
        {
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Add(" select XLXHB_DTCLID from XLXHB where XLXHB_XLXHID=:pXLXHID ");
            SQL.ParamByName("pXLXHID").Value = sXLXHID.Trim();
            DataSet ds = dberp.OpenDataSet(SQL);
            // Returns "" when the model is not found.
            if (ds.Tables[0].Rows.Count > 0) return ds.Tables[0].Rows[0]["XLXHB_DTCLID"].ToString().Trim(); else return "";
        }

        /// <summary>
        /// 获取对应下面标准标签（本标签无效多级取）
        /// </summary>
        /// <param name="sXLXHID"></param>
        /// <param name="sDYDJID"></param>
        /// <param name="sXLGGID"></param>
        /// <param name="sXLBZID"></param>
        /// <returns></returns>
        public static string GetXDXLBZID(string sXLXHID, string sDYDJID, string sXLGGID, string sXLBZID)
        {
            // Falls back to the input label when neither query below finds a replacement.
            string sRes = sXLBZID;

            // Main cross-section and structure ID come from GetXXJGIDByXLGGID; an unknown spec
            // gives 0 and "".
            Dictionary<string, string> d = XLBJDUtils.GetXXJGIDByXLGGID(sXLGGID, sXLXHID);
            double dZXJM = CMISproConvert.StrToFloat(d["ZXJM"]);
            string sXXJGID = d["XXJGID"];

            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Add(" select XLXSBJXDBZ1_XDXLBZID from XLXSBJXDBZ1  ");
            // Rows of match type B are keyed only by label; the loop keeps the last row returned,
            // and this query has no ORDER BY.
            SQL.Add(" where XLXSBJXDBZ1_PPLX='B' and XLXSBJXDBZ1_XLBZID=:pXLBZID ");
            SQL.ParamByName("pXLBZID").Value = sXLBZID;
            DataSet dsBZ = dberp.OpenDataSet(SQL);
            for (int i = 0; i < dsBZ.Tables[0].Rows.Count; i++)
            {
                sRes = dsBZ.Tables[0].Rows[i]["XLXSBJXDBZ1_XDXLBZID"].ToString().Trim();
            }

            // A model-specific row found below overrides the type B result; it must cover dZXJM,
            // and an upper bound of 0 means no upper limit. Example: dZXJM 95 qualifies for lower
            // 50 and upper 0, but not for lower 50 and upper 70.
            SQL.Clear();
            SQL.Add("select XLXSBJXDBZ1_XDXLBZID,XLXSBJXDBZ1_DYDJID,XLXSBJXDBZ1_XXJGID, ");
            // PX 1 marks rows that set both grade and structure, PX 2 rows that set only the
            // grade; rows with neither get a null PX and are never chosen in the loop.
            SQL.Add(" case  WHEN isnull(XLXSBJXDBZ1_DYDJID,' ')<>' ' and isnull(XLXSBJXDBZ1_XXJGID,' ')<>' ' then 1 ");
            SQL.Add("   WHEN isnull(XLXSBJXDBZ1_DYDJID,' ')<>' ' and isnull(XLXSBJXDBZ1_XXJGID,' ')=' ' then 2 ");
            SQL.Add("   END AS PX ");
            SQL.Add("   from XLXSBJXDBZ1 ");
            SQL.Add(" where XLXSBJXDBZ1_XLXHID=:pXLXHID ");
            SQL.Add("   and XLXSBJXDBZ1_XLBZID=:pXLBZID  ");
            SQL.Add("   and XLXSBJXDBZ1_ZXJMXX<=:pZXJM and ((XLXSBJXDBZ1_ZXJMSX<>0 and XLXSBJXDBZ1_ZXJMSX>=:pZXJM) or XLXSBJXDBZ1_ZXJMSX=0)");
            SQL.Add("   order by PX,XLXSBJXDBZ1_XLBZID ");
            SQL.ParamByName("pXLXHID").Value = sXLXHID;
            SQL.ParamByName("pXLBZID").Value = sXLBZID;
            SQL.ParamByName("pZXJM").Value = dZXJM;
            dsBZ = dberp.OpenDataSet(SQL);
            // Rows are scanned in PX order and the first match wins: a PX 1 row needs both grade
            // and structure equal to the inputs, a PX 2 row only the grade.
            for (int i = 0; i < dsBZ.Tables[0].Rows.Count; i++)
            {
                string sPX = dsBZ.Tables[0].Rows[i]["PX"].ToString().Trim();
                string sDYDJIDDZ = dsBZ.Tables[0].Rows[i]["XLXSBJXDBZ1_DYDJID"].ToString().Trim();
                string sXXJGIDDZ = dsBZ.Tables[0].Rows[i]["XLXSBJXDBZ1_XXJGID"].ToString().Trim();
                if (sPX.Equals("1") && sDYDJID.Equals(sDYDJIDDZ) && sXXJGID.Equals(sXXJGIDDZ))
                {
                    sRes = dsBZ.Tables[0].Rows[i]["XLXSBJXDBZ1_XDXLBZID"].ToString().Trim();
                    break;
                }
                else if (sPX.Equals("2") && sDYDJID.Equals(sDYDJIDDZ))
                {
                    sRes = dsBZ.Tables[0].Rows[i]["XLXSBJXDBZ1_XDXLBZID"].ToString().Trim();
                    break;
                }
            }
            return sRes;
        }

        /// <summary>
        /// Maps one XLXSBJFLJSLM row to a BomCategoryFormulaInfo, trimming each column's text.
        /// </summary>
        private static BomCategoryFormulaInfo GetBJFLJSLMObject(DataRow row)
        {
            return new BomCategoryFormulaInfo
            {
                CategoryId = row["XLXSBJFLJSLM_BJFLID"].ToString().Trim(),
                CalcType = row["XLXSBJFLJSLM_JSLX"].ToString().Trim(),
                ColumnId = row["XLXSBJFLJSLM_LMID"].ToString().Trim(),
                ColumnType = row["XLXSBJFLJSLM_LMLX"].ToString().Trim(),
                ExceptionFlag = row["XLXSBJFLJSLM_YCBZ"].ToString().Trim()
            };
        }

        public static List<BomCategoryFormulaInfo> GetBJFLJSLMXX(string sBJFLID)
        {
            List<BomCategoryFormulaInfo> lBJFLJSLMXX = new List<BomCategoryFormulaInfo>();

            // Rows come only from BJFLJSLMCache; when caching is disabled the list is returned
            // empty and no database query is made.
            BJFLJSLMCache cache = new BJFLJSLMCache();
            if (cache.CacheEnabled)
            {
                // GetData(null) returns the cache object used for the lookup, replacing the
                // instance created above.
                cache = (BJFLJSLMCache)cache.GetData(null);

                // FindRows searches the view by its sort key with sBJFLID; an ID with no rows
                // yields an empty array and so an empty list.
                DataRowView[] rows = cache.dvXLXSBJFLJSLMLBy_BJFLID.FindRows(sBJFLID);
                foreach (DataRowView row in rows)
                {
                    BomCategoryFormulaInfo bjfljslmxx = GetBJFLJSLMObject(row.Row);
                    lBJFLJSLMXX.Add(bjfljslmxx);
                }
            }

            return lBJFLJSLMXX;
        }
    }
}
