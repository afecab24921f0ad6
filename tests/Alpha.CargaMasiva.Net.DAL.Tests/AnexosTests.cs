/*
 * Tests three data-access objects from SqlFactoryDA against the SQL Server that
 * ServidorPrueba.Iniciar prepares: annex descriptions, article-annex links and file attachments.
 * Each test builds its keys from the per-instance random k. It inserts rows, reads them back
 * through the select, exist and search variants, then updates and deletes them. The count
 * assertions hold only because no other test uses those keys. The last test checks the value each
 * object returns when the database refuses a row or a key is absent: -1, null, 0 or an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha.CargaMasiva.Net.DAL.Entities;
using Alpha.Util.Crud;
using Xunit;

namespace Alpha.CargaMasiva.Net.DAL.Tests
{
    /// <summary>Annex descriptions, attached articles and attachments on the SQL Server branch.</summary>
    public class AnexosTests
    {
        // Unique keys per test: k is unique, so LIKE searches on it only find this test's rows.
        private readonly string k = Guid.NewGuid().ToString("N").Substring(0, 10);
        /// <summary>
        /// The two-letter prefixes let a partial search hit exactly one key. "X"+k matches only
        /// Cat. "A"+k matches only Art, because Art2 has B just before k. "B"+k matches only Art2.
        /// </summary>
        private string Cat { get { return "CX" + k; } }
        private string Art { get { return "AA" + k; } }
        private string Art2 { get { return "AB" + k; } }

        /// <summary>
        /// xUnit builds a new instance for every test, so Iniciar runs before each test and each
        /// test gets its own k.
        /// </summary>
        public AnexosTests()
        {
            ServidorPrueba.Iniciar();
        }

        [Fact]
        public void DescripcionesAnexo_AltaLecturaBusquedaYBaja()
        {
            var da = SqlFactoryDA.getDesripcion_AnexoDA();
            var d1 = new Desripcion_Anexo { IdCatalogo = Cat, IdArticulo = Art, Descripcion_Anexo = "primera" };
            // insert returns the new identity and also writes it back into d1.IdDescripcion, which
            // the later update and delete depend on.
            int id1 = da.insert(d1);
            Assert.True(id1 > 0);
            Assert.Equal(id1, d1.IdDescripcion);
            Desripcion_Anexo d2 = da.create(0, Cat, Art, "segunda");
            Assert.Equal("segunda", d2.Descripcion_Anexo);
            // save_list takes the view interface; it stores the only Art2 row, which gives Cat
            // three rows in total: two under Art and one under Art2.
            da.save_list(new List<IDescripcion_Anexos_vista> { new Desripcion_Anexo { IdCatalogo = Cat, IdArticulo = Art2, Descripcion_Anexo = "tercera" } });

            Assert.Equal("primera", da.selectById(id1).Descripcion_Anexo);
            Assert.True(da.existById(id1));
            // selectAll returns rows from every test, so only those of Cat are counted.
            Assert.Equal(3, da.selectAll().Count(x => x.IdCatalogo == Cat));
            Assert.Equal(3, da.selectByIdCatalogo(Cat).Count);
            Assert.Equal(2, da.selectByIdArticulo(Art).Count);
            Assert.Equal(new[] { "primera", "segunda" }, da.selectByIdCatalogoIdArticulo(Cat, Art).Select(x => x.Descripcion_Anexo).OrderBy(x => x));
            Assert.Equal(2, da.selectBy(Cat, Art).Count);
            // A null article leaves that filter off: every row of Cat matches.
            Assert.Equal(3, da.selectBy(Cat, null).Count);
            // The null description is not a filter either, so the id, catalogue and article alone
            // select the single row.
            Assert.Equal(id1, da.selectBy(id1, Cat, Art, null).Single().IdDescripcion);
            Assert.Equal(Cat, da.selectFirstByIdCatalogo(Cat).IdCatalogo);
            Assert.Equal("tercera", da.selectFirstByIdArticulo(Art2).Descripcion_Anexo);
            Assert.Equal("tercera", da.selectFirstBy(Cat, Art2).Descripcion_Anexo);
            // existBy ignores the null catalogue and matches on the article only.
            Assert.True(da.existByIdCatalogo(Cat) && da.existByIdArticulo(Art2) && da.existBy(null, Art2));

            // The searches match parts of the keys.
            Assert.Equal(3, da.searchByIdCatalogo("X" + k).Count);
            // "A"+k matches the two Art rows (primera and segunda) and not Art2.
            Assert.Equal(2, da.searchByIdArticulo("A" + k).Count);
            Assert.Equal("tercera", da.searchBy("X" + k, "B" + k).Single().Descripcion_Anexo);
            Assert.Equal(Cat, da.searchFirstByIdCatalogo("X" + k).IdCatalogo);
            Assert.Equal(Art2, da.searchFirstByIdArticulo("B" + k).IdArticulo);
            // A null catalogue is ignored here as well, so only the "B"+k article part decides.
            Assert.Equal(Art2, da.searchFirstBy(null, "B" + k).IdArticulo);

            d1.Descripcion_Anexo = "cambiada";
            Assert.Equal(1, da.update(d1));
            Assert.Equal("cambiada", da.selectById(id1).Descripcion_Anexo);
            // The three deletes remove one row each: d1 by entity, d2 by id, and the Art2 row by
            // its catalogue-article pair.
            Assert.Equal(1, da.delete(d1));
            Assert.Equal(1, da.deleteById(d2.IdDescripcion));
            Assert.Equal(1, da.deleteALL(Cat, Art2));
            // With all three rows gone, nothing remains under Cat.
            Assert.Empty(da.selectByIdCatalogo(Cat));
        }

        [Fact]
        public void DescripcionesAnexo_ConexionFija_ActualizacionYRepetidos()
        {
            var da = SqlFactoryDA.getDesripcion_AnexoDA();
            var d = new Desripcion_Anexo { IdCatalogo = Cat, IdArticulo = Art, Descripcion_Anexo = "fija" };
            // Adicionar stores d; existeRegistroRepetido then matches only the exact catalogue,
            // article and text.
            da.Actualizacion(d, TipoActualizacion.Adicionar);
            Assert.True(da.existeRegistroRepetido(Cat, Art, "fija"));
            Assert.False(da.existeRegistroRepetido(Cat, Art, "otra"));

            // Update and delete reach only the row of the key, not the other one of the pair.
            d.IdDescripcion = da.selectByIdCatalogoIdArticulo(Cat, Art).Single().IdDescripcion;
            // A second row with the same text is added after the id is read, because the Single()
            // above would fail with two rows.
            da.insert(new Desripcion_Anexo { IdCatalogo = Cat, IdArticulo = Art, Descripcion_Anexo = "fija" });
            d.Descripcion_Anexo = "otra";
            da.Actualizacion(d, TipoActualizacion.Actualizar);
            // Exactly one "fija" and one "otra" must remain, which proves the update changed only
            // the row whose id d carries.
            Assert.Equal(new[] { "fija", "otra" }, da.selectByIdCatalogoIdArticulo(Cat, Art).Select(x => x.Descripcion_Anexo).OrderBy(x => x));

            da.Actualizacion(d, TipoActualizacion.Eliminar);
            Assert.False(da.existeRegistroRepetido(Cat, Art, "otra"));
            // The untouched "fija" copy still exists after the delete.
            Assert.True(da.existeRegistroRepetido(Cat, Art, "fija"));
        }

        [Fact]
        public void ArticulosAnexos_AltaLecturaYBaja()
        {
            var da = SqlFactoryDA.getIdArticulo_AnexoDA();
            var x1 = new IdArticulo_Anexos { IdCatalogo = Cat, IdArticulo = Art, IdArticulo_Anexo = "X1" };
            // For this object a successful insert returns 0, not an id.
            Assert.Equal(0, da.insert(x1));
            Assert.Equal("X2", da.create(Cat, Art, "X2").IdArticulo_Anexo);
            // The repeated key and the item without a catalogue are skipped.
            da.save_list(new List<IdArticulo_Anexos> {
                new IdArticulo_Anexos { IdCatalogo = Cat, IdArticulo = Art2, IdArticulo_Anexo = "X3" },
                new IdArticulo_Anexos { IdCatalogo = Cat, IdArticulo = Art, IdArticulo_Anexo = "X1" },
                new IdArticulo_Anexos { IdArticulo = Art, IdArticulo_Anexo = "X4" } });

            // X1, X2 and X3 are stored under Cat; the repeated X1 and the catalogue-less X4 added
            // nothing.
            Assert.Equal(3, da.selectAll().Count(x => x.IdCatalogo == Cat));
            Assert.Equal(3, da.selectBy(Cat, null).Count);
            Assert.Equal(new[] { "X1", "X2" }, da.selectBy(Cat, Art).Select(x => x.IdArticulo_Anexo).OrderBy(x => x));
            // Giving all three keys narrows the result to the single X3 row under Art2.
            Assert.Equal(Art2, da.selectBy(Cat, Art2, "X3").Single().IdArticulo);
            Assert.Equal(2, da.selectByIdCatalogoIdArticulo(Cat, Art).Count);
            Assert.Equal("X2", da.selectById(Cat, Art, "X2").IdArticulo_Anexo);
            Assert.True(da.existById(Cat, Art, "X1"));
            Assert.True(da.existBy(Cat, null, "X3"));
            // X3 belongs to Art2, so the Art filter excludes it.
            Assert.False(da.existBy(Cat, Art, "X3"));
            // X4 was never stored, so even with the catalogue filter off nothing is found.
            Assert.False(da.existBy(null, Art, "X4"));

            // update returns 1 although no field changed, because the row with that key exists.
            Assert.Equal(1, da.update(x1));
            Assert.Equal(1, da.delete(x1));
            Assert.Equal(1, da.deleteById(Cat, Art, "X2"));
            // After X1 and X2 are deleted, only X3 under Art2 is left.
            Assert.Equal(Art2, da.selectBy(Cat, null).Single().IdArticulo);
        }

        [Fact]
        public void Adjuntos_AltaConArchivoLecturaBusquedaYBaja()
        {
            var da = SqlFactoryDA.getAdjuntosCatarticulosDA();
            // A fixed seed fills 100 KB of bytes; comparing them after the round trip checks that
            // a large binary is stored intact.
            var archivo = new byte[100 * 1024];
            new Random(7).NextBytes(archivo);
            var a1 = new AdjuntosCatarticulos { IdCatalogo = Cat, IDARTICULO = Art, ArchivoNombre = "plano.pdf", Descripcion = "Plano", ArchivoBinario = archivo };
            int id = da.insert(a1);
            Assert.True(id > 0);
            Assert.Equal(id, a1.ID);
            // create with id 0 inserts the attachment and returns the stored entity.
            AdjuntosCatarticulos a2 = da.create(0, Cat, Art2, "foto.jpg", "Foto", new byte[] { 1, 2, 3 });
            Assert.Equal(new byte[] { 1, 2, 3 }, a2.ArchivoBinario);

            AdjuntosCatarticulos leido = da.selectById(id);
            Assert.Equal("plano.pdf", leido.ArchivoNombre);
            Assert.Equal(archivo, leido.ArchivoBinario);
            Assert.True(da.existById(id));
            Assert.Equal(2, da.selectAll().Count(x => x.IdCatalogo == Cat));
            Assert.Equal(2, da.selectByIdCatalogo(Cat).Count);
            Assert.Equal(id, da.selectByIDARTICULO(Art).Single().ID);
            Assert.Equal(2, da.selectBy(Cat, null).Count);
            Assert.Equal("foto.jpg", da.selectBy(Cat, Art2).Single().ArchivoNombre);
            // The stored file differs from {1}, yet the row is expected, so the binary argument
            // does not narrow this search.
            Assert.Equal(id, da.selectBy(id, Cat, Art, "plano.pdf", "Plano", new byte[] { 1 }).Single().ID);
            Assert.Equal(Cat, da.selectFirstByIdCatalogo(Cat).IdCatalogo);
            Assert.Equal("Foto", da.selectFirstByIDARTICULO(Art2).Descripcion);
            Assert.Equal(id, da.selectFirstBy(Cat, Art).ID);
            Assert.True(da.existByIdCatalogo(Cat) && da.existByIDARTICULO(Art2) && da.existBy(null, Art));

            Assert.Equal(2, da.searchByIdCatalogo("X" + k).Count);
            Assert.Equal(id, da.searchByIDARTICULO("A" + k).Single().ID);
            Assert.Equal(a2.ID, da.searchBy("X" + k, "B" + k).Single().ID);
            Assert.Equal(Cat, da.searchFirstByIdCatalogo("X" + k).IdCatalogo);
            Assert.Equal(a2.ID, da.searchFirstByIDARTICULO("B" + k).ID);
            Assert.Equal(id, da.searchFirstBy(null, "A" + k).ID);

            a1.Descripcion = "Plano nuevo";
            a1.ArchivoBinario = new byte[] { 9 };
            // The update rewrites the binary as well as the text fields, as the next reads
            // confirm.
            Assert.Equal(1, da.update(a1));
            leido = da.selectById(id);
            Assert.Equal("Plano nuevo", leido.Descripcion);
            Assert.Equal(new byte[] { 9 }, leido.ArchivoBinario);
            Assert.Equal(1, da.delete(a1));
            Assert.Equal(1, da.deleteById(a2.ID));
            // Both attachments are gone, so no row remains for Cat.
            Assert.False(da.existByIdCatalogo(Cat));
        }

        [Fact]
        public void RechazosYClavesInexistentes_DevuelvenElValorDeFallo()
        {
            // Inserts without catalogue (or a repeated key) are rejected by the procedures.
            var dd = SqlFactoryDA.getDesripcion_AnexoDA();
            // A description without catalogue makes insert return -1.
            Assert.Equal(-1, dd.insert(new Desripcion_Anexo { IdArticulo = Art, Descripcion_Anexo = "x" }));
            // create returns null when its insert is refused.
            Assert.Null(dd.create(0, null, Art, "x"));
            // A missing id gives null, not an exception.
            Assert.Null(dd.selectById(-5));
            // Updating an id that does not exist affects 0 rows.
            Assert.Equal(0, dd.update(new Desripcion_Anexo { IdDescripcion = -5, IdCatalogo = Cat, IdArticulo = Art }));
            // An undefined TipoActualizacion value makes Actualizacion throw exactly
            // System.Exception, since Assert.Throws does not accept subclasses.
            Assert.Throws<Exception>(() => dd.Actualizacion(new Desripcion_Anexo { IdCatalogo = Cat, IdArticulo = Art }, (TipoActualizacion)99));
            // None of the refused inserts above left a row under Art.
            Assert.Empty(dd.selectByIdArticulo(Art));

            var di = SqlFactoryDA.getIdArticulo_AnexoDA();
            Assert.NotNull(di.create(Cat, Art, "X1"));
            // The second create of the same three keys returns null.
            Assert.Null(di.create(Cat, Art, "X1"));
            // A link without IdArticulo_Anexo is refused with -1.
            Assert.Equal(-1, di.insert(new IdArticulo_Anexos { IdCatalogo = Cat, IdArticulo = Art }));
            Assert.Null(di.selectById(Cat, Art, "X9"));

            var da = SqlFactoryDA.getAdjuntosCatarticulosDA();
            // An attachment without an article is refused with -1.
            Assert.Equal(-1, da.insert(new AdjuntosCatarticulos { IdCatalogo = Cat, ArchivoNombre = "a.txt" }));
            Assert.Null(da.create(0, Cat, null, "a.txt", "", new byte[] { 1 }));
            Assert.Null(da.selectById(-5));
            // Nothing was stored under Cat, so the refused inserts left no partial row.
            Assert.False(da.existByIdCatalogo(Cat));
        }
    }
}
