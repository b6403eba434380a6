/*
 * Declares the entity that TableMap binds to table XLXSBJD in database DBERP under Umid 100860174,
 * with workflow and attachments switched off, and the named-query filter whose constructor
 * registers the collision lookup fields with their captions. The entity adds no members of its
 * own.
 */
using BraraRia.N_MODEL.Page;

namespace BraraRia.SalesQuote
{
    [TableMap(DB = "DBERP", DbTableName = "XLXSBJD", Umid = 100860174, IsWorkFlow = false, IsAttach = false, UseWhr = false)]
    public class QuoteCollision : EntityManager
    {
        public QuoteCollision()
        {
        }
    }

    public class QuoteCollisionFilter : TBaseNamedQuery
    {
        public QuoteCollisionFilter()
        {
            // Only ZDLX here and BZBJDH below pass false as a third argument; every other field
            // uses the two-argument overload.
            AddFieldDefs("ZDLX", "撞单类型", false);
            AddFieldDefs("ZDYY", "撞单种类(不显示)");
            AddFieldDefs("BZBJDH", "报价单号(被撞)", false);
            AddFieldDefs("SFYXXG", "报价单号(被撞)是否允许修改");
            AddFieldDefs("ZCBJDH", "报价单号(撞出)");
            AddFieldDefs("STATE", "流程状态");
            AddFieldDefs("ND", "年度");
            AddFieldDefs("BJRQS", "报价日期始");
            AddFieldDefs("BJRQZ", "报价日期止");
            AddFieldDefs("KH", "客户");
            AddFieldDefs("KHLXR", "客户联系人");
            AddFieldDefs("KHDH", "客户电话");
            AddFieldDefs("XM", "项目");
            AddFieldDefs("TXY", "销售员");
            AddFieldDefs("BAXMKH", "备案项目客户");
            AddFieldDefs("BACKRQ", "备案参考日期");
            AddFieldDefs("BAXMTXY", "备案项目销售员");
            AddFieldDefs("BJFL", "报价分类");
            AddFieldDefs("BJY", "不校验");
            AddFieldDefs("PCXTBJD", "排除相同报价单");
            AddFieldDefs("BJRQDX", "报价日期倒序");
            AddFieldDefs("PXYXJ", "排序优先级");
            AddFieldDefs("YFK", "已反馈");
        }
    }
}
