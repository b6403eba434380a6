/*
 * Drives the bid import pages end to end against a live database. The tests seed header, line and
 * master rows through `Db`, then open pages with `WebPage`. They post grid ticks, form fields or
 * event targets, and check both the rendered HTML or message and the rows left in the tables. Grid
 * rows are addressed by zero-based index, which matches the import line order the `Lines` query
 * returns. The last region skips the pages and runs the module's static rules on small in-memory
 * DataSets, so each rule's effect can be checked value by value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using BraraRia.SalesQuote;
using SalesQuote.Tests.Helpers;
using Xunit;

namespace SalesQuote.Tests
{
    /// <summary>
    /// External bid import: the sheet list (XLBJD_WBBJDDRList), the paste dialog (XLBJD_WBBJDXDRInfo),
    /// a sheet's lines (XLBJD_WBBJDMXList, class BidDetailImportList) and the import into a quote; then the
    /// parse, matching and replacement rules through the module's own static methods.
    /// Each test makes its own quote id, sheet id and master rows with a unique suffix.
    /// </summary>
    public class BidImportTests
    {
        #region data helpers
        /// <summary>
        /// Trims the cell's text, so a char column filled with a single space reads back as "", and
        /// a DBNull reads back as "" through ToString.
        /// </summary>
        static string Cell(DataTable t, int row, string col) { return t.Rows[row][col].ToString().Trim(); }

        /// <summary>A module option (MODULEOPTION), set only where no test set it yet.</summary>
        static void Option(int umid, string code, string value)
        {
            // The insert is guarded by not exists, so the first value stored for a module and code
            // stays. Later calls, from this or any other test, leave it unchanged and add no
            // duplicate row.
            Db.Exec("insert into MODULEOPTION (MOMDID, MOCODE, MOVALUE) select :m, :c, :v where not exists (select 1 from MODULEOPTION where MOMDID = :m2 and MOCODE = :c2)",
                "m", umid, "c", code, "v", value, "m2", umid, "c2", code);
        }

        /// <summary>A cable model, spec, voltage and standard in the master tables.</summary>
        static void Model(string xlxhid) { Db.Exec("insert into XLXHB (XLXHB_XLXHID, XLXHB_TYBZ, XLXHB_XLGGJDGZ) values (:x, 'N', '0')", "x", xlxhid); }
        /// <summary>
        /// Both inserts are guarded, because specs such as "3*95" are shared by several tests while
        /// model ids are unique per test and need no guard. The second row pairs the spec with
        /// itself in XLXSBJXLGGTHB.
        /// </summary>
        static void Spec(string xlggid)
        {
            Db.Exec("insert into XLGGB (XLGGB_XLGGID, XLGGB_TYBZ, XLGGB_XLGGJDGZ) select :g, 'N', '0' where not exists (select 1 from XLGGB where XLGGB_XLGGID = :g2)", "g", xlggid, "g2", xlggid);
            Db.Exec("insert into XLXSBJXLGGTHB (XLXSBJXLGGTHB_XLGGID, XLXSBJXLGGTHB_XLGGIDCH) select :g, :g3 where not exists (select 1 from XLXSBJXLGGTHB where XLXSBJXLGGTHB_XLGGID = :g2)", "g", xlggid, "g2", xlggid, "g3", xlggid);
        }
        static void Voltage(string dydjid)
        {
            // Guarded like the spec insert, since "0.6/1kV" is seeded by more than one test; the
            // sort order is fixed at 1.
            Db.Exec("insert into XLDYDJB (XLDYDJB_DYDJID, XLDYDJB_TYBZ, XLDYDJB_XH) select :d, 'N', 1 where not exists (select 1 from XLDYDJB where XLDYDJB_DYDJID = :d2)", "d", dydjid, "d2", dydjid);
        }

        /// <summary>A sheet of quote bjdid: its header (XLWBBJDML) and its one column description (XLWBBJDLM).</summary>
        static void Sheet(string bjdid, string wbbjdid)
        {
            // The header is stored with source 'BJCP' and YCL 'Y'; the material test below writes
            // its own header with source 'BJWL' instead of using this helper.
            Db.Exec("insert into XLWBBJDML (XLWBBJDML_BJDID, XLWBBJDML_WBBJDID, XLWBBJDML_SJLY, XLWBBJDML_WBBJDMC, XLWBBJDML_DRSJ, XLWBBJDML_YCL, " +
                 " XLWBBJDML_MLFZH, XLWBBJDML_FS, XLWBBJDML_FSXH, XLWBBJDML_EXCEL, XLWBBJDML_SHEET, XLWBBJDML_WHR, XLWBBJDML_WHRID, XLWBBJDML_WHSJ) " +
                 "values (:b, :w, 'BJCP', :mc, :t, 'Y', 0, 0, 0, ' ', ' ', 'Admin', '1001', :t)",
                "b", bjdid, "w", wbbjdid, "mc", "test sheet " + wbbjdid, "t", DateTime.Now);
            // Only column '01' is described, with type '1', so a sheet made here has the single
            // product-text column.
            Db.Exec("insert into XLWBBJDLM (XLWBBJDLM_BJDID, XLWBBJDLM_WBBJDID, XLWBBJDLM_LMBH, XLWBBJDLM_LMMC, XLWBBJDLM_ZDLMLX) values (:b, :w, '01', '报价产品', '1')",
                "b", bjdid, "w", wbbjdid);
        }

        /// <summary>
        /// Unset char columns default to a single space, the revision flag XDBZ starts at 'N', the
        /// price CPBJ at 0 and the quantity at 1.
        /// </summary>
        static void Line(string bjdid, string wbbjdid, int drhh, string bjcp, string xlxhid = " ", string xlggid = " ", string dydjid = " ",
            string jldw = " ", double bjsl = 1)
        {
            // DRHH is the line number the caller passes; tests use 1, 2 and so on, so line n sits
            // at grid row n-1.
            Db.Exec("insert into XLWBBJDMX (XLWBBJDMX_BJDID, XLWBBJDMX_WBBJDID, XLWBBJDMX_DRHH, XLWBBJDMX_BJCP, XLWBBJDMX_XLXHID, XLWBBJDMX_XLGGID, " +
                 " XLWBBJDMX_DYDJID, XLWBBJDMX_XLBZID, XLWBBJDMX_XLYSID, XLWBBJDMX_JLDW, XLWBBJDMX_BJSL, XLWBBJDMX_CPBJ, XLWBBJDMX_BZ, XLWBBJDMX_XDBZ, XLWBBJDMX_WGCPBZ) " +
                 "values (:b, :w, :h, :cp, :xh, :gg, :dy, ' ', ' ', :dw, :sl, 0, ' ', 'N', 'N')",
                "b", bjdid, "w", wbbjdid, "h", drhh, "cp", bjcp, "xh", xlxhid, "gg", xlggid, "dy", dydjid, "dw", jldw, "sl", bjsl);
        }

        static DataTable Lines(string bjdid, string wbbjdid)
        {
            // Ordering by DRHH keeps row indexes of the returned table aligned with the grid
            // indexes the tests tick; for example, `Tick(1)` targets the row read back as
            // `mx.Rows[1]`.
            return Db.Table("select * from XLWBBJDMX where XLWBBJDMX_BJDID = :b and XLWBBJDMX_WBBJDID = :w order by XLWBBJDMX_DRHH", "b", bjdid, "w", wbbjdid);
        }

        static void Ensure()
        {
            // Every page test calls this first. Because `Option` only inserts when absent, a value
            // already stored for this option is kept.
            Option(100860043, "BJU069", "50");   // rows per sheet
        }
        #endregion

        #region page helpers
        /// <summary>
        /// The quote id is URL-escaped, and the quote date is a fixed query value so each run opens
        /// the list the same way.
        /// </summary>
        static string ListUrl(string bjdid) { return "/src/XLBJD_WBBJDDRList.aspx?BJDID=" + Uri.EscapeDataString(bjdid) + "&BJRQ=2024-06-01"; }

        static string LinesUrl(string bjdid, string wbbjdid)
        {
            // The quote id is passed both as BJDID and as SELBJDID, with MLFZH=0 and the txtOpen
            // flag that the page reads on opening.
            return "/src/XLBJD_WBBJDMXList.aspx?BJDID=" + Uri.EscapeDataString(bjdid) + "&SELBJDID=" + Uri.EscapeDataString(bjdid) +
                   "&WBBJDID=" + Uri.EscapeDataString(wbbjdid) + "&BJRQ=2024-06-01&MLFZH=0&txtOpen=txtOpen";
        }

        static Dictionary<string, string> Tick(params int[] rows)
        {
            // The grid's checkbox field carries the ticked zero-based row indexes joined by
            // commas; `Tick(0, 1)` posts "0,1" and `Tick()` posts an empty string.
            return new Dictionary<string, string> { { "ctl00$MainContent$QueryGrid$chk", string.Join(",", rows) } };
        }
        #endregion

        #region 1. sheets: list, open, delete
        [Fact]
        public void SheetListShowsTheQuotesSheets()
        {
            Ensure();
            // Two sheets belong to quote q, and a third belongs to a second quote whose id must
            // not appear in q's list.
            string q = Db.UniquePrefix("QB"), w1 = Db.UniquePrefix("W"), w2 = Db.UniquePrefix("W"), other = Db.UniquePrefix("QB");
            Sheet(q, w1); Sheet(q, w2); Sheet(other, Db.UniquePrefix("W"));
            WebPage page = new WebPage().Get(ListUrl(q));
            Assert.Contains(w1, page.Html);
            Assert.Contains(w2, page.Html);
            // q is removed from the page text first, so that only a separate mention of the other
            // quote's id can fail this check.
            Assert.DoesNotContain(other, page.Html.Replace(q, ""));
        }

        [Fact]
        public void OpeningASheetOpensItsLines()
        {
            Ensure();
            string q = Db.UniquePrefix("QB"), w = Db.UniquePrefix("W");
            Sheet(q, w);
            Line(q, w, 1, "LINE-A");
            WebPage page = new WebPage().Get(ListUrl(q));
            // "sel" picks grid row 0, the only sheet of this quote. The button makes the page open
            // a window, whose URL `OpenedUrl` pulls out of the response.
            page.Post(new Dictionary<string, string> { { "ctl00$MainContent$ContentGrid$sel", "0" } }, button: "btnWBBJDMX");
            string url = page.OpenedUrl("XLBJD_WBBJDMXList.aspx");
            Assert.Contains("WBBJDID=" + w, url);
            WebPage lines = new WebPage().Get(url);
            Assert.Contains("LINE-A", lines.Html);
        }

        [Fact]
        public void DeletingASheetRemovesItsContent()
        {
            Ensure();
            string q = Db.UniquePrefix("QB"), w = Db.UniquePrefix("W");
            Sheet(q, w);
            Line(q, w, 1, "LINE-DEL");
            WebPage page = new WebPage().Get(ListUrl(q));
            // The __GTCONFIRM value is posted along with the delete button. The same post is
            // refused in the full import test once the sheet has been imported.
            page.Post(new Dictionary<string, string> { { "ctl00$MainContent$ContentGrid$sel", "0" }, { "__GTCONFIRM", "IsQD=Y" } }, button: "btnSCDRNR");
            Assert.Equal(0, Db.Table("select 1 from XLWBBJDML where XLWBBJDML_WBBJDID = :w", "w", w).Rows.Count);
            Assert.Equal(0, Lines(q, w).Rows.Count);
            // The check covers both the database and the redrawn list, which must no longer show
            // the sheet.
            Assert.DoesNotContain(w, page.Html);
        }
        #endregion

        #region 2. a sheet's lines
        [Fact]
        public void LinesAreQueriedAndFiltered()
        {
            Ensure();
            string q = Db.UniquePrefix("QB"), w = Db.UniquePrefix("W");
            Sheet(q, w);
            Line(q, w, 1, "ALPHA 1*10");
            Line(q, w, 2, "BETA 2*20");
            WebPage page = new WebPage().Get(LinesUrl(q, w));
            Assert.Contains("ALPHA 1*10", page.Html);
            Assert.Contains("BETA 2*20", page.Html);
            // The product name filter is posted with the query callback button, and only lines
            // whose text matches "BETA" stay in the grid.
            page.Post(new Dictionary<string, string> { { "ProductNameBox", "BETA" } }, button: "btnCallBack");
            Assert.DoesNotContain("ALPHA 1*10", page.Html);
            Assert.Contains("BETA 2*20", page.Html);
        }

        [Fact]
        public void AnEditedCellIsSaved()
        {
            Ensure();
            string q = Db.UniquePrefix("QB"), w = Db.UniquePrefix("W");
            Sheet(q, w);
            Line(q, w, 1, "EDIT 1*1", bjsl: 5);
            WebPage page = new WebPage().Get(LinesUrl(q, w));
            // Grid cell fields are posted for row 0 with no button, and the page still saves them
            // to XLWBBJDMX.
            page.Post(new Dictionary<string, string>
            {
                { "ctl00$MainContent$QueryGrid$0$XLWBBJDMX_BJSL", "42" },
                { "ctl00$MainContent$QueryGrid$0$XLWBBJDMX_BZ", "changed" },
            });
            DataTable mx = Lines(q, w);
            // Read as a number, because the quantity column comes back as a numeric type rather
            // than text.
            Assert.Equal(42.0, Convert.ToDouble(mx.Rows[0]["XLWBBJDMX_BJSL"]));
            Assert.Equal("changed", Cell(mx, 0, "XLWBBJDMX_BZ"));
        }

        [Fact]
        public void ParsingSetsModelAndSpecAndAppliesTheModelRules()
        {
            Ensure();
            string q = Db.UniquePrefix("QB"), w = Db.UniquePrefix("W"), alias = Db.UniquePrefix("AL"), xh = Db.UniquePrefix("XH");
            Model(xh); Spec("3*95");
            // A model regex rule (XHZZTH) maps the bid's alias to our model.
            Db.Exec("insert into XLXSBJDXTHDZQD (XLXSBJDXTHDZQD_THLX, XLXSBJDXTHDZQD_THQGGZF, XLXSBJDXTHDZQD_THHGGZF, XLXSBJDXTHDZQD_TYBZ, XLXSBJDXTHDZQD_XH) values ('XHZZTH', :a, :b, 'N', 1)",
                "a", "^" + alias + "$", "b", xh);
            Sheet(q, w);
            Line(q, w, 1, xh + " 3*95");
            Line(q, w, 2, alias + " 3*95");
            WebPage page = new WebPage().Get(LinesUrl(q, w));
            // Both lines are ticked, so the parse runs on each; an unticked line would keep its
            // blank model.
            page.Post(Tick(0, 1), button: "ProductItemButton");
            DataTable mx = Lines(q, w);
            Assert.Equal(xh, Cell(mx, 0, "XLWBBJDMX_XLXHID"));
            Assert.Equal("3*95", Cell(mx, 0, "XLWBBJDMX_XLGGID"));
            Assert.Equal(xh, Cell(mx, 1, "XLWBBJDMX_XLXHID"));
        }

        [Fact]
        public void ParsingByAChosenFormatSplitsModelAndSpec()
        {
            Ensure();
            string q = Db.UniquePrefix("QB"), w = Db.UniquePrefix("W"), xh = Db.UniquePrefix("XH");
            Model(xh); Spec("4*25");
            Sheet(q, w);
            Line(q, w, 1, xh + "-4*25");
            WebPage page = new WebPage().Get(LinesUrl(q, w));
            // The "$DropDown$" argument only opens the format menu, whose items include the
            // "model-spec" format checked next. The second post picks item "0" and applies it to
            // the ticked line.
            page.Post(eventTarget: "ctl00$MainContent$ProductItemButton", eventArgument: "$DropDown$");
            Assert.Contains("型号-规格", page.Html);
            // Format 0: "model-spec".
            page.Post(Tick(0), eventTarget: "ctl00$MainContent$ProductItemButton", eventArgument: "0");
            DataTable mx = Lines(q, w);
            Assert.Equal(xh, Cell(mx, 0, "XLWBBJDMX_XLXHID"));
            Assert.Equal("4*25", Cell(mx, 0, "XLWBBJDMX_XLGGID"));
        }

        [Fact]
        public void ParsingWithNothingTickedAsksForATick()
        {
            Ensure();
            string q = Db.UniquePrefix("QB"), w = Db.UniquePrefix("W");
            Sheet(q, w);
            Line(q, w, 1, "NOTICK 1*1");
            WebPage page = new WebPage().Get(LinesUrl(q, w));
            // With nothing ticked, the page only shows the tick prompt. The line's model stays a
            // single space, which `Cell` trims to "".
            page.Post(button: "ProductItemButton");
            Assert.Contains("请先勾选记录", page.Message());
            Assert.Equal("", Cell(Lines(q, w), 0, "XLWBBJDMX_XLXHID"));
        }

        [Fact]
        public void ModelAdjustmentRunsTheChosenRule()
        {
            Ensure();
            string q = Db.UniquePrefix("QB"), w = Db.UniquePrefix("W");
            Sheet(q, w);
            Line(q, w, 1, "X", xlxhid: "YJ V");
            WebPage page = new WebPage().Get(LinesUrl(q, w));
            // Rule 5 removes the spaces of the model code.
            page.Post(Tick(0), eventTarget: "ctl00$MainContent$ModelAdjustButton", eventArgument: "5");
            Assert.Equal("YJV", Cell(Lines(q, w), 0, "XLWBBJDMX_XLXHID"));
        }

        [Fact]
        public void SpecAdjustmentRunsTheChosenRule()
        {
            Ensure();
            string q = Db.UniquePrefix("QB"), w = Db.UniquePrefix("W");
            Sheet(q, w);
            Line(q, w, 1, "X", xlggid: "3x95");
            Line(q, w, 2, "X", xlggid: "4x25");
            WebPage page = new WebPage().Get(LinesUrl(q, w));
            // The menu lists the rules; rule 3 turns the letter x into '*' on the ticked lines.
            page.Post(eventTarget: "ctl00$MainContent$SpecAdjustButton", eventArgument: "$DropDown$");
            // The dropdown post renders the menu element, which confirms the rule list is shown
            // before a rule is picked.
            Assert.Contains("ctl00_MainContent_SpecAdjustButton_menu", page.Html);
            // Only row 0 is ticked, so "4x25" on row 1 must stay as it was.
            page.Post(Tick(0), eventTarget: "ctl00$MainContent$SpecAdjustButton", eventArgument: "3");
            DataTable mx = Lines(q, w);
            Assert.Equal("3*95", Cell(mx, 0, "XLWBBJDMX_XLGGID"));
            Assert.Equal("4x25", Cell(mx, 1, "XLWBBJDMX_XLGGID"));
        }

        [Fact]
        public void MatchingModelAndSpecFlagsOnlyUnknownValues()
        {
            Ensure();
            string q = Db.UniquePrefix("QB"), w = Db.UniquePrefix("W"), xh = Db.UniquePrefix("XH"), gg = Db.UniquePrefix("G");
            // The known line's model, spec and voltage all exist in the master tables. The unknown
            // line has the same voltage but a model and spec that exist nowhere.
            Model(xh); Spec(gg); Voltage("0.6/1kV");
            Sheet(q, w);
            Line(q, w, 1, "KNOWN", xlxhid: xh, xlggid: gg, dydjid: "0.6/1kV");
            Line(q, w, 2, "UNKNOWN", xlxhid: Db.UniquePrefix("NO"), xlggid: Db.UniquePrefix("NO"), dydjid: "0.6/1kV");
            WebPage page = new WebPage().Get(LinesUrl(q, w));
            // The match button is pressed before filtering, so the filter works on the flags this
            // match sets.
            page.Post(button: "btnXHGG");
            // Filter 4: lines whose model, spec or voltage is not in the master tables; it stays chosen after 查询 refills the combos.
            page.Post(new Dictionary<string, string> { { "ResultFilterCombo", "4" } }, button: "btnCallBack");
            Assert.Equal("4", page.Value("ResultFilterCombo"));
            // The assertions check input value attributes rather than bare text, because "KNOWN"
            // is a substring of "UNKNOWN". The text `value="KNOWN"` does not occur inside
            // `value="UNKNOWN"`, since the quote comes right before the K.
            Assert.Contains("value=\"UNKNOWN\"", page.Html);
            Assert.DoesNotContain("value=\"KNOWN\"", page.Html);
        }

        [Fact]
        public void BatchSettingTheModelChangesOnlyTickedLines()
        {
            Ensure();
            string q = Db.UniquePrefix("QB"), w = Db.UniquePrefix("W"), xh = Db.UniquePrefix("XH");
            Sheet(q, w);
            Line(q, w, 1, "ONE", xlxhid: "OLD");
            Line(q, w, 2, "TWO", xlxhid: "OLD");
            WebPage page = new WebPage().Get(LinesUrl(q, w));
            // Only the second line is ticked. The new model goes in the txtRetXLXHID field, which
            // the refresh button reads.
            var values = Tick(1);
            values["txtRetXLXHID"] = xh;
            page.Post(values, button: "btnRefreshXLXHID");
            DataTable mx = Lines(q, w);
            Assert.Equal("OLD", Cell(mx, 0, "XLWBBJDMX_XLXHID"));
            Assert.Equal(xh, Cell(mx, 1, "XLWBBJDMX_XLXHID"));
            // A batch change to the model also sets the revision flag on the changed line.
            Assert.Equal("Y", Cell(mx, 1, "XLWBBJDMX_XDBZ"));
        }

        [Fact]
        public void BatchSettingTheUnitChangesTickedLines()
        {
            Ensure();
            string q = Db.UniquePrefix("QB"), w = Db.UniquePrefix("W"), jgb = Db.UniquePrefix("JGB"), unit = Db.UniquePrefix("U");
            // The unit list offers the units of the quote's price table.
            Db.Exec("insert into XLXSJGBMX (XLXSJGBMX_JGBID, XLXSJGBMX_XH, XLXSJGBMX_JLDW) values (:j, 1, :u)", "j", jgb, "u", unit);
            Sheet(q, w);
            Line(q, w, 1, "ONE", jldw: "米");
            Line(q, w, 2, "TWO", jldw: "米");
            WebPage page = new WebPage().Get(LinesUrl(q, w) + "&JGBID=" + jgb);
            Assert.Contains(unit, page.Html);
            var values = Tick(0);
            values["UnitCombo"] = unit;
            // The unit change is fired by posting the link's event target, not a button name,
            // together with the chosen unit and the tick on row 0.
            page.Post(values, eventTarget: "ctl00$MainContent$linkJLDW");
            DataTable mx = Lines(q, w);
            Assert.Equal(unit, Cell(mx, 0, "XLWBBJDMX_JLDW"));
            Assert.Equal("米", Cell(mx, 1, "XLWBBJDMX_JLDW"));
        }

        /// <summary>
        /// Builds the replace form: the ticked rows, the column to edit, the text to find and its
        /// replacement.
        /// </summary>
        static Dictionary<string, string> Replace(string column, string before, string after, params int[] rows)
        {
            var values = Tick(rows);
            values["cbxReplaceLM"] = column;
            values["txtReplaceBef"] = before;
            values["txtReplaceAft"] = after;
            return values;
        }

        [Fact]
        public void TextReplaceChangesTheChosenColumnOfTickedLines()
        {
            Ensure();
            string q = Db.UniquePrefix("QB"), w = Db.UniquePrefix("W");
            Sheet(q, w);
            Line(q, w, 1, "AAA-1", xlxhid: "YJV");
            Line(q, w, 2, "AAA-2", xlxhid: "YJV22");
            WebPage page = new WebPage().Get(LinesUrl(q, w));
            // Only row 0 is ticked, so "AAA-2" on row 1 keeps its text.
            page.Post(Replace("XLWBBJDMX_BJCP", "AAA", "BBB", 0), button: "btnReplace");
            // "!...!" matches whole values only.
            page.Post(Replace("XLWBBJDMX_XLXHID", "!YJV!", "YJLV", 0, 1), button: "btnReplace");
            DataTable mx = Lines(q, w);
            Assert.Equal("BBB-1", Cell(mx, 0, "XLWBBJDMX_BJCP"));
            Assert.Equal("AAA-2", Cell(mx, 1, "XLWBBJDMX_BJCP"));
            Assert.Equal("YJLV", Cell(mx, 0, "XLWBBJDMX_XLXHID"));
            Assert.Equal("YJV22", Cell(mx, 1, "XLWBBJDMX_XLXHID"));
        }

        [Fact]
        public void DeletingLinesRemovesOnlyTickedOnes()
        {
            Ensure();
            string q = Db.UniquePrefix("QB"), w = Db.UniquePrefix("W");
            Sheet(q, w);
            Line(q, w, 1, "KEEP");
            Line(q, w, 2, "DROP");
            WebPage page = new WebPage().Get(LinesUrl(q, w));
            // Row index 1 is the "DROP" line, since lines are listed in line-number order.
            page.Post(Tick(1), button: "btnDELETE");
            DataTable mx = Lines(q, w);
            Assert.Equal(1, mx.Rows.Count);
            Assert.Equal("KEEP", Cell(mx, 0, "XLWBBJDMX_BJCP"));
            Assert.DoesNotContain("DROP", page.Html);
        }
        #endregion

        #region 3. paste, match and import into the quote
        [Fact]
        public void ImportWithUnknownModelAsksFirst()
        {
            Ensure();
            string q = Db.UniquePrefix("QB"), w = Db.UniquePrefix("W");
            Sheet(q, w);
            Line(q, w, 1, "UNKNOWN 3*95", xlxhid: Db.UniquePrefix("NO"), xlggid: "3*95");
            WebPage page = new WebPage().Get(LinesUrl(q, w));
            // With an unknown model, the import opens the ask dialog with sign1=1 instead of
            // importing, and no quote line is written.
            page.Post(button: "ImportDetailButton");
            string url = page.OpenedUrl("DRASKInfo.aspx");
            Assert.Contains("sign1=1", url);
            Assert.Equal(0, Db.Table("select 1 from XLXSBJDMX where XLXSBJDMX_BJDID = :b", "b", q).Rows.Count);
        }

        /// <summary>The grid JSON of the paste dialog: element 0 names the columns, then one object a row.</summary>
        static string PasteJson(int cols, params string[][] rows)
        {
            // The header object uses lowercase keys "c0".."c{cols-1}" holding titles, with "序号" in
            // c0.
            var head = new Newtonsoft.Json.Linq.JObject { ["c0"] = "序号" };
            for (int j = 1; j < cols; j++) head["c" + j] = "C" + j;
            var arr = new Newtonsoft.Json.Linq.JArray { head };
            for (int i = 0; i < rows.Length; i++)
            {
                // Each row puts its 1-based number in "c0" and its cells under uppercase
                // "C1".."C{cols-1}", and a short row is padded with "". With cols 3 and the row
                // {"a"}, it gives {"c0":"1","C1":"a","C2":""}.
                var o = new Newtonsoft.Json.Linq.JObject { ["c0"] = (i + 1).ToString() };
                for (int j = 1; j < cols; j++) o["C" + j] = j - 1 < rows[i].Length ? rows[i][j - 1] : "";
                arr.Add(o);
            }
            // Serialised without indentation into one line, which is what the hidden txttabledata
            // field receives.
            return arr.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>The whole way: paste, match, import.</summary>
        [Fact]
        public void APastedBidIsMatchedAndImportedIntoTheQuote()
        {
            Ensure();
            string q = Db.UniquePrefix("QB"), xh = Db.UniquePrefix("XH");
            Model(xh); Spec("3*95"); Voltage("0.6/1kV");
            // The quote and its price list, which prices the model by the metre.
            Db.Exec("insert into XLXSBJD (XLXSBJD_BJDID, XLXSBJD_BJRQ, XLXSBJD_BJFLID, XLXSBJD_JGBID) values (:b, :d, ' ', :b)", "b", q, "d", new DateTime(2024, 6, 1));
            Db.Exec("insert into XLXSJGB (XLXSJGB_JGBID, XLXSJGB_JGBMC, XLXSJGB_MXBH, XLXSJGB_TJYS, XLXSJGB_YXQS) values (:b, :b, 'JGB', '0', '2020-01-01')", "b", q);
            // The price row stores the spec with the '×' sign, the form the parse is expected to
            // produce, and prices it at 80 by the metre.
            Db.Exec("insert into XLXSJGBMX (XLXSJGBMX_JGBID, XLXSJGBMX_XH, XLXSJGBMX_XLXHID, XLXSJGBMX_XLGGID, XLXSJGBMX_XLBZID, XLXSJGBMX_DYDJID, XLXSJGBMX_JLDW, " +
                 "XLXSJGBMX_HSBJ, XLXSJGBMX_WSBJ) values (:b, 1, :x, '3×95', ' ', '0.6/1kV', '米', 80, 80)", "b", q, "x", xh);
            WebPage page = new WebPage().Get(ListUrl(q) + "&JGBID=" + q);
            string listUrl = page.Url;
            // The list opens the paste dialog with a time stamp that names the new sheets.
            page.Post(button: "btnFZNRDR");
            string pasteUrl = page.OpenedUrl("XLBJD_WBBJDXDRInfo.aspx");
            // The time stamp is cut from the opened URL; each '+' is turned back into a space
            // before unescaping.
            string timeSpan = Uri.UnescapeDataString(Regex.Match(pasteUrl, "txtTimeSpan=([^&]*)").Groups[1].Value.Replace("+", " "));
            page.Get(pasteUrl);
            // txtCols counts the numbering column too, so a row holds cols - 1 data cells.
            int cols = int.Parse(page.Value("txtCols"));
            // The row is laid out after the column titles the dialog shows above the paste area.
            var shown = new List<string>(Regex.Match(page.Html, "myTable\"[^>]*>\\s*<tr><th[^>]*>([^<]*)</th>").Groups[1].Value.Split(new[] { " | " }, StringSplitOptions.None));
            string[] row = new string[cols - 1];
            row[shown.IndexOf("报价产品")] = xh + " 3*95"; row[shown.IndexOf("电压等级")] = "0.6/1kV"; row[shown.IndexOf("计量单位")] = "米"; row[shown.IndexOf("报价数量")] = "100";
            // A second, empty row is sent after the real one; the assertion below shows that only
            // one content row is kept.
            page.Post(new Dictionary<string, string> { { "txttabledata", PasteJson(cols, row, new string[0]) } }, button: "ConfirmButton");
            Assert.Contains("window.close()", page.Html);
            // The dialog chooses the new sheet's id, so the id is read back from the header table
            // of this quote.
            string w = Cell(Db.Table("select XLWBBJDML_WBBJDID from XLWBBJDML where XLWBBJDML_BJDID = :b", "b", q), 0, "XLWBBJDML_WBBJDID");
            // The pasted row is kept as the sheet's content; a trailing blank row is dropped.
            Assert.Equal(1, Db.Count("select count(*) from XLWBBJDNR where XLWBBJDNR_BJDID = :b and XLWBBJDNR_WBBJDID = :w", "b", q, "w", w));
            // Back in the list, the new sheet is listed; the dialog's close clicks btnOpenFZR, which opens its lines.
            page.Get(listUrl);
            Assert.Contains(w, page.Html);
            // The posted time stamp identifies the sheets made by this paste, and the list opens
            // their lines page.
            page.Post(new Dictionary<string, string> { { "txtTimeSpan", timeSpan } }, button: "btnOpenFZR");
            page.Get(page.OpenedUrl("XLBJD_WBBJDMXList.aspx"));   // first open: the product text is parsed and matched
            DataTable mx = Lines(q, w);
            Assert.Equal(xh, Cell(mx, 0, "XLWBBJDMX_XLXHID"));
            // With option XLJGU007 not "B" the parse writes the multiply sign as '×'.
            Assert.Equal("3×95", Cell(mx, 0, "XLWBBJDMX_XLGGID"));
            Assert.Equal("0.6/1kV", Cell(mx, 0, "XLWBBJDMX_DYDJID"));
            // Every line known and in the price list: the import runs without asking.
            page.Post(button: "ImportDetailButton");
            Assert.Contains("导入成功", page.Message());
            // The line carries the bid's model, spec, quantity and origin, and the price list's price and amount.
            DataTable bj = Db.Table("select * from XLXSBJDMX where XLXSBJDMX_BJDID = :b", "b", q);
            Assert.Equal(1, bj.Rows.Count);
            DataRow line = bj.Rows[0];
            Assert.Equal(xh, line["XLXSBJDMX_XLXHID"].ToString().Trim());
            Assert.Equal("3×95", line["XLXSBJDMX_XLGGID"].ToString().Trim());
            Assert.Equal(w, line["XLXSBJDMX_WBBJDID"].ToString().Trim());
            Assert.Equal(1, Convert.ToInt32(line["XLXSBJDMX_DRHH"]));
            // Quantity 100 times the price-list price 80 gives the amount 8000.
            Assert.Equal(100.0, Db.Num(line["XLXSBJDMX_BJSL"]));
            Assert.Equal(80.0, Db.Num(line["XLXSBJDMX_JGBBJ"]));
            Assert.Equal(8000.0, Db.Num(line["XLXSBJDMX_BJJE"]));
            // The sheet now counts as imported: the list can no longer delete it.
            page.Get(listUrl);
            page.Post(new Dictionary<string, string> { { "ctl00$MainContent$ContentGrid$sel", "0" }, { "__GTCONFIRM", "IsQD=Y" } }, button: "btnSCDRNR");
            // The same delete post that removed a fresh sheet earlier now only gets the message
            // that the sheet is already in the quote.
            Assert.Contains("已经导入报价单", page.Message());
        }

        /// <summary>A material-code sheet with a colour column makes its lines; the colour comes from the material.</summary>
        [Fact]
        public void AMaterialSheetWithAColourColumnMakesItsLines()
        {
            // No `Ensure` call is needed, because this test calls the module method directly
            // rather than through a page.
            string q = Db.UniquePrefix("QB"), w = Db.UniquePrefix("W"), wl = Db.UniquePrefix("WL"), xh = Db.UniquePrefix("XH");
            Db.Exec("insert into XLWBBJDML (XLWBBJDML_BJDID, XLWBBJDML_WBBJDID, XLWBBJDML_SJLY, XLWBBJDML_NRHHS, XLWBBJDML_NRHHZ) values (:b, :w, 'BJWL', 1, 1)", "b", q, "w", w);
            // Column '02' is described with type 'A' as the colour column. Column 01 has no
            // description row, yet its content is read as the material code.
            Db.Exec("insert into XLWBBJDLM (XLWBBJDLM_BJDID, XLWBBJDLM_WBBJDID, XLWBBJDLM_LMBH, XLWBBJDLM_LMMC, XLWBBJDLM_ZDLMLX) values (:b, :w, '02', '颜色', 'A')", "b", q, "w", w);
            Db.Exec("insert into XLWBBJDNR (XLWBBJDNR_BJDID, XLWBBJDNR_WBBJDID, XLWBBJDNR_DRHH, XLWBBJDNR_LMNR01, XLWBBJDNR_LMNR02) values (:b, :w, 1, :m, '红')", "b", q, "w", w, "m", wl);
            // The material row supplies the model, spec, voltage and colour 'R'. The colour comes
            // from here, not from the colour text in the content row.
            Db.Exec("insert into XLXLB (XLXLB_WLID, XLXLB_XLXHID, XLXLB_XLGGID, XLXLB_XLBZID, XLXLB_DYDJID, XLXLB_XLYSID) values (:m, :x, '3*95', ' ', '0.6/1kV', 'R')", "m", wl, "x", xh);
            string err = "";
            // The method is given an empty value map and a new session. It returns false on
            // failure with the reason in err, and the assertion uses err as its message.
            Assert.True(XLBJDUtils.DobtnWBBJDMX_Click(w, q, new Dictionary<string, string>(), new BraraRia.N_MISPRO.CMISproSession(), "", "", ref err), err);
            DataTable mx = Lines(q, w);
            Assert.Equal(1, mx.Rows.Count);
            Assert.Equal(xh, Cell(mx, 0, "XLWBBJDMX_XLXHID"));
            Assert.Equal("R", Cell(mx, 0, "XLWBBJDMX_XLYSID"));
        }
        #endregion

        #region rules (module statics)
        static DataSet Bjcp(params string[] values)
        {
            // Every column is typed as string, and each cell starts as "" so the rules never meet
            // a DBNull.
            DataTable t = new DataTable();
            foreach (string c in new[] { "XLWBBJDMX_BJCP", "XLWBBJDMX_XLXHID", "XLWBBJDMX_XLGGID", "XLWBBJDMX_DYDJID", "XLWBBJDMX_XLYSID", "XLWBBJDMX_XDBZ", "XLWBBJDMX_BZ",
                                         "BZ_DYDJID", "OLD_XLXHID", "OLD_XLGGID", "OLD_DYDJID" })
                t.Columns.Add(c, typeof(string));
            foreach (string v in values)
            {
                DataRow r = t.NewRow();
                foreach (DataColumn c in t.Columns) r[c] = "";
                r["XLWBBJDMX_BJCP"] = v;
                // Each value is put in both the product text and the spec, so one helper serves
                // both the text rules and the spec rules.
                r["XLWBBJDMX_XLGGID"] = v;
                t.Rows.Add(r);
            }
            DataSet ds = new DataSet();
            ds.Tables.Add(t);
            return ds;
        }

        /// <summary>
        /// Reads a column of the first line only, as used by the single-line voltage test.
        /// </summary>
        static string First(DataSet ds, string col) { return ds.Tables[0].Rows[0][col].ToString(); }

        /// <summary>
        /// Matches the signature of the module's static rules, which take the DataSet by ref, so a
        /// method group converts straight to this delegate.
        /// </summary>
        delegate void Rule(ref DataSet ds);

        /// <summary>Runs one rule on lines of these values and gives back the column of each line.</summary>
        static string[] Apply(Rule rule, string col, params string[] values)
        {
            // The results come back in the same order as the input values, one per line; the ref
            // call lets a rule swap in another DataSet.
            DataSet ds = Bjcp(values);
            rule(ref ds);
            string[] result = new string[values.Length];
            for (int i = 0; i < values.Length; i++) result[i] = ds.Tables[0].Rows[i][col].ToString();
            return result;
        }

        [Fact]
        public void ProductTextRulesCleanTheText()
        {
            const string Text = "XLWBBJDMX_BJCP";
            Assert.Equal(new[] { "YJV 3*16" }, Apply(BidDetailImportList.RemoveMillimeterUnits, Text, "YJV 3*16mm2"));
            // Runs of dashes become one dash and the full-width colon is removed:
            // "YJV---0.6/1kV：3*95" becomes "YJV-0.6/1kV3*95".
            Assert.Equal(new[] { "YJV-0.6/1kV3*95" }, Apply(BidDetailImportList.CollapseDashes, Text, "YJV---0.6/1kV：3*95"));
            // A core count written as "4芯" becomes the spec form "4*1".
            Assert.Equal(new[] { "YJV 4*1" }, Apply(BidDetailImportList.ReplaceCoreWithOne, Text, "YJV 4芯"));
            Assert.Equal(new[] { "YJV 3*95" }, Apply(BidDetailImportList.RemoveChineseText, Text, "电力电缆YJV 3*95"));
        }

        [Fact]
        public void SpecRulesNormaliseTheSpec()
        {
            const string Spec = "XLWBBJDMX_XLGGID";
            // Only the area parts are kept, and a shield suffix (B) stays.
            Assert.Equal(new[] { "3*95+1*50", "2*1.5(B)" }, Apply(BidDetailImportList.ExtractNumericSpec, Spec, "3×95+1×50mm2", "2×1.5（B）"));
            // Bare areas get a count of one; a single part with a count stays.
            Assert.Equal(new[] { "3*95+1*50", "1*95", "3*95" }, Apply(BidDetailImportList.PrefixUnitFactors, Spec, "3*95+50", "95", "3*95"));
            // With option XLJGU007 "B" the times sign becomes '*' (the other way round is checked by APastedBidIsMatchedAndImportedIntoTheQuote).
            Assert.Equal(new[] { "3*95" }, Apply(BidDetailImportList.ReplaceTimesWithAsterisk, Spec, "3×95"));
            // A zero-only decimal part is dropped: "95.0" becomes "95".
            Assert.Equal(new[] { "3*95" }, Apply(BidDetailImportList.RemoveTrailingZeroDecimal, Spec, "3*95.0"));
        }

        [Fact]
        public void VoltageGradeIsTakenOutOfTheProductText()
        {
            // The grade is stored lowercase with "kv" added, while the product text below uses it
            // in uppercase. The extraction therefore has to find the grade regardless of case.
            string grade = Db.UniquePrefix("V").ToLowerInvariant() + "kv";
            Db.Exec("insert into XLWBBJDDYDZB (XLWBBJDDYDZB_WBDYDJID, XLWBBJDDYDZB_DYDJID) values (:a, :b)", "a", grade, "b", "GRADE-" + grade);
            DataSet ds = Bjcp("YJV-" + grade.ToUpperInvariant() + "-3*95");
            BidDetailImportList.ExtractVoltageGrade(ref ds);
            // The grade and its dashes are cut out, leaving "YJV 3*95". The mapped grade goes to
            // BZ_DYDJID, and only `ApplyVoltageGradeMap` copies it into the voltage column.
            Assert.Equal("YJV 3*95", First(ds, "XLWBBJDMX_BJCP"));
            Assert.Equal("GRADE-" + grade, First(ds, "BZ_DYDJID"));
            BidDetailImportList.ApplyVoltageGradeMap(ref ds);
            Assert.Equal("GRADE-" + grade, First(ds, "XLWBBJDMX_DYDJID"));
        }

        [Fact]
        public void RevisionFlagIsSetOnlyWhenAValueChanged()
        {
            DataSet ds = Bjcp("A", "B");
            foreach (DataRow r in ds.Tables[0].Rows) { r["XLWBBJDMX_XLXHID"] = "YJV"; r["XLWBBJDMX_XDBZ"] = "N"; }
            // Runs before any value is edited; the test relies on this order, with the change made
            // only afterwards.
            BidDetailImportList.JLYXHGGDY(ref ds);
            ds.Tables[0].Rows[1]["XLWBBJDMX_XLXHID"] = "YJLV";
            // Only row 1 had its model changed after that call, so only row 1 gets 'Y' and row 0
            // keeps 'N'.
            BidDetailImportList.UpdateXDBZ(ref ds);
            Assert.Equal("N", ds.Tables[0].Rows[0]["XLWBBJDMX_XDBZ"]);
            Assert.Equal("Y", ds.Tables[0].Rows[1]["XLWBBJDMX_XDBZ"]);
        }

        [Fact]
        public void FactorColumnKeysAndFields()
        {
            Assert.Equal("a", XLWBBJDUtils.GetWBBJDYZZLMKey(0));
            // Keys run from "a" for index 0 to "z" for index 25, and the uppercase "A" is not
            // found, giving -1.
            Assert.Equal(25, XLWBBJDUtils.GetWBBJDYZZIndexByLMKey("z"));
            Assert.Equal(-1, XLWBBJDUtils.GetWBBJDYZZIndexByLMKey("A"));
            // The field name needs a two-digit suffix: "YZZ07" passes and "YZZ7" fails, while
            // "YZZ21" fails too, as it lies outside the accepted range.
            Assert.True(XLWBBJDUtils.IsWBBJDMXYZZField("XLWBBJDMXYZZ_YZZ07"));
            Assert.False(XLWBBJDUtils.IsWBBJDMXYZZField("XLWBBJDMXYZZ_YZZ7"));
            Assert.False(XLWBBJDUtils.IsWBBJDMXYZZField("XLWBBJDMXYZZ_YZZ21"));
        }
        #endregion
    }
}
