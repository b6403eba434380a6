/*
 * Tests drive the quote module's batch, price-difference and collision pages through the WebPage
 * helper and check both the rendered HTML and the rows left in the tables. A test seeds rows with
 * the Add* helpers, loads a list page, posts buttons or event targets, and asserts on grid HTML,
 * page messages and column values read back with Db. Query pages follow one round trip: the list
 * posts btnQuery, the opened URL is loaded in a second WebPage and posted with btnOK, and its
 * QueryCondition is posted back to the list with PostCondition. State shared within a test is the
 * prefix P and the restore list, both undone in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using SalesQuote.Tests.Helpers;
using static SalesQuote.Tests.Helpers.WebPage;
using Xunit;

namespace SalesQuote.Tests
{
    /// <summary>
    /// The quote card's batch and analysis dialogs through the host: batch adjustment of a quote's lines
    /// (XLBJD_PLTJList.aspx with XLBJD_PLTJQuery.aspx), the price and margin difference per line (XLBJD_BJLRList.aspx
    /// with XLBJD_BJLRQuery.aspx) and the collision analysis (ZDFXList.aspx with ZDFXQuery.aspx). Each test makes its
    /// own quotes, lines and catalogue rows (ids with a unique prefix) straight in the tables and removes them afterwards.
    /// </summary>
    public class BatchAnalysisTests : IDisposable
    {
        const string PltjPath = "/src/XLBJD_PLTJList.aspx";
        const string BjlrPath = "/src/XLBJD_BJLRList.aspx";
        const string ZdfxPath = "/src/ZDFXList.aspx";
        const string ZdfxQueryPath = "/src/ZDFXQuery.aspx";
        /// <summary>
        /// Passed to Db.AllowModule in the constructor.
        /// </summary>
        const int ModuleUmid = 100860174;
        /// <summary>
        /// The XLXSBJPZ_MDID of the settings row that CollisionByProducts saves, rewrites and
        /// restores.
        /// </summary>
        const int CollisionSettings = 100860068;

        /// <summary>A prefix no other test uses: quotes, models and catalogues of this test start with it.</summary>
        readonly string P = Db.UniquePrefix("BA");
        /// <summary>
        /// Undo actions for changes to rows this test does not own (settings, factor flags,
        /// category rows); Dispose runs them after the prefix deletes.
        /// </summary>
        readonly List<Action> restore = new List<Action>();

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own prefix and restore
        /// list, and AllowModule runs before each one.
        /// </summary>
        public BatchAnalysisTests()
        {
            Db.AllowModule(ModuleUmid);
        }

        public void Dispose()
        {
            // Removes every row of this test by passing the prefix with the key column of each
            // table; the line and factor tables are named before the quote table XLXSBJD.
            Db.DeleteLike(P, "XLXSBJDMX_BJDID", "XLXSBJDYZZ0_BJDID", "XLXSBJDJJYZ_BJDID", "XLXSBJD_BJDID", "XLXHB_XLXHID",
                "XLXHDYDJ_XLXHID", "XLDYDJB_DYDJID", "XLCPYT_CPYT", "XLXSBJXHML_XLXHID", "XLXSCPML_CPMLID", "XLXSBJFLYZ_BJFLID");
            // Runs last-to-first, so when two actions touch the same row the value saved first is
            // the one left in place.
            for (int i = restore.Count - 1; i >= 0; i--) restore[i]();
        }

        #region batch adjustment (XLBJD_PLTJList)

        [Fact]
        public void BatchListShowsTheQuotesLinesThroughTheTreeAndTheQueryPageFiltersThem()
        {
            // One quote with three lines: G1 under model M1, G2 and G3 under M2, amounts 100, 500
            // and 900.
            string q = P + "Q";
            AddQuote(q, DateTime.Today);
            AddUsage(P + "U", "用途" + P, P + "M1", P + "M2");
            AddLine(q, 1, P + "M1", P + "G1", 10, 10, 100);
            AddLine(q, 2, P + "M2", P + "G2", 10, 50, 500);
            AddLine(q, 3, P + "M2", P + "G3", 10, 90, 900);

            // The same page URL as every batch test (see PltjUrl).
            var list = new WebPage().Get(PltjUrl(q));
            list.AssertNoError();
            foreach (string g in new[] { "G1", "G2", "G3" }) Assert.Contains(P + g, list.GridHtml());
            Assert.Contains("用途" + P, list.Html);

            // The tree: root 产品用途 / the usage / model+voltage leaves in model order; selecting the first model's leaf.
            Assert.Contains(P + "M1 " + P + "V", list.Html);
            // After selecting the M1 leaf only G1 belongs to it; G2 and G3 both sit under M2, so
            // checking G2 stands for both.
            list.Post(eventTarget: TreeName(list), eventArgument: "Select$0_0_0");
            list.AssertNoError();
            Assert.Contains(P + "G1", list.GridHtml());
            Assert.DoesNotContain(P + "G2", list.GridHtml());

            // The query button opens the filter page; its condition (amount from 400) filters the lines.
            var fresh = new WebPage().Get(PltjUrl(q));
            fresh.Post(button: "btnQuery");
            string url = fresh.OpenedUrl();
            Assert.Contains("XLBJD_PLTJQuery.aspx", url);
            var query = new WebPage().Get(url);
            query.AssertNoError();
            // An amount from 400 keeps G2 (500) and G3 (900) and drops G1 (100), as the three
            // asserts below check.
            query.Post(new Dictionary<string, string> { { "txtBJJES", "400" } }, button: "btnOK");
            string condition = query.QueryCondition();
            fresh.PostCondition(condition);
            fresh.AssertNoError();
            Assert.DoesNotContain(P + "G1", fresh.GridHtml());
            Assert.Contains(P + "G2", fresh.GridHtml());
            Assert.Contains(P + "G3", fresh.GridHtml());
        }

        [Fact]
        public void BatchRaiseByPercentRepricesTheUnlockedLinesOnlyAndTheLockComesFromTheMenu()
        {
            string q = P + "Q";
            AddQuote(q, DateTime.Today);
            AddLine(q, 1, P + "M1", P + "G1", 10, 100, 1000);
            AddLine(q, 2, P + "M1", P + "G2", 5, 200, 1000);

            var list = new WebPage().Get(PltjUrl(q));
            list.AssertNoError();
            // The drop-down fills the batch menu; locking the ticked second line.
            list.Post(eventTarget: ButtonName(list, "btnPLTJ"), eventArgument: "$DropDown$");
            list.AssertNoError();
            Assert.Contains("value=\"BJSD-SD\"", list.Html);
            // chk "1" is the zero-based grid row of the second line, which is why XH 2 is locked
            // and XH 1 stays N below.
            list.Post(new Dictionary<string, string> { { "grdContentGrid$chk", "1" } }, ButtonName(list, "btnPLTJ"), "BJSD-SD");
            list.AssertNoError();
            Assert.Contains("已将勾选明细报价锁定标记更新为锁定", list.Message());
            Assert.Equal("Y", Db.Value("select XLXSBJDMX_BJSDBZ from XLXSBJDMX where XLXSBJDMX_BJDID=:q and XLXSBJDMX_XH=2", "q", q));
            Assert.Equal("N", Db.Value("select XLXSBJDMX_BJSDBZ from XLXSBJDMX where XLXSBJDMX_BJDID=:q and XLXSBJDMX_XH=1", "q", q));

            // The 上浮% dialog hands back 10 for all queried lines (PLSZAll C) and clicks its refresh button.
            list.Post(new Dictionary<string, string> { { "txtPLSZAll", "C" }, { "txtBJSF", "10" } }, button: "btnRefreshBJSF");
            list.AssertNoError();

            // Mode UM: price × 1.1; any other mode: price / 0.9, snapped to the 2 decimals of CPBJMRXSWS.
            bool um = Db.Value("select XLXSBJPZ_BJSFTJFS from XLXSBJPZ where XLXSBJPZ_MDID=100860000") == "UM";
            // UM: 100 × 1.1 = 110.00; otherwise 100 / 0.9 = 111.111…, kept at 2 decimals as
            // 111.11.
            double price = um ? 110.00 : 111.11;
            DataRow l1 = Db.Row("select * from XLXSBJDMX where XLXSBJDMX_BJDID=:q and XLXSBJDMX_XH=1", "q", q);
            Assert.Equal(price, Db.Num(l1["XLXSBJDMX_CPBJ"]), 6);
            // Quantity 10 × new price; for UM 10 × 110 = 1100.
            Assert.Equal(Math.Round(10 * price, 2), Db.Num(l1["XLXSBJDMX_TZQBJJE"]), 6);
            Assert.Equal(Math.Round(10 * price, 2), Db.Num(l1["XLXSBJDMX_BJJE"]), 6);
            // The price change in percent of the old price; for UM (110 − 100) / 100 × 100 = 10.
            Assert.Equal(Math.Round(100 * (price - 100) / 100, 6), Math.Round(Db.Num(l1["XLXSBJDMX_TZCPBJ"]), 6), 6);
            // JCLLX 1: list-price difference = (amount − list price × quantity) / amount.
            Assert.Equal(Math.Round(100 * (10 * price - 90 * 10) / (10 * price), 2), Db.Num(l1["XLXSBJDMX_JGBBJJCL"]), 6);
            DataRow l2 = Db.Row("select * from XLXSBJDMX where XLXSBJDMX_BJDID=:q and XLXSBJDMX_XH=2", "q", q);
            // The locked line keeps its price 200 and amount 1000.
            Assert.Equal(200, Db.Num(l2["XLXSBJDMX_CPBJ"]), 6);
            Assert.Equal(1000, Db.Num(l2["XLXSBJDMX_BJJE"]), 6);
        }

        [Fact]
        public void BatchRaiseByPercentRepricesALineWithoutLockFlag()
        {
            string q = P + "Q";
            AddQuote(q, DateTime.Today);
            AddLine(q, 1, P + "M1", P + "G1", 10, 100, 1000);
            // A null lock flag is read as unlocked: the line gets the same price as an 'N' line.
            Db.Exec("update XLXSBJDMX set XLXSBJDMX_BJSDBZ=null where XLXSBJDMX_BJDID=:q", "q", q);

            var list = new WebPage().Get(PltjUrl(q));
            list.Post(new Dictionary<string, string> { { "txtPLSZAll", "C" }, { "txtBJSF", "10" } }, button: "btnRefreshBJSF");
            list.AssertNoError();
            bool um = Db.Value("select XLXSBJPZ_BJSFTJFS from XLXSBJPZ where XLXSBJPZ_MDID=100860000") == "UM";
            Assert.Equal(um ? 110.00 : 111.11, Db.Num(Db.Value("select XLXSBJDMX_CPBJ from XLXSBJDMX where XLXSBJDMX_BJDID=:q and XLXSBJDMX_XH=1", "q", q)), 6);
        }

        [Fact]
        public void BatchFactorFromItsDialogIsWrittenOnTheTickedLinesOnly()
        {
            string q = P + "Q", cat = P + "F";
            AddQuote(q, DateTime.Today);
            // The quote's category prices to 2 decimals with the seeded factor BJ01 (a plain percentage factor, JD).
            Db.Exec("insert into XLXSBJFL (XLXSBJFL_BJFLID, XLXSBJFL_BJFLMC, XLXSBJFL_CPBJMRXSWS) values (:c, :c, '2')", "c", cat);
            Db.Exec("insert into XLXSBJFLYZ (XLXSBJFLYZ_BJFLID, XLXSBJFLYZ_YZID) values (:c, 'BJ01')", "c", cat);
            // Dispose's list has no XLXSBJFL_BJFLID entry, so the category row is removed here;
            // cat starts with P, so its factor row would also go with the prefix delete.
            restore.Add(() => Db.DeleteLike(cat, "XLXSBJFLYZ_BJFLID", "XLXSBJFL_BJFLID"));
            Db.Exec("update XLXSBJD set XLXSBJD_BJFLID = :c where XLXSBJD_BJDID = :q", "c", cat, "q", q);
            AddLine(q, 1, P + "M1", P + "G1", 10, 100, 1000);
            AddLine(q, 2, P + "M1", P + "G2", 10, 100, 1000);

            var list = new WebPage().Get(PltjUrl(q));
            list.AssertNoError();
            // The factor dialog hands back "factor|value|changed,default,range" for the ticked lines (PLSZAll N).
            list.Post(new Dictionary<string, string> { { "grdContentGrid$chk", "0" }, { "txtPLSZAll", "N" }, { "txtPLSZYZList", "BJ01|5|Y,N,N" } },
                button: "MainContent$btnRefresh");
            list.AssertNoError();
            // Assert.True with a message, so a failure shows what the page reported.
            Assert.True(Db.Num(Db.Row("select XLXSBJDYZZ0_YZZ01 from XLXSBJDYZZ0 where XLXSBJDYZZ0_BJDID=:q and XLXSBJDYZZ0_XH=1", "q", q)[0]) == 5,
                "the factor was not written; message: " + list.Message());
            // The unticked line keeps the 0 that AddLine wrote into its factor row.
            Assert.Equal(0, Db.Num(Db.Row("select XLXSBJDYZZ0_YZZ01 from XLXSBJDYZZ0 where XLXSBJDYZZ0_BJDID=:q and XLXSBJDYZZ0_XH=2", "q", q)[0]), 6);
            // The ticked line is re-priced: list price 90 × (1 + 5 %) = 94.5, × 10 = 945; the other keeps 100 and 1000.
            DataRow l1 = Db.Row("select XLXSBJDMX_CPBJ, XLXSBJDMX_BJJE from XLXSBJDMX where XLXSBJDMX_BJDID=:q and XLXSBJDMX_XH=1", "q", q);
            Assert.Equal(94.5, Db.Num(l1[0]), 6);
            Assert.Equal(945, Db.Num(l1[1]), 6);
            DataRow l2 = Db.Row("select XLXSBJDMX_CPBJ, XLXSBJDMX_BJJE from XLXSBJDMX where XLXSBJDMX_BJDID=:q and XLXSBJDMX_XH=2", "q", q);
            Assert.Equal(100, Db.Num(l2[0]), 6);
            Assert.Equal(1000, Db.Num(l2[1]), 6);
            // The quote total is re-summed from the lines: 945 + 1000 = 1945.
            Assert.Equal(1945, Db.Num(Db.Value("select XLXSBJD_ZJE from XLXSBJD where XLXSBJD_BJDID=:q", "q", q)), 6);
        }

        [Fact]
        public void BatchDeleteAsksThenRemovesTheTickedLinesWithTheirFactorsAndRetotalsTheQuote()
        {
            string q = P + "Q";
            AddQuote(q, DateTime.Today);
            AddLine(q, 1, P + "M1", P + "G1", 10, 10, 100);
            AddLine(q, 2, P + "M1", P + "G2", 10, 20, 200);
            AddLine(q, 3, P + "M1", P + "G3", 10, 30, 300);

            var list = new WebPage().Get(PltjUrl(q));
            list.AssertNoError();
            // "0,2" ticks the first and third grid rows, lines XH 1 and XH 3.
            var tick = new Dictionary<string, string> { { "grdContentGrid$chk", "0,2" } };
            // Without a confirmation answer the post only shows the prompt; the count below proves
            // nothing is deleted yet.
            list.Post(tick, button: "btnPLSCMX");
            list.AssertNoError();
            Assert.Contains("将删除勾选明细", list.Html);
            Assert.Equal(3, Db.Count("select count(*) from XLXSBJDMX where XLXSBJDMX_BJDID=:q", "q", q));

            // The answer to the prompt travels in __GTCONFIRM; the second post with it performs
            // the delete.
            tick["__GTCONFIRM"] = "IsQD=Y";
            list.Post(tick, button: "btnPLSCMX");
            list.AssertNoError();
            // Db.Value reads the one remaining row: only XH 2 is left.
            Assert.Equal("2", Db.Value("select XLXSBJDMX_XH from XLXSBJDMX where XLXSBJDMX_BJDID=:q", "q", q));
            Assert.Equal(1, Db.Count("select count(*) from XLXSBJDMX where XLXSBJDMX_BJDID=:q", "q", q));
            // The factor rows of the deleted lines go too; one of the three AddLine wrote is left.
            Assert.Equal(1, Db.Count("select count(*) from XLXSBJDYZZ0 where XLXSBJDYZZ0_BJDID=:q", "q", q));
            // The new total is the amount of the surviving line, 200.
            Assert.Equal(200, Db.Num(Db.Row("select XLXSBJD_ZJE from XLXSBJD where XLXSBJD_BJDID=:q", "q", q)[0]), 6);
            Assert.DoesNotContain(P + "G1", list.GridHtml());
            Assert.Contains(P + "G2", list.GridHtml());
        }

        [Fact]
        public void RebuildProductNamesWritesModelVoltageSpecOnTheQueriedLinesAfterConfirmation()
        {
            string q = P + "Q";
            AddQuote(q, DateTime.Today);
            AddLine(q, 1, P + "M1", P + "G1", 10, 10, 100);
            AddLine(q, 2, P + "M2", P + "G2", 10, 20, 200);

            var list = new WebPage().Get(PltjUrl(q));
            list.AssertNoError();
            // The first click only asks; the name stays the 'OLD' written by AddLine until the
            // confirmed post.
            list.Post(button: "btnGXBJCP");
            Assert.Contains("将更新所查明细报价产品", list.Html);
            Assert.Equal("OLD", Db.Value("select XLXSBJDMX_BJCP from XLXSBJDMX where XLXSBJDMX_BJDID=:q and XLXSBJDMX_XH=1", "q", q));

            list.Post(new Dictionary<string, string> { { "__GTCONFIRM", "IsQD=Y" } }, button: "btnGXBJCP");
            list.AssertNoError();
            // The rebuilt name is model, voltage and spec joined by single spaces.
            Assert.Equal(P + "M1 " + P + "V " + P + "G1", Db.Value("select XLXSBJDMX_BJCP from XLXSBJDMX where XLXSBJDMX_BJDID=:q and XLXSBJDMX_XH=1", "q", q));
            Assert.Equal(P + "M2 " + P + "V " + P + "G2", Db.Value("select XLXSBJDMX_BJCP from XLXSBJDMX where XLXSBJDMX_BJDID=:q and XLXSBJDMX_XH=2", "q", q));
        }

        [Fact]
        public void BatchMenuFactorNodeWithChildrenOpensTheFactorDialog()
        {
            string q = P + "Q";
            AddQuote(q, DateTime.Today);
            AddLine(q, 1, P + "M1", P + "G1", 10, 10, 100);
            // The category's factor BJ05 made a range factor: the menu gives it a node "Root|BJ05" with 重置 and 清空 children.
            Db.Exec("insert into XLXSBJFLYZ (XLXSBJFLYZ_BJFLID, XLXSBJFLYZ_YZID) values (:f, 'BJ05')", "f", P);
            Db.Exec("update XLXSTZYZ set XLXSTZYZ_TJYS = '1' where XLXSTZYZ_YZID = 'BJ05'");
            // The restore writes a single blank back into XLXSTZYZ_TJYS of BJ05.
            restore.Add(() => Db.Exec("update XLXSTZYZ set XLXSTZYZ_TJYS = ' ' where XLXSTZYZ_YZID = 'BJ05'"));

            var list = new WebPage().Get(PltjUrl(q) + "&BJFLID=" + P);
            list.Post(eventTarget: ButtonName(list, "btnPLTJ"), eventArgument: "$DropDown$");
            // Captures the option value of the factor node so it can be posted back as the event
            // argument.
            var node = Regex.Match(list.Html, "<option value=\"(Root\\|BJ05)\">报价因子05");
            Assert.True(node.Success, "the factor node can't be chosen in the menu");
            list.Post(eventTarget: ButtonName(list, "btnPLTJ"), eventArgument: node.Groups[1].Value);
            // Picking the node opens the factor dialog page, with the factor id on its URL.
            Assert.Contains("YZID=BJ05", list.OpenedUrl("XLBJD_MX_YZInfo.aspx"));
        }

        [Fact]
        public void BatchListSortsByAHeaderAndASecondClickReverses()
        {
            string q = P + "Q";
            AddQuote(q, DateTime.Today);
            // Lines are inserted with G2 before G1, so an ascending sort by spec differs from the
            // insertion order.
            AddLine(q, 1, P + "M1", P + "G2", 10, 10, 100);
            AddLine(q, 2, P + "M1", P + "G1", 10, 10, 100);

            var list = new WebPage().Get(PltjUrl(q));
            // The same event argument posted twice toggles between ascending and descending order
            // on the XLGGID column.
            list.Post(eventTarget: list.GridName(), eventArgument: "Sort$XLGGID");
            Assert.True(list.GridHtml().IndexOf(P + "G1") < list.GridHtml().IndexOf(P + "G2"), "the first click did not sort ascending");
            list.Post(eventTarget: list.GridName(), eventArgument: "Sort$XLGGID");
            Assert.True(list.GridHtml().IndexOf(P + "G2") < list.GridHtml().IndexOf(P + "G1"), "the second click did not reverse the order");
        }

        #endregion

        #region price difference (XLBJD_BJLRList)

        [Fact]
        public void PriceDifferenceListsLinesByCatalogueWithSubtotalsTotalsAndTheChosenSummary()
        {
            string q = P + "Q";
            AddQuote(q, DateTime.Today);
            // Catalogue C1 holds model M1 (lines G1 and G2), C2 holds M2 (line G3); amounts 100 +
            // 150 + 750 = 1000.
            AddCatalogue(P + "C1", "目录一" + P, P + "M1");
            AddCatalogue(P + "C2", "目录二" + P, P + "M2");
            AddLine(q, 1, P + "M1", P + "G1", 10, 10, 100);
            AddLine(q, 2, P + "M1", P + "G2", 10, 20, 150);
            AddLine(q, 3, P + "M2", P + "G3", 10, 30, 750);

            var list = new WebPage().Get(BjlrPath + "?BJDID=" + q + "&JCLLX=1&LJJCLLX=1&XSLJ=Y&XSJCL=Y");
            list.AssertNoError();
            string grid = list.GridHtml("grdGrid");
            foreach (string g in new[] { "G1", "G2", "G3" }) Assert.Contains(P + g, grid);
            Assert.Contains(P + "C1|目录一" + P + "(小计)", grid);
            Assert.Contains(P + "C2|目录二" + P + "(小计)", grid);
            Assert.Contains("合计：", grid);
            Assert.Equal(1000, Db.Num(list.Value("txtZJE")), 6);
            // The list price is 0.9 × price: (9 + 18 + 27) × quantity 10 = 540.
            Assert.Equal(10 * 9 + 10 * 18 + 10 * 27, Db.Num(list.Value("txtCPJJZJE")), 6);
            // Share of the grand total on a line: 750 / 1000; the subtotal row of the second catalogue shows no list price.
            Assert.Contains("75.00", RowOf(grid, P + "G3"));
            string sub = "目录二" + P + "(小计)";
            // HeaderIndex finds the column by its header text, so the asserts do not depend on
            // column order.
            Assert.Equal("", Cell(grid, sub, HeaderIndex(grid, "表价")));
            // Only the integer part is compared, whatever decimals the cell is rendered with.
            Assert.Equal("750", Cell(grid, sub, HeaderIndex(grid, "报价金额")).Split('.')[0]);

            // The query page's summary without details: subtotals and the total only.
            list.Post(button: "btnQuery");
            var query = new WebPage().Get(list.OpenedUrl("XLBJD_BJLRQuery.aspx"));
            // Summary mode 1 with subtotals shown: detail rows disappear while subtotals and the
            // total stay.
            query.Post(new Dictionary<string, string> { { "SummaryModeBox", "1" }, { "ShowSubtotalCheck", "on" } }, button: "btnOK");
            list.PostCondition(query.QueryCondition());
            list.AssertNoError();
            grid = list.GridHtml("grdGrid");
            Assert.DoesNotContain(P + "G1", grid);
            Assert.Contains(P + "C1|目录一" + P + "(小计)", grid);
            Assert.Contains("合计：", grid);
        }

        #endregion

        #region collision analysis (ZDFXList)

        [Fact]
        public void CollisionAnalysisFindsTheOverlappingQuoteConfirmsUndoesAndOpensIt()
        {
            string a = P + "A", b = P + "B";
            // Product collision on, at least 1 shared product and a ratio of 70.
            CollisionByProducts(1, 70);
            // a holds products 1 to 4, b holds 1, 2, 3 and 5: 3 of a's 4 are shared, 75 %.
            AddCollidingQuotes(a, b);

            var list = new WebPage().Get(ZdfxPath + "?BJDID=" + a);
            list.AssertNoError();
            // Strips trailing zeros after the point, so "70.00" or "70.0" reads as "70".
            Assert.Equal("70", Regex.Replace(list.Value("txtCPCFBL"), "\\.0+$", ""));

            // Query: the query page hands back the reasons the settings enable (产品重复 = 5), the one type it offers chosen.
            list.Post(button: "btnQuery");
            string url = list.OpenedUrl();
            Assert.Contains("ZDFXQuery.aspx", url);
            var query = new WebPage().Get(url);
            query.AssertNoError();
            query.Post(new Dictionary<string, string> { { "txtBZBJDH", a }, { "cbxZDLX", "5" } }, button: "btnOK");
            string condition = query.QueryCondition();
            // The condition the query page hands back lists the chosen reason codes with a
            // trailing comma.
            Assert.Contains("\"ZDYY\":\"5,\"", condition);
            list.PostCondition(condition);
            list.AssertNoError();
            string grid = list.GridHtml();
            Assert.Contains(b, grid);
            Assert.Contains("产品重复;", grid);
            // 3 of 4 products shared shows as 75.00 on b's row.
            Assert.Contains("75.00", RowOf(grid, b));

            // Re-query with the ratio typed above the 75 % shared.
            list.Post(Thresholds(80), button: "btnCXCX");
            list.AssertNoError();
            Assert.Equal("", list.Message());
            Assert.DoesNotContain(b, list.GridHtml());

            // Confirm the check, then undo it.
            list.Post(button: "btnQD");
            list.AssertNoError();
            // Confirming stores the current user id (UserId) on quote a.
            Assert.Equal(UserId, Db.Value("select XLXSBJD_ZDQRRGH from XLXSBJD where XLXSBJD_BJDID=:a", "a", a));
            // A new page before undoing, so the cancel starts from the stored state and not from
            // the confirming postback.
            list = new WebPage().Get(ZdfxPath + "?BJDID=" + a);
            list.Post(button: "btnQX");
            list.AssertNoError();
            // Undo clears the confirming user again.
            Assert.Equal("", Db.Value("select XLXSBJD_ZDQRRGH from XLXSBJD where XLXSBJD_BJDID=:a", "a", a));

            // A double click on the colliding quote opens its card.
            list.PostCondition(condition);
            list.Post(eventTarget: list.GridName("grdContentGrid"), eventArgument: "Dbl$0");
            string card = list.OpenedUrl();
            Assert.Contains("XLBJDInfo.aspx", card);
            Assert.Contains("XLXSBJD_BJDID=" + b, card);
        }

        [Fact]
        public void CollisionIsFoundOnlyWhenTheOverlapReachesTheRatioThreshold()
        {
            string a = P + "A", b = P + "B";
            CollisionByProducts(1, 70);
            AddCollidingQuotes(a, b);
            // Cond builds the query condition directly, skipping the query page.
            string condition = Cond("BZBJDH", a, "SFYXXG", "N", "ZDYY", "5,", "ND", "2");

            // 3 of 4 products shared: 75 %, found at a ratio of 75.
            var list = new WebPage().Get(ZdfxPath + "?BJDID=" + a);
            // The ratio equals the 75 % shared, and b is still found: reaching the threshold is
            // enough.
            var values = Thresholds(75);
            // The condition goes in the list's result field and is applied by btnQueryResult, the
            // field and button the query page is told about on its URL.
            values["txtQueryResult"] = condition;
            list.Post(values, button: "btnQueryResult");
            list.AssertNoError();
            Assert.Contains(b, list.GridHtml());

            // The count threshold too: 4 shared products are asked for, 3 are shared.
            values["txtCPCFGS"] = "4";
            list.Post(values, button: "btnQueryResult");
            list.AssertNoError();
            Assert.DoesNotContain(b, list.GridHtml());
        }

        [Fact]
        public void CollisionQueryPageRequiresTheQuoteNumber()
        {
            // The query page is opened with the ids of the list's result field and refresh button
            // it would write back to.
            var query = new WebPage().Get(ZdfxQueryPath + "?QueryField=ctl00_txtQueryResult&btnRefreshCID=ctl00_btnQueryResult");
            query.AssertNoError();
            // Only spaces count as an empty quote number.
            query.Post(new Dictionary<string, string> { { "txtBZBJDH", "  " } }, button: "btnOK");
            query.AssertNoError();
            Assert.Contains("报价单号(被撞)不允许为空", query.Message());
            // No gtOwnerSet call in the scripts, so nothing is handed back to the list.
            Assert.DoesNotContain("gtOwnerSet(\"", query.Scripts());
        }

        #endregion

        #region helpers

        string PltjUrl(string q)
        {
            // Two price decimals, JCLLX and LJJCLLX 1, and the factor list "BJ01|折扣(JD)"
            // URL-escaped because of the '|' and the parentheses.
            return PltjPath + "?BJDID=" + q + "&CPBJMRXSWS=2&JCLLX=1&LJJCLLX=1&BJDYZ=" + Uri.EscapeDataString("BJ01|折扣(JD)");
        }

        /// <summary>The collision settings (XLXSBJPZ 100860068): product collision on, with its count and ratio; restored afterwards.</summary>
        void CollisionByProducts(int count, double ratio)
        {
            // If the settings row exists its three columns are saved and written back later; if
            // not, it is inserted now and deleted afterwards.
            bool had = Db.Count("select count(*) from XLXSBJPZ where XLXSBJPZ_MDID=:m", "m", CollisionSettings) > 0;
            if (had)
            {
                DataRow old = Db.Row("select XLXSBJPZ_CPCF, XLXSBJPZ_CPCFGS, XLXSBJPZ_CPCFBL from XLXSBJPZ where XLXSBJPZ_MDID=:m", "m", CollisionSettings);
                // Copied into locals before the lambda, so the restore uses the values read now.
                object f = old[0], g = old[1], r = old[2];
                restore.Add(() => Db.Exec("update XLXSBJPZ set XLXSBJPZ_CPCF=:f, XLXSBJPZ_CPCFGS=:g, XLXSBJPZ_CPCFBL=:r where XLXSBJPZ_MDID=:m",
                    "f", f, "g", g, "r", r, "m", CollisionSettings));
            }
            else
            {
                Db.Exec("insert into XLXSBJPZ (XLXSBJPZ_MDID) values (:m)", "m", CollisionSettings);
                restore.Add(() => Db.Exec("delete from XLXSBJPZ where XLXSBJPZ_MDID=:m", "m", CollisionSettings));
            }
            // Count and ratio are written as invariant strings, so the ratio always uses '.' as
            // decimal point.
            Db.Exec("update XLXSBJPZ set XLXSBJPZ_CPCF='Y', XLXSBJPZ_CPCFGS=:g, XLXSBJPZ_CPCFBL=:r where XLXSBJPZ_MDID=:m",
                "g", count.ToString(CultureInfo.InvariantCulture), "r", ratio.ToString(CultureInfo.InvariantCulture), "m", CollisionSettings);
        }

        /// <summary>Quote a with products 1-4, quote b with products 1-3 and 5 (a product: model, spec, standard, voltage).</summary>
        void AddCollidingQuotes(string a, string b)
        {
            AddQuote(a, DateTime.Today);
            // b is dated three days before a.
            AddQuote(b, DateTime.Today.AddDays(-3));
            int[] pa = { 1, 2, 3, 4 }, pb = { 1, 2, 3, 5 };
            for (int i = 0; i < 4; i++)
            {
                // Each line has quantity 1, price 10 and amount 10, so only the product sets
                // differ between the quotes.
                AddLine(a, i + 1, P + "M" + pa[i], P + "G" + pa[i], 1, 10, 10);
                AddLine(b, i + 1, P + "M" + pb[i], P + "G" + pb[i], 1, 10, 10);
            }
        }

        /// <summary>The list's product threshold boxes as a user types them: count 1, the ratio as given.</summary>
        static Dictionary<string, string> Thresholds(double productRatio)
        {
            return new Dictionary<string, string> { { "txtCPCFGS", "1" }, { "txtCPCFBL", productRatio.ToString(CultureInfo.InvariantCulture) } };
        }

        void AddQuote(string id, DateTime date)
        {
            // The total XLXSBJD_ZJE starts at 0; the date is written both as quote date and as
            // XLXSBJD_WHSJ.
            Db.Exec("insert into XLXSBJD (XLXSBJD_BJDID, XLXSBJD_BJRQ, XLXSBJD_ZJE, XLXSBJD_KH, XLXSBJD_TXY, XLXSBJD_XMMC, XLXSBJD_BJFLID, XLXSBJD_YWLX, "
                + "XLXSBJD_LRL, XLXSBJD_CLCBJCL, XLXSBJD_ZDXJJCL, XLXSBJD_JGBBJLJJCL, XLXSBJD_WHSJ) "
                + "values (:id, :rq, 0, :kh, ' ', :xm, ' ', ' ', 0, 0, 0, 0, :rq)",
                "id", id, "rq", date, "kh", "Customer " + id, "xm", "Project " + id);
        }

        /// <summary>A line of model m, spec g, voltage P+"V", standard GB, quantity, unit price = list price, amount; its factor row.</summary>
        void AddLine(string q, int xh, string m, string g, double qty, double price, double amount)
        {
            // The list price JGBBJ is 0.9 × price and both cost columns are 0.5 × price; the lock
            // flag starts 'N' and the product name 'OLD', values the tests above rely on.
            Db.Exec("insert into XLXSBJDMX (XLXSBJDMX_BJDID, XLXSBJDMX_XH, XLXSBJDMX_XSSX, XLXSBJDMX_XLXHID, XLXSBJDMX_XLGGID, XLXSBJDMX_XLBZID, "
                + "XLXSBJDMX_DYDJID, XLXSBJDMX_JLDW, XLXSBJDMX_BJCP, XLXSBJDMX_BJSL, XLXSBJDMX_JGBBJ, XLXSBJDMX_TZQCPBJ, XLXSBJDMX_TZCPBJ, XLXSBJDMX_CPBJ, "
                + "XLXSBJDMX_TZQBJJE, XLXSBJDMX_TZBJJE, XLXSBJDMX_BJJE, XLXSBJDMX_CLCB, XLXSBJDMX_BJDHQCLCB, XLXSBJDMX_JGBJJ, XLXSBJDMX_JGBBJJCL, "
                + "XLXSBJDMX_JGBBJJCE, XLXSBJDMX_CLCBJCL, XLXSBJDMX_CLZL, XLXSBJDMX_ZDXJ, XLXSBJDMX_BJSDBZ, XLXSBJDMX_WGCPBZ, XLXSBJDMX_YWLX, XLXSBJDMX_FBH) "
                + "values (:q, :xh, :xh, :m, :g, 'GB', :v, 'M', 'OLD', :sl, :jg, :cp, 0, :cp, :je, 0, :je, :lj, :lj, 0, 0, 0, 0, 0, 0, 'N', 'N', ' ', ' ')",
                "q", q, "xh", xh, "m", m, "g", g, "v", P + "V", "sl", qty, "jg", price * 0.9, "cp", price, "je", amount, "lj", price * 0.5);
            // Each line gets a factor row with YZZ01 = 0, which the factor and delete tests read
            // and count.
            Db.Exec("insert into XLXSBJDYZZ0 (XLXSBJDYZZ0_BJDID, XLXSBJDYZZ0_XH, XLXSBJDYZZ0_YZZ01) values (:q, :xh, 0)", "q", q, "xh", xh);
        }

        /// <summary>A product usage with the models under it, all at voltage P+"V".</summary>
        void AddUsage(string cpyt, string name, params string[] models)
        {
            // Each call also inserts the voltage P+"V" and links every model to it.
            Db.Exec("insert into XLCPYT (XLCPYT_CPYT, XLCPYT_CPYTMC, XLCPYT_XSSX) values (:c, :n, 1)", "c", cpyt, "n", name);
            Db.Exec("insert into XLDYDJB (XLDYDJB_DYDJID, XLDYDJB_DYDJFL, XLDYDJB_XH) values (:v, ' ', 1)", "v", P + "V");
            for (int i = 0; i < models.Length; i++)
            {
                // The model number is the position in the argument list (1, 2, …).
                Db.Exec("insert into XLXHB (XLXHB_XLXHID, XLXHB_CPYT, XLXHB_XLXHBH, XLXHB_XLGGJDGZ) values (:m, :c, :bh, '0')", "m", models[i], "c", cpyt, "bh", (i + 1).ToString());
                Db.Exec("insert into XLXHDYDJ (XLXHDYDJ_XLXHID, XLXHDYDJ_DYDJID) values (:m, :v)", "m", models[i], "v", P + "V");
            }
        }

        /// <summary>A sales catalogue holding the models (for every voltage).</summary>
        void AddCatalogue(string id, string name, params string[] models)
        {
            Db.Exec("insert into XLXSCPML (XLXSCPML_CPMLID, XLXSCPML_CPMLMC) values (:i, :n)", "i", id, "n", name);
            // The voltage column is left blank on each catalogue row.
            foreach (string m in models)
                Db.Exec("insert into XLXSBJXHML (XLXSBJXHML_XLXHID, XLXSBJXHML_DYDJID, XLXSBJXHML_CPMLID) values (:m, ' ', :i)", "m", m, "i", id);
        }

        static string ButtonName(WebPage page, string id)
        {
            // Finds the full form name ending in "$" + id, since the controls render with
            // container prefixes on their names.
            var m = Regex.Match(page.Html, "name=\"([^\"]*\\$" + id + ")\"");
            Assert.True(m.Success, "no " + id + " on the page");
            return m.Groups[1].Value;
        }

        static string TreeName(WebPage page)
        {
            // The tree's name is taken from its checkbox field, which ends in "LeftTreeView$chk".
            var m = Regex.Match(page.Html, "name=\"([^\"]*LeftTreeView)\\$chk\"");
            Assert.True(m.Success, "no tree on the page");
            return m.Groups[1].Value;
        }

        #endregion
    }
}
