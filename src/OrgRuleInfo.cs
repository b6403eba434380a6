/*
 * Pairs one org id with one rule id as plain strings that start empty; neither id is validated or
 * looked up.
 */
using BraraRia.N_MODEL;

namespace BraraRia.SalesQuote
{
    public class OrgRuleInfo
    {
        private string _OrgId = string.Empty;
        private string _RuleId = string.Empty;
        public string OrgId
        {
            get { return _OrgId; }
            set { _OrgId = value; }
        }
        public string RuleId
        {
            get { return _RuleId; }
            set { _RuleId = value; }
        }
    }
}
