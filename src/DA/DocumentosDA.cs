/*
 * Data access for document types and for documents linked to catalog articles, built on
 * DaoVersatil's createConnection and setError. Each method opens its own connection and command,
 * and passes values through AgregarParametro rather than splicing them into the SQL. Any exception
 * goes to setError and is swallowed: boolean checks then return false, list queries return null,
 * and writes return silently. Document writes run in one transaction so a document row and its
 * article links are saved or dropped together. Callers check ExisteIdTipoDocumento or
 * SePuedeEliminarIdTipoDocumento before the matching insert or delete, because those writes do not
 * check for themselves.
 */
using Alpha.CargaMasiva.Net.DAL.Entities;
using System;
using System.Collections.Generic;

namespace Alpha.CargaMasiva.Net.DAL.DA
{
    public class DocumentosDA : DaoVersatil
    {
        /// <summary>
        /// Reports whether any document's expiry is earlier than now plus 30 days. Documents that
        /// have already expired count as well, so a document past its date yields true. The cutoff
        /// uses DateTime.Now, so it includes the current time of day. On error it returns false,
        /// the same answer as "nothing due".
        /// </summary>
        public bool HayDocumentosPorVencer()
        {
            try
            {
                using (var conn = createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "SELECT COUNT(*) FROM Documentos WHERE FechaVencimiento<@Fecha";
                        cmd.AgregarParametro("@Fecha", DateTime.Now.AddDays(30));
                        return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex, "");
                return false;
            }
        }

        /// <summary>
        /// Returns every row of TipoDocumento, or null if the query fails. An empty table gives an
        /// empty list, not null, so null always means failure.
        /// </summary>
        public List<TipoDocumento> SelectTiposDocumento()
        {
            try
            {
                using (var conn = createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "SELECT * FROM TipoDocumento";
                        var ls = new List<TipoDocumento>();
                        using (var dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                var item = new TipoDocumento();
                                item.Id = Convert.ToInt32(dr["Id"]);
                                item.Nombre = Convert.ToString(dr["Nombre"]);
                                // Convert.ToString turns a database NULL into an empty string, so
                                // a missing CodigoMaria arrives as "" rather than null.
                                item.CodigoMaria = Convert.ToString(dr["CodigoMaria"]);

                                ls.Add(item);
                            }
                            return ls;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex, "");
            }
            return null;
        }

        /// <summary>
        /// True when a type with this Id already exists. InsertarTipoDocumento takes its Id from
        /// the caller, so this is the check to make first. On error it answers false, which reads
        /// the same as "free".
        /// </summary>
        public bool ExisteIdTipoDocumento(int id)
        {
            try
            {
                using (var conn = createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "SELECT COUNT(*) FROM TipoDocumento WHERE Id=@Id";
                        cmd.AgregarParametro("@Id", id);
                        return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex, "");
                return false;
            }
        }

        /// <summary>
        /// A type can be deleted only if no document references it through TipoDocumentoId. A
        /// failed query returns false, so an error blocks the delete instead of allowing it.
        /// EliminarTipoDocumento does not run this check itself.
        /// </summary>
        public bool SePuedeEliminarIdTipoDocumento(int id)
        {
            try
            {
                using (var conn = createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "SELECT COUNT(*) FROM Documentos WHERE TipoDocumentoId=@Id";
                        cmd.AgregarParametro("@Id", id);
                        return Convert.ToInt32(cmd.ExecuteScalar()) == 0;
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex, "");
                return false;
            }
        }

        /// <summary>
        /// Inserts without a column list, so the values bind by position in the order Id, Nombre,
        /// CodigoMaria. That order has to match the table's column order. The Id comes from the
        /// caller and is not generated.
        /// </summary>
        public void InsertarTipoDocumento(TipoDocumento tipoDocumento)
        {
            try
            {
                using (var conn = createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "INSERT INTO TipoDocumento VALUES (@Id,@Nombre,@CodigoMaria)";
                        cmd.AgregarParametro("@Id", tipoDocumento.Id);
                        cmd.AgregarParametro("@Nombre", tipoDocumento.Nombre);
                        cmd.AgregarParametro("@CodigoMaria", tipoDocumento.CodigoMaria);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex, "");
            }
        }

        /// <summary>
        /// Updates name and code for the row with the given Id. An Id that matches no row updates
        /// nothing and raises no error.
        /// </summary>
        public void EditarTipoDocumento(TipoDocumento tipoDocumento)
        {
            try
            {
                using (var conn = createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "UPDATE TipoDocumento SET Nombre=@Nombre,CodigoMaria=@CodigoMaria WHERE Id=@Id";
                        cmd.AgregarParametro("@Nombre", tipoDocumento.Nombre);
                        cmd.AgregarParametro("@CodigoMaria", tipoDocumento.CodigoMaria);
                        cmd.AgregarParametro("@Id", tipoDocumento.Id);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex, "");
            }
        }

