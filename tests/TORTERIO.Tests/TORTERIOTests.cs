/*
 * xUnit tests that run each helper class against a fresh file in its own temporary folder,
 * covering both the normal paths and the error results. The tests build a table with RunNonQuery
 * or a committed transaction, read it back through the class under test and compare exact rows.
 * The messaging tests capture standard error to check the text TORTERIOMessaging writes.
 */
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

        /// <summary>
        /// Returns the ISHDB with its connection still open from RunNonQuery, holding three rows
        /// whose Qty values 40, 75 and 120 the tests filter on.
        /// </summary>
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
            // Qty is compared as a long because that is the type the provider hands back for this
            // INTEGER column here.
            Assert.Equal(120L, table.Rows[2]["Qty"]);
        }

        [Fact]
        public void IshdbParameterisedRunQueryPicksMatchingRow()
        {
            // Qty > 50 keeps nut and washer, and Name <> washer leaves only nut.
            DataTable table = NewPartsDb().RunQuery("SELECT Name FROM Parts WHERE Qty > @min AND Name <> @name",
                new StringCollection { "min", "name" }, new StringCollection { "50", "washer" });

            Assert.Single(table.Rows);
            Assert.Equal("nut", table.Rows[0]["Name"]);

            // names in another order than in the SQL, one the prefix of another
            table = NewPartsDb().RunQuery("SELECT Name FROM Parts WHERE Name <> @namex AND Qty > @name",
                new StringCollection { "name", "namex" }, new StringCollection { "50", "washer" });
            // Here @namex binds washer and @name binds 50, so the same single row, nut, is
            // expected.
            Assert.Equal("nut", table.Rows[0]["Name"]);
        }

        [Fact]
        public void IshdbAndWeldezaOpenTestAndCloseConnection()
        {
            ISHDB db = new ISHDB(ISHDB.GetConnstrMdb(NewFile("test.mdb")));
            Assert.True(db.OpenConnection());
            // TestConnection closes the connection that OpenConnection opened, so CloseConnection
            // then finds nothing open.
            Assert.Equal("", db.TestConnection());
            db.CloseConnection();
            // Only checks that the settings-based string has no Password entry.
            Assert.DoesNotContain("Password", ISHDB.GetConnstrMdb64("lgnv"));

            WeldezaOleDb xls = new WeldezaOleDb(XlsConnstr(NewFile("book.xlsx")));
            Assert.True(xls.OpenConnection());
            Assert.Equal("", xls.TestConnection());
            xls.RunNonQuery("CREATE TABLE [Sheet1$] (Name TEXT)");
            xls.RunNonQuery("INSERT INTO [Sheet1$] VALUES ('bolt')");
            Assert.Equal("bolt", xls.RunQuery("SELECT Name FROM [Sheet1$]").Rows[0]["Name"]);
            xls.CloseConnection();
        }

        [Fact]
        public void MapOleDbCreatesFindsAndDeletesTable()
        {
            object conn = MapOleDb.getOleDbConn(ISHDB.GetConnstrMdb(NewFile("map.mdb")));

            Assert.True(MapOleDb.executeCommand(ref conn, "CREATE TABLE T (A TEXT)"));
            Assert.True(MapOleDb.executeCommand(ref conn, "INSERT INTO T VALUES ('x')"));
            // Lower-case t is found because the name comparison is case-insensitive.
            Assert.True(MapOleDb.doesTableExist(ref conn, "t"));
            Assert.True(MapOleDb.deleteTable(ref conn, "T"));
            Assert.False(MapOleDb.doesTableExist(ref conn, "T"));
            // A second delete of the now missing table gives false, not an exception.
            Assert.False(MapOleDb.deleteTable(ref conn, "T"));
            Assert.True(MapOleDb.finalizeOleDbConn(ref conn));
            // finalizeOleDbConn also clears the caller's variable.
            Assert.Null(conn);
        }

        [Fact]
        public void XlsOleDbWritesSheetInTransactionAndReadsItBack()
        {
            object conn = XlsOleDb.getDbConn(XlsConnstr(NewFile("book.xlsx")));
            object trans = XlsOleDb.getDbTransaction(ref conn);
            XlsOleDb.executeOleDbCommandNonQuery(ref conn, ref trans, "CREATE TABLE [Sheet1$] (Name TEXT, Qty INTEGER)");
            XlsOleDb.executeOleDbCommandNonQuery(ref conn, ref trans, "INSERT INTO [Sheet1$] VALUES ('bolt', 40), ('nut', 75)");
            XlsOleDb.commitDbTransaction(ref trans);
            XlsOleDb.disposeDbTransaction(ref trans);
            XlsOleDb.closeDbConn(ref conn);

            // The connection was closed above; getXlsSheetnames opens it again and closes it
            // before returning.
            Assert.Equal(new[] { "Sheet1$" }, XlsOleDb.getXlsSheetnames(ref conn));
            DataTable sheet = XlsOleDb.getXlsSheetContent(ref conn, "Sheet1$", TORTERIOMessaging.MsgTypes.tShowMessageAlways);
            Assert.Equal(2, sheet.Rows.Count);
            Assert.Equal("nut", sheet.Rows[1]["Name"]);
            Assert.Equal(75L, sheet.Rows[1]["Qty"]);
        }

        [Fact]
        public void IshdbErrorPathsReturnNullOrErrorText()
        {
            ISHDB db = NewPartsDb();
            Assert.Null(db.RunQuery(" "));
            Assert.Null(db.RunQuery("SELECT * FROM Missing"));

            // NewFile gives a path inside a new folder without creating that path, so x.mdb sits
            // under a folder that does not exist and opening fails.
            ISHDB bad = new ISHDB(ISHDB.GetConnstrMdb(Path.Combine(NewFile("no-such-folder"), "x.mdb")));
            Assert.NotEqual("", bad.TestConnection());
        }

        [Fact]
        public void XlsOleDbErrorPathsReturnNullAndShowMessage()
        {
            object conn = XlsOleDb.getDbConn(XlsConnstr(NewFile("empty.xlsx")));
            object trans = XlsOleDb.getDbTransaction(ref conn);
            XlsOleDb.executeOleDbCommandNonQuery(ref conn, ref trans, "CREATE TABLE [Empty$] (Name TEXT)");
            // The transaction is committed so Empty$ exists, but no rows are inserted.
            XlsOleDb.commitDbTransaction(ref trans);

            // MessageAdd2 writes to Console.Error, so standard error is redirected into this
            // writer and restored in finally even if an assertion fails.
            StringWriter shown = new StringWriter();
            TextWriter stderr = Console.Error;
            Console.SetError(shown);
            try
            {
                Assert.Null(XlsOleDb.getDbConn("not a connection string"));
                // Empty$ fills zero rows, so the table is discarded and null comes back.
                Assert.Null(XlsOleDb.getXlsSheetContent(ref conn, "Empty$", TORTERIOMessaging.MsgTypes.tShowMessageAlways));
                Assert.Null(XlsOleDb.getXlsSheetContent(ref conn, "Missing$", TORTERIOMessaging.MsgTypes.tShowMessageAlways));
            }
            finally
            {
                Console.SetError(stderr);
            }
            Assert.Contains("Error creating OleDbConnection", shown.ToString());
            Assert.Contains("does not get data from Sheet 'Empty$'", shown.ToString());
            Assert.Contains("cannot read Sheet 'Missing$'", shown.ToString());
        }

        [Fact]
        public void MapOleDbErrorPathsReturnFalseOrThrow()
        {
            object conn = MapOleDb.getOleDbConn(ISHDB.GetConnstrMdb(NewFile("map.mdb")));
            // executeCommand reports the failed insert as false instead of throwing.
            Assert.False(MapOleDb.executeCommand(ref conn, "INSERT INTO Missing VALUES (1)"));

            Exception ex = Assert.Throws<Exception>(() => MapOleDb.getOleDbConn(ISHDB.GetConnstrMdb(Path.Combine(NewFile("no-such-folder"), "x.mdb"))));
            // Only the wrapper message is checked; the provider's own error is its inner
            // exception.
            Assert.Equal("Fehler bei Zugriff auf OleDB", ex.Message);
        }
    }
}
