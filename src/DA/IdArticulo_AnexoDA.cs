/*
 * Each query method follows the same shape: open a connection from createConnection, pick a stored
 * procedure or inline SQL by tipoConexion, bind the key strings through AgregarParametro, execute,
 * and map rows through loadIdArticulo_Anexo. Writes report an integer status where -1 means
 * failure. Single lookups report null or false on both miss and error. List queries return
 * whatever was collected before a failure. create and save_list build on insert, save_list also on
 * existById, and delete on deleteById.
 */
using System;
using System.Collections.Generic;
using Alpha.DamNet;
using Alpha.CargaMasiva.Net.DAL.Entities;

namespace Alpha.CargaMasiva.Net.DAL.DA
{
	/// <summary>
	/// Data access for links between a catalog article and its attached articles, keyed by catalog,
	/// article and attached article together. Each call opens and disposes its own connection. On
	/// SQL Server it calls stored procedures, and on Access it runs inline parameterized SQL. Exceptions
	/// are passed to setError and never rethrown, so callers see only the sentinel return values.
	/// </summary>
	public class IdArticulo_AnexoDA : DaoVersatil
	{
		/// <summary>
		/// Inserts one row from the entity's three keys. Both a positive procedure status and a
		/// caught exception come back as -1, so callers such as create and save_list compare
		/// against -1 only.
		/// </summary>
		public int insert(IdArticulo_Anexos idarticulo_anexo)
		{
			try
			{
				using (System.Data.IDbConnection conn = createConnection())
				{				
					using (System.Data.IDbCommand cmd = conn.CreateCommand())
					{
						// The Access branch leaves CommandType at its default of Text, so the
						// inline statement runs as plain SQL.
						if (tipoConexion == Tipos.SQLSERVER)
						{
							cmd.CommandText = "sp_IdArticulo_AnexoInsert";
							cmd.CommandType = System.Data.CommandType.StoredProcedure;
						}
						else if (tipoConexion == Tipos.ACCESS)
						{
							cmd.CommandText = "INSERT INTO [IdArticulo_Anexo] ([IdCatalogo], [IdArticulo], [IdArticulo_Anexo]) VALUES (@IdCatalogo,@IdArticulo,@IdArticulo_Anexo)";
						}
						// Both back ends receive the same three named parameters, so the procedure
						// and the inline statement must use these names.
						cmd.AgregarParametro("@IdCatalogo", idarticulo_anexo.IdCatalogo);
						cmd.AgregarParametro("@IdArticulo", idarticulo_anexo.IdArticulo);
						cmd.AgregarParametro("@IdArticulo_Anexo", idarticulo_anexo.IdArticulo_Anexo);
						// Only the stored procedure reports a status, through the @Return output
						// parameter. A positive status is logged and mapped to -1. Zero or a
						// negative status is returned as is. The Access path returns 0 once the
						// insert does not throw.
						if (tipoConexion == Tipos.SQLSERVER)
						{
							var ret = cmd.AgregarParametroOutput("@Return", System.Data.DbType.Int32);
							cmd.ExecuteNonQuery();
							if (Convert.ToInt32(ret.Value) > 0)
							{
								Alpha.Util.Log.Logger.Error("Error");
								return -1;
							}
							return Convert.ToInt32(ret.Value);
						}

						// Reached only on the Access path, because the SQL Server branch above
						// always returns.
						cmd.ExecuteNonQuery();
						return 0;
					}
				}
			}
			catch (Exception ex)
			{
				// The failure is recorded and control falls through to the final return of -1.
				setError(ex, "");
			}
			return -1;
		}

		/// <summary>
		/// Returns ExecuteNonQuery's affected-row count, so 0 means no row matched the three keys,
		/// or -1 after a caught exception.
		/// </summary>
		public int update(IdArticulo_Anexos idarticulo_anexo)
		{
			try
			{
				using (System.Data.IDbConnection conn = createConnection())
				{				
					using (System.Data.IDbCommand cmd = conn.CreateCommand())
					{
						if (tipoConexion == Tipos.SQLSERVER)
						{
							cmd.CommandText = "sp_IdArticulo_AnexoUpdate";
							cmd.CommandType = System.Data.CommandType.StoredProcedure;
						}
						else if (tipoConexion == Tipos.ACCESS)
						{
							cmd.CommandText = "UPDATE [IdArticulo_Anexo] SET [IdCatalogo] = @IdCatalogo, [IdArticulo] = @IdArticulo, [IdArticulo_Anexo] = @IdArticulo_Anexo WHERE [IdCatalogo] = @IdCatalogo AND [IdArticulo] = @IdArticulo AND [IdArticulo_Anexo] = @IdArticulo_Anexo";
						}
						cmd.AgregarParametro("@IdCatalogo", idarticulo_anexo.IdCatalogo);
						cmd.AgregarParametro("@IdArticulo", idarticulo_anexo.IdArticulo);
						cmd.AgregarParametro("@IdArticulo_Anexo", idarticulo_anexo.IdArticulo_Anexo);
						return cmd.ExecuteNonQuery();
					}
				}
			}
			catch (Exception ex)
			{
				setError(ex, "");
			}
			return -1;
		}

