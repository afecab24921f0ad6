using System;
using System.Collections.Generic;
using System.Linq;
using Alpha.CargaMasiva.Net.DAL.DA;
using Alpha.CargaMasiva.Net.DAL.Entities;
using Xunit;
using static Alpha.CargaMasiva.Net.DAL.Tests.ArticulosTests;

namespace Alpha.CargaMasiva.Net.DAL.Tests
{
    public class ArticulosBusquedaTests
    {
        /// <summary>
        /// A new DA is taken on every access.
        /// </summary>
        static catarticulosDA Da => SqlFactoryDA.getcatarticulosDA();

        public ArticulosBusquedaTests() { ServidorPrueba.Iniciar(); }

        /// <summary>
        /// The view results are catarticulos instances, so the cast holds.
        /// </summary>
        static IEnumerable<string> Ids(IEnumerable<Icarticulos_vista_resultado> l) => l.Cast<catarticulos>().Select(a => a.IDARTICULO);

        /// <summary>
        /// The order is the one the article queries give. CargarIntervencionesNcm gives another
        /// order, so this constant does not fit it.
        /// </summary>
        const string TodasNcm = "Seguridad Electrica,Reintegros,LNA,DJCP,Dumping,Bien de Capital";

        [Fact]
        public void BusquedaPorCatalogoYConjuntoDeCatalogos()
        {
            // The article of the fourth catalogue lies outside the set and must not appear.
            string cat = Unico("C"), otro = Unico("C"), conj = Unico("J"), p = Posicion(true);
            Articulo(cat, "B2", p);
            Articulo(cat, "B1", null);
            Articulo(otro, "B3", null);
            Articulo(Unico("C"), "B4", null);
            ServidorPrueba.Ejecutar(string.Format("INSERT INTO catalogoConjunto (ConjuntoId, Catalogo) VALUES ('{0}','{1}')" +
                " INSERT INTO catalogoConjunto (ConjuntoId, Catalogo) VALUES ('{0}','{2}')", conj, cat, otro));

            List<catarticulos> l = Da.selectByCatalogo(cat);
            // Rows come in article order, so B1 comes first although it was inserted second.
            Assert.Equal(new[] { "B1", "B2" }, l.Select(a => a.IDARTICULO));
            // l[1] is B2, the article with the position. For p "0042.07.03.015A", chas is "CH015".
            Assert.Equal(new[] { "A7", "CH" + p.Substring(11, 3), "*", TodasNcm, "obs nueve" }, new[] { l[1].LNA, l[1].chas, l[1].BDCapital, l[1].intervencionesNcm, l[1].observacion9 });
            // With 1, only the first article, B1, is returned.
            Assert.Equal(new[] { "B1" }, Da.selectByCatalogo(cat, 1).Select(a => a.IDARTICULO));
            // "#" plus a set id expands to the set's catalogues: B1 and B2 from cat, B3 from otro.
            // B4 stays out.
            Assert.Equal(new[] { "B1", "B2", "B3" }, Da.selectByCatalogo("#" + conj).Select(a => a.IDARTICULO));
            Assert.Equal(new[] { "B1", "B2" }, Ids(Da.selectByCatalogo_Icarticulos_vista_resultado(cat, 0)));
            // Without a catalogue the query fails: null, as selectByCatalogo gives.
            Assert.Null(Da.selectByCatalogo_Icarticulos_vista_resultado(null, 0));
        }

        [Fact]
        public void BusquedaPorNumeroDeArticuloYNumerosAnexos()
        {
            string cat = Unico("C"), n = Unico("N");
            Articulo(cat, n + "-1", null);
            Articulo(cat, "X" + n, null);
            Articulo(cat, "Otro", null);
            ServidorPrueba.Ejecutar(string.Format("INSERT INTO IdArticulo_Anexo VALUES ('{0}','Otro','{1}-viejo')", cat, n));

            // The plain search matches only the article number, so "Otro" is missed.
            Assert.Equal(new[] { n + "-1", "X" + n }, Da.selectByArticulo(n).Select(a => a.IDARTICULO));
            Assert.Equal(new[] { n + "-1", "X" + n }, Ids(Da.selectByArticulo_Icarticulos_vista_resultado(n)));
            // This search also looks at annex numbers, so "Otro" is found through "n-viejo".
            Assert.Equal(new[] { n + "-1", "Otro", "X" + n }, Ids(Da.selectByArticulo_Icarticulos_vista_resultado2(n, cat, 0)));
            // A null catalogue searches all catalogues. With 2, only the first two in article
            // order come back.
            Assert.Equal(new[] { n + "-1", "Otro" }, Ids(Da.selectByArticulo_Icarticulos_vista_resultado2(n, null, 2)));
        }

