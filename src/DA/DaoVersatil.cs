/*
 * Base class for the data-access classes. It keeps a connection string and a provider kind, both
 * set through setConnection, and turns them into an already opened ADO.NET connection: OleDb for
 * Access or SqlClient for SQL Server. Each query method creates one connection per call and
 * disposes it itself. Failures go to setError, which only logs, so subclasses report them through
 * their return values.
 */
using Alpha.DamNet;
using Alpha.Util.Log;
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Reflection;

namespace Alpha.CargaMasiva.Net.DAL.DA
{
    public abstract class DaoVersatil
    {
        /// <summary>
        /// Read by createConnection on every call, so a later setConnection affects only
        /// connections created after it.
        /// </summary>
        public string connectionString { get; protected set; }
        public Tipos tipoConexion { get; protected set; }

        public void setConnection(string connectionString, Tipos tipoConexion)
        {
            this.connectionString = connectionString;
            this.tipoConexion = tipoConexion;
        }

        /// <summary>
        /// The application name is appended only when the string has no Application Name key yet
        /// and myAppInfo is not empty, with a separator added if needed: "Server=s;Database=d" with
        /// "app" becomes "Server=s;Database=d;Application Name=app;".
        /// </summary>
        public void setConnection(string connectionString, Tipos tipoConexion, string myAppInfo)
        {
            if (!connectionString.Contains("Application Name") && String.IsNullOrEmpty(myAppInfo) == false)
                this.connectionString = connectionString.EndsWith(";") ? connectionString + "Application Name=" + myAppInfo + ";" : connectionString + ";Application Name=" + myAppInfo + ";";
            else
                this.connectionString = connectionString;

            this.tipoConexion = tipoConexion;
        }

        protected string ObtenerSqlAccess(string nombreArchivo)
        {
            // The file is found relative to the assembly's folder rather than the working
            // directory: nombreArchivo "x" reads QueryAccess\x.txt under that folder.
            return File.ReadAllText(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "QueryAccess\\" + nombreArchivo + ".txt"));
        }

        protected IDbConnection createConnection()
        {
            // Null, empty and whitespace-only strings are all rejected here, before any provider
            // object is built.
            if (string.IsNullOrEmpty((connectionString ?? "").Trim()))
            {
                throw new InvalidOperationException("La cadena de conexión no puede estar vacía");
            }
            MyLog.getLog().Debug("Connection type: " + tipoConexion);
            IDbConnection connection;
            switch (this.tipoConexion)
            {
                case Tipos.ACCESS:
                    connection = new OleDbConnection(connectionString);
                    break;
                case Tipos.SQLSERVER:
                    connection = new System.Data.SqlClient.SqlConnection(connectionString);
                    break;
                default:
                    throw new InvalidOperationException("No se puede crear una conexión del tipo de datos provisto");
            }
            // Opening here means a bad connection string fails inside the caller's try block and
            // is logged there; the connection that failed to open is disposed first.
            try { connection.Open(); }
            catch { connection.Dispose(); throw; }
            return connection;
        }

        /// <summary>
        /// Logs the full exception text and then the stack trace, and logs the caller's message
        /// with the exception only when that message is not blank.
        /// </summary>
        protected void setError(Exception error, string message = "")
        {
            Logger.Error(error.ToString());
            Logger.Error(error.StackTrace);
            if (message != null && message.Trim() != "")
            {
                Logger.Error(message, error);
            }
        }
    }
}
