/*
 * Tests SqlFactoryDA and the connection setup of a DA. The application name is appended to the
 * connection string only when it is absent. A failed connection lookup is repeated on each request
 * rather than kept, which is checked in a separate AppDomain whose configuration file has no
 * connection strings.
 */
using System;
using System.IO;
using Alpha.CargaMasiva.Net.DAL;
using Alpha.CargaMasiva.Net.DAL.DA;
using Alpha.DamNet;
using Xunit;

namespace Alpha.CargaMasiva.Net.DAL.Tests
{
    public class DaoVersatilTests
    {
        [Fact]
        public void ElFactoryAgregaElNombreDeLaAplicacionSoloSiFalta()
        {
            // After set_myAppInfo, the factory's connection strings end with ";Application
            // Name=PruebasDAL;".
            SqlFactoryDA.set_myAppInfo("PruebasDAL");
            catalogoDA da = SqlFactoryDA.getcatalogoDA();
            Assert.Equal(Tipos.SQLSERVER, da.tipoConexion);
            Assert.EndsWith(";Application Name=PruebasDAL;", da.connectionString);

            var otro = new catalogoDA();
            // A string that already names an application is kept exactly as given.
            otro.setConnection("Data Source=x;Application Name=Otra", Tipos.SQLSERVER, "PruebasDAL");
            Assert.Equal("Data Source=x;Application Name=Otra", otro.connectionString);
        }

        [Fact]
        public void UnaBusquedaDeConexionFallidaSeRepiteEnElPedidoSiguiente()
        {
            // A second domain whose configuration has no connections, so every lookup fails.
            string config = Path.GetTempFileName();
            File.WriteAllText(config, "<configuration><connectionStrings/></configuration>");
            var setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config };
            // The new domain reads its settings from the temporary file while loading assemblies
            // from the current base directory.
            AppDomain dominio = AppDomain.CreateDomain("SinConexiones", null, setup);
            try
            {
                dominio.DoCallBack(PedirDosVeces);
                // Two failures show the second call looked the connection up again instead of
                // reusing the first result.
                Assert.Equal(2, dominio.GetData("fallos"));
            }
            finally
            {
                // The domain is unloaded before the file is deleted, and both happen even when the
                // assertion fails.
                AppDomain.Unload(dominio);
                File.Delete(config);
            }
        }

        private static void PedirDosVeces()
        {
            int fallos = 0;
            for (int i = 0; i < 2; i++)
                try { SqlFactoryDA.getPAISDA(); } catch (InvalidOperationException) { fallos++; }
            AppDomain.CurrentDomain.SetData("fallos", fallos);
        }
    }
}