		/// <summary>
		/// Every branch, including a null form, ends in selectAll, so the result is always the
		/// whole table.
		/// </summary>
		public List<IdArticulo_Anexos> selectBy(Alpha.Util.Crud.ICRUD form)
		{
			if (form == null) return selectAll();

			if (form.getID() == -1)
			{
				form.getID2();

				return selectAll();
			}
			
			return selectAll();
		}

		public static List<IdArticulo_Anexos> selectBy(Int32 id1, Int32 id2)
		{
			return null;
		}
		/// <summary>
		/// Builds an entity from the three strings and inserts it. The entity comes back unless
		/// insert returns exactly -1, so a negative procedure status such as -2 still yields the
		/// entity. Returns null on -1 or on an exception.
		/// </summary>
		public IdArticulo_Anexos create(String idcatalogo, String idarticulo, String idarticulo_anexo)
		{
			try
			{
				IdArticulo_Anexos articuloAnexo = new IdArticulo_Anexos();
				articuloAnexo.IdCatalogo = idcatalogo;
				articuloAnexo.IdArticulo = idarticulo;
				articuloAnexo.IdArticulo_Anexo = idarticulo_anexo;
				if (insert(articuloAnexo) != -1)
				{
					return articuloAnexo;
				}
			}
			catch (Exception ex)
			{
				setError(ex, "");
			}
			return null;
		}

		/// <summary>
		/// Each argument is bound as given, with no null-to-DBNull conversion. In the Access
		/// filter, a parameter whose value is DBNull makes that column's test pass for every row.
		/// </summary>
		public List<IdArticulo_Anexos> selectBy(String idcatalogo, String idarticulo, String idarticulo_anexo)
		{
			List<IdArticulo_Anexos> list = new List<IdArticulo_Anexos>();
			try
			{
				using (System.Data.IDbConnection conn = createConnection())
				{				
					using (System.Data.IDbCommand cmd = conn.CreateCommand())
					{
						if (tipoConexion == Tipos.SQLSERVER)
						{
							cmd.CommandText = "sp_IdArticulo_AnexoLoadDynamically";
							cmd.CommandType = System.Data.CommandType.StoredProcedure;
						}
						else if (tipoConexion == Tipos.ACCESS)
						{
							cmd.CommandText = "SELECT [IdCatalogo], [IdArticulo], [IdArticulo_Anexo] FROM [IdArticulo_Anexo] WHERE (@IdCatalogo IS NULL OR [IdCatalogo] = @IdCatalogo) AND (@IdArticulo IS NULL OR [IdArticulo] = @IdArticulo) AND (@IdArticulo_Anexo IS NULL OR [IdArticulo_Anexo] = @IdArticulo_Anexo)";
						}
						cmd.AgregarParametro("@IdCatalogo", idcatalogo);
						cmd.AgregarParametro("@IdArticulo", idarticulo);
						cmd.AgregarParametro("@IdArticulo_Anexo", idarticulo_anexo);
						// Every row the reader yields becomes one entity through
						// loadIdArticulo_Anexo, added in the order the query returns them.
						var dr = cmd.ExecuteReader();
						while (dr.Read())
						{
							IdArticulo_Anexos articuloAnexo = loadIdArticulo_Anexo(dr);
							list.Add(articuloAnexo);
						}
						return list;
					}
				}
			}
			catch (Exception ex)
			{
				setError(ex, "");
				// The list may already hold rows read before the failure, so a non-empty result
				// does not prove the whole query succeeded.
				return list;
			}
		}
		
