/*
 * Shows a read-only grid of the materials under one quote entry, each with an untaxed and a taxed
 * price per kg. Page_Load configures the shared single-grid base and hides all toolbar actions,
 * and it runs the query on the first request only. Later paging rebuilds the same SQL from the
 * page parameters before the base handler rebinds. GetQuerySql prefers prices saved on the quote
 * when a BJDID parameter is given, and otherwise shows only the reference price valid on the quote
 * date.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using BraraRia.N_CONTROL;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// Empty manager that carries only the table mapping; its Umid equals the UMID set in
    /// Page_Load.
    /// </summary>
    [N_MODEL.Page.TableMap(DB = "DBERP", DbTableName = "XLXSBJD", Umid = 100860174, IsWorkFlow = false, IsAttach = false, UseWhr = false)]
    public class CableQuoteEntity : N_MODEL.Page.EntityManager
    {
    }

    public class XLBJD_WLHQList : N_MODEL.Page.SingleGridBase
    {
        protected N_CONTROL.gtGridView ContentGrid;
        /// <summary>
        /// One instance per page: GetQuerySql adds its parameters here, and both query paths bind
        /// through it.
        /// </summary>
        private CableQuoteEntity entity = new CableQuoteEntity();

        protected void Page_Load(object sender, EventArgs e)
        {
            UMID = 100860174;
            UMName = "线缆销售报价单";

            // The base page works through these references, so they are assigned before InitPage.
            CurMaster = Master;
            ModuleGV = ContentGrid;
            CurEntity = entity;

            PageHeight = 600;
            PageWidth = 750;

            // Every toolbar action is switched off, which leaves the page for viewing only.
            Master.EnableNewBtn = false;
            Master.EnableCopyBtn = false;
            Master.EnableViewBtn = false;
            Master.EnableEditBtn = false;
            Master.EnableDeleteBtn = false;
            Master.EnableQueryBtn = false;

            // Both price columns follow the shared decimal setting in XLBJDUtils.
            ContentGrid.FindColumnExByFieldName("BJDWSJG").NumberDecimalPlace = XLBJDUtils.BJCLPriceDecimal;
            ContentGrid.FindColumnExByFieldName("BJDHSJG").NumberDecimalPlace = XLBJDUtils.BJCLPriceDecimal;

            base.InitPage();
            // With FROM=CLHQ, the headers of columns 3 and 4 change to reference-date wording.
            // This depends on the price columns sitting at those indexes.
            if(PageParam.GetRTrimString("FROM").Equals("CLHQ"))
            {
                ContentGrid.Columns[3].HeaderText = "参考日期无税价格(元/Kg)";
                ContentGrid.Columns[4].HeaderText = "参考日期含税价格(元/Kg)";
            }

            // Returning false on the client blocks the grid's double-click.
            ModuleGV.OnClientDblClick = "return false;";

            if (!IsPostBack)
            {
                // Only the first request queries here; paging postbacks go through
                // moduleGV_PageIndexChanging.
                Master_OnStandardQuery(null,null);
            }
        }

        protected override void Master_OnStandardQuery(object sender, EventArgs e)
        {
            // The base handler runs first, and the SQL and the bind come after it.
            base.Master_OnStandardQuery(sender,e);
            entity.EntityTable.QuerySelSql = GetQuerySql();
            entity.GridDataBind(ContentGrid, tSession);
        }

        protected override void moduleGV_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            entity.EntityTable.QuerySelSql = GetQuerySql();
            // Clears the selection so an index from the old page does not point at a row on the
            // new one.
            ContentGrid.SelectedIndex = -1;
            base.moduleGV_PageIndexChanging(sender, e);
        }

        private string GetQuerySql()
        {
            // Values are right-trimmed. An empty BJDID switches the query to reference prices
            // only.
            string sBJRQ = PageParam.GetRTrimString("BJRQ");
            string sJGBID = PageParam.GetRTrimString("JGBID");
            string sBJCLID = PageParam.GetRTrimString("BJCLID");
            string sBJDID = PageParam.GetRTrimString("BJDID");

            StringBuilder sql = new StringBuilder();
            sql.AppendLine("select XLXSBJCLWL_WLID as BJCLID,WL_MC || ' ' || WL_GG || ' ' || WL_CL as BJCLMC,'元/Kg' as BJJLDW, ");
            // With a quote id, a saved row for the material overrides the reference price even
            // when its price is null.
            if(!sBJDID.Equals(""))
            {
                sql.AppendLine("case when XLXSBJDWLHQ_WLID is null then bjrwlhq.CLJG else XLXSBJDWLHQ_WSJG end as BJDWSJG, ");
                sql.AppendLine("case when XLXSBJDWLHQ_WLID is null then bjrwlhq.HSJG else XLXSBJDWLHQ_HSJG end as BJDHSJG ");
            }else sql.AppendLine("bjrwlhq.CLJG as BJDWSJG,bjrwlhq.HSJG as BJDHSJG ");
            
            sql.AppendLine("from XLXSBJCLWL ");
            // This join and the :pBJDID parameter are both added only when BJDID is set, so the
            // parameter exists only when the SQL uses it.
            if(!sBJDID.Equals("")) sql.AppendLine("left join XLXSBJDWLHQ on XLXSBJDWLHQ_BJDID=:pBJDID and XLXSBJDWLHQ_WLID=XLXSBJCLWL_WLID ");
            sql.AppendLine("left join ");
            sql.AppendLine("( ");
            sql.AppendLine("select WLID,XLXSWLHQ_WSJG as CLJG,XLXSWLHQ_HSJG as HSJG ");
            sql.AppendLine("from XLXSWLHQ, ");
            sql.AppendLine("( ");
            sql.AppendLine("select XLXSWLHQ_WLID as WLID,max(XLXSWLHQ_YXQS)as maxYXQS ");
            sql.AppendLine("from XLXSWLHQ ");
            sql.AppendLine("where XLXSWLHQ_JGBID=' ' ");
            // The latest start date valid on :pBJRQ is chosen per material, the same way as in
            // CableQuoteMaterialEntity.
            sql.AppendLine("and XLXSWLHQ_YXQS<=:pBJRQ and(XLXSWLHQ_YXQZ>=:pBJRQ or XLXSWLHQ_YXQZ is null) ");
            sql.AppendLine("group by XLXSWLHQ_WLID ");
            sql.AppendLine(") a ");
            sql.AppendLine("where XLXSWLHQ_JGBID=' ' ");
            sql.AppendLine("and XLXSWLHQ_WLID=WLID ");
            sql.AppendLine("and XLXSWLHQ_YXQS=maxYXQS ");
            sql.AppendLine(") bjrwlhq on bjrwlhq.WLID=XLXSBJCLWL_WLID ");
            sql.AppendLine("left join WL on WL_WLID=XLXSBJCLWL_WLID ");
            // Restricts the rows to the materials under the quote entry passed as BJCLID.
            sql.AppendLine("where XLXSBJCLWL_BJCLID=:pBJCLID  ");
            sql.AppendLine("order by XLXSBJCLWL_WLID ");

            if(!sBJDID.Equals("")) entity.Param.Add("pBJDID",sBJDID);
            entity.Param.Add("pBJRQ",sBJRQ);
            entity.Param.Add("pJGBID",sJGBID);
            entity.Param.Add("pBJCLID",sBJCLID);
            return sql.ToString();
        }
        /// <summary>
        /// Typed access to the master page; the cast throws if the page runs under a different
        /// master.
        /// </summary>
        public N_MODEL.Page.MasterSingleGrid Master
        {
            get
            {
                return (N_MODEL.Page.MasterSingleGrid)this.Page.Master;
            }
        }
    }
}
