/*
 * Turns rows of the pricing category table (XLXSBJFL) and the quote settings table (XLXSBJPZ) into
 * PricingCategoryInfo and QuoteSettings objects, copying each column as a trimmed string. Lookups
 * never query those two tables directly: they take a cache object, ask it for its data through
 * GetData, and search a keyed data view with FindRows, handing each matching row to the matching
 * mapper. GetBJFLXXByBJDID first reads the category id from the quote header table, then takes the
 * same cache path. Most public helpers load settings for a fixed master-data id and pass the call
 * on to a QuoteSettings method, so each call repeats the cache lookup.
 */
using System;
using System.Data;
using Newtonsoft.Json.Linq;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;

namespace BraraRia.SalesQuote 
{
    public partial class XLBJDUtils
    {
        /// <summary>
        /// Copies every listed XLXSBJFL column into a new PricingCategoryInfo, with no parsing or
        /// checks, so numbers, dates and flags stay strings for callers to convert. The DataRow
        /// string indexer throws if the row's table lacks any of these columns, so the cached view
        /// must carry all of them. A DBNull cell becomes an empty string, because DBNull.ToString
        /// returns "".
        /// </summary>
        private static PricingCategoryInfo GetBJFLObject(DataRow row)
        {
            PricingCategoryInfo obj;

            obj = new PricingCategoryInfo();
            obj.FilingFlagDisplay = row["XLXSBJFL_BABZFGDY"].ToString().Trim();
            obj.QuoteCode = row["XLXSBJFL_BJBM"].ToString().Trim();
            obj.QuoteProductAuxCalc = row["XLXSBJFL_BJCPFZJS"].ToString().Trim();
            obj.QuoteAcquirePathCode = row["XLXSBJFL_BJDHQLJBM"].ToString().Trim();
            obj.QuoteAcquireSource = row["XLXSBJFL_BJDHQLY"].ToString().Trim();
            obj.QuoteMatchPriceCount = row["XLXSBJFL_BJDYBJTXS"].ToString().Trim();
            obj.XLXSBJFL_BJFLID = row["XLXSBJFL_BJFLID"].ToString().Trim();
            obj.PricingCategoryName = row["XLXSBJFL_BJFLMC"].ToString().Trim();
            obj.CategoryCode = row["XLXSBJFL_BJFLTZM"].ToString().Trim();
            obj.QuoteShippingFee = row["XLXSBJFL_BJHYF"].ToString().Trim();
            obj.QuoteBaseMaterialType = row["XLXSBJFL_BJJCLLX"].ToString().Trim();
            obj.QuoteAccessoryMaterialType = row["XLXSBJFL_BJLJJCLLX"].ToString().Trim();
            obj.QuoteStartCount = row["XLXSBJFL_BJQSTXS"].ToString().Trim();
            obj.SubQuoteMatchCount = row["XLXSBJFL_XJDYBJTXS"].ToString().Trim();
            obj.Remark = row["XLXSBJFL_BZ"].ToString().Trim();
            obj.ProductQuoteDecimals = row["XLXSBJFL_CPBJMRXSWS"].ToString().Trim();
            obj.ProductCategoryId = row["XLXSBJFL_CPMLID"].ToString().Trim();
            obj.PriceBookQuoteCode = row["XLXSBJFL_JGBBJBM"].ToString().Trim();
            obj.PriceBookIds = row["XLXSBJFL_JGBIDS"].ToString().Trim();
            obj.PriceBookAdjustRule = row["XLXSBJFL_JGBTJYSS"].ToString().Trim();
            obj.PriceBookReportPersonId = row["XLXSBJFL_JGMBGRPID"].ToString().Trim();
            obj.CostSerialNo = row["XLXSBJFL_JJZJGBXH"].ToString().Trim();
            obj.RecordQuoteAcquire = row["XLXSBJFL_JLBJDHQ"].ToString().Trim();
            obj.EnterQuoteProduct = row["XLXSBJFL_JLRBJCP"].ToString().Trim();
            obj.SimplifiedReportUserId = row["XLXSBJFL_JMBGSYZID"].ToString().Trim();
            obj.CalcFormula = row["XLXSBJFL_JSJGS"].ToString().Trim();
            obj.ProcessingFee = row["XLXSBJFL_JYF"].ToString().Trim();
            obj.LinkedMaterialId = row["XLXSBJFL_LBJCLID"].ToString().Trim();
            obj.AccessoryMaterialType = row["XLXSBJFL_LJJCLLX"].ToString().Trim();
            obj.AccessoryBatchScope = row["XLXSBJFL_LJJCLPLTJFW"].ToString().Trim();
            obj.DefaultStockOut = row["XLXSBJFL_MRCKC"].ToString().Trim();
            obj.DetailCode = row["XLXSBJFL_MXBH"].ToString().Trim();
            obj.EnableDate = row["XLXSBJFL_QYRQ"].ToString().Trim();
            obj.LockPriceBookFetchScope = row["XLXSBJFL_SDJGBCLHQFW"].ToString().Trim();
            obj.SubstituteMaterialId = row["XLXSBJFL_TBJCLID"].ToString().Trim();
            obj.ExtractJointInvestRequest = row["XLXSBJFL_TLJTZGXQTCL"].ToString().Trim();
            obj.DisabledFlag = row["XLXSBJFL_TYBZ"].ToString().Trim();
            obj.DisableDate = row["XLXSBJFL_TYRQ"].ToString().Trim();
            obj.InvestQuote = row["XLXSBJFL_TZBJ"].ToString().Trim();
            obj.ProductQuoteMaxUnitId = row["XLXSBJFL_CPBJZDWPID"].ToString().Trim();
            obj.EnterQuoteProductId = row["XLXSBJFL_LRBJCPWPID"].ToString().Trim();
            obj.InvestQuoteAcquirePath = row["XLXSBJFL_TZBJDHQLJ"].ToString().Trim();
            obj.InvestMaterialFetch = row["XLXSBJFL_TZCLHQ"].ToString().Trim();
            obj.InvestPriceBookQuote = row["XLXSBJFL_TZJGBBJ"].ToString().Trim();
            obj.InvestQuoteVersion = row["XLXSBJFL_TZBJBJBB"].ToString().Trim();
            obj.PriceBookMinUnitId = row["XLXSBJFL_JGBBJZDWPID"].ToString().Trim();
            obj.InvestPreQuoteFormat = row["XLXSBJFL_TZQCPBJGS"].ToString().Trim();
            obj.InvestItemFetch = row["XLXSBJFL_TZWLHQ"].ToString().Trim();
            obj.Maintainer = row["XLXSBJFL_WHR"].ToString().Trim();
            obj.XLXSBJFL_WHRID = row["XLXSBJFL_WHRID"].ToString().Trim();
            obj.MaintainTime = row["XLXSBJFL_WHSJ"].ToString().Trim();
            obj.QuoteCheckPattern = row["XLXSBJFL_XHABJCSDP"].ToString().Trim();
            obj.SpecModelSumCalc = row["XLXSBJFL_XHGGYMHJS"].ToString().Trim();
            obj.ShowPriceBookAmount = row["XLXSBJFL_XSJGBBJJCE"].ToString().Trim();
            obj.ShowPriceBookPrice = row["XLXSBJFL_XSJGBJJ"].ToString().Trim();
            obj.DisplayEnterpriseIds = row["XLXSBJFL_XSQYIDS"].ToString().Trim();
            obj.ShowInvestQuoteAmount = row["XLXSBJFL_XSTZBJJE"].ToString().Trim();
            obj.ShowInvestProductQuote = row["XLXSBJFL_XSTZCPBJ"].ToString().Trim();
            obj.ShowInvestMinSub = row["XLXSBJFL_XSTZZDXJ"].ToString().Trim();
            obj.ShowSerialNo = row["XLXSBJFL_XSXH"].ToString().Trim();
            obj.ShowCompleteProduct = row["XLXSBJFL_XSYSCP"].ToString().Trim();
            obj.ShowIsOrdinal = row["XLXSBJFL_XSYXJ"].ToString().Trim();
            obj.ShowSeriesDescription = row["XLXSBJFL_XSXLBZMS"].ToString().Trim();
            obj.ShowVerify = row["XLXSBJFL_XSYZ"].ToString().Trim();
            obj.ShowMinSub = row["XLXSBJFL_XSZDXJ"].ToString().Trim();
            obj.SystemProductQuoteCheck = row["XLXSBJFL_XTCPBJYZ"].ToString().Trim();
            obj.OutsourcedItemId = row["XLXSBJFL_YFWLID"].ToString().Trim();
            obj.MinSubFormula = row["XLXSBJFL_ZDXJGS"].ToString().Trim();
            obj.MinSubMaterialType = row["XLXSBJFL_ZDXJJCLLX"].ToString().Trim();
            obj.MinSubMaterialCount = row["XLXSBJFL_ZDXJJCLTXS"].ToString().Trim();
            obj.MinSubMaterialInfo = row["XLXSBJFL_ZDXJJCLXX"].ToString().Trim();
            obj.MinSubWeightDivision = row["XLXSBJFL_ZDXJQZBJDFL"].ToString().Trim();
            obj.QualityRuleCount = row["XLXSBJFL_ZLGZCLS"].ToString().Trim();
            obj.UsefulMaterialType = row["XLXSBJFL_YXJJCLLX"].ToString().Trim();
            obj.ShowSeparator = row["XLXSBJFL_XSFBH"].ToString().Trim();
            obj.ShowEnterUserId = row["XLXSBJFL_XSYLRYZID"].ToString().Trim();
            obj.ShowRecordDiscountSum = row["XLXSBJFL_XSYKJJGHJ"].ToString().Trim();
            obj.ShowRecordDiscountName = row["XLXSBJFL_XSYKJJGLM"].ToString().Trim();
            obj.QuoteAcquireCalcFlag = row["XLXSBJFL_ABJDHQJSBJ"].ToString().Trim();
            obj.SubPriceBookProductFlag = row["XLXSBJFL_FJGBCPBJSBJ"].ToString().Trim();
            obj.ShowProductQuoteDetail = row["XLXSBJFL_XSCPBJXJ"].ToString().Trim();
            obj.InvestProfitRatio = row["XLXSBJFL_TZYLBL"].ToString().Trim();
            obj.CalcCode = row["XLXSBJFL_JSJBM"].ToString().Trim();
            obj.CalcDecimals = row["XLXSBJFL_JSJXSWS"].ToString().Trim();
            obj.CalcMaterialType = row["XLXSBJFL_JSJJCLLX"].ToString().Trim();
            obj.MonthlyCheckSort = row["XLXSBJFL_MYHSSX"].ToString().Trim();
            obj.QuoteMaterialUnitPrice = row["XLXSBJFL_BJJCLBJRQDWCP"].ToString().Trim();
            obj.AccessoryUnitPrice = row["XLXSBJFL_LJJCLBJRQDWCP"].ToString().Trim();
            obj.MinSubUnitPrice = row["XLXSBJFL_ZDXJJCLBJRQDWCP"].ToString().Trim();
            obj.SimplifiedReportCode = row["XLXSBJFL_JMBGSBM"].ToString().Trim();
            obj.ShowHistoryQuote = row["XLXSBJFL_XSLSBJ"].ToString().Trim();
            obj.StatusText = row["XLXSBJFL_ST"].ToString().Trim();
            obj.CostFormula = row["XLXSBJFL_CJGS"].ToString().Trim();
            return obj;
        }