        [Fact]
        public void BusquedaPorDescripcionDescripcionMariaYAnexos()
        {
            string cat = Unico("C"), d = Unico("D");
            // D1 carries d in its description (and in Descripcion_Maria, which the helper derives
            // from it). D2 gets it only in Descripcion_Maria, D3 only in an annex description, and
            // D4 nowhere.
            Articulo(cat, "D1", null, "Caja " + d);
            Articulo(cat, "D2", null);
            Articulo(cat, "D3", null);
            Articulo(cat, "D4", null);
            ServidorPrueba.Ejecutar(string.Format("UPDATE catarticulos SET Descripcion_Maria = 'caja {1}' WHERE IdCatalogo = '{0}' AND IDARTICULO = 'D2'" +
                " INSERT INTO Desripcion_Anexo (IdCatalogo, IdArticulo, Descripcion_Anexo) VALUES ('{0}','D3','anexo {1}')", cat, d));

            // Only the description is searched.
            Assert.Equal(new[] { "D1" }, Da.selectByDescripcion(d).Select(a => a.IDARTICULO));
            Assert.Equal(new[] { "D1" }, Ids(Da.selectByDescripcion_Icarticulos_vista_resultado(d)));
            // The second search also covers Descripcion_Maria and annex descriptions.
            Assert.Equal(new[] { "D1", "D2", "D3" }, Ids(Da.selectByDescripcion_Icarticulos_vista_resultado2(d, cat, 0)));
            Assert.Equal(new[] { "D1", "D2", "D3" }, Ids(Da.selectByDescripcion_Icarticulos_vista_resultado2(d, null, 0)));
        }

        [Fact]
        public void BusquedaPorObservacion()
        {
            string cat = Unico("C"), o = Unico("O");
            // O1 keeps only the helper's observations, which never contain o.
            Articulo(cat, "O1", null);
            Articulo(cat, "O2", null);
            Articulo(cat, "O3", null);
            ServidorPrueba.Ejecutar(string.Format("UPDATE catarticulos SET observacion8 = 'ver {1}' WHERE IdCatalogo = '{0}' AND IDARTICULO = 'O2'" +
                " UPDATE catarticulos SET observacion9 = 'ver {1}' WHERE IdCatalogo = '{0}' AND IDARTICULO = 'O3'", cat, o));

            // Observations 1 to 8 are searched.
            Assert.Equal(new[] { "O2" }, Ids(Da.selectByObservacion_Icarticulos_vista_resultado(o, cat, 0)));
            Assert.Equal(new[] { "O2" }, Ids(Da.selectByObservacion_Icarticulos_vista_resultado(o, null, 0)));
        }

        [Fact]
        public void BusquedaPorNcmYNumeroDeArticulo()
        {
            string cat = Unico("C"), p = Posicion(false);
            Articulo(cat, "P1", p);
            Articulo(cat, "P2", p);
            Articulo(cat, "Q1", null);
            Articulo(Unico("C"), "P3", p);

            // An empty article number applies no filter. P3 is in another catalogue and Q1 has no
            // position.
            List<catarticulos> l = Da.BusquedaArticulosCatalogoPorNcmYNroArt(cat, p, "");
            Assert.Equal(new[] { "P1", "P2" }, l.Select(a => a.IDARTICULO).OrderBy(a => a));
            Assert.Equal(3.0, l[0].Cantidad);
            // A null catalogue spans catalogues, so P3 is included.
            Assert.Equal(3, Da.BusquedaArticulosCatalogoPorNcmYNroArt(null, p, null).Count);
            // An empty position applies no filter, and "1" matches P1 and Q1 by article number.
            Assert.Equal(new[] { "P1", "Q1" }, Da.BusquedaArticulosCatalogoPorNcmYNroArt(cat, "", "1").Select(a => a.IDARTICULO).OrderBy(a => a));
            Assert.Equal(new[] { "P1", "P2", "P3" }, Da.selectByNcm(p).Select(a => a.IDARTICULO).OrderBy(a => a));
        }

