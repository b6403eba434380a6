using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using SalesQuote.Tests.Helpers;
using Xunit;
using static SalesQuote.Tests.Helpers.Db;

namespace SalesQuote.Tests
{
    /// <summary>
    /// The quote card (XLBJDInfo.aspx) through the host: one test a job group, then the pricing rules.
    /// Each test makes its own quote category (with price factors BJ01, BJ02), price list and sales unit under a
    /// unique id; the quotes it makes through the card are those of its category, removed afterwards.
    /// </summary>
    public class CardTests : IDisposable
    {
        const string Card = "/src/XLBJDInfo.aspx";
        const string DetailGrid = "QuoteDetailGrid";

        readonly string Cat = UniquePrefix("CT");
        string PriceList { get { return Cat + "J"; } }
        string Unit { get { return Cat + "U"; } }
        string BillType { get { return Cat + "P"; } }

        public CardTests()
        {
            // The category offers this test's price list only (JGBIDS) and shows 200 lines a page (MYHSSX).
            Exec("insert into XLXSBJFL (XLXSBJFL_BJFLID, XLXSBJFL_BJFLMC, XLXSBJFL_TYBZ, XLXSBJFL_XSXH, XLXSBJFL_BJBM, XLXSBJFL_BJJCLLX, " +
                 "XLXSBJFL_LJJCLLX, XLXSBJFL_CPBJMRXSWS, XLXSBJFL_JGBTJYSS, XLXSBJFL_JGBIDS, XLXSBJFL_MYHSSX) " +
                 "values (:c, :n, 'N', 0, :c, '1', '1', '2', '0', :j, '200')", "c", Cat, "n", "卡片测试" + Cat, "j", PriceList);
            Exec("insert into XLXSBJFLYZ (XLXSBJFLYZ_BJFLID, XLXSBJFLYZ_YZID) values (:c, 'BJ01'), (:c, 'BJ02')", "c", Cat);
            Exec("insert into XLXSJGB (XLXSJGB_JGBID, XLXSJGB_JGBMC, XLXSJGB_MXBH, XLXSJGB_TJYS, XLXSJGB_YXQS) " +
                 "values (:j, :n, 'JGB', '0', '2020-01-01')", "j", PriceList, "n", "价格表" + Cat);
            Exec("insert into GS (GS_SYDWID, GS_GSMC) values (:u, :n)", "u", Unit, "n", "单位" + Cat);
        }

        public void Dispose()
        {
            foreach (string factor in headerFactors)
                Exec("update XLXSTZYZ set XLXSTZYZ_TJYS = ' ', XLXSTZYZ_JGBID = null where XLXSTZYZ_YZID = :y", "y", factor);
            foreach (string factor in modeFactors)
                Exec("update XLXSTZYZ set XLXSTZYZ_JJFS = 'JD', XLXSTZYZ_BJSDTZFSYZZ = null where XLXSTZYZ_YZID = :y", "y", factor);
            const string mine = "(select XLXSBJD_BJDID from XLXSBJD where XLXSBJD_BJFLID = :c)";
            Exec("delete from XLXSBJDYZZ0 where XLXSBJDYZZ0_BJDID in " + mine, "c", Cat);
            Exec("delete from XLXSBJDMX where XLXSBJDMX_BJDID in " + mine, "c", Cat);
            Exec("delete from XLXSBJD where XLXSBJD_BJFLID = :c", "c", Cat);
            // The category, its price lists, sales unit, bill type, payment term, customer and material: all named from Cat.
            DeleteLike(Cat, "XLXSBJFLYZ_BJFLID", "XLXSBJFL_BJFLID", "XLXSJGBMX_JGBID", "XLXSJGB_JGBID", "GS_SYDWID", "XLXSBJDYZZ1_PJLX", "SFPJ_PJLX",
                "XLXSBJDYZZ8_FKQXNR", "KH_KHID", "XLXSBJCL_BJCLID", "XLXSCLHQ_BJCLID", "XLXSCLQD_JGCZBID", "XLJGCZBLM_JGCZBID");
        }

        #region jobs

        [Fact]
        public void NewQuoteIsPricedSavedAndReopenedWithItsLine()
        {
            var page = NewQuote();
            AddLine(page, "YJV", "3*95", price: 100, quantity: 10);
            Assert.Equal(100, Cell(page, 0, "XLXSBJDMX_CPBJ"));

            Save(page);
            string id = page.Value("txtBJDID");
            Assert.False(string.IsNullOrEmpty(id), "the saved quote has no number");
            Assert.Equal(1000, Amount(id));
            Assert.Equal(1, Count("select count(*) from XLXSBJDMX where XLXSBJDMX_BJDID = :b", "b", id));

            var again = new WebPage().Get(Card + "?XLXSBJD_BJDID=" + id);
            again.AssertNoError();
            Assert.Equal(id, again.Value("txtBJDID"));
            Assert.Contains("3*95", again.Html);
        }

        [Fact]
        public void CopyMakesANewQuoteWithItsLinesAndNewClearsTheCard()
        {
            string id = SavedQuote(100, 10);
            var page = new WebPage().Get(Card + "?XLXSBJD_BJDID=" + id);
            page.Post(button: "btnCopy");
            page.AssertNoError();
            Save(page);
            string copy = page.Value("txtBJDID");
            Assert.NotEqual(id, copy);
            Assert.Equal(1, Count("select count(*) from XLXSBJDMX where XLXSBJDMX_BJDID = :b", "b", copy));

            page.Post(button: "btnNew");
            page.AssertNoError();
            Assert.Equal("", page.Value("txtBJDID"));
            Assert.DoesNotContain("3*95", page.Html);
        }

        [Fact]
        public void SaveRefusesALineWithoutModelAndAQuoteWithoutPriceList()
        {
            var page = NewQuote();
            AddLine(page, "", "3*95", price: 100, quantity: 10);
            Save(page);
            Assert.Contains("型号不允许为空", page.Message());
            Assert.Equal(0, Count("select count(*) from XLXSBJD where XLXSBJD_BJFLID = :c", "c", Cat));

            // A category that offers no price list leaves the card without one.
            Exec("update XLXSBJFL set XLXSBJFL_JGBIDS = :n where XLXSBJFL_BJFLID = :c", "n", Cat + "X", "c", Cat);
            page = new WebPage().Get(Card);
            page.Post(new Dictionary<string, string> { { "CategoryCombo", Cat } }, eventTarget: page.FieldName("CategoryCombo"));
            Assert.True(string.IsNullOrEmpty(page.Value("InstitutionCombo")), "the card offers a price list");
            Save(page);
            Assert.Contains("价格表--不允许为空", page.Message());
            Assert.Equal(0, Count("select count(*) from XLXSBJD where XLXSBJD_BJFLID = :c", "c", Cat));
        }

