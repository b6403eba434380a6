/*
 * Holds one quote-configuration record as a flat set of strings, each in a private field that
 * starts empty and is exposed through a plain get/set property. The setters do no validation,
 * trimming or conversion. A few helper methods read the same fields and write none. Some return a
 * field as it is, some test a field for exact flag letters, GetPLTJKXX wraps a list in commas, and
 * GetJLDWS merges two unit lists into one de-duplicated, comma-led string. Every result depends
 * only on what was last assigned, so the only order that matters is setting a value before reading
 * its derived form.
 */
using System;

namespace BraraRia.SalesQuote {
    /// <summary>
    /// Nothing in the class loads or saves values, and no constructor sets fields, so a new
    /// instance reports an empty string for every setting. Each helper reads the current field on
    /// every call, so a property and its matching helper always agree.
    /// </summary>
    public class QuoteSettings {
        #region Member variables

        /// <summary>
        /// Each field is initialised to string.Empty rather than left null, so a getter returns ""
        /// until its setter runs. A setter can still store null, after which that getter returns
        /// null. The helpers treat null like the empty default: the flag tests give false, GetJLDWS
        /// skips the list, and GetPLTJKXX gives ",,".
        /// </summary>
        private string _XLXSBJPZ_MDID = string.Empty;
        private string _XLXSBJPZ_BJFLIDS = string.Empty;
        private string _XLXSBJPZ_KHJSLY = string.Empty;
        private string _XLXSBJPZ_WHR = string.Empty;
        private string _XLXSBJPZ_WHRID = string.Empty;
        private string _XLXSBJPZ_WHSJ = string.Empty;
        private string _XLXSBJPZ_XMJSLY = string.Empty;
        private string _XLXSBJPZ_KHBT = string.Empty;
        private string _XLXSBJPZ_WBBJDJXYS = string.Empty;
        private string _XLXSBJPZ_QYBJDXTH = string.Empty;
        private string _XLXSBJPZ_WBBJDDRYZ = string.Empty;
        private string _XLXSBJPZ_XMBT = string.Empty;
        private string _XLXSBJPZ_CLYLZJFS = string.Empty;
        private string _XLXSBJPZ_ALMXZBJCL = string.Empty;
        private string _XLXSBJPZ_ZDBMIDS = string.Empty;
        private string _XLXSBJPZ_XZKHYQ = string.Empty;
        private string _XLXSBJPZ_XZXMYQ = string.Empty;
        /// <summary>
        /// _XLXSBJPZ_BMYSLIST is read by both the DeptPriceList getter and GetBMYSLIST, so the two
        /// return the same object every time.
        /// </summary>
        private string _XLXSBJPZ_BMYSLIST = string.Empty;
        private string _XLXSBJPZ_SQXMBAGL = string.Empty;
        private string _XLXSBJPZ_KHTXYXZ = string.Empty;
        private string _XLXSBJPZ_KHMCCF = string.Empty;
        private string _XLXSBJPZ_KHLXRCF = string.Empty;
        private string _XLXSBJPZ_LXDHCF = string.Empty;
        private string _XLXSBJPZ_XMMCCF = string.Empty;
        private string _XLXSBJPZ_XMMCCZCF = string.Empty;
        private string _XLXSBJPZ_XMMCCZCFGS = string.Empty;
        private string _XLXSBJPZ_XMMCTSCZ = string.Empty;
        private string _XLXSBJPZ_CPCF = string.Empty;
        private string _XLXSBJPZ_CPCFBL = string.Empty;
        private string _XLXSBJPZ_CPCFGS = string.Empty;
        private string _XLXSBJPZ_CPFDCF = string.Empty;
        private string _XLXSBJPZ_MXTMCBL = string.Empty;
        private string _XLXSBJPZ_MXFDS = string.Empty;
        private string _XLXSBJPZ_XYFDSCFBL = string.Empty;
        private string _XLXSBJPZ_DYFDSCFBL = string.Empty;
        private string _XLXSBJPZ_CPSLCF = string.Empty;
        private string _XLXSBJPZ_CPSLCFGS = string.Empty;
        private string _XLXSBJPZ_CPSLCFBL = string.Empty;
        private string _XLXSBJPZ_XHGGCF = string.Empty;
        private string _XLXSBJPZ_XHGGCFBL = string.Empty;
        private string _XLXSBJPZ_BAXMKHMCCF = string.Empty;
        private string _XLXSBJPZ_BAXMMCCF = string.Empty;
        private string _XLXSBJPZ_BAXMMCTXYCF = string.Empty;
        private string _XLXSBJPZ_WBPPZXSX = string.Empty;
        private string _XLXSBJPZ_TBJCLID = string.Empty;
        private string _XLXSBJPZ_LBJCLID = string.Empty;
        private string _XLXSBJPZ_LHJBJCLID = string.Empty;
        private string _XLXSBJPZ_SJJLYBJCP = string.Empty;
        private string _XLXSBJPZ_MRGXLR = string.Empty;
        private string _XLXSBJPZ_XHJQSX = string.Empty;
        private string _XLXSBJPZ_GGJQSX = string.Empty;
        private string _XLXSBJPZ_YXFCDJLDW = string.Empty;
        /// <summary>
        /// _XLXSBJPZ_JLDWS and _XLXSBJPZ_ZDYJLDWS on the next line both feed GetJLDWS. The first is
        /// split on commas and the second on semicolons, so the same text stored in each field can
        /// yield different units.
        /// </summary>
        private string _XLXSBJPZ_JLDWS = string.Empty;
        private string _XLXSBJPZ_ZDYJLDWS = string.Empty;
        /// <summary>
        /// _XLXSBJPZ_XSCPML and _XLXSBJPZ_XSGYKH on the next line are compared with exact,
        /// case-sensitive equality in ExistXSCPML and HasSupplierCustomer. A value of "y" or " Y"
        /// counts as not set.
        /// </summary>
        private string _XLXSBJPZ_XSCPML = string.Empty;
        private string _XLXSBJPZ_XSGYKH = string.Empty;
        private string _XLXSBJPZ_CPMLIDS = string.Empty;
        private string _XLXSBJPZ_TDTGSCLID = string.Empty;
        private string _XLXSBJPZ_LDTGSCLID = string.Empty;
        private string _XLXSBJPZ_ZBLRGS = string.Empty;
        private string _XLXSBJPZ_FJSCGS = string.Empty;
        private string _XLXSBJPZ_APPCJSXFS = string.Empty;
        private string _XLXSBJPZ_BJSFTJFS = string.Empty;
        private string _XLXSBJPZ_BJXFTJFS = string.Empty;
        private string _XLXSBJPZ_ZDRGHS = string.Empty;
        private string _XLXSBJPZ_MRXLBZID = string.Empty;
        private string _XLXSBJPZ_XZMXKXX = string.Empty;
        private string _XLXSBJPZ_YJTZRYLIST = string.Empty;
        /// <summary>
        /// _XLXSBJPZ_PLTJKXX is stored as given, and GetPLTJKXX adds commas on each call. If the
        /// stored text already starts or ends with a comma, the result has a doubled comma: ",a"
        /// gives ",,a,".
        /// </summary>
        private string _XLXSBJPZ_PLTJKXX = string.Empty;
        private string _XLXSBJPZ_TJBXYGHJGML = string.Empty;
        private string _XLXSBJPZ_ZDZD = string.Empty;
        private string _XLXSBJPZ_YCJGXGLM = string.Empty;
        private string _XLXSBJPZ_QYBJCPFZJS = string.Empty;
        private string _XLXSBJPZ_XMKHMCXZ = string.Empty;
        private string _XLXSBJPZ_KHMCXMMCCF = string.Empty;
        private string _XLXSBJPZ_BJY = string.Empty;
        private string _XLXSBJPZ_JGBID = string.Empty;
        private string _XLXSBJPZ_BBYSXH = string.Empty;
        private string _XLXSBJPZ_MRJSFS = string.Empty;
        private string _XLXSBJPZ_JGBJJFP = string.Empty;
        private string _XLXSBJPZ_JLTZHCP = string.Empty;
        private string _XLXSBJPZ_XJYROLEID = string.Empty;
        private string _XLXSBJPZ_SJYROLEID = string.Empty;
        private string _XLXSBJPZ_HJYROLEID = string.Empty;
        private string _XLXSBJPZ_WXHYJGBID = string.Empty;
        private string _XLXSBJPZ_TZBLYZID = string.Empty;
        private string _XLXSBJPZ_KSDYZID = string.Empty;
        private string _XLXSBJPZ_TZBLYZZLX = string.Empty;
        private string _XLXSBJPZ_KSDYZZLX = string.Empty;
        private string _XLXSBJPZ_TBFKZ3BB = string.Empty;
        private string _XLXSBJPZ_FKSZDSCGCXM = string.Empty;
        private string _XLXSBJPZ_MRDYDJ = string.Empty;
        private string _XLXSBJPZ_JGBMRBSX = string.Empty;
        private string _XLXSBJPZ_KSDREJCD = string.Empty;
        private string _XLXSBJPZ_FZCHYZZ = string.Empty;
        private string _XLXSBJPZ_BJDWQFZ = string.Empty;
        private string _XLXSBJPZ_THSFTGKBXH = string.Empty;
        private string _XLXSBJPZ_YSCPCLCBGS1 = string.Empty;
        private string _XLXSBJPZ_CPCFXLBZ = string.Empty;
        private string _XLXSBJPZ_WLQSTZBMIDS = string.Empty;
        private string _XLXSBJPZ_WLQSTZRGHS = string.Empty;
        private string _XLXSBJPZ_JGPSTZBMIDS = string.Empty;
        private string _XLXSBJPZ_JGPSTZRGHS = string.Empty;
        private string _XLXSBJPZ_JGFKZD = string.Empty;
        private string _XLXSBJPZ_KHJFKZD = string.Empty;
        private string _XLXSBJPZ_JGBJGFKZD = string.Empty;
        private string _XLXSBJPZ_BQKTZZDXJ = string.Empty;
        private string _XLXSBJPZ_BQKTZBJ = string.Empty;
        private string _XLXSBJPZ_YXTZCZBFZR = string.Empty;
        private string _XLXSBJPZ_MRZDR = string.Empty;
        private string _XLXSBJPZ_ZDZDLX = string.Empty;
        private string _XLXSBJPZ_ZDZDYF = string.Empty;
        private string _XLXSBJPZ_ZDQRWPID = string.Empty;
        private string _XLXSBJPZ_JLXJXXHZFS = string.Empty;
        private string _XLXSBJPZ_YLZDMXTZ = string.Empty;
        private string _XLXSBJPZ_BJSLMRYZ = string.Empty;
        private string _XLXSBJPZ_PFBJRBJ = string.Empty;
        private string _XLXSBJPZ_FKWLPPTX = string.Empty;
        private string _XLXSBJPZ_BZDPPDY = string.Empty;
        private string _XLXSBJPZ_JLBJWCSJ = string.Empty;
        private string _XLXSBJPZ_XSZBXX = string.Empty;
        private string _XLXSBJPZ_MRCPYT = string.Empty;
        private string _XLXSBJPZ_XSPWQD = string.Empty;
        private string _XLXSBJPZ_GXXSBJXDWL = string.Empty;
        private string _XLXSBJPZ_YXQCPWL = string.Empty;
        private string _XLXSBJPZ_LCPBSYS = string.Empty;
        private string _XLXSBJPZ_TCPBSYS = string.Empty;
        private string _XLXSBJPZ_KHMCXSBL = string.Empty;
        private string _XLXSBJPZ_XHZJSR = string.Empty;
        private string _XLXSBJPZ_FZNRDRLM = string.Empty;
        private string _XLXSBJPZ_TJGBFZBLBJ = string.Empty;
        private string _XLXSBJPZ_ZCCF = string.Empty;
        private string _XLXSBJPZ_YFJSGS = string.Empty;
        private string _XLXSBJPZ_PJZLSFJRYZ = string.Empty;
        private string _XLXSBJPZ_CFCPBQFBZ = string.Empty;
        private string _XLXSBJPZ_BCYZDXM = string.Empty;
        private string _XLXSBJPZ_BCYZDKH = string.Empty;
        private string _XLXSBJPZ_CLJGXSWS = string.Empty;