        /// <summary>
        /// Returns the category whose XLXSBJFL_BJFLID matches sBJFLID, read from the category cache
        /// only. When caching is off, or no row matches, the caller gets the freshly constructed
        /// PricingCategoryInfo from the first line, not null, so callers cannot tell "not found"
        /// from a real row by null checks.
        /// </summary>
        public static PricingCategoryInfo GetBJFLXX(string sBJFLID)
        {
            PricingCategoryInfo obj = new PricingCategoryInfo();

            BJFLCache cache = new BJFLCache();
            if (cache.CacheEnabled)
            {
                // The object returned by GetData replaces the local instance and supplies the data
                // view; the instance built above is used only to read CacheEnabled and to make
                // this call.
                cache = (BJFLCache)cache.GetData(null);

                // FindRows searches on the view's sort key and returns an empty array when nothing
                // matches, so the loop body may not run. If several rows share the key, each is
                // mapped in turn and the last one is what the method returns.
                foreach (DataRowView drv in cache.dvXLXSBJFLBy_BJFLID.FindRows(sBJFLID))
                {
                    obj = GetBJFLObject(drv.Row);
                }
            }

            return obj;
        }

        /// <summary>
        /// Resolves a quote's category in two steps: it reads XLXSBJD_BJFLID for the quote id from
        /// the database, then looks that id up in the category cache exactly as GetBJFLXX does. A
        /// null sBJDID throws at the Trim call before any query runs.
        /// </summary>
        public static PricingCategoryInfo GetBJFLXXByBJDID(string sBJDID)
        {
            string sBJFLID = "";
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder s = new SqlBuilder(db);

            s.Clear();
            // The value is bound through the :pBJDID parameter instead of being placed in the SQL
            // text.
            s.Add(" select XLXSBJD_BJFLID from XLXSBJD WHERE XLXSBJD_BJDID=:pBJDID ");
            s.ParamByName("pBJDID").Value = sBJDID.Trim();
            DataSet ds = db.OpenDataSet(s);
            // When the quote id is not found, sBJFLID stays the empty string and is still passed
            // to the cache lookup below.
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Only the first column of the first returned row is used; any further rows are
                // ignored.
                sBJFLID = ds.Tables[0].Rows[0][0].ToString().Trim();
            }