        [Fact]
        public void EditChangesALineAndDeleteRemovesTheQuote()
        {
            string id = SavedQuote(100, 10);
            var page = new WebPage().Get(Card + "?XLXSBJD_BJDID=" + id);
            page.Post(button: "btnEdit");
            page.AssertNoError();
            page.Post(new Dictionary<string, string> { { GridCell(0, "XLXSBJDMX_BZ"), "改" } });
            Save(page);
            Assert.Equal("改", Db.Value("select XLXSBJDMX_BZ from XLXSBJDMX where XLXSBJDMX_BJDID = :b", "b", id));

            page.Post(button: "btnDelete");
            page.AssertNoError();
            Assert.Equal(0, Count("select count(*) from XLXSBJD where XLXSBJD_BJDID = :b", "b", id));
            Assert.Equal(0, Count("select count(*) from XLXSBJDMX where XLXSBJDMX_BJDID = :b", "b", id));
        }

        [Fact]
        public void ViewShowsTheQuoteReadOnly()
        {
            var page = new WebPage().Get(Card + "?XLXSBJD_BJDID=" + SavedQuote(100, 10) + "&_CA=0");
            page.AssertNoError();
            Assert.Contains("3*95", page.Html);
            Assert.DoesNotMatch("name=\"[^\"]*" + DetailGrid + "\\$\\d+\\$", page.Html);
            Assert.DoesNotMatch(DetailGrid + "','(Add|Insert|Copy|Delete|DeleteAll)'", WebUtility.HtmlDecode(page.Html));
            foreach (string header in new[] { "CategoryCombo", "InstitutionCombo", "QuoteDate" })
                Assert.Contains("disabled=\"disabled\"", Regex.Match(page.Html, "<(select|input)\\b[^>]*name=\"" + Regex.Escape(page.FieldName(header)) + "\"[^>]*>").Value);
            // the quote awaits this user at an editable step, yet viewed it offers no editing item in the 表价 menu
            page.Post(eventTarget: page.FieldName("btnMaterialCost"), eventArgument: "$DropDown$");
            Assert.DoesNotContain("btnMaterialCost_menu", page.Html);
        }

        [Fact]
        public void WorkflowSubmitFromTheCardMovesTheQuoteOn()
        {
            string id = SavedQuote(100, 10);
            string step = Db.Value("select XLXSBJD_WPID from XLXSBJD where XLXSBJD_BJDID = :b", "b", id);
            Assert.NotEqual("", step);
            var page = new WebPage().Get(Card + "?XLXSBJD_BJDID=" + id);
            page.Post(button: "btnWorkflow");
            page.AssertNoError();
            Assert.NotEqual(step, Db.Value("select XLXSBJD_WPID from XLXSBJD where XLXSBJD_BJDID = :b", "b", id));
        }

        [Fact]
        public void HeaderChangesRunTheirHandlers()
        {
            Exec("insert into XLXSJGBMX (XLXSJGBMX_JGBID, XLXSJGBMX_XH, XLXSJGBMX_XLXHID, XLXSJGBMX_XLGGID, XLXSJGBMX_XLBZID, XLXSJGBMX_DYDJID, " +
                 "XLXSJGBMX_JLDW, XLXSJGBMX_HSBJ, XLXSJGBMX_WSBJ) values (:j, 1, 'YJV', '3*95', ' ', ' ', 'M', 100, 100)", "j", PriceList);
            string id = SavedQuote(100, 10);
            // Term F adds 10% to lines of this category.
            string term = OfferPaymentTerm("BJ19", 10);
            try
            {
                // Customers come from KH (quote setting KHJSLY): a customer's name fills in its contact and phone.
                Exec("insert into XLXSBJPZ (XLXSBJPZ_MDID, XLXSBJPZ_KHJSLY) values (100860000, 'KH')");
                Exec("insert into KH (KH_KHID, KH_MC, KH_LXR, KH_TEL, KH_TYBZ) values (:k, :k, '联系人', '12345', 'N')", "k", Cat + "K");
                var page = new WebPage().Get(Card + "?XLXSBJD_BJDID=" + id);
                page.Post(button: "btnEdit");
                page.Post(new Dictionary<string, string> { { "CustomerCode", Cat + "K" } }, eventTarget: page.FieldName("CustomerCode"));
                Assert.Equal(new[] { "联系人", "12345" }, new[] { page.Value("ContactNameBox"), page.Value("PhoneBox") });

                // No line is edited, so the saved lines are priced again from the database and the price list: 100 + 10% = 110.
                page.Post(new Dictionary<string, string> { { "PaymentTermCombo", term } }, eventTarget: page.FieldName("PaymentTermCombo"));
                Assert.Contains("付款期限重新计算了报价", page.Message());
                Assert.Equal(110, Cell(page, 0, "XLXSBJDMX_CPBJ"));
                Save(page);
                Assert.Equal(1100, Amount(id));
            }
            finally
            {
                Exec("delete from XLXSBJPZ where XLXSBJPZ_MDID = 100860000");
            }
        }

        [Fact]
        public void ASavedPaymentTermIsShownAgainAndKeptByTheNextSave()
        {
            string term = OfferPaymentTerm("BJ19", 0);
            var page = NewQuote();
            AddLine(page, "YJV", "3*95", price: 100, quantity: 10);
            page.Post(new Dictionary<string, string> { { "PaymentTermCombo", term } }, button: "btnSave");
            page.AssertNoError();
            string id = page.Value("txtBJDID");
            const string saved = "select XLXSBJD_FKQXNR from XLXSBJD where XLXSBJD_BJDID = :b";
            Assert.Equal(term, Db.Value(saved, "b", id));

            // Opened again from the list, to view (_CA=0) or to edit (_CA=2), the card shows the term, and a save without a change keeps it.
            Assert.Equal(term, new WebPage().Get(Card + "?XLXSBJD_BJDID=" + id + "&_CA=0").Value("PaymentTermCombo"));
            page = new WebPage().Get(Card + "?XLXSBJD_BJDID=" + id + "&_CA=2");
            Assert.Equal(term, page.Value("PaymentTermCombo"));
            Save(page);
            Assert.Equal(term, Db.Value(saved, "b", id));
        }

        [Fact]
        public void TheCustomerBoxTypesAheadFromTheUsersEarlierQuotes()
        {
            string customer = Cat + "KH";
            var page = NewQuote();
            AddLine(page, "YJV", "3*95", price: 100, quantity: 10);
            page.Post(new Dictionary<string, string> { { "CustomerCode", customer } }, button: "btnSave");
            page.AssertNoError();

            // A new card holds the customer as name↑CODE$$, for the page script, and the box fills the script's list as it is typed in.
            page = new WebPage().Get(Card);
            Assert.Contains(customer + "↑" + customer + "$$,", page.Value("hidCustomer"));
            string box = Regex.Match(page.Html, "<input[^>]*name=\"" + Regex.Escape(page.FieldName("CustomerCode")) + "\"[^>]*>").Value;
            Assert.Contains("onkeyup=\"edtKeyUp(this, idSel)\"", box);
            Assert.DoesNotContain("__doPostBack", box);
            Assert.Matches("<div id=\"idSel\"[^>]*><select id=\"lstUSR\"[^>]*onclick=\"lstUSRClick\\(\\)\"", page.Html);
        }