        #endregion

        #region Public properties

        /// <summary>
        /// Every property from here on follows one pattern: the setter writes its backing field
        /// exactly as given, with no null check, trimming or format check, and the getter returns
        /// that field. An assignment overwrites the previous value completely, so list-like values
        /// are replaced, not merged.
        /// </summary>
        public string MasterDataId {
            set {
                _XLXSBJPZ_MDID = value;
            }
            get {
                return _XLXSBJPZ_MDID;
            }
        }

        /// <summary>
        /// QuoteCategoryIds is kept as a single string and the class never splits it, so the
        /// separator convention lives wherever the value is set and read. The same holds for the
        /// other plural-named ID properties, such as ManagedDeptIds, ProductCategoryIds and
        /// PreOutboundAdjustDeptIds.
        /// </summary>
        public string QuoteCategoryIds {
            set {
                _XLXSBJPZ_BJFLIDS = value;
            }
            get {
                return _XLXSBJPZ_BJFLIDS;
            }
        }

        public string CustomerSource {
            set {
                _XLXSBJPZ_KHJSLY = value;
            }
            get {
                return _XLXSBJPZ_KHJSLY;
            }
        }

        /// <summary>
        /// Maintainer and MaintainerId on the next property have separate fields. The class does
        /// not keep them in step, so changing one leaves the other as it was.
        /// </summary>
        public string Maintainer {
            set {
                _XLXSBJPZ_WHR = value;
            }
            get {
                return _XLXSBJPZ_WHR;
            }
        }

