/*
 * Integration tests that drive the quote system's cost pages through the WebPage helper and check
 * what they show, export and write back, read through Db. Most tests build a quote with NewQuote,
 * open a page whose query string carries the quote's ids, post field values or button clicks, and
 * then assert on the returned HTML, on page field values, on a workbook flattened by Sheet, or on
 * rows read back from the database. GridRow finds which grid row holds a given material so a test
 * can name that row's inputs. Two tests call PriceFactorList methods directly and delete their
 * factor rows in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using BraraRia.N_MISPRO.Data;
using BraraRia.SalesQuote;
using SalesQuote.Tests.Helpers;
using static SalesQuote.Tests.Helpers.WebPage;
using Xunit;

namespace SalesQuote.Tests
{
    /// <summary>
    /// The material cost, cost trace, price adjustment and exception pages opened from the quote card
    /// (XLBJD_CLCBInfo, XLBJD_JGECBZSList, MaterialQuoteAdjustList, XLBJD_JGFLDInfo, XLBJD_WLHQTZList, XLBJD_FBJXQList,
    /// XLBJD_CXQSCLList, XLBJD_WGCPBJList) and their exports. One test makes its quote on the card; the others make
    /// one with SQL in the shape the card saves and costs it (NewQuote).
    /// </summary>
    public class CostTests
    {
        // ---- job 1: material cost per line, cost trace, export ----

        [Fact]
        public void MaterialCostPageListsLinesOpensTraceAndExportsCostData()
        {
            var q = NewQuote();
            // NewQuote uses the quote id as the price list id too, so JGBID and BJDID both take
            // q.Id.
            var page = new WebPage().Get("/src/XLBJD_CLCBInfo.aspx?BJDID=" + q.Id + "&JGBID=" + q.Id);
            Assert.Contains(q.Product(1), page.Html);
            Assert.Contains("材料价缺失/有用量栏目未指定材料", page.Html);       // line 2's cause, read out

            page.Post(new Dictionary<string, string> { { "grdXLBJDMX$sel", "0" } }, button: "btnHSJJ");
            Assert.Matches("gtOpen\\(\"[^\"]*XLBJD_JGECBZSList\\.aspx[^\"]*XH=1", page.Html);   // a JGE price list's trace

            // The export button leaves the file for Download to fetch from the page HTML, and
            // Sheet turns its first sheet into tab-joined lines.
            page.Post(button: "btnSJDC");
            string sheet = Sheet(Download(page.Html));
            // The tab after the product code means 11 must be the very next cell, not just appear
            // somewhere in the row.
            Assert.Contains(q.Product(1) + "\t11\t", sheet);                           // its material cost
            Assert.Matches(q.Product(2) + "\t-15\t.*\t材料价缺失", sheet);
        }

        // ---- job 2: cost trace of one product ----

        [Fact]
        public void CostTraceAddsUpTheLineCostsAndOpensThePriceAdjustment()
        {
            var q = NewQuote();
            var page = new WebPage().Get("/src/XLBJD_JGECBZSList.aspx?BJDID=" + q.Id + "&XH=1&XLXHID=" + q.Id + "&XLGGID=3*10&XLBZID=GB"
                + "&JGBID=" + q.Id + "&TZCLHQ=Y&CANEDIT=Y");
            Assert.Equal(11.0, Db.Num(page.Value("txtCLCB")));                    // 0.2*50 + 0.1*10
            Assert.Contains("CellClick('" + q.Copper + "'", page.Html);            // price cell links to the adjustment

            // The material to adjust is posted in the hidden txtBJCLID field, and btnTZJG then
            // opens the adjustment page for that material.
            page.Post(new Dictionary<string, string> { { "txtBJCLID", q.Copper } }, button: "btnTZJG");
            Assert.Matches("gtOpen\\(\"[^\"]*MaterialQuoteAdjustList\\.aspx[^\"]*BJCLID=" + q.Copper, page.Html);
        }

        // ---- job 3: price adjustment ----

        [Fact]
        public void PriceAdjustmentSavesTheEditedPriceBackIntoTheQuote()
        {
            var q = NewQuote();
            var page = new WebPage().Get(AdjustUrl(q));
            // Rows of the adjustment grid are found by their material id rather than by position,
            // because the row order is not fixed by the set-up.
            int row = GridRow(page, "DetailGrid", q.Copper);

            // Only the tax-included cell is posted, with no button; the untaxed price is worked
            // back out using the material's 13% rate.
            page.Post(new Dictionary<string, string> { { "DetailGrid$" + row + "$HSJG", "226" } });
            Assert.Equal(200.0, Db.Num(page.Value("DetailGrid$" + row + "$CLJG")), 4);  // 226 / 1.13, through CalculateField
            page.Post(new Dictionary<string, string> { { "DetailGrid$" + row + "$CLJG", "100" } });
            Assert.Equal(113.0, Db.Num(page.Value("DetailGrid$" + row + "$HSJG")), 4);  // 100 * 1.13

            page.Post(button: "btnOK");                                            // asks before recalculating
            // Without the confirmation answer the stored copper price is still NewQuote's 50, so
            // the first OK saves nothing.
            Assert.Equal(50.0, Db.Num(Db.Row("select XLXSBJDCLHQ_WSJG from XLXSBJDCLHQ where XLXSBJDCLHQ_BJDID=:p", "p", q.Id)[0]), 4);
            // __GTCONFIRM carries the answer to the question the first OK raised; IsQD=Y accepts
            // it and the save and recost go ahead.
            page.Post(new Dictionary<string, string> { { "__GTCONFIRM", "IsQD=Y" } }, button: "btnOK");
            Assert.DoesNotContain("gtMessage", page.Html);

            // Both price columns are read back: the untaxed 100 entered last and the 113 derived
            // from it on the page.
            DataRow saved = Db.Row("select XLXSBJDCLHQ_WSJG,XLXSBJDCLHQ_HSJG from XLXSBJDCLHQ where XLXSBJDCLHQ_BJDID=:p and XLXSBJDCLHQ_BJCLID=:c",
                "p", q.Id, "c", q.Copper);
            Assert.Equal(100.0, Db.Num(saved[0]), 4);
            Assert.Equal(113.0, Db.Num(saved[1]), 4);
            // The quote header's XLXSBJD_TJ reads 100 after the save, the same figure as the
            // copper price just entered.
            Assert.Equal(100.0, Db.Num(Db.Row("select XLXSBJD_TJ from XLXSBJD where XLXSBJD_BJDID=:p", "p", q.Id)[0]), 4);
            // recosted with the saved price: line 1 costs 0.2*100 + 0.1*10 = 21 a metre and on a JGE list sells at its cost,
            // 2100; line 2 (0.3*100, its compound unpriced) is carried at -30, -1500; the quote's total is 600
            DataRow line = Db.Row("select XLXSBJDMX_BJDHQCLCB,XLXSBJDMX_BJJE from XLXSBJDMX where XLXSBJDMX_BJDID=:p and XLXSBJDMX_XH=1", "p", q.Id);
            Assert.Equal(21.0, Db.Num(line[0]), 4);
            Assert.Equal(2100.0, Db.Num(line[1]), 4);
            Assert.Equal(600.0, Db.Num(Db.Row("select XLXSBJD_ZJE from XLXSBJD where XLXSBJD_BJDID=:p", "p", q.Id)[0]), 4);
        }

        /// <summary>
        /// Unlike the other quote tests, this one makes its quote through the list and card pages
        /// so the card itself sets the tax-included flag and saves the rows.
        /// </summary>
        [Fact]
        public void ATaxIncludedQuoteFromTheCardIsRecostedFromTheTaxIncludedPrice()
        {
            // a category on a product price list (JGE) that fetches its own material prices; its product takes 0.2 Kg of copper
            string c = Db.UniquePrefix("TX"), copper = c + "T";
            // The category names its own id as its price list (XLXSBJFL_JGBIDS) and has
            // XLXSBJFL_TZCLHQ set to 'Y', matching the category NewQuote inserts.
            Db.Exec("insert into XLXSBJFL (XLXSBJFL_BJFLID,XLXSBJFL_BJFLMC,XLXSBJFL_TYBZ,XLXSBJFL_XSXH,XLXSBJFL_BJBM,XLXSBJFL_BJJCLLX,XLXSBJFL_LJJCLLX,"
                + "XLXSBJFL_CPBJMRXSWS,XLXSBJFL_JGBTJYSS,XLXSBJFL_JGBIDS,XLXSBJFL_MYHSSX,XLXSBJFL_TZCLHQ,XLXSBJFL_MXBH)"
                + " values (:c,:c,'N',0,:c,'1','1','2','0',:c,'200','Y','JGE')", "c", c);
            Db.Exec("insert into XLXSJGB (XLXSJGB_JGBID,XLXSJGB_JGBMC,XLXSJGB_MXBH,XLXSJGB_TJYS,XLXSJGB_YXQS) values (:c,:c,'JGE','0','2020-01-01')", "c", c);
            // A GS row with the same id gives the card a value to choose in both InstitutionCombo
            // and SalesUnitComboBox.
            Db.Exec("insert into GS (GS_SYDWID,GS_GSMC) values (:c,:c)", "c", c);
            // Copper with a 13% rate (XLXSBJCL_ZZSL), so 100 untaxed becomes 113 with tax.
            Db.Exec("insert into XLXSBJCL(XLXSBJCL_BJCLID,XLXSBJCL_BJCLMC,XLXSBJCL_BJHQ,XLXSBJCL_ZZSL,XLXSBJCL_JGYBJCLID,XLXSBJCL_TYBZ) values (:t,'铜','1',13,' ','N')", "t", copper);
            Db.Exec("insert into XLXSCLHQ(XLXSCLHQ_BJCLID,XLXSCLHQ_JGBID,XLXSCLHQ_WSJG,XLXSCLHQ_HSJG,XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF,XLXSCLHQ_YXQS)"
                + " values (:t,'ZZZZZZZZ',50,56.5,0,0,'2024-01-01')", "t", copper);
            // Product c at spec 3*10 takes 0.2 in column 01 with a price ratio of 1; column 01 is
            // tied to copper on the next insert.
            Db.Exec("insert into XLXSCLQD(XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID,XLXSCLQD_JGCZBID,XLXSCLQD_JGCZBBBID,"
                + "XLXSCLQD_JGCZBXH,XLXSCLQD_DRHH,XLXSCLQD_WPID,XLXSCLQD_SL01,XLXSCLQD_SHL01,XLXSCLQD_CLJGBL01) values (:c,'3*10',' ',' ',:c,'1',1,1,'ZZZZ',0.2,0,1)", "c", c);
            Db.Exec("insert into XLJGCZBLM(XLJGCZBLM_JGCZBID,XLJGCZBLM_JGCZBBBID,XLJGCZBLM_CLQDL,XLJGCZBLM_BJCLID) values (:c,'1','第01列',:t)", "c", c, "t", copper);
            // Module access is granted before any page is opened.
            Db.AllowModule(100860024);

            // a user makes the quote on the card: new, category, price list, sales unit, tax included, a line, save
            var list = new WebPage().Get("/src/XLBJDList.aspx");
            // btnNew does not return the card; the card's URL is taken from the page the list asks
            // to open.
            list.Post(button: "btnNew");
            var card = new WebPage().Get(list.OpenedUrl("XLBJDInfo.aspx"));
            // Each combo change is posted with its own eventTarget so the card handles that change
            // before the next field is set.
            card.Post(new Dictionary<string, string> { { "CategoryCombo", c } }, eventTarget: card.FieldName("CategoryCombo"));
            card.Post(new Dictionary<string, string> { { "InstitutionCombo", c }, { "SalesUnitComboBox", c } }, eventTarget: card.FieldName("InstitutionCombo"));
            // Ticking BaseQuoteCheck is what makes the saved quote tax-included, which the
            // XLXSBJD_JZBJHS check below confirms.
            card.Post(new Dictionary<string, string> { { "BaseQuoteCheck", "on" } }, eventTarget: card.FieldName("BaseQuoteCheck"));
            card.Post(eventTarget: card.GridName("QuoteDetailGrid"), eventArgument: "Add");
            card.Post(new Dictionary<string, string> { { "QuoteDetailGrid$0$XLXSBJDMX_XLXHID", c }, { "QuoteDetailGrid$0$XLXSBJDMX_XLGGID", "3*10" },
                { "QuoteDetailGrid$0$XLXSBJDMX_BJSL", "100" }, { "QuoteDetailGrid$0$XLXSBJDMX_JGBBJ", "30" } });
            card.Post(button: "btnSave");
            card.AssertNoError();
            // The new quote's id is read from the card, because the card, not the test, creates
            // it.
            string id = card.Value("txtBJDID");
            Assert.Equal("Y", Db.Value("select XLXSBJD_JZBJHS from XLXSBJD where XLXSBJD_BJDID=:p", "p", id));

            // in Edit, the price menu opens the adjustment; copper goes to 100, 113 with tax, and OK recosts the quote
            card.Post(button: "btnEdit");
            // The adjustment is reached through the card's price menu item CLHQTZ, only after the
            // card is put into Edit.
            card.ChooseMenuItem("btnPriceHistory", "CLHQTZ");
            var page = new WebPage().Get(card.OpenedUrl("MaterialQuoteAdjustList.aspx"));
            int row = GridRow(page, "DetailGrid", copper);
            // Only the untaxed price is entered, which the page carries to 113 with tax.
            page.Post(new Dictionary<string, string> { { "DetailGrid$" + row + "$CLJG", "100" } });
            page.Post(button: "btnOK");
            page.Post(new Dictionary<string, string> { { "__GTCONFIRM", "IsQD=Y" } }, button: "btnOK");
            page.AssertNoError();
            // Because the quote is tax-included, the recost uses 113 rather than 100, so the line
            // costs 0.2*113 = 22.6 and not 20.
            Assert.Equal(22.6, Db.Num(Db.Row("select XLXSBJDMX_BJDHQCLCB from XLXSBJDMX where XLXSBJDMX_BJDID=:p", "p", id)[0]), 4);   // 0.2 * 113
        }

        [Fact]
        public void ProcessedMaterialBreakdownConvertsTheFeeBothWays()
        {
            var q = NewQuote();
            // The query string passes the rate (ZZSL=13), the base material's untaxed and taxed
            // prices (50 and 56) and a ratio of 1 for copper, which NewQuote makes the processed
            // material's base.
            string url = "/src/XLBJD_JGFLDInfo.aspx?BJCLID=" + q.Processed + "&BJDID=" + q.Id + "&ZZSL=13&CLJG=0&HSJG=0&WSJGF=0&HSJGF=0"
                + "&JCCLJG=50&JCHSJG=56&JGBL1=1&JGYBJCLID1=" + q.Copper;
            var page = new WebPage().Get(url);
            // Posting with the field as eventTarget makes the page recalculate the other three
            // price boxes from this fee.
            page.Post(new Dictionary<string, string> { { "txtJGLWSJGF", "100" } }, eventTarget: page.FieldName("txtJGLWSJGF"));
            Assert.Equal(113.0, Db.Num(page.Value("txtJGLHSJGF")), 4);            // fee with tax: 100 * 1.13
            Assert.Equal(150.0, Db.Num(page.Value("txtJGLCLJG")), 4);             // 100 + 50*1
            Assert.Equal(169.0, Db.Num(page.Value("txtJGLHSJG")), 4);             // 113 + 56*1

            // The reverse direction: a tax-included fee is posted and the untaxed fee and total
            // are worked back.
            page.Post(new Dictionary<string, string> { { "txtJGLHSJGF", "226" } }, eventTarget: page.FieldName("txtJGLHSJGF"));
            Assert.Equal(200.0, Db.Num(page.Value("txtJGLWSJGF")), 4);            // 226 / 1.13
            // The new untaxed fee plus the base part: 200 + 50*1 = 250.
            Assert.Equal(250.0, Db.Num(page.Value("txtJGLCLJG")), 4);
        }

        [Fact]
        public void ProcessedMaterialBreakdownStoresTheShownBasePrices()
        {
            var q = NewQuote();
            // The same breakdown as the test above, with CLVID=1 added and the fee entered before
            // confirming.
            var page = new WebPage().Get("/src/XLBJD_JGFLDInfo.aspx?BJCLID=" + q.Processed + "&BJDID=" + q.Id + "&CLVID=1&ZZSL=13&CLJG=0&HSJG=0&WSJGF=0&HSJGF=0"
                + "&JCCLJG=50&JCHSJG=56&JGBL1=1&JGYBJCLID1=" + q.Copper);
            page.Post(new Dictionary<string, string> { { "txtJGLWSJGF", "100" } }, eventTarget: page.FieldName("txtJGLWSJGF"));
            // btnQR stores the breakdown, which is read back through the V_XLXSBJDCLHQ view.
            page.Post(button: "btnQR");
            DataRow row = Db.Row("select V_XLXSBJDCLHQ_WSJG,V_XLXSBJDCLHQ_WSJG1,V_XLXSBJDCLHQ_HSJG1 from V_XLXSBJDCLHQ where V_XLXSBJDCLHQ_BJDID=:p and V_XLXSBJDCLHQ_BJCLID=:c",
                "p", q.Id, "c", q.Processed);
            Assert.Equal(150.0, Db.Num(row[0]), 4);                                 // 100 + 50*1
            Assert.Equal(50.0, Db.Num(row[1]), 4);                                  // the base prices shown, not 0
            Assert.Equal(56.0, Db.Num(row[2]), 4);
        }

        [Fact]
        public void PriceAdjustmentOfAQuoteWithNoStoredPricesIsSaved()
        {
            var q = NewQuote();
            // The quote's stored material prices are removed, so the adjustment has no existing
            // row for copper and must save it as a new one.
            Db.Exec("delete from XLXSBJDCLHQ where XLXSBJDCLHQ_BJDID=:p", "p", q.Id);
            var page = new WebPage().Get(AdjustUrl(q));
            int row = GridRow(page, "DetailGrid", q.Copper);
            page.Post(new Dictionary<string, string> { { "DetailGrid$" + row + "$CLJG", "100" } });
            page.Post(button: "btnOK");
            page.Post(new Dictionary<string, string> { { "__GTCONFIRM", "IsQD=Y" } }, button: "btnOK");
            page.AssertNoError();
            // The copper row is read back at the 100 just entered, which shows the save wrote a
            // row.
            Assert.Equal(100.0, Db.Num(Db.Row("select XLXSBJDCLHQ_WSJG from XLXSBJDCLHQ where XLXSBJDCLHQ_BJDID=:p and XLXSBJDCLHQ_BJCLID=:c",
                "p", q.Id, "c", q.Copper)[0]), 4);
        }

        [Fact]
        public void GoodsPricesOfTheQuoteConvertAndListOneMaterial()
        {
            var q = NewQuote();
            // BJRQ is the quote date, 2024-05-01, inside the goods price's validity, which starts
            // on 2024-01-01.
            var page = new WebPage().Get("/src/XLBJD_WLHQTZList.aspx?BJDID=" + q.Id + "&BJRQ=2024-05-01");
            int row = GridRow(page, "GridQuoteItems", q.Goods);
            page.Post(new Dictionary<string, string> { { "GridQuoteItems$" + row + "$WSJG", "100" } });
            // 100 * 1.13 = 113, worked out on the page without any button being pressed.
            Assert.Equal(113.0, Db.Num(page.Value("GridQuoteItems$" + row + "$HSJG")), 4);

            // The goods price list for the compound lists the goods item NewQuote links to it, on
            // the same date.
            var list = new WebPage().Get("/src/XLBJD_WLHQList.aspx?BJCLID=" + q.Compound + "&BJRQ=2024-05-01");
            Assert.Contains(q.Goods, list.Html);
            // RowOf narrows the match to the goods item's own row before looking for the price
            // cell.
            Assert.Matches(">10(\\.0+)?<", RowOf(list.Html, q.Goods));              // the list price on the quote date
        }

        [Fact]
        public void RecostingAPastQuoteFromItsOwnPricesTakesTheGoodsDayPriceOfTheQuoteDate()
        {
            var q = NewQuote();                                                      // dated 2024-05-01
            Db.Exec("update XLXSWLHQ set XLXSWLHQ_YXQZ='2024-12-31' where XLXSWLHQ_WLID=:w", "w", q.Goods);   // its goods price at 10 has since ended
            // UpdateCLSH is run on the quote directly and writes XLXSCLQD_JGBWSCB, the value the
            // next line reads back.
            XLBJDCalcUtils.UpdateCLSH(Db.Erp, new SqlBuilder(Db.Erp), q.Id, q.Id, "");
            // The goods price of 10 is still valid on 2024-05-01 after the change, so the compound
            // is priced and the cost stays 11.
            Assert.Equal(11.0, Db.Num(Db.Row("select XLXSCLQD_JGBWSCB from XLXSCLQD where XLXSCLQD_XLXHID=:p and XLXSCLQD_XLGGID='3*10'",
                "p", q.Id)[0]), 4);                                                 // 0.2*50 + 0.1*10, not marked missing
        }

        // ---- price list factors ----

        [Fact]
        public void AWeightFactorTakesTheWeightOfTheApprovedMaterialListOnly()
        {
            // a list line whose factor JZ07 (kind 8) is 200 a tonne; its approved material list weighs it 500,
            // another list holding the same product is still in approval (node 0010) and weighs it 800
            string p = Db.UniquePrefix("WF");
            // A price list line for product p at spec 3*10, quoted by the Km.
            Db.Exec("insert into XLXSJGBMX (XLXSJGBMX_JGBID,XLXSJGBMX_XH,XLXSJGBMX_XLXHID,XLXSJGBMX_XLGGID,XLXSJGBMX_XLBZID,XLXSJGBMX_DYDJID,XLXSJGBMX_JLDW)"
                + " values (:p,1,:p,'3*10',' ',' ','Km')", "p", p);
            Db.Exec("insert into XLXSTZYZ (XLXSTZYZ_YZID,XLXSTZYZ_YZMC,XLXSTZYZ_MXBH,XLXSTZYZ_TJYS,XLXSTZYZ_JGBID) values ('JZ07',:p,'JZJ','8',:p)", "p", p);
            // The factor value of 200 is stored in the kind-8 table XLXSJGBYZZ8 for this product
            // and spec.
            Db.Exec("insert into XLXSJGBYZZ8 (XLXSJGBYZZ8_JGBID,XLXSJGBYZZ8_YZID,XLXSJGBYZZ8_XLXHID,XLXSJGBYZZ8_XLGGID,XLXSJGBYZZ8_XLBZID,XLXSJGBYZZ8_DYDJID,XLXSJGBYZZ8_YZZ)"
                + " values (:p,'JZ07',:p,'3*10',' ',' ',200)", "p", p);
            // Two material lists hold the same product: p's list, with XLXSCLQD_WPID 'ZZZZ' and
            // weight 500, and p+"Q"'s list, with XLXSCLQD_WPID '0010' and weight 800.
            Db.Exec("insert into XLXSCLQD (XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID,XLXSCLQD_JGCZBID,XLXSCLQD_JGCZBBBID,XLXSCLQD_WPID,XLXSCLQD_CLZL)"
                + " values (:p,'3*10',' ',' ',:p,'1','ZZZZ',500),(:p,'3*10',' ',' ',:q,'1','0010',800)", "p", p, "q", p + "Q");
            // Only the XLXSTZYZ rows are removed afterwards; the other rows stay under their own
            // prefix.
            try
            {
                BraraRia.SalesQuote.PriceFactorList.AddPriceFactors(Db.Erp, "JGE", p, "", "", "", "", "", "JZ07", "", true, "", "", 0);
                // Using the 800 list would give 200 * 800 / 1000 = 160, so 100 shows the 500
                // weight alone was taken.
                Assert.Equal(100.0, Db.Num(Db.Value("select XLXSJGBYZZ0_YZZ07 from XLXSJGBYZZ0 where XLXSJGBYZZ0_JGBID=:p", "p", p)), 4);  // 200 * 500 / 1000
            }
            finally { Db.Exec("delete from XLXSTZYZ where XLXSTZYZ_JGBID=:p", "p", p); }
        }

        [Fact]
        public void RepricingAListAgainKeepsItsUnitFactorsConvertedOnce()
        {
            // a list quoted by the km with a fixed-amount factor JZ06 of 5000 a km; its line is sold by the metre: 5 a metre
            string p = Db.UniquePrefix("JJ");
            Db.Exec("insert into XLXSJGB (XLXSJGB_JGBID,XLXSJGB_JGBMC,XLXSJGB_MXBH,XLXSJGB_TJYS,XLXSJGB_YXQS) values (:p,:p,'JGE','0','2020-01-01')", "p", p);
            // The line is priced by the metre (XLXSJGBMX_JLDW 'M'), while the factor is given per
            // km.
            Db.Exec("insert into XLXSJGBMX (XLXSJGBMX_JGBID,XLXSJGBMX_XH,XLXSJGBMX_XLXHID,XLXSJGBMX_XLGGID,XLXSJGBMX_XLBZID,XLXSJGBMX_DYDJID,XLXSJGBMX_JLDW,"
                + "XLXSJGBMX_WSJJ,XLXSJGBMX_HSJJ) values (:p,1,:p,'3*10',' ',' ','M',10,10)", "p", p);
            Db.Exec("insert into XLXSTZYZ (XLXSTZYZ_YZID,XLXSTZYZ_YZMC,XLXSTZYZ_MXBH,XLXSTZYZ_JJFS,XLXSTZYZ_TJYZID,XLXSTZYZ_TJYS,XLXSTZYZ_JGBID)"
                + " values ('JZ06',:p,'JZJ','JJ','JZ06',' ',:p)", "p", p);
            Db.Exec("insert into XLXSJGBYZ (XLXSJGBYZ_JGBID,XLXSJGBYZ_YZID) values (:p,'JZ06')", "p", p);
            // The factor's amount is 5000, kept in XLXSJGBYZZ for the list as a whole.
            Db.Exec("insert into XLXSJGBYZZ (XLXSJGBYZZ_JGBID,XLXSJGBYZZ_YZID,XLXSJGBYZZ_YZZ) values (:p,'JZ06',5000)", "p", p);
            try
            {
                // Running the repricing twice catches a second run dividing again, which would
                // give 0.005 instead of 5.
                for (int run = 1; run <= 2; run++)
                {
                    // The last argument, "KM", is the list's quoting unit, so the km amount is
                    // turned into a per-metre one.
                    BraraRia.SalesQuote.PriceFactorList.DoCPJJ(Db.Erp, "JGE", p, true, 2, "", WebPage.UserId, "Admin", "KM");
                    // 5000 / 1000 = 5 a metre, expected after each run.
                    Assert.Equal(5.0, Db.Num(Db.Value("select XLXSJGBYZZ0_YZZ06 from XLXSJGBYZZ0 where XLXSJGBYZZ0_JGBID=:p", "p", p)), 4);
                }
            }
            finally { Db.Exec("delete from XLXSTZYZ where XLXSTZYZ_JGBID=:p", "p", p); }
        }

        // ---- job 4: exceptions ----

        [Fact]
        public void ExceptionPagesShowTheLineWithAMissingCostAndItsUnpricedMaterial()
        {
            var q = NewQuote();
            var page = new WebPage().Get("/src/XLBJD_FBJXQList.aspx?BJDID=" + q.Id);
            Assert.Contains(q.Product(2), page.Html);                               // a negative list price
            Assert.Contains(q.Product(3), page.Html);                               // no material cost
            Assert.DoesNotContain(q.Product(1), page.Html);
            Assert.Contains("材料价缺失/有用量栏目未指定材料", page.Html);

            var missing = new WebPage().Get("/src/XLBJD_CXQSCLList.aspx?BJDID=" + q.Id + "&XH=2&XLXHID=" + q.Id + "&XLGGID=3*16&XLBZID=GB");
            Assert.Matches(">15(\\.0+)?<", RowOf(missing.Html, q.Copper));           // 0.3 * 50
            Assert.Matches(">0(\\.0+)?<", RowOf(missing.Html, q.Compound));          // no goods item, no price
        }

        [Fact]
        public void PurchasedProductsAreFlaggedAndExported()
        {
            var q = NewQuote();
            var page = new WebPage().Get("/src/XLBJD_WGCPBJList.aspx?BJDID=" + q.Id + "&WGCPTZBZ=Y&BJRQ=2024-05-01");
            Assert.Contains(q.Product(3), page.Html);                               // no list price
            Assert.DoesNotContain(q.Product(1), page.Html);
            Assert.DoesNotContain(q.Product(2), page.Html);

            // The checkbox's full posted name carries a prefix, so it is taken from the HTML
            // rather than written out.
            string box = Regex.Match(page.Html, "name=\"([^\"]*chkWGCP)\"").Groups[1].Value;
            page.Post(new Dictionary<string, string> { { "grdGrid$sel", "0" }, { box, "on" } }, eventTarget: box);
            Assert.Equal("Y", Db.Value("select XLXSBJDMX_WGCPBZ from XLXSBJDMX where XLXSBJDMX_BJDID=:p and XLXSBJDMX_XH=3", "p", q.Id));

            page.Post(button: "btnDCWGCP");
            string sheet = Sheet(Download(page.Html));                              // the flagged lines, prices left to fill
            // Product, quantity 10 and a price of 0 left to fill, in adjacent cells.
            Assert.Contains(q.Product(3) + "\t10\t0", sheet);
            Assert.DoesNotContain(q.Product(1), sheet);
        }

        #region quote set-up and helpers

        /// <summary>
        /// Holds the ids NewQuote makes, all formed from one prefix, so each test finds its own
        /// rows.
        /// </summary>
        class Quote
        {
            public string Id, Copper, Compound, Processed, Goods;
            public string Product(int xh) { return "CP" + Id + "-" + xh; }
        }

        /// <summary>
        /// A quote on a JGE price list, its rows as the card writes them when it saves and costs a quote: line 1 costs 0.2 Kg of copper at 50 and 0.1 Kg of compound, supplied by a goods item at 10; line 2's compound
        /// has no goods item, so its cost is marked missing ("A,") and carried negative; line 3 has no material list and
        /// no list price (a purchased product).
        /// </summary>
        static Quote NewQuote()
        {
            string id = Db.UniquePrefix("Q");
            // The material and goods ids add a one-letter suffix to the quote id.
            var q = new Quote { Id = id, Copper = id + "T", Compound = id + "J", Processed = id + "P", Goods = id + "W" };
            // Copper and the processed copper rod have XLXSBJCL_BJHQ '1', the compound has '2';
            // the rod names copper as its base material.
            Db.Exec("insert into XLXSBJCL(XLXSBJCL_BJCLID,XLXSBJCL_BJCLMC,XLXSBJCL_BJHQ,XLXSBJCL_ZZSL,XLXSBJCL_JGYBJCLID,XLXSBJCL_TYBZ)"
                + " values (:t,'铜','1',13,' ','N'),(:j,'绝缘料','2',13,' ','N'),(:p,'铜杆','1',13,:t,'N')",
                "t", q.Copper, "j", q.Compound, "p", q.Processed);
            // Copper's list price: 50 untaxed, 56.5 taxed, from 2024-01-01.
            Db.Exec("insert into XLXSCLHQ(XLXSCLHQ_BJCLID,XLXSCLHQ_JGBID,XLXSCLHQ_WSJG,XLXSCLHQ_HSJG,XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF,XLXSCLHQ_YXQS)"
                + " values (:t,'ZZZZZZZZ',50,56.5,0,0,'2024-01-01')", "t", q.Copper);
            // Ties the compound to the goods item, which is the source of the compound's price of
            // 10.
            Db.Exec("insert into XLXSBJCLWL(XLXSBJCLWL_BJCLID,XLXSBJCLWL_WLID,XLXSBJCLWL_JGYWLID) values (:j,:w,'-')", "j", q.Compound, "w", q.Goods);
            Db.Exec("insert into WL(WL_WLID,WL_MC,WL_GG,WL_CL) values (:w,'绝缘料','JY','PVC')", "w", q.Goods);
            // The goods price has no end date here; the past-quote test sets one afterwards.
            Db.Exec("insert into XLXSWLHQ(XLXSWLHQ_WLID,XLXSWLHQ_JGBID,XLXSWLHQ_WSJG,XLXSWLHQ_HSJG,XLXSWLHQ_WSJGF,XLXSWLHQ_HSJGF,XLXSWLHQ_YXQS)"
                + " values (:w,' ',10,11.3,0,0,'2024-01-01')", "w", q.Goods);
            // its category fetches its own material prices on a product price list (JGE)
            Db.Exec("insert into XLXSBJFL (XLXSBJFL_BJFLID,XLXSBJFL_BJFLMC,XLXSBJFL_TYBZ,XLXSBJFL_XSXH,XLXSBJFL_BJBM,XLXSBJFL_BJJCLLX,XLXSBJFL_LJJCLLX,"
                + "XLXSBJFL_CPBJMRXSWS,XLXSBJFL_JGBTJYSS,XLXSBJFL_JGBIDS,XLXSBJFL_MYHSSX,XLXSBJFL_TZCLHQ,XLXSBJFL_MXBH)"
                + " values (:p,:p,'N',0,:p,'1','1','2','0',:p,'200','Y','JGE')", "p", id);
            Db.Exec("insert into XLXSJGB (XLXSJGB_JGBID,XLXSJGB_JGBMC,XLXSJGB_MXBH,XLXSJGB_TJYS,XLXSJGB_YXQS) values (:p,:p,'JGE','0','2020-01-01')", "p", id);
            // Dated 2024-05-01 and not tax-included (XLXSBJD_JZBJHS 'N'), unlike the quote the
            // card test saves.
            Db.Exec("insert into XLXSBJD(XLXSBJD_BJDID,XLXSBJD_BJFLID,XLXSBJD_JGBID,XLXSBJD_BJRQ,XLXSBJD_JZBJHS) values (:p,:p,:p,'2024-05-01','N')", "p", id);
            // the quote's own copper price, as saving the quote stores it
            Db.Exec("insert into XLXSBJDCLHQ(XLXSBJDCLHQ_BJDID,XLXSBJDCLHQ_BJCLID,XLXSBJDCLHQ_WSJG,XLXSBJDCLHQ_HSJG,XLXSBJDCLHQ_WSJGF,XLXSBJDCLHQ_HSJGF)"
                + " values (:p,:t,50,56.5,0,0)", "p", id, "t", q.Copper);
            // Line amounts are quantity times price: 100*11 = 1100, 50*(-15) = -750 and 10*0 = 0.
            Db.Exec("insert into XLXSBJDMX(XLXSBJDMX_BJDID,XLXSBJDMX_XH,XLXSBJDMX_XSSX,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,"
                + "XLXSBJDMX_DYDJID,XLXSBJDMX_XLYSID,XLXSBJDMX_BJCP,XLXSBJDMX_JLDW,XLXSBJDMX_BJSL,XLXSBJDMX_JGBBJ,XLXSBJDMX_JGBJJ,"
                + "XLXSBJDMX_BJDHQCLCB,XLXSBJDMX_CLCB,XLXSBJDMX_JSYCBZ,XLXSBJDMX_WGCPBZ,XLXSBJDMX_JGFBZ,"
                + "XLXSBJDMX_CPBJ,XLXSBJDMX_BJJE,XLXSBJDMX_CLCBJCL,XLXSBJDMX_CLCBJCLSDBZ,XLXSBJDMX_BJSDBZ) values"
                + " (:p,1,1,:p,'3*10','GB',' ',' ',:c1,'M',100,11,11,11,11,' ','N','N',11,1100,0,'N','N'),"
                + " (:p,2,2,:p,'3*16','GB',' ',' ',:c2,'M',50,-15,-15,-15,-15,'A,','N','N',-15,-750,0,'N','N'),"
                + " (:p,3,3,:p,'3*25','GB',' ',' ',:c3,'M',10,0,0,0,0,' ','N','N',0,0,0,'N','N')",
                "p", id, "c1", q.Product(1), "c2", q.Product(2), "c3", q.Product(3));
            // the lines' material costs: a goods-supplied column is "material|goods", "material|" when no goods supplies it
            Db.Exec("insert into XLXSBJDCLCB(XLXSBJDCLCB_BJDID,XLXSBJDCLCB_XH,XLXSBJDCLCB_CLID01,XLXSBJDCLCB_CLSL01,XLXSBJDCLCB_CLDJ01,"
                + "XLXSBJDCLCB_CLID02,XLXSBJDCLCB_CLSL02,XLXSBJDCLCB_CLDJ02) values (:p,1,:t,0.2,50,:jw,0.1,10),(:p,2,:t,0.3,50,:j,0.1,0)",
                "p", id, "t", q.Copper, "jw", q.Compound + "|" + q.Goods, "j", q.Compound + "|");
            // the material lists: column 01 is copper, column 02 the compound, supplied by the goods item on line 1 only
            Db.Exec("insert into XLXSCLQD(XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID,XLXSCLQD_JGCZBID,XLXSCLQD_JGCZBBBID,"
                + "XLXSCLQD_JGCZBXH,XLXSCLQD_DRHH,XLXSCLQD_WPID,XLXSCLQD_SL01,XLXSCLQD_SHL01,XLXSCLQD_CLJGBL01,XLXSCLQD_SL02,XLXSCLQD_SHL02,XLXSCLQD_CLJGBL02)"
                + " values (:p,'3*10','GB',' ',:p,'1',1,1,'ZZZZ',0.2,0,1,0.1,0,1),(:p,'3*16','GB',' ',:p,'1',2,2,'ZZZZ',0.3,0,1,0.1,0,1)", "p", id);
            // Maps material list column 01 to copper and column 02 to the compound for this list's
            // version '1'.
            Db.Exec("insert into XLJGCZBLM(XLJGCZBLM_JGCZBID,XLJGCZBLM_JGCZBBBID,XLJGCZBLM_CLQDL,XLJGCZBLM_BJCLID) values (:p,'1','第01列',:t),(:p,'1','第02列',:j)",
                "p", id, "t", q.Copper, "j", q.Compound);
            Db.Exec("insert into XLXSCLQDWL(XLXSCLQDWL_JGCZBID,XLXSCLQDWL_JGCZBBBID,XLXSCLQDWL_JGCZBXH,XLXSCLQDWL_DRHH,XLXSCLQDWL_WLID02)"
                + " values (:p,'1',1,1,:w)", "p", id, "w", q.Goods);
            return q;
        }

        static string AdjustUrl(Quote q)
        {
            // The quote id fills BJFLID, BJDID and JGBID, because NewQuote uses it for the
            // category, the quote and the price list; copper is passed as both TBJCLID and BJCLID.
            return "/src/MaterialQuoteAdjustList.aspx?BJFLID=" + q.Id + "&BJDID=" + q.Id + "&BJRQ=2024-05-01&JGBID=" + q.Id + "&BJDHQLY=1&HSBZ=N"
                + "&TBJCLID=" + q.Copper + "&BJCLID=" + q.Copper;
        }

        /// <summary>The row index of the editable grid whose material id input holds the value.</summary>
        static int GridRow(WebPage page, string grid, string value)
        {
            // First pass: a posted field whose name contains "$grid$n$" and whose trimmed value
            // equals the material gives row n.
            foreach (var kv in page.Fields)
            {
                Match m = Regex.Match(kv.Key, "\\$" + grid + "\\$(\\d+)\\$");
                if (m.Success && kv.Value.Trim() == value) return int.Parse(m.Groups[1].Value);
            }
            // Fallback for grids that show the id as text: the first tr with a data-row attribute
            // whose content, before its closing tag, contains the value.
            Match r = Regex.Match(page.Html, "<tr[^>]*data-row=\"(\\d+)\"[^>]*>(?:(?!</tr>).)*" + Regex.Escape(value), RegexOptions.Singleline);
            // Fails the test with the missing value and grid named, rather than a parse error.
            Assert.True(r.Success, value + " is not in " + grid);
            return int.Parse(r.Groups[1].Value);
        }

        /// <summary>The first sheet of an Excel file: a line a row, its cells' text joined by tabs.</summary>
        static string Sheet(byte[] file)
        {
            // WorkbookFactory reads either Excel format from the bytes; only sheet 0 is used.
            var sheet = NPOI.SS.UserModel.WorkbookFactory.Create(new System.IO.MemoryStream(file)).GetSheetAt(0);
            var rows = new List<string>();
            for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
            {
                // A row that does not exist still adds an empty line, so line positions follow the
                // sheet's row numbers.
                var row = sheet.GetRow(r);
                var cells = new List<string>();
                // row.Cells holds only cells that exist, so a blank cell in the middle is skipped
                // and later cells move left in the joined text.
                if (row != null) foreach (var c in row.Cells) cells.Add(c.ToString());
                rows.Add(string.Join("\t", cells));
            }
            return string.Join("\n", rows);
        }

        #endregion
    }
}
