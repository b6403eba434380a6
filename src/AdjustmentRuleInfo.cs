/*
 * Holds one adjustment rule's settings as a flat set of string properties, each backed by a
 * private field that starts as string.Empty. No property parses, validates or converts its value,
 * so numbers, codes, id lists and expressions all pass through as raw text. A setter also accepts
 * null, which the getter then returns unchanged. Rules point at each other only through id strings
 * such as RuleId, ParentRuleId and ConditionRuleId, and nothing here resolves those ids or checks
 * that they match another instance.
 */
using BraraRia.N_MODEL;

namespace BraraRia.SalesQuote
{
    public class AdjustmentRuleInfo
    {
        /// <summary>
        /// Every backing field starts as string.Empty, so a new instance reads as empty strings
        /// rather than null until a caller explicitly assigns null.
        /// </summary>
        private string _DetailCode = string.Empty;
        private string _RuleId = string.Empty;
        private string _RuleName = string.Empty;
        private string _DefaultValue = string.Empty;
        /// <summary>
        /// Kept as text, so comparing two of these values as strings places "10" before "9"; a
        /// numeric order has to parse them first.
        /// </summary>
        private string _DisplaySort = string.Empty;
        private string _SettleMode = string.Empty;
        private string _XLXSTZYZ_MINC = string.Empty;
        /// <summary>
        /// Stored verbatim; this class neither evaluates the expression nor checks its syntax.
        /// </summary>
        private string _Expression = string.Empty;
        private string _OrgId = string.Empty;
        private string _ConditionRuleId = string.Empty;
        private string _ExtraCondition = string.Empty;
        /// <summary>
        /// Like FixedItemIdList, a whole list is held in one string, and no splitting or separator
        /// handling happens in this class.
        /// </summary>
        private string _XLXSTZYZ_WPIDLIST = string.Empty;
        private string _CacheFlag = string.Empty;
        private string _ConditionType = string.Empty;
        /// <summary>
        /// Only the id text is stored, not a reference, so this class cannot tell an empty value
        /// from an id that has no matching rule.
        /// </summary>
        private string _ParentRuleId = string.Empty;
        private string _RuleField = string.Empty;
        private string _AllowedCheckRule = string.Empty;
        private string _FixedItemIdList = string.Empty;
        private string _DefaultScope = string.Empty;
        private string _RuleTitle = string.Empty;
        private string _ConditionTargetId = string.Empty;
        private string _ExcludedProduct = string.Empty;
        private string _EditMaterialId = string.Empty;
        /// <summary>
        /// Each property below reads and writes its field directly with no side effects, so
        /// assigning any value, including null or whitespace, always succeeds and is returned as
        /// given.
        /// </summary>
        public string DetailCode
        {
            get { return _DetailCode; }
            set { _DetailCode = value; }
        }
        public string RuleId
        {
            get { return _RuleId; }
            set { _RuleId = value; }
        }
        public string RuleName
        {
            get { return _RuleName; }
            set { _RuleName = value; }
        }
        public string DefaultValue
        {
            get { return _DefaultValue; }
            set { _DefaultValue = value; }
        }
        public string DisplaySort
        {
            get { return _DisplaySort; }
            set { _DisplaySort = value; }
        }
        public string SettleMode
        {
            get { return _SettleMode; }
            set { _SettleMode = value; }
        }
        public string XLXSTZYZ_MINC
        {
            get { return _XLXSTZYZ_MINC; }
            set { _XLXSTZYZ_MINC = value; }
        }
        public string Expression
        {
            get { return _Expression; }
            set { _Expression = value; }
        }
        public string OrgId
        {
            get { return _OrgId; }
            set { _OrgId = value; }
        }
        public string ConditionRuleId
        {
            get { return _ConditionRuleId; }
            set { _ConditionRuleId = value; }
        }
        public string ExtraCondition
        {
            get { return _ExtraCondition; }
            set { _ExtraCondition = value; }
        }
        public string XLXSTZYZ_WPIDLIST
        {
            get { return _XLXSTZYZ_WPIDLIST; }
            set { _XLXSTZYZ_WPIDLIST = value; }
        }
        public string CacheFlag
        {
            get { return _CacheFlag; }
            set { _CacheFlag = value; }
        }
        public string ConditionType
        {
            get { return _ConditionType; }
            set { _ConditionType = value; }
        }
        public string ParentRuleId
        {
            get { return _ParentRuleId; }
            set { _ParentRuleId = value; }
        }
        public string RuleField
        {
            get { return _RuleField; }
            set { _RuleField = value; }
        }
        public string AllowedCheckRule
        {
            get { return _AllowedCheckRule; }
            set { _AllowedCheckRule = value; }
        }
        public string FixedItemIdList
        {
            get { return _FixedItemIdList; }
            set { _FixedItemIdList = value; }
        }
        public string DefaultScope
        {
            get { return _DefaultScope; }
            set { _DefaultScope = value; }
        }
        public string RuleTitle
        {
            get { return _RuleTitle; }
            set { _RuleTitle = value; }
        }
        public string ConditionTargetId
        {
            get { return _ConditionTargetId; }
            set { _ConditionTargetId = value; }
        }
        public string ExcludedProduct
        {
            get { return _ExcludedProduct; }
            set { _ExcludedProduct = value; }
        }
        public string EditMaterialId
        {
            get { return _EditMaterialId; }
            set { _EditMaterialId = value; }
        }
    }
}