        public string MaintainerId {
            set {
                _XLXSBJPZ_WHRID = value;
            }
            get {
                return _XLXSBJPZ_WHRID;
            }
        }

        /// <summary>
        /// MaintainTime is text, not a DateTime. No parsing or format check happens here, so an
        /// unparseable value is stored and returned unchanged.
        /// </summary>
        public string MaintainTime {
            set {
                _XLXSBJPZ_WHSJ = value;
            }
            get {
                return _XLXSBJPZ_WHSJ;
            }
        }

        public string ProjectSource {
            set {
                _XLXSBJPZ_XMJSLY = value;
            }
            get {
                return _XLXSBJPZ_XMJSLY;
            }
        }

        public string CustomerTitle {
            set {
                _XLXSBJPZ_KHBT = value;
            }
            get {
                return _XLXSBJPZ_KHBT;
            }
        }

        /// <summary>
        /// ExternalQuotePricePrecision is a string, like the other precision, ratio and
        /// decimal-place settings in this class. Nothing here converts it to a number or checks its
        /// range, so "abc" or "-1" is accepted as readily as "2".
        /// </summary>
        public string ExternalQuotePricePrecision {
            set {
                _XLXSBJPZ_WBBJDJXYS = value;
            }
            get {
                return _XLXSBJPZ_WBBJDJXYS;
            }
        }

        public string EnableQuoteSerialNo {
            set {
                _XLXSBJPZ_QYBJDXTH = value;
            }
            get {
                return _XLXSBJPZ_QYBJDXTH;
            }
        }

        public string ExternalQuoteOperatorRule {
            set {
                _XLXSBJPZ_WBBJDDRYZ = value;
            }
            get {
                return _XLXSBJPZ_WBBJDDRYZ;
            }
        }

        public string ProjectTitle {
            set {
                _XLXSBJPZ_XMBT = value;
            }
            get {
                return _XLXSBJPZ_XMBT;
            }
        }

        public string MaterialCostCalcMethod {
            set {
                _XLXSBJPZ_CLYLZJFS = value;
            }
            get {
                return _XLXSBJPZ_CLYLZJFS;
            }
        }

        public string CostItemQuoteMode {
            set {
                _XLXSBJPZ_ALMXZBJCL = value;
            }
            get {
                return _XLXSBJPZ_ALMXZBJCL;
            }
        }

        public string ManagedDeptIds {
            set {
                _XLXSBJPZ_ZDBMIDS = value;
            }
            get {
                return _XLXSBJPZ_ZDBMIDS;
            }
        }

        public string CustomerRestriction {
            set {
                _XLXSBJPZ_XZKHYQ = value;
            }
            get {
                return _XLXSBJPZ_XZKHYQ;
            }
        }

        public string ProjectRestriction {
            set {
                _XLXSBJPZ_XZXMYQ = value;
            }
            get {
                return _XLXSBJPZ_XZXMYQ;
            }
        }

        /// <summary>
        /// DeptPriceList shares its field with GetBMYSLIST, so assigning it here changes what that
        /// method returns.
        /// </summary>
        public string DeptPriceList {
            set {
                _XLXSBJPZ_BMYSLIST = value;
            }
            get {
                return _XLXSBJPZ_BMYSLIST;
            }
        }

        public string ProjectFileLinkMode {
            set {
                _XLXSBJPZ_SQXMBAGL = value;
            }
            get {
                return _XLXSBJPZ_SQXMBAGL;
            }
        }

        public string CustomerLevelLimit {
            set {
                _XLXSBJPZ_KHTXYXZ = value;
            }
            get {
                return _XLXSBJPZ_KHTXYXZ;
            }
        }

        public string CustomerNameField {
            set {
                _XLXSBJPZ_KHMCCF = value;
            }
            get {
                return _XLXSBJPZ_KHMCCF;
            }
        }

        public string ContactNameField {
            set {
                _XLXSBJPZ_KHLXRCF = value;
            }
            get {
                return _XLXSBJPZ_KHLXRCF;
            }
        }

        public string ContactPhoneField {
            set {
                _XLXSBJPZ_LXDHCF = value;
            }
            get {
                return _XLXSBJPZ_LXDHCF;
            }
        }

        public string ProjectNameField {
            set {
                _XLXSBJPZ_XMMCCF = value;
            }
            get {
                return _XLXSBJPZ_XMMCCF;
            }
        }

        public string ProjectNameSuffixField {
            set {
                _XLXSBJPZ_XMMCCZCF = value;
            }
            get {
                return _XLXSBJPZ_XMMCCZCF;
            }
        }

