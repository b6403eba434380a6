using System;
using SalesQuote.Tests.Helpers;
using Xunit;

namespace SalesQuote.Tests
{
    /// <summary>
    /// The module's start under the host: its Mac's Ajax service (its menu entry on the start page is followed
    /// in ListTests.StartPageOpensTheListOnQuotesAwaitingTheUserByDate).
    /// </summary>
    public class StartTests
    {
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