            // This block repeats GetBJFLXX line for line, so a change to how categories are read
            // from the cache must be made in both places.
            PricingCategoryInfo obj = new PricingCategoryInfo();
            BJFLCache cache = new BJFLCache();
            if (cache.CacheEnabled)
            {
                cache = (BJFLCache)cache.GetData(null);

                foreach (DataRowView drv in cache.dvXLXSBJFLBy_BJFLID.FindRows(sBJFLID))
                {
                    obj = GetBJFLObject(drv.Row);
                }
            }

            return obj;
        }

        /// <summary>
        /// Copies every listed XLXSBJPZ column into a new QuoteSettings as trimmed strings, the
        /// same way GetBJFLObject does for categories. A column missing from the cached table makes
        /// the indexer throw, and DBNull cells become empty strings.
        /// </summary>
        private static QuoteSettings GetObject(DataRow row)
        {
            QuoteSettings obj;

            obj = new QuoteSettings();
            obj.CostItemQuoteMode = row["XLXSBJPZ_ALMXZBJCL"].ToString().Trim();
            obj.AppCalcMode = row["XLXSBJPZ_APPCJSXFS"].ToString().Trim();
            obj.RecordProjectCustomerField = row["XLXSBJPZ_BAXMKHMCCF"].ToString().Trim();
            obj.RecordProjectNameField = row["XLXSBJPZ_BAXMMCCF"].ToString().Trim();
            obj.RecordProjectNameSameField = row["XLXSBJPZ_BAXMMCTXYCF"].ToString().Trim();
            obj.VersionSerialNo = row["XLXSBJPZ_BBYSXH"].ToString().Trim();
            obj.QuoteCategoryIds = row["XLXSBJPZ_BJFLIDS"].ToString().Trim();
            obj.QuoteSubmitMode = row["XLXSBJPZ_BJSFTJFS"].ToString().Trim();
            obj.QuoteSaveMode = row["XLXSBJPZ_BJXFTJFS"].ToString().Trim();
            obj.DeptPriceList = row["XLXSBJPZ_BMYSLIST"].ToString().Trim();
            obj.MaterialCostCalcMethod = row["XLXSBJPZ_CLYLZJFS"].ToString().Trim();
            obj.ProductField = row["XLXSBJPZ_CPCF"].ToString().Trim();
            obj.ProductFieldRatio = row["XLXSBJPZ_CPCFBL"].ToString().Trim();
            obj.ProductFieldFormat = row["XLXSBJPZ_CPCFGS"].ToString().Trim();
            obj.ProductCategoryIds = row["XLXSBJPZ_CPMLIDS"].ToString().Trim();
            obj.ProductQuantityField = row["XLXSBJPZ_CPSLCF"].ToString().Trim();
            obj.ProductQuantityFormat = row["XLXSBJPZ_CPSLCFGS"].ToString().Trim();
            obj.ProductSplitSeriesFlag = row["XLXSBJPZ_CPCFXLBZ"].ToString().Trim();
            obj.AttachmentUploadFormat = row["XLXSBJPZ_FJSCGS"].ToString().Trim();
            obj.PaymentAutoCreateItem = row["XLXSBJPZ_FKSZDSCGCXM"].ToString().Trim();
            obj.AuxChangeRule = row["XLXSBJPZ_FZCHYZZ"].ToString().Trim();
            obj.QuoteUnitAuxiliary = row["XLXSBJPZ_BJDWQFZ"].ToString().Trim();
            obj.SpecCalcRule = row["XLXSBJPZ_GGJQSX"].ToString().Trim();
            obj.SameLevelApproverRoleId = row["XLXSBJPZ_HJYROLEID"].ToString().Trim();
            obj.OrgBillId = row["XLXSBJPZ_JGBID"].ToString().Trim();
            obj.OrgQuoteAllocation = row["XLXSBJPZ_JGBJJFP"].ToString().Trim();
            obj.MeasureConvertProduct = row["XLXSBJPZ_JLTZHCP"].ToString().Trim();
            obj.OrgDefaultPrintFlag = row["XLXSBJPZ_JGBMRBSX"].ToString().Trim();
            obj.MeasureUnits = row["XLXSBJPZ_JLDWS"].ToString().Trim();
            obj.CustomerTitle = row["XLXSBJPZ_KHBT"].ToString().Trim();
            obj.CustomerSource = row["XLXSBJPZ_KHJSLY"].ToString().Trim();
            obj.CustomerNameField = row["XLXSBJPZ_KHMCCF"].ToString().Trim();
            obj.CustomerLevelLimit = row["XLXSBJPZ_KHTXYXZ"].ToString().Trim();
            obj.QuickPrintEntryCode = row["XLXSBJPZ_KSDREJCD"].ToString().Trim();
            obj.QuickPrintTemplateId = row["XLXSBJPZ_KSDYZID"].ToString().Trim();
            obj.QuickPrintTemplateType = row["XLXSBJPZ_KSDYZZLX"].ToString().Trim();
            obj.LowerQuoteMaterialId = row["XLXSBJPZ_LBJCLID"].ToString().Trim();
            obj.ComboQuoteMaterialId = row["XLXSBJPZ_LHJBJCLID"].ToString().Trim();
            obj.LowerPartsMaterialId = row["XLXSBJPZ_LDTGSCLID"].ToString().Trim();
            obj.MasterDataId = row["XLXSBJPZ_MDID"].ToString().Trim();
            obj.DefaultQuoteLevel = row["XLXSBJPZ_MRDYDJ"].ToString().Trim();
            obj.DefaultRelationInput = row["XLXSBJPZ_MRGXLR"].ToString().Trim();
            obj.DefaultCalcMethod = row["XLXSBJPZ_MRJSFS"].ToString().Trim();
            obj.DefaultSeriesFlagId = row["XLXSBJPZ_MRXLBZID"].ToString().Trim();
            obj.BatchAddInfo = row["XLXSBJPZ_PLTJKXX"].ToString().Trim();
            obj.EnableQuoteProductBranchCalc = row["XLXSBJPZ_QYBJCPFZJS"].ToString().Trim();
            obj.SourceQuoteProductType = row["XLXSBJPZ_SJJLYBJCP"].ToString().Trim();
            obj.ParentApproverRoleId = row["XLXSBJPZ_SJYROLEID"].ToString().Trim();
            obj.ProjectFileLinkMode = row["XLXSBJPZ_SQXMBAGL"].ToString().Trim();
            obj.CopyPaymentControlRule = row["XLXSBJPZ_TBFKZ3BB"].ToString().Trim();
            obj.TopQuoteMaterialId = row["XLXSBJPZ_TBJCLID"].ToString().Trim();
            obj.TopPartsMaterialId = row["XLXSBJPZ_TDTGSCLID"].ToString().Trim();
            obj.ZeroBaseEntryFormat = row["XLXSBJPZ_ZBLRGS"].ToString().Trim();
            obj.ReplaceSubmitFlag = row["XLXSBJPZ_THSFTGKBXH"].ToString().Trim();
            obj.SummaryCategoryLayout = row["XLXSBJPZ_TJBXYGHJGML"].ToString().Trim();
            obj.AdjustBalanceCheckId = row["XLXSBJPZ_TZBLYZID"].ToString().Trim();
            obj.AdjustBalanceCheckType = row["XLXSBJPZ_TZBLYZZLX"].ToString().Trim();
            obj.ExternalBrandSetting = row["XLXSBJPZ_WBPPZXSX"].ToString().Trim();
            obj.Maintainer = row["XLXSBJPZ_WHR"].ToString().Trim();
            obj.MaintainerId = row["XLXSBJPZ_WHRID"].ToString().Trim();
            obj.MaintainTime = row["XLXSBJPZ_WHSJ"].ToString().Trim();
            obj.ExternalCompanyOrgId = row["XLXSBJPZ_WXHYJGBID"].ToString().Trim();
            obj.ModelSpecField = row["XLXSBJPZ_XHGGCF"].ToString().Trim();
            obj.ModelSpecRatio = row["XLXSBJPZ_XHGGCFBL"].ToString().Trim();
            obj.ConsumptionCalcRule = row["XLXSBJPZ_XHJQSX"].ToString().Trim();
            obj.ChildApproverRoleId = row["XLXSBJPZ_XJYROLEID"].ToString().Trim();
            obj.ProjectTitle = row["XLXSBJPZ_XMBT"].ToString().Trim();
            obj.ProjectSource = row["XLXSBJPZ_XMJSLY"].ToString().Trim();
            obj.ProjectCustomerNameRule = row["XLXSBJPZ_XMKHMCXZ"].ToString().Trim();
            obj.ProjectNameField = row["XLXSBJPZ_XMMCCF"].ToString().Trim();
            obj.ProjectNameSuffixField = row["XLXSBJPZ_XMMCCZCF"].ToString().Trim();
            obj.ProjectNameSuffixFormat = row["XLXSBJPZ_XMMCCZCFGS"].ToString().Trim();
            obj.ProjectNameSpecialOp = row["XLXSBJPZ_XMMCTSCZ"].ToString().Trim();
            obj.SalesProductFlag = row["XLXSBJPZ_XSCPML"].ToString().Trim();
            obj.CustomerRestriction = row["XLXSBJPZ_XZKHYQ"].ToString().Trim();
            obj.DetailSubjectInfo = row["XLXSBJPZ_XZMXKXX"].ToString().Trim();
            obj.ProjectRestriction = row["XLXSBJPZ_XZXMYQ"].ToString().Trim();
            obj.ApproverNoticeList = row["XLXSBJPZ_YJTZRYLIST"].ToString().Trim();
            obj.RawProductCostFormula = row["XLXSBJPZ_YSCPCLCBGS1"].ToString().Trim();
            obj.EnableDivisionUnitPrice = row["XLXSBJPZ_YXFCDJLDW"].ToString().Trim();
            obj.ManagedDeptIds = row["XLXSBJPZ_ZDBMIDS"].ToString().Trim();
            obj.AutoCopyRows = row["XLXSBJPZ_ZDRGHS"].ToString().Trim();
            obj.CustomMeasureUnits = row["XLXSBJPZ_ZDYJLDWS"].ToString().Trim();
            obj.AutoFieldDictionary = row["XLXSBJPZ_ZDZD"].ToString().Trim();
            obj.PreOutboundAdjustDeptIds = row["XLXSBJPZ_WLQSTZBMIDS"].ToString().Trim();
            obj.PreOutboundAdjustRows = row["XLXSBJPZ_WLQSTZRGHS"].ToString().Trim();
            obj.OrgPaymentAdjustDeptIds = row["XLXSBJPZ_JGPSTZBMIDS"].ToString().Trim();
            obj.OrgPaymentAdjustRows = row["XLXSBJPZ_JGPSTZRGHS"].ToString().Trim();
            obj.CurrentPeriodDebtMinAmount = row["XLXSBJPZ_BQKTZZDXJ"].ToString().Trim();
            obj.CurrentPeriodDebtLimit = row["XLXSBJPZ_BQKTZBJ"].ToString().Trim();
            obj.ContactNameField = row["XLXSBJPZ_KHLXRCF"].ToString().Trim();
            obj.ContactPhoneField = row["XLXSBJPZ_LXDHCF"].ToString().Trim();
            obj.ExceptionCostRelation = row["XLXSBJPZ_YCJGXGLM"].ToString().Trim();
            obj.ProductDiscountField = row["XLXSBJPZ_CPFDCF"].ToString().Trim();
            obj.DetailNameRatio = row["XLXSBJPZ_MXTMCBL"].ToString().Trim();
            obj.DetailDiscounts = row["XLXSBJPZ_MXFDS"].ToString().Trim();
            obj.CurrentDiscountRatio = row["XLXSBJPZ_XYFDSCFBL"].ToString().Trim();
            obj.TierDiscountRatio = row["XLXSBJPZ_DYFDSCFBL"].ToString().Trim();
            obj.EnableReverseAdjustOwner = row["XLXSBJPZ_YXTZCZBFZR"].ToString().Trim();
            obj.DefaultOperator = row["XLXSBJPZ_MRZDR"].ToString().Trim();
            obj.AutoDictMonth = row["XLXSBJPZ_ZDZDYF"].ToString().Trim();
            obj.AutoDictType = row["XLXSBJPZ_ZDZDLX"].ToString().Trim();
            obj.AutoConfirmTaskId = row["XLXSBJPZ_ZDQRWPID"].ToString().Trim();
            obj.QuoteWorkflowFlag = row["XLXSBJPZ_BJY"].ToString().Trim();
            obj.CustomerNameProjectNameField = row["XLXSBJPZ_KHMCXMMCCF"].ToString().Trim();
            obj.ProductQuantityRatio = row["XLXSBJPZ_CPSLCFBL"].ToString().Trim();
            obj.MeasureSubtotalSumMode = row["XLXSBJPZ_JLXJXXHZFS"].ToString().Trim();
            obj.ReserveAutoDetailAdjust = row["XLXSBJPZ_YLZDMXTZ"].ToString().Trim();
            obj.QuoteQtyDefaultFlag = row["XLXSBJPZ_BJSLMRYZ"].ToString().Trim();
            obj.WholesaleQuotePrice = row["XLXSBJPZ_PFBJRBJ"].ToString().Trim();
            obj.PaymentMaterialBrandFlag = row["XLXSBJPZ_FKWLPPTX"].ToString().Trim();
            obj.CopyBrandMatchRule = row["XLXSBJPZ_BZDPPDY"].ToString().Trim();
            obj.SalesSupplierFlag = row["XLXSBJPZ_XSGYKH"].ToString().Trim();
            obj.MeasureQuoteFinishTime = row["XLXSBJPZ_JLBJWCSJ"].ToString().Trim();
            obj.SalesReportInfo = row["XLXSBJPZ_XSZBXX"].ToString().Trim();
            obj.OrgPaymentField = row["XLXSBJPZ_JGFKZD"].ToString().Trim();
            obj.CustomerPaymentField = row["XLXSBJPZ_KHJFKZD"].ToString().Trim();
            obj.OrgQuotePaymentField = row["XLXSBJPZ_JGBJGFKZD"].ToString().Trim();
            obj.DefaultProductUsage = row["XLXSBJPZ_MRCPYT"].ToString().Trim();
            obj.SalesPositionChannel = row["XLXSBJPZ_XSPWQD"].ToString().Trim();
            obj.ExternalQuotePricePrecision = row["XLXSBJPZ_WBBJDJXYS"].ToString().Trim();
            obj.EnableQuoteSerialNo = row["XLXSBJPZ_QYBJDXTH"].ToString().Trim();
            obj.ExternalQuoteOperatorRule = row["XLXSBJPZ_WBBJDDRYZ"].ToString().Trim();
            obj.ValidProductList = row["XLXSBJPZ_YXQCPWL"].ToString().Trim();
            obj.TopProductRounding = row["XLXSBJPZ_TCPBSYS"].ToString().Trim();
            obj.LeftProductRounding = row["XLXSBJPZ_LCPBSYS"].ToString().Trim();
            obj.CustomerNameShowRatio = row["XLXSBJPZ_KHMCXSBL"].ToString().Trim();
            obj.SalesQuoteSyncMode = row["XLXSBJPZ_GXXSBJXDWL"].ToString().Trim();
            obj.ConsumeAllocationInput = row["XLXSBJPZ_XHZJSR"].ToString().Trim();
            obj.AuxContentInputList = row["XLXSBJPZ_FZNRDRLM"].ToString().Trim();
            obj.StatOrgAuxRatioFlag = row["XLXSBJPZ_TJGBFZBLBJ"].ToString().Trim();
            obj.ReceiptField = row["XLXSBJPZ_ZCCF"].ToString().Trim();
            obj.PrepaidCalcFormat = row["XLXSBJPZ_YFJSGS"].ToString().Trim();
            obj.AverageQualitySubmitFlag = row["XLXSBJPZ_PJZLSFJRYZ"].ToString().Trim();
            obj.SplitProductLabelFlag = row["XLXSBJPZ_CFCPBQFBZ"].ToString().Trim();
            obj.ExtraVerifyCustomer = row["XLXSBJPZ_BCYZDKH"].ToString().Trim();
            obj.ExtraVerifyItem = row["XLXSBJPZ_BCYZDXM"].ToString().Trim();
            obj.MaterialProcessDecimalPlaces = row["XLXSBJPZ_CLJGXSWS"].ToString().Trim();
            return obj;
        }

