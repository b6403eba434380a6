/*
 * Offers a shorter UpdateCLCB overload for callers that have no value for the extra string
 * parameter, which the fuller overload it forwards to requires.
 */
using BraraRia.N_MISPRO.Data;

namespace BraraRia.SalesQuote
{
    public partial class PriceFactorList
    {

        public static void UpdateCLCB(TDatabase dberp, SqlBuilder SQL, string sJGBID, string sJGCZBID, string sJGCZBBBID, int iXSWS, string sJSBLFS, string sWHRID, string sWHR, double maxXH, string sJGBID1, string sTBJCLID_JGBBJ, string sLBJCLID_JGBBJ, double dTJ_JGBBJ, double dLJ_JGBBJ, string sBJDID, int iMinXH, string sBJU003)
        {
            // Every argument passes through in the same order, and an empty string fills the slot
            // between iMinXH and sBJU003.
            UpdateCLCB(dberp, SQL, sJGBID, sJGCZBID, sJGCZBBBID, iXSWS, sJSBLFS, sWHRID, sWHR, maxXH, sJGBID1, sTBJCLID_JGBBJ, sLBJCLID_JGBBJ, dTJ_JGBBJ, dLJ_JGBBJ, sBJDID, iMinXH, "", sBJU003);
        }

    }
}
