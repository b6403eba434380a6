/*
 * Holds one catalog record's settings as string properties, each backed by a field that starts as
 * string.Empty, plus four read-only helpers over them. GetDisplayName builds a label from OrgId,
 * OrgName and the two validity dates, and it formats the dates that are not empty through
 * CMISproConvert.ConvertDate. The three Has/Is checks report whether ParentOrgIds, OrgCategoryIds
 * or CalcFormula hold any text. No method changes state, so the methods can be called in any order
 * and as often as needed.
 */
using System;
using BraraRia.N_MODEL;
using BraraRia.N_MISPRO.Utility;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// 价格表明细信息
    /// </summary>
    public class OrgCatalogInfo
    {
        /// <summary>
        /// Fields default to string.Empty, and GetDisplayName relies on that: it calls Equals on
        /// ValidFrom, ValidTo and OrgName, so a null assigned through their setters makes that call
        /// throw NullReferenceException.
        /// </summary>
        private string _OrgId = string.Empty;
        private string _ValidFrom = string.Empty;
        private string _ValidTo = string.Empty;
        private string _Remark = string.Empty;
        private string _MaintainerId = string.Empty;
        private string _Maintainer = string.Empty;
        private string _MaintainTime = string.Empty;
        private string _DetailCode = string.Empty;
        private string _Expression = string.Empty;
        /// <summary>
        /// Held as one string even though several ids may be stored in it; only HasJGBIDS reads it
        /// here, and only to test whether it is empty.
        /// </summary>
        private string _ParentOrgIds = string.Empty;
        private string _StudyAreaIds = string.Empty;
        private string _OrgName = string.Empty;
        private string _OrgCategoryIds = string.Empty;
        private string _ProductCatalogId = string.Empty;
        private string _EditSource = string.Empty;
        private string _CalcRatioMethod = string.Empty;
        private string _ExternalSource = string.Empty;
        /// <summary>
        /// Kept as text like every other field; no arithmetic is done on it in this class.
        /// </summary>
        private string _OrgCount = string.Empty;
        private string _SettlementSource = string.Empty;
        private string _ReporterEmployeeNo = string.Empty;
        private string _ReportStatus = string.Empty;
        private string _ReportStartTime = string.Empty;
        private string _ReportEndTime = string.Empty;
        private string _CalcFormula = string.Empty;
        private string _DetailSortMode = string.Empty;
        /// <summary>
        /// Properties pass values straight through to their fields without trimming or validation.
        /// </summary>
        public string OrgId
        {
            get { return _OrgId; }
            set { _OrgId = value; }
        }
        public string ValidFrom
        {
            get { return _ValidFrom; }
            set { _ValidFrom = value; }
        }
        public string ValidTo
        {
            get { return _ValidTo; }
            set { _ValidTo = value; }
        }
        public string Remark
        {
            get { return _Remark; }
            set { _Remark = value; }
        }
        public string MaintainerId
        {
            get { return _MaintainerId; }
            set { _MaintainerId = value; }
        }
        public string Maintainer
        {
            get { return _Maintainer; }
            set { _Maintainer = value; }
        }
        public string MaintainTime
        {
            get { return _MaintainTime; }
            set { _MaintainTime = value; }
        }
        public string DetailCode
        {
            get { return _DetailCode; }
            set { _DetailCode = value; }
        }
        public string Expression
        {
            get { return _Expression; }
            set { _Expression = value; }
        }
        public string ParentOrgIds
        {
            get { return _ParentOrgIds; }
            set { _ParentOrgIds = value; }
        }
        public string StudyAreaIds
        {
            get { return _StudyAreaIds; }
            set { _StudyAreaIds = value; }
        }
        public string OrgName
        {
            get { return _OrgName; }
            set { _OrgName = value; }
        }
        public string OrgCategoryIds
        {
            get { return _OrgCategoryIds; }
            set { _OrgCategoryIds = value; }
        }
        public string ProductCatalogId
        {
            get { return _ProductCatalogId; }
            set { _ProductCatalogId = value; }
        }
        public string EditSource
        {
            get { return _EditSource; }
            set { _EditSource = value; }
        }
        public string CalcRatioMethod
        {
            get { return _CalcRatioMethod; }
            set { _CalcRatioMethod = value; }
        }
        public string ExternalSource
        {
            get { return _ExternalSource; }
            set { _ExternalSource = value; }
        }
        public string OrgCount
        {
            get { return _OrgCount; }
            set { _OrgCount = value; }
        }
        public string SettlementSource
        {
            get { return _SettlementSource; }
            set { _SettlementSource = value; }
        }
        public string ReporterEmployeeNo
        {
            get { return _ReporterEmployeeNo; }
            set { _ReporterEmployeeNo = value; }
        }
        public string ReportStatus
        {
            get { return _ReportStatus; }
            set { _ReportStatus = value; }
        }
        public string ReportStartTime
        {
            get { return _ReportStartTime; }
            set { _ReportStartTime = value; }
        }
        public string ReportEndTime
        {
            get { return _ReportEndTime; }
            set { _ReportEndTime = value; }
        }
        public string CalcFormula
        {
            get { return _CalcFormula; }
            set { _CalcFormula = value; }
        }
        public string DetailSortMode
        {
            get { return _DetailSortMode; }
            set { _DetailSortMode = value; }
        }

        /// <summary>
        /// 获取价格表名称
        /// </summary>
        /// <returns></returns>
        public string GetDisplayName()
        {
            // Copies the four values into locals so that the placeholders and formatted dates
            // below replace only the locals and leave the properties untouched.
            string yxqs = this.ValidFrom;
            string yxqz = this.ValidTo;
            string jgbmc = this.OrgName;
            string jgbid = this.OrgId;
            // Only an exact empty string gets the "--" placeholder; a whitespace-only date is not
            // empty and is passed to ConvertDate as is.
            if (yxqs.Equals(""))
                yxqs = "--";
            else
                yxqs = CMISproConvert.ConvertDate(yxqs);

            if (yxqz.Equals(""))
                yxqz = "--";
            else
                yxqz = CMISproConvert.ConvertDate(yxqz);

            // With no OrgName the id leads the label; otherwise the dates lead and the name
            // follows. For example, OrgId "A1" with no name and no dates gives "A1|--至--", while
            // name "X" with no dates gives "--至--|X".
            if (jgbmc.Equals(""))
            {
                jgbmc = jgbid + "|" + yxqs + "至" + yxqz;
            }
            else
            {
                // In both branches "|" separates the date range from the name or id, and 至 joins
                // the start and end dates.
                jgbmc = yxqs + "至" + yxqz + "|" + jgbmc;
            }
            return jgbmc;
        }


        /// <summary>
        /// 判断是否设置了线上渠道
        /// </summary>
        /// <returns></returns>
        public bool HasJGBIDS()
        {
            // IsNullOrEmpty treats null and "" as unset but counts a whitespace-only value as set,
            // so "  " returns true.
            if (string.IsNullOrEmpty(this.ParentOrgIds))
                return false;
            else
                return true;
        }

        /// <summary>
        /// 判断是否设置了线下渠道
        /// </summary>
        /// <returns></returns>
        public bool HasJGCIDS()
        {
            // Applies the same test as HasJGBIDS, but to OrgCategoryIds rather than ParentOrgIds.
            if (string.IsNullOrEmpty(this.OrgCategoryIds))
                return false;
            else
                return true;
        }

        /// <summary>
        /// 判断是否设置了结算公式
        /// </summary>
        /// <returns></returns>
        public bool IsFormulaDefined()
        {
            // Reports only that CalcFormula holds text; the formula itself is not parsed or
            // checked for validity.
            if (string.IsNullOrEmpty(this.CalcFormula))
                return false;
            else
                return true;
        }
    }
}
