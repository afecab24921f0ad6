using System;
using System.Configuration;
using System.IO;
using SqlServerStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Alpha.CargaMasiva.Net.DAL.Tests
{
    /// <summary>
    /// Hosts the SQL Server stand-in in-process for the whole test run, on the port of App.config,
    /// with the library's schema loaded into an in-memory database.
    /// </summary>
    public static class ServidorPrueba
    {
        private static readonly object _lock = new object();
        private static TSqlEngine _motor;
        private static TdsServer _servidor;

        public static void Iniciar()
        {
            lock (_lock)
            {
                if (_motor != null)
                    return;
                // The base directory, not the assembly's location: xunit may run a shadow copy.
                var motor = new TSqlEngine();
                motor.EjecutarScript(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Database", "schema.sql")));
                int puerto = int.Parse(ConfigurationManager.AppSettings["puertoStandIn"]);
                _servidor = new TdsServer(() => motor.AbrirSesion(), puerto, "SQLEXPRESS");
                _servidor.Iniciar();
                _motor = motor;
                SqlFactoryDA.set_myAppInfo("PruebasDAL");
            }
        }

        /// <summary>Runs T-SQL straight on the stand-in's engine, for test data.</summary>
        public static void Ejecutar(string sql)
        {
            Iniciar();
            _motor.EjecutarScript(sql);
        }
    }
}
