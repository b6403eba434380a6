// Stands in for the missing framework: temporary files and attachment groups.
using System;
using System.Collections.Generic;
using System.IO;
using BraraRia.N_MISPRO.Data;

namespace BraraRia.N_MISPRO.MISPROAS
{
    public class DocGroupResult
    {
        public double[] GroupIdArray { get; set; }
    }

    public static class FileService
    {
        /// <summary>The folder that holds generated files until they are downloaded.</summary>
        internal static string TempFolder
        {
            get
            {
                string dir = Path.Combine(Path.GetTempPath(), "salesquote");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string CombineTempPath(string fileName)
        {
            return Path.Combine(TempFolder, fileName);
        }

        /// <summary>
        /// Makes count copies of attachment group srcGroup (the files in table sq_docfile), each
        /// under a new group id, inside the caller's transaction if one is open.
        /// </summary>
        public static DocGroupResult CopyGroup(double srcGroup, int count)
        {
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            var ids = new List<double>();
            for (int i = 0; i < count; i++)
            {
                SqlBuilder sql = new SqlBuilder(db);
                sql.Add("select sq_next_counter('DOCGRPID', '', (select coalesce(max(docgrpid), 0) from sq_docfile)::bigint) as NEWID");
                double id = Convert.ToDouble(db.OpenDataSet(sql).Tables[0].Rows[0][0]);
                sql.Clear();
                sql.Add("insert into sq_docfile (docgrpid, docno, filename, filedata)");
                sql.Add(" select :pNewGrp, docno, filename, filedata from sq_docfile where docgrpid = :pSrcGrp");
                sql.ParamByName("pNewGrp").Value = id;
                sql.ParamByName("pSrcGrp").Value = srcGroup;
                db.ExecSQL(sql);
                ids.Add(id);
            }
            return new DocGroupResult { GroupIdArray = ids.ToArray() };
        }
    }
}
