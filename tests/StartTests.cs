using System;
using System.Configuration;
using SalesQuote.Tests.Helpers;
using Xunit;

namespace SalesQuote.Tests
{
    /// <summary>The module's start under the host: its Mac's menu entry on the start page and its Ajax service.</summary>
    public class StartTests
    {
        static readonly string UserId = ConfigurationManager.AppSettings["UserId"] ?? "1001";
        const string MenuLink = "<a href=\"/src/XLBJDList.aspx\"[^>]*>线缆销售报价单</a>";

        [Fact]
        public void StartPageListsTheQuoteMenuOnlyWithTheOpenRight()
        {
            Db.Exec("insert into USERRIGHT (URUSERID, URMDID) values (:u, 100860174) on conflict do nothing", "u", UserId);
            Assert.Matches(MenuLink, new WebPage().Get("/").Html);

            Db.Exec("delete from USERRIGHT where URUSERID=:u and URMDID=100860174", "u", UserId);
            try
            {
                Assert.DoesNotMatch(MenuLink, new WebPage().Get("/").Html);
            }
            finally
            {
                Db.Exec("insert into USERRIGHT (URUSERID, URMDID) values (:u, 100860174) on conflict do nothing", "u", UserId);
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