        [Fact]
        public void DetailGridCopiesFiltersAndPagesLines()
        {
            var page = NewQuote();
            AddLine(page, "YJV", "3*95", price: 100, quantity: 10);
            page.Post(new Dictionary<string, string> { { "QuoteDetailGrid$sel", "0" } }, eventTarget: page.GridName(DetailGrid), eventArgument: "Copy");
            page.AssertNoError();
            Assert.Equal(100, Cell(page, 1, "XLXSBJDMX_JGBBJ"));
            page.Post(new Dictionary<string, string> { { GridCell(1, "XLXSBJDMX_BZ"), "第二行" } });
            Save(page);
            string id = page.Value("txtBJDID");
            Assert.Equal(2, Count("select count(*) from XLXSBJDMX where XLXSBJDMX_BJDID = :b", "b", id));

            // The category shows one line a page (MYHSSX): the copy is on the second.
            Exec("update XLXSBJFL set XLXSBJFL_MYHSSX = '1' where XLXSBJFL_BJFLID = :c", "c", Cat);
            page = new WebPage().Get(Card + "?XLXSBJD_BJDID=" + id);
            Assert.Contains("3*95", page.Html);
            Assert.DoesNotContain("第二行", page.Html);
            page.Post(eventTarget: Content("pgBar"), eventArgument: "Page$2");
            Assert.Contains("第二行", page.Html);
            page.Post(new Dictionary<string, string> { { page.GridName(DetailGrid) + "$f$XLXSBJDMX_XLXHID", "NONE" } }, eventTarget: page.GridName(DetailGrid), eventArgument: "Filter");
            page.AssertNoError();
            Assert.DoesNotContain("3*95", page.Html);
        }

        [Fact]
        public void RefreshButtonsRecalculateAfterTheirDialogs()
        {
            var page = NewQuote();
            AddLine(page, "YJV", "3*95", price: 100, quantity: 10);
            AddLine(page, "VV", "2*4", price: 50, quantity: 5);
            Save(page);
            string id = page.Value("txtBJDID");
            page.Post(button: "btnEdit");
            // The quantity dialog hands back "quantity|only-priced,bought-in,made" and whether all lines are meant:
            // every line takes 20, and the total follows (20 * 100 + 20 * 50).
            page.Post(new Dictionary<string, string> { { "txtBJSL", "20|N,N,N" }, { "txtPLSZAll", "Y" } }, button: "btnRefreshBJSL");
            page.AssertNoError();
            Assert.Equal(2, Count("select count(*) from XLXSBJDMX where XLXSBJDMX_BJDID = :b and XLXSBJDMX_BJSL = 20", "b", id));
            Assert.Equal(3000, Amount(id));

            // The rate-up dialog: 20% on every line, as a margin on the new price (no quote setting UM): 100 / (1 - 20%) = 125.
            page.Post(new Dictionary<string, string> { { "UpwardRateField", "20" }, { "txtPLSZAll", "Y" } }, button: "btnRefreshBJSF");
            page.AssertNoError();
            var line = Row("select * from XLXSBJDMX where XLXSBJDMX_BJDID = :b and XLXSBJDMX_XLXHID = 'YJV'", "b", id);
            Assert.Equal(125, Num(line["XLXSBJDMX_CPBJ"]));
            Assert.Equal(2500, Num(line["XLXSBJDMX_BJJE"]));
            Assert.Equal(125, Cell(page, 0, "XLXSBJDMX_CPBJ"));
        }

        [Fact]
        public void RateUpOnACheckedUnsavedLineLeavesTheSavedLines()
        {
            string id = SavedQuote(100, 10);
            var page = new WebPage().Get(Card + "?XLXSBJD_BJDID=" + id);
            page.Post(button: "btnEdit");
            AddLine(page, "VV", "2*4", price: 50, quantity: 5);
            // Only the new line is checked; it has no line number yet, so no saved line is repriced.
            page.Post(new Dictionary<string, string> { { "QuoteDetailGrid$chk", "1" }, { "UpwardRateField", "20" }, { "txtPLSZAll", "N" } }, button: "btnRefreshBJSF");
            page.AssertNoError();
            Assert.Equal(100, Num(Db.Value("select XLXSBJDMX_CPBJ from XLXSBJDMX where XLXSBJDMX_BJDID = :b", "b", id)));
        }

        [Fact]
        public void RefreshesOnACheckedUnsavedLineLeaveTheSavedLines()
        {
            string id = SavedQuote(100, 10);
            var page = new WebPage().Get(Card + "?XLXSBJD_BJDID=" + id);
            page.Post(button: "btnEdit");
            AddLine(page, "VV", "2*4", price: 50, quantity: 5);
            // Only the new line is checked; it has no line number yet, so the factor, quantity and
            // institution-price dialogs change no saved line.
            var dialogs = new[]
            {
                new[] { "btnRefreshBJDYZ", "txtPLSZYZList", "BJ01|10|N,N,N" }, new[] { "btnRefreshBJSL", "txtBJSL", "20|N,N,N" },
                new[] { "btnRefreshJGBBJTZ", "txtJGBBJTZ", "5|N,N,N" }, new[] { "btnRefreshJGBBJSC", "txtJGBBJTZ", "|N,N,N" }
            };
            foreach (var d in dialogs)
            {
                page.Post(new Dictionary<string, string> { { "QuoteDetailGrid$chk", "1" }, { d[1], d[2] }, { "txtPLSZAll", "N" } }, button: d[0]);
                page.AssertNoError();
                var line = Row("select * from XLXSBJDMX where XLXSBJDMX_BJDID = :b", "b", id);
                Assert.Equal(new[] { 100.0, 10, 100 }, new[] { Num(line["XLXSBJDMX_CPBJ"]), Num(line["XLXSBJDMX_BJSL"]), Num(line["XLXSBJDMX_JGBBJ"]) });
            }
        }

        [Fact]
        public void TheCardOpensWhenAFactorHasNoLimits()
        {
            Exec("update XLXSTZYZ set XLXSTZYZ_TJBZDYZZ = null, XLXSTZYZ_TJBZXYZZ = null where XLXSTZYZ_YZID = 'BJ01'");
            try
            {
                NewQuote();
            }
            finally
            {
                Exec("update XLXSTZYZ set XLXSTZYZ_TJBZDYZZ = 0, XLXSTZYZ_TJBZXYZZ = 0 where XLXSTZYZ_YZID = 'BJ01'");
            }
        }

