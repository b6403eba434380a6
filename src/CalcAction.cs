/*
 * Quote calculation actions, each pinned to an explicit integer value.
 */
namespace BraraRia.SalesQuote
{
    public enum CalcAction
    {
        Insert = 0,
        ReCalc = 1,
        HSBZChange = 2,
        Copy = 3,
    }
}