        /// <summary>
        /// Deletes the type unconditionally; call SePuedeEliminarIdTipoDocumento first so that no
        /// document is left referencing a removed type.
        /// </summary>
        public void EliminarTipoDocumento(int id)
        {
            try
            {
                using (var conn = createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "DELETE FROM TipoDocumento WHERE Id=@Id";
                        cmd.AgregarParametro("@Id", id);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex, "");
            }
        }

        /// <summary>
        /// Lists documents that have at least one linked article, optionally filtered by article
        /// id. The inner join to DocumentosArticulos drops documents with no links. DISTINCT folds
        /// the one row per link back into one row per document. Null or empty nroArticulo returns
        /// everything. Otherwise the match is a substring match: "12" matches IDARTICULO values
        /// "12", "A123" and "9912".
        /// </summary>
        public List<Documento> SelectDocumentos(string nroArticulo)
        {
            try
            {
                using (var conn = createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = @"SELECT DISTINCT d.Id,d.TipoDocumentoId,NombreTipoDocumento=td.Nombre,d.Numero,d.Descripcion,d.FechaVencimiento,d.Ncm,d.Descripcion2
                        FROM Documentos AS d INNER JOIN TipoDocumento AS td ON d.TipoDocumentoId=td.Id 
                        INNER JOIN DocumentosArticulos AS da ON d.Id=da.IdDocumento 
                        WHERE @NroArticulo IS NULL OR @NroArticulo='' OR IDARTICULO LIKE '%'+@NroArticulo+'%'";
                        // A C# null cannot be sent as a parameter value, so it becomes
                        // DBNull.Value. That is what lets the SQL "@NroArticulo IS NULL" branch
                        // fire.
                        cmd.AgregarParametro("@NroArticulo", (object)nroArticulo ?? DBNull.Value);
                        var lis = new List<Documento>();
                        using (var dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                var doc = new Documento();
                                doc.Id = Convert.ToInt32(dr["Id"]);
                                doc.TipoDocumentoId = Convert.ToInt32(dr["TipoDocumentoId"]);
                                doc.NombreTipoDocumento = Convert.ToString(dr["NombreTipoDocumento"]);
                                doc.Numero = Convert.ToString(dr["Numero"]);
                                doc.Descripcion = Convert.ToString(dr["Descripcion"]);
                                doc.FechaVencimiento = Convert.ToDateTime(dr["FechaVencimiento"]);
                                doc.Ncm = Convert.ToString(dr["Ncm"]);
                                doc.Descripcion2 = Convert.ToString(dr["Descripcion2"]);

                                lis.Add(doc);
                            }
                            return lis;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex, "");
            }
            return null;
        }

