/*
 * Two DoCPJJ overloads forward their arguments to ApplyPriceAdjustments, always filling its fifth
 * and sixth parameters with empty strings.
 */
using BraraRia.N_MISPRO.Data;

namespace BraraRia.SalesQuote
{
    public partial class PriceFactorList
    {
        public static void DoCPJJ(TDatabase dberp, string sMXBH, string sJGBID, bool bInsertXLXSJGBYZZ0, int iXSWS, string sJSBLFS, string sWHRID, string sWHR, string sBJU003)
        {
            // Passes 0 where the other overload passes the caller's maxXH.
            ApplyPriceAdjustments(dberp, sMXBH, sJGBID, bInsertXLXSJGBYZZ0, "", "", iXSWS, sJSBLFS, sWHRID, sWHR, 0, sBJU003);
        }

        public static void DoCPJJ(TDatabase dberp, string sMXBH, string sJGBID, bool bInsertXLXSJGBYZZ0, int iXSWS, string sJSBLFS, string sWHRID, string sWHR, double maxXH, string sBJU003)
        {
            // Forwards maxXH unchanged in the position the shorter overload fills with 0.
            ApplyPriceAdjustments(dberp, sMXBH, sJGBID, bInsertXLXSJGBYZZ0, "", "", iXSWS, sJSBLFS, sWHRID, sWHR, maxXH, sBJU003);
        }
    }
}
