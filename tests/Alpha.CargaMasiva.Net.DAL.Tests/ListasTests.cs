/*
 * Tests the data-access classes that SqlFactoryDA returns against the in-process database that
 * ServidorPrueba starts: catalog sets, countries, country mappings, interventions, goods states,
 * the reads of OtrosDA, and the connection settings of three DAOs. Each test builds its own keys
 * with Clave, because the database is shared across the whole run and rows from other tests stay
 * in it. For the same reason, assertions on list reads filter to the test's own keys. Some tests
 * seed rows with raw T-SQL through ServidorPrueba.Ejecutar before reading them back through a DAO.
 */
using System;
using System.Configuration;
using System.Linq;
using Alpha.CargaMasiva.Net.DAL;
using Alpha.CargaMasiva.Net.DAL.DA;
using Alpha.CargaMasiva.Net.DAL.Entities;
using Alpha.DamNet;
using Xunit;

namespace Alpha.CargaMasiva.Net.DAL.Tests
{
    public class ListasTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so this runs before each one, but Iniciar
        /// returns at once after the first call.
        /// </summary>
        public ListasTests()
        {
            ServidorPrueba.Iniciar();
        }

        private static string Clave(string prefijo)
        {
            // The "N" format gives 32 hex digits with no hyphens, and the key keeps the first 7 of
            // them. For example, prefix "K1" yields a 9-character key of "K1" plus 7 random hex
            // digits.
            return prefijo + Guid.NewGuid().ToString("N").Substring(0, 7);
        }

        [Fact]
        public void LosConjuntosDeCatalogosSeCreanModificanListanYBorran()
        {
            catalogoDA cats = SqlFactoryDA.getcatalogoDA();
            conjuntoCatalogoDA da = SqlFactoryDA.getConjuntoCatalogoDA();
            catalogo c1 = cats.create(Clave("K1"), "Primero", "A1");
            catalogo c2 = cats.create(Clave("K2"), "Segundo", "A2");
            string id = Clave("J");

            // The set is then read back three ways: the list of sets, its catalog ids, and the
            // full catalogs through catalogoDA.selectByConjunto.
            da.CrearConjunto(id, "Conjunto", new[] { c1, c2 });
            Assert.Equal("Conjunto", da.SeleccionarConjuntos().Single(c => c.Id == id).Descripcion);
            // Sorting makes the check independent of the order in which the DAO returns ids.
            Assert.Equal(new[] { c1.idcatalogo, c2.idcatalogo }, da.SeleccionarCatalogosDeConjunto(id).OrderBy(x => x));
            Assert.Equal(new[] { "Primero", "Segundo" }, cats.selectByConjunto(id).Select(c => c.descripcion).OrderBy(x => x));

            // Modifying replaces both the description and the member list, so passing only c2 must
            // leave exactly one catalog, identified by its suffix "A2".
            da.ModificarConjunto(id, "Cambiado", new[] { c2 });
            Assert.Equal("Cambiado", da.SeleccionarConjuntos().Single(c => c.Id == id).Descripcion);
            Assert.Equal(c2.idcatalogo, Assert.Single(da.SeleccionarCatalogosDeConjunto(id)));
            Assert.Equal("A2", Assert.Single(cats.selectByConjunto(id)).sufijoAA);

            da.EliminarConjunto(id);
            Assert.DoesNotContain(da.SeleccionarConjuntos(), c => c.Id == id);
            Assert.Empty(da.SeleccionarCatalogosDeConjunto(id));
            Assert.Empty(cats.selectByConjunto(id));
        }

        [Fact]
        public void LosPaisesSeCreanModificanBuscanYBorran()
        {
            PAISDA da = SqlFactoryDA.getPAISDA();
            string a = Clave("P"), b = Clave("Q");

            // In this DAO, insert returns 0 on success, while update and delete return 1 for one
            // affected row. create returns the entity, or null on a duplicate (see the next test).
            Assert.Equal(0, da.insert(new PAIS { id = a, descripcion = "Zeta " + a }));
            Assert.NotNull(da.create(b, "Alfa " + b));
            Assert.Equal(1, da.update(new PAIS { id = a, descripcion = "Beta " + a }));

            // The expected text shows that PAIS.ToString puts the description, a space, then the
            // id.
            Assert.Equal("Beta " + a + " " + a, da.selectById(a).ToString());
            Assert.True(da.existById(b));
            // A null argument drops that filter. When both are given, both must match, so a's id
            // with b's description finds nothing below.
            Assert.Equal(b, Assert.Single(da.selectBy(null, "Alfa " + b)).id);
            Assert.Equal("Beta " + a, Assert.Single(da.selectBy(a, null)).descripcion);
            Assert.Empty(da.selectBy(a, "Alfa " + b));
            // selectAll comes ordered by description.
            Assert.Equal(new[] { b, a }, da.selectAll().Where(p => p.id == a || p.id == b).Select(p => p.id));

            // After deleteById and delete each remove one row, selectById gives null and existById
            // gives false.
            Assert.Equal(1, da.deleteById(a));
            Assert.Equal(1, da.delete(new PAIS { id = b }));
            Assert.Null(da.selectById(a));
            Assert.False(da.existById(b));
        }

