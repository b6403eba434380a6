using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BraraRia.N_MISPRO.Data;
using BraraRia.SalesQuote;
using SalesQuote.Tests.Helpers;
using Xunit;

namespace SalesQuote.Tests
{
    /// <summary>
    /// The rules the quote's jobs rest on, through the module's own code on PostgreSQL: the material prices of a
    /// quote date, the duplicate check before a quote is submitted, and quote numbering.
    /// Each test writes rows whose ids start with its own prefix P and removes them afterwards.
    /// </summary>
    public class DataTests : IDisposable
    {
        readonly string P = Db.UniquePrefix("DT");
        readonly List<Action> restore = new List<Action>();

        public void Dispose()
        {
            Db.DeleteLike(P, "XLXSBJD_BJDID", "XLXSBJDMX_BJDID", "XLXSBJCL_BJCLID", "XLXSCLHQ_BJCLID", "XLXSBJFLBJRHQCL_BJFLID", "XLXSBJFL_BJFLID");
            foreach (Action a in restore) a();
        }

        #region jobs

        [Fact]
        public void MaterialPricesOfAQuoteDateTakeTheLatestPriceAndOneLinkedMaterial()
        {
            // A is priced from the default list (its category lists it); B and C both name A as their price source.
            AddMaterial(P + "A", " ");
            AddMaterial(P + "B", P + "A");
            AddMaterial(P + "C", P + "A");
            Db.Exec("insert into XLXSBJFLBJRHQCL (XLXSBJFLBJRHQCL_BJFLID, XLXSBJFLBJRHQCL_BJCLID) values (:f, :c)", "f", P + "F", "c", P + "A");
            AddPrice(P + "A", new DateTime(2020, 1, 1), 10);
            AddPrice(P + "A", new DateTime(2020, 6, 1), 12);
            AddPrice(P + "A", new DateTime(2021, 1, 1), 99);

            var sql = new SqlBuilder(Db.Erp);
            sql.Add(MaterialPriceQuery.GetBJDHQSql().ToString());
            sql.ParamByName("pBJDID").Value = P + "Q";
            sql.ParamByName("pBJRQ").Value = "2020-07-15";   // the quote date as the pages pass it: text
            sql.ParamByName("pBJFLID").Value = P + "F";
            sql.ParamByName("pJGBID").Value = P + "J";
            DataRow a = Db.Erp.OpenDataSet(sql).Tables[0].Select("XLXSBJCL_BJCLID='" + P + "A'").Single();

            Assert.Equal(12m, Convert.ToDecimal(a["CLJG"]));
            Assert.Contains(a["XLXSBJCL_JGYBJCLID"].ToString().Trim(), new[] { P + "B", P + "C" });
            Assert.Equal("N", a["SYF"].ToString().Trim());
        }

        [Fact]
        public void DuplicateCheckComparesOnlyRecentQuotesSharingEnoughProducts()
        {
            // Rule 5 (same products): at least 1 shared product making at least 50% of the larger quote, within 6 months.
            SetConfig(100860068, "XLXSBJPZ_ZDZDLX", "5", "XLXSBJPZ_ZDZDYF", "6", "XLXSBJPZ_CPCFGS", "1", "XLXSBJPZ_CPCFBL", "50");
            DateTime now = DateTime.Now;
            AddQuoteWithLines(P + "R", now.AddMonths(-1), "R1", "R2");       // recent, same products
            AddQuoteWithLines(P + "NR", now, "R1", "R2");
            AddQuoteWithLines(P + "O", now.AddMonths(-8), "O1", "O2");        // same products, too old
            AddQuoteWithLines(P + "NO", now, "O1", "O2");
            AddQuoteWithLines(P + "M", now.AddMonths(-1), "M1", "Y2", "Y3", "Y4"); // recent, 1 of 4 shared = 25%
            AddQuoteWithLines(P + "NM", now, "M1");

            Assert.Equal("产品重复", XLBJD_BDOBill.GetDuplicateCheckTypes(P + "NR"));
            Assert.Equal("", XLBJD_BDOBill.GetDuplicateCheckTypes(P + "NO"));
            Assert.Equal("", XLBJD_BDOBill.GetDuplicateCheckTypes(P + "NM"));
        }

