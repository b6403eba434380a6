/*
 * Recalculates one quote detail row after its unit price or quantity is edited, working on fields
 * it shares with the rest of the page class. When a factor column is marked in sFSYZ and the
 * category has no quote calculation rule, it walks the factor columns of QuoteDetailGrid four
 * times. The first three walks total the column values and group them by factor, and the fourth
 * removes or applies every factor tagged in the master record's BjdFactorBox text. The marked
 * factor is then solved so that the factors reproduce the entered price. Otherwise it only records
 * the percent change from the stored pre-adjustment price. Either way it then derives the quote
 * amount, margin, margin rates, cost rate and ceiling difference, adds each to e.ResultPairs and
 * mirrors most of them into dicChangedField through AddChangedField.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Newtonsoft.Json.Linq;

using BraraRia.N_PUBLIC.Utilities;

using BraraRia.N_WORKFLOW;
using BraraRia.N_WORKFLOW.WorkFlowInterface;
using BraraRia.N_WORKFLOW.WorkFlowInfo;
using BraraRia.N_WORKFLOW.WorkFlowInterface.InstanceStruct;
using BraraRia.N_WORKFLOW.WorkFlowInterface.FuncStruct;
using BraraRia.N_WORKFLOW.WorkFlowInterface.ArgEventArgs;
using BraraRia.N_WORKFLOW.WorkFlowExecute.Exceptions;

using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.PublicClass;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.BraraRiaFinanceControls;
using BraraRia.N_MISPRO.NataliaControl;
using BraraRia.N_MISPRO.MISPROMoney;
using BraraRia.N_MISPROAS;
using BraraRia.N_MISPROAS.Utility;
using BraraRia.N_MISPROAS.Workflow;

using BraraRia.N_CONTROL;
using BraraRia.N_CONTROL.Web;
using BraraRia.N_CONTROL.Web.input;
using BraraRia.N_CONTROL.Download;
using BraraRia.N_CONTROL.DataGrid;
using BraraRia.N_CONTROL.HtmlComboInput;
using BraraRia.N_CONTROL.SingleCalendar;
using BraraRia.N_CONTROL.TextBoxInput;
using BraraRia.N_CONTROL.HtmlNumberInput;
using BraraRia.N_CONTROL.HtmlTextInput;
using BraraRia.N_CONTROL.AuPersonSelect;
using BraraRia.N_CONTROL.AuOrgSelect;
using BraraRia.N_CONTROL.Help;

using BraraRia.N_MODEL.BdoFields;
using BraraRia.N_MODEL.Field;
using BraraRia.N_MODEL.LabelGenerator;
using BraraRia.N_MODEL.CodeTableLoader;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MODEL; 
using BraraRia.N_MODEL.BdoConig;
using BraraRia.N_MISPROAS.AccountGeneric;
using BraraRia.N_MISPROAS.CurrencyConvert;

using BraraRia.N_CONTROL.DataGrid.Columns;


namespace BraraRia.SalesQuote
{
	public partial class XLBJDInfo : BraraRia.N_MODEL.Page.BDOBillBase
	{
        /// <summary>
        /// 这是点击后在后台的处理
        /// 十一，修改计算投资前成本的处理
        /// </summary>
		private void CalcField_BJSL_CPBJ(BraraRia.N_CONTROL.CalculateFieldEventArgs e)
		{
			// Runs when the unit price or the quantity was edited. It recalculates the
			// adjustment factor or rate, then the amounts, margin and rates for this line.
			if (e.EventFieldName.Equals("XLXSBJDMX_CPBJ") || e.EventFieldName.Equals("XLXSBJDMX_BJSL")) 
			{
				//产品报价
				double dCPBJ = BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_CPBJ"].ToString().Trim(), 0);
                //计量公式.
                //用价格修饰,并约束变价范围.            
				//初始化需要用到的Dictionary
                // A factor is solved only when one is marked for it and the category has no
                // calculation rule; otherwise the else below records the rate of change.
                if (!sFSYZ.Equals("") && XLBJDUtils.GetQuoteCalcRule(e.MasterDataSet["CategoryCombo"].Trim()).Equals(""))
                {
                    // The quote category selected on the master record picks both the calculation
                    // rule and the order in which factors are applied.
                    string sCurBJFLID = e.MasterDataSet["CategoryCombo"].Trim();
                    //获取投资类产品报价公式
                    string sTZQCPBJGS = XLBJDUtils.GetQuoteCalcRule(sCurBJFLID);
                    // An empty rule means the price is explained by the configured factors. The
                    // factor named by sFSYZ is solved so that the factors reproduce the entered
                    // price.
                    if (sTZQCPBJGS.Equals(""))
                    {
                        // sFSYZID receives, in the second pass, the recommended factor id of the
                        // column being solved. sTJYZID is filled later with the cleaned header
                        // text of that factor's own column. Together they rebuild the
                        // "id|header(tag)" text that is searched in BjdFactorBox when the solved
                        // rate is computed. If the solved column's recommended factor is itself
                        // one of the summed factors, the second pass skips it and sFSYZID stays
                        // empty.
                        string sFSYZID = "";
                        // Only the two rate-solving branches set and read sTJYZID. The branches
                        // that solve an additive amount never use it.
                        string sTJYZID = "";
                        // Per recommended factor id, this totals the values of every column except
                        // the one being solved. The rate branches subtract it from the solved
                        // total, so only the solved column's own share is written back.
                        Dictionary<string, double> dicTJYZID = new Dictionary<string, double>();
                        // Maps each factor column key (the data field without its first five
                        // characters) to its recommended factor id, loaded for the "BJD" group.
                        // The second pass indexes it directly.
                        Dictionary<string, string> dicTJYZIDXX = XLBJDUtils.GetTJYZIDXX("BJD");
                        // This totals per recommended factor id and includes the solved column.
                        // Its keys are factor ids, yet the third pass and the price loops look it
                        // up by column key. A column therefore enters the price arithmetic only
                        // when its own key is also a recommended factor id.
                        Dictionary<string, double> dicYZZ = new Dictionary<string, double>();
                        // Maps a column key to the id handed to GetTYZZ. An empty value means the
                        // column's entered value is used as it stands.
                        Dictionary<string, string> dicTYZZYZIDXX = XLBJDUtils.GetTYZZYZIDXX("BJD");
                        // The first pass fills this and the second pass reads it only through
                        // GetTYZZ. The first pass must therefore finish over all columns before
                        // any column value is derived from it.
                        Dictionary<string, double> dicTYZZDJ = new Dictionary<string, double>();

                        // First pass. It sums the raw values of every column whose key appears
                        // among the values of dicTYZZYZIDXX. Keys are taken from the data field
                        // after its first five characters, so each data field must be at least
                        // five characters long. The second pass reads these sums through dicTYZZDJ;
                        // the passes after it undo the factors from dicYZZ, the values the forward
                        // pricing applies.
                        for (int iIndex = sConColumnsCount; iIndex < QuoteDetailGrid.Columns.Count - sAddColumnsCount; iIndex++)
                        {
                            // DataField is both the key into e.RowData for this row's cell and the
                            // source of the column key after Substring(5).
                            string _sDataField = QuoteDetailGrid.Columns[iIndex].DataField;
                            // Every pass cleans the header the same way. The passes that build
                            // BjdFactorBox search strings depend on it, so a change to the cleanup
                            // has to be made in each of them.
                            string _sHeaderText = QuoteDetailGrid.Columns[iIndex].HeaderText.Trim().Replace("()", "").Replace("(%)", "").Replace("(元)", "");
                            // dicValueContained tests the values of dicTYZZYZIDXX, not its keys. A
                            // column is summed here only when at least one entry names this
                            // column's key as its summed-factor id.
                            if (dicValueContained(dicTYZZYZIDXX, _sDataField.Substring(5)))
                            {
                                // Two data fields can share the same text after the five-character
                                // prefix. The key test below lets both of them add into one sum
                                // instead of throwing on a duplicate Add.
                                if (!dicTYZZDJ.ContainsKey(_sDataField.Substring(5)))
                                {
                                    // The first column with this key seeds the sum with its cell
                                    // value for the current row.
                                    dicTYZZDJ.Add(_sDataField.Substring(5), BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData[_sDataField].ToString().Trim(), 0));
                                }
                                else
                                {
                                    // A later column with the same key adds to the sum. Cells of 3
                                    // and 4 leave 7 under that key.
                                    dicTYZZDJ[_sDataField.Substring(5)] += BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData[_sDataField].ToString().Trim(), 0);
                                }
                            }
                            // Removing every "TZYZ_" from a field that starts with it gives the
                            // same text as Substring(5). That text is what amountColumnKeys is
                            // checked against.
                            string sTempFDM = _sDataField.Replace("TZYZ_", "");
                            // A column whose key is in amountColumnKeys is followed by a companion
                            // column. Skipping it keeps that column from being read as a factor.
                            // Every pass must skip in the same way, or the passes read different
                            // columns.
                            if (amountColumnKeys.Contains(sTempFDM))
                                iIndex++;
                        }

						// Second pass. Each column is grouped under its recommended factor. The
						// indexers on dicTJYZIDXX and dicTYZZYZIDXX throw when a column key is
						// missing, so every factor column must have an entry in both maps.
						for (int iIndex = sConColumnsCount; iIndex < QuoteDetailGrid.Columns.Count - sAddColumnsCount; iIndex++)
						{
							// The column range and the skip rule at the end of the loop are the
							// same as in the first pass. The same column is therefore read at each
							// index in both passes.
							string _sDataField = QuoteDetailGrid.Columns[iIndex].DataField;
                            string _sHeaderText = QuoteDetailGrid.Columns[iIndex].HeaderText.Trim().Replace("()", "").Replace("(%)", "").Replace("(元)", "");
							//推荐因子
                            string sCurTJYZ = dicTJYZIDXX[_sDataField.Substring(5)];
							//已增值因子
							double dCurYZZ = 0;
                            // The entered cell value is the default value of this column's factor.
                            dCurYZZ = BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData[_sDataField].ToString().Trim(), 0);
                            string sCurYZZYZID = dicTYZZYZIDXX[_sDataField.Substring(5)];
                            // A non-empty mapped id means this column's value is derived through
                            // GetTYZZ from the first-pass sums rather than taken as entered.
                            if (!sCurYZZYZID.Equals(""))
                            {
                                // GetTYZZ receives the mapped id, the entered value and the
                                // first-pass sums. Whatever it returns replaces dCurYZZ, and that
                                // value goes into both dicYZZ and dicTJYZID below.
                                dCurYZZ = GetTYZZ(sCurYZZYZID, dCurYZZ, dicTYZZDJ);
                            }
							// Recommended factors that are themselves summed factors are left out,
							// so they are not counted twice.
							if (!dicValueContained(dicTYZZYZIDXX, sCurTJYZ))
							{
								//已增值因子
								if (!dicYZZ.ContainsKey(sCurTJYZ))
								{
									// The first column seen for a recommended factor seeds its
									// total. For example, columns A = 5 and B = 3 that both map to
									// factor F end with dicYZZ[F] = 8.
									dicYZZ.Add(sCurTJYZ, dCurYZZ);
								}
								else
								{
									// Later columns mapped to the same recommended factor add to
									// its total, whether or not they are the solved column.
									dicYZZ[sCurTJYZ] += dCurYZZ;
								}

								//汇总推荐价格因子
								if (sFSYZ.Equals(_sDataField.Substring(5)))
								{
									// Only the solved column sets sFSYZID. Its value still went
									// into dicYZZ above but is kept out of dicTJYZID. Continuing
									// the example with B solved: dicYZZ[F] = 8 and dicTJYZID[F] =
									// 5.
									sFSYZID = sCurTJYZ;
								}
								else
								{
									// Columns other than the solved one are summed per factor
									// here. The rate branches later subtract this sum from the
									// solved rate.
									if (!dicTJYZID.ContainsKey(sCurTJYZ))
									{
										dicTJYZID.Add(sCurTJYZ, dCurYZZ);
									}
									else
									{
										dicTJYZID[sCurTJYZ] += dCurYZZ;
									}
								}
							}
							// The same skip rule as in the first pass keeps the column positions
							// of both loops aligned.
							string sTempFDM = _sDataField.Replace("TZYZ_", "");
							//广义销售价格因子是在销售价格因子后两位
							if (amountColumnKeys.Contains(sTempFDM))
								iIndex++;
						}
                        
                        // dbj is the base price from the row. Each solve path either starts from
                        // it and applies the factors, or ends by comparing the stripped price
                        // against it.
                        double dbj = BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0);//发生业务的仓储设施结构备标价
                        //已增值后的历史型仓储设施报价格
                        double HisXInSheSolJiaG = 0;
                        // WaiXiaoBaoJia ends up holding the value written into column "TZYZ_" +
                        // sFSYZ. It is an amount when the solved factor is additive and a rate
                        // otherwise.
                        double WaiXiaoBaoJia = 0.0;
                        // The branches below show what this flag means in practice. When it is
                        // true, additive amounts join the base before the percentage factors scale
                        // it: price = (base + amounts) × factors. When it is false, the factors
                        // scale the base alone and the amounts are added afterwards: price = base
                        // × factors + amounts.
                        bool bJJFirst = XLBJDUtils.JJFirst_BJDYZ(sCurBJFLID);////判断报价调因子公式是否除法在前
                        // bFSClass decides between solving an additive amount and solving a rate
                        // for the marked factor.
                        bool bFSClass = false;
                        // A zero divisor or a zero price sets this flag. Once it is set, the
                        // solved factor is not written back, though the amounts and rates after
                        // the solve are still computed and returned.
                        bool bJCError = false;
                        // dFSSBJ sums the additive amounts of every column except the solved one.
                        // It is subtracted when the solved factor is itself an additive amount.
                        double dFSSBJ = 0.0;
                        // dJDuQBJ sums every additive amount, including the solved column's
                        // current value. It is added to the base, or taken off the price, when a
                        // rate is being solved.
                        double dJDuQBJ = 0.0;
                        // Third pass. It adds up the summed factors whose operator tag ends in
                        // "(JJ)". dJDuQBJ includes the solved factor's column and dFSSBJ leaves it
                        // out. bFSClass records whether the solved factor itself carries "(JJ)".
                        for (int iIndex = sConColumnsCount; iIndex < QuoteDetailGrid.Columns.Count - sAddColumnsCount; iIndex++)
                        {
                            string _sDataField = QuoteDetailGrid.Columns[iIndex].DataField;
                            // This header has to be cleaned exactly as in the price loops, since
                            // both build the same "key|header(tag)" search text.
                            string _sHeaderText = QuoteDetailGrid.Columns[iIndex].HeaderText.Trim().Replace("()", "").Replace("(%)", "").Replace("(元)", "");
                            // The match is a substring test on the BjdFactorBox text, using the key,
                            // "|", the cleaned header text and the tag. The header cleanup must
                            // match how that text was built, or no operator will match.
                            if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(JJ)"))
                            {
                                //推荐因子、汇总增值因子（除发生分类增值因子）的除法
                                if (dicYZZ.ContainsKey(_sDataField.Substring(5)))
                                {
                                    // Example: additive columns holding 5 and 3, where the 3
                                    // belongs to the solved factor, give dJDuQBJ = 8 and dFSSBJ =
                                    // 5.
                                    dJDuQBJ += dicYZZ[_sDataField.Substring(5)];
                                    //不包括发生分类
                                    if (!sFSYZ.Equals(_sDataField.Substring(5)))
                                    {
                                        dFSSBJ += dicYZZ[_sDataField.Substring(5)];
                                    }
                                }
                                // bFSClass is set from the tag alone. It becomes true even when
                                // dicYZZ has no entry for the solved key, in which case that
                                // column contributes nothing to either sum.
                                if (sFSYZ.Equals(_sDataField.Substring(5)))
                                    bFSClass = true;
                            }
                            string sTempFDM = _sDataField.Replace("TZYZ_", "");
                            if (amountColumnKeys.Contains(sTempFDM))
                                iIndex++;
                        }
                        // bJJFirst selects whether the factors are unwound starting from the
                        // entered price or applied forward from the base price. The formulas in
                        // the two branches are inverses of each other.
                        if (bJJFirst)
                        {
                            // The solved factor is additive. The entered price is stripped of
                            // every percentage factor, and the result less the base price and the
                            // other additive factors is the solved amount. Example: price 121 with
                            // one "(DD)" factor at 10%: 121/1.1 = 110; base 100 and no other
                            // additive factors give 10.
                            if (bFSClass)
                            {
                                //本次获取的结构备标价
                                HisXInSheSolJiaG = dCPBJ;
                                // No column is skipped here. The solved factor carries "(JJ)",
                                // which is not one of the tags tested below, so its amount is
                                // never stripped from the price.
                                for (int iIndex = sConColumnsCount; iIndex < QuoteDetailGrid.Columns.Count - sAddColumnsCount; iIndex++)
                                {
                                    string _sDataField = QuoteDetailGrid.Columns[iIndex].DataField;
                                    string _sHeaderText = QuoteDetailGrid.Columns[iIndex].HeaderText.Trim().Replace("()", "").Replace("(%)", "").Replace("(元)", "");

                                    //推荐因子、汇总增值因子（包括发生分类增值因子）的计算
                                    //除法
                                    if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(JD)"))
                                    {
                                        // "(JD)" is undone by dividing by 1 + rate/100, because
                                        // the forward direction multiplies by it. A rate of 10
                                        // turns 110 back into 100.
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)))
                                            HisXInSheSolJiaG /= (1 + dicYZZ[_sDataField.Substring(5)] / 100.0);
                                    }
                                    //不加
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(KD)"))
                                    {
                                        // "(KD)" is undone by multiplying by 1 - rate/100, the
                                        // inverse of the forward division. A rate of 20 turns 125
                                        // back into 100.
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)))
                                            HisXInSheSolJiaG *= (1 - dicYZZ[_sDataField.Substring(5)] / 100.0);
                                    }
                                    //乘法
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(DD)"))
                                    {
                                        // "(DD)" is undone by multiplying by 1 + rate/100, the
                                        // inverse of the forward division by the same term. A rate
                                        // of 10 turns 90.91 back into about 100.
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)))
                                            HisXInSheSolJiaG *= (1 + dicYZZ[_sDataField.Substring(5)] / 100.0);
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(MD)"))
                                    {
                                        // "(MD)" is undone by dividing by 1 - rate/100, the
                                        // inverse of the forward multiplication. A rate of 20
                                        // turns 80 back into 100.
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)))
                                            HisXInSheSolJiaG /= (1 - dicYZZ[_sDataField.Substring(5)] / 100.0);
                                    }
                                    //相除
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(MP)"))
                                    {
                                        // "(MP)" treats its value as a percentage of the price, so
                                        // undoing it divides by value/100. A value of 50 turns 50
                                        // back into 100.
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)))
                                        {
                                            if (dicYZZ[_sDataField.Substring(5)] != 0)
                                                HisXInSheSolJiaG = HisXInSheSolJiaG / dicYZZ[_sDataField.Substring(5)] * 100.0;
                                            else
                                                bJCError = true;
                                        }
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(MX)"))
                                    {
                                        // "(MX)" is a plain multiplier in the forward direction
                                        // and is undone by dividing. A value of 2 turns 200 back
                                        // into 100.
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)))
                                        {
                                            // A zero factor under "(MP)", "(MX)" or "(DX)" sets
                                            // bJCError and leaves the price unchanged. The solved
                                            // factor is then not written back at all.
                                            if (dicYZZ[_sDataField.Substring(5)] != 0)
                                                HisXInSheSolJiaG /= dicYZZ[_sDataField.Substring(5)];
                                            else
                                                bJCError = true;
                                        }
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(DX)"))
                                    {
                                        // "(DX)" divides in the forward direction and is undone by
                                        // multiplying. A value of 4 turns 25 back into 100. A zero
                                        // value still counts as an error, since the forward
                                        // division by it could not have been made.
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)))
                                        {
                                            if (dicYZZ[_sDataField.Substring(5)] != 0)
                                                HisXInSheSolJiaG *= dicYZZ[_sDataField.Substring(5)];
                                            else
                                                bJCError = true;
                                        }
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(SX)"))
                                    {
                                        // Example: with a rate of 20 the forward direction divides
                                        // by 0.8, so 125 is multiplied back to 100. With a rate of
                                        // -20 the forward direction multiplies by 0.8, so 80 is
                                        // divided back to 100.
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)))
                                        {
                                            // "(SX)" changes direction with the sign of its rate,
                                            // so positive and negative rates are each undone by
                                            // the matching formula.
                                            if (dicYZZ[_sDataField.Substring(5)] >= 0)
                                            {
                                                HisXInSheSolJiaG *= (1 - dicYZZ[_sDataField.Substring(5)] / 100.0);
                                            }
                                            else
                                            {
                                                HisXInSheSolJiaG /= (1 + dicYZZ[_sDataField.Substring(5)] / 100.0);
                                            }
                                        }
                                    }
                                    // Each tag test above is an else-if in a fixed order: JD, KD,
                                    // DD, MD, MP, MX, DX, SX. A column matched by more than one
                                    // tag is handled only by the first one that matches.
                                    string sTempFDM = _sDataField.Replace("TZYZ_", "");
                                    if (amountColumnKeys.Contains(sTempFDM))
                                        iIndex++;
                                }
                                // The solved value here is an amount, not a rate, because the
                                // factor is additive.
                                WaiXiaoBaoJia = HisXInSheSolJiaG - dbj - dFSSBJ;
                            }
                            else
                            {
                                //本次获取的结构备标价
                                HisXInSheSolJiaG = dCPBJ;
                                // The solved factor is a rate. Every factor except the solved one
                                // is unwound, and the solved one is then found by comparing the
                                // remaining price with the base price plus additive amounts.
                                for (int iIndex = sConColumnsCount; iIndex < QuoteDetailGrid.Columns.Count - sAddColumnsCount; iIndex++)
                                {
                                    // Each tag test in this loop also requires the column not to
                                    // be the solved factor. That factor's rate is the unknown, so
                                    // it must stay in the stripped price.
                                    string _sDataField = QuoteDetailGrid.Columns[iIndex].DataField;
                                    string _sHeaderText = QuoteDetailGrid.Columns[iIndex].HeaderText.Trim().Replace("()", "").Replace("(%)", "").Replace("(元)", "");

                                    //除法
                                    if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(JD)"))
                                    {
                                        // Both conditions are needed. A column without a dicYZZ
                                        // entry has no rate to remove, and the solved factor is
                                        // left for the formulas after the loop.
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)) && !sFSYZID.Equals(_sDataField.Substring(5)))
                                            HisXInSheSolJiaG /= (1 + dicYZZ[_sDataField.Substring(5)] / 100.0);
                                    }
                                    //不加
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(KD)"))
                                    {
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)) && !sFSYZID.Equals(_sDataField.Substring(5)))
                                            HisXInSheSolJiaG *= (1 - dicYZZ[_sDataField.Substring(5)] / 100.0);
                                    }
                                    //乘法
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(DD)"))
                                    {
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)) && !sFSYZID.Equals(_sDataField.Substring(5)))
                                            HisXInSheSolJiaG *= (1 + dicYZZ[_sDataField.Substring(5)] / 100.0);
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(MD)"))
                                    {
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)) && !sFSYZID.Equals(_sDataField.Substring(5)))
                                            HisXInSheSolJiaG /= (1 - dicYZZ[_sDataField.Substring(5)] / 100.0);
                                    }
                                    //相除
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(MP)"))
                                    {
                                        // A zero "(MP)" value sets bJCError here. The rate
                                        // formulas after the loop still run, but their result is
                                        // thrown away at the write-back.
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)) && !sFSYZID.Equals(_sDataField.Substring(5)))
                                        {
                                            if (dicYZZ[_sDataField.Substring(5)] != 0)
                                                HisXInSheSolJiaG = HisXInSheSolJiaG / dicYZZ[_sDataField.Substring(5)] * 100.0;
                                            else
                                                bJCError = true;
                                        }
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(MX)"))
                                    {
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)) && !sFSYZID.Equals(_sDataField.Substring(5)))
                                        {
                                            if (dicYZZ[_sDataField.Substring(5)] != 0)
                                                HisXInSheSolJiaG /= dicYZZ[_sDataField.Substring(5)];
                                            else
                                                bJCError = true;
                                        }
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(DX)"))
                                    {
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)) && !sFSYZID.Equals(_sDataField.Substring(5)))
                                        {
                                            if (dicYZZ[_sDataField.Substring(5)] != 0)
                                                HisXInSheSolJiaG *= dicYZZ[_sDataField.Substring(5)];
                                            else
                                                bJCError = true;
                                        }
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(SX)"))
                                    {
                                        // "(SX)" picks its direction from the sign of the stored
                                        // rate, just as in the other loops, so both loops undo the
                                        // same forward step.
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)) && !sFSYZID.Equals(_sDataField.Substring(5)))
                                        {
                                            if (dicYZZ[_sDataField.Substring(5)] >= 0)
                                            {
                                                HisXInSheSolJiaG *= (1 - dicYZZ[_sDataField.Substring(5)] / 100.0);
                                            }
                                            else
                                            {
                                                HisXInSheSolJiaG /= (1 + dicYZZ[_sDataField.Substring(5)] / 100.0);
                                            }
                                        }
                                    }
                                    // The header of the solved factor's column is kept so its own
                                    // operator tag can be looked up once the loop ends.
                                    if (sFSYZID.Equals(_sDataField.Substring(5)))
                                    {
                                        sTJYZID = _sHeaderText;
                                    }
                                    // The same skip rule as in the earlier passes keeps this
                                    // loop's column positions in step with them.
                                    string sTempFDM = _sDataField.Replace("TZYZ_", "");
                                    if (amountColumnKeys.Contains(sTempFDM))
                                        iIndex++;
                                }
                                //最终的结构备报价
                                double dZZJGBJ = dbj + dJDuQBJ;
                                // dOne holds the solved rate. It stays 0 when no tag matches the
                                // solved factor or when dicYZZ lacks sFSYZID; neither case sets
                                // bJCError, so 0 less any dicTJYZID share is written back.
                                double dOne = 0.0;
                                //计算投资后的跟踪单价
                                if (dZZJGBJ == 0 || HisXInSheSolJiaG == 0)
                                {
                                    bJCError = true;
                                }
                                else
                                {
                                    // Each tag is solved for its rate. Example for "(JD)":
                                    // stripped 110 against base 100 gives (110/100-1)*100 = 10.
                                    if (e.MasterDataSet["BjdFactorBox"].Contains(sFSYZID + "|" + sTJYZID + "(JD)"))
                                    {
                                        if (dicYZZ.ContainsKey(sFSYZID))
                                            dOne = (HisXInSheSolJiaG / dZZJGBJ - 1) * 100.0;
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(sFSYZID + "|" + sTJYZID + "(KD)"))
                                    {
                                        // "(KD)" example: base 100 and stripped price 125 give (1
                                        // - 100/125) × 100 = 20.
                                        if (dicYZZ.ContainsKey(sFSYZID))
                                            dOne = (1 - dZZJGBJ / HisXInSheSolJiaG) * 100.0;
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(sFSYZID + "|" + sTJYZID + "(DD)"))
                                    {
                                        // "(DD)" example: base 100 and stripped price 90.91 give
                                        // (100/90.91 - 1) × 100, about 10.
                                        if (dicYZZ.ContainsKey(sFSYZID))
                                            dOne = (dZZJGBJ / HisXInSheSolJiaG - 1) * 100.0;
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(sFSYZID + "|" + sTJYZID + "(MD)"))
                                    {
                                        // "(MD)" example: base 100 and stripped price 80 give (1 -
                                        // 80/100) × 100 = 20.
                                        if (dicYZZ.ContainsKey(sFSYZID))
                                            dOne = (1 - HisXInSheSolJiaG / dZZJGBJ) * 100.0;
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(sFSYZID + "|" + sTJYZID + "(MP)"))
                                    {
                                        // "(MP)" example: stripped price 50 against base 100 gives
                                        // a value of 50.
                                        if (dicYZZ.ContainsKey(sFSYZID))
                                            dOne = HisXInSheSolJiaG / dZZJGBJ * 100.0;
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(sFSYZID + "|" + sTJYZID + "(MX)"))
                                    {
                                        if (dicYZZ.ContainsKey(sFSYZID))
                                        {
                                            // "(MX)" example: stripped price 200 against base 100
                                            // gives a multiplier of 2.
                                            dOne = HisXInSheSolJiaG / dZZJGBJ;
                                        }
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(sFSYZID + "|" + sTJYZID + "(DX)"))
                                    {
                                        if (dicYZZ.ContainsKey(sFSYZID))
                                        {
                                            // "(DX)" example: base 100 and stripped price 25 give
                                            // a divisor of 4.
                                            dOne = dZZJGBJ / HisXInSheSolJiaG;
                                        }
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(sFSYZID + "|" + sTJYZID + "(SX)"))
                                    {
                                        if (dicYZZ.ContainsKey(sFSYZID))
                                        {
                                            // The sign of the rate stored before this edit picks
                                            // the formula. For a stored rate of 5, base 100 and
                                            // stripped price 125 give (1 - 100/125) × 100 = 20. A
                                            // result below zero switches the branch on the next
                                            // edit.
                                            if (dicYZZ[sFSYZID] >= 0)
                                            {
                                                dOne = (1 - dZZJGBJ / HisXInSheSolJiaG) * 100.0;
                                            }
                                            else
                                            {
                                                dOne = (HisXInSheSolJiaG / dZZJGBJ - 1) * 100.0;
                                            }
                                        }
                                    }
                                }
                                // Other factors that share the solved factor's id are already
                                // counted in the total, so their sum is subtracted to leave this
                                // column's own share.
                                if (dicTJYZID.ContainsKey(sFSYZID))
                                {
                                    // Example: a solved total of 10 with 4 already held by other
                                    // columns mapped to the same factor leaves 6 for the solved
                                    // column.
                                    WaiXiaoBaoJia = dOne - dicTJYZID[sFSYZID];
                                }
                                else
                                {
                                    // When no other column shares the solved factor's id, the
                                    // whole solved rate belongs to this column.
                                    WaiXiaoBaoJia = dOne;
                                }
                            }
                        }
                        else
                        {
                            // The forward direction starts from the base price and applies each
                            // factor. The solved additive amount is what remains between the
                            // entered price and that result.
                            if (bFSClass)
                            {
                                //本次获取的结构备标价
                                HisXInSheSolJiaG = dbj;
                                // This loop applies the tags forward from the base price, the
                                // inverse of the unwinding loops. The solved factor is additive
                                // and has no tag tested here, so no column needs to be skipped.
                                for (int iIndex = sConColumnsCount; iIndex < QuoteDetailGrid.Columns.Count - sAddColumnsCount; iIndex++)
                                {
                                    string _sDataField = QuoteDetailGrid.Columns[iIndex].DataField;
                                    string _sHeaderText = QuoteDetailGrid.Columns[iIndex].HeaderText.Trim().Replace("()", "").Replace("(%)", "").Replace("(元)", "");

                                    if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(JD)"))
                                    {
                                        // "(JD)" applied forward: base 100 at rate 10 becomes 110.
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)))
                                            HisXInSheSolJiaG *= (1 + dicYZZ[_sDataField.Substring(5)] / 100.0);
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(KD)"))
                                    {
                                        // "(KD)" applied forward divides by 1 - rate/100: base 100
                                        // at rate 20 becomes 125.
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)))
                                            HisXInSheSolJiaG /= (1 - dicYZZ[_sDataField.Substring(5)] / 100.0);
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(DD)"))
                                    {
                                        // "(DD)" applied forward divides by 1 + rate/100, which is
                                        // the 100/1.1 step in the example below.
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)))
                                            HisXInSheSolJiaG /= (1 + dicYZZ[_sDataField.Substring(5)] / 100.0);
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(MD)"))
                                    {
                                        // "(MD)" applied forward: base 100 at rate 20 becomes 80.
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)))
                                            HisXInSheSolJiaG *= (1 - dicYZZ[_sDataField.Substring(5)] / 100.0);
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(MP)"))
                                    {
                                        // "(MP)" and "(MX)" only multiply in this direction, so a
                                        // zero value is not checked here. It makes the product 0,
                                        // and the whole entered price, less the other amounts,
                                        // becomes the solved amount.
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)))
                                            HisXInSheSolJiaG *= dicYZZ[_sDataField.Substring(5)] / 100.0;
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(MX)"))
                                    {
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)))
                                            HisXInSheSolJiaG *= dicYZZ[_sDataField.Substring(5)];
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(DX)"))
                                    {
                                        // "(DX)" divides in the forward direction, so only here
                                        // does a zero value set the error flag.
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)))
                                        {
                                            if (dicYZZ[_sDataField.Substring(5)] != 0)
                                                HisXInSheSolJiaG /= dicYZZ[_sDataField.Substring(5)];
                                            else
                                                bJCError = true;
                                        }

                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(SX)"))
                                    {
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)))
                                        {
                                            // The sign of the rate picks the forward direction:
                                            // dividing by 1 - rate/100 when it is not negative,
                                            // multiplying by 1 + rate/100 when it is.
                                            if (dicYZZ[_sDataField.Substring(5)] >= 0)
                                                HisXInSheSolJiaG /= (1 - dicYZZ[_sDataField.Substring(5)] / 100.0);
                                            else
                                                HisXInSheSolJiaG *= (1 + dicYZZ[_sDataField.Substring(5)] / 100.0);
                                        }
                                    }
                                    // The same skip rule as in the other passes keeps the column
                                    // positions aligned.
                                    string sTempFDM = _sDataField.Replace("TZYZ_", "");
                                    if (amountColumnKeys.Contains(sTempFDM))
                                        iIndex++;
                                }
                                // Example: price 121, base 100, "(DD)" 10% gives 100/1.1 ≈ 90.91,
                                // and 121-90.91 = 30.09 before the other additive amounts are
                                // removed.
                                WaiXiaoBaoJia = dCPBJ - HisXInSheSolJiaG - dFSSBJ;
                            }
                            else
                            {
                                // Additive amounts are taken off first, so the percentage factors
                                // are unwound only from the remaining price.
                                double nowBJ = dCPBJ - dJDuQBJ;
                                //本次获取的结构备标价
                                HisXInSheSolJiaG = nowBJ;
                                // This loop uses the same tag rules and the same exclusion of the
                                // solved factor as the rate branch for bJJFirst. Only the start
                                // value and the base it is compared with differ.
                                for (int iIndex = sConColumnsCount; iIndex < QuoteDetailGrid.Columns.Count - sAddColumnsCount; iIndex++)
                                {
                                    string _sDataField = QuoteDetailGrid.Columns[iIndex].DataField;
                                    string _sHeaderText = QuoteDetailGrid.Columns[iIndex].HeaderText.Trim().Replace("()", "").Replace("(%)", "").Replace("(元)", "");

                                    //除法
                                    if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(JD)"))
                                    {
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)) && !sFSYZID.Equals(_sDataField.Substring(5)))
                                            HisXInSheSolJiaG /= (1 + dicYZZ[_sDataField.Substring(5)] / 100.0);
                                    }
                                    //不加
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(KD)"))
                                    {
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)) && !sFSYZID.Equals(_sDataField.Substring(5)))
                                            HisXInSheSolJiaG *= (1 - dicYZZ[_sDataField.Substring(5)] / 100.0);
                                    }
                                    //乘法
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(DD)"))
                                    {
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)) && !sFSYZID.Equals(_sDataField.Substring(5)))
                                            HisXInSheSolJiaG *= (1 + dicYZZ[_sDataField.Substring(5)] / 100.0);
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(MD)"))
                                    {
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)) && !sFSYZID.Equals(_sDataField.Substring(5)))
                                            HisXInSheSolJiaG /= (1 - dicYZZ[_sDataField.Substring(5)] / 100.0);
                                    }
                                    //相除
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(MP)"))
                                    {
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)) && !sFSYZID.Equals(_sDataField.Substring(5)))
                                        {
                                            if (dicYZZ[_sDataField.Substring(5)] != 0)
                                                HisXInSheSolJiaG = HisXInSheSolJiaG / dicYZZ[_sDataField.Substring(5)] * 100.0;
                                            else
                                                bJCError = true;
                                        }
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(MX)"))
                                    {
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)) && !sFSYZID.Equals(_sDataField.Substring(5)))
                                        {
                                            if (dicYZZ[_sDataField.Substring(5)] != 0)
                                                HisXInSheSolJiaG /= dicYZZ[_sDataField.Substring(5)];
                                            else
                                                bJCError = true;
                                        }
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(DX)"))
                                    {
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)) && !sFSYZID.Equals(_sDataField.Substring(5)))
                                        {
                                            if (dicYZZ[_sDataField.Substring(5)] != 0)
                                                HisXInSheSolJiaG *= dicYZZ[_sDataField.Substring(5)];
                                            else
                                                bJCError = true;
                                        }
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(_sDataField.Substring(5) + "|" + _sHeaderText + "(SX)"))
                                    {
                                        if (dicYZZ.ContainsKey(_sDataField.Substring(5)) && !sFSYZID.Equals(_sDataField.Substring(5)))
                                        {
                                            if (dicYZZ[_sDataField.Substring(5)] >= 0)
                                            {
                                                HisXInSheSolJiaG *= (1 - dicYZZ[_sDataField.Substring(5)] / 100.0);
                                            }
                                            else
                                            {
                                                HisXInSheSolJiaG /= (1 + dicYZZ[_sDataField.Substring(5)] / 100.0);
                                            }
                                        }
                                    }
                                    // The header of the solved factor's column is kept so the rate
                                    // formulas below can rebuild its "id|header(tag)" search text.
                                    if (sFSYZID.Equals(_sDataField.Substring(5)))
                                    {
                                        sTJYZID = _sHeaderText;
                                    }
                                    string sTempFDM = _sDataField.Replace("TZYZ_", "");
                                    if (amountColumnKeys.Contains(sTempFDM))
                                        iIndex++;
                                }
                                //最终的结构备报价(实质应当是HDJGBJ) 就是发生业务的结构备标价
                                double dZZJGBJ = dbj;
                                // Here the base is dbj alone, because the additive amounts were
                                // already taken off nowBJ before the factors were stripped.
                                double dOne = 0.0;
                                //计算投资后的跟踪单价
                                if (dZZJGBJ == 0 || HisXInSheSolJiaG == 0)
                                {
                                    // Example: an entered price equal to the additive total makes
                                    // nowBJ 0, so the stripped price is 0 and the previous factor
                                    // value is kept.
                                    bJCError = true;
                                }
                                else
                                {
                                    // The rate formulas are the same as in the bJJFirst rate
                                    // branch, applied to this branch's stripped price and base.
                                    if (e.MasterDataSet["BjdFactorBox"].Contains(sFSYZID + "|" + sTJYZID + "(JD)"))
                                    {
                                        if (dicYZZ.ContainsKey(sFSYZID))
                                            dOne = (HisXInSheSolJiaG / dZZJGBJ - 1) * 100.0;
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(sFSYZID + "|" + sTJYZID + "(KD)"))
                                    {
                                        if (dicYZZ.ContainsKey(sFSYZID))
                                            dOne = (1 - dZZJGBJ / HisXInSheSolJiaG) * 100.0;
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(sFSYZID + "|" + sTJYZID + "(DD)"))
                                    {
                                        if (dicYZZ.ContainsKey(sFSYZID))
                                            dOne = (dZZJGBJ / HisXInSheSolJiaG - 1) * 100.0;
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(sFSYZID + "|" + sTJYZID + "(MD)"))
                                    {
                                        if (dicYZZ.ContainsKey(sFSYZID))
                                            dOne = (1 - HisXInSheSolJiaG / dZZJGBJ) * 100.0;
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(sFSYZID + "|" + sTJYZID + "(MP)"))
                                    {
                                        if (dicYZZ.ContainsKey(sFSYZID))
                                            dOne = HisXInSheSolJiaG / dZZJGBJ * 100.0;
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(sFSYZID + "|" + sTJYZID + "(MX)"))
                                    {
                                        if (dicYZZ.ContainsKey(sFSYZID))
                                        {
                                            dOne = HisXInSheSolJiaG / dZZJGBJ;
                                        }
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(sFSYZID + "|" + sTJYZID + "(DX)"))
                                    {
                                        if (dicYZZ.ContainsKey(sFSYZID))
                                        {
                                            dOne = dZZJGBJ / HisXInSheSolJiaG;
                                        }
                                    }
                                    else if (e.MasterDataSet["BjdFactorBox"].Contains(sFSYZID + "|" + sTJYZID + "(SX)"))
                                    {
                                        if (dicYZZ.ContainsKey(sFSYZID))
                                        {
                                            // As in the other rate branch, the sign of the stored
                                            // rate, not of the result, picks the "(SX)" formula.
                                            if (dicYZZ[sFSYZID] >= 0)
                                            {
                                                dOne = (1 - dZZJGBJ / HisXInSheSolJiaG) * 100.0;
                                            }
                                            else
                                            {
                                                dOne = (HisXInSheSolJiaG / dZZJGBJ - 1) * 100.0;
                                            }
                                        }
                                    }
                                }
                                if (dicTJYZID.ContainsKey(sFSYZID))
                                {
                                    // Only the solved column's share is written back, the same way
                                    // as in the bJJFirst rate branch.
                                    WaiXiaoBaoJia = dOne - dicTJYZID[sFSYZID];
                                }
                                else
                                {
                                    WaiXiaoBaoJia = dOne;
                                }
                            }

                        }
                        // Only a successful solve writes the factor back, rounded to two decimals.
                        // On error the previous factor value stays on the row.
                        if (!bJCError)
                        {
                            // The factor is rounded to two decimals only when it is written. The
                            // unrounded value is used nowhere else.
                            WaiXiaoBaoJia = BraraRia.N_MISPRO.Utility.NumberUtils.RoundX(WaiXiaoBaoJia, 2);
                            // The target key puts back the "TZYZ_" prefix in front of sFSYZ, the
                            // same prefix that column keys were read without.
                            e.ResultPairs.Add("TZYZ_" + sFSYZ, WaiXiaoBaoJia + "");
                            // Each result goes both to e.ResultPairs, returned with the event, and
                            // to dicChangedField through AddChangedField. The two must be kept in
                            // step when keys or values change.
                            AddChangedField(dicChangedField, "TZYZ_" + sFSYZ, WaiXiaoBaoJia + "");
                        }
                    }
                    // After any factor solve the adjustment rate is reset to 0 and the entered
                    // price becomes the new pre-adjustment price. A later edit under a configured
                    // rule then measures against it.
                    e.ResultPairs.Add("XLXSBJDMX_TZCPBJ", "0");
                    // "".Trim() binds to the empty literal, so the text stored is just dCPBJ
                    // converted to a string.
                    e.ResultPairs.Add("XLXSBJDMX_TZQCPBJ", dCPBJ + "".Trim());
                    // The changed-field map gets the same two values as the result pairs above.
                    AddChangedField(dicChangedField, "XLXSBJDMX_TZCPBJ", "0");
                    AddChangedField(dicChangedField, "XLXSBJDMX_TZQCPBJ", dCPBJ + "".Trim());
                }
                else
                {
                    // When no factor is marked to be solved, or a quote calculation rule is
                    // configured for the category, no factor is solved for. Only the rate of
                    // change against the pre-adjustment price is recorded.
                    double dTZQCPBJ = BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_TZQCPBJ"].ToString().Trim(), 0);
                    //投资比率
                    double dTZBL = 0;
                    // A zero pre-adjustment price leaves the rate at 0 rather than dividing by
                    // zero. Example: pre 80, new 100 gives 100*(100-80)/80 = 25.
                    if (dTZQCPBJ != 0)
                        dTZBL = 100 * (dCPBJ - dTZQCPBJ) / dTZQCPBJ;
                    // The rate is rounded to 15 places and then formatted with six decimals. A
                    // rate of 25 is sent as "25.000000".
                    dTZBL = BraraRia.N_MISPRO.Utility.NumberUtils.RoundX(dTZBL, 15);
                    e.ResultPairs.Add("XLXSBJDMX_TZCPBJ", dTZBL.ToString("F6"));
                    // In this branch the pre-adjustment price itself is not rewritten, so later
                    // edits keep measuring against the same stored value.
                    AddChangedField(dicChangedField, "XLXSBJDMX_TZCPBJ", dTZBL.ToString("F6"));
                }

                //投资前总报价金额
                dTZQBJJE = BraraRia.N_MISPRO.Utility.NumberUtils.RoundX(BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0) * dCPBJ, 2);
                //投资金额
                dTZJE = BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_TZBJJE"].ToString().Trim(), 0);
				//报价金额
				dBJJE = dTZQBJJE + dTZJE;

				//毛利额			
				dLRE = 0;
                // The type code chooses how the margin is measured. "1" and "4" take the quote
                // amount less base times quantity, "2" takes the reverse, and any other code
                // leaves it at 0. The base amount is rounded to two decimals here.
                if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                    dLRE = dBJJE - BraraRia.N_MISPRO.Utility.NumberUtils.RoundX(BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0) * BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0), 2);
                else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                    dLRE = BraraRia.N_MISPRO.Utility.NumberUtils.RoundX(BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0) * BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0), 2) - dBJJE;
                else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                    dLRE = dBJJE - BraraRia.N_MISPRO.Utility.NumberUtils.RoundX(BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0) * BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0), 2);


                // This is the same margin without rounding the base amount. It feeds the margin
                // rate so the rate is not distorted by rounding.
                dtmpLRE = 0;
                // The type tests here repeat those for dLRE, and both chains must stay in step.
                // Code "3" sets neither margin and leaves both at 0.
                if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                    dtmpLRE = dBJJE - BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0) * BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0);
                else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                    dtmpLRE = BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0) * BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0) - dBJJE;
                else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                    dtmpLRE = dBJJE - BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0) * BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0);
                
                
                
                // dtmpCPJE is the base amount without rounding and dCPJE holds the same product
                // rounded to two places. Base 3.333 and quantity 3 give 9.999 in dtmpCPJE.
                dtmpCPJE = BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0) * BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0);
                dCPJE = BraraRia.N_MISPRO.Utility.NumberUtils.RoundX(BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0) * BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0), 2);
                // 报价毛利率
                dLRL = 0;
                // The rate divides by the quote amount for "1" and by the base amount for "2" and
                // "4". Code "3" is the base amount as a percentage of the quote amount. Every zero
                // divisor leaves 0. Example: quote 120, base 100 under "1" gives 20*100/120 =
                // 16.67.
                if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                {
                    // Type "1" divides the unrounded margin by the quote amount. A zero quote
                    // amount leaves the rate at 0.
                    if (dBJJE != 0)
                        dLRL = BraraRia.N_MISPRO.Utility.NumberUtils.RoundX(dtmpLRE * 100 / dBJJE, 2);

                }
                else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                {
                    // Type "2" measures the margin against the base amount. Base amount 100 and
                    // quote amount 90 give a margin of 10 and a rate of 10.
                    if (dtmpCPJE != 0)
                        dLRL = BraraRia.N_MISPRO.Utility.NumberUtils.RoundX(dtmpLRE * 100 / dtmpCPJE, 2);
                }
                else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("3"))
                {
                    // Type "3" has no margin of its own. Base amount 80 against quote amount 100
                    // gives 80.
                    if (dBJJE != 0)
                        dLRL = BraraRia.N_MISPRO.Utility.NumberUtils.RoundX(dtmpCPJE * 100 / dBJJE, 2);
                }
                else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                {
                    // Type "4" takes its margin as quote minus base, like type "1", but divides it
                    // by the base amount, like type "2". Quote 120 and base 100 give 20.
                    if (dtmpCPJE != 0)
                        dLRL = BraraRia.N_MISPRO.Utility.NumberUtils.RoundX(dtmpLRE * 100 / dtmpCPJE, 2);
                }
                //重置成本报价率
                dCLCBLRL = 0;
                // The cost rate type uses a separate code. "1" uses the cost column, while "2" to
                // "4" use the cost at quote time. Only "3" divides by the cost amount; the others
                // divide by the quote amount.
                if (bidCategory.AccessoryMaterialType.Trim().Equals("1"))
                {
                    // Type "1" takes the margin over the cost column times quantity. Quote 200,
                    // cost 30 and quantity 5 give (200 - 150) / 200 × 100 = 25.
                    double dTmp = dBJJE - BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_CLCB"].ToString().Trim(), 0) * BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0);
                    if (dBJJE != 0)
                        dCLCBLRL = BraraRia.N_MISPRO.Utility.NumberUtils.RoundX(dTmp * 100 / dBJJE, 2);
                }
                else if (bidCategory.AccessoryMaterialType.Trim().Equals("2"))
                {
                    // Type "2" uses the same formula as type "1", with the quote-time cost in
                    // place of the cost column.
                    double dTmp = dBJJE - BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim(), 0) * BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0);
                    if (dBJJE != 0)
                        dCLCBLRL = BraraRia.N_MISPRO.Utility.NumberUtils.RoundX(dTmp * 100 / dBJJE, 2);
                }
                else if (bidCategory.AccessoryMaterialType.Trim().Equals("3"))
                {
                    // Type "3" puts the margin over the cost amount. Quote 200 and cost amount 150
                    // give 50 / 150 × 100 = 33.33.
                    double dTmp = dBJJE - BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim(), 0) * BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0);
                    // The cost amount is parsed again from the row both for the zero test and for
                    // the divisor, so the two always agree.
                    if(BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim(), 0) * BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0)!=0)
                        dCLCBLRL = BraraRia.N_MISPRO.Utility.NumberUtils.RoundX(dTmp * 100 / (BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim(), 0) * BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0)), 2);
                }
                else if (bidCategory.AccessoryMaterialType.Trim().Equals("4"))
                {
                    // Type "4" gives the cost amount as a share of the quote, not a margin. Cost
                    // amount 150 and quote 200 give 75.
                    double dTmp = BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim(), 0) * BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0);
                    if (dBJJE != 0)
                        dCLCBLRL = BraraRia.N_MISPRO.Utility.NumberUtils.RoundX(dTmp * 100 / dBJJE, 2);
                }
                //公共报价累计成交率
                dJGBBJLJJCL = 0;
                // Only type "1" computes this rate, as (base amount - quantity*cost)/base
                // amount*100. Any other code leaves 0.
                if (bidCategory.QuoteAccessoryMaterialType.Trim().Equals("1"))
                {
                    // dCPJE is the rounded base amount, so this rate follows the same rounding as
                    // the margin amount dLRE.
                    if (dCPJE != 0)
                    {
                        // Example: base amount 1000 with quantity 10 and a quote-time cost of 80
                        // gives (1000 - 800) / 1000 × 100 = 20.
                        dJGBBJLJJCL = BraraRia.N_MISPRO.Utility.NumberUtils.RoundX(((dCPJE - BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0) * BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim(), 0)) / dCPJE * 100), 2);
                    }
                }
                // The ceiling price is kept in a class field as well as being used for the
                // difference below.
                dCPBJXJ = BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_CPBJXJ"].ToString().Trim(), 0);
                // This is the ceiling price minus the entered price. It is negative when the
                // entered price is above the ceiling.
                double dtmpCha = dCPBJXJ - dCPBJ;
                // Both of these columns are reset to "0" on every price or quantity edit and
                // appear only in e.ResultPairs, not in dicChangedField.
                e.ResultPairs.Add("XLXSBJDMX_BJXJKD", "0");
                e.ResultPairs.Add("XLXSBJDMX_BJXJJJ", "0");
                // The ceiling difference is sent unrounded and is added to e.ResultPairs only. A
                // ceiling of 50 and an entered price of 55 give -5.
                e.ResultPairs.Add("XJBJCE", dtmpCha + "");
                // The amount before adjustment and the total quote amount are sent as default
                // double strings, after the two-decimal rounding applied when they were computed.
                e.ResultPairs.Add("XLXSBJDMX_TZQBJJE", dTZQBJJE + "");
                e.ResultPairs.Add("XLXSBJDMX_BJJE", dBJJE + "");
                // This key has a trailing space, unlike the one passed to AddChangedField below.
                // Code reading the results by key sees two different names.
                e.ResultPairs.Add("XLXSBJDMX_BJTJCZ ", "SSBJ");
                // A zero quoteQuantity gives 0 rather than dividing by zero.
                e.ResultPairs.Add("TZHDJ", (quoteQuantity == 0 ? 0 : dBJJE / quoteQuantity) + "".Trim());
                // The rates and the margin amount are converted with the default double-to-string
                // form, not with a fixed format like the adjustment rate.
                e.ResultPairs.Add("XLXSBJDMX_JGBBJJCL", dLRL + "".Trim());
                e.ResultPairs.Add("XLXSBJDMX_JGBBJJCE", dLRE + "".Trim());
                e.ResultPairs.Add("XLXSBJDMX_CLCBJCL", dCLCBLRL + "".Trim());
                e.ResultPairs.Add("XLXSBJDMX_JGBBJLJJCL", dJGBBJLJJCL + "".Trim());

                // This flag is set to "N" on every recalculation this handler makes.
                e.ResultPairs.Add("XLXSBJDMX_CLCBJCLSDBZ", "N");
                // The changed-field map gets the same values as the result pairs above, except the
                // ceiling difference and the two columns reset to "0".
                AddChangedField(dicChangedField, "XLXSBJDMX_TZQBJJE", dTZQBJJE + "");
                AddChangedField(dicChangedField, "XLXSBJDMX_BJJE", dBJJE + "");
                // TZHDJ divides by the class field quoteQuantity, not by the row's XLXSBJDMX_BJSL
                // read earlier, so the two can differ.
                AddChangedField(dicChangedField, "TZHDJ", (quoteQuantity == 0 ? 0 : dBJJE / quoteQuantity) + "".Trim());
                AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJJCL", dLRL + "".Trim());
                AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJJCE", dLRE + "".Trim());
                AddChangedField(dicChangedField, "XLXSBJDMX_CLCBJCL", dCLCBLRL + "".Trim());
                AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJLJJCL", dJGBBJLJJCL + "".Trim());
                AddChangedField(dicChangedField, "XLXSBJDMX_CLCBJCLSDBZ", "N");
                // This call uses "XLXSBJDMX_BJTJCZ" without the trailing space found in the
                // result-pair key.
                AddChangedField(dicChangedField, "XLXSBJDMX_BJTJCZ", "SSBJ");
            }
		}
	}
}
