using System;
using System.Collections;
using System.Data;
using BraraRia.SalesQuote;
using SalesQuote.Tests.Helpers;
using Xunit;

namespace SalesQuote.Tests
{
    /// <summary>
    /// The module's entity classes on PostgreSQL: the quote list entity's [TableMap] SQL, the quote bill with its
    /// detail lines, and the detail bill's numbering and refusal. Ids start with the test's own prefix P.
    /// </summary>
    public class EntityTests : IDisposable
    {
        readonly string P = Db.UniquePrefix("ET");

        public void Dispose()
        {
            Db.DeleteLike(P, "XLXSBJD_BJDID", "XLXSBJDMX_BJDID", "XLXSBJDYZZ0_BJDID", "XLXSBJDJJYZ_BJDID");
        }

        [Fact]
        public void QuoteEntityManagerInsertsSelectsUpdatesAndDeletesAQuote()
        {
            var manager = new CableQuoteEntityManager();
            var values = new Hashtable
            {
                { "XLXSBJD_BJDID", P + "Q" }, { "XLXSBJD_BJRQ", "2024-05-06" }, { "XLXSBJD_KH", "First customer" },
                { "XLXSBJD_ZJE", "1234.5" }, { "XLXSBJD_FJS", 0 }
            };
            Assert.Equal(1, manager.Insert(values));
            // EntitySelSql finds the quote by its workflow instance, which the workflow gives it.
            Db.Exec("update XLXSBJD set XLXSBJD_WFID='WF01', XLXSBJD_WFINST=7 where XLXSBJD_BJDID=:p", "p", P + "Q");

            DataTable found = manager.Select(new Hashtable { { "XLXSBJD_WFID", "WF01" }, { "XLXSBJD_WFINST", 7 } });
            DataRow row = found.Select("XLXSBJD_BJDID='" + P + "Q'")[0];
            Assert.Equal(new DateTime(2024, 5, 6), Convert.ToDateTime(row["XLXSBJD_BJRQ"]));
            Assert.Equal(1234.5m, Convert.ToDecimal(row["XLXSBJD_ZJE"]));

            values["XLXSBJD_KH"] = "Second customer";
            Assert.Equal(1, manager.Update(values));
            Assert.Equal("Second customer", Db.Value("select XLXSBJD_KH from XLXSBJD where XLXSBJD_BJDID=:p", "p", P + "Q"));

            Assert.Equal(1, manager.Delete(values));
            Assert.Equal(0, Db.Count("select count(*) from XLXSBJD where XLXSBJD_BJDID=:p", "p", P + "Q"));
        }

        [Fact]
        public void QuoteBillLoadsItsRecordAndLinesAndDeletesBoth()
        {
            Db.Exec("insert into XLXSBJD (XLXSBJD_BJDID, XLXSBJD_KH, XLXSBJD_ZJE) values (:p, 'Customer', 10)", "p", P + "Q");
            Db.Exec("insert into XLXSBJDMX (XLXSBJDMX_BJDID, XLXSBJDMX_XH, XLXSBJDMX_XSSX, XLXSBJDMX_XLXHID, XLXSBJDMX_XLGGID, XLXSBJDMX_BJSL, XLXSBJDMX_BJJE) "
                + "values (:p, 1, 1, 'YJV', '3*95', 3, 10), (:p, 2, 2, 'VV', '2*4', 0, 0)", "p", P + "Q");
            string factorColumns = "";
            for (int i = 1; i <= 20; i++) factorColumns += ", XLXSBJDJJYZ_YZZ" + i.ToString("00");
            Db.Exec("insert into XLXSBJDJJYZ (XLXSBJDJJYZ_BJDID, XLXSBJDJJYZ_XH, XLXSBJDJJYZ_YSJDZ" + factorColumns + ") values (:p, 1, 2, 1.5"
                + string.Concat(System.Linq.Enumerable.Repeat(", 0", 19)) + ")", "p", P + "Q");

            var bill = new XLBJD_BDOBill { BJDID = P + "Q" };
            Assert.True(bill.QueryByKey());
            Assert.Equal("Customer", bill.XLXSBJD_KH);

            Assert.True(bill.DetailItems.Query());
            DataTable lines = bill.DetailItems.Entites;
            Assert.Equal(2, lines.Rows.Count);
            // TZHDJ: the adjusted unit price RoundFix(BJJE/BJSL, 5), 0 for a line without quantity.
            Assert.Equal(3.33333m, Convert.ToDecimal(lines.Select("XLXSBJDMX_XH=1")[0]["TZHDJ"]));
            Assert.Equal(0m, Convert.ToDecimal(lines.Select("XLXSBJDMX_XH=2")[0]["TZHDJ"]));
            // UpdJJYZList: the line's 20 base-price factors and YSJDZ as text (convert(char, ...)) joined by '|'.
            string[] factors = lines.Select("XLXSBJDMX_XH=1")[0]["UpdJJYZList"].ToString().Split('|');
            Assert.Equal(21, factors.Length);
            Assert.Equal(1.5, double.Parse(factors[0], System.Globalization.CultureInfo.InvariantCulture));
            Assert.Equal(2, double.Parse(factors[20], System.Globalization.CultureInfo.InvariantCulture));

            Assert.True(bill.Delete(), bill.WarningMsg);
            Assert.Equal(0, Db.Count("select count(*) from XLXSBJD where XLXSBJD_BJDID=:p", "p", P + "Q"));
            Assert.Equal(0, Db.Count("select count(*) from XLXSBJDMX where XLXSBJDMX_BJDID=:p", "p", P + "Q"));
        }

        [Fact]
        public void DetailBillNumbersANewLineAndRefusesOneWithoutModel()
        {
            Db.Exec("insert into XLXSBJDMX (XLXSBJDMX_BJDID, XLXSBJDMX_XH, XLXSBJDMX_XSSX, XLXSBJDMX_XLXHID, XLXSBJDMX_XLGGID) values (:p, 5, 7, 'YJV', '3*95')", "p", P + "Q");

            var line = NewLine("VV");
            Assert.True(line.Insert(), line.WarningMsg);
            DataRow added = Db.Row("select XLXSBJDMX_XSSX from XLXSBJDMX where XLXSBJDMX_BJDID=:p and XLXSBJDMX_XH=6", "p", P + "Q");
            Assert.Equal(8, Convert.ToInt32(added[0]));

            var empty = NewLine("");
            Assert.False(empty.Insert());
            Assert.Equal("型号不允许为空！", empty.WarningMsg);
            Assert.Equal(2, Db.Count("select count(*) from XLXSBJDMX where XLXSBJDMX_BJDID=:p", "p", P + "Q"));
        }

        QuotationDetailBill NewLine(string model)
        {
            var line = new QuotationDetailBill { BJDID = P + "Q" };
            line.NewRecord();
            line.SetField("XLXSBJDMX_XH", "0");
            line.SetField("XLXSBJDMX_XSSX", "0");
            line.SetField("XLXSBJDMX_XLXHID", model);
            line.SetField("XLXSBJDMX_XLGGID", "2*4");
            line.SetField("XLXSBJDMX_BJSL", "1");
            return line;
        }
    }
}
