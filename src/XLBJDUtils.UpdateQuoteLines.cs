/*
 * Recalculates the stored unit prices, amounts and margin ratios of one quotation's lines in
 * XLXSBJDMX, entirely through SQL text built here and run on the caller's database with the
 * caller's SqlBuilder. UpdateBJDMX first reads the quote category's settings, then either hands
 * the whole job to XLBJDCalcUtils.UpdateBjdDetailsByGs or prices the lines itself. In the factor
 * path, the category's pricing factors become one expression per kind, and two MERGE statements
 * plus an UPDATE apply them: unlocked lines get a new price, while locked length-unit lines keep
 * theirs and only have their derived columns and adjustment percentage rebuilt. Without factors,
 * three UPDATEs follow the same split using the base price alone. The SqlBuilder is cleared before
 * each statement, so any text the caller left in it is discarded.
 */
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.TableCache;
using BraraRia.N_MISPRO.Utility;
using System;
using System.Collections.Generic;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDUtils
    {
        /// <summary>
        /// Recalculates the price columns of the lines of one quotation. When the quote's category
        /// has a calculation rule, the whole job goes to the formula path. Otherwise each line's
        /// pricing factors are combined in SQL with the line's base price. Lines flagged in
        /// XLXSBJDMX_BJSDBZ are handled by separate statements that leave XLXSBJDMX_CPBJ as it is
        /// and derive XLXSBJDMX_TZCPBJ back from it.
        /// </summary>
        public static void UpdateBJDMX(TDatabase dberp, SqlBuilder SQL, string sBJFLID, string sBJDID, int tmpXSWS, string sJCLLX, string sLJJCLLX, string sCPBJMRXSWS, string sXHList, int minBJDXH, bool bYBJ, bool bWG, bool bFWG, string sTLcpList, DateTime tWHSJCondition, bool bYLZD, int VBJDID)
        {
            // Only whether the rule text is empty matters here. Non-empty text is passed on to
            // XLBJDCalcUtils unchanged, and none of the factor SQL below is built.
            string calcRule = GetQuoteCalcRule(sBJFLID);
            // Filled from XLXSBJFL_BJLJJCLLX. Only the value "1" turns on the XLXSBJDMX_JGBBJLJJCL
            // ratio. It is also passed to the formula path.
            string accessoryMaterialType = "";
            // Filled from XLXSBJFL_JSJJCLLX. The values "1" to "3" each pick a shape for
            // XLXSBJDMX_JSJJCL. Unlike the accessory type, it is not handed to the formula path.
            string calcMaterialType = "";
            // The session is used only to read the tax-rate option.
            var currentSession = CMISproSessionManager.GetCurrentSession();
            // The option holds a percentage, so "13" gives 0.13. An empty option gives 0, which
            // later counts as "no tax".
            double taxRate = string.IsNullOrEmpty(currentSession.GetOption(100860000, "BJU055")) ? 0.0 : (double)Double.Parse(currentSession.GetOption(100860000, "BJU055")) / 100.0;
            // The comparison with exactly 0.0 works because the value is either the literal 0.0 or
            // the parsed option divided by 100, so an option of "0" also lands here. Option text
            // that is not a number makes Double.Parse throw in the line above, before any quote
            // line is written.
            bool noTaxRate = taxRate == 0.0;
            // When this flag is set, or the rate is zero, JJ-type amounts are added as stored.
            // Otherwise they are divided by (1 + rate) first, so 113 at 0.13 adds 100.
            bool bjdhsbz = IsQuoteRecalcFlagged(sBJDID);
            // The category query is built here but executed only after GetBJFLXX returns.
            SQL.Clear();
            // Both ratio-type codes come from one category row.
            SQL.Add("select XLXSBJFL_BJLJJCLLX,XLXSBJFL_JSJJCLLX FROM XLXSBJFL WHERE XLXSBJFL_BJFLID = :pFLID ");
            SQL.ParamByName("pFLID").Value = sBJFLID;
            // Only ShowHistoryQuote from this result is used below. It decides whether a stored
            // historical base price replaces the current one.
            var bjflxx = GetBJFLXX(sBJFLID);
            var dataSet = dberp.OpenDataSet(SQL);
            // With no category row, both material-ratio types stay empty, and the matching ratio
            // columns below are written as 0.
            if (dataSet.Tables[0].Rows.Count > 0)
            {
                // Only the first returned row is read. The values are trimmed, so a padded code
                // such as "1 " still matches the Equals tests that choose the ratio shapes.
                accessoryMaterialType = dataSet.Tables[0].Rows[0]["XLXSBJFL_BJLJJCLLX"].ToString().Trim();
                calcMaterialType = dataSet.Tables[0].Rows[0]["XLXSBJFL_JSJJCLLX"].ToString().Trim();
            }
            // A non-empty rule short-circuits everything else, including the locked-line and
            // TZCPBJ handling in this method.
            if (!calcRule.Equals(""))
            {
                // Every line filter of the in-place path is forwarded unchanged: line list,
                // minimum line number, the base-price, WGCPBZ and model-list filters, maintenance
                // time and view ID. The decimal settings go too. The tax settings and the factor
                // rows read further down are not passed.
                XLBJDCalcUtils.UpdateBjdDetailsByGs(dberp, SQL, calcRule, sBJDID, sBJFLID, tmpXSWS, sJCLLX, sLJJCLLX, accessoryMaterialType, sCPBJMRXSWS, sXHList, minBJDXH, bYBJ, bWG, bFWG, sTLcpList, tWHSJCondition, bYLZD, VBJDID);
            }
            else
            {
                // Only the keys are used. They add extra length units to the fixed list that
                // restricts which lines the locked-line statements touch.
                Dictionary<string, double> lenJldwTd = GetLenJLDWTD();
                // Reads each factor of the category together with its definition: the factor ID,
                // its kind (JJFS), its group ID, its required flag and its comma-separated list of
                // related factors.
                SQL.Clear();
                SQL.Add("select XLXSBJFLYZ_YZID,XLXSTZYZ_JJFS,XLXSTZYZ_TJYZID,XLXSTZYZ_TJYS,isnull(XLXSTZYZ_YZZBT,'N') as BTYZ,");
                SQL.Add("       XLXSTZYZ_TYZZYZID");
                SQL.Add(" from XLXSBJFLYZ");
                // The join takes only definitions whose detail type is 'BJD'. Definitions for
                // other detail types never reach the result.
                SQL.Add(" left join XLXSTZYZ on XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_YZID=XLXSBJFLYZ_YZID");
                SQL.Add(" where XLXSBJFLYZ_BJFLID=:pBJFLID");
                // Factors whose BCYTJ flag is 'Y' are left out of the calculation. A null flag
                // counts as 'N', so the factor stays in.
                SQL.Add(" and isnull(XLXSTZYZ_BCYTJ,'N') <> 'Y' ");
                // Only definitions with TJLX '1' take part. The condition is on a column of the
                // left-joined table, so it also drops category factors that have no matching
                // XLXSTZYZ row, because their TJLX is null.
                SQL.Add(" and XLXSTZYZ_TJLX='1'");
                // The ordering by XLXSTZYZ_TJYZID is required. The loops below treat consecutive
                // rows with the same group ID as one group and close a group as soon as the ID
                // changes, so rows of one group that are not adjacent would produce duplicate
                // column aliases.
                SQL.Add(" order by XLXSTZYZ_TJYZID,XLXSTZYZ_XSXH,XLXSBJFLYZ_YZID");
                SQL.ParamByName("pBJFLID").Value = sBJFLID;
                // These rows drive the kind expressions, the required-factor CASE and the
                // per-group sums written into each of the two merges. Because all of them are
                // built from the same rows, they agree on group IDs, kinds and alias names.
                var factorData = dberp.OpenDataSet(SQL);
                // With no factor rows, the else branch applies only the manual adjustment
                // percentage to the base price.
                if (factorData.Tables[0].Rows.Count > 0)
                {
                    // Each expression starts at its neutral value: 1 for the multiplicative kinds
                    // and 0 for the additive JJ kind. A kind with no group therefore leaves the
                    // price unchanged.
                    var jdExpr = "1";
                    var kdExpr = "1";
                    var ddExpr = "1";
                    var mdExpr = "1";
                    var mpExpr = "1";
                    var jjExpr = "0";
                    var mxExpr = "1";
                    var dxExpr = "1";
                    var sxExpr = "1";
                    // The current group is seeded from row 0, so the loop starts at 1. A group's
                    // term is emitted only when the next group begins. The last group is emitted
                    // after the loop.
                    var groupId = factorData.Tables[0].Rows[0]["XLXSTZYZ_TJYZID"].ToString().Trim();
                    var groupMethod = factorData.Tables[0].Rows[0]["XLXSTZYZ_JJFS"].ToString().Trim();
                    var requiredCase = "";
                    // Both stay empty when no factor is marked required, and every place that
                    // appends them then adds nothing to the SQL.
                    var requiredColumns = "";
                    // Multiplicative kinds chain across groups: two JD groups of 10 and 20 give
                    // 1*(1+10/100.0)*(1+20/100.0) = 1.32. KD divides by (1 - v/100), so 20 gives
                    // 1.25. DD divides by (1 + v/100), so 25 gives 0.8. MD multiplies by (1 -
                    // v/100), so 10 gives 0.9. MP multiplies by v/100, so 95 gives 0.95.
                    for (var index = 1; index < factorData.Tables[0].Rows.Count; ++index)
                    {
                        // MX multiplies by the group value as it stands, and DX by its reciprocal.
                        // A DX group of 0 yields 0, which makes the whole price 0. SX behaves like
                        // KD for v >= 0 and adds v percent for negative v, so 20 gives 1/0.8 =
                        // 1.25 and -20 gives 0.8. A kind outside these nine adds no term to any
                        // expression.
                        if (!groupId.Equals(factorData.Tables[0].Rows[index]["XLXSTZYZ_TJYZID"].ToString().Trim()))
                        {
                            // JD raises by a percentage: a group value of 10 multiplies by 1.1.
                            if (groupMethod.Equals("JD"))
                                jdExpr = jdExpr + "*(1+JDYZZ_" + groupId + "/100.0)";
                            else if (groupMethod.Equals("KD"))
                                kdExpr = kdExpr + "/(1-KDYZZ_" + groupId + "/100.0)";
                            else if (groupMethod.Equals("DD"))
                                ddExpr = ddExpr + "/(1+DDYZZ_" + groupId + "/100.0)";
                            else if (groupMethod.Equals("MD"))
                                mdExpr = mdExpr + "*(1-MDYZZ_" + groupId + "/100.0)";
                            else if (groupMethod.Equals("MP"))
                                mpExpr = mpExpr + "*(MPYZZ_" + groupId + "/100.0)";
                            else if (groupMethod.Equals("JJ"))
                            {
                                // JJ terms are added rather than multiplied. The tax rate is
                                // written into the SQL text with the current culture's ToString,
                                // not as a parameter.
                                if (!bjdhsbz && !noTaxRate)
                                    jjExpr = jjExpr + "+(JJYZZ_" + groupId + "/(1+" + taxRate.ToString() + "))";
                                else
                                    jjExpr = jjExpr + "+JJYZZ_" + groupId;
                            }
                            else if (groupMethod.Equals("MX"))
                                mxExpr = mxExpr + "*(MXYZZ_" + groupId + ")";
                            else if (groupMethod.Equals("DX"))
                                dxExpr = dxExpr + "*(case when DXYZZ_" + groupId + "= 0 then  0 else 1.0/ DXYZZ_" + groupId + " end )";
                            else if (groupMethod.Equals("SX"))
                                sxExpr = sxExpr + "*(case when SXYZZ_" + groupId + ">=0 then 1/(1-SXYZZ_" + groupId + "/100.0) else (1+SXYZZ_" + groupId + "/100.0) end)";
                            // Only the first row of a group sets the group's kind. A later row in
                            // the same group with a different JJFS does not change which formula
                            // the group gets.
                            groupId = factorData.Tables[0].Rows[index]["XLXSTZYZ_TJYZID"].ToString().Trim();
                            groupMethod = factorData.Tables[0].Rows[index]["XLXSTZYZ_JJFS"].ToString().Trim();
                        }
                    }
                    // Emits the term for the last group, which the loop never closes. This chain
                    // must stay identical to the one inside the loop.
                    if (groupMethod.Equals("JD"))
                        jdExpr = jdExpr + "*(1+JDYZZ_" + groupId + "/100.0)";
                    else if (groupMethod.Equals("KD"))
                        kdExpr = kdExpr + "/(1-KDYZZ_" + groupId + "/100.0)";
                    else if (groupMethod.Equals("DD"))
                        ddExpr = ddExpr + "/(1+DDYZZ_" + groupId + "/100.0)";
                    else if (groupMethod.Equals("MD"))
                        mdExpr = mdExpr + "*(1-MDYZZ_" + groupId + "/100.0)";
                    else if (groupMethod.Equals("MP"))
                        mpExpr = mpExpr + "*(MPYZZ_" + groupId + "/100.0)";
                    else if (groupMethod.Equals("JJ"))
                    {
                        // Several JJ groups each add their own term, so groups summing to 5 and 7
                        // give 0+5+7 = 12 before any division by the tax rate.
                        if (!bjdhsbz && !noTaxRate)
                            jjExpr = jjExpr + "+(JJYZZ_" + groupId + "/(1+" + taxRate.ToString() + "))";
                        else
                            jjExpr = jjExpr + "+JJYZZ_" + groupId;
                    }
                    else if (groupMethod.Equals("MX"))
                        mxExpr = mxExpr + "*(MXYZZ_" + groupId + ")";
                    else if (groupMethod.Equals("DX"))
                        dxExpr = dxExpr + "*(case when DXYZZ_" + groupId + "= 0 then  0 else 1.0/ DXYZZ_" + groupId + " end )";
                    else if (groupMethod.Equals("SX"))
                        sxExpr = sxExpr + "*(case when SXYZZ_" + groupId + ">=0 then 1/(1-SXYZZ_" + groupId + "/100.0) else (1+SXYZZ_" + groupId + "/100.0) end)";
                    // Collects every factor marked required (BTYZ 'Y'). If any of these holds 0 on
                    // a line, the price and amount for that line become 0.
                    for (var index = 0; index < factorData.Tables[0].Rows.Count; ++index)
                    {
                        // BTYZ is the trimmed, null-defaulted required flag. Only an exact 'Y'
                        // counts, so a lower-case 'y' leaves the factor optional.
                        if (factorData.Tables[0].Rows[index]["BTYZ"].ToString().Trim().Equals("Y"))
                        {
                            // The opening '*( case ' is written once, before the first required
                            // factor, so the CASE exists only when at least one factor is
                            // required.
                            if (requiredCase.Equals(""))
                                requiredCase = "*( case ";
                            // Factor columns are named XLXSBJDYZZ0_YZZ plus the factor ID with
                            // every "BJ" removed. The same mapping is used wherever a factor
                            // column is referenced.
                            var column = string.Format("XLXSBJDYZZ0_YZZ{0}", factorData.Tables[0].Rows[index]["XLXSBJFLYZ_YZID"].ToString().Trim().Replace("BJ", ""));
                            // Each required factor adds its own WHEN branch. The first zero column
                            // found ends the CASE with 0, so the order of the required factors
                            // does not change the result.
                            requiredCase = requiredCase + "when " + column + " = 0 then 0 ";
                            // The required columns are passed through both the inner and outer
                            // selects of the merge source, so the CASE can see them after the
                            // merge join.
                            requiredColumns = requiredColumns + "," + column;
                        }
                    }
                    // ELSE 1 keeps the price of a line whose required factors are all non-zero.
                    // With two required factors the suffix reads *( case when colA = 0 then 0 when
                    // colB = 0 then 0 else 1 end ).
                    if (!requiredCase.Equals(""))
                        requiredCase += " else 1 end )";
                    // Decides whether the JJ amount is added before or after the multipliers. With
                    // a base of 100, JJ 10 and JD 1.1, adding first gives 121 and adding last
                    // gives 120.
                    var addFirst = JJFirst_BJDYZ(sBJFLID);
                    // The variable is reassigned after the first merge to a formula built from the
                    // stored price. The two merges share the variable, not its text.
                    string amountExpr;
                    // Holds the SQL text of the final unit price. The first merge assigns it to
                    // XLXSBJDMX_CPBJ and also wraps it in the line amount, so price and amount
                    // come from one expression.
                    string SqlJGBBJJE;
                    // The unit price is snapped to a multiple of 10^-n, where n is the default
                    // number of price decimals. "2" gives "0.010000000", and the price becomes
                    // RoundFix(p/0.01,0)*0.01. F9 fixes the text to nine decimals for the SQL.
                    var precisionUnit = Math.Pow(10.0, -1.0 * CMISproConvert.StrToFloat(sCPBJMRXSWS)).ToString("F9");
                    // For these two system IDs the price is always snapped to 0.01, whatever the
                    // configured decimals.
                    if (SystemInfoUtils.GetSystem().Id.Trim().Equals("0574000503") || SystemInfoUtils.GetSystem().Id.Trim().Equals("0574000504"))
                        precisionUnit = Math.Pow(10.0, -2.0).ToString("F9");
                    // Both shapes then apply (1 + TZCPBJ/100), force 0 when the base price is 0,
                    // and snap to the unit. Base 100, JD 1.1, no JJ, TZCPBJ 5 and unit 0.01 give
                    // 100*1.1*1.05 = 115.5, then 11550*0.01 = 115.50. A kind column that comes
                    // back null counts as neutral through isnull. The required CASE sits outside
                    // the snap, so it can only turn the result into 0.
                    if (addFirst)
                        SqlJGBBJJE = string.Format("RoundFix(((XLXSBJDMX_JGBBJ + isnull(JJYZZ,0)) * isnull(JDYZZ,1.0) * isnull(KDYZZ,1.0)* isnull(DDYZZ,1.0) * isnull(MDYZZ,1.0) * isnull(MPYZZ,1.0) * isnull(MXYZZ,1.0) * isnull(DXYZZ,1.0)*  isnull(SXYZZ,1.0))*(1+XLXSBJDMX_TZCPBJ/100)*(case when XLXSBJDMX_JGBBJ = 0 then 0 else 1 end)/{0},0)*{0}" + requiredCase, precisionUnit);
                    else
                        SqlJGBBJJE = string.Format("RoundFix((XLXSBJDMX_JGBBJ * isnull(JDYZZ,1.0) * isnull(KDYZZ,1.0) *isnull(DDYZZ,1.0) * isnull(MDYZZ,1.0) * isnull(MXYZZ,1.0) * isnull(MPYZZ,1.0) * isnull(DXYZZ,1.0) * isnull(SXYZZ,1.0) + isnull(JJYZZ,0))*(1+XLXSBJDMX_TZCPBJ/100)*(case when XLXSBJDMX_JGBBJ = 0 then 0 else 1 end)/{0},0)*{0}" + requiredCase, precisionUnit);
                    // The line amount equals the snapped unit price times quantity, plus the fixed
                    // adjustment amount, rounded to 2 decimals. It is reused as text in every
                    // ratio column below.
                    amountExpr = string.Format("RoundFix(" + SqlJGBBJJE + "*XLXSBJDMX_BJSL+XLXSBJDMX_TZBJJE,2)");
                    // The source reads XLXSBJDYZZ0, where each factor's value sits in its own
                    // column, by quote ID and line number. The target is matched on the same pair,
                    // so each line picks up its own factor values.
                    SQL.Clear();
                    SQL.Add(" merge into XLXSBJDMX tar ");
                    SQL.Add(" using (  ");
                    // The outer select turns each per-group column into a single value for each
                    // kind, such as JDYZZ. A kind with no group gets the neutral constant built
                    // above.
                    SQL.Add("select BJDID,XH," + jdExpr + " as JDYZZ," + kdExpr + " as KDYZZ," + ddExpr + " as DDYZZ," + mdExpr + " as MDYZZ," + mpExpr + " as MPYZZ," + mxExpr + " as MXYZZ," + dxExpr + " as DXYZZ," + jjExpr + " as JJYZZ," + sxExpr + " as SXYZZ ");
                    // When it is not empty, the text starts with a comma, so it follows the SXYZZ
                    // alias directly. When it is empty, nothing is added.
                    SQL.Add(requiredColumns);
                    SQL.Add(" from ");
                    SQL.Add("(");
                    // The key columns are renamed BJDID and XH. The outer select passes them
                    // through, and the ON clause compares them with XLXSBJDMX_BJDID and
                    // XLXSBJDMX_XH.
                    SQL.Add(" select XLXSBJDYZZ0_BJDID as BJDID,XLXSBJDYZZ0_XH as XH,");
                    SQL.Add(" (");
                    // The first factor opens the first group's parenthesis, which was written just
                    // above. Factors later in the same group are appended with "+", so a group's
                    // value is the sum of its factors, for example (5+3) as JDYZZ_g gives 8%.
                    var firstFactorExpr = string.Format("XLXSBJDYZZ0_YZZ{0}", factorData.Tables[0].Rows[0]["XLXSBJFLYZ_YZID"].ToString().Trim().Replace("BJ", ""));
                    if (!factorData.Tables[0].Rows[0]["XLXSTZYZ_TYZZYZID"].ToString().Trim().Equals(""))
                    {
                        // XLXSTZYZ_TYZZYZID lists comma-separated related factor IDs whose values
                        // are folded into this factor before the group sum. How each is folded
                        // depends on the related factor's own kind. A KD related factor of 100
                        // divides by 1 instead of by zero.
                        var relatedIds = factorData.Tables[0].Rows[0]["XLXSTZYZ_TYZZYZID"].ToString().Trim().Split(',');
                        // A factor F whose related IDs are A (JD) and B (KD) becomes
                        // F*(1+A/100.0)/(1-B/100.0). With F=10, A=20 and B=50 that is 10*1.2/0.5 =
                        // 24.
                        for (var index = 0; index < relatedIds.Length; ++index)
                        {
                            // Only the related factor's SettleMode is read. Any mode other than
                            // JD, KD or a tax-stripped JJ wraps the expression so far in
                            // parentheses and adds the related value unchanged. F=10 with an MD
                            // related factor of 5 therefore gives (10+5) = 15.
                            if (GetYZXXByYZID(relatedIds[index]).SettleMode == "JD")
                                firstFactorExpr += string.Format("*(1+XLXSBJDYZZ0_YZZ{0}/100.0)", relatedIds[index].Replace("BJ", ""));
                            else if (GetYZXXByYZID(relatedIds[index]).SettleMode == "KD")
                                firstFactorExpr += string.Format("/(case when (1-XLXSBJDYZZ0_YZZ{0}/100.0)=0 then 1 else (1-XLXSBJDYZZ0_YZZ{0}/100.0) end)", relatedIds[index].Replace("BJ", ""));
                            else if (GetYZXXByYZID(relatedIds[index]).SettleMode == "JJ" && !bjdhsbz && !noTaxRate)
                                firstFactorExpr += string.Format("+ XLXSBJDYZZ0_YZZ{0}/ (1+" + taxRate.ToString() + ")", relatedIds[index].Replace("BJ", ""));
                            else
                                firstFactorExpr = "(" + firstFactorExpr + string.Format("+XLXSBJDYZZ0_YZZ{0} )", relatedIds[index].Replace("BJ", ""));
                        }
                    }
                    // Writes the first factor's term right after the first group's opening
                    // parenthesis. Each later row then either continues this sum or closes it.
                    SQL.Add(firstFactorExpr);
                    // The group state is reset here because the first loop left it pointing at the
                    // last group.
                    groupId = factorData.Tables[0].Rows[0]["XLXSTZYZ_TJYZID"].ToString().Trim();
                    groupMethod = factorData.Tables[0].Rows[0]["XLXSTZYZ_JJFS"].ToString().Trim();
                    // This pass writes SQL as it goes. Groups A (factors 1 and 2, kind JD) and B
                    // (factor 3, kind MD) produce (YZZ1+YZZ2) as JDYZZ_A,(YZZ3) as MDYZZ_B, where
                    // YZZ stands for the full XLXSBJDYZZ0_YZZ column name.
                    for (var index = 1; index < factorData.Tables[0].Rows.Count; ++index)
                    {
                        // Same group as the previous row, so this factor joins the open sum.
                        if (groupId.Equals(factorData.Tables[0].Rows[index]["XLXSTZYZ_TJYZID"].ToString().Trim()))
                        {
                            // Related factors are folded in exactly as for the first row, so a
                            // factor's term is the same whether it opens a group or continues one.
                            var factorExpr = string.Format("XLXSBJDYZZ0_YZZ{0}", factorData.Tables[0].Rows[index]["XLXSBJFLYZ_YZID"].ToString().Trim().Replace("BJ", ""));
                            if (!factorData.Tables[0].Rows[index]["XLXSTZYZ_TYZZYZID"].ToString().Trim().Equals(""))
                            {
                                var relatedIds = factorData.Tables[0].Rows[index]["XLXSTZYZ_TYZZYZID"].ToString().Trim().Split(',');
                                for (var relatedIndex = 0; relatedIndex < relatedIds.Length; ++relatedIndex)
                                {
                                    if (GetYZXXByYZID(relatedIds[relatedIndex]).SettleMode == "JD")
                                        factorExpr += string.Format("*(1+XLXSBJDYZZ0_YZZ{0}/100.0)", relatedIds[relatedIndex].Replace("BJ", ""));
                                    else if (GetYZXXByYZID(relatedIds[relatedIndex]).SettleMode == "KD")
                                        factorExpr += string.Format("/(case when (1-XLXSBJDYZZ0_YZZ{0}/100.0)=0 then 1 else (1-XLXSBJDYZZ0_YZZ{0}/100.0) end)", relatedIds[relatedIndex].Replace("BJ", ""));
                                    else if (GetYZXXByYZID(relatedIds[relatedIndex]).SettleMode == "JJ" && !bjdhsbz && !noTaxRate)
                                        factorExpr += string.Format("+ XLXSBJDYZZ0_YZZ{0}/ (1+" + taxRate.ToString() + ")", relatedIds[relatedIndex].Replace("BJ", ""));
                                    else
                                        factorExpr = "(" + factorExpr + string.Format("+XLXSBJDYZZ0_YZZ{0} )", relatedIds[relatedIndex].Replace("BJ", ""));
                                }
                            }
                            // This leading '+' is what makes a group's value the sum of its
                            // factors. It is written only for rows that continue an open group.
                            SQL.Add("+" + factorExpr);
                        }
                        else
                        {
                            // A group change closes the open parenthesis under an alias named
                            // after the kind and group ID. These aliases must match the names used
                            // in the kind expressions. A kind not in this chain leaves the alias
                            // missing and breaks the SQL.
                            if (groupMethod.Equals("JD"))
                                SQL.Add(") as JDYZZ_" + groupId);
                            else if (groupMethod.Equals("KD"))
                                SQL.Add(") as KDYZZ_" + groupId);
                            else if (groupMethod.Equals("DD"))
                                SQL.Add(") as DDYZZ_" + groupId);
                            else if (groupMethod.Equals("MD"))
                                SQL.Add(") as MDYZZ_" + groupId);
                            else if (groupMethod.Equals("MP"))
                                SQL.Add(") as MPYZZ_" + groupId);
                            else if (groupMethod.Equals("JJ"))
                                SQL.Add(") as JJYZZ_" + groupId);
                            else if (groupMethod.Equals("MX"))
                                SQL.Add(") as MXYZZ_" + groupId);
                            else if (groupMethod.Equals("DX"))
                                SQL.Add(") as DXYZZ_" + groupId);
                            else if (groupMethod.Equals("SX"))
                                SQL.Add(") as SXYZZ_" + groupId);
                            // Taken from the row that starts the new group. These values choose
                            // the alias when that group is closed.
                            groupId = factorData.Tables[0].Rows[index]["XLXSTZYZ_TJYZID"].ToString().Trim();
                            groupMethod = factorData.Tables[0].Rows[index]["XLXSTZYZ_JJFS"].ToString().Trim();
                            // Opens the next group's sum. It is closed either at the next change
                            // or after the loop.
                            SQL.Add(",(");
                            // The new group's first factor follows '(' directly, without a '+'.
                            var factorExpr = string.Format("XLXSBJDYZZ0_YZZ{0}", factorData.Tables[0].Rows[index]["XLXSBJFLYZ_YZID"].ToString().Trim().Replace("BJ", ""));
                            if (!factorData.Tables[0].Rows[index]["XLXSTZYZ_TYZZYZID"].ToString().Trim().Equals(""))
                            {
                                var relatedIds = factorData.Tables[0].Rows[index]["XLXSTZYZ_TYZZYZID"].ToString().Trim().Split(',');
                                for (var relatedIndex = 0; relatedIndex < relatedIds.Length; ++relatedIndex)
                                {
                                    if (GetYZXXByYZID(relatedIds[relatedIndex]).SettleMode == "JD")
                                        factorExpr += string.Format("*(1+XLXSBJDYZZ0_YZZ{0}/100.0)", relatedIds[relatedIndex].Replace("BJ", ""));
                                    else if (GetYZXXByYZID(relatedIds[relatedIndex]).SettleMode == "KD")
                                        factorExpr += string.Format("/(case when (1-XLXSBJDYZZ0_YZZ{0}/100.0)=0 then 1 else (1-XLXSBJDYZZ0_YZZ{0}/100.0) end)", relatedIds[relatedIndex].Replace("BJ", ""));
                                    else if (GetYZXXByYZID(relatedIds[relatedIndex]).SettleMode == "JJ" && !bjdhsbz && !noTaxRate)
                                        factorExpr += string.Format("+ XLXSBJDYZZ0_YZZ{0}/ (1+" + taxRate.ToString() + ")", relatedIds[relatedIndex].Replace("BJ", ""));
                                    else
                                        factorExpr = "(" + factorExpr + string.Format("+XLXSBJDYZZ0_YZZ{0} )", relatedIds[relatedIndex].Replace("BJ", ""));
                                }
                            }
                            // With the ',(' written above, this produces ',(term'. The next group
                            // change, or the final close after the loop, adds ') as KIND_group'.
                            SQL.Add(factorExpr);
                        }
                    }
                    // Closes the last open group. Without it the parentheses of the generated SQL
                    // do not balance.
                    if (groupMethod.Equals("JD"))
                        SQL.Add(") as JDYZZ_" + groupId);
                    else if (groupMethod.Equals("KD"))
                        SQL.Add(") as KDYZZ_" + groupId);
                    else if (groupMethod.Equals("DD"))
                        SQL.Add(") as DDYZZ_" + groupId);
                    else if (groupMethod.Equals("MD"))
                        SQL.Add(") as MDYZZ_" + groupId);
                    else if (groupMethod.Equals("MP"))
                        SQL.Add(") as MPYZZ_" + groupId);
                    else if (groupMethod.Equals("JJ"))
                        SQL.Add(") as JJYZZ_" + groupId);
                    else if (groupMethod.Equals("MX"))
                        SQL.Add(") as MXYZZ_" + groupId);
                    else if (groupMethod.Equals("DX"))
                        SQL.Add(") as DXYZZ_" + groupId);
                    else if (groupMethod.Equals("SX"))
                        SQL.Add(") as SXYZZ_" + groupId);
                    // Placed after the last group's alias. Its leading comma separates it from
                    // that alias.
                    SQL.Add(requiredColumns);
                    SQL.Add("   from XLXSBJDYZZ0");
                    // pBJDID is bound once, after the whole statement is built. That single value
                    // serves this filter, the ON clause and every YLZD subquery.
                    SQL.Add("   where XLXSBJDYZZ0_BJDID=:pBJDID ");
                    // The same line filter is applied to the factor source and to the target
                    // match. When bYLZD is set it replaces all other line-number filters.
                    if (bYLZD)
                    {
                        // Keeps only lines listed in an XLXSBJYLZDMX row whose XLXSBJYLZD header
                        // belongs to this quote. Under the left join, a header with no detail rows
                        // has a null XLXSBJYLZDMX_BJDXH, which equals no line number, so it
                        // selects nothing.
                        SQL.Add(" and exists( select 1 from XLXSBJYLZD  \r\n                                                left join XLXSBJYLZDMX on XLXSBJYLZD_SQDH=XLXSBJYLZDMX_SQDH\r\n                                                where XLXSBJYLZD_BJDID=:pBJDID and XLXSBJYLZDMX_BJDXH=XLXSBJDYZZ0_XH ) ");
                    }
                    else
                    {
                        // A minimum of 0 means no lower bound on the line number.
                        if (minBJDXH != 0)
                        {
                            // The value is bound by name. The ON clause later binds the same name
                            // to the same value.
                            SQL.Add("and  XLXSBJDYZZ0_XH >= :minBJDXH");
                            SQL.ParamByName("minBJDXH").Value = minBJDXH;
                        }
                        // A positive view ID takes precedence over the explicit line list. The
                        // list is used only when no view ID is given.
                        if (VBJDID > 0)
                        {
                            // Only lines in the V_BJDXH set with this ID and this quote are
                            // priced. A view ID of 0 or below falls through to the line list.
                            SQL.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = XLXSBJDYZZ0_BJDID and V_BJDXH_BJDXH = XLXSBJDYZZ0_XH) ");
                            SQL.ParamByName("pID").Value = VBJDID;
                        }
                        else
                        {
                            if (!sXHList.Trim().Equals(""))
                            {
                                // A list of only spaces counts as empty and leaves every line in
                                // scope. Otherwise the untrimmed text goes to GetWhereEqual.
                                SQL.Add(" and " + GetWhereEqual("XLXSBJDYZZ0_XH", sXHList));
                            }
                        }
                    }
                    SQL.Add("   ) a");
                    // sor is the merge source. Its BJDID, XH, kind and required columns are
                    // referenced unqualified in the ON and SET clauses.
                    SQL.Add(" )  sor ");
                    SQL.Add(" on( ");
                    // This merge updates only lines not flagged in XLXSBJDMX_BJSDBZ. Flagged lines
                    // are handled by the second merge.
                    SQL.Add("  XLXSBJDMX_BJDID=:pBJDID and XLXSBJDMX_XH=XH ");
                    // Lines without a matching factor row never join, so this merge leaves them
                    // unchanged.
                    SQL.Add("   and XLXSBJDMX_BJSDBZ<>'Y'");
                    // These target filters repeat the source's line filters on XLXSBJDMX columns
                    // and add the per-line conditions after them. A line must pass both sides to
                    // be matched. A line whose XLXSBJDMX_BJSDBZ is null fails both this merge's <>
                    // 'Y' test and the later = 'Y' tests.
                    if (bYLZD)
                    {
                        SQL.Add(" and exists( select 1 from XLXSBJYLZD  \r\n                                                left join XLXSBJYLZDMX on XLXSBJYLZD_SQDH=XLXSBJYLZDMX_SQDH\r\n                                                where XLXSBJYLZD_BJDID=:pBJDID and XLXSBJYLZDMX_BJDXH=XLXSBJDMX_XH ) ");
                    }
                    else
                    {
                        if (minBJDXH != 0)
                        {
                            SQL.Add("and  XLXSBJDMX_XH >= :minBJDXH");
                            SQL.ParamByName("minBJDXH").Value = minBJDXH;
                        }
                        if (VBJDID > 0)
                        {
                            SQL.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = XLXSBJDMX_BJDID and V_BJDXH_BJDXH = XLXSBJDMX_XH) ");
                            SQL.ParamByName("pID").Value = VBJDID;
                        }
                        else
                        {
                            if (!sXHList.Trim().Equals(""))
                            {
                                SQL.Add(" and " + GetWhereEqual("XLXSBJDMX_XH", sXHList));
                            }
                        }
                    }
                    // bYBJ limits the update to lines that have a base price. bWG and bFWG select
                    // lines by the WGCPBZ flag, and setting both matches nothing.
                    if (bYBJ) SQL.Add(" and XLXSBJDMX_JGBBJ<>0.0");
                    // With bWG only lines whose WGCPBZ is 'Y' are matched.
                    if (bWG) SQL.Add(" and XLXSBJDMX_WGCPBZ='Y'");
                    if (bFWG) SQL.Add(" and XLXSBJDMX_WGCPBZ<>'Y'");
                    // The line's model ID is upper-cased before matching XLXHB_XLXHID, so a
                    // mixed-case XLXSBJDMX_XLXHID still finds its XLXHB row. The line must also
                    // have an XLXHB_DTCLID in sTLcpList.
                    if (!sTLcpList.Equals(""))
                        SQL.Add(" and exists(select 1 from XLXHB where XLXHB_XLXHID=UPPER(XLXSBJDMX_XLXHID) and " + CMISproDataBase.GetWhereEqual("XLXHB_DTCLID", sTLcpList) + ") ");
                    // DateTime.MinValue means no filter on the maintenance time.
                    if (tWHSJCondition != DateTime.MinValue)
                    {
                        // The comparison is exact, so only lines whose maintenance time equals
                        // this value to the stored precision are updated.
                        SQL.Add(" and XLXSBJDMX_WHSJ=:pWHSJ");
                        SQL.ParamByName("pWHSJ").Value = tWHSJCondition;
                    }
                    // Closes the ON clause that was opened with 'on('.
                    SQL.Add(" ) ");
                    // Column order matters only for the text replacement below, which affects only
                    // what has already been added.
                    SQL.Add(" when matched then update set ");
                    if (addFirst)
                    {
                        // Stores the price before manual adjustment, rounded to the larger of the
                        // default and the requested decimals. With "4" and 2 this is 4 decimals.
                        SQL.Add("XLXSBJDMX_TZQCPBJ=RoundFix((XLXSBJDMX_JGBBJ + isnull(JJYZZ,0))* isnull(JDYZZ,1.0) * isnull(KDYZZ,1.0) * isnull(DDYZZ,1.0) * isnull(MDYZZ,1.0) * isnull(MPYZZ,1.0) * isnull(MXYZZ,1.0) * isnull(DXYZZ,1.0) * isnull(SXYZZ,1.0)*(case when XLXSBJDMX_JGBBJ = 0 then 0 else 1 end)," + (CMISproConvert.StrToInt(sCPBJMRXSWS) > tmpXSWS ? CMISproConvert.StrToInt(sCPBJMRXSWS) : tmpXSWS) + ")" + requiredCase + ",");
                        // TZQBJJE includes the manual percentage and the snap but not TZBJJE. It
                        // therefore equals RoundFix(new CPBJ × quantity, 2), the same formula the
                        // locked-line merge writes directly. A unit price of 115.50 and quantity 2
                        // give 231.00 here, and 231.00 + TZBJJE in BJJE.
                        SQL.Add(string.Format("XLXSBJDMX_TZQBJJE=RoundFix(RoundFix(((XLXSBJDMX_JGBBJ + isnull(JJYZZ,0))* isnull(JDYZZ,1.0) * isnull(KDYZZ,1.0) * isnull(DDYZZ,1.0) * isnull(MDYZZ,1.0) * isnull(MPYZZ,1.0)* isnull(MXYZZ,1.0) * isnull(DXYZZ,1.0) * isnull(SXYZZ,1.0) )*(1+XLXSBJDMX_TZCPBJ/100)*(case when XLXSBJDMX_JGBBJ = 0 then 0 else 1 end)/{0},0)*{0}*XLXSBJDMX_BJSL,2)" + requiredCase + ",", precisionUnit));
                    }
                    else
                    {
                        // By operator precedence, only the JJ term is multiplied by the zero-base
                        // check. Base 100, JJ 10 and JD 1.1 give 110 + 10 = 120. A base of 0 gives
                        // 0 + 10*0 = 0.
                        SQL.Add("XLXSBJDMX_TZQCPBJ=RoundFix(XLXSBJDMX_JGBBJ * isnull(JDYZZ,1.0) * isnull(KDYZZ,1.0) * isnull(DDYZZ,1.0) * isnull(MDYZZ,1.0) * isnull(MPYZZ,1.0) * isnull(MXYZZ,1.0) * isnull(DXYZZ,1.0)  * isnull(SXYZZ,1.0) + isnull(JJYZZ,0)*(case when XLXSBJDMX_JGBBJ = 0 then 0 else 1 end)," + (CMISproConvert.StrToInt(sCPBJMRXSWS) > tmpXSWS ? CMISproConvert.StrToInt(sCPBJMRXSWS) : tmpXSWS) + ")" + requiredCase + ",");
                        SQL.Add(string.Format("XLXSBJDMX_TZQBJJE=RoundFix(RoundFix((XLXSBJDMX_JGBBJ * isnull(JDYZZ,1.0) * isnull(KDYZZ,1.0) * isnull(DDYZZ,1.0) * isnull(MDYZZ,1.0) * isnull(MPYZZ,1.0)* isnull(MXYZZ,1.0) * isnull(DXYZZ,1.0) * isnull(SXYZZ,1.0) + isnull(JJYZZ,0))*(1+XLXSBJDMX_TZCPBJ/100)*(case when XLXSBJDMX_JGBBJ = 0 then 0 else 1 end)/{0},0)*{0}*XLXSBJDMX_BJSL,2)" + requiredCase + ",", precisionUnit));
                    }
                    // This is the final unit price: factors, then the manual percentage, then the
                    // precision snap.
                    SQL.Add("XLXSBJDMX_CPBJ=" + SqlJGBBJJE + ",");
                    // Resets two per-line adjustment columns to zero on each recalculation.
                    SQL.Add(" XLXSBJDMX_BJXJKD = 0, XLXSBJDMX_BJXJJJ = 0, ");
                    // SET expressions read the row's old values, so the new price cannot be
                    // referenced by name in the amount. The price formula is repeated inline
                    // instead.
                    SQL.Add("XLXSBJDMX_BJJE=" + amountExpr + ",");
                    // When the category shows historical quotes, a non-zero historical base price
                    // replaces the base price. This is a plain text replace, so it applies only to
                    // clauses added so far. The ratio clauses added below keep reading
                    // XLXSBJDMX_JGBBJ itself.
                    if (bjflxx.ShowHistoryQuote == "Y")
                        SQL.Text = SQL.Text.Replace("XLXSBJDMX_JGBBJ", " case when XLXSBJDMX_LSJGBBJ=0 then XLXSBJDMX_JGBBJ else XLXSBJDMX_LSJGBBJ end ");
                    // sJCLLX chooses the ratio between the amount and base × quantity. With an
                    // amount of 120 and a base of 100: type 1 gives (120-100)/120 = 16.67, type 4
                    // gives (120-100)/100 = 20, and type 3 gives 100/120 = 83.33. For type 2 with
                    // an amount of 80: (100-80)/100 = 20. A zero divisor yields 0.
                    if (sJCLLX.Equals("1"))
                    {
                        SQL.Add("XLXSBJDMX_JGBBJJCL =case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(" + amountExpr + "-XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                        SQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix(" + amountExpr + "-RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)," + tmpXSWS + "), ");
                    }
                    else if (sJCLLX.Equals("2"))
                    {
                        SQL.Add("XLXSBJDMX_JGBBJJCL =case when RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL-" + amountExpr + ")/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                        // Type 2 reverses the difference as well: a base amount of 100 and an
                        // amount of 80 give JGBBJJCE = 20, rounded to tmpXSWS decimals.
                        SQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix(RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)-" + amountExpr + "," + tmpXSWS + "), ");
                    }
                    else if (sJCLLX.Equals("3"))
                    {
                        SQL.Add("XLXSBJDMX_JGBBJJCL =case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                        // Type 3 has no difference amount, so the difference column is zeroed.
                        SQL.Add("XLXSBJDMX_JGBBJJCE =0, ");
                    }
                    else if (sJCLLX.Equals("4"))
                    {
                        // Type 4 tests the base amount after rounding to 2 decimals but divides by
                        // the unrounded value, so a base amount below 0.005 counts as zero and
                        // gives a ratio of 0.
                        SQL.Add("XLXSBJDMX_JGBBJJCL =case when RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)=0.0 then 0.0 else RoundFix(100*(" + amountExpr + " - XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                        SQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix(" + amountExpr + " - RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)," + tmpXSWS + "), ");
                    }
                    else
                    {
                        // Any other type code, including an empty one, zeroes both columns.
                        SQL.Add("XLXSBJDMX_JGBBJJCL=0,");
                        SQL.Add("XLXSBJDMX_JGBBJJCE=0,");
                    }
                    // Same four ratio shapes, but measured against cost × quantity. Type 1 uses
                    // XLXSBJDMX_CLCB, and types 2 to 4 use XLXSBJDMX_BJDHQCLCB.
                    if (sLJJCLLX.Equals("1"))
                        SQL.Add("XLXSBJDMX_CLCBJCL =case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(" + amountExpr + "-XLXSBJDMX_CLCB*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                    else if (sLJJCLLX.Equals("2"))
                        SQL.Add("XLXSBJDMX_CLCBJCL =case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(" + amountExpr + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                    else if (sLJJCLLX.Equals("3"))
                        SQL.Add("XLXSBJDMX_CLCBJCL =case when XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + amountExpr + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL),2) end,");
                    else if (sLJJCLLX.Equals("4"))
                        SQL.Add("XLXSBJDMX_CLCBJCL =case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                    else
                        SQL.Add("XLXSBJDMX_CLCBJCL=0,");
                    // Recomputed from XLXSBJDMX_JSJG, independent of the factors.
                    SQL.Add("XLXSBJDMX_JSJJE=RoundFix(XLXSBJDMX_JSJG*XLXSBJDMX_BJSL,2),");
                    // This ratio is measured against XLXSBJDMX_JSJG × quantity. With an amount of
                    // 120 and 90 from that product, type 1 gives (120-90)/120 = 25, type 2 gives
                    // (120-90)/90 = 33.33, and type 3 gives 90/120 = 75.
                    if (calcMaterialType.Equals("1"))
                        SQL.Add("XLXSBJDMX_JSJJCL =case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(" + amountExpr + "-XLXSBJDMX_JSJG*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                    else if (calcMaterialType.Equals("2"))
                        SQL.Add("XLXSBJDMX_JSJJCL =case when XLXSBJDMX_JSJG*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + amountExpr + "-XLXSBJDMX_JSJG*XLXSBJDMX_BJSL)/(XLXSBJDMX_JSJG*XLXSBJDMX_BJSL),2) end,");
                    else if (calcMaterialType.Equals("3"))
                        SQL.Add("XLXSBJDMX_JSJJCL =case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JSJG*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                    else
                        SQL.Add("XLXSBJDMX_JSJJCL=0,");
                    // Measures the base price against XLXSBJDMX_BJDHQCLCB. Base 100 and a cost of
                    // 80 give (100-80)/100 = 20 for any non-zero quantity, since the quantity
                    // cancels out.
                    if (accessoryMaterialType.Equals("1"))
                    {
                        // A zero base amount (quantity or base price 0) yields 0 instead of a
                        // division by zero.
                        SQL.Add("XLXSBJDMX_JGBBJLJJCL =case XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ when 0 then 0 else RoundFix((XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ - XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/ (XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) * 100,2) end,");
                    }
                    else
                    {
                        SQL.Add("XLXSBJDMX_JGBBJLJJCL=0,");
                    }
                    // Marks the lines as priced by this method. The locked-line statements do not
                    // set this marker.
                    SQL.Add("XLXSBJDMX_BJTJCZ='TJYZJS',");
                    // The last assignment carries no trailing comma. Every clause before it ends
                    // with one.
                    SQL.Add("XLXSBJDMX_CLCBJCLSDBZ='N'");
                    // pBJDID is the only parameter bound unconditionally. minBJDXH, pID and pWHSJ
                    // were bound where their conditions were added.
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    // Unlocked lines are now complete. The statements below touch only rows with
                    // XLXSBJDMX_BJSDBZ 'Y', so they never overlap with the rows this merge wrote.
                    dberp.ExecSQL(SQL);
                    // From here on, amounts are built from the stored XLXSBJDMX_CPBJ, which locked
                    // lines keep. Quantity 3 at 12.50 plus an adjustment of 1 gives 38.50.
                    amountExpr = "RoundFix(XLXSBJDMX_CPBJ*XLXSBJDMX_BJSL,2)+XLXSBJDMX_TZBJJE";
                    // Every parameter the new text uses is bound again next to its filter, so
                    // nothing depends on values left over from the first merge.
                    SQL.Clear();
                    SQL.Add(" merge into XLXSBJDMX tar ");
                    SQL.Add(" using (  ");
                    SQL.Add("select BJDID,XH," + jdExpr + " as JDYZZ," + kdExpr + " as KDYZZ," + ddExpr + " as DDYZZ," + mdExpr + " as MDYZZ," + mpExpr + " as MPYZZ," + mxExpr + " as MXYZZ," + dxExpr + " as DXYZZ," + jjExpr + " as JJYZZ," + sxExpr + " as SXYZZ ");
                    SQL.Add(requiredColumns);
                    SQL.Add(" from ");
                    SQL.Add("(");
                    SQL.Add(" select XLXSBJDYZZ0_BJDID as BJDID,XLXSBJDYZZ0_XH as XH,");
                    SQL.Add(" (");
                    // Builds the same per-group sums as the first merge, related JJ factors
                    // divided by (1 + tax rate) as there.
                    var lockedFirstFactorExpr = string.Format("XLXSBJDYZZ0_YZZ{0}", factorData.Tables[0].Rows[0]["XLXSBJFLYZ_YZID"].ToString().Trim().Replace("BJ", ""));
                    if (!factorData.Tables[0].Rows[0]["XLXSTZYZ_TYZZYZID"].ToString().Trim().Equals(""))
                    {
                        var relatedIds = factorData.Tables[0].Rows[0]["XLXSTZYZ_TYZZYZID"].ToString().Trim().Split(',');
                        for (var index = 0; index < relatedIds.Length; ++index)
                        {
                            if (GetYZXXByYZID(relatedIds[index]).SettleMode == "JD")
                                lockedFirstFactorExpr += string.Format("*(1+XLXSBJDYZZ0_YZZ{0}/100.0)", relatedIds[index].Replace("BJ", ""));
                            else if (GetYZXXByYZID(relatedIds[index]).SettleMode == "KD")
                                lockedFirstFactorExpr += string.Format("/(case when (1-XLXSBJDYZZ0_YZZ{0}/100.0)=0 then 1 else (1-XLXSBJDYZZ0_YZZ{0}/100.0) end)", relatedIds[index].Replace("BJ", ""));
                            else if (GetYZXXByYZID(relatedIds[index]).SettleMode == "JJ" && !bjdhsbz && !noTaxRate)
                                lockedFirstFactorExpr += string.Format("+ XLXSBJDYZZ0_YZZ{0}/ (1+" + taxRate.ToString() + ")", relatedIds[index].Replace("BJ", ""));
                            else
                                lockedFirstFactorExpr = "(" + lockedFirstFactorExpr + string.Format("+XLXSBJDYZZ0_YZZ{0} )", relatedIds[index].Replace("BJ", ""));
                        }
                    }
                    // The factor source and its filters mirror the first merge, so the locked
                    // lines see the same factor values.
                    SQL.Add(lockedFirstFactorExpr);
                    // Group tracking restarts from row 0 for this pass over the factor rows.
                    groupId = factorData.Tables[0].Rows[0]["XLXSTZYZ_TJYZID"].ToString().Trim();
                    groupMethod = factorData.Tables[0].Rows[0]["XLXSTZYZ_JJFS"].ToString().Trim();
                    // As in the first merge, each row either extends the open group or closes it
                    // and opens the next. Both merges therefore emit the same KIND_group aliases
                    // that the shared kind expressions refer to.
                    for (var index = 1; index < factorData.Tables[0].Rows.Count; ++index)
                    {
                        if (groupId.Equals(factorData.Tables[0].Rows[index]["XLXSTZYZ_TJYZID"].ToString().Trim()))
                        {
                            var factorExpr = string.Format("XLXSBJDYZZ0_YZZ{0}", factorData.Tables[0].Rows[index]["XLXSBJFLYZ_YZID"].ToString().Trim().Replace("BJ", ""));
                            if (!factorData.Tables[0].Rows[index]["XLXSTZYZ_TYZZYZID"].ToString().Trim().Equals(""))
                            {
                                var relatedIds = factorData.Tables[0].Rows[index]["XLXSTZYZ_TYZZYZID"].ToString().Trim().Split(',');
                                for (var relatedIndex = 0; relatedIndex < relatedIds.Length; ++relatedIndex)
                                {
                                    if (GetYZXXByYZID(relatedIds[relatedIndex]).SettleMode == "JD")
                                        factorExpr += string.Format("*(1+XLXSBJDYZZ0_YZZ{0}/100.0)", relatedIds[relatedIndex].Replace("BJ", ""));
                                    else if (GetYZXXByYZID(relatedIds[relatedIndex]).SettleMode == "KD")
                                        factorExpr += string.Format("/(case when (1-XLXSBJDYZZ0_YZZ{0}/100.0)=0 then 1 else (1-XLXSBJDYZZ0_YZZ{0}/100.0) end)", relatedIds[relatedIndex].Replace("BJ", ""));
                                    else if (GetYZXXByYZID(relatedIds[relatedIndex]).SettleMode == "JJ" && !bjdhsbz && !noTaxRate)
                                        factorExpr += string.Format("+ XLXSBJDYZZ0_YZZ{0}/ (1+" + taxRate.ToString() + ")", relatedIds[relatedIndex].Replace("BJ", ""));
                                    else
                                        factorExpr = "(" + factorExpr + string.Format("+XLXSBJDYZZ0_YZZ{0} )", relatedIds[relatedIndex].Replace("BJ", ""));
                                }
                            }
                            // A continuation term of the open group's sum.
                            SQL.Add("+" + factorExpr);
                        }
                        else
                        {
                            // Closes the previous group under the alias its kind expression
                            // expects.
                            if (groupMethod.Equals("JD"))
                                SQL.Add(") as JDYZZ_" + groupId);
                            else if (groupMethod.Equals("KD"))
                                SQL.Add(") as KDYZZ_" + groupId);
                            else if (groupMethod.Equals("DD"))
                                SQL.Add(") as DDYZZ_" + groupId);
                            else if (groupMethod.Equals("MD"))
                                SQL.Add(") as MDYZZ_" + groupId);
                            else if (groupMethod.Equals("MP"))
                                SQL.Add(") as MPYZZ_" + groupId);
                            else if (groupMethod.Equals("JJ"))
                                SQL.Add(") as JJYZZ_" + groupId);
                            else if (groupMethod.Equals("MX"))
                                SQL.Add(") as MXYZZ_" + groupId);
                            else if (groupMethod.Equals("DX"))
                                SQL.Add(") as DXYZZ_" + groupId);
                            else if (groupMethod.Equals("SX"))
                                SQL.Add(") as SXYZZ_" + groupId);
                            groupId = factorData.Tables[0].Rows[index]["XLXSTZYZ_TJYZID"].ToString().Trim();
                            groupMethod = factorData.Tables[0].Rows[index]["XLXSTZYZ_JJFS"].ToString().Trim();
                            SQL.Add(",(");
                            var factorExpr = string.Format("XLXSBJDYZZ0_YZZ{0}", factorData.Tables[0].Rows[index]["XLXSBJFLYZ_YZID"].ToString().Trim().Replace("BJ", ""));
                            if (!factorData.Tables[0].Rows[index]["XLXSTZYZ_TYZZYZID"].ToString().Trim().Equals(""))
                            {
                                var relatedIds = factorData.Tables[0].Rows[index]["XLXSTZYZ_TYZZYZID"].ToString().Trim().Split(',');
                                for (var relatedIndex = 0; relatedIndex < relatedIds.Length; ++relatedIndex)
                                {
                                    if (GetYZXXByYZID(relatedIds[relatedIndex]).SettleMode == "JD")
                                        factorExpr += string.Format("*(1+XLXSBJDYZZ0_YZZ{0}/100.0)", relatedIds[relatedIndex].Replace("BJ", ""));
                                    else if (GetYZXXByYZID(relatedIds[relatedIndex]).SettleMode == "KD")
                                        factorExpr += string.Format("/(case when (1-XLXSBJDYZZ0_YZZ{0}/100.0)=0 then 1 else (1-XLXSBJDYZZ0_YZZ{0}/100.0) end)", relatedIds[relatedIndex].Replace("BJ", ""));
                                    else if (GetYZXXByYZID(relatedIds[relatedIndex]).SettleMode == "JJ" && !bjdhsbz && !noTaxRate)
                                        factorExpr += string.Format("+ XLXSBJDYZZ0_YZZ{0}/ (1+" + taxRate.ToString() + ")", relatedIds[relatedIndex].Replace("BJ", ""));
                                    else
                                        factorExpr = "(" + factorExpr + string.Format("+XLXSBJDYZZ0_YZZ{0} )", relatedIds[relatedIndex].Replace("BJ", ""));
                                }
                            }
                            SQL.Add(factorExpr);
                        }
                    }
                    // Closes the last group. The alias text must match the kind expressions, which
                    // both merges share.
                    if (groupMethod.Equals("JD"))
                        SQL.Add(") as JDYZZ_" + groupId);
                    else if (groupMethod.Equals("KD"))
                        SQL.Add(") as KDYZZ_" + groupId);
                    else if (groupMethod.Equals("DD"))
                        SQL.Add(") as DDYZZ_" + groupId);
                    else if (groupMethod.Equals("MD"))
                        SQL.Add(") as MDYZZ_" + groupId);
                    else if (groupMethod.Equals("MP"))
                        SQL.Add(") as MPYZZ_" + groupId);
                    else if (groupMethod.Equals("JJ"))
                        SQL.Add(") as JJYZZ_" + groupId);
                    else if (groupMethod.Equals("MX"))
                        SQL.Add(") as MXYZZ_" + groupId);
                    else if (groupMethod.Equals("DX"))
                        SQL.Add(") as DXYZZ_" + groupId);
                    else if (groupMethod.Equals("SX"))
                        SQL.Add(") as SXYZZ_" + groupId);
                    SQL.Add(requiredColumns);
                    SQL.Add(" from XLXSBJDYZZ0");
                    // Only factor rows of this quote feed the locked-line merge.
                    SQL.Add(" where XLXSBJDYZZ0_BJDID=:pBJDID ");
                    if (bYLZD)
                    {
                        SQL.Add(" and exists( select 1 from XLXSBJYLZD  \r\n                                                left join XLXSBJYLZDMX on XLXSBJYLZD_SQDH=XLXSBJYLZDMX_SQDH\r\n                                                where XLXSBJYLZD_BJDID=:pBJDID and XLXSBJYLZDMX_BJDXH=XLXSBJDYZZ0_XH ) ");
                    }
                    else
                    {
                        if (minBJDXH != 0)
                        {
                            SQL.Add("and  XLXSBJDYZZ0_XH >= :minBJDXH");
                            SQL.ParamByName("minBJDXH").Value = minBJDXH;
                        }
                        if (VBJDID > 0)
                        {
                            SQL.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = XLXSBJDYZZ0_BJDID and V_BJDXH_BJDXH = XLXSBJDYZZ0_XH) ");
                            SQL.ParamByName("pID").Value = VBJDID;
                        }
                        else
                        {
                            if (!sXHList.Trim().Equals(""))
                            {
                                SQL.Add(" and " + GetWhereEqual("XLXSBJDYZZ0_XH", sXHList));
                            }
                        }
                    }
                    SQL.Add(" ) a");
                    SQL.Add(") sor ");
                    SQL.Add(" on( ");
                    SQL.Add("  XLXSBJDMX_BJDID=:pBJDID and XLXSBJDMX_XH=XH ");
                    // Locked lines only, and only those with a length unit: the fixed list plus
                    // the keys from the length-unit table.
                    SQL.Add("   and XLXSBJDMX_BJSDBZ='Y'");
                    SQL.Add("  and (XLXSBJDMX_JLDW in ('Km','M','千米','米') ");
                    // Each key of the length-unit table adds an OR branch inside the parentheses
                    // opened by the fixed list. The units Km, M, 千米 and 米 match whatever the table
                    // holds.
                    foreach (var key in lenJldwTd.Keys)
                    {
                        var unit = key;
                        // Unit keys are embedded as literals with single quotes doubled.
                        SQL.Add(string.Format(" or XLXSBJDMX_JLDW='{0}'", unit.Replace("'", "''")));
                    }
                    // Closes the unit group before the other filters are ANDed on. Without it, the
                    // ORs would bind more loosely than the ANDs that follow.
                    SQL.Add("  ) ");
                    if (bYLZD)
                    {
                        SQL.Add(" and exists( select 1 from XLXSBJYLZD  \r\n                                                left join XLXSBJYLZDMX on XLXSBJYLZD_SQDH=XLXSBJYLZDMX_SQDH\r\n                                                where XLXSBJYLZD_BJDID=:pBJDID and XLXSBJYLZDMX_BJDXH=XLXSBJDMX_XH ) ");
                    }
                    else
                    {
                        if (minBJDXH != 0)
                        {
                            SQL.Add("and  XLXSBJDMX_XH >= :minBJDXH");
                            SQL.ParamByName("minBJDXH").Value = minBJDXH;
                        }
                        if (VBJDID > 0)
                        {
                            SQL.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = XLXSBJDMX_BJDID and V_BJDXH_BJDXH = XLXSBJDMX_XH) ");
                            SQL.ParamByName("pID").Value = VBJDID;
                        }
                        else
                        {
                            if (!sXHList.Trim().Equals(""))
                            {
                                SQL.Add(" and " + GetWhereEqual("XLXSBJDMX_XH", sXHList));
                            }
                        }
                    }
                    if (bYBJ) SQL.Add(" and XLXSBJDMX_JGBBJ<>0.0");
                    if (bWG) SQL.Add(" and XLXSBJDMX_WGCPBZ='Y'");
                    if (bFWG) SQL.Add(" and XLXSBJDMX_WGCPBZ<>'Y'");
                    if (!sTLcpList.Equals(""))
                        SQL.Add(" and exists(select 1 from XLXHB where XLXHB_XLXHID=UPPER(XLXSBJDMX_XLXHID) and " + CMISproDataBase.GetWhereEqual("XLXHB_DTCLID", sTLcpList) + ") ");
                    if (tWHSJCondition != DateTime.MinValue)
                    {
                        SQL.Add(" and XLXSBJDMX_WHSJ=:pWHSJ");
                        SQL.ParamByName("pWHSJ").Value = tWHSJCondition;
                    }
                    SQL.Add(" ) ");
                    SQL.Add(" when matched then update set ");
                    if (addFirst)
                    {
                        // For locked lines only the unadjusted price is recomputed. XLXSBJDMX_CPBJ
                        // itself is not written, so the price set for the line survives.
                        SQL.Add("XLXSBJDMX_TZQCPBJ=RoundFix((XLXSBJDMX_JGBBJ + isnull(JJYZZ,0)) * isnull(JDYZZ,1.0) * isnull(KDYZZ,1.0)* isnull(DDYZZ,1.0) * isnull(MDYZZ,1.0) * isnull(MPYZZ,1.0) * isnull(MXYZZ,1.0) * isnull(DXYZZ,1.0) * isnull(SXYZZ,1.0)*(case when XLXSBJDMX_JGBBJ = 0 then 0 else 1 end) ," + (CMISproConvert.StrToInt(sCPBJMRXSWS) > tmpXSWS ? CMISproConvert.StrToInt(sCPBJMRXSWS) : tmpXSWS) + ")" + requiredCase + ",");
                    }
                    else
                    {
                        SQL.Add("XLXSBJDMX_TZQCPBJ=RoundFix(XLXSBJDMX_JGBBJ * isnull(JDYZZ,1.0) * isnull(KDYZZ,1.0) * isnull(DDYZZ,1.0) * isnull(MDYZZ,1.0)  * isnull(MPYZZ,1.0) * isnull(MXYZZ,1.0) * isnull(DXYZZ,1.0) * isnull(SXYZZ,1.0)+ isnull(JJYZZ,0)*(case when XLXSBJDMX_JGBBJ = 0 then 0 else 1 end)," + (CMISproConvert.StrToInt(sCPBJMRXSWS) > tmpXSWS ? CMISproConvert.StrToInt(sCPBJMRXSWS) : tmpXSWS) + ")" + requiredCase + ",");
                    }
                    // Uses the stored price rather than the factor result.
                    SQL.Add("XLXSBJDMX_TZQBJJE=RoundFix(XLXSBJDMX_CPBJ*XLXSBJDMX_BJSL,2),");
                    // The amount is the one defined after the first merge. Every ratio clause
                    // below embeds the same text, so for locked lines the ratios are based on the
                    // stored price.
                    SQL.Add("XLXSBJDMX_BJJE=" + amountExpr + ",");
                    // This replace runs after TZQCPBJ, TZQBJJE and BJJE have been added. Only
                    // TZQCPBJ contains XLXSBJDMX_JGBBJ at this point, so only its base is swapped.
                    if (bjflxx.ShowHistoryQuote == "Y")
                        SQL.Text = SQL.Text.Replace("XLXSBJDMX_JGBBJ", " case when XLXSBJDMX_LSJGBBJ=0 then XLXSBJDMX_JGBBJ else XLXSBJDMX_LSJGBBJ end ");
                    // The ratio shapes are those of the first merge, applied to an amount built
                    // from the stored price. A locked price of 12.50, quantity 4, TZBJJE 0 and
                    // base 10 give an amount of 50 and a type 1 ratio of (50-40)/50 = 20.
                    if (sJCLLX.Equals("1"))
                    {
                        SQL.Add("XLXSBJDMX_JGBBJJCL =case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(" + amountExpr + "-XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                        SQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix(" + amountExpr + "-RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)," + tmpXSWS + "), ");
                    }
                    else if (sJCLLX.Equals("2"))
                    {
                        SQL.Add("XLXSBJDMX_JGBBJJCL =case when RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL-" + amountExpr + ")/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                        SQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix(RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)-" + amountExpr + "," + tmpXSWS + "), ");
                    }
                    else if (sJCLLX.Equals("3"))
                    {
                        SQL.Add("XLXSBJDMX_JGBBJJCL =case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                        SQL.Add("XLXSBJDMX_JGBBJJCE =0, ");
                    }
                    else if (sJCLLX.Equals("4"))
                    {
                        SQL.Add("XLXSBJDMX_JGBBJJCL =case when RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)=0.0 then 0.0 else RoundFix(100*(" + amountExpr + " - XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                        SQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix(" + amountExpr + " - RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)," + tmpXSWS + "), ");
                    }
                    else
                    {
                        SQL.Add("XLXSBJDMX_JGBBJJCL=0,");
                        SQL.Add("XLXSBJDMX_JGBBJJCE=0,");
                    }
                    if (sLJJCLLX.Equals("1"))
                        SQL.Add("XLXSBJDMX_CLCBJCL =case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(" + amountExpr + "-XLXSBJDMX_CLCB*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                    else if (sLJJCLLX.Equals("2"))
                        SQL.Add("XLXSBJDMX_CLCBJCL =case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(" + amountExpr + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                    else if (sLJJCLLX.Equals("3"))
                        SQL.Add("XLXSBJDMX_CLCBJCL =case when XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + amountExpr + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL),2) end,");
                    else if (sLJJCLLX.Equals("4"))
                        SQL.Add("XLXSBJDMX_CLCBJCL =case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                    else
                        SQL.Add("XLXSBJDMX_CLCBJCL=0,");
                    // Computed from XLXSBJDMX_JSJG alone, so locked and unlocked lines get this
                    // column the same way.
                    SQL.Add("XLXSBJDMX_JSJJE=RoundFix(XLXSBJDMX_JSJG*XLXSBJDMX_BJSL,2),");
                    if (calcMaterialType.Equals("1"))
                        SQL.Add("XLXSBJDMX_JSJJCL =case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(" + amountExpr + "-XLXSBJDMX_JSJG*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                    else if (calcMaterialType.Equals("2"))
                        SQL.Add("XLXSBJDMX_JSJJCL =case when XLXSBJDMX_JSJG*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + amountExpr + "-XLXSBJDMX_JSJG*XLXSBJDMX_BJSL)/(XLXSBJDMX_JSJG*XLXSBJDMX_BJSL),2) end,");
                    else if (calcMaterialType.Equals("3"))
                        SQL.Add("XLXSBJDMX_JSJJCL =case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JSJG*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                    else
                        SQL.Add("XLXSBJDMX_JSJJCL=0,");
                    if (accessoryMaterialType.Equals("1"))
                    {
                        SQL.Add("XLXSBJDMX_JGBBJLJJCL =case XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ when 0 then 0 else RoundFix((XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ - XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/ (XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) * 100,2) end,");
                    }
                    else
                    {
                        SQL.Add("XLXSBJDMX_JGBBJLJJCL=0,");
                    }
                    // Unlike the first merge, this merge does not reset XLXSBJDMX_BJXJKD and
                    // XLXSBJDMX_BJXJJJ, so locked lines keep both columns.
                    SQL.Add("XLXSBJDMX_CLCBJCLSDBZ='N'");
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    // Runs the locked-line merge. The TZQCPBJ it writes is the input for the
                    // percentage update that follows.
                    dberp.ExecSQL(SQL);
                    SQL.Clear();
                    // Derives the adjustment percentage for locked lines from the kept price. A
                    // pre-adjustment price of 100 and a price of 110 give 10. A zero
                    // pre-adjustment price gives 0.
                    SQL.Add("update XLXSBJDMX set XLXSBJDMX_TZCPBJ=(case when XLXSBJDMX_TZQCPBJ=0.0 then 0.0 else 100.0*(XLXSBJDMX_CPBJ-XLXSBJDMX_TZQCPBJ)/XLXSBJDMX_TZQCPBJ end)");
                    // This update must run after the second merge, because it reads the TZQCPBJ
                    // that merge just wrote. Run earlier, it would use the value from the previous
                    // recalculation.
                    SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID");
                    // The filters must match the second merge's target filters. Otherwise
                    // percentages would be rewritten for lines whose prices were not recomputed.
                    SQL.Add("   and XLXSBJDMX_BJSDBZ='Y'");
                    SQL.Add("  and (XLXSBJDMX_JLDW in ('Km','M','千米','米') ");
                    foreach (var key in lenJldwTd.Keys)
                    {
                        var unit = key;
                        SQL.Add(string.Format(" or XLXSBJDMX_JLDW='{0}'", unit.Replace("'", "''")));
                    }
                    SQL.Add("  ) ");
                    if (bYLZD)
                    {
                        SQL.Add(" and exists( select 1 from XLXSBJYLZD  \r\n                                                left join XLXSBJYLZDMX on XLXSBJYLZD_SQDH=XLXSBJYLZDMX_SQDH\r\n                                                where XLXSBJYLZD_BJDID=:pBJDID and XLXSBJYLZDMX_BJDXH=XLXSBJDMX_XH ) ");
                    }
                    else
                    {
                        if (minBJDXH != 0)
                        {
                            SQL.Add("and  XLXSBJDMX_XH >= :minBJDXH");
                            SQL.ParamByName("minBJDXH").Value = minBJDXH;
                        }
                        if (VBJDID > 0)
                        {
                            SQL.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = XLXSBJDMX_BJDID and V_BJDXH_BJDXH = XLXSBJDMX_XH) ");
                            SQL.ParamByName("pID").Value = VBJDID;
                        }
                        else
                        {
                            if (!sXHList.Trim().Equals(""))
                            {
                                SQL.Add(" and " + GetWhereEqual("XLXSBJDMX_XH", sXHList));
                            }
                        }
                    }
                    if (bYBJ) SQL.Add(" and XLXSBJDMX_JGBBJ<>0.0");
                    if (bWG) SQL.Add(" and XLXSBJDMX_WGCPBZ='Y'");
                    if (bFWG) SQL.Add(" and XLXSBJDMX_WGCPBZ<>'Y'");
                    if (!sTLcpList.Equals(""))
                        SQL.Add(" and exists(select 1 from XLXHB where XLXHB_XLXHID=UPPER(XLXSBJDMX_XLXHID) and " + CMISproDataBase.GetWhereEqual("XLXHB_DTCLID", sTLcpList) + ") ");
                    if (tWHSJCondition != DateTime.MinValue)
                    {
                        SQL.Add(" and XLXSBJDMX_WHSJ=:pWHSJ");
                        SQL.ParamByName("pWHSJ").Value = tWHSJCondition;
                    }
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    // Percentages of locked lines whose unit is not a length unit are left as they
                    // were.
                    dberp.ExecSQL(SQL);
                }
                else
                {
                    // No factors are configured, so prices come from the base price and the manual
                    // percentage alone, snapped to the same precision unit.
                    var precisionUnit = Math.Pow(10.0, -1.0 * CMISproConvert.StrToFloat(sCPBJMRXSWS)).ToString("F9");
                    // Same system-ID override of the snap unit as in the factor path.
                    if (SystemInfoUtils.GetSystem().Id.Trim().Equals("0574000503") || SystemInfoUtils.GetSystem().Id.Trim().Equals("0574000504"))
                        precisionUnit = Math.Pow(10.0, -2.0).ToString("F9");
                    // Quantity 2 at base 10 with 5% and unit 0.01 gives 10.50 × 2 = 21.00, plus
                    // the fixed adjustment amount.
                    var amountExpr = string.Format("RoundFix(RoundFix(XLXSBJDMX_JGBBJ*(1+XLXSBJDMX_TZCPBJ/100)/{0},0)*{0}*XLXSBJDMX_BJSL+XLXSBJDMX_TZBJJE,2)", precisionUnit);
                    // The update for unlocked lines comes first. Here TZQCPBJ is the rounded base
                    // price, while CPBJ also applies TZCPBJ and the snap.
                    SQL.Clear();
                    SQL.Add("update XLXSBJDMX set ");
                    // The unadjusted price here is just the rounded base price.
                    SQL.Add("XLXSBJDMX_TZQCPBJ=RoundFix(XLXSBJDMX_JGBBJ," + (CMISproConvert.StrToInt(sCPBJMRXSWS) > tmpXSWS ? CMISproConvert.StrToInt(sCPBJMRXSWS) : tmpXSWS) + "),");
                    // No required CASE or zero-base check is needed, because with no factors a
                    // base price of 0 already gives a price of 0.
                    SQL.Add(string.Format("XLXSBJDMX_CPBJ=RoundFix(XLXSBJDMX_JGBBJ*(1+XLXSBJDMX_TZCPBJ/100)/{0},0)*{0},", precisionUnit));
                    // The same value as RoundFix(new CPBJ × quantity, 2). Unlike BJJE, it excludes
                    // TZBJJE.
                    SQL.Add(string.Format("XLXSBJDMX_TZQBJJE=RoundFix(RoundFix(XLXSBJDMX_JGBBJ*(1+XLXSBJDMX_TZCPBJ/100)/{0},0)*{0}*XLXSBJDMX_BJSL,2),", precisionUnit));
                    // Resets the same two columns that the first merge resets for unlocked lines.
                    SQL.Add(" XLXSBJDMX_BJXJKD = 0, XLXSBJDMX_BJXJJJ = 0, ");
                    SQL.Add("XLXSBJDMX_BJJE=" + amountExpr + ",");
                    // The replace swaps in the historical base for the price, the TZQ columns and
                    // the amount written so far.
                    if (bjflxx.ShowHistoryQuote == "Y")
                        SQL.Text = SQL.Text.Replace("XLXSBJDMX_JGBBJ", " case when XLXSBJDMX_LSJGBBJ=0 then XLXSBJDMX_JGBBJ else XLXSBJDMX_LSJGBBJ end ");
                    // The ratio clauses repeat the factor path's shapes with this path's amount,
                    // which includes TZCPBJ and the snap but no factor kinds.
                    if (sJCLLX.Equals("1"))
                    {
                        SQL.Add("XLXSBJDMX_JGBBJJCL=case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(" + amountExpr + "-XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                        SQL.Add("XLXSBJDMX_JGBBJJCE=RoundFix(" + amountExpr + "-RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)," + tmpXSWS + "), ");
                    }
                    else if (sJCLLX.Equals("2"))
                    {
                        SQL.Add("XLXSBJDMX_JGBBJJCL=case when RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL-" + amountExpr + ")/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                        SQL.Add("XLXSBJDMX_JGBBJJCE=RoundFix(RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)-" + amountExpr + "," + tmpXSWS + "), ");
                    }
                    else if (sJCLLX.Equals("3"))
                    {
                        SQL.Add("XLXSBJDMX_JGBBJJCL=case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                        SQL.Add("XLXSBJDMX_JGBBJJCE=0, ");
                    }
                    else if (sJCLLX.Equals("4"))
                    {
                        SQL.Add("XLXSBJDMX_JGBBJJCL=case when RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)=0.0 then 0.0 else RoundFix(100*(" + amountExpr + " - XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                        SQL.Add("XLXSBJDMX_JGBBJJCE=RoundFix(" + amountExpr + " - RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)," + tmpXSWS + "), ");
                    }
                    else
                    {
                        SQL.Add("XLXSBJDMX_JGBBJJCL=0,");
                        SQL.Add("XLXSBJDMX_JGBBJJCE=0,");
                    }
                    if (sLJJCLLX.Equals("1"))
                        SQL.Add("XLXSBJDMX_CLCBJCL=case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(" + amountExpr + "-XLXSBJDMX_CLCB*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                    else if (sLJJCLLX.Equals("2"))
                        SQL.Add("XLXSBJDMX_CLCBJCL=case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(" + amountExpr + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                    else if (sLJJCLLX.Equals("3"))
                        SQL.Add("XLXSBJDMX_CLCBJCL=case when XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + amountExpr + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL),2) end,");
                    else if (sLJJCLLX.Equals("4"))
                        SQL.Add("XLXSBJDMX_CLCBJCL =case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                    else
                        SQL.Add("XLXSBJDMX_CLCBJCL=0,");
                    SQL.Add("XLXSBJDMX_JSJJE=RoundFix(XLXSBJDMX_JSJG*XLXSBJDMX_BJSL,2),");
                    if (calcMaterialType.Equals("1"))
                        SQL.Add("XLXSBJDMX_JSJJCL =case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(" + amountExpr + "-XLXSBJDMX_JSJG*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                    else if (calcMaterialType.Equals("2"))
                        SQL.Add("XLXSBJDMX_JSJJCL =case when XLXSBJDMX_JSJG*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + amountExpr + "-XLXSBJDMX_JSJG*XLXSBJDMX_BJSL)/(XLXSBJDMX_JSJG*XLXSBJDMX_BJSL),2) end,");
                    else if (calcMaterialType.Equals("3"))
                        SQL.Add("XLXSBJDMX_JSJJCL =case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JSJG*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                    else
                        SQL.Add("XLXSBJDMX_JSJJCL=0,");
                    if (accessoryMaterialType.Equals("1"))
                    {
                        SQL.Add("XLXSBJDMX_JGBBJLJJCL =case XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ when 0 then 0 else RoundFix((XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ - XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/ (XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) * 100,2) end,");
                    }
                    else
                    {
                        SQL.Add("XLXSBJDMX_JGBBJLJJCL=0,");
                    }
                    // The factor path writes the same marker, so the marker does not tell the two
                    // paths apart.
                    SQL.Add("XLXSBJDMX_BJTJCZ='TJYZJS',");
                    SQL.Add("XLXSBJDMX_CLCBJCLSDBZ='N'");
                    SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID ");
                    // Unlike the factor path, this unlocked update is also restricted to length
                    // units.
                    SQL.Add("   and XLXSBJDMX_BJSDBZ<>'Y'");
                    SQL.Add("  and (XLXSBJDMX_JLDW in ('Km','M','千米','米') ");
                    foreach (var key in lenJldwTd.Keys)
                    {
                        var unit = key;
                        SQL.Add(string.Format(" or XLXSBJDMX_JLDW='{0}'", unit.Replace("'", "''")));
                    }
                    SQL.Add("  ) ");
                    if (bYLZD)
                    {
                        SQL.Add(" and exists( select 1 from XLXSBJYLZD  \r\n                                                left join XLXSBJYLZDMX on XLXSBJYLZD_SQDH=XLXSBJYLZDMX_SQDH\r\n                                                where XLXSBJYLZD_BJDID=:pBJDID and XLXSBJYLZDMX_BJDXH=XLXSBJDMX_XH ) ");
                    }
                    else
                    {
                        if (minBJDXH != 0)
                        {
                            SQL.Add("and  XLXSBJDMX_XH >= :minBJDXH");
                            SQL.ParamByName("minBJDXH").Value = minBJDXH;
                        }
                        if (VBJDID > 0)
                        {
                            SQL.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = XLXSBJDMX_BJDID and V_BJDXH_BJDXH = XLXSBJDMX_XH) ");
                            SQL.ParamByName("pID").Value = VBJDID;
                        }
                        else
                        {
                            if (!sXHList.Trim().Equals(""))
                            {
                                SQL.Add(" and " + GetWhereEqual("XLXSBJDMX_XH", sXHList));
                            }
                        }
                    }
                    if (bYBJ) SQL.Add(" and XLXSBJDMX_JGBBJ<>0.0");
                    if (bWG) SQL.Add(" and XLXSBJDMX_WGCPBZ='Y'");
                    if (bFWG) SQL.Add(" and XLXSBJDMX_WGCPBZ<>'Y'");
                    if (!sTLcpList.Equals(""))
                        SQL.Add(" and exists(select 1 from XLXHB where XLXHB_XLXHID=UPPER(XLXSBJDMX_XLXHID) and " + CMISproDataBase.GetWhereEqual("XLXHB_DTCLID", sTLcpList) + ") ");
                    if (tWHSJCondition != DateTime.MinValue)
                    {
                        SQL.Add(" and XLXSBJDMX_WHSJ=:pWHSJ");
                        SQL.ParamByName("pWHSJ").Value = tWHSJCondition;
                    }
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    // Unlocked lines whose unit is outside the length list are left untouched by
                    // both updates in this path.
                    dberp.ExecSQL(SQL);
                    // Locked lines keep their price, and their amount and ratios are rebuilt from
                    // it, as in the factor path.
                    amountExpr = "RoundFix(XLXSBJDMX_CPBJ*XLXSBJDMX_BJSL,2)+XLXSBJDMX_TZBJJE";
                    // The second update is for locked lines. It writes no CPBJ, so the stored
                    // price stays, and TZQCPBJ is again the rounded base price.
                    SQL.Clear();
                    SQL.Add("update XLXSBJDMX set ");
                    SQL.Add("XLXSBJDMX_TZQCPBJ=RoundFix(XLXSBJDMX_JGBBJ," + (CMISproConvert.StrToInt(sCPBJMRXSWS) > tmpXSWS ? CMISproConvert.StrToInt(sCPBJMRXSWS) : tmpXSWS) + "),");
                    // Stored price × quantity, matching what the locked-line merge writes.
                    SQL.Add("XLXSBJDMX_TZQBJJE=RoundFix(XLXSBJDMX_CPBJ*XLXSBJDMX_BJSL,2),");
                    SQL.Add("XLXSBJDMX_BJJE=" + amountExpr + ",");
                    // After this replace, only TZQCPBJ holds the historical base. TZQBJJE and BJJE
                    // are built from the stored price.
                    if (bjflxx.ShowHistoryQuote == "Y")
                        SQL.Text = SQL.Text.Replace("XLXSBJDMX_JGBBJ", " case when XLXSBJDMX_LSJGBBJ=0 then XLXSBJDMX_JGBBJ else XLXSBJDMX_LSJGBBJ end ");
                    if (sJCLLX.Equals("1"))
                    {
                        SQL.Add("XLXSBJDMX_JGBBJJCL=case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(" + amountExpr + "-XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                        SQL.Add("XLXSBJDMX_JGBBJJCE=RoundFix(" + amountExpr + "-RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)," + tmpXSWS + "), ");
                    }
                    else if (sJCLLX.Equals("2"))
                    {
                        SQL.Add("XLXSBJDMX_JGBBJJCL=case when RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL-" + amountExpr + ")/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                        SQL.Add("XLXSBJDMX_JGBBJJCE=RoundFix(RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)-" + amountExpr + "," + tmpXSWS + "), ");
                    }
                    else if (sJCLLX.Equals("3"))
                    {
                        SQL.Add("XLXSBJDMX_JGBBJJCL=case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                        SQL.Add("XLXSBJDMX_JGBBJJCE=0, ");
                    }
                    else if (sJCLLX.Equals("4"))
                    {
                        SQL.Add("XLXSBJDMX_JGBBJJCL=case when RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)=0.0 then 0.0 else RoundFix(100*(" + amountExpr + " - XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                        SQL.Add("XLXSBJDMX_JGBBJJCE=RoundFix(" + amountExpr + " - RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)," + tmpXSWS + "), ");
                    }
                    else
                    {
                        SQL.Add("XLXSBJDMX_JGBBJJCL=0,");
                        SQL.Add("XLXSBJDMX_JGBBJJCE=0,");
                    }
                    if (sLJJCLLX.Equals("1"))
                        SQL.Add("XLXSBJDMX_CLCBJCL=case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(" + amountExpr + "-XLXSBJDMX_CLCB*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                    else if (sLJJCLLX.Equals("2"))
                        SQL.Add("XLXSBJDMX_CLCBJCL=case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(" + amountExpr + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                    else if (sLJJCLLX.Equals("3"))
                        SQL.Add("XLXSBJDMX_CLCBJCL=case when XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + amountExpr + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL),2) end,");
                    else if (sLJJCLLX.Equals("4"))
                        SQL.Add("XLXSBJDMX_CLCBJCL =case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                    else
                        SQL.Add("XLXSBJDMX_CLCBJCL=0,");
                    SQL.Add("XLXSBJDMX_JSJJE=RoundFix(XLXSBJDMX_JSJG*XLXSBJDMX_BJSL,2),");
                    if (calcMaterialType.Equals("1"))
                        SQL.Add("XLXSBJDMX_JSJJCL =case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(" + amountExpr + "-XLXSBJDMX_JSJG*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                    else if (calcMaterialType.Equals("2"))
                        SQL.Add("XLXSBJDMX_JSJJCL =case when XLXSBJDMX_JSJG*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + amountExpr + "-XLXSBJDMX_JSJG*XLXSBJDMX_BJSL)/(XLXSBJDMX_JSJG*XLXSBJDMX_BJSL),2) end,");
                    else if (calcMaterialType.Equals("3"))
                        SQL.Add("XLXSBJDMX_JSJJCL =case when " + amountExpr + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JSJG*XLXSBJDMX_BJSL)/(" + amountExpr + "),2) end,");
                    else
                        SQL.Add("XLXSBJDMX_JSJJCL=0,");
                    if (accessoryMaterialType.Equals("1"))
                    {
                        SQL.Add("XLXSBJDMX_JGBBJLJJCL =case XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ when 0 then 0 else RoundFix((XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ - XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/ (XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) * 100,2) end,");
                    }
                    else
                    {
                        SQL.Add("XLXSBJDMX_JGBBJLJJCL=0,");
                    }
                    // As in the locked-line merge, there is no BJTJCZ marker and no BJXJKD or
                    // BJXJJJ reset here.
                    SQL.Add("XLXSBJDMX_CLCBJCLSDBZ='N'");
                    SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID ");
                    // Locked lines with length units only, the same set whose percentage is
                    // rederived in the next statement.
                    SQL.Add("   and XLXSBJDMX_BJSDBZ='Y'");
                    SQL.Add("  and (XLXSBJDMX_JLDW in ('Km','M','千米','米') ");
                    foreach (var key in lenJldwTd.Keys)
                    {
                        var unit = key;
                        SQL.Add(string.Format(" or XLXSBJDMX_JLDW='{0}'", unit.Replace("'", "''")));
                    }
                    SQL.Add("  ) ");
                    if (bYLZD)
                    {
                        SQL.Add(" and exists( select 1 from XLXSBJYLZD  \r\n                                                left join XLXSBJYLZDMX on XLXSBJYLZD_SQDH=XLXSBJYLZDMX_SQDH\r\n                                                where XLXSBJYLZD_BJDID=:pBJDID and XLXSBJYLZDMX_BJDXH=XLXSBJDMX_XH ) ");
                    }
                    else
                    {
                        if (minBJDXH != 0)
                        {
                            SQL.Add("and  XLXSBJDMX_XH >= :minBJDXH");
                            SQL.ParamByName("minBJDXH").Value = minBJDXH;
                        }
                        if (VBJDID > 0)
                        {
                            SQL.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = XLXSBJDMX_BJDID and V_BJDXH_BJDXH = XLXSBJDMX_XH) ");
                            SQL.ParamByName("pID").Value = VBJDID;
                        }
                        else
                        {
                            if (!sXHList.Trim().Equals(""))
                            {
                                SQL.Add(" and " + GetWhereEqual("XLXSBJDMX_XH", sXHList));
                            }
                        }
                    }
                    if (bYBJ) SQL.Add(" and XLXSBJDMX_JGBBJ<>0.0");
                    if (bWG) SQL.Add(" and XLXSBJDMX_WGCPBZ='Y'");
                    if (bFWG) SQL.Add(" and XLXSBJDMX_WGCPBZ<>'Y'");
                    if (!sTLcpList.Equals(""))
                        SQL.Add(" and exists(select 1 from XLXHB where XLXHB_XLXHID=UPPER(XLXSBJDMX_XLXHID) and " + CMISproDataBase.GetWhereEqual("XLXHB_DTCLID", sTLcpList) + ") ");
                    if (tWHSJCondition != DateTime.MinValue)
                    {
                        SQL.Add(" and XLXSBJDMX_WHSJ=:pWHSJ");
                        SQL.ParamByName("pWHSJ").Value = tWHSJCondition;
                    }
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    // Runs the locked-line update. The next statement reads the TZQCPBJ it writes.
                    dberp.ExecSQL(SQL);
                    SQL.Clear();
                    // Rederives the adjustment percentage from the kept price, as after the second
                    // merge. A pre-adjustment price of 0 gives 0.
                    SQL.Add("update XLXSBJDMX set XLXSBJDMX_TZCPBJ=(case when XLXSBJDMX_TZQCPBJ=0.0 then 0.0 else 100.0*(XLXSBJDMX_CPBJ-XLXSBJDMX_TZQCPBJ)/XLXSBJDMX_TZQCPBJ end)");
                    // With no factors, TZQCPBJ is the rounded base, so the percentage measures how
                    // far the kept price lies from the base. A base of 10 and a price of 9.50 give
                    // -5.
                    SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID");
                    SQL.Add("   and XLXSBJDMX_BJSDBZ='Y'");
                    SQL.Add("  and (XLXSBJDMX_JLDW in ('Km','M','千米','米') ");
                    foreach (var key in lenJldwTd.Keys)
                    {
                        var unit = key;
                        SQL.Add(string.Format(" or XLXSBJDMX_JLDW='{0}'", unit.Replace("'", "''")));
                    }
                    SQL.Add("  ) ");
                    if (bYLZD)
                    {
                        SQL.Add(" and exists( select 1 from XLXSBJYLZD  \r\n                                                left join XLXSBJYLZDMX on XLXSBJYLZD_SQDH=XLXSBJYLZDMX_SQDH\r\n                                                where XLXSBJYLZD_BJDID=:pBJDID and XLXSBJYLZDMX_BJDXH=XLXSBJDMX_XH ) ");
                    }
                    else
                    {
                        if (minBJDXH != 0)
                        {
                            SQL.Add("and  XLXSBJDMX_XH >= :minBJDXH");
                            SQL.ParamByName("minBJDXH").Value = minBJDXH;
                        }
                        if (VBJDID > 0)
                        {
                            SQL.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = XLXSBJDMX_BJDID and V_BJDXH_BJDXH = XLXSBJDMX_XH) ");
                            SQL.ParamByName("pID").Value = VBJDID;
                        }
                        else
                        {
                            if (!sXHList.Trim().Equals(""))
                            {
                                SQL.Add(" and " + GetWhereEqual("XLXSBJDMX_XH", sXHList));
                            }
                        }
                    }
                    if (bYBJ) SQL.Add(" and XLXSBJDMX_JGBBJ<>0.0");
                    if (bWG) SQL.Add(" and XLXSBJDMX_WGCPBZ='Y'");
                    if (bFWG) SQL.Add(" and XLXSBJDMX_WGCPBZ<>'Y'");
                    if (!sTLcpList.Equals(""))
                        SQL.Add(" and exists(select 1 from XLXHB where XLXHB_XLXHID=UPPER(XLXSBJDMX_XLXHID) and " + CMISproDataBase.GetWhereEqual("XLXHB_DTCLID", sTLcpList) + ") ");
                    if (tWHSJCondition != DateTime.MinValue)
                    {
                        SQL.Add(" and XLXSBJDMX_WHSJ=:pWHSJ");
                        SQL.ParamByName("pWHSJ").Value = tWHSJCondition;
                    }
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    // The method returns nothing. Callers see the results only in the XLXSBJDMX
                    // rows.
                    dberp.ExecSQL(SQL);
                }
            }
        }
    }
}
