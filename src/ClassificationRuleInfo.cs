/*
 * Pairs one class category id with one rule id as two plain strings that start empty; neither id
 * is checked against anything.
 */
using BraraRia.N_MODEL;

namespace BraraRia.SalesQuote
{
    public class ClassificationRuleInfo
    {
        private string _ClassCategoryId = string.Empty;
        private string _RuleId = string.Empty;
        public string ClassCategoryId
        {
            get { return _ClassCategoryId; }
            set { _ClassCategoryId = value; }
        }
        public string RuleId
        {
            get { return _RuleId; }
            set { _RuleId = value; }
        }
    }
}
