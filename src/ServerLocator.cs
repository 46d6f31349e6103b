/*
 * Exposes SQL Server discovery to COM callers. It lists SQL Server instances visible on the
 * network, lists the databases on a chosen server, and reports a version string. The methods share
 * no state and can be called in any order. A failure comes back as an "ERROR: " array entry rather
 * than an exception.
 */
using System;
using System.Collections.Generic;
using System.Data.Sql;
using System.Runtime.InteropServices;


namespace SQLServerLocator
{
    internal static class VersionInfo {
        internal const string ProgramVersion = "1.0.0";
        internal const int BuildNumber = 34;
    }

    /// <summary>
    /// The fixed GUID keeps the COM class identity stable across builds, and AutoDual exposes a
    /// class interface for early- and late-binding COM clients.
    /// </summary>
    [Guid("3F9D64E7-91F3-4D43-9E9C-2E3AD1A28C52")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ServerLocator
    {
        /// <summary>
        /// Builds names as "host\instance" or just "host". For example, ServerName "DB1" with
        /// InstanceName "SQLEXPRESS" yields "DB1\SQLEXPRESS", while a default instance with an
        /// empty InstanceName yields "DB1".
        /// </summary>
        public string[] GetServers()
        {
            List<string> serverList = new List<string>();

            try
            {
                var dataTable = SqlDataSourceEnumerator.Instance.GetDataSources();
                foreach (System.Data.DataRow row in dataTable.Rows)
                {
                    // A DBNull cell passes the null check but its ToString gives "", so a missing
                    // value becomes an empty string.
                    string server = row["ServerName"] != null ? row["ServerName"].ToString() : "";
                    string instance = row["InstanceName"] != null ? row["InstanceName"].ToString() : "";
                    if (!string.IsNullOrEmpty(instance))
                    {
                        serverList.Add(server + "\\" + instance);
                    }
                    else
                    {
                        serverList.Add(server);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any names added before the exception stay in the array, with the error text
                // appended last.
                serverList.Add("ERROR: " + ex.Message);
            }
            return serverList.ToArray();
        }

        public string[] GetCatalogs(string serverName, string username = null, string password = null)
        {
            List<string> dbList = new List<string>();
            var builder = new System.Data.SqlClient.SqlConnectionStringBuilder();
            // A null server leaves DataSource empty, so the failure surfaces later as an error
            // entry.
            builder.DataSource = serverName ?? "";

            // If user and password are provided (not null and not empty), use SQL Server Authentication
            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
            {
                builder.UserID = username;
                builder.Password = password;
            }
            else
            {
                builder.IntegratedSecurity = true;
            }

            try
            {
                using (var conn = new System.Data.SqlClient.SqlConnection(builder.ConnectionString))
                {
                    conn.Open();
                    var dt = conn.GetSchema("Databases");
                    foreach (System.Data.DataRow row in dt.Rows)
                    {
                        string dbName = row["database_name"] != null ? row["database_name"].ToString() : "";
                        dbList.Add(dbName);
                    }
                }
            }
            catch (Exception ex)
            {
                // Callers must inspect entries for the "ERROR: " prefix, because one error string
                // looks like a database name.
                dbList.Add("ERROR: " + ex.Message);
            }
            return dbList.ToArray();
        }

        [ComVisible(true)]
        public string GetVersion()
        {
            return VersionInfo.ProgramVersion;
        }
    }
}
