/*
 * Caches two ERP tables in memory with sorted DataViews, reads single XLXSBJPZ columns for a given
 * XLXSBJPZ_MDID from that cache or by a direct query, and builds ASP.NET table cells that hold
 * labels and input controls for extension fields. UpdateLBXSFJXX reads which XLXSBJKZXXSZ fields
 * are flagged for list display and pulls the quote's values from XLXSBJKZXX. It formats each value
 * by its data type and writes the joined "name：value" lines into XLXSBJD_LBXSFJXX. Each cell
 * builder appends one TableCell to the row it is given, so the order of calls sets the column
 * layout. Control IDs are a type prefix plus sDYZD, so a field name may appear only once per page.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml.Xsl;
using Newtonsoft.Json;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Module;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPROAS.Caching;
using BraraRia.N_CONTROL;
using BraraRia.N_PUBLIC.Utility;
using BraraRia.N_MODEL;


namespace BraraRia.SalesQuote
{
    #region ======================= XLXSTZYZ =======================

    /// <summary>
    /// 销售调整要纸缓存
    /// </summary>
    class TZYZCache : DbDataCacheBase
    {
        /// <summary>
        /// Holds the whole XLXSTZYZ table once FillData has run. It stays null if the query comes
        /// back with no table.
        /// </summary>
        public System.Data.DataTable dtXLXSTZYZ;
        /// <summary>
        /// Sorted on XLXSTZYZ_YZID, so Find and FindRows can look rows up by that single value.
        /// </summary>
        public DataView dvXLXSTZYZBy_YZID;
        /// <summary>
        /// Sorted on two keys, so FindRows needs both values in that order, for example new
        /// object[] { mxbh, tjys }.
        /// </summary>
        public DataView dvYZBy_MXBHAndTJYS;//要纸类别汇总，用于汇总

        public TZYZCache()
            : base("DBERP", "CYVILIA_N_XLXSBJ_XLXSTZYZ", "XLXSTZYZ")
        {
        }

        /// <summary>
        /// subKey is ignored. The query has no real filter ("where 1=1"), so every row is loaded
        /// whatever key is requested.
        /// </summary>
        protected override void FillData(string subKey)
        {          
            TDatabase oDB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder oSQL = new SqlBuilder(oDB);
            oSQL.Clear();

            oSQL.Add("select XLXSTZYZ_MXBH,XLXSTZYZ_YZID,XLXSTZYZ_YZMC,XLXSTZYZ_MRZ,XLXSTZYZ_XSXH,XLXSTZYZ_JJFS,");
            oSQL.Add("                             XLXSTZYZ_MINC,XLXSTZYZ_TJYS,XLXSTZYZ_JGBID,XLXSTZYZ_TJYZID,XLXSTZYZ_BCYTJ,XLXSTZYZ_WPIDLIST,XLXSTZYZ_HCBZ ,");
            oSQL.Add("                             XLXSTZYZ_TJLX,XLXSTZYZ_TYZZYZID,XLXSTZYZ_YZZZD,XLXSTZYZ_ABJCPJYYZZ,XLXSTZYZ_ZDWPIDLIST,XLXSTZYZ_MRTJFW,XLXSTZYZ_YZZBT,XLXSTZYZ_TJMDID,");
            oSQL.Add("                             XLXSTZYZ_FGQCP,XLXSTZYZ_BJCLID");
            oSQL.Add(" from XLXSTZYZ ");
            oSQL.Add(" where 1=1 ");
            oSQL.ClassId = "CYVILIA_N_XLXSBJ.TZYZCache";
            oSQL.SqlId = "FillData_1";
            // If the dataset has no tables, both views keep their earlier values.
            DataSet dsFill = oDB.OpenDataSet(oSQL);
            if (dsFill.Tables.Count > 0)
            {
                this.dtXLXSTZYZ = dsFill.Tables[0];
                // An empty row filter with CurrentRows means each view covers every row; the views
                // differ only in their sort order.
                this.dvXLXSTZYZBy_YZID = new DataView(this.dtXLXSTZYZ, "", "XLXSTZYZ_YZID", DataViewRowState.CurrentRows);
                this.dvYZBy_MXBHAndTJYS = new DataView(this.dtXLXSTZYZ, "", "XLXSTZYZ_MXBH,XLXSTZYZ_TJYS", DataViewRowState.CurrentRows);
            }
        }
    }
    #endregion
    #region ======================= XLXSBJPZ =======================

    /// <summary>
    /// 销售报价单配置缓存
    /// </summary>
    class QuoteConfigCache : DbDataCacheBase
    {
        /// <summary>
        /// Holds the full XLXSBJPZ table with the fixed column list selected below. Columns missing
        /// from that list cannot be read from this cache.
        /// </summary>
        public System.Data.DataTable dtXLXSBJPZ;
        public DataView dvXLXSBJPZBy_MDID;

        public QuoteConfigCache()
            : base("DBERP", "CYVILIA_N_XLXSBJ_XLXSBJPZ", "XLXSBJPZ")
        {
        }

        /// <summary>
        /// As with TZYZCache, subKey is ignored and every row is loaded.
        /// </summary>
        protected override void FillData(string subKey)
        {          
            TDatabase oERPDB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder oERPSQL = new SqlBuilder(oERPDB);
            oERPSQL.Clear();
            oERPSQL.Add("select  XLXSBJPZ_MDID,XLXSBJPZ_BJFLIDS,XLXSBJPZ_KHJSLY,XLXSBJPZ_WHR,XLXSBJPZ_WHRID,XLXSBJPZ_WHSJ,XLXSBJPZ_PFBJRBJ,XLXSBJPZ_MRCPYT,XLXSBJPZ_XSPWQD,");
            oERPSQL.Add("	                          XLXSBJPZ_XMJSLY,XLXSBJPZ_KHBT,XLXSBJPZ_XMBT,XLXSBJPZ_CLYLZJFS,XLXSBJPZ_ALMXZBJCL,XLXSBJPZ_ZDBMIDS,XLXSBJPZ_BJSLMRYZ,XLXSBJPZ_TCPBSYS,XLXSBJPZ_LCPBSYS,");
            oERPSQL.Add("	                          XLXSBJPZ_XZKHYQ,XLXSBJPZ_XZXMYQ,XLXSBJPZ_BMYSLIST,XLXSBJPZ_SQXMBAGL,XLXSBJPZ_KHTXYXZ,XLXSBJPZ_KHMCCF,XLXSBJPZ_BJY,XLXSBJPZ_KHMCXMMCCF,XLXSBJPZ_CPSLCFBL,");
            oERPSQL.Add("	                          XLXSBJPZ_XMMCCF,XLXSBJPZ_XMMCCZCF,XLXSBJPZ_XMMCCZCFGS,XLXSBJPZ_XMMCTSCZ,XLXSBJPZ_CPCF,XLXSBJPZ_CPCFBL,XLXSBJPZ_ZDZDLX,XLXSBJPZ_ZDZDYF,XLXSBJPZ_ZDQRWPID,");
            oERPSQL.Add("	                          XLXSBJPZ_CPCFGS,XLXSBJPZ_CPSLCF,XLXSBJPZ_CPSLCFGS,XLXSBJPZ_XHGGCF,XLXSBJPZ_XHGGCFBL,XLXSBJPZ_BAXMKHMCCF,XLXSBJPZ_MRZDR,XLXSBJPZ_YLZDMXTZ,XLXSBJPZ_BCYZDKH,XLXSBJPZ_BCYZDXM,");
            oERPSQL.Add("	                          XLXSBJPZ_BAXMMCCF,XLXSBJPZ_BAXMMCTXYCF,XLXSBJPZ_WBPPZXSX,XLXSBJPZ_TBJCLID,XLXSBJPZ_LBJCLID,XLXSBJPZ_LHJBJCLID,XLXSBJPZ_SJJLYBJCP,XLXSBJPZ_XSGYKH,");
            oERPSQL.Add("	                          XLXSBJPZ_MRGXLR,XLXSBJPZ_XHJQSX,XLXSBJPZ_GGJQSX,XLXSBJPZ_YXFCDJLDW,XLXSBJPZ_JLDWS,XLXSBJPZ_ZDYJLDWS,XLXSBJPZ_XSCPML,XLXSBJPZ_YXQCPWL,XLXSBJPZ_PJZLSFJRYZ,");
            oERPSQL.Add("	                          XLXSBJPZ_CPMLIDS,XLXSBJPZ_TDTGSCLID,XLXSBJPZ_LDTGSCLID,XLXSBJPZ_FJSCGS,XLXSBJPZ_APPCJSXFS,XLXSBJPZ_BJSFTJFS,XLXSBJPZ_BJXFTJFS,XLXSBJPZ_JLXJXXHZFS,");
            oERPSQL.Add("	                          XLXSBJPZ_ZDRGHS,XLXSBJPZ_MRXLBZID,XLXSBJPZ_XZMXKXX,XLXSBJPZ_YJTZRYLIST,XLXSBJPZ_PLTJKXX,XLXSBJPZ_TJBXYGHJGML,XLXSBJPZ_ZDZD,XLXSBJPZ_XSZBXX,XLXSBJPZ_CFCPBQFBZ,");
            oERPSQL.Add("	                          XLXSBJPZ_QYBJCPFZJS,XLXSBJPZ_XMKHMCXZ,XLXSBJPZ_JGBID,XLXSBJPZ_BBYSXH,XLXSBJPZ_MRJSFS,XLXSBJPZ_JGBJJFP,XLXSBJPZ_JLTZHCP,XLXSBJPZ_XJYROLEID,XLXSBJPZ_ZBLRGS,");
            oERPSQL.Add("	                          XLXSBJPZ_SJYROLEID,XLXSBJPZ_HJYROLEID,XLXSBJPZ_WXHYJGBID,XLXSBJPZ_TZBLYZID,XLXSBJPZ_KSDYZID,XLXSBJPZ_TZBLYZZLX,XLXSBJPZ_KSDYZZLX,XLXSBJPZ_JLBJWCSJ,");
            oERPSQL.Add("                              XLXSBJPZ_TBFKZ3BB,XLXSBJPZ_FKSZDSCGCXM,XLXSBJPZ_MRDYDJ,XLXSBJPZ_JGBMRBSX,XLXSBJPZ_KSDREJCD,XLXSBJPZ_FZCHYZZ,XLXSBJPZ_THSFTGKBXH,XLXSBJPZ_BJDWQFZ,XLXSBJPZ_YFJSGS,");
            oERPSQL.Add("	                          XLXSBJPZ_YSCPCLCBGS1,XLXSBJPZ_CPCFXLBZ,XLXSBJPZ_WLQSTZBMIDS,XLXSBJPZ_WLQSTZRGHS,XLXSBJPZ_JGPSTZBMIDS,XLXSBJPZ_JGPSTZRGHS,XLXSBJPZ_YXTZCZBFZR,XLXSBJPZ_BZDPPDY,XLXSBJPZ_FKWLPPTX,");
            oERPSQL.Add("                              XLXSBJPZ_BQKTZZDXJ,XLXSBJPZ_BQKTZBJ,XLXSBJPZ_KHLXRCF,XLXSBJPZ_LXDHCF,XLXSBJPZ_YCJGXGLM,XLXSBJPZ_CPFDCF,XLXSBJPZ_MXTMCBL,XLXSBJPZ_MXFDS,XLXSBJPZ_XYFDSCFBL,XLXSBJPZ_DYFDSCFBL,");
            oERPSQL.Add("                              XLXSBJPZ_JGFKZD,XLXSBJPZ_KHJFKZD,XLXSBJPZ_JGBJGFKZD,XLXSBJPZ_WBBJDJXYS,XLXSBJPZ_QYBJDXTH,XLXSBJPZ_WBBJDDRYZ,XLXSBJPZ_KHMCXSBL,XLXSBJPZ_GXXSBJXDWL,XLXSBJPZ_XHZJSR,XLXSBJPZ_FZNRDRLM,XLXSBJPZ_TJGBFZBLBJ,XLXSBJPZ_ZCCF,XLXSBJPZ_CLJGXSWS ");
            oERPSQL.Add(" from XLXSBJPZ ");
            oERPSQL.Add(" where 1=1 ");
            oERPSQL.ClassId = "CYVILIA_N_XLXSBJ.XLXSBJPZCache";
            oERPSQL.SqlId = "FillData_1";
            DataSet oERPDS = oERPDB.OpenDataSet(oERPSQL);
            if (oERPDS.Tables.Count > 0)
            {
                this.dtXLXSBJPZ = oERPDS.Tables[0];
                // GetPZColumn searches this view with FindRows, so its sort key must stay
                // XLXSBJPZ_MDID.
                this.dvXLXSBJPZBy_MDID = new DataView(this.dtXLXSBJPZ, "", "XLXSBJPZ_MDID", DataViewRowState.CurrentRows);
            }
        }
    }

    /// <summary>
    /// Reads XLXSBJPZ settings for the fixed key ZDFX_MDID. The cache is tried first, then the
    /// database directly.
    /// </summary>
    internal static class ZDFXPZHelper
    {
        public const int ZDFX_MDID = 100860068;

        /// <summary>
        /// 根据菜单ID获取对应配置列的值
        /// </summary>
        public static string GetPZColumn(int iMDID, string sColumn)
        {
            // sColumn is spliced into SQL text by string.Format below, so only names with the
            // XLXSBJPZ_ prefix pass. Every other character must be a letter, digit or underscore;
            // anything else returns an empty string. char.IsLetterOrDigit also accepts non-Latin
            // letters.
            if (string.IsNullOrEmpty(sColumn) || !sColumn.StartsWith("XLXSBJPZ_")) return string.Empty;
            foreach (char ch in sColumn)
            {
                if (!char.IsLetterOrDigit(ch) && ch != '_') return string.Empty;
            }
            // Any exception from the cache or the database is swallowed by the empty catch, and
            // the method then returns an empty string.
            try
            {
                QuoteConfigCache poPZCache = new QuoteConfigCache();
                // When the cache is disabled, control goes straight to the direct query.
                if (poPZCache.CacheEnabled)
                {
                    // GetData's result replaces the new instance, and its views are the ones
                    // searched.
                    poPZCache = (QuoteConfigCache)poPZCache.GetData(null);
                    if (poPZCache.dvXLXSBJPZBy_MDID != null)
                    {
                        // FindRows returns an empty array when no row has this key. The loop then
                        // does nothing and the direct query runs.
                        DataRowView[] rows = poPZCache.dvXLXSBJPZBy_MDID.FindRows(iMDID);
                        for (int i = 0; i < rows.Length; i++)
                        {
                            DataRowView rowPZ = rows[i];
                            // The first matching row that has the column wins. The helpers below
                            // ask for XLXSBJPZ_GGSLCF, XLXSBJPZ_GGSLCFGS and XLXSBJPZ_GGSLCFBL,
                            // and none of these is in QuoteConfigCache's select list. Those calls
                            // therefore always fall through to the direct query.
                            if (rowPZ.Row.Table.Columns.Contains(sColumn))
                                return rowPZ[sColumn].ToString().Trim();
                        }
                    }
                }
                // 缓存没命中就直接查
                TDatabase oPZDB = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder oPZSQL = new SqlBuilder(oPZDB);
                // isnull turns a NULL column into '' so the result reads as an empty string. The
                // key is bound as :pMDID; only the column name is text-formatted.
                oPZSQL.Add(string.Format("select isnull({0},'') as PZVAL from XLXSBJPZ where XLXSBJPZ_MDID=:pMDID", sColumn));
                oPZSQL.ParamByName("pMDID").Value = iMDID;
                DataSet dsPZ = oPZDB.OpenDataSet(oPZSQL);
                // Only the first returned row is read.
                if (dsPZ.Tables.Count > 0 && dsPZ.Tables[0].Rows.Count > 0)
                    return dsPZ.Tables[0].Rows[0]["PZVAL"].ToString().Trim();
            }
            catch { }
            // Covers a bad name, no matching row and a failure alike, so callers cannot tell these
            // cases apart.
            return string.Empty;
        }

        public static bool IsGGSLCFEnabled()
        {
            // True only when the trimmed value is exactly "Y". An empty value, "y" or "N" all give
            // false.
            return GetPZColumn(ZDFX_MDID, "XLXSBJPZ_GGSLCF") == "Y";
        }

        public static double GetGGSLCFGS()
        {
            // Whatever GetPZColumn returns, including the empty string for a missing or failed
            // read, is converted with 0 as the second argument.
            return CMISproConvert.StrToFloat(GetPZColumn(ZDFX_MDID, "XLXSBJPZ_GGSLCFGS"), 0);
        }

        public static double GetGGSLCFBL()
        {

            return CMISproConvert.StrToFloat(GetPZColumn(ZDFX_MDID, "XLXSBJPZ_GGSLCFBL"), 0);
        }
    }
    #endregion
    /// <summary>
    /// Static helpers for the dynamic extension-field form, plus rebuilding of the list-display
    /// summary text of a quote.
    /// </summary>
    public class XLXSBJFJXX
    {
        /// <summary>
        /// 创建款标签
        /// </summary>
        public static void createLabel(TableRow parentControl, string sDYZD, string sMC, int iRow)
        {
            TableCell td = new TableCell();
            td.ColumnSpan = 1;
            // For iRow above 1, the label cell is top-aligned so the label lines up with the first
            // line of a tall multi-line box. iRow of 0 or 1 is only right-aligned.
            if (iRow > 1)
            {
                td.Attributes.Add("align", "right");
                td.Attributes.Add("valign", "top");
            }
            else td.Attributes.Add("align", "right");

            gtLabel lbl = new gtLabel();
            // sDYZD "KZZF01" gives the ID "lblKZZF01" and the text "<name>：" with a full-width
            // colon.
            lbl.ID = "lbl" + sDYZD;
            lbl.Text = sMC + "：";
            lbl.Width = 100;
            td.Controls.Add(lbl);
            parentControl.Cells.Add(td);
        }

        /// <summary>
        /// 创建数值款标签
        /// </summary>
        public static void createNumTextBox(TableRow parentControl, string sDYZD, bool bBT, double fValue, string sJLDW)
        {
            TableCell td = new TableCell();
            td.ColumnSpan = 1;
            td.Attributes.Add("align", "left");
            gtNumTextBox txt = new gtNumTextBox();
            txt.ID = "txt" + sDYZD;
            // Two decimal places are fixed for every numeric field.
            txt.DecimalPlaces = 2;
            txt.Value = fValue;
            txt.Width = 100;
            // The Tag marks the control as required; optional fields leave Tag unset.
            if (bBT) txt.Tag = gtNumTextBox.DTagStates.必填内容;
            td.Controls.Add(txt);

            // sJLDW is trimmed here, so callers must pass a non-null string, using "" when there
            // is no unit. The unit label shares the input's cell.
            if (!sJLDW.Trim().Equals(""))
            {
                gtLabel lbl = new gtLabel();
                lbl.ID = "txtJLDW" + sDYZD;
                lbl.Text = sJLDW;
                td.Controls.Add(lbl);
            }
            parentControl.Cells.Add(td);
        }

        /// <summary>
        /// 创建输入款
        /// </summary>
        public static void createTextBox(TableRow parentControl, string sDYZD, bool bBT, string sValue, int iRow, int iWidth, int iColumnSpan, int itotalWidth)
        {
            TableCell td = new TableCell();
            td.ColumnSpan = 1;
            td.Attributes.Add("align", "left");

            gtTextBox txt = new gtTextBox();
            txt.ID = "txt" + sDYZD;
            txt.Text = sValue;
            // A positive iRow means a multi-line box limited to 4000 characters; otherwise a
            // single-line box is limited to 250.
            if (iRow > 0)
                txt.MaxLength = 4000;
            else
                txt.MaxLength = 250;
            if (bBT) txt.Tag = gtTextBox.DTagStates.必填内容;

            if (iRow > 0)
            {
                txt.TextMode = TextBoxMode.MultiLine;
                // Visible rows are capped at 6. For example, iRow 10 gives 6 and iRow 3 gives 3.
                txt.Rows = iRow > 6 ? 6 : iRow;
                if (itotalWidth > 0)
                {
                    // Leaves 150 pixels for the label column. For example, itotalWidth 800 gives a
                    // 650-pixel box.
                    txt.Width = itotalWidth - 150; 
                }
                else
                {
                    txt.Style.Add("width", "90%"); 
                }
                 // Only multi-line boxes span iColumnSpan columns; single-line boxes keep span 1
                 // and ignore that argument.
                 td.ColumnSpan = iColumnSpan;
                
            }
            else
            {
                // A width of 0 means the default of 120 pixels.
                if (iWidth == 0)
                    txt.Width = 120;
                else
                    txt.Width = iWidth;
            }
            td.Controls.Add(txt);
            parentControl.Cells.Add(td);
        }

        /// <summary>
        /// 创建组合款
        /// </summary>
        public static void createComboBox(TableRow parentControl, string sDYZD, bool bBT, string sValue, string sMJLB, string sMJSQL, int iWidth)
        {
            TableCell td = new TableCell();
            td.ColumnSpan = 1;
            td.Attributes.Add("align", "left");

            gtComboBox cbx = new gtComboBox();
            cbx.ID = "cbx" + sDYZD;
            if (iWidth == 0)
                cbx.Width = 120;
            else
                cbx.Width = iWidth;
            if (bBT) cbx.Tag = gtComboBox.DTagStates.必填内容;
            // A fixed list takes priority over sMJSQL. Entries are split on commas or CRLF, so
            // "A\r\nB,C" gives the items A, B and C. A bare LF is not a separator.
            if (!sMJLB.Trim().Equals(""))
            {
                string[] arr = sMJLB.Trim().Replace("\r\n", ",").Split(',');
                // Optional combos get a blank first item so that no selection stays possible.
                if (!bBT)
                    cbx.Items.Add(new ListItem("", ""));
                foreach (string item in arr)
                {
                    cbx.Items.Add(new ListItem(item, item));
                }
                cbx.ShowValue = false;
            }
            else if (!sMJSQL.Trim().Equals(""))
                TComboBox.SetComboBox("DBERP", cbx, sMJSQL.Trim(), !bBT);
            // Set after the items are loaded so the stored value can match one of them.
            cbx.SelectedValue = sValue;
            td.Controls.Add(cbx);
            parentControl.Cells.Add(td);
        }

        /// <summary>
        /// 创建多选控件
        /// </summary>
        public static void createCheckedDropDownList(TableRow parentControl, string sDYZD, bool bBT, string sValue, string sMJLB, string sMJSQL, int iWidth)
        {
            TableCell td = new TableCell();
            td.ColumnSpan = 1;
            td.Attributes.Add("align", "left");

            gtCheckedDropDownList cbx = new gtCheckedDropDownList();
            cbx.ID = "cbx" + sDYZD;
            if (iWidth == 0)
                cbx.Width = 120;
            else
                cbx.Width = iWidth;
            if (bBT) cbx.Tag = gtCheckedDropDownList.DTagStates.必填内容;
            // Unlike createComboBox, no blank item is added here, even for optional fields.
            if (!sMJLB.Trim().Equals(""))
            {
                string[] arr = sMJLB.Trim().Replace("\r\n", ",").Split(',');
                foreach (string item in arr)
                {
                    cbx.Items.Add(new ListItem(item, item));
                }
                cbx.ShowValue = false;
            }
            else if (!sMJSQL.Trim().Equals(""))
            {
                TDatabase oERPDB = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder oERPSQL = new SqlBuilder(oERPDB);
                oERPSQL.Clear();
                // sMJSQL runs as written. Column 0 gives each item's value and column 1 its text,
                // so the query must return at least two columns.
                oERPSQL.Add(sMJSQL);
                DataSet oERPDS = oERPDB.OpenDataSet(oERPSQL);
                for (int i = 0; i < oERPDS.Tables[0].Rows.Count; i++)
                {
                    cbx.Items.Add(
                        new ListItem(oERPDS.Tables[0].Rows[i][1].ToString().Trim(),
                        oERPDS.Tables[0].Rows[i][0].ToString().Trim()));
                }
            }
            cbx.SelectedValue = sValue;
            td.Controls.Add(cbx);
            parentControl.Cells.Add(td);
        }

        /// <summary>
        /// 创建日期时间控件
        /// </summary>
        public static void createDateTimeTextBox(TableRow parentControl, string sDYZD, bool bBT, string sValue)
        {
            TableCell td = new TableCell();
            td.ColumnSpan = 1;
            td.Attributes.Add("align", "left");

            gtDateTimeTextBox dtx = new gtDateTimeTextBox();
            dtx.ID = "dat" + sDYZD;
            // Date fields have a fixed width of 72 pixels.
            dtx.Width = 72;
            if (bBT) dtx.Tag = gtDateTimeTextBox.DTagStates.必填内容;
            // The stored string goes through CMISproConvert.ConvertDate before it is displayed.
            dtx.Text = CMISproConvert.ConvertDate(sValue);
            td.Controls.Add(dtx);
            parentControl.Cells.Add(td);
        }

        public static void createTableCell(TableRow parentControl, int iColumnSpan,int irow)
        {
            // Adds an empty filler cell. Its label width scales at 100 pixels per spanned column,
            // so a span of 3 gives 300.
            TableCell td = new TableCell();
            td.ColumnSpan = iColumnSpan;
            gtLabel lbl = new gtLabel();
            // The ID is built from irow, so only one filler per row index can exist on a page.
            lbl.ID = "lblKZXXKBG" + irow.ToString().Trim();
            lbl.Text = "";
            lbl.Width = 100 * iColumnSpan;
            td.Controls.Add(lbl);
            parentControl.Cells.Add(td);
        }


        public static void UpdateLBXSFJXX(string sBJDID)
        {
            // Rebuilds XLXSBJD_LBXSFJXX for one quote from its XLXSBJKZXX row and the field
            // settings in XLXSBJKZXXSZ.
            TDatabase oERPDB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder oERPSQL = new SqlBuilder(oERPDB);
            oERPSQL.Clear();
            oERPSQL.Add(" select XLXSBJKZXXSZ_DYZD,XLXSBJKZXXSZ_MC,XLXSBJKZXXSZ_SJLX,XLXSBJKZXXSZ_SRFS,XLXSBJKZXXSZ_MJLB,XLXSBJKZXXSZ_MJSQL ");
            // Only fields whose LBXS flag is 'Y' are used, with NULL counted as 'N'. Ordering by
            // BJSX then BH sets the line order of the text.
            oERPSQL.Add(" from XLXSBJKZXXSZ where isnull(XLXSBJKZXXSZ_LBXS,'N') = 'Y' order by XLXSBJKZXXSZ_BJSX,XLXSBJKZXXSZ_BH ");
            DataSet ods1 = oERPDB.OpenDataSet(oERPSQL);
            // With no flagged fields, nothing is written and the current XLXSBJD_LBXSFJXX value
            // stays as it is.
            if (ods1.Tables[0].Rows.Count > 0)
            {
                string sLBXSQTXX = "";
                oERPSQL.Clear();
                oERPSQL.Add(" select XLXSBJKZXX_BJDID ");
                // Builds the column list KZSZ01–05, KZZF01–10, KZRQ01–05 and KZWB01–05. PadLeft
                // turns 1 into "01".
                for (int i = 1; i <= 5; i++)
                {
                    oERPSQL.Add(" ,XLXSBJKZXX_KZSZ" + i.ToString().PadLeft(2,'0'));
                }
                for (int i = 1; i <= 10; i++)
                {
                    oERPSQL.Add(" ,XLXSBJKZXX_KZZF" + i.ToString().PadLeft(2, '0'));
                }
                for (int i = 1; i <= 5; i++)
                {
                    oERPSQL.Add(" ,XLXSBJKZXX_KZRQ" + i.ToString().PadLeft(2, '0'));
                }
                for (int i = 1; i <= 5; i++)
                {
                    oERPSQL.Add(" ,XLXSBJKZXX_KZWB" + i.ToString().PadLeft(2, '0'));
                }
                oERPSQL.Add(" from XLXSBJKZXX where XLXSBJKZXX_BJDID = :pBJDID ");
                oERPSQL.ParamByName("pBJDID").Value = sBJDID;
                DataSet ods2 = oERPDB.OpenDataSet(oERPSQL);
                // If the quote has no XLXSBJKZXX row, the text stays empty and the update below
                // clears the column.
                if (ods2.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in ods1.Tables[0].Rows)
                    {
                        // Lines are separated by CRLF, with none before the first line.
                        if (!sLBXSQTXX.Equals(""))
                            sLBXSQTXX = sLBXSQTXX + "\r\n";
                        string sDYZD = dr["XLXSBJKZXXSZ_DYZD"].ToString().Trim();
                        string sMC = dr["XLXSBJKZXXSZ_MC"].ToString().Trim();
                        string sSJLX = dr["XLXSBJKZXXSZ_SJLX"].ToString().Trim();
                        string sSRFS = dr["XLXSBJKZXXSZ_SRFS"].ToString().Trim();

                        // sDYZD must name one of the 25 columns selected above, such as KZSZ01.
                        // Any other name makes the DataRow indexer throw.
                        string sValue = ods2.Tables[0].Rows[0]["XLXSBJKZXX_" + sDYZD].ToString().Trim();

                        // For type A, "" and "0" display as blank. Other values are padded to two
                        // decimals, so "3.5" becomes "3.50" and "12" becomes "12.00".
                        if (sSJLX.Equals("A"))
                        {
                            if (sValue.Equals("") || sValue.Equals("0"))
                                sValue = "";
                            else
                                sValue = strPadRight(sValue, 2);
                        }
                        else if (sSJLX.Equals("B"))
                        {
                            // For type B, codes are mapped to names only when SRFS is not "A" and
                            // no fixed list is set. Otherwise the raw stored value is shown.
                            if (!sSRFS.Equals("A"))
                            {
                                string sMJLB = dr["XLXSBJKZXXSZ_MJLB"].ToString().Trim();
                                if (sMJLB.Equals(""))
                                {
                                    string sMJSQL = dr["XLXSBJKZXXSZ_MJSQL"].ToString().Trim();
                                    oERPSQL.Clear();
                                    oERPSQL.Add(sMJSQL);
                                    DataSet ods3 = oERPDB.OpenDataSet(oERPSQL);
                                    if (ods3.Tables[0].Rows.Count > 0)
                                    {
                                        string sMJMC = "";
                                        // Surrounding commas force whole-code matches. For
                                        // example, "1,12" becomes ",1,12,", which matches the
                                        // codes 1 and 12 but not 2. Names come out in query row
                                        // order, not in stored order.
                                        string sValuetemp = "," + sValue + ",";
                                        foreach (DataRow dr2 in ods3.Tables[0].Rows)
                                        {
                                            string sMJDM = dr2[0].ToString().Trim();
                                            string sMJ = dr2[1].ToString().Trim();

                                            if (sValuetemp.Contains("," + sMJDM + ","))
                                            {
                                                if (!sMJMC.Equals(""))
                                                    sMJMC = sMJMC + ",";
                                                sMJMC = sMJMC + sMJ;
                                            }
                                        }
                                        // If the query returns rows but none of them match, the
                                        // value becomes empty. If the query returns no rows, the
                                        // raw codes are kept.
                                        sValue = sMJMC;
                                    }
                                }
                            }
                        }
                        else if (sSJLX.Equals("C"))
                        {
                            // For type C, a non-empty value is parsed and shown as a short date.
                            if (!sValue.Equals(""))
                                sValue = CMISproConvert.StrToDateTime(sValue).ToShortDateString().Trim();
                        }
                        // Appends one line, for example "<name>：3.50".
                        sLBXSQTXX = sLBXSQTXX + sMC + "：" + sValue;
                    }
                }

                oERPSQL.Clear();
                // Both values are bound as parameters.
                oERPSQL.Add(" update XLXSBJD set XLXSBJD_LBXSFJXX = :pLBXSFJXX where XLXSBJD_BJDID = :pBJDID ");
                oERPSQL.ParamByName("pLBXSFJXX").Value = sLBXSQTXX;
                oERPSQL.ParamByName("pBJDID").Value = sBJDID;
                oERPDB.ExecSQL(oERPSQL);
            }
        }

        /// <summary>
        /// Pads the fractional part to at least x digits and never shortens it. For example, "1.5"
        /// with x 2 gives "1.50", "1.234" stays "1.234", and "5" gives "5.00".
        /// </summary>
        public static string strPadRight(string s, int x)
        {
            string result = s;
            // Exactly one dot means a fraction exists; it is right-padded with zeros.
            if (result.Split('.').Length == 2)
            {
                result = result.Split('.')[0] + "." + result.Split('.')[1].PadRight(x, '0');
            }
            else
            {
                String str0 = "0";
                // Without a dot and with x of 0, the string is returned unchanged.
                if (x > 0)
                {
                    str0 = str0.PadRight(x, '0');
                    result = result + "." + str0;
                }
            }
            return result;
        }
    }
}
