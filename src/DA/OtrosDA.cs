/*
 * Reads three lookup sources for the bulk-load layer: one catalog update date and two
 * id/description lists. Each method opens its own connection through the inherited
 * createConnection and runs fixed SQL with no parameters. Failures go to setError instead of being
 * thrown. The methods then return a sentinel, DateTime.MinValue or an empty list, so no method
 * here returns null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Alpha.CargaMasiva.Net.DAL.Entities;

namespace Alpha.CargaMasiva.Net.DAL.DA
{
    public class OtrosDA :  DaoVersatil
    {
        public DateTime GetFechaActualizacionDatosLNA()
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = "SELECT fechaCatalogos FROM LNAPIFECHADEDATOS";
                        using (IDataReader dr = cmd.ExecuteReader())
                        {
                            // Only the first row is read. An empty table falls through to
                            // DateTime.MinValue, and a NULL fechaCatalogos makes
                            // Convert.ToDateTime throw, which also ends at MinValue through the
                            // catch.
                            if (dr.Read())
                            {
                                return Convert.ToDateTime(dr["fechaCatalogos"]);
                            }                            
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex, ex.Message);
            }

            // Callers have to compare against DateTime.MinValue to tell "no date or error" apart
            // from a real date.
            return DateTime.MinValue;           
        }

        public List<ventaja> GetVentajas()
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = "SELECT id,descripcion FROM ventajas";
                        using (IDataReader dr = cmd.ExecuteReader())
                        {
                            List<ventaja> ventajas = new List<ventaja>();
                            while (dr.Read())
                            {
                                ventaja ventaja = new ventaja();
                                // Convert.ToString turns a NULL column into an empty string, so no
                                // null check is needed. Rows arrive in whatever order the database
                                // returns, since the query has no ORDER BY.
                                ventaja.id = Convert.ToString(dr["id"]);
                                ventaja.descripcion = Convert.ToString(dr["descripcion"]);
                                ventajas.Add(ventaja);
                            }
                            return ventajas;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex, ex.Message);
                // An error yields an empty list, which looks the same to the caller as an empty
                // table.
                return new List<ventaja>();
            }
        }

        public List<informacionComp> GetInformacionComp()
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = "SELECT id,descripcion FROM informacion";
                        using (IDataReader dr = cmd.ExecuteReader())
                        {
                            List<informacionComp> informacion = new List<informacionComp>();
                            while (dr.Read())
                            {
                                informacionComp inf = new informacionComp();
                                // Same mapping as GetVentajas: NULL ids or descriptions become
                                // empty strings.
                                inf.id = Convert.ToString(dr["id"]);
                                inf.descripcion = Convert.ToString(dr["descripcion"]);
                                informacion.Add(inf);
                            }
                            return informacion;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex, ex.Message);
                return new List<informacionComp>();
            }
        }
    }
}