		/// <summary>
		/// Reads the whole table with no parameters. After an error the caller gets an empty or
		/// partial list, with the exception recorded by setError.
		/// </summary>
		public List<IdArticulo_Anexos> selectAll()
		{
			List<IdArticulo_Anexos> list = new List<IdArticulo_Anexos>();
			try
			{
				using (System.Data.IDbConnection conn = createConnection())
				{				
					using (System.Data.IDbCommand cmd = conn.CreateCommand())
					{
						if (tipoConexion == Tipos.SQLSERVER)
						{
							cmd.CommandText = "sp_IdArticulo_AnexoLoadAll";
							cmd.CommandType = System.Data.CommandType.StoredProcedure;
						}
						else if (tipoConexion == Tipos.ACCESS)
						{
							cmd.CommandText = "SELECT [IdCatalogo], [IdArticulo], [IdArticulo_Anexo] FROM [IdArticulo_Anexo]";
						}
						var dr = cmd.ExecuteReader();
						while (dr.Read())
						{
							IdArticulo_Anexos idarticulo_anexo = loadIdArticulo_Anexo(dr);
							list.Add(idarticulo_anexo);
						}
						return list;
					}
				}
			}
			catch (Exception ex)
			{
				setError(ex, "");
				return list;
			}
		}
		
		/// <summary>
		/// Deletes by the full three-part key. Returns the affected-row count, 0 when nothing
		/// matched, or -1 after a caught exception.
		/// </summary>
		public int deleteById(String idcatalogo, String idarticulo, String idarticulo_anexo)
		{
			try
			{
				using (System.Data.IDbConnection conn = createConnection())
				{				
					using (System.Data.IDbCommand cmd = conn.CreateCommand())
					{
						if (tipoConexion == Tipos.SQLSERVER)
						{
							cmd.CommandText = "sp_IdArticulo_AnexoDelete";
							cmd.CommandType = System.Data.CommandType.StoredProcedure;
						}
						else if (tipoConexion == Tipos.ACCESS)
						{
							cmd.CommandText = "DELETE FROM [IdArticulo_Anexo] WHERE [IdCatalogo] = @IdCatalogo AND [IdArticulo] = @IdArticulo AND [IdArticulo_Anexo] = @IdArticulo_Anexo";
						}
						cmd.AgregarParametro("@IdCatalogo", idcatalogo);
						cmd.AgregarParametro("@IdArticulo", idarticulo);
						cmd.AgregarParametro("@IdArticulo_Anexo", idarticulo_anexo);
						return cmd.ExecuteNonQuery();
					}
				}
			}
			catch (Exception ex)
			{
				setError(ex, "");
				return -1;
			}
		}
		
		/// <summary>
		/// Passes the entity's three keys to deleteById. A null entity throws here, outside any
		/// try, instead of reaching setError.
		/// </summary>
		public int delete(IdArticulo_Anexos idarticulo_anexo)
		{
			return deleteById(idarticulo_anexo.IdCatalogo, idarticulo_anexo.IdArticulo, idarticulo_anexo.IdArticulo_Anexo);
		}

		/// <summary>
		/// Only the first matching row is read. Null is returned both when no row matches and after
		/// a caught exception, so the result alone cannot tell the two apart.
		/// </summary>
		public IdArticulo_Anexos selectById(String idcatalogo, String idarticulo, String idarticulo_anexo)
		{
			try
			{
				using (System.Data.IDbConnection conn = createConnection())
				{				
					using (System.Data.IDbCommand cmd = conn.CreateCommand())
					{
						if (tipoConexion == Tipos.SQLSERVER)
						{
							cmd.CommandText = "sp_IdArticulo_AnexoLoadByPrimaryKey";
							cmd.CommandType = System.Data.CommandType.StoredProcedure;
						}
						else if (tipoConexion == Tipos.ACCESS)
						{
							cmd.CommandText = "SELECT [IdCatalogo], [IdArticulo], [IdArticulo_Anexo] FROM [IdArticulo_Anexo] WHERE ([IdCatalogo] = @IdCatalogo) AND ([IdArticulo] = @IdArticulo) AND ([IdArticulo_Anexo] = @IdArticulo_Anexo)";
						}
						cmd.AgregarParametro("@IdCatalogo", idcatalogo);
						cmd.AgregarParametro("@IdArticulo", idarticulo);
						cmd.AgregarParametro("@IdArticulo_Anexo", idarticulo_anexo);
						var dr = cmd.ExecuteReader();
						if (dr.Read())
						{
							return loadIdArticulo_Anexo(dr);
						}
						return null;
					}
				}
			}
			catch (Exception ex)
			{
				setError(ex, "");
				return null;
			}
		}

