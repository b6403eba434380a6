/*
 * Defines a query over quotation records (per the class summary) whose constructor registers each
 * filter field with the TBaseNamedQuery base through AddFieldDefs, giving a short key and a
 * display caption, and adds no other members.
 */
using System.Data.SqlClient;
using BraraRia.N_PUBLIC;
using BraraRia.N_PUBLIC.Page;
using BraraRia.N_PUBLIC.Model;
using BraraRia.N_MODEL;
using BraraRia.N_MODEL.Model;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Page;
using BraraRia.N_MISPRO.Model;
using BraraRia.N_WORKFLOW;
using BraraRia.N_WORKFLOW.Page;
using BraraRia.N_WORKFLOW.Model;
using BraraRia.N_CONTROL;
using BraraRia.N_CONTROL.Page;
using BraraRia.N_CONTROL.Model;
using BraraRia.N_CONTROL.HtmlUtils;
using BraraRia.N_MISPROAS;
using BraraRia.N_MISPROAS.Page;
using BraraRia.N_MISPROAS.Model;
using Newtonsoft.Json.Linq;

namespace BraraRia.SalesQuote {
/// <summary>
/// 销量报价单 销量报价单 销量报价单查询
/// </summary>
public class QuotationQuery : TBaseNamedQuery
{
	#region 构造
	/// <summary>
	/// Every field definition is added here at construction, in the listed order, so a new filter
	/// field means one more AddFieldDefs call in this body.
	/// </summary>
	public QuotationQuery()
	{
		// Only the first three fields pass a third argument of false; every later call uses the
		// two-argument form.
		AddFieldDefs("SW", "事务", false);
		AddFieldDefs("WFAWAITER", "待处理人", false);
		AddFieldDefs("STATE", "流程状态", false);
		AddFieldDefs("XHDW", "销售单位");
		AddFieldDefs("XSBM", "销售部门");
		AddFieldDefs("TXY", "销售员");
		AddFieldDefs("KH", "客户");
		AddFieldDefs("XM", "项目");
		// Keys ending in S and Z come in pairs whose captions mark the start and end of a range,
		// here the quotation date; amount, feedback date, maintenance time and each extended date
		// repeat this pattern.
		AddFieldDefs("BJRQS", "报价日期始");
		AddFieldDefs("BJRQZ", "报价日期止");
		AddFieldDefs("BJDID", "报价单号");
		AddFieldDefs("SQR", "申请人");
		AddFieldDefs("BJFLID", "报价分类");
		AddFieldDefs("BJZJES", "报价总金额始");
		AddFieldDefs("BJZJEZ", "报价总金额止");
		AddFieldDefs("PXFS", "排序方式");
		AddFieldDefs("BJBZ", "报价备注");
		// This key carries the same caption as SQR, so the two fields show one label and differ
		// only by key.
		AddFieldDefs("SQRGH", "申请人");
		AddFieldDefs("FKRQS", "反馈日期始");
		AddFieldDefs("FKRQZ", "反馈日期止");
		AddFieldDefs("FKJG", "反馈结果");
		AddFieldDefs("ZDFXYQR", "撞单分析已确认");
		AddFieldDefs("JCFZCS", "仅查复制产生");
		AddFieldDefs("KHDH", "客户单号");
		AddFieldDefs("WHSJS", "维护时间始");
		AddFieldDefs("WHSJZ", "维护时间止");
		AddFieldDefs("KZSZ01", "扩展数值01");
		AddFieldDefs("KZSZ02", "扩展数值02");
		AddFieldDefs("KZSZ03", "扩展数值03");
		AddFieldDefs("KZSZ04", "扩展数值04");
		AddFieldDefs("KZSZ05", "扩展数值05");
		// The KZZF keys form two sets of ten, ending in 1 here and in 2 below, and both sets reuse
		// the captions 01 to 10.
		AddFieldDefs("KZZF011", "扩展字符01");
		AddFieldDefs("KZZF021", "扩展字符02");
		AddFieldDefs("KZZF031", "扩展字符03");
		AddFieldDefs("KZZF041", "扩展字符04");
		AddFieldDefs("KZZF051", "扩展字符05");
		AddFieldDefs("KZZF061", "扩展字符06");
		AddFieldDefs("KZZF071", "扩展字符07");
		AddFieldDefs("KZZF081", "扩展字符08");
		AddFieldDefs("KZZF091", "扩展字符09");
		AddFieldDefs("KZZF101", "扩展字符10");
		AddFieldDefs("KZZF012", "扩展字符01");
		AddFieldDefs("KZZF022", "扩展字符02");
		AddFieldDefs("KZZF032", "扩展字符03");
		AddFieldDefs("KZZF042", "扩展字符04");
		AddFieldDefs("KZZF052", "扩展字符05");
		AddFieldDefs("KZZF062", "扩展字符06");
		AddFieldDefs("KZZF072", "扩展字符07");
		AddFieldDefs("KZZF082", "扩展字符08");
		AddFieldDefs("KZZF092", "扩展字符09");
		AddFieldDefs("KZZF102", "扩展字符10");
		AddFieldDefs("KZRQ01S", "扩展日期01始");
		AddFieldDefs("KZRQ01Z", "扩展日期01止");
		AddFieldDefs("KZRQ02S", "扩展日期02始");
		AddFieldDefs("KZRQ02Z", "扩展日期02止");
		AddFieldDefs("KZRQ03S", "扩展日期03始");
		AddFieldDefs("KZRQ03Z", "扩展日期03止");
		AddFieldDefs("KZRQ04S", "扩展日期04始");
		AddFieldDefs("KZRQ04Z", "扩展日期04止");
		AddFieldDefs("KZRQ05S", "扩展日期05始");
		AddFieldDefs("KZRQ05Z", "扩展日期05止");
		AddFieldDefs("KZWB01", "扩展文本01");
		AddFieldDefs("KZWB02", "扩展文本02");
		AddFieldDefs("KZWB03", "扩展文本03");
		AddFieldDefs("KZWB04", "扩展文本04");
		AddFieldDefs("KZWB05", "扩展文本05");
	}
	#endregion
}

}
