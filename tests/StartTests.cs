using System;
using SalesQuote.Tests.Helpers;
using Xunit;

namespace SalesQuote.Tests
{
    /// <summary>The module's start under the host: its Mac's menu entry on the start page and its Ajax service.</summary>
    public class StartTests
    {
        const string MenuLink = "<a href=\"/src/XLBJDList.aspx\"[^>]*>线缆销售报价单</a>";

        [Fact]
        public void StartPageListsTheQuoteMenuOnlyWithTheOpenRight()
        {
            Db.AllowModule(100860174);
            Assert.Matches(MenuLink, new WebPage().Get("/").Html);

            Db.ForbidModule(100860174);
            try
            {
                Assert.DoesNotMatch(MenuLink, new WebPage().Get("/").Html);
            }
            finally
            {
                Db.AllowModule(100860174);
            }
        }

        [Fact]
        public void AjaxHandlerCallsTheRegisteredQuoteUtility()
        {
            // ComputeLimitPriceRate type 1: 100 - price*quantity/amount*100 = 100 - 9*10/100*100.
            string args = Uri.EscapeDataString("[\"1\",\"9\",\"10\",\"100\",\"0\",\"0\"]");
            var answer = new WebPage().Get("/stubs/Ajax.ashx?service=XLBJDUtils&method=ComputeLimitPriceRate&args=" + args);
            Assert.Equal("\"10\"", answer.Html);
        }
    }
}
