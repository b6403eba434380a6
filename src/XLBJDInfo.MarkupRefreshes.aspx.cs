/*
 * Applies batch price adjustments to the detail rows (XLXSBJDMX) of the quote whose id is in
 * txtBJDID, and opens the related dialogs. Each adjustment handler reads the pricing category
 * settings from GetBJFLXX and splits a '|'-separated payload from txtTZZ. When the scope is "N",
 * it also limits the work to rows checked in QuoteDetailGrid, collecting their XLXSBJDMX_XH values
 * into a comma list. The rate handler writes SQL directly in two UPDATE statements inside one
 * transaction; the other handlers pass the same inputs to BatchAdjustMaterialPriceDiffRate,
 * BatchAdjustQuoteLimitPrice or UpdateBJCPByXLBZID. After an adjustment, a refresh handler is
 * called to reload the grid.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using BraraRia.N_CONTROL;
using BraraRia.N_WORKFLOW;
using BraraRia.N_MISPRO;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.Data;


namespace BraraRia.SalesQuote
{
    public partial class XLBJDInfo : BDOBillBase
    {
        #region 事件处理
        /// <summary>
        /// Recomputes quote amounts from an adjusted rate, then rounds unit prices to the
        /// category's decimals and rederives every dependent field from the rounded price.
        /// </summary>
        protected void btnRefreshBJJCL_Click(object sender, System.EventArgs e)
        {
            PricingCategoryInfo vBJFLXX = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());

            string pBJDID = txtBJDID.Text.Trim();
            string pBJJCLLX = vBJFLXX.QuoteBaseMaterialType;
            string pLJJCLLX = vBJFLXX.AccessoryMaterialType;
            string pSBBZCPBJMRXSWS = vBJFLXX.ProductQuoteDecimals;

            // Rounding step for the second UPDATE, equal to 10 to the power of minus the product
            // decimals. For example, decimals "2" give 0.010000000, so RoundFix(CPBJ/0.01,0)*0.01
            // rounds a unit price to two places.
            string pBJB = Math.Pow(10, -1 * CMISproConvert.StrToFloat(pSBBZCPBJMRXSWS)).ToString("F9");

            // The payload has three fields: [0] is "BJ" or "BJ" followed by digits, choosing the
            // base of the new rate; [1] is the amount added to that base; [2] set to "Y" restricts
            // the update to rows whose WGCPBZ is 'Y'.
            string[] vData = txtTZZ.Value.Split(new char[] { '|' });

            // Any other field count returns quietly. No transaction has begun yet, and the refresh
            // at the end is skipped.
            if (vData.Length != 3)
                return;

            TDatabase vDatabase;
            SqlBuilder vSQL;

            vDatabase = TContextDatabases.GetDatabase("DBERP");
            vSQL = new SqlBuilder(vDatabase);

            // The option value, or 5 when it is empty, is clamped to 0..8. It sets the rounding
            // places for JGBBJJCE and is the lower bound for the unit price places. For example,
            // 12 becomes 8 and -1 becomes 0.
            int pBJJS = string.IsNullOrEmpty(this.GetOption(100860000, "BJU002")) ? 5 : CMISproConvert.StrToInt(this.GetOption(100860000, "BJU002"));
            if (pBJJS < 0)
                pBJJS = 0;
            else if (pBJJS > 8)
                pBJJS = 8;

            string pFilterSQL = "";
            // "N" means checked rows only. Any other value leaves the filter empty, so every row
            // of the quote that passes the lock and WGCPBZ tests is updated.
            if (txtPLSZAll.Value.Trim().Equals("N"))
            {
                // Nothing to do when the grid shows no checkboxes or no row is checked.
                if (!QuoteDetailGrid.CheckBox || string.IsNullOrEmpty(QuoteDetailGrid.CheckedRows))
                    return;

                foreach (string vStr in QuoteDetailGrid.CheckedRows.Split(new char[] { ',' }))
                {
                    int pRow = CMISproConvert.StrToInt(vStr.Trim());
                    string pXH = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", pRow);
                    // Rows whose XH is empty or "0" are skipped.
                    if (!pXH.Equals("") && !pXH.Equals("0"))
                    {
                        pFilterSQL += pXH + ",";
                    }
                }
                // Comma list of sequence numbers. If every checked row is skipped it stays empty,
                // and then nothing is updated.
                pFilterSQL = pFilterSQL.TrimEnd(new char[] { ',' });
                if (pFilterSQL.Equals(""))
                    return;
            }

            // Both UPDATE statements share one transaction. Any exception, including the
            // ArgumentException thrown below, rolls both back.
            try
            {
                vDatabase.BeginTrans();

                string vFormatSQL;

                //调整值对应的字段：表价价差率或扩展值
                string vField;
                // With "BJ", the new rate is the row's current JGBBJJCL plus the adjustment. With
                // "BJ07", it is extension column a.XLXSBJDYZZ0_YZZ07 plus the adjustment. The
                // digits are pasted after YZZ unchanged, so they must match one of the
                // YZZ01..YZZ20 columns selected in the subquery.
                if (!vData[0].Trim().Equals("BJ"))
                {
                    string vFieldNo = vData[0].Trim().Replace("BJ", "");
                    // Only a non-empty, all-digit suffix is accepted. The check happens before the
                    // value is placed in the SQL text.
                    if (vFieldNo.Length == 0 || !vFieldNo.All(char.IsDigit))
                        throw new ArgumentException("调整字段无效：" + vFieldNo);
                    vField = string.Format("a.XLXSBJDYZZ0_YZZ{0}", vFieldNo);
                }
                else
                {
                    vField = "XLXSBJDMX_JGBBJJCL";
                }

                vSQL.Add(" update XLXSBJDMX set ");
                // The rate expression is written out again inside vValue rather than read back
                // from the assigned column, so every SET item works from the same pre-update
                // inputs.
                vSQL.Add(" XLXSBJDMX_JGBBJJCL = :pUpdJGBBJJCL + " + vField + ",");

                // vValue is the SQL for the new quote amount, and it is reused in all later SET
                // items. For a rate type other than 1 to 4 it stays "0", which sets BJJE to 0.
                string vValue = "0";
                if (pBJJCLLX.Equals("1"))
                {
                    // Type 1 treats the rate as a margin on the amount: base total / (1 -
                    // rate/100). With base 100 and rate 20 this gives 125. Returns 0 for zero
                    // quantity or a total of 100, where the divisor would be zero. The 100 test
                    // reads the same rate :pUpdJGBBJJCL that is applied.
                    vValue = "RoundFix(case when (:pUpdJGBBJJCL + " + vField + ") = 100  or XLXSBJDMX_BJSL=0 then 0 else XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL/(1- (:pUpdJGBBJJCL + " + vField + ")/100.0) end, 2)";
                }
                else if (pBJJCLLX.Equals("2"))
                {
                    // Type 2 discounts the base total: base 100 with rate 20 gives 100*(1-0.2) =
                    // 80.
                    vValue = "RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL*(1- (:pUpdJGBBJJCL + " + vField + ")/100.0), 2)";
                }
                else if (pBJJCLLX.Equals("3"))
                {
                    // Type 3 divides the base total by rate/100. A rate of 0 yields 0 instead of
                    // a division by zero.
                    vValue = "RoundFix(case when (:pUpdJGBBJJCL + " + vField + ") = 0 then 0 else XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL/((:pUpdJGBBJJCL + " + vField + ")/100.0) end, 2)";
                }
                else if (pBJJCLLX.Equals("4"))
                {
                    // Type 4 marks the base total up: base 100 with rate 20 gives 120.
                    vValue = "RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL*(1+ (:pUpdJGBBJJCL + " + vField + ")/100.0), 2)";
                }

                // TZQBJJE is the new amount minus the row's TZBJJE. For example, amount 125 and
                // TZBJJE 5 give 120.
                vSQL.Add(" XLXSBJDMX_TZQBJJE=RoundFix(" + vValue + " - XLXSBJDMX_TZBJJE,2),");
                // The unit price is (amount - TZBJJE)/quantity, rounded to the larger of the
                // product decimals and pBJJS. For example, decimals 2 and pBJJS 5 round to 5
                // places; zero quantity gives 0.
                vSQL.Add(" XLXSBJDMX_CPBJ=case when XLXSBJDMX_BJSL = 0 then 0 else RoundFix((" + vValue + " - XLXSBJDMX_TZBJJE)/XLXSBJDMX_BJSL," + (CMISproConvert.StrToInt(pSBBZCPBJMRXSWS) > pBJJS ? CMISproConvert.StrToInt(pSBBZCPBJMRXSWS) : pBJJS) + " ) end, ");
                // Percent change of the new unit price against TZQCPBJ. For example, 10 rising to
                // 11 gives 10. It is 0 when TZQCPBJ or the quantity is zero.
                vSQL.Add(" XLXSBJDMX_TZCPBJ=RoundFix(case when XLXSBJDMX_TZQCPBJ=0 or XLXSBJDMX_BJSL = 0 then 0 else 100*((" + vValue + " - XLXSBJDMX_TZBJJE)/XLXSBJDMX_BJSL-XLXSBJDMX_TZQCPBJ)/XLXSBJDMX_TZQCPBJ end,15),");
                vSQL.Add(" XLXSBJDMX_BJJE=" + vValue + ",");

                // JGBBJJCE is the gap between the new amount and the base total rounded to 2
                // places. Types 1 and 4 use amount minus base, type 2 uses base minus amount, and
                // type 3 and any other type give 0.
                if (pBJJCLLX.Equals("1"))
                {
                    vSQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix(" + vValue + "-RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)," + pBJJS + "),  ");
                }
                else if (pBJJCLLX.Equals("2"))
                {
                    vSQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix(RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)-" + vValue + "," + pBJJS + "), ");
                }
                else if (pBJJCLLX.Equals("3"))
                {
                    vSQL.Add("XLXSBJDMX_JGBBJJCE=0,");
                }
                else if (pBJJCLLX.Equals("4"))
                {
                    vSQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix(" + vValue + " - RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)," + pBJJS + "), ");
                }
                else
                {
                    vSQL.Add("XLXSBJDMX_JGBBJJCE=0,");
                }
                // Every branch above ends with a comma, so the CLCBJCL item that follows must
                // always be added; each branch below adds one with no trailing comma.
                vSQL.Add("XLXSBJDMX_BJTJCZ = 'BJJCLTZ',");

                // CLCBJCL compares the amount with a cost, chosen by pLJJCLLX. Type 1 is the
                // margin over CLCB: amount 125 and cost 100 give 20. Type 2 is the same margin
                // using BJDHQCLCB. Type 3 is the markup on BJDHQCLCB: 25. Type 4 is the cost's
                // share of the amount: 80. Each guards its divisor.
                if (pLJJCLLX.Equals("1"))
                {
                    vSQL.Add("XLXSBJDMX_CLCBJCL =case when (" + vValue + ")=0.0 then 0.0 else RoundFix(100*((" + vValue + ")-XLXSBJDMX_CLCB*XLXSBJDMX_BJSL)/(" + vValue + "),2) end");
                }
                else if (pLJJCLLX.Equals("2"))
                {
                    vSQL.Add("XLXSBJDMX_CLCBJCL =case when (" + vValue + ")=0.0 then 0.0 else RoundFix(100*((" + vValue + ")-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + vValue + "),2) end");
                }
                else if (pLJJCLLX.Equals("3"))
                {
                    vSQL.Add("XLXSBJDMX_CLCBJCL =case when (XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)=0.0 then 0.0 else RoundFix(100*((" + vValue + ")-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL),2) end");
                }
                else if (pLJJCLLX.Equals("4"))
                {
                    vSQL.Add("XLXSBJDMX_CLCBJCL =case when (" + vValue + ")=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + vValue + "),2) end");
                }
                else
                {
                    vSQL.Add("XLXSBJDMX_CLCBJCL=0");
                }

                // UPDATE ... FROM joins each detail row to its XLXSBJDYZZ0 row by quote id and XH.
                // A detail row without a matching extension row is not touched by this first
                // statement, even when the base is "BJ".
                vSQL.Add(" from ");
                vSQL.Add(" ( ");
                vSQL.Add(" SELECT XLXSBJDYZZ0_BJDID,XLXSBJDYZZ0_XH as XH,");
                vSQL.Add("   XLXSBJDYZZ0_YZZ01,XLXSBJDYZZ0_YZZ02,XLXSBJDYZZ0_YZZ03,XLXSBJDYZZ0_YZZ04,XLXSBJDYZZ0_YZZ05, ");
                vSQL.Add(" \tXLXSBJDYZZ0_YZZ06,XLXSBJDYZZ0_YZZ07,XLXSBJDYZZ0_YZZ08,XLXSBJDYZZ0_YZZ09,XLXSBJDYZZ0_YZZ10, ");
                vSQL.Add("   XLXSBJDYZZ0_YZZ11,XLXSBJDYZZ0_YZZ12,XLXSBJDYZZ0_YZZ13,XLXSBJDYZZ0_YZZ14,XLXSBJDYZZ0_YZZ15, ");
                vSQL.Add(" \tXLXSBJDYZZ0_YZZ16,XLXSBJDYZZ0_YZZ17,XLXSBJDYZZ0_YZZ18,XLXSBJDYZZ0_YZZ19,XLXSBJDYZZ0_YZZ20 ");
                vSQL.Add("   FROM XLXSBJDYZZ0 ");
                vSQL.Add("   LEFT JOIN XLXSBJDMX ON XLXSBJDMX_BJDID = XLXSBJDYZZ0_BJDID AND XLXSBJDMX_XH = XLXSBJDYZZ0_XH ");
                vSQL.Add("\tWHERE 1 = 1   ");
                vSQL.Add("   and XLXSBJDMX_BJDID=XLXSBJDYZZ0_BJDID ");
                vSQL.Add("   and XLXSBJDMX_XH=XLXSBJDYZZ0_XH ");
                vSQL.Add("   and XLXSBJDYZZ0_BJDID=:pBJDID ");
                // Rows with BJSDBZ 'Y' are left alone. The same test is repeated outside the
                // subquery below.
                vSQL.Add("   and XLXSBJDMX_BJSDBZ<>'Y'");
                // vData[2] "Y" adds the WGCPBZ restriction inside the subquery and again in the
                // outer WHERE.
                if (vData[2].Trim().Equals("Y"))
                {
                    vSQL.Add("   and isnull(XLXSBJDMX_WGCPBZ, 'N') = 'Y' ");
                }
                vSQL.Add(" ) a ");
                vSQL.Add(" where XLXSBJDMX_BJDID=:pBJDID  ");
                vSQL.Add(" and a.XH=XLXSBJDMX_XH ");
                // Adds the selected-row condition that GetWhereEqual builds from the comma list of
                // XH values.
                if (!pFilterSQL.Trim().Equals(""))
                    vSQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", pFilterSQL));
                vSQL.Add("   and XLXSBJDMX_BJSDBZ<>'Y'");
                if (vData[2].Trim().Equals("Y"))
                {
                    vSQL.Add("   and isnull(XLXSBJDMX_WGCPBZ, 'N') = 'Y' ");
                }
                // The adjustment is bound as a parameter and feeds every use of :pUpdJGBBJJCL in
                // the SET items.
                vSQL.ParamByName("pUpdJGBBJJCL").Value = CMISproConvert.StrToFloat(vData[1]);
                vSQL.ParamByName("pBJDID").Value = pBJDID;
                vDatabase.ExecSQL(vSQL);

                //表不比价重新根据比价小数位取舍进行处理

                vFormatSQL = string.Format("(RoundFix(RoundFix(XLXSBJDMX_CPBJ/{0},0)*{0}*XLXSBJDMX_BJSL,2)+XLXSBJDMX_TZBJJE)", pBJB);

                // The second pass rounds CPBJ to the step pBJB and rebuilds the amount from it as
                // round(rounded CPBJ*qty, 2) + TZBJJE. For example, CPBJ 3.14159 with step 0.01
                // becomes 3.14; quantity 10 and TZBJJE 0.5 then give 31.9. The rounding is
                // repeated in each item because the items read the pre-update CPBJ.
                vSQL.Clear();
                vSQL.Add(" update XLXSBJDMX set ");
                vSQL.Add(string.Format(" XLXSBJDMX_CPBJ=RoundFix(XLXSBJDMX_CPBJ/{0},0)*{0},", pBJB));
                vSQL.Add(string.Format(" XLXSBJDMX_TZCPBJ=case when XLXSBJDMX_TZQCPBJ=0 then 0 else 100*RoundFix((RoundFix(XLXSBJDMX_CPBJ/{0},0)*{0}-XLXSBJDMX_TZQCPBJ)/XLXSBJDMX_TZQCPBJ,15) end,", pBJB));
                vSQL.Add(string.Format(" XLXSBJDMX_TZQBJJE=RoundFix(RoundFix(XLXSBJDMX_CPBJ/{0},0)*{0}*XLXSBJDMX_BJSL,2),", pBJB));
                // The BJXJKD and BJXJJJ values are cleared on every row this pass touches.
                vSQL.Add(" XLXSBJDMX_BJXJKD = 0, XLXSBJDMX_BJXJJJ = 0, ");
                vSQL.Add(" XLXSBJDMX_BJJE=" + vFormatSQL + ",");

                // The rate is recomputed from the final amount as the inverse of the first pass.
                // Type 1 gives (amount-base)/amount: base 100 and amount 125 give 20 again. Type 2
                // gives (base-amount)/base, type 3 gives base/amount (base 100, amount 500 give
                // 20), and type 4 gives (amount-base)/base.
                if (pBJJCLLX.Equals("1"))
                {
                    vSQL.Add("XLXSBJDMX_JGBBJJCL =case when " + vFormatSQL + "=0.0 then 0.0 else RoundFix(100*(" + vFormatSQL + "-XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + vFormatSQL + "),2) end,");
                    vSQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix(" + vFormatSQL + "-RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)," + pBJJS + "), ");
                }
                else if (pBJJCLLX.Equals("2"))
                {
                    vSQL.Add("XLXSBJDMX_JGBBJJCL =case when XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL-" + vFormatSQL + ")/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                    vSQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix(RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)-" + vFormatSQL + "," + pBJJS + "), ");
                }
                else if (pBJJCLLX.Equals("3"))
                {
                    vSQL.Add("XLXSBJDMX_JGBBJJCL =case when " + vFormatSQL + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + vFormatSQL + "),2) end,");
                    vSQL.Add("XLXSBJDMX_JGBBJJCE =0, ");
                }
                else if (pBJJCLLX.Equals("4"))
                {
                    vSQL.Add("XLXSBJDMX_JGBBJJCL =case when XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + vFormatSQL + " - XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                    vSQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix(" + vFormatSQL + " - RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)," + pBJJS + "), ");
                }
                else
                {
                    // Unknown rate types clear both the rate and the difference.
                    vSQL.Add("XLXSBJDMX_JGBBJJCL=0,");
                    vSQL.Add("XLXSBJDMX_JGBBJJCE=0,");
                }
                vSQL.Add("XLXSBJDMX_BJTJCZ = 'BJJCLTZ',");

                // CLCBJCL is recomputed with the same formulas as the first pass, now using the
                // final rounded amount.
                if (pLJJCLLX.Equals("1"))
                {
                    vSQL.Add("XLXSBJDMX_CLCBJCL =case when " + vFormatSQL + "=0.0 then 0.0 else RoundFix(100*(" + vFormatSQL + "-XLXSBJDMX_CLCB*XLXSBJDMX_BJSL)/(" + vFormatSQL + "),2) end");
                }
                else if (pLJJCLLX.Equals("2"))
                {
                    vSQL.Add("XLXSBJDMX_CLCBJCL =case when " + vFormatSQL + "=0.0 then 0.0 else RoundFix(100*(" + vFormatSQL + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + vFormatSQL + "),2) end");
                }
                else if (pLJJCLLX.Equals("3"))
                {
                    vSQL.Add("XLXSBJDMX_CLCBJCL =case when XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + vFormatSQL + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL),2) end");
                }
                else if (pLJJCLLX.Equals("4"))
                {
                    vSQL.Add("XLXSBJDMX_CLCBJCL =case when " + vFormatSQL + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + vFormatSQL + "),2) end");
                }
                else
                {
                    vSQL.Add("XLXSBJDMX_CLCBJCL=0");
                }

                // This statement has no join, so it also reaches filtered rows that have no
                // extension row. The WHERE clause repeats the quote, selection, lock and WGCPBZ
                // filters.
                vSQL.Add(" from XLXSBJDMX");
                vSQL.Add(" where XLXSBJDMX_BJDID=:pBJDID  ");
                if (!pFilterSQL.Trim().Equals(""))
                    vSQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", pFilterSQL));
                vSQL.Add("   and XLXSBJDMX_BJSDBZ<>'Y'");
                if (vData[2].Trim().Equals("Y"))
                {
                    vSQL.Add("   and isnull(XLXSBJDMX_WGCPBZ, 'N') = 'Y' ");
                }
                vSQL.ParamByName("pBJDID").Value = pBJDID;
                vDatabase.ExecSQL(vSQL);

                // Both statements are committed together only after both have run.
                vDatabase.CommitTrans();
            }
            catch (Exception vException)
            {
                // The message includes the exception text and is shown before the rollback.
                this.ShowMessage("批量调价-表价价差率出现错误，请联系系统管理员！" + vException);
                vDatabase.RollbackTrans();
            }
             
            // Reached after both commit and rollback, so the grid reloads either way; the early
            // returns above skip it.
            btnRefreshDRBJDMX_Click(null, null);
        }

        /// <summary>
        /// Collects the category settings, the payload and the selected rows, then passes all of
        /// them to BatchAdjustMaterialPriceDiffRate.
        /// </summary>
        protected void btnRefreshLJJCL_Click(object sender, System.EventArgs e)
        {
            PricingCategoryInfo vBJFLXX = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());

            string pBJDID = txtBJDID.Text.Trim();
            string pBJJCLLX = vBJFLXX.QuoteBaseMaterialType;
            string pLJJCLLX = vBJFLXX.AccessoryMaterialType;
            string pZDXJJCLLX = vBJFLXX.MinSubMaterialType;
            string pJYF = vBJFLXX.ProcessingFee;
            string pYFWLID = vBJFLXX.OutsourcedItemId;
            string pBJHYF = vBJFLXX.QuoteShippingFee;
            string pBJFLID = CategoryCombo.SelectedValue.Trim();
            string pSBBZCPBJMRXSWS = vBJFLXX.ProductQuoteDecimals;

            string[] vData = txtTZZ.Value.Split(new char[] { '|' });

            // Five fields are expected: scope, pOPRBM, adjustment value, filter, and a pair of
            // comma-separated Y/N flags.
            if (vData.Length != 5)
                return;

            string pType = vData[0].Trim();
            string pOPRBM = vData[1].Trim();
            double pTZZ = CMISproConvert.StrToFloat(vData[2]);
            string pFilter = vData[3].Trim();
            // The fifth field holds two flags, "Y,N" for example, read in that order into isZHTZ
            // and isXQCP.
            bool isZHTZ = vData[4].Trim().Split(new char[] { ',' })[0].Equals("Y");
            bool isXQCP = vData[4].Trim().Split(new char[] { ',' })[1].Equals("Y");

            TDatabase vDatabase;
            SqlBuilder vSQL;

            vDatabase = TContextDatabases.GetDatabase("DBERP");
            vSQL = new SqlBuilder(vDatabase);

            // vFilter stays empty unless the scope is "N", and is passed as it is.
            string vFilter = "";
            if (pType.Equals("N"))
            {
                if (!QuoteDetailGrid.CheckBox || string.IsNullOrEmpty(QuoteDetailGrid.CheckedRows))
                    return;

                foreach (string vStr in QuoteDetailGrid.CheckedRows.Split(new char[] { ',' }))
                {
                    int pRow = CMISproConvert.StrToInt(vStr.Trim());
                    string pXH = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", pRow);
                    if (!pXH.Equals("") && !pXH.Equals("0"))
                    {
                        vFilter += pXH + ",";
                    }
                }
                vFilter = vFilter.TrimEnd(new char[] { ',' });
                if (vFilter.Equals(""))
                    return;
            }

            // The same 0..8 clamp as the rate handler, with 5 as the default.
            int pBJJS = string.IsNullOrEmpty(this.GetOption(100860000, "BJU002")) ? 5 : CMISproConvert.StrToInt(this.GetOption(100860000, "BJU002"));
            if (pBJJS < 0)
                pBJJS = 0;
            else if (pBJJS > 8)
                pBJJS = 8;

            string Msg = "";
            // Both the clamped pBJJS and the raw option string are passed. The row offset argument
            // is 0. Any message is returned through Msg.
            BatchAdjustMaterialPriceDiffRate(vFilter, 0, pBJDID, pBJFLID, pTZZ, pFilter, pOPRBM, pBJJCLLX, pLJJCLLX, pZDXJJCLLX, pJYF, pYFWLID, pBJHYF, pSBBZCPBJMRXSWS, pBJJS, this.GetOption(100860000, "BJU002"), isZHTZ, isXQCP, ref Msg);
            if (!Msg.Equals(""))
            {
                this.ShowMessage(Msg);
            }

            // Refreshes with btnOnlyRefresh_Click, not the btnRefreshDRBJDMX_Click used after the
            // rate update.
            btnOnlyRefresh_Click(null, null);
        }

        /// <summary>
        /// Reads two numeric limit values and a filter from the payload, then hands them to
        /// BatchAdjustQuoteLimitPrice with the category settings.
        /// </summary>
        protected void btnRefreshBJXJ_Click(object sender, System.EventArgs e)
        {
            PricingCategoryInfo vBJFLXX = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());

            string pBJDID = txtBJDID.Text.Trim();
            string pBJJCLLX = vBJFLXX.QuoteBaseMaterialType;
            string pLJJCLLX = vBJFLXX.AccessoryMaterialType;
            string pZDXJJCLLX = vBJFLXX.MinSubMaterialType;
            string pJYF = vBJFLXX.ProcessingFee;
            string pYFWLID = vBJFLXX.OutsourcedItemId;
            string pBJHYF = vBJFLXX.QuoteShippingFee;
            string pSBBZCPBJMRXSWS = vBJFLXX.ProductQuoteDecimals;

            string[] vData = txtTZZ.Value.Split(new char[] { '|' });

            // Four fields are expected: scope, KD value, JJ value and filter.
            if (vData.Length != 4)
                return;

            string pType = vData[0].Trim();
            double pZDXJKD = CMISproConvert.StrToFloat(vData[1].Trim(), 0);
            double pZDXJJJ = CMISproConvert.StrToFloat(vData[2].Trim(), 0);
            string pFilter = vData[3].Trim();

            TDatabase vDatabase;
            SqlBuilder vSQL;

            vDatabase = TContextDatabases.GetDatabase("DBERP");
            vSQL = new SqlBuilder(vDatabase);

            string vFilter = "";
            // "N" limits the work to checked rows, as in the handlers above.
            if (pType.Equals("N"))
            {
                if (!QuoteDetailGrid.CheckBox || string.IsNullOrEmpty(QuoteDetailGrid.CheckedRows))
                    return;

                foreach (string vStr in QuoteDetailGrid.CheckedRows.Split(new char[] { ',' }))
                {
                    int pRow = CMISproConvert.StrToInt(vStr.Trim());
                    string pXH = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", pRow);
                    if (!pXH.Equals("") && !pXH.Equals("0"))
                    {
                        vFilter += pXH + ",";
                    }
                }
                vFilter = vFilter.TrimEnd(new char[] { ',' });
                if (vFilter.Equals(""))
                    return;
            }
            
            string Msg = "";
            // The category id is passed again from CategoryCombo, and the unclamped option string
            // is passed.
            BatchAdjustQuoteLimitPrice(vFilter, 0, pBJDID, CategoryCombo.SelectedValue.Trim(), pBJJCLLX, pLJJCLLX, pZDXJJCLLX, pJYF, pYFWLID, pBJHYF, pSBBZCPBJMRXSWS, this.GetOption(100860000, "BJU002"), pFilter, pZDXJKD, pZDXJJJ, ref Msg);
            if (!Msg.Equals(""))
            {
                this.ShowMessage(Msg);
            }

            btnOnlyRefresh_Click(null, null);
        }
        #endregion

        //按选择的数据行处理价值组标值
        protected void btnRefreshPLTZBZ_Click(object sender, System.EventArgs e)
        {
            // Builds the same checked-row list; it stays empty when txtPLSZAll is not "N".
            string vFilterSQL = "";
            if (txtPLSZAll.Value.Trim().Equals("N"))
            {
                if (!QuoteDetailGrid.CheckBox || string.IsNullOrEmpty(QuoteDetailGrid.CheckedRows))
                    return;

                foreach (string vStr in QuoteDetailGrid.CheckedRows.Split(new char[] { ',' }))
                {
                    int pRow = CMISproConvert.StrToInt(vStr.Trim());
                    string pXH = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", pRow);
                    if (!pXH.Equals("") && !pXH.Equals("0"))
                    {
                        vFilterSQL += pXH + ",";
                    }
                }
                vFilterSQL = vFilterSQL.TrimEnd(new char[] { ',' });
                if (vFilterSQL.Equals(""))
                    return;
            }

            // Passes the quote id, the row list, and "Y" or "N" from ISDZBZ applied to the value
            // in txtPLSZBZID.
            UpdateBJCPByXLBZID(txtBJDID.Text.Trim(), vFilterSQL, XLBJDUtils.ISDZBZ(txtPLSZBZID.Value.Trim()) ? "Y" : "N");
        }

        //填写表价录入页面
        protected void btnBJLR_Click(object sender, System.EventArgs e)
        {
            // Category settings that decide which columns and modes the entry dialog shows.
            PricingCategoryInfo vBJFLXX = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());

            // Hidden column list, built from the category and the three Y flags on the page.
            string hidJSLMList = XLBJDUtils.GetHidJSLMList(CategoryCombo.SelectedValue.Trim(), IsXjyFlag.Value.Equals("Y"), IsSjyFlag.Value.Equals("Y"), IsHjyFlag.Value.Equals("Y"));

            TPageParams vPageParams;
            vPageParams = new TPageParams();
            // Opens XLBJD_BJLRList.aspx as a module dialog. Boolean category checks are sent as
            // "Y"/"N" strings, and the other values are passed unchanged.
            vPageParams.CallAction = TPageCallAction.OpenModuleDialog;
            vPageParams.UrlPath = "XLBJD_BJLRList.aspx";
            vPageParams.AddString("BJDID", txtBJDID.Text.Trim());
            vPageParams.AddString("JCLLX", vBJFLXX.QuoteBaseMaterialType);
            vPageParams.AddString("LJJCLLX", vBJFLXX.AccessoryMaterialType);
            vPageParams.AddString("XSBJDHQLJ", vBJFLXX.HasQuoteAcquirePath() ? "Y" : "N");
            vPageParams.AddString("XSLJ", vBJFLXX.HasAccessory() ? "Y" : "N");
            vPageParams.AddString("XSJCL", vBJFLXX.HasBaseMaterial() ? "Y" : "N");
            vPageParams.AddString("XSLJJCL", vBJFLXX.HasAccessoryMaterial() ? "Y" : "N");
            vPageParams.AddString("XSJSJ", vBJFLXX.HasCalcFormula() ? "Y" : "N");
            vPageParams.AddString("XSJGBBJJCE", vBJFLXX.XSJGBBJJCEChecked() ? "Y" : "N");
            vPageParams.AddString("XSZDXJ", vBJFLXX.ShowMinSub );
            vPageParams.AddString("ZDXJJCLLX", vBJFLXX.MinSubMaterialType );
            vPageParams.AddString("JGBBJBM", vBJFLXX.PriceBookQuoteCode );
            vPageParams.AddString("BJDHQLJBM", vBJFLXX.QuoteAcquirePathCode );
            vPageParams.AddString("BJBM", vBJFLXX.QuoteCode);
            vPageParams.AddString("XSBJLJJCL", vBJFLXX.HasQuoteAccessoryMaterial() ? "Y" : "N");
            vPageParams.AddString("HidJSLMList", hidJSLMList);

            OpenModuleDialog(100860174, vPageParams);
        }

        protected void btnZDFX_Click(object sender, System.EventArgs e)
        {
            // Opens ZDFXList.aspx for the current quote id. RefreshCostButton's client ID is
            // passed along with the page path.
            OpenModuleDialogPageRefresh(100860174, "ZDFXList.aspx", RefreshCostButton.ClientID, new string[] { "BJDID=" + txtBJDID.Text.Trim() });
        }
    }
}
