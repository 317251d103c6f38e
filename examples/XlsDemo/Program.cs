/*
 * Runs the XlsOleDb calls in the order they need: getDbTransaction opens the connection before any
 * command, and the transaction is committed and disposed before closeDbConn. The two read calls
 * then open and close the still-referenced connection themselves, and ISHDB opens its own
 * connection on its first query.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using TORTERIO;
using TORTERIO.TORTERIOTools;

// Writes a sheet into the workbook given on the command line, lists its sheets, reads the sheet back
// and runs one parameterised ISHDB query on the same file.
string connstr = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + args[0] + ";Extended Properties=\"Excel 12.0 Xml;HDR=YES\"";

object conn = XlsOleDb.getDbConn(connstr);
object trans = XlsOleDb.getDbTransaction(ref conn);
XlsOleDb.executeOleDbCommandNonQuery(ref conn, ref trans, "CREATE TABLE [Sheet1$] (Name TEXT, Qty INTEGER)");
XlsOleDb.executeOleDbCommandNonQuery(ref conn, ref trans, "INSERT INTO [Sheet1$] VALUES ('bolt', 40), ('nut', 75), ('washer', 120)");
XlsOleDb.commitDbTransaction(ref trans);
XlsOleDb.disposeDbTransaction(ref trans);
XlsOleDb.closeDbConn(ref conn);

Console.WriteLine("Sheets: " + string.Join(", ", XlsOleDb.getXlsSheetnames(ref conn)));
Console.WriteLine("Rows of Sheet1$:");
foreach (DataRow row in XlsOleDb.getXlsSheetContent(ref conn, "Sheet1$", TORTERIOMessaging.MsgTypes.tShowMessageAlways).Rows)
    Console.WriteLine("  " + row["Name"] + " " + row["Qty"]);

ISHDB db = new ISHDB(connstr);
// @name is rewritten to a positional ? that is bound to "nut", so the one row expected back is nut
// with 75.
DataTable result = db.RunQuery("SELECT Name, Qty FROM [Sheet1$] WHERE Name = @name", new StringCollection { "name" }, new StringCollection { "nut" });
db.CloseConnection();
Console.WriteLine("Query Name = 'nut': " + result.Rows[0]["Name"] + " " + result.Rows[0]["Qty"]);
