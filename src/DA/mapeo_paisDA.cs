/*
 * Reads and writes rows that pair an idPais with a Pais_Externo value, keyed by both together,
 * through stored procedures run on SqlCommand objects from getSqlCommandSP. Each method binds its
 * arguments with AddWithValue and executes. Its finally block then calls closeConnection,
 * closeCmd, closeDataReader where a reader was opened, and checkOK, so cleanup runs after every
 * call whether it returned or failed. Exceptions go to setError with _message, and the method then
 * returns -1, null, false or the list built so far.
 */
using System;
using Alpha.Persistence.Connection;
using System.Data.SqlClient;
using System.Collections.Generic;
using Alpha.CargaMasiva.Net.DAL.Entities;

namespace Alpha.CargaMasiva.Net.DAL.DA
{
	public class mapeo_paisDA : DaoBase
	{
		/// <summary>
		/// The status comes back through the procedure's return value. A positive status is logged
		/// and mapped to -1. Any other status is returned as is, so 0 stays 0 and -3 stays -3.
		/// </summary>
		public int insert(mapeo_pais mapeo_pais)
		{
		    SqlCommand cmd = null;
			try
			{
				cmd = getSqlCommandSP("sp_mapeo_paisInsert");
				cmd.Parameters.AddWithValue("@idPais", mapeo_pais.idPais);
				cmd.Parameters.AddWithValue("@Pais_Externo", mapeo_pais.Pais_Externo);
				SqlParameter ret = cmd.Parameters.Add("@Return", System.Data.SqlDbType.Int);

				// The direction must be set before ExecuteNonQuery so the call fills ret.Value
				// with the procedure's return value.
				ret.Direction = System.Data.ParameterDirection.ReturnValue;				

				cmd.ExecuteNonQuery();
				if (Convert.ToInt32(ret.Value) > 0)
				{
					Alpha.Util.Log.Logger.Error("Error");
					return -1;
				}
				return Convert.ToInt32(ret.Value);
			}
			catch (Exception ex)
			{
				setError(ex, _message);
			}
			finally 
			{
				this.closeConnection();
				this.closeCmd(cmd);
				this.checkOK();
			}
			return -1;
		}

		/// <summary>
		/// Returns the affected-row count from ExecuteNonQuery, or -1 after a caught exception.
		/// </summary>
		public int update(mapeo_pais mapeo_pais)
		{
		    SqlCommand cmd = null;
			try
			{
				cmd = getSqlCommandSP("sp_mapeo_paisUpdate");
				cmd.Parameters.AddWithValue("@idPais", mapeo_pais.idPais);
				cmd.Parameters.AddWithValue("@Pais_Externo", mapeo_pais.Pais_Externo);
				return cmd.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				setError(ex, _message);
			}
			finally 
			{
				this.closeConnection();
				this.closeCmd(cmd);
				this.checkOK();
			}
			return -1;
		}

		/// <summary>
		/// Every branch, including a null form, returns selectAll's full list.
		/// </summary>
		public List<mapeo_pais> selectBy(Alpha.Util.Crud.ICRUD form)
		{
			if (form == null) return selectAll();

			if (form.getID() == -1)
			{
				form.getID2();

				return selectAll();
			}
			
			return selectAll();
		}

		
		public mapeo_pais create(String idpais, String pais_externo)
		{
		    		    SqlCommand cmd = null;
			try
			{
			cmd = getSqlCommandSP("sp_mapeo_paisInsert");
		    			cmd.Parameters.AddWithValue("@idPais", idpais);
			cmd.Parameters.AddWithValue("@Pais_Externo", pais_externo);
				SqlParameter ret = cmd.Parameters.Add("@Return", System.Data.SqlDbType.Int);
				
				ret.Direction = System.Data.ParameterDirection.ReturnValue;
				
				cmd.ExecuteNonQuery();
				return new mapeo_pais { 
				idPais = idpais, Pais_Externo = pais_externo}
				;
			}
			catch (Exception ex)
			{
				setError(ex, _message);
			}
			finally 
			{
				this.closeConnection();
				this.closeCmd(cmd);
				this.checkOK();
			}
			return null;
		}

		/// <summary>
		/// Passes both arguments to the dynamic-load procedure and maps every returned row. After
		/// an exception, the rows read so far are returned.
		/// </summary>
		public List<mapeo_pais> selectBy(String idpais, String pais_externo)
		{
		    		    SqlDataReader dr = null;
		    SqlCommand cmd = null;
		    		    List<mapeo_pais> list = new List<mapeo_pais>();
			try
			{
				cmd = getSqlCommandSP("sp_mapeo_paisLoadDynamically");
				cmd.Parameters.AddWithValue("@idPais", idpais);
				cmd.Parameters.AddWithValue("@Pais_Externo", pais_externo);
				dr = cmd.ExecuteReader();
				while (dr.Read())
				{
				    mapeo_pais mapeo_pais = loadmapeo_pais(dr);
					list.Add(mapeo_pais);
				}
				// The finally block runs after this return value is fixed, so the list is complete
				// before the reader, command and connection are closed.
				return list;
			}
			catch (Exception ex)
			{
				setError(ex, _message);
				return list;
			}
			finally 
			{
				this.closeConnection();
				this.closeCmd(cmd);
				this.closeDataReader(dr);
				this.checkOK();
			}
		}

