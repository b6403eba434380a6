using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using BraraRia.N_MISPRO;
using BraraRia.N_WORKFLOW;
using BraraRia.SalesQuote;
using SalesQuote.Tests.Helpers;
using static SalesQuote.Tests.Helpers.WebPage;
using Xunit;

namespace SalesQuote.Tests
{
    /// <summary>
    /// The quote's workflow (process XLXSBJ_BJD: 1010 entry -> 1020 review -> ZZZZ): sent back from the list page,
    /// and run with the quote bill's own hooks (XLBJD_BDOBill's CanSubmit and WF* overrides), as the card runs it.
    /// Submitting and refusing from the list page are in ListTests.
    /// </summary>
    public class WorkflowTests : IDisposable
    {
        readonly string P = Db.UniquePrefix("WT");

        public WorkflowTests()
        {
            Db.AllowModule(100860174);
        }

        public void Dispose()
        {
            Db.DeleteLike(P, "XLXSBJD_BJDID", "XLXSBJDMX_BJDID");
        }

        [Fact]
        public void ListSendsASubmittedQuoteBackToItsFirstStep()
        {
            AddQuote(P + "B", 0);
            var list = new WebPage().Get("/src/XLBJDList.aspx");
            list.PostCondition(Cond("SW", "A", "BJDID", P + "B"));
            list.Post(new Dictionary<string, string> { { "ContentGrid$sel", "0" } }, button: "btnWorkflow");
            Assert.Equal("1020", State(P + "B")["XLXSBJD_WPID"].ToString().Trim());

            string target = Regex.Match(list.Html, "__doPostBack\\(&#39;([^&]*btnWorkflow)&#39;").Groups[1].Value;
            list.Post(new Dictionary<string, string> { { "ContentGrid$sel", "0" } }, eventTarget: target, eventArgument: TWFAction.BACK.ToString());

            DataRow r = State(P + "B");
            Assert.Equal("1010", r["XLXSBJD_WPID"].ToString().Trim());
            Assert.Equal("," + UserId + ",", r["XLXSBJD_WFAWAITER"].ToString().Trim());
        }

        [Fact]
        public void BillHooksLetABalancedQuoteOnAndHoldBackOneWhoseTotalDiffers()
        {
            AddQuote(P + "S", 30);
            Db.Exec("insert into XLXSBJDMX (XLXSBJDMX_BJDID, XLXSBJDMX_XH, XLXSBJDMX_XSSX, XLXSBJDMX_BJJE) values (:p, 1, 1, 30)", "p", P + "S");
            AddQuote(P + "T", 100);

            var passed = Run(P + "S");
            Assert.True(passed.Item1, passed.Item2);
            DataRow s = State(P + "S");
            Assert.Equal("1020", s["XLXSBJD_WPID"].ToString().Trim());
            Assert.Equal("," + UserId + ",", s["XLXSBJD_WFAWAITER"].ToString().Trim());
            Assert.Contains("," + UserId + ",", s["XLXSBJD_WFHANDLER"].ToString());

            var refused = Run(P + "T");
            Assert.False(refused.Item1);
            Assert.Contains("差值为：100", refused.Item2);
            Assert.Equal("", State(P + "T")["XLXSBJD_WPID"].ToString().Trim());
        }

        /// <summary>Submits the quote as the bill page does: the loaded bill's hooks around the workflow's action.</summary>
        static Tuple<bool, string> Run(string id)
        {
            var bill = new XLBJD_BDOBill { BJDID = id };
            Assert.True(bill.QueryByKey());
            // The signed-in user as the host's session has it (Web.config); once a test has touched a page class,
            // Mono's System.Web hides the test config's appSettings from the stand-in's session, so it is set here.
            var wf = new TWorkflow(new CMISproSession { UserId = UserId, UserName = "Admin", RYID = UserId });
            bool done = wf.RunAction("XLXSBJ_BJD", "XLXSBJD", "XLXSBJD_BJDID", id, TWFAction.wfaSUBMIT, new TWFActionParam(), new BillHooks(bill));
            return Tuple.Create(done, bill.WarningMsg + wf.ErrorText);
        }

        /// <summary>The bill's hooks as the workflow asks for them (the stand-in's own adapter is internal).</summary>
        class BillHooks : IWFHooks
        {
            readonly XLBJD_BDOBill bill;
            public BillHooks(XLBJD_BDOBill bill) { this.bill = bill; }
            public bool CanSubmit() { return bill.CanSubmit(); }
            public void WFBeforeAction(TWorkflow Sender, TWFAction Action, ref bool CanAction) { bill.WFBeforeAction(Sender, Action, ref CanAction); }
            public void WFAfterAction(TWorkflow Sender, TWFAction Action, bool ActionIsDone) { bill.WFAfterAction(Sender, Action, ActionIsDone); }
            public void WFOnGetParamName(ref List<string> ParamList) { bill.WFOnGetParamName(ref ParamList); }
            public void WFOnGetParam(TWorkflow Sender, string ParamName, ref string Value, ref bool Succeess) { bill.WFOnGetParam(Sender, ParamName, ref Value, ref Succeess); }
        }

        static void AddQuote(string id, decimal total)
        {
            Db.Exec("insert into XLXSBJD (XLXSBJD_BJDID, XLXSBJD_BJRQ, XLXSBJD_ZJE, XLXSBJD_KH, XLXSBJD_YWLX, XLXSBJD_WFID, XLXSBJD_WPID, XLXSBJD_ACTNAME) "
                + "values (:id, :rq, :zje, 'Customer', ' ', ' ', ' ', ' ')", "id", id, "rq", DateTime.Today, "zje", total);
        }

        static DataRow State(string id)
        {
            return Db.Row("select XLXSBJD_WFID, XLXSBJD_WPID, XLXSBJD_WFAWAITER, XLXSBJD_WFHANDLER, XLXSBJD_ACTNAME from XLXSBJD where XLXSBJD_BJDID=:p", "p", id);
        }
    }
}
