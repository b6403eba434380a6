/*
 * Recalculates the untaxed and taxed price-table material costs (XLXSCLQD_JGBWSCB,
 * XLXSCLQD_JGBHSCB) of the material-list rows used by a quote, by building SQL MERGE statements in
 * the shared SqlBuilder. UpdateCLSH first reads the quote header to choose a price source. It may
 * then check that materials linked by a processing relation have equal prices. For each parameter
 * table in the quote's detail rows, it writes a first cost from material prices joined by
 * AddCLHQJoin. When any quote material is priced by material market price (XLXSBJCL_BJHQ='2'),
 * non-B tables get a second pass that adds per-material prices through BuildWLHQColumns,
 * BuildWLHQJoin and AddCostExpr. Beyond 20 columns, that pass goes through V_XLXSCLQDWLHQ
 * temporary rows and MergeTempCost. The helpers all append to the same SqlBuilder and set their
 * own parameters, so each is called after SQL.Clear() and before the statement is executed.
 */
using System;
using System.Data;
using System.Collections.Generic;

using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;


namespace BraraRia.SalesQuote
{
    public partial class XLBJDCalcUtils
    {

        /// <summary>
        /// 按行情重新计算报价单所用材料清单的价格表材料成本（未税、含税）
        /// </summary>
        public static void UpdateCLSH(TDatabase dberp, SqlBuilder SQL, string sJGBID, string sBJDID, string sLX)
        {
            //存在按物料行情计价的报价材料
            bool bForGSXLStandardMode = false;

            // This check covers all of XLXSBJCL, not just this quote's materials. It turns on both
            // the processing-relation price check and the second, per-material cost pass further
            // down.
            if (CMISproDataBase.ExistsRecord("DBERP","select top 1 XLXSBJCL_BJCLID from XLXSBJCL where XLXSBJCL_BJHQ='2'"))
                bForGSXLStandardMode = true;

            // These header values stay empty or zero when sBJDID is blank or matches no quote.
            // Later queries and the copper/aluminium price formulas then use those empty values.
            string sBJFLID = "";
            string sBJRQ = "";

            string sTBJCLID = "";
            string sLBJCLID = "";
            double dTJ = 0;
            double dLJ = 0;

            //行情来源  JGBHQ:价格表行情  BJDHQ:报价单行情  BJRHQ:报价日行情  BJRCLHQ:指定材料用报价日行情，其余用价格表行情
            string sJGBHQLY = "JGBHQ";          

            // With no quote id the header is not read, and the price source stays JGBHQ
            // (price-table prices).
            if (!sBJDID.Trim().Equals(""))
            {
                SQL.Clear();
                SQL.Add("select XLXSBJD_BJFLID,XLXSBJD_BJRQ,XLXSBJD_TJ,XLXSBJD_LJ, ");
                SQL.Add("       XLXSBJFL_BJDHQLY,XLXSBJFL_TZCLHQ,XLXSBJFL_TBJCLID,XLXSBJFL_LBJCLID");
                SQL.Add("  from XLXSBJD");
                SQL.Add(" left join XLXSBJFL on XLXSBJFL_BJFLID=XLXSBJD_BJFLID");
                SQL.Add(" where XLXSBJD_BJDID=:pBJDID");
                SQL.ParamByName("pBJDID").Value = sBJDID.Trim();
                DataSet ds1 = dberp.OpenDataSet(SQL);
                // If the quote id matches no row, every header value keeps its default and the
                // source stays JGBHQ.
                if (ds1.Tables[0].Rows.Count>0)
                {
                    sBJFLID = ds1.Tables[0].Rows[0]["XLXSBJD_BJFLID"].ToString().Trim();            //报价分类
                    sBJRQ = ds1.Tables[0].Rows[0]["XLXSBJD_BJRQ"].ToString().Trim();                //报价日期
                    sTBJCLID = ds1.Tables[0].Rows[0]["XLXSBJFL_TBJCLID"].ToString().Trim();         //铜材质
                    sLBJCLID = ds1.Tables[0].Rows[0]["XLXSBJFL_LBJCLID"].ToString().Trim();         //铝材质
                    // The copper and aluminium unit prices stored on the quote feed, as dTJ and
                    // dLJ, the copper/aluminium branches of the material-price formulas built
                    // later.
                    dTJ = CMISproConvert.StrToFloat(ds1.Tables[0].Rows[0]["XLXSBJD_TJ"].ToString());             //铜价
                    dLJ = CMISproConvert.StrToFloat(ds1.Tables[0].Rows[0]["XLXSBJD_LJ"].ToString());              //铝价

                    string sBJDHQLY = ds1.Tables[0].Rows[0]["XLXSBJFL_BJDHQLY"].ToString().Trim();
                    // Source selection, traced: BJDHQLY='1' with category day-price materials
                    // gives BJRCLHQ, and without them JGBHQ. TZCLHQ='Y' plus at least one quote
                    // material-price row then overrides either to BJDHQ. Any other BJDHQLY value
                    // gives BJRHQ, which is overridden to BJDHQ whenever the quote has its own
                    // material-price rows, regardless of TZCLHQ.
                    if (sBJDHQLY.Equals("1"))
                    {
                        //报价分类定义了使用报价日行情的材料
                        bool bExistsJGBMX = CMISproDataBase.ExistsRecord("DBERP",string.Format("select top 1 XLXSBJFLBJRHQCL_BJCLID from XLXSBJFLBJRHQCL where XLXSBJFLBJRHQCL_BJFLID='{0}'", SqlLiteral(sBJFLID)));
                        if (bExistsJGBMX)
                        {
                            //指定材料使用报价日行情，其它材料使用价格表行情
                            sJGBHQLY = "BJRCLHQ";
                        }
                        else
                            sJGBHQLY = "JGBHQ";

                        //使用报价单行情
                        if (ds1.Tables[0].Rows[0]["XLXSBJFL_TZCLHQ"].ToString().Trim().Equals("Y"))
                        {
                            bool bExistsBJDHQ = CMISproDataBase.ExistsRecord("DBERP",string.Format("select top 1 XLXSBJDCLHQ_BJCLID from XLXSBJDCLHQ where XLXSBJDCLHQ_BJDID='{0}'", SqlLiteral(sBJDID)));
                            if (bExistsBJDHQ)
                                sJGBHQLY = "BJDHQ";
                        }
                    }
                    else
                    {
                        //默认使用报价日行情
                        sJGBHQLY = "BJRHQ";

                        //使用报价单行情
                        bool bExistsBJDHQ = CMISproDataBase.ExistsRecord("DBERP",string.Format("select top 1 XLXSBJDCLHQ_BJCLID from XLXSBJDCLHQ where XLXSBJDCLHQ_BJDID='{0}'", SqlLiteral(sBJDID)));
                        if (bExistsBJDHQ)
                            sJGBHQLY = "BJDHQ";
                    }                
                }
            }

            // Clone mode is used whenever some material is priced by material market price
            // (BJHQ='2').
            bool bNeedTempCloneToJGB = bForGSXLStandardMode;

            #region //校验存在加工关系的物料行情价格是否一致
           // Runs only in material-market-price mode. Each XLXSBJCLWL row naming a
           // processing-source material (JGYWLID other than '-') must carry the same taxed market
           // price as that source. A mismatch aborts the whole recalculation with an exception
           // before any cost is updated.
           if(bForGSXLStandardMode)
           {
            SQL.Clear();
            SQL.Add(" select XLXSBJCLWL_WLID,A.WL_MC as WLMC,XLXSBJCLWL_JGYWLID,B.WL_MC as JGYWLMC ");
            SQL.Add(" from XLXSBJCLWL ");
            SQL.Add(" left join WL A on A.WL_WLID = XLXSBJCLWL_WLID ");
            SQL.Add(" left join WL B on B.WL_WLID = XLXSBJCLWL_JGYWLID ");
            SQL.Add(" where XLXSBJCLWL_JGYWLID <> '-' ");
            DataSet ds = dberp.OpenDataSet(SQL);    
            // With no processing relations, no prices are loaded and nothing is checked.
            if (ds.Tables[0].Rows.Count>0)
            {
                //行情
                Dictionary<string,double> HSJGMap = new Dictionary<string,double>();
                // lyInfo is appended to the error text only when a quote is given, pointing the
                // user to the quote's material prices as well.
                string lyInfo = "";

                if (!sBJDID.Trim().Equals(""))
                { 
                    //报价单行情
                    lyInfo += "或更新报价单材料行情";                           
                    SQL.Clear();
                    SQL.Add(" select XLXSBJDWLHQ_WLID,");
                    // Prices are derived the same way for untaxed and taxed: when the row's
                    // processing raw material (JGYBJCLID1) is the quote category's copper
                    // material, the price is dTJ*JGBL1 plus the processing fee. Aluminium uses dLJ
                    // in the same way, and any other row uses its stored price. For example,
                    // dTJ=60, JGBL1=0.9 and HSJGF=2 give 56.
                    SQL.Add(string.Format("case when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_WSJGF",SqlLiteral(sTBJCLID),dTJ));
                    SQL.Add(string.Format("     when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_WSJGF",SqlLiteral(sLBJCLID),dLJ));
                    SQL.Add("              else XLXSBJDWLHQ_WSJG end as WSJG, ");
                    SQL.Add(string.Format("case when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_HSJGF",SqlLiteral(sTBJCLID),dTJ));
                    SQL.Add(string.Format("     when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_HSJGF",SqlLiteral(sLBJCLID),dLJ));
                    SQL.Add("              else XLXSBJDWLHQ_HSJG end as HSJG ");
                    SQL.Add(" from XLXSBJDWLHQ where XLXSBJDWLHQ_BJDID = :pBJDID ");
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    DataSet ds1 = dberp.OpenDataSet(SQL);
                    if (ds1.Tables[0].Rows.Count>0)
                    {
                       foreach(DataRow dr in ds1.Tables[0].Rows)
                       {
                           string sWLID = dr["XLXSBJDWLHQ_WLID"].ToString().Trim();
                           // Quote prices are loaded first and the first value per material wins,
                           // so a quote price takes precedence over any day price read below.
                           if(!HSJGMap.ContainsKey(sWLID))
                           {
                               // Only the taxed price is kept; the comparison below uses taxed
                               // prices alone.
                               HSJGMap.Add(sWLID,CMISproConvert.StrToFloat(dr["HSJG"].ToString().Trim()));
                           }
                       }
                    }

                    //日行情
                    SQL.Clear();
                    // Day prices: for each material, among rows with blank XLXSWLHQ_JGBID whose
                    // validity range covers the quote date, the row with the latest start date is
                    // used. A null end date counts as open-ended.
                    SQL.Add(" select WLID,XLXSWLHQ_WSJG,XLXSWLHQ_HSJG ");
                    SQL.Add(" from XLXSWLHQ, ");
                    SQL.Add(" (select XLXSWLHQ_WLID as WLID,max(XLXSWLHQ_YXQS)as maxYXQS ");
                    SQL.Add(" from XLXSWLHQ where XLXSWLHQ_JGBID=' ' ");
                    SQL.Add(" and XLXSWLHQ_YXQS<=:pBJRQ and (XLXSWLHQ_YXQZ>=:pBJRQ or XLXSWLHQ_YXQZ is null) ");
                    SQL.Add(" group by XLXSWLHQ_WLID ");
                    SQL.Add(" ) wlhq ");
                    SQL.Add(" where XLXSWLHQ_JGBID=' ' and XLXSWLHQ_WLID=WLID and XLXSWLHQ_YXQS=maxYXQS ");
                    SQL.ParamByName("pBJRQ").Value =sBJRQ;
                    DataSet ds2 = dberp.OpenDataSet(SQL);
                    if (ds2.Tables[0].Rows.Count>0)
                    {
                       foreach(DataRow dr in ds2.Tables[0].Rows)
                       {
                           string sWLID = dr["WLID"].ToString().Trim();
                           // Day prices only fill in materials that had no quote price.
                           if(!HSJGMap.ContainsKey(sWLID))
                           {
                               HSJGMap.Add(sWLID,CMISproConvert.StrToFloat(dr["XLXSWLHQ_HSJG"].ToString().Trim()));
                           }
                       }
                    }
                }
                else
                {
                    //日行情
                    SQL.Clear();
                    SQL.Add(" select WLID,XLXSWLHQ_WSJG,XLXSWLHQ_HSJG ");
                    SQL.Add(" from XLXSWLHQ, ");
                    SQL.Add(" (select XLXSWLHQ_WLID as WLID,max(XLXSWLHQ_YXQS)as maxYXQS ");
                    SQL.Add(" from XLXSWLHQ where XLXSWLHQ_JGBID=' ' ");
                    SQL.Add(" and XLXSWLHQ_YXQS<=:pBJRQ and (XLXSWLHQ_YXQZ>=:pBJRQ or XLXSWLHQ_YXQZ is null) ");
                    SQL.Add(" group by XLXSWLHQ_WLID ");
                    SQL.Add(" ) wlhq ");
                    SQL.Add(" where XLXSWLHQ_JGBID=' ' and XLXSWLHQ_WLID=WLID and XLXSWLHQ_YXQS=maxYXQS ");
                    // Without a quote, day prices are taken as of today's date, passed as a short
                    // date string.
                    SQL.ParamByName("pBJRQ").Value = DateTime.Now.ToShortDateString().Trim();
                    DataSet ds2 = dberp.OpenDataSet(SQL);
                    if (ds2.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow dr in ds2.Tables[0].Rows)
                        {
                            string sWLID = dr["WLID"].ToString().Trim();
                            if (!HSJGMap.ContainsKey(sWLID))
                            {
                                HSJGMap.Add(sWLID, CMISproConvert.StrToFloat(dr["XLXSWLHQ_HSJG"].ToString().Trim()));
                            }
                        }
                    }
                }
                
                // A missing price counts as 0, and a 0 on either side skips the comparison. Only
                // two known, differing prices raise the error.
                foreach(DataRow dr in ds.Tables[0].Rows)
                {
                    string WLID = dr["XLXSBJCLWL_WLID"].ToString().Trim();
                    double WLPrice = 0.0;
                    if(HSJGMap.ContainsKey(WLID))
                    WLPrice = HSJGMap[WLID];
                    string JGWLID = dr["XLXSBJCLWL_JGYWLID"].ToString().Trim();
                    double JGWLPrice = 0.0;
                    if(HSJGMap.ContainsKey(JGWLID))
                    JGWLPrice = HSJGMap[JGWLID];

                    // For example, prices 10 and 10 pass, 10 and 0 pass, and 10 and 12 throw.
                    if (WLPrice != JGWLPrice && WLPrice != 0 && JGWLPrice!= 0)
                    {
                        // The message names the material id, its name and price, and the source
                        // material's name and price.
                        throw new Exception("【"+ WLID +"|"+ dr["WLMC"].ToString().Trim() + "|"+ WLPrice.ToString()+"】与【" + dr["JGYWLMC"].ToString().Trim() + "|" + JGWLPrice.ToString() +"】存在加工关系，但价格不一致，无法计算，请检查物料行情数据"+lyInfo+"！");
                    }                  
                }
            }
          }
            #endregion

