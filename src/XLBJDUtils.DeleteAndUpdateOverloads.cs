/*
 * Removes every row tied to one quote ID across the quote's detail tables, its linked
 * foreign-trade quote tables and several related tables. It also provides a chain of UpdateBJDMX
 * overloads, each filling in defaults and forwarding to a longer overload. AfterDeleteBJD reuses
 * one caller-supplied SqlBuilder for every statement and runs each one through the given
 * TDatabase. The foreign-trade child tables are purged using IDs read from XLWBBJDML before that
 * table's own rows are deleted, so that read must come first.
 */
using System;
using System.Data;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO;
using BraraRia.N_PUBLIC;

namespace BraraRia.SalesQuote
{
public partial class XLBJDUtils
{
 /// <summary>
 /// Runs its statements in a fixed order and returns nothing. Every statement filters only by the
 /// quote ID, so an ID that matches nothing leaves all tables unchanged.
 /// </summary>
 public static void AfterDeleteBJD(TDatabase dberp, SqlBuilder SQL, string sBJDID)
 {
	// Each step starts with Clear, so the builder holds only the statement about to run. The first
	// eight tables bind a parameter named after their own column.
	SQL.Clear();
    SQL.Add("delete from XLXSBJDMX where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID");
    SQL.ParamByName("XLXSBJDMX_BJDID").Value = sBJDID;
    dberp.ExecSQL(SQL);
    SQL.Clear();
    SQL.Add("delete from XLXSBJDYZZ0 where XLXSBJDYZZ0_BJDID = :XLXSBJDYZZ0_BJDID ");
    SQL.ParamByName("XLXSBJDYZZ0_BJDID").Value = sBJDID;
    dberp.ExecSQL(SQL);
    SQL.Clear();
    SQL.Add("delete from XLXSBJDMXFD where XLXSBJDMXFD_BJDID = :XLXSBJDMXFD_BJDID ");
    SQL.ParamByName("XLXSBJDMXFD_BJDID").Value = sBJDID;
    dberp.ExecSQL(SQL);
    SQL.Clear();
    SQL.Add("delete from XLXSBJDMXZP where XLXSBJDMXZP_BJDID = :XLXSBJDMXZP_BJDID ");
    SQL.ParamByName("XLXSBJDMXZP_BJDID").Value = sBJDID;
    dberp.ExecSQL(SQL);
    SQL.Clear();
    SQL.Add("delete from XLXSBJDCLCB where XLXSBJDCLCB_BJDID = :XLXSBJDCLCB_BJDID ");
    SQL.ParamByName("XLXSBJDCLCB_BJDID").Value = sBJDID;
    dberp.ExecSQL(SQL);
    SQL.Clear();
    SQL.Add("delete from XLXSBJDJJYZ where XLXSBJDJJYZ_BJDID = :XLXSBJDJJYZ_BJDID ");
    SQL.ParamByName("XLXSBJDJJYZ_BJDID").Value = sBJDID;
    dberp.ExecSQL(SQL);
    SQL.Clear();
    SQL.Add("delete from XLXSBJDCLHQ where XLXSBJDCLHQ_BJDID = :XLXSBJDCLHQ_BJDID");
    SQL.ParamByName("XLXSBJDCLHQ_BJDID").Value = sBJDID;
    dberp.ExecSQL(SQL);
    SQL.Clear();
    SQL.Add("delete from XLXSBJDWLHQ where XLXSBJDWLHQ_BJDID = :XLXSBJDWLHQ_BJDID");
    SQL.ParamByName("XLXSBJDWLHQ_BJDID").Value = sBJDID;
    dberp.ExecSQL(SQL);
    //删除报价单价格明细表
    SQL.Clear();
    // From here on, the parameter is named pBJDID rather than after each column. The name given to
    // ParamByName must match the placeholder in the text just added.
    SQL.Add("delete from XLXSBJDBDMX where XLXSBJDBDMX_BJDID=:pBJDID");
    SQL.ParamByName("pBJDID").Value = sBJDID;
    dberp.ExecSQL(SQL);
    //删除外贸报价单
    string sWBBJDID = string.Empty;
    SQL.Clear();
    // Collects the foreign-trade quote IDs into a comma-joined list, trimming spaces from each
    // value. For example, rows W1 and W2 build "W1,W2,", which TrimEnd turns into "W1,W2".
    SQL.Add("select XLWBBJDML_WBBJDID from XLWBBJDML where XLWBBJDML_BJDID=:pBJDID ");
    SQL.ParamByName("pBJDID").Value = sBJDID;
    DataSet dWBBJD = dberp.OpenDataSet(SQL);
    for (int i = 0; i < dWBBJD.Tables[0].Rows.Count; i++)
    {
        sWBBJDID += dWBBJD.Tables[0].Rows[i][0].ToString().Trim() + ",";
    }
    sWBBJDID = sWBBJDID.TrimEnd(',');
    // With no matching rows the list is empty, and the four deletes are skipped. Here the IDs are
    // put into the statement text through GetWhereEqual instead of being bound as parameters.
    if (!string.IsNullOrEmpty(sWBBJDID))
    {
        SQL.Clear();
        SQL.Add("delete from XLWBBJDLM where " + GetWhereEqual("XLWBBJDLM_WBBJDID", sWBBJDID));
        dberp.ExecSQL(SQL);
        SQL.Clear();
        SQL.Add("delete from XLWBBJDNR where " + GetWhereEqual("XLWBBJDNR_WBBJDID", sWBBJDID));
        dberp.ExecSQL(SQL);
        SQL.Clear();
        SQL.Add("delete from XLWBBJDMX where " + GetWhereEqual("XLWBBJDMX_WBBJDID", sWBBJDID));
        dberp.ExecSQL(SQL);
        SQL.Clear();
        SQL.Add("delete from XLWBBJDMXYZZ where " + GetWhereEqual("XLWBBJDMXYZZ_WBBJDID", sWBBJDID));
        dberp.ExecSQL(SQL);
    }
    SQL.Clear();
    // Runs only after its IDs were used above. Deleting these rows first would leave nothing to
    // look up for the child tables.
    SQL.Add("delete from XLWBBJDML where XLWBBJDML_BJDID=:pBJDID");
    SQL.ParamByName("pBJDID").Value = sBJDID;
    dberp.ExecSQL(SQL);
    SQL.Clear();
    SQL.Add("delete from XLXSBJDYZZC where XLXSBJDYZZC_BJDID=:pBJDID");
    SQL.ParamByName("pBJDID").Value = sBJDID;
    dberp.ExecSQL(SQL);
    SQL.Clear();
    SQL.Add("delete from XLXSBJZDCZ where XLXSBJZDCZ_BJDID = :pBJDID");
    SQL.ParamByName("pBJDID").Value = sBJDID;
    dberp.ExecSQL(SQL);

    SQL.Clear();
    SQL.Add("delete from XLXSBJKZXX where XLXSBJKZXX_BJDID = :pBJDID ");
    SQL.ParamByName("pBJDID").Value = sBJDID;
    dberp.ExecSQL(SQL);

    SQL.Clear();
    SQL.Add("delete from XLXSBJDGYJD where XLXSBJDGYJD_BJDID = :pBJDID ");
    SQL.ParamByName("pBJDID").Value = sBJDID;
    dberp.ExecSQL(SQL);

    SQL.Clear();
    SQL.Add("delete from XLXSBJFKCFMX where XLXSBJFKCFMX_BJDID = :pBJDID ");
    SQL.ParamByName("pBJDID").Value = sBJDID;
    dberp.ExecSQL(SQL);

    SQL.Clear();
    SQL.Add("delete from BJDCLYLBL where BJDCLYLBL_BJDID = :pBJDID ");
    SQL.ParamByName("pBJDID").Value = sBJDID;
    dberp.ExecSQL(SQL);

    SQL.Clear();
    SQL.Add("delete from CLYLZDFP where CLYLZDFP_BJDID = :pBJDID ");
    SQL.ParamByName("pBJDID").Value = sBJDID;
    dberp.ExecSQL(SQL);

    SQL.Clear();
    // These two tables keep their rows; only their quote link is set to an empty string.
    SQL.Add("update XLXSBJAIWDJXRW set XLXSBJAIWDJXRW_BJDID = '' where XLXSBJAIWDJXRW_BJDID = :pBJDID ");
    SQL.ParamByName("pBJDID").Value = sBJDID;
    dberp.ExecSQL(SQL);

    SQL.Clear();
    SQL.Add("update XLXSBJAIWD set XLXSBJAIWD_BJDID = '' where XLXSBJAIWD_BJDID = :pBJDID ");
    SQL.ParamByName("pBJDID").Value = sBJDID;
    dberp.ExecSQL(SQL);

    //删除值变成本件数目呈报
    SQL.Clear();
    SQL.Add("delete from BJDLJZSBJRCBLM where BJDLJZSBJRCBLM_BJDID=:pBJDID");
    SQL.ParamByName("pBJDID").Value = sBJDID;
    dberp.ExecSQL(SQL);

    //签报会签时，报价单范本生成的SPD删除时也需要删除SPD详细
    SQL.Clear();
    // Matches the quote ID against the document number column, limited to rows whose document type
    // is XSBJ.
    SQL.Add("delete from XLJXMX where XLJXMX_XLJXDH = :pBJDID and XLJXMX_XLJXDJ='XSBJ'");
    SQL.ParamByName("pBJDID").Value = sBJDID;
    dberp.ExecSQL(SQL);
 }

