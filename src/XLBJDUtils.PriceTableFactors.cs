/*
 * Reads pricing factor values for quote lines from the DBERP database. Each method opens that
 * database, builds a parameterised query with SqlBuilder, runs it with OpenDataSet and reads only
 * Tables[0]. The Dictionary methods map a trimmed factor id (YZID) to a double value. They keep
 * only factors of model 'JZJ' that XLXSJGBYZ lists for the given table id (sJGEJGBID), and the
 * first row seen for an id wins. GetMaxYZZB returns a discount cap as a string and scales it by a
 * ratio the caller passes in, which GetHSBL can produce. No state is shared between calls, so they
 * can be made in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraraRia.N_MISPRO.Control;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Model;
using BraraRia.N_MISPRO.Utility;
using System.Data;


namespace BraraRia.SalesQuote
{
  /// <summary>
  /// 本类与项目组件 XLBJD 配合使用
  /// </summary>
  public partial class XLBJDUtils
  {
    /// <summary>
    /// 获取最大折扣折让百分比
    /// </summary>
    public static string GetMaxYZZB(string sSYDWID, string sYZID, double dHSBL)
    {
      // Reads the cap (MAXC) and its pricing mode (JJFS) for one factor and one unit, limited to
      // model 'BJD' and TJYS 'B'. Only the first returned row is used.
      TDatabase DB = TContextDatabases.GetDatabase("DBERP");
      SqlBuilder SQL = new SqlBuilder(DB);
      SQL.Clear();
      SQL.Add("select XLXSBJDYZZB_MAXC,XLXSTZYZ_JJFS from XLXSBJDYZZB ");
      SQL.Add(" left join XLXSTZYZ on XLXSTZYZ_JGBID=XLXSBJDYZZB_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZB_YZID ");
      SQL.Add(" where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_YZID=:pYZID and XLXSTZYZ_TJYS='B' and XLXSBJDYZZB_SYDWID=:pSYDWID ");
      SQL.ParamByName("pYZID").Value = sYZID;
      SQL.ParamByName("pSYDWID").Value = sSYDWID;
      DataSet Query = DB.OpenDataSet(SQL);


      // No matching row, or an empty cap in the first column, both give "". Callers must treat ""
      // as no limit set, not as zero.
      if (Query.Tables[0].Rows.Count > 0)
      {
        if (string.IsNullOrEmpty(Query.Tables[0].Rows[0][0].ToString().Trim()))
          return "";
        else
        {
          // When JJFS is "JJ" the cap is scaled by the conversion ratio. For example, MAXC 10 with
          // dHSBL 2.5 returns "25"; with any other JJFS it stays "10".
          double dmaxvalue = CMISproConvert.StrToFloat(Query.Tables[0].Rows[0][0].ToString().Trim());
          if (Query.Tables[0].Rows[0]["XLXSTZYZ_JJFS"].ToString().Trim() == "JJ")
            dmaxvalue *= dHSBL;

          // double.ToString uses the current culture, so callers that parse this string back
          // should use the same culture.
          return dmaxvalue.ToString();
        }
      }
      else
        return "";
    }

    /// <summary>
    /// 获取价格单位定额单位的换算比例
    /// </summary>
    public static double GetHSBL(string sBJDJLDW, string sBJU003, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID)
    {
      // Picks one of the GetJLDWHSBL_JG overloads. An empty model id uses the two-unit form. When
      // both units are in BaseUnitList, the model, spec, XLBZID and grade are also passed. Any
      // other case uses the two-unit form again.
      double dHSBL = 1.0;
      // sXLXHID, sBJU003 and sBJDJLDW must not be null: Equals and ToUpper are instance calls and
      // would throw.
      if (sXLXHID.Equals(""))
      {//玻璃的换算单独获取
        dHSBL = GetJLDWHSBL_JG(sBJU003, sBJDJLDW);
      }
      else if (BaseUnitList.IndexOf(sBJU003.ToUpper()) >= 0 && BaseUnitList.IndexOf(sBJDJLDW.ToUpper()) >= 0)
      {//特殊处理 如果拷贝单位KG M T互转根据具体型号规格壁厚得出具体换算比例  
        // sBJU003 is passed both as the first argument and again as the third.
        dHSBL = GetJLDWHSBL_JG(sBJU003, sBJDJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
      }
      else
      {
        dHSBL = GetJLDWHSBL_JG(sBJU003, sBJDJLDW);
      }
      // A zero ratio becomes 1, so a missing conversion leaves amounts unchanged instead of
      // multiplying them to zero.
      return dHSBL == 0 ? 1 : dHSBL;
    }

    //取得结构比参数值【按框】
    public static Dictionary<string,double> GetBasePriceItems(string sJGEJGBID)
    {
      // Base factor values for a table id, with no product conditions. The rows come ordered by
      // YZID.
      TDatabase DB = TContextDatabases.GetDatabase("DBERP");
      SqlBuilder SQL = new SqlBuilder(DB);
      SQL.Add("select XLXSJGBYZZ_YZID,XLXSJGBYZZ_YZZ from XLXSJGBYZZ,XLXSTZYZ ");
      SQL.Add(" where XLXSTZYZ_JGBID=XLXSJGBYZZ_JGBID and XLXSTZYZ_YZID=XLXSJGBYZZ_YZID and XLXSTZYZ_MXBH='JZJ' ");
      SQL.Add(" and exists ( select 1 from XLXSJGBYZ where XLXSJGBYZ_JGBID =:pJGEJGBID and XLXSJGBYZ_YZID = XLXSTZYZ_YZID) ");
      SQL.Add(" order by XLXSJGBYZZ_YZID");
      SQL.ParamByName("pJGEJGBID").Value = sJGEJGBID;
      DataSet Query = DB.OpenDataSet(SQL);

      Dictionary<string, double> Arrjgbyzz = new Dictionary<string, double>();
      for (int i = 0; i < Query.Tables[0].Rows.Count; i++)
      {
        // A YZID that appears in more than one row keeps the value of its first row; later rows
        // are ignored instead of making Add throw.
        if (!Arrjgbyzz.ContainsKey(Query.Tables[0].Rows[i]["XLXSJGBYZZ_YZID"].ToString().Trim()))
        {
          Arrjgbyzz.Add(Query.Tables[0].Rows[i]["XLXSJGBYZZ_YZID"].ToString().Trim(), CMISproConvert.StrToFloat(Query.Tables[0].Rows[i]["XLXSJGBYZZ_YZZ"].ToString()));
        }
      }
      return Arrjgbyzz;
    }

    //取得结构比参数值【按型号批量干涉参数】 = 型号+系列规格+壁厚级别+玻璃代替级别
    public static Dictionary<string, double> GetPriceItemsByGoodsSpec(string sJGEJGBID, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID)
    {
      // Factor values that match exactly on model, spec, XLBZID and grade. The spec is matched
      // through the XLXSBJXLGGTHB substitution table, not against XLXSJGBYZZ1_XLGGID directly.
      TDatabase DB = TContextDatabases.GetDatabase("DBERP");
      SqlBuilder SQL = new SqlBuilder(DB);
      SQL.Add("select XLXSJGBYZZ1_YZID,XLXSJGBYZZ1_YZZ from XLXSJGBYZZ1");
      // Each factor row's spec id is joined to its substitute rows. The where clause then filters
      // on XLGGIDCH, so only rows whose substitute equals the argument remain.
      SQL.Add(" left join XLXSBJXLGGTHB XLXSBJXLGGTHB_YZZ1 on XLXSBJXLGGTHB_YZZ1.XLXSBJXLGGTHB_XLGGID=XLXSJGBYZZ1_XLGGID");
      SQL.Add(" ,XLXSTZYZ");
      SQL.Add(" where XLXSTZYZ_JGBID=XLXSJGBYZZ1_JGBID and XLXSTZYZ_YZID=XLXSJGBYZZ1_YZID and XLXSTZYZ_MXBH='JZJ'");
      SQL.Add("   and exists(select 1 from XLXSJGBYZ where XLXSJGBYZ_JGBID =:pJGEJGBID and XLXSJGBYZ_YZID = XLXSTZYZ_YZID)");
      SQL.Add("   and XLXSJGBYZZ1_XLXHID =:pXLXHID  ");
      SQL.Add("   and XLXSBJXLGGTHB_YZZ1.XLXSBJXLGGTHB_XLGGIDCH=:pXLGGID  ");
      SQL.Add("   and XLXSJGBYZZ1_XLBZID =:pXLBZID  ");
      SQL.Add("   and XLXSJGBYZZ1_DYDJID =:pDYDJID  ");
      SQL.Add(" order by XLXSJGBYZZ1_YZID");
      SQL.ParamByName("pJGEJGBID").Value = sJGEJGBID;
      SQL.ParamByName("pXLXHID").Value = sXLXHID;
      // '*' in the caller's spec is changed to '×' before matching. For example, "3*2.5" is looked
      // up as "3×2.5".
      SQL.ParamByName("pXLGGID").Value = sXLGGID.Replace('*', '×');
      SQL.ParamByName("pXLBZID").Value = sXLBZID;
      SQL.ParamByName("pDYDJID").Value = sDYDJID;
      DataSet Query = DB.OpenDataSet(SQL);

      Dictionary<string, double> Arrjgbyzz = new Dictionary<string, double>();
      for (int i = 0; i < Query.Tables[0].Rows.Count; i++)
      {
        if (!Arrjgbyzz.ContainsKey(Query.Tables[0].Rows[i]["XLXSJGBYZZ1_YZID"].ToString().Trim()))
        {
          Arrjgbyzz.Add(Query.Tables[0].Rows[i]["XLXSJGBYZZ1_YZID"].ToString().Trim(), CMISproConvert.StrToFloat(Query.Tables[0].Rows[i]["XLXSJGBYZZ1_YZZ"].ToString()));
        }
      }
      return Arrjgbyzz;
    }

    //取得结构比参数值【按典设生产系列】 = 断热材料类别+系列型号密封方式+周长或面积
    public static Dictionary<string, double> GetPriceItemsByCategory(string sJGEJGBID, string sXSQYID, string sXLXHID, string fZXJM)
    {
      // Builds the values for one model in tiers of specificity. The rows are limited to the
      // model's DTCLID (read from XLXHB) and the sales area sXSQYID. fZXJM is a numeric string.
      Dictionary<string, double> Arrjgbyzz = new Dictionary<string, double>(); Arrjgbyzz.Clear();
      //先按 型号+周长或面积 找 ；再按型号找 ；再按周长或面积 找 ；再按照大小找 

      TDatabase DB = TContextDatabases.GetDatabase("DBERP");
      SqlBuilder SQL = new SqlBuilder(DB);
      SQL.Add("select XLXSJGBYZZ3_YZZ,XLXSJGBYZZ3_YZID, ");
      // PX ranks each row. 1 means both model and ZXJM are set, 2 model only, 3 ZXJM only, 4
      // neither. A blank here is a single space, not NULL; a NULL column makes PX NULL, and that
      // row matches no branch below.
      SQL.Add(" case  WHEN XLXSJGBYZZ3_XLXHID<>' ' and XLXSJGBYZZ3_ZXJM<>0 then 1 ");
      SQL.Add("   WHEN XLXSJGBYZZ3_XLXHID<>' ' and XLXSJGBYZZ3_ZXJM=0 then 2 ");
      SQL.Add("   WHEN XLXSJGBYZZ3_XLXHID=' ' and XLXSJGBYZZ3_ZXJM<>0 then 3 ");
      SQL.Add("   WHEN XLXSJGBYZZ3_XLXHID=' ' and XLXSJGBYZZ3_ZXJM=0 then 4 ");
      SQL.Add("   END AS PX,XLXSJGBYZZ3_XLXHID,XLXSJGBYZZ3_ZXJM ");
      SQL.Add("   from XLXSJGBYZZ3,XLXSTZYZ ");
      SQL.Add(" where XLXSTZYZ_JGBID=XLXSJGBYZZ3_JGBID and XLXSTZYZ_YZID=XLXSJGBYZZ3_YZID and XLXSTZYZ_MXBH='JZJ'");
      SQL.Add("   and exists(select 1 from XLXSJGBYZ where XLXSJGBYZ_JGBID =:pJGEJGBID and XLXSJGBYZ_YZID = XLXSTZYZ_YZID)");
      SQL.Add("   and XLXSJGBYZZ3_DTCLID=(select XLXHB_DTCLID from XLXHB where XLXHB_XLXHID=:pXLXHID) ");
      SQL.Add("   and XLXSJGBYZZ3_XSQYID=:pXSQYID ");
      // Sorting by PX first puts more specific rows before general ones. Together with the
      // first-wins rule below, a specific value overrides a general one for the same YZID.
      SQL.Add(" order by PX,XLXSJGBYZZ3_YZID");
      SQL.ParamByName("pJGEJGBID").Value = sJGEJGBID;
      SQL.ParamByName("pXLXHID").Value = sXLXHID;
      SQL.ParamByName("pXSQYID").Value = sXSQYID;
      DataSet Query = DB.OpenDataSet(SQL);



      // Each row goes into exactly one PX branch and is added only if its filled columns match the
      // arguments. A non-matching specific row does not block a general one. Example: a factor
      // with a PX 1 row at ZXJM 95 worth 1.2 and a PX 4 row worth 1.0 gives 1.2 for fZXJM "95" and
      // 1.0 for "120".
      for (int i = 0; i < Query.Tables[0].Rows.Count; i++)
      {
        if (Query.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("1"))
        {
          // ZXJM is compared as a number, so "95.0" in the table matches "95" from the caller.
          if (Query.Tables[0].Rows[i]["XLXSJGBYZZ3_XLXHID"].ToString().Trim().Equals(sXLXHID) && CMISproConvert.StrToFloat(Query.Tables[0].Rows[i]["XLXSJGBYZZ3_ZXJM"].ToString()) == CMISproConvert.StrToFloat(fZXJM))
          {
            if(!Arrjgbyzz.ContainsKey(Query.Tables[0].Rows[i]["XLXSJGBYZZ3_YZID"].ToString().Trim()))
              Arrjgbyzz.Add(Query.Tables[0].Rows[i]["XLXSJGBYZZ3_YZID"].ToString().Trim(), CMISproConvert.StrToFloat(Query.Tables[0].Rows[i]["XLXSJGBYZZ3_YZZ"].ToString()));
          }
        }
        if (Query.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("2"))
        {
          if (Query.Tables[0].Rows[i]["XLXSJGBYZZ3_XLXHID"].ToString().Trim().Equals(sXLXHID))
          {
            if(!Arrjgbyzz.ContainsKey(Query.Tables[0].Rows[i]["XLXSJGBYZZ3_YZID"].ToString().Trim()))
              Arrjgbyzz.Add(Query.Tables[0].Rows[i]["XLXSJGBYZZ3_YZID"].ToString().Trim(), CMISproConvert.StrToFloat(Query.Tables[0].Rows[i]["XLXSJGBYZZ3_YZZ"].ToString()));
          }
        }
        if (Query.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("3"))
        {
          if (CMISproConvert.StrToFloat(Query.Tables[0].Rows[i]["XLXSJGBYZZ3_ZXJM"].ToString()) == CMISproConvert.StrToFloat(fZXJM))
          {
            if(!Arrjgbyzz.ContainsKey(Query.Tables[0].Rows[i]["XLXSJGBYZZ3_YZID"].ToString().Trim()))
              Arrjgbyzz.Add(Query.Tables[0].Rows[i]["XLXSJGBYZZ3_YZID"].ToString().Trim(), CMISproConvert.StrToFloat(Query.Tables[0].Rows[i]["XLXSJGBYZZ3_YZZ"].ToString()));
          }
        }
        // PX 4 rows have no conditions and act as the default for any factor that no earlier tier
        // filled.
        if (Query.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("4"))
        {
          if (!Arrjgbyzz.ContainsKey(Query.Tables[0].Rows[i]["XLXSJGBYZZ3_YZID"].ToString().Trim()))
            Arrjgbyzz.Add(Query.Tables[0].Rows[i]["XLXSJGBYZZ3_YZID"].ToString().Trim(), CMISproConvert.StrToFloat(Query.Tables[0].Rows[i]["XLXSJGBYZZ3_YZZ"].ToString()));
        }
      }




      return Arrjgbyzz;
    }

    //取得结构比参数值【按型号 + 周长或面积 + 典设材料代替级别 + 型芯结构】
    public static Dictionary<string, double> GetPriceItemsByGradeAndUnit(string sJGEJGBID, string sXLXHID, string sDYDJID, string sXXJGID, string fZXJM)
    {
      // Tiered lookup for one model whose ZXJM range contains fZXJM. The tiers rank rows by
      // whether DYDJID and XXJGID are filled, using the same space-as-blank rule.
      Dictionary<string, double> Arrjgbyzz = new Dictionary<string, double>(); Arrjgbyzz.Clear();

      TDatabase DB = TContextDatabases.GetDatabase("DBERP");
      SqlBuilder SQL = new SqlBuilder(DB);
      SQL.Add("select XLXSJGBYZZ4_YZZ,XLXSJGBYZZ4_YZID, ");
      SQL.Add(" case  WHEN XLXSJGBYZZ4_DYDJID<>' ' and XLXSJGBYZZ4_XXJGID<>' ' then 1 ");
      SQL.Add("   WHEN XLXSJGBYZZ4_DYDJID<>' ' and XLXSJGBYZZ4_XXJGID=' ' then 2 ");
      SQL.Add("   WHEN XLXSJGBYZZ4_DYDJID=' ' and XLXSJGBYZZ4_XXJGID<>' ' then 3 ");
      SQL.Add("   WHEN XLXSJGBYZZ4_DYDJID=' ' and XLXSJGBYZZ4_XXJGID=' ' then 4 ");
      SQL.Add("   END AS PX,XLXSJGBYZZ4_DYDJID,XLXSJGBYZZ4_XXJGID ");
      SQL.Add("   from XLXSJGBYZZ4,XLXSTZYZ ");
      SQL.Add(" where XLXSTZYZ_JGBID=XLXSJGBYZZ4_JGBID and XLXSTZYZ_YZID=XLXSJGBYZZ4_YZID and XLXSTZYZ_MXBH='JZJ'");
      SQL.Add("   and exists(select 1 from XLXSJGBYZ where XLXSJGBYZ_JGBID =:pJGEJGBID and XLXSJGBYZ_YZID = XLXSTZYZ_YZID)");
      SQL.Add("   and XLXSJGBYZZ4_XLXHID=:pXLXHID ");
      // The range is inclusive, and an upper bound of 0 means no upper bound. For example, XX 10
      // with SX 0 matches ZXJM 95, and XX 10 with SX 50 does not.
      SQL.Add("   and XLXSJGBYZZ4_ZXJMXX<=:pZXJM and ((XLXSJGBYZZ4_ZXJMSX<>0 and XLXSJGBYZZ4_ZXJMSX>=:pZXJM) or XLXSJGBYZZ4_ZXJMSX=0)");
      SQL.Add(" order by PX,XLXSJGBYZZ4_YZID");
      SQL.ParamByName("pJGEJGBID").Value = sJGEJGBID;
      SQL.ParamByName("pXLXHID").Value = sXLXHID;
      SQL.ParamByName("pZXJM").Value = CMISproConvert.StrToFloat(fZXJM);
      DataSet Query = DB.OpenDataSet(SQL);


      // The same first-wins tier walk as the category lookup. PX 1 needs both grade and XXJGID to
      // match, 2 the grade only, 3 XXJGID only, and 4 is unconditional.
      for (int i = 0; i < Query.Tables[0].Rows.Count; i++)
      {
        if (Query.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("1"))
        {
          if (Query.Tables[0].Rows[i]["XLXSJGBYZZ4_DYDJID"].ToString().Trim().Equals(sDYDJID) && Query.Tables[0].Rows[i]["XLXSJGBYZZ4_XXJGID"].ToString().Trim().Equals(sXXJGID))
          {
            if (!Arrjgbyzz.ContainsKey(Query.Tables[0].Rows[i]["XLXSJGBYZZ4_YZID"].ToString().Trim()))
              Arrjgbyzz.Add(Query.Tables[0].Rows[i]["XLXSJGBYZZ4_YZID"].ToString().Trim(), CMISproConvert.StrToFloat(Query.Tables[0].Rows[i]["XLXSJGBYZZ4_YZZ"].ToString()));
          }
        }
        if (Query.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("2"))
        {
          if (Query.Tables[0].Rows[i]["XLXSJGBYZZ4_DYDJID"].ToString().Trim().Equals(sDYDJID))
          {
            if (!Arrjgbyzz.ContainsKey(Query.Tables[0].Rows[i]["XLXSJGBYZZ4_YZID"].ToString().Trim()))
              Arrjgbyzz.Add(Query.Tables[0].Rows[i]["XLXSJGBYZZ4_YZID"].ToString().Trim(), CMISproConvert.StrToFloat(Query.Tables[0].Rows[i]["XLXSJGBYZZ4_YZZ"].ToString()));
          }
        }
        if (Query.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("3"))
        {
          if (Query.Tables[0].Rows[i]["XLXSJGBYZZ4_XXJGID"].ToString().Trim().Equals(sXXJGID))
          {
            if(!Arrjgbyzz.ContainsKey(Query.Tables[0].Rows[i]["XLXSJGBYZZ4_YZID"].ToString().Trim()))
              Arrjgbyzz.Add(Query.Tables[0].Rows[i]["XLXSJGBYZZ4_YZID"].ToString().Trim(), CMISproConvert.StrToFloat(Query.Tables[0].Rows[i]["XLXSJGBYZZ4_YZZ"].ToString()));
          }
        }
        if (Query.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("4"))
        {
          if (!Arrjgbyzz.ContainsKey(Query.Tables[0].Rows[i]["XLXSJGBYZZ4_YZID"].ToString().Trim()))
            Arrjgbyzz.Add(Query.Tables[0].Rows[i]["XLXSJGBYZZ4_YZID"].ToString().Trim(), CMISproConvert.StrToFloat(Query.Tables[0].Rows[i]["XLXSJGBYZZ4_YZZ"].ToString()));
        }
      }

      return Arrjgbyzz;
    }

    //取得结构比参数值【按系列 + 规格 + 典设材料代替级别 = （型号+系列规格+执行标准+典设材料代替级别） 】
    public static Dictionary<string, double> GetPriceItemsBySpecAndGrade(string sJGEJGBID, string sXLXHID, string sXLGGID, string sDYDJID)
    {
      // Tiered lookup for one model. It ranks rows by whether spec (XLGGID) and grade (DYDJID) are
      // filled, and walks them with the same first-wins order.
      Dictionary<string, double> Arrjgbyzz = new Dictionary<string, double>(); Arrjgbyzz.Clear();

      TDatabase DB = TContextDatabases.GetDatabase("DBERP");
      SqlBuilder SQL = new SqlBuilder(DB);
      SQL.Add("select XLXSJGBYZZ9_YZZ,XLXSJGBYZZ9_YZID, ");
      SQL.Add(" case  WHEN XLXSJGBYZZ9_XLGGID<>' ' and XLXSJGBYZZ9_DYDJID<>' ' then 1 ");
      SQL.Add("   WHEN XLXSJGBYZZ9_XLGGID<>' ' and XLXSJGBYZZ9_DYDJID=' ' then 2 ");
      SQL.Add("   WHEN XLXSJGBYZZ9_XLGGID=' ' and XLXSJGBYZZ9_DYDJID<>' ' then 3 ");
      SQL.Add("   WHEN XLXSJGBYZZ9_XLGGID=' ' and XLXSJGBYZZ9_DYDJID=' ' then 4 ");
      SQL.Add("   END AS PX,XLXSJGBYZZ9_XLGGID,XLXSJGBYZZ9_DYDJID ");
      SQL.Add("   from XLXSJGBYZZ9,XLXSTZYZ ");
      SQL.Add(" where XLXSTZYZ_JGBID=XLXSJGBYZZ9_JGBID and XLXSTZYZ_YZID=XLXSJGBYZZ9_YZID and XLXSTZYZ_MXBH='JZJ'");
      SQL.Add("   and exists(select 1 from XLXSJGBYZ where XLXSJGBYZ_JGBID =:pJGEJGBID and XLXSJGBYZ_YZID = XLXSTZYZ_YZID)");
      SQL.Add("   and XLXSJGBYZZ9_XLXHID=:pXLXHID ");
      SQL.Add(" order by PX,XLXSJGBYZZ9_YZID");
      SQL.ParamByName("pJGEJGBID").Value = sJGEJGBID;
      SQL.ParamByName("pXLXHID").Value = sXLXHID;
      DataSet Query = DB.OpenDataSet(SQL);


      for (int i = 0; i < Query.Tables[0].Rows.Count; i++)
      {
        if (Query.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("1"))
        {
          // sXLGGID is compared as passed, with no '*' to '×' change and no substitution table,
          // unlike GetPriceItemsByGoodsSpec and GetPriceItemsWithWeight.
          if (Query.Tables[0].Rows[i]["XLXSJGBYZZ9_XLGGID"].ToString().Trim().Equals(sXLGGID) && Query.Tables[0].Rows[i]["XLXSJGBYZZ9_DYDJID"].ToString().Trim().Equals(sDYDJID))
          {
            if(!Arrjgbyzz.ContainsKey(Query.Tables[0].Rows[i]["XLXSJGBYZZ9_YZID"].ToString().Trim()))
              Arrjgbyzz.Add(Query.Tables[0].Rows[i]["XLXSJGBYZZ9_YZID"].ToString().Trim(), CMISproConvert.StrToFloat(Query.Tables[0].Rows[i]["XLXSJGBYZZ9_YZZ"].ToString()));
          }
        }
        if (Query.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("2"))
        {
          if (Query.Tables[0].Rows[i]["XLXSJGBYZZ9_XLGGID"].ToString().Trim().Equals(sXLGGID))
          {
            if(!Arrjgbyzz.ContainsKey(Query.Tables[0].Rows[i]["XLXSJGBYZZ9_YZID"].ToString().Trim()))
              Arrjgbyzz.Add(Query.Tables[0].Rows[i]["XLXSJGBYZZ9_YZID"].ToString().Trim(), CMISproConvert.StrToFloat(Query.Tables[0].Rows[i]["XLXSJGBYZZ9_YZZ"].ToString()));
          }
        }
        if (Query.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("3"))
        {
          if (Query.Tables[0].Rows[i]["XLXSJGBYZZ9_DYDJID"].ToString().Trim().Equals(sDYDJID))
          {
            if(!Arrjgbyzz.ContainsKey(Query.Tables[0].Rows[i]["XLXSJGBYZZ9_YZID"].ToString().Trim()))
              Arrjgbyzz.Add(Query.Tables[0].Rows[i]["XLXSJGBYZZ9_YZID"].ToString().Trim(), CMISproConvert.StrToFloat(Query.Tables[0].Rows[i]["XLXSJGBYZZ9_YZZ"].ToString()));
          }
        }
        if (Query.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("4"))
        {
          if(!Arrjgbyzz.ContainsKey(Query.Tables[0].Rows[i]["XLXSJGBYZZ9_YZID"].ToString().Trim()))
            Arrjgbyzz.Add(Query.Tables[0].Rows[i]["XLXSJGBYZZ9_YZID"].ToString().Trim(), CMISproConvert.StrToFloat(Query.Tables[0].Rows[i]["XLXSJGBYZZ9_YZZ"].ToString()));
        }
      }

      return Arrjgbyzz;
    }

    //取得结构比参数值【按屏蔽导热条系数 = （型号+屏蔽导热条系数+规格中value1数值+规格中value2数值） 】
    public static Dictionary<string, double> GetPriceItemsByGradeAndRate(string sJGEJGBID, string sXLXHID, string sDYDJID, string fZXJM, string fGGZXS)
    {
      // Two-tier lookup for one model. A row is kept only if both fZXJM and fGGZXS fall in its
      // ranges. Rows with a grade set outrank rows with a blank grade.
      Dictionary<string, double> Arrjgbyzz = new Dictionary<string, double>(); Arrjgbyzz.Clear();

      TDatabase DB = TContextDatabases.GetDatabase("DBERP");
      SqlBuilder SQL = new SqlBuilder(DB);
      SQL.Add("select XLXSJGBYZZ5_YZZ,XLXSJGBYZZ5_YZID, ");
      SQL.Add("   case  WHEN XLXSJGBYZZ5_DYDJID<>' ' then 1  ");
      SQL.Add("   WHEN XLXSJGBYZZ5_DYDJID=' '  then 2 ");
      SQL.Add("   END AS PX,XLXSJGBYZZ5_DYDJID ");
      SQL.Add("   from XLXSJGBYZZ5,XLXSTZYZ ");
      SQL.Add(" where XLXSTZYZ_JGBID=XLXSJGBYZZ5_JGBID and XLXSTZYZ_YZID=XLXSJGBYZZ5_YZID and XLXSTZYZ_MXBH='JZJ'");
      SQL.Add("   and exists(select 1 from XLXSJGBYZ where XLXSJGBYZ_JGBID =:pJGEJGBID and XLXSJGBYZ_YZID = XLXSTZYZ_YZID)");
      SQL.Add("   and XLXSJGBYZZ5_XLXHID=:pXLXHID ");
      SQL.Add("   and XLXSJGBYZZ5_ZXJMXX<=:pZXJM and ((XLXSJGBYZZ5_ZXJMSX<>0 and XLXSJGBYZZ5_ZXJMSX>=:pZXJM) or XLXSJGBYZZ5_ZXJMSX=0)");
      // The second range uses the same inclusive rule, with an upper bound of 0 meaning none. For
      // example, ZXSXX 1 with ZXSSX 3 matches fGGZXS "2", and matches "4" only if ZXSSX were 0.
      SQL.Add("   and XLXSJGBYZZ5_ZXSXX<=:pZXS and ((XLXSJGBYZZ5_ZXSSX<>0 and XLXSJGBYZZ5_ZXSSX>=:pZXS) or XLXSJGBYZZ5_ZXSSX=0)");
      SQL.Add(" order by PX,XLXSJGBYZZ5_YZID");
      SQL.ParamByName("pJGEJGBID").Value = sJGEJGBID;
      SQL.ParamByName("pXLXHID").Value = sXLXHID;
      SQL.ParamByName("pZXJM").Value = CMISproConvert.StrToFloat(fZXJM);
      SQL.ParamByName("pZXS").Value = CMISproConvert.StrToFloat(fGGZXS);
      DataSet Query = DB.OpenDataSet(SQL);



      for (int i = 0; i < Query.Tables[0].Rows.Count; i++)
      {
        // A PX 1 row counts only when its grade equals sDYDJID. PX 2 rows fill any factor still
        // missing.
        if (Query.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("1"))
        {
          if (Query.Tables[0].Rows[i]["XLXSJGBYZZ5_DYDJID"].ToString().Trim().Equals(sDYDJID))
          {
            if (!Arrjgbyzz.ContainsKey(Query.Tables[0].Rows[i]["XLXSJGBYZZ5_YZID"].ToString().Trim()))
              Arrjgbyzz.Add(Query.Tables[0].Rows[i]["XLXSJGBYZZ5_YZID"].ToString().Trim(), CMISproConvert.StrToFloat(Query.Tables[0].Rows[i]["XLXSJGBYZZ5_YZZ"].ToString()));
          }
        }
        if (Query.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("2"))
        {
          if (!Arrjgbyzz.ContainsKey(Query.Tables[0].Rows[i]["XLXSJGBYZZ5_YZID"].ToString().Trim()))
            Arrjgbyzz.Add(Query.Tables[0].Rows[i]["XLXSJGBYZZ5_YZID"].ToString().Trim(), CMISproConvert.StrToFloat(Query.Tables[0].Rows[i]["XLXSJGBYZZ5_YZZ"].ToString()));
        }
      }


      return Arrjgbyzz;
    }

    /// <summary>
    /// 计价表因子A：型号所属产品目录(先取同电压等级，再取空电压等级)在规则目录之下，且规则规格(数值)等于规格主线截面
    /// </summary>
    public static Dictionary<string, double> GetJGBYZZA(string sJGEJGBID, string sXLXHID, string sXLGGID, string sDYDJID)
    {
      // Rule A first looks up the model's catalog id, then keeps the factors whose catalog lists
      // that id and whose rule spec, read as a number, equals the spec's ZXJM.
      Dictionary<string, double> Arrjgbyzz = new Dictionary<string, double>();
      TDatabase DB = TContextDatabases.GetDatabase("DBERP");
      SqlBuilder SQL = new SqlBuilder(DB);
      // Rows for the given grade and for a blank grade are both read. Descending order puts the
      // non-blank grade before ' ' (a space sorts below letters and digits), so the specific grade
      // is preferred and only Rows[0] is used.
      SQL.Add("select XLXSBJTJXHML_CPMLID from XLXSBJTJXHML where XLXSBJTJXHML_XLXHID=:pXLXHID and XLXSBJTJXHML_DYDJID in (:pDYDJID,' ') order by XLXSBJTJXHML_DYDJID desc");
      SQL.ParamByName("pXLXHID").Value = sXLXHID;
      SQL.ParamByName("pDYDJID").Value = sDYDJID;
      DataSet dsML = DB.OpenDataSet(SQL);
      // A model with no catalog row gives an empty dictionary, and the second query is not run.
      if (dsML.Tables[0].Rows.Count == 0) return Arrjgbyzz;
      // ZXJM is taken from the dictionary GetXXJGIDByXLGGID returns for this spec and model, under
      // the key "ZXJM".
      double fZXJM = CMISproConvert.StrToFloat(GetXXJGIDByXLGGID(sXLGGID, sXLXHID)["ZXJM"]);

      SQL.Clear();
      SQL.Add("select XLXSJGBYZZA_YZID,XLXSJGBYZZA_YZZ,XLXSJGBYZZA_XLGGID from XLXSJGBYZZA,XLXSTZYZ,XLXSCPML ");
      SQL.Add(" where XLXSTZYZ_JGBID=XLXSJGBYZZA_JGBID and XLXSTZYZ_YZID=XLXSJGBYZZA_YZID and XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_TJYS='A'");
      SQL.Add("   and exists(select 1 from XLXSJGBYZ where XLXSJGBYZ_JGBID =:pJGEJGBID and XLXSJGBYZ_YZID = XLXSTZYZ_YZID)");
      // XLXSCPML_CPMLIDS is matched by substring. A factor's catalog qualifies when its id list
      // contains the model's catalog id anywhere.
      SQL.Add("   and XLXSCPML_CPMLID=XLXSJGBYZZA_CPMLID and XLXSCPML_CPMLIDS like '%'||:pCPMLID||'%'");
      SQL.Add(" order by XLXSJGBYZZA_YZID");
      SQL.ParamByName("pJGEJGBID").Value = sJGEJGBID;
      SQL.ParamByName("pCPMLID").Value = dsML.Tables[0].Rows[0]["XLXSBJTJXHML_CPMLID"].ToString().Trim();
      DataSet Query = DB.OpenDataSet(SQL);
      for (int i = 0; i < Query.Tables[0].Rows.Count; i++)
      {
        // The rule's XLGGID column holds a number. It is parsed and compared for exact equality
        // with the spec's ZXJM, and first-wins applies per YZID.
        if (CMISproConvert.StrToFloat(Query.Tables[0].Rows[i]["XLXSJGBYZZA_XLGGID"].ToString().Trim()) == fZXJM
            && !Arrjgbyzz.ContainsKey(Query.Tables[0].Rows[i]["XLXSJGBYZZA_YZID"].ToString().Trim()))
          Arrjgbyzz.Add(Query.Tables[0].Rows[i]["XLXSJGBYZZA_YZID"].ToString().Trim(), CMISproConvert.StrToFloat(Query.Tables[0].Rows[i]["XLXSJGBYZZA_YZZ"].ToString()));
      }
      return Arrjgbyzz;
    }

    /// <summary>
    /// 计价表因子B：主线截面落在规则截面区间[ZXJMS, ZXJMZ]内，ZXJMZ 为 0 表示无上限
    /// </summary>
    public static Dictionary<string, double> GetJGBYZZB(string sJGEJGBID, string sZXJM)
    {
      // Rule B keeps TJYS 'B' factors whose range contains sZXJM. It uses no model or grade
      // conditions.
      Dictionary<string, double> Arrjgbyzz = new Dictionary<string, double>();
      TDatabase DB = TContextDatabases.GetDatabase("DBERP");
      SqlBuilder SQL = new SqlBuilder(DB);
      SQL.Add("select XLXSJGBYZZB_YZID,XLXSJGBYZZB_YZZ from XLXSJGBYZZB,XLXSTZYZ ");
      SQL.Add(" where XLXSTZYZ_JGBID=XLXSJGBYZZB_JGBID and XLXSTZYZ_YZID=XLXSJGBYZZB_YZID and XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_TJYS='B'");
      SQL.Add("   and exists(select 1 from XLXSJGBYZ where XLXSJGBYZ_JGBID =:pJGEJGBID and XLXSJGBYZ_YZID = XLXSTZYZ_YZID)");
      // The range is inclusive, and ZXJMZ 0 means unbounded. For example, ZXJMS 25 and ZXJMZ 70
      // match ZXJM 25, 50 and 70, but not 95.
      SQL.Add("   and XLXSJGBYZZB_ZXJMS<=:pZXJM and ((XLXSJGBYZZB_ZXJMZ<>0 and XLXSJGBYZZB_ZXJMZ>=:pZXJM) or XLXSJGBYZZB_ZXJMZ=0)");
      SQL.Add(" order by XLXSJGBYZZB_YZID");
      SQL.ParamByName("pJGEJGBID").Value = sJGEJGBID;
      SQL.ParamByName("pZXJM").Value = CMISproConvert.StrToFloat(sZXJM);
      DataSet Query = DB.OpenDataSet(SQL);
      for (int i = 0; i < Query.Tables[0].Rows.Count; i++)
      {
        if (!Arrjgbyzz.ContainsKey(Query.Tables[0].Rows[i]["XLXSJGBYZZB_YZID"].ToString().Trim()))
          Arrjgbyzz.Add(Query.Tables[0].Rows[i]["XLXSJGBYZZB_YZID"].ToString().Trim(), CMISproConvert.StrToFloat(Query.Tables[0].Rows[i]["XLXSJGBYZZB_YZZ"].ToString()));
      }
      return Arrjgbyzz;
    }

    /// <summary>
    /// 计价表因子C：主线截面等于规则截面，且规则产品体系是该型号、电压等级的产品预算线芯结构，同一因子的值相加
    /// </summary>
    public static Dictionary<string, double> GetJGBYZZC(string sJGEJGBID, string sXLXHID, string sDYDJID, string sZXJM)
    {
      // Rule C adds up every TJYS 'C' row that has the exact ZXJM and whose CPTX is one of the
      // XXJGID values XLXSBJCPYS gives for this model and grade.
      Dictionary<string, double> Arrjgbyzz = new Dictionary<string, double>();
      TDatabase DB = TContextDatabases.GetDatabase("DBERP");
      SqlBuilder SQL = new SqlBuilder(DB);
      // Rows are grouped per YZID and their values summed. For example, two rows of 0.3 and 0.5
      // for one factor give 0.8.
      SQL.Add("select XLXSJGBYZZC_YZID,sum(XLXSJGBYZZC_YZZ) as YZZ from XLXSJGBYZZC,XLXSTZYZ ");
      SQL.Add(" where XLXSTZYZ_JGBID=XLXSJGBYZZC_JGBID and XLXSTZYZ_YZID=XLXSJGBYZZC_YZID and XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_TJYS='C'");
      SQL.Add("   and exists(select 1 from XLXSJGBYZ where XLXSJGBYZ_JGBID =:pJGEJGBID and XLXSJGBYZ_YZID = XLXSTZYZ_YZID)");
      SQL.Add("   and XLXSJGBYZZC_ZXJM=:pZXJM");
      SQL.Add("   and XLXSJGBYZZC_CPTX in (select XLXSBJCPYS_XXJGID from XLXSBJCPYS where XLXSBJCPYS_XLJBXHID=:pXLXHID and XLXSBJCPYS_DYDJID=:pDYDJID)");
      SQL.Add(" group by XLXSJGBYZZC_YZID");
      SQL.ParamByName("pJGEJGBID").Value = sJGEJGBID;
      SQL.ParamByName("pZXJM").Value = CMISproConvert.StrToFloat(sZXJM);
      SQL.ParamByName("pXLXHID").Value = sXLXHID;
      SQL.ParamByName("pDYDJID").Value = sDYDJID;
      DataSet Query = DB.OpenDataSet(SQL);
      // GROUP BY returns one row per YZID, so Add is called without a ContainsKey check.
      for (int i = 0; i < Query.Tables[0].Rows.Count; i++)
        Arrjgbyzz.Add(Query.Tables[0].Rows[i]["XLXSJGBYZZC_YZID"].ToString().Trim(), CMISproConvert.StrToFloat(Query.Tables[0].Rows[i]["YZZ"].ToString()));
      return Arrjgbyzz;
    }

    //【按型号批量干涉参数】 = 型号+系列规格+壁厚级别+玻璃代替级别(隔热铝条)
    public static Dictionary<string, double> GetPriceItemsWithWeight(string sJGEJGBID, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID)
    {
      // Like GetPriceItemsByGoodsSpec, but each value is weighted by the material weight (CLZL)
      // that XLXSCLQD holds for the same model, XLBZID, spec and grade.
      TDatabase DB = TContextDatabases.GetDatabase("DBERP");
      SqlBuilder SQL = new SqlBuilder(DB);
      SQL.Add("select XLXSJGBYZZ8_YZID,XLXSJGBYZZ8_YZZ,XLXSCLQD_CLZL from XLXSTZYZ,XLXSJGBYZZ8 ");
      SQL.Add(" left join XLXSBJXLGGTHB XLXSBJXLGGTHB_YZZ8 on XLXSBJXLGGTHB_YZZ8.XLXSBJXLGGTHB_XLGGID=XLXSJGBYZZ8_XLGGID ");
      // Left join, so a factor row is kept even when no XLXSCLQD row matches; CLZL is then NULL
      // and reads as an empty string.
      SQL.Add(" LEFT JOIN XLXSCLQD ON XLXSCLQD_XLXHID = XLXSJGBYZZ8_XLXHID AND XLXSCLQD_XLBZID = XLXSJGBYZZ8_XLBZID AND XLXSCLQD_XLGGID = XLXSJGBYZZ8_XLGGID AND XLXSCLQD_DYDJID = XLXSJGBYZZ8_DYDJID  ");
      SQL.Add(" where XLXSTZYZ_JGBID=XLXSJGBYZZ8_JGBID and XLXSTZYZ_YZID=XLXSJGBYZZ8_YZID and XLXSTZYZ_MXBH='JZJ'");
      SQL.Add("   and exists(select 1 from XLXSJGBYZ where XLXSJGBYZ_JGBID =:pJGEJGBID and XLXSJGBYZ_YZID = XLXSTZYZ_YZID)");
      SQL.Add("   and XLXSJGBYZZ8_XLXHID =:pXLXHID  ");
      SQL.Add("   and XLXSBJXLGGTHB_YZZ8.XLXSBJXLGGTHB_XLGGIDCH=:pXLGGID  ");
      SQL.Add("   and XLXSJGBYZZ8_XLBZID =:pXLBZID  ");
      SQL.Add("   and XLXSJGBYZZ8_DYDJID =:pDYDJID  ");
      SQL.Add(" order by XLXSJGBYZZ8_YZID");
      SQL.ParamByName("pJGEJGBID").Value = sJGEJGBID;
      SQL.ParamByName("pXLXHID").Value = sXLXHID;
      SQL.ParamByName("pXLGGID").Value = sXLGGID.Replace('*', '×');
      SQL.ParamByName("pXLBZID").Value = sXLBZID;
      SQL.ParamByName("pDYDJID").Value = sDYDJID;
      DataSet Query = DB.OpenDataSet(SQL);

      Dictionary<string, double> Arrjgbyzz = new Dictionary<string, double>();
      for (int i = 0; i < Query.Tables[0].Rows.Count; i++)
      {
        if (!Arrjgbyzz.ContainsKey(Query.Tables[0].Rows[i]["XLXSJGBYZZ8_YZID"].ToString().Trim()))
        {
          // The value is YZZ × CLZL / 1000, with 0 passed as StrToFloat's second argument. For
          // example, YZZ 2.4 and CLZL 500 give 1.2.
          Arrjgbyzz.Add(Query.Tables[0].Rows[i]["XLXSJGBYZZ8_YZID"].ToString().Trim(), CMISproConvert.StrToFloat(Query.Tables[0].Rows[i]["XLXSJGBYZZ8_YZZ"].ToString(),0) *CMISproConvert.StrToFloat(Query.Tables[0].Rows[i]["XLXSCLQD_CLZL"].ToString(),0)/ 1000);
        }
      }
      return Arrjgbyzz;
    }
  }
}
