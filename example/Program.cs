/*
 * Runs the data-access objects end to end against the configured database. Each DA comes from
 * SqlFactoryDA, the EJ rows are deleted and then inserted through both insert and create. The rows
 * are then read back with selectAll, selectBy and selectById and filtered to the EJ prefix. The
 * exit code follows only the first insert's result.
 */
using System;
using Alpha.CargaMasiva.Net.DAL;
using Alpha.CargaMasiva.Net.DAL.DA;
using Alpha.CargaMasiva.Net.DAL.Entities;

namespace Example
{
    /// <summary>
    /// What a caller of the library does: creates two catalogues and two countries, maps an
    /// external country name and lists what the database gives back. Rows left by an earlier run
    /// are deleted first, so it can run again on the same database.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            SqlFactoryDA.set_myAppInfo("Ejemplo");

            catalogoDA catalogos = SqlFactoryDA.getcatalogoDA();
            // Each delete gets a catalogo that carries only its key.
            foreach (string id in new[] { "EJ1", "EJ2" })
                catalogos.delete(new catalogo { idcatalogo = id });
            int res = catalogos.insert(new catalogo { idcatalogo = "EJ1", descripcion = "Importaciones", sufijoAA = "AA" });
            Console.WriteLine("insert EJ1 -> " + res);
            Console.WriteLine("create EJ2 -> " + catalogos.create("EJ2", "Exportaciones", "AB"));
            // EJ1 already exists at this point, so the printed value is what insert gives for a
            // repeated key.
            Console.WriteLine("insert EJ1 again -> " + catalogos.insert(new catalogo { idcatalogo = "EJ1", descripcion = "Repetido" }));

            PAISDA paises = SqlFactoryDA.getPAISDA();
            paises.deleteById("EJAR");
            paises.deleteById("EJUY");
            Console.WriteLine("insert EJAR -> " + paises.insert(new PAIS { id = "EJAR", descripcion = "Argentina" }));
            Console.WriteLine("create EJUY -> " + paises.create("EJUY", "Uruguay"));

            mapeo_paisDA mapeos = SqlFactoryDA.getmapeo_paisDA();
            mapeos.deleteById("EJUY", "REPUBLICA ORIENTAL DEL URUGUAY");
            Console.WriteLine("insert mapping -> " + mapeos.insert(new mapeo_pais { idPais = "EJUY", Pais_Externo = "REPUBLICA ORIENTAL DEL URUGUAY" }));

            Console.WriteLine("Catalogues:");
            // The loops below keep only the EJ rows this program made, and drop every other row
            // that selectAll returns.
            foreach (catalogo c in catalogos.selectAll())
                if (c.idcatalogo.StartsWith("EJ"))
                    Console.WriteLine("  " + c + " (sufijo " + c.sufijoAA + ")");
            Console.WriteLine("Countries:");
            foreach (PAIS p in paises.selectAll())
                if (p.id.StartsWith("EJ"))
                    Console.WriteLine("  " + p.id + " = " + p.descripcion);
            Console.WriteLine("Mappings of EJUY:");
            foreach (mapeo_pais m in mapeos.selectBy("EJUY", null))
            {
                PAIS p = paises.selectById(m.idPais);
                // A null from selectById prints ? instead of a description.
                Console.WriteLine("  '" + m.Pais_Externo + "' -> " + m.idPais + " (" + (p == null ? "?" : p.descripcion) + ")");
            }
            // The exit code is 0 only when the first insert of EJ1 returned 0, and 1 otherwise;
            // every later result is only printed.
            return res == 0 ? 0 : 1;
        }
    }
}
