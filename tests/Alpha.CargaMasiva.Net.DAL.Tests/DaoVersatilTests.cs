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
            SqlFactoryDA.set_myAppInfo("PruebasDAL");
            catalogoDA da = SqlFactoryDA.getcatalogoDA();
            Assert.Equal(Tipos.SQLSERVER, da.tipoConexion);
            Assert.EndsWith(";Application Name=PruebasDAL;", da.connectionString);

            var otro = new catalogoDA();
            otro.setConnection("Data Source=x;Application Name=Otra", Tipos.SQLSERVER, "PruebasDAL");
            Assert.Equal("Data Source=x;Application Name=Otra", otro.connectionString);
        }
    }
}
