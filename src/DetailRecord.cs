/*
 * Maps the DBERP table XLXSBJDMX to an EntityManager subclass that adds no members of its own.
 */
using BraraRia.N_MODEL.Page;

namespace BraraRia.SalesQuote
{
    [TableMap(DB = "DBERP", DbTableName = "XLXSBJDMX", Umid = 100860174, IsWorkFlow = false, UseWhr = false, QuerySelSql = "")]
    public class DetailRecord : EntityManager
    {
        public DetailRecord()
        { }
    }
}