        /// <summary>
        /// Returns the settings row whose XLXSBJPZ_MDID equals iMDID, read from the quote config
        /// cache. The int key is passed to FindRows as is, so the view's key column must compare
        /// equal to an int value. When caching is off or no row matches, a new QuoteSettings is
        /// returned; when several match, the last one wins.
        /// </summary>
        public static QuoteSettings GetQuoteConfigByMdId(int iMDID)
        {
            QuoteSettings obj = new QuoteSettings();

            QuoteConfigCache cache = new QuoteConfigCache();
            if (cache.CacheEnabled)
            {
                cache = (QuoteConfigCache)cache.GetData(null);

                foreach (DataRowView drv in cache.dvXLXSBJPZBy_MDID.FindRows(iMDID))
                {
                    obj = GetObject(drv.Row);
                }
            }

            return obj;
        }

        /// <summary>
        /// Each helper from here on builds a full QuoteSettings through GetQuoteConfigByMdId and
        /// reads one value, so calling several of them in a row repeats the cache lookup and row
        /// mapping each time.
        /// </summary>
        public static string GetJLDWS()
        {
            // Uses the fixed master-data id 100860000, shared by most helpers here; the result
            // comes from QuoteSettings.GetJLDWS.
            QuoteSettings obj = GetQuoteConfigByMdId(100860000);
            return obj.GetJLDWS();
        }