        [Fact]
        public void MenusOpenTheirPagesWithTheQuote()
        {
            Exec("update XLXSBJFL set XLXSBJFL_TZCLHQ = 'Y' where XLXSBJFL_BJFLID = :c", "c", Cat);   // fetches its own material prices
            string id = SavedQuote(100, 10);
            AllowModule(100860024);
            var page = new WebPage().Get(Card + "?XLXSBJD_BJDID=" + id);
            page.Post(button: "btnEdit");
            var expected = new[]
            {
                new[] { "quoteToolButton", "BJPLTJ", "XLBJD_PLTJList.aspx" }, new[] { "btnMaterialCost", "WGCPBJ", "XLBJD_WGCPBJList.aspx" },
                new[] { "btnMXOper", "QDDR", "XLBJD_PLDRList.aspx" }, new[] { "btnMXOper", "TZBZ", "XLBJD_MX_BJCPInfo.aspx" },
                new[] { "btnPriceHistory", "CLHQTZ", "MaterialQuoteAdjustList.aspx" }
            };
            foreach (var m in expected)
            {
                page.ChooseMenuItem(m[0], m[1]);
                string url = page.OpenedUrl();
                Assert.Contains(m[2], url);
                Assert.Contains("BJDID=" + id, url);
            }
            page.Post(button: "btnMXOper");
            Assert.Contains("XLBJD_MXOper.aspx", page.OpenedUrl());
        }

        [Fact]
        public void PriceHistoryStaysOffInEditWithoutItsRight()
        {
            // a category that enters quote products, at a later step of another applicant's quote: the card leaves 料价 shown
            string id = SavedQuote(100, 10);
            Exec("update XLXSBJFL set XLXSBJFL_JLRBJCP = 'Y' where XLXSBJFL_BJFLID = :c", "c", Cat);
            Exec("update XLXSBJD set XLXSBJD_WPID = 'ZZZZ', XLXSBJD_SQRID = 'X' where XLXSBJD_BJDID = :b", "b", id);
            ForbidModule(100860024);
            var page = new WebPage().Get(Card + "?XLXSBJD_BJDID=" + id);
            page.Post(button: "btnEdit");
            page.AssertNoError();
            Assert.Contains("disabled=\"disabled\"", Regex.Match(page.Html, "<input\\b[^>]*name=\"" + Regex.Escape(page.FieldName("btnPriceHistory")) + "\"[^>]*>").Value);
        }

        [Fact]
        public void MenuExportsProduceTheirFiles()
        {
            // YJV 3*95 takes 0.5 Kg a metre of this test's copper (material list column 01), at 60 with tax in the price list's
            // market prices (whole: no quote setting CLJGXSWS), which the category's quotes take on saving (JLBJDHQ).
            string copper = Cat + "T";
            Exec("update XLXSBJFL set XLXSBJFL_JLBJDHQ = 'Y' where XLXSBJFL_BJFLID = :c", "c", Cat);
            Exec("insert into XLXSBJCL (XLXSBJCL_BJCLID, XLXSBJCL_BJCLMC, XLXSBJCL_BJHQ, XLXSBJCL_ZZSL, XLXSBJCL_JGYBJCLID, XLXSBJCL_TYBZ) values (:t, '铜', '1', 13, ' ', 'N')", "t", copper);
            Exec("insert into XLXSCLHQ (XLXSCLHQ_BJCLID, XLXSCLHQ_JGBID, XLXSCLHQ_WSJG, XLXSCLHQ_HSJG, XLXSCLHQ_WSJGF, XLXSCLHQ_HSJGF, XLXSCLHQ_YXQS) " +
                 "values (:t, :j, 53, 60, 0, 0, '2020-01-01')", "t", copper, "j", PriceList);
            Exec("insert into XLXSCLQD (XLXSCLQD_XLXHID, XLXSCLQD_XLGGID, XLXSCLQD_XLBZID, XLXSCLQD_DYDJID, XLXSCLQD_JGCZBID, XLXSCLQD_JGCZBBBID, XLXSCLQD_JGCZBXH, " +
                 "XLXSCLQD_DRHH, XLXSCLQD_WPID, XLXSCLQD_SL01, XLXSCLQD_SHL01, XLXSCLQD_CLJGBL01) values ('YJV', '3*95', ' ', ' ', :c, '1', 1, 1, 'ZZZZ', 0.5, 0, 1)", "c", Cat);
            Exec("insert into XLJGCZBLM (XLJGCZBLM_JGCZBID, XLJGCZBLM_JGCZBBBID, XLJGCZBLM_CLQDL, XLJGCZBLM_BJCLID) values (:c, '1', '第01列', :t)", "c", Cat, "t", copper);
            var page = NewQuote();
            AddLine(page, "YJV", "3*95", price: 100, quantity: 10);
            AddLine(page, "VV", "2*4", price: 0, quantity: 7);
            Save(page);
            string id = page.Value("txtBJDID");
            // The whole-quote export is offered for a category with a quote-acquire path on a product price list.
            Exec("update XLXSBJFL set XLXSBJFL_LJJCLLX = '2' where XLXSBJFL_BJFLID = :c", "c", Cat);
            Exec("update XLXSJGB set XLXSJGB_MXBH = 'JGE' where XLXSJGB_JGBID = :j", "j", PriceList);
            AllowModule(100860024);
            AllowModule(100860044);
            page = new WebPage().Get(Card + "?XLXSBJD_BJDID=" + id);
            page.Post(button: "btnEdit");

            // The material costs: a row a material of each line that has one, its price and quantity as the cost row holds them.
            page.ChooseMenuItem("btnPriceHistory", "BJDHQLJDC");
            var cost = Assert.Single(Download(page));
            Assert.Equal(new[] { "YJV", "3*95", copper }, new[] { cost["型号"], cost["规格"], cost["材料编码"] });
            Assert.Equal(new[] { 60, 0.5, 30 }, new[] { Num(cost["材料价格(元/Kg)"]), Num(cost["材料用量"]), Num(cost["材料成本"]) });

            // The lines without a list price or material cost, for their prices to be filled in.
            page.ChooseMenuItem("btnMaterialCost", "WLJCPBJ");
            var line = Assert.Single(Download(page));
            Assert.Equal(new[] { "VV", "2*4" }, new[] { line["型号"], line["规格"] });
            Assert.Equal(new[] { 7.0, 0 }, new[] { Num(line["报价数量"]), Num(line["表价"]) });
        }

        [Fact]
        public void AnalysisButtonsOpenTheirPages()
        {
            AllowModule(100860008);
            AllowModule(100860068);
            AllowModule(100860080);
            // BJ02 of this category becomes an approval factor (TJMDID 100860080), which the approval dialog takes.
            Exec("update XLXSTZYZ set XLXSTZYZ_TJMDID = 100860080 where XLXSTZYZ_YZID = 'BJ02'");
            try
            {
                string id = SavedQuote(100, 10);
                var page = new WebPage().Get(Card + "?XLXSBJD_BJDID=" + id);
                page.Post(button: "btnEdit");
                page.Post(button: "btnQuoteEntry");
                Assert.Contains("XLBJD_BJLRList.aspx?BJDID=" + id, page.OpenedUrl());
                page.Post(button: "btnZDFX");
                Assert.Contains("ZDFXList.aspx?BJDID=" + id, page.OpenedUrl());
                page.Post(new Dictionary<string, string> { { "QuoteDetailGrid$sel", "0" } }, button: "btnPFZP");
                Assert.Contains("YZID=BJ02", page.OpenedUrl("BJPF_ZPList.aspx"));
            }
            finally
            {
                Exec("update XLXSTZYZ set XLXSTZYZ_TJMDID = 100860174 where XLXSTZYZ_YZID = 'BJ02'");
            }
        }

