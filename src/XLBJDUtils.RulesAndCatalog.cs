/*
 * Static helpers for quotation work: they read one quote configuration value, look up
 * structure-table detail rows in the DBERP database, resolve adjustment rules from in-memory
 * caches, compute a material cost and rebuild the issue details for a quote. Every cache-backed
 * lookup follows the same steps: build a cache object, check CacheEnabled, then call GetData(null)
 * and search one of its sorted DataViews with FindRows. When caching is off, those lookups return
 * a new empty object, an empty list, an empty string or null, and do not query the database. Rule
 * resolution is chained: a link lookup by JGBID or BJFLID yields rule IDs, and GetYZXXByYZID turns
 * each ID into an AdjustmentRuleInfo. The results are then sorted with TZYZXXComparer or scanned
 * for one ConditionTargetId. CalculateMaterialCost combines a model mapping row, a cost dictionary
 * from one of two sources and a unit conversion ratio; InsertFKMX replaces a quote's issue detail
 * rows inside a single transaction.
 */
using System;
using System.Data;
using System.Text;
using System.Collections.Generic;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// 线缆行业工具类
    /// </summary>
    public partial class XLBJDUtils
    {
        #region 常用公共方法
        /// <summary>
        /// 获取材料取决价格来源,产品年报成本方式，值为1表示带未核算标记
        /// </summary>
        /// <returns></returns>
        public static string GetCPLJGS()
        {
            // "1" is the fallback result; it is returned when the configured formula is null or
            // empty.
            string sReturn = "1";
            // Only RawProductCostFormula is read from the returned configuration, and it is
            // returned as-is without trimming or validation.
            var dPZXX = XLBJDUtils.GetQuoteConfigByMdId(100860018);
            if (!string.IsNullOrEmpty(dPZXX.RawProductCostFormula))
            {
                sReturn = dPZXX.RawProductCostFormula;
            }
            return sReturn;
        }


        /// <summary>
        /// Finds the XLXSJGBMX row that matches all five key parts and copies its row number and
        /// two coefficients into the ref arguments. The ref values are written only when a row is
        /// found, so after a miss they still hold whatever the caller passed in.
        /// </summary>
        public static bool ExistedSYJGBMX(string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID, string sJGBID, ref int iSYXH, ref double dYSJDZ, ref double dCLCBYSJDZ)
        {
            TDatabase tDB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder tSQL = new SqlBuilder(tDB);
            tSQL.Add("select XLXSJGBMX_SYXH,XLXSJGBMX_YSJDZ,XLXSJGBMX_CLCBYSJDZ ");
            tSQL.Add("from XLXSJGBMX ");
            // All five conditions are combined with AND, so a row must match every ID exactly;
            // each value is bound as a named parameter.
            tSQL.Add("where  XLXSJGBMX_XLXHID=:pXLXHID and XLXSJGBMX_XLGGID=:pXLGGID and XLXSJGBMX_XLBZID=:pXLBZID and XLXSJGBMX_DYDJID=:pDYDJID and XLXSJGBMX_JGBID=:pJGBID ");
            tSQL.ParamByName("pXLXHID").Value = sXLXHID;
            tSQL.ParamByName("pXLGGID").Value = sXLGGID;
            tSQL.ParamByName("pXLBZID").Value = sXLBZID;
            tSQL.ParamByName("pDYDJID").Value = sDYDJID;
            tSQL.ParamByName("pJGBID").Value = sJGBID;

            DataSet tDataSet = tDB.OpenDataSet(tSQL);
            // If several rows share the key, only the first row returned by the query is used, and
            // no ORDER BY fixes which row that is.
            if (tDataSet.Tables[0].Rows.Count > 0)
            {
                // Values are read as trimmed strings and then parsed with CMISproConvert, so the
                // numeric results depend on how that helper handles blank or non-numeric text.
                iSYXH = CMISproConvert.StrToInt(tDataSet.Tables[0].Rows[0]["XLXSJGBMX_SYXH"].ToString().Trim());
                dYSJDZ = CMISproConvert.StrToFloat(tDataSet.Tables[0].Rows[0]["XLXSJGBMX_YSJDZ"].ToString().Trim());
                dCLCBYSJDZ = CMISproConvert.StrToFloat(tDataSet.Tables[0].Rows[0]["XLXSJGBMX_CLCBYSJDZ"].ToString().Trim());
                // A stored zero coefficient is returned as 1, while any other value passes
                // through; for example, YSJDZ 0 becomes 1 and 1.05 stays 1.05.
                if (dYSJDZ == 0) dYSJDZ = 1;
                if (dCLCBYSJDZ == 0) dCLCBYSJDZ = 1;
            }
            // The result tests only iSYXH after the lookup, so a caller that passes a nonzero
            // iSYXH gets true even when no row matched.
            if (iSYXH == 0) return false;
            else return true;
        }
        /// <summary>
        ///根据私有序号获得结构表明细
        /// </summary>
        /// <param name="sJGBID"></param>
        /// <param name="iSYXH"></param>
        /// <param name="sXLXHID"></param>
        /// <param name="sXLGGID"></param>
        /// <param name="sXLBZID"></param>
        /// <param name="sDYDJID"></param>
        public static void GetCatalogDetailByRowNo(string sJGBID, int iSYXH, ref string sXLXHID, ref string sXLGGID, ref string sXLBZID, ref string sDYDJID)
        {
            // Works in the opposite direction from ExistedSYJGBMX: given a structure table ID and
            // a row number, it fills the four key IDs. The row number is matched against the
            // XLXSJGBMX_XH column, and when no row matches the ref strings keep their incoming
            // values.
            TDatabase tDB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder tSQL = new SqlBuilder(tDB);
            tSQL.Add("select XLXSJGBMX_XLXHID,XLXSJGBMX_XLGGID,XLXSJGBMX_XLBZID,XLXSJGBMX_DYDJID ");
            tSQL.Add("from XLXSJGBMX ");
            tSQL.Add("where  XLXSJGBMX_JGBID=:pJGBID and XLXSJGBMX_XH=:pXH ");
            tSQL.ParamByName("pXH").Value = iSYXH;
            tSQL.ParamByName("pJGBID").Value = sJGBID;

            DataSet tDataSet = tDB.OpenDataSet(tSQL);
            if (tDataSet.Tables[0].Rows.Count > 0)
            {
                // Each field is trimmed, so padded database values come back without surrounding
                // spaces.
                sXLXHID = tDataSet.Tables[0].Rows[0]["XLXSJGBMX_XLXHID"].ToString().Trim();
                sXLGGID = tDataSet.Tables[0].Rows[0]["XLXSJGBMX_XLGGID"].ToString().Trim();
                sXLBZID = tDataSet.Tables[0].Rows[0]["XLXSJGBMX_XLBZID"].ToString().Trim();
                sDYDJID = tDataSet.Tables[0].Rows[0]["XLXSJGBMX_DYDJID"].ToString().Trim();
            }
        }
        #region 基础资料
        /// <summary>
        /// Copies every XLXSTZYZ column of a cached row into an AdjustmentRuleInfo as a trimmed
        /// string. DBNull converts to an empty string here, and numeric-looking columns such as
        /// XSXH are left unparsed.
        /// </summary>
        private static AdjustmentRuleInfo GetYZXXObject(DataRow row)
        {
            AdjustmentRuleInfo item = new AdjustmentRuleInfo();
            item.AllowedCheckRule = row["XLXSTZYZ_ABJCPJYYZZ"].ToString().Trim();
            item.ExtraCondition = row["XLXSTZYZ_BCYTJ"].ToString().Trim();
            item.EditMaterialId = row["XLXSTZYZ_BJCLID"].ToString().Trim();
            item.ExcludedProduct = row["XLXSTZYZ_FGQCP"].ToString().Trim();
            item.CacheFlag = row["XLXSTZYZ_HCBZ"].ToString().Trim();
            item.OrgId = row["XLXSTZYZ_JGBID"].ToString().Trim();
            item.SettleMode = row["XLXSTZYZ_JJFS"].ToString().Trim();
            item.XLXSTZYZ_MINC = row["XLXSTZYZ_MINC"].ToString().Trim();
            item.DefaultScope = row["XLXSTZYZ_MRTJFW"].ToString().Trim();
            item.DefaultValue = row["XLXSTZYZ_MRZ"].ToString().Trim();
            item.DetailCode = row["XLXSTZYZ_MXBH"].ToString().Trim();
            item.ConditionType = row["XLXSTZYZ_TJLX"].ToString().Trim();
            item.ConditionTargetId = row["XLXSTZYZ_TJMDID"].ToString().Trim();
            item.Expression = row["XLXSTZYZ_TJYS"].ToString().Trim();
            item.ConditionRuleId = row["XLXSTZYZ_TJYZID"].ToString().Trim();
            item.ParentRuleId = row["XLXSTZYZ_TYZZYZID"].ToString().Trim();
            item.XLXSTZYZ_WPIDLIST = row["XLXSTZYZ_WPIDLIST"].ToString().Trim();
            item.DisplaySort = row["XLXSTZYZ_XSXH"].ToString().Trim();
            item.RuleId = row["XLXSTZYZ_YZID"].ToString().Trim();
            item.RuleName = row["XLXSTZYZ_YZMC"].ToString().Trim();
            item.RuleTitle = row["XLXSTZYZ_YZZBT"].ToString().Trim();
            item.RuleField = row["XLXSTZYZ_YZZZD"].ToString().Trim();
            item.FixedItemIdList = row["XLXSTZYZ_ZDWPIDLIST"].ToString().Trim();
            return item;
        }

        /// <summary>
        /// 根据系统元件ID获取游长篇信息
        /// </summary>
        /// <param name="sYZID"></param>
        /// <returns></returns>
        public static AdjustmentRuleInfo GetYZXXByYZID(string sYZID)
        {
            // The result is never null: when caching is off or the ID has no row, the caller
            // receives this freshly constructed object with its default property values.
            AdjustmentRuleInfo item = new AdjustmentRuleInfo();
            var dCache = new TZYZCache();
            // CacheEnabled is checked on a probe instance first; the populated cache is only
            // fetched when it is true.
            if (dCache.CacheEnabled)
            {
                // GetData(null) returns the filled cache, which replaces the probe instance so the
                // DataViews below are usable.
                dCache = (TZYZCache)dCache.GetData(null);
                DataRowView row;
                // The view is searched by YZID; if several rows share the ID, the loop overwrites
                // item each time, so the last row wins.
                DataRowView[] rows = dCache.dvXLXSTZYZBy_YZID.FindRows(sYZID);
                for (int i = 0; i < rows.Length; i++)
                {
                    row = rows[i];
                    item = GetYZXXObject(row.Row);
                }
            }
            return item;
        }


        /// <summary>
        /// Maps a structure-table-to-rule link row to its two trimmed IDs.
        /// </summary>
        private static OrgRuleInfo GetJGBYZXXObject(DataRow row)
        {
            OrgRuleInfo item = new OrgRuleInfo();
            item.OrgId = row["XLXSJGBYZ_JGBID"].ToString().Trim();
            item.RuleId = row["XLXSJGBYZ_YZID"].ToString().Trim();
            return item;
        }

        /// <summary>
        /// 获取结构表游长篇
        /// </summary>
        /// <returns></returns>
        public static List<OrgRuleInfo> GetDepartmentOrderLinks(string sJGBID)
        {
            // Returns an empty list rather than null when caching is off or the structure table
            // has no linked rules.
            List<OrgRuleInfo> items = new List<OrgRuleInfo>();
            var dCache = new JGBYZCache();
            if (dCache.CacheEnabled)
            {
                dCache = (JGBYZCache)dCache.GetData(null);
                DataRowView row;
                OrgRuleInfo item;
                // Every link row for the structure table is kept, in the order that FindRows
                // returns them from the view.
                DataRowView[] rows = dCache.dvXLXSJGBYZBy_JGBID.FindRows(sJGBID);
                for (int i = 0; i < rows.Length; i++)
                {
                    row = rows[i];
                    item = GetJGBYZXXObject(row.Row);
                    items.Add(item);
                }
            }
            return items;
        }

        /// <summary>
        /// 获取按排序序号从低到高排序的游长篇
        /// </summary>
        /// <param name="sJGBID"></param>
        /// <returns></returns>
        public static List<AdjustmentRuleInfo> GetDepartmentOrdersSorted(string sJGBID)
        {
            // Resolves each linked rule ID into full rule details, then orders the result. A link
            // whose rule ID is missing from the rule cache still adds a default
            // AdjustmentRuleInfo, so the result count always equals the link count.
            List<AdjustmentRuleInfo> result = new List<AdjustmentRuleInfo>();
            // 获取当前结构的游长篇团队
            List<OrgRuleInfo> items = GetDepartmentOrderLinks(sJGBID);
            // 根据元件信息排序
            if (items.Count > 0)
            {
                AdjustmentRuleInfo item;
                foreach (var rec in items)
                {
                    item = GetYZXXByYZID(rec.RuleId);
                    result.Add(item);
                }
            }
            // 根据排序号排序
            result.Sort(new TZYZXXComparer());
            return result;
        }

        /// <summary>
        /// Maps a classification-to-rule link row to its two trimmed IDs.
        /// </summary>
        private static ClassificationRuleInfo GetBJFLYZXXObject(DataRow row)
        {
            ClassificationRuleInfo item = new ClassificationRuleInfo();
            item.ClassCategoryId = row["XLXSBJFLYZ_BJFLID"].ToString().Trim();
            item.RuleId = row["XLXSBJFLYZ_YZID"].ToString().Trim();
            return item;
        }

        /// <summary>
        /// 根据方法获取游长篇团队
        /// </summary>
        /// <param name="sBJFLID"></param>
        /// <returns></returns>
        public static List<ClassificationRuleInfo> GetBJFLYZXXByBJFLID(string sBJFLID)
        {
            // Uses the same cache pattern as GetDepartmentOrderLinks, but keyed by classification
            // ID over the BJFLYZ cache.
            List<ClassificationRuleInfo> items = new List<ClassificationRuleInfo>();
            var dCache = new BJFLYZCache();
            if (dCache.CacheEnabled)
            {
                dCache = (BJFLYZCache)dCache.GetData(null);
                DataRowView row;
                ClassificationRuleInfo item;
                DataRowView[] rows = dCache.dvXLXSBJFLYZBy_BJFLID.FindRows(sBJFLID);
                for (int i = 0; i < rows.Length; i++)
                {
                    row = rows[i];
                    item = GetBJFLYZXXObject(row.Row);
                    items.Add(item);
                }
            }
            return items;
        }

        /// <summary>
        /// 获取按排序序号从低到高排序的游长篇
        /// </summary>
        /// <param name="sBJFLID"></param>
        /// <returns></returns>
        public static List<AdjustmentRuleInfo> GetBJFLYZOrderByXSXH(string sBJFLID)
        {
            // Mirrors GetDepartmentOrdersSorted, taking its rule IDs from classification links
            // instead of structure table links.
            List<AdjustmentRuleInfo> result = new List<AdjustmentRuleInfo>();
            // 获取当前结构的游长篇团队
            List<ClassificationRuleInfo> items = GetBJFLYZXXByBJFLID(sBJFLID);
            // 根据元件信息排序
            if (items.Count > 0)
            {
                AdjustmentRuleInfo item;
                foreach (var rec in items)
                {
                    item = GetYZXXByYZID(rec.RuleId);
                    result.Add(item);
                }
            }
            // 根据排序号排序
            result.Sort(new TZYZXXComparer());
            return result;
        }

        /// <summary>
        /// 随行标准评分元件
        /// </summary>
        /// <returns></returns>
        public static string GetClassBasicOrderKey(string sBJFLID)
        {
            // 获取当前结构的游长篇团队
            List<ClassificationRuleInfo> items = GetBJFLYZXXByBJFLID(sBJFLID);
            // Returns "RuleId|RuleName" for the first linked rule whose ConditionTargetId equals a
            // fixed ID; for example, rule "R1" named "A" gives "R1|A". If no link matches, the
            // result is an empty string.
            if (items.Count > 0)
            {
                AdjustmentRuleInfo item;
                foreach (var rec in items)
                {
                    item = GetYZXXByYZID(rec.RuleId);
                    // String.Equals here is an exact ordinal comparison; when several linked rules
                    // match, the link order from the cache view decides which one is returned.
                    if (item.ConditionTargetId.Equals("100860124"))
                    {
                        // Both parts are trimmed again before they are joined with a single pipe.
                        return item.RuleId.Trim() + "|" + item.RuleName.Trim();
                    }
                }
            }
            return "";
        }




        /// <summary>
        /// 随行材料评估元件
        /// </summary>
        /// <returns></returns>
        public static string GetClassFinishedProductOrderKey(string sBJFLID)
        {
            // 获取当前结构的游长篇团队
            List<ClassificationRuleInfo> items = GetBJFLYZXXByBJFLID(sBJFLID);
            // Scans the classification's linked rules the same way as GetClassBasicOrderKey, but
            // for a different target ID; it stops at the first hit.
            if (items.Count > 0)
            {
                AdjustmentRuleInfo item;
                foreach (var rec in items)
                {
                    item = GetYZXXByYZID(rec.RuleId);
                    // The comparison is exact and case-sensitive; a rule with a blank target ID
                    // never matches.
                    if (item.ConditionTargetId.Equals("100860162"))
                    {
                        return item.RuleId.Trim() + "|" + item.RuleName.Trim();
                    }
                }
            }
            // An empty string tells callers that no linked rule carries this target.
            return "";
        }


        /// <summary>
        /// 随行壹方元件ID
        /// </summary>
        /// <returns></returns>
        public static string GetBJFLSYYFYZID(string sBJFLID)
        {
            // 获取当前结构的游长篇团队
            List<ClassificationRuleInfo> items = GetBJFLYZXXByBJFLID(sBJFLID);
            // Uses the same first-match scan over the classification's rules, this time for a
            // third target ID, and returns the same "RuleId|RuleName" format.
            if (items.Count > 0)
            {
                AdjustmentRuleInfo item;
                foreach (var rec in items)
                {
                    item = GetYZXXByYZID(rec.RuleId);
                    // Only the first matching link in cache order counts; later matches are
                    // ignored.
                    if (item.ConditionTargetId.Equals("100860071"))
                    {
                        return item.RuleId.Trim() + "|" + item.RuleName.Trim();
                    }
                }
            }
            return "";
        }


        /// <summary>
        /// Copies every XLXSJGB column into an OrgCatalogInfo as a trimmed string; dates, counts
        /// and validity bounds are not parsed.
        /// </summary>
        private static OrgCatalogInfo GetJGBMLObject(DataRow row)
        {
            OrgCatalogInfo item = new OrgCatalogInfo();
            item.EditSource = row["XLXSJGB_BJLY"].ToString().Trim();
            item.Remark = row["XLXSJGB_BZ"].ToString().Trim();
            item.ProductCatalogId = row["XLXSJGB_CPMLID"].ToString().Trim();
            item.OrgId = row["XLXSJGB_JGBID"].ToString().Trim();
            item.ParentOrgIds = row["XLXSJGB_JGBIDS"].ToString().Trim();
            item.OrgName = row["XLXSJGB_JGBMC"].ToString().Trim();
            item.OrgCategoryIds = row["XLXSJGB_JGCIDS"].ToString().Trim();
            item.SettlementSource = row["XLXSJGB_JJLY"].ToString().Trim();
            item.CalcRatioMethod = row["XLXSJGB_JSBLFS"].ToString().Trim();
            item.CalcFormula = row["XLXSJGB_JSGS"].ToString().Trim();
            item.DetailCode = row["XLXSJGB_MXBH"].ToString().Trim();
            item.ReportStartTime = row["XLXSJGB_TJKSSJ"].ToString().Trim();
            item.ReporterEmployeeNo = row["XLXSJGB_TJRGH"].ToString().Trim();
            item.ReportEndTime = row["XLXSJGB_TJWCSJ"].ToString().Trim();
            item.Expression = row["XLXSJGB_TJYS"].ToString().Trim();
            item.ReportStatus = row["XLXSJGB_TJZT"].ToString().Trim();
            item.Maintainer = row["XLXSJGB_WHR"].ToString().Trim();
            item.MaintainerId = row["XLXSJGB_WHRID"].ToString().Trim();
            item.MaintainTime = row["XLXSJGB_WHSJ"].ToString().Trim();
            item.StudyAreaIds = row["XLXSJGB_XSQYIDS"].ToString().Trim();
            item.ValidFrom = row["XLXSJGB_YXQS"].ToString().Trim();
            item.ValidTo = row["XLXSJGB_YXQZ"].ToString().Trim();
            item.ExternalSource = row["XLXSJGB_WSJGJSLY"].ToString().Trim();
            item.OrgCount = row["XLXSJGB_ZZSL"].ToString().Trim();
            item.DetailSortMode = row["XLXSJGB_MXPXFS"].ToString().Trim();
            return item;
        }

        /// <summary>
        /// 获取结构表明细信息，联合主键：结构表ID和明细编号
        /// </summary>
        /// <returns></returns>
        public static OrgCatalogInfo GetCatalogItemByIdAndNo(string sJGBID, string sMXBH)
        {
            // As with the other single-item lookups, the caller receives a default object, never
            // null, when caching is off or nothing matches.
            OrgCatalogInfo item = new OrgCatalogInfo();
            var dCache = new JGBMLCache();
            if (dCache.CacheEnabled)
            {
                dCache = (JGBMLCache)dCache.GetData(null);
                // The two IDs are joined with a comma and split back into a two-element key for
                // the view's two sort columns, so neither ID may itself contain a comma or the key
                // would have more parts than the view expects.
                var key = sJGBID + "," + sMXBH;
                DataRowView row;
                DataRowView[] rows = dCache.dvJGBMLBy_IDMX.FindRows(key.Split(','));
                for (int i = 0; i < rows.Length; i++)
                {
                    row = rows[i];
                    // When more than one row matches the composite key, the loop keeps the last
                    // one.
                    item = GetJGBMLObject(row.Row);
                }
            }
            return item;
        }

        /// <summary>
        /// 获取结构表明细信息，主键：结构表ID
        /// </summary>
        /// <returns></returns>
        public static OrgCatalogInfo GetCatalogItemById(string sJGBID)
        {
            OrgCatalogInfo item = new OrgCatalogInfo();
            var dCache = new JGBMLCache();
            if (dCache.CacheEnabled)
            {
                dCache = (JGBMLCache)dCache.GetData(null);
                DataRowView row;
                // A structure table ID can map to several detail rows; this overload returns only
                // the last one in view order.
                DataRowView[] rows = dCache.dvJGBMLBy_JGBID.FindRows(sJGBID);
                for (int i = 0; i < rows.Length; i++)
                {
                    row = rows[i];
                    item = GetJGBMLObject(row.Row);
                }
            }
            return item;
        }

        /// <summary>
        /// 获取结构表明细信息,主键：明细编号
        /// </summary>
        /// <returns></returns>
        public static List<OrgCatalogInfo> GetCatalogItemsByNo(string sMXBH)
        {
            // Collects every structure table row that shares a detail number, returning an empty
            // list when caching is off.
            List<OrgCatalogInfo> items = new List<OrgCatalogInfo>();
            var dCache = new JGBMLCache();
            if (dCache.CacheEnabled)
            {
                dCache = (JGBMLCache)dCache.GetData(null);
                DataRowView row;
                OrgCatalogInfo item;
                DataRowView[] rows = dCache.dvJGBMLBy_MXBH.FindRows(sMXBH);
                for (int i = 0; i < rows.Length; i++)
                {
                    row = rows[i];
                    item = GetJGBMLObject(row.Row);
                    items.Add(item);
                }
            }
            // The list is sorted with JGBIDComparer before it is returned, including when it is
            // empty.
            items.Sort(new JGBIDComparer());
            return items;
        }
        #endregion

        #region 线缆报价员第七版变量替换
        /// <summary>
        /// 提取自动档案的全局变量配置参数
        /// </summary>
        /// <returns></returns>
        public static DataSet GetControlSettings()
        {
            // Returns the cached control settings DataSet, or null when caching is disabled, so
            // callers must check for null before reading tables.
            var dCache = new KZXXCache();
            if (dCache.CacheEnabled)
            {
                dCache = (KZXXCache)dCache.GetData(null);
                return dCache.dsXLXSBJKZXXSZ;
            }
            return null;
        }

        /// <summary>
        /// 获取材料取决档材料的材料成本
        /// </summary>
        /// <returns></returns>
        public static double CalculateMaterialCost(string sBJDID, string sBJRQ, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID, bool BJHS, string sJGBJLDW, string sBJU003)
        {
            // Returns 0 when the quote's model has no matching mapping row; otherwise the result
            // is the cost times the conversion ratio times the mapping factor LJJDZ.
            double dCLCB = 0;
            TDatabase tDB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder tSQL = new SqlBuilder(tDB);
            tSQL.Clear();
            tSQL.Add(" select BJDLJXHDZB_CLQDXLXHID,BJDLJXHDZB_DYDJID,BJDLJXHDZB_LJJDZ from BJDLJXHDZB ");
            // Candidate rows either have a blank DYDJID or one equal to the requested DYDJID.
            // Sorting isnull(DYDJID,' ') descending puts a specific DYDJID ahead of the
            // single-space placeholder, so Rows[0] prefers the exact match over the blank
            // fallback.
            tSQL.Add(" where BJDLJXHDZB_BJDXLXHID = :pBJDXLXHID and (isnull(BJDLJXHDZB_DYDJID,' ') = ' ' or isnull(BJDLJXHDZB_DYDJID,' ') = :pDYDJID) order by isnull(BJDLJXHDZB_DYDJID,' ') desc ");
            tSQL.ParamByName("pBJDXLXHID").Value = sXLXHID;
            tSQL.ParamByName("pDYDJID").Value = sDYDJID;
            DataSet tDataSet = tDB.OpenDataSet(tSQL);
            if (tDataSet.Tables[0].Rows.Count > 0)
            {
                // All later cost lookups use the mapped model ID in sCSXLXHID, not the caller's
                // sXLXHID, while the specification, standard and DYDJID arguments pass through
                // unchanged.
                string sCSXLXHID = tDataSet.Tables[0].Rows[0]["BJDLJXHDZB_CLQDXLXHID"].ToString().Trim();
                double dJDZ = CMISproConvert.StrToFloat(tDataSet.Tables[0].Rows[0]["BJDLJXHDZB_LJJDZ"].ToString().Trim());
                Dictionary<string, double> dicResult = new Dictionary<string, double>();
                double dCLCBMultiple = 1;
                SqlBuilder tExistsSQL = new SqlBuilder(tDB);
                // If the quote has any XLXSBJDCLHQ row, costs come from GetCLCB_BJDHQ for that
                // quote; otherwise they come from GetMaterialCostByDate.
                tExistsSQL.Add("select top 1 XLXSBJDCLHQ_BJCLID from XLXSBJDCLHQ where XLXSBJDCLHQ_BJDID=:pBJDID ");
                // A null quote ID is bound as an empty string, so the existence query runs and
                // then finds no rows.
                tExistsSQL.ParamByName("pBJDID").Value = sBJDID ?? "";
                if (tDB.OpenDataSet(tExistsSQL).Tables[0].Rows.Count > 0)
                {
                    dicResult = GetCLCB_BJDHQ(sBJDID, sBJRQ, sCSXLXHID, sXLGGID, sXLBZID, sDYDJID);
                }
                else
                {
                    dicResult = GetMaterialCostByDate(sBJRQ, sCSXLXHID, sXLGGID, sXLBZID, sDYDJID);
                    // Both cost sources must return the keys "CLCB" and "WSCLCB", and the
                    // date-based one must also return "JgIsZero", because the dictionary indexer
                    // throws on a missing key.
                    if (dicResult["JgIsZero"] == 1)
                        dCLCBMultiple = -1;//若清单行指定的当次价格是0，则清单行参照自己的材料成本也是当次价格，所以返回附加产品后在计算时乘以-1
                }
                // BJHS picks which of the two cost entries is used, CLCB or WSCLCB; the sign
                // multiplier applies to either one.
                if (BJHS)
                {
                    dCLCB = dicResult["CLCB"] * dCLCBMultiple;
                }
                else
                {
                    dCLCB = dicResult["WSCLCB"] * dCLCBMultiple;
                }
                // sBJU003 is passed as both the first and the third argument of the ratio lookup,
                // and the mapped model ID is used here as well.
                double dJSBL = GetJLDWHSBL_JG(sBJU003, sJGBJLDW, sBJU003, sCSXLXHID, sXLGGID, sXLBZID, sDYDJID);
                // Example: CLCB 20 with JgIsZero 1 gives -20; a ratio of 0.5 gives -10; a factor
                // LJJDZ of 2 gives -20.
                dCLCB = dCLCB * dJSBL * dJDZ;
            }
            return dCLCB;
        }

        /// <summary>
        /// 正负无穷小数位数处理
        /// </summary>
        /// <param name="dSZ">需要处理的数</param>
        /// <param name="dBLWS">小数位数，负数表示整数位</param>
        /// <returns>返回正负无穷小数位数</returns>
        public static double RoundSZ(double dSZ, int dBLWS)
        {
            // Zero or more digits round to that many decimal places; a negative count rounds to
            // tens, hundreds and so on to the left of the point.
            if (dBLWS >= 0) //小数位
            {
                return NumberUtils.RoundX((object)dSZ, dBLWS);
            }
            else //整数位
            {
                // For dBLWS -2, dTimes is 100: 1234.5 / 100 = 12.345, RoundX gives 12, and 12 *
                // 100 = 1200.
                double dTimes = Math.Pow(10, -1 * dBLWS);
                return NumberUtils.RoundX((object)(dSZ / dTimes), 0) * dTimes;
            }
        }


        /// <summary>
        /// 指定报价单补填发料明细
        /// </summary>
        public static void InsertFKMX(CMISproSession tSession, string sBJDID)
        {
            // 获取数据库
            TDatabase tDB = TContextDatabases.GetDatabase("DBERP");
            // Deletes the quote's existing XLXSBJDFKMX rows and inserts them again with one
            // INSERT...SELECT. Any exception rolls back both statements and is not rethrown, so
            // the method returns normally either way.
            SqlBuilder tSQL = new SqlBuilder(tDB);

            // The delete and the insert share this transaction, so the old rows are only removed
            // if the new rows are committed with them.
            tDB.BeginTrans();
            try
            {
                // 更新前清空数据
                tSQL.Clear();
                // Clearing first lets the method be run again for the same quote without producing
                // duplicate rows.
                tSQL.Add(" delete from XLXSBJDFKMX where XLXSBJDFKMX_BJDID=:pBJDID ");
                tSQL.ParamByName("pBJDID").Value = sBJDID;
                tDB.ExecSQL(tSQL);

                bool isCPYT = false;
                // isCPYT becomes true if XLXSBJCPYS holds any row at all; it then adds the color
                // ID XLYSID to both material-matching subqueries.
                if (CMISproDataBase.ExistsRecord("DBERP", "select top 1 XLXSBJCPYS_CPYT from XLXSBJCPYS where 1=1"))
                {
                    isCPYT = true;
                }

                // 没指定物料且符合要发料准则的取幅材绞对应的材料（为了保险，先用幅材绞，再用线心结构）
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendLine("select XLXSBJDMX_BJDID,XLXSBJDMX_XH,");
                // Candidate materials come first from subquery c (XLXSBJXDWL) and then from
                // subquery a (XLXLB); min() picks the lowest material ID in each key group. The
                // three bound parameters are selected as constants, so every inserted row gets the
                // same maintainer and timestamp.
                sb.AppendLine("       case when isnull(XLXSBJDMX_WLID,' ') <> ' ' then XLXSBJDMX_WLID when isnull(c.minWLID,' ') <> ' ' then c.minWLID else a.minWLID end as WLID, :pWHRID ,:pWHR, :pWHSJ ");
                sb.AppendLine(" from XLXSBJDMX ");
                // The line's specification ID is replaced through XLXSBJXLGGTHB_XLGGIDCH for both
                // joins; a line with no replacement row joins on null and so matches neither c nor
                // a.
                sb.AppendLine(" left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSBJDMX_XLGGID ");
                // 报价单的线心匹配到材料的材料分类
                if (isCPYT)
                {
                    sb.AppendLine("left join (select XLXSBJXDWL_XLXHID as XLXHID,XLXSBJXDWL_XLGGID as XLGGID,XLXSBJXDWL_XLBZID as XLBZID,XLXSBJXDWL_DYDJID as DYDJID,XLXSBJXDWL_XLYSID as XLYSID,min(XLXSBJXDWL_WLID) as minWLID ");
                    sb.AppendLine("            from XLXSBJXDWL");
                    sb.AppendLine("           where 1=1");
                    // Materials whose WL_TYBZ is 'Y' are excluded from every candidate set.
                    sb.AppendLine("            and exists(select 1 from WL where WL_WLID=XLXSBJXDWL_WLID and isnull(WL_TYBZ,' ')<>'Y')");
                    sb.AppendLine("           group by XLXSBJXDWL_XLXHID,XLXSBJXDWL_XLGGID,XLXSBJXDWL_XLBZID,XLXSBJXDWL_DYDJID,XLXSBJXDWL_XLYSID");
                    sb.AppendLine("           ) c on c.XLXHID=XLXSBJDMX_XDXLXHID and c.XLGGID= XLXSBJXLGGTHB_XLGGIDCH and c.XLBZID=XLXSBJDMX_XDXLBZID and c.DYDJID=XLXSBJDMX_DYDJID and c.XLYSID=XLXSBJDMX_XLYSID ");
                    // The first half of a covers models that have an XSBJXHTH row and re-keys them
                    // to XSBJXHTH_BJXLXHID. The union all half keeps models without such a row
                    // under their own ID.
                    sb.AppendLine("left join (select  XSBJXHTH_BJXLXHID  as XLXHID,XLXLB_XLGGID as XLGGID,XLXLB_XLBZID as XLBZID,XLXLB_DYDJID as DYDJID,XLXLB_XLYSID as XLYSID,minWLID ");
                    sb.AppendLine("            from ( ");
                    sb.AppendLine("            select XLXLB_XLXHID,XLXLB_XLGGID,XLXLB_XLBZID,XLXLB_DYDJID,XLXLB_XLYSID,min(XLXLB_WLID)as minWLID ");
                    sb.AppendLine("            from XLXLB ");
                    sb.AppendLine("            where 1=1 ");
                    sb.AppendLine("            and isnull(XLXLB_TYBZ,' ')<> 'Y' ");
                    sb.AppendLine("            and exists(select 1 from WL where WL_WLID=XLXLB_WLID and isnull(WL_TYBZ,' ')<>'Y')");
                    // This EXISTS clause and the NOT EXISTS clause below split XLXLB models into
                    // two disjoint groups that feed the two halves of the union.
                    sb.AppendLine("            and exists(select 1 from XSBJXHTH where XSBJXHTH_XLXHID = XLXLB_XLXHID)");
                    sb.AppendLine("            group by XLXLB_XLXHID,XLXLB_XLGGID,XLXLB_XLBZID,XLXLB_DYDJID,XLXLB_XLYSID");
                    sb.AppendLine("            ) tmpXL left join XSBJXHTH on XSBJXHTH_XLXHID=XLXLB_XLXHID ");
                    sb.AppendLine("            union all");
                    sb.AppendLine("            select XLXLB_XLXHID as XLXHID,XLXLB_XLGGID as XLGGID,XLXLB_XLBZID as XLBZID,XLXLB_DYDJID as DYDJID,XLXLB_XLYSID as XLYSID,min(XLXLB_WLID)as minWLID ");
                    sb.AppendLine("            from XLXLB ");
                    sb.AppendLine("            where isnull(XLXLB_TYBZ,' ')<>'Y' ");
                    sb.AppendLine("            and exists(select 1 from WL where WL_WLID=XLXLB_WLID and isnull(WL_TYBZ,' ')<>'Y')  ");
                    sb.AppendLine("            and not exists(select 1 from XSBJXHTH where XSBJXHTH_XLXHID = XLXLB_XLXHID )  ");
                    sb.AppendLine("            group by XLXLB_XLXHID,XLXLB_XLGGID,XLXLB_XLBZID,XLXLB_DYDJID,XLXLB_XLYSID  ");
                    sb.AppendLine("           ) a on a.XLXHID=XLXSBJDMX_XDXLXHID and a.XLGGID= XLXSBJXLGGTHB_XLGGIDCH and a.XLBZID=XLXSBJDMX_XDXLBZID and a.DYDJID=XLXSBJDMX_DYDJID and a.XLYSID=XLXSBJDMX_XLYSID ");
                }
                // 没有材料分类则直接匹配集肤绞或者线心的物料运输参数不带颜色字段
                else
                {
                    // Builds the same two candidate subqueries as the color branch, but without
                    // XLYSID in the grouping or in the join keys.
                    sb.AppendLine("left join (select XLXSBJXDWL_XLXHID as XLXHID,XLXSBJXDWL_XLGGID as XLGGID,XLXSBJXDWL_XLBZID as XLBZID,XLXSBJXDWL_DYDJID as DYDJID,min(XLXSBJXDWL_WLID) as minWLID ");
                    sb.AppendLine("            from XLXSBJXDWL");
                    sb.AppendLine("           where 1=1");
                    sb.AppendLine("            and exists(select 1 from WL where WL_WLID=XLXSBJXDWL_WLID and isnull(WL_TYBZ,' ')<>'Y')");
                    sb.AppendLine("           group by XLXSBJXDWL_XLXHID,XLXSBJXDWL_XLGGID,XLXSBJXDWL_XLBZID,XLXSBJXDWL_DYDJID");
                    sb.AppendLine("           ) c on c.XLXHID=XLXSBJDMX_XDXLXHID and c.XLGGID= XLXSBJXLGGTHB_XLGGIDCH and c.XLBZID=XLXSBJDMX_XDXLBZID and c.DYDJID=XLXSBJDMX_DYDJID ");
                    sb.AppendLine("left join (select XSBJXHTH_BJXLXHID as XLXHID,XLXLB_XLGGID as XLGGID,XLXLB_XLBZID as XLBZID,XLXLB_DYDJID as DYDJID, minWLID ");
                    sb.AppendLine("            from ( ");
                    sb.AppendLine("            select XLXLB_XLXHID,XLXLB_XLGGID,XLXLB_XLBZID,XLXLB_DYDJID,min(XLXLB_WLID)as minWLID ");
                    sb.AppendLine("            from XLXLB ");
                    sb.AppendLine("            where 1=1 ");
                    sb.AppendLine("            and isnull(XLXLB_TYBZ,' ')<> 'Y' ");
                    sb.AppendLine("            and exists(select 1 from WL where WL_WLID=XLXLB_WLID and isnull(WL_TYBZ,' ')<>'Y')");
                    sb.AppendLine("            and exists(select 1 from XSBJXHTH where XSBJXHTH_XLXHID = XLXLB_XLXHID )");
                    sb.AppendLine("            group by XLXLB_XLXHID,XLXLB_XLGGID,XLXLB_XLBZID,XLXLB_DYDJID ");
                    sb.AppendLine("            ) tmpXL left join XSBJXHTH on XSBJXHTH_XLXHID=XLXLB_XLXHID ");
                    sb.AppendLine("            union all ");
                    sb.AppendLine("            select XLXLB_XLXHID as XLXHID,XLXLB_XLGGID as XLGGID,XLXLB_XLBZID as XLBZID,XLXLB_DYDJID as DYDJID,min(XLXLB_WLID)as minWLID  ");
                    sb.AppendLine("            from XLXLB  ");
                    sb.AppendLine("            where isnull(XLXLB_TYBZ,' ')<>'Y'   ");
                    sb.AppendLine("            and exists(select 1 from WL where WL_WLID=XLXLB_WLID and isnull(WL_TYBZ,' ')<>'Y')   ");
                    sb.AppendLine("            and not exists(select 1 from XSBJXHTH where XSBJXHTH_XLXHID = XLXLB_XLXHID )   ");
                    sb.AppendLine("            group by XLXLB_XLXHID,XLXLB_XLGGID,XLXLB_XLBZID,XLXLB_DYDJID   ");
                    sb.AppendLine("           ) a on a.XLXHID=XLXSBJDMX_XDXLXHID and a.XLGGID= XLXSBJXLGGTHB_XLGGIDCH and a.XLBZID=XLXSBJDMX_XDXLBZID and a.DYDJID=XLXSBJDMX_DYDJID ");
                }
                // Only this quote's lines with a blank WLID and a ZB flag of 'Y' or 'P' are
                // inserted; because the joins are left joins, a line that matches neither c nor a
                // is still inserted, with a null WLID.
                sb.AppendLine(" where XLXSBJDMX_BJDID=:pBJDID  and  isnull(XLXSBJDMX_WLID,' ') =' ' and (isnull(XLXSBJDMX_ZB,' ') = 'Y' or isnull(XLXSBJDMX_ZB,' ') = 'P') ");

                tSQL.Clear();
                // The target column order has to line up with the select list: quote ID, row
                // number, material, maintainer ID, maintainer name and time.
                tSQL.Add("insert into XLXSBJDFKMX(XLXSBJDFKMX_BJDID,XLXSBJDFKMX_XH,XLXSBJDFKMX_WLID,XLXSBJDFKMX_WHRID,XLXSBJDFKMX_WHR,XLXSBJDFKMX_WHSJ)");
                tSQL.Add(sb.ToString());
                tSQL.ParamByName("pBJDID").Value = sBJDID;
                tSQL.ParamByName("pWHRID").Value = tSession.UserId;
                tSQL.ParamByName("pWHR").Value = tSession.UserName;
                // The timestamp is the application server's local time, taken once for all
                // inserted rows.
                tSQL.ParamByName("pWHSJ").Value = DateTime.Now;
                tDB.ExecSQL(tSQL);

                tDB.CommitTrans();
            }
            catch
            {
                // Rolling back here restores the rows that the delete removed.
                tDB.RollbackTrans();
            }
        }

        #endregion

        /// <summary>
        /// 去除产品配置-日期单号移除*符号
        /// 去除末尾的 "(**)" 或 "(*)"，如果有的话。
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string RemoveTrailingAsterisks(string input)
        {
            // "(**)" and "(*)" cannot both be suffixes of the same string, so at most one is
            // removed; for example, "ABC(**)" becomes "ABC" and "X(*)(*)" becomes "X(*)". A null
            // input fails at EndsWith.
            if (input.EndsWith("(**)"))
            {
                return input.Substring(0, input.Length - 4);
            }
            else if (input.EndsWith("(*)"))
            {
                return input.Substring(0, input.Length - 3);
            }
            // Input without either suffix is returned as the same string.
            return input;
        }

        #endregion


    }
}
