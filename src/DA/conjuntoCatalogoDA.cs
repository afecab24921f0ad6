/*
 * Maintains sets of catalogues. A conjuntoCat row holds the Id and Descripcion of a set, and
 * catalogoConjunto holds one row per catalogue, linked through ConjuntoId. Create, modify and
 * delete write both tables with separate statements on one connection, report nothing to the
 * caller, and log any failure through setError. The read methods never return null, but after an
 * error their lists may be partial.
 */
using Alpha.DamNet;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.OleDb;

using Alpha.CargaMasiva.Net.DAL.Entities;

namespace Alpha.CargaMasiva.Net.DAL.DA
{
    public class conjuntoCatalogoDA : DaoVersatil
    {
        public List<conjuntoCat> SeleccionarConjuntos()
        {
            // The list is created before the try so that the catch can return it. After an error
            // the caller gets the rows read up to that point, possibly none, instead of null.
            List<conjuntoCat> conjuntos = new List<conjuntoCat>();
            try
            {
                using (var connection = createConnection())
                {
                    using(var command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT Id,Descripcion FROM conjuntoCat";
                        using (var reader = command.ExecuteReader())
                        {
                            while(reader.Read())
                            {
                                conjuntoCat c = new conjuntoCat();
                                // Id is read as text, and Convert.ToString turns a DBNull value
                                // into an empty string.
                                c.Id = Convert.ToString(reader["Id"]);
                                c.Descripcion = Convert.ToString(reader["Descripcion"]);
                                conjuntos.Add(c);
                            }
                            return conjuntos;
                        }
                    }
                }
            }
            catch(Exception e)
            {
                this.setError(e);
                return conjuntos;
            }
        }

        public void CrearConjunto(string id, string descripcion, IList<catalogo> catalogos)
        {
            try
            {
                // The set row is inserted first, then one link row per catalogue. No transaction
                // is used, so rows written before a failure remain and the caller is not told.
                using (var connection = createConnection())
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "INSERT INTO conjuntoCat ([Id],[Descripcion]) VALUES (@Id,@Descripcion)";
                        command.AgregarParametro("@Id", id);
                        command.AgregarParametro("@Descripcion", descripcion);

                        command.ExecuteNonQuery();
                    }
                    // A null catalogos throws here after the set row already exists, and the
                    // exception is caught and logged. An empty list leaves the set with no links.
                    foreach (var cat in catalogos)
                    {
                        using (var command = connection.CreateCommand())
                        {
                            command.CommandText = "INSERT INTO catalogoConjunto ([ConjuntoId],[Catalogo]) VALUES (@ConjuntoId,@Catalogo)";
                            command.AgregarParametro("@ConjuntoId", id);
                            // Only idcatalogo is stored from each catalogo object.
                            command.AgregarParametro("@Catalogo", cat.idcatalogo);
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.setError(e);
            }
        }

        public void ModificarConjunto(string id, string descripcion, IList<catalogo> catalogos)
        {
            try
            {
                using (var connection = createConnection())
                {
                    using (var command = connection.CreateCommand())
                    {
                        // An Id with no conjuntoCat row updates nothing, yet the link rows below
                        // are still replaced for that Id.
                        command.CommandText = "UPDATE conjuntoCat SET Descripcion=@Descripcion WHERE Id=@Id";
                        command.AgregarParametro("@Descripcion", descripcion);
                        command.AgregarParametro("@Id", id);

                        command.ExecuteNonQuery();
                    }
                    // The links are replaced rather than merged: every existing link for the Id is
                    // deleted and then the given list is inserted, so an empty list clears them
                    // all.
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "DELETE FROM catalogoConjunto WHERE ConjuntoId=@ConjuntoId";
                        command.AgregarParametro("@ConjuntoId", id);
                        command.ExecuteNonQuery();
                    }
                    foreach(var cat in catalogos)
                    {
                        using (var command = connection.CreateCommand())
                        {
                            command.CommandText = "INSERT INTO catalogoConjunto ([ConjuntoId],[Catalogo]) VALUES (@ConjuntoId,@Catalogo)";
                            command.AgregarParametro("@ConjuntoId", id);
                            command.AgregarParametro("@Catalogo", cat.idcatalogo);
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.setError(e);
            }
        }

        public void EliminarConjunto(string id)
        {
            try
            {
                using (var connection = createConnection())
                {
                    using (var command = connection.CreateCommand())
                    {
                        // Link rows are removed before the set row so that no catalogoConjunto row
                        // is left pointing at a removed Id. If a foreign key joins the tables, the
                        // reverse order would make the set delete fail.
                        command.CommandText = "DELETE FROM catalogoConjunto WHERE ConjuntoId=@ConjuntoId";
                        command.AgregarParametro("@ConjuntoId", id);
                        command.ExecuteNonQuery();
                    }
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "DELETE FROM conjuntoCat WHERE Id=@Id";
                        command.AgregarParametro("@Id", id);
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                this.setError(e);
            }
        }

        /// <summary>
        /// Returns the set's Catalogo values as strings. An unknown Id gives an empty list, and an
        /// error gives the values read so far.
        /// </summary>
        public List<string> SeleccionarCatalogosDeConjunto(string id)
        {
            List<string> res = new List<string>();
            try
            {
                using (var connection = createConnection())
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT Catalogo FROM catalogoConjunto WHERE ConjuntoId=@Id";
                        command.AgregarParametro("@Id", id);
                        using (var reader = command.ExecuteReader())
                        {
                            while(reader.Read())
                            {
                                res.Add(Convert.ToString(reader[0]));
                            }
                            return res;
                        }
                    }
                }
            }
            catch(Exception e)
            {
                this.setError(e);
                return res;
            }
        }
    }
}