        public string ProjectNameSuffixFormat {
            set {
                _XLXSBJPZ_XMMCCZCFGS = value;
            }
            get {
                return _XLXSBJPZ_XMMCCZCFGS;
            }
        }

        public string ProjectNameSpecialOp {
            set {
                _XLXSBJPZ_XMMCTSCZ = value;
            }
            get {
                return _XLXSBJPZ_XMMCTSCZ;
            }
        }

        public string ProductField {
            set {
                _XLXSBJPZ_CPCF = value;
            }
            get {
                return _XLXSBJPZ_CPCF;
            }
        }

        public string ProductFieldRatio {
            set {
                _XLXSBJPZ_CPCFBL = value;
            }
            get {
                return _XLXSBJPZ_CPCFBL;
            }
        }

        public string ProductFieldFormat {
            set {
                _XLXSBJPZ_CPCFGS = value;
            }
            get {
                return _XLXSBJPZ_CPCFGS;
            }
        }

        public string ProductDiscountField {
            set {
                _XLXSBJPZ_CPFDCF = value;
            }
            get {
                return _XLXSBJPZ_CPFDCF;
            }
        }

        public string DetailNameRatio {
            set {
                _XLXSBJPZ_MXTMCBL = value;
            }
            get {
                return _XLXSBJPZ_MXTMCBL;
            }
        }

        public string DetailDiscounts {
            set {
                _XLXSBJPZ_MXFDS = value;
            }
            get {
                return _XLXSBJPZ_MXFDS;
            }
        }

        public string CurrentDiscountRatio {
            set {
                _XLXSBJPZ_XYFDSCFBL = value;
            }
            get {
                return _XLXSBJPZ_XYFDSCFBL;
            }
        }

        public string TierDiscountRatio {
            set {
                _XLXSBJPZ_DYFDSCFBL = value;
            }
            get {
                return _XLXSBJPZ_DYFDSCFBL;
            }
        }

        public string ProductQuantityField {
            set {
                _XLXSBJPZ_CPSLCF = value;
            }
            get {
                return _XLXSBJPZ_CPSLCF;
            }
        }

        public string ProductQuantityFormat {
            set {
                _XLXSBJPZ_CPSLCFGS = value;
            }
            get {
                return _XLXSBJPZ_CPSLCFGS;
            }
        }

        public string ProductQuantityRatio {
            set {
                _XLXSBJPZ_CPSLCFBL = value;
            }
            get {
                return _XLXSBJPZ_CPSLCFBL;
            }
        }

        public string ModelSpecField {
            set {
                _XLXSBJPZ_XHGGCF = value;
            }
            get {
                return _XLXSBJPZ_XHGGCF;
            }
        }

        public string ModelSpecRatio {
            set {
                _XLXSBJPZ_XHGGCFBL = value;
            }
            get {
                return _XLXSBJPZ_XHGGCFBL;
            }
        }

        public string RecordProjectCustomerField {
            set {
                _XLXSBJPZ_BAXMKHMCCF = value;
            }
            get {
                return _XLXSBJPZ_BAXMKHMCCF;
            }
        }

        public string RecordProjectNameField {
            set {
                _XLXSBJPZ_BAXMMCCF = value;
            }
            get {
                return _XLXSBJPZ_BAXMMCCF;
            }
        }

        public string RecordProjectNameSameField {
            set {
                _XLXSBJPZ_BAXMMCTXYCF = value;
            }
            get {
                return _XLXSBJPZ_BAXMMCTXYCF;
            }
        }

        public string ExternalBrandSetting {
            set {
                _XLXSBJPZ_WBPPZXSX = value;
            }
            get {
                return _XLXSBJPZ_WBPPZXSX;
            }
        }

        public string TopQuoteMaterialId {
            set {
                _XLXSBJPZ_TBJCLID = value;
            }
            get {
                return _XLXSBJPZ_TBJCLID;
            }
        }

        public string LowerQuoteMaterialId {
            set {
                _XLXSBJPZ_LBJCLID = value;
            }
            get {
                return _XLXSBJPZ_LBJCLID;
            }
        }

        public string ComboQuoteMaterialId {
            set {
                _XLXSBJPZ_LHJBJCLID = value;
            }
            get {
                return _XLXSBJPZ_LHJBJCLID;
            }
        }

        public string SourceQuoteProductType {
            set {
                _XLXSBJPZ_SJJLYBJCP = value;
            }
            get {
                return _XLXSBJPZ_SJJLYBJCP;
            }
        }

        public string DefaultRelationInput {
            set {
                _XLXSBJPZ_MRGXLR = value;
            }
            get {
                return _XLXSBJPZ_MRGXLR;
            }
        }

        public string ConsumptionCalcRule {
            set {
                _XLXSBJPZ_XHJQSX = value;
            }
            get {
                return _XLXSBJPZ_XHJQSX;
            }
        }

        public string SpecCalcRule {
            set {
                _XLXSBJPZ_GGJQSX = value;
            }
            get {
                return _XLXSBJPZ_GGJQSX;
            }
        }

        /// <summary>
        /// EnableDivisionUnitPrice is the field that IsDivisionUnitPriceEnabled tests. Only the
        /// exact value "Y" makes that method return true; "yes", "true" or "1" do not.
        /// </summary>
        public string EnableDivisionUnitPrice {
            set {
                _XLXSBJPZ_YXFCDJLDW = value;
            }
            get {
                return _XLXSBJPZ_YXFCDJLDW;
            }
        }

        /// <summary>
        /// MeasureUnits is the comma-separated source that GetJLDWS reads first. Its order decides
        /// the order of units in the merged result, and a unit listed here keeps its place even if
        /// CustomMeasureUnits repeats it.
        /// </summary>
        public string MeasureUnits {
            set {
                _XLXSBJPZ_JLDWS = value;
            }
            get {
                return _XLXSBJPZ_JLDWS;
            }
        }

        /// <summary>
        /// CustomMeasureUnits is the second, semicolon-separated source for GetJLDWS, and commas
        /// inside it are not split. Example: "a,b;a" appends ",a,b" as one entry, and the later "a"
        /// is then treated as already present.
        /// </summary>
        public string CustomMeasureUnits {
            set {
                _XLXSBJPZ_ZDYJLDWS = value;
            }
            get {
                return _XLXSBJPZ_ZDYJLDWS;
            }
        }

