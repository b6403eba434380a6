using System;
using System.Collections.Generic;
using System.Data;
using SalesQuote.Tests.Helpers;
using static SalesQuote.Tests.Helpers.WebPage;
using Xunit;

namespace SalesQuote.Tests
{
    /// <summary>
    /// The quote's workflow (process XLXSBJ_BJD: 1010 entry -> 1020 review -> ZZZZ) on a quote made on the card:
    /// sent back from the list page. Submitting and refusing from the list page are in ListTests.
    /// </summary>
    public class WorkflowTests : IDisposable
    {
        readonly string P = Db.UniquePrefix("WT");

        public WorkflowTests()
        {
            Db.AllowModule(100860174);
        }

        public void Dispose()
        {
            ListTests.DeleteCardQuotes(P);
        }

        [Fact]
        public void ListSendsASubmittedQuoteBackToItsFirstStep()
        {
            string id = ListTests.CardQuote(P);
            var list = new WebPage().Get("/src/XLBJDList.aspx");
            list.PostCondition(Cond("SW", "A", "BJFLID", P));
            list.Post(new Dictionary<string, string> { { "ContentGrid$sel", "0" } }, button: "btnWorkflow");
            Assert.Equal("1020", State(id)["XLXSBJD_WPID"].ToString().Trim());

            list.ChooseMenuItem("btnWorkflow", "BACK");                    // its menu's 退回

            DataRow r = State(id);
            Assert.Equal("1010", r["XLXSBJD_WPID"].ToString().Trim());
            Assert.Equal("," + UserId + ",", r["XLXSBJD_WFAWAITER"].ToString().Trim());
            Assert.Equal("退回", r["XLXSBJD_ACTNAME"].ToString().Trim());
        }

        static DataRow State(string id)
        {
            return Db.Row("select XLXSBJD_WPID, XLXSBJD_WFAWAITER, XLXSBJD_ACTNAME from XLXSBJD where XLXSBJD_BJDID=:p", "p", id);
        }
    }
}