        [Fact]
        public void MaterialUsageRequestsOpenTheirPages()
        {
            AllowModule(102579007);
            AllowModule(102579014);
            string id = SavedQuote(100, 10);
            var page = new WebPage().Get(Card + "?XLXSBJD_BJDID=" + id);
            page.Post(button: "btnEdit");
            page.Post(button: "btnCLCYZD");
            Assert.Contains("CLYLZDSQOper.aspx?BJDID=" + id, page.OpenedUrl());
            page.Post(button: "btnYLZDFP");
            Assert.Contains("CLYLZDPFList.aspx?BJDID=" + id, page.OpenedUrl());
            // Without a usage request of the quote its revision is offered disabled.
            page.Post(eventTarget: page.FieldName("btnCLCYZD"), eventArgument: "$DropDown$");
            Assert.Contains("<option value=\"XDBJCP\" disabled=\"disabled\">", page.Html);
        }

        [Fact]
        public void LinkDialogsOpenTheirPages()
        {
            string id = SavedQuote(100, 10);
            var page = new WebPage().Get(Card + "?XLXSBJD_BJDID=" + id);
            var expected = new[]
            {
                new[] { "lblZJE", "XLBJD_ZJEInfo.aspx" }, new[] { "lblJGBID", "XLBJD_JGMLXZ.aspx" }, new[] { "CopperLink", "XLBJD_TLJInfo.aspx" },
                new[] { "linkSYDWID", "XLBJD_ZDTJYSInfo.aspx" }, new[] { "lblPJLX", "XLBJD_ZDTJYSInfo.aspx" }, new[] { "lblBZ", "XLBJD_MsgDefList.aspx" }
            };
            foreach (var l in expected)
            {
                page.Post(eventTarget: Content(l[0]));
                Assert.Contains(l[1], page.OpenedUrl());
            }
        }

        [Fact]
        public void ExcelExportOfTheDetailGridGivesAWorkbook()
        {
            var page = NewQuote();
            AddLine(page, "YJV", "3*95", price: 100, quantity: 10);
            AddLine(page, "VV", "2*4", price: 50, quantity: 5);
            Save(page);
            page.Post(button: "btnPrint");
            page.AssertNoError();
            page.Post(eventTarget: page.GridName(DetailGrid), eventArgument: "Menu$Export");
            page.AssertNoError();
            // The grid's visible columns, a row a line and a footer with the quantity and amount summed.
            var rows = Download(page);
            Assert.Equal(3, rows.Count);
            Assert.Equal(new[] { "YJV", "3*95", "10", "100" }, new[] { rows[0]["型号"], rows[0]["规格"], rows[0]["报价数量"], rows[0]["表价"] });
            Assert.Equal(new[] { 15.0, 1250 }, new[] { Num(rows[2]["报价数量"]), Num(rows[2][Cat + "金额"]) });
        }

        #endregion

        #region pricing rules

        [Fact]
        public void AFactorChangeRepricesTheLineAndTheTotalFollows()
        {
            string id = SavedQuote(100, 10);
            var page = new WebPage().Get(Card + "?XLXSBJD_BJDID=" + id);
            page.Post(button: "btnEdit");
            // BJ01 adds its percentage to the price-list price: 100 + 10% = 110, times 10 = 1100.
            page.Post(new Dictionary<string, string> { { GridCell(0, "TZYZ_BJ01"), "10" } });
            page.AssertNoError();
            Assert.Equal(110, Cell(page, 0, "XLXSBJDMX_CPBJ"));
            Save(page);
            Assert.Equal(1100, Amount(id));
            Assert.Equal(1100, Num(Db.Value("select XLXSBJDMX_BJJE from XLXSBJDMX where XLXSBJDMX_BJDID = :b", "b", id)));
        }

        [Fact]
        public void AMarkupRateOfAHundredDoublesTheListAmount()
        {
            // Rate type 4 marks the list amount up: 100 x 10 x (1 + 100%) = 2000, a price of 200 (XSTZCPBJ: the rate is editable).
            Exec("update XLXSBJFL set XLXSBJFL_BJJCLLX = '4', XLXSBJFL_XSTZCPBJ = 'Y' where XLXSBJFL_BJFLID = :c", "c", Cat);
            var page = NewQuote();
            AddLine(page, "YJV", "3*95", price: 100, quantity: 10);
            page.Post(new Dictionary<string, string> { { GridCell(0, "XLXSBJDMX_JGBBJJCL"), "100" } });
            page.AssertNoError();
            Assert.Equal(200, Cell(page, 0, "XLXSBJDMX_CPBJ"));
        }

        [Fact]
        public void ALockedLineTakesARelatedAmountFactorWithoutTaxAsAnUnlockedOne()
        {
            // BJ01 takes BJ03's amount (JJ) with it, which a quote of list prices without tax takes without tax (BJU055 13%):
            // 11.3 / 1.13 = 10%, a pre-adjustment price of 110 on the unlocked line and on the locked one.
            Exec("update XLXSTZYZ set XLXSTZYZ_TYZZYZID = 'BJ03' where XLXSTZYZ_YZID = 'BJ01'");
            Exec("update XLXSTZYZ set XLXSTZYZ_JJFS = 'JJ' where XLXSTZYZ_YZID = 'BJ03'");
            Exec("insert into MODULEOPTION (MOMDID, MOCODE, MOVALUE) values (100860000, 'BJU055', '13')");
            try
            {
                var page = NewQuote();
                AddLine(page, "YJV", "3*95", price: 100, quantity: 10);
                AddLine(page, "YJV", "3*95", price: 100, quantity: 10);
                Save(page);
                string id = page.Value("txtBJDID");
                Exec("update XLXSBJDYZZ0 set XLXSBJDYZZ0_YZZ03 = 11.3 where XLXSBJDYZZ0_BJDID = :b", "b", id);
                Exec("update XLXSBJD set XLXSBJD_JZBJHS = 'N' where XLXSBJD_BJDID = :b", "b", id);
                Exec("update XLXSBJDMX set XLXSBJDMX_BJSDBZ = 'Y', XLXSBJDMX_JLDW = 'M' where XLXSBJDMX_BJDID = :b and XLXSBJDMX_XH = 2", "b", id);
                page.Post(button: "btnEdit");
                page.Post(new Dictionary<string, string> { { "txtBJSL", "10|N,N,N" }, { "txtPLSZAll", "Y" } }, button: "btnRefreshBJSL");
                page.AssertNoError();
                const string before = "select XLXSBJDMX_TZQCPBJ from XLXSBJDMX where XLXSBJDMX_BJDID = :b and XLXSBJDMX_XH = :x";
                Assert.Equal(new[] { 110.0, 110 }, new[] { Num(Db.Value(before, "b", id, "x", 1)), Num(Db.Value(before, "b", id, "x", 2)) });
            }
            finally
            {
                Exec("delete from MODULEOPTION where MOMDID = 100860000 and MOCODE = 'BJU055'");
                Exec("update XLXSTZYZ set XLXSTZYZ_JJFS = 'JD' where XLXSTZYZ_YZID = 'BJ03'");
                Exec("update XLXSTZYZ set XLXSTZYZ_TYZZYZID = null where XLXSTZYZ_YZID = 'BJ01'");
            }
        }

