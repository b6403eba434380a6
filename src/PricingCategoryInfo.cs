/*
 * Holds one pricing-category record as a flat set of string properties, and derives yes/no answers
 * from them. Each property is a plain get/set over a private field that starts as an empty string.
 * Flag-like fields are read through the *Checked methods and IsSeriesDescriptionShown, which
 * compare the stored text with "Y" exactly. The Has* methods count a non-empty value as present,
 * or test AccessoryMaterialType against specific code values. No method here changes state, so
 * callers may fill the properties in any order and then query. Because the helpers call Equals on
 * the stored strings, a property set to null can make its helpers throw NullReferenceException.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using GConstant;
using BraraRia;
using GMessage;
using GMessage.N_JGYST;
using Newtonsoft.Json.Linq;

using GSNR;
using GMessage.ModelEngine;

namespace BraraRia.SalesQuote {
    /// <summary>
    /// No constructor is declared, so a new instance starts with every property equal to
    /// string.Empty. Setters store whatever they receive without trimming, case folding or
    /// validation, and that includes null. The helper methods call Equals on these values, so a
    /// null there throws when its helper runs.
    /// </summary>
    public class PricingCategoryInfo
    {
        /// <summary>
        /// Like every property in this class, this is a pass-through to its backing field: the
        /// getter returns exactly what the setter last stored, or string.Empty if it was never set.
        /// </summary>
        public string XLXSBJFL_BJFLID
        {
            get
            {
                return _XLXSBJFL_BJFLID;
            }
            set
            {
                _XLXSBJFL_BJFLID = value;
            }
        } 

        public string PricingCategoryName
        {
            get
            {
                return _PricingCategoryName;
            }
            set
            {
                _PricingCategoryName = value;
            }
        } 

        /// <summary>
        /// Dates are held as text rather than DateTime, and no code here parses, compares or
        /// formats them, so EnableDate and DisableDate carry whatever format the source supplies.
        /// </summary>
        public string EnableDate
        {
            get
            {
                return _EnableDate;
            }
            set
            {
                _EnableDate = value;
            }
        } 

        public string DisabledFlag
        {
            get
            {
                return _DisabledFlag;
            }
            set
            {
                _DisabledFlag = value;
            }
        } 

        public string DisableDate
        {
            get
            {
                return _DisableDate;
            }
            set
            {
                _DisableDate = value;
            }
        } 

        public string Remark
        {
            get
            {
                return _Remark;
            }
            set
            {
                _Remark = value;
            }
        } 

        public string Maintainer
        {
            get
            {
                return _Maintainer;
            }
            set
            {
                _Maintainer = value;
            }
        } 

        public string XLXSBJFL_WHRID
        {
            get
            {
                return _XLXSBJFL_WHRID;
            }
            set
            {
                _XLXSBJFL_WHRID = value;
            }
        } 

        /// <summary>
        /// MaintainTime is also plain text, so ordering or comparing records by it would compare
        /// strings, not times.
        /// </summary>
        public string MaintainTime
        {
            get
            {
                return _MaintainTime;
            }
            set
            {
                _MaintainTime = value;
            }
        } 

        /// <summary>
        /// Several ids are kept together in one string; nothing here splits or checks the list
        /// inside it.
        /// </summary>
        public string DisplayEnterpriseIds
        {
            get
            {
                return _DisplayEnterpriseIds;
            }
            set
            {
                _DisplayEnterpriseIds = value;
            }
        } 

        public string PriceBookAdjustRule
        {
            get
            {
                return _PriceBookAdjustRule;
            }
            set
            {
                _PriceBookAdjustRule = value;
            }
        } 

        /// <summary>
        /// Read by MRCKCChecked, which answers true only when this holds exactly "Y".
        /// </summary>
        public string DefaultStockOut
        {
            get
            {
                return _DefaultStockOut;
            }
            set
            {
                _DefaultStockOut = value;
            }
        } 

        /// <summary>
        /// Like DisplayEnterpriseIds, a single string whose inner list format is not interpreted by
        /// this class.
        /// </summary>
        public string PriceBookIds
        {
            get
            {
                return _PriceBookIds;
            }
            set
            {
                _PriceBookIds = value;
            }
        } 

        public string CostFormula
        {
            get
            {
                return _CostFormula;
            }
            set
            {
                _CostFormula = value;
            }
        } 

        public string ProductCategoryId
        {
            get
            {
                return _ProductCategoryId;
            }
            set
            {
                _ProductCategoryId = value;
            }
        } 

        /// <summary>
        /// Flag text read by XSJGBJJChecked. As with the other Y-style fields, every value except
        /// an exact "Y" reads as false, including "N", "y" and the empty default.
        /// </summary>
        public string ShowPriceBookPrice
        {
            get
            {
                return _ShowPriceBookPrice;
            }
            set
            {
                _ShowPriceBookPrice = value;
            }
        } 

        /// <summary>
        /// Read by XSJGBBJJCEChecked under the same exact "Y" rule, independently of
        /// ShowPriceBookPrice.
        /// </summary>
        public string ShowPriceBookAmount
        {
            get
            {
                return _ShowPriceBookAmount;
            }
            set
            {
                _ShowPriceBookAmount = value;
            }
        } 

        /// <summary>
        /// HasBaseMaterial tests this only for emptiness, so any non-empty text, even a single
        /// space, counts as a base material type being set.
        /// </summary>
        public string QuoteBaseMaterialType
        {
            get {
                return _QuoteBaseMaterialType;
            }
            set { _QuoteBaseMaterialType = value; }
        }

        /// <summary>
        /// The one field the class interprets by value rather than by emptiness or "Y".
        /// HasAccessory wants "1", HasQuoteAcquirePath wants "2", "3" or "4", and
        /// HasAccessoryMaterial accepts anything non-empty. For example, "3" gives
        /// HasAccessoryMaterial true, HasQuoteAcquirePath true and HasAccessory false, while "9"
        /// gives only HasAccessoryMaterial true.
        /// </summary>
        public string AccessoryMaterialType
        {
            get { return _AccessoryMaterialType; }
            set { _AccessoryMaterialType = value; }
        }

        /// <summary>
        /// Read by TZCLHQChecked; InvestItemFetch below is read by TZWLHQChecked in the same way.
        /// </summary>
        public string InvestMaterialFetch
        {
            get
            {
                return _InvestMaterialFetch;
            }
            set
            {
                _InvestMaterialFetch = value;
            }
        }

        public string InvestItemFetch
        {
            get
            {
                return _InvestItemFetch;
            }
            set
            {
                _InvestItemFetch = value;
            }
        } 

        public string InvestPriceBookQuote
        {
            get
            {
                return _InvestPriceBookQuote;
            }
            set
            {
                _InvestPriceBookQuote = value;
            }
        } 

        public string PriceBookMinUnitId
        {
            get
            {
                return _PriceBookMinUnitId;
            }
            set
            {
                _PriceBookMinUnitId = value;
            }
        } 

        public string InvestQuoteVersion
        {
            get
            {
                return _InvestQuoteVersion;
            }
            set
            {
                _InvestQuoteVersion = value;
            }
        } 

        /// <summary>
        /// ShowInvestProductQuote and ShowInvestQuoteAmount feed XSTZCPBJChecked and
        /// XSTZBJJEChecked respectively, each true only for an exact "Y".
        /// </summary>
        public string ShowInvestProductQuote
        {
            get
            {
                return _ShowInvestProductQuote;
            }
            set
            {
                _ShowInvestProductQuote = value;
            }
        } 

        public string ShowInvestQuoteAmount
        {
            get
            {
                return _ShowInvestQuoteAmount;
            }
            set
            {
                _ShowInvestQuoteAmount = value;
            }
        } 

        /// <summary>
        /// Read by SDJGBCLHQFWChecked with the exact "Y" rule.
        /// </summary>
        public string LockPriceBookFetchScope
        {
            get
            {
                return _LockPriceBookFetchScope;
            }
            set
            {
                _LockPriceBookFetchScope = value;
            }
        } 

        public string QuoteAcquireSource
        {
            get
            {
                return _QuoteAcquireSource;
            }
            set
            {
                _QuoteAcquireSource = value;
            }
        } 

        public string QuoteProductAuxCalc
        {
            get
            {
                return _QuoteProductAuxCalc;
            }
            set
            {
                _QuoteProductAuxCalc = value;
            }
        } 

        public string QuoteCheckPattern
        {
            get
            {
                return _QuoteCheckPattern;
            }
            set
            {
                _QuoteCheckPattern = value;
            }
        } 

        public string ProcessingFee
        {
            get
            {
                return _ProcessingFee;
            }
            set
            {
                _ProcessingFee = value;
            }
        } 

        public string OutsourcedItemId
        {
            get
            {
                return _OutsourcedItemId;
            }
            set
            {
                _OutsourcedItemId = value;
            }
        } 

        public string QuoteShippingFee
        {
            get
            {
                return _QuoteShippingFee;
            }
            set
            {
                _QuoteShippingFee = value;
            }
        } 

        public string DetailCode
        {
            get
            {
                return _DetailCode;
            }
            set
            {
                _DetailCode = value;
            }
        }

        public string SubstituteMaterialId
        {
            get
            {
                return _SubstituteMaterialId;
            }
            set
            {
                _SubstituteMaterialId = value;
            }
        }

        public string LinkedMaterialId
        {
            get
            {
                return _LinkedMaterialId;
            }
            set
            {
                _LinkedMaterialId = value;
            }
        }
        /// <summary>
        /// Count-like values, here and in the three properties that follow, are kept as strings.
        /// Nothing here converts them to numbers, so a non-numeric value is accepted and only fails
        /// where a consumer parses it.
        /// </summary>
        public string QualityRuleCount
        {
            get
            {
                return _QualityRuleCount;
            }
            set
            {
                _QualityRuleCount = value;
            }
        }

        public string QuoteMatchPriceCount
        {
            get
            {
                return _QuoteMatchPriceCount;
            }
            set
            {
                _QuoteMatchPriceCount = value;
            }
        }

        public string QuoteStartCount
        {
            get
            {
                return _QuoteStartCount;
            }
            set
            {
                _QuoteStartCount = value;
            }
        }

        public string SubQuoteMatchCount
        {
            get
            {
                return _SubQuoteMatchCount;
            }
            set
            {
                _SubQuoteMatchCount = value;
            }
        }
        /// <summary>
        /// Decimal-place settings, here and in CalcDecimals, are also plain text with no range
        /// check.
        /// </summary>
        public string ProductQuoteDecimals
        {
            get
            {
                return _ProductQuoteDecimals;
            }
            set
            {
                _ProductQuoteDecimals = value;
            }
        }
        /// <summary>
        /// Read by XTCPBJYZChecked.
        /// </summary>
        public string SystemProductQuoteCheck
        {
            get
            {
                return _SystemProductQuoteCheck;
            }
            set
            {
                _SystemProductQuoteCheck = value;
            }
        }
        public string MinSubFormula
        {
            get
            {
                return _MinSubFormula;
            }
            set
            {
                _MinSubFormula = value;
            }
        }

        /// <summary>
        /// Read by XSZDXJChecked. It is independent of ShowInvestMinSub, which is the flag
        /// HasInvestMinSub uses.
        /// </summary>
        public string ShowMinSub
        {
            get
            {
                return _ShowMinSub;
            }
            set
            {
                _ShowMinSub = value;
            }
        }

        /// <summary>
        /// HasMinSub tests this for emptiness, and a non-empty value is the first gate of
        /// HasInvestMinSub.
        /// </summary>
        public string MinSubMaterialType
        {
            get
            {
                return _MinSubMaterialType;
            }
            set
            {
                _MinSubMaterialType = value;
            }
        }
        /// <summary>
        /// Read by JLRBJCPChecked with the exact "Y" rule; EnterQuoteProductId further down is a
        /// separate field.
        /// </summary>
        public string EnterQuoteProduct
        {
            get
            {
                return _EnterQuoteProduct;
            }
            set
            {
                _EnterQuoteProduct = value;
            }
        }
        public string PriceBookQuoteCode
        {
            get
            {
                return _PriceBookQuoteCode;
            }
            set
            {
                _PriceBookQuoteCode = value;
            }
        }
        /// <summary>
        /// Read by JLBJDHQChecked.
        /// </summary>
        public string RecordQuoteAcquire
        {
            get
            {
                return _RecordQuoteAcquire;
            }
            set
            {
                _RecordQuoteAcquire = value;
            }
        }
        public string QuoteAcquireCalcFlag
        {
            get
            {
                return _QuoteAcquireCalcFlag;
            }
            set
            {
                _QuoteAcquireCalcFlag = value;
            }
        }
        public string SubPriceBookProductFlag
        {
            get
            {
                return _SubPriceBookProductFlag;
            }
            set
            {
                _SubPriceBookProductFlag = value;
            }
        }
        /// <summary>
        /// Read by XHGGYMHJSChecked.
        /// </summary>
        public string SpecModelSumCalc
        {
            get
            {
                return _SpecModelSumCalc;
            }
            set
            {
                _SpecModelSumCalc = value;
            }
        }
        public string ShowSerialNo
        {
            get
            {
                return _ShowSerialNo;
            }
            set
            {
                _ShowSerialNo = value;
            }
        }
        public string CategoryCode
        {
            get
            {
                return _CategoryCode;
            }
            set
            {
                _CategoryCode = value;
            }
        }

        public string AccessoryBatchScope
        {
            get
            {
                return _AccessoryBatchScope;
            }
            set
            {
                _AccessoryBatchScope = value;
            }
        }
        /// <summary>
        /// Read by BABZFGDYChecked.
        /// </summary>
        public string FilingFlagDisplay
        {
            get
            {
                return _FilingFlagDisplay;
            }
            set
            {
                _FilingFlagDisplay = value;
            }
        }
        public string SimplifiedReportUserId
        {
            get
            {
                return _SimplifiedReportUserId;
            }
            set
            {
                _SimplifiedReportUserId = value;
            }
        }
        public string InvestPreQuoteFormat
        {
            get
            {
                return _InvestPreQuoteFormat;
            }
            set
            {
                _InvestPreQuoteFormat = value;
            }
        }
        /// <summary>
        /// Read by XSYXJChecked.
        /// </summary>
        public string ShowIsOrdinal
        {
            get
            {
                return _ShowIsOrdinal;
            }
            set
            {
                _ShowIsOrdinal = value;
            }
        }
        /// <summary>
        /// Read by IsSeriesDescriptionShown; only an exact "Y" makes that method return true.
        /// </summary>
        public string ShowSeriesDescription
        {
            get
            {
                return _ShowSeriesDescription;
            }
            set
            {
                _ShowSeriesDescription = value;
            }
        }
        public string InvestQuoteAcquirePath
        {
            get
            {
                return _InvestQuoteAcquirePath;
            }
            set
            {
                _InvestQuoteAcquirePath = value;
            }
        }
        public string InvestQuote
        {
            get
            {
                return _InvestQuote;
            }
            set
            {
                _InvestQuote = value;
            }
        }

        public string EnterQuoteProductId
        {
            get
            {
                return _EnterQuoteProductId;
            }
            set
            {
                _EnterQuoteProductId = value;
            }
        }

        public string ProductQuoteMaxUnitId
        {
            get
            {
                return _ProductQuoteMaxUnitId;
            }
            set
            {
                _ProductQuoteMaxUnitId = value;
            }
        }

        public string PriceBookReportPersonId
        {
            get
            {
                return _PriceBookReportPersonId;
            }
            set
            {
                _PriceBookReportPersonId = value;
            }
        }
        public string MinSubMaterialInfo
        {
            get
            {
                return _MinSubMaterialInfo;
            }
            set
            {
                _MinSubMaterialInfo = value;
            }
        }


        public string MinSubMaterialCount
        {
            get
            {
                return _MinSubMaterialCount;
            }
            set
            {
                _MinSubMaterialCount = value;
            }
        }


        /// <summary>
        /// Separate from AccessoryMaterialType: HasQuoteAccessoryMaterial only checks that this is
        /// non-empty and never looks at which value it holds.
        /// </summary>
        public string QuoteAccessoryMaterialType
        {
            get
            {
                return _QuoteAccessoryMaterialType;
            }
            set
            {
                _QuoteAccessoryMaterialType = value;
            }
        }


        /// <summary>
        /// This and the next three display flags are read in turn by XSYZChecked, XSBHChecked,
        /// XSCPBJXJChecked and XSYSCPChecked.
        /// </summary>
        public string ShowVerify
        {
            get
            {
                return _ShowVerify;
            }
            set
            {
                _ShowVerify = value;
            }
        }


        public string ShowSeparator
        {
            get
            {
                return _ShowSeparator;
            }
            set
            {
                _ShowSeparator = value;
            }
        }


        public string ShowProductQuoteDetail
        {
            get
            {
                return _ShowProductQuoteDetail;
            }
            set
            {
                _ShowProductQuoteDetail = value;
            }
        }


        public string ShowCompleteProduct
        {
            get
            {
                return _ShowCompleteProduct;
            }
            set
            {
                _ShowCompleteProduct = value;
            }
        }


        public string MinSubWeightDivision
        {
            get
            {
                return _MinSubWeightDivision;
            }
            set
            {
                _MinSubWeightDivision = value;
            }
        }


        /// <summary>
        /// Read by IsExtractRequestChecked.
        /// </summary>
        public string ExtractJointInvestRequest
        {
            get
            {
                return _ExtractJointInvestRequest;
            }
            set
            {
                _ExtractJointInvestRequest = value;
            }
        }


        public string QuoteAcquirePathCode
        {
            get
            {
                return _QuoteAcquirePathCode;
            }
            set
            {
                _QuoteAcquirePathCode = value;
            }
        }


        public string QuoteCode
        {
            get
            {
                return _QuoteCode;
            }
            set
            {
                _QuoteCode = value;
            }
        }


        /// <summary>
        /// XSTZZDXJChecked reads this directly. HasInvestMinSub also reads it, but only once
        /// MinSubMaterialType is non-empty.
        /// </summary>
        public string ShowInvestMinSub
        {
            get
            {
                return _ShowInvestMinSub;
            }
            set
            {
                _ShowInvestMinSub = value;
            }
        }


        /// <summary>
        /// HasCalcFormula tests this for emptiness; the formula text itself is not evaluated in
        /// this class.
        /// </summary>
        public string CalcFormula
        {
            get
            {
                return _CalcFormula;
            }
            set
            {
                _CalcFormula = value;
            }
        }


        /// <summary>
        /// Read by IsCostSerialNoChecked.
        /// </summary>
        public string CostSerialNo
        {
            get
            {
                return _CostSerialNo;
            }
            set
            {
                _CostSerialNo = value;
            }
        }


        public string UsefulMaterialType
        {
            get
            {
                return _UsefulMaterialType;
            }
            set
            {
                _UsefulMaterialType = value;
            }
        }


        public string ShowEnterUserId
        {
            get
            {
                return _ShowEnterUserId;
            }
            set
            {
                _ShowEnterUserId = value;
            }
        }


        public string ShowRecordDiscountSum
        {
            get
            {
                return _ShowRecordDiscountSum;
            }
            set
            {
                _ShowRecordDiscountSum = value;
            }
        }


        public string ShowRecordDiscountName
        {
            get
            {
                return _ShowRecordDiscountName;
            }
            set
            {
                _ShowRecordDiscountName = value;
            }
        }


        public string InvestProfitRatio
        {
            get
            {
                return _InvestProfitRatio;
            }
            set
            {
                _InvestProfitRatio = value;
            }
        }


        public string CalcCode
        {
            get
            {
                return _CalcCode;
            }
            set
            {
                _CalcCode = value;
            }
        }


        public string CalcDecimals
        {
            get
            {
                return _CalcDecimals;
            }
            set
            {
                _CalcDecimals = value;
            }
        }


        public string CalcMaterialType
        {
            get
            {
                return _CalcMaterialType;
            }
            set
            {
                _CalcMaterialType = value;
            }
        }


        public string MonthlyCheckSort
        {
            get
            {
                return _MonthlyCheckSort;
            }
            set
            {
                _MonthlyCheckSort = value;
            }
        }


        /// <summary>
        /// Unit prices, here and in the next two properties, are strings, so rounding and parsing
        /// are left to the code that reads them.
        /// </summary>
        public string QuoteMaterialUnitPrice
        {
            get
            {
                return _QuoteMaterialUnitPrice;
            }
            set
            {
                _QuoteMaterialUnitPrice = value;
            }
        }


        public string AccessoryUnitPrice
        {
            get
            {
                return _AccessoryUnitPrice;
            }
            set
            {
                _AccessoryUnitPrice = value;
            }
        }


        public string MinSubUnitPrice
        {
            get
            {
                return _MinSubUnitPrice;
            }
            set
            {
                _MinSubUnitPrice = value;
            }
        }

        public string SimplifiedReportCode
        {
            get
            {
                return _SimplifiedReportCode;
            }
            set
            {
                _SimplifiedReportCode = value;
            }
        }

        public string ShowHistoryQuote
        {
            get
            {
                return _ShowHistoryQuote;
            }
            set
            {
                _ShowHistoryQuote = value;
            }
        }

        /// <summary>
        /// Free text with no link to DisabledFlag or the dates; setting it changes nothing else in
        /// the record.
        /// </summary>
        public string StatusText
        {
            get
            {
                return _StatusText;
            }
            set
            {
                _StatusText = value;
            }
        }

        /// <summary>
        /// Each Y check compares the stored text with "Y" using string.Equals, which is ordinal and
        /// case-sensitive. "Y" gives true, while "y", "Yes", " Y", "N" and the default empty string
        /// give false. The call is made on the property value, so a null value throws
        /// NullReferenceException rather than returning false.
        /// </summary>
        public bool IsSeriesDescriptionShown()
        {
            if (ShowSeriesDescription.Equals("Y")) return true;
            else return false;
        }

        /// <summary>
        /// The same exact-"Y" test, applied to CostSerialNo.
        /// </summary>
        public bool IsCostSerialNoChecked()
        {
            if (CostSerialNo.Equals("Y")) return true;
            else return false;
        }
        /// <summary>
        /// True only when ShowInvestMinSub is exactly "Y", regardless of MinSubMaterialType. Use
        /// HasInvestMinSub where both conditions matter.
        /// </summary>
        public bool XSTZZDXJChecked()
        {
            if (ShowInvestMinSub.Equals("Y")) return true;
            else return false;
        }
        /// <summary>
        /// The same exact-"Y" test, applied to ExtractJointInvestRequest.
        /// </summary>
        public bool IsExtractRequestChecked()
        {
            if (ExtractJointInvestRequest.Equals("Y")) return true;
            else return false;
        }
        /// <summary>
        /// This and the next three checks follow the same pattern over ShowCompleteProduct,
        /// ShowSeparator, ShowProductQuoteDetail and ShowVerify.
        /// </summary>
        public bool XSYSCPChecked()
        {
            if (ShowCompleteProduct.Equals("Y")) return true;
            else return false;
        }
        public bool XSBHChecked()
        {
            if (ShowSeparator.Equals("Y")) return true;
            else return false;
        }
        public bool XSCPBJXJChecked()
        {
            if (ShowProductQuoteDetail.Equals("Y")) return true;
            else return false;
        }
        public bool XSYZChecked()
        {
            if (ShowVerify.Equals("Y")) return true;
            else return false;
        }

        /// <summary>
        /// Exact "Y" test on ShowIsOrdinal.
        /// </summary>
        public bool XSYXJChecked()
        {
            if (ShowIsOrdinal.Equals("Y")) return true;
            else return false;
        }

        /// <summary>
        /// Exact "Y" test on FilingFlagDisplay.
        /// </summary>
        public bool BABZFGDYChecked()
        {
            if (FilingFlagDisplay.Equals("Y")) return true;
            else return false;
        }

        /// <summary>
        /// This and the next two checks read SpecModelSumCalc, RecordQuoteAcquire and
        /// EnterQuoteProduct with the same case-sensitive rule.
        /// </summary>
        public bool XHGGYMHJSChecked()
        {
            if (SpecModelSumCalc.Equals("Y")) return true;
            else return false;
        }
        public bool JLBJDHQChecked()
        {
            if (RecordQuoteAcquire.Equals("Y")) return true;
            else return false;
        }
        public bool JLRBJCPChecked()
        {
            if (EnterQuoteProduct.Equals("Y")) return true;
            else return false;
        }
        /// <summary>
        /// Reads ShowMinSub, not ShowInvestMinSub, so this can return true while HasInvestMinSub
        /// returns false.
        /// </summary>
        public bool XSZDXJChecked()
        {
            if (ShowMinSub.Equals("Y")) return true;
            else return false;
        }
        /// <summary>
        /// Exact "Y" test on SystemProductQuoteCheck.
        /// </summary>
        public bool XTCPBJYZChecked()
        {
            if (SystemProductQuoteCheck.Equals("Y")) return true;
            else return false;
        }
        /// <summary>
        /// Both "N" and the empty default give false here, so an unset DefaultStockOut behaves the
        /// same as an explicit no.
        /// </summary>
        public bool MRCKCChecked()
        {
            if (DefaultStockOut.Equals("Y")) return true;
            else return false;
        }

        /// <summary>
        /// This and the next check read ShowPriceBookPrice and ShowPriceBookAmount separately; one
        /// being "Y" implies nothing about the other.
        /// </summary>
        public bool XSJGBJJChecked()
        {
            if (ShowPriceBookPrice.Equals("Y")) return true;
            else return false;
        }
        public bool XSJGBBJJCEChecked()
        {
            if (ShowPriceBookAmount.Equals("Y")) return true;
            else return false;
        }
        
        /// <summary>
        /// This and the next check cover InvestMaterialFetch and InvestItemFetch separately.
        /// </summary>
        public bool TZCLHQChecked()
        {
            if (InvestMaterialFetch.Equals("Y")) return true;
            else return false;
        }
        public bool TZWLHQChecked()
        {
            if (InvestItemFetch.Equals("Y")) return true;
            else return false;
        }

        /// <summary>
        /// This and the next check read ShowInvestProductQuote and ShowInvestQuoteAmount.
        /// </summary>
        public bool XSTZCPBJChecked()
        {
            if (ShowInvestProductQuote.Equals("Y")) return true;
            else return false;
        }
        public bool XSTZBJJEChecked()
        {
            if (ShowInvestQuoteAmount.Equals("Y")) return true;
            else return false;
        }
        /// <summary>
        /// Exact "Y" test on LockPriceBookFetchScope.
        /// </summary>
        public bool SDJGBCLHQFWChecked()
        {
            if (LockPriceBookFetchScope.Equals("Y")) return true;
            else return false;
        }
        /// <summary>
        /// Presence checks from here on use Equals("") rather than a null-or-whitespace test, so
        /// whitespace-only text counts as present and null throws. This one reads
        /// QuoteAccessoryMaterialType, not AccessoryMaterialType.
        /// </summary>
        public bool HasQuoteAccessoryMaterial()
        {
            if (QuoteAccessoryMaterialType.Equals(""))
                return false;
            else
                return true;
        }
        /// <summary>
        /// Matches three exact codes of AccessoryMaterialType. Traced: "2" matches the first Equals
        /// and returns true, and "1" fails all three and returns false. "02" and " 2" also return
        /// false, because no trimming or numeric parsing is done.
        /// </summary>
        public bool HasQuoteAcquirePath()
        {
            if (AccessoryMaterialType.Equals("2") || AccessoryMaterialType.Equals("3")
                || AccessoryMaterialType.Equals("4"))
                return true;
            else
                return false;
        }

        /// <summary>
        /// True only for "1", so it never overlaps HasQuoteAcquirePath. A value can satisfy at most
        /// one of the two, and empty satisfies neither.
        /// </summary>
        public bool HasAccessory()
        {
            if (AccessoryMaterialType.Equals("1"))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Broader than the two checks above: any non-empty AccessoryMaterialType returns true,
        /// including codes outside "1" to "4".
        /// </summary>
        public bool HasAccessoryMaterial()
        {
            if (AccessoryMaterialType.Equals(""))
                return false;
            else
                return true;
        }

        /// <summary>
        /// Presence test on QuoteBaseMaterialType; the value itself is not inspected.
        /// </summary>
        public bool HasBaseMaterial()
        {
            if (QuoteBaseMaterialType.Equals(""))
                return false;
            else
                return true;
        }

        /// <summary>
        /// Presence test on MinSubMaterialType, and also the first condition evaluated by
        /// HasInvestMinSub.
        /// </summary>
        public bool HasMinSub()
        {
            if (MinSubMaterialType.Equals(""))
                return false;
            else
                return true;
        }
        /// <summary>
        /// Needs both a non-empty MinSubMaterialType and ShowInvestMinSub equal to "Y". The ||
        /// short-circuits, so with MinSubMaterialType empty it returns false without reading
        /// ShowInvestMinSub at all. Examples: type "A" with flag "Y" gives true, type "A" with flag
        /// "N" gives false, and an empty type with flag "Y" gives false.
        /// </summary>
        public bool HasInvestMinSub()
        {
            if (!HasMinSub() || !ShowInvestMinSub.Equals("Y"))
                return false;
            else
                return true;
        }

        /// <summary>
        /// Presence only: any non-empty CalcFormula makes this true, whether or not the text is a
        /// usable formula.
        /// </summary>
        public bool HasCalcFormula()
        {
            if (CalcFormula.Equals(""))
                return false;
            else
                return true;
        }


        /// <summary>
        /// Turns HasAccessory into the "Y"/"N" text style used by the flag fields.
        /// AccessoryMaterialType "1" gives "Y"; anything else gives "N", including "2" and empty. A
        /// null AccessoryMaterialType throws inside HasAccessory.
        /// </summary>
        public string GetAccessoryFlag()
        {
            if (HasAccessory()) return "Y";
            else return "N";
        }


        /// <summary>
        /// Every backing field starts as string.Empty, never null. A freshly created record
        /// therefore answers false from every Y check and Has method, and "N" from
        /// GetAccessoryFlag, instead of throwing.
        /// </summary>
        private string _XLXSBJFL_BJFLID = string.Empty;
        private string _PricingCategoryName = string.Empty;
        private string _EnableDate = string.Empty;
        private string _DisabledFlag = string.Empty;
        private string _DisableDate = string.Empty;
        private string _Remark = string.Empty;
        private string _Maintainer = string.Empty;
        private string _XLXSBJFL_WHRID = string.Empty;
        private string _MaintainTime = string.Empty;
        private string _DisplayEnterpriseIds = string.Empty;
        private string _PriceBookAdjustRule = string.Empty;
        private string _DefaultStockOut = string.Empty;
        private string _PriceBookIds = string.Empty;
        private string _CostFormula = string.Empty;
        private string _ProductCategoryId = string.Empty;
        private string _ShowPriceBookPrice = string.Empty;
        private string _ShowPriceBookAmount = string.Empty;
        private string _QuoteBaseMaterialType = string.Empty;
        private string _AccessoryMaterialType = string.Empty;
        private string _InvestMaterialFetch = string.Empty;
        private string _InvestItemFetch = string.Empty;
        private string _InvestPriceBookQuote = string.Empty;
        private string _PriceBookMinUnitId = string.Empty;
        private string _InvestQuoteVersion = string.Empty;
        private string _ShowInvestProductQuote = string.Empty;
        private string _ShowInvestQuoteAmount = string.Empty;
        private string _LockPriceBookFetchScope = string.Empty;
        private string _QuoteAcquireSource = string.Empty;
        private string _QuoteProductAuxCalc = string.Empty;
        private string _QuoteCheckPattern = string.Empty;
        private string _ProcessingFee = string.Empty;
        private string _OutsourcedItemId = string.Empty;
        private string _QuoteShippingFee = string.Empty;
        private string _DetailCode = string.Empty;

        /// <summary>
        /// These fields follow the same convention and, being private, change only through their
        /// property setters.
        /// </summary>
        private string _SubstituteMaterialId = string.Empty;
        private string _LinkedMaterialId = string.Empty;
        private string _QualityRuleCount = string.Empty;
        private string _QuoteMatchPriceCount = string.Empty;
        private string _QuoteStartCount = string.Empty;
        private string _SubQuoteMatchCount = string.Empty;
        private string _ProductQuoteDecimals = string.Empty;
        private string _SystemProductQuoteCheck = string.Empty;
        private string _MinSubFormula = string.Empty;
        private string _ShowMinSub = string.Empty;
        private string _MinSubMaterialType = string.Empty;
        private string _EnterQuoteProduct = string.Empty;
        private string _PriceBookQuoteCode = string.Empty;
        private string _RecordQuoteAcquire = string.Empty;
        private string _QuoteAcquireCalcFlag = string.Empty;
        private string _SubPriceBookProductFlag = string.Empty;
        private string _SpecModelSumCalc = string.Empty;
        private string _ShowSerialNo = string.Empty;
        private string _CategoryCode = string.Empty;
        private string _AccessoryBatchScope = string.Empty;
        private string _FilingFlagDisplay = string.Empty;
        private string _SimplifiedReportUserId = string.Empty;
        private string _InvestPreQuoteFormat = string.Empty;
        private string _ShowIsOrdinal = string.Empty;
        private string _ShowSeriesDescription = string.Empty;
        private string _InvestQuoteAcquirePath = string.Empty;
        private string _InvestQuote = string.Empty;
        private string _EnterQuoteProductId = string.Empty;
        private string _ProductQuoteMaxUnitId = string.Empty;
        private string _PriceBookReportPersonId = string.Empty;
        private string _MinSubMaterialInfo = string.Empty;
        private string _MinSubMaterialCount = string.Empty;
        private string _QuoteAccessoryMaterialType = string.Empty;
        private string _ShowVerify = string.Empty;
        private string _ShowSeparator = string.Empty;
        private string _ShowProductQuoteDetail = string.Empty;
        private string _ShowCompleteProduct = string.Empty;
        private string _MinSubWeightDivision = string.Empty;
        private string _ExtractJointInvestRequest = string.Empty;
        private string _QuoteAcquirePathCode = string.Empty;
        private string _QuoteCode = string.Empty;
        private string _ShowInvestMinSub = string.Empty;
        private string _CalcFormula = string.Empty;
        private string _CostSerialNo = string.Empty;
        private string _UsefulMaterialType = string.Empty;
        private string _ShowEnterUserId = string.Empty;
        private string _ShowRecordDiscountSum = string.Empty;
        private string _ShowRecordDiscountName = string.Empty;
        private string _InvestProfitRatio = string.Empty;
        private string _CalcCode = string.Empty;
        private string _CalcDecimals = string.Empty;
        private string _CalcMaterialType = string.Empty;
        private string _MonthlyCheckSort = string.Empty;
        private string _QuoteMaterialUnitPrice = string.Empty;
        private string _AccessoryUnitPrice = string.Empty;
        private string _MinSubUnitPrice = string.Empty;
        private string _SimplifiedReportCode = string.Empty;
        private string _ShowHistoryQuote = string.Empty;
        private string _StatusText = string.Empty;
    }
}
