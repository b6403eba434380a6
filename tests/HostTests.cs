using SalesQuote.Tests.Helpers;
using Xunit;

namespace SalesQuote.Tests
{
    public class HostTests
    {
        [Fact]
        public void StartPageAnswersFromTheWebRoot()
        {
            var page = new WebPage().Get("/");
            Assert.Contains("<html", page.Html.ToLower());
        }
    }
}
