/*
 * Reads and writes rows of the Desripcion_Anexo table, whose four columns IdDescripcion,
 * IdCatalogo, IdArticulo and Descripcion_Anexo map one to one onto the entity. Most methods follow
 * one path: they take a connection from createConnection, choose a stored procedure when
 * tipoConexion is SQLSERVER or Access SQL when it is ACCESS, add parameters through
 * AgregarParametro, execute, and turn each row into an entity with loadDesripcion_Anexo. Lookups
 * run the LoadDynamically or LoadSearch procedure with the same four parameters, usually sending
 * DBNull for the ones that are not filters. These methods hand exceptions to setError and return
 * -1, null, false or a list instead. Actualizacion and existeRegistroRepetido differ: they open
 * their own SqlConnection from a fixed string, keep it in instance fields and throw to the caller.
 */
using System;
using System.Collections.Generic;
using Alpha.Util.Crud;
using System.Data;
using System.Data.SqlClient;
using Alpha.CargaMasiva.Net.DAL;
using Alpha.CargaMasiva.Net.DAL.Entities;
using Alpha.Util.Log;
using Alpha.DamNet;
namespace Alpha.CargaMasiva.Net.DAL.DA
{
	/// <summary>
	/// Most methods here open and dispose a connection inside each call and keep nothing between
	/// calls; only Actualizacion and existeRegistroRepetido keep state, in the protected fields
	/// below.
	/// </summary>
	public class Desripcion_AnexoDA: DaoVersatil
	{
        /// <summary>
        /// Actualizacion and existeRegistroRepetido assign ObjConnection, Objcommand, ObjParam and
        /// ObjReader on each call, replacing whatever an earlier call left; the other methods work
        /// with local variables.
        /// </summary>
        protected SqlConnection ObjConnection;
        protected SqlDataAdapter ObjAdapter;
        protected SqlParameter ObjParam;
        protected SqlCommand Objcommand;
        protected SqlDataReader ObjReader;

        /// <summary>
        /// Connection string used only by Actualizacion and existeRegistroRepetido, so those two
        /// always reach this SQL Server database whatever tipoConexion says.
        /// </summary>
        private string _ConexionData = "Password=<password>;Persist Security Info=True;User ID=app_user;Data Source=dbserver.example\\SQLEXPRESS;Initial Catalog=bulkload_db;";

		public int insert(Desripcion_Anexo desripcion_anexo)
        {
            try
            {
                using (var con = this.createConnection())
                {
                    using (var cmd = con.CreateCommand())
                    {

                        // The Access branch throws inside the try, so the exception reaches the
                        // catch below and the caller sees -1 rather than the exception.
                        if (this.tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_Desripcion_AnexoInsert";
                            cmd.CommandType = CommandType.StoredProcedure;
                        }
                        else if(tipoConexion ==Tipos.ACCESS)
                            throw new InvalidOperationException("No se puede realizar esta consulta con base de datos access");

                        cmd.AgregarParametro("@IdCatalogo", desripcion_anexo.IdCatalogo);

                        cmd.AgregarParametro("@IdArticulo", desripcion_anexo.IdArticulo);

                        cmd.AgregarParametro("@Descripcion_Anexo", desripcion_anexo.Descripcion_Anexo);

                        // @IdDescripcion and @Return are outputs whose Value is only filled once
                        // ExecuteNonQuery has run, which is why both are read after it.
                        var output_iddescripcion = cmd.AgregarParametroOutput("@IdDescripcion", DbType.Int32);

                        var output_returnvalue = cmd.AgregarParametroOutput("@Return", DbType.Int32);
                        cmd.ExecuteNonQuery();

                        // Any @Return above zero counts as failure: with 1 the method logs and
                        // returns -1 without touching the entity, while 0 or a negative value goes
                        // on. A DBNull @Return makes Convert.ToInt32 throw InvalidCastException,
                        // which the catch turns into -1.
                        if (Convert.ToInt32(output_returnvalue.Value) > 0)
                        {
                            Logger.Error("Error");
                            return -1;
                        }


                        // The key is stored on the caller's object before it is returned. For
                        // example, an output of 42 leaves IdDescripcion = 42 and returns 42.
                        desripcion_anexo.IdDescripcion = Convert.ToInt32(output_iddescripcion.Value);
                        return desripcion_anexo.IdDescripcion;
                    }
                }
            }
            catch (Exception ex)
            {
                this.setError(ex);
            }

            return -1;
        }

