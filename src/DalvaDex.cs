/*
 * Wraps one OLE DB connection, built from the connection string given at construction, for running
 * SQL. The query methods open it on demand and leave it open until CloseConnection, so several
 * calls share it. RunQuery, OpenConnection, TestConnection and CloseConnection swallow every
 * exception and report only through null, false or message text, while RunNonQuery lets exceptions
 * through. Two static helpers build connection strings, one from a file name and one from
 * application settings.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.OleDb;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using TORTERIO.TORTERIOTools;

namespace TORTERIO
{
    public class ISHDB
    {
        private OleDbConnection pConnection;
        private string pConnstr;

        public static string GetConnstrMdb(string filename)
        {
            // nur für access 32 Bit
            string connstr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + filename;
            return connstr;
        }

        public static string GetConnstrMdb64(string filename)
        {
            //nur für SQL 64 Bit
            string connstr = My.MySettings.Default.ConnstrMdb64;

            return connstr;
        }

        /// <summary>
        /// Returns the filled table, or null when the connection can't be opened, the SQL is blank
        /// or whitespace, or the query throws; callers can't tell these cases apart.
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

        public DataTable RunQuery(string SQL, StringCollection ParamNames, StringCollection ParamVals)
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
                    // The command is made before the rewrite because the rewrite callback adds
                    // parameters to it; CommandText is replaced afterwards.
                    OleDbCommand comm = new OleDbCommand(SQL, pConnection);

                    // die Platzhalter ? werden der Reihe nach gebunden: Parameter in der Reihenfolge der @Namen im SQL anfügen
                    int i = 0;
                    // \w+ takes the whole word, so @namex never matches the entry name. Example:
                    // "Name <> @namex AND Qty > @name" with names {name, namex} and values {50,
                    // washer} becomes "Name <> ? AND Qty > ?", bound to washer and then 50. An
                    // unknown @word stays as written, and a name used twice adds its value twice,
                    // once per ?.
                    SQL = Regex.Replace(SQL, @"@(\w+)", m =>
                    {                        
                        i = ParamNames.IndexOf(m.Groups[1].Value);
                        if (i < 0)
                            return m.Value;
                        comm.Parameters.Add(new OleDbParameter(ParamNames[i], ParamVals[i]));
                        return "?";
                    });
                    comm.CommandText = SQL;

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
        /// Creates the connection if it is missing and opens it unless it is already open; returns
        /// false instead of throwing when opening fails.
        /// </summary>
        public bool OpenConnection()
        {
            bool connected = false;
            try
            {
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
        /// Opens and then closes the connection, so a connection that was open before is left
        /// closed. Returns the empty string on success, otherwise the exception's full ToString
        /// text.
        /// </summary>
        public string TestConnection()
        {
            try
            {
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

        public void CloseConnection() {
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
        /// Does not check OpenConnection's result, so a failed open surfaces as the exception from
        /// ExecuteNonQuery; on success the connection stays open afterwards.
        /// </summary>
        public void RunNonQuery(string sql)
        {
            if (pConnection.State != ConnectionState.Open)
                OpenConnection();

            OleDbCommand comm = new OleDbCommand(sql, pConnection);
            comm.ExecuteNonQuery();
        }

        public ISHDB(string Connstr)
        {
            pConnstr = Connstr;
            pConnection = new OleDbConnection();
            pConnection.ConnectionString = pConnstr;
        }
            
    }
}