        /// <summary>
        /// SalesProductFlag feeds ExistXSCPML, which accepts two values, "Y" and "Z".
        /// HasSupplierCustomer on the next property accepts only "Y".
        /// </summary>
        public string SalesProductFlag {
            set {
                _XLXSBJPZ_XSCPML = value;
            }
            get {
                return _XLXSBJPZ_XSCPML;
            }
        }

        /// <summary>
        /// SalesSupplierFlag is read by HasSupplierCustomer. Any value other than exactly "Y",
        /// including the empty default, reads as false there.
        /// </summary>
        public string SalesSupplierFlag {
            set {
                _XLXSBJPZ_XSGYKH = value;
            }
            get {
                return _XLXSBJPZ_XSGYKH;
            }
        }

        public string ProductCategoryIds {
            set {
                _XLXSBJPZ_CPMLIDS = value;
            }
            get {
                return _XLXSBJPZ_CPMLIDS;
            }
        }

        public string TopPartsMaterialId {
            set {
                _XLXSBJPZ_TDTGSCLID = value;
            }
            get {
                return _XLXSBJPZ_TDTGSCLID;
            }
        }

        public string LowerPartsMaterialId {
            set {
                _XLXSBJPZ_LDTGSCLID = value;
            }
            get {
                return _XLXSBJPZ_LDTGSCLID;
            }
        }

        public string ZeroBaseEntryFormat {
            set {
                _XLXSBJPZ_ZBLRGS = value;
            }
            get {
                return _XLXSBJPZ_ZBLRGS;
            }
        }

        /// <summary>
        /// AttachmentUploadFormat is also returned, unchanged, by GetAttDocFilter.
        /// </summary>
        public string AttachmentUploadFormat {
            set {
                _XLXSBJPZ_FJSCGS = value;
            }
            get {
                return _XLXSBJPZ_FJSCGS;
            }
        }

        public string AppCalcMode {
            set {
                _XLXSBJPZ_APPCJSXFS = value;
            }
            get {
                return _XLXSBJPZ_APPCJSXFS;
            }
        }

        /// <summary>
        /// QuoteSubmitMode and GetQuoteSubmitMode read the same field, and so do QuoteSaveMode and
        /// GetQuoteSaveMode. Property and method therefore cannot disagree.
        /// </summary>
        public string QuoteSubmitMode {
            set {
                _XLXSBJPZ_BJSFTJFS = value;
            }
            get {
                return _XLXSBJPZ_BJSFTJFS;
            }
        }

        public string QuoteSaveMode {
            set {
                _XLXSBJPZ_BJXFTJFS = value;
            }
            get {
                return _XLXSBJPZ_BJXFTJFS;
            }
        }

        public string AutoCopyRows {
            set {
                _XLXSBJPZ_ZDRGHS = value;
            }
            get {
                return _XLXSBJPZ_ZDRGHS;
            }
        }

        /// <summary>
        /// DefaultSeriesFlagId is also returned, as stored, by GetDefaultXLBZID.
        /// </summary>
        public string DefaultSeriesFlagId {
            set {
                _XLXSBJPZ_MRXLBZID = value;
            }
            get {
                return _XLXSBJPZ_MRXLBZID;
            }
        }

        public string DetailSubjectInfo {
            set {
                _XLXSBJPZ_XZMXKXX = value;
            }
            get {
                return _XLXSBJPZ_XZMXKXX;
            }
        }

        public string ApproverNoticeList {
            set {
                _XLXSBJPZ_YJTZRYLIST = value;
            }
            get {
                return _XLXSBJPZ_YJTZRYLIST;
            }
        }

        /// <summary>
        /// BatchAddInfo returns the raw text. Only GetPLTJKXX returns the comma-wrapped form that
        /// lets ",entry," searches match whole entries, including the first and last ones.
        /// </summary>
        public string BatchAddInfo {
            set {
                _XLXSBJPZ_PLTJKXX = value;
            }
            get {
                return _XLXSBJPZ_PLTJKXX;
            }
        }

        public string SummaryCategoryLayout {
            set {
                _XLXSBJPZ_TJBXYGHJGML = value;
            }
            get {
                return _XLXSBJPZ_TJBXYGHJGML;
            }
        }

        public string AutoFieldDictionary {
            set {
                _XLXSBJPZ_ZDZD = value;
            }
            get {
                return _XLXSBJPZ_ZDZD;
            }
        }

        public string ExceptionCostRelation {
            set {
                _XLXSBJPZ_YCJGXGLM = value;
            }
            get {
                return _XLXSBJPZ_YCJGXGLM;
            }
        }

        public string EnableQuoteProductBranchCalc {
            set {
                _XLXSBJPZ_QYBJCPFZJS = value;
            }
            get {
                return _XLXSBJPZ_QYBJCPFZJS;
            }
        }

        public string ProjectCustomerNameRule {
            set {
                _XLXSBJPZ_XMKHMCXZ = value;
            }
            get {
                return _XLXSBJPZ_XMKHMCXZ;
            }
        }

        public string CustomerNameProjectNameField {
            set {
                _XLXSBJPZ_KHMCXMMCCF = value;
            }
            get {
                return _XLXSBJPZ_KHMCXMMCCF;
            }
        }

        public string QuoteWorkflowFlag {
            set {
                _XLXSBJPZ_BJY = value;
            }
            get {
                return _XLXSBJPZ_BJY;
            }
        }

        public string OrgBillId {
            set {
                _XLXSBJPZ_JGBID = value;
            }
            get {
                return _XLXSBJPZ_JGBID;
            }
        }

        public string VersionSerialNo {
            set {
                _XLXSBJPZ_BBYSXH = value;
            }
            get {
                return _XLXSBJPZ_BBYSXH;
            }
        }

        public string DefaultCalcMethod {
            set {
                _XLXSBJPZ_MRJSFS = value;
            }
            get {
                return _XLXSBJPZ_MRJSFS;
            }
        }

