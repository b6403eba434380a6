/*
 * Maps this entity class onto table XLXSBJDMX in database DBERP under function id 100860174, with
 * IsWorkFlow and UseWhr off and an empty QuerySelSql; the constructor only defers to
 * EntityManager.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using BraraRia.N_MISPRO.DBPro;
using BraraRia.N_MISPRO.DBPro.DataAccess;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_CONTROL;
using BraraRia.N_MODEL.Page;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// 表映射类
    /// </summary>
    [TableMap(DB = "DBERP", DbTableName = "XLXSBJDMX", Umid = 100860174, IsWorkFlow = false, UseWhr = false, QuerySelSql ="")]
    public class CableQuoteEntry : EntityManager
    {
        public CableQuoteEntry()
            : base()
        {
        }
    }
}
