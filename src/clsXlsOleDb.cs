/*
 * Static helpers that pass the connection and transaction around as boxed objects by ref. The
 * writing path is getDbConn, then getDbTransaction (which opens the connection),
 * executeOleDbCommandNonQuery for each statement, commitDbTransaction, disposeDbTransaction and
 * closeDbConn. The reading helpers getXlsSheetnames and getXlsSheetContent open the connection
 * themselves and always close it afterwards. Read errors are reported through TORTERIOMessaging
 * and turned into an empty array or null, while transaction and command errors propagate.
 */
using TORTERIO.TORTERIOTools;
using System;
using System.Data;
using System.Data.OleDb;
using System.Linq;

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace TORTERIO
{
    public class XlsOleDb
    {
        // --------------------------------------------------------------------------
        // exposes function to handle the access to Excel-Files using the Microsoft
        // OleDB Provider .... therefore the excel-file in treated like any other
        // database ....
        // --------------------------------------------------------------------------

        public XlsOleDb()
        {
        }

        // <summary>
        // Function to start/initialise DB connection to Excel
        // > ConnStr        required DB connection string
        // </summary>

        public static object getDbConn(string ConnStr)
        {
            // Only builds the connection, without opening it. If the constructor throws, for
            // example on a malformed string, the error is shown and null is returned.
            OleDbConnection dbConn = null;

            // Create Connection (Verbindung Eststellung)
            try
            {
                dbConn = new OleDbConnection(ConnStr);
            }

            catch (Exception exc)
            {
                ProjectData.SetProjectError(exc);
                dbConn = null;
                TORTERIOMessaging.MessageAdd2("Error creating OleDbConnection", null, TORTERIOMessaging.MsgTypes.tShowMessageAlways, false);
                ProjectData.ClearProjectError();

            }

            return dbConn;
        }

        /// <summary>
        /// A null connection is ignored; the cast still throws if DbConn holds another type.
        /// </summary>
        public static void openDbConn(ref object DbConn)
        {
            OleDbConnection connection = (OleDbConnection)DbConn;

            // open  Dababase
            if (connection != null)
            {
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
            }

        }

        public static void closeDbConn(ref object DbConn)
        {
            OleDbConnection connection = (OleDbConnection)DbConn;

            // close  Dababase
            if (connection != null)
            {
                if (connection.State != ConnectionState.Closed)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Disposes without closing first and leaves the caller's variable pointing at the disposed
        /// object.
        /// </summary>
        public static void disposeDbConn(ref object DbConn)
        {
            OleDbConnection connection = (OleDbConnection)DbConn;

            // dispose  Dababase
            if (connection != null)
            {
                connection.Dispose();
            }

        }

        // Get Strings or String Variants from MS-Excel OleDB Table 
        public static DataTable getXlsSheetContent(ref object DbConn, string SheetName, TORTERIOMessaging.MsgTypes ErrMsgType)
        {

                // The result starts as an empty table and becomes null in two cases: the select
                // returns no rows, or it throws; both send a message of the ErrMsgType given. The
                // sheet name is put in brackets as is, so a sheet is addressed with its $, as in
                // Sheet1$. The connection is closed on every exit.
                DataTable dbTableDataTable = new DataTable();
                OleDbDataAdapter adapter = null;
                OleDbConnection connection = (OleDbConnection)DbConn;


            try
            {

                // open connection in case it is closed
                if (connection.State != ConnectionState.Open)
                    connection.Open();

                // Pull all the data out of the table      
                string SQL = "SELECT * FROM [" + SheetName + "]";
                adapter = new OleDbDataAdapter(SQL, connection);                
                // Fill gives the number of rows added, so a sheet with no data rows yields null
                // rather than an empty table.
                if (adapter.Fill(dbTableDataTable) <= 0)
                {                                        
                    dbTableDataTable.Dispose();
                    dbTableDataTable = null;
                    TORTERIOMessaging.MessageAdd2("Function 'getXlsSheetContent' does not get data from Sheet '" + SheetName + "' Funktion kann keine Daten von Tabelle lesen/erkennen.", null, ErrMsgType, false);
                }

                // Cleanup
                adapter.Dispose();

            }

                catch (Exception exc)
                {
                    ProjectData.SetProjectError(exc);
                    Exception ex = exc;
                    dbTableDataTable = null;
                    TORTERIOMessaging.MessageAdd2("Function 'getXlsSheetContent' cannot read Sheet '" + SheetName + "': " + ex.Message, null, ErrMsgType, false);
                    ProjectData.ClearProjectError();
                }
                finally
                {
                    //  close connection if it is open
                    if (adapter != null)
                    {
                        adapter.Dispose();
                        adapter = null;
                    }

                    if (connection.State == ConnectionState.Open)
                        connection.Close();

                }


 
            return dbTableDataTable;

        }

        /// <summary>
        /// Opens the connection if needed and starts a transaction on it. Because of the as cast, a
        /// DbConn that is null or not an OleDbConnection gives null instead of an error.
        /// </summary>
        public static object getDbTransaction(ref object DbConn)
        {

            OleDbTransaction dbTransAct = null;
            OleDbConnection connection = DbConn as OleDbConnection;

            // Create an OleDbTransaction
            if ((connection != null))
            {
                // open connection in case it is closed
                if (connection.State != ConnectionState.Open)
                    connection.Open();

                // open a Transaction in database
                dbTransAct = connection.BeginTransaction();
            }

            return dbTransAct;
        }

        /// <summary>
        /// Throws if DbTrAct is null or the commit fails; nothing is caught here.
        /// </summary>
        public static void commitDbTransaction(ref object DbTrAct)
        {

            OleDbTransaction dbTransAct = (OleDbTransaction)DbTrAct;

            //Commit In case of no errors => write all to database
            dbTransAct.Commit();
        }

        public static void disposeDbTransaction(ref object DbTrAct)
        {

            OleDbTransaction dbTransAct = (OleDbTransaction)DbTrAct;

            // Cleanup: Dispose of it...
            dbTransAct.Dispose();
        }

        /// <summary>
        /// Collects the table_name of each schema row, growing the array by one per row. On error
        /// the names found so far are returned after a message, and the connection is closed either
        /// way. All schema restrictions are null, so every table the provider lists is included.
        /// </summary>
        public static string[] getXlsSheetnames(ref object DbConn)
        {

            string[] sheets = new string[0];
            OleDbConnection connection = (OleDbConnection)DbConn;

            try
            {

                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                object[] schemaArgument = new object[4];
                DataTable dt = connection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, schemaArgument);

                foreach (DataRow row in dt.Rows)
                {
                    Array.Resize(ref sheets, sheets.Length + 1);
                    sheets[sheets.Length - 1] = row["table_name"].ToString();
                }
            }

                // Exception...
                catch (Exception exc)
                {
                    ProjectData.SetProjectError(exc);
                    Exception ex = exc;
                    TORTERIOMessaging.MessageAdd2("Function 'getXlsSheetnames' cannot read the sheet names: " + ex.Message, null, TORTERIOMessaging.MsgTypes.tShowMessageAlways, false);
                    ProjectData.ClearProjectError();
                }
                finally
                {

                    // Close Connection 
                    if (connection.State == ConnectionState.Open)
                        connection.Close();

                }

            return sheets;
        }

        /// <summary>
        /// Needs an open connection and the transaction from getDbTransaction on it, since it opens
        /// nothing itself. It returns true whenever it returns at all. A failing statement throws
        /// after the command is disposed, and the transaction is left to the caller.
        /// </summary>
        public static bool executeOleDbCommandNonQuery(ref object DbConn, ref object DbTrAct, string Str)
        {
            bool functionReturnValue = false;

            OleDbConnection dbConn = (OleDbConnection)DbConn;
            OleDbTransaction dbTransAct = (OleDbTransaction)DbTrAct;

            OleDbCommand cmd = new OleDbCommand(Str, dbConn, dbTransAct);
            try
            {
                cmd.ExecuteNonQuery();
            }
            finally
            {
                cmd.Dispose();
                cmd = null;
            }

            functionReturnValue = true;
            return functionReturnValue;
        }
    }
}
