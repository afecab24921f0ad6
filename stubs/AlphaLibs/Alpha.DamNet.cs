// Stand-in for the maker's Alpha.DamNet library (not the real one): connection data per entity,
// read from the application's <connectionStrings> (entry named after the entity; providerName
// System.Data.SqlClient is SQL Server, System.Data.OleDb is Access).
using System;
using System.Configuration;
using Alpha.Persistence.Connection;

namespace Alpha.DamNet
{
    public enum Tipos
    {
        SQLSERVER,
        ACCESS,
        ORACLE
    }

    public class DatosConexionNet
    {
        public string ConnectionStringNet { get; set; }
        public Tipos Tipo { get; set; }
    }

    public class DamNetMain
    {
        /// <summary>Throws when the configuration has no entry for the entity.</summary>
        public DatosConexionNet getDatosConexion(string entidad)
        {
            ConnectionStringSettings cs = ConfigurationManager.ConnectionStrings[entidad];
            if (cs == null)
                throw new InvalidOperationException("No hay conexión configurada para la entidad " + entidad);
            string proveedor = cs.ProviderName ?? "";
            Tipos tipo;
            if (proveedor.IndexOf("OleDb", StringComparison.OrdinalIgnoreCase) >= 0)
                tipo = Tipos.ACCESS;
            else if (proveedor.IndexOf("Oracle", StringComparison.OrdinalIgnoreCase) >= 0)
                tipo = Tipos.ORACLE;
            else
                tipo = Tipos.SQLSERVER;
            return new DatosConexionNet { ConnectionStringNet = cs.ConnectionString, Tipo = tipo };
        }
    }

    public class DataSourceDam : IDataSource
    {
        public string NombreEntidad { get; set; }
    }
}

namespace Alpha.DamNetOle
{
    // Imported by the library, which uses nothing from it.
    internal static class Marca { }
}