        [Fact]
        public void TwoHeaderFactorChangesBeforeOneSaveBothPriceTheLine()
        {
            // Bill type P adds 4%, term F 2%.
            Exec("insert into XLXSJGBMX (XLXSJGBMX_JGBID, XLXSJGBMX_XH, XLXSJGBMX_XLXHID, XLXSJGBMX_XLGGID, XLXSJGBMX_XLBZID, XLXSJGBMX_DYDJID, " +
                 "XLXSJGBMX_JLDW, XLXSJGBMX_HSBJ, XLXSJGBMX_WSBJ) values (:j, 1, 'YJV', '3*95', ' ', ' ', 'M', 113, 113)", "j", PriceList);
            OfferBillType("BJ17", 4);
            string term = OfferPaymentTerm("BJ18", 2);
            string id = SavedQuote(113, 10);
            var page = new WebPage().Get(Card + "?XLXSBJD_BJDID=" + id);
            page.Post(button: "btnEdit");
            page.Post(new Dictionary<string, string> { { "BillTypeComboBox", BillType } }, eventTarget: page.FieldName("BillTypeComboBox"));
            Assert.Equal(117.52, Cell(page, 0, "XLXSBJDMX_CPBJ"));
            // The second change prices the unsaved lines on top of the first: 113 x 1.04 x 1.02 = 119.87.
            page.Post(new Dictionary<string, string> { { "PaymentTermCombo", term } }, eventTarget: page.FieldName("PaymentTermCombo"));
            Assert.Equal(119.87, Cell(page, 0, "XLXSBJDMX_CPBJ"));
            Save(page);
            Assert.Equal(119.87, Num(Db.Value("select XLXSBJDMX_CPBJ from XLXSBJDMX where XLXSBJDMX_BJDID = :b", "b", id)));
        }

        [Fact]
        public void AQuantityChangeRecalculatesTheLineAmountAndTheTotal()
        {
            string id = SavedQuote(100, 10);
            var page = new WebPage().Get(Card + "?XLXSBJD_BJDID=" + id);
            page.Post(button: "btnEdit");
            page.Post(new Dictionary<string, string> { { GridCell(0, "XLXSBJDMX_BJSL"), "20" } });
            page.AssertNoError();
            Save(page);
            Assert.Equal(2000, Num(Db.Value("select XLXSBJDMX_BJJE from XLXSBJDMX where XLXSBJDMX_BJDID = :b", "b", id)));
            Assert.Equal(2000, Amount(id));
        }

        [Fact]
        public void APriceListChangeTakesTheNewListsPriceForTheLine()
        {
            // Two lists price YJV 3*95 by the metre; the line is quoted by the metre too (a line whose unit the
            // list's unit does not convert to gets price 0, XLBJDUtils.GetJLDWHSBL_JG).
            string other = Cat + "K";
            Exec("update XLXSBJFL set XLXSBJFL_JGBIDS = :j where XLXSBJFL_BJFLID = :c", "j", PriceList + "," + other, "c", Cat);
            Exec("insert into XLXSJGB (XLXSJGB_JGBID, XLXSJGB_JGBMC, XLXSJGB_MXBH, XLXSJGB_TJYS, XLXSJGB_YXQS) values (:k, :k, 'JGB', '0', '2020-01-01')", "k", other);
            Exec("insert into XLXSJGBMX (XLXSJGBMX_JGBID, XLXSJGBMX_XH, XLXSJGBMX_XLXHID, XLXSJGBMX_XLGGID, XLXSJGBMX_XLBZID, XLXSJGBMX_DYDJID, " +
                 "XLXSJGBMX_JLDW, XLXSJGBMX_HSBJ, XLXSJGBMX_WSBJ) values (:j, 1, 'YJV', '3*95', ' ', ' ', 'M', 80, 80), (:k, 1, 'YJV', '3*95', ' ', ' ', 'M', 120, 120)",
                 "j", PriceList, "k", other);

            var page = NewQuote();
            AddLine(page, "YJV", "3*95", price: 100, quantity: 10);
            page.Post(new Dictionary<string, string> { { "InstitutionCombo", other } }, eventTarget: page.FieldName("InstitutionCombo"));
            page.AssertNoError();
            Assert.Equal(120, Cell(page, 0, "XLXSBJDMX_JGBBJ"));
            Assert.Equal(120, Cell(page, 0, "XLXSBJDMX_CPBJ"));
            Save(page);
            Assert.Equal(1200, Amount(page.Value("txtBJDID")));
        }

        [Fact]
        public void ATypedLineTakesItsListPriceAndNameThroughThePageScript()
        {
            Exec("insert into XLXSJGBMX (XLXSJGBMX_JGBID, XLXSJGBMX_XH, XLXSJGBMX_XLXHID, XLXSJGBMX_XLGGID, XLXSJGBMX_XLBZID, XLXSJGBMX_DYDJID, " +
                 "XLXSJGBMX_JLDW, XLXSJGBMX_HSBJ, XLXSJGBMX_WSBJ) values (:j, 1, 'YJV', '3*95', ' ', ' ', 'M', 80, 80)", "j", PriceList);
            var page = NewQuote();
            page.Post(eventTarget: page.GridName(DetailGrid), eventArgument: "Add");
            Assert.Contains("xlbjdAjax('GetBJDMXBaseJG'", page.Html);

            // What the page script sends when the line's model and spec are typed: the header's values (SalesDecimalPlaces 5,
            // options BJU003 'M' and BJU018, the category's material settings) and the line's (its unit is BJU003).
            var category = Ajax("GetBJFLXX", Cat);
            var prices = Ajax("GetBJDMXBaseJG", page.Value("txtBJDID"), page.Value("QuoteDate"), page.Value("BaseQuoteCheck") != null, 5, "", "", "M", "",
                PriceList, page.Value("txtBJLY"), page.Value("ClassIdList"), Cat, category["QuoteAcquireSource"], category["InvestMaterialFetch"],
                category["SubstituteMaterialId"], category["LinkedMaterialId"], "YJV", "3*95", "", "", "M", "", "N", "", "", "", "");
            Assert.Equal(80, (double)prices["XLXSBJDMX_JGBBJ"]);
            // Cells without an input (read-only or hidden) are posted under the grid's name as the script adds them.
            string row = page.GridName(DetailGrid) + "$0$";
            var cells = new Dictionary<string, string>
            {
                { row + "XLXSBJDMX_XLXHID", "YJV" }, { row + "XLXSBJDMX_XLGGID", "3*95" }, { row + "XLXSBJDMX_BJSL", "10" },
                { row + "XLXSBJDMX_BJCP", (string)Ajax("GroupBJCPXX", "YJV", "3*95", "") }
            };
            foreach (var p in (Newtonsoft.Json.Linq.JObject)prices) cells[row + p.Key] = p.Value.ToString();

            // The script posts them back with the grid's CalculateField.
            page.Post(cells, eventTarget: page.GridName(DetailGrid), eventArgument: "Calc$0");
            page.AssertNoError();
            Assert.Equal(80, Cell(page, 0, "XLXSBJDMX_CPBJ"));
            Save(page);
            var line = Row("select * from XLXSBJDMX where XLXSBJDMX_BJDID = :b", "b", page.Value("txtBJDID"));
            Assert.Equal(80, Num(line["XLXSBJDMX_JGBBJ"]));
            Assert.Equal(800, Num(line["XLXSBJDMX_BJJE"]));
            Assert.Equal("YJV 3*95", line["XLXSBJDMX_BJCP"].ToString().Trim());
        }