		/// <summary>
		/// Updates the row whose IdDescripcion matches the entity, through the Update procedure or
		/// an Access UPDATE, writing all three other columns from the entity.
		/// </summary>
		public int update(Desripcion_Anexo desripcion_anexo)
        {

            try
            {
                using (var con = this.createConnection())
                {
                    using (var cmd = con.CreateCommand())
                    {

                        if (this.tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.CommandText = "sp_Desripcion_AnexoUpdate";
                        }
                        else if (this.tipoConexion == Tipos.ACCESS)
                            cmd.CommandText = "UPDATE [Desripcion_Anexo] SET [IdCatalogo] = @IdCatalogo,[IdArticulo] = @IdArticulo,[Descripcion_Anexo] = @Descripcion_Anexo WHERE [IdDescripcion] = @IdDescripcion";


                        // @IdDescripcion is added last: the stored procedure binds by name, but
                        // Access binds by position and its placeholder comes last in the UPDATE.
                        // Take the ordering into account before moving any of these lines.
                        cmd.AgregarParametro("@IdCatalogo", desripcion_anexo.IdCatalogo);

                        cmd.AgregarParametro("@IdArticulo", desripcion_anexo.IdArticulo);

                        cmd.AgregarParametro("@Descripcion_Anexo", desripcion_anexo.Descripcion_Anexo);

                        cmd.AgregarParametro("@IdDescripcion", desripcion_anexo.IdDescripcion);


                        // The result is ExecuteNonQuery's affected row count: 1 for one updated
                        // row and 0 when no row has that key. ADO.NET also returns -1 when the
                        // procedure reports no row count, which is the same value the catch
                        // returns.
                        return cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                this.setError(ex);
            }

            return -1;
        }

		
		public List<Desripcion_Anexo> selectBy(ICRUD form)
        {

            if (form == null)
            {
                return this.selectAll();
            }

            if (form.getID() == -1)
            {
                form.getID2();
                return this.selectAll();
            }

            return this.selectAll();
        }
		//buscar por idcatalogo

		public Desripcion_Anexo selectFirstByIdCatalogo(string idcatalogo)
        {
            // Runs the dynamic-load procedure with only @IdCatalogo set and maps the first row
            // read. obj stays null when no row comes back and is also what the catch returns, so
            // null means either no match or an error passed to setError.
            Desripcion_Anexo obj = null;
            try
            {
                using (var conn = this.createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {

                        // The command type is set to StoredProcedure only on the SQL Server
                        // branch; on Access the text from ObtenerSqlAccess runs with the default
                        // Text command type.
                        if (this.tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_Desripcion_AnexoLoadDynamically";
                            cmd.CommandType = CommandType.StoredProcedure;
                        }

                        else if (this.tipoConexion == Tipos.ACCESS)
                            cmd.CommandText = this.ObtenerSqlAccess("Desripcion_AnexoLoadDynamically");


                        // The four parameters are added in the same order in every lookup, with
                        // the non-filter ones as DBNull. That order matters for Access, which
                        // binds by position as noted in update.
                        cmd.AgregarParametro("@IdDescripcion", DBNull.Value);
                        cmd.AgregarParametro("@IdCatalogo", idcatalogo);
                        cmd.AgregarParametro("@IdArticulo", DBNull.Value);

                        cmd.AgregarParametro("@Descripcion_Anexo", DBNull.Value);


                        var reader = cmd.ExecuteReader();

                        // Read is called only once, so any further rows are ignored; which row
                        // counts as first depends on the order the query returns them in.
                        if (reader.Read())
                        {
                            obj = this.loadDesripcion_Anexo(reader);
                        }
                        return obj;
                    }
                }
            }
            catch (Exception ex)
            {
                this.setError(ex);
                return obj;
            }
        }

		//buscar por idcatalogo

		
		public List<Desripcion_Anexo> selectByIdCatalogo(string idcatalogo)
        {

            // Same query as selectFirstByIdCatalogo, but it collects every row. The list is
            // created before the try so the catch can return it. After a failure it holds the rows
            // mapped up to that point, and it is empty if the connection or the execute failed.
            List<Desripcion_Anexo> list = new List<Desripcion_Anexo>();

            try
            {
                using (var conn = this.createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {

                        if (this.tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_Desripcion_AnexoLoadDynamically";
                            cmd.CommandType = CommandType.StoredProcedure;
                        }

                        else if (this.tipoConexion == Tipos.ACCESS)
                            cmd.CommandText = this.ObtenerSqlAccess("Desripcion_AnexoLoadDynamically");


                        cmd.AgregarParametro("@IdDescripcion", DBNull.Value);
                        cmd.AgregarParametro("@IdCatalogo", idcatalogo);
                        cmd.AgregarParametro("@IdArticulo", DBNull.Value);

                        cmd.AgregarParametro("@Descripcion_Anexo", DBNull.Value);


                        var reader = cmd.ExecuteReader();

                        while (reader.Read())
                        {
                            var obj = this.loadDesripcion_Anexo(reader);

                            list.Add(obj);
                        }

                        return list;
                    }
                }
            }
            catch (Exception ex)
            {
                this.setError(ex);
                return list;
            }
        }

		//exist by
		public bool existByIdCatalogo(string idcatalogo)
        {

            // True when the dynamic-load query returns at least one row for the catalog id. False
            // covers both no rows and an error that went to setError.
            try
            {
                using (var conn = this.createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {

                        if (this.tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.CommandText = "sp_Desripcion_AnexoLoadDynamically";
                        }
                        else if (this.tipoConexion == Tipos.ACCESS)
                            cmd.CommandText = this.ObtenerSqlAccess("Desripcion_AnexoLoadDynamically");


                        cmd.AgregarParametro("@IdDescripcion", DBNull.Value);
                        cmd.AgregarParametro("@IdCatalogo", idcatalogo);
                        cmd.AgregarParametro("@IdArticulo", DBNull.Value);

                        cmd.AgregarParametro("@Descripcion_Anexo", DBNull.Value);


                        // Read is called once only to test for a row; the row itself is never
                        // mapped.
                        if (cmd.ExecuteReader().Read())
                            return true;

                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                this.setError(ex);
                return false;
            }
        }

		//buscar por idarticulo

		public Desripcion_Anexo selectFirstByIdArticulo(string idarticulo)
        {
            // Mirror of selectFirstByIdCatalogo with the filter moved to @IdArticulo and
            // @IdCatalogo sent as DBNull; it returns null on no match or error.
            Desripcion_Anexo obj = null;
            try
            {
                using (var conn = this.createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {

                        if (this.tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_Desripcion_AnexoLoadDynamically";
                            cmd.CommandType = CommandType.StoredProcedure;
                        }

                        else if (this.tipoConexion == Tipos.ACCESS)
                            cmd.CommandText = this.ObtenerSqlAccess("Desripcion_AnexoLoadDynamically");


                        cmd.AgregarParametro("@IdDescripcion", DBNull.Value);
                        cmd.AgregarParametro("@IdCatalogo", DBNull.Value);
                        cmd.AgregarParametro("@IdArticulo", idarticulo);

                        cmd.AgregarParametro("@Descripcion_Anexo", DBNull.Value);


                        var reader = cmd.ExecuteReader();

                        if (reader.Read())
                        {
                            obj = this.loadDesripcion_Anexo(reader);
                        }
                        return obj;
                    }
                }
            }
            catch (Exception ex)
            {
                this.setError(ex);
                return obj;
            }
        }

		//buscar por idarticulo

		
		public List<Desripcion_Anexo> selectByIdArticulo(string idarticulo)
        {

            // Returns all rows for the article id, or the rows read so far once an error has gone
            // to setError.
            List<Desripcion_Anexo> list = new List<Desripcion_Anexo>();

            try
            {
                using (var conn = this.createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {

                        if (this.tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_Desripcion_AnexoLoadDynamically";
                            cmd.CommandType = CommandType.StoredProcedure;
                        }

                        else if (this.tipoConexion == Tipos.ACCESS)
                            cmd.CommandText = this.ObtenerSqlAccess("Desripcion_AnexoLoadDynamically");


                        cmd.AgregarParametro("@IdDescripcion", DBNull.Value);
                        cmd.AgregarParametro("@IdCatalogo", DBNull.Value);
                        cmd.AgregarParametro("@IdArticulo", idarticulo);

                        cmd.AgregarParametro("@Descripcion_Anexo", DBNull.Value);


                        var reader = cmd.ExecuteReader();

                        while (reader.Read())
                        {
                            var obj = this.loadDesripcion_Anexo(reader);

                            list.Add(obj);
                        }

                        return list;
                    }
                }
            }
            catch (Exception ex)
            {
                this.setError(ex);
                return list;
            }
        }

		//exist by
		public bool existByIdArticulo(string idarticulo)
        {

            // Existence check on the article id alone, where false again covers both no rows and
            // an error.
            try
            {
                using (var conn = this.createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {

                        if (this.tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_Desripcion_AnexoLoadDynamically";
                            cmd.CommandType = CommandType.StoredProcedure;
                        }
                        else if (this.tipoConexion == Tipos.ACCESS)
                            cmd.CommandText = this.ObtenerSqlAccess("Desripcion_AnexoLoadDynamically");


                        cmd.AgregarParametro("@IdDescripcion", DBNull.Value);
                        cmd.AgregarParametro("@IdCatalogo", DBNull.Value);
                        cmd.AgregarParametro("@IdArticulo", idarticulo);

                        cmd.AgregarParametro("@Descripcion_Anexo", DBNull.Value);


                        if (cmd.ExecuteReader().Read())
                            return true;

                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
                return false;
            }
        }

        public Desripcion_Anexo selectFirstBy(string idcatalogo, string idarticulo)
        {

            Desripcion_Anexo obj = null;

            try
            {
                using (var conn = this.createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {

                        if (this.tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_Desripcion_AnexoLoadDynamically";
                            cmd.CommandType = CommandType.StoredProcedure;
                        }


                        else if (this.tipoConexion == Tipos.ACCESS)
                            cmd.CommandText = this.ObtenerSqlAccess("Desripcion_AnexoLoadDynamically");


                        cmd.AgregarParametro("@IdDescripcion", DBNull.Value);
                        if (idcatalogo == null)
                            cmd.AgregarParametro("@IdCatalogo", DBNull.Value);
                        else
                            cmd.AgregarParametro("@IdCatalogo", idcatalogo);

                        if (idarticulo == null)
                            cmd.AgregarParametro("@IdArticulo", DBNull.Value);
                        else
                            cmd.AgregarParametro("@IdArticulo", idarticulo);

                        cmd.AgregarParametro("@Descripcion_Anexo", DBNull.Value);


                        var reader = cmd.ExecuteReader();

                        if (reader.Read())
                        {
                            obj = this.loadDesripcion_Anexo(reader);
                        }
                        return obj;
                    }
                }
            }
            catch (Exception ex)
            {
                this.setError(ex);
                return obj;
            }
        }
		
		/// <summary>
		/// List form of selectFirstBy, with the same null-to-DBNull handling for each filter; after
		/// an error it returns the rows collected so far.
		/// </summary>
		public List<Desripcion_Anexo> selectBy(string idcatalogo, string idarticulo)
        {

            List<Desripcion_Anexo> list = new List<Desripcion_Anexo>();

            try
            {
                using (var conn = this.createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {

                        if (this.tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_Desripcion_AnexoLoadDynamically";
                            cmd.CommandType = CommandType.StoredProcedure;
                        }


                        else if (this.tipoConexion == Tipos.ACCESS)
                            cmd.CommandText = this.ObtenerSqlAccess("Desripcion_AnexoLoadDynamically");


                        cmd.AgregarParametro("@IdDescripcion", DBNull.Value);
                        if (idcatalogo == null)
                            cmd.AgregarParametro("@IdCatalogo", DBNull.Value);
                        else
                            cmd.AgregarParametro("@IdCatalogo", idcatalogo);

                        if (idarticulo == null)
                            cmd.AgregarParametro("@IdArticulo", DBNull.Value);
                        else
                            cmd.AgregarParametro("@IdArticulo", idarticulo);

                        cmd.AgregarParametro("@Descripcion_Anexo", DBNull.Value);


                        var reader = cmd.ExecuteReader();

                        while (reader.Read())
                        {
                            var obj = this.loadDesripcion_Anexo(reader);

                            list.Add(obj);
                        }

                        return list;
                    }
                }
            }
            catch (Exception ex)
            {
                this.setError(ex);
                return list;
            }
        }


		/// <summary>
		/// True if the two-filter query yields any row, with each null filter sent as DBNull as in
		/// selectFirstBy.
		/// </summary>
		public bool existBy(string idcatalogo, string idarticulo)
        {

            try
            {
                using (var conn = this.createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {

                        if (this.tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_Desripcion_AnexoLoadDynamically";
                            cmd.CommandType = CommandType.StoredProcedure;
                        }


                        else if (this.tipoConexion == Tipos.ACCESS)
                            cmd.CommandText = this.ObtenerSqlAccess("Desripcion_AnexoLoadDynamically");


                        cmd.AgregarParametro("@IdDescripcion", DBNull.Value);
                        if (idcatalogo == null)
                            cmd.AgregarParametro("@IdCatalogo", DBNull.Value);
                        else
                            cmd.AgregarParametro("@IdCatalogo", idcatalogo);

                        if (idarticulo == null)
                            cmd.AgregarParametro("@IdArticulo", DBNull.Value);
                        else
                            cmd.AgregarParametro("@IdArticulo", idarticulo);

                        cmd.AgregarParametro("@Descripcion_Anexo", DBNull.Value);


                        if (cmd.ExecuteReader().Read())
                            return true;

                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                this.setError(ex);
                return false;
            }
        }

		//search by

		public Desripcion_Anexo searchFirstByIdCatalogo(string idcatalogo)
        {

            // Same shape as selectFirstByIdCatalogo, but it runs the LoadSearch procedure instead
            // of LoadDynamically, or on Access the text ObtenerSqlAccess gives for that name. Only
            // the first row is mapped.
            Desripcion_Anexo obj = null;

            try
            {
                using (var conn = this.createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {

                        if (this.tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_Desripcion_AnexoLoadSearch";
                            cmd.CommandType = CommandType.StoredProcedure;
                        }

                        else if (this.tipoConexion == Tipos.ACCESS)
                            cmd.CommandText = this.ObtenerSqlAccess("Desripcion_AnexoLoadSearch");


                        cmd.AgregarParametro("@IdDescripcion", DBNull.Value);
                        cmd.AgregarParametro("@IdCatalogo", idcatalogo);
                        cmd.AgregarParametro("@IdArticulo", DBNull.Value);

                        cmd.AgregarParametro("@Descripcion_Anexo", DBNull.Value);


                        var reader = cmd.ExecuteReader();

                        if (reader.Read())
                        {
                            obj = this.loadDesripcion_Anexo(reader);
                        }
                        return obj;
                    }
                }
            }
            catch (Exception ex)
            {
                this.setError(ex);
                return obj;
            }
        }

		/// <summary>
		/// Returns every row the search procedure yields for the catalog id, or the rows gathered
		/// before an error.
		/// </summary>
		public List<Desripcion_Anexo> searchByIdCatalogo(string idcatalogo)
        {

            List<Desripcion_Anexo> list = new List<Desripcion_Anexo>();

            try
            {
                using (var conn = this.createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {

                        if (this.tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_Desripcion_AnexoLoadSearch";
                            cmd.CommandType = CommandType.StoredProcedure;
                        }

                        else if (this.tipoConexion == Tipos.ACCESS)
                            cmd.CommandText = this.ObtenerSqlAccess("Desripcion_AnexoLoadSearch");


                        cmd.AgregarParametro("@IdDescripcion", DBNull.Value);
                        cmd.AgregarParametro("@IdCatalogo", idcatalogo);
                        cmd.AgregarParametro("@IdArticulo", DBNull.Value);

                        cmd.AgregarParametro("@Descripcion_Anexo", DBNull.Value);


                        var reader = cmd.ExecuteReader();

                        while (reader.Read())
                        {
                            var obj = this.loadDesripcion_Anexo(reader);

                            list.Add(obj);
                        }

                        return list;
                    }
                }
            }
            catch (Exception ex)
            {
                this.setError(ex);
                return list;
            }
        }

        /// <summary>
        /// First search result for the article id, or null when there is no row or an error
        /// occurred.
        /// </summary>
        public Desripcion_Anexo searchFirstByIdArticulo(string idarticulo)
        {

            Desripcion_Anexo obj = null;

            try
            {
                using (var conn = this.createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {

                        if (this.tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_Desripcion_AnexoLoadSearch";
                            cmd.CommandType = CommandType.StoredProcedure;
                        }

                        else if (this.tipoConexion == Tipos.ACCESS)
                            cmd.CommandText = this.ObtenerSqlAccess("Desripcion_AnexoLoadSearch");


                        cmd.AgregarParametro("@IdDescripcion", DBNull.Value);
                        cmd.AgregarParametro("@IdCatalogo", DBNull.Value);
                        cmd.AgregarParametro("@IdArticulo", idarticulo);

                        cmd.AgregarParametro("@Descripcion_Anexo", DBNull.Value);


                        var reader = cmd.ExecuteReader();

                        if (reader.Read())
                        {
                            obj = this.loadDesripcion_Anexo(reader);
                        }
                        return obj;
                    }
                }
            }
            catch (Exception ex)
            {
                this.setError(ex);
                return obj;
            }
        }

		//search by


		public List<Desripcion_Anexo> searchByIdArticulo(string idarticulo)
        {

            // Returns every search result for the article id, with the partial list returned after
            // an error.
            List<Desripcion_Anexo> list = new List<Desripcion_Anexo>();

            try
            {
                using (var conn = this.createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {

                        if (this.tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_Desripcion_AnexoLoadSearch";
                            cmd.CommandType = CommandType.StoredProcedure;
                        }

                        else if (this.tipoConexion == Tipos.ACCESS)
                            cmd.CommandText = this.ObtenerSqlAccess("Desripcion_AnexoLoadSearch");


                        cmd.AgregarParametro("@IdDescripcion", DBNull.Value);
                        cmd.AgregarParametro("@IdCatalogo", DBNull.Value);
                        cmd.AgregarParametro("@IdArticulo", idarticulo);

                        cmd.AgregarParametro("@Descripcion_Anexo", DBNull.Value);


                        var reader = cmd.ExecuteReader();

                        while (reader.Read())
                        {
                            var obj = this.loadDesripcion_Anexo(reader);

                            list.Add(obj);
                        }

                        return list;
                    }
                }
            }
            catch (Exception ex)
            {
                this.setError(ex);
                return list;
            }
        }

        //search by


        public Desripcion_Anexo searchFirstBy(string idcatalogo, string idarticulo)
        {

            // Search with both filters that sends DBNull for a null one and maps only the first
            // row returned.
            Desripcion_Anexo obj = null;

            try
            {
                using (var conn = this.createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {

                        if (this.tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_Desripcion_AnexoLoadSearch";
                            cmd.CommandType = CommandType.StoredProcedure;
                        }


                        else if (this.tipoConexion == Tipos.ACCESS)
                            cmd.CommandText = this.ObtenerSqlAccess("Desripcion_AnexoLoadSearch");


                        cmd.AgregarParametro("@IdDescripcion", DBNull.Value);
                        if (idcatalogo == null)
                            cmd.AgregarParametro("@IdCatalogo", DBNull.Value);
                        else
                            cmd.AgregarParametro("@IdCatalogo", idcatalogo);

                        if (idarticulo == null)
                            cmd.AgregarParametro("@IdArticulo", DBNull.Value);
                        else
                            cmd.AgregarParametro("@IdArticulo", idarticulo);

                        cmd.AgregarParametro("@Descripcion_Anexo", DBNull.Value);


                        var reader = cmd.ExecuteReader();

                        if (reader.Read())
                        {
                            obj = this.loadDesripcion_Anexo(reader);
                        }
                        return obj;
                    }
                }
            }
            catch (Exception ex)
            {
                this.setError(ex);
                return obj;
            }
        }

        /// <summary>
        /// List version of searchFirstBy, with the same DBNull handling for each filter.
        /// </summary>
        public List<Desripcion_Anexo> searchBy(string idcatalogo, string idarticulo)
        {

            List<Desripcion_Anexo> list = new List<Desripcion_Anexo>();

            try
            {
                using (var conn = this.createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {

                        if (this.tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_Desripcion_AnexoLoadSearch";
                            cmd.CommandType = CommandType.StoredProcedure;
                        }


                        else if (this.tipoConexion == Tipos.ACCESS)
                            cmd.CommandText = this.ObtenerSqlAccess("Desripcion_AnexoLoadSearch");


                        cmd.AgregarParametro("@IdDescripcion", DBNull.Value);
                        if (idcatalogo == null)
                            cmd.AgregarParametro("@IdCatalogo", DBNull.Value);
                        else
                            cmd.AgregarParametro("@IdCatalogo", idcatalogo);

                        if (idarticulo == null)
                            cmd.AgregarParametro("@IdArticulo", DBNull.Value);
                        else
                            cmd.AgregarParametro("@IdArticulo", idarticulo);

                        cmd.AgregarParametro("@Descripcion_Anexo", DBNull.Value);


                        var reader = cmd.ExecuteReader();

                        while (reader.Read())
                        {
                            var obj = this.loadDesripcion_Anexo(reader);

                            list.Add(obj);
                        }

                        return list;
                    }
                }
            }
            catch (Exception ex)
            {
                this.setError(ex);
                return list;
            }
        }

		public Desripcion_Anexo create(int iddescripcion, string idcatalogo, string idarticulo, string descripcion_anexo)
		{

            try
            {
                using (var con = this.createConnection())
                {
                    using (var cmd = con.CreateCommand())
                    {

                        if (this.tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_Desripcion_AnexoInsert";
                            cmd.CommandType = CommandType.StoredProcedure;
                        }
                        else if (this.tipoConexion == Tipos.ACCESS)
                            throw new InvalidOperationException("No se puede realizar esta consulta en base de datos access");

                        // The output is added first here and last in insert. With
                        // CommandType.StoredProcedure, SqlClient matches parameters to procedure
                        // arguments by name, so both orders reach the same arguments.
                        var output_iddescripcion = cmd.AgregarParametroOutput("@IdDescripcion", DbType.Int32);
                        cmd.AgregarParametro("@IdCatalogo", idcatalogo);

                        cmd.AgregarParametro("@IdArticulo", idarticulo);

                        cmd.AgregarParametro("@Descripcion_Anexo", descripcion_anexo);
                       
                        var output_returnvalue = cmd.AgregarParametroOutput("@Return", DbType.Int32);
                        cmd.ExecuteNonQuery();

                        // Same rule as in insert: any @Return above zero is logged and ends the
                        // call, so 1 gives null while 0 goes on to selectById.
                        if (Convert.ToInt32(output_returnvalue.Value) > 0)
                        {
                            Logger.Error("Error");
                            return null;
                        }

                        // selectById returns null itself when it finds no row or fails, so a null
                        // here can also mean the reload failed after the insert went through.
                        return this.selectById(Convert.ToInt32(output_iddescripcion.Value));
                    }
                }
            }
            catch (Exception ex)
            {
                this.setError(ex);
                return null;
            }
		}

		/// <summary>
		/// Every argument is passed as it is, so a null string reaches the procedure as no value
		/// rather than DBNull.
		/// </summary>
		public List<Desripcion_Anexo> selectBy(int iddescripcion, string idcatalogo, string idarticulo, string descripcion_anexo)
		{
            // The int id is always sent as a value, so 0 reaches the procedure as 0 rather than
            // DBNull; only the string arguments can arrive without a value.
            List<Desripcion_Anexo> list = new List<Desripcion_Anexo>();


            try
            {
                using (var conn = this.createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {

                        if (this.tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_Desripcion_AnexoLoadDynamically";
                            cmd.CommandType = CommandType.StoredProcedure;
                        }
                        else if (this.tipoConexion == Tipos.ACCESS)
                            cmd.CommandText = this.ObtenerSqlAccess("Desripcion_AnexoLoadDynamically");


                        cmd.AgregarParametro("@IdDescripcion", iddescripcion);

                        cmd.AgregarParametro("@IdCatalogo", idcatalogo);

                        cmd.AgregarParametro("@IdArticulo", idarticulo);

                        cmd.AgregarParametro("@Descripcion_Anexo", descripcion_anexo);


                        var reader = cmd.ExecuteReader();

                        while (reader.Read())
                        {
                            var obj = this.loadDesripcion_Anexo(reader);

                            list.Add(obj);
                        }
                        return list;
                    }
                }
            }
            catch (Exception ex)
            {
                this.setError(ex);
                return list;
            }
		}

		/// <summary>
		/// On error the list comes back empty through setError.
		/// </summary>
		public List<Desripcion_Anexo> selectAll()
		{
            // Reads the whole table, through the LoadAll procedure on SQL Server or through a
            // SELECT of the four mapped columns on Access.
            List<Desripcion_Anexo> list = new List<Desripcion_Anexo>();

            try
            {
                using (var conn = this.createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {

                        if (this.tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_Desripcion_AnexoLoadAll";
                            cmd.CommandType = CommandType.StoredProcedure;
                        }
                        else if (this.tipoConexion == Tipos.ACCESS)
                            cmd.CommandText = "SELECT [IdDescripcion], [IdCatalogo], [IdArticulo], [Descripcion_Anexo] FROM [Desripcion_Anexo]";

                        // The Access SELECT names exactly the four columns loadDesripcion_Anexo
                        // reads by name; if one were dropped from it, mapping would throw on the
                        // first row.
                        var reader = cmd.ExecuteReader();

                        while (reader.Read())
                        {
                            var obj = this.loadDesripcion_Anexo(reader);

                            list.Add(obj);
                        }
                        return list;
                    }
                }
            }
            catch (Exception ex)
            {
                this.setError(ex);
                return list;
            }
        }



		/// <summary>
		/// This returns the affected row count, or -1 on error.
		/// </summary>
		public int deleteById(int iddescripcion)
		{
            // Deletes by key through the Delete procedure, or on Access through a DELETE with a
            // single placeholder. On Access a key with no row gives 0, so -1 comes from the catch.
            try
            {

                using (var con = this.createConnection())
                {
                    using (var cmd = con.CreateCommand())
                    {

                        if (this.tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_Desripcion_AnexoDelete";
                            cmd.CommandType = CommandType.StoredProcedure;
                        }
                        else if (this.tipoConexion == Tipos.ACCESS)
                            cmd.CommandText = "DELETE FROM [Desripcion_Anexo] WHERE [IdDescripcion] = @IdDescripcion";

                        cmd.AgregarParametro("@IdDescripcion", iddescripcion);

                        return cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                this.setError(ex);
                return -1;
            }
        }

		//elimina por objeto

		public int delete(Desripcion_Anexo desripcion_anexo)
		{

            // Only the key is used. A null entity throws NullReferenceException straight to the
            // caller, because this method has no catch of its own.
            return deleteById(desripcion_anexo.IdDescripcion);
        }

		//select by primary key

		public Desripcion_Anexo selectById(int iddescripcion)
		{
            // Loads one row by key. A null result means either that no row exists or that an error
            // was handed to setError.
            try
            {
                using (var conn = this.createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {

                        if (this.tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_Desripcion_AnexoLoadByPrimaryKey";
                            cmd.CommandType = CommandType.StoredProcedure;
                        }
                        else if (this.tipoConexion == Tipos.ACCESS)
                            cmd.CommandText = "SELECT [IdDescripcion], [IdCatalogo], [IdArticulo], [Descripcion_Anexo] FROM [Desripcion_Anexo] WHERE [IdDescripcion] = @IdDescripcion";


                        cmd.AgregarParametro("@IdDescripcion", iddescripcion);

                        var reader = cmd.ExecuteReader();

                        if (reader.Read())
                        {
                            return this.loadDesripcion_Anexo(reader);
                        }
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                this.setError(ex);
                return null;
            }
        }

		//EXIST BY PRIMARY KEY

		public bool existById(int iddescripcion)
		{

            // Same query as selectById, but it only tests whether a row came back; false also
            // covers errors.
            try
            {
                using (var conn = this.createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {

                        if (this.tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_Desripcion_AnexoLoadByPrimaryKey";
                            cmd.CommandType = CommandType.StoredProcedure;
                        }
                        else if (this.tipoConexion == Tipos.ACCESS)
                            cmd.CommandText = "SELECT [IdDescripcion], [IdCatalogo], [IdArticulo], [Descripcion_Anexo] FROM [Desripcion_Anexo] WHERE [IdDescripcion] = @IdDescripcion";


                        cmd.AgregarParametro("@IdDescripcion", iddescripcion);


                        if (cmd.ExecuteReader().Read())
                            return true;

                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                this.setError(ex);
                return false;
            }
		}

		//Load object

		public Desripcion_Anexo loadDesripcion_Anexo(IDataReader dr)
		{

            // Maps the current reader row by column name, so the caller must already have called
            // Read. A column holding DBNull leaves that property as the new object had it, so a
            // row with IdCatalogo NULL yields an object whose IdCatalogo was never assigned. A
            // reader missing one of these columns throws into the caller's catch.
            var obj = new Desripcion_Anexo();

            // Convert.ToInt32 accepts other numeric column types, turning a stored short or
            // decimal 5 into 5; the three string columns go through ToString.
            if (!Convert.IsDBNull(dr["IdDescripcion"]))
                obj.IdDescripcion = Convert.ToInt32(dr["IdDescripcion"]);

            if (!Convert.IsDBNull(dr["IdCatalogo"]))
                obj.IdCatalogo = dr["IdCatalogo"].ToString();

            if (!Convert.IsDBNull(dr["IdArticulo"]))
                obj.IdArticulo = dr["IdArticulo"].ToString();

            if (!Convert.IsDBNull(dr["Descripcion_Anexo"]))
                obj.Descripcion_Anexo = dr["Descripcion_Anexo"].ToString();


            return obj;
        }
        /// <summary>
        /// Inserts the items one by one through insert, each call on its own connection and with no
        /// shared transaction. insert catches its own errors, so a failed item yields -1 and the
        /// loop continues with the next one.
        /// </summary>
        public void save_list(List<IDescripcion_Anexos_vista> listDescripcionAnexo)
        {
            foreach (Desripcion_Anexo objDescripcion_Anexos in listDescripcionAnexo)
            {
                insert(objDescripcion_Anexos);
            }
        }
        /// <summary>
        /// This runs one of the insert, update or delete procedures against the fixed connection
        /// string. An undefined option or a database error is thrown to the caller.
        /// </summary>
        public void Actualizacion(Desripcion_Anexo objDescripcion_Anexos, TipoActualizacion OpcionActualizacion)
        {
            // All four entity values are sent to whichever procedure is chosen, so insert, update
            // and delete receive the same parameter set. No output is read, so success here simply
            // means no exception was thrown.
            DataQuery ObjError = new DataQuery();
            try
            {
                String sqlText = "";

                switch (OpcionActualizacion)
                {
                    case TipoActualizacion.Adicionar:
                        sqlText = "sp_Desripcion_AnexoInsert";
                        break;
                    case TipoActualizacion.Actualizar:
                        sqlText = "sp_Desripcion_AnexoUpdate";
                        break;
                    case TipoActualizacion.Eliminar:
                        sqlText = "sp_Desripcion_AnexoDelete";
                        break;
                    // An undefined option is thrown with this message before any connection is
                    // opened.
                    default:
                        ObjError.CodigoError = -1;
                        ObjError.MensajeError = "Opcion de Actualizacion No Definida. Objeto CEmpresas. Metodo Actualizacion";
                        throw new Exception(ObjError.MensajeError);
                }
                // The connection and command go into the instance fields, so a later call to this
                // method or to existeRegistroRepetido on the same object replaces them.
                ObjConnection = new SqlConnection(_ConexionData);
                Objcommand = new SqlCommand(sqlText, ObjConnection);
                ObjParam = new SqlParameter();
                Objcommand.CommandType = CommandType.StoredProcedure;

                // @IdDescripcion is the key that the update and delete procedures target; the
                // insert procedure overwrites it.
                Objcommand.Parameters.AddWithValue("@IdDescripcion", objDescripcion_Anexos.IdDescripcion);
                Objcommand.Parameters.AddWithValue("@IdCatalogo", objDescripcion_Anexos.IdCatalogo);
                Objcommand.Parameters.AddWithValue("@IdArticulo", objDescripcion_Anexos.IdArticulo);
                Objcommand.Parameters.AddWithValue("@Descripcion_Anexo", objDescripcion_Anexos.Descripcion_Anexo);

                // Open comes only after the command and all its parameters are built, so a failure
                // before this point leaves no open connection.
                ObjConnection.Open();

                Objcommand.ExecuteNonQuery();
                
                ObjConnection.Close();

                // Close is repeated while the state is not Closed; calling Close on an already
                // closed SqlConnection has no effect.
                if (ObjConnection.State != ConnectionState.Closed) { ObjConnection.Close(); }
            }
            catch (Exception Ex)
            {
                // Every failure, including the undefined option, closes the connection held in the
                // field if there is one and rethrows with throw, keeping the exception's type and
                // stack. For the undefined option the field may still hold a connection from an
                // earlier call, which is closed again.
                ObjError.CodigoError = -1;
                ObjError.MensajeError = Ex.Message;
                if (ObjConnection != null) { ObjConnection.Close(); }
                throw;
            }
        }

        public bool existeRegistroRepetido(string IdCatalogo, string IdArticulo, string Descripcion_Anexo)
        {
            Boolean retVal = false;
            try
            {
                ObjConnection = new SqlConnection(_ConexionData);

                Objcommand = new SqlCommand("sp_Desripcion_AnexoLoadDynamically", ObjConnection);

                Objcommand.CommandType = CommandType.StoredProcedure;

                Objcommand.Parameters.AddWithValue("@idcatalogo", IdCatalogo);
                Objcommand.Parameters.AddWithValue("@idarticulo", IdArticulo);
                Objcommand.Parameters.AddWithValue("@IdDescripcion", DBNull.Value);
                Objcommand.Parameters.AddWithValue("@Descripcion_Anexo", Descripcion_Anexo);


                ObjConnection.Open();

                // The reader is kept in the ObjReader field and not closed on its own; closing the
                // connection below also closes it.
                ObjReader = Objcommand.ExecuteReader();


                // HasRows answers without calling Read, so no row is consumed or mapped.
                if (ObjReader.HasRows) //Si existe la llave del nuevo registro
                    retVal= true;
                else
                    retVal= false;

                // This is only reached on success. If ExecuteReader throws, the catch closes the
                // connection.
                ObjConnection.Close();

                if (ObjConnection.State != ConnectionState.Closed) { ObjConnection.Close(); }
                

                return retVal;
            }
            catch (Exception Ex)
            {
                // Like Actualizacion, this one rethrows instead of calling setError. A
                // failed duplicate check therefore stops the caller rather than quietly reading as
                // "not repeated". Only the message is kept; the original exception type and stack
                // are lost.
                if (ObjConnection != null) { ObjConnection.Close(); }
                throw new Exception(Ex.Message);
            }
        }

        /// <summary>
        /// Returns every row matching both the catalog and the article id, and an empty list when
        /// nothing matches. It returns null, not a list, when anything fails, including the mapping
        /// of a single row, so callers must check for null.
        /// </summary>
        public List<Desripcion_Anexo> selectByIdCatalogoIdArticulo(string idCatalogo, string idArticulo)
        {

            List<Desripcion_Anexo> list = new List<Desripcion_Anexo>();

            try
            {
                using (var conn = this.createConnection())
                {
                    using (var cmd = conn.CreateCommand())
                    {

                        if (this.tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_Desripcion_AnexoLoadDynamically";
                            cmd.CommandType = CommandType.StoredProcedure;
                        }

                        else if (this.tipoConexion == Tipos.ACCESS)
                            cmd.CommandText = this.ObtenerSqlAccess("Desripcion_AnexoLoadDynamically");

                        cmd.AgregarParametro("@IdDescripcion", DBNull.Value);
                        cmd.AgregarParametro("@IdCatalogo", idCatalogo);
                        cmd.AgregarParametro("@idArticulo", idArticulo);
                        cmd.AgregarParametro("@Descripcion_Anexo", DBNull.Value);

                        var reader = cmd.ExecuteReader();

                        while (reader.Read())
                        {
                            Desripcion_Anexo obj = null;
                            // A row that fails to map ends the whole call: the rows mapped so far
                            // are dropped and null is returned after setError.
                            try
                            {
                                obj = this.loadDesripcion_Anexo(reader);
                            }
                            catch (Exception ex)
                            {
                                this.setError(ex);
                                return null;
                            }
                            

                            list.Add(obj);
                        }
                        return list;
                    }
                }
            }
            catch (Exception ex)
            {
                this.setError(ex);
            }
            // Reached only after the outer catch, since every other path inside the try returns.
            return null;
        }

        /// <summary>
        /// Deletes every row for the catalog and article id pair, returning the affected count or
        /// -1 after setError.
        /// </summary>
        public int deleteALL(string idcatalogo, string idarticulo)
        {
            try
            {

                using (var con = this.createConnection())
                {
                    using (var cmd = con.CreateCommand())
                    {

                        if (this.tipoConexion == Tipos.SQLSERVER)
                        {
                            cmd.CommandText = "sp_Desripcion_AnexodeleteALL";
                            cmd.CommandType = CommandType.StoredProcedure;
                        }
                        else if (this.tipoConexion == Tipos.ACCESS)
                            cmd.CommandText = "DELETE FROM [Desripcion_Anexo] WHERE [IdCatalogo] = @IdCatalogo AND [IdArticulo] = @IdArticulo";

                        // The two values are added in the same order as the placeholders in the
                        // Access DELETE, catalog first, which matters where binding is by
                        // position.
                        cmd.AgregarParametro("@idcatalogo", idcatalogo);
                        cmd.AgregarParametro("@idarticulo", idarticulo);

                        return cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                this.setError(ex);
                return -1;
            }
        }

    }
}
