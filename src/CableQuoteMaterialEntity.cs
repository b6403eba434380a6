/*
 * Lists the materials that one quote's detail lines draw on, each with untaxed and taxed prices. A
 * price saved for this quote, version and person is used first, and otherwise the reference price
 * in force on the quote date. The five public string fields must be set before SetQuerySql runs,
 * because it copies them into the named parameters. Querying then empties the entity's table,
 * columns included, before the base query fills it again.
 */
using System.Linq;
using BraraRia.N_MISPRO.Data;
using System.Web;
using BraraRia.N_PUBLIC;
using Newtonsoft.Json;

namespace BraraRia.SalesQuote
{
    [N_MODEL.Page.EntityType(Db = "DBERP", Table = "XLXSBJDWLHQ", IsWf = false, IsWhr = true, IsAttach = false)]
    public class CableQuoteMaterialEntity : N_MODEL.Page.EntityObject
    {
        /// <summary>
        /// Quote id, bound to :pBJDID, which filters both price views and the quote detail lines in
        /// the subquery.
        /// </summary>
        public string sBJDID = "";
        /// <summary>
        /// Version id used only against the per-material view V_XLXSBJDWLHQ.
        /// </summary>
        public string sWLVID = "";
        /// <summary>
        /// Version id used only against V_XLXSBJDCLHQ, which prices the linked entry named by
        /// XLXSBJCL_JGYBJCLID.
        /// </summary>
        public string sCLVID = "";
        /// <summary>
        /// Person id matched to the TZRYID column of both views, so saved prices are looked up per
        /// person as well as per quote.
        /// </summary>
        public string sRYID = "";
        /// <summary>
        /// Quote date, compared with the validity start and end of the reference prices.
        /// </summary>
        public string sBJRQ = "";
        public override SqlBuilder SetQuerySql()
        {
            SqlBuilder qSql = base.SetQuerySql();

                qSql.Add("select XLXSBJCLWL_WLID,rtrim(isnull(WL_MC,' ')) || ' ' || rtrim(isnull(WL_GG,' ')) || ' ' || rtrim(isnull(WL_CL,' ')) as WLMC, ");
                // Each price column takes the saved row whenever the view matched this material,
                // and falls back to the reference price only when no saved row exists. A saved row
                // with a null price therefore still wins.
                qSql.Add("case when V_XLXSBJDWLHQ_WLID is null then bjrwlhq.WSJGF else V_XLXSBJDWLHQ_WSJGF end as WSJGF, ");
                qSql.Add("case when V_XLXSBJDWLHQ_WLID is null then bjrwlhq.CLJG else V_XLXSBJDWLHQ_WSJG end as WSJG, ");
                qSql.Add("a.XLXSBJCL_ZZSL, ");
                qSql.Add("case when V_XLXSBJDWLHQ_WLID is null then bjrwlhq.HSJGF else V_XLXSBJDWLHQ_HSJGF end as HSJGF, ");
                qSql.Add("case when V_XLXSBJDWLHQ_WLID is null then bjrwlhq.HSJG else V_XLXSBJDWLHQ_HSJG end as HSJG, ");
                // Null and a single space both count as no linked entry. In that case the text is
                // a space and both linked prices are 0.0; otherwise the id and name are joined
                // with '|'.
                qSql.Add(" case when isnull(a.XLXSBJCL_JGYBJCLID,' ') = ' ' then ' ' else  rtrim(a.XLXSBJCL_JGYBJCLID) ||'|'|| rtrim(b.XLXSBJCL_BJCLMC) end as JGYBJCLXX,");
                qSql.Add(" case when isnull(a.XLXSBJCL_JGYBJCLID,' ') = ' ' then 0.0 else  V_XLXSBJDCLHQ_WSJG end as JGYBJCLID_WSJG,");
                qSql.Add(" case when isnull(a.XLXSBJCL_JGYBJCLID,' ') = ' ' then 0.0 else  V_XLXSBJDCLHQ_HSJG end as JGYBJCLID_HSJG,");
                qSql.Add("V_XLXSBJDWLHQ_WHR,V_XLXSBJDWLHQ_WHRID,V_XLXSBJDWLHQ_WHSJ ");
                qSql.Add("from XLXSBJCLWL ");
                qSql.Add("left join XLXSBJCL a on a.XLXSBJCL_BJCLID=XLXSBJCLWL_BJCLID ");
                qSql.Add("left join XLXSBJCL b on b.XLXSBJCL_BJCLID = a.XLXSBJCL_JGYBJCLID ");
                // The linked entry's saved prices match on the same quote and person but on the
                // separate version id. isnull lets a missing link compare as ' '.
                qSql.Add("left join V_XLXSBJDCLHQ on V_XLXSBJDCLHQ_BJDID=:pBJDID and V_XLXSBJDCLHQ_ID=:pCLVID  and V_XLXSBJDCLHQ_TZRYID=:pRYID and V_XLXSBJDCLHQ_BJCLID=isnull( a.XLXSBJCL_JGYBJCLID, ' ')  ");
                qSql.Add("left join V_XLXSBJDWLHQ on V_XLXSBJDWLHQ_BJDID=:pBJDID and V_XLXSBJDWLHQ_ID=:pWLVID  and V_XLXSBJDWLHQ_TZRYID=:pRYID and V_XLXSBJDWLHQ_WLID=XLXSBJCLWL_WLID ");
                qSql.Add("left join ");
                qSql.Add("( ");
                qSql.Add("select WLID,XLXSWLHQ_WSJG as CLJG,XLXSWLHQ_HSJG as HSJG, ");
                qSql.Add("       XLXSWLHQ_WSJGF as WSJGF,XLXSWLHQ_HSJGF as HSJGF ");
                qSql.Add("from XLXSWLHQ, ");
                qSql.Add("( ");
                // Reference price: for each material, the inner query keeps rows with a blank
                // price-table id that are valid on :pBJRQ, with an open end allowed, and finds the
                // latest start date. The outer query then keeps the rows with that start date.
                // Rows sharing that date all join.
                qSql.Add("select XLXSWLHQ_WLID as WLID,max(XLXSWLHQ_YXQS)as maxYXQS ");
                qSql.Add("from XLXSWLHQ ");
                qSql.Add("where XLXSWLHQ_JGBID=' ' ");
                qSql.Add("and XLXSWLHQ_YXQS<=:pBJRQ and(XLXSWLHQ_YXQZ>=:pBJRQ or XLXSWLHQ_YXQZ is null) ");
                qSql.Add("group by XLXSWLHQ_WLID ");
                qSql.Add(") a ");
                qSql.Add("where XLXSWLHQ_JGBID=' ' ");
                qSql.Add("and XLXSWLHQ_WLID=WLID ");
                qSql.Add("and XLXSWLHQ_YXQS=maxYXQS ");
                qSql.Add(") bjrwlhq on bjrwlhq.WLID=XLXSBJCLWL_WLID ");
                qSql.Add("left join WL on WL_WLID=XLXSBJCLWL_WLID ");
                qSql.Add("where 1 = 1 ");
                // Keeps only materials referenced by this quote's detail lines. Each line's column
                // label in XLJGCZBLM_CLQDL is mapped by the CASE to the matching WLID column; an
                // unmatched label yields ' '.
                qSql.Add("  and XLXSBJCLWL_WLID in ");
                qSql.Add("  (");
                qSql.Add("    select distinct case XLJGCZBLM_CLQDL ");
                // Emits one WHEN for each column from 1 to 80, with the number padded to two
                // digits. For i = 7 it adds when '第07列' then XLXSCLQDWL_WLID07.
                for(int i=1;i<=80;i++)qSql.Add(string.Format("when '{0}' then XLXSCLQDWL_WLID{1}","第"+i.ToString().PadLeft(2,'0')+"列",i.ToString().PadLeft(2, '0')));
                qSql.Add("    else ' ' end as WLID ");
                qSql.Add("    from XLXSBJDMX");
                qSql.Add("    left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSBJDMX_XLXHID and XLXSCLQD_XLGGID=XLXSBJDMX_XLGGID and XLXSCLQD_XLBZID=XLXSBJDMX_XLBZID and XLXSCLQD_DYDJID=isnull(XLXSBJDMX_DYDJID,' ')");
                qSql.Add("    left join XLJGCZBLM on XLJGCZBLM_JGCZBID=XLXSCLQD_JGCZBID and XLJGCZBLM_JGCZBBBID=XLXSCLQD_JGCZBBBID");
                qSql.Add("    left join XLXSBJCL on XLXSBJCL_BJCLID=XLJGCZBLM_BJCLID");
                qSql.Add("    left join XLXSCLQDWL on XLXSCLQDWL_JGCZBID=XLXSCLQD_JGCZBID and XLXSCLQDWL_JGCZBBBID=XLXSCLQD_JGCZBBBID and XLXSCLQDWL_JGCZBXH=XLXSCLQD_JGCZBXH and XLXSCLQDWL_DRHH=XLXSCLQD_DRHH");
                qSql.Add("    where XLXSBJDMX_BJDID=:pBJDID");
                qSql.Add("      and isnull(XLJGCZBLM_CLQDL,' ')<>' '");
                qSql.Add("      and XLXSCLQD_WPID='ZZZZ'");
                qSql.Add("      and XLXSBJCL_BJHQ='2'");
                qSql.Add("  ) ");
                qSql.Add("order by XLXSBJCLWL_BJCLID,XLXSBJCLWL_WLID ");
                // Set once here, though the SQL text uses it in both view joins and in the detail
                // subquery.
                qSql.ParamByName("pBJDID").Value = this.sBJDID;
                qSql.ParamByName("pCLVID").Value = this.sCLVID;
                qSql.ParamByName("pWLVID").Value = this.sWLVID;
                qSql.ParamByName("pRYID").Value = this.sRYID;
                qSql.ParamByName("pBJRQ").Value = this.sBJRQ;
            return qSql;
        }

        //重写查询逻辑
        public override bool Querying(SqlBuilder sql)
        {
            // Clearing columns and rows makes the base query rebuild the table from this result,
            // instead of adding to an earlier one.
            this.Entites.Columns.Clear();
            this.Entites.Clear();
            return base.Querying(sql);
        }
    }
}