        /// <summary>
        /// Answers from the same fixed settings row as GetJLDWS, through QuoteSettings.ExistXSCPML.
        /// </summary>
        public static bool ExistXSCPML()
        {
            QuoteSettings obj = GetQuoteConfigByMdId(100860000);
            return obj.ExistXSCPML();
        }

        /// <summary>
        /// Reads the fixed settings row 100860000 and returns QuoteSettings.HasSupplierCustomer.
        /// </summary>
        public static bool ExistSupplyCustomer()
        {
            QuoteSettings obj = GetQuoteConfigByMdId(100860000);
            return obj.HasSupplierCustomer();
        }

        /// <summary>
        /// Unlike the helpers around it, reads the settings row for master-data id 100860061, not
        /// 100860000.
        /// </summary>
        public static string GetAttDocFilter()
        {
            QuoteSettings obj = GetQuoteConfigByMdId(100860061);
            return obj.GetAttDocFilter();
        }

        /// <summary>
        /// 报价材料价格小数位数：系统参数 XLXSBJPZ_CLJGXSWS
        /// </summary>
        public static int BJCLPriceDecimal
        {
            // Reads MaterialProcessDecimalPlaces from settings row 100860000 and converts it to
            // int through CMISproConvert.StrToInt each time the property is read; nothing is
            // stored between reads.
            get { return BraraRia.N_MISPRO.Utility.CMISproConvert.StrToInt(GetQuoteConfigByMdId(100860000).MaterialProcessDecimalPlaces); }
        }