        /// <summary>
        /// Saves a new document and its article links in one transaction. Each pair's Key is the
        /// catalog id and its Value is the article id. An empty idArticulos still inserts the
        /// document, but SelectDocumentos will not return it because of its inner join. On any
        /// failure Commit is never reached, and disposing the uncommitted transaction rolls it
        /// back.
        /// </summary>
        public void InsertDocumento(Documento documento, IEnumerable<KeyValuePair<string, string>> idArticulos)
        {
            try
            {
                using (var conn = createConnection())
                {
                    using (var tran = conn.BeginTransaction())
                    {
                        int nroDoc;
                        using (var cmd = conn.CreateCommand())
                        {
                            // Every command on the connection is enlisted in the same transaction.
                            // Without this, the ADO.NET provider rejects a command issued while a
                            // local transaction is pending.
                            cmd.Transaction = tran;
                            // The batch inserts the row and then reads SCOPE_IDENTITY(), the
                            // identity value generated in this scope. SCOPE_IDENTITY() comes back
                            // as a decimal, hence Convert.ToInt32. The new id is needed before any
                            // link row can refer to the document.
                            cmd.CommandText = "INSERT INTO Documentos VALUES(@TipoDocumentoId,@Numero,@Descripcion,@FechaVencimiento,@Ncm,@Descripcion2); SELECT SCOPE_IDENTITY();";
                            cmd.AgregarParametro("@TipoDocumentoId", documento.TipoDocumentoId);
                            cmd.AgregarParametro("@Numero", documento.Numero);
                            cmd.AgregarParametro("@Descripcion", documento.Descripcion);
                            cmd.AgregarParametro("@FechaVencimiento", documento.FechaVencimiento);
                            // A null Ncm is stored as an empty string, while the other text fields
                            // are passed through as given.
                            cmd.AgregarParametro("@Ncm", documento.Ncm ?? "");
                            cmd.AgregarParametro("@Descripcion2", documento.Descripcion2);
                            nroDoc = Convert.ToInt32(cmd.ExecuteScalar());
                        }
                        // One INSERT per pair. Duplicate pairs in idArticulos are each sent, so
                        // the caller controls uniqueness.
                        foreach (var idArt in idArticulos)
                        {
                            using (var cmd = conn.CreateCommand())
                            {
                                cmd.Transaction = tran;
                                cmd.CommandText = "INSERT INTO DocumentosArticulos VALUES (@IdCatalogo,@IdArticulo,@IdDocumento)";
                                cmd.AgregarParametro("@IdCatalogo", idArt.Key);
                                cmd.AgregarParametro("@IdArticulo", idArt.Value);
                                cmd.AgregarParametro("@IdDocumento", nroDoc);
                                cmd.ExecuteNonQuery();
                            }
                        }
                        tran.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex, "");
            }
        }

        /// <summary>
        /// Rewrites the document row and replaces its whole link set: all existing links are
        /// deleted, then the given pairs are inserted. For example, a document linked to A and B,
        /// updated with {B, C}, ends linked to B and C. An empty sequence leaves it with no links,
        /// and the transaction keeps the row and links consistent if any step fails.
        /// </summary>
        public void UpdateDocumento(Documento documento, IEnumerable<KeyValuePair<string, string>> idArticulos)
        {
            try
            {
                using (var conn = createConnection())
                {
                    using (var tran = conn.BeginTransaction())
                    {
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.Transaction = tran;
                            cmd.CommandText = @"UPDATE Documentos SET TipoDocumentoId=@TipoDocumentoId,Numero=@Numero,Descripcion=@Descripcion,
                        FechaVencimiento=@FechaVencimiento,Ncm=@Ncm,Descripcion2=@Descripcion2 WHERE Id=@Id";
                            cmd.AgregarParametro("@TipoDocumentoId", documento.TipoDocumentoId);
                            cmd.AgregarParametro("@Numero", documento.Numero);
                            cmd.AgregarParametro("@Descripcion", documento.Descripcion);
                            cmd.AgregarParametro("@FechaVencimiento", documento.FechaVencimiento);
                            cmd.AgregarParametro("@Ncm", documento.Ncm ?? "");
                            cmd.AgregarParametro("@Descripcion2", documento.Descripcion2);
                            // The Id selects the row to update and is never changed. A document Id
                            // that does not exist updates nothing, yet the link inserts still run
                            // under that Id.
                            cmd.AgregarParametro("@Id", documento.Id);
                            cmd.ExecuteNonQuery();
                        }
                        // Old links must go before the new ones are inserted. Otherwise pairs kept
                        // across the update would appear twice.
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.Transaction = tran;
                            cmd.CommandText = "DELETE FROM DocumentosArticulos WHERE IdDocumento=@IdDocumento";
                            cmd.AgregarParametro("@IdDocumento", documento.Id);
                            cmd.ExecuteNonQuery();
                        }
                        foreach (var idArt in idArticulos)
                        {
                            using (var cmd = conn.CreateCommand())
                            {
                                cmd.Transaction = tran;
                                cmd.CommandText = "INSERT INTO DocumentosArticulos VALUES (@IdCatalogo,@IdArticulo,@IdDocumento)";
                                cmd.AgregarParametro("@IdCatalogo", idArt.Key);
                                cmd.AgregarParametro("@IdArticulo", idArt.Value);
                                cmd.AgregarParametro("@IdDocumento", documento.Id);
                                cmd.ExecuteNonQuery();
                            }
                        }
                        tran.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex, "");
            }
        }

        /// <summary>
        /// Removes the document's links first and then the document itself, inside one transaction.
        /// This order means no link row is ever left pointing at a removed document, and a failure
        /// in either step rolls both back.
        /// </summary>
        public void DeleteDocumento(int idDocumento)
        {
            try
            {
                using (var conn = createConnection())
                {
                    using (var tran = conn.BeginTransaction())
                    {
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.Transaction = tran;
                            cmd.CommandText = "DELETE FROM DocumentosArticulos WHERE IdDocumento=@IdDocumento";
                            cmd.AgregarParametro("@IdDocumento", idDocumento);
                            cmd.ExecuteNonQuery();
                        }
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.Transaction = tran;
                            cmd.CommandText = "DELETE FROM Documentos WHERE Id=@Id";
                            cmd.AgregarParametro("@Id", idDocumento);
                            cmd.ExecuteNonQuery();
                        }
                        tran.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex, "");
            }
        }

        /// <summary>
        /// Returns the catalog/article pairs linked to one document, the same pairs InsertDocumento
        /// and UpdateDocumento store as Key/Value. An unknown id gives an empty list; a failure
        /// gives null.
        /// </summary>
        public List<catarticulos> SelectArticulosRelacionados(int idDocumento)
        {
            try
            {
                using (var conn = createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "SELECT * FROM DocumentosArticulos WHERE IdDocumento=@IdDocumento";
                        cmd.AgregarParametro("@IdDocumento", idDocumento);
                        var lisArticulos = new List<catarticulos>();
                        using (var dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                lisArticulos.Add(new catarticulos() { IdCatalogo = Convert.ToString(dr["IdCatalogo"]), IDARTICULO = Convert.ToString(dr["IDARTICULO"]) });
                            }
                        }
                        return lisArticulos;
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex, "");
            }
            return null;
        }
    }
}
