/*
 * Tests the article data-access object catarticulosDA on SQL Server. NCM tariff positions and the
 * related tables are seeded with raw SQL through ServidorPrueba.Ejecutar. Helpers make unique
 * catalogue keys, random positions (optionally listed in every intervention table) and fully
 * populated articles. The tests cover create, read, search and delete, the three update paths,
 * per-article and per-position interventions, advantages and complementary information, the
 * transactional move between catalogues, suffix and internal-code lookups, and the refusal of a
 * repeated article.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Principal;
using Alpha.CargaMasiva.Net.DAL.DA;
using Alpha.CargaMasiva.Net.DAL.Entities;
using Xunit;

namespace Alpha.CargaMasiva.Net.DAL.Tests
{
    public class ArticulosTests
    {
        /// <summary>
        /// Seeded from a new Guid's hash, so each run draws different positions; it is static and
        /// shared by every test of the class.
        /// </summary>
        static readonly Random Azar = new Random(Guid.NewGuid().GetHashCode());
        /// <summary>
        /// The property calls the factory on every use.
        /// </summary>
        static catarticulosDA Da => SqlFactoryDA.getcatarticulosDA();

        public ArticulosTests() { ServidorPrueba.Iniciar(); }

        /// <summary>
        /// The prefix is followed by eight hex characters of a new Guid.
        /// </summary>
        internal static string Unico(string prefijo) => prefijo + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>A new position NNNN.NN.NN.NNNA; with intervenciones it has every one the NCM tables give.</summary>
        internal static string Posicion(bool intervenciones)
        {
            // Example: draws 12, 3, 45 and 678 give "0012.03.45.678A". Substring(0, 10) is then
            // "0012.03.45", and Substring(11, 3) is "678".
            string p = string.Format("{0:0000}.{1:00}.{2:00}.{3:000}A", Azar.Next(10000), Azar.Next(100), Azar.Next(100), Azar.Next(1000));
            // [003] gets 'A' and [076] gets 'CH' plus the three digits, which is read back as
            // chas. With intervenciones, [019] and [052] get '3.5' and '*'; without, they get NULL
            // and ''.
            string sql = string.Format("INSERT INTO ncm (POSICION_ARANCELARIA,[001],[002],[003],[019],[052],[076]) VALUES ('{0}','{1}','{2}','A',{3},'CH{2}')",
                p, p.Substring(0, 10), p.Substring(11, 3), intervenciones ? "'3.5','*'" : "NULL,''");
            // Extra rows in LNAPosicionesRes5 (with 'A7', read back as LNA), DJCP keyed by the
            // first 10 characters, dumping and capital goods.
            if (intervenciones)
                sql += string.Format(" INSERT INTO LNAPosicionesRes5 VALUES ('{0}','A7',0) INSERT INTO DJCP VALUES ('{1}')" +
                    " INSERT INTO NCM_DUMPING VALUES ('{0}') INSERT INTO NCM_BienDeCapital VALUES ('{0}')", p, p.Substring(0, 10));
            ServidorPrueba.Ejecutar(sql);
            return p;
        }

        /// <summary>
        /// Inserts a fully populated article and asserts the 0 that insert returns on success, so
        /// callers can rely on the row existing.
        /// </summary>
        internal static catarticulos Articulo(string cat, string art, string ncm, string desc = "Tornillo")
        {
            var a = new catarticulos
            {
                IdCatalogo = cat, IDARTICULO = art, ncm = ncm, IdUnidad = "07", Cantidad = 3, Preciounitario = 2.5, IdPais = "AR",
                EstadoMerc = "N", descripcion = desc, Descripcion_Maria = desc + " M", ArtKgUnitario = 0.25, usuario = "ana",
                fecha = new DateTime(2024, 5, 6), observacion1 = "obs uno", observacion9 = "obs nueve", codigoean = "779",
                IdNormasOrigenNCM = "N1", IdNormasOrigenNALADISA = "N2"
            };
            Assert.Equal(0, Da.insert(a));
            return a;
        }

        /// <summary>
        /// Keeps input order, so the equality checks depend on the order the DA returns.
        /// </summary>
        static List<string> Ids(IEnumerable<catarticulos> l, string cat) => l.Where(a => a.IdCatalogo == cat).Select(a => a.IDARTICULO).ToList();

        /// <summary>
        /// Fills the long selectBy by position with only catalogue, ncm, quantity and description
        /// set. The tests below show that 0 or null leaves a filter off, while a quantity of 3
        /// matches only A1.
        /// </summary>
        static List<catarticulos> Buscar(string cat, string ncm, string desc, double cantidad) =>
            Da.selectBy(cat, null, ncm, null, cantidad, 0, null, 0, null, null, null, desc, null, null, null, null, null, null, null, null,
                null, null, null, 0, 0, null, null, null, 0, null, null, null, new DateTime(2000, 1, 1), null, null, null, null,
                null, null, null, null, null, null, null, null, null);

        [Fact]
        public void AltaLecturaYBajaDeArticulos()
        {
            // p has every intervention, and otra has none.
            string cat = Unico("C"), p = Posicion(true), otra = Posicion(false);
            Articulo(cat, "A1", p);
            Assert.NotNull(Da.create(cat, "A2", otra, "07", 1, 1, null, 0, "AR", "U", null, "Corto", null, null, null, null, null, null, null,
                null, null, null, null, 4, 5, null, null, null, 0, null, null, "ana", new DateTime(2024, 1, 2), null, null, null, null));
            // This overload also takes the nine observation texts, so A3 carries "o9".
            Assert.NotNull(Da.create(cat, "A3", otra, "07", 2, 1, null, 0, "AR", "U", null, "Largo", null, null, null, null, null, null, null,
                null, null, null, null, 4, 5, null, null, null, 0, null, null, "ana", new DateTime(2024, 1, 2), null, null, null, null,
                "o1", "o2", "o3", "o4", "o5", "o6", "o7", "o8", "o9"));

            catarticulos a = Da.selectById(cat, "A1");
            // The values are compared as object arrays, so strings, doubles and the date are
            // checked in one assertion.
            Assert.Equal(new object[] { "Tornillo", "Tornillo M", 3.0, 2.5, 0.25, new DateTime(2024, 5, 6), "obs nueve", "N1", "N2" },
                new object[] { a.descripcion, a.Descripcion_Maria, a.Cantidad, a.Preciounitario, a.ArtKgUnitario, a.fecha, a.observacion9, a.IdNormasOrigenNCM, a.IdNormasOrigenNALADISA });
            // Computed from the NCM tables.
            Assert.Equal(new[] { "A7", "CH" + p.Substring(11, 3), "*", "Seguridad Electrica,Reintegros,LNA,DJCP,Dumping,Bien de Capital" },
                new[] { a.LNA, a.chas, a.BDCapital, a.intervencionesNcm });
            catarticulos b = Da.selectById(cat, "A2");
            // Without intervention rows, LNA and BDCapital come back null and intervencionesNcm
            // empty; EstadoMerc is the "U" that create was given.
            Assert.Equal(new[] { null, "", null, "U", "Corto" }, new[] { b.LNA, b.intervencionesNcm, b.BDCapital, b.EstadoMerc, b.descripcion });
            Assert.Equal("o9", Da.selectById(cat, "A3").observacion9);
            Assert.True(Da.existById(cat, "A3"));

            Assert.Equal(new[] { "A1", "A2", "A3" }, Ids(Da.selectAll(), cat));
            // A2 and A3 share otra, so the ncm filter returns both.
            Assert.Equal(new[] { "A2", "A3" }, Ids(Buscar(cat, otra, null, 0), cat));
            Assert.Equal(new[] { "A3" }, Ids(Buscar(cat, null, "Largo", 0), cat));
            Assert.Equal(new[] { "A1" }, Ids(Buscar(cat, null, null, 3), cat));

            Assert.Equal(1, Da.deleteById(cat, "A1"));
            // delete takes the entity read before, removing A2; only A3 is left.
            Assert.Equal(1, Da.delete(b));
            Assert.Equal(new[] { "A3" }, Ids(Da.selectAll(), cat));
            Assert.False(Da.existById(cat, "A1"));
        }

        [Fact]
        public void ModificacionesDeUnArticulo()
        {
            string cat = Unico("C");
            // An article may have no position.
            Articulo(cat, "M1", null);
            catarticulos a = Da.selectById(cat, "M1");
            a.descripcion = "Tuerca";
            a.observacion2 = "dos";
            // update writes back the entity read from the database, so fields left untouched
            // (observacion1, the norms, the quantity) survive.
            Assert.Equal(1, Da.update(a));
            a = Da.selectById(cat, "M1");
            Assert.Equal(new object[] { "Tuerca", "dos", "obs uno", "N1", 3.0 }, new object[] { a.descripcion, a.observacion2, a.observacion1, a.IdNormasOrigenNCM, a.Cantidad });

            // The special update takes the goods state from EstadoMercaderia.
            a.descripcion = "Arandela";
            a.EstadoMercaderia = "U";
            a.IdNormasOrigenNALADISA = "N9";
            // updateEspecial stores EstadoMercaderia in EstadoMerc, and the other changes go
            // through with it.
            Assert.Equal(1, Da.updateEspecial(a));
            a = Da.selectById(cat, "M1");
            Assert.Equal(new[] { "Arandela", "U", "N9" }, new[] { a.descripcion, a.EstadoMerc, a.IdNormasOrigenNALADISA });

            // The mass-load update stamps the current user and time, and sends the first letter of EstadoMercaderia.
            a.descripcion = "Clavo";
            a.EstadoMercaderia = "Nuevo";
            a.usuario = "otro";
            // One second of slack on each side allows for clock rounding between this process and
            // the database.
            DateTime antes = DateTime.Now.AddSeconds(-1);
            Assert.Equal(1, Da.save(a));
            a = Da.selectById(cat, "M1");
            Assert.Equal(new[] { "Clavo", "N", WindowsIdentity.GetCurrent().Name }, new[] { a.descripcion, a.EstadoMerc, a.usuario });
            Assert.InRange(a.fecha.Value, antes, DateTime.Now.AddSeconds(1));
        }

        /// <summary>
        /// Creates a uniquely named intervention and returns its generated id, found by that name.
        /// </summary>
        static int Intervencion(string nombre)
        {
            var da = SqlFactoryDA.getIntervencionDA();
            Assert.True(da.CrearIntervencion(nombre));
            return da.SeleccionarIntervenciones().Single(i => i.Nombre == nombre).GeneradorId;
        }

        [Fact]
        public void IntervencionesDeArticulosYDePosiciones()
        {
            string cat = Unico("C"), p = Posicion(true), otra = Posicion(false);
            Articulo(cat, "I1", p);
            Articulo(cat, "I2", p);
            Articulo(cat, "I3", otra);
            string nx = Unico("X"), ny = Unico("Y"), nz = Unico("Z");
            int x = Intervencion(nx), y = Intervencion(ny), z = Intervencion(nz);
            // Returns the sorted intervention ids of one article in cat.
            Func<string, IEnumerable<int>> de = art => Da.IntervencionesDeArticulo(cat, art).Select(i => i.GeneradorId).OrderBy(i => i);

            Da.CrearIntervencionDeArticulo(cat, "I1", x);
            Da.CrearIntervencionDeArticulo(cat, "I1", y);
            Da.EliminarIntervencionDeArticulo(cat, "I1", x);
            // Adding z by position links it to every article of cat at p (I1 and I2, not I3). The
            // repeated call adds no second link, which the sequence comparison would show.
            Da.AgregarIntervencionPorNcm(cat, p, z);
            Da.AgregarIntervencionPorNcm(cat, p, z);
            Assert.Equal(new[] { y, z }, de("I1"));
            Assert.Equal(new[] { z }, de("I2"));
            Assert.Empty(de("I3"));
            // intervencionesUsuario joins the names of the article's interventions with commas.
            Assert.Equal(ny + "," + nz, Da.selectById(cat, "I1").intervencionesUsuario);

            // Removing by position drops z from both I1 and I2 but leaves y, which came from the
            // per-article call.
            Da.EliminarIntervencionPorNcm(cat, p, z);
            Assert.Equal(new[] { y }, de("I1"));
            Assert.Empty(de("I2"));
            // updateIntervencionesArticulo replaces the whole set; an empty array clears it.
            Assert.True(Da.updateIntervencionesArticulo(cat, "I3", new[] { new Intervencion { GeneradorId = x }, new Intervencion { GeneradorId = z } }));
            Assert.True(Da.updateIntervencionesArticulo(cat, "I1", new Intervencion[0]));
            Assert.Equal(new[] { x, z }, de("I3"));
            Assert.Empty(de("I1"));

            // The interventions of each article's position; a position not found keeps the previous value.
            var lista = new List<Icarticulos_vista_resultado> { new catarticulos { ncm = p }, new catarticulos { ncm = otra, intervencionesNcm = "previa" },
                new catarticulos { ncm = p }, new catarticulos { ncm = "0000.00.00.000Z", intervencionesNcm = "previa" } };
            // Fills intervencionesNcm in place for each item. The position p appears twice and
            // both items get the same text, while otra overwrites "previa" with "". The names come
            // in a different order from the one selectById gave for p.
            SqlFactoryDA.getPosicionDA().CargarIntervencionesNcm(lista);
            Assert.Equal(new[] { "Seguridad Electrica,Dumping,Reintegros,LNA,DJCP,Bien de Capital", "", "Seguridad Electrica,Dumping,Reintegros,LNA,DJCP,Bien de Capital", "previa" },
                lista.Select(l => l.intervencionesNcm));
        }

        [Fact]
        public void VentajasEInformacionComplementaria()
        {
            string cat = Unico("C");
            // The second call replaces the list rather than adding to it; the article itself was
            // never inserted.
            Assert.True(Da.updateVentajasArticulo(cat, "V1", new[] { "Liviano", "Barato" }));
            Assert.True(Da.updateVentajasArticulo(cat, "V1", new[] { "Resistente", "Barato" }));
            Assert.Equal(new[] { "Barato", "Resistente" }, Da.selectVentajas(cat, "V1").OrderBy(v => v));

            Assert.True(Da.updateInformacionArticulo(cat, "V1", new[] { new informacionComp { id = "1", descripcion = "Color", valor = "Rojo" } }));
            // Complementary information is replaced the same way: only the Peso entry is left.
            Assert.True(Da.updateInformacionArticulo(cat, "V1", new[] { new informacionComp { id = "2", descripcion = "Peso", valor = "3 kg" } }));
            informacionComp info = Da.selectInformacionComp(cat, "V1").Single();
            Assert.Equal(new[] { "2", "Peso", "3 kg" }, new[] { info.id, info.descripcion, info.valor });
        }

        [Fact]
        public void MoverArticulosACatalogoEnUnaTransaccion()
        {
            string origen = Unico("C"), destino = Unico("C");
            Articulo(origen, "T1", null);
            Articulo(origen, "T2", null);
            Articulo(destino, "T2", null);
            Da.updateInformacionArticulo(origen, "T1", new[] { new informacionComp { id = "1", descripcion = "Color", valor = "Rojo" } });
            // Builds one catalogue-article pair for the move.
            Func<string, string, KeyValuePair<string, string>> par = (c, a) => new KeyValuePair<string, string>(c, a);

            // T2 already exists in the target catalogue: nothing is moved.
            Assert.ThrowsAny<SqlException>(() => Da.MoverArticulosACatalogo(new List<KeyValuePair<string, string>> { par(origen, "T1"), par(origen, "T2") }, destino));
            // T1 stays in the origin with its information although only T2 clashed: the move is
            // undone as a whole.
            Assert.Equal(new[] { "T1", "T2" }, Ids(Da.selectAll(), origen));
            Assert.Equal("Rojo", Da.selectInformacionComp(origen, "T1").Single().valor);

            // T9 does not exist and causes no error. T1 moves together with its complementary
            // information, and T2 stays because it was not listed.
            Da.MoverArticulosACatalogo(new List<KeyValuePair<string, string>> { par(origen, "T1"), par(origen, "T9") }, destino);
            Assert.Equal(new[] { "T2" }, Ids(Da.selectAll(), origen));
            Assert.Equal(new[] { "T1", "T2" }, Ids(Da.selectAll(), destino));
            Assert.Equal("Rojo", Da.selectInformacionComp(destino, "T1").Single().valor);
        }

        [Fact]
        public void SufijosDeUnaPosicionEInternosDeUnArticulo()
        {
            string p = Posicion(false), s = Unico("S"), cat = Unico("C");
            // Suffix rows are keyed at three levels of p: the chapter (2 characters padded with
            // spaces and dots), the 10-character part padded with spaces, and the full position,
            // plus one unrelated position.
            ServidorPrueba.Ejecutar(string.Format("INSERT INTO sufidos VALUES ('{0}  .  .  .   ','{1}a','Capitulo')" +
                " INSERT INTO sufidos VALUES ('{2}.   ','{1}b','Subpartida') INSERT INTO sufidos VALUES ('{3}','{1}c','Posicion')" +
                " INSERT INTO sufidos VALUES ('0000.00.00.000Z','{1}d','Otra')", p.Substring(0, 2), s, p.Substring(0, 10), p));
            // Only rows whose code starts with s are compared, since the table is shared.
            // SelectSufijos returns the three levels of p and not the unrelated row.
            Assert.Equal(new[] { s + "a:Capitulo", s + "b:Subpartida", s + "c:Posicion" },
                Da.SelectSufijos(p).Where(x => x.Codigo.StartsWith(s)).Select(x => x.Codigo + ":" + x.Detalle).OrderBy(x => x));

            // S1 gets '100' twice, ' 200', NULL and blanks; S2 gets '300'.
            ServidorPrueba.Ejecutar(string.Format("INSERT INTO subitems (IdCatalogo,IDARTICULO,INTERNO) VALUES ('{0}','S1','100')" +
                " INSERT INTO subitems (IdCatalogo,IDARTICULO,INTERNO) VALUES ('{0}','S1','100') INSERT INTO subitems (IdCatalogo,IDARTICULO,INTERNO) VALUES ('{0}','S1',' 200')" +
                " INSERT INTO subitems (IdCatalogo,IDARTICULO,INTERNO) VALUES ('{0}','S1',NULL) INSERT INTO subitems (IdCatalogo,IDARTICULO,INTERNO) VALUES ('{0}','S1','  ')" +
                " INSERT INTO subitems (IdCatalogo,IDARTICULO,INTERNO) VALUES ('{0}','S2','300')", cat));
            // The result is {"100","200"}: the repeat is removed, the leading space is trimmed,
            // NULL and blank values are dropped, and S2 is excluded.
            Assert.Equal(new[] { "100", "200" }, Da.SelectInternosConArticulo(cat, "S1").OrderBy(x => x));
        }

        [Fact]
        public void ErroresQueElCodigoDetecta()
        {
            string cat = Unico("C");
            catarticulos a = Articulo(cat, "E1", null);
            // The procedure refuses an article that exists (RETURN 1), and insert reports it.
            a.descripcion = "Otra";
            // insert returns -1 and does not overwrite the stored description.
            Assert.Equal(-1, Da.insert(a));
            Assert.Equal("Tornillo", Da.selectById(cat, "E1").descripcion);
            // An article that does not exist gives null.
            Assert.Null(Da.selectById(cat, "E2"));
        }
    }
}