		/// <summary>
		/// Runs the same primary-key lookup as selectById but only tests whether a row exists. A
		/// query failure yields false, the same as not found.
		/// </summary>
		public bool existById(String idcatalogo, String idarticulo, String idarticulo_anexo)
		{
			try
			{
				using (System.Data.IDbConnection conn = createConnection())
				{				
					using (System.Data.IDbCommand cmd = conn.CreateCommand())
					{
						if (tipoConexion == Tipos.SQLSERVER)
						{
							cmd.CommandText = "sp_IdArticulo_AnexoLoadByPrimaryKey";
							cmd.CommandType = System.Data.CommandType.StoredProcedure;
						}
						else if (tipoConexion == Tipos.ACCESS)
						{
							cmd.CommandText = "SELECT [IdCatalogo], [IdArticulo], [IdArticulo_Anexo] FROM [IdArticulo_Anexo] WHERE ([IdCatalogo] = @IdCatalogo) AND ([IdArticulo] = @IdArticulo) AND ([IdArticulo_Anexo] = @IdArticulo_Anexo)";
						}
						cmd.AgregarParametro("@IdCatalogo", idcatalogo);
						cmd.AgregarParametro("@IdArticulo", idarticulo);
						cmd.AgregarParametro("@IdArticulo_Anexo", idarticulo_anexo);
						var dr = cmd.ExecuteReader();
						if (dr.Read())
						{
							return true;
						}
						return false;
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
		/// Maps the reader's current row by column name, so every select feeding it must return
		/// IdCatalogo, IdArticulo and IdArticulo_Anexo. A DBNull column leaves that property at its
		/// constructed value. Other values are stored through ToString.
		/// </summary>
		public IdArticulo_Anexos loadIdArticulo_Anexo(System.Data.IDataReader dr)
		{
			IdArticulo_Anexos idarticulo_anexo = new IdArticulo_Anexos();
			if (!Convert.IsDBNull(dr["IdCatalogo"]))
			{
				idarticulo_anexo.IdCatalogo = dr["IdCatalogo"].ToString();
			}
			if (!Convert.IsDBNull(dr["IdArticulo"]))
			{
				idarticulo_anexo.IdArticulo = dr["IdArticulo"].ToString();
			}
			if (!Convert.IsDBNull(dr["IdArticulo_Anexo"]))
			{
				idarticulo_anexo.IdArticulo_Anexo = dr["IdArticulo_Anexo"].ToString();
			}
			return idarticulo_anexo;
		}
		
		/// <summary>
		/// Inserts each entry whose catalog and article are non-null and whose full key existById
		/// does not find. Because existById returns false on a query error, such an entry still
		/// gets an insert attempt. Insert results are discarded, so failures show only through
		/// setError and the logger.
		/// </summary>
		public void save_list(List<IdArticulo_Anexos> p_idarticulo_anexo)
		{
			foreach (IdArticulo_Anexos idarticulo_anexo in p_idarticulo_anexo)
			{
				if (idarticulo_anexo.IdCatalogo != null && idarticulo_anexo.IdArticulo != null && !existById(idarticulo_anexo.IdCatalogo, idarticulo_anexo.IdArticulo, idarticulo_anexo.IdArticulo_Anexo))
				{
					insert(idarticulo_anexo);
				}
			}
		}		
		
		/// <summary>
		/// Converts each null argument to DBNull.Value before binding, so under the Access filter a
		/// null argument matches every value in its column. For example, existBy("C1", null, null)
		/// is true when any link exists under catalog C1. Returns false on both no match and error.
		/// </summary>
		public bool existBy(String idcatalogo, String idarticulo, String idarticulo_anexo)
		{
			try
			{
				using (System.Data.IDbConnection conn = createConnection())
				{				
					using (System.Data.IDbCommand cmd = conn.CreateCommand())
					{
						if (tipoConexion == Tipos.SQLSERVER)
						{
							cmd.CommandText = "sp_IdArticulo_AnexoLoadDynamically";
							cmd.CommandType = System.Data.CommandType.StoredProcedure;
						}
						else if (tipoConexion == Tipos.ACCESS)
						{
							cmd.CommandText = "SELECT [IdCatalogo], [IdArticulo], [IdArticulo_Anexo] FROM [IdArticulo_Anexo] WHERE (@IdCatalogo IS NULL OR [IdCatalogo] = @IdCatalogo) AND (@IdArticulo IS NULL OR [IdArticulo] = @IdArticulo) AND (@IdArticulo_Anexo IS NULL OR [IdArticulo_Anexo] = @IdArticulo_Anexo)";
						}
						if (idcatalogo == null) { cmd.AgregarParametro("@IdCatalogo", DBNull.Value); }
						else {  cmd.AgregarParametro("@IdCatalogo", idcatalogo); }
						if (idarticulo == null) { cmd.AgregarParametro("@IdArticulo", DBNull.Value); }
						else {  cmd.AgregarParametro("@IdArticulo", idarticulo); }
						if (idarticulo_anexo == null) { cmd.AgregarParametro("@IdArticulo_Anexo", DBNull.Value); }
						else {  cmd.AgregarParametro("@IdArticulo_Anexo", idarticulo_anexo); }
						var dr = cmd.ExecuteReader();
						if (dr.Read())
						{
							return true;
						}
						return false;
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
		/// Lists the attached articles of a catalog and article pair. The attached-article
		/// parameter is always DBNull. A null catalog or article is also turned into DBNull, which
		/// widens the Access match to every value in that column.
		/// </summary>
		public List<IdArticulo_Anexos> selectBy(String idcatalogo, String idarticulo)
		{
			List<IdArticulo_Anexos> list = new List<IdArticulo_Anexos>();
			try
			{
				using (System.Data.IDbConnection conn = createConnection())
				{				
					using (System.Data.IDbCommand cmd = conn.CreateCommand())
					{
						if (tipoConexion == Tipos.SQLSERVER)
						{
							cmd.CommandText = "sp_IdArticulo_AnexoLoadDynamically";
							cmd.CommandType = System.Data.CommandType.StoredProcedure;
						}
						else if (tipoConexion == Tipos.ACCESS)
						{
							cmd.CommandText = "SELECT [IdCatalogo], [IdArticulo], [IdArticulo_Anexo] FROM [IdArticulo_Anexo] WHERE (@IdCatalogo IS NULL OR [IdCatalogo] = @IdCatalogo) AND (@IdArticulo IS NULL OR [IdArticulo] = @IdArticulo) AND (@IdArticulo_Anexo IS NULL OR [IdArticulo_Anexo] = @IdArticulo_Anexo)";
						}
						if (idcatalogo == null) { cmd.AgregarParametro("@IdCatalogo", DBNull.Value); }
						else {  cmd.AgregarParametro("@IdCatalogo", idcatalogo); }
						if (idarticulo == null) { cmd.AgregarParametro("@IdArticulo", DBNull.Value); }
						else {  cmd.AgregarParametro("@IdArticulo", idarticulo); }
						cmd.AgregarParametro("@IdArticulo_Anexo", DBNull.Value);
						var dr = cmd.ExecuteReader();
						while (dr.Read())
						{
							IdArticulo_Anexos idarticulo_anexo = loadIdArticulo_Anexo(dr);
							list.Add(idarticulo_anexo);
						}
						return list;
					}
				}
			}
			catch (Exception ex)
			{
				setError(ex, "");
				return list;
			}
		}

		/// <summary>
		/// Returns null rather than a list when the query throws or any row fails to map, so
		/// callers must check for null before iterating. Arguments are bound as given, without the
		/// DBNull conversion used by the two-argument selectBy.
		/// </summary>
		public List<IdArticulo_Anexos> selectByIdCatalogoIdArticulo(String idCatalogo, String idArticulo)
		{
			List<IdArticulo_Anexos> list = new List<IdArticulo_Anexos>();
			try
			{
				using (System.Data.IDbConnection conn = createConnection())
				{				
					using (System.Data.IDbCommand cmd = conn.CreateCommand())
					{
						if (tipoConexion == Tipos.SQLSERVER)
						{
							cmd.CommandText = "sp_IdArticulo_AnexoLoadDynamically";
							cmd.CommandType = System.Data.CommandType.StoredProcedure;
						}
						else if (tipoConexion == Tipos.ACCESS)
						{
							cmd.CommandText = "SELECT [IdCatalogo], [IdArticulo], [IdArticulo_Anexo] FROM [IdArticulo_Anexo] WHERE (@IdCatalogo IS NULL OR [IdCatalogo] = @IdCatalogo) AND (@IdArticulo IS NULL OR [IdArticulo] = @IdArticulo) AND (@IdArticulo_Anexo IS NULL OR [IdArticulo_Anexo] = @IdArticulo_Anexo)";
						}
						cmd.AgregarParametro("@IdCatalogo", idCatalogo);
						cmd.AgregarParametro("@idArticulo", idArticulo);
						cmd.AgregarParametro("@IdArticulo_Anexo", DBNull.Value);
						var dr = cmd.ExecuteReader();
						while (dr.Read())
						{
							IdArticulo_Anexos idarticulo_anexo = null;
							// A row that fails to map discards the rows already collected and ends
							// the method with null.
							try {
								idarticulo_anexo = loadIdArticulo_Anexo(dr);
							}
							catch(Exception ex)
							{
								setError(ex, "");
								return null;
							}
							list.Add(idarticulo_anexo);
						}
						return list;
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