 public static void UpdateBJDMX(TDatabase dberp, SqlBuilder SQL, string sBJFLID, string sBJDID, int tmpXSWS, string sJCLLX, string sLJJCLLX, string sCPBJMRXSWS)
 {
	 // Shortest form: sXHList becomes "" and minBJDXH becomes 0. The 10-argument overload then
	 // adds its own defaults.
	 XLBJDUtils.UpdateBJDMX(dberp, SQL, sBJFLID, sBJDID, tmpXSWS, sJCLLX, sLJJCLLX, sCPBJMRXSWS, "", 0);
 }
 
 public static void UpdateBJDMX(TDatabase dberp, SqlBuilder SQL, string sBJFLID, string sBJDID, int tmpXSWS, 
        string sJCLLX, string sLJJCLLX, string sCPBJMRXSWS, DateTime tWHSJCondition)
 {
	 // Passes the date through but fixes sXHList to "", minBJDXH to 0, the three flags to false
	 // and sTLcpList to "". It goes straight to the 15-argument form.
	 XLBJDUtils.UpdateBJDMX(dberp, SQL, sBJFLID, sBJDID, tmpXSWS, sJCLLX, sLJJCLLX, sCPBJMRXSWS, "", 0, 
		false, false, false, "", tWHSJCondition);
 }

