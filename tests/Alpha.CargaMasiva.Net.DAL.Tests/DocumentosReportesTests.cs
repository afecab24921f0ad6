/*
 * Tests the documents, tariff-position, LNA and NCM report, and change-history data access on SQL
 * Server. Fixtures are written with raw SQL through ServidorPrueba.Ejecutar. They are read back
 * through the DA methods or, where no method returns the data, through Filas, which opens its own
 * connection from the CATALOGOS connection string. Keys come from Guid fragments, random
 * 99NN.NN.NN positions and a shared counter for document-type ids. Several tests then check what
 * each DA does with refused input.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Principal;
using Alpha.CargaMasiva.Net.DAL.DA;
using Alpha.CargaMasiva.Net.DAL.Entities;
using Xunit;

namespace Alpha.CargaMasiva.Net.DAL.Tests
{
    /// <summary>
    /// Documents, tariff positions, the NCM and LNA reports and the change history, on SQL Server
    /// (the stand-in). Every test creates its own rows with unique keys.
    /// </summary>
    public class DocumentosReportesTests
    {
        private static readonly Random _azar = new Random();
        /// <summary>
        /// Starts at a random multiple of 1000 between 1,000,000 and 99,999,000; every new type id
        /// increments this shared counter.
        /// </summary>
        private static int _sec = _azar.Next(1000, 100000) * 1000;

        public DocumentosReportesTests()
        {
            ServidorPrueba.Iniciar();
        }

        private static string Clave(string prefijo)
        {
            return prefijo + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>A new [001] part (10 characters, "99NN.NN.NN"), so a position is Parte1() + ".001A".</summary>
        private static string Parte1()
        {
            // Example: n = 123456 gives 12, 34 and 56, so the result is "9912.34.56".
            int n = _azar.Next(0, 1000000);
            return string.Format("99{0:00}.{1:00}.{2:00}", n / 10000, n / 100 % 100, n % 100);
        }

        /// <summary>Inserts a position of the ncm table; a null [019] leaves it without refunds.</summary>
        private static string NuevaPosicion(string parte1, string iva = "2", string r019 = "2.5")
        {
            // Appending ".001A" gives 15 characters, e.g. "9912.34.56.001A".
            string pos = parte1 + ".001A";
            // [004] and [005] are the two halves of the description; the trailing space in [004]
            // is what makes "Maquinas de prueba". [048] holds the iva code used by the NCM report.
            ServidorPrueba.Ejecutar(string.Format(@"INSERT INTO ncm (POSICION_ARANCELARIA,[001],[002],[003],[004],[005],
                [015],[016],[019],[048],[052],[082]) VALUES ('{0}','{1}','001','A','Maquinas ','de prueba','10.5','3',{2},'{3}','*','1')",
                pos, parte1, r019 == null ? "NULL" : "'" + r019 + "'", iva));
            return pos;
        }

        private static void NuevoArticulo(string cat, string art, string ncm, string unidad = null,
            string anexoLNA = null, string anexoLNAanterior = null)
        {
            // Quotes a value, or writes NULL for null.
            Func<string, string> q = v => v == null ? "NULL" : "'" + v + "'";
            ServidorPrueba.Ejecutar(string.Format(@"INSERT INTO catarticulos (IdCatalogo,IDARTICULO,ncm,IdUnidad,descripcion,otros,
                observacion1,anexoLNA,anexoLNAanterior) VALUES ('{0}','{1}',{2},{3},'Articulo {1}','otros','obs1',{4},{5})",
                cat, art, q(ncm), q(unidad), q(anexoLNA), q(anexoLNAanterior)));
        }

        /// <summary>Rows read straight from the database, for what no DA method returns.</summary>
        private static List<object[]> Filas(string sql)
        {
            // Each row is copied into an object array with GetValues, so a NULL column comes back
            // as DBNull.Value.
            using (var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["CATALOGOS"].ConnectionString))
            {
                conn.Open();
                using (var cmd = new SqlCommand(sql, conn))
                using (var dr = cmd.ExecuteReader())
                {
                    var filas = new List<object[]>();
                    while (dr.Read())
                    {
                        var v = new object[dr.FieldCount];
                        dr.GetValues(v);
                        filas.Add(v);
                    }
                    return filas;
                }
            }
        }

        /// <summary>
        /// Creates a type named "Certificado" with the next counter id.
        /// </summary>
        private static int NuevoTipo(DocumentosDA da)
        {
            int id = ++_sec;
            da.InsertarTipoDocumento(new TipoDocumento { Id = id, Nombre = "Certificado", CodigoMaria = "CE" });
            return id;
        }

        private static List<KeyValuePair<string, string>> Pares(string cat, params string[] articulos)
        {
            return articulos.Select(a => new KeyValuePair<string, string>(cat, a)).ToList();
        }

        [Fact]
        public void TiposDeDocumento()
        {
            var da = SqlFactoryDA.getDocumentosDA();
            int id = ++_sec;
            // A fresh id from the counter does not exist yet.
            Assert.False(da.ExisteIdTipoDocumento(id));

            da.InsertarTipoDocumento(new TipoDocumento { Id = id, Nombre = "Certificado", CodigoMaria = "CE" });
            Assert.True(da.ExisteIdTipoDocumento(id));
            da.EditarTipoDocumento(new TipoDocumento { Id = id, Nombre = "Licencia", CodigoMaria = "LI" });
            var tipo = da.SelectTiposDocumento().Single(t => t.Id == id);
            Assert.Equal("Licencia", tipo.Nombre);
            Assert.Equal("LI", tipo.CodigoMaria);

            // A type that no document uses can be deleted.
            Assert.True(da.SePuedeEliminarIdTipoDocumento(id));
            da.EliminarTipoDocumento(id);
            Assert.False(da.ExisteIdTipoDocumento(id));
        }

        [Fact]
        public void DocumentosConSusArticulos()
        {
            var da = SqlFactoryDA.getDocumentosDA();
            int tipo = NuevoTipo(da);
            string cat = Clave("C"), art1 = Clave("A"), art2 = Clave("A");
            var doc = new Documento { TipoDocumentoId = tipo, Numero = "N-1", Descripcion = "Certificado", Ncm = null,
                Descripcion2 = "D2", FechaVencimiento = DateTime.Today.AddDays(10) };
            // One document linked to two articles of the same catalogue.
            da.InsertDocumento(doc, Pares(cat, art1, art2));

            var leido = da.SelectDocumentos(art1).Single();
            Assert.True(leido.Id > 0);
            Assert.Equal("Certificado", leido.NombreTipoDocumento);
            Assert.Equal("N-1", leido.Numero);
            // The null Ncm is read back as "".
            Assert.Equal("", leido.Ncm);
            Assert.Equal(DateTime.Today.AddDays(10), leido.FechaVencimiento);
            // It expires in ten days, so it counts as due soon; moving it to 2099 below removes it
            // from that check.
            Assert.True(da.HayDocumentosPorVencer());
            // Ordering by a == art2 puts art1 first (false sorts before true), so the check does
            // not rely on the DA's order.
            Assert.Equal(new[] { art1, art2 }, da.SelectArticulosRelacionados(leido.Id)
                .Where(a => a.IdCatalogo == cat).Select(a => a.IDARTICULO).OrderBy(a => a == art2));

            // The update rewrites the fields and replaces the links.
            leido.Numero = "N-2";
            leido.FechaVencimiento = new DateTime(2099, 1, 1);
            // The new list holds only art2, so art1 loses its link.
            da.UpdateDocumento(leido, Pares(cat, art2));
            Assert.Empty(da.SelectDocumentos(art1));
            Assert.Equal("N-2", da.SelectDocumentos(art2).Single().Numero);
            Assert.False(da.HayDocumentosPorVencer());
            // Null, like "", lists every linked document.
            Assert.Contains(da.SelectDocumentos(null), d => d.Id == leido.Id);

            da.DeleteDocumento(leido.Id);
            Assert.Empty(da.SelectDocumentos(art2));
            // Deleting the document also removes its links.
            Assert.Empty(da.SelectArticulosRelacionados(leido.Id));
        }

        [Fact]
        public void DocumentosRechazados()
        {
            var da = SqlFactoryDA.getDocumentosDA();
            int tipo = NuevoTipo(da);
            // A repeated type id is rejected; the first type stays.
            da.InsertarTipoDocumento(new TipoDocumento { Id = tipo, Nombre = "Otro", CodigoMaria = "OT" });
            // The repeat raises nothing to the caller, and the stored name is still Certificado.
            Assert.Equal("Certificado", da.SelectTiposDocumento().Single(t => t.Id == tipo).Nombre);

            string cat = Clave("C"), art1 = Clave("A"), art2 = Clave("A");
            var doc = new Documento { TipoDocumentoId = tipo, Numero = "N", Descripcion = "D", Descripcion2 = "",
                FechaVencimiento = new DateTime(2099, 1, 1) };
            // Linking art1 puts the type in use.
            da.InsertDocumento(doc, Pares(cat, art1));
            // A type in use cannot be deleted.
            Assert.False(da.SePuedeEliminarIdTipoDocumento(tipo));

            // A link without catalogue fails and the whole insert rolls back: no document for art2.
            da.InsertDocumento(doc, new[] { new KeyValuePair<string, string>(cat, art2), new KeyValuePair<string, string>(null, art2) });
            // The failed insert reaches the caller as no exception at all.
            Assert.Empty(da.SelectDocumentos(art2));

            // Single works only because the rolled-back insert added nothing to art1; this removes
            // the test's document.
            da.DeleteDocumento(da.SelectDocumentos(art1).Single().Id);
        }

        [Fact]
        public void ComodinesLNA()
        {
            var da = SqlFactoryDA.getPosicionDA();
            // Each key is "9" followed by eight hex characters.
            string comodin = Clave("9"), nuevo = Clave("9");
            da.AgregarComodin(comodin);
            Assert.Contains(comodin, da.SeleccionarNCMComodines());
            Assert.True(da.ExisteComodin(comodin));

            da.ModificarComodin(comodin, nuevo);
            Assert.False(da.ExisteComodin(comodin));
            Assert.True(da.ExisteComodin(nuevo));

            da.EliminarComodin(nuevo);
            Assert.False(da.ExisteComodin(nuevo));
            Assert.DoesNotContain(nuevo, da.SeleccionarNCMComodines());
        }

        [Fact]
        public void PosicionesNcm()
        {
            var da = SqlFactoryDA.getPosicionDA();
            string p1 = Parte1(), pos = NuevaPosicion(p1);
            ServidorPrueba.Ejecutar(string.Format(@"INSERT INTO LNAPosicionesRes5 VALUES ('{0}','4',0)
                INSERT INTO DJCP VALUES ('{1}') INSERT INTO NCM_DUMPING VALUES ('{0}')", pos, p1));

            // SelectAll includes the new position, with the description joined from [004] and
            // [005].
            var p = da.SelectAll().Single(x => x.Posicion == pos);
            Assert.Equal("Maquinas de prueba", p.Descripcion);
            Assert.Equal(new[] { "Seguridad Electrica", "Dumping", "Reintegros", "LNA", "DJCP" }, p.GetIntervenciones());
            // Reintegros is the [019] value as a decimal.
            Assert.Equal(2.5m, p.Reintegros);

            ServidorPrueba.Ejecutar("INSERT INTO NCM_BienDeCapital VALUES ('" + pos + "')");
            // BDCapital turns true once the capital-goods row exists.
            Assert.True(da.SelectByPosicion(pos).BDCapital);
            // The 14 characters without the letter find the full 15-character position.
            Assert.Equal(pos, da.SelectByPosicion(pos.Substring(0, 14)).Posicion);

            string completo = null;
            // Given the 10-character part and "001", it returns true and fills in the full
            // position with its letter.
            Assert.True(da.ValidarNcmYBuscarLetra(p1, "001", ref completo));
            Assert.Equal(pos, completo);
            Assert.True(da.ExisteNcm(pos));
            // The same position with another letter does not exist.
            Assert.False(da.ExisteNcm(p1 + ".001B"));
        }

        [Fact]
        public void PosicionesRechazadas()
        {
            var da = SqlFactoryDA.getPosicionDA();
            string p1 = Parte1();
            // Only 14 or 15 characters make a position; an unknown one gives null.
            Assert.Null(da.SelectByPosicion(p1));
            Assert.Null(da.SelectByPosicion(p1 + ".001A"));
            string completo = "sin cambio";
            Assert.False(da.ValidarNcmYBuscarLetra(p1, "001", ref completo));
            // On failure the ref argument keeps its previous value.
            Assert.Equal("sin cambio", completo);

            // A licence row at the same position is not a wildcard: not found, renamed or deleted.
            string pos = Clave("9");
            ServidorPrueba.Ejecutar("INSERT INTO LNAPosicionesRes5 VALUES ('" + pos + "','3',0)");
            Assert.False(da.ExisteComodin(pos));
            da.ModificarComodin(pos, Clave("9"));
            da.EliminarComodin(pos);
            // The row is still there once, unchanged by the rename and the delete.
            Assert.Equal(1, Convert.ToInt32(Filas("SELECT COUNT(*) FROM LNAPosicionesRes5 WHERE posicion='" + pos + "'")[0][0]));
        }

        [Fact]
        public void ReporteLNA()
        {
            var da = SqlFactoryDA.getReporteLNADA();
            // pos is listed only in LNAPosicionesRes5 (annex 2), not in ncm; u is a unit described
            // as Kilogramo.
            string cat = Clave("C"), pos = Parte1() + ".001A", u = Clave("U");
            ServidorPrueba.Ejecutar(string.Format("INSERT INTO LNAPosicionesRes5 VALUES ('{0}','2',0) INSERT INTO unidades VALUES ('{1}','Kilogramo')", pos, u));
            NuevoArticulo(cat, "A1", pos, u, "1");          // annex 1 becomes 2
            NuevoArticulo(cat, "A2", pos, u, "2", "2");     // unchanged
            NuevoArticulo(cat, "A3", Parte1() + ".001A");   // no licence
            NuevoArticulo(cat, "A4", pos, u);               // never refreshed: annex 2
            NuevoArticulo(cat, "A5", Parte1() + ".001A", u, "3"); // licence gone: no annex

            var cambios = da.ArticulosConCambios(cat);
            // A2 has the same current and stored annex, and A3 has none at either time, so neither
            // is a change.
            Assert.Equal(new[] { "A1", "A4", "A5" }, cambios.Select(x => x.IdArticulo));
            // A missing annex reads as "No tiene LNA": for A4 it is the stored annex, and for A5
            // the current one.
            Assert.Equal(new[] { "2", "No tiene LNA", "No tiene LNA", "3" }, new[] { cambios[1].AnexoActual, cambios[1].AnexoAnterior, cambios[2].AnexoActual, cambios[2].AnexoAnterior });
            var f = cambios[0];
            Assert.Equal("2", f.AnexoActual);
            Assert.Equal("1", f.AnexoAnterior);
            Assert.Equal("Kilogramo", f.Unidad);
            Assert.Equal(pos, f.Nomenclador);

            // Articulos lists those with a current or a stored annex; A3 has neither and is left
            // out.
            Assert.Equal(new[] { "A1", "A2", "A4", "A5" }, da.Articulos(cat).Select(x => x.IdArticulo));
        }

        [Fact]
        public void ReporteNCM()
        {
            var da = SqlFactoryDA.getReporteNCMDA();
            string p1 = Parte1(), pos = NuevaPosicion(p1), cat = Clave("C"), conjunto = Clave("S"),
                u = Clave("U"), interno = Clave("I"), cuit = Clave("T"), i1 = Clave("Senasa"), i2 = Clave("Anmat");
            NuevoArticulo(cat, "A1", pos);
            // The seed adds LNA annex 4, DJCP, dumping, capital goods, tax 7.5, a set holding cat,
            // and two interventions linked to A1. It also adds a unit, a caratula row joining
            // interno to cuit, a clientes row giving cuit 3.5, and a subitem of A1 carrying
            // interno.
            ServidorPrueba.Ejecutar(string.Format(@"INSERT INTO LNAPosicionesRes5 VALUES ('{0}','4',0)
                INSERT INTO DJCP VALUES ('{1}') INSERT INTO NCM_DUMPING VALUES ('{0}') INSERT INTO NCM_BienDeCapital VALUES ('{0}')
                INSERT INTO NCM_ImpuestoPais VALUES ('{0}',7.5) INSERT INTO catalogoConjunto (ConjuntoId,Catalogo) VALUES ('{3}','{2}')
                INSERT INTO Intervenciones (Nombre) VALUES ('{4}') INSERT INTO Intervenciones (Nombre) VALUES ('{5}')
                INSERT INTO IntervencionesCatarticulos SELECT '{2}','A1',GeneradorId FROM Intervenciones WHERE Nombre IN ('{4}','{5}')
                INSERT INTO unidades VALUES ('{6}','Kilogramo') INSERT INTO caratula VALUES ('{7}','{8}') INSERT INTO clientes VALUES ('{8}',3.5)
                INSERT INTO subitems (IdCatalogo,IDARTICULO,INTERNO,ncm,descripcion,otros,Cantidad,IdUnidad,Preciounitario,FOB,InsumosACons,InsumosTemp,KGNETO,SUFIJOS)
                VALUES ('{2}','A1','{7}','{0}','Item 1','',4,'{6}',12.5,50,1,2,1.5,'S1')",
                pos, p1, cat, conjunto, i1, i2, u, interno, cuit));

            // A catalogue id and "#" followed by a set id must give the same single row.
            foreach (string id in new[] { cat, "#" + conjunto })
            {
                var f = Assert.Single(da.CargarReporteNCM(id));
                Assert.Equal("A1", f.idArticulo);
                Assert.Equal(pos, f.ncm);
                // The catalogue report leaves interno empty although the subitem has one.
                Assert.Equal("", f.interno);
                Assert.Equal(10.5m, f.porcDerImpoExtrazona);
                Assert.Equal(3m, f.porcEstadistica);
                Assert.Equal(2.5m, f.porcReintegroExtrazona);
                Assert.Equal(21m, f.porcIva);
                Assert.Equal(10m, f.porcIvaAdic);
                Assert.True(f.tieneLna);
                Assert.Equal("Anexo 4", f.anexoLna);
                Assert.True(f.tieneDJCP);
                Assert.Equal("*", f.dumping);
                Assert.Equal("*", f.BDCapital);
                // Ordering by x == i2 keeps the comparison independent of the order the report
                // lists the names.
                Assert.Equal(new[] { i1, i2 }, f.intervenciones.Split(',').OrderBy(x => x == i2));
                Assert.Equal("Seguridad Electrica,Reintegros,LNA,DJCP,Dumping,Bien de Capital", f.intervencionesNCM);
                Assert.Equal(7.5f, f.ImpPais);
                // IIBB stays null here and in the report by position; only the report by internal
                // code fills it, through caratula and clientes.
                Assert.Null(f.IIBB);
            }

            // The report by position takes the 10-character part and returns the subitem with its
            // own description, quantity, unit, price and weight.
            var porNcm = Assert.Single(da.CargarReporteNCMPorNcm(p1));
            Assert.Equal(interno, porNcm.interno);
            Assert.Equal(cat, porNcm.IdCatalogo);
            Assert.Equal("Item 1", porNcm.descripcion);
            Assert.Equal("obs1", porNcm.observacion1);
            Assert.Equal(4f, porNcm.cantDecl);
            Assert.Equal("Kilogramo", porNcm.descUnidadDecl);
            Assert.Equal(12.5m, porNcm.Preciounitario);
            Assert.Equal(1.5f, porNcm.KGNETO);
            Assert.Null(porNcm.IIBB);

            var porInterno = Assert.Single(da.CargarReporteNCMPorInterno(interno));
            Assert.Equal(3.5f, porInterno.IIBB);
            Assert.Equal(50f, porInterno.FOB);
            Assert.Equal("Seguridad Electrica,Reintegros,LNA,DJCP,Dumping,Bien de Capital", porInterno.intervencionesNCM);

            // InternosConNcm returns a DataTable with an "interno" column.
            Assert.Equal(new object[] { interno }, da.InternosConNcm(p1).Rows.Cast<System.Data.DataRow>().Select(r => r["interno"]));
            var ws = Assert.Single(da.CargarNCMParaWebService(cat));
            Assert.Equal("A1", ws.idArticulo);
            Assert.Equal(pos, ws.ncm);
        }

        [Fact]
        public void ArticulosConNcmNoVigente()
        {
            var da = SqlFactoryDA.getcatalogoDA();
            // vencida has no ncm row, so A2's position is not current, while A1's is.
            string cat = Clave("C"), conjunto = Clave("S"), vencida = Parte1() + ".001A";
            NuevoArticulo(cat, "A1", NuevaPosicion(Parte1()));
            NuevoArticulo(cat, "A2", vencida);
            ServidorPrueba.Ejecutar(string.Format("INSERT INTO catalogoConjunto (ConjuntoId,Catalogo) VALUES ('{0}','{1}')", conjunto, cat));

            // An empty id covers every catalogue, so the row is picked by IdCatalogo.
            foreach (string id in new[] { cat, "#" + conjunto, "" })
            {
                var f = Assert.Single(da.ReporteArticulosNCMNoVigente(id), x => x.IdCatalogo == cat);
                Assert.Equal("A2", f.IdArticulo);
                Assert.Equal(vencida, f.Ncm);
            }
        }

        [Fact]
        public void HistorialDeCambios()
        {
            string cat = Clave("C"), art = Clave("A");
            SqlFactoryDA.getCataHistoricoDA().grabar(cat, art, "Cambio de NCM");
            // A null observation is stored as "".
            SqlFactoryDA.getCataHistoricoDA().grabar(cat, art, null);

            var filas = Filas("SELECT Usuario,Observaciones,FechaModificacion FROM CataHistorico WHERE IDCatalogo='" + cat +
                "' AND IDArticulo='" + art + "' ORDER BY Id");
            Assert.Equal(2, filas.Count);
            // grabar stores the current Windows user and the current time.
            Assert.Equal(WindowsIdentity.GetCurrent().Name, filas[0][0]);
            Assert.Equal("Cambio de NCM", filas[0][1]);
            Assert.Equal("", filas[1][1]);
            Assert.InRange((DateTime)filas[0][2], DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ReportesEHistorialRechazados()
        {
            // An iva code outside 0-3 ends the NCM report: null, not a partial list.
            string cat = Clave("C");
            NuevoArticulo(cat, "A1", NuevaPosicion(Parte1(), iva: "7"));
            // The report returns null for a catalogue whose article has the bad code, and an empty
            // list for a catalogue with no articles.
            Assert.Null(SqlFactoryDA.getReporteNCMDA().CargarReporteNCM(cat));
            Assert.Empty(SqlFactoryDA.getReporteNCMDA().CargarReporteNCM(Clave("C")));

            // Without a catalogue the history row is not written, and the caller gets no exception.
            string art = Clave("A");
            SqlFactoryDA.getCataHistoricoDA().grabar(null, art, "x");
            // No row is written for the article.
            Assert.Empty(Filas("SELECT Id FROM CataHistorico WHERE IDArticulo='" + art + "'"));
        }
    }
}
