using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using BraraRia.N_MISPRO.Data;
using SalesQuote.Tests.Helpers;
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
        const int ModuleUmid = 100860174;
        const int CollisionSettings = 100860068;
        static readonly string UserId = ConfigurationManager.AppSettings["UserId"] ?? "1001";

        /// <summary>A prefix no other test uses: quotes, models and catalogues of this test start with it.</summary>
        readonly string P = "BA" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
        readonly List<Action> restore = new List<Action>();

        public BatchAnalysisTests()
        {
            if (Count("select count(*) from ACTIVEMODULE where AMID=:p", "p", ModuleUmid) == 0)
                Exec("insert into ACTIVEMODULE (AMID) values (:p)", "p", ModuleUmid);
            if (Count("select count(*) from USERRIGHT where URUSERID=:u and URMDID=:m", "u", UserId, "m", ModuleUmid) == 0)
                Exec("insert into USERRIGHT (URUSERID, URMDID) values (:u, :m)", "u", UserId, "m", ModuleUmid);
        }

        public void Dispose()
        {
            foreach (string t in new[] { "XLXSBJDMX", "XLXSBJDYZZ0", "XLXSBJDJJYZ" })
                Exec("delete from " + t + " where " + t + "_BJDID like :p", "p", P + "%");
            Exec("delete from XLXSBJD where XLXSBJD_BJDID like :p", "p", P + "%");
            Exec("delete from XLXHB where XLXHB_XLXHID like :p", "p", P + "%");
            Exec("delete from XLXHDYDJ where XLXHDYDJ_XLXHID like :p", "p", P + "%");
            Exec("delete from XLDYDJB where XLDYDJB_DYDJID like :p", "p", P + "%");
            Exec("delete from XLCPYT where XLCPYT_CPYT like :p", "p", P + "%");
            Exec("delete from XLXSBJXHML where XLXSBJXHML_XLXHID like :p", "p", P + "%");
            Exec("delete from XLXSCPML where XLXSCPML_CPMLID like :p", "p", P + "%");
            for (int i = restore.Count - 1; i >= 0; i--) restore[i]();
        }

        #region batch adjustment (XLBJD_PLTJList)

        [Fact]
        public void BatchListShowsTheQuotesLinesThroughTheTreeAndTheQueryPageFiltersThem()
        {
            string q = P + "Q";
            AddQuote(q, DateTime.Today);
            AddUsage(P + "U", "用途" + P, P + "M1", P + "M2");
            AddLine(q, 1, P + "M1", P + "G1", 10, 10, 100);
            AddLine(q, 2, P + "M2", P + "G2", 10, 50, 500);
            AddLine(q, 3, P + "M2", P + "G3", 10, 90, 900);

            var list = new WebPage().Get(PltjUrl(q));
            AssertNoError(list);
            foreach (string g in new[] { "G1", "G2", "G3" }) Assert.Contains(P + g, GridHtml(list));
            Assert.Contains("用途" + P, list.Html);

            // The tree: root 产品用途 / the usage / model+voltage leaves in model order; selecting the first model's leaf.
            Assert.Contains(P + "M1 " + P + "V", list.Html);
            list.Post(eventTarget: TreeName(list), eventArgument: "Select$0_0_0");
            AssertNoError(list);
            Assert.Contains(P + "G1", GridHtml(list));
            Assert.DoesNotContain(P + "G2", GridHtml(list));

            // The query button opens the filter page; its condition (amount from 400) filters the lines.
            var fresh = new WebPage().Get(PltjUrl(q));
            fresh.Post(button: "btnQuery");
            string url = OpenedUrl(fresh);
            Assert.Contains("XLBJD_PLTJQuery.aspx", url);
            var query = new WebPage().Get("/src/" + url.Substring(url.LastIndexOf('/') + 1));
            AssertNoError(query);
            query.Post(new Dictionary<string, string> { { "txtBJJES", "400" } }, button: "btnOK");
            string condition = QueryCondition(query);
            fresh.Post(new Dictionary<string, string> { { "txtQueryResult", condition } }, button: "btnQueryResult");
            AssertNoError(fresh);
            Assert.DoesNotContain(P + "G1", GridHtml(fresh));
            Assert.Contains(P + "G2", GridHtml(fresh));
            Assert.Contains(P + "G3", GridHtml(fresh));
        }

        [Fact]
        public void BatchRaiseByPercentRepricesTheUnlockedLinesOnlyAndTheLockComesFromTheMenu()
        {
            string q = P + "Q";
            AddQuote(q, DateTime.Today);
            AddLine(q, 1, P + "M1", P + "G1", 10, 100, 1000);
            AddLine(q, 2, P + "M1", P + "G2", 5, 200, 1000);

            var list = new WebPage().Get(PltjUrl(q));
            AssertNoError(list);
            // The drop-down fills the batch menu; locking the ticked second line.
            list.Post(eventTarget: ButtonName(list, "btnPLTJ"), eventArgument: "$DropDown$");
            AssertNoError(list);
            Assert.Contains("value=\"BJSD-SD\"", list.Html);
            list.Post(new Dictionary<string, string> { { "grdContentGrid$chk", "1" } }, ButtonName(list, "btnPLTJ"), "BJSD-SD");
            AssertNoError(list);
            Assert.Contains("已将勾选明细报价锁定标记更新为锁定", Message(list));
            Assert.Equal("Y", Text("select XLXSBJDMX_BJSDBZ from XLXSBJDMX where XLXSBJDMX_BJDID=:q and XLXSBJDMX_XH=2", "q", q));
            Assert.Equal("N", Text("select XLXSBJDMX_BJSDBZ from XLXSBJDMX where XLXSBJDMX_BJDID=:q and XLXSBJDMX_XH=1", "q", q));

            // The 上浮% dialog hands back 10 for all queried lines (PLSZAll C) and clicks its refresh button.
            list.Post(new Dictionary<string, string> { { "txtPLSZAll", "C" }, { "txtBJSF", "10" } }, button: "btnRefreshBJSF");
            AssertNoError(list);

            // Mode UM: price × 1.1; any other mode: price / 0.9, snapped to the 2 decimals of CPBJMRXSWS.
            bool um = Text("select XLXSBJPZ_BJSFTJFS from XLXSBJPZ where XLXSBJPZ_MDID=100860000") == "UM";
            double price = um ? 110.00 : 111.11;
            DataRow l1 = Row("select * from XLXSBJDMX where XLXSBJDMX_BJDID=:q and XLXSBJDMX_XH=1", "q", q);
            Assert.Equal(price, Num(l1["XLXSBJDMX_CPBJ"]), 6);
            Assert.Equal(Math.Round(10 * price, 2), Num(l1["XLXSBJDMX_TZQBJJE"]), 6);
            Assert.Equal(Math.Round(10 * price, 2), Num(l1["XLXSBJDMX_BJJE"]), 6);
            Assert.Equal(Math.Round(100 * (price - 100) / 100, 6), Math.Round(Num(l1["XLXSBJDMX_TZCPBJ"]), 6), 6);
            // JCLLX 1: list-price difference = (amount − list price × quantity) / amount.
            Assert.Equal(Math.Round(100 * (10 * price - 90 * 10) / (10 * price), 2), Num(l1["XLXSBJDMX_JGBBJJCL"]), 6);
            DataRow l2 = Row("select * from XLXSBJDMX where XLXSBJDMX_BJDID=:q and XLXSBJDMX_XH=2", "q", q);
            Assert.Equal(200, Num(l2["XLXSBJDMX_CPBJ"]), 6);
            Assert.Equal(1000, Num(l2["XLXSBJDMX_BJJE"]), 6);
        }

        [Fact]
        public void BatchFactorFromItsDialogIsWrittenOnTheTickedLinesOnly()
        {
            string q = P + "Q";
            AddQuote(q, DateTime.Today);
            AddLine(q, 1, P + "M1", P + "G1", 10, 100, 1000);
            AddLine(q, 2, P + "M1", P + "G2", 10, 100, 1000);

            var list = new WebPage().Get(PltjUrl(q));
            AssertNoError(list);
            // The factor dialog hands back "factor|value|changed,default,range" for the ticked lines (PLSZAll N).
            list.Post(new Dictionary<string, string> { { "grdContentGrid$chk", "0" }, { "txtPLSZAll", "N" }, { "txtPLSZYZList", "BJ01|5|Y,N,N" } },
                button: "MainContent$btnRefresh");
            AssertNoError(list);
            Assert.True(Num(Row("select XLXSBJDYZZ0_YZZ01 from XLXSBJDYZZ0 where XLXSBJDYZZ0_BJDID=:q and XLXSBJDYZZ0_XH=1", "q", q)[0]) == 5,
                "the factor was not written; message: " + Message(list));
            Assert.Equal(0, Num(Row("select XLXSBJDYZZ0_YZZ01 from XLXSBJDYZZ0 where XLXSBJDYZZ0_BJDID=:q and XLXSBJDYZZ0_XH=2", "q", q)[0]), 6);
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
            AssertNoError(list);
            var tick = new Dictionary<string, string> { { "grdContentGrid$chk", "0,2" } };
            list.Post(tick, button: "btnPLSCMX");
            AssertNoError(list);
            Assert.Contains("将删除勾选明细", list.Html);
            Assert.Equal(3, Count("select count(*) from XLXSBJDMX where XLXSBJDMX_BJDID=:q", "q", q));

            tick["__GTCONFIRM"] = "IsQD=Y";
            list.Post(tick, button: "btnPLSCMX");
            AssertNoError(list);
            Assert.Equal("2", Text("select XLXSBJDMX_XH from XLXSBJDMX where XLXSBJDMX_BJDID=:q", "q", q));
            Assert.Equal(1, Count("select count(*) from XLXSBJDMX where XLXSBJDMX_BJDID=:q", "q", q));
            Assert.Equal(1, Count("select count(*) from XLXSBJDYZZ0 where XLXSBJDYZZ0_BJDID=:q", "q", q));
            Assert.Equal(200, Num(Row("select XLXSBJD_ZJE from XLXSBJD where XLXSBJD_BJDID=:q", "q", q)[0]), 6);
            Assert.DoesNotContain(P + "G1", GridHtml(list));
            Assert.Contains(P + "G2", GridHtml(list));
        }

        [Fact]
        public void RebuildProductNamesWritesModelVoltageSpecOnTheQueriedLinesAfterConfirmation()
        {
            string q = P + "Q";
            AddQuote(q, DateTime.Today);
            AddLine(q, 1, P + "M1", P + "G1", 10, 10, 100);
            AddLine(q, 2, P + "M2", P + "G2", 10, 20, 200);

            var list = new WebPage().Get(PltjUrl(q));
            AssertNoError(list);
            list.Post(button: "btnGXBJCP");
            Assert.Contains("将更新所查明细报价产品", list.Html);
            Assert.Equal("OLD", Text("select XLXSBJDMX_BJCP from XLXSBJDMX where XLXSBJDMX_BJDID=:q and XLXSBJDMX_XH=1", "q", q));

            list.Post(new Dictionary<string, string> { { "__GTCONFIRM", "IsQD=Y" } }, button: "btnGXBJCP");
            AssertNoError(list);
            Assert.Equal(P + "M1 " + P + "V " + P + "G1", Text("select XLXSBJDMX_BJCP from XLXSBJDMX where XLXSBJDMX_BJDID=:q and XLXSBJDMX_XH=1", "q", q));
            Assert.Equal(P + "M2 " + P + "V " + P + "G2", Text("select XLXSBJDMX_BJCP from XLXSBJDMX where XLXSBJDMX_BJDID=:q and XLXSBJDMX_XH=2", "q", q));
        }

        #endregion

        #region price difference (XLBJD_BJLRList)

        [Fact]
        public void PriceDifferenceListsLinesByCatalogueWithSubtotalsTotalsAndTheChosenSummary()
        {
            string q = P + "Q";
            AddQuote(q, DateTime.Today);
            AddCatalogue(P + "C1", "目录一" + P, P + "M1");
            AddCatalogue(P + "C2", "目录二" + P, P + "M2");
            AddLine(q, 1, P + "M1", P + "G1", 10, 10, 100);
            AddLine(q, 2, P + "M1", P + "G2", 10, 20, 150);
            AddLine(q, 3, P + "M2", P + "G3", 10, 30, 750);

            var list = new WebPage().Get(BjlrPath + "?BJDID=" + q + "&JCLLX=1&LJJCLLX=1&XSLJ=Y&XSJCL=Y");
            AssertNoError(list);
            string grid = GridHtml(list, "grdGrid");
            foreach (string g in new[] { "G1", "G2", "G3" }) Assert.Contains(P + g, grid);
            Assert.Contains(P + "C1|目录一" + P + "(小计)", grid);
            Assert.Contains(P + "C2|目录二" + P + "(小计)", grid);
            Assert.Contains("合计：", grid);
            Assert.Equal(1000, Num(list.Value("txtZJE")), 6);
            Assert.Equal(10 * 9 + 10 * 18 + 10 * 27, Num(list.Value("txtCPJJZJE")), 6);
            // Share of the grand total on a line: 750 / 1000; the subtotal row of the second catalogue shows no list price.
            Assert.Contains("75.00", RowOf(grid, P + "G3"));
            var sub = Regex.Matches(RowOf(grid, "目录二" + P + "(小计)"), "<td[^>]*>(.*?)</td>", RegexOptions.Singleline);
            Assert.Equal("", sub[HeaderIndex(grid, "表价")].Groups[1].Value.Trim());
            Assert.Equal("750", sub[HeaderIndex(grid, "报价金额")].Groups[1].Value.Trim().Split('.')[0]);

            // The query page's summary without details: subtotals and the total only.
            list.Post(new Dictionary<string, string> { { "txtQueryResult", Cond("HZFS", "1", "XSMX", "False", "XSXJ", "True", "WGXJ", "False") } },
                button: "btnQueryResult");
            AssertNoError(list);
            grid = GridHtml(list, "grdGrid");
            Assert.DoesNotContain(P + "G1", grid);
            Assert.Contains(P + "C1|目录一" + P + "(小计)", grid);
            Assert.Contains("合计：", grid);
        }

        [Fact]
        public void PriceDifferenceQueryPageHandsBackTheSummaryModeAndOptions()
        {
            var query = new WebPage().Get("/src/XLBJD_BJLRQuery.aspx?QueryField=ctl00_txtQueryResult&btnRefreshCID=ctl00_btnQueryResult");
            AssertNoError(query);
            Assert.Contains("包号+产品目录", query.Html);
            query.Post(new Dictionary<string, string> { { "SummaryModeBox", "5" }, { "ShowSubtotalCheck", "on" } }, button: "btnOK");
            string condition = QueryCondition(query);
            Assert.Contains("\"HZFS\":\"5\"", condition);
            Assert.Contains("\"XSXJ\":\"True\"", condition);
            Assert.Contains("\"XSMX\":\"False\"", condition);
        }

        #endregion

        #region collision analysis (ZDFXList)

        [Fact]
        public void CollisionAnalysisFindsTheOverlappingQuoteConfirmsUndoesAndOpensIt()
        {
            string a = P + "A", b = P + "B";
            CollisionByProducts(1, 70);
            AddCollidingQuotes(a, b);

            var list = new WebPage().Get(ZdfxPath + "?BJDID=" + a);
            AssertNoError(list);
            Assert.Equal("70", Regex.Replace(list.Value("txtCPCFBL"), "\\.0+$", ""));

            // Query: the query page hands back the reasons the settings enable (产品重复 = 5).
            list.Post(button: "btnQuery");
            string url = OpenedUrl(list);
            Assert.Contains("ZDFXQuery.aspx", url);
            var query = new WebPage().Get("/src/" + url.Substring(url.LastIndexOf('/') + 1));
            AssertNoError(query);
            query.Post(new Dictionary<string, string> { { "txtBZBJDH", a } }, button: "btnOK");
            string condition = QueryCondition(query);
            Assert.Contains("\"ZDYY\":\"5,\"", condition);
            list.Post(new Dictionary<string, string> { { "txtQueryResult", condition } }, button: "btnQueryResult");
            AssertNoError(list);
            string grid = GridHtml(list);
            Assert.Contains(b, grid);
            Assert.Contains("产品重复;", grid);
            Assert.Contains("75.00", RowOf(grid, b));

            // Re-query with the thresholds as typed.
            list.Post(Thresholds(70), button: "btnCXCX");
            AssertNoError(list);
            Assert.Contains(b, GridHtml(list));

            // Confirm the check, then undo it.
            list.Post(button: "btnQD");
            AssertNoError(list);
            Assert.Equal(UserId, Text("select XLXSBJD_ZDQRRGH from XLXSBJD where XLXSBJD_BJDID=:a", "a", a));
            list = new WebPage().Get(ZdfxPath + "?BJDID=" + a);
            list.Post(button: "btnQX");
            AssertNoError(list);
            Assert.Equal("", Text("select XLXSBJD_ZDQRRGH from XLXSBJD where XLXSBJD_BJDID=:a", "a", a));

            // A double click on the colliding quote opens its card.
            list.Post(new Dictionary<string, string> { { "txtQueryResult", condition } }, button: "btnQueryResult");
            list.Post(eventTarget: GridName(list).Replace("$sel", ""), eventArgument: "Dbl$0");
            string card = OpenedUrl(list);
            Assert.Contains("XLBJDInfo.aspx", card);
            Assert.Contains("XLXSBJD_BJDID=" + b, card);
        }

        [Fact]
        public void CollisionIsFoundOnlyWhenTheOverlapReachesTheRatioThreshold()
        {
            string a = P + "A", b = P + "B";
            CollisionByProducts(1, 70);
            AddCollidingQuotes(a, b);
            string condition = Cond("BZBJDH", a, "SFYXXG", "N", "ZDYY", "5,", "ND", "2");

            // 3 of 4 products shared: 75 %.
            var list = new WebPage().Get(ZdfxPath + "?BJDID=" + a);
            var values = Thresholds(80);
            values["txtQueryResult"] = condition;
            list.Post(values, button: "btnQueryResult");
            AssertNoError(list);
            Assert.DoesNotContain(b, GridHtml(list));

            values = Thresholds(75);
            values["txtQueryResult"] = condition;
            list.Post(values, button: "btnQueryResult");
            AssertNoError(list);
            Assert.Contains(b, GridHtml(list));

            // The count threshold too: 4 shared products are asked for, 3 are shared.
            values["txtCPCFGS"] = "4";
            list.Post(values, button: "btnQueryResult");
            AssertNoError(list);
            Assert.DoesNotContain(b, GridHtml(list));
        }

        [Fact]
        public void CollisionQueryPageRequiresTheQuoteNumber()
        {
            var query = new WebPage().Get(ZdfxQueryPath + "?QueryField=ctl00_txtQueryResult&btnRefreshCID=ctl00_btnQueryResult");
            AssertNoError(query);
            query.Post(new Dictionary<string, string> { { "txtBZBJDH", "  " } }, button: "btnOK");
            AssertNoError(query);
            Assert.Contains("报价单号(被撞)不允许为空", Message(query));
            Assert.DoesNotContain("gtOwnerSet(\"", Scripts(query));

            query.Post(new Dictionary<string, string> { { "txtBZBJDH", P + "A" } }, button: "btnOK");
            Assert.Contains("\"BZBJDH\":\"" + P + "A\"", QueryCondition(query));
        }

        #endregion

        #region helpers

        string PltjUrl(string q)
        {
            return PltjPath + "?BJDID=" + q + "&CPBJMRXSWS=2&JCLLX=1&LJJCLLX=1&BJDYZ=" + Uri.EscapeDataString("BJ01|折扣(JD)");
        }

        /// <summary>The collision settings (XLXSBJPZ 100860068): product collision on, with its count and ratio; restored afterwards.</summary>
        void CollisionByProducts(int count, double ratio)
        {
            bool had = Count("select count(*) from XLXSBJPZ where XLXSBJPZ_MDID=:m", "m", CollisionSettings) > 0;
            if (had)
            {
                DataRow old = Row("select XLXSBJPZ_CPCF, XLXSBJPZ_CPCFGS, XLXSBJPZ_CPCFBL from XLXSBJPZ where XLXSBJPZ_MDID=:m", "m", CollisionSettings);
                object f = old[0], g = old[1], r = old[2];
                restore.Add(() => Exec("update XLXSBJPZ set XLXSBJPZ_CPCF=:f, XLXSBJPZ_CPCFGS=:g, XLXSBJPZ_CPCFBL=:r where XLXSBJPZ_MDID=:m",
                    "f", f, "g", g, "r", r, "m", CollisionSettings));
            }
            else
            {
                Exec("insert into XLXSBJPZ (XLXSBJPZ_MDID) values (:m)", "m", CollisionSettings);
                restore.Add(() => Exec("delete from XLXSBJPZ where XLXSBJPZ_MDID=:m", "m", CollisionSettings));
            }
            Exec("update XLXSBJPZ set XLXSBJPZ_CPCF='Y', XLXSBJPZ_CPCFGS=:g, XLXSBJPZ_CPCFBL=:r where XLXSBJPZ_MDID=:m",
                "g", count.ToString(CultureInfo.InvariantCulture), "r", ratio.ToString(CultureInfo.InvariantCulture), "m", CollisionSettings);
        }

        /// <summary>Quote a with products 1-4, quote b with products 1-3 and 5 (a product: model, spec, standard, voltage).</summary>
        void AddCollidingQuotes(string a, string b)
        {
            AddQuote(a, DateTime.Today);
            AddQuote(b, DateTime.Today.AddDays(-3));
            int[] pa = { 1, 2, 3, 4 }, pb = { 1, 2, 3, 5 };
            for (int i = 0; i < 4; i++)
            {
                AddLine(a, i + 1, P + "M" + pa[i], P + "G" + pa[i], 1, 10, 10);
                AddLine(b, i + 1, P + "M" + pb[i], P + "G" + pb[i], 1, 10, 10);
            }
        }

        /// <summary>The list's threshold boxes: all counts 1, the product ratio as given, the other ratios 1.</summary>
        static Dictionary<string, string> Thresholds(double productRatio)
        {
            return new Dictionary<string, string>
            {
                { "txtCZCFGS", "1" }, { "txtCPCFGS", "1" }, { "txtCPCFBL", productRatio.ToString(CultureInfo.InvariantCulture) },
                { "txtCPSLCFGS", "1" }, { "txtCPSLCFBL", "1" }, { "txtGGSLCFGS", "1" }, { "txtGGSLCFBL", "1" }, { "txtXHGGCFBL", "1" }
            };
        }

        void AddQuote(string id, DateTime date)
        {
            Exec("insert into XLXSBJD (XLXSBJD_BJDID, XLXSBJD_BJRQ, XLXSBJD_ZJE, XLXSBJD_KH, XLXSBJD_TXY, XLXSBJD_XMMC, XLXSBJD_BJFLID, XLXSBJD_YWLX, "
                + "XLXSBJD_LRL, XLXSBJD_CLCBJCL, XLXSBJD_ZDXJJCL, XLXSBJD_JGBBJLJJCL, XLXSBJD_WHSJ) "
                + "values (:id, :rq, 0, :kh, ' ', :xm, ' ', ' ', 0, 0, 0, 0, :rq)",
                "id", id, "rq", date, "kh", "Customer " + id, "xm", "Project " + id);
        }

        /// <summary>A line of model m, spec g, voltage P+"V", standard GB, quantity, unit price = list price, amount; its factor row.</summary>
        void AddLine(string q, int xh, string m, string g, double qty, double price, double amount)
        {
            Exec("insert into XLXSBJDMX (XLXSBJDMX_BJDID, XLXSBJDMX_XH, XLXSBJDMX_XSSX, XLXSBJDMX_XLXHID, XLXSBJDMX_XLGGID, XLXSBJDMX_XLBZID, "
                + "XLXSBJDMX_DYDJID, XLXSBJDMX_JLDW, XLXSBJDMX_BJCP, XLXSBJDMX_BJSL, XLXSBJDMX_JGBBJ, XLXSBJDMX_TZQCPBJ, XLXSBJDMX_TZCPBJ, XLXSBJDMX_CPBJ, "
                + "XLXSBJDMX_TZQBJJE, XLXSBJDMX_TZBJJE, XLXSBJDMX_BJJE, XLXSBJDMX_CLCB, XLXSBJDMX_BJDHQCLCB, XLXSBJDMX_JGBJJ, XLXSBJDMX_JGBBJJCL, "
                + "XLXSBJDMX_JGBBJJCE, XLXSBJDMX_CLCBJCL, XLXSBJDMX_CLZL, XLXSBJDMX_ZDXJ, XLXSBJDMX_BJSDBZ, XLXSBJDMX_WGCPBZ, XLXSBJDMX_YWLX, XLXSBJDMX_FBH) "
                + "values (:q, :xh, :xh, :m, :g, 'GB', :v, 'M', 'OLD', :sl, :jg, :cp, 0, :cp, :je, 0, :je, :lj, :lj, 0, 0, 0, 0, 0, 0, 'N', 'N', ' ', ' ')",
                "q", q, "xh", xh, "m", m, "g", g, "v", P + "V", "sl", qty, "jg", price * 0.9, "cp", price, "je", amount, "lj", price * 0.5);
            Exec("insert into XLXSBJDYZZ0 (XLXSBJDYZZ0_BJDID, XLXSBJDYZZ0_XH, XLXSBJDYZZ0_YZZ01) values (:q, :xh, 0)", "q", q, "xh", xh);
        }

        /// <summary>A product usage with the models under it, all at voltage P+"V".</summary>
        void AddUsage(string cpyt, string name, params string[] models)
        {
            Exec("insert into XLCPYT (XLCPYT_CPYT, XLCPYT_CPYTMC, XLCPYT_XSSX) values (:c, :n, 1)", "c", cpyt, "n", name);
            Exec("insert into XLDYDJB (XLDYDJB_DYDJID, XLDYDJB_DYDJFL, XLDYDJB_XH) values (:v, ' ', 1)", "v", P + "V");
            for (int i = 0; i < models.Length; i++)
            {
                Exec("insert into XLXHB (XLXHB_XLXHID, XLXHB_CPYT, XLXHB_XLXHBH, XLXHB_XLGGJDGZ) values (:m, :c, :bh, '0')", "m", models[i], "c", cpyt, "bh", (i + 1).ToString());
                Exec("insert into XLXHDYDJ (XLXHDYDJ_XLXHID, XLXHDYDJ_DYDJID) values (:m, :v)", "m", models[i], "v", P + "V");
            }
        }

        /// <summary>A sales catalogue holding the models (for every voltage).</summary>
        void AddCatalogue(string id, string name, params string[] models)
        {
            Exec("insert into XLXSCPML (XLXSCPML_CPMLID, XLXSCPML_CPMLMC) values (:i, :n)", "i", id, "n", name);
            foreach (string m in models)
                Exec("insert into XLXSBJXHML (XLXSBJXHML_XLXHID, XLXSBJXHML_DYDJID, XLXSBJXHML_CPMLID) values (:m, ' ', :i)", "m", m, "i", id);
        }

        /// <summary>A condition as the query entity serializes it: {"NAME":"value",...}.</summary>
        static string Cond(params string[] pairs)
        {
            var parts = new List<string>();
            for (int i = 0; i < pairs.Length; i += 2)
                parts.Add("\"" + pairs[i] + "\":\"" + pairs[i + 1].Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"");
            return "{" + string.Join(",", parts) + "}";
        }

        /// <summary>The condition a query page's OK writes into the list's field (gtOwnerSet).</summary>
        static string QueryCondition(WebPage query)
        {
            AssertNoError(query);
            var set = Regex.Match(query.Html, "gtOwnerSet\\(\"((?:[^\"\\\\]|\\\\.)*)\",\"((?:[^\"\\\\]|\\\\.)*)\"\\)");
            Assert.True(set.Success, "the query page wrote no condition back; message: " + Message(query));
            return Regex.Unescape(set.Groups[2].Value);
        }

        static void AssertNoError(WebPage page)
        {
            Assert.False(page.Html.Contains("Server Error in") || page.Html.Contains("<title>Error"), "the page failed:\n" + page.Html);
        }

        static string Scripts(WebPage page)
        {
            var sb = new System.Text.StringBuilder();
            foreach (Match m in Regex.Matches(page.Html, "<script[^>]*>(.*?)</script>", RegexOptions.Singleline)) sb.Append(m.Groups[1].Value).Append('\n');
            return sb.ToString();
        }

        static string Message(WebPage page)
        {
            var m = Regex.Match(page.Html, "<div id=\"gtMessage\"[^>]*>(.*?)</div>", RegexOptions.Singleline);
            return m.Success ? System.Net.WebUtility.HtmlDecode(m.Groups[1].Value) : "";
        }

        static string OpenedUrl(WebPage page)
        {
            AssertNoError(page);
            var m = Regex.Match(Scripts(page), "gtOpen\\(\"((?:[^\"\\\\]|\\\\.)*)\"");
            Assert.True(m.Success, "the page opened no window; message: " + Message(page));
            return Regex.Unescape(m.Groups[1].Value);
        }

        static string GridName(WebPage page, string id = "grdContentGrid")
        {
            var m = Regex.Match(page.Html, "name=\"([^\"]*" + id + "\\$sel)\"");
            Assert.True(m.Success, "no grid on the page");
            return m.Groups[1].Value;
        }

        static string ButtonName(WebPage page, string id)
        {
            var m = Regex.Match(page.Html, "name=\"([^\"]*\\$" + id + ")\"");
            Assert.True(m.Success, "no " + id + " on the page");
            return m.Groups[1].Value;
        }

        static string TreeName(WebPage page)
        {
            var m = Regex.Match(page.Html, "name=\"([^\"]*LeftTreeView)\\$chk\"");
            Assert.True(m.Success, "no tree on the page");
            return m.Groups[1].Value;
        }

        static string GridHtml(WebPage page, string id = "grdContentGrid")
        {
            var m = Regex.Match(page.Html, "<table[^>]*id=\"[^\"]*" + id + "\".*?</table>", RegexOptions.Singleline);
            return m.Success ? System.Net.WebUtility.HtmlDecode(m.Value) : "";
        }

        static int HeaderIndex(string gridHtml, string header)
        {
            var cells = Regex.Matches(Regex.Match(gridHtml, "<tr[^>]*>\\s*(<th.*?)</tr>", RegexOptions.Singleline).Value, "<th[^>]*>(.*?)</th>", RegexOptions.Singleline);
            for (int i = 0; i < cells.Count; i++) if (cells[i].Groups[1].Value.Trim() == header) return i;
            Assert.True(false, "no column " + header);
            return -1;
        }

        static string RowOf(string gridHtml, string key)
        {
            foreach (Match tr in Regex.Matches(gridHtml, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline))
                if (tr.Value.Contains(key)) return tr.Value;
            return "";
        }

        static double Num(object v) { return Convert.ToDouble(Convert.ToString(v, CultureInfo.InvariantCulture).Trim(), CultureInfo.InvariantCulture); }

        static TDatabase Db { get { return TContextDatabases.GetDatabase("DBERP"); } }

        static SqlBuilder Sql(string text, params object[] nameValues)
        {
            var sql = new SqlBuilder(Db);
            sql.Add(text);
            for (int i = 0; i < nameValues.Length; i += 2) sql.ParamByName((string)nameValues[i]).Value = nameValues[i + 1];
            return sql;
        }

        static void Exec(string text, params object[] nameValues) { Db.ExecSQL(Sql(text, nameValues)); }

        static DataRow Row(string text, params object[] nameValues)
        {
            DataTable t = Db.OpenDataSet(Sql(text, nameValues)).Tables[0];
            Assert.True(t.Rows.Count > 0, "no row for " + text);
            return t.Rows[0];
        }

        static string Text(string text, params object[] nameValues)
        {
            DataTable t = Db.OpenDataSet(Sql(text, nameValues)).Tables[0];
            return t.Rows.Count == 0 ? "" : Convert.ToString(t.Rows[0][0]).Trim();
        }

        static int Count(string text, params object[] nameValues) { return Convert.ToInt32(Row(text, nameValues)[0]); }

        #endregion
    }
}
