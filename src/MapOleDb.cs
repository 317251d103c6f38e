/*
 * Static helpers that each take a boxed OleDbConnection by ref, cast it, open it when needed and
 * usually close it again before returning. Callers therefore hand around one connection object,
 * created by getOleDbConn and finally released by finalizeOleDbConn. doesTableExist and
 * deleteTable wrap failures in an Exception with a German message, while executeCommand and
 * finalizeOleDbConn swallow them.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace TORTERIO
{
    public class MapOleDb
    {

        public MapOleDb()
        {
        }

        /// <summary>
        /// Scans the TABLE_NAME column of the schema and compares upper-cased names, so "t" finds
        /// table T. The connection is closed afterwards even if it was open on entry.
        /// </summary>
        public static bool doesTableExist(ref object DbConn, string TableName)
        {
            bool functionReturnValue = false;
            OleDbConnection connection = (OleDbConnection)DbConn;
            DataTable schemaTable;

            try
            {
                if (connection.State != ConnectionState.Open)
                    connection.Open();

                schemaTable = connection.GetSchema("TABLES");
                foreach (DataRow dr in schemaTable.Rows)
                {
                    if (TableName.ToUpper() == dr["TABLE_NAME"].ToString().ToUpper())
                    {
                        functionReturnValue = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new System.Exception("Fehler bei Abfrage ob Tabelle existiert", ex);
            }

            finally
            {
                // Close errors are ignored so they can't replace the result or the wrapped
                // exception.
                if (connection.State == ConnectionState.Open)
                {
                    try
                    {
                        connection.Close();
                    }
                    catch (Exception)
                    {
                    }                    
                }
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Returns false without error when the table does not exist. The name goes unquoted into
        /// DROP TABLE, so it must be usable there exactly as written.
        /// </summary>
        public static bool deleteTable(ref object DbConn, string TableName)
        {
            bool functionReturnValue = false;
            OleDbConnection connection = (OleDbConnection)DbConn;

            try
            {
                if (connection.State != ConnectionState.Open)
                    connection.Open();

                // Check if table to be deleted exists, otherwise generate error!
                if (doesTableExist(ref DbConn, TableName))
                {
                    string SQL = "DROP TABLE " + TableName;

                    // Needed because doesTableExist closed the connection in its finally block.
                    if (connection.State != ConnectionState.Open)
                        connection.Open();

                    OleDbCommand cmd = new OleDbCommand(SQL, connection);
                    cmd.ExecuteNonQuery();
                    functionReturnValue = true;
                }
            }
            catch (Exception ex)
            {
                throw new System.Exception("Fehler bei Tabelle löschen", ex);
            }

            finally
            {
                if (connection.State == ConnectionState.Open)
                {
                    try
                    {
                        connection.Close();
                    }
                    catch (Exception)
                    {
                    }                    
                }
            }

            return functionReturnValue;
        }
        
        /// <summary>
        /// Returns true if the command ran and false on any exception, which is not passed on. With
        /// closeDB false the connection stays open for a following call; the command is disposed
        /// either way.
        /// </summary>
        public static bool executeCommand(ref object DbConn, string CmdStr, bool closeDB = true)
        {

            bool functionReturnValue = true;
            OleDbCommand comm = null;
            OleDbConnection connection = (OleDbConnection)DbConn;

            try
            {
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                comm = new OleDbCommand(CmdStr, connection);
                comm.ExecuteNonQuery();
            }
            catch (Exception)
            {
                functionReturnValue = false;
            }

            finally
            {

                if (comm != null)
                {
                    // Dispose of the command...
                    try
                    {
                        comm.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                    comm = null;
                }

                if (closeDB)
                {
                    // Close Connection? 
                    if (connection.State != ConnectionState.Closed)
                    {
                        // Yes: close the Database
                        try
                        {
                            connection.Close();
                        }
                        catch (Exception)
                        {
                        }

                    }
                }
            }
            return functionReturnValue;
        }
        
        /// <summary>
        /// Opens and closes once to prove the string works, then returns the closed connection
        /// boxed as object. A failure is rethrown as an Exception with the message "Fehler bei
        /// Zugriff auf OleDB" and the original as inner exception.
        /// </summary>
        public static Object getOleDbConn(string ConnStr)
        {
            OleDbConnection dbConn = null;

            // Create Connection (Verbindung Eststellung)
            try
            {
                dbConn = new OleDbConnection();
                dbConn.ConnectionString = ConnStr;
                dbConn.Open();
                dbConn.Close();
            }

            catch (Exception ex)
            {
                throw new System.Exception("Fehler bei Zugriff auf OleDB", ex);

            }
            return dbConn;
        }
        
        /// <summary>
        /// Closes and disposes, ignoring errors from either, and sets the caller's variable to
        /// null. It returns true in every case, including when the connection was already null.
        /// </summary>
        public static bool finalizeOleDbConn(ref object DbConn)
        {
            bool functionReturnValue = true;
            OleDbConnection connection = (OleDbConnection)DbConn;

            // Close Dababase
            if ((connection != null))
            {
                if (connection.State != ConnectionState.Closed)
                {
                    try
                    {
                        connection.Close();
                    }
                    catch (Exception)
                    {

                    }
                }

                try
                {
                    connection.Dispose();
                }
                catch (Exception)
                {

                }
                DbConn = null;
            }
            return functionReturnValue;

        }

    }
}