        /// <summary>
        /// OrgQuoteAllocation is the field NeedOrgQuoteAllocation compares against "Y".
        /// </summary>
        public string OrgQuoteAllocation {
            set {
                _XLXSBJPZ_JGBJJFP = value;
            }
            get {
                return _XLXSBJPZ_JGBJJFP;
            }
        }

        public string MeasureConvertProduct {
            set {
                _XLXSBJPZ_JLTZHCP = value;
            }
            get {
                return _XLXSBJPZ_JLTZHCP;
            }
        }

        /// <summary>
        /// ChildApproverRoleId, ParentApproverRoleId and SameLevelApproverRoleId are three
        /// independent fields. Setting one does not affect the others, and none is checked against
        /// a set of valid IDs.
        /// </summary>
        public string ChildApproverRoleId {
            set {
                _XLXSBJPZ_XJYROLEID = value;
            }
            get {
                return _XLXSBJPZ_XJYROLEID;
            }
        }

        public string ParentApproverRoleId {
            set {
                _XLXSBJPZ_SJYROLEID = value;
            }
            get {
                return _XLXSBJPZ_SJYROLEID;
            }
        }

        public string SameLevelApproverRoleId {
            set {
                _XLXSBJPZ_HJYROLEID = value;
            }
            get {
                return _XLXSBJPZ_HJYROLEID;
            }
        }

        public string ExternalCompanyOrgId {
            set {
                _XLXSBJPZ_WXHYJGBID = value;
            }
            get {
                return _XLXSBJPZ_WXHYJGBID;
            }
        }

        public string AdjustBalanceCheckId {
            set {
                _XLXSBJPZ_TZBLYZID = value;
            }
            get {
                return _XLXSBJPZ_TZBLYZID;
            }
        }

        public string QuickPrintTemplateId {
            set {
                _XLXSBJPZ_KSDYZID = value;
            }
            get {
                return _XLXSBJPZ_KSDYZID;
            }
        }

        public string AdjustBalanceCheckType {
            set {
                _XLXSBJPZ_TZBLYZZLX = value;
            }
            get {
                return _XLXSBJPZ_TZBLYZZLX;
            }
        }

        public string QuickPrintTemplateType {
            set {
                _XLXSBJPZ_KSDYZZLX = value;
            }
            get {
                return _XLXSBJPZ_KSDYZZLX;
            }
        }

        public string CopyPaymentControlRule {
            set {
                _XLXSBJPZ_TBFKZ3BB = value;
            }
            get {
                return _XLXSBJPZ_TBFKZ3BB;
            }
        }

        public string PaymentAutoCreateItem {
            set {
                _XLXSBJPZ_FKSZDSCGCXM = value;
            }
            get {
                return _XLXSBJPZ_FKSZDSCGCXM;
            }
        }

        public string DefaultQuoteLevel {
            set {
                _XLXSBJPZ_MRDYDJ = value;
            }
            get {
                return _XLXSBJPZ_MRDYDJ;
            }
        }

        public string OrgDefaultPrintFlag {
            set {
                _XLXSBJPZ_JGBMRBSX = value;
            }
            get {
                return _XLXSBJPZ_JGBMRBSX;
            }
        }

        public string QuickPrintEntryCode {
            set {
                _XLXSBJPZ_KSDREJCD = value;
            }
            get {
                return _XLXSBJPZ_KSDREJCD;
            }
        }

        public string AuxChangeRule {
            set {
                _XLXSBJPZ_FZCHYZZ = value;
            }
            get {
                return _XLXSBJPZ_FZCHYZZ;
            }
        }

        public string QuoteUnitAuxiliary {
            set {
                _XLXSBJPZ_BJDWQFZ = value;
            }
            get {
                return _XLXSBJPZ_BJDWQFZ;
            }
        }

        public string ReplaceSubmitFlag {
            set {
                _XLXSBJPZ_THSFTGKBXH = value;
            }
            get {
                return _XLXSBJPZ_THSFTGKBXH;
            }
        }

        public string RawProductCostFormula {
            set {
                _XLXSBJPZ_YSCPCLCBGS1 = value;
            }
            get {
                return _XLXSBJPZ_YSCPCLCBGS1;
            }
        }

        public string ProductSplitSeriesFlag {
            set {
                _XLXSBJPZ_CPCFXLBZ = value;
            }
            get {
                return _XLXSBJPZ_CPCFXLBZ;
            }
        }

        public string PreOutboundAdjustDeptIds {
            set {
                _XLXSBJPZ_WLQSTZBMIDS = value;
            }
            get {
                return _XLXSBJPZ_WLQSTZBMIDS;
            }
        }

        public string PreOutboundAdjustRows {
            set {
                _XLXSBJPZ_WLQSTZRGHS = value;
            }
            get {
                return _XLXSBJPZ_WLQSTZRGHS;
            }
        }

        public string OrgPaymentAdjustDeptIds {
            set {
                _XLXSBJPZ_JGPSTZBMIDS = value;
            }
            get {
                return _XLXSBJPZ_JGPSTZBMIDS;
            }
        }

        public string OrgPaymentAdjustRows {
            set {
                _XLXSBJPZ_JGPSTZRGHS = value;
            }
            get {
                return _XLXSBJPZ_JGPSTZRGHS;
            }
        }

        public string OrgPaymentField {
            set {
                _XLXSBJPZ_JGFKZD = value;
            }
            get {
                return _XLXSBJPZ_JGFKZD;
            }
        }

        public string CustomerPaymentField {
            set {
                _XLXSBJPZ_KHJFKZD = value;
            }
            get {
                return _XLXSBJPZ_KHJFKZD;
            }
        }

        public string OrgQuotePaymentField {
            set {
                _XLXSBJPZ_JGBJGFKZD = value;
            }
            get {
                return _XLXSBJPZ_JGBJGFKZD;
            }
        }

        /// <summary>
        /// CurrentPeriodDebtMinAmount and CurrentPeriodDebtLimit on the next property are separate
        /// strings with no relation enforced between them. A minimum larger than the limit, or
        /// non-numeric text in either, is stored without complaint.
        /// </summary>
        public string CurrentPeriodDebtMinAmount {
            set {
                _XLXSBJPZ_BQKTZZDXJ = value;
            }
            get {
                return _XLXSBJPZ_BQKTZZDXJ;
            }
        }

