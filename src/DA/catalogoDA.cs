/*
 * Reads and writes the catalogo table for both SQL Server and Access, chosen per call by the
 * inherited tipoConexion. SQL Server goes through stored procedures and Access through inline SQL
 * with the same parameter names. Each method opens its own connection with createConnection,
 * builds one command, and maps result rows with loadcatalogo. Exceptions are handed to setError
 * and turned into a sentinel result: -1, null, or the list gathered so far. The NCM report instead
 * builds a query across two databases, whose names are read from the configured connection data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alpha.CargaMasiva.Net.DAL.Entities;
using Alpha.DamNet;
using Alpha.Util.Crud;
using Alpha.DamNetOle;
using Alpha.Util.Log;

namespace Alpha.CargaMasiva.Net.DAL.DA
{
    public class catalogoDA : DaoVersatil
    {
        private string connectionStringNcm;

        public void setConnectionStringNcm(string connString)
        {
            this.connectionStringNcm = connString;
        }
        /// <summary>
        /// Reads the database names (InitialCatalog) from the connection data registered under
        /// CATALOGOS and NCM. The report query uses them to name tables as database.dbo.table
        /// across two databases on one server.
        /// </summary>
        void getNombresDb(out string baseDatosCatalogos, out string baseDatosNcm)
        {
            DamNetMain dam = new DamNetMain();
            SqlConnectionStringBuilder connStr = new SqlConnectionStringBuilder(dam.getDatosConexion("CATALOGOS").ConnectionStringNet);
            baseDatosCatalogos = connStr.InitialCatalog;
            connStr = new SqlConnectionStringBuilder(dam.getDatosConexion("NCM").ConnectionStringNet);
            baseDatosNcm = connStr.InitialCatalog;
        }
        #region CRUD
        /// <summary>
        /// Inserts one catalog row. On SQL Server it runs sp_catalogoInsert and reads the
        /// procedure's return code: a positive code is logged and turned into -1, and any other
        /// code is returned as is. On Access it returns 0 after the insert. Any exception goes to
        /// setError and yields -1, which create treats as failure.
        /// </summary>
        public int insert(catalogo catalogo)
        {
            try
            {   
                using (IDbConnection sqlConnection1 = createConnection())
                {
                    
                    using (IDbCommand cmd = sqlConnection1.CreateCommand())
                    {
                        if (tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_catalogoInsert";
                            cmd.CommandType = CommandType.StoredProcedure;
                        }
                        else if (tipoConexion == Tipos.ACCESS)
                        {
                            // Without a column list, the three values must follow the table's
                            // column order: idcatalogo, descripcion, sufijoAA.
                            cmd.CommandText = "INSERT INTO [catalogo] VALUES(@idcatalogo,@descripcion,@sufijoAA)";
                        }

                        // Parameters are added in placeholder order because Access providers bind
                        // by position. The stored procedure receives the same names.
                        IDbDataParameter param = cmd.CreateParameter();
                        param.ParameterName = "@idcatalogo";
                        param.Value = catalogo.idcatalogo;
                        cmd.Parameters.Add(param);

                        param = cmd.CreateParameter();
                        param.ParameterName = "@descripcion";
                        param.Value = catalogo.descripcion;
                        cmd.Parameters.Add(param);

                        param = cmd.CreateParameter();
                        param.ParameterName = "@sufijoAA";
                        param.Value = catalogo.sufijoAA;
                        cmd.Parameters.Add(param);

                        if (tipoConexion == Tipos.SQLSERVER)
                        {
                            // The ReturnValue parameter captures the procedure's RETURN code. It
                            // is added only for SQL Server, because the Access statement produces
                            // none.
                            param = cmd.CreateParameter();
                            param.ParameterName = "@Return";
                            param.DbType = DbType.Int32;
                            param.Direction = ParameterDirection.ReturnValue;
                            cmd.Parameters.Add(param);

                            cmd.ExecuteNonQuery();

                            // Example: a return code of 1 is logged and gives -1, while a code of
                            // 0 is returned as 0.
                            if (Convert.ToInt32(param.Value) > 0)
                            {
                                Logger.Error("Error");
                                return -1;
                            }

                            return Convert.ToInt32(param.Value);
                        }
                        else
                        {
                            cmd.ExecuteNonQuery();
                            return 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                base.setError(ex,"");
            }
            return -1;
        }
        /// <summary>
        /// Updates descripcion and sufijoAA on the row matching idcatalogo. It returns the
        /// affected-row count from ExecuteNonQuery, which is 0 when no row matches, or -1 after an
        /// exception.
        /// </summary>
        public int update(catalogo catalogo)
        {
            try
            {    

                using (IDbConnection sqlConnection1 = createConnection())
                {
                    
                    using (IDbCommand cmd = sqlConnection1.CreateCommand())
                    {
                        if (tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_catalogoUpdate";
                            cmd.CommandType = CommandType.StoredProcedure;
                        }
                        else if (tipoConexion == Tipos.ACCESS)
                        {
                            cmd.CommandText = "UPDATE [catalogo] SET [descripcion]=@descripcion,[sufijoAA]=@sufijoAA WHERE [idcatalogo]=@idcatalogo";
                        }

                        // This order differs from insert. It follows the Access UPDATE text
                        // (descripcion, sufijoAA, then idcatalogo in the WHERE clause) so that
                        // positional binding lines up.
                        IDbDataParameter param = cmd.CreateParameter();
                        param.ParameterName = "@descripcion";
                        param.Value = catalogo.descripcion;
                        cmd.Parameters.Add(param);

                        param = cmd.CreateParameter();
                        param.ParameterName = "@sufijoAA";
                        param.Value = catalogo.sufijoAA;
                        cmd.Parameters.Add(param);

                        param = cmd.CreateParameter();
                        param.ParameterName = "@idcatalogo";
                        param.Value = catalogo.idcatalogo;
                        cmd.Parameters.Add(param);

                        return cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                base.setError(ex,"");
            }
            return -1;
        }
        /// <summary>
        /// Every branch, including a null form, returns selectAll(). getID and getID2 only choose
        /// between identical calls.
        /// </summary>
        public List<catalogo> selectBy(ICRUD form)
        {
            if (form == null)
            {
                return selectAll();
            }
            if (form.getID() == -1)
            {
                if (form.getID2() == -1)
                {
                    return selectAll();
                }
                else
                {
                    return selectAll();
                }
            }
            else
            {
                return selectAll();
            }
        }
        public static List<catalogo> selectBy(int id1, int id2)
        {
            return null;
        }
        #endregion CRUD

        #region Métodos catalogo
        /// <summary>
        /// Builds a catalog entity from the three values and inserts it. It returns the entity
        /// unless insert gives -1, in which case it returns null. Because insert maps a positive
        /// stored-procedure code to -1, that case also yields null.
        /// </summary>
        public catalogo create(string idcatalogo, string descripcion, string sufijoaa)
        {
            try
            {
                catalogo catalogo = new Entities.catalogo();
                catalogo.idcatalogo = idcatalogo;
                catalogo.descripcion = descripcion;
                catalogo.sufijoAA = sufijoaa;

                if (insert(catalogo) != -1)
                {
                    return catalogo;
                }
                return null;
            }
            catch (Exception ex)
            {
                setError(ex,"");
                return null;
            }
        }
        /// <summary>
        /// Lists the articles whose ncm code has no match in the NCM table, limited by idCatalogo.
        /// It returns null after an exception.
        /// </summary>
        public List<FilaReporteArticulosNCMNoVigente> ReporteArticulosNCMNoVigente(string idCatalogo)
        {
            try
            {
                using (IDbConnection conn = createConnection())
                {
                    using (IDbCommand command = conn.CreateCommand())
                    {
                        if (tipoConexion == Tipos.SQLSERVER)
                        {
                            string bdatosCatalogos, bdatosNcm;
                            getNombresDb(out bdatosCatalogos,out bdatosNcm);

                            // The catalog filter accepts three forms. Empty matches every catalog,
                            // and a plain id matches that catalog. A value starting with '#' is a
                            // conjunto id: for '#12', SUBSTRING from position 2 gives '12', and
                            // every catalog listed in catalogoConjunto under that id is included.
                            // An article is reported when no ncm row's [001]+'.'+[002]+[003]
                            // equals its ncm; for example, parts '8471', '30' and '12' build
                            // '8471.3012'. COLLATE DATABASE_DEFAULT prevents collation-conflict
                            // errors when comparing columns across the two databases.
                            string commandSql = @"SELECT IdCatalogo,IDARTICULO,[ncm]
	                    FROM {0}.dbo.catarticulos AS c
	                    WHERE (@IdCatalogo IS NULL OR @IdCatalogo='' OR (c.[IdCatalogo] = @IdCatalogo) OR (@IdCatalogo LIKE '#%' AND EXISTS(SELECT * FROM {0}.dbo.catalogoConjunto AS cc WHERE 
			            cc.Catalogo COLLATE DATABASE_DEFAULT=c.IdCatalogo AND cc.ConjuntoId COLLATE DATABASE_DEFAULT=SUBSTRING(@IdCatalogo,2,2147483647))) ) AND 
			            NOT EXISTS (SELECT * FROM {1}.dbo.ncm WHERE ncm.[001]+'.'+ncm.[002]+ncm.[003] COLLATE DATABASE_DEFAULT=c.[ncm])";

                            // The two database names are formatted into the text, while the
                            // catalog id stays a parameter.
                            command.CommandText = string.Format(commandSql,bdatosCatalogos,bdatosNcm);
                        }
                        else if(tipoConexion == Tipos.ACCESS)
                        {
                            // Access uses the statement text returned by ObtenerSqlAccess for the
                            // key ReporteNCMNoVigente.
                            command.CommandText = ObtenerSqlAccess("ReporteNCMNoVigente");
                        }
                        // A null id is turned into an empty string so the query's empty-string
                        // test matches every catalog. The IS NULL branch is therefore never
                        // reached from this method.
                        command.AgregarParametro("@IdCatalogo", idCatalogo??"");
                        using (IDataReader dr = command.ExecuteReader())
                        {
                            List<FilaReporteArticulosNCMNoVigente> filas = new List<FilaReporteArticulosNCMNoVigente>();
                            while (dr.Read())
                            {
                                FilaReporteArticulosNCMNoVigente fila = new FilaReporteArticulosNCMNoVigente();
                                fila.IdCatalogo = Convert.ToString(dr["IdCatalogo"]);
                                fila.IdArticulo = Convert.ToString(dr["IDARTICULO"]);
                                fila.Ncm = Convert.ToString(dr["ncm"]);
                                filas.Add(fila);
                            }
                            return filas;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex,"");
                return null;
            }
        }
        /// <summary>
        /// Returns the catalogs linked to a conjunto through catalogoConjunto. The same SQL text
        /// runs for both connection types. After an exception it returns the rows read so far,
        /// which may be none.
        /// </summary>
        public List<catalogo> selectByConjunto(string idConjunto)
        {
            List<catalogo> catalogos = new List<Entities.catalogo>();
            try
            {    
                using (IDbConnection conn = this.createConnection())
                {    
                    using (IDbCommand command = conn.CreateCommand())
                    {
                        command.CommandText = "SELECT c.[idcatalogo],c.[descripcion],c.[sufijoAA] FROM catalogo AS c INNER JOIN catalogoConjunto AS c2 ON c.idcatalogo=c2.Catalogo WHERE c2.ConjuntoId=@ConjuntoId";
                        IDbDataParameter param = command.CreateParameter();
                        param.ParameterName = "@ConjuntoId";
                        param.Value = idConjunto;
                        command.Parameters.Add(param);
                        IDataReader dr = command.ExecuteReader();
                        while (dr.Read())
                        {
                            catalogo catalogo = loadcatalogo(dr);
                            catalogos.Add(catalogo);
                        }
                        return catalogos;
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex,"");
                return catalogos;
            }
        }
        public List<catalogo> selectBy(string idcatalogo, string descripcion, string sufijoaa)
        {
            List<catalogo> catalogos = new List<Entities.catalogo>();
            try
            {    
                using (IDbConnection conn = this.createConnection())
                {    
                    using (IDbCommand command = conn.CreateCommand())
                    {
                        if (tipoConexion == Tipos.SQLSERVER)
                        {
                            command.CommandText = "sp_catalogoLoadDynamically";
                            command.CommandType = CommandType.StoredProcedure;
                        }
                        else if (tipoConexion == Tipos.ACCESS)
                        {
                            command.CommandText = "SELECT [idcatalogo],[descripcion],[sufijoAA] FROM [catalogo] WHERE (@idcatalogo IS NULL OR [idcatalogo] = @idcatalogo) AND (@descripcion IS NULL OR [descripcion] = @descripcion) AND (@sufijoAA IS NULL OR [sufijoAA] = @sufijoAA)";
                        }
                        IDbDataParameter param = command.CreateParameter();
                        param.ParameterName = "@idcatalogo";
                        if (string.IsNullOrEmpty(idcatalogo))
                        {
                            param.Value = DBNull.Value;
                        }
                        else
                        {
                            param.Value = idcatalogo;
                        }
                        command.Parameters.Add(param);

                        param = command.CreateParameter();
                        param.ParameterName = "@descripcion";
                        if (string.IsNullOrEmpty(descripcion))
                        {
                            param.Value = DBNull.Value;
                        }
                        else
                        {
                            param.Value = descripcion;
                        }
                        command.Parameters.Add(param);

                        param = command.CreateParameter();
                        param.ParameterName = "@sufijoAA";
                        if (string.IsNullOrEmpty(sufijoaa))
                        {
                            param.Value = DBNull.Value;
                        }
                        else
                        {
                            param.Value = sufijoaa;
                        }
                        command.Parameters.Add(param);
                        IDataReader dr = command.ExecuteReader();
                        while (dr.Read())
                        {
                            catalogo catalogo = loadcatalogo(dr);
                            catalogos.Add(catalogo);
                        }
                        return catalogos;
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex,"");
                return catalogos;
            }
        }
        /// <summary>
        /// Reads every catalog row, through sp_catalogoLoadAll on SQL Server. loadcatalogo reads
        /// columns by name, so the result must contain idcatalogo, descripcion and sufijoAA. On
        /// error it returns the rows read before the failure.
        /// </summary>
        public List<catalogo> selectAll()
        {
            List<catalogo> catalogos = new List<Entities.catalogo>();
            try
            {    
                using (IDbConnection conn = this.createConnection())
                {    
                    using (IDbCommand command = conn.CreateCommand())
                    {
                        if (tipoConexion == Tipos.SQLSERVER)
                        {
                            command.CommandType = CommandType.StoredProcedure;
                            command.CommandText = "sp_catalogoLoadAll";
                        }
                        else if (tipoConexion == Tipos.ACCESS)
                        {
                            command.CommandText = "SELECT * FROM [catalogo]";
                        }
                        IDataReader dr = command.ExecuteReader();
                        while (dr.Read())
                        {
                            catalogo catalogo = loadcatalogo(dr);
                            catalogos.Add(catalogo);
                        }
                        return catalogos;
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex,"");
                return catalogos;
            }
        }
        /// <summary>
        /// Deletes by idcatalogo alone, and the other fields of the argument are ignored. It
        /// returns the affected-row count, or -1 after an exception.
        /// </summary>
        public int delete(catalogo catalogo)
        {
            try
            {    
                using (IDbConnection conn = createConnection())
                {
                    using (IDbCommand command = conn.CreateCommand())
                    {
                        if (tipoConexion == Tipos.SQLSERVER)
                        {
                            command.CommandText = "sp_catalogoDelete";
                            command.CommandType = CommandType.StoredProcedure;
                        }
                        else if (tipoConexion == Tipos.ACCESS)
                        {
                            command.CommandText = "DELETE FROM [catalogo] WHERE [idcatalogo]=@idcatalogo";
                        }
                        command.AgregarParametro("@idcatalogo",  catalogo.idcatalogo);
                        return command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex,"");
            }
            return -1;
        }
        #endregion Métodos catalogo
        #region Creadores de objetos
        /// <summary>
        /// Maps the reader's current row to a new entity, so the caller must already have advanced
        /// the reader with Read(). Non-null values are converted with ToString. DBNull columns are
        /// skipped, which leaves those properties as the catalogo constructor set them.
        /// </summary>
        public catalogo loadcatalogo(IDataReader dr)
        {
            catalogo catalogo = new catalogo();
            if (!Convert.IsDBNull(dr["idcatalogo"]))
            {
                catalogo.idcatalogo =  dr["idcatalogo"].ToString();
            }
            if (!Convert.IsDBNull(dr["descripcion"]))
            {
                catalogo.descripcion =  dr["descripcion"].ToString();
            }
            if (!Convert.IsDBNull(dr["sufijoAA"]))
            {
                catalogo.sufijoAA =  dr["sufijoAA"].ToString();
            }
            return catalogo;
        }
        #endregion Creadores de objetos

    }
}
