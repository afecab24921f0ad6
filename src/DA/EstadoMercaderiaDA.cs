/*
 * Reads EstadoMercaderia rows, either one by id or all of them, and maps each row to an
 * EstadoMercaderia object through loadEstadoMercaderia. Every failure is logged through setError
 * and turned into a null result, including a row whose id is not an integer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Alpha.CargaMasiva.Net.DAL.Entities;

namespace Alpha.CargaMasiva.Net.DAL.DA
{
    public class EstadoMercaderiaDA : DaoVersatil
    {
        public EstadoMercaderia selectById(string id)
        {
            try
            {
                using(var connection = createConnection())
                {
                    using(var command = connection.CreateCommand())
                    {
                        command.CommandText = "Select * from EstadoMercaderia where id=@id";
                        // A null id is sent as an empty string. The method then returns null for
                        // it, either because no row matches or because the failure is caught
                        // below.
                        command.AgregarParametro("@id", (id ?? ""));

                        using(var reader = command.ExecuteReader())
                        {
                            // Only the first row is mapped, and any further rows with the same id
                            // are ignored. Null means either no match or a logged error, and the
                            // caller cannot tell them apart.
                            if(reader.Read())
                            {
                                return loadEstadoMercaderia(reader);
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }
                }
            }
            catch(Exception e)
            {
                setError(e, e.Message);
                return null;
            }
        }

        public List<EstadoMercaderia> selectAll()
        {
            try
            {
                using (var connection = createConnection())
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "Select * from EstadoMercaderia";
                        using (var reader = command.ExecuteReader())
                        {
                            List<EstadoMercaderia> tipos = new List<EstadoMercaderia>();
                            while (reader.Read())
                            {
                                var tipo = loadEstadoMercaderia(reader);
                                tipos.Add(tipo);
                            }
                            // An empty table yields an empty list. Null is returned only after an
                            // error.
                            return tipos;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                setError(e, e.Message);
                return null;
            }
        }

        /// <summary>
        /// A column holding DBNull leaves its property at the default. The id goes through its text
        /// form, so a value of 7 becomes "7" and then 7. Text that is not an integer makes
        /// int.Parse throw, and the calling method catches that.
        /// </summary>
        private EstadoMercaderia loadEstadoMercaderia(IDataReader dr)
        {
            EstadoMercaderia ec = new EstadoMercaderia();
            if (!Convert.IsDBNull(dr["id"]))
                ec.ID = int.Parse(dr["id"].ToString());
            if (!Convert.IsDBNull(dr["descripcion"]))
                ec.Descripcion = dr["descripcion"].ToString();
            return ec;
        }
    }
}
