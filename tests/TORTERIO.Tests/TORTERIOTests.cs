using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using TORTERIO;
using TORTERIO.TORTERIOTools;
using Xunit;

namespace TORTERIO.Tests
{
    public class TORTERIOTests
    {
        // each test gets its own file in a new temporary folder
        private static string NewFile(string name) => Path.Combine(Directory.CreateTempSubdirectory().FullName, name);

        private static string XlsConnstr(string file) => "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + file + ";Extended Properties=\"Excel 12.0 Xml;HDR=YES\"";

        private static ISHDB NewPartsDb()
        {
            ISHDB db = new ISHDB(ISHDB.GetConnstrMdb(NewFile("parts.mdb")));
            db.RunNonQuery("CREATE TABLE Parts (Name TEXT, Qty INTEGER)");
            db.RunNonQuery("INSERT INTO Parts VALUES ('bolt', 40), ('nut', 75), ('washer', 120)");
            return db;
        }

        [Fact]
        public void IshdbRunQueryReadsRowsWrittenByRunNonQuery()
        {
            DataTable table = NewPartsDb().RunQuery("SELECT Name, Qty FROM Parts ORDER BY Qty");

            Assert.Equal(new[] { "bolt", "nut", "washer" }, new[] { table.Rows[0]["Name"], table.Rows[1]["Name"], table.Rows[2]["Name"] });
            Assert.Equal(120L, table.Rows[2]["Qty"]);
        }
    }
}
