/*
 * Tests the import pages that add lines to a quote or change its lines. Each test seeds a quote
 * through NewQuote, drives the page with WebPage (open it, post a query condition to fill its
 * grid, pick a row, press the import button), then checks the page's message and reads the quote
 * back through Lines and Db. The sheet import writes a workbook with NPOI to a temp file and posts
 * it as multipart by hand, because WebPage.Post only sends url-encoded forms. The standard test
 * runs the dialog first, then replays on the card what the dialog's script asks of it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using SalesQuote.Tests.Helpers;
using static SalesQuote.Tests.Helpers.WebPage;
using Xunit;

namespace SalesQuote.Tests
{
    /// <summary>
    /// The imports into a quote opened from the quote card: material lists (XLBJD_PLDRList), price-check sheets
    /// (WXXLCJDList), the no-material-price sheet (DRWLJCP) and the batch standard (XLBJD_MX_BJCPInfo).
    /// </summary>
    public class ImportTests
    {
        /// <summary>A quote header (with its extra-info row) and, when given, lines numbered 1, 2 ... of these model/spec pairs.</summary>
        static string NewQuote(params string[] modelSpecs)
        {
            // The id from Db.UniquePrefix keys the header, its extra-info row and every line, and
            // all later reads go through it.
            string bjdid = Db.UniquePrefix("IQ");
            Db.Exec("insert into XLXSBJD (XLXSBJD_BJDID, XLXSBJD_BJRQ, XLXSBJD_KH, XLXSBJD_XMMC) values (:id, :d, ' ', ' ')", "id", bjdid, "d", DateTime.Today);
            Db.Exec("insert into XLXSBJKZXX (XLXSBJKZXX_BJDID) values (:id)", "id", bjdid);
            // The arguments are read in pairs, and i + 1 < Length drops a trailing unpaired model.
            // For ("YJV","3×2.5","YJV","3×4"), i is 0 then 2, giving lines numbered 1 and 2 with
            // standard 'OLD', quantity 100 and both prices 0.
            for (int i = 0; i + 1 < modelSpecs.Length; i += 2)
                Db.Exec("insert into XLXSBJDMX (XLXSBJDMX_BJDID, XLXSBJDMX_XH, XLXSBJDMX_XSSX, XLXSBJDMX_XLXHID, XLXSBJDMX_XLGGID, XLXSBJDMX_XLBZID, " +
                     "XLXSBJDMX_DYDJID, XLXSBJDMX_JLDW, XLXSBJDMX_BJSL, XLXSBJDMX_CLCB, XLXSBJDMX_JGBBJ, XLXSBJDMX_BZ, XLXSBJDMX_WGCPBZ) " +
                     "values (:id, :xh, :xh, :xhid, :gg, 'OLD', ' ', 'm', 100, 0, 0, ' ', 'N')",
                     "id", bjdid, "xh", i / 2 + 1, "xhid", modelSpecs[i], "gg", modelSpecs[i + 1]);
            return bjdid;
        }

        static DataTable Lines(string bjdid)
        {
            return Db.Table("select * from XLXSBJDMX where XLXSBJDMX_BJDID = :id order by XLXSBJDMX_XH", "id", bjdid);
        }

        [Fact]
        public void TickedMaterialListRowsBecomeQuoteLines()
        {
            string bjdid = NewQuote();
            string model = Db.UniquePrefix("M");
            // Two material-list rows for a fresh model that differ only in spec and number, so the
            // tick decides which one is imported.
            Db.Exec("insert into XLXSCLQD (XLXSCLQD_XLXHID, XLXSCLQD_XLGGID, XLXSCLQD_XLBZID, XLXSCLQD_DYDJID, XLXSCLQD_CLZL, XLXSCLQD_WPID, XLXSCLQD_XH) " +
                 "values (:m, '3×2.5', ' ', '0.6/1kV', 1, 'ZZZZ', 1), (:m, '3×4', ' ', '0.6/1kV', 1, 'ZZZZ', 2)", "m", model);

            WebPage page = new WebPage().Get("/src/XLBJD_PLDRList.aspx?BJDID=" + bjdid + "&JLDW=m");
            // The condition matches the model (the XLXHIDJQPP flag is set to True), and the count
            // below checks that both seeded rows, and only they, are listed.
            page.PostCondition(Cond("XLXHID", model, "XLXHIDJQPP", "True"));
            Assert.Equal(2, Regex.Matches(page.Html, "<td>" + model + "</td>").Count);
            // Only the checkbox value "0" is posted. The checks below expect just the 3×2.5 row,
            // the first one inserted, to become a quote line.
            page.Post(new Dictionary<string, string> { { "ContentGrid$chk", "0" } }, button: "ImportButton");

            Assert.Contains("导入完成！", page.Message());
            DataTable lines = Lines(bjdid);
            Assert.Equal(1, lines.Rows.Count);
            Assert.Equal(model, lines.Rows[0]["XLXSBJDMX_XLXHID"].ToString().Trim());
            Assert.Equal("3×2.5", lines.Rows[0]["XLXSBJDMX_XLGGID"].ToString().Trim());
            // The line's product text is built as model, "-", voltage, a space, then spec.
            Assert.Equal(model + "-0.6/1kV 3×2.5", lines.Rows[0]["XLXSBJDMX_BJCP"].ToString().Trim());
        }

        [Fact]
        public void MaterialListImportWithNothingTickedAddsNoLines()
        {
            string bjdid = NewQuote();
            WebPage page = new WebPage().Get("/src/XLBJD_PLDRList.aspx?BJDID=" + bjdid + "&JLDW=m");
            // No checkbox is posted, so the page must refuse with its message and write nothing.
            page.Post(button: "ImportButton");

            Assert.Contains("请勾选需要导入的记录！", page.Message());
            Assert.Equal(0, Lines(bjdid).Rows.Count);
        }

        [Fact]
        public void SelectedPriceCheckSheetIsImportedIntoTheQuote()
        {
            string bjdid = NewQuote();
            string cjbh = Db.UniquePrefix("CJ");
            // The sheet header's customer, project and note are values the import copies to the
            // quote; the customer is checked below.
            Db.Exec("insert into WXXLCJD (WXXLCJD_CJBH, WXXLCJD_ZT, WXXLCJD_WXCJSJ, WXXLCJD_KHMC, WXXLCJD_XMMC, WXXLCJD_BZ) values (:c, 'Z', :t, '查价客户', '查价项目', '查价备注')",
                 "c", cjbh, "t", DateTime.Now);
            // The second row has a blank unit, and both rows spell the voltage '0.6/1KV', while
            // the assertion below expects the price list's '0.6/1kV'.
            Db.Exec("insert into WXXLCJDMX (WXXLCJDMX_CJBH, WXXLCJDMX_XH, WXXLCJDMX_XLXHID, WXXLCJDMX_XLGGID, WXXLCJDMX_DYDJID, WXXLCJDMX_XLBZID, WXXLCJDMX_CJSL, WXXLCJDMX_JLDW) " +
                 "values (:c, 1, 'YJV', '3×2.5', '0.6/1KV', ' ', 100, 'M'), (:c, 2, 'YJV', '3×4', '0.6/1KV', ' ', 50, ' ')", "c", cjbh);
            // The quote's price list prices both lines by the metre (the second line takes the default unit BJU003 'M').
            Db.Exec("insert into XLXSJGB (XLXSJGB_JGBID, XLXSJGB_JGBMC, XLXSJGB_MXBH, XLXSJGB_TJYS, XLXSJGB_YXQS) values (:c, :c, 'JGB', '0', '2020-01-01')", "c", cjbh);
            Db.Exec("insert into XLXSJGBMX (XLXSJGBMX_JGBID, XLXSJGBMX_XH, XLXSJGBMX_XLXHID, XLXSJGBMX_XLGGID, XLXSJGBMX_XLBZID, XLXSJGBMX_DYDJID, XLXSJGBMX_JLDW, " +
                 "XLXSJGBMX_HSBJ, XLXSJGBMX_WSBJ) values (:c, 1, 'YJV', '3×2.5', ' ', '0.6/1kV', 'M', 30, 30), (:c, 2, 'YJV', '3×4', ' ', '0.6/1kV', 'M', 80, 80)", "c", cjbh);
            // Linking the quote to this price list is what lets the import price both lines.
            Db.Exec("update XLXSBJD set XLXSBJD_JGBID = :c where XLXSBJD_BJDID = :id", "c", cjbh, "id", bjdid);

            WebPage page = new WebPage().Get("/src/WXXLCJDList.aspx?BJDID=" + bjdid);
            page.PostCondition(Cond("CJBH", cjbh));
            Assert.Contains(cjbh, page.Html);
            // Selects the grid's row "0" and presses the import button.
            page.Post(new Dictionary<string, string> { { "grdWXXLCJD$sel", "0" } }, button: "btnDR");

            Assert.Contains("导入成功!", page.Message());
            DataTable lines = Lines(bjdid);
            Assert.Equal(2, lines.Rows.Count);
            Assert.Equal(cjbh, lines.Rows[0]["XLXSBJDMX_CJDID"].ToString().Trim());
            Assert.Equal("0.6/1kV", lines.Rows[0]["XLXSBJDMX_DYDJID"].ToString().Trim());
            Assert.Equal(100m, Convert.ToDecimal(lines.Rows[0]["XLXSBJDMX_BJSL"]));
            // Every imported line is priced from the price list, and the quote's total is their sum.
            Assert.Equal(new[] { 30m, 80m }, new[] { Convert.ToDecimal(lines.Rows[0]["XLXSBJDMX_JGBBJ"]), Convert.ToDecimal(lines.Rows[1]["XLXSBJDMX_JGBBJ"]) });
            // Amount is price times quantity: 30 × 100 = 3000 and 80 × 50 = 4000.
            Assert.Equal(new[] { 3000m, 4000m }, new[] { Convert.ToDecimal(lines.Rows[0]["XLXSBJDMX_BJJE"]), Convert.ToDecimal(lines.Rows[1]["XLXSBJDMX_BJJE"]) });
            // The total is 3000 + 4000 = 7000, compared to 4 decimal places.
            Assert.Equal(7000, Db.Num(Db.Value("select XLXSBJD_ZJE from XLXSBJD where XLXSBJD_BJDID = :id", "id", bjdid)), 4);
            Assert.Equal("查价客户", Db.Value("select XLXSBJD_KH from XLXSBJD where XLXSBJD_BJDID = :id", "id", bjdid));
            // The sheet itself is flagged as imported.
            Assert.Equal("Y", Db.Value("select WXXLCJD_YDRBJD from WXXLCJD where WXXLCJD_CJBH = :c", "c", cjbh));
        }

        [Fact]
        public void PriceCheckSheetWithoutLinesLeavesTheQuoteHeaderAlone()
        {
            string bjdid = NewQuote();
            string cjbh = Db.UniquePrefix("CJ");
            // A sheet header with no lines at all.
            Db.Exec("insert into WXXLCJD (WXXLCJD_CJBH, WXXLCJD_ZT, WXXLCJD_WXCJSJ, WXXLCJD_KHMC, WXXLCJD_XMMC, WXXLCJD_BZ) values (:c, 'Z', :t, '查价客户', '查价项目', '查价备注')",
                 "c", cjbh, "t", DateTime.Now);

            WebPage page = new WebPage().Get("/src/WXXLCJDList.aspx?BJDID=" + bjdid);
            page.PostCondition(Cond("CJBH", cjbh));
            page.Post(new Dictionary<string, string> { { "grdWXXLCJD$sel", "0" } }, button: "btnDR");

            Assert.Contains("导入明细数量为0，请重新选择！", page.Message());
            // The header's customer and its extra-info field stay empty, so nothing was copied
            // from the refused sheet.
            Assert.Equal("", Db.Value("select XLXSBJD_KH from XLXSBJD where XLXSBJD_BJDID = :id", "id", bjdid));
            Assert.Equal("", Db.Value("select XLXSBJKZXX_KZZF01 from XLXSBJKZXX where XLXSBJKZXX_BJDID = :id", "id", bjdid));
        }

        [Fact]
        public void PriceCheckImportWithNoSheetSelectedChangesNothing()
        {
            string bjdid = NewQuote();
            WebPage page = new WebPage().Get("/src/WXXLCJDList.aspx?BJDID=" + bjdid);
            // No row is selected before the import button is pressed.
            page.Post(button: "btnDR");

            Assert.Contains("请选择处理记录！", page.Message());
            Assert.Equal(0, Lines(bjdid).Rows.Count);
        }

        /// <summary>
        /// The export's thirteen column headings in order; index 10 is the one the wrong-heading
        /// test replaces.
        /// </summary>
        static readonly string[] Headings = { "显示顺序", "序号", "型号", "规格", "标准", "电压等级", "计量单位", "颜色", "报价产品", "报价数量", "料价", "表价", "备注" };

        /// <summary>A workbook of the no-material-price export's shape: the headings, then one row per given line.</summary>
        static string WriteSheet(string extension, string[] headings, params string[][] rows)
        {
            // ".xlsx" gives an XSSF workbook; any other extension gives an HSSF (.xls) one.
            IWorkbook wb = extension == ".xlsx" ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
            ISheet sheet = wb.CreateSheet("Sheet1");
            IRow head = sheet.CreateRow(0);
            // Row 0 holds the headings and data rows start at row 1.
            for (int c = 0; c < headings.Length; c++) head.CreateCell(c).SetCellValue(headings[c]);
            for (int r = 0; r < rows.Length; r++)
            {
                IRow row = sheet.CreateRow(r + 1);
                // Every cell is written as a string, numbers included.
                for (int c = 0; c < rows[r].Length; c++) row.CreateCell(c).SetCellValue(rows[r][c]);
            }
            // The file is left in the temp folder after the test.
            string path = Path.Combine(Path.GetTempPath(), Db.UniquePrefix("wljcp") + extension);
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write)) wb.Write(fs);
            return path;
        }

        /// <summary>Opens DRWLJCP.aspx for the quote and posts the file with 确定 (a multipart postback).</summary>
        static string ImportSheet(string bjdid, string file)
        {
            // Fetched first for its view state fields and its final Url, which the post goes back
            // to.
            WebPage page = new WebPage().Get("/src/DRWLJCP.aspx?BJDID=" + bjdid + "&BJFLID=&btnRefreshCID=btnRefresh");
            MultipartFormDataContent form = new MultipartFormDataContent();
            // The page's own fields are carried back unchanged, as WebPage.Post would carry them.
            foreach (KeyValuePair<string, string> f in page.Fields) form.Add(new StringContent(f.Value), f.Key);
            form.Add(new StringContent(""), "__EVENTTARGET");
            form.Add(new StringContent(""), "__EVENTARGUMENT");
            // The value "x" marks the import button as the submitter, as WebPage.Post does for a
            // button.
            form.Add(new StringContent("x"), page.FieldName("ImportButton"));
            // The workbook goes under the upload control's posted name, with its file name
            // attached.
            form.Add(new ByteArrayContent(File.ReadAllBytes(file)), page.FieldName("fupdPost"), Path.GetFileName(file));
            // This client has its own cookie store, so the page's cookies are not sent with the
            // upload.
            using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(120) })
            {
                HttpResponseMessage response = client.PostAsync(page.Url, form).Result;
                string html = response.Content.ReadAsStringAsync().Result;
                // On failure the answer's HTML becomes the assertion message.
                Assert.True(response.IsSuccessStatusCode, html);
                return html;
            }
        }

        [Fact]
        public void NoMaterialPriceSheetSetsTheLinesPrices()
        {
            string bjdid = NewQuote("YJV", "3×2.5", "YJV", "3×4");
            string file = WriteSheet(".xlsx", Headings,
                new[] { "2", "2", "YJV", "3×4", " ", " ", "m", " ", "YJV 3×4", "100", "12.5", "30", "按料价导入" });

            string html = ImportSheet(bjdid, file);

            Assert.Contains("已完成更新！", MessageIn(html));
            DataTable lines = Lines(bjdid);
            Assert.Equal(12.5m, Convert.ToDecimal(lines.Rows[1]["XLXSBJDMX_CLCB"]));
            Assert.Equal(30m, Convert.ToDecimal(lines.Rows[1]["XLXSBJDMX_JGBBJ"]));
            Assert.Equal("Y", lines.Rows[1]["XLXSBJDMX_JGBBJTZ"].ToString().Trim());
            // The line is marked as adjusted, and its price source is set.
            Assert.Equal("SSJGBBJ", lines.Rows[1]["XLXSBJDMX_BJLY"].ToString().Trim());
            Assert.Contains("按料价导入", lines.Rows[1]["XLXSBJDMX_BZ"].ToString());
            Assert.Equal(0m, Convert.ToDecimal(lines.Rows[0]["XLXSBJDMX_CLCB"]));
        }

        [Fact]
        public void SheetWithAWrongHeadingIsRefused()
        {
            string bjdid = NewQuote("YJV", "3×2.5");
            // Cloned so the shared Headings array stays intact for the other tests.
            string[] headings = (string[])Headings.Clone();
            headings[10] = "材料价";
            // An ".xls" file, so this test goes through the HSSF branch of WriteSheet.
            string file = WriteSheet(".xls", headings,
                new[] { "1", "1", "YJV", "3×2.5", " ", " ", "m", " ", "YJV 3×2.5", "100", "12.5", "30", " " });

            string html = ImportSheet(bjdid, file);

            Assert.Contains("栏目[材料价]与导入文件要求的栏目格式不一致！", MessageIn(html));
            // The refused sheet leaves the line's material price at 0.
            Assert.Equal(0m, Convert.ToDecimal(Lines(bjdid).Rows[0]["XLXSBJDMX_CLCB"]));
        }

        [Fact]
        public void PickedStandardIsAppliedToTheQuoteThroughTheCardsRefresh()
        {
            string bjdid = NewQuote("YJV", "3×2.5", "YJV", "3×4");
            // The same unique id also serves as the category, price list and company ids below.
            string standard = Db.UniquePrefix("S");
            Db.Exec("insert into XLBZ (XLBZ_XLBZID, XLBZ_XLBZLXMC, XLBZ_XLBZMS, XLBZ_PX, XLBZ_DZSC) values (:s, '测试标准', '测试标准', 1, 'N')", "s", standard);
            // The quote's category, price list and sales unit, which the card's save asks for.
            Db.Exec("insert into XLXSBJFL (XLXSBJFL_BJFLID, XLXSBJFL_BJFLMC, XLXSBJFL_TYBZ, XLXSBJFL_JGBIDS, XLXSBJFL_MYHSSX) values (:s, :s, 'N', :s, '200')", "s", standard);
            Db.Exec("insert into XLXSJGB (XLXSJGB_JGBID, XLXSJGB_JGBMC, XLXSJGB_MXBH, XLXSJGB_TJYS, XLXSJGB_YXQS) values (:s, :s, 'JGB', '0', '2020-01-01')", "s", standard);
            Db.Exec("insert into GS (GS_SYDWID, GS_GSMC) values (:s, :s)", "s", standard);
            Db.Exec("update XLXSBJD set XLXSBJD_BJFLID = :s, XLXSBJD_JGBID = :s, XLXSBJD_SYDWID = :s where XLXSBJD_BJDID = :id", "s", standard, "id", bjdid);

            // The dialog, as the card's 批量设置标准 opens it for the whole quote.
            WebPage dialog = new WebPage().Get("/src/XLBJD_MX_BJCPInfo.aspx?BJFLID=&PLSZAll=Y&BJDID=" + bjdid +
                "&txtPLSZBZID=txtPLSZBZID&txtPLSZAllCID=txtPLSZAll&btnRefreshPLTZBZ=btnRefreshPLTZBZ");
            // The first confirm only draws the page's question, which carries "IsQD=".
            dialog.Post(new Dictionary<string, string> { { "StandardComboBox", standard } }, button: "ConfirmButton");
            Assert.Contains("\"IsQD=\"", dialog.Html);
            // Posting __GTCONFIRM as IsQD=Y answers the question, and the page goes on with the
            // confirm.
            dialog.Post(new Dictionary<string, string> { { "StandardComboBox", standard }, { "__GTCONFIRM", "IsQD=Y" } }, button: "ConfirmButton");
            // The answer's script writes both fields into the card and clicks the card's refresh.
            Assert.Contains("gtOwnerSet(\"txtPLSZAll\",\"Y\")", dialog.Html);
            Assert.Contains("gtOwnerSet(\"txtPLSZBZID\",\"" + standard + "\")", dialog.Html);
            Assert.Contains("gtOwnerClick(\"btnRefreshPLTZBZ\")", dialog.Html);

            // What that script does in the card: set the two fields and click its refresh.
            WebPage card = new WebPage().Get("/src/XLBJDInfo.aspx?XLXSBJD_BJDID=" + bjdid + "&_CA=2");
            // Plays that script's part: the two fields are set and the refresh button is pressed
            // in one postback.
            card.Post(new Dictionary<string, string> { { "txtPLSZAll", "Y" }, { "txtPLSZBZID", standard } }, button: "btnRefreshPLTZBZ");
            // The card's save writes every line back from the grid, which holds the standard as "id|id|name".
            card.Post(button: "btnSave");
            // An empty message means the save reported no error.
            Assert.Equal("", card.Message());

            // Every line, seeded with 'OLD', must now hold the picked standard.
            foreach (DataRow line in Lines(bjdid).Rows)
                Assert.Equal(standard, line["XLXSBJDMX_XLBZID"].ToString().Trim());
        }
    }
}
