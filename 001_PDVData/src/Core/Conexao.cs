/*
 * Keeps two shared SQLite connections: one to the cadastro database and one to the movimento
 * database. Each is a file named after its constant, inside a data folder under the application
 * base directory. Each getter builds its connection on first use: it creates the folder, opens the
 * file and runs the matching script from the Schema folder. Later calls only reopen the connection
 * if it is closed. ResetConexao closes and drops both connections, so the next getter call builds
 * a new one and runs its script again.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using Dapper;

namespace PDV.Data.Core
{
    public class Conexao
    {
        /// <summary>
        /// Shared by every caller across calls; null means not yet created or already reset by
        /// ResetConexao.
        /// </summary>
        internal static IDbConnection _conexaoCad;
        internal static IDbConnection _conexaoMov;

        public const string DB_CAD = "cadastro";
        public const string DB_MOV = "movimento";

        public static IDbConnection GetConexaoCad()
        {
            if (_conexaoCad == null)
            {
                Directory.CreateDirectory(GetDataBaseDirectory());
                _conexaoCad = new SQLiteConnection(GetConnectionString(DB_CAD));
                _conexaoCad.Open();
                // The script runs on every newly created connection, not once per database file,
                // so it runs again after each ResetConexao.
                _conexaoCad.Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema", DB_CAD + ".sql")));
            }
            // Covers a connection that was created earlier and closed since; the same instance is
            // reopened rather than replaced.
            if (_conexaoCad.State != ConnectionState.Open)
            {
                _conexaoCad.Open();
            }
            return _conexaoCad;
        }

        public static IDbConnection GetConexaoMov()
        {
            if (_conexaoMov == null)
            {
                Directory.CreateDirectory(GetDataBaseDirectory());
                _conexaoMov = new SQLiteConnection(GetConnectionString(DB_MOV));
                _conexaoMov.Open();
                _conexaoMov.Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema", DB_MOV + ".sql")));
            }
            if (_conexaoMov.State != ConnectionState.Open)
            {
                _conexaoMov.Open();
            }
            return _conexaoMov;
        }

        /// <summary>
        /// Both connections are disposed and set to null, so nothing reuses the old instances.
        /// </summary>
        public static void ResetConexao()
        {
            if (_conexaoCad != null)
            {
                if (_conexaoCad.State == ConnectionState.Open)
                {
                    _conexaoCad.Close();
                }
                _conexaoCad.Dispose();
                _conexaoCad = null;
            }
            if (_conexaoMov != null)
            {
                if (_conexaoMov.State == ConnectionState.Open)
                {
                    _conexaoMov.Close();
                }
                _conexaoMov.Dispose();
                _conexaoMov = null;
            }
        }

        public static string GetConnectionString(string nomeDB)
        {
            string dataBasePath = GetDataBasePath(nomeDB);
            // For DB_MOV this points Data Source at movimento.db inside the data folder under the
            // application base directory.
            return "Data Source=" + dataBasePath + ";";
        }

        public static string GetDataBasePath(string nomeDB)
        {
            return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", nomeDB + ".db");
        }

        public static string GetDataBaseDirectory()
        {
            return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        }
    }
}