        [Fact]
        public void ACategoryPriceFormulaKeepsItsThousand()
        {
            // The category prices by formula (TZQCPBJGS): a list price a km quoted a metre, 100 / 1000 = 0.1.
            Exec("update XLXSBJFL set XLXSBJFL_TZQCPBJGS = 'JGBBJ/1000' where XLXSBJFL_BJFLID = :c", "c", Cat);
            string id = SavedQuote(100, 10);
            var page = new WebPage().Get(Card + "?XLXSBJD_BJDID=" + id);
            page.Post(button: "btnEdit");
            page.Post(new Dictionary<string, string> { { "txtBJSL", "10|N,N,N" }, { "txtPLSZAll", "Y" } }, button: "btnRefreshBJSL");
            page.AssertNoError();
            Assert.Equal(0.1, Num(Db.Value("select XLXSBJDMX_CPBJ from XLXSBJDMX where XLXSBJDMX_BJDID = :b", "b", id)));
        }

        [Fact]
        public void ABillTypeChangeRepricesTheLines()
        {
            // Bill type P adds 5% to lines of this category.
            OfferBillType("BJ20", 5);
            var page = NewQuote();
            AddLine(page, "YJV", "3*95", price: 100, quantity: 10);
            page.Post(new Dictionary<string, string> { { "BillTypeComboBox", BillType } }, eventTarget: page.FieldName("BillTypeComboBox"));
            page.AssertNoError();
            Assert.Contains("重新计算了报价", page.Message());
            Assert.Equal(105, Cell(page, 0, "XLXSBJDMX_CPBJ"));
            Save(page);
            Assert.Equal(1050, Amount(page.Value("txtBJDID")));
        }

        [Fact]
        public void ATypedPriceSolvesTheMarkedFactorPastTheOthers()
        {
            // BJ01 is solved back from a typed price; BJ02 adds 10%: 132 = 100 x 1.2 x 1.1 gives BJ01 20.
            Factor("BJ01", "JD", solved: "Y");
            var page = NewQuote();
            AddLine(page, "YJV", "3*95", price: 100, quantity: 10);
            page.Post(new Dictionary<string, string> { { GridCell(0, "TZYZ_BJ02"), "10" } });
            page.Post(new Dictionary<string, string> { { GridCell(0, "XLXSBJDMX_CPBJ"), "132" } });
            page.AssertNoError();
            Assert.Equal(20, Cell(page, 0, "TZYZ_BJ01"));
        }

        [Fact]
        public void ATypedPriceSolvesAMinusFactorToItsRate()
        {
            // BJ01 takes its percentage off the price and is solved back: 90 = 100 x (1 - 10%) gives BJ01 10.
            Factor("BJ01", "MD", solved: "Y");
            var page = NewQuote();
            AddLine(page, "YJV", "3*95", price: 100, quantity: 10);
            page.Post(new Dictionary<string, string> { { GridCell(0, "XLXSBJDMX_CPBJ"), "90" } });
            page.AssertNoError();
            Assert.Equal(10, Cell(page, 0, "TZYZ_BJ01"));
        }

        [Fact]
        public void ATypedPriceSolvesAMinusFactorToItsRateWhenAmountsComeFirst()
        {
            // BJ01, the category's first factor, is an amount, so amounts go in before the rates. BJ02 takes its
            // percentage off and is solved back: 90 = 100 x (1 - 10%) gives 10.
            Factor("BJ01", "JJ");
            Factor("BJ02", "MD", solved: "Y");
            var page = NewQuote();
            AddLine(page, "YJV", "3*95", price: 100, quantity: 10);
            page.Post(new Dictionary<string, string> { { GridCell(0, "XLXSBJDMX_CPBJ"), "90" } });
            page.AssertNoError();
            Assert.Equal(10, Cell(page, 0, "TZYZ_BJ02"));
        }

        [Fact]
        public void ATypedPriceOverABlankPercentOfFactorLeavesTheSolvedAmount()
        {
            // BJ12 prices at a percentage of the price and is blank on the line: no amount BJ01 gives 120, so BJ01 is not rewritten.
            Factor("BJ01", "JJ", solved: "Y");
            Factor("BJ12", "MP");
            Exec("insert into XLXSBJFLYZ (XLXSBJFLYZ_BJFLID, XLXSBJFLYZ_YZID) values (:c, 'BJ12')", "c", Cat);
            var page = NewQuote();
            AddLine(page, "YJV", "3*95", price: 100, quantity: 10);
            page.Post(new Dictionary<string, string> { { GridCell(0, "TZYZ_BJ01"), "5" } });
            page.Post(new Dictionary<string, string> { { GridCell(0, "XLXSBJDMX_CPBJ"), "120" } });
            page.AssertNoError();
            Assert.Equal(5, Cell(page, 0, "TZYZ_BJ01"));
        }

        [Fact]
        public void ATypedPriceUnderACategoryFormulaKeepsItsChangeAgainstTheFormulaPrice()
        {
            // The category prices by formula, so a typed price solves no factor: 110 against the formula's 100 is kept as +10%.
            Exec("update XLXSBJFL set XLXSBJFL_TZQCPBJGS = 'JGBBJ' where XLXSBJFL_BJFLID = :c", "c", Cat);
            Factor("BJ01", "JD", solved: "Y");
            var page = NewQuote();
            AddLine(page, "YJV", "3*95", price: 100, quantity: 10);
            page.Post(new Dictionary<string, string> { { GridCell(0, "XLXSBJDMX_CPBJ"), "110" } });
            Save(page);
            var line = Row("select * from XLXSBJDMX where XLXSBJDMX_BJDID = :b", "b", page.Value("txtBJDID"));
            Assert.Equal(new[] { 100.0, 10 }, new[] { Num(line["XLXSBJDMX_TZQCPBJ"]), Num(line["XLXSBJDMX_TZCPBJ"]) });
        }


        #endregion

        #region helpers