        [Fact]
        public void UnPaisRepetidoDevuelveMenosUno()
        {
            PAISDA da = SqlFactoryDA.getPAISDA();
            string a = Clave("R");
            Assert.NotNull(da.create(a, "Original"));

            // A repeated id makes insert return -1 and create return null. The first description
            // stays unchanged, and updating an id that does not exist affects 0 rows.
            Assert.Equal(-1, da.insert(new PAIS { id = a, descripcion = "Otro" }));
            Assert.Null(da.create(a, "Otro"));
            Assert.Equal("Original", da.selectById(a).descripcion);
            Assert.Equal(0, da.update(new PAIS { id = Clave("N"), descripcion = "x" }));
        }

        [Fact]
        public void LosMapeosDePaisSeCreanModificanBuscanYBorran()
        {
            mapeo_paisDA da = SqlFactoryDA.getmapeo_paisDA();
            string p1 = Clave("M"), p2 = Clave("N"), externo = "Externo " + p1, otro = "Otro " + p1;

            Assert.Equal(0, da.insert(new mapeo_pais { idPais = p1, Pais_Externo = externo }));
            Assert.Equal(otro, da.create(p1, otro).Pais_Externo);
            // The update points the external name at another country.
            Assert.Equal(1, da.update(new mapeo_pais { idPais = p2, Pais_Externo = otro }));

            // The row created as (p1, otro) now reads as (p2, otro), while p1 keeps only the row
            // (p1, externo) from the insert.
            Assert.True(da.existById(p2, otro));
            Assert.False(da.existById(p1, otro));
            Assert.Equal(externo, da.selectById(p1, externo).Pais_Externo);
            Assert.Equal(p2, Assert.Single(da.selectBy(null, otro)).idPais);
            Assert.Equal(externo, Assert.Single(da.selectBy(p1, null)).Pais_Externo);
            Assert.Equal(new[] { externo, otro }, da.selectAll().Where(m => m.idPais == p1 || m.idPais == p2).Select(m => m.Pais_Externo));

            Assert.Equal(1, da.deleteById(p1, externo));
            Assert.Equal(1, da.delete(new mapeo_pais { idPais = p2, Pais_Externo = otro }));
            Assert.Empty(da.selectBy(p2, null));
        }

        [Fact]
        public void UnMapeoRepetidoDevuelveMenosUnoYUnoFaltanteNull()
        {
            mapeo_paisDA da = SqlFactoryDA.getmapeo_paisDA();
            string p = Clave("X");
            Assert.Equal(0, da.insert(new mapeo_pais { idPais = p, Pais_Externo = "E" }));

            // A repeated pair gives -1. A missing pair gives null from selectById, false from
            // existById and 0 rows from deleteById.
            Assert.Equal(-1, da.insert(new mapeo_pais { idPais = p, Pais_Externo = "E" }));
            Assert.Null(da.selectById(p, "F"));
            Assert.False(da.existById(p, "F"));
            Assert.Equal(0, da.deleteById(p, "F"));
        }

