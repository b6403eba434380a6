/*
 * Drives a sales quote bill page by extending the bill base class with page-specific behaviour.
 * Before each render it sets grid and toolbar flags and injects client script that gives three
 * text boxes a type-ahead list fed from hidden fields. It answers two custom report functions,
 * builds per-component lookup SQL from quote settings and the user's scope option, and adds "KH"
 * to the lookup parameters. On workflow submit it may hold the action until the user confirms. The
 * Confirm object carries the user's answer between that check's runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using BraraRia.N_MODEL.Page;
using BraraRia.N_CONTROL;
using Newtonsoft.Json;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPROAS;
using BraraRia.N_WORKFLOW;
using BraraRia.N_MISPRO.TableCache;


namespace BraraRia.SalesQuote
{
    public partial class XLBJDInfo : BDOBillBase
    {
        /// <summary>
        /// Sets the grid and toolbar flags before calling base.OnPreRender, so the base render runs
        /// with them, then registers script and queues client calls.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            // Only supervisors see the public option, and the bar is reset to non-public on every
            // render.
            this.pgBar.ShowPublicOpt = isSupervisorUser;
            this.pgBar.IsPublic = false;

            if (ControlState == TControlState.csFind)
            {
                QuoteDetailGrid.EnabledFilterRow = true;
            }

            if (ControlState == TControlState.csInsert)
            {
                // In insert state, a CanCopyMX value of exactly "Y" hides the detail grid's
                // toolbar; any other value leaves it unchanged.
                if (CanCopyMX.Value.Equals("Y"))
                    QuoteDetailGrid.EnabledToolBar = false;
            }

            base.OnPreRender(e);

            // Set after the base call, so the record count is hidden whatever the base render did.
            QuoteDetailGrid.ShowRecordCount = false;
            //注册脚本
            string scripttext = @"

            function getPos(el,sProp)
            {
                var iPos = 0;
                while (el!=null)
                {
                    iPos+=el['offset' + sProp]
                    el = el.offsetParent
                }
                return iPos;
            }

            var EDTCFG = {
                edtKeyUp:  { txt: '" + CustomerCode.ClientID + @"',   hid: '" + hidCustomer.ClientID + @"',  lst: 'lstUSR',  btn: 'btnSel',  sel: 'idSel',  mode: 0, match: '' },
                edtKeyUp2: { txt: '" + txtXM.ClientID + @"',   hid: '" + hidProject.ClientID + @"',  lst: 'lstUSR2', btn: 'btnSel2', sel: 'idSel2', mode: 1, match: '" + CustomerCode.ClientID + @"' },
                edtKeyUp3: { txt: '" + txtXXDZ.ClientID + @"', hid: '" + hidAddress.ClientID + @"',  lst: 'lstUSR3', btn: 'btnSel3', sel: 'idSel3', mode: 1, match: '" + txtXM.ClientID + @"' }
            };

            //自动检索公共实现：mode=0 整条匹配(客户)；mode=1 按##拆分并校验第二段与关联框一致(项目/详细地址)
            function edtKeyUpCfg(el, m, cfg)
            {
                if(document.getElementById(cfg.txt).readOnly)
                    return;
                if(event.keyCode == 9)
                    return;
                var sUsers,sRYList,lstBox;
                sUSR = el.value;
                sUsers = document.getElementById(cfg.hid).value;
                lstBox = document.getElementById(cfg.lst);
                lstBox.length = 0;
                sRYList = sUsers.split('$$,');
                for(var i = 0; i < sRYList.length; i++)
                {
                    var sItem,sUSR;
                    sItem = sRYList[i];
                    if(cfg.mode == 1)
                    {
                        sItem = sItem.split('##');
                        if(((sItem[0].indexOf(sUSR) >= 0) || (sItem[0].indexOf(sUSR.toUpperCase()) >= 0)) && (sItem[1] == document.getElementById(cfg.match).value.trim()))
                        {
                            var item;
                            item = sItem[0].split('↑');
                            lstBox.options.add(new Option(item[0]));
                        }
                    }
                    else
                    {
                        if((sItem.indexOf(sUSR) >= 0) || (sItem.indexOf(sUSR.toUpperCase()) >= 0))
                        {
                            var item;
                            item = sItem.split('↑');
                            if (item[0] != '')
                                lstBox.options.add(new Option(item[0]));
                        }
                    }
                }
                document.getElementById(cfg.btn).value = el.id;
                event.returnValue = false;
                if(lstBox.length == 0)
                    m.style.display = 'none';
                if(lstBox.length == 1)
                {
                    if (lstBox.options[0].text == '')
                    { m.style.display = 'none'; }
                    else if (event.keyCode == 13) m.style.display = 'none';
                    else m.style.display = '';
                }
                if(lstBox.length > 1)
                {
                    m.style.display = '';
                }
                m.style.pixelLeft = getPos(el,'Left');
                if((event.keyCode == 40) && (document.getElementById(cfg.sel).style.display == ''))
                {
                    lstBox.focus();
                    if(lstBox.length > 0)
                        lstBox.selectedIndex = 0;
                }
            }
            function edtKeyUp(el, m)  { edtKeyUpCfg(el, m, EDTCFG.edtKeyUp); }
            function edtKeyUp2(el, m) { edtKeyUpCfg(el, m, EDTCFG.edtKeyUp2); }
            function edtKeyUp3(el, m) { edtKeyUpCfg(el, m, EDTCFG.edtKeyUp3); }

            //下拉点击选中公共实现
            function lstUSRClickCfg(lstId, btnId, selId)
            {
                var lstBox = document.getElementById(lstId);
                var ss = lstBox.options[lstBox.selectedIndex].text;
                event.returnValue = false;
                var edtSend = document.getElementById(document.getElementById(btnId).value);
                edtSend.value = ss;
                document.getElementById(selId).style.display = 'none';
                edtSend.focus();
            }
            function lstUSRClick()  { lstUSRClickCfg('lstUSR', 'btnSel', 'idSel'); }
            function lstUSR2Click() { lstUSRClickCfg('lstUSR2', 'btnSel2', 'idSel2'); }
            function lstUSR3Click() { lstUSRClickCfg('lstUSR3', 'btnSel3', 'idSel3'); }

            var isin = false;
            var isin2 = false;
            var isin3 = false;
            function selectme(obj)
            {
                if(!isin||obj)
                {
                    idSel.style.display = 'none';
                    idSel2.style.display = 'none';
                    idSel3.style.display = 'none';
                }
            }
            function selectme2(obj)
            {
                if(!isin2||obj)
                {idSel2.style.display = 'none';}
            }
            function selectme3(obj)
            {
                if(!isin3||obj)
                {idSel3.style.display = 'none';}
            }

            /* 以下使窗体点击时selectme(obj)函数被激活： */
            myActivation = 'selectme(null)';
            if(document.body.onclick)
            {
                eval(document.body.onclick.toString().replace('anonymous()','bodyclick()'));
                document.body.onclick = new Function('bodyclick();' + myActivation);
            }
            else document.body.onclick = new Function(myActivation);

            function cc()
            {
                var e = event.srcElement;
                var r = e.createTextRange();
                r.moveStart('character', e.value.length);
                r.collapse(true);
                r.select();
            }
            function cc2() { cc(); }
            function cc3() { cc(); }

            ";

            // The script embeds the current ClientIDs, so it is rebuilt each render. Each
            // type-ahead box reads its hidden field as entries split by '$$,' and lists the text
            // before '↑' when it contains the typed text or its upper-case form. In mode 1 an
            // entry also carries a '##' part that must equal the trimmed value of the linked box
            // (project follows customer, address follows project). Example: hidden
            // "A↑x##C1$$,B↑y##C2", customer "C1", typing "A" lists only "A". Tab is ignored, Enter
            // with one match closes the list, and Down arrow moves focus into it.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "Script_PreRender", scripttext, true);

            // Only runs while the attachment label is visible; ShowFJXX picks which client
            // function shows or hides the block, and the choice is traced to the log.
            if (divFJXXLabel.Visible)
            {
                Mac.MacLog.TraceFormat("OnPreRender：{0}", ShowFJXX ? "Y" : "N");
                if (ShowFJXX)
                    AjaxRunScript("SetFJXXDiv", "Setblock();");
                else
                    AjaxRunScript("SetFJXXDiv", "Setnone();");
            }

			// Queued on every render, whatever the page state.
			AjaxRunScript("SetdivBarQY", "resize();");
        }

        /// <summary>
        /// Handles two function names, compared trimmed and case-insensitively; any other name
        /// leaves ValueType and Value untouched.
        /// </summary>
        protected override void OnReportUnknownFunction(string Name, string Params, ref string ValueType, ref string Value,
            BraraRia.N_MISPRO.Data.TDatabase db)
        {
            if (Name.Trim().ToUpper() == "GETCPBJ")
            {
                // GETCPBJ always returns a numeric type, even when the parameters are too few.
                ValueType = "N";

                string[] arrParams = Params.Split(new char[] { ',' });
                // Only the first five comma-separated parameters are passed on and any extras are
                // ignored; "a,b,c,d" has four parts, so the result is "0".
                if (arrParams.Length >= 5)
                {
                    Value = XLBJDUtils.GetCPBJ(arrParams[0], arrParams[1], arrParams[2], arrParams[3], arrParams[4]).ToString();
                }
                else
                {
                    Value = "0";
                }
            }
            else if(Name.Trim().ToUpper() == "GETEWMNR")
            {
                ValueType = "S";

                // Joins the bill number, applicant and quote date with commas, e.g. "Q1,U1,2"
                // style text, which is then encrypted with the key from the EWMNRKey app setting.
                string str = txtBJDID.Text + ",";
                str += txtSQR.Value + ",";
                str += QuoteDate.Text;
                string strEncryptData = BraraRia.N_MODEL.Dialog.AttachDocDlg.EncryptString(str, System.Configuration.ConfigurationManager.AppSettings["EWMNRKey"]);
                // The ciphertext is URL-encoded so it can travel as the value of the data query
                // parameter.
                string strUrlEncode = HttpUtility.UrlEncode(strEncryptData);   //url编码

                string rlres = "";
                BraraRia.N_MISPRO.Data.TDatabase DBERP = BraraRia.N_MISPRO.Data.TContextDatabases.GetDatabase("DBERP");
                BraraRia.N_MISPRO.Data.SqlBuilder sqlbda = new BraraRia.N_MISPRO.Data.SqlBuilder(DBERP);
                sqlbda.Clear();
                sqlbda.Add(" select XLXSBJPZ_EWMWZ from XLXSBJPZ where 1 = 1 and XLXSBJPZ_MDID = 100860000 ");
                DataSet ds = DBERP.OpenDataSet(sqlbda);
                // Uses the first configured XLXSBJPZ row's address when it is non-blank after
                // trimming; no row or a blank value falls back to the fixed address.
                if (ds.Tables[0].Rows.Count > 0 && !string.IsNullOrEmpty(ds.Tables[0].Rows[0]["XLXSBJPZ_EWMWZ"].ToString().Trim()))
                {
                    rlres = ds.Tables[0].Rows[0]["XLXSBJPZ_EWMWZ"].ToString().Trim();
                }
                else
                {
                    rlres = "http://www.vendor.example/home/index.asp";
                }

                // The result is the base address, then "?data=", then the encoded text.
                Value = rlres + "?data=" + strUrlEncode;
            }
        }

        /// <summary>
        /// Adds the customer code box under the key "KH" to the base parameters; Dictionary.Add
        /// throws if the base already holds "KH". The contact lookup in CodeClass later reads this
        /// key back from the posted SQLParam.
        /// </summary>
        protected override Dictionary<string, System.Web.UI.Control> CodeSQLParam()
        {
            Dictionary<string, System.Web.UI.Control> sqlParams = base.CodeSQLParam();
            sqlParams.Add("KH", CustomerCode);

            return sqlParams;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil; a null value yields an empty string.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Appends a lookup query to the base code string for the component, matched trimmed and
        /// case-insensitively. STRFWFW scopes customer lookups: "ZJ" keeps rows whose contact user
        /// is the current user name, "BM" keeps users of the current user's department, and any
        /// other value adds no filter.
        /// </summary>
        protected override string CodeClass(string ComponentID)
        {
            string STRFWFW = GetOption(100860000, "HJU038").Trim();
            string CODE = base.CodeClass(ComponentID);

            //读取客户接受来源
            TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sqlERP = new SqlBuilder(DBERP);
            // The customer box follows the configured customer source: "KH" reads KH and skips
            // rows with KH_TYBZ 'Y', "KHXX" reads KHXX, and any other source appends nothing.
            if (ComponentID.ToUpper().Trim().Equals("TXTKH"))
            {
                string KHJSLY = "";
                QuoteSettings mysz = XLBJDUtils.GetQuoteConfigByMdId(100860000);
                if (!string.IsNullOrEmpty(mysz.CustomerSource)) KHJSLY = mysz.CustomerSource;
                if (KHJSLY.Equals("KH"))
                {
                    CODE += @"!select KH_KHID as CODE, KH_MC as MESSAGE from KH where 1=1 and isnull(KH_TYBZ,'N') <> 'Y'";
                    if (STRFWFW.Trim().Equals("ZJ"))
                    {
                        CODE += string.Format(@"and KH_TXY='{0}'", EscapeSql(CurSession.UserName.Trim()));
                    }
                    else if (STRFWFW.Trim().Equals("BM"))
                    {
                        CODE += string.Format(@"and KH_TXY in (select XSY_TXY from XSY where XSY_BMID='{0}')", EscapeSql(UserUtils.GetUser(CurSession.UserId).RzBmId));
                    }
                    // The order clause comes after the optional scope filter, so the filter must
                    // be added first.
                    CODE += @" order by CODE";
                }
                else if (KHJSLY.Equals("KHXX"))
                {
                    CODE += @"!select KHXX_CRMKHID as CODE, KHXX_MC as MESSAGE from KHXX where 1=1 ";
                    if (STRFWFW.Trim().Equals("ZJ"))
                    {
                        CODE += string.Format(@"and KHXX_FZR='{0}'", EscapeSql(CurSession.UserName.Trim()));
                    }
                    else if (STRFWFW.Trim().Equals("BM"))
                    {
                        CODE += string.Format(@"and KHXX_FZR in (select XSY_TXY from XSY where XSY_BMID='{0}')", EscapeSql(UserUtils.GetUser(CurSession.UserId).RzBmId));
                    }
                    CODE += @" order by CODE";
                }
            }
            else if (ComponentID.ToUpper().Trim().Equals("TXTKHID"))
            {
                // The ID box always reads KH, whatever the configured source; the message becomes
                // the trimmed name, '|' and KH_TXY when KH_TXY is non-blank, otherwise just the
                // name.
                CODE += @"!!select KH_KHID as CODE, case when isnull(KH_TXY,' ') = ' ' then KH_MC else rtrim(KH_MC) || '|' || KH_TXY end as MESSAGE from KH where 1=1 and isnull(KH_TYBZ,'N') <> 'Y'";
                if (STRFWFW.Trim().Equals("ZJ"))
                {
                    CODE += string.Format(@"and KH_TXY='{0}'", EscapeSql(CurSession.UserName.Trim()));
                }
                else if (STRFWFW.Trim().Equals("BM"))
                {
                    CODE += string.Format(@"and KH_TXY in (select XSY_TXY from XSY where XSY_BMID='{0}')", EscapeSql(UserUtils.GetUser(CurSession.UserId).RzBmId));
                }
                CODE += @" order by CODE";
            }
            else if (ComponentID.ToUpper().Trim().Equals("TXTXM"))
            {
                string XMJSLY = "";
                QuoteSettings mysz = XLBJDUtils.GetQuoteConfigByMdId(100860000);
                if (!string.IsNullOrEmpty(mysz.ProjectSource)) XMJSLY = mysz.ProjectSource;
                // Projects get a list only when the project source is "YXXM", and that list has no
                // user scope.
                if (XMJSLY.Equals("YXXM"))
                {
                    CODE += @"!select YXXM_XMID as CODE, YXXM_MC as Message from YXXM where 1 = 1 order by CODE ";
                }
            }
            else if (ComponentID.ToUpper().Trim().Equals("TXTKHLXR"))
            {
                string KHJSLY = "";
                QuoteSettings mysz = XLBJDUtils.GetQuoteConfigByMdId(100860000);
                if (!string.IsNullOrEmpty(mysz.CustomerSource)) KHJSLY = mysz.CustomerSource;
                // Contacts are listed only for the "KHXX" source. The posted SQLParam must be
                // present and must contain "KH", or the ToString calls throw.
                if (KHJSLY.Equals("KHXX"))
                {
                    //参数内容
                    Hashtable htParam = GetHashtableValue(Server.HtmlDecode(Request.Form["SQLParam"].ToString()));
                    //构造sql
                    StringBuilder sqlQuery = new StringBuilder();

                    // The message is the contact name, or KHLXR_CW when the name is blank.
                    sqlQuery.AppendLine("!select A.KHLXR_LXRID as CODE, case when isnull(A.KHLXR_XM,' ') = ' ' then A.KHLXR_CW else A.KHLXR_XM end as Message  ");
                    sqlQuery.AppendLine(" from KHLXR A ");
                    sqlQuery.AppendLine(" left join KHXX on KHXX_CRMKHID=A.KHLXR_CRMKHID ");
                    sqlQuery.AppendLine(" where  1=1 ");
                    // Matches contacts by customer name, taken from the "KH" value supplied
                    // through CodeSQLParam.
                    sqlQuery.AppendLine(" and KHXX_MC = '" + EscapeSql(htParam["KH"].ToString().Trim()) + "' ");
                    // Keeps only each contact's highest KHLXR_BB among rows whose KHLXR_YZF is not
                    // 'Y', so one row per customer and contact is listed.
                    sqlQuery.AppendLine(" and A.KHLXR_BB=(select max(KHLXR_BB) as BB  ");
                    sqlQuery.AppendLine("              from KHLXR B ");
                    sqlQuery.AppendLine("              where B.KHLXR_CRMKHID=A.KHLXR_CRMKHID and B.KHLXR_LXRID=A.KHLXR_LXRID ");
                    sqlQuery.AppendLine("                 and isnull(B.KHLXR_YZF,'N')<>'Y') ");
                    sqlQuery.AppendLine(" order by CODE ");
                    CODE += sqlQuery.ToString();
                }
            }


            return CODE;
        }

        /// <summary>
        /// Only submit is checked, and only when the chosen pricing category's
        /// SystemProductQuoteCheck is "Z" or "6"; every other path goes straight to the base class.
        /// </summary>
        protected override bool ConfirmWFAction(TWFAction Action)
        {
            if (Action == TWFAction.waSubmit)
            {
                //提交的时候判断报价区报价是否一致
                string strdjh = txtBJDID.Text.Trim();
                string str = "";

                string lxbm = CategoryCombo.SelectedValue.Trim();
                PricingCategoryInfo mybjfl = XLBJDUtils.GetBJFLXX(lxbm);
                if (mybjfl.SystemProductQuoteCheck.Trim().Equals("Z") || mybjfl.SystemProductQuoteCheck.Trim().Equals("6"))
                {
                    // Fills str with the serial numbers of identical quoted products whose prices
                    // differ; an empty str means no conflict and no prompt.
                    XLBJD_BDOBill.JudgeDifBJCP(strdjh, GetOption(100860000, "BJU003"),ref str,mybjfl.SystemProductQuoteCheck.Trim());
                    if (!str.Equals(""))
                    {
                        Confirm.Register("ask", "显示序号为" + str + "的相同报价产品的报价不同，是否确认提交？");
                        Confirm.ShowBtnText = BraraRia.N_MODEL.Page.TConfirm.cBtnText.YesNo;
                        // The first pass has no answer, so it asks and blocks the action. The
                        // user's reply reruns this method: "N" clears the answer and cancels,
                        // while "Y" clears it and falls through to the base class.
                        if (Confirm.GetValue("ask").Trim().Equals(""))
                        {
                            Confirm.Ask("ask");
                            return false;
                        }
                        else if (Confirm.GetValue("ask").Trim().Equals("N"))
                        {
                            Confirm.Clear();
                            return false;
                        }
                        else if (Confirm.GetValue("ask").Trim().Equals("Y"))
                        {
                            Confirm.Clear();
                        }
                    }
                }            
            }

            return base.ConfirmWFAction(Action);
        }

    }
}
