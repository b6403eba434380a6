/*
 * Builds per-YZID value dictionaries for a quote line from four tables: XLXSBJDYZZ3, XLXSBJDYZZE,
 * XLXSBJDYZZG and XLXSBJDYZZF. Each lookup keeps only rows whose YZID is linked to the quote
 * category through XLXSBJFLYZ and whose range bounds contain the given quantity. Each lookup
 * follows the same path: normalize the unit with NormalizeUnit, load the GetLenJLDWTD dictionary,
 * and query rows ordered by PX so more specific rows come first. JJ rows may be divided by one
 * plus the BJU055 session rate, the first value per YZID is kept, and the value becomes 0 when the
 * unit is not accepted. Every result is finally padded with the InitdicYZZ keys at 0. The methods
 * share no state; each reads the current session and opens its own query.
 */
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using BraraRia.N_MISPRO.Data;

namespace BraraRia.SalesQuote
{
    //报价单取值类
    public partial class XLBJDUtils
    {
        /// <summary>
        /// 获取报价单折前价格信息
        /// </summary>
        /// <param name="sBJFLID">报价分类ID</param>
        /// <param name="fBJSL">报价数量</param>
        /// <returns></returns>
        public static Dictionary<string, double> GetBJDYZZ3(String sBJFLID, double fBJSL,
            string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID, string sBJDJLDW, string sBJU003,string sBJDID)
        {
            string sJSDW = NormalizeUnit(sBJDJLDW, sBJU003);
            Dictionary<string, double> dicLenJLDWTD = GetLenJLDWTD();
            Dictionary<string, double> dicYZZ = new Dictionary<string, double>();
            // Any of the three checks being true skips the table query, so the method returns only
            // the padded keys, all 0. The id is passed through QuoteSqlLiteral, which doubles
            // single quotes: O'K becomes O''K inside the literal.
            bool bTDXH1 = CMISproDataBase.ExistsRecord("DBERP", string.Format("select XLXHB_CPYT from XLXHB where XLXHB_XLXHID ='{0}' and XLXHB_CPYT in (select XLXSBJDYZZ3BSY1_CPYT from XLXSBJDYZZ3BSY1)", QuoteSqlLiteral(sXLXHID)));
            // This check matches only when all four ids appear together in one XLXSBJDYZZ3BSY2
            // row; a partial match does not count.
            bool bTDXH2 = CMISproDataBase.ExistsRecord("DBERP", string.Format(
                "select 1 from XLXSBJDYZZ3BSY2 " +
                " where  XLXSBJDYZZ3BSY2_XLXHID ='{0}' " +
                "    and XLXSBJDYZZ3BSY2_XLGGID='{1}' " +
                "    and XLXSBJDYZZ3BSY2_XLBZID='{2}' " +
                "    and XLXSBJDYZZ3BSY2_DYDJID='{3}' ", QuoteSqlLiteral(sXLXHID), QuoteSqlLiteral(sXLGGID), QuoteSqlLiteral(sXLBZID), QuoteSqlLiteral(sDYDJID)));
            // The third check compares the model's XLXHB_XLJBXHID against XLXSBJDYZZ3BSY3.
            bool bTDXH3 = CMISproDataBase.ExistsRecord("DBERP", string.Format("select XLXHB_XLJBXHID from XLXHB where XLXHB_XLXHID ='{0}' and XLXHB_XLJBXHID in (select XLXSBJDYZZ3BSY3_XLJBXHID from XLXSBJDYZZ3BSY3 where 1=1)", QuoteSqlLiteral(sXLXHID)));

            // The value query runs only when none of the three checks found a row.
            if (!bTDXH1 && !bTDXH2 && !bTDXH3)
            {
                TDatabase mydb = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder mysql = new SqlBuilder(mydb);
                mysql.Add("select XLXSBJDYZZ3_YZZ,XLXSBJDYZZ3_YZID,XLXSTZYZ_JJFS, ");
                // PX ranks each row: 1 when both CPYT and DYDJFL are set, 4 when both are a single
                // space, with 2 and 3 in between. With ORDER BY PX and the keep-first rule in the
                // loop, the most specific row wins. Example: YZID A has a PX 1 row worth 5 and a
                // PX 4 row worth 3, so A gets 5.
                mysql.Add(" case  WHEN XLXSBJDYZZ3_CPYT<>' ' and XLXSBJDYZZ3_DYDJFL<>' ' then 1");
                mysql.Add("      WHEN XLXSBJDYZZ3_CPYT<>' ' and XLXSBJDYZZ3_DYDJFL=' ' then 2 ");
                mysql.Add("      WHEN XLXSBJDYZZ3_CPYT=' ' and XLXSBJDYZZ3_DYDJFL<>' ' then 3 ");
                mysql.Add("      WHEN XLXSBJDYZZ3_CPYT=' ' and XLXSBJDYZZ3_DYDJFL=' ' then 4 END AS PX,XLXSBJDYZZ3_CPYT,XLXSBJDYZZ3_DYDJFL ");
                mysql.Add(" from XLXSBJDYZZ3,XLXSTZYZ ");
                mysql.Add(" where XLXSTZYZ_JGBID=XLXSBJDYZZ3_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZ3_YZID and XLXSTZYZ_MXBH='BJD'");
                mysql.Add("   and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID=:pBJFLID and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
                // The lower bound is inclusive and the upper bound exclusive, and an upper bound
                // of 0 means no limit. Example: with rows [0,100) and [100,0), a quantity of 100
                // matches only the second row.
                mysql.Add("   and XLXSBJDYZZ3_BJSLXX<=:pBJSL and ((XLXSBJDYZZ3_BJSLSX<>0 and XLXSBJDYZZ3_BJSLSX>:pBJSL) or XLXSBJDYZZ3_BJSLSX=0)");
                // A single space acts as a wildcard. Otherwise the row must equal the model's
                // CPYT; if the model has no XLXHB row, the comparison yields NULL and only
                // wildcard rows pass.
                mysql.Add("   and (XLXSBJDYZZ3_CPYT =' ' or XLXSBJDYZZ3_CPYT = (select XLXHB_CPYT from XLXHB where XLXHB_XLXHID = :pXLXHID))");
                mysql.Add("   and (XLXSBJDYZZ3_DYDJFL =' ' or XLXSBJDYZZ3_DYDJFL = (select XLDYDJB_DYDJFL from XLDYDJB where XLDYDJB_DYDJID = :pDYDJID)) ");
                mysql.Add(" order by  PX,XLXSBJDYZZ3_YZID");

                // Only sBJFLID is trimmed; the other parameters are bound exactly as passed.
                mysql.ParamByName("pBJFLID").Value = sBJFLID.Trim();
                mysql.ParamByName("pBJSL").Value = fBJSL;
                mysql.ParamByName("pXLXHID").Value = sXLXHID;
                mysql.ParamByName("pDYDJID").Value = sDYDJID;
                DataSet ds = mydb.OpenDataSet(mysql);

                //修改问题（4264）连接费计算出的结果进位时与手动单价进位出来的数据不一致
                //获取系统选项 否 不 1代表是 0 代表不
                CMISproSession session = CMISproSessionManager.GetCurrentSession();
                // The option text is read as a percentage and divided by 100, so "13" gives 0.13.
                // Empty text gives 0, and text that is not numeric makes double.Parse throw.
                double dBJUV55 = string.IsNullOrEmpty(session.GetOption(100860000, "BJU055")) ? 0 : double.Parse(session.GetOption(100860000, "BJU055")) / 100;
                // bBJUV55 is true when the rate is zero. In that case the division below is
                // skipped.
                bool bBJUV55 = dBJUV55 == 0 ? true : false;
                // The division below happens only when this flag is false and the rate is
                // non-zero.
                bool bvBJDHSBZ = IsQuoteRecalcFlagged(sBJDID); //是否含税按钮
                //行循环
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    // Each row's value is converted from its text form before any adjustment.
                    double fYZZ = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLXSBJDYZZ3_YZZ"].ToString());
                    // Only rows whose XLXSTZYZ_JJFS trims to exactly "JJ" are scaled; other rows
                    // keep the raw table value.
                    if (ds.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim()=="JJ")
                    {
                        // In this method the value is first multiplied by GetHSBL and then divided
                        // by the rate. Example: 113 × 1 = 113, and with rate 0.13 and the flag
                        // false, 113 / 1.13 = 100, rounded to 6 decimals.
                        fYZZ = fYZZ * GetHSBL(sBJDJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);   //价格直接
                        //如果选项BJU055（增值税税率）不为0，并且报价单上的标志为否
                        if (!bvBJDHSBZ && !bBJUV55)
                        {
                            //单价金额除含税
                            fYZZ = NumberUtils.RoundX(fYZZ / (1 + dBJUV55), 6);
                        }
                    }
                    //行判断显示跳出(主要处理3个表里面的数据) 主要通过判断字段是否为 ' '
                    if (ds.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("1"))
                    {
                        // Only the first row per trimmed YZID is taken. Because of the ORDER BY,
                        // that row has the lowest PX.
                        if (!dicYZZ.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZ3_YZID"].ToString().Trim()))   //没有这个key，就增加
                        {
                            // The value is kept only when sJSDW equals "M" or "Km" (a
                            // case-sensitive comparison) or is a key of dicLenJLDWTD. Otherwise 0
                            // is stored, which still claims the YZID, so a later row cannot
                            // replace that 0.
                            if (sJSDW.Equals("M") || sJSDW.Equals("Km") || dicLenJLDWTD.ContainsKey(sJSDW))
                                dicYZZ.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZ3_YZID"].ToString().Trim(), fYZZ);
                            else
                                dicYZZ.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZ3_YZID"].ToString().Trim(), 0);
                        }
                    }

                    // PX 2 rows are handled the same way; they reach a YZID only when no PX 1 row
                    // claimed it first.
                    if (ds.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("2"))
                    {
                        if (!dicYZZ.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZ3_YZID"].ToString().Trim()))   //没有这个key，就增加
                        {
                            if (sJSDW.Equals("M") || sJSDW.Equals("Km") || dicLenJLDWTD.ContainsKey(sJSDW))
                                dicYZZ.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZ3_YZID"].ToString().Trim(), fYZZ);
                            else
                                dicYZZ.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZ3_YZID"].ToString().Trim(), 0);
                        }
                    }

                    // PX 3 rows follow the same keep-first and unit rule.
                    if (ds.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("3"))
                    {
                        if (!dicYZZ.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZ3_YZID"].ToString().Trim()))   //没有这个key，就增加
                        {
                            if (sJSDW.Equals("M") || sJSDW.Equals("Km") || dicLenJLDWTD.ContainsKey(sJSDW))
                                dicYZZ.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZ3_YZID"].ToString().Trim(), fYZZ);
                            else
                                dicYZZ.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZ3_YZID"].ToString().Trim(), 0);
                        }
                    }

                    // PX 4 rows are the wildcard fallback. A row whose PX is none of 1–4, such as
                    // one with a NULL CPYT or DYDJFL, matches no branch and is skipped.
                    if (ds.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("4"))
                    {
                        if (!dicYZZ.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZ3_YZID"].ToString().Trim()))   //没有这个key，就增加
                        {
                            if (sJSDW.Equals("M") || sJSDW.Equals("Km") || dicLenJLDWTD.ContainsKey(sJSDW))
                                dicYZZ.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZ3_YZID"].ToString().Trim(), fYZZ);
                            else
                                dicYZZ.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZ3_YZID"].ToString().Trim(), 0);
                        }
                    }
                }
            }

            //初始化所有价格
            Dictionary<string, double> dicYZZ_INIT = InitdicYZZ(sBJFLID, "3");
            // Every key InitdicYZZ returns for category "3" that is still missing is added with 0,
            // so callers can index any of those keys. Values already found are left unchanged.
            foreach (string key in dicYZZ_INIT.Keys)
            {
                if (!dicYZZ.ContainsKey(key))
                {
                    dicYZZ.Add(key, 0);  //没有这个key，就增加
                }
            }
            // The result can hold YZIDs from the query that InitdicYZZ did not return, as well as
            // padded zeros.
            return dicYZZ;
        }

        /// <summary>
        /// 获取报价单高级价格信息
        /// </summary>
        /// <param name="sBJFLID">报价分类ID</param>
        /// <param name="sXLXHID">序列型号ID</param>
        /// <param name="sDYDJID">定义等级ID</param>
        /// <param name="fZXJM">折息集锰</param>
        /// <param name="fBJSL">报价数量</param>
        /// <returns></returns>
        public static Dictionary<string, double> GetBJDYZZE(String sBJFLID,
            string sXLXHID, string sDYDJID, double fZXJM, double fBJSL,
            string sBJDJLDW, string sBJU003, string sXLGGID, string sXLBZID, string sBJDID)
        {
            // The unit and dictionary setup is the same as in GetBJDYZZ3 and feeds the same unit
            // test in the loop.
            string sJSDW = NormalizeUnit(sBJDJLDW, sBJU003);
            Dictionary<string, double> dicLenJLDWTD = GetLenJLDWTD();

            Dictionary<string, double> dicYZZ = new Dictionary<string, double>();

            // This lookup has two skip checks: the model's CPYT in XLXSBJDYZZEBSY1 and its
            // XLJBXHID in XLXSBJDYZZEBSY2. If either matches, only the padded zeros are returned.
            bool bTDXH1 = CMISproDataBase.ExistsRecord("DBERP", string.Format("select 1 from XLXHB where XLXHB_XLXHID ='{0}' and XLXHB_CPYT in (select XLXSBJDYZZEBSY1_CPYT from XLXSBJDYZZEBSY1)", QuoteSqlLiteral(sXLXHID)));
            bool bTDXH2 = CMISproDataBase.ExistsRecord("DBERP", string.Format("select XLXHB_XLJBXHID from XLXHB where XLXHB_XLXHID ='{0}' and XLXHB_XLJBXHID in (select XLXSBJDYZZEBSY2_XLJBXHID from XLXSBJDYZZEBSY2 where 1=1)", QuoteSqlLiteral(sXLXHID)));
            if (!bTDXH1 && !bTDXH2)
            {
                TDatabase mydb = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder mysql = new SqlBuilder(mydb);

                mysql.Clear();
                mysql.Add("select XLXSBJDYZZE_YZZ,XLXSBJDYZZE_YZID,XLXSBJDYZZE_XLXHID,XLXSBJDYZZE_DYDJID,XLXSTZYZ_JJFS, ");
                // PX is 1 when both model and grade are set, 2 for model only and 3 for neither. A
                // row with a blank model but a set grade gets a NULL PX; the loop here does not
                // test PX, so only its place in the order decides whether it is used.
                mysql.Add("   case  WHEN XLXSBJDYZZE_XLXHID<>' ' and XLXSBJDYZZE_DYDJID<>' '  then 1 ");
                mysql.Add("   WHEN XLXSBJDYZZE_XLXHID<>' ' and XLXSBJDYZZE_DYDJID=' '  then 2 ");
                mysql.Add("   WHEN XLXSBJDYZZE_XLXHID=' ' and XLXSBJDYZZE_DYDJID=' '  then 3 ");
                mysql.Add("end as PX ");
                mysql.Add(" from XLXSBJDYZZE,XLXSTZYZ");
                mysql.Add(" where XLXSTZYZ_JGBID=XLXSBJDYZZE_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZE_YZID and XLXSTZYZ_MXBH='BJD'");
                mysql.Add("   and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID=:pBJFLID and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
                // A single space in either column matches any model or grade.
                mysql.Add("   and (XLXSBJDYZZE_XLXHID=' ' or XLXSBJDYZZE_XLXHID=:pXLXHID)");
                mysql.Add("   and (XLXSBJDYZZE_DYDJID=' ' or XLXSBJDYZZE_DYDJID=:pDYDJID)");
                // The ZXJM range includes its upper bound (>=), while the quantity range below
                // excludes it (>). Example: with ZXJMSX 50 and fZXJM 50 the row passes, but with
                // BJSLSX 50 and fBJSL 50 it is dropped.
                mysql.Add("   and XLXSBJDYZZE_ZXJMXX<=:pZXJM and ((XLXSBJDYZZE_ZXJMSX<>0 and XLXSBJDYZZE_ZXJMSX>=:pZXJM) or XLXSBJDYZZE_ZXJMSX=0)");
                mysql.Add("   and XLXSBJDYZZE_BJSLXX<=:pBJSL and ((XLXSBJDYZZE_BJSLSX<>0 and XLXSBJDYZZE_BJSLSX>:pBJSL) or XLXSBJDYZZE_BJSLSX=0)");
                mysql.Add(" order by PX,XLXSBJDYZZE_YZID");

                mysql.ParamByName("pBJFLID").Value = sBJFLID.Trim();
                mysql.ParamByName("pXLXHID").Value = sXLXHID;
                mysql.ParamByName("pDYDJID").Value = sDYDJID;
                mysql.ParamByName("pZXJM").Value = fZXJM;
                mysql.ParamByName("pBJSL").Value = fBJSL;
                DataSet ds = mydb.OpenDataSet(mysql);

                //获取报价单上增值税税率
                CMISproSession session = CMISproSessionManager.GetCurrentSession();
                // The rate is read the same way as in GetBJDYZZ3: a percentage divided by 100,
                // with empty text giving 0.
                double dBJUV55 = string.IsNullOrEmpty(session.GetOption(100860000, "BJU055")) ? 0 : double.Parse(session.GetOption(100860000, "BJU055")) / 100;
                bool bBJUV55 = dBJUV55 == 0 ? true : false;
                bool bvBJDHSBZ = IsQuoteRecalcFlagged(sBJDID); //是否含税按钮
                //行循环
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    double fYZZ = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLXSBJDYZZE_YZZ"].ToString());
                    // JJ rows here are only divided by the rate; no GetHSBL factor is applied in
                    // this method.
                    if (ds.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim() == "JJ")
                    {
                        //如果选项BJU055（增值税税率）不为0，并且报价单上的标志为否
                        if (!bvBJDHSBZ && !bBJUV55)
                        {
                            //单价金额除含税
                            fYZZ = NumberUtils.RoundX(fYZZ / (1 + dBJUV55), 6);
                        }
                    }

                    // The keep-first rule per trimmed YZID makes the lowest-PX row win.
                    if (!dicYZZ.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZE_YZID"].ToString().Trim()))   //没有这个key，就增加
                    {
                        // When the unit is not accepted, 0 is stored and the key is claimed.
                        if (sJSDW.Equals("M") || sJSDW.Equals("Km") || dicLenJLDWTD.ContainsKey(sJSDW))
                            dicYZZ.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZE_YZID"].ToString().Trim(), fYZZ);
                        else
                            dicYZZ.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZE_YZID"].ToString().Trim(), 0);
                    }
                }
            }

            //初始化所有价格
            Dictionary<string, double> dicYZZ_INIT = InitdicYZZ(sBJFLID, "E");
            // Missing keys for category "E" are padded with 0.
            foreach (string key in dicYZZ_INIT.Keys)
            {
                if (!dicYZZ.ContainsKey(key))
                {
                    dicYZZ.Add(key, 0);  //没有这个key，就增加
                }
            }
            return dicYZZ;
        }

        /// <summary>
        /// 获取报价单动态材料价格信息
        /// </summary>
        /// <param name="sBJFLID">报价分类ID</param>
        /// <param name="sXLXHID">型号ID</param>
        /// <param name="sDYDJID">定义等级ID</param>
        /// <param name="sXXJGID">箱箱结构ID</param>
        /// <param name="fZXJM">折息集锰</param>
        /// <param name="fBJSL">报价数量</param>
        /// <returns></returns>
        public static Dictionary<string, double> GetBJDYZZG(String sBJFLID, string sXLXHID,
            string sDYDJID, string sXXJGID, double fZXJM, double fBJSL,
            string sBJDJLDW, string sBJU003, string sBJDID)
        {
            string sJSDW = NormalizeUnit(sBJDJLDW, sBJU003);
            Dictionary<string, double> dicLenJLDWTD = GetLenJLDWTD();
            Dictionary<string, double> dicYZZ = new Dictionary<string, double>();

            string sDTCLID = "";

            // This lookup has no skip checks; the query always runs.
            TDatabase mydb = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder mysql = new SqlBuilder(mydb);
            mysql.Clear();
            // Only the first column, XLXHB_DTCLID, is read from this result.
            mysql.Add(" select XLXHB_DTCLID,XLXHB_CPYT,XLXHB_XLTXID from XLXHB WHERE XLXHB_XLXHID =:pXLXHID ");
            mysql.ParamByName("pXLXHID").Value = sXLXHID;
            DataSet ds_DTCLID = mydb.OpenDataSet(mysql);
            // When the model has no XLXHB row, sDTCLID keeps its initial value.
            if (ds_DTCLID.Tables[0].Rows.Count > 0)
            {
                sDTCLID = ds_DTCLID.Tables[0].Rows[0][0].ToString().Trim(); //获取型号的动态材料ID
            }

            mysql.Clear();
            mysql.Add("select XLXSBJDYZZG_YZZ,XLXSBJDYZZG_YZID,XLXSBJDYZZG_DTCLID,XLXSBJDYZZG_XXJGID,XLXSBJDYZZG_DYDJID,XLXSTZYZ_JJFS, ");
            // PX 1 marks rows tied to a specific DTCLID, and PX 2 marks wildcard rows. Ordering by
            // PX lets a DTCLID-specific row claim its YZID first.
            mysql.Add("   case  WHEN XLXSBJDYZZG_DTCLID<>' '  then 1 ");
            mysql.Add("   WHEN XLXSBJDYZZG_DTCLID=' '  then 2 ");
            mysql.Add("end as PX ");
            mysql.Add(" from XLXSBJDYZZG,XLXSTZYZ");
            mysql.Add(" where XLXSTZYZ_JGBID=XLXSBJDYZZG_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZG_YZID and XLXSTZYZ_MXBH='BJD'");
            mysql.Add("   and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID=:pBJFLID and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
            // The DTCLID column is either a single-space wildcard or must equal the model's DTCLID
            // found above.
            mysql.Add("   and (XLXSBJDYZZG_DTCLID=' ' or XLXSBJDYZZG_DTCLID=:pDTCLID)");
            // Grade and XXJGID must match exactly, with no wildcard. sXXJGID is trimmed before
            // binding but sDYDJID is not.
            mysql.Add("   and (XLXSBJDYZZG_DYDJID=:pDYDJID) and XLXSBJDYZZG_XXJGID=:pXXJGID ");
            // ZXJM bounds are inclusive at both ends; quantity bounds follow the same rule as in
            // the other lookups.
            mysql.Add("   and XLXSBJDYZZG_ZXJMXX<=:pZXJM and ((XLXSBJDYZZG_ZXJMSX<>0 and XLXSBJDYZZG_ZXJMSX>=:pZXJM) or XLXSBJDYZZG_ZXJMSX=0)");
            mysql.Add("   and XLXSBJDYZZG_BJSLXX<=:pBJSL and ((XLXSBJDYZZG_BJSLSX<>0 and XLXSBJDYZZG_BJSLSX>:pBJSL) or XLXSBJDYZZG_BJSLSX=0)");
            mysql.Add(" order by PX,XLXSBJDYZZG_YZID");
            mysql.ParamByName("pBJFLID").Value = sBJFLID.Trim();
            mysql.ParamByName("pXXJGID").Value = sXXJGID.Trim();
            mysql.ParamByName("pDTCLID").Value = sDTCLID;
            mysql.ParamByName("pDYDJID").Value = sDYDJID;
            mysql.ParamByName("pZXJM").Value = fZXJM;
            mysql.ParamByName("pBJSL").Value = fBJSL;
            DataSet ds = mydb.OpenDataSet(mysql);
            //获取报价单上增值税税率
            CMISproSession session = CMISproSessionManager.GetCurrentSession();
            // The same BJU055 rate and flag logic controls the JJ division here.
            double dBJUV55 = string.IsNullOrEmpty(session.GetOption(100860000, "BJU055")) ? 0 : double.Parse(session.GetOption(100860000, "BJU055")) / 100;
            bool bBJUV55 = dBJUV55 == 0 ? true : false;
            bool bvBJDHSBZ = IsQuoteRecalcFlagged(sBJDID); //是否含税按钮
            //行循环
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                double fYZZ = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLXSBJDYZZG_YZZ"].ToString());
                if (ds.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim() == "JJ")
                {
                    //如果选项BJU055（增值税税率）不为0，并且报价单上的标志为否
                    if (!bvBJDHSBZ && !bBJUV55)
                    {
                        //单价金额除含税
                        fYZZ = NumberUtils.RoundX(fYZZ / (1 + dBJUV55), 6);
                    }
                }
                // The keep-first rule per YZID applies, together with the same unit test that
                // stores 0 for units that are not accepted.
                if (!dicYZZ.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZG_YZID"].ToString().Trim()))   //没有这个key，就增加
                {
                    if (sJSDW.Equals("M") || sJSDW.Equals("Km") || dicLenJLDWTD.ContainsKey(sJSDW))
                        dicYZZ.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZG_YZID"].ToString().Trim(), fYZZ);
                    else
                        dicYZZ.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZG_YZID"].ToString().Trim(), 0);
                }
            }
            //初始化所有价格
            Dictionary<string, double> dicYZZ_INIT = InitdicYZZ(sBJFLID, "G");
            // Missing keys for category "G" are padded with 0.
            foreach (string key in dicYZZ_INIT.Keys)
            {
                if (!dicYZZ.ContainsKey(key))
                {
                    dicYZZ.Add(key, 0);  //没有这个key，就增加
                }
            }
            return dicYZZ;
        }


        /// <summary>
        /// 获取报价单折前价格信息
        /// </summary>
        /// <param name="sBJFLID">报价分类ID</param>
        /// <param name="fBJSL">报价数量</param>
        /// <returns></returns>
        public static Dictionary<string, double> GetQuoteTypeFValues(String sBJFLID, string sDYDJID, string sXXJGID, double fBJSL,
           string sBJDJLDW, string sBJU003, string sBJDID)
        {
            // This overload passes a single space as the model id to the full overload; all other
            // arguments are unchanged.
            return GetQuoteTypeFValues(sBJFLID, " ", sDYDJID, sXXJGID, fBJSL, sBJDJLDW, sBJU003, sBJDID);
        }

        public static Dictionary<string, double> GetQuoteTypeFValues(String sBJFLID, string sXLXHID, string sDYDJID, string sXXJGID, double fBJSL,
            string sBJDJLDW, string sBJU003, string sBJDID)
        {
            string sJSDW = NormalizeUnit(sBJDJLDW, sBJU003);//获取计算单位
            // The DTCLID is later matched exactly in the query, with no wildcard.
            string sDTCLID = GetDTCLIDByXLXHID(sXLXHID);//获取材料ID
            Dictionary<string, double> dicLenJLDWTD = GetLenJLDWTD();


            Dictionary<string, double> dicYZZ = new Dictionary<string, double>();
            // The initial 1 is replaced by GetJLDWHSBL_SL before it is used.
            double HSBL = 1;
            CMISproSession session = CMISproSessionManager.GetCurrentSession();
            double dBJUV55 = string.IsNullOrEmpty(session.GetOption(100860000, "BJU055")) ? 0 : double.Parse(session.GetOption(100860000, "BJU055")) / 100;
            bool bBJUV55 = dBJUV55 == 0 ? true : false;
            bool bvBJDHSBZ = IsQuoteRecalcFlagged(sBJDID); //是否含税按钮

            // HSBL scales each per-quantity value in the loop below.
            HSBL = GetJLDWHSBL_SL(sJSDW, sBJU003); //计算单位对应换算率 

            TDatabase mydb = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder mysql = new SqlBuilder(mydb);
            // Values are divided by fBJSL in the loop, so a quantity of 0 skips the query. The
            // result then holds only the padded zeros.
            if (fBJSL != 0)
            {
                mysql.Clear();
                mysql.Add("select XLXSBJDYZZF_YZZ,XLXSBJDYZZF_YZID,XLXSBJDYZZF_XXJGID,XLXSBJDYZZF_DYDJID,XLXSTZYZ_JJFS, ");
                // PX is 1 when both XXJGID and grade are set and 2 when only the grade is set.
                // Rows with a blank grade get a NULL PX and are skipped by the loop.
                mysql.Add("   case  WHEN XLXSBJDYZZF_XXJGID<>' ' and XLXSBJDYZZF_DYDJID<>' '  then 1 ");
                mysql.Add("   WHEN XLXSBJDYZZF_DYDJID<>' ' and XLXSBJDYZZF_XXJGID=' '  then 2 ");
                mysql.Add("end as PX ");
                mysql.Add(" from XLXSBJDYZZF,XLXSTZYZ");
                mysql.Add(" where XLXSTZYZ_JGBID=XLXSBJDYZZF_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZF_YZID and XLXSTZYZ_MXBH='BJD'");
                mysql.Add("   and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID=:pBJFLID and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
                // XXJGID and grade accept a single-space wildcard, but DTCLID must match exactly.
                mysql.Add("   and (XLXSBJDYZZF_XXJGID=' ' or XLXSBJDYZZF_XXJGID=:pXXJGID)");
                mysql.Add("   and (XLXSBJDYZZF_DYDJID=' ' or XLXSBJDYZZF_DYDJID=:pDYDJID)");
                mysql.Add("   and XLXSBJDYZZF_DTCLID=:pDTCLID ");
                // The quantity range has an inclusive lower bound, an exclusive upper bound, and 0
                // means no upper limit.
                mysql.Add("   and XLXSBJDYZZF_BJSLXX<=:pBJSL and ((XLXSBJDYZZF_BJSLSX<>0 and XLXSBJDYZZF_BJSLSX>:pBJSL) or XLXSBJDYZZF_BJSLSX=0)");
                mysql.Add(" order by PX,XLXSBJDYZZF_YZID");
                mysql.ParamByName("pBJFLID").Value = sBJFLID.Trim();
                mysql.ParamByName("pXXJGID").Value = sXXJGID;
                mysql.ParamByName("pDYDJID").Value = sDYDJID;
                mysql.ParamByName("pDTCLID").Value = sDTCLID;
                mysql.ParamByName("pBJSL").Value = fBJSL;
                DataSet ds = mydb.OpenDataSet(mysql);
                // The rows arrive ordered by PX and YZID, so PX 1 rows claim their YZIDs before PX
                // 2 rows.
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    double fYZZ = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLXSBJDYZZF_YZZ"].ToString());
                    // JJ rows are divided by one plus the rate only when the flag is false and the
                    // rate is non-zero.
                    if (ds.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim() == "JJ")
                    {
                        //如果选项BJU055（增值税税率）不为0，并且报价单上的标志为否
                        if (!bvBJDHSBZ && !bBJUV55)
                        {
                            //单价金额除含税
                            fYZZ = NumberUtils.RoundX(fYZZ / (1 + dBJUV55), 6);
                        }
                    }
                    //行判断显示跳出(主要处理2个表里面的数据)
                    if (ds.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("1"))
                    {
                        // A PX 1 row is used only if its trimmed grade and XXJGID equal the
                        // arguments exactly as passed. A PX 1 row that fails this test does not
                        // claim its YZID.
                        if (ds.Tables[0].Rows[i]["XLXSBJDYZZF_DYDJID"].ToString().Trim().Equals(sDYDJID) && ds.Tables[0].Rows[i]["XLXSBJDYZZF_XXJGID"].ToString().Trim().Equals(sXXJGID))
                        {
                            if (!dicYZZ.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZF_YZID"].ToString().Trim()))   //没有这个key，就增加
                            {
                                // The stored value is per unit of quantity: fYZZ / fBJSL × HSBL,
                                // rounded to 6 decimals. Example: 500 / 200 × 1 = 2.5.
                                if (sJSDW.Equals("M") || sJSDW.Equals("Km") || dicLenJLDWTD.ContainsKey(sJSDW))
                                    dicYZZ.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZF_YZID"].ToString().Trim(), NumberUtils.RoundX(fYZZ / fBJSL * HSBL, 6));
                                else
                                    dicYZZ.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZF_YZID"].ToString().Trim(), 0);
                            }
                        }

                    }
                    //行判断显示跳出(主要处理2个表里面的数据)
                    if (ds.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("2"))
                    {
                        // A PX 2 row must have a trimmed grade equal to sDYDJID; its XXJGID is not
                        // checked because it is the wildcard.
                        if (ds.Tables[0].Rows[i]["XLXSBJDYZZF_DYDJID"].ToString().Trim().Equals(sDYDJID))
                        {
                            if (!dicYZZ.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZF_YZID"].ToString().Trim()))   //没有这个key，就增加
                            {
                                // The same per-quantity formula is applied; units that are not
                                // accepted store 0.
                                if (sJSDW.Equals("M") || sJSDW.Equals("Km") || dicLenJLDWTD.ContainsKey(sJSDW))
                                    dicYZZ.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZF_YZID"].ToString().Trim(), NumberUtils.RoundX(fYZZ / fBJSL * HSBL, 6));
                                else
                                    dicYZZ.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZF_YZID"].ToString().Trim(), 0);
                            }
                        }
                    }
                }
            }
            //初始化所有价格
            Dictionary<string, double> dicYZZ_INIT = InitdicYZZ(sBJFLID, "F");
            // Missing keys for category "F" are padded with 0.
            foreach (string key in dicYZZ_INIT.Keys)
            {
                if (!dicYZZ.ContainsKey(key))
                {
                    dicYZZ.Add(key, 0);  //没有这个key，就增加
                }
            }
            return dicYZZ;
        }

        //SQL字符串字面量转义
        private static string QuoteSqlLiteral(string value)
        {
            // Each single quote is doubled for use inside a quoted SQL literal, and null is
            // returned as null. Example: A'B becomes A''B.
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