        /// <summary>
        /// Returns QuoteSettings.GetQuoteSubmitMode for row 100860000; the method name and the
        /// settings member differ, so callers should go by the member that is read.
        /// </summary>
        public static string GetQuoteStatMode()
        {
            QuoteSettings obj = GetQuoteConfigByMdId(100860000);
            return obj.GetQuoteSubmitMode();
        }
        /// <summary>
        /// Returns QuoteSettings.GetQuoteSaveMode for row 100860000.
        /// </summary>
        public static string GetQuoteSubtotalMode()
        {
            QuoteSettings obj = GetQuoteConfigByMdId(100860000);
            return obj.GetQuoteSaveMode();
        }

        /// <summary>
        /// The only helper here that takes the master-data id from the caller, so the result
        /// depends on which settings row iPZMDID selects.
        /// </summary>
        public static string GetBMYSLIST(int iPZMDID)
        {
            QuoteSettings obj = GetQuoteConfigByMdId(iPZMDID);
            return obj.GetBMYSLIST();
        }

        /// <summary>
        /// Returns QuoteSettings.GetDefaultXLBZID for row 100860000.
        /// </summary>
        public static string GetDefaultXLBZID()
        {
            QuoteSettings obj = GetQuoteConfigByMdId(100860000);
            return obj.GetDefaultXLBZID();
        }