        [Fact]
        public void NewQuoteNumbersFollowTheConfiguredPartsAndCount()
        {
            int configMdid = 190000000 + new Random().Next(1, 9999999);
            SetConfig(configMdid, "XLXSBJPZ_BMYSLIST", "BJFLTZM,SYDWID");
            Db.Exec("insert into XLXSBJFL (XLXSBJFL_BJFLID, XLXSBJFL_BJFLTZM) values (:f, 'TZ')", "f", P + "F");
            Db.Exec("insert into XLXSBJFL (XLXSBJFL_BJFLID, XLXSBJFL_BJFLTZM) values (:f, ' ')", "f", P + "G");
            string unit = P.Substring(2), expected = "TZ" + unit + DateTime.Now.ToString("yyMMdd");

            string first = "", second = "", error = "";
            XLBJDUtils.GetBJDID("", P + "F", unit, configMdid, ref first, ref error);
            XLBJDUtils.GetBJDID("", P + "F", unit, configMdid, ref second, ref error);
            Assert.Equal("", error);
            Assert.Equal(expected + "0001", first);
            Assert.Equal(expected + "0002", second);

            // A category without its code: no number, and the reason.
            string none = "";
            XLBJDUtils.GetBJDID("", P + "G", unit, configMdid, ref none, ref error);
            Assert.Equal("", none);
            Assert.Contains("报价分类特征码不允许为空", error);
        }

        #endregion

        #region rows

        /// <summary>Sets columns of the quote settings row mdid (adding the row when missing); Dispose restores them.</summary>
        void SetConfig(int mdid, params string[] columnValues)
        {
            if (Db.Count("select count(*) from XLXSBJPZ where XLXSBJPZ_MDID=:m", "m", mdid) == 0)
            {
                Db.Exec("insert into XLXSBJPZ (XLXSBJPZ_MDID) values (:m)", "m", mdid);
                restore.Add(() => Db.Exec("delete from XLXSBJPZ where XLXSBJPZ_MDID=:m", "m", mdid));
            }
            for (int i = 0; i < columnValues.Length; i += 2)
            {
                string column = columnValues[i];
                object old = Db.Row("select " + column + " from XLXSBJPZ where XLXSBJPZ_MDID=:m", "m", mdid)[0];
                restore.Insert(0, () => Db.Exec("update XLXSBJPZ set " + column + "=:v where XLXSBJPZ_MDID=:m", "v", old, "m", mdid));
                Db.Exec("update XLXSBJPZ set " + column + "=:v where XLXSBJPZ_MDID=:m", "v", columnValues[i + 1], "m", mdid);
            }
        }

        void AddMaterial(string id, string priceSource)
        {
            Db.Exec("insert into XLXSBJCL (XLXSBJCL_BJCLID, XLXSBJCL_BJCLMC, XLXSBJCL_JGYBJCLID, XLXSBJCL_TYBZ, XLXSBJCL_ZZSL) values (:id, :id, :src, 'N', 13)",
                "id", id, "src", priceSource);
        }

        void AddPrice(string material, DateTime from, decimal price)
        {
            Db.Exec("insert into XLXSCLHQ (XLXSCLHQ_BJCLID, XLXSCLHQ_JGBID, XLXSCLHQ_YXQS, XLXSCLHQ_WSJG, XLXSCLHQ_HSJG) values (:c, 'ZZZZZZZZ', :d, :p, :p)",
                "c", material, "d", from, "p", price);
        }

        void AddLine(string quote, int xh, int xssx, string model)
        {
            Db.Exec("insert into XLXSBJDMX (XLXSBJDMX_BJDID, XLXSBJDMX_XH, XLXSBJDMX_XSSX, XLXSBJDMX_XLXHID, XLXSBJDMX_XLGGID, XLXSBJDMX_XLBZID, XLXSBJDMX_DYDJID) "
                + "values (:q, :xh, :xssx, :m, 'G', ' ', ' ')", "q", quote, "xh", xh, "xssx", xssx, "m", model);
        }

        void AddQuoteWithLines(string quote, DateTime date, params string[] models)
        {
            Db.Exec("insert into XLXSBJD (XLXSBJD_BJDID, XLXSBJD_BJRQ, XLXSBJD_KH, XLXSBJD_YWLX) values (:q, :d, :kh, ' ')", "q", quote, "d", date, "kh", "Customer " + quote);
            for (int i = 0; i < models.Length; i++) AddLine(quote, i + 1, i + 1, P + models[i]);
        }

        #endregion
    }
}
