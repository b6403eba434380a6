/*
 * Holds the public parameterless constructor of the partial class XLBJDCalcUtils.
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
public partial class XLBJDCalcUtils
{
	#region 构造
	/// <summary>
	/// The body is empty, so construction sets up no state here.
	/// </summary>
	public XLBJDCalcUtils()
	{
	}
	#endregion

}

}