        /// <summary>
        /// Returns QuoteSettings.GetPLTJKXX for row 100860000.
        /// </summary>
        public static string GetPLTJKXX()
        {
            QuoteSettings obj = GetQuoteConfigByMdId(100860000);
            return obj.GetPLTJKXX();
        }

        /// <summary>
        /// Returns true only when the price book's XLXSJGB_TJYS value and the SummaryCategoryLayout
        /// of settings row 100860018 are both non-empty and the layout string contains the TJYS
        /// value. The price book value comes from the database, the settings value from the cache.
        /// </summary>
        public static bool IsInTjbGuidelineList(string sJGBID)
        {
            bool b = false;
            string sTJMLFW = "";
            string sTJYS = "";

            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder s = new SqlBuilder(db);

            s.Clear();
            // Restricts the query to rows with XLXSJGB_MXBH = 'JGB', and only the first such row's
            // XLXSJGB_TJYS is read; a missing price book leaves sTJYS empty, so the method returns
            // false.
            s.Add(" select XLXSJGB_TJYS from XLXSJGB where XLXSJGB_JGBID =:pJGBID and XLXSJGB_MXBH = 'JGB' ");
            s.ParamByName("pJGBID").Value = sJGBID;
            DataSet ds = db.OpenDataSet(s);
            if (ds.Tables[0].Rows.Count > 0)
            {
                sTJYS = ds.Tables[0].Rows[0]["XLXSJGB_TJYS"].ToString().Trim();
            }

            QuoteSettings XLXSBJPZ = GetQuoteConfigByMdId(100860018);
            // Copying only non-null, non-empty values keeps sTJMLFW from being null before Equals
            // and Contains are called on it.
            if (!string.IsNullOrEmpty(XLXSBJPZ.SummaryCategoryLayout)) sTJMLFW = XLXSBJPZ.SummaryCategoryLayout;
            // Contains is a plain substring test with no splitting on separators. For example,
            // layout "A01,B02" with TJYS "B02" gives true, and TJYS "B0" also gives true because
            // it appears inside "B02".
            if (!sTJMLFW.Equals("") && !sTJYS.Equals("") && sTJMLFW.Contains(sTJYS))
            {
                b = true;
            }

            return b;
        }
    }
}