        [Fact]
        public void ExportacionesAExcel()
        {
            string cat = Unico("C"), p = Posicion(true);
            Articulo(cat, "E1", p);
            catarticulos e2 = Articulo(cat, "E2", null);
            // The date moves to 2024-07-06, so the date-range exports tell E2 from E1
            // (2024-05-06).
            e2.fecha = new DateTime(2024, 7, 6);
            Assert.Equal(1, Da.update(e2));
            // E1 gets two annex numbers and an annex description. E2 gets a subitem, the one thing
            // that sets it apart for the in-use export.
            ServidorPrueba.Ejecutar(string.Format("INSERT INTO IdArticulo_Anexo VALUES ('{0}','E1','Q1') INSERT INTO IdArticulo_Anexo VALUES ('{0}','E1','Q2')" +
                " INSERT INTO Desripcion_Anexo (IdCatalogo, IdArticulo, Descripcion_Anexo) VALUES ('{0}','E1','Caja')" +
                " INSERT INTO subitems (IdCatalogo, IDARTICULO, INTERNO) VALUES ('{0}','E2','1')", cat));

            List<catarticulos> l = Da.selectByCatalogoParaExcel(cat);
            Assert.Equal(new[] { "E1", "E2" }, l.Select(a => a.IDARTICULO));
            // Annex numbers are joined with commas. E2 has no position, so LNA and ncm come back
            // as "", not null.
            Assert.Equal(new[] { "Q1,Q2", "Caja", "A7", "*", "obs nueve", "", "" }, new[] { l[0].Idarticulo_anexo, l[0].Descripcion_anexo, l[0].LNA, l[0].BDCapital, l[0].observacion9, l[1].LNA, l[1].ncm });
            // Only E2 (2024-07-06) falls between June 1 and December 31.
            Assert.Equal(new[] { "E2" }, Da.selectByCatalogoParaExcelFechas(cat, new DateTime(2024, 6, 1), new DateTime(2024, 12, 31)).Select(a => a.IDARTICULO));
            Assert.Equal(new[] { "E2" }, Da.selectArtConUsoParaExcel(cat, new DateTime(2024, 1, 1)).Select(a => a.IDARTICULO));

            l = Da.selectByCatalogoParaExcelReducido(cat);
            Assert.Equal(new[] { "E1", "E2" }, l.Select(a => a.IDARTICULO));
            Assert.Equal(new[] { "A7", "*", "obs uno", "" }, new[] { l[0].LNA, l[0].BDCapital, l[0].observacion1, l[0].TextoAviso });
            // Only E1 (2024-05-06) falls between January 1 and June 1.
            Assert.Equal(new[] { "E1" }, Da.selectByCatalogoParaExcelReducidoFechas(cat, new DateTime(2024, 1, 1), new DateTime(2024, 6, 1)).Select(a => a.IDARTICULO));
        }

        [Fact]
        public void ReporteGeneralConYSinLna()
        {
            string cat = Unico("C"), p = Posicion(true);
            Articulo(cat, "R1", p);
            Articulo(cat, "R2", null);

            // Without LNA every article is listed. With LNA only R1, whose position has one, is
            // listed.
            Assert.Equal(new[] { "R1", "R2" }, Ids(Da.selectReporteGeneral(false, cat)));
            var conLna = Da.selectReporteGeneral(true, cat).Cast<catarticulos>().Single();
            Assert.Equal(new[] { "R1", "A7", TodasNcm }, new[] { conLna.IDARTICULO, conLna.LNA, conLna.intervencionesNcm });
            // A null catalogue returns rows of other tests, so only this catalogue is kept.
            Assert.Equal(new[] { "R1" }, Da.selectReporteGeneral(true, null).Cast<catarticulos>().Where(a => a.IdCatalogo == cat).Select(a => a.IDARTICULO));
        }
    }
}
