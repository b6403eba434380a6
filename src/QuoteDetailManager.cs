/*
 * Binds table XLXSBJDMX in DBERP under module 100860174, with maintainer fields on, to the tree
 * entity manager, adding no members.
 */
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MODEL.Page;

namespace BraraRia.SalesQuote
{
    [TableMap(DB = "DBERP", DbTableName = "XLXSBJDMX", Umid = 100860174, IsWorkFlow = false, UseWhr = true, IsAttach = false, TreeQuerySelSql = " ", QuerySelSql = " ", EntitySelSql = " ")]
    public class QuoteDetailManager : BraraRia.N_MODEL.Page.TreeEntityManager
    {
    }
}
