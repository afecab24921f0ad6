/*
 * Checks catalogoDA from SqlFactoryDA on SQL Server: inserting, creating, updating, filtering,
 * listing and deleting catalogues with random keys. It also checks that a repeated key or a
 * missing id changes nothing, with -1, null or 0 as the result.
 */
using System;
using System.Linq;
using Alpha.CargaMasiva.Net.DAL;
using Alpha.CargaMasiva.Net.DAL.DA;
using Alpha.CargaMasiva.Net.DAL.Entities;
using Xunit;

namespace Alpha.CargaMasiva.Net.DAL.Tests
{
    public class CatalogoTests
    {
        public CatalogoTests()
        {
            ServidorPrueba.Iniciar();
        }

        private static string Clave(string prefijo)
        {
            return prefijo + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        [Fact]
        public void LosCatalogosSeCreanModificanBorranYLeen()
        {
            catalogoDA da = SqlFactoryDA.getcatalogoDA();
            string a = Clave("CA"), b = Clave("CB");

            // insert returns 0 on success.
            Assert.Equal(0, da.insert(new catalogo { idcatalogo = a, descripcion = "Uno", sufijoAA = "S1" }));
            catalogo cb = da.create(b, "Dos " + b, "S2");
            Assert.Equal(b, cb.idcatalogo);
            Assert.Equal(1, da.update(new catalogo { idcatalogo = a, descripcion = "Uno " + a, sufijoAA = "S9" }));

            var propios = da.selectAll().Where(c => c.idcatalogo == a || c.idcatalogo == b).OrderBy(c => c.idcatalogo).ToList();
            // ToString gives "id - descripcion", and the suffix follows the update to S9.
            Assert.Equal(new[] { a + " - Uno " + a, b + " - Dos " + b }, propios.Select(c => c.ToString()));
            Assert.Equal(new[] { "S9", "S2" }, propios.Select(c => c.sufijoAA));

            // Each filter given narrows the list; a null or empty one does not filter.
            Assert.Equal(a, Assert.Single(da.selectBy(a, null, "")).idcatalogo);
            Assert.Equal(b, Assert.Single(da.selectBy("", "Dos " + b, null)).idcatalogo);
            Assert.Equal(a, Assert.Single(da.selectBy(null, "Uno " + a, "S9")).idcatalogo);
            // Every filter given must match: a now has S9, so asking for S2 finds nothing.
            Assert.Empty(da.selectBy(a, null, "S2"));
            // With every filter null the list includes every catalogue.
            Assert.Contains(da.selectBy(null, null, null), c => c.idcatalogo == b);

            Assert.Equal(1, da.delete(cb));
            Assert.Empty(da.selectBy(b, null, null));
            Assert.Single(da.selectBy(a, null, null));
        }

        [Fact]
        public void UnCatalogoRepetidoDevuelveMenosUnoYNoCambiaNada()
        {
            catalogoDA da = SqlFactoryDA.getcatalogoDA();
            string a = Clave("CR");
            Assert.NotNull(da.create(a, "Original", "S1"));

            // A repeated id returns -1 and leaves the stored description unchanged.
            Assert.Equal(-1, da.insert(new catalogo { idcatalogo = a, descripcion = "Otro", sufijoAA = "S2" }));
            Assert.Null(da.create(a, "Otro", "S2"));
            Assert.Equal("Original", Assert.Single(da.selectBy(a, null, null)).descripcion);

            // Update and delete of an id that does not exist touch no row.
            Assert.Equal(0, da.update(new catalogo { idcatalogo = Clave("NO"), descripcion = "x" }));
            Assert.Equal(0, da.delete(new catalogo { idcatalogo = Clave("NO") }));
        }
    }
}
