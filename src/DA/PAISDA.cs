/*
 * Provides create, read, update and delete access to the PAIS table, whose id and descripcion are
 * strings, for two back ends chosen by the inherited tipoConexion. On SQL Server each operation
 * calls a stored procedure; on Access it runs inline SQL that uses the same parameter names. Every
 * method opens its own connection, binds values with the AgregarParametro extension and maps rows
 * through loadPAIS. Errors are handed to setError and turned into sentinel results (-1, null,
 * false or the rows read so far) rather than thrown. create and delete are thin wrappers over
 * insert and deleteById.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Alpha.CargaMasiva.Net.DAL.Entities;
using Alpha.DamNet;
using Alpha.Util.Crud;

namespace Alpha.CargaMasiva.Net.DAL.DA
{
    public class PAISDA :  DaoVersatil 
    {

        public int insert(PAIS pais)
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand cmd = connection.CreateCommand())
                    {
                        
                        // The SQL text and command type are picked here. The parameters added
                        // below serve both branches, so their names have to match both the stored
                        // procedure's parameters and the Access placeholders.
                        if (tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_PAISInsert";
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                        } 
                        else if (tipoConexion == Tipos.ACCESS)
                        {
                            cmd.CommandText = "INSERT INTO [PAIS] ( [id], [descripcion] ) VALUES ( @id, @descripcion )";


                        }
                    
                        cmd.AgregarParametro("@id", pais.id);
                        cmd.AgregarParametro("@descripcion", pais.descripcion);

                        if (tipoConexion == Tipos.SQLSERVER)
                        {
                            // On SQL Server the procedure reports its outcome through the @Return
                            // output parameter, which is read only after ExecuteNonQuery
                            // completes.
                            IDbDataParameter parameter = cmd.AgregarParametroOutput("@Return", DbType.Int32);
                            cmd.ExecuteNonQuery();

                            // A positive @Return is logged and mapped to -1, while zero or a
                            // negative value is passed back as is. For example, @Return = 0 yields
                            // 0 and @Return = 3 yields -1.
                            if (Convert.ToInt32(parameter.Value) > 0)
                            {
                                Alpha.Util.Log.Logger.Error("Error");
                                return -1;
                            }

                            return Convert.ToInt32(parameter.Value);
                        }
                        else     
                        {

                            cmd.ExecuteNonQuery();
                            // The Access branch has no status value, so any insert that does not
                            // throw reports 1.
                            return 1;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Failures yield -1, the value create treats as failure.
                setError(e, "");
                return -1;
            }
        }

        public int update(PAIS pais)
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand cmd = connection.CreateCommand())
                    {
                        
                        if (tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_PAISUpdate";
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                        } 
                        else if (tipoConexion == Tipos.ACCESS)
                        {
                            cmd.CommandText = "UPDATE [PAIS] SET [descripcion] = @descripcion WHERE [id] = @id";


                        }
                    
                        // descripcion is added before id, the same order in which the placeholders
                        // appear in the Access UPDATE text.
                        cmd.AgregarParametro("@descripcion", pais.descripcion);
                        cmd.AgregarParametro("@id", pais.id);


                        // Returns the affected row count, so 0 means no PAIS had that id; -1 is
                        // reserved for an exception.
                        return cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                setError(e, "");
                return -1;
            }
        }

        /// <summary>
        /// Every branch ends in selectAll, so the form never narrows the result, and a null form is
        /// accepted. getID2 is called only when getID returns -1, and its result is discarded.
        /// </summary>
        public List<PAIS> selectBy(ICRUD form)
        { 
            if (form == null)
            {
                //el objeto no esta inicializado.
                return selectAll();
            }
            
            if (form.getID() == -1)
            {
                form.getID2();
                return selectAll();
            }

            return selectAll();
        }

        public static List<PAIS> selectBy(int id1, int id2)
        {
            return null;
        }

        public PAIS create(string id, string descripcion)
        {
            PAIS pais = new PAIS();
            pais.id = id;
            pais.descripcion = descripcion;

            if (insert(pais) != -1) return pais;

            return null;
        }                     

        /// <summary>
        /// Metodo para cargar los PAIS solicitados según los identificadores parcialmente completos provistos.
        /// </summary>
        /// <param name="id">
        /// El parámetro de busqueda, filtra los resultados si se pasa un valor distinto de null, en caso contrario es ignorado.
        /// </param>
        /// <param name="descripcion">
        /// El segundo parámetro de busqueda, filtra los resultados si se pasa un valor distinto de null, en caso contrario es ignorado.
        /// </param>
        /// <returns>
        /// Una lista de PAIS con las propiedades establecidas desde la DB según los identificadores parciales, vacía
        /// si los identificadores parciales no provocan ningún PAIS que resulte en coincidencia.
        /// </returns>
        public List<PAIS> selectBy(string id, string descripcion)
        {
            // The list is created before the try so that a failure part-way through reading
            // returns the rows already loaded instead of null.
            List<PAIS> lista = new List<PAIS>();
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand cmd = connection.CreateCommand())
                    {
                        
                        if (tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_PAISLoadDynamically";
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                        } 
                        else if (tipoConexion == Tipos.ACCESS)
                        {
                            // In the Access text a null parameter switches off its own filter
                            // through the IS NULL test, so null for both returns every row. A
                            // non-null value must match exactly.
                            cmd.CommandText = "SELECT [id], [descripcion] FROM [PAIS] WHERE (@id IS NULL OR [id] = @id) AND (@descripcion IS NULL OR [descripcion] = @descripcion)";


                        }
                    
                        cmd.AgregarParametro("@id", id);
                        cmd.AgregarParametro("@descripcion", descripcion);

                        // Each row goes through loadPAIS, so NULL columns leave the matching
                        // property unset.
                        IDataReader dr = cmd.ExecuteReader();
                        //el reader.Read() retorna true si hay resultados, dará false al pricipio en este caso.
                        while (dr.Read())
                        {
                            PAIS p = loadPAIS(dr);
                            lista.Add(p);
                        }

                        return lista;
                    }
                }
            }
            catch (Exception e)
            {
                setError(e, "");
                return lista;
            }
        }

        public List<PAIS> selectAll()
        {
            List<PAIS> lista = new List<PAIS>();
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand cmd = connection.CreateCommand())
                    {
                        
                        if (tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_PAISLoadAll";
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                        } 
                        else if (tipoConexion == Tipos.ACCESS)
                        {
                            // Only the Access text sorts by descripcion; row order on SQL Server
                            // is whatever sp_PAISLoadAll returns.
                            cmd.CommandText = "SELECT [id], [descripcion] FROM [PAIS] order by descripcion";


                        }
                    
                        IDataReader dr = cmd.ExecuteReader();
                        //el reader.Read() retorna true si hay resultados, dará false al pricipio en este caso.
                        while (dr.Read())
                        {
                            PAIS p = loadPAIS(dr);
                            lista.Add(p);
                        }

                        return lista;
                    }
                }
            }
            catch (Exception e)
            {
                setError(e, "");
                return lista;
            }
        }

        public int deleteById(string id)
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand cmd = connection.CreateCommand())
                    {
                        
                        if (tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_PAISDelete";
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                        } 
                        else if (tipoConexion == Tipos.ACCESS)
                        {
                            cmd.CommandText = "DELETE FROM [PAIS] WHERE [id] = @id";


                        }
                    
                        cmd.AgregarParametro("@id", id);

                        // Returns the number of deleted rows, which is 0 if the id did not exist,
                        // or -1 after an exception.
                        return cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                setError(e, "");
                return -1;
            }
        }

        public int delete(PAIS pais)
        {
            // Only the entity's id is used. A null pais throws NullReferenceException here,
            // outside any catch.
            return deleteById(pais.id); 
        }

        /// <summary>
        /// Metodo para cargar el PAIS solicitado según los identificadores primarios provistos.
        /// </summary>
        /// <param name="id">
        /// Parte del identificador: [id]
        /// </param>
        /// <returns>
        /// Una PAIS con las propiedades establecidas desde la DB según los identificadores o null
        /// si los identificadores no provocan ningún PAIS que resulte en coincidencia.
        /// </returns>
        public PAIS selectById(string id)
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand cmd = connection.CreateCommand())
                    {
                        
                        if (tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_PAISLoadByPrimaryKey";
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                        } 
                        else if (tipoConexion == Tipos.ACCESS)
                        {
                            cmd.CommandText = "SELECT [id], [descripcion] FROM [PAIS] WHERE ([id] = @id)";


                        }
                    
                        cmd.AgregarParametro("@id", id);

                        IDataReader dr = cmd.ExecuteReader();
                        // Only the first row is mapped, since a primary-key lookup should match at
                        // most one.
                        if (dr.Read())
                        {
                            return loadPAIS(dr);
                        }
                        return null;
                    }
                }
            }
            catch (Exception e)
            {
                setError(e, "");
                return null;
            }
        }

        /// <summary>
        /// Metodo para verificar si existe el PAIS solicitado según los identificadores primarios provistos.
        /// </summary>
        /// <param name="id">
        /// Parte del identificador: [id]
        /// </param>
        /// <returns>
        /// Retorna true si el PAIS existe, false caso contrario.
        /// </returns>
        public bool existById(string id)
        {
            try
            {
                using (IDbConnection connection = createConnection() )
                {
                    using (IDbCommand cmd = connection.CreateCommand())
                    {
                       
                        if (tipoConexion == Tipos.SQLSERVER)
                        {
                            // Uses the same load-by-primary-key procedure and query as selectById
                            // but only checks whether a row comes back. An exception also reports
                            // false, so false alone does not prove the PAIS is absent.
                            cmd.CommandText = "sp_PAISLoadByPrimaryKey";
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                        } 
                        else if (tipoConexion == Tipos.ACCESS)
                        {
                            cmd.CommandText = "SELECT [id], [descripcion] FROM [PAIS] WHERE ([id] = @id)";


                        }
                    
                        cmd.AgregarParametro("@id", id);

                        IDataReader dr = cmd.ExecuteReader();
                        if (dr.Read())
                        {
                            return true;
                        }
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                setError(e, "");
                return false;
            }
        }

        /// <summary>
        /// Metodo para cargar un PAIS del recordset actual
        /// </summary>
        /// <param name="dr">
        /// El resultado.
        /// </param>
        /// <returns>
        /// Una PAIS con las propiedades establecidas desde el resultado.
        /// </returns>
        public PAIS loadPAIS(IDataReader dr)
        {
            PAIS item = new PAIS();
            // Each column is checked for DBNull first because DBNull.ToString gives an empty
            // string; the check keeps the property at its default instead.
            if (!Convert.IsDBNull(dr["id"]))
            {
                item.id = dr["id"].ToString();
            }
            if (!Convert.IsDBNull(dr["descripcion"]))
            {
                item.descripcion = dr["descripcion"].ToString();
            }

            return item;
        }
        
        
    }
}
