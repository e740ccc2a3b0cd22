/*
 * Every setting getter rereads the whole INI file through GetINI, so a change written by
 * SaveSageINIAPI is seen on the next read with no cache in between. Program.CreateForm fills
 * haloInstance from these settings before the window is made. WriteLog funnels appends through one
 * lock, and RunSQLQuery takes its connection string from the SQLConnection setting on each call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using HaloAccountsIntegrator.Model;

namespace Selrevik.Sage50CanadaSync
{
    /// <summary>
    /// The settings (Sage50UKSync.ini, key=value lines in the program's folder), the log file beside
    /// it, the service-desk instance and the SQL queries that the window shares.
    /// </summary>
    public static class Utility
    {
        public static HaloInstance haloInstance;

        private static readonly object logLock = new object();
        private static string Folder => AppDomain.CurrentDomain.BaseDirectory;
        private static string INIFile => Path.Combine(Folder, "Sage50UKSync.ini");

        public static void WriteLog(string text)
        {
            // The lock stops two threads of this process from interleaving their appends; each
            // call opens and closes the log file.
            lock (logLock)
            {
                File.AppendAllText(Path.Combine(Folder, "Sage50UKSync.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
            }
        }

        public static string GetINI(string key)
        {
            foreach (string line in File.ReadAllLines(INIFile))
            {
                int equals = line.IndexOf('=');
                // equals > 0 skips lines with no '=' or one that starts with '='. Only the first
                // '=' splits, so "HaloSecret = a=b" gives key "HaloSecret" and value "a=b"; the
                // first matching line wins.
                if (equals > 0 && line.Substring(0, equals).Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(equals + 1).Trim();
                }
            }
            // A missing key gives an empty string, not null, while a missing INI file makes
            // ReadAllLines throw.
            return "";
        }

        public static string GetINISageDatapath() => GetINI("SageDatapath");
        public static string GetINISageUsername() => GetINI("SageUsername");
        public static string SagePassword => GetINI("SagePassword");
        public static string GetINISageFullDatapath() => GetINI("SageFullDatapath");
        public static string GetSQLDatabaseConn() => GetINI("SQLConnection");

        /// <summary>
        /// Writes the given settings to the INI file; an empty argument leaves its setting as it is.
        /// </summary>
        public static void SaveSageINIAPI(string haloInstanceURL, string haloClientID, string haloSecret, string sageDatapath, string sageUsername, string sageFullDatapath)
        {
            var settings = new Dictionary<string, string>
            {
                ["HaloInstanceURL"] = haloInstanceURL,
                ["HaloClientID"] = haloClientID,
                ["HaloSecret"] = haloSecret,
                ["SageDatapath"] = sageDatapath,
                ["SageUsername"] = sageUsername,
                ["SageFullDatapath"] = sageFullDatapath,
            };
            List<string> lines = File.ReadAllLines(INIFile).ToList();
            // Empty values are skipped, so this method cannot clear a setting; a null value passes
            // the filter and is written as "Key=".
            foreach (var setting in settings.Where(s => s.Value != ""))
            {
                // Unlike GetINI, a line with no '=' at all also matches on its whole text. Only
                // the first matching line is replaced, which is also the one GetINI reads.
                int index = lines.FindIndex(l => l.Split('=')[0].Trim().Equals(setting.Key, StringComparison.OrdinalIgnoreCase));
                if (index < 0)
                    lines.Add(setting.Key + "=" + setting.Value);
                else
                    lines[index] = setting.Key + "=" + setting.Value;
            }
            File.WriteAllLines(INIFile, lines);
        }

        public static DataTable RunSQLQuery(string sql)
        {
            DataTable table = new DataTable();
            // The adapter is given a connection string, so it makes its own connection, and Fill
            // opens and closes it.
            using (SqlDataAdapter adapter = new SqlDataAdapter(sql, GetSQLDatabaseConn()))
            {
                adapter.Fill(table);
            }
            return table;
        }
    }
}