        [Fact]
        public void LasIntervencionesSeCreanListanYBorranSalvoEnUso()
        {
            IntervencionDA da = SqlFactoryDA.getIntervencionDA();
            string libre = Clave("I"), usada = Clave("U");

            // CrearIntervencion returns true when it adds a name and false when the name already
            // exists.
            Assert.True(da.CrearIntervencion(libre));
            Assert.True(da.CrearIntervencion(usada));
            // A name already there is not created twice.
            Assert.False(da.CrearIntervencion(libre));
            var propias = da.SeleccionarIntervenciones().Where(i => i.Nombre == libre || i.Nombre == usada).ToList();
            Assert.Equal(2, propias.Count);
            // Each new intervention must get its own positive GeneradorId, which is the value the
            // link row below refers to.
            Assert.True(propias.All(i => i.GeneradorId > 0) && propias[0].GeneradorId != propias[1].GeneradorId);

            // An intervention linked to an article is not deleted.
            int idUsada = propias.Single(i => i.Nombre == usada).GeneradorId;
            // The raw insert ties the intervention's GeneradorId to an article through
            // IdIntervencion. While that row exists, EliminarIntervencion returns false and keeps
            // the intervention.
            ServidorPrueba.Ejecutar("INSERT INTO IntervencionesCatarticulos (IdCatalogo, IdArticulo, IdIntervencion) VALUES ('" + usada + "', 'A1', " + idUsada + ")");
            Assert.False(da.EliminarIntervencion(usada));
            Assert.True(da.EliminarIntervencion(libre));

            var quedan = da.SeleccionarIntervenciones().Where(i => i.Nombre == libre || i.Nombre == usada);
            Assert.Equal(usada, Assert.Single(quedan).Nombre);
        }

        [Fact]
        public void LosEstadosDeMercaderiaSeLeen()
        {
            // The ids are deleted first so the inserts succeed whether or not those rows are
            // already there.
            ServidorPrueba.Ejecutar("DELETE FROM EstadoMercaderia WHERE id IN ('8', '9')\n" +
                "INSERT INTO EstadoMercaderia (id, descripcion) VALUES ('8', 'Usado')\n" +
                "INSERT INTO EstadoMercaderia (id, descripcion) VALUES ('9', 'Nuevo')");
            EstadoMercaderiaDA da = SqlFactoryDA.getEstadoMercaderiaDA();

            EstadoMercaderia e = da.selectById("9");
            // The id stored as the text '9' reads back as the integer ID 9.
            Assert.Equal(9, e.ID);
            Assert.Equal("Nuevo", e.Descripcion);
            Assert.Equal(new[] { "Usado", "Nuevo" }, da.selectAll().Where(x => x.ID >= 8).OrderBy(x => x.ID).Select(x => x.Descripcion));
            // A missing id and a null id both yield null.
            Assert.Null(da.selectById("7"));
            Assert.Null(da.selectById(null));
        }

        [Fact]
        public void OtrosDaLeeFechaVentajasEInformacion()
        {
            string v = Clave("V"), i = Clave("F");
            // The date table is emptied first so that the single row inserted is the one
            // GetFechaActualizacionDatosLNA reads.
            ServidorPrueba.Ejecutar("DELETE FROM LNAPIFECHADEDATOS\n" +
                "INSERT INTO LNAPIFECHADEDATOS (fechaCatalogos) VALUES ('2024-03-15 10:30:00')\n" +
                "INSERT INTO ventajas (id, descripcion) VALUES ('" + v + "', 'Ventaja " + v + "')\n" +
                "INSERT INTO informacion (id, descripcion) VALUES ('" + i + "', 'Info " + i + "')");
            OtrosDA da = SqlFactoryDA.getOtrosDA();

            // The stored text value must come back as a DateTime with the same components.
            Assert.Equal(new DateTime(2024, 3, 15, 10, 30, 0), da.GetFechaActualizacionDatosLNA());
            Assert.Equal("Ventaja " + v, da.GetVentajas().Single(x => x.id == v).descripcion);
            Assert.Equal("Info " + i, da.GetInformacionComp().Single(x => x.id == i).descripcion);
        }

        [Fact]
        public void LosGettersDeSubItemsYUnidadesUsanLaConexionDeLaEntidad()
        {
            string cs = ConfigurationManager.ConnectionStrings["CATALOGOS"].ConnectionString;
            // Only getSubItemsRetDA is given the name "CATALOGOS". Even so, all three must carry
            // the connection string configured under that name and the SQL Server connection type.
            DaoVersatil[] das = { SqlFactoryDA.getSubItemsDA(), SqlFactoryDA.getSubItemsRetDA("CATALOGOS"), SqlFactoryDA.getUnidadDA() };
            foreach (DaoVersatil da in das)
            {
                Assert.Equal(cs, da.connectionString);
                Assert.Equal(Tipos.SQLSERVER, da.tipoConexion);
            }
        }
    }
}
