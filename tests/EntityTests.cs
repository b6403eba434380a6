using System;
using System.Data;
using BraraRia.SalesQuote;
using SalesQuote.Tests.Helpers;
using Xunit;

namespace SalesQuote.Tests
{
    /// <summary>
    /// The rules of the module's entity classes on PostgreSQL that the card's own tests don't reach: the columns the
    /// quote bill's detail query computes, and the detail bill's numbering. Ids start with the test's own prefix P.
    /// </summary>
    public class EntityTests : IDisposable
    {
        readonly string P = Db.UniquePrefix("ET");

        public void Dispose()
        {
            Db.DeleteLike(P, "XLXSBJD_BJDID", "XLXSBJDMX_BJDID", "XLXSBJDYZZ0_BJDID", "XLXSBJDJJYZ_BJDID");
        }

        [Fact]
        public void QuoteBillComputesEachLinesAdjustedUnitPriceAndFactorList()
        {
            Db.Exec("insert into XLXSBJD (XLXSBJD_BJDID) values (:p)", "p", P + "Q");
            Db.Exec("insert into XLXSBJDMX (XLXSBJDMX_BJDID, XLXSBJDMX_XH, XLXSBJDMX_XSSX, XLXSBJDMX_XLXHID, XLXSBJDMX_XLGGID, XLXSBJDMX_BJSL, XLXSBJDMX_BJJE) "
                + "values (:p, 1, 1, 'YJV', '3*95', 3, 10), (:p, 2, 2, 'VV', '2*4', 0, 0)", "p", P + "Q");
            string factorColumns = "";
            for (int i = 1; i <= 20; i++) factorColumns += ", XLXSBJDJJYZ_YZZ" + i.ToString("00");
            Db.Exec("insert into XLXSBJDJJYZ (XLXSBJDJJYZ_BJDID, XLXSBJDJJYZ_XH, XLXSBJDJJYZ_YSJDZ" + factorColumns + ") values (:p, 1, 2, 1.5"
                + string.Concat(System.Linq.Enumerable.Repeat(", 0", 19)) + ")", "p", P + "Q");

            var bill = new XLBJD_BDOBill { BJDID = P + "Q" };
            Assert.True(bill.QueryByKey());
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
        }

        [Fact]
        public void DetailBillNumbersANewLineAfterTheQuotesLastOne()
        {
            Db.Exec("insert into XLXSBJDMX (XLXSBJDMX_BJDID, XLXSBJDMX_XH, XLXSBJDMX_XSSX, XLXSBJDMX_XLXHID, XLXSBJDMX_XLGGID) values (:p, 5, 7, 'YJV', '3*95')", "p", P + "Q");

            // a new line of the card comes with number and display order 0 (grdXLBJDMX_NewRecord)
            var line = new QuotationDetailBill { BJDID = P + "Q" };
            line.NewRecord();
            line.SetField("XLXSBJDMX_XH", "0");
            line.SetField("XLXSBJDMX_XSSX", "0");
            line.SetField("XLXSBJDMX_XLXHID", "VV");
            line.SetField("XLXSBJDMX_XLGGID", "2*4");
            Assert.True(line.Insert(), line.WarningMsg);
            DataRow added = Db.Row("select XLXSBJDMX_XSSX from XLXSBJDMX where XLXSBJDMX_BJDID=:p and XLXSBJDMX_XH=6", "p", P + "Q");
            Assert.Equal(8, Convert.ToInt32(added[0]));
        }
    }
}
