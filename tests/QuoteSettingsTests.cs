/*
 * Tests that QuoteSettings.GetJLDWS merges comma-separated standard units and semicolon-separated
 * custom units into one comma-led list.
 */
using BraraRia.SalesQuote;
using Xunit;

namespace SalesQuote.Tests
{
    public class QuoteSettingsTests
    {
        [Fact]
        public void UnitListJoinsStandardAndCustomUnitsWithoutRepeats()
        {
            var settings = new QuoteSettings { MeasureUnits = "m,自定义,kg", CustomMeasureUnits = "box;kg" };
            // 自定义 is dropped and the second kg is skipped.
            Assert.Equal(",m,kg,box", settings.GetJLDWS());
        }

        [Fact]
        public void UnitListKeepsAUnitThatIsPartOfAnother()
        {
            var settings = new QuoteSettings { MeasureUnits = "m2,m", CustomMeasureUnits = "kg;k" };
            // Repeats are matched on whole units, so m and k stay.
            Assert.Equal(",m2,m,kg,k", settings.GetJLDWS());
        }
    }
}
