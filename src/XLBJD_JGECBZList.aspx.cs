using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using BraraRia.N_MODEL.Page;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_CONTROL;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// 报价单详情表主表实体类
    /// </summary>
    [TableMap(DB = "DBERP", DbTableName = "XLXSCLQD", Umid = 100860174, IsWorkFlow = false, IsAttach = false, UseWhr = false)]
    public class PriceGapEntity : EntityManager
    {
        /// <summary>
        /// 报价单详情表主表实体类构造函数
        /// </summary>
        public PriceGapEntity()
        {
        }
    }
}
