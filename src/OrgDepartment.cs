/*
 * Declares an entity class mapped by its TableMap attribute to the XLXSJGBMX table in DBERP;
 * everything it does comes from EntityManager.
 */
using System.Web;
using BraraRia.N_PUBLIC;
using BraraRia.N_MODEL;
using BraraRia.N_MODEL.Page;
using BraraRia.N_CONTROL;
using BraraRia.N_WORKFLOW;
using BraraRia.N_MODEL.Control;

namespace BraraRia.SalesQuote
{
 /// <summary>
 /// This mapping turns workflow and attachments off and UseWhr on.
 /// </summary>
 [TableMap(DB = "DBERP", DbTableName = "XLXSJGBMX", Umid = 100860174, IsWorkFlow = false, IsAttach = false, UseWhr = true, QuerySelSql = " ", EntitySelSql = " ", UpdateSql = " ", InsertSql = " ", DeleteSql = " ")]
 public class OrgDepartment:EntityManager
  { 
   public OrgDepartment() {} 
  } 
}
