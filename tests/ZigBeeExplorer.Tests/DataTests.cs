/*
 * Checks three Data types through what they return. AsciiData gives four columns for a byte code:
 * decimal, hex, character and symbol. ST_Symbol decides whether that symbol column shows, and
 * WaitInfo turns a period and a unit into milliseconds.
 */
using Xunit;
using ZigBeeOp.Data;

namespace ZigBeeExplorer.Tests
{
    public class DataTests
    {
        [Theory]
        [InlineData(10, "0A", "\n")]
        [InlineData(200, "C8", "\u00C8")]
        public void HexColumnIsPaddedOnlyBelowSixteen(int id, string hex, string ascii)
        {
            string[] items = new AsciiData(id, new ST_Symbol()).GetItemStrings();

            // With a default ST_Symbol the fourth column stays empty.
            Assert.Equal(new[] { id.ToString(), hex, ascii, "" }, items);
        }

        [Theory]
        [InlineData(false, "LF")]
        [InlineData(true, "")]
        public void SymbolColumnShowsOnlyWhenUsedAndNotHidden(bool showNothing, string expected)
        {
            ST_Symbol sym = new ST_Symbol();
            sym.UseSymbol = true;
            sym.ShowNothing = showNothing;
            sym.Symbol = "LF";

            Assert.Equal(expected, new AsciiData(10, sym).GetItemStrings()[3]);
        }

        /// <summary>
        /// 2 minutes is 2 × 60 × 1000 = 120000 ms, and 3 hours is 3 × 3600000 = 10800000 ms.
        /// </summary>
        [Theory]
        [InlineData(WaitInfo.enumPeriodUnit.Minute, 2, 120000)]
        [InlineData(WaitInfo.enumPeriodUnit.Hour, 3, 10800000)]
        public void WaitPeriodConvertsToMilliSeconds(WaitInfo.enumPeriodUnit unit, int period, double expected)
        {
            WaitInfo info = new WaitInfo();
            info.WaitPeriod = period;
            info.WaitPeriodUnit = unit;

            Assert.Equal(expected, info.WaitPeriodInMilliSeconds);
        }
    }
}