        public string CurrentPeriodDebtLimit {
            set {
                _XLXSBJPZ_BQKTZBJ = value;
            }
            get {
                return _XLXSBJPZ_BQKTZBJ;
            }
        }

        public string EnableReverseAdjustOwner {
            set {
                _XLXSBJPZ_YXTZCZBFZR = value;
            }
            get {
                return _XLXSBJPZ_YXTZCZBFZR;
            }
        }

        public string DefaultOperator {
            set {
                _XLXSBJPZ_MRZDR = value;
            }
            get {
                return _XLXSBJPZ_MRZDR;
            }
        }

        public string AutoDictType {
            set {
                _XLXSBJPZ_ZDZDLX = value;
            }
            get {
                return _XLXSBJPZ_ZDZDLX;
            }
        }

        public string AutoDictMonth {
            set {
                _XLXSBJPZ_ZDZDYF = value;
            }
            get {
                return _XLXSBJPZ_ZDZDYF;
            }
        }

        public string AutoConfirmTaskId {
            set {
                _XLXSBJPZ_ZDQRWPID = value;
            }
            get {
                return _XLXSBJPZ_ZDQRWPID;
            }
        }

        public string MeasureSubtotalSumMode {
            set {
                _XLXSBJPZ_JLXJXXHZFS = value;
            }
            get {
                return _XLXSBJPZ_JLXJXXHZFS;
            }
        }

        public string ReserveAutoDetailAdjust {
            set {
                _XLXSBJPZ_YLZDMXTZ = value;
            }
            get {
                return _XLXSBJPZ_YLZDMXTZ;
            }
        }

        public string QuoteQtyDefaultFlag {
            set {
                _XLXSBJPZ_BJSLMRYZ = value;
            }
            get {
                return _XLXSBJPZ_BJSLMRYZ;
            }
        }

        public string WholesaleQuotePrice {
            set {
                _XLXSBJPZ_PFBJRBJ = value;
            }
            get {
                return _XLXSBJPZ_PFBJRBJ;
            }
        }

        public string PaymentMaterialBrandFlag {
            set {
                _XLXSBJPZ_FKWLPPTX = value;
            }
            get {
                return _XLXSBJPZ_FKWLPPTX;
            }
        }

        public string CopyBrandMatchRule {
            set {
                _XLXSBJPZ_BZDPPDY = value;
            }
            get {
                return _XLXSBJPZ_BZDPPDY;
            }
        }

        public string MeasureQuoteFinishTime {
            set {
                _XLXSBJPZ_JLBJWCSJ = value;
            }
            get {
                return _XLXSBJPZ_JLBJWCSJ;
            }
        }

        public string SalesReportInfo {
            set {
                _XLXSBJPZ_XSZBXX = value;
            }
            get {
                return _XLXSBJPZ_XSZBXX;
            }
        }

        public string DefaultProductUsage {
            set {
                _XLXSBJPZ_MRCPYT = value;
            }
            get {
                return _XLXSBJPZ_MRCPYT;
            }
        }

        public string SalesPositionChannel {
            set {
                _XLXSBJPZ_XSPWQD = value;
            }
            get {
                return _XLXSBJPZ_XSPWQD;
            }
        }

        public string SalesQuoteSyncMode {
            set {
                _XLXSBJPZ_GXXSBJXDWL = value;
            }
            get {
                return _XLXSBJPZ_GXXSBJXDWL;
            }
        }

        public string ValidProductList {
            set {
                _XLXSBJPZ_YXQCPWL = value;
            }
            get {
                return _XLXSBJPZ_YXQCPWL;
            }
        }

        public string LeftProductRounding {
            set {
                _XLXSBJPZ_LCPBSYS = value;
            }
            get {
                return _XLXSBJPZ_LCPBSYS;
            }
        }

        public string TopProductRounding {
            set {
                _XLXSBJPZ_TCPBSYS = value;
            }
            get {
                return _XLXSBJPZ_TCPBSYS;
            }
        }

        public string CustomerNameShowRatio {
            set {
                _XLXSBJPZ_KHMCXSBL = value;
            }
            get {
                return _XLXSBJPZ_KHMCXSBL;
            }
        }

        public string ConsumeAllocationInput {
            set {
                _XLXSBJPZ_XHZJSR = value;
            }
            get {
                return _XLXSBJPZ_XHZJSR;
            }
        }

        public string AuxContentInputList {
            set {
                _XLXSBJPZ_FZNRDRLM = value;
            }
            get {
                return _XLXSBJPZ_FZNRDRLM;
            }
        }

        public string StatOrgAuxRatioFlag {
            set {
                _XLXSBJPZ_TJGBFZBLBJ = value;
            }
            get {
                return _XLXSBJPZ_TJGBFZBLBJ;
            }
        }

        public string ReceiptField {
            set {
                _XLXSBJPZ_ZCCF = value;
            }
            get {
                return _XLXSBJPZ_ZCCF;
            }
        }

        public string PrepaidCalcFormat {
            set {
                _XLXSBJPZ_YFJSGS = value;
            }
            get {
                return _XLXSBJPZ_YFJSGS;
            }
        }

        public string AverageQualitySubmitFlag {
            set {
                _XLXSBJPZ_PJZLSFJRYZ = value;
            }
            get {
                return _XLXSBJPZ_PJZLSFJRYZ;
            }
        }

        public string SplitProductLabelFlag {
            set {
                _XLXSBJPZ_CFCPBQFBZ = value;
            }
            get {
                return _XLXSBJPZ_CFCPBQFBZ;
            }
        }

        public string ExtraVerifyItem {
            set {
                _XLXSBJPZ_BCYZDXM = value;
            }
            get {
                return _XLXSBJPZ_BCYZDXM;
            }
        }

        public string ExtraVerifyCustomer {
            set {
                _XLXSBJPZ_BCYZDKH = value;
            }
            get {
                return _XLXSBJPZ_BCYZDKH;
            }
        }