        /// <summary>A new quote on the card with this test's category and price list chosen.</summary>
        WebPage NewQuote()
        {
            var page = new WebPage().Get(Card);
            page.AssertNoError();
            page.Post(new Dictionary<string, string> { { "CategoryCombo", Cat } }, eventTarget: page.FieldName("CategoryCombo"));
            page.AssertNoError();
            page.Post(new Dictionary<string, string> { { "InstitutionCombo", PriceList }, { "SalesUnitComboBox", Unit } }, eventTarget: page.FieldName("InstitutionCombo"));
            page.AssertNoError();
            Assert.Equal(PriceList, page.Value("InstitutionCombo"));
            return page;
        }

        /// <summary>Adds a line to the detail grid and types its product, price-list price and quantity (the price raises CalculateField).</summary>
        void AddLine(WebPage page, string model, string spec, double price, double quantity)
        {
            int row = Regex.Matches(page.Html, "name=\"[^\"]*QuoteDetailGrid\\$\\d+\\$XLXSBJDMX_JGBBJ\"").Count;
            page.Post(eventTarget: page.GridName(DetailGrid), eventArgument: "Add");
            page.AssertNoError();
            page.Post(new Dictionary<string, string>
            {
                { GridCell(row, "XLXSBJDMX_XLXHID"), model }, { GridCell(row, "XLXSBJDMX_XLGGID"), spec },
                { GridCell(row, "XLXSBJDMX_BJSL"), quantity.ToString(CultureInfo.InvariantCulture) },
                { GridCell(row, "XLXSBJDMX_JGBBJ"), price.ToString(CultureInfo.InvariantCulture) }
            });
            page.AssertNoError();
        }

        string SavedQuote(double price, double quantity)
        {
            var page = NewQuote();
            AddLine(page, "YJV", "3*95", price, quantity);
            Save(page);
            string id = page.Value("txtBJDID");
            Assert.Equal(1, Count("select count(*) from XLXSBJD where XLXSBJD_BJDID = :b", "b", id));
            return id;
        }

        /// <summary>The seed's factors this test gave another pricing mode; Dispose puts back 'JD', not solved.</summary>
        readonly List<string> modeFactors = new List<string>();

        /// <summary>Gives factor the pricing mode jjfs (JD, MD, JJ ...); solved "Y" makes it the factor a typed price is solved back into.</summary>
        void Factor(string factor, string jjfs, string solved = "N")
        {
            modeFactors.Add(factor);
            Exec("update XLXSTZYZ set XLXSTZYZ_JJFS = :m, XLXSTZYZ_BJSDTZFSYZZ = :s where XLXSTZYZ_YZID = :y", "m", jjfs, "s", solved, "y", factor);
        }

        /// <summary>The seed's factors this test made header factors; Dispose puts their blank condition back.</summary>
        readonly List<string> headerFactors = new List<string>();

        /// <summary>Makes factor a payment-term factor (TJYS 8) of this category: its term Cat+"F" adds rate % to the lines.</summary>
        string OfferPaymentTerm(string factor, int rate)
        {
            string term = Cat + "F";
            headerFactors.Add(factor);
            Exec("update XLXSTZYZ set XLXSTZYZ_TJYS = '8', XLXSTZYZ_JGBID = :t where XLXSTZYZ_YZID = :y", "t", term, "y", factor);
            Exec("insert into XLXSBJFLYZ (XLXSBJFLYZ_BJFLID, XLXSBJFLYZ_YZID) values (:c, :y)", "c", Cat, "y", factor);
            Exec("insert into XLXSBJDYZZ8 (XLXSBJDYZZ8_JGBID, XLXSBJDYZZ8_FKQXNR, XLXSBJDYZZ8_YZID, XLXSBJDYZZ8_YZZ) values (:t, :t, :y, :r)", "t", term, "y", factor, "r", rate);
            return term;
        }

        /// <summary>Makes factor a bill-type factor (TJYS 1) of this category: bill type BillType adds rate % to the lines.</summary>
        void OfferBillType(string factor, int rate)
        {
            headerFactors.Add(factor);
            Exec("update XLXSTZYZ set XLXSTZYZ_TJYS = '1', XLXSTZYZ_JGBID = :p where XLXSTZYZ_YZID = :y", "p", BillType, "y", factor);
            Exec("insert into XLXSBJFLYZ (XLXSBJFLYZ_BJFLID, XLXSBJFLYZ_YZID) values (:c, :y)", "c", Cat, "y", factor);
            Exec("insert into XLXSBJDYZZ1 (XLXSBJDYZZ1_JGBID, XLXSBJDYZZ1_PJLX, XLXSBJDYZZ1_YZID, XLXSBJDYZZ1_YZZ) values (:p, :p, :y, :r)", "p", BillType, "y", factor, "r", rate);
            Exec("insert into SFPJ (SFPJ_PJLX, SFPJ_PJMC, SFPJ_TYBZ) values (:p, :p, 'N')", "p", BillType);
        }

        static void Save(WebPage page)
        {
            page.Post(button: "btnSave");
            page.AssertNoError();
        }

        static double Amount(string id)
        {
            return Num(Db.Value("select XLXSBJD_ZJE from XLXSBJD where XLXSBJD_BJDID = :b", "b", id));
        }

        /// <summary>The posted name of a control of the card's content (link buttons render no name to look it up by).</summary>
        static string Content(string id) { return "ctl00$MainContent$" + id; }

        static string GridCell(int row, string field) { return DetailGrid + "$" + row + "$" + field; }

        /// <summary>A call of the card's Ajax service (stubs/Ajax.ashx) as the page script makes it.</summary>
        static Newtonsoft.Json.Linq.JToken Ajax(string method, params object[] args)
        {
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(args);
            return Newtonsoft.Json.Linq.JToken.Parse(new WebPage().Get("/stubs/Ajax.ashx?service=XLBJDUtils&method=" + method + "&args=" + Uri.EscapeDataString(json)).Html);
        }

        /// <summary>The rows of the workbook a page's script downloads (an iframe on TempFileDownload.ashx), each by its header.</summary>
        static List<Dictionary<string, string>> Download(WebPage page)
        {
            var sheet = NPOI.SS.UserModel.WorkbookFactory.Create(new MemoryStream(WebPage.Download(page.Html))).GetSheetAt(0);
            var header = sheet.GetRow(0);
            var rows = new List<Dictionary<string, string>>();
            for (int r = 1; r <= sheet.LastRowNum; r++)
            {
                var row = new Dictionary<string, string>();
                for (int c = 0; sheet.GetRow(r) != null && c < header.LastCellNum; c++)
                    row[header.GetCell(c).ToString()] = (sheet.GetRow(r).GetCell(c)?.ToString() ?? "").Trim();
                if (row.Values.Any(v => v != "")) rows.Add(row);
            }
            return rows;
        }

        /// <summary>A number shown in an editable cell of the detail grid.</summary>
        static double Cell(WebPage page, int row, string field)
        {
            string v = page.Value(GridCell(row, field));
            Assert.True(v != null, "no cell " + field + " in line " + row);
            return Num(v);
        }

        #endregion
    }
}