		public List<mapeo_pais> selectAll()
		{
		    		    SqlDataReader dr = null;
		    SqlCommand cmd = null;
		    		    List<mapeo_pais> list = new List<mapeo_pais>();
			try
			{
				cmd = getSqlCommandSP("sp_mapeo_paisLoadAll");
				dr = cmd.ExecuteReader();
				while (dr.Read())
				{
				    mapeo_pais mapeo_pais = loadmapeo_pais(dr);
					list.Add(mapeo_pais);
				}
				return list;
			}
			catch (Exception ex)
			{
				setError(ex, _message);
				return list;
			}
			finally 
			{
				this.closeConnection();
				this.closeCmd(cmd);
				this.closeDataReader(dr);
				this.checkOK();
			}
		}
		
		/// <summary>
		/// Deletes by both key values. Returns the affected-row count, or -1 after a caught
		/// exception.
		/// </summary>
		public int deleteById(String idpais, String pais_externo)
		{
		    SqlCommand cmd = null;
			try
			{
				cmd = getSqlCommandSP("sp_mapeo_paisDelete");
				cmd.Parameters.AddWithValue("@idPais", idpais);
				cmd.Parameters.AddWithValue("@Pais_Externo", pais_externo);
				return cmd.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				setError(ex, _message);
			}
			finally 
			{
				this.closeConnection();
				this.closeCmd(cmd);
				this.checkOK();
			}
			return -1;
		}


		/// <summary>
		/// Same procedure and results as deleteById, with the keys taken from the entity. A null
		/// entity throws inside the try and so reaches setError.
		/// </summary>
		public int delete(mapeo_pais mapeo_pais)
		{
		    SqlCommand cmd = null;
		    			try
			{
				cmd = getSqlCommandSP("sp_mapeo_paisDelete");
				cmd.Parameters.AddWithValue("@idPais", mapeo_pais.idPais);
				cmd.Parameters.AddWithValue("@Pais_Externo", mapeo_pais.Pais_Externo);
				return cmd.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				setError(ex, _message);
			}
			finally 
			{
				this.closeConnection();
				this.closeCmd(cmd);
				this.checkOK();
			}
			return -1;
		}

		/// <summary>
		/// Only the first row is read. Null means either no match or a caught exception.
		/// </summary>
		public mapeo_pais selectById(String idpais, String pais_externo)
		{
		    SqlDataReader dr = null;
		    SqlCommand cmd = null;
		    			try
			{
				cmd = getSqlCommandSP("sp_mapeo_paisLoadByPrimaryKey");
				cmd.Parameters.AddWithValue("@idPais", idpais);
				cmd.Parameters.AddWithValue("@Pais_Externo", pais_externo);
				dr = cmd.ExecuteReader();
				if (dr.Read())
				{
					return loadmapeo_pais(dr);
				}
				return null;
			}
			catch (Exception ex)
			{
				setError(ex, _message);
				return null;
			}
			finally 
			{
				this.closeConnection();
				this.closeCmd(cmd);
				this.closeDataReader(dr);
				this.checkOK();
			}
		}

		/// <summary>
		/// Uses the same procedure as selectById. False covers both no match and failure.
		/// </summary>
		public bool existById(String idpais, String pais_externo)
		{
		    SqlDataReader dr = null;
		    SqlCommand cmd = null;
		    			try
			{
				cmd = getSqlCommandSP("sp_mapeo_paisLoadByPrimaryKey");
				cmd.Parameters.AddWithValue("@idPais", idpais);
				cmd.Parameters.AddWithValue("@Pais_Externo", pais_externo);
				dr = cmd.ExecuteReader();
				if (dr.Read())
				{
					return true;
				}
				return false;
			}
			catch (Exception ex)
			{
				setError(ex, _message);
				return false;
			}
			finally 
			{
				this.closeConnection();
				this.closeCmd(cmd);
				this.closeDataReader(dr);
				this.checkOK();
			}
		}


		
		/// <summary>
		/// Needs idPais and Pais_Externo columns in the current row. A DBNull column leaves that
		/// property at its constructed value. Other values are stored through ToString.
		/// </summary>
		public mapeo_pais loadmapeo_pais(SqlDataReader dr)
		{
			mapeo_pais mapeo_pais = new mapeo_pais();
			if (!Convert.IsDBNull(dr["idPais"]))
			{
				mapeo_pais.idPais = dr["idPais"].ToString();
			}
			if (!Convert.IsDBNull(dr["Pais_Externo"]))
			{
				mapeo_pais.Pais_Externo = dr["Pais_Externo"].ToString();
			}
			return mapeo_pais;
		}

	}
}
