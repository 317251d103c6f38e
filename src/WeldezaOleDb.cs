/*
 * Holds one OLE DB connection, created from the constructor's connection string and opened on
 * demand, and runs plain SQL through it. Its members behave like the same-named ones of ISHDB, but
 * there is no parameterised query. RunQuery, OpenConnection, TestConnection and CloseConnection
 * catch every exception and report it only through their return value (null, false or error text),
 * while RunNonQuery passes exceptions on.
 */
using TORTERIO.TORTERIOTools;
using System;
using System.Data;
using System.Data.OleDb;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace TORTERIO
{
    public class WeldezaOleDb
    {
        // Diese Datei darf nur noch default Einstellungen zum Connektieren mit excel enthalten,
        // sonst wird es zu chaotisch, so dass nicht mehr zu überblicken, wer was verwenden soll.
        // Die Programme ISHDB und DalvaDex sollten somit berüscksichtigt werden.
        
        private OleDbConnection pConnection;
        private string pConnstr;

        /// <summary>
        /// Gives null when the connection can't be opened, the SQL is blank or the query fails;
        /// otherwise returns a new table with all result rows.
        /// </summary>
        public DataTable RunQuery(string SQL)
        {

            try
            {

                if (pConnection.State != ConnectionState.Open)
                {
                    bool connected = OpenConnection();
                    if (!connected)
                    {
                        return null;
                    }
                }

                if (SQL.Trim().Length > 0)
                {
                    OleDbCommand comm = new OleDbCommand(SQL, pConnection);
                    DataTable table = new DataTable();
                    OleDbDataAdapter da = new OleDbDataAdapter(comm);
                    da.Fill(table);
                    return table;

                }

                else
                {

                    return null;
                }

            }

            catch (Exception exc)
            {
                ProjectData.SetProjectError(exc);
                ProjectData.ClearProjectError();
                return null;
            }
        }

        /// <summary>
        /// Leaves the connection open on success, so later calls reuse it until CloseConnection.
        /// </summary>
        public bool OpenConnection()
        {
            bool connected = false;

            try
            {
                // Open Connection (Verbindung herstellen)
                if (pConnection == null)
                    pConnection = new OleDbConnection(pConnstr);
                if (pConnection.State != ConnectionState.Open)
                    pConnection.Open();
                connected = true;
            }

            catch (Exception exc)
            {
                ProjectData.SetProjectError(exc);
                connected = false;
                ProjectData.ClearProjectError();
            }

            return connected;
        }

        /// <summary>
        /// Leaves the connection closed even if it was open before. Success gives the empty string,
        /// failure the exception's full ToString text including the stack trace.
        /// </summary>
        public string TestConnection()
        {

            try
            {

                // Open Connection (Verbindung herstellen)
                if (pConnection == null)
                    pConnection = new OleDbConnection(pConnstr);
                if (pConnection.State != ConnectionState.Open)
                    pConnection.Open();
                pConnection.Close();
                return "";

            }

            catch (Exception exc)
            {
                ProjectData.SetProjectError(exc);
                Exception ex = exc;
                string message = ex.ToString();
                ProjectData.ClearProjectError();
                return message;
            }
        }

        public void CloseConnection()
        {

            // Close Connection (Verbindung beenden)

            try
            {
                if (pConnection.State == ConnectionState.Open)
                    pConnection.Close();
            }

            catch (Exception exc)
            {
                ProjectData.SetProjectError(exc);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// The result of OpenConnection is not checked, so a failed open shows up as the exception
        /// thrown by ExecuteNonQuery.
        /// </summary>
        public void RunNonQuery(string sql)
        {
            // Check wether Connection is open

            if (pConnection.State != ConnectionState.Open)
                OpenConnection();

            OleDbCommand comm = new OleDbCommand(sql, pConnection);
            comm.ExecuteNonQuery();

        }

        /// <summary>
        /// The connection object is made here but not opened. The string is also kept in pConnstr,
        /// which OpenConnection and TestConnection use if pConnection is null.
        /// </summary>
        public WeldezaOleDb(string Connstr)
        {
            pConnstr = Connstr;
            pConnection = new OleDbConnection();
            pConnection.ConnectionString = pConnstr;
        }
    }

}