 public static void UpdateBJDMX(TDatabase dberp, SqlBuilder SQL, string sBJFLID, string sBJDID, int tmpXSWS, string sJCLLX, string sLJJCLLX, string sCPBJMRXSWS, string sXHList, int minBJDXH)
 {
	 // Defaults bYBJ, bWG and bFWG to false and sTLcpList to an empty string.
	 XLBJDUtils.UpdateBJDMX(dberp, SQL, sBJFLID, sBJDID, tmpXSWS, sJCLLX, sLJJCLLX, sCPBJMRXSWS, sXHList, minBJDXH, 
		false, false, false, "");
 }
 
 public static void UpdateBJDMX(TDatabase dberp, SqlBuilder SQL, string sBJFLID, string sBJDID, int tmpXSWS, 
    string sJCLLX, string sLJJCLLX, string sCPBJMRXSWS, string sXHList, int minBJDXH, bool bYBJ, bool bWG, bool bFWG, string sTLcpList)
 {
	 // Supplies DateTime.MinValue as the date condition when the caller gives none.
	 XLBJDUtils.UpdateBJDMX(dberp, SQL, sBJFLID, sBJDID, tmpXSWS, sJCLLX, sLJJCLLX, sCPBJMRXSWS, 
	 sXHList, minBJDXH, bYBJ, bWG, bFWG, sTLcpList, DateTime.MinValue);
 }
 
 /*
  添加过滤条件
 */
 public static void UpdateBJDMX(TDatabase dberp, SqlBuilder SQL, string sBJFLID, string sBJDID, int tmpXSWS, 
    string sJCLLX, string sLJJCLLX, string sCPBJMRXSWS, string sXHList, int minBJDXH, bool bYBJ, bool bWG, 
    bool bFWG, string sTLcpList, DateTime tWHSJCondition)
 {
	// Adds bYLZD as false.
	XLBJDUtils.UpdateBJDMX(dberp, SQL, sBJFLID, sBJDID, tmpXSWS, sJCLLX, sLJJCLLX, sCPBJMRXSWS, 
	sXHList, minBJDXH, bYBJ, bWG, bFWG, sTLcpList, tWHSJCondition, false);
 }
 
 public static void UpdateBJDMX(TDatabase dberp, SqlBuilder SQL, string sBJFLID, string sBJDID, int tmpXSWS, 
    string sJCLLX, string sLJJCLLX, string sCPBJMRXSWS, string sXHList, int minBJDXH, bool bYBJ, bool bWG, 
    bool bFWG, string sTLcpList, DateTime tWHSJCondition, bool bYLZD)
 {
	// Adds a trailing 0 and hands every argument to the 17-argument overload, which ends this
	// chain.
	XLBJDUtils.UpdateBJDMX(dberp, SQL, sBJFLID, sBJDID, tmpXSWS, sJCLLX, sLJJCLLX, sCPBJMRXSWS, 
	sXHList, minBJDXH, bYBJ, bWG, bFWG, sTLcpList, tWHSJCondition, bYLZD, 0);
 }
 }
}
