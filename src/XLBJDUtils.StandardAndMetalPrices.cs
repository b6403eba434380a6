/*
 * Updates price data for the quote sBJDID, plus two overloads that hand off to another UpdateTJBZ
 * overload. UpdateXDXLBZID runs a series of MERGE statements on the quote's detail lines. It first
 * fills each line's supplier field from a minimum per standard. If XLXSBJXDBZ1 has any rows, it
 * then assigns XLXSBJDMX_XDXLBZID in three passes, and a later pass overwrites lines that an
 * earlier pass also set. UpdateBJDHQByTLJ writes a copper and a tin price into the quote's
 * material rows, then pushes them to the materials and parts that reference them and recomputes
 * those. Each step reads what the one before wrote, so the order of statements matters. Every
 * method uses a database and SqlBuilder supplied by the caller, clears the builder before each
 * statement and binds parameters by name.
 */
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Web;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDUtils
    {
        /// <summary>
        /// 更新单颗价目表编号
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="sBJDXHList"></param>
        /// <param name="sErrorNum"></param>
        public static void UpdateXDXLBZID(TDatabase dberp, SqlBuilder SQL, string sBJDID,  string sBJDXHList, int minBJDXH, int VBJDID, ref string sErrorNum)
        {
            #region   优先供应商定制价目表，存在取供应商定制价目表---只有匹配了价目等级规则时才赋值
            // ExistSupplyCustomer gates only this first MERGE; the price-standard passes further
            // down run whether or not it holds.
            if (ExistSupplyCustomer())
            {
                //取当前购物车下所有明细供应商最小的供应商，作为标准
                SQL.Clear();
                // Sets XLXSBJDMX_GYKH on each selected line to the smallest XLBZGYKHDZB_GYKH
                // recorded for the line's XLBZID. The grouped subquery yields one row per XLBZID,
                // so each line meets at most one source row. Because this is a left join with no
                // filter on GYKH, a line whose XLBZID has no rows in XLBZGYKHDZB gets GYKH set to
                // null.
                SQL.Add(" merge into XLXSBJDMX tar ");
                SQL.Add(" using (  ");
                SQL.Add(" select XLXSBJDMX_BJDID as BJDID,XLXSBJDMX_XH as XH, XLBZGYKHDZB_GYKH as GYKH ");
                SQL.Add(" from XLXSBJDMX ");
                SQL.Add(" left join (  select XLBZGYKHDZB_XLBZID,min(XLBZGYKHDZB_GYKH) as XLBZGYKHDZB_GYKH  from XLBZGYKHDZB group by XLBZGYKHDZB_XLBZID ) a on XLBZGYKHDZB_XLBZID=XLXSBJDMX_XLBZID ");
                // Lines whose XLXSBJDMX_XLBZID is null or blank are left untouched.
                SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID and isnull(XLXSBJDMX_XLBZID,' ')<>' '  ");
                if (minBJDXH != 0)
                {
                    SQL.Add(" and XLXSBJDMX_XH > :minBJDXH");
                }
                // Line selection: a positive VBJDID limits the lines to those listed under that ID
                // in V_BJDXH, and sBJDXHList is then ignored. Otherwise a non-empty sBJDXHList
                // limits them, and an empty list selects every line of the quote.
                if (VBJDID > 0)
                {
                    SQL.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = XLXSBJDMX_BJDID and V_BJDXH_BJDXH = XLXSBJDMX_XH) ");
                    SQL.ParamByName("pID").Value =  VBJDID;
                }
                else
                {
                    // Equals is called on sBJDXHList, so it must not be null here.
                    if (!sBJDXHList.Equals(""))
                    {
                        // The condition built by GetWhereEqual is spliced into the SQL text as it
                        // stands.
                        SQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                    }
                }
                SQL.Add("  ) sor ");
                SQL.Add(" on( ");
                // The ON clause repeats the BJDID, minBJDXH and line filters of the source, so a
                // target line is updated only if it passes them too.
                SQL.Add("  XLXSBJDMX_BJDID=:pBJDID and XLXSBJDMX_XH=XH   ");
                if (minBJDXH != 0)
                {
                    SQL.Add("and  XLXSBJDMX_XH > :minBJDXH");
                    // minBJDXH is bound only here, but as a named parameter this one value serves
                    // both its uses, in the source and in ON.
                    SQL.ParamByName("minBJDXH").Value =  minBJDXH;
                }
                if (VBJDID > 0)
                {
                    SQL.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = XLXSBJDMX_BJDID and V_BJDXH_BJDXH = XLXSBJDMX_XH) ");
                    SQL.ParamByName("pID").Value = VBJDID;
                }
                else
                {
                    if (!sBJDXHList.Equals(""))
                    {
                        SQL.Add("   and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                    }
                }
                SQL.Add(" ) ");
                SQL.Add(" when matched then update set  ");
                SQL.Add(" XLXSBJDMX_GYKH= GYKH ");

                // pBJDID appears in both the source and ON and is bound once, after the statement
                // text is complete.
                SQL.ParamByName("pBJDID").Value =  sBJDID;

                dberp.ExecSQL(SQL);
            }
            #endregion

            // With no rows in XLXSBJXDBZ1 the three passes below could match nothing, so the
            // method returns here. The supplier update above has already run by then.
            if (!CMISproDataBase.ExistsRecord("DBERP", "select top 1 XLXSBJXDBZ1_XLXHID from XLXSBJXDBZ1 where 1=1 ")) return;

            #region 价目表关系
            //价目表定价类型优先
            SQL.Clear();
            // First pass: rules with a non-blank DYDJID and a blank XXJGID. A line matches when
            // its XLXHID, XLBZID and DYDJID equal the rule's and its DTJM1 falls in the rule's
            // range. The rule's XDXLBZID is then written to XLXSBJDMX_XDXLBZID.
            SQL.Add(" merge into XLXSBJDMX tar ");
            SQL.Add(" using (  ");
            SQL.Add("select XLXSBJDMX_BJDID as BJDID,XLXSBJDMX_XH as XH, XDXLBZID");
            SQL.Add(" from XLXSBJDMX ");
            SQL.Add("left join XLXHB on XLXHB_XLXHID=XLXSBJDMX_XLXHID ");
            // The line's XLGGID is mapped through XLXSBJXLGGTHB to XLGGIDCH. Only the XLGGB row
            // whose XLGGJDGZ equals the model's (null taken as '0') is joined, and that row leads
            // to the XLDTJMZHB row holding DTJM1.
            SQL.Add("left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSBJDMX_XLGGID ");
            SQL.Add("left join XLGGB on XLGGB_XLGGID = XLXSBJXLGGTHB_XLGGIDCH  and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0')  ");
            SQL.Add("left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
            SQL.Add("left join XLXSBJD on XLXSBJD_BJDID = XLXSBJDMX_BJDID ");
            SQL.Add("left join ");
            SQL.Add("( ");
            SQL.Add(" select XLXSBJXDBZ1_XLXHID as XLXHID, XLXSBJXDBZ1_DYDJID as DYDJID, ");
            SQL.Add("       XLXSBJXDBZ1_XXJGID as XXJGID,  ");
            SQL.Add("       XLXSBJXDBZ1_XLBZID as XLBZID,XLXSBJXDBZ1_XDXLBZID as XDXLBZID, ");
            SQL.Add("       XLXSBJXDBZ1_ZXJMSX as ZXJMSX, XLXSBJXDBZ1_ZXJMXX as ZXJMXX ");
            SQL.Add(" from XLXSBJXDBZ1 ");
            SQL.Add("where 1=1 ");
            // Rules with a blank DYDJID are left out. A null line DYDJID is compared as ' ', so
            // such lines cannot match any rule in this pass or the next.
            SQL.Add("    and XLXSBJXDBZ1_DYDJID <> ' ' and XLXSBJXDBZ1_XXJGID = ' ' ");
            SQL.Add(" ) a on   ");
            SQL.Add("   a.XLXHID=XLXSBJDMX_XLXHID  and a.XLBZID=XLXSBJDMX_XLBZID  and a.DYDJID = isnull(XLXSBJDMX_DYDJID, ' ')  ");
            // Range test on DTJM1, with null taken as 0. ZXJMXX is an inclusive lower bound, and
            // ZXJMSX is an inclusive upper bound unless it is 0, which means no upper bound. For
            // ZXJMXX 10 and ZXJMSX 20, DTJM1 of 15 or 20 matches and 25 does not; with ZXJMSX 0,
            // 25 matches.
            SQL.Add("   and a.ZXJMXX<=isnull(XLDTJMZHB_DTJM1,0) and ((a.ZXJMSX<>0 and a.ZXJMSX>=isnull(XLDTJMZHB_DTJM1,0)) or a.ZXJMSX=0) ");
            // Lines that meet no rule get a null XDXLBZID and are dropped here, so their existing
            // XLXSBJDMX_XDXLBZID stays as it was. Rules that overlap for one line would give it
            // several source rows, and a MERGE rejects a target row matched more than once.
            SQL.Add("where XLXSBJDMX_BJDID=:pBJDID and isnull(XDXLBZID,' ')<>' '  ");
            if (minBJDXH != 0)
            {
                SQL.Add("and  XLXSBJDMX_XH > :minBJDXH");
            }
            if (VBJDID > 0)
            {
                SQL.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = XLXSBJDMX_BJDID and V_BJDXH_BJDXH = XLXSBJDMX_XH) ");
                SQL.ParamByName("pID").Value =  VBJDID;
            }
            else
            {
                if (!sBJDXHList.Equals(""))
                {
                    SQL.Add("and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                }
            }
            SQL.Add(" ) sor ");
            SQL.Add(" on( ");
            SQL.Add("  XLXSBJDMX_BJDID=:pBJDID and XLXSBJDMX_XH=XH   ");
            if (minBJDXH != 0)
            {
                SQL.Add("and  XLXSBJDMX_XH > :minBJDXH");
                SQL.ParamByName("minBJDXH").Value =  minBJDXH;
            }
            if (VBJDID > 0)
            {
                SQL.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = XLXSBJDMX_BJDID and V_BJDXH_BJDXH = XLXSBJDMX_XH) ");
                SQL.ParamByName("pID").Value =  VBJDID;
            }
            else
            {
                if (!sBJDXHList.Equals(""))
                {
                    SQL.Add("   and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                }
            }
            SQL.Add(" ) ");
            SQL.Add(" when matched then update set  ");
            SQL.Add(" XLXSBJDMX_XDXLBZID=XDXLBZID");
            SQL.ParamByName("pBJDID").Value =  sBJDID;

            dberp.ExecSQL(SQL);

            //根据供应商方式找 去匹配供应商
            SQL.Clear();
            // Second pass: rules with both DYDJID and XXJGID set. They are matched like the first
            // pass, plus XXJGID against the spec's XLGGB_XXJGID. This pass runs after the first,
            // so for a line both passes meet, this pass's XDXLBZID is the one kept.
            SQL.Add(" merge into XLXSBJDMX tar ");
            SQL.Add(" using (  ");
            SQL.Add("select XLXSBJDMX_BJDID as BJDID,XLXSBJDMX_XH as XH, XDXLBZID");
            SQL.Add(" from XLXSBJDMX ");
            SQL.Add("left join XLXHB on XLXHB_XLXHID=XLXSBJDMX_XLXHID ");
            SQL.Add("left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSBJDMX_XLGGID ");
            SQL.Add("left join XLGGB on XLGGB_XLGGID = XLXSBJXLGGTHB_XLGGIDCH  and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0')  ");
            SQL.Add("left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
            SQL.Add("left join XLXSBJD on XLXSBJD_BJDID = XLXSBJDMX_BJDID ");
            SQL.Add("left join ");
            SQL.Add("( ");
            SQL.Add(" select XLXSBJXDBZ1_XLXHID as XLXHID, XLXSBJXDBZ1_DYDJID as DYDJID, ");
            SQL.Add("       XLXSBJXDBZ1_XXJGID as XXJGID,  ");
            SQL.Add("       XLXSBJXDBZ1_XLBZID as XLBZID,XLXSBJXDBZ1_XDXLBZID as XDXLBZID, ");
            SQL.Add("       XLXSBJXDBZ1_ZXJMSX as ZXJMSX, XLXSBJXDBZ1_ZXJMXX as ZXJMXX ");
            SQL.Add(" from XLXSBJXDBZ1 ");
            SQL.Add("where 1=1 ");
            SQL.Add("    and XLXSBJXDBZ1_DYDJID <> ' ' and XLXSBJXDBZ1_XXJGID <> ' ' ");
            SQL.Add(" ) a on   ");
            // A line whose XLGGB row was not found has a null XLGGB_XXJGID and so never matches in
            // this pass.
            SQL.Add("   a.XLXHID=XLXSBJDMX_XLXHID  and a.XLBZID=XLXSBJDMX_XLBZID and a.DYDJID = isnull(XLXSBJDMX_DYDJID, ' ') and a.XXJGID = XLGGB_XXJGID ");
            SQL.Add("   and a.ZXJMXX<=isnull(XLDTJMZHB_DTJM1,0) and ((a.ZXJMSX<>0 and a.ZXJMSX>=isnull(XLDTJMZHB_DTJM1,0)) or a.ZXJMSX=0) ");
            SQL.Add("where XLXSBJDMX_BJDID=:pBJDID and isnull(XDXLBZID,' ')<>' '  ");
            if (minBJDXH != 0)
            {
                SQL.Add("and  XLXSBJDMX_XH > :minBJDXH");
            }
            if (VBJDID > 0)
            {
                SQL.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = XLXSBJDMX_BJDID and V_BJDXH_BJDXH = XLXSBJDMX_XH) ");
                SQL.ParamByName("pID").Value =  VBJDID;
            }
            else
            {
                if (!sBJDXHList.Equals(""))
                {
                    SQL.Add("and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                }
            }
            SQL.Add(" ) sor ");
            SQL.Add(" on( ");
            SQL.Add("  XLXSBJDMX_BJDID=:pBJDID and XLXSBJDMX_XH=XH   ");
            if (minBJDXH != 0)
            {
                SQL.Add("and  XLXSBJDMX_XH > :minBJDXH");
                SQL.ParamByName("minBJDXH").Value =  minBJDXH;
            }
            if (VBJDID > 0)
            {
                SQL.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = XLXSBJDMX_BJDID and V_BJDXH_BJDXH = XLXSBJDMX_XH) ");
                SQL.ParamByName("pID").Value =  VBJDID;
            }
            else
            {
                if (!sBJDXHList.Equals(""))
                {
                    SQL.Add("   and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                }
            }
            SQL.Add(" ) ");
            SQL.Add(" when matched then update set  ");
            SQL.Add(" XLXSBJDMX_XDXLBZID=XDXLBZID");
            SQL.ParamByName("pBJDID").Value =  sBJDID;

            dberp.ExecSQL(SQL);


            //最后匹配继续按70节：只按产品类型及型号材质匹配价目等级，不考虑地区 币值
            SQL.Clear();
            // Third pass: rules with XLXSBJXDBZ1_PPLX 'B', matched on XLBZID alone, with no model,
            // DYDJID, spec or range test. It runs last, so it overwrites whatever the earlier
            // passes set on any line it matches.
            SQL.Add(" merge into XLXSBJDMX tar ");
            SQL.Add(" using ( ");
            SQL.Add(" select XLXSBJDMX_BJDID as BJDID, ");
            SQL.Add("        XLXSBJDMX_XH as XH, ");
            SQL.Add("        a.XDXLBZID ");
            SQL.Add(" from XLXSBJDMX ");
            SQL.Add(" left join XLXSBJD on XLXSBJD_BJDID = XLXSBJDMX_BJDID ");
            SQL.Add(" left join ( ");
            SQL.Add("     select XLXSBJXDBZ1_XLBZID as XLBZID, ");
            SQL.Add("            XLXSBJXDBZ1_XDXLBZID as XDXLBZID ");
            SQL.Add("     from XLXSBJXDBZ1 ");
            SQL.Add("     where XLXSBJXDBZ1_PPLX = 'B' ");
            // Every 'B' rule that shares a line's XLBZID adds a source row for that line, so more
            // than one such rule per XLBZID would give duplicate matches.
            SQL.Add(" ) a on a.XLBZID = XLXSBJDMX_XLBZID ");
            SQL.Add(" where XLXSBJDMX_BJDID = :pBJDID ");
            SQL.Add("   and isnull(a.XDXLBZID,' ') <> ' ' ");
            if (minBJDXH != 0)
            {
                SQL.Add(" and XLXSBJDMX_XH > :minBJDXH ");
            }
            if (VBJDID > 0)
            {
                SQL.Add(" and exists ( ");
                SQL.Add("     select 1 from V_BJDXH ");
                SQL.Add("     where V_BJDXH_ID = :pID ");
                SQL.Add("       and V_BJDXH_BJDID = XLXSBJDMX_BJDID ");
                SQL.Add("       and V_BJDXH_BJDXH = XLXSBJDMX_XH ");
                SQL.Add(" ) ");
                SQL.ParamByName("pID").Value =  VBJDID;
            }
            else
            {
                if (!sBJDXHList.Equals(""))
                {
                    SQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                }
            }
            SQL.Add(" ) sor ");
            SQL.Add(" on ( ");
            SQL.Add("     XLXSBJDMX_BJDID = :pBJDID ");
            SQL.Add("     and XLXSBJDMX_XH = XH ");
            if (minBJDXH != 0)
            {
                SQL.Add(" and XLXSBJDMX_XH > :minBJDXH ");
                SQL.ParamByName("minBJDXH").Value =  minBJDXH;
            }
            // pID was already bound in the source block, and this ON clause reuses that value.
            if (VBJDID > 0)
            {
                SQL.Add(" and exists ( ");
                SQL.Add("     select 1 from V_BJDXH ");
                SQL.Add("     where V_BJDXH_ID = :pID ");
                SQL.Add("       and V_BJDXH_BJDID = XLXSBJDMX_BJDID ");
                SQL.Add("       and V_BJDXH_BJDXH = XLXSBJDMX_XH ");
                SQL.Add(" ) ");
            }
            else
            {
                if (!sBJDXHList.Equals(""))
                {
                    SQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                }
            }
            SQL.Add(" ) ");
            SQL.Add(" when matched then update set ");
            SQL.Add("     XLXSBJDMX_XDXLBZID = XDXLBZID ");
            SQL.ParamByName("pBJDID").Value =  sBJDID;

            dberp.ExecSQL(SQL);
            #endregion
        }
        /// <summary>
        /// 通过铜价和锡价计算并更新货期价格
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="sBJDID"></param>
        /// <param name="sTBJCLID"></param>
        /// <param name="sLBJCLID"></param>
        /// <param name="fTJ"></param>
        /// <param name="fLJ"></param>
        /// <param name="bHSBZ"></param>
        /// <param name="sWHRID"></param>
        /// <param name="sWHR"></param>
        public static void UpdateBJDHQByTLJ(TDatabase dberp, SqlBuilder SQL, string sBJDID, string sTBJCLID, string sLBJCLID, double fTJ, double fLJ, bool bHSBZ, string sWHRID, string sWHR)
        {

            // BJCLPriceDecimal sets the number of decimal places passed to every RoundFix below.
            // It is spliced into the SQL text as a literal, not bound as a parameter.
            string strBJCLPriceDecimal = BJCLPriceDecimal.ToString();

            //铜锡柱替换为铜锡板时，铜锡板除税价及含税价要除以 1+增值税率
            if (bHSBZ)
            {
                // When bHSBZ is true, fTJ and fLJ include tax. HSJG takes the price as given, and
                // WSJG divides it by 1 plus the material's ZZSL percent. With a price of 113 and
                // ZZSL 13, HSJG is 113 and WSJG is 100.
                SQL.Clear();
                SQL.Add(" MERGE INTO XLXSBJDCLHQ t1");
                // The USING source holds the XLXSBJCL row for the given material. If that ID is
                // not in XLXSBJCL, the source is empty and no row is changed.
                SQL.Add(" USING (SELECT XLXSBJCL_BJCLID AS BJCLID, XLXSBJCL_ZZSL FROM XLXSBJCL WHERE XLXSBJCL_BJCLID = :pBJCLID) t2");
                SQL.Add(" ON (t1.XLXSBJDCLHQ_BJCLID = t2.BJCLID AND t1.XLXSBJDCLHQ_BJDID = :pBJDID)");

                // 更新条件
                SQL.Add(" WHEN MATCHED THEN");
                SQL.Add("  UPDATE SET t1.XLXSBJDCLHQ_HSJG = RoundFix(:pJG, " + strBJCLPriceDecimal + "),");
                SQL.Add("             t1.XLXSBJDCLHQ_WSJG = RoundFix(:pJG/(1+t2.XLXSBJCL_ZZSL/100.0), " + strBJCLPriceDecimal + "),");
                // The maintainer fields record sWHRID, sWHR and the current time on each row this
                // statement updates.
                SQL.Add("             t1.XLXSBJDCLHQ_WHRID = :pWHRID,");
                SQL.Add("             t1.XLXSBJDCLHQ_WHR = :pWHR, ");
                SQL.Add("             t1.XLXSBJDCLHQ_WHSJ = :pWHSJ ");

                // 参数设定
                SQL.ParamByName("pBJDID").Value = sBJDID;
                // Copper comes first: fTJ is bound against sTBJCLID.
                SQL.ParamByName("pJG").Value = fTJ;
                SQL.ParamByName("pBJCLID").Value = sTBJCLID;
                SQL.ParamByName("pWHR").Value = sWHR;
                SQL.ParamByName("pWHRID").Value = sWHRID;
                SQL.ParamByName("pWHSJ").Value = DateTime.Now;

                dberp.ExecSQL(SQL);

                // The same statement runs again with tin's values. Only the bound parameters
                // change; the SQL text is reused.
                SQL.ParamByName("pBJDID").Value = sBJDID;
                SQL.ParamByName("pJG").Value = fLJ;
                SQL.ParamByName("pBJCLID").Value = sLBJCLID;
                SQL.ParamByName("pWHR").Value = sWHR;
                SQL.ParamByName("pWHRID").Value = sWHRID;
                SQL.ParamByName("pWHSJ").Value = DateTime.Now;
                dberp.ExecSQL(SQL);
            }
            else
            {
                // When bHSBZ is false, the prices exclude tax. WSJG takes the price as given, and
                // HSJG multiplies it by 1 plus the ZZSL percent, so 100 with ZZSL 13 gives HSJG
                // 113.
                SQL.Clear();
                SQL.Add(" MERGE INTO XLXSBJDCLHQ t1");
                SQL.Add(" USING (SELECT XLXSBJCL_BJCLID AS BJCLID, XLXSBJCL_ZZSL FROM XLXSBJCL WHERE XLXSBJCL_BJCLID = :pBJCLID) t2");
                SQL.Add(" ON (t1.XLXSBJDCLHQ_BJCLID = t2.BJCLID AND t1.XLXSBJDCLHQ_BJDID = :pBJDID)");

                // 更新条件
                SQL.Add(" WHEN MATCHED THEN");
                SQL.Add("  UPDATE SET t1.XLXSBJDCLHQ_HSJG = RoundFix(:pJG*(1+XLXSBJCL_ZZSL/100.0)," + strBJCLPriceDecimal + "), ");
                SQL.Add("             t1.XLXSBJDCLHQ_WSJG = RoundFix(:pJG," + strBJCLPriceDecimal + "), ");
                SQL.Add("             t1.XLXSBJDCLHQ_WHRID = :pWHRID,");
                SQL.Add("             t1.XLXSBJDCLHQ_WHR = :pWHR, ");
                SQL.Add("             t1.XLXSBJDCLHQ_WHSJ = :pWHSJ ");

                SQL.ParamByName("pBJDID").Value = sBJDID;
                SQL.ParamByName("pJG").Value = fTJ;
                SQL.ParamByName("pBJCLID").Value = sTBJCLID;
                SQL.ParamByName("pWHR").Value = sWHR;
                SQL.ParamByName("pWHRID").Value = sWHRID;
                SQL.ParamByName("pWHSJ").Value = DateTime.Now;
                dberp.ExecSQL(SQL);

                SQL.ParamByName("pBJDID").Value = sBJDID;
                SQL.ParamByName("pJG").Value = fLJ;
                SQL.ParamByName("pBJCLID").Value = sLBJCLID;
                SQL.ParamByName("pWHR").Value = sWHR;
                SQL.ParamByName("pWHRID").Value = sWHRID;
                SQL.ParamByName("pWHSJ").Value = DateTime.Now;
                dberp.ExecSQL(SQL);
            }


            // This must follow the update above, because it copies the new WSJG and HSJG of the
            // copper or tin row. They go into each material row of the quote whose JGYBJCLID1
            // points at that row, and the ratio JGBL1 is reset to 1.0.
            SQL.Clear();
            //如果存在参照物料，先更新货期物料的货期材料价格
            SQL.Add(@"MERGE INTO XLXSBJDCLHQ target
                        USING (
                            SELECT XLXSBJDCLHQ_WSJG as WSJG, XLXSBJDCLHQ_HSJG as HSJG
                            FROM XLXSBJDCLHQ
                            WHERE XLXSBJDCLHQ_BJDID = :pBJDID AND XLXSBJDCLHQ_BJCLID = :pBJCLID
                        ) source
                        ON (target.XLXSBJDCLHQ_BJDID = :pBJDID AND target.XLXSBJDCLHQ_JGYBJCLID1 = :pBJCLID)
                        WHEN MATCHED THEN
                            UPDATE SET ");
            SQL.Add("  XLXSBJDCLHQ_WSJG1 = RoundFix(source.WSJG," + strBJCLPriceDecimal + "),");
            SQL.Add("  XLXSBJDCLHQ_HSJG1 = RoundFix(source.HSJG," + strBJCLPriceDecimal + "),");
            SQL.Add("  XLXSBJDCLHQ_JGBL1=1.0,  ");
            SQL.Add("  XLXSBJDCLHQ_WHRID = :pWHRID,  ");
            SQL.Add("  XLXSBJDCLHQ_WHR = :pWHR,  ");
            SQL.Add("  XLXSBJDCLHQ_WHSJ = :pWHSJ  ");

            // Each metal's copy runs only when its ID is not blank after trimming. The statement
            // text is built once and reused for both metals by rebinding pBJCLID.
            if (!sTBJCLID.Trim().Equals(""))
            {
                SQL.ParamByName("pBJDID").Value = sBJDID;
                SQL.ParamByName("pBJCLID").Value = sTBJCLID;
                SQL.ParamByName("pWHR").Value = sWHR;
                SQL.ParamByName("pWHRID").Value = sWHRID;
                SQL.ParamByName("pWHSJ").Value = DateTime.Now;
                dberp.ExecSQL(SQL);
            }
            if (!sLBJCLID.Trim().Equals(""))
            {
                SQL.ParamByName("pBJDID").Value = sBJDID;
                SQL.ParamByName("pBJCLID").Value = sLBJCLID;
                SQL.ParamByName("pWHR").Value = sWHR;
                SQL.ParamByName("pWHRID").Value = sWHRID;
                SQL.ParamByName("pWHSJ").Value = DateTime.Now;
                dberp.ExecSQL(SQL);
            }

            //然后重算相关材料
            if (!sTBJCLID.Trim().Equals(""))
            {
                // Recomputes the materials that reference copper as base times ratio plus add-on:
                // WSJG = WSJG1*JGBL1 + WSJGF, and the same for HSJG. JGBL1 was just set to 1.0, so
                // a reference price of 100 with WSJGF 5 gives 105, rounded to the configured
                // decimals.
                SQL.Clear();
                SQL.Add("update XLXSBJDCLHQ set XLXSBJDCLHQ_WSJG=RoundFix(XLXSBJDCLHQ_WSJG1*XLXSBJDCLHQ_JGBL1+XLXSBJDCLHQ_WSJGF," + strBJCLPriceDecimal + "),");
                SQL.Add("                       XLXSBJDCLHQ_HSJG=RoundFix(XLXSBJDCLHQ_HSJG1*XLXSBJDCLHQ_JGBL1+XLXSBJDCLHQ_HSJGF," + strBJCLPriceDecimal + ") ");
                SQL.Add(" where XLXSBJDCLHQ_BJDID=:pBJDID");
                SQL.Add("   and XLXSBJDCLHQ_JGYBJCLID1=:pTBJCLID");

                SQL.ParamByName("pBJDID").Value = sBJDID;
                SQL.ParamByName("pTBJCLID").Value = sTBJCLID;
                dberp.ExecSQL(SQL);
            }
            // Same recomputation for the materials that reference tin.
            if (!sLBJCLID.Trim().Equals(""))
            {
                SQL.Clear();
                SQL.Add("update XLXSBJDCLHQ set XLXSBJDCLHQ_WSJG=RoundFix(XLXSBJDCLHQ_WSJG1*XLXSBJDCLHQ_JGBL1+XLXSBJDCLHQ_WSJGF," + strBJCLPriceDecimal + "),");
                SQL.Add("                       XLXSBJDCLHQ_HSJG=RoundFix(XLXSBJDCLHQ_HSJG1*XLXSBJDCLHQ_JGBL1+XLXSBJDCLHQ_HSJGF," + strBJCLPriceDecimal + ") ");
                SQL.Add(" where XLXSBJDCLHQ_BJDID=:pBJDID");
                SQL.Add("   and XLXSBJDCLHQ_JGYBJCLID1=:pLBJCLID");

                SQL.ParamByName("pBJDID").Value = sBJDID;
                SQL.ParamByName("pLBJCLID").Value = sLBJCLID;
                dberp.ExecSQL(SQL);
            }

            //最后按铜价参照物料/锡价参照物料更新货期部件的材料价格
            SQL.Clear();
            // Copies prices into the quote's parts in XLXSBJDWLHQ. Each part whose JGYBJCLID1
            // names the copper or tin material takes that material's WSJG and HSJG as WSJG1 and
            // HSJG1, with JGBL1 reset to 1.0. It reads the prices written in the first step, so it
            // must come after that step.
            SQL.Add("  merge into XLXSBJDWLHQ tar\r\n                        using\r\n                        (\r\n\t                        select XLXSBJDWLHQ_WLID as WLID,XLXSBJDCLHQ_WSJG as WSJG,XLXSBJDCLHQ_HSJG as HSJG\r\n\t                        from XLXSBJDWLHQ\r\n\t                        left join XLXSBJDCLHQ on XLXSBJDCLHQ_BJDID=:pBJDID and XLXSBJDCLHQ_BJCLID=XLXSBJDWLHQ_JGYBJCLID1\r\n\t                        where XLXSBJDWLHQ_BJDID=:pBJDID   ");
            // The filter keeps only parts that reference whichever metal IDs are given. Because
            // the test is on the joined column in WHERE, the left join behaves as an inner join.
            if (!sTBJCLID.Equals("") && sLBJCLID.Equals(""))
            {
                SQL.Add("    and XLXSBJDCLHQ_BJCLID=:pTBJCLID");
                SQL.ParamByName("pTBJCLID").Value = sTBJCLID;
            }
            else if (sTBJCLID.Equals("") && !sLBJCLID.Equals(""))
            {
                SQL.Add("    and XLXSBJDCLHQ_BJCLID=:pLBJCLID");
                SQL.ParamByName("pLBJCLID").Value = sLBJCLID;
            }
            else if (!sTBJCLID.Equals("") && !sLBJCLID.Equals(""))
            {
                SQL.Add("    and (XLXSBJDCLHQ_BJCLID=:pTBJCLID or XLXSBJDCLHQ_BJCLID=:pLBJCLID)");
                SQL.ParamByName("pTBJCLID").Value = sTBJCLID;
                SQL.ParamByName("pLBJCLID").Value = sLBJCLID;
            }
            else
            {
                // With both IDs empty, 1<>1 leaves the source empty, so the MERGE still runs but
                // changes no part.
                SQL.Add("    and 1<>1 ");
            }
            SQL.Add(") sor ON (XLXSBJDWLHQ_BJDID=:pBJDID and XLXSBJDWLHQ_WLID=WLID   ) \r\n                        when matched then update set XLXSBJDWLHQ_WSJG1=RoundFix(WSJG," + strBJCLPriceDecimal + "),XLXSBJDWLHQ_HSJG1=RoundFix(HSJG," + strBJCLPriceDecimal + ") , XLXSBJDWLHQ_JGBL1=1.0   ");
            SQL.ParamByName("pBJDID").Value = sBJDID;

            dberp.ExecSQL(SQL);

            //然后重算部件价格
            SQL.Clear();
            // Recomputes the parts with the same filter as the copy above, so the parts just given
            // new WSJG1 and HSJG1 are the ones recalculated.
            SQL.Add("  merge into XLXSBJDWLHQ tar\r\n                        using\r\n                        (\r\n\t                        select XLXSBJDWLHQ_WLID as WLID,XLXSBJDCLHQ_WSJG as WSJG,XLXSBJDCLHQ_HSJG as HSJG\r\n\t                        from XLXSBJDWLHQ\r\n\t                        left join XLXSBJDCLHQ on XLXSBJDCLHQ_BJDID=:pBJDID and XLXSBJDCLHQ_BJCLID=XLXSBJDWLHQ_JGYBJCLID1\r\n\t                        where XLXSBJDWLHQ_BJDID=:pBJDID   ");
            if (!sTBJCLID.Equals("") && sLBJCLID.Equals(""))
            {
                SQL.Add("    and XLXSBJDCLHQ_BJCLID=:pTBJCLID");
                SQL.ParamByName("pTBJCLID").Value = sTBJCLID;
            }
            else if (sTBJCLID.Equals("") && !sLBJCLID.Equals(""))
            {
                SQL.Add("    and XLXSBJDCLHQ_BJCLID=:pLBJCLID");
                SQL.ParamByName("pLBJCLID").Value = sLBJCLID;
            }
            else if (!sTBJCLID.Equals("") && !sLBJCLID.Equals(""))
            {
                SQL.Add("    and (XLXSBJDCLHQ_BJCLID=:pTBJCLID or XLXSBJDCLHQ_BJCLID=:pLBJCLID)");
                SQL.ParamByName("pTBJCLID").Value = sTBJCLID;
                SQL.ParamByName("pLBJCLID").Value = sLBJCLID;
            }
            else
            {
                SQL.Add("    and 1<>1 ");
            }
            // Part price is WSJG1*JGBL1 + WSJGF, and the same for HSJG, as in the material step.
            // With WSJG1 100, JGBL1 1.0 and WSJGF 5, a part's WSJG becomes 105 before rounding.
            SQL.Add(") sor ON (XLXSBJDWLHQ_BJDID=:pBJDID and XLXSBJDWLHQ_WLID=WLID   ) \r\n                        when matched then update set XLXSBJDWLHQ_WSJG=RoundFix(XLXSBJDWLHQ_WSJG1*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_WSJGF," + strBJCLPriceDecimal + "), ");
            SQL.Add("    XLXSBJDWLHQ_HSJG=RoundFix(XLXSBJDWLHQ_HSJG1*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_HSJGF," + strBJCLPriceDecimal + ")  ");
            SQL.ParamByName("pBJDID").Value = sBJDID;

            dberp.ExecSQL(SQL);

        }

        // 相同物料-标准BOM同一bom数量
        public static void UpdateTJBZ(string sBJDID, string sViewState)
        {
            // Gets the DBERP database from the context and delegates to the overload that takes
            // it.
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            UpdateTJBZ(dberp, sBJDID, sViewState);
        }

        // 相同物料-标准BOM同一bom数量
        public static void UpdateTJBZ(TDatabase dberp, string sBJDID, string sViewState)
        {
            // Creates a new SqlBuilder on the given database and passes both to the four-argument
            // overload, which runs the statements.
            SqlBuilder SQL = new SqlBuilder(dberp);
            UpdateTJBZ(dberp, SQL, sBJDID, sViewState);
        }
    }
}
