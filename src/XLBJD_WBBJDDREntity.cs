/*
 * A member-less entity whose TableMap attribute binds it to table XLXSCLQD in DBERP.
 */
using BraraRia.N_MODEL.Page;

namespace BraraRia.SalesQuote
{
	[TableMap(DB = "DBERP",DbTableName = "XLXSCLQD",Umid = 100860174,UseWhr = false, IsWorkFlow = false)]
	public class XLBJD_WBBJDDREntity : EntityManager
	{
    }
}
