/*
 * Declares the query fields for a cable sales quote query. The constructor passes each field key
 * and its Chinese caption to the inherited AddFieldDefs.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using BraraRia.N_MODEL;
using BraraRia.N_MODEL.Exp;
using BraraRia.N_MODEL.Page;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// 查询条件
    /// </summary>
    public class CableQuoteFieldSet : TBaseNamedQuery
    {
        /// <summary>
        /// 构造函数,增加字段定义
        /// </summary>
        public CableQuoteFieldSet()
        {
            // Several keys match checkbox IDs on the query page, such as XSFBJYY and chkXSFBJYY.
            this.AddFieldDefs("XSFBJYY", "显示负表价原因");
            this.AddFieldDefs("ZSBJZC", "展示表价组成");
            this.AddFieldDefs("ZSJJZC", "展示基价组成");
            this.AddFieldDefs("ISJGE", "是否是JGE价格表");
            this.AddFieldDefs("XSCLCB", "显示材料成本");
            this.AddFieldDefs("GYBZ", "显示工艺备注");
        }
    }
}