            // Keyed by the quote-material id of each processing raw material. These are filled
            // only in market-price mode, and BuildWLHQJoin later writes them into its SQL as
            // literal prices.
            Dictionary<string, double> htJGYCL_HSJG = new Dictionary<string, double>();    //加工原材料含税价格表行情
            Dictionary<string, double> htJGYCL_WSJG = new Dictionary<string, double>();    //加工原材料未税价格表行情
            if (bNeedTempCloneToJGB)
            {
                // A separate SqlBuilder is used here, leaving the shared SQL untouched. The query
                // keeps only price-table (sJGBID) prices of materials that some XLXSBJCL row names
                // as its processing raw material.
                SqlBuilder sqlJGY = new SqlBuilder(dberp);
                sqlJGY.Add(" select XLXSCLHQ_BJCLID,XLXSCLHQ_HSJG,XLXSCLHQ_WSJG,isnull(JGYBJCLID,' ') as JGYBJCLID ");
                sqlJGY.Add(" from XLXSCLHQ ");
                sqlJGY.Add(" left join ( ");
                sqlJGY.Add(" select distinct XLXSBJCL_JGYBJCLID as JGYBJCLID  ");
                sqlJGY.Add(" from XLXSBJCL where isnull(XLXSBJCL_JGYBJCLID,' ')<>' '");
                sqlJGY.Add(" ) a  on JGYBJCLID=XLXSCLHQ_BJCLID");
                sqlJGY.Add(" where XLXSCLHQ_JGBID=:pJGBID ");
                sqlJGY.Add(" and isnull(JGYBJCLID,' ') <> ' ' ");
                sqlJGY.ParamByName("pJGBID").Value = sJGBID;
                DataSet dsJGY = dberp.OpenDataSet(sqlJGY);
                if (dsJGY.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in dsJGY.Tables[0].Rows)
                    {
                        string sBJCLID = dr["XLXSCLHQ_BJCLID"].ToString().Trim();
                        // If a material has several price rows for the table, the first one read
                        // wins. Both dictionaries are filled together, so they hold the same keys.
                        if (!htJGYCL_HSJG.ContainsKey(sBJCLID))
                        {
                            htJGYCL_HSJG.Add(sBJCLID, CMISproConvert.StrToFloat(dr["XLXSCLHQ_HSJG"].ToString().Trim()));
                            htJGYCL_WSJG.Add(sBJCLID, CMISproConvert.StrToFloat(dr["XLXSCLHQ_WSJG"].ToString().Trim()));
                        }
                    }
                }
            }

