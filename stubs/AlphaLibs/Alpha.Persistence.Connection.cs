// Stand-in for the maker's Alpha.Persistence.Connection library (not the real one): a DAO base that
// keeps one shared SQL Server connection per data source, opened on demand.
using System;
using System.Data;
using System.Data.SqlClient;
using Alpha.DamNet;
using Alpha.Util.Log;

namespace Alpha.Persistence.Connection
{
    public interface IDataSource
    {
        string NombreEntidad { get; set; }
    }

    public interface IDaoSqlConnection
    {
        SqlConnection getSqlConnection();
        void closeSqlConnection();
    }

    /// <summary>Gives the one SqlConnection of its data source's entity, opened when needed.</summary>
    public class DaoSqlConnection : IDaoSqlConnection
    {
        private IDataSource _dataSource;
        private SqlConnection _connection;

        public void setDataSource(IDataSource dataSource)
        {
            _dataSource = dataSource;
            _connection = null;
        }

        public SqlConnection getSqlConnection()
        {
            if (_connection == null)
                _connection = new SqlConnection(new DamNetMain().getDatosConexion(_dataSource.NombreEntidad).ConnectionStringNet);
            if (_connection.State != ConnectionState.Open)
            {
                if (_connection.State != ConnectionState.Closed)
                    _connection.Close();
                _connection.Open();
            }
            return _connection;
        }

        public void closeSqlConnection()
        {
            if (_connection != null)
                _connection.Close();
        }
    }

    public abstract class DaoBase
    {
        private IDaoSqlConnection _conexion;
        protected string _message = "";

        public void setConnection(IDaoSqlConnection conexion)
        {
            _conexion = conexion;
        }

        /// <summary>The DAO's shared connection, open.</summary>
        protected SqlConnection getSqlConnection()
        {
            return _conexion.getSqlConnection();
        }

        protected SqlCommand getSqlCommandSP(string nombre)
        {
            SqlCommand cmd = new SqlCommand(nombre, getSqlConnection());
            cmd.CommandType = CommandType.StoredProcedure;
            return cmd;
        }

        /// <summary>Closes the shared connection; the next getSqlConnection opens it again.</summary>
        protected void closeConnection()
        {
            try
            {
                if (_conexion != null)
                    _conexion.closeSqlConnection();
            }
            catch (Exception ex) { Logger.Error("closeConnection", ex); }
        }

        protected void closeCmd(SqlCommand cmd)
        {
            try { if (cmd != null) cmd.Dispose(); }
            catch (Exception ex) { Logger.Error("closeCmd", ex); }
        }

        protected void closeDataReader(SqlDataReader dr)
        {
            try { if (dr != null && !dr.IsClosed) dr.Close(); }
            catch (Exception ex) { Logger.Error("closeDataReader", ex); }
        }

        /// <summary>Clears the error state of the last call.</summary>
        protected void checkOK()
        {
            _message = "";
        }

        protected void setError(Exception ex, string message)
        {
            Logger.Error(ex.ToString());
            if (!string.IsNullOrEmpty(message))
                Logger.Error(message, ex);
        }
    }
}

namespace Alpha.Persistence.Connection.ConnectOleDb
{
    // Imported by the library, which uses nothing from it.
    internal static class Marca { }
}
