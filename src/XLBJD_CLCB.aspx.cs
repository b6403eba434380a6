/*
 * Maps an empty entity class onto table XLXSBJDMX of database DBERP through its TableMap
 * attribute.
 */
using BraraRia.N_MODEL.Page;

namespace BraraRia.SalesQuote
{
    [TableMap(DB = "DBERP", DbTableName = "XLXSBJDMX", Umid = 100860174, IsWorkFlow = false, UseWhr = false, IsAttach = false)]
    public class CableQuoteDetail : EntityManager
    {


    }
}