        /// <summary>
        /// MaterialProcessDecimalPlaces is kept as text with no bounds check, like every other
        /// setting here. A caller that needs a number has to parse it and handle a failed parse
        /// itself.
        /// </summary>
        public string MaterialProcessDecimalPlaces {
            set {
                _XLXSBJPZ_CLJGXSWS = value;
            }
            get {
                return _XLXSBJPZ_CLJGXSWS;
            }
        }
        #endregion

        /// <summary>
        /// Duplicates the DeptPriceList getter. It returns the field as stored, with no formatting,
        /// including null if null was assigned.
        /// </summary>
        public string GetBMYSLIST() {
            return _XLXSBJPZ_BMYSLIST;
        }

        /// <summary>
        /// Merges unit names from two fields into one comma-led, de-duplicated string. Example:
        /// MeasureUnits "m,kg,m" and CustomMeasureUnits "kg;box" give ",m,kg,box". The second "m"
        /// and the "kg" from the second list are skipped because they are already present.
        /// First-appearance order is kept. When both fields are empty or null, the result is "",
        /// not ",".
        /// </summary>
        public string GetJLDWS() {
            // The result is built by prefixing each accepted unit with a comma, which is why a
            // non-empty result always starts with ",".
            string resJLDWS = "";

            if (!string.IsNullOrEmpty(_XLXSBJPZ_JLDWS)) {
                // RemoveEmptyEntries drops the empty pieces left by doubled or trailing commas, so
                // "m,,kg," yields two entries. Whitespace-only pieces are kept because nothing
                // trims them, and " kg" with a leading space counts as a different unit from "kg".
                string[] jldwArr = this._XLXSBJPZ_JLDWS.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < jldwArr.Length; i++) {
                    // Entries equal to the fixed literal in this condition are left out of the
                    // result; any other text passes through. The same exclusion is applied to the
                    // second list below.
                    if (!jldwArr[i].Equals("") && !jldwArr[i].Equals("自定义")) {
                        // This is a match on whole entries: the joined string plus a trailing
                        // comma is searched for ",unit,", so only -1 (not found) lets the unit
                        // through. Example: with ",m2" already built, "m" is not found and is
                        // added.
                        if ((resJLDWS + ",").IndexOf("," + jldwArr[i] + ",") < 0) {
                            resJLDWS = resJLDWS + "," + jldwArr[i];
                        }
                    }
                }
            }

            // The second list is read only after the first, so a unit found in both keeps its
            // position from the first list. Each piece is checked against everything gathered so
            // far, which removes duplicates across the two lists as well as within this one.
            if (!string.IsNullOrEmpty(_XLXSBJPZ_ZDYJLDWS)) {
                // This list splits on ';' where the first splits on ','. A value copied from one
                // field into the other therefore does not break into the same units.
                string[] jldwArr = this._XLXSBJPZ_ZDYJLDWS.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < jldwArr.Length; i++) {
                    if (!jldwArr[i].Equals("") && !jldwArr[i].Equals("自定义")) {
                        // Same whole-entry test as in the first loop, run against the combined
                        // result built so far. It is an exact text match, so upper and lower case
                        // count as different units.
                        if ((resJLDWS + ",").IndexOf("," + jldwArr[i] + ",") < 0) {
                            resJLDWS = resJLDWS + "," + jldwArr[i];
                        }
                    }
                }
            }
            // The leading comma is part of what is returned. Splitting the result on ',' gives an
            // empty first element unless empty entries are removed.
            return resJLDWS;
        }

        /// <summary>
        /// Returns true only when the field is exactly "Y" or "Z". The empty default, null,
        /// lower-case letters or any other text give false: SalesProductFlag = "Z" returns true,
        /// and "N" returns false.
        /// </summary>
        public bool ExistXSCPML() {
            if (_XLXSBJPZ_XSCPML == "Y" || _XLXSBJPZ_XSCPML == "Z")
                return true;
            else
                return false;
        }
        /// <summary>
        /// A narrower test than ExistXSCPML, since only "Y" counts here. A "Z" stored in
        /// SalesSupplierFlag returns false.
        /// </summary>
        public bool HasSupplierCustomer() {
            if (_XLXSBJPZ_XSGYKH == "Y")
                return true;
            else
                return false;
        }
        
        /// <summary>
        /// Returns the field with no fallback. On a fresh instance the result is "", meaning the
        /// setter never ran or was given an empty string.
        /// </summary>
        public string GetQuoteSubmitMode() {
            return this._XLXSBJPZ_BJSFTJFS;
        }

        /// <summary>
        /// Reads the same field as QuoteSaveMode and does not fall back to the submit mode when
        /// this one is empty.
        /// </summary>
        public string GetQuoteSaveMode() {
            return this._XLXSBJPZ_BJXFTJFS;
        }

        /// <summary>
        /// Returns the same field as DefaultSeriesFlagId, unchanged and without a default.
        /// </summary>
        public string GetDefaultXLBZID() {
            return _XLXSBJPZ_MRXLBZID;
        }

        /// <summary>
        /// Wraps the stored list in commas so that a whole-entry test can be written as
        /// IndexOf(",x,"). Example: "a,b" gives ",a,b,", in which ",a," and ",b," are found but
        /// ",ab," is not. An empty or null field gives ",,", which contains no entry.
        /// </summary>
        public string GetPLTJKXX() {
            return "," + _XLXSBJPZ_PLTJKXX + ",";
        }

        /// <summary>
        /// Returns the AttachmentUploadFormat value unchanged; no filter string is built or
        /// validated here.
        /// </summary>
        public string GetAttDocFilter() {
            return _XLXSBJPZ_FJSCGS;
        }
        
        /// <summary>
        /// True only when OrgQuoteAllocation is exactly "Y". An unset value gives false, so a fresh
        /// instance answers false.
        /// </summary>
        public bool NeedOrgQuoteAllocation() {
            if (_XLXSBJPZ_JGBJJFP == "Y")
                return true;
            else
                return false;
        }

        /// <summary>
        /// The same "Y"-only test as NeedOrgQuoteAllocation, applied to EnableDivisionUnitPrice.
        /// "y", "true" or the empty default all give false.
        /// </summary>
        public bool IsDivisionUnitPriceEnabled() {
            if (_XLXSBJPZ_YXFCDJLDW == "Y")
                return true;
            else
                return false;
        }
    }
}
