/*
 * Builds and runs the SQL that lists every material row of XLXSBJCL for a quote document, together
 * with its effective prices, choosing one of several query texts from the public fields set before
 * the query. SetQuerySql picks a builder from the result of XLBJDUtils.IsJGEJGB on sJGBID and from
 * sBJDHQLY, adds an optional filter and the ORDER BY, and then binds the named parameters that the
 * chosen text reads. Querying empties Entites before the base query runs. Each builder starts from
 * XLXSBJCL and left-joins three things: a saved price row, a computed fallback price, and the set
 * of materials used by the document's detail lines. The builders return the same price and sort
 * columns, so the shared ORDER BY works with each of them. ToSqlText and ToSqlNumber prepare the
 * only caller values that are written into the SQL text instead of being bound as parameters.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using BraraRia.N_MODEL;

using com.bribetix;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Bll;
using BraraRia.N_MISPRO.Entities;
using BraraRia.N_MISPRO.Report;

using BraraRia.N_MODEL.Bll;
using BraraRia.N_MODEL.Utils;
using BraraRia.N_MODEL.Entities;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MODEL.Forms;
using BraraRia.N_MODEL.Controls;

namespace BraraRia.SalesQuote
{
    //销量资料 实体
    [EntityType(Db = "DBERP", Table = "XLXSBJDCLHQ", IsWf = false, IsWhr = true, IsAttach = false)]
    public class MaterialPriceQuery : EntityObject
    {
        /// <summary>
        /// Bound to :pBJDID in every branch. It selects the document whose saved rows and detail
        /// lines are joined.
        /// </summary>
        public string sBJDID = "";
        /// <summary>
        /// sVID and sRYID are bound to :pVID and :pRYID. The view-based joins use them as extra
        /// keys on V_XLXSBJDCLHQ, so a saved row supplies prices only when all keys match.
        /// </summary>
        public string sVID = "";
        public string sRYID = "";
        /// <summary>
        /// Bound to :pBJRQ and compared with the validity start and end columns of XLXSCLHQ, so its
        /// text must compare correctly with those columns in the database.
        /// </summary>
        public string sBJRQ = "";
        /// <summary>
        /// Bound to :pBJFLID only when sBJDHQLY is "1". For each material, it decides which of the
        /// two fallback price sources in GetBJDHQ_VSql applies.
        /// </summary>
        public string sBJFLID = "";
        /// <summary>
        /// Passed to XLBJDUtils.IsJGEJGB to pick the query family. It is also bound to :pJGBID for
        /// the second fallback source, but only in the sBJDHQLY "1" branch.
        /// </summary>
        public string sJGBID = "";
        /// <summary>
        /// When not empty, turns on the comparison columns of GetBJDHQ_VSql: prices for this value
        /// are joined as a second source, and rows whose price differs sort first. It must not be
        /// null, because Equals is called on it.
        /// </summary>
        public string sJGBIDS = "";
        /// <summary>
        /// Only the exact value "1" chooses the GetBJDHQ_VSql branch. Any other value, including
        /// empty, chooses GetBJRHQ_VSql.
        /// </summary>
        public string sBJDHQLY = "";
        /// <summary>
        /// Passed to GetJGEHQ_VSql. True treats sTJ and sLJ as tax-inclusive and derives the
        /// tax-exclusive price; false does the reverse.
        /// </summary>
        public bool bHSBZ = true;
        /// <summary>
        /// sTBJCLID and sLBJCLID are material ids matched against each fallback row in
        /// GetJGEHQ_VSql. They are escaped by ToSqlText and written into the SQL text as quoted
        /// literals.
        /// </summary>
        public string sTBJCLID = "";
        public string sLBJCLID = "";
        /// <summary>
        /// sTJ and sLJ are price texts paired with sTBJCLID and sLBJCLID. ToSqlNumber turns a
        /// non-numeric value into SQL null, so the rows those texts match get a null price.
        /// </summary>
        public string sTJ = "";
        public string sLJ = "";
        /// <summary>
        /// After Trim, only "Y" adds a WHERE that keeps the materials used by the document's detail
        /// lines. Any other value, for example "y" or "N", keeps all rows.
        /// </summary>
        public string sBJU057 = "N";
        /// <summary>
        /// The query is built in a fixed order: builder text, optional WHERE, ORDER BY, then
        /// parameter values. The WHERE must come after the builder text and before ORDER BY,
        /// because each builder ends with its last join and has no WHERE of its own.
        /// </summary>
        public override SqlBuilder SetQuerySql()
        {
            // The builder text is appended to whatever the base class returns. Parameters are set
            // by name only after the text that contains them has been added.
            SqlBuilder sql = base.SetQuerySql();
            //销量销售报价单 存货行
            //参数化数据库SQL语句
            
            //获取机构是金格易购机构的SQL
            if (!XLBJDUtils.IsJGEJGB(sJGBID))
            { 
                //获取单据存货行SQL
                if (sBJDHQLY.Equals("1"))
                { 
                    //电脑端
                    if (!sJGBIDS.Equals(""))
                    {
                        // In comparison mode the text from GetBJDHQ_VSql(sJGBIDS) also reads
                        // :pJGBIDS, so that parameter is bound here and in no other branch.
                        sql.Add(GetBJDHQ_VSql(sJGBIDS).ToString());
                        // The same Trim-and-compare test appears in all three branches, so every
                        // query family supports the filter.
                        if (sBJU057.Trim().Equals("Y"))
                        {
                            // BJCL_PX.XLJGCZBLM_BJCLID is null for materials not used by the
                            // document's detail lines. This filter therefore keeps exactly the
                            // rows whose px is 0 and SYF is 'Y'.
                            sql.Add(" where isnull(BJCL_PX.XLJGCZBLM_BJCLID,' ') <> ' ' ");
                        }
                        // Sort order is px0 first, so materials that another material points to
                        // through XLXSBJCL_JGYBJCLID come before others. Then px puts materials
                        // used by the document first, and px1 puts rows with differing comparison
                        // prices first. Active materials come before stopped ones, and ties are
                        // broken by material id.
                        sql.Add(" order by px0,px,px1,isnull(XLXSBJCL_TYBZ,'N'),XLXSBJCL_BJCLID");
                        // Bound only when sJGBIDS is non-empty, matching the only text that
                        // contains :pJGBIDS.
                        sql.ParamByName("pJGBIDS").Value = sJGBIDS;
                    }
                    else
                    {
                        // Without sJGBIDS the builder emits a constant 0 for px1. So px1 is left
                        // out of this ORDER BY and :pJGBIDS is never bound.
                        sql.Add(GetBJDHQ_VSql().ToString());
                        if (sBJU057.Trim().Equals("Y"))
                        {
                            sql.Add(" where isnull(BJCL_PX.XLJGCZBLM_BJCLID,' ') <> ' ' ");
                        }
                       // Same order as the comparison branch, minus px1.
                       sql.Add(" order by px0,px,isnull(XLXSBJCL_TYBZ,'N'),XLXSBJCL_BJCLID");
                    }
                    // These six values are bound for both sub-branches. Both texts share the
                    // saved-row join, the date range, the :pBJFLID test and the :pJGBID source.
                    sql.ParamByName("pBJDID").Value = sBJDID;
                    sql.ParamByName("pVID").Value = sVID;
                    sql.ParamByName("pRYID").Value = sRYID;
                    sql.ParamByName("pBJRQ").Value = sBJRQ;
                    sql.ParamByName("pBJFLID").Value = sBJFLID;
                    sql.ParamByName("pJGBID").Value = sJGBID;
                }
                else
                { 
                    //报价人端

                    sql.Add(GetBJRHQ_VSql().ToString());
                    if (sBJU057.Trim().Equals("Y"))
                    {
                        sql.Add(" where isnull(BJCL_PX.XLJGCZBLM_BJCLID,' ') <> ' ' ");
                    }
                    // Same sort keys as the non-comparison document branch.
                    sql.Add(" order by px0,px,isnull(XLXSBJCL_TYBZ,'N'),XLXSBJCL_BJCLID");
                    // GetBJRHQ_VSql reads no :pBJFLID or :pJGBID, so only these four are bound.
                    sql.ParamByName("pBJDID").Value = sBJDID;
                    sql.ParamByName("pVID").Value = sVID;
                    sql.ParamByName("pRYID").Value = sRYID;
                    sql.ParamByName("pBJRQ").Value = sBJRQ;
                }
            }
            else
            {
                // Used when XLBJDUtils.IsJGEJGB(sJGBID) is true. The override ids and prices are
                // written into the SQL text, and sBJDHQLY and sJGBIDS play no part.
                sql.Add(GetJGEHQ_VSql(bHSBZ, sTBJCLID, sLBJCLID, sTJ, sLJ).ToString());
                if (sBJU057.Trim().Equals("Y"))
                {
                    sql.Add(" where isnull(BJCL_PX.XLJGCZBLM_BJCLID,' ') <> ' ' ");
                }
                sql.Add(" order by px0,px,isnull(XLXSBJCL_TYBZ,'N'),XLXSBJCL_BJCLID");
                // Same four parameters as the GetBJRHQ_VSql branch; this text also reads no
                // :pBJFLID or :pJGBID.
                sql.ParamByName("pBJDID").Value = sBJDID;
                sql.ParamByName("pVID").Value = sVID;
                sql.ParamByName("pRYID").Value = sRYID;
                sql.ParamByName("pBJRQ").Value = sBJRQ;
            }

            return sql;
        }
        /// <summary>
        /// Entites is emptied before the base query runs. Otherwise columns and rows from an
        /// earlier run with a different query text would carry over into this result.
        /// </summary>
        public override bool Querying(SqlBuilder sql)
        {
            // Columns are cleared as well as rows, since the view and non-view builders return
            // different column sets.
            Entites.Columns.Clear();
            Entites.Clear();
            return base.Querying(sql);
        }
        //SQL文本常量：单引号转义
        private static string ToSqlText(string value)
        {
            // Prepares a value for a quoted SQL literal: null becomes empty, surrounding blanks
            // are removed and each single quote is doubled. For example, "a'b " becomes "a''b".
            return (value ?? "").Trim().Replace("'", "''");
        }
        //SQL数值常量：只接受数字
        private static string ToSqlNumber(string value)
        {
            // A number is written into the SQL text only in invariant form. Anything that does not
            // parse becomes the keyword null.
            decimal number;
            // NumberStyles.Number with the invariant culture accepts a sign, a decimal point and
            // comma group separators. So " 1,250.50 " parses to 1250.50m, and ToString keeps the
            // scale, giving "1250.50".
            if (decimal.TryParse((value ?? "").Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out number))
            {
                return number.ToString(CultureInfo.InvariantCulture);
            }
            // Null, empty or text such as "abc" returns "null". Every CASE branch that uses it
            // then yields null, including the sums with the F columns.
            return "null";
        }
        //获取单据存货行SQL_电脑端机构比较
        public static StringBuilder GetBJDHQSql()
        {
            // Non-view form of the document query. Saved prices come from XLXSBJDCLHQ matched on
            // the document id alone, so it reads :pBJDID, :pBJRQ, :pBJFLID and :pJGBID but not
            // :pVID or :pRYID.
            StringBuilder strSql = new StringBuilder();

            // px and SYF come from the same test: a material present in BJCL_PX gets px 0 and SYF
            // 'Y', otherwise px 1 and SYF 'N'.
            strSql.AppendLine("select case when BJCL_PX.XLJGCZBLM_BJCLID is null THEN  1 ELSE 0 end as px, case when BJCL_PX.XLJGCZBLM_BJCLID is null THEN  'N' ELSE 'Y' end as SYF, ");
            // A stopped material gets '(停用)' appended to its name, and any other gets a single
            // blank. A null flag counts as 'N'.
            strSql.AppendLine(" XLXSBJCL_BJCLID,XLXSBJCL_BJCLMC || case when isnull(XLXSBJCL_TYBZ,'N')= 'Y' then '(停用)' else ' ' end as XLXSBJCL_BJCLMC,XLXSBJCL_BJHQ,");
            // Each price column prefers the saved document row. It falls back to the computed
            // price only when no saved row exists for the material, so a saved row holding null
            // stays null.
            strSql.AppendLine("case when XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_WSJG else XLXSBJDCLHQ_WSJG end as CLJG,");
            strSql.AppendLine("XLXSBJCL_ZZSL,");
            strSql.AppendLine("case when XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_HSJG else XLXSBJDCLHQ_HSJG end as HSJG,");
            strSql.AppendLine("case when XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_WSJGF else XLXSBJDCLHQ_WSJGF end as WSJGF,");
            strSql.AppendLine("case when XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_HSJGF else XLXSBJDCLHQ_HSJGF end as HSJGF,");
            // This form has no comparison, so the comparison price and px1 are constants. The
            // shared ORDER BY still finds both columns.
            strSql.AppendLine(" 0 as SYJGB_HSJG, 0 as px1, ");
            // JGYLID is non-null only when some material lists this one in XLXSBJCL_JGYBJCLID,
            // which gives px0 0. Otherwise px0 is 1.
            strSql.AppendLine("case when isnull(JGYLID, ' ') = ' ' then 1 else 0 end as px0, ");
            strSql.AppendLine("XLXSBJDCLHQ_WHR,XLXSBJDCLHQ_WHRID,XLXSBJDCLHQ_WHSJ,  ");
            // Returns a material that points to this row, or one that shares this row's non-blank
            // XLXSBJCL_JGYBJCLID. The second test also matches the row itself, so a row with such
            // a value never gets null. With no ORDER BY, which qualifying row top 1 returns is not
            // fixed.
            strSql.AppendLine("   (select top 1 XLXSBJCL_BJCLID from XLXSBJCL a where (a.XLXSBJCL_JGYBJCLID =XLXSBJCL.XLXSBJCL_BJCLID  or (a.XLXSBJCL_JGYBJCLID=XLXSBJCL.XLXSBJCL_JGYBJCLID and isnull(XLXSBJCL.XLXSBJCL_JGYBJCLID,' ') <> ' '))) as XLXSBJCL_JGYBJCLID  ");
            strSql.AppendLine(" from XLXSBJCL");
            // distinct keeps this join from multiplying rows when several materials point to the
            // same one.
            strSql.AppendLine(" left join (select distinct XLXSBJCL_JGYBJCLID as JGYLID from XLXSBJCL where isnull(XLXSBJCL_JGYBJCLID,' ') <> ' ') JGYL on JGYL.JGYLID = XLXSBJCL_BJCLID ");
            // A left join keeps every material even when the document has no saved row for it.
            strSql.AppendLine(" left join XLXSBJDCLHQ on XLXSBJDCLHQ_BJDID=:pBJDID and XLXSBJDCLHQ_BJCLID=XLXSBJCL_BJCLID");
            strSql.AppendLine(" left join ");
            strSql.AppendLine(" (");

            // Fallback source one covers materials listed under :pBJFLID in XLXSBJFLBJRHQCL. For
            // each, it takes the 'ZZZZZZZZ' row with the latest start among rows valid on :pBJRQ,
            // where an open end counts as valid.
            strSql.AppendLine("    select BJCLID,XLXSCLHQ_WSJG,XLXSCLHQ_HSJG,XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF ");
            strSql.AppendLine("     from XLXSCLHQ,");
            strSql.AppendLine("     (");
            strSql.AppendLine("      select XLXSCLHQ_BJCLID as BJCLID,");
            strSql.AppendLine("             max(XLXSCLHQ_YXQS)as maxYXQS");
            strSql.AppendLine("      from XLXSCLHQ,XLXSBJCL");
            strSql.AppendLine("      where XLXSCLHQ_JGBID='ZZZZZZZZ'");
            strSql.AppendLine("        and XLXSCLHQ_YXQS<=:pBJRQ");
            // For example, with :pBJRQ on the 20th, rows starting on the 1st (open end) and the
            // 15th (ending the 30th) are both valid, so maxYXQS is the 15th.
            strSql.AppendLine("        and (XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null)");
            strSql.AppendLine("        and XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID");
            strSql.AppendLine("        and exists(select 1 from XLXSBJFLBJRHQCL where XLXSBJFLBJRHQCL_BJFLID=:pBJFLID and XLXSBJFLBJRHQCL_BJCLID=XLXSBJCL_BJCLID)");
            strSql.AppendLine("      group by XLXSCLHQ_BJCLID");
            strSql.AppendLine("     ) x");
            strSql.AppendLine("     where XLXSCLHQ_JGBID='ZZZZZZZZ'");
            strSql.AppendLine("       and XLXSCLHQ_BJCLID=BJCLID");
            // The outer match repeats only the JGBID and start tests, not the end date. So every
            // 'ZZZZZZZZ' row with that start joins back, and two such rows would list the material
            // twice.
            strSql.AppendLine("       and XLXSCLHQ_YXQS=maxYXQS");
            // Source two covers the remaining materials: all rows for :pJGBID, with no date
            // filter. Because the two parts split materials on the same exists / not exists test,
            // each material draws from only one of them.
            strSql.AppendLine(" union all ");
            strSql.AppendLine("    select XLXSCLHQ_BJCLID as BJCLID,XLXSCLHQ_WSJG,XLXSCLHQ_HSJG,XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF ");
            strSql.AppendLine("     from XLXSCLHQ,XLXSBJCL");
            // This guard stops a :pJGBID equal to 'ZZZZZZZZ' from adding rows to source two.
            strSql.AppendLine("     where XLXSCLHQ_JGBID<>'ZZZZZZZZ'");
            strSql.AppendLine("       and XLXSCLHQ_JGBID=:pJGBID");
            strSql.AppendLine("       and XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID");
            strSql.AppendLine("       and not exists(select 1 from XLXSBJFLBJRHQCL where XLXSBJFLBJRHQCL_BJFLID=:pBJFLID and XLXSBJFLBJRHQCL_BJCLID=XLXSBJCL_BJCLID)");
            strSql.AppendLine(" ) bjdclhq on bjdclhq.BJCLID=XLXSBJCL_BJCLID");
            strSql.AppendLine(" LEFT JOIN");
            strSql.AppendLine(" (");
            // BJCL_PX lists the materials reached from the document's detail lines. XLXSBJDMX
            // lines match XLXSCLQD on three ids plus XLXSCLQD_DYDJID (nulls compared as blank),
            // then match XLJGCZBLM on two ids.
            strSql.AppendLine("     SELECT DISTINCT XLJGCZBLM_BJCLID FROM XLXSBJDMX");
            strSql.AppendLine("     LEFT JOIN XLXSCLQD ON XLXSCLQD_XLXHID = XLXSBJDMX_XLXHID AND XLXSCLQD_XLGGID = XLXSBJDMX_XLGGID AND XLXSCLQD_XLBZID = XLXSBJDMX_XLBZID AND isnull(XLXSCLQD_DYDJID,' ') = isnull(XLXSBJDMX_DYDJID,' ') ");
            strSql.AppendLine("     LEFT JOIN XLJGCZBLM ON XLJGCZBLM_JGCZBID = XLXSCLQD_JGCZBID and XLJGCZBLM_JGCZBBBID = XLXSCLQD_JGCZBBBID  ");
            // Because this WHERE tests columns of the left-joined tables, detail lines without a
            // match in both are dropped. Only entries with a non-blank XLJGCZBLM_CLQDL and
            // XLXSCLQD_WPID 'ZZZZ' remain.
            strSql.AppendLine("     WHERE XLXSBJDMX_BJDID = :pBJDID and isnull(XLJGCZBLM_CLQDL,' ')<>' ' and XLXSCLQD_WPID = 'ZZZZ'");
            // DISTINCT inside the subquery lets this left join add at most one row per material.
            strSql.AppendLine(" ) BJCL_PX ON BJCL_PX.XLJGCZBLM_BJCLID = XLXSBJCL_BJCLID ");

            return strSql;
        }

        //获取单据存货行SQL_报价端：从视图读取，因为需要报价人级别控制——电脑端机构比较
        public static StringBuilder GetBJDHQ_VSql()
        {
            // Same text as GetBJDHQ_VSql(string) with comparison off, so :pJGBIDS does not appear.
            return GetBJDHQ_VSql("");

        }

        /// <summary>
        /// View form of the document query, with optional comparison. Saved prices come from
        /// V_XLXSBJDCLHQ, which must match :pBJDID, :pVID, :pRYID and the material. A non-empty
        /// sJGBIDS adds the e join and real SYJGB_HSJG and px1 values; an empty one returns the
        /// same columns filled with zeros. sJGBIDS only switches the shape of the text; its value
        /// arrives as :pJGBIDS.
        /// </summary>
        public static StringBuilder GetBJDHQ_VSql(string sJGBIDS)
        {
            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine("select case when BJCL_PX.XLJGCZBLM_BJCLID is null THEN  1 ELSE 0 end as px, case when BJCL_PX.XLJGCZBLM_BJCLID is null THEN  'N' ELSE 'Y' end as SYF, ");
            strSql.AppendLine(" XLXSBJCL_BJCLID,XLXSBJCL_BJCLMC || case when isnull(XLXSBJCL_TYBZ,'N')= 'Y' then '(停用)' else ' ' end as XLXSBJCL_BJCLMC,XLXSBJCL_BJHQ,");
            strSql.AppendLine("case when V_XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_WSJG else V_XLXSBJDCLHQ_WSJG end as CLJG,");
            strSql.AppendLine("XLXSBJCL_ZZSL,");
            strSql.AppendLine("case when V_XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_HSJG else V_XLXSBJDCLHQ_HSJG end as HSJG,");
            strSql.AppendLine("case when V_XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_WSJGF else V_XLXSBJDCLHQ_WSJGF end as WSJGF,");
            strSql.AppendLine("case when V_XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_HSJGF else V_XLXSBJDCLHQ_HSJGF end as HSJGF,");
            if (!sJGBIDS.Equals(""))
            {
                // px1 compares the fallback HSJG from :pJGBID with the one from :pJGBIDS, counting
                // missing as 0.0. For example, 10.0 against 12.0 gives 0, which sorts first, while
                // equal values or both missing give 1. The saved view row plays no part in this
                // test.
                strSql.AppendLine("  isnull(e.XLXSCLHQ_HSJG,0.0) as SYJGB_HSJG, case when isnull(bjdclhq.XLXSCLHQ_HSJG,0.0) <> isnull(e.XLXSCLHQ_HSJG,0.0) then 0 else 1 end  as px1, ");
            }
            else
            {
                strSql.AppendLine(" 0 as SYJGB_HSJG, 0 as px1, ");
            }
            strSql.AppendLine("case when isnull(JGYLID, ' ') = ' ' then 1 else 0 end as px0, ");
            // Blank and 0.0 replace nulls, so materials with no saved view row show ' ' and 0.0
            // rather than null.
            strSql.AppendLine("isnull(V_XLXSBJDCLHQ_JGYBJCLID1,' ') as V_XLXSBJDCLHQ_JGYBJCLID1, isnull(V_XLXSBJDCLHQ_JGBL1,0.0) as V_XLXSBJDCLHQ_JGBL1,  ");
            strSql.AppendLine("V_XLXSBJDCLHQ_WHR,V_XLXSBJDCLHQ_WHRID,V_XLXSBJDCLHQ_WHSJ,  ");
            strSql.AppendLine("   (select top 1 XLXSBJCL_BJCLID from XLXSBJCL a where (a.XLXSBJCL_JGYBJCLID =XLXSBJCL.XLXSBJCL_BJCLID  or (a.XLXSBJCL_JGYBJCLID=XLXSBJCL.XLXSBJCL_JGYBJCLID and isnull(XLXSBJCL.XLXSBJCL_JGYBJCLID,' ') <> ' '))) as XLXSBJCL_JGYBJCLID  ");
            strSql.AppendLine(" from XLXSBJCL");
            strSql.AppendLine(" left join (select distinct XLXSBJCL_JGYBJCLID as JGYLID from XLXSBJCL where isnull(XLXSBJCL_JGYBJCLID,' ') <> ' ') JGYL on JGYL.JGYLID = XLXSBJCL_BJCLID ");
            // All four keys must match. A saved row for another :pVID or :pRYID is ignored, and
            // the fallback price shows instead.
            strSql.AppendLine(" left join V_XLXSBJDCLHQ on V_XLXSBJDCLHQ_BJDID=:pBJDID and V_XLXSBJDCLHQ_ID=:pVID  and V_XLXSBJDCLHQ_TZRYID=:pRYID and V_XLXSBJDCLHQ_BJCLID=XLXSBJCL_BJCLID ");
            strSql.AppendLine(" left join ");
            strSql.AppendLine(" (");

            strSql.AppendLine("    select BJCLID,XLXSCLHQ_WSJG,XLXSCLHQ_HSJG,XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF ");
            strSql.AppendLine("     from XLXSCLHQ,");
            strSql.AppendLine("     (");
            strSql.AppendLine("      select XLXSCLHQ_BJCLID as BJCLID,");
            strSql.AppendLine("             max(XLXSCLHQ_YXQS)as maxYXQS");
            strSql.AppendLine("      from XLXSCLHQ,XLXSBJCL");
            strSql.AppendLine("      where XLXSCLHQ_JGBID='ZZZZZZZZ'");
            // Same validity window as the non-view form; :pBJRQ appears twice and is bound once by
            // name.
            strSql.AppendLine("        and XLXSCLHQ_YXQS<=:pBJRQ");
            strSql.AppendLine("        and (XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null)");
            strSql.AppendLine("        and XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID");
            strSql.AppendLine("        and exists(select 1 from XLXSBJFLBJRHQCL where XLXSBJFLBJRHQCL_BJFLID=:pBJFLID and XLXSBJFLBJRHQCL_BJCLID=XLXSBJCL_BJCLID)");
            strSql.AppendLine("      group by XLXSCLHQ_BJCLID");
            strSql.AppendLine("     ) x");
            strSql.AppendLine("     where XLXSCLHQ_JGBID='ZZZZZZZZ'");
            strSql.AppendLine("       and XLXSCLHQ_BJCLID=BJCLID");
            strSql.AppendLine("       and XLXSCLHQ_YXQS=maxYXQS");
            strSql.AppendLine(" union all ");
            strSql.AppendLine("    select XLXSCLHQ_BJCLID as BJCLID,XLXSCLHQ_WSJG,XLXSCLHQ_HSJG,XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF ");
            strSql.AppendLine("     from XLXSCLHQ,XLXSBJCL");
            strSql.AppendLine("     where XLXSCLHQ_JGBID<>'ZZZZZZZZ'");
            // :pJGBID is the base source that every row's prices and the px1 test start from.
            strSql.AppendLine("       and XLXSCLHQ_JGBID=:pJGBID");
            strSql.AppendLine("       and XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID");
            strSql.AppendLine("       and not exists(select 1 from XLXSBJFLBJRHQCL where XLXSBJFLBJRHQCL_BJFLID=:pBJFLID and XLXSBJFLBJRHQCL_BJCLID=XLXSBJCL_BJCLID)");
            strSql.AppendLine(" ) bjdclhq on bjdclhq.BJCLID=XLXSBJCL_BJCLID");

            // e repeats the bjdclhq shape with :pJGBIDS in place of :pJGBID. Its first union part
            // is identical to bjdclhq's, so materials in the :pBJFLID list carry equal prices in
            // both and get px1 1 unless that row is missing on one side.
            if (!sJGBIDS.Equals(""))
            {
                strSql.AppendLine(" left join ");
                strSql.AppendLine(" (");

                strSql.AppendLine("    select BJCLID,XLXSCLHQ_WSJG,XLXSCLHQ_HSJG,XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF ");
                strSql.AppendLine("     from XLXSCLHQ,");
                strSql.AppendLine("     (");
                strSql.AppendLine("      select XLXSCLHQ_BJCLID as BJCLID,");
                strSql.AppendLine("             max(XLXSCLHQ_YXQS)as maxYXQS");
                strSql.AppendLine("      from XLXSCLHQ,XLXSBJCL");
                strSql.AppendLine("      where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                strSql.AppendLine("        and XLXSCLHQ_YXQS<=:pBJRQ");
                strSql.AppendLine("        and (XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null)");
                strSql.AppendLine("        and XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID");
                strSql.AppendLine("        and exists(select 1 from XLXSBJFLBJRHQCL where XLXSBJFLBJRHQCL_BJFLID=:pBJFLID and XLXSBJFLBJRHQCL_BJCLID=XLXSBJCL_BJCLID)");
                strSql.AppendLine("      group by XLXSCLHQ_BJCLID");
                strSql.AppendLine("     ) x");
                strSql.AppendLine("     where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                strSql.AppendLine("       and XLXSCLHQ_BJCLID=BJCLID");
                strSql.AppendLine("       and XLXSCLHQ_YXQS=maxYXQS");
                strSql.AppendLine(" union all ");
                strSql.AppendLine("    select XLXSCLHQ_BJCLID as BJCLID,XLXSCLHQ_WSJG,XLXSCLHQ_HSJG,XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF ");
                strSql.AppendLine("     from XLXSCLHQ,XLXSBJCL");
                strSql.AppendLine("     where XLXSCLHQ_JGBID<>'ZZZZZZZZ'");
                strSql.AppendLine("       and XLXSCLHQ_JGBID=:pJGBIDS");
                strSql.AppendLine("       and XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID");
                strSql.AppendLine("       and not exists(select 1 from XLXSBJFLBJRHQCL where XLXSBJFLBJRHQCL_BJFLID=:pBJFLID and XLXSBJFLBJRHQCL_BJCLID=XLXSBJCL_BJCLID)");
                // A left join, so materials without a :pJGBIDS row keep their place, with
                // SYJGB_HSJG 0.0.
                strSql.AppendLine(" ) e on e.BJCLID=XLXSBJCL_BJCLID");
            }

            strSql.AppendLine(" LEFT JOIN");
            strSql.AppendLine(" (");
            strSql.AppendLine("     SELECT DISTINCT XLJGCZBLM_BJCLID FROM XLXSBJDMX");
            strSql.AppendLine("     LEFT JOIN XLXSCLQD ON XLXSCLQD_XLXHID = XLXSBJDMX_XLXHID AND XLXSCLQD_XLGGID = XLXSBJDMX_XLGGID AND XLXSCLQD_XLBZID = XLXSBJDMX_XLBZID AND isnull(XLXSCLQD_DYDJID,' ') = isnull(XLXSBJDMX_DYDJID,' ') ");
            strSql.AppendLine("     LEFT JOIN XLJGCZBLM ON XLJGCZBLM_JGCZBID = XLXSCLQD_JGCZBID and XLJGCZBLM_JGCZBBBID = XLXSCLQD_JGCZBBBID  ");
            // Same BJCL_PX filter as the other builders, keyed only by :pBJDID.
            strSql.AppendLine("     WHERE XLXSBJDMX_BJDID = :pBJDID and isnull(XLJGCZBLM_CLQDL,' ')<>' ' and XLXSCLQD_WPID = 'ZZZZ'");
            strSql.AppendLine(" ) BJCL_PX ON BJCL_PX.XLJGCZBLM_BJCLID = XLXSBJCL_BJCLID ");

            return strSql;
        }
        //获取报价人端单据存货行SQL_电脑端机构比较
        public static StringBuilder GetBJRHQSql()
        {
            // Non-view form for the report side. Fallback prices come only from the latest valid
            // 'ZZZZZZZZ' rows, for every material, with no :pBJFLID split. It reads :pBJDID and
            // :pBJRQ.
            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine("select case when BJCL_PX.XLJGCZBLM_BJCLID is null THEN  1 ELSE 0 end as px, case when BJCL_PX.XLJGCZBLM_BJCLID is null THEN  'N' ELSE 'Y' end as SYF, ");
            strSql.AppendLine(" XLXSBJCL_BJCLID,XLXSBJCL_BJCLMC || case when isnull(XLXSBJCL_TYBZ,'N')= 'Y' then '(停用)' else ' ' end as XLXSBJCL_BJCLMC,XLXSBJCL_BJHQ,");
            strSql.AppendLine("case when XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_WSJG else XLXSBJDCLHQ_WSJG end as CLJG,");
            strSql.AppendLine("XLXSBJCL_ZZSL,");
            strSql.AppendLine("case when XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_HSJG else XLXSBJDCLHQ_HSJG end as HSJG,");
            strSql.AppendLine("case when XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_WSJGF else XLXSBJDCLHQ_WSJGF end as WSJGF,");
            strSql.AppendLine("case when XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_HSJGF else XLXSBJDCLHQ_HSJGF end as HSJGF,");
            // Constant comparison columns keep the result compatible with the shared ORDER BY.
            strSql.AppendLine("0 as SYJGB_HSJG, 0 as px1,");
            strSql.AppendLine("case when isnull(JGYLID, ' ') = ' ' then 1 else 0 end as px0, ");
            strSql.AppendLine("XLXSBJDCLHQ_WHR,XLXSBJDCLHQ_WHRID,XLXSBJDCLHQ_WHSJ, ");
            strSql.AppendLine("   (select top 1 XLXSBJCL_BJCLID from XLXSBJCL a where (a.XLXSBJCL_JGYBJCLID =XLXSBJCL.XLXSBJCL_BJCLID  or (a.XLXSBJCL_JGYBJCLID=XLXSBJCL.XLXSBJCL_JGYBJCLID and isnull(XLXSBJCL.XLXSBJCL_JGYBJCLID,' ') <> ' '))) as XLXSBJCL_JGYBJCLID  ");
            strSql.AppendLine(" from XLXSBJCL");
            strSql.AppendLine(" left join (select distinct XLXSBJCL_JGYBJCLID as JGYLID from XLXSBJCL where isnull(XLXSBJCL_JGYBJCLID,' ') <> ' ') JGYL on JGYL.JGYLID = XLXSBJCL_BJCLID ");
            strSql.AppendLine(" left join XLXSBJDCLHQ on XLXSBJDCLHQ_BJDID=:pBJDID and XLXSBJDCLHQ_BJCLID=XLXSBJCL_BJCLID");
            strSql.AppendLine(" left join ");
            strSql.AppendLine(" (");

            strSql.AppendLine("select BJCLID,XLXSCLHQ_WSJG,XLXSCLHQ_HSJG,XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF");
            strSql.AppendLine(" from XLXSCLHQ,");
            strSql.AppendLine(" (");
            strSql.AppendLine("  select XLXSCLHQ_BJCLID as BJCLID,");
            strSql.AppendLine("         max(XLXSCLHQ_YXQS)as maxYXQS");
            strSql.AppendLine("  from XLXSCLHQ,XLXSBJCL");
            strSql.AppendLine("  where XLXSCLHQ_JGBID='ZZZZZZZZ'");
            strSql.AppendLine("    and XLXSCLHQ_YXQS<=:pBJRQ");
            strSql.AppendLine("    and (XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null)");
            strSql.AppendLine("    and XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID");
            // Without the XLXSBJFLBJRHQCL test, every material with a valid 'ZZZZZZZZ' row gets a
            // fallback, and all others get null prices unless a saved row exists.
            strSql.AppendLine("  group by XLXSCLHQ_BJCLID");
            strSql.AppendLine(" ) x");
            strSql.AppendLine(" where XLXSCLHQ_JGBID='ZZZZZZZZ'");
            strSql.AppendLine("   and XLXSCLHQ_BJCLID=BJCLID");
            strSql.AppendLine("   and XLXSCLHQ_YXQS=maxYXQS");
            // There is no second source here, so no :pJGBID is needed.
            strSql.AppendLine(" ) bjdclhq on bjdclhq.BJCLID=XLXSBJCL_BJCLID");

            strSql.AppendLine(" LEFT JOIN");
            strSql.AppendLine(" (");
            strSql.AppendLine("     SELECT DISTINCT XLJGCZBLM_BJCLID FROM XLXSBJDMX");
            strSql.AppendLine("     LEFT JOIN XLXSCLQD ON XLXSCLQD_XLXHID = XLXSBJDMX_XLXHID AND XLXSCLQD_XLGGID = XLXSBJDMX_XLGGID AND XLXSCLQD_XLBZID = XLXSBJDMX_XLBZID AND isnull(XLXSCLQD_DYDJID,' ') = isnull(XLXSBJDMX_DYDJID,' ') ");
            strSql.AppendLine("     LEFT JOIN XLJGCZBLM ON XLJGCZBLM_JGCZBID = XLXSCLQD_JGCZBID and XLXSCLQD_JGCZBBBID = XLJGCZBLM_JGCZBBBID  ");
            strSql.AppendLine("     WHERE XLXSBJDMX_BJDID = :pBJDID and isnull(XLJGCZBLM_CLQDL,' ')<>' ' and XLXSCLQD_WPID = 'ZZZZ'");
            strSql.AppendLine(" ) BJCL_PX ON BJCL_PX.XLJGCZBLM_BJCLID = XLXSBJCL_BJCLID ");

            return strSql;
        }
        //获取报价人端单据存货行SQL_报价端：从视图读取，因为需要报价人级别控制——电脑端机构比较
        public static StringBuilder GetBJRHQ_VSql()
        {
            // View form used by SetQuerySql when sBJDHQLY is not "1". It works like GetBJRHQSql,
            // but saved rows come from V_XLXSBJDCLHQ keyed by :pBJDID, :pVID and :pRYID, and two
            // more columns are returned. It reads :pBJDID, :pVID, :pRYID and :pBJRQ.
            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine("select case when BJCL_PX.XLJGCZBLM_BJCLID is null THEN  1 ELSE 0 end as px, case when BJCL_PX.XLJGCZBLM_BJCLID is null THEN  'N' ELSE 'Y' end as SYF, ");
            strSql.AppendLine(" XLXSBJCL_BJCLID,XLXSBJCL_BJCLMC || case when isnull(XLXSBJCL_TYBZ,'N')= 'Y' then '(停用)' else ' ' end as XLXSBJCL_BJCLMC,XLXSBJCL_BJHQ,");
            strSql.AppendLine("case when V_XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_WSJG else V_XLXSBJDCLHQ_WSJG end as CLJG,");
            strSql.AppendLine("XLXSBJCL_ZZSL,");
            strSql.AppendLine("case when V_XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_HSJG else V_XLXSBJDCLHQ_HSJG end as HSJG,");
            strSql.AppendLine("case when V_XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_WSJGF else V_XLXSBJDCLHQ_WSJGF end as WSJGF,");
            strSql.AppendLine("case when V_XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_HSJGF else V_XLXSBJDCLHQ_HSJGF end as HSJGF,");
            strSql.AppendLine("0 as SYJGB_HSJG, 0 as px1,");
            strSql.AppendLine("case when isnull(JGYLID, ' ') = ' ' then 1 else 0 end as px0, ");
            // Unlike GetBJDHQ_VSql, these two columns also fall back to the XLXSCLHQ values when
            // there is no saved row. The isnull defaults apply only to a saved row with nulls, so
            // a material with neither row gets null.
            strSql.AppendLine("case when V_XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_JGYBJCLID1 else isnull(V_XLXSBJDCLHQ_JGYBJCLID1,' ') end  as V_XLXSBJDCLHQ_JGYBJCLID1,");
            strSql.AppendLine("case when V_XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_JGBL1 else isnull(V_XLXSBJDCLHQ_JGBL1,0.0) end as V_XLXSBJDCLHQ_JGBL1,");
            strSql.AppendLine("V_XLXSBJDCLHQ_WHR,V_XLXSBJDCLHQ_WHRID,V_XLXSBJDCLHQ_WHSJ, ");
            strSql.AppendLine("   (select top 1 XLXSBJCL_BJCLID from XLXSBJCL a where (a.XLXSBJCL_JGYBJCLID =XLXSBJCL.XLXSBJCL_BJCLID  or (a.XLXSBJCL_JGYBJCLID=XLXSBJCL.XLXSBJCL_JGYBJCLID and isnull(XLXSBJCL.XLXSBJCL_JGYBJCLID,' ') <> ' '))) as XLXSBJCL_JGYBJCLID  ");
            strSql.AppendLine(" from XLXSBJCL");
            strSql.AppendLine(" left join (select distinct XLXSBJCL_JGYBJCLID as JGYLID from XLXSBJCL where isnull(XLXSBJCL_JGYBJCLID,' ') <> ' ') JGYL on JGYL.JGYLID = XLXSBJCL_BJCLID ");
            strSql.AppendLine(" left join V_XLXSBJDCLHQ on V_XLXSBJDCLHQ_BJDID=:pBJDID and V_XLXSBJDCLHQ_ID=:pVID  and V_XLXSBJDCLHQ_TZRYID=:pRYID and V_XLXSBJDCLHQ_BJCLID=XLXSBJCL_BJCLID ");
            strSql.AppendLine(" left join ");
            strSql.AppendLine(" (");

            // The fallback subquery carries the two extra columns read above.
            strSql.AppendLine("select BJCLID,XLXSCLHQ_WSJG,XLXSCLHQ_HSJG,XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF,XLXSCLHQ_JGYBJCLID1,XLXSCLHQ_JGBL1 ");
            strSql.AppendLine(" from XLXSCLHQ,");
            strSql.AppendLine(" (");
            strSql.AppendLine("  select XLXSCLHQ_BJCLID as BJCLID,");
            strSql.AppendLine("         max(XLXSCLHQ_YXQS)as maxYXQS");
            strSql.AppendLine("  from XLXSCLHQ,XLXSBJCL");
            strSql.AppendLine("  where XLXSCLHQ_JGBID='ZZZZZZZZ'");
            strSql.AppendLine("    and XLXSCLHQ_YXQS<=:pBJRQ");
            strSql.AppendLine("    and (XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null)");
            strSql.AppendLine("    and XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID");
            strSql.AppendLine("  group by XLXSCLHQ_BJCLID");
            strSql.AppendLine(" ) x");
            strSql.AppendLine(" where XLXSCLHQ_JGBID='ZZZZZZZZ'");
            strSql.AppendLine("   and XLXSCLHQ_BJCLID=BJCLID");
            strSql.AppendLine("   and XLXSCLHQ_YXQS=maxYXQS");
            // Joined per material; the duplicate-start case described for the document query
            // applies here too.
            strSql.AppendLine(" ) bjdclhq on bjdclhq.BJCLID=XLXSBJCL_BJCLID");

            strSql.AppendLine(" LEFT JOIN");
            strSql.AppendLine(" (");
            strSql.AppendLine("     SELECT DISTINCT XLJGCZBLM_BJCLID FROM XLXSBJDMX");
            strSql.AppendLine("     LEFT JOIN XLXSCLQD ON XLXSCLQD_XLXHID = XLXSBJDMX_XLXHID AND XLXSCLQD_XLGGID = XLXSBJDMX_XLGGID AND XLXSCLQD_XLBZID = XLXSBJDMX_XLBZID AND isnull(XLXSCLQD_DYDJID,' ') = isnull(XLXSBJDMX_DYDJID,' ') ");
            strSql.AppendLine("     LEFT JOIN XLJGCZBLM ON XLJGCZBLM_JGCZBID = XLXSCLQD_JGCZBID and XLXSCLQD_JGCZBBBID = XLJGCZBLM_JGCZBBBID  ");
            strSql.AppendLine("     WHERE XLXSBJDMX_BJDID = :pBJDID and isnull(XLJGCZBLM_CLQDL,' ')<>' ' and XLXSCLQD_WPID = 'ZZZZ'");
            strSql.AppendLine(" ) BJCL_PX ON BJCL_PX.XLJGCZBLM_BJCLID = XLXSBJCL_BJCLID ");

            return strSql;
        }
        //获取机构是金格易购机构时的单据存货行的代码
        public static StringBuilder GetJGEHQSql(bool bHSBZ, string sTBJCLID, string sLBJCLID, string sTJ, string sLJ)
        {
            // Non-view form for the IsJGEJGB case. Fallback prices are the latest valid 'ZZZZZZZZ'
            // rows with up to two caller overrides applied. The override ids and prices are the
            // only caller values placed in the SQL text, so they pass through ToSqlText and
            // ToSqlNumber first.
            sTBJCLID = ToSqlText(sTBJCLID);
            sLBJCLID = ToSqlText(sLBJCLID);
            sTJ = ToSqlNumber(sTJ);
            sLJ = ToSqlNumber(sLJ);
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("select case when BJCL_PX.XLJGCZBLM_BJCLID is null THEN  1 ELSE 0 end as px,case when BJCL_PX.XLJGCZBLM_BJCLID is null THEN  'N' ELSE 'Y' end as SYF,");
            strSql.AppendLine("XLXSBJCL_BJCLID,XLXSBJCL_BJCLMC || case when isnull(XLXSBJCL_TYBZ,'N')= 'Y' then '(停用)' else ' ' end as XLXSBJCL_BJCLMC,XLXSBJCL_BJHQ,");
            strSql.AppendLine("case when XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_WSJG else XLXSBJDCLHQ_WSJG end as CLJG,");
            strSql.AppendLine("XLXSBJCL_ZZSL,");
            strSql.AppendLine("case when XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_HSJG else XLXSBJDCLHQ_HSJG end as HSJG,");
            strSql.AppendLine("case when XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_WSJGF else XLXSBJDCLHQ_WSJGF end as WSJGF,");
            strSql.AppendLine("case when XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_HSJGF else XLXSBJDCLHQ_HSJGF end as HSJGF,");
            // No comparison columns in this family either; zeros keep the shared ORDER BY valid.
            strSql.AppendLine("0 as SYJGB_HSJG, 0 as px1,");
            strSql.AppendLine("case when isnull(JGYLID, ' ') = ' ' then 1 else 0 end as px0, ");
            strSql.AppendLine("XLXSBJDCLHQ_WHR,XLXSBJDCLHQ_WHRID,XLXSBJDCLHQ_WHSJ, ");
            strSql.AppendLine("   (select top 1 XLXSBJCL_BJCLID from XLXSBJCL a where (a.XLXSBJCL_JGYBJCLID =XLXSBJCL.XLXSBJCL_BJCLID  or (a.XLXSBJCL_JGYBJCLID=XLXSBJCL.XLXSBJCL_JGYBJCLID and isnull(XLXSBJCL.XLXSBJCL_JGYBJCLID,' ') <> ' '))) as XLXSBJCL_JGYBJCLID  ");
            strSql.AppendLine(" from XLXSBJCL");
            strSql.AppendLine(" left join (select distinct XLXSBJCL_JGYBJCLID as JGYLID from XLXSBJCL where isnull(XLXSBJCL_JGYBJCLID,' ') <> ' ') JGYL on JGYL.JGYLID = XLXSBJCL_BJCLID ");
            strSql.AppendLine(" left join XLXSBJDCLHQ on XLXSBJDCLHQ_BJDID=:pBJDID and XLXSBJDCLHQ_BJCLID=XLXSBJCL_BJCLID");
            strSql.AppendLine(" left join ");
            strSql.AppendLine(" (");
            // The override CASE takes the first match in this order: exact id sTBJCLID, exact id
            // sLBJCLID, then a row whose XLXSBJCL_JGYBJCLID equals one of them. If both ids are
            // equal, the sTJ branch always wins.
            strSql.AppendLine("select BJCLID,");
            //机构分机构类型比较
            if (bHSBZ)
            {
                // For tax-inclusive input, a direct match takes sTJ or sLJ as HSJG. A linked
                // material adds its own XLXSCLHQ_HSJGF, so sTJ 113 with HSJGF 5 gives 118.
                strSql.AppendLine(string.Format("case when isnull(BJCLID,' ')<>' ' and BJCLID='{0}' then {1}", sTBJCLID.Trim(),sTJ));
                strSql.AppendLine(string.Format("     when isnull(BJCLID,' ')<>' ' and BJCLID='{0}' then {1}", sLBJCLID.Trim(),sLJ));
                strSql.AppendLine(string.Format("     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID='{0}' then {1}+XLXSCLHQ_HSJGF",sTBJCLID.Trim(),sTJ));
                strSql.AppendLine(string.Format("     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID='{0}' then {1}+XLXSCLHQ_HSJGF",sLBJCLID.Trim(),sLJ));
                // Rows matching neither id keep their stored HSJG.
                strSql.AppendLine("                   else XLXSCLHQ_HSJG end as XLXSCLHQ_HSJG, ");

                //含税价格处理方式: 

                strSql.AppendLine(string.Format("case when isnull(BJCLID,' ')<>' ' and BJCLID='{0}' then {1}/(1+ZZSL/100.0)",sTBJCLID.Trim(),sTJ));
                // The tax-exclusive price divides by 1+ZZSL/100.0, so sTJ 113 with ZZSL 13 gives
                // 113/1.13 = 100. A linked material then adds XLXSCLHQ_WSJGF. The 100.0 keeps the
                // division fractional, and a null ZZSL gives null.
                strSql.AppendLine(string.Format("     when isnull(BJCLID,' ')<>' ' and BJCLID='{0}' then {1}/(1+ZZSL/100.0)",sLBJCLID.Trim(),sLJ));
                strSql.AppendLine(string.Format("     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID='{0}' then {1}/(1+ZZSL/100.0)+XLXSCLHQ_WSJGF",sTBJCLID.Trim(),sTJ));
                strSql.AppendLine(string.Format("     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID='{0}' then {1}/(1+ZZSL/100.0)+XLXSCLHQ_WSJGF",sLBJCLID.Trim(),sLJ));
                strSql.AppendLine("                   else XLXSCLHQ_WSJG end as XLXSCLHQ_WSJG, ");
                // The F columns pass through unchanged in both modes, so the outer CASE can still
                // use them.
                strSql.AppendLine(" XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF ");
            }
            else
            {
                //不含税价格处理方式:

                strSql.AppendLine(string.Format("case when isnull(BJCLID,' ')<>' ' and BJCLID='{0}' then {1}", sTBJCLID.Trim(),sTJ));
                // For tax-exclusive input, a direct match sets WSJG to the given value, and a
                // linked material adds XLXSCLHQ_WSJGF.
                strSql.AppendLine(string.Format("     when isnull(BJCLID,' ')<>' ' and BJCLID='{0}' then {1}", sLBJCLID.Trim(),sLJ));
                strSql.AppendLine(string.Format("     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID='{0}' then {1}+XLXSCLHQ_WSJGF", sTBJCLID.Trim(),sTJ));
                strSql.AppendLine(string.Format("     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID='{0}' then {1}+XLXSCLHQ_WSJGF", sLBJCLID.Trim(),sLJ));
                strSql.AppendLine("                   else XLXSCLHQ_WSJG end as XLXSCLHQ_WSJG, ");

                // The tax-inclusive price multiplies by 1+ZZSL/100.0, so sTJ 100 with ZZSL 13
                // gives 113, plus XLXSCLHQ_HSJGF for a linked material.
                strSql.AppendLine(string.Format("case when isnull(BJCLID,' ')<>' ' and BJCLID='{0}' then {1}*(1+ZZSL/100.0)", sTBJCLID.Trim(),sTJ));
                strSql.AppendLine(string.Format("     when isnull(BJCLID,' ')<>' ' and BJCLID='{0}' then {1}*(1+ZZSL/100.0)", sLBJCLID.Trim(),sLJ));
                strSql.AppendLine(string.Format("     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID='{0}' then {1}*(1+ZZSL/100.0)+XLXSCLHQ_HSJGF", sTBJCLID.Trim(),sTJ));
                strSql.AppendLine(string.Format("     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID='{0}' then {1}*(1+ZZSL/100.0)+XLXSCLHQ_HSJGF", sLBJCLID.Trim(),sLJ));
                // Unmatched rows keep their stored HSJG, as in the tax-inclusive mode.
                strSql.AppendLine("                   else XLXSCLHQ_HSJG end as XLXSCLHQ_HSJG, ");

                strSql.AppendLine(" XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF ");
            }
            strSql.AppendLine(" from XLXSCLHQ,");
            strSql.AppendLine(" (");
            // x also returns JGYBJCLID and ZZSL so the CASE above can read them. Because the
            // overrides live inside this subquery, a material without a valid 'ZZZZZZZZ' row gets
            // no override.
            strSql.AppendLine("  select XLXSCLHQ_BJCLID as BJCLID,XLXSBJCL_JGYBJCLID as JGYBJCLID,XLXSBJCL_ZZSL as ZZSL,");
            strSql.AppendLine("         max(XLXSCLHQ_YXQS)as maxYXQS");
            strSql.AppendLine("  from XLXSCLHQ,XLXSBJCL");
            strSql.AppendLine("  where XLXSCLHQ_JGBID='ZZZZZZZZ'");
            strSql.AppendLine("    and XLXSCLHQ_YXQS<=:pBJRQ");
            strSql.AppendLine("    and (XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null)");
            strSql.AppendLine("    and XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID");
            // Grouping by the two extra columns keeps them available without changing the
            // latest-start test when they hold one value per material.
            strSql.AppendLine("  group by XLXSCLHQ_BJCLID,XLXSBJCL_JGYBJCLID,XLXSBJCL_ZZSL");
            strSql.AppendLine(" ) x");
            // As in the other builders, only JGBID and start are rechecked here, not the end date.
            strSql.AppendLine(" where XLXSCLHQ_JGBID='ZZZZZZZZ'");
            strSql.AppendLine("   and XLXSCLHQ_BJCLID=BJCLID");
            strSql.AppendLine("   and XLXSCLHQ_YXQS=maxYXQS");
            strSql.AppendLine(" ) bjdclhq on bjdclhq.BJCLID=XLXSBJCL_BJCLID");
            strSql.AppendLine(" LEFT JOIN");
            strSql.AppendLine(" (");
            strSql.AppendLine("     SELECT DISTINCT XLJGCZBLM_BJCLID FROM XLXSBJDMX");
            strSql.AppendLine("     LEFT JOIN XLXSCLQD ON XLXSCLQD_XLXHID = XLXSBJDMX_XLXHID AND XLXSCLQD_XLGGID = XLXSBJDMX_XLGGID AND XLXSCLQD_XLBZID = XLXSBJDMX_XLBZID AND isnull(XLXSCLQD_DYDJID,' ') = isnull(XLXSBJDMX_DYDJID,' ') ");
            strSql.AppendLine("     LEFT JOIN XLJGCZBLM ON XLJGCZBLM_JGCZBID = XLXSCLQD_JGCZBID and XLXSCLQD_JGCZBBBID = XLJGCZBLM_JGCZBBBID  ");
            strSql.AppendLine("     WHERE XLXSBJDMX_BJDID = :pBJDID and isnull(XLJGCZBLM_CLQDL,' ')<>' ' and XLXSCLQD_WPID = 'ZZZZ'");
            strSql.AppendLine(" ) BJCL_PX ON BJCL_PX.XLJGCZBLM_BJCLID = XLXSBJCL_BJCLID ");

            return strSql;
        }
        //获取机构是金格易购机构时的单据存货行的代码_视图，
        public static StringBuilder GetJGEHQ_VSql(bool bHSBZ, string sTBJCLID, string sLBJCLID, string sTJ, string sLJ)
        {
            // View form used by SetQuerySql for the IsJGEJGB case. It applies the same override
            // logic as GetJGEHQSql, with saved rows from V_XLXSBJDCLHQ keyed by :pBJDID, :pVID and
            // :pRYID, and two extra columns that fall back to XLXSCLHQ values.
            sTBJCLID = ToSqlText(sTBJCLID);
            sLBJCLID = ToSqlText(sLBJCLID);
            sTJ = ToSqlNumber(sTJ);
            sLJ = ToSqlNumber(sLJ);
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("select case when BJCL_PX.XLJGCZBLM_BJCLID is null THEN  1 ELSE 0 end as px,case when BJCL_PX.XLJGCZBLM_BJCLID is null THEN  'N' ELSE 'Y' end as SYF,");
            strSql.AppendLine("XLXSBJCL_BJCLID,XLXSBJCL_BJCLMC || case when isnull(XLXSBJCL_TYBZ,'N')= 'Y' then '(停用)' else ' ' end as XLXSBJCL_BJCLMC,XLXSBJCL_BJHQ,");
            strSql.AppendLine("case when V_XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_WSJG else V_XLXSBJDCLHQ_WSJG end as CLJG,");
            strSql.AppendLine("XLXSBJCL_ZZSL,");
            strSql.AppendLine("case when V_XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_HSJG else V_XLXSBJDCLHQ_HSJG end as HSJG,");
            strSql.AppendLine("case when V_XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_WSJGF else V_XLXSBJDCLHQ_WSJGF end as WSJGF,");
            strSql.AppendLine("case when V_XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_HSJGF else V_XLXSBJDCLHQ_HSJGF end as HSJGF,");
            // Zeros keep the comparison sort keys present.
            strSql.AppendLine("0 as SYJGB_HSJG, 0 as px1,");
            strSql.AppendLine("case when isnull(JGYLID, ' ') = ' ' then 1 else 0 end as px0, ");
            // With no saved view row, the values come from the latest valid row, which the
            // overrides below do not change.
            strSql.AppendLine("case when V_XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_JGYBJCLID1 else isnull(V_XLXSBJDCLHQ_JGYBJCLID1,' ') end  as V_XLXSBJDCLHQ_JGYBJCLID1,");
            strSql.AppendLine("case when V_XLXSBJDCLHQ_BJCLID is null then bjdclhq.XLXSCLHQ_JGBL1 else isnull(V_XLXSBJDCLHQ_JGBL1,0.0) end as V_XLXSBJDCLHQ_JGBL1,");
            strSql.AppendLine("V_XLXSBJDCLHQ_WHR,V_XLXSBJDCLHQ_WHRID,V_XLXSBJDCLHQ_WHSJ, ");
            strSql.AppendLine("   (select top 1 XLXSBJCL_BJCLID from XLXSBJCL a where (a.XLXSBJCL_JGYBJCLID =XLXSBJCL.XLXSBJCL_BJCLID  or (a.XLXSBJCL_JGYBJCLID=XLXSBJCL.XLXSBJCL_JGYBJCLID and isnull(XLXSBJCL.XLXSBJCL_JGYBJCLID,' ') <> ' '))) as XLXSBJCL_JGYBJCLID  ");
            strSql.AppendLine(" from XLXSBJCL");
            strSql.AppendLine(" left join (select distinct XLXSBJCL_JGYBJCLID as JGYLID from XLXSBJCL where isnull(XLXSBJCL_JGYBJCLID,' ') <> ' ') JGYL on JGYL.JGYLID = XLXSBJCL_BJCLID ");
            strSql.AppendLine(" left join V_XLXSBJDCLHQ on V_XLXSBJDCLHQ_BJDID=:pBJDID and V_XLXSBJDCLHQ_ID=:pVID  and V_XLXSBJDCLHQ_TZRYID=:pRYID and V_XLXSBJDCLHQ_BJCLID=XLXSBJCL_BJCLID ");
            strSql.AppendLine(" left join ");
            strSql.AppendLine(" (");
            // The extra columns are read straight from XLXSCLHQ; only the two price columns are
            // rewritten by the overrides.
            strSql.AppendLine("select BJCLID,XLXSCLHQ_JGYBJCLID1,XLXSCLHQ_JGBL1,");
            //机构分机构类型比较
            if (bHSBZ)
            {
                // The first-match order and the tax arithmetic are the same as in GetJGEHQSql, so
                // the two builders must be changed together.
                strSql.AppendLine(string.Format("case when isnull(BJCLID,' ')<>' ' and BJCLID='{0}' then {1}", sTBJCLID.Trim(),sTJ));
                strSql.AppendLine(string.Format("     when isnull(BJCLID,' ')<>' ' and BJCLID='{0}' then {1}", sLBJCLID.Trim(),sLJ));
                strSql.AppendLine(string.Format("     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID='{0}' then {1}+XLXSCLHQ_HSJGF",sTBJCLID.Trim(),sTJ));
                strSql.AppendLine(string.Format("     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID='{0}' then {1}+XLXSCLHQ_HSJGF",sLBJCLID.Trim(),sLJ));
                strSql.AppendLine("                   else XLXSCLHQ_HSJG end as XLXSCLHQ_HSJG, ");

                //含税价格处理方式: 

                strSql.AppendLine(string.Format("case when isnull(BJCLID,' ')<>' ' and BJCLID='{0}' then {1}/(1+ZZSL/100.0)",sTBJCLID.Trim(),sTJ));
                strSql.AppendLine(string.Format("     when isnull(BJCLID,' ')<>' ' and BJCLID='{0}' then {1}/(1+ZZSL/100.0)",sLBJCLID.Trim(),sLJ));
                strSql.AppendLine(string.Format("     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID='{0}' then {1}/(1+ZZSL/100.0)+XLXSCLHQ_WSJGF",sTBJCLID.Trim(),sTJ));
                strSql.AppendLine(string.Format("     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID='{0}' then {1}/(1+ZZSL/100.0)+XLXSCLHQ_WSJGF",sLBJCLID.Trim(),sLJ));
                // A saved view row still takes precedence over this computed WSJG in the outer
                // CASE.
                strSql.AppendLine("                   else XLXSCLHQ_WSJG end as XLXSCLHQ_WSJG, ");
                strSql.AppendLine(" XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF ");
            }
            else
            {
                //不含税价格处理方式:

                strSql.AppendLine(string.Format("case when isnull(BJCLID,' ')<>' ' and BJCLID='{0}' then {1}", sTBJCLID.Trim(),sTJ));
                strSql.AppendLine(string.Format("     when isnull(BJCLID,' ')<>' ' and BJCLID='{0}' then {1}", sLBJCLID.Trim(),sLJ));
                strSql.AppendLine(string.Format("     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID='{0}' then {1}+XLXSCLHQ_WSJGF", sTBJCLID.Trim(),sTJ));
                strSql.AppendLine(string.Format("     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID='{0}' then {1}+XLXSCLHQ_WSJGF", sLBJCLID.Trim(),sLJ));
                strSql.AppendLine("                   else XLXSCLHQ_WSJG end as XLXSCLHQ_WSJG, ");

                // With a null sTJ from ToSqlNumber, this product and any sum built on it become
                // null.
                strSql.AppendLine(string.Format("case when isnull(BJCLID,' ')<>' ' and BJCLID='{0}' then {1}*(1+ZZSL/100.0)", sTBJCLID.Trim(),sTJ));
                strSql.AppendLine(string.Format("     when isnull(BJCLID,' ')<>' ' and BJCLID='{0}' then {1}*(1+ZZSL/100.0)", sLBJCLID.Trim(),sLJ));
                strSql.AppendLine(string.Format("     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID='{0}' then {1}*(1+ZZSL/100.0)+XLXSCLHQ_HSJGF", sTBJCLID.Trim(),sTJ));
                strSql.AppendLine(string.Format("     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID='{0}' then {1}*(1+ZZSL/100.0)+XLXSCLHQ_HSJGF", sLBJCLID.Trim(),sLJ));
                strSql.AppendLine("                   else XLXSCLHQ_HSJG end as XLXSCLHQ_HSJG, ");

                strSql.AppendLine(" XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF ");
            }
            strSql.AppendLine(" from XLXSCLHQ,");
            strSql.AppendLine(" (");
            // ZZSL here is the material's own rate from XLXSBJCL and is used by both CASE
            // expressions.
            strSql.AppendLine("  select XLXSCLHQ_BJCLID as BJCLID,XLXSBJCL_JGYBJCLID as JGYBJCLID,XLXSBJCL_ZZSL as ZZSL,");
            strSql.AppendLine("         max(XLXSCLHQ_YXQS)as maxYXQS");
            strSql.AppendLine("  from XLXSCLHQ,XLXSBJCL");
            strSql.AppendLine("  where XLXSCLHQ_JGBID='ZZZZZZZZ'");
            strSql.AppendLine("    and XLXSCLHQ_YXQS<=:pBJRQ");
            strSql.AppendLine("    and (XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null)");
            strSql.AppendLine("    and XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID");
            strSql.AppendLine("  group by XLXSCLHQ_BJCLID,XLXSBJCL_JGYBJCLID,XLXSBJCL_ZZSL");
            strSql.AppendLine(" ) x");
            strSql.AppendLine(" where XLXSCLHQ_JGBID='ZZZZZZZZ'");
            strSql.AppendLine("   and XLXSCLHQ_BJCLID=BJCLID");
            strSql.AppendLine("   and XLXSCLHQ_YXQS=maxYXQS");
            // Left join: materials with no valid 'ZZZZZZZZ' row still appear, with null fallback
            // prices.
            strSql.AppendLine(" ) bjdclhq on bjdclhq.BJCLID=XLXSBJCL_BJCLID");
            strSql.AppendLine(" LEFT JOIN");
            strSql.AppendLine(" (");
            strSql.AppendLine("     SELECT DISTINCT XLJGCZBLM_BJCLID FROM XLXSBJDMX");
            strSql.AppendLine("     LEFT JOIN XLXSCLQD ON XLXSCLQD_XLXHID = XLXSBJDMX_XLXHID AND XLXSCLQD_XLGGID = XLXSBJDMX_XLGGID AND XLXSCLQD_XLBZID = XLXSBJDMX_XLBZID AND isnull(XLXSCLQD_DYDJID,' ') = isnull(XLXSBJDMX_DYDJID,' ') ");
            strSql.AppendLine("     LEFT JOIN XLJGCZBLM ON XLJGCZBLM_JGCZBID = XLXSCLQD_JGCZBID and XLXSCLQD_JGCZBBBID = XLJGCZBLM_JGCZBBBID  ");
            // The filter matches the other builders, so the optional sBJU057 WHERE in SetQuerySql
            // has the same meaning in every branch.
            strSql.AppendLine("     WHERE XLXSBJDMX_BJDID = :pBJDID and isnull(XLJGCZBLM_CLQDL,' ')<>' ' and XLXSCLQD_WPID = 'ZZZZ'");
            strSql.AppendLine(" ) BJCL_PX ON BJCL_PX.XLJGCZBLM_BJCLID = XLXSBJCL_BJCLID ");

            // The caller adds the WHERE and ORDER BY; the returned text has neither.
            return strSql;
        }
    }
}