            //报价单明细所用的材料清单参数表
            SQL.Clear();
            // Returns one row per distinct parameter table and version that the quote's detail
            // rows reach through their material lists. The table type (CZBLX) decides below
            // whether every column is costed in the first pass.
            SQL.Add("select distinct XLXSCLQD_JGCZBID,XLXSCLQD_JGCZBBBID,XLJGCZBML_CZBLX");
            SQL.Add(" from XLXSBJDMX");
            SQL.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSBJDMX_XLXHID and XLXSCLQD_XLGGID=XLXSBJDMX_XLGGID");
            SQL.Add("                    and XLXSCLQD_XLBZID=XLXSBJDMX_XLBZID and XLXSCLQD_DYDJID=XLXSBJDMX_DYDJID");
            SQL.Add(" left join XLJGCZBML on XLJGCZBML_JGCZBID=XLXSCLQD_JGCZBID");
            SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID");
            SQL.Add("   and isnull(XLXSCLQD_JGCZBID,' ')<>' '");
            SQL.Add(" order by XLXSCLQD_JGCZBID");
            SQL.ParamByName("pBJDID").Value = sBJDID;
            DataSet dsCZB = dberp.OpenDataSet(SQL);
            // Each parameter table is processed on its own: one aggregate merge, then, for non-B
            // tables in market-price mode, a second per-material pass.
            for (int iczk = 0; iczk < dsCZB.Tables[0].Rows.Count; iczk++)
            {
                string sCzbID = dsCZB.Tables[0].Rows[iczk]["XLXSCLQD_JGCZBID"].ToString().Trim();          //参数表
                string sCzbBB = dsCZB.Tables[0].Rows[iczk]["XLXSCLQD_JGCZBBBID"].ToString().Trim();      //参数表版本
                string sCzbLX = dsCZB.Tables[0].Rows[iczk]["XLJGCZBML_CZBLX"].ToString().Trim();          //参数表类型

                //材料列
                SQL.Clear();
                // A column with no matching quote material defaults BJHQ to '1' and BJRCLCB to
                // 'N', so such columns take part in the first merge.
                SQL.Add("select XLJGCZBLM_CLQDL,isnull(XLXSBJCL_BJHQ,'1') as XLXSBJCL_BJHQ,isnull(XLJGCZBLM_BJRCLCB,'N') as XLJGCZBLM_BJRCLCB ");
                SQL.Add(" from XLJGCZBLM");
                SQL.Add(" left join XLXSBJCL on XLXSBJCL_BJCLID=XLJGCZBLM_BJCLID");
                SQL.Add(" where XLJGCZBLM_JGCZBID=:pJGCZBID");
                SQL.Add("   and XLJGCZBLM_JGCZBBBID=:pJGCZBBBID");
                SQL.Add("   and isnull(XLJGCZBLM_CLQDL,' ')<>' '");
                // sLX narrows the columns. QTCLSH keeps columns that are neither DTCL nor named
                // with copper or aluminium characters, and DTCLSH keeps only DTCL columns named
                // with either. Any other value keeps all columns.
                if (sLX == "QTCLSH")
                {
                    SQL.Add(" and isnull(XLJGCZBLM_XLCLZLID,' ') <> 'DTCL' and XLJGCZBLM_CZBLMMC not like '%铜%' and XLJGCZBLM_CZBLMMC not like '%铝%'  ");
                }
                if (sLX == "DTCLSH")
                {
                    SQL.Add(" and isnull(XLJGCZBLM_XLCLZLID,' ') = 'DTCL' and  (XLJGCZBLM_CZBLMMC  like '%铜%' or XLJGCZBLM_CZBLMMC  like '%铝%') ");
                }
                SQL.Add(" order by XLJGCZBLM_CLQDL");
                SQL.ParamByName("pJGCZBID").Value = sCzbID;
                SQL.ParamByName("pJGCZBBBID").Value = sCzbBB;
                DataSet dsClqdl = dberp.OpenDataSet(SQL);

                //B类参数表汇总全部材料列，其它只汇总按材料行情计价的材料列
                bool bAllCL = sCzbLX.Equals("B");
                // For B tables the update qualifies material-list columns with a. and aggregated
                // prices with b.; other tables use unqualified names.
                string sA = bAllCL ? "a." : "";
                string sB = bAllCL ? "b." : "";
                // sEnd closes each cost sum. In the second-pass case it adds 1.0, an offset that
                // AddCostExpr removes with abs(cost)-1.0. For example, a sum of 50 is stored as 51
                // and then becomes 50 plus the per-material part. Otherwise the sum ends with 0.
                string sEnd = (!bAllCL && bNeedTempCloneToJGB) ? "1.0" : "0";

                SQL.Clear();
                SQL.Add(" merge into XLXSCLQD a ");
                SQL.Add(" using  ");
                SQL.Add(" (");
                // The using-subquery yields one row per table and version, with a CLJG<n>/HSJG<n>
                // pair per included column. Each pair is that column's material price summed over
                // XLJGCZBLM rows, or 0 where no price joins or BJRCLCB is 'Y'.
                SQL.Add("  select XLJGCZBLM_JGCZBID as JGCZBID, XLJGCZBLM_JGCZBBBID as JGCZBBBID,");
                for (int i = 0; i < dsClqdl.Tables[0].Rows.Count; i++)
                {
                    string sClqdl = dsClqdl.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim();
                    string sBjhq = dsClqdl.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim();
                    // Included columns: every column of a B table, otherwise only those with
                    // BJHQ='1'. BJHQ='2' columns are left to the second pass.
                    if (bAllCL || sBjhq.Equals("1"))
                    {
                        SQL.Add(string.Format(" sum(case when XLJGCZBLM_CLQDL='{0}' then isnull(XLXSCLHQ_WSJG,0.0) else 0.0 end * case when isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' then 0 else 1 end ) as CLJG{1},", SqlLiteral(sClqdl), ColSuffix(sClqdl)));
                        SQL.Add(string.Format(" sum(case when XLJGCZBLM_CLQDL='{0}' then isnull(XLXSCLHQ_HSJG,0.0) else 0.0 end * case when isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' then 0 else 1 end ) as HSJG{1},", SqlLiteral(sClqdl), ColSuffix(sClqdl)));
                    }
                }
                // The constant MJBZ column ends the select list, so every generated column can end
                // with a comma.
                SQL.Add("   ' ' as MJBZ ");
                SQL.Add("  from XLJGCZBLM ");
                // Adds the join that exposes XLXSCLHQ_WSJG and XLXSCLHQ_HSJG for XLJGCZBLM_BJCLID
                // under the chosen price source, and sets the parameters that join needs.
                AddCLHQJoin(SQL, sJGBHQLY, sBJFLID, sBJRQ, sJGBID, sBJDID);
                SQL.Add("  where XLJGCZBLM_JGCZBID=:pJGCZBID");
                SQL.Add("    and XLJGCZBLM_JGCZBBBID=:pJGCZBBBID");
                SQL.Add("    and isnull(XLJGCZBLM_CLQDL,' ')<>' '");
                SQL.Add("  group by XLJGCZBLM_JGCZBID,XLJGCZBLM_JGCZBBBID");
                SQL.Add("   ) b ");
                SQL.Add(" on( ");
                // Matching is limited to rows of this table and version. Through AddBJDMXExists it
                // is further limited to rows whose model, spec, standard and voltage appear in the
                // quote's detail.
                SQL.Add("  a.XLXSCLQD_JGCZBID=:pJGCZBID and a.XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                SQL.Add(" and a.XLXSCLQD_JGCZBID=b.JGCZBID and a.XLXSCLQD_JGCZBBBID=b.JGCZBBBID ");
                AddBJDMXExists(SQL, sBJDID, "a.");
                SQL.Add(" ) ");
                // Untaxed cost = Σ quantity × price × (1 + loss%/100) × ratio over the included
                // columns, plus sEnd. For example, SL=2, CLJG=10, SHL=5 and CLJGBL=1 give 21. With
                // no included column, the cost becomes just sEnd.
                SQL.Add(" when matched then update set a.XLXSCLQD_JGBWSCB= ");
                SQL.Add(" ( ");
                for (int i = 0; i < dsClqdl.Tables[0].Rows.Count; i++)
                {
                    string sClqdl = dsClqdl.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim();
                    string sBjhq = dsClqdl.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim();
                    if (bAllCL || sBjhq.Equals("1"))
                        SQL.Add(string.Format("{1}XLXSCLQD_SL{0}*{2}CLJG{0}*(1+{1}XLXSCLQD_SHL{0}/100)*{1}XLXSCLQD_CLJGBL{0}+", ColSuffix(sClqdl), sA, sB));
                }
                SQL.Add(sEnd + "), ");
                // The taxed cost mirrors the untaxed one, using the HSJG prices.
                SQL.Add(" a.XLXSCLQD_JGBHSCB=");
                SQL.Add(" ( ");
                for (int i = 0; i < dsClqdl.Tables[0].Rows.Count; i++)
                {
                    string sClqdl = dsClqdl.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim();
                    string sBjhq = dsClqdl.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim();
                    if (bAllCL || sBjhq.Equals("1"))
                        SQL.Add(string.Format("{1}XLXSCLQD_SL{0}*{2}HSJG{0}*(1+{1}XLXSCLQD_SHL{0}/100)*{1}XLXSCLQD_CLJGBL{0}+", ColSuffix(sClqdl), sA, sB));
                }
                SQL.Add(sEnd + ") ");
                SQL.ParamByName("pJGCZBID").Value = sCzbID;
                SQL.ParamByName("pJGCZBBBID").Value = sCzbBB;
                // This first merge runs for every parameter table. Outside market-price mode, it
                // alone sets the costs.
                dberp.ExecSQL(SQL);

                // B tables were fully costed above, and outside market-price mode the second pass
                // is skipped as well.
                if (bAllCL || !bNeedTempCloneToJGB)
                    continue;

                //按物料行情计价的材料列，成本按材料清单物料的行情累加；行情缺失时成本置为负数
                List<string> alWLCols = new List<string>();
                for (int i = 0; i < dsClqdl.Tables[0].Rows.Count; i++)
                {
                    string sClqdl = dsClqdl.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim();
                    string sBjhq = dsClqdl.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim();
                    string sBjrclcb = dsClqdl.Tables[0].Rows[i]["XLJGCZBLM_BJRCLCB"].ToString().Trim();
                    if (sBjhq.Equals("2") && !sBjrclcb.Equals("Y"))
                        alWLCols.Add(ColSuffix(sClqdl));
                }

                // Up to 20 columns are joined in a single statement; more go through batched
                // temporary rows. With zero columns this path still runs, and then only applies
                // the sign rule and removes the 1.0 offset.
                if (alWLCols.Count <= 20)
                {
                    SQL.Clear();
                    SQL.Add(" merge into XLXSCLQD a ");
                    SQL.Add(" using  ");
                    SQL.Add(" (");
                    // The subquery yields one row per material-list row, keyed by model, spec,
                    // standard and voltage. It carries WSJG<n>/HSJG<n> per column, taken from that
                    // row's material in XLXSCLQDWL_WLID<n>.
                    SQL.Add("  select XLXSCLQD_XLXHID as XLXHID,XLXSCLQD_XLGGID as XLGGID,XLXSCLQD_XLBZID as XLBZID, XLXSCLQD_DYDJID as DYDJID, ");
                    foreach (string sCol in alWLCols)
                        SQL.Add(BuildWLHQColumns(sCol, sJGBHQLY));
                    SQL.Add("  ' ' as MJBZ ");
                    SQL.Add("  from XLXSCLQD");
                    // XLXSCLQDWL links each material-list row (table, version, sequence, DRHH) to
                    // the material used in each column.
                    SQL.Add("  left join XLXSCLQDWL on XLXSCLQDWL_JGCZBID=XLXSCLQD_JGCZBID and XLXSCLQDWL_JGCZBBBID=XLXSCLQD_JGCZBBBID and XLXSCLQDWL_JGCZBXH=XLXSCLQD_JGCZBXH and XLXSCLQDWL_DRHH=XLXSCLQD_DRHH");
                    foreach (string sCol in alWLCols)
                    {
                        SQL.Add(BuildWLHQJoin(sCol, sJGBHQLY, sTBJCLID, dTJ, sLBJCLID, dLJ, htJGYCL_WSJG, htJGYCL_HSJG));
                        // The parameters set here match the placeholders BuildWLHQJoin just
                        // emitted (:pRQ and :pBJDID, :pJGBID_JJFP, or :pRQ alone).
                        SetWLHQParams(SQL, sJGBHQLY, sBJDID, sJGBID, sBJRQ);
                    }
                    SQL.Add("  where XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID ");
                    SQL.Add("   ) b ");
                    SQL.Add(" on( ");
                    SQL.Add("  a.XLXSCLQD_JGCZBID=:pJGCZBID and a.XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                    SQL.Add(" and a.XLXSCLQD_XLXHID=b.XLXHID and a.XLXSCLQD_XLGGID=b.XLGGID ");
                    SQL.Add(" and XLBZID=XLXSCLQD_XLBZID and DYDJID=XLXSCLQD_DYDJID ");
                    AddBJDMXExists(SQL, sBJDID, "a.");
                    SQL.Add(" ) ");
                    // AddCostExpr leaves its expression open; the trailing "0)" ends the sum and
                    // closes the bracket.
                    SQL.Add(" when matched then update set a.XLXSCLQD_JGBWSCB= ");
                    AddCostExpr(SQL, alWLCols, "XLXSCLQD_JGBWSCB", "WSJG");
                    SQL.Add("0), ");
                    SQL.Add(" XLXSCLQD_JGBHSCB=");
                    AddCostExpr(SQL, alWLCols, "XLXSCLQD_JGBHSCB", "HSJG");
                    SQL.Add("0)");
                    SQL.ParamByName("pJGCZBID").Value = sCzbID;
                    SQL.ParamByName("pJGCZBBBID").Value = sCzbBB;
                    dberp.ExecSQL(SQL);
                }
                else
                {
                    //材料列过多时，分批取行情写入临时表后再计算
                    DateTime dtNow = MISproUtils.GetServerTime();
                    // The run id is the current maximum of V_XLXSCLQDWLHQ_ID plus one. Every
                    // temporary row of this run carries it, so the later merges and the final
                    // delete touch only these rows. dtNow is the server time stamped on them.
                    int iID = CMISproDataBase.GetMaxXH("DBERP", "V_XLXSCLQDWLHQ", "V_XLXSCLQDWLHQ_ID", "") + 1;

                    // Two temporary rows are made per material-list row: HSBZ 'N' receives untaxed
                    // prices and 'Y' taxed ones. Only rows with XLXSCLQD_WPID='ZZZZ' are copied,
                    // so on this path only those get the second-pass cost.
                    foreach (string sHSBZ in new string[] { "N", "Y" })
                    {
                        SQL.Clear();
                        SQL.Add("insert into V_XLXSCLQDWLHQ(V_XLXSCLQDWLHQ_ID,V_XLXSCLQDWLHQ_TIMESTAMP,V_XLXSCLQDWLHQ_JGCZBID,V_XLXSCLQDWLHQ_JGCZBBBID,V_XLXSCLQDWLHQ_JGCZBXH,V_XLXSCLQDWLHQ_DRHH,V_XLXSCLQDWLHQ_HSBZ)" +
                                " select :pID,:pTime,XLXSCLQD_JGCZBID, XLXSCLQD_JGCZBBBID,XLXSCLQD_JGCZBXH,XLXSCLQD_DRHH,:pHSBZ  from XLXSCLQD" +
                                " where XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID and XLXSCLQD_WPID='ZZZZ' ");
                        AddBJDMXExists(SQL, sBJDID, "");
                        SQL.ParamByName("pID").Value = iID;
                        SQL.ParamByName("pTime").Value = dtNow;
                        SQL.ParamByName("pHSBZ").Value = sHSBZ;
                        SQL.ParamByName("pJGCZBID").Value = sCzbID;
                        SQL.ParamByName("pJGCZBBBID").Value = sCzbBB;
                        dberp.ExecSQL(SQL);
                    }

                    // The merge text is split into fixed head, from and on parts, so per batch
                    // only the column list, joins and SET items vary.
                    string sMergeHead = " merge into V_XLXSCLQDWLHQ a  using ( select XLXSCLQD_JGCZBID,XLXSCLQD_JGCZBBBID,XLXSCLQD_JGCZBXH,XLXSCLQD_DRHH, ";
                    string sMergeFrom = " ' ' as MJBZ   from XLXSCLQD   left join XLXSCLQDWL on XLXSCLQDWL_JGCZBID=XLXSCLQD_JGCZBID and XLXSCLQDWL_JGCZBBBID=XLXSCLQD_JGCZBBBID and XLXSCLQDWL_JGCZBXH=XLXSCLQD_JGCZBXH and XLXSCLQDWL_DRHH=XLXSCLQD_DRHH ";
                    foreach (string sHSBZ in new string[] { "Y", "N" })
                    {
                        //含税行情写入HSBZ='Y'的行，未税行情写入HSBZ='N'的行
                        string sPriceAlias = sHSBZ.Equals("Y") ? "HSJG" : "WSJG";
                        // The SET clause starts by rewriting HSBZ to its own value, so every batch
                        // SET item can begin with a comma.
                        string sMergeOn = "  where XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID and XLXSCLQD_WPID='ZZZZ'    ) b  on(  V_XLXSCLQDWLHQ_ID=:pID and XLXSCLQD_JGCZBID=V_XLXSCLQDWLHQ_JGCZBID and XLXSCLQD_JGCZBBBID=V_XLXSCLQDWLHQ_JGCZBBBID and XLXSCLQD_JGCZBXH=V_XLXSCLQDWLHQ_JGCZBXH and XLXSCLQD_DRHH=V_XLXSCLQDWLHQ_DRHH and V_XLXSCLQDWLHQ_HSBZ=:pHSBZ   )  when matched then update set  V_XLXSCLQDWLHQ_HSBZ='" + sHSBZ + "' ";
                        string sCols = string.Empty;
                        string sJoins = string.Empty;
                        string sSets = string.Empty;
                        // Columns are written in batches of 20 per statement. For example, 45
                        // columns give merges after columns 20, 40 and 45: three per HSBZ value,
                        // six in all.
                        for (int j = 0; j < alWLCols.Count; j++)
                        {
                            sCols += BuildWLHQColumns(alWLCols[j], sJGBHQLY);
                            sJoins += BuildWLHQJoin(alWLCols[j], sJGBHQLY, sTBJCLID, dTJ, sLBJCLID, dLJ, htJGYCL_WSJG, htJGYCL_HSJG);
                            // Each temporary price column V_XLXSCLQDWLHQ_JG<n> takes the taxed or
                            // untaxed price, depending on the HSBZ of the rows this merge matches.
                            sSets += string.Format(" ,V_XLXSCLQDWLHQ_JG{0} = {1}{0} ", alWLCols[j], sPriceAlias);
                            if ((j + 1) % 20 == 0 || j == alWLCols.Count - 1)
                            {
                                SQL.Clear();
                                SQL.Add(sMergeHead);
                                SQL.Add(sCols);
                                SQL.Add(sMergeFrom);
                                SQL.Add(sJoins);
                                SQL.Add(sMergeOn);
                                SQL.Add(sSets);
                                SetWLHQParams(SQL, sJGBHQLY, sBJDID, sJGBID, sBJRQ);
                                SQL.ParamByName("pID").Value = iID;
                                SQL.ParamByName("pHSBZ").Value = sHSBZ;
                                SQL.ParamByName("pJGCZBID").Value = sCzbID;
                                SQL.ParamByName("pJGCZBBBID").Value = sCzbBB;
                                dberp.ExecSQL(SQL);
                                // The buffers are reset after each executed batch, so the next
                                // batch builds its own column list, joins and SET items.
                                sCols = string.Empty;
                                sJoins = string.Empty;
                                sSets = string.Empty;
                            }
                        }
                    }

                    // Untaxed costs read the HSBZ 'N' rows and taxed costs the 'Y' rows. Both use
                    // the same offset and sign rule as the direct path.
                    MergeTempCost(dberp, SQL, alWLCols, "XLXSCLQD_JGBWSCB", "WSJG", "V_XLXSCLQDWLHQ_HSBZ<>'Y'", iID, sCzbID, sCzbBB, sBJDID);
                    MergeTempCost(dberp, SQL, alWLCols, "XLXSCLQD_JGBHSCB", "HSJG", "V_XLXSCLQDWLHQ_HSBZ='Y'", iID, sCzbID, sCzbBB, sBJDID);

                    // The run's temporary rows are removed once both costs are written. If an
                    // earlier statement throws, this delete is not reached.
                    SQL.Clear();
                    SQL.Add("delete from V_XLXSCLQDWLHQ where V_XLXSCLQDWLHQ_ID=:pID ");
                    SQL.ParamByName("pID").Value = iID;
                    dberp.ExecSQL(SQL);
                }
            }
        }

        /// <summary>
        /// 文本值中的单引号转义后再拼入SQL
        /// </summary>
        private static string SqlLiteral(string sValue)
        {
            // Null yields an empty string; otherwise each single quote is doubled, so O'X becomes
            // O''X and can sit inside a quoted SQL literal.
            return sValue == null ? "" : sValue.Replace("'", "''");
        }

        /// <summary>
        /// 材料列名去掉“第”“列”后作为字段后缀
        /// </summary>
        private static string ColSuffix(string sClqdl)
        {
            // Every 第 and 列 character is removed, so 第3列 becomes 3. That suffix then forms column
            // names such as XLXSCLQD_SL3, CLJG3 or V_XLXSCLQDWLHQ_JG3.
            return sClqdl.Replace("第", "").Replace("列", "");
        }

        /// <summary>
        /// 限定为报价单明细中的型号规格
        /// </summary>
        private static void AddBJDMXExists(SqlBuilder SQL, string sBJDID, string sPrefix)
        {
            // With a blank quote id nothing is added, and the caller's statement then covers every
            // row of the parameter table. sPrefix qualifies the material-list columns: 'a.' inside
            // merges, empty in the temporary-row insert. The clause begins with 'and', so the
            // caller must already have a condition before it.
            if (!sBJDID.Trim().Equals(""))
            {
                SQL.Add(" and  exists (");
                SQL.Add("select 1 ");
                SQL.Add(" from XLXSBJDMX");
                SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID");
                SQL.Add(string.Format("   and XLXSBJDMX_XLXHID={0}XLXSCLQD_XLXHID and XLXSBJDMX_XLGGID={0}XLXSCLQD_XLGGID", sPrefix));
                SQL.Add(string.Format("   and XLXSBJDMX_XLBZID={0}XLXSCLQD_XLBZID and XLXSBJDMX_DYDJID={0}XLXSCLQD_DYDJID", sPrefix));
                SQL.Add(" ) ");
                // :pBJDID is set only when the clause is added.
                SQL.ParamByName("pBJDID").Value = sBJDID;
            }
        }

        /// <summary>
        /// 按行情来源关联材料行情（XLXSCLHQ_WSJG、XLXSCLHQ_HSJG）
        /// </summary>
        private static void AddCLHQJoin(SqlBuilder SQL, string sJGBHQLY, string sBJFLID, string sBJRQ, string sJGBID, string sBJDID)
        {
            // Each branch joins a source exposing XLXSCLHQ_BJCLID, XLXSCLHQ_WSJG and XLXSCLHQ_HSJG
            // for XLJGCZBLM_BJCLID, so the sums in UpdateCLSH use the same names whatever the
            // source. Any unrecognised source falls through to the price-table branch.
            if (sJGBHQLY.Equals("BJRCLHQ"))
            {
                // BJRCLHQ: materials listed for the quote category take the latest price among
                // XLXSCLHQ rows with JGBID 'ZZZZZZZZ' valid on the quote date. All other materials
                // take their row in price table :pJGBID.
                SQL.Add("      left join ");
                SQL.Add("      (");
                SQL.Add("               select XLXSBJCL_BJCLID as XLXSCLHQ_BJCLID,");
                SQL.Add("               case when isnull(XLXSBJFLBJRHQCL_BJCLID,' ')<>' ' then bjrclhq.CLJG else jgbclhq.CLJG end as XLXSCLHQ_WSJG, ");
                SQL.Add("               case when isnull(XLXSBJFLBJRHQCL_BJCLID,' ')<>' ' then bjrclhq.HSJG else jgbclhq.HSJG end as XLXSCLHQ_HSJG  ");
                SQL.Add("               from XLXSBJCL");
                SQL.Add("               left join XLXSBJFLBJRHQCL on XLXSBJFLBJRHQCL_BJFLID=:pBJFLID and XLXSBJFLBJRHQCL_BJCLID=XLXSBJCL_BJCLID");
                SQL.Add("               left join (");
                SQL.Add("                    select BJCLID,XLXSCLHQ_WSJG as CLJG,XLXSCLHQ_HSJG as HSJG");
                SQL.Add("                    from XLXSCLHQ,");
                SQL.Add("                    (");
                // For each material, this finds the latest start date among rows whose validity
                // covers the date; a null end date counts as open-ended.
                SQL.Add("                     select XLXSCLHQ_BJCLID as BJCLID,max(XLXSCLHQ_YXQS)as maxYXQS");
                SQL.Add("                       from XLXSCLHQ");
                SQL.Add("                      where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                SQL.Add("                        and XLXSCLHQ_YXQS<=:pBJRQ and(XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null)");
                SQL.Add("                     group by XLXSCLHQ_BJCLID");
                SQL.Add("                    ) a");
                SQL.Add("                    where XLXSCLHQ_JGBID='ZZZZZZZZ' ");
                SQL.Add("                    and XLXSCLHQ_BJCLID=BJCLID");
                SQL.Add("                    and XLXSCLHQ_YXQS=maxYXQS");
                SQL.Add("               )bjrclhq on bjrclhq.BJCLID=XLXSBJCL_BJCLID");
                SQL.Add("               left join (");
                SQL.Add("                    select XLXSCLHQ_BJCLID as BJCLID,XLXSCLHQ_WSJG as CLJG,XLXSCLHQ_HSJG as HSJG");
                SQL.Add("                    from XLXSCLHQ");
                SQL.Add("                    where XLXSCLHQ_JGBID<>'ZZZZZZZZ' and XLXSCLHQ_JGBID=:pJGBID");
                SQL.Add("               )jgbclhq on jgbclhq.BJCLID=XLXSBJCL_BJCLID");
                SQL.Add("       ) JGB on JGB.XLXSCLHQ_BJCLID=XLJGCZBLM_BJCLID");
                SQL.ParamByName("pBJFLID").Value = sBJFLID;
                SQL.ParamByName("pBJRQ").Value = sBJRQ;
                SQL.ParamByName("pJGBID").Value = sJGBID;
            }
            else if (sJGBHQLY.Equals("BJRHQ"))
            {
                // BJRHQ: every material takes the latest valid 'ZZZZZZZZ' price on the quote date,
                // with no price-table fallback. Materials without such a price join no row and sum
                // as 0.
                SQL.Add("      left join ");
                SQL.Add("      (");
                SQL.Add("                    select XLXSCLHQ_BJCLID,XLXSCLHQ_WSJG,XLXSCLHQ_HSJG");
                SQL.Add("                    from XLXSCLHQ,");
                SQL.Add("                    (");
                SQL.Add("                     select XLXSCLHQ_BJCLID as BJCLID,max(XLXSCLHQ_YXQS)as maxYXQS");
                SQL.Add("                       from XLXSCLHQ");
                SQL.Add("                      where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                SQL.Add("                        and XLXSCLHQ_YXQS<=:pBJRQ and(XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null)");
                SQL.Add("                     group by XLXSCLHQ_BJCLID");
                SQL.Add("                    ) a");
                SQL.Add("                    where XLXSCLHQ_JGBID='ZZZZZZZZ' ");
                SQL.Add("                    and XLXSCLHQ_BJCLID=BJCLID");
                SQL.Add("                    and XLXSCLHQ_YXQS=maxYXQS");
                SQL.Add("       ) JGB on JGB.XLXSCLHQ_BJCLID=XLJGCZBLM_BJCLID");
                SQL.ParamByName("pBJRQ").Value = sBJRQ;
            }
            else if (sJGBHQLY.Equals("BJDHQ"))
            {
                // BJDHQ: the prices stored on this quote in XLXSBJDCLHQ.
                SQL.Add("      left join ");
                SQL.Add("      (");
                SQL.Add("        select XLXSBJDCLHQ_BJCLID as XLXSCLHQ_BJCLID,XLXSBJDCLHQ_WSJG as XLXSCLHQ_WSJG,XLXSBJDCLHQ_HSJG as XLXSCLHQ_HSJG");
                SQL.Add("          from XLXSBJDCLHQ");
                SQL.Add("         where XLXSBJDCLHQ_BJDID=:pBJDID");
                SQL.Add("       ) JGB on JGB.XLXSCLHQ_BJCLID=XLJGCZBLM_BJCLID");
                SQL.ParamByName("pBJDID").Value = sBJDID;
            }
            else
            {
                // JGBHQ and any other value join the rows of price table :pJGBID directly.
                SQL.Add("  left join XLXSCLHQ on XLXSCLHQ_JGBID=:pJGBID and XLXSCLHQ_BJCLID=XLJGCZBLM_BJCLID");
                SQL.ParamByName("pJGBID").Value = sJGBID;
            }
        }

        /// <summary>
        /// 材料列的物料行情取值字段
        /// </summary>
        private static string BuildWLHQColumns(string sCol, string sJGBHQLY)
        {
            // For BJDHQ, a material found among the quote's prices (d<n>) uses them, with a null
            // price read as 0. Otherwise the day price (c<n>) is used, also 0 when missing.
            // AddCostExpr treats that 0 as a missing price.
            if (sJGBHQLY.Equals("BJDHQ"))
            {
                return string.Format("case when isnull(d{0}.XLXSBJDWLHQ_WLID,' ')<>' ' then isnull(d{0}.WSJG,0) else isnull(c{0}.WSJG,0) end as WSJG{0}, ", sCol)
                     + string.Format("case when isnull(d{0}.XLXSBJDWLHQ_WLID,' ')<>' ' then isnull(d{0}.HSJG,0) else isnull(c{0}.HSJG,0) end as HSJG{0}, ", sCol);
            }
            // Other sources read only c<n>. Each item ends with a comma that the caller's MJBZ
            // column absorbs.
            return string.Format("  isnull(c{0}.XLXSWLHQ_WSJG,0) as WSJG{0},isnull(c{0}.XLXSWLHQ_HSJG,0) as HSJG{0},", sCol);
        }

        /// <summary>
        /// 材料列的物料行情关联（报价单行情优先，其次报价日行情；或价格表行情）
        /// </summary>
        private static string BuildWLHQJoin(string sCol, string sJGBHQLY, string sTBJCLID, double dTJ, string sLBJCLID, double dLJ,
            Dictionary<string, double> htWSJG, Dictionary<string, double> htHSJG)
        {
            // Each column gets its own aliases (d<n>, c<n>, a<n>), so several columns can be
            // joined in one statement. Every join matches on that column's material,
            // XLXSCLQDWL_WLID<n>.
            string sJoin = "";
            if (sJGBHQLY.Equals("BJDHQ"))
            {
                sJoin += " left join ";
                sJoin += " (";
                sJoin += "  select XLXSBJDWLHQ_WLID,";
                // Quote prices d<n> use the same copper/aluminium formula as the consistency
                // check, with the quote's dTJ and dLJ written into the SQL as numbers.
                sJoin += string.Format("case when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_WSJGF", SqlLiteral(sTBJCLID), dTJ);
                sJoin += string.Format("     when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_WSJGF", SqlLiteral(sLBJCLID), dLJ);
                sJoin += "              else XLXSBJDWLHQ_WSJG end as WSJG, ";
                sJoin += string.Format("case when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_HSJGF", SqlLiteral(sTBJCLID), dTJ);
                sJoin += string.Format("     when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_HSJGF", SqlLiteral(sLBJCLID), dLJ);
                sJoin += "              else XLXSBJDWLHQ_HSJG end as HSJG ";
                sJoin += "    from XLXSBJDWLHQ";
                sJoin += "    left join XLXSBJCLWL on XLXSBJCLWL_WLID=XLXSBJDWLHQ_WLID";
                sJoin += "    left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSBJCLWL_BJCLID";
                sJoin += "   where XLXSBJDWLHQ_BJDID=:pBJDID";
                sJoin += string.Format(") d{0} on d{0}.XLXSBJDWLHQ_WLID=XLXSCLQDWL_WLID{0} ", sCol);
                sJoin += " left join";
                sJoin += " (";
                sJoin += "  select XLXSWLHQ_WLID,";
                // Day prices c<n> take, per material, the latest row with blank JGBID valid on
                // :pRQ, and apply the same copper/aluminium formula.
                sJoin += string.Format("case when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1='{0}' then {1}*XLXSWLHQ_JGBL1+XLXSWLHQ_WSJGF", SqlLiteral(sTBJCLID), dTJ);
                sJoin += string.Format("     when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1='{0}' then {1}*XLXSWLHQ_JGBL1+XLXSWLHQ_WSJGF", SqlLiteral(sLBJCLID), dLJ);
                sJoin += "              else XLXSWLHQ_WSJG end as WSJG, ";
                sJoin += string.Format("case when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1='{0}' then {1}*XLXSWLHQ_JGBL1+XLXSWLHQ_HSJGF", SqlLiteral(sTBJCLID), dTJ);
                sJoin += string.Format("     when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1='{0}' then {1}*XLXSWLHQ_JGBL1+XLXSWLHQ_HSJGF", SqlLiteral(sLBJCLID), dLJ);
                sJoin += "              else XLXSWLHQ_HSJG end as HSJG ";
                sJoin += "    from XLXSWLHQ,";
                sJoin += "    (";
                sJoin += "     select XLXSWLHQ_WLID as WLID,max(XLXSWLHQ_YXQS)as maxYXQS";
                sJoin += "       from XLXSWLHQ";
                sJoin += "      where XLXSWLHQ_JGBID=' '";
                sJoin += "        and XLXSWLHQ_YXQS<=:pRQ and (XLXSWLHQ_YXQZ>=:pRQ or XLXSWLHQ_YXQZ is null)";
                sJoin += "      group by XLXSWLHQ_WLID";
                sJoin += string.Format(") a{0} ", sCol);
                sJoin += "    left join XLXSBJCLWL on XLXSBJCLWL_WLID=WLID";
                sJoin += "    left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSBJCLWL_BJCLID";
                sJoin += "  where XLXSWLHQ_JGBID=' ' and XLXSWLHQ_WLID=WLID and XLXSWLHQ_YXQS=maxYXQS";
                sJoin += string.Format(") c{0} on c{0}.XLXSWLHQ_WLID=XLXSCLQDWL_WLID{0} ", sCol);
            }
            else
            {
                sJoin += " left join";
                sJoin += " (";
                sJoin += "  select XLXSWLHQ_WLID,";
                // For other sources, processing raw materials found in the price table replace the
                // stored price with price-table price × JGBL1 + fee. For example, a raw material
                // at 40 with JGBL1=0.5 and WSJGF=3 gives 23. With no dictionary entries, the
                // stored prices are used.
                if (htWSJG.Count > 0)
                {
                    //加工原材料按价格表行情计价
                    sJoin += " case ";
                    foreach (string key in htWSJG.Keys)
                    {
                        sJoin += string.Format(" when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1='{0}' then {1}*XLXSWLHQ_JGBL1+XLXSWLHQ_WSJGF", SqlLiteral(key), htWSJG[key]);
                    }
                    sJoin += " else XLXSWLHQ_WSJG end as XLXSWLHQ_WSJG, ";
                }
                else
                {
                    sJoin += " XLXSWLHQ_WSJG, ";
                }

                if (htHSJG.Count > 0)
                {
                    sJoin += " case ";
                    foreach (string key in htHSJG.Keys)
                    {
                        sJoin += string.Format(" when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1='{0}' then {1}*XLXSWLHQ_JGBL1+XLXSWLHQ_HSJGF", SqlLiteral(key), htHSJG[key]);
                    }
                    sJoin += " else XLXSWLHQ_HSJG end as XLXSWLHQ_HSJG ";
                }
                else
                {
                    sJoin += " XLXSWLHQ_HSJG ";
                }
                sJoin += "   from XLXSWLHQ";
                sJoin += "    left join XLXSBJCLWL on XLXSBJCLWL_WLID=XLXSWLHQ_WLID";
                sJoin += "    left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSBJCLWL_BJCLID";
                sJoin += "      where 1=1";
                // The filter depends on PriceFactorList.NeedPriceAllocation(). SetWLHQParams
                // checks it again to set the matching parameter, so both calls must return the
                // same answer.
                if (PriceFactorList.NeedPriceAllocation())
                {
                    sJoin += "    and XLXSWLHQ_JGBID=:pJGBID_JJFP";
                }
                else
                {
                    // Without price allocation, rows with blank JGBID whose validity covers :pRQ
                    // are used.
                    sJoin += "    and XLXSWLHQ_JGBID=' '";
                    sJoin += "    and XLXSWLHQ_YXQS<=:pRQ and (XLXSWLHQ_YXQZ>=:pRQ or XLXSWLHQ_YXQZ is null)";
                }
                sJoin += string.Format(") c{0} on c{0}.XLXSWLHQ_WLID=XLXSCLQDWL_WLID{0} ", sCol);
            }
            return sJoin;
        }

        /// <summary>
        /// 物料行情关联所需参数
        /// </summary>
        private static void SetWLHQParams(SqlBuilder SQL, string sJGBHQLY, string sBJDID, string sJGBID, string sBJRQ)
        {
            // The branches mirror BuildWLHQJoin so every placeholder it emitted gets a value: :pRQ
            // and :pBJDID for BJDHQ, :pJGBID_JJFP with price allocation, otherwise :pRQ.
            if (sJGBHQLY.Equals("BJDHQ"))
            {
                // The quote source uses day prices valid on the quote date for materials without
                // quote prices, as the consistency check does.
                SQL.ParamByName("pRQ").Value = sBJRQ;
                SQL.ParamByName("pBJDID").Value = sBJDID;
            }
            else if (PriceFactorList.NeedPriceAllocation())
            {
                SQL.ParamByName("pJGBID_JJFP").Value = sJGBID;
            }
            else
            {
                // Outside BJDHQ, day prices are taken as of today rather than the quote date.
                SQL.ParamByName("pRQ").Value = DateTime.Now.ToShortDateString();
            }
        }

        /// <summary>
        /// 成本 = 原成本-1 + Σ数量*(1+损耗率)*加工比例*行情；有数量但无行情时结果为负
        /// </summary>
        private static void AddCostExpr(SqlBuilder SQL, List<string> alWLCols, string sCostField, string sPriceAlias)
        {
            // The expression is left open; the caller adds "0)" to end the sum. A cost that is
            // already negative, or any column with quantity > 0 but a price of 0 or null, makes
            // the result negative as a missing-price flag.
            SQL.Add(" (case when " + sCostField + " < 0 then (-1) ");
            foreach (string sCol in alWLCols)
            {
                SQL.Add(string.Format(" when (XLXSCLQD_SL{0} > 0 and isnull({1}{0},0) = 0) then (-1) ", sCol, sPriceAlias));
            }
            SQL.Add(" else 1 end)*  ");
            // abs(cost)-1.0 removes the 1.0 offset added by the first merge. For example, a stored
            // cost of 51 plus a column with SL=2, SHL=5, CLJGBL=1 and price 10 gives
            // 1*(51-1+21)=71. With that price missing, the result is -1*(51-1+0)=-50.
            SQL.Add(" (abs(" + sCostField + ")-1.0+ ");
            foreach (string sCol in alWLCols)
            {
                SQL.Add(string.Format("XLXSCLQD_SL{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}*isnull({1}{0},0)+", sCol, sPriceAlias));
            }
        }

        /// <summary>
        /// 用临时表中的物料行情更新材料清单成本
        /// </summary>
        private static void MergeTempCost(TDatabase dberp, SqlBuilder SQL, List<string> alWLCols, string sCostField, string sPriceAlias,
            string sHSBZCond, int iID, string sCzbID, string sCzbBB, string sBJDID)
        {
            // Rebuilds the cost from the temporary rows of run iID selected by sHSBZCond, renaming
            // V_XLXSCLQDWLHQ_JG<n> to the alias AddCostExpr expects.
            SQL.Clear();
            SQL.Add(" merge into XLXSCLQD a ");
            SQL.Add(" using  ");
            SQL.Add(" (");
            SQL.Add("  select V_XLXSCLQDWLHQ_ID,V_XLXSCLQDWLHQ_JGCZBID,V_XLXSCLQDWLHQ_JGCZBBBID,V_XLXSCLQDWLHQ_DRHH, ");
            foreach (string sCol in alWLCols)
            {
                SQL.Add(string.Format(" V_XLXSCLQDWLHQ_JG{0} as {1}{0}, ", sCol, sPriceAlias));
            }
            SQL.Add("  V_XLXSCLQDWLHQ_JGCZBXH  ");
            SQL.Add("  from V_XLXSCLQDWLHQ");
            SQL.Add("  where V_XLXSCLQDWLHQ_JGCZBID=:pJGCZBID and V_XLXSCLQDWLHQ_JGCZBBBID=:pJGCZBBBID and " + sHSBZCond + " and V_XLXSCLQDWLHQ_ID=:pID ");
            SQL.Add("   ) b ");
            SQL.Add(" on( ");
            SQL.Add("  a.XLXSCLQD_JGCZBID=:pJGCZBID and a.XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
            // Rows match on table, version, DRHH and sequence, plus the quote-detail restriction;
            // the run-id and HSBZ filters sit inside the subquery.
            SQL.Add("  and a.XLXSCLQD_JGCZBID=V_XLXSCLQDWLHQ_JGCZBID and a.XLXSCLQD_JGCZBBBID=V_XLXSCLQDWLHQ_JGCZBBBID ");
            SQL.Add("  and  a.XLXSCLQD_DRHH=V_XLXSCLQDWLHQ_DRHH and a.XLXSCLQD_JGCZBXH=V_XLXSCLQDWLHQ_JGCZBXH ");
            AddBJDMXExists(SQL, sBJDID, "a.");
            SQL.Add(" ) ");
            // The trailing "0) " closes the expression left open by AddCostExpr.
            SQL.Add(" when matched then update set a." + sCostField + "= ");
            AddCostExpr(SQL, alWLCols, sCostField, sPriceAlias);
            SQL.Add("0) ");
            SQL.ParamByName("pID").Value = iID;
            SQL.ParamByName("pJGCZBID").Value = sCzbID;
            SQL.ParamByName("pJGCZBBBID").Value = sCzbBB;
            dberp.ExecSQL(SQL);
        }
    }
}
