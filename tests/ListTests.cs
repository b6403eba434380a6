/*
 * Drives the quote list and its query page end to end, using WebPage as a browser against the
 * running host. Each test inserts its quote rows through AddQuote or CardQuote, opens pages, posts
 * back, and checks the answered HTML, the page message or the database rows. Most tests reach the
 * list through ListWith, which opens ListPath and posts a condition string; that condition comes
 * either from the query page's gtOwnerSet script, read by QueryCondition, or is built directly
 * with Cond. xUnit creates a new instance for each test, so the constructor runs before every test
 * and Dispose after it, each with a fresh P.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using SalesQuote.Tests.Helpers;
using static SalesQuote.Tests.Helpers.WebPage;
using Xunit;

namespace SalesQuote.Tests
{
    /// <summary>
    /// The quote list (XLBJDList.aspx) and its query page (XLBJDQuery.aspx) through the host, from the start page.
    /// Each test makes its own quotes (ids with a unique prefix) straight in XLXSBJD and removes them afterwards;
    /// the submit test makes its quote on the card (CardQuote), so the list submits what the card wrote.
    /// </summary>
    public class ListTests : IDisposable
    {
        const string ListPath = "/src/XLBJDList.aspx";
        const string QueryPath = "/src/XLBJDQuery.aspx";
        const int ListUmid = 100860174;
        /// <summary>
        /// Module number that the margin test switches between Db.ForbidModule and Db.AllowModule;
        /// that test puts back whichever state it found.
        /// </summary>
        const int MarginUmid = 100860008;

        /// <summary>A prefix no other test uses, so that each test sees only its own quotes.</summary>
        readonly string P = Db.UniquePrefix("LT");

        /// <summary>
        /// Runs before every test, because xUnit builds a new instance per test, so
        /// Db.AllowModule(ListUmid) is called ahead of each one.
        /// </summary>
        public ListTests()
        {
            Db.AllowModule(ListUmid);
        }

        public void Dispose()
        {
            // Runs after each test, pass or fail, with the prefix every AddQuote id in that test
            // starts with, and with each key column the tests fill.
            Db.DeleteLike(P, "XLXSBJYLZD_BJDID", "BJD_BJDID", "XLXSBJDMX_BJDID", "XLXSBJKZXX_BJDID", "XLXSBJD_BJDID");
            // CardQuote's quote takes its number from the card rather than from P, so it is
            // removed through its category p instead.
            DeleteCardQuotes(P);
        }

        #region jobs

        [Fact]
        public void StartPageOpensTheListOnQuotesAwaitingTheUserByDate()
        {
            // B is dated one day after A but inserted first, so A showing before B can only come
            // from sorting by date; C is not awaiting the user and must stay off the list.
            AddQuote(P + "B", new DateTime(1990, 1, 2), 20, awaiting: true);
            AddQuote(P + "A", new DateTime(1990, 1, 1), 10, awaiting: true);
            AddQuote(P + "C", new DateTime(1990, 1, 1), 30, awaiting: false);

            var page = new WebPage().Get("/");
            // Follows the start page's own menu link rather than ListPath, so the list is opened
            // with whatever query string the menu carries.
            var link = Regex.Match(page.Html, "href=\"([^\"]*XLBJDList\\.aspx[^\"]*)\"[^>]*>线缆销售报价单</a>");
            Assert.True(link.Success, "the start page lists no menu entry 线缆销售报价单 for XLBJDList.aspx:\n" + page.Html);
            // The href is HTML-decoded (an &amp; in its query, for example), then made
            // root-relative by Absolute so that Get can put BaseUrl in front of it.
            page.Get(Absolute(System.Net.WebUtility.HtmlDecode(link.Groups[1].Value)));

            page.AssertNoError();
            // IndexOf gives -1 when a quote is missing, so the first assert checks that both are
            // present and the second checks the order.
            int a = page.Html.IndexOf(P + "A"), b = page.Html.IndexOf(P + "B");
            Assert.True(a > 0 && b > 0, "the quotes awaiting the user are not listed");
            Assert.True(a < b, "the list is not sorted by quote date");
            Assert.DoesNotContain(P + "C", page.Html);
        }

        [Fact]
        public void QueryPageConditionsFilterAndSortTheList()
        {
            AddQuote(P + "1", new DateTime(2020, 3, 1), 100, kh: "Alpha cables " + P);
            AddQuote(P + "2", new DateTime(2020, 3, 2), 500, kh: "Alpha cables " + P);
            AddQuote(P + "3", new DateTime(2020, 3, 3), 900, kh: "Beta wires " + P);

            // The query page: choose "all" (its auto-postback sets this month's dates), clear the dates, fill the
            // other conditions and press OK; it hands the condition to the list's field.
            var query = new WebPage().Get(QueryPath + "?QueryField=ctl00_txtQueryResult&btnRefreshCID=ctl00_btnQueryResult");
            query.AssertNoError();
            // Posting the value A with eventTarget set to the combo's full posted name imitates
            // its auto-postback; FieldName finds that name among the fields just read.
            query.Post(new Dictionary<string, string> { { "cbxSW", "A" } }, eventTarget: query.FieldName("cbxSW"));
            query.AssertNoError();
            // Emptied dates let the old quote dates through and txtBJDID P keeps only this test's
            // quotes. The bound 200 drops quote 1 (100) and keeps quote 2 (500); quote 3 fails on
            // its customer, Beta.
            query.Post(new Dictionary<string, string>
            {
                { "datBJRQS", "" }, { "datBJRQZ", "" }, { "txtKH", "Alpha" }, { "txtBJDID", P }, { "txtBJZJES", "200" },
                { "cbxPXFS", "报价单号倒序↓" }
            }, button: "btnOK");
            // QueryField and btnRefreshCID in the query string must come back: the condition must
            // name ctl00_txtQueryResult, and the scripts must name ctl00_btnQueryResult.
            string condition = query.QueryCondition("ctl00_txtQueryResult");
            Assert.Contains("ctl00_btnQueryResult", query.Scripts());

            var list = ListWith(condition);
            Assert.Contains(P + "2", list.Html);
            Assert.DoesNotContain(P + "1", list.Html);   // below the amount
            Assert.DoesNotContain(P + "3", list.Html);   // another customer

            // Without the amount bound both of the customer's quotes come, highest quote number first.
            list = ListWith(Cond("SW", "A", "KH", "Alpha", "BJDID", P, "PXFS", "报价单号倒序↓"));
            // Sorting descending puts 2 before 1, so the index of 2 must be the smaller of the
            // two.
            int one = list.Html.IndexOf(P + "1"), two = list.Html.IndexOf(P + "2");
            Assert.True(one > 0 && two > 0 && two < one, "sort by quote number descending failed");
            Assert.DoesNotContain(P + "3", list.Html);
        }

        [Fact]
        public void QueryPageWorkUnitAllSetsThisMonthsDateRange()
        {
            // One quote dated today and one a year earlier; the month range that "all" sets must
            // keep the first and drop the second.
            AddQuote(P + "NOW", DateTime.Today, 10);
            AddQuote(P + "OLD", DateTime.Today.AddYears(-1), 10);

            var query = new WebPage().Get(QueryPath + "?QueryField=ctl00_txtQueryResult&btnRefreshCID=ctl00_btnQueryResult");
            query.AssertNoError();
            query.Post(new Dictionary<string, string> { { "cbxSW", "A" } }, eventTarget: query.FieldName("cbxSW"));
            query.AssertNoError();
            // The start date must match the first of the month exactly as text; the end date is
            // compared after parsing, so only its value counts.
            Assert.Equal(DateTime.Now.ToString("yyyy-MM") + "-01", query.Value("datBJRQS"));
            Assert.Equal(DateTime.Today, DateTime.Parse(query.Value("datBJRQZ"), System.Globalization.CultureInfo.InvariantCulture));

            // Only the id prefix is added here; the dates that filter are the ones the
            // auto-postback filled in.
            query.Post(new Dictionary<string, string> { { "txtBJDID", P } }, button: "btnOK");
            var list = ListWith(query.QueryCondition());
            Assert.Contains(P + "NOW", list.Html);
            Assert.DoesNotContain(P + "OLD", list.Html);
        }

        [Fact]
        public void QueryPageStateAndAwaiterFilterTheList()
        {
            // Three quotes in the quote process: at the review step awaiting the user (R), at the first step awaiting
            // the user (E), at the review step awaiting another (O).
            foreach (var q in new[] { new[] { "R", "1020", UserId }, new[] { "E", "1010", UserId }, new[] { "O", "1020", "OTHER" } })
            {
                AddQuote(P + q[0], new DateTime(2020, 2, 1), 10);
                // Each quote is first inserted plain, then moved into the process: WPID takes the
                // step, and WFAWAITER takes the awaiter wrapped in commas, the same form AddQuote
                // uses.
                Db.Exec("update XLXSBJD set XLXSBJD_WFID=:wf, XLXSBJD_WPID=:wp, XLXSBJD_WFAWAITER=:aw where XLXSBJD_BJDID=:id",
                    "wf", QuoteWorkflowId(), "wp", q[1], "aw", "," + q[2] + ",", "id", P + q[0]);
            }

            var query = new WebPage().Get(QueryPath + "?QueryField=ctl00_txtQueryResult&btnRefreshCID=ctl00_btnQueryResult");
            query.AssertNoError();
            query.Post(new Dictionary<string, string> { { "cbxSW", "A" } }, eventTarget: query.FieldName("cbxSW"));
            // State 1020 keeps R and O and awaiter UserId keeps R and E, so only R passes both.
            query.Post(new Dictionary<string, string>
            {
                { "datBJRQS", "" }, { "datBJRQZ", "" }, { "txtBJDID", P }, { "cbxWFState", "1020" }, { "cbxDCLR", UserId }
            }, button: "btnOK");
            string condition = query.QueryCondition();
            Assert.Contains("\"STATE\":\"1020\"", condition);
            Assert.Contains("\"WFAWAITER\":\"" + UserId + "\"", condition);

            var list = ListWith(condition);
            Assert.Contains(P + "R", list.Html);
            Assert.DoesNotContain(P + "E", list.Html);   // another state
            Assert.DoesNotContain(P + "O", list.Html);   // awaiting another
        }

        [Fact]
        public void CategoryExcludesOtherQuotes()
        {
            // The category is a slice of P, so only this test's first quote carries it;
            // Substring(2, 8) needs P to hold at least ten characters.
            AddQuote(P + "1", new DateTime(2019, 5, 10), 10, bjflid: P.Substring(2, 8));
            AddQuote(P + "3", new DateTime(2019, 5, 11), 10, bjflid: "OTHER");

            var list = ListWith(Cond("SW", "A", "BJDID", P, "BJFLID", P.Substring(2, 8)));
            Assert.Contains(P + "1", list.Html);
            Assert.DoesNotContain(P + "3", list.Html);
        }

        [Fact]
        public void ListPagesThroughTheQuotesKeepingTheCondition()
        {
            // Quotes 00 to 24 on successive days. Ascending by number, the first page ends at 19
            // and page two starts at 20, so the grid shows 20 rows a page.
            for (int i = 0; i < 25; i++) AddQuote(P + i.ToString("00"), new DateTime(1991, 1, 1).AddDays(i), 1);

            var list = ListWith(Cond("SW", "A", "BJDID", P, "PXFS", "报价单号正序↑"));
            Assert.Contains(P + "19", list.Html);
            Assert.DoesNotContain(P + "20", list.Html);

            // Page$2 posted to the grid's full name turns the grid to its second page, which must
            // hold 24 and no longer 19.
            list.Post(eventTarget: list.GridName(), eventArgument: "Page$2");
            list.AssertNoError();
            Assert.Contains(P + "24", list.Html);
            Assert.DoesNotContain(P + "19", list.Html);
        }

        [Fact]
        public void ToolbarOpensTheCardWithTheSelectedQuote()
        {
            // (New is the submit test's way to the card; View takes Edit's path with another call action.)
            AddQuote(P + "V", new DateTime(2020, 1, 1), 10, awaiting: true);
            var list = ListWith(Cond("SW", "A", "BJDID", P + "V"));

            // ContentGrid$sel 0 selects the first row, and OpenedUrl reads the address that the
            // answer's gtOpen script opens.
            string edit = list.Post(new Dictionary<string, string> { { "ContentGrid$sel", "0" } }, button: "btnEdit").OpenedUrl();
            Assert.Contains("XLBJDInfo.aspx", edit);
            Assert.Contains("XLXSBJD_BJDID=" + P + "V", edit);
            Assert.Contains("_CA=2", edit);

            // A double click opens the row's own link, with the quote and its workflow keys.
            var row = Regex.Match(list.Html, "data-link=\"([^\"]*" + P + "V[^\"]*)\"");
            Assert.True(row.Success, "the row carries no link");
            Assert.Contains("XLBJDInfo.aspx", row.Groups[1].Value);
            // WFID must equal QuoteWorkflowId exactly, ended by & or the end of the link, because
            // AddQuote stored that id when awaiting was set.
            Assert.Matches("[?&;]WFID=" + QuoteWorkflowId() + "(&|$)", row.Groups[1].Value);
        }

        [Fact]
        public void CopyOpensTheCardToCopyTheSelectedQuote()
        {
            AddQuote(P + "K", new DateTime(2020, 1, 1), 10);
            var list = ListWith(Cond("SW", "A", "BJDID", P + "K"));

            // With no row selected, Copy answers with a message and opens nothing; the next post
            // selects row 0.
            list.Post(button: "btnCopy");
            Assert.Contains("请选择处理记录", list.Message());

            string url = list.Post(new Dictionary<string, string> { { "ContentGrid$sel", "0" } }, button: "btnCopy").OpenedUrl();
            Assert.Contains("XLBJDInfo.aspx", url);
            Assert.Contains("CopyFromList=Y", url);
            Assert.Contains("XLXSBJD_BJDID=" + P + "K", url);
            Assert.Contains("_CA=3", url);
        }

        [Fact]
        public void DeleteRemovesTheSelectedQuote()
        {
            AddQuote(P + "D", new DateTime(2020, 1, 1), 10);
            // A line row for the quote, so the test can check that the delete removes the lines as
            // well.
            Db.Exec("insert into XLXSBJDMX (XLXSBJDMX_BJDID, XLXSBJDMX_XH, XLXSBJDMX_XSSX, XLXSBJDMX_BJJE) values (:p, 1, 1, 10)", "p", P + "D");
            var list = ListWith(Cond("SW", "A", "BJDID", P + "D"));
            list.Post(new Dictionary<string, string> { { "ContentGrid$sel", "0" } }, button: "btnDelete");
            list.AssertNoError();
            Assert.Equal(0, Db.Count("select count(*) from XLXSBJD where XLXSBJD_BJDID=:p", "p", P + "D"));
            Assert.Equal(0, Db.Count("select count(*) from XLXSBJDMX where XLXSBJDMX_BJDID=:p", "p", P + "D"));   // its lines go with it
            Assert.DoesNotContain(P + "D", list.GridHtml());
        }

        [Fact]
        public void DeleteIsRefusedOnceMaterialUsageWasRequested()
        {
            AddQuote(P + "Y", new DateTime(2020, 1, 1), 10);
            // A single XLXSBJYLZD row naming the quote is enough for the list to refuse, and the
            // quote row must remain.
            Db.Exec("insert into XLXSBJYLZD (XLXSBJYLZD_BJDID) values (:p)", "p", P + "Y");
            var list = ListWith(Cond("SW", "A", "BJDID", P + "Y"));
            list.Post(new Dictionary<string, string> { { "ContentGrid$sel", "0" } }, button: "btnDelete");
            Assert.Contains("已申请材料用量制定，不允许删除", list.Message());
            Assert.Equal(1, Db.Count("select count(*) from XLXSBJD where XLXSBJD_BJDID=:p", "p", P + "Y"));
        }

        [Fact]
        public void DeleteIsRefusedForAQuoteWithFeedback()
        {
            AddQuote(P + "F", new DateTime(2020, 1, 1), 10);
            // A BJD row carrying the quote's id is what the list refuses on here, and the quote
            // row must stay.
            Db.Exec("insert into BJD (BJD_BJDID) values (:p)", "p", P + "F");
            var list = ListWith(Cond("SW", "A", "BJDID", P + "F"));
            list.Post(new Dictionary<string, string> { { "ContentGrid$sel", "0" } }, button: "btnDelete");
            Assert.Contains("报价单已反馈，不允许删除", list.Message());
            Assert.Equal(1, Db.Count("select count(*) from XLXSBJD where XLXSBJD_BJDID=:p", "p", P + "F"));
        }

        [Fact]
        public void SubmitMovesAQuoteFromTheCardToTheNextStep()
        {
            // The quote is made on the card, so it is found by its category P rather than by its
            // number.
            string id = CardQuote(P);
            var list = ListWith(Cond("SW", "A", "BJFLID", P));
            list.Post(new Dictionary<string, string> { { "ContentGrid$sel", "0" } }, button: "btnWorkflow");
            list.AssertNoError();
            Assert.Equal("", list.Message());
            // After submit the quote must sit in the quote process at step 1020, with the user
            // among the comma-wrapped handlers and the action name shown.
            DataRow r = Db.Row("select XLXSBJD_WFID, XLXSBJD_WPID, XLXSBJD_WFHANDLER, XLXSBJD_ACTNAME from XLXSBJD where XLXSBJD_BJDID=:p", "p", id);
            Assert.Equal(QuoteWorkflowId(), r["XLXSBJD_WFID"].ToString().Trim());
            Assert.Equal("1020", r["XLXSBJD_WPID"].ToString().Trim());
            Assert.Contains("," + UserId + ",", r["XLXSBJD_WFHANDLER"].ToString());
            Assert.Equal("提交", r["XLXSBJD_ACTNAME"].ToString().Trim());
        }

        [Fact]
        public void SubmitIsRefusedWhenTheTotalDiffersFromTheLines()
        {
            // The total is 100 and no lines exist, so the difference reported is 100; WPID and
            // ACTNAME stay as AddQuote's single space, which Trim turns into "".
            AddQuote(P + "T", new DateTime(2020, 1, 1), 100, awaiting: false);
            var list = ListWith(Cond("SW", "A", "BJDID", P + "T"));
            list.Post(new Dictionary<string, string> { { "ContentGrid$sel", "0" } }, button: "btnWorkflow");
            Assert.Contains("当前记录报价总金额和明细总金额不一致，差值为：100", list.Message());
            DataRow r = Db.Row("select XLXSBJD_WPID, XLXSBJD_ACTNAME from XLXSBJD where XLXSBJD_BJDID=:p", "p", P + "T");
            Assert.Equal("", r["XLXSBJD_WPID"].ToString().Trim());
            Assert.Equal("", r["XLXSBJD_ACTNAME"].ToString().Trim());
        }

        [Fact]
        public void MarginColumnsShowOnlyWithTheRightToModule100860008()
        {
            AddQuote(P + "M", new DateTime(2020, 1, 1), 10);
            // Records whether the user already had a USERRIGHT row for the module, so that finally
            // can restore that state however the assertions end.
            bool had = Db.Count("select count(*) from USERRIGHT where URUSERID=:u and URMDID=:m", "u", UserId, "m", MarginUmid) > 0;
            try
            {
                // The same quote is listed twice, after ForbidModule and after AllowModule; only
                // the second list may show the two column headers.
                Db.ForbidModule(MarginUmid);
                var list = ListWith(Cond("SW", "A", "BJDID", P + "M"));
                Assert.Contains(P + "M", list.Html);
                Assert.DoesNotContain(">利润率<", list.Html);
                Assert.DoesNotContain(">最低限价加成率<", list.Html);

                Db.AllowModule(MarginUmid);
                list = ListWith(Cond("SW", "A", "BJDID", P + "M"));
                Assert.Contains(">利润率<", list.Html);
                Assert.Contains(">最低限价加成率<", list.Html);
            }
            finally { if (had) Db.AllowModule(MarginUmid); else Db.ForbidModule(MarginUmid); }
        }

        [Fact]
        public void ListShowsTheAttachmentCount()
        {
            AddQuote(P + "J", new DateTime(2020, 1, 1), 10, fjs: 3);
            var list = ListWith(Cond("SW", "A", "BJDID", P + "J"));
            // HeaderIndex finds the column by its header text and Cell reads that column in the
            // quote's row, so the check holds wherever the column sits; AddQuote stored fjs 3.
            Assert.Equal("3", Cell(list.Html, P + "J", HeaderIndex(list.Html, "附件数")));
        }

        #endregion

        #region helpers

        /// <summary>The list opened from the start page's address, then given a condition as the query page gives it.</summary>
        static WebPage ListWith(string condition)
        {
            // Every call uses a new WebPage with its own cookie session; PostCondition writes the
            // condition into txtQueryResult and presses btnQueryResult.
            var page = new WebPage().Get(ListPath);
            page.AssertNoError();
            page.PostCondition(condition);
            page.AssertNoError();
            return page;
        }

        static string Absolute(string href)
        {
            // For example, ~/src/XLBJDList.aspx?x=1 or src/XLBJDList.aspx?x=1 both become
            // /src/XLBJDList.aspx?x=1; full URLs and root paths pass through unchanged.
            if (href.StartsWith("http") || href.StartsWith("/")) return href;
            return "/" + href.TrimStart('~', '/');
        }

        /// <summary>The workflow id of the quote process (XLXSBJ_BJD), as the list's "awaiting me" filter names it.</summary>
        static string QuoteWorkflowId()
        {
            // Looks up the process by either its code or its id; when no row exists, the code
            // itself serves as the id, so callers still compare against one value.
            DataTable t = Db.Table("select WF_ID from WFPROC where WF_CODE=:c or WF_ID=:c", "c", "XLXSBJ_BJD");
            return t.Rows.Count > 0 ? t.Rows[0][0].ToString().Trim() : "XLXSBJ_BJD";
        }

        /// <summary>
        /// A quote made as a user makes it: the list's New opens the card; there category, price list and sales unit (all
        /// named p, made here), one line of 10 at 100, Save. Returns its number.
        /// </summary>
        internal static string CardQuote(string p)
        {
            // Category, price list and sales unit all take p as both id and name, so the card's
            // combos can be set to p and DeleteCardQuotes can remove them by p.
            Db.Exec("insert into XLXSBJFL (XLXSBJFL_BJFLID, XLXSBJFL_BJFLMC, XLXSBJFL_TYBZ, XLXSBJFL_XSXH, XLXSBJFL_BJBM, XLXSBJFL_BJJCLLX, XLXSBJFL_LJJCLLX, "
                + "XLXSBJFL_CPBJMRXSWS, XLXSBJFL_JGBTJYSS, XLXSBJFL_JGBIDS, XLXSBJFL_MYHSSX) values (:c, :c, 'N', 0, :c, '1', '1', '2', '0', :c, '200')", "c", p);
            Db.Exec("insert into XLXSJGB (XLXSJGB_JGBID, XLXSJGB_JGBMC, XLXSJGB_MXBH, XLXSJGB_TJYS, XLXSJGB_YXQS) values (:c, :c, 'JGB', '0', '2020-01-01')", "c", p);
            Db.Exec("insert into GS (GS_SYDWID, GS_GSMC) values (:c, :c)", "c", p);
            // The card address is whatever New opened in the list's answer; the card then runs in
            // its own WebPage.
            var list = new WebPage().Get(ListPath);
            list.Post(button: "btnNew");
            var card = new WebPage().Get(list.OpenedUrl("XLBJDInfo.aspx"));
            // Each post starts from the fields of the previous answer, so category, then
            // institution and sales unit, then the new line must run in this order.
            card.Post(new Dictionary<string, string> { { "CategoryCombo", p } }, eventTarget: card.FieldName("CategoryCombo"));
            card.Post(new Dictionary<string, string> { { "InstitutionCombo", p }, { "SalesUnitComboBox", p } }, eventTarget: card.FieldName("InstitutionCombo"));
            // The grid's Add postback creates row 0, and the next post fills its cells: XLXHID
            // YJV, XLGGID 3*95, BJSL 10 and JGBBJ 100.
            card.Post(eventTarget: card.GridName("QuoteDetailGrid"), eventArgument: "Add");
            card.Post(new Dictionary<string, string> { { "QuoteDetailGrid$0$XLXSBJDMX_XLXHID", "YJV" }, { "QuoteDetailGrid$0$XLXSBJDMX_XLGGID", "3*95" },
                { "QuoteDetailGrid$0$XLXSBJDMX_BJSL", "10" }, { "QuoteDetailGrid$0$XLXSBJDMX_JGBBJ", "100" } });
            card.Post(button: "btnSave");
            card.AssertNoError();
            // The quote number is read from txtBJDID in the answer to Save.
            return card.Value("txtBJDID");
        }

        /// <summary>Removes the quotes of category p (CardQuote's) with their lines, and the category, price list and sales unit.</summary>
        internal static void DeleteCardQuotes(string p)
        {
            // The line and XLXSBJDYZZ0 rows are found through this subquery, so they must be
            // deleted before the XLXSBJD rows it selects from.
            const string mine = "(select XLXSBJD_BJDID from XLXSBJD where XLXSBJD_BJFLID = :c)";
            Db.Exec("delete from XLXSBJDYZZ0 where XLXSBJDYZZ0_BJDID in " + mine, "c", p);
            Db.Exec("delete from XLXSBJDMX where XLXSBJDMX_BJDID in " + mine, "c", p);
            Db.Exec("delete from XLXSBJD where XLXSBJD_BJFLID = :c", "c", p);
            Db.DeleteLike(p, "XLXSBJFL_BJFLID", "XLXSJGB_JGBID", "GS_SYDWID");
        }

        /// <summary>A quote row; awaiting = in the quote process at its first step, awaiting the test user.</summary>
        static void AddQuote(string id, DateTime date, double total, bool awaiting = false, string kh = "", string bjflid = "", int fjs = 0)
        {
            // Empty kh and bjflid are stored as a single space, and so are the workflow columns
            // when awaiting is false; awaiting fills WFID with the quote process and WFAWAITER
            // with ,UserId,, while WPID stays a space.
            Db.Exec("insert into XLXSBJD (XLXSBJD_BJDID, XLXSBJD_BJRQ, XLXSBJD_ZJE, XLXSBJD_KH, XLXSBJD_BJFLID, XLXSBJD_XMMC, XLXSBJD_LRL, XLXSBJD_ZDXJJCL, "
                + " XLXSBJD_FJS, XLXSBJD_YWLX, XLXSBJD_WFID, XLXSBJD_WFINST, XLXSBJD_WPID, XLXSBJD_WFAWAITER, XLXSBJD_WFHANDLER, XLXSBJD_ACTNAME, XLXSBJD_WHSJ) "
                + " values (:id, :rq, :zje, :kh, :fl, :xm, 0.12, 0.05, :fjs, ' ', :wfid, 0, :wpid, :awaiter, ' ', ' ', :whsj)",
                "id", id, "rq", date, "zje", total, "kh", kh == "" ? " " : kh, "fl", bjflid == "" ? " " : bjflid, "xm", "Project " + id,
                "fjs", fjs, "wfid", awaiting ? QuoteWorkflowId() : " ", "wpid", " ",
                "awaiter", awaiting ? "," + UserId + "," : " ", "whsj", DateTime.Now);
        }

        #endregion
    }
}
