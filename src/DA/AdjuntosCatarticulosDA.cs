/*
 * Stores and retrieves attachment rows through a set of stored procedures, each row keyed by an
 * integer ID and carrying a catalog key, an article key, a file name, a description and a binary
 * payload. Every public method follows one pattern: take a command for a named procedure from the
 * base class, bind parameters, execute, map reader rows into entities, and in a finally block
 * close the connection, command and reader and call checkOK. Exceptions never leave a method; they
 * go to setError with _message and the method returns a fallback (-1, null, false or the list
 * built so far). Most read methods map rows with loadAdjuntosMinimoCatarticulos, which skips the
 * binary column; only selectById, and create through it, fill ArchivoBinario.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Alpha.CargaMasiva.Net.DAL.Entities;

namespace Alpha.CargaMasiva.Net.DAL.DA
{
	///<summary>
	///Clase AdjuntosCatarticulosDA
	///</summary>
	public class AdjuntosCatarticulosDA : Alpha.Persistence.Connection.DaoBase
	{
		#region INSERT OPERACIONES
		/// <summary>
		/// Inserts one attachment and returns its new ID, or -1 when the procedure reports failure
		/// or an exception is thrown. On success the generated ID is also written back into the
		/// entity passed in.
		/// </summary>
		public int insert(AdjuntosCatarticulos adjuntoscatarticulos)
		{
			SqlCommand command = null;

			try
			{
				command = getSqlCommandSP("sp_AdjuntosCatarticulosInsert");
				
				// @ID is output-only, so the entity's current ID is never sent. The procedure
				// fills this parameter with the generated key, which is read after execution.
				SqlParameter p_ID = command.Parameters.Add("@ID", SqlDbType.Int);
				p_ID.Direction = ParameterDirection.Output;
				command.Parameters.AddWithValue("@IdCatalogo", adjuntoscatarticulos.IdCatalogo);
				command.Parameters.AddWithValue("@IDARTICULO", adjuntoscatarticulos.IDARTICULO);
				command.Parameters.AddWithValue("@ArchivoNombre", adjuntoscatarticulos.ArchivoNombre);
				command.Parameters.AddWithValue("@Descripcion", adjuntoscatarticulos.Descripcion);
				command.Parameters.AddWithValue("@ArchivoBinario", adjuntoscatarticulos.ArchivoBinario);

				// The ReturnValue parameter picks up the integer the procedure RETURNs. Insert
				// treats zero or a negative value as success and any positive value as failure.
				SqlParameter p_return = command.Parameters.Add("@Return", SqlDbType.Int);
				p_return.Direction = ParameterDirection.ReturnValue;

				command.ExecuteNonQuery();
				// Example: if the procedure returns 3, "Error" is logged, the entity's ID is left
				// unchanged and -1 comes back. If it returns 0 and sets @ID to 42, execution falls
				// through, the entity's ID becomes 42 and 42 is returned.
				if (Convert.ToInt32(p_return.Value) > 0)
				{
				    Alpha.Util.Log.Logger.Error("Error");
				    return -1;
				}
				// The output value is only meaningful after ExecuteNonQuery has finished. It must
				// be read here, not before, or p_ID.Value would still be unset.
				adjuntoscatarticulos.ID = Convert.ToInt32(p_ID.Value);
				return adjuntoscatarticulos.ID;
			}
			catch (Exception ex)
			{
				// setError takes the exception together with _message. Control then leaves through
				// finally and reaches the -1 below, so callers see the same -1 as for a
				// procedure-reported failure.
				setError(ex, _message);
			}
			finally
			{
				// The finally block runs on success, on exception and after the early return
				// inside try. Cleanup therefore happens once on every path.
				closeConnection();
				closeCmd(command);
				checkOK();
			}
			// Only reached after an exception, because every path through try returns earlier.
			return -1;
		}
		#endregion

		#region UPDATE OPERACIONES
		/// <summary>
		/// Sends every field, including ID as the row selector, to the update procedure. Returns
		/// ExecuteNonQuery's count of affected rows, or -1 after an exception.
		/// </summary>
		public int update(AdjuntosCatarticulos adjuntoscatarticulos)
		{
			SqlCommand command = null;

			try
			{
				command = getSqlCommandSP("sp_AdjuntosCatarticulosUpdate");
				command.Parameters.AddWithValue("@ID", adjuntoscatarticulos.ID);
				command.Parameters.AddWithValue("@IdCatalogo", adjuntoscatarticulos.IdCatalogo);
				command.Parameters.AddWithValue("@IDARTICULO", adjuntoscatarticulos.IDARTICULO);
				command.Parameters.AddWithValue("@ArchivoNombre", adjuntoscatarticulos.ArchivoNombre);
				command.Parameters.AddWithValue("@Descripcion", adjuntoscatarticulos.Descripcion);
				command.Parameters.AddWithValue("@ArchivoBinario", adjuntoscatarticulos.ArchivoBinario);

				// The count is whatever SQL Server reports for the procedure. A value of 0 means
				// no row matched the ID. -1 is also what ExecuteNonQuery yields when row counting
				// is switched off, so a caller cannot tell that case apart from an error by value
				// alone.
				return command.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				setError(ex, _message);
			}
			finally
			{
				closeConnection();
				closeCmd(command);
				checkOK();
			}
			return -1;
		}
		#endregion

		#region SELECT BY OPERACIONES

		/// <summary>
		/// Each branch ends in selectAll(), so the form never narrows the result. A null form is
		/// accepted and gives the same full list.
		/// </summary>
		public List<AdjuntosCatarticulos> selectBy(Alpha.Util.Crud.ICRUD form)
		{
			if (form == null)
				return selectAll();
			else if (form.getID() == -1)
			{
				form.getID2();
			    return selectAll();
			}
			else
			{
				return selectAll();
			}
		}

		/// <summary>
		/// Returns the first attachment whose catalog key matches, or null when nothing matches or
		/// an exception occurs. The entity is built without the binary payload.
		/// </summary>
		public AdjuntosCatarticulos selectFirstByIdCatalogo(string idcatalogo)
		{
			SqlDataReader dr = null;
			SqlCommand command = null;
			AdjuntosCatarticulos adjuntoscatarticulos = null;

			try
			{
				// The dynamic-load procedure receives all six filter parameters. Each unused
				// filter is sent as DBNull.Value so that it is actually transmitted as SQL NULL. A
				// parameter whose value is a C# null is not sent at all.
				command = getSqlCommandSP("sp_AdjuntosCatarticulosLoadDynamically");
				command.Parameters.AddWithValue("@ID", DBNull.Value);
				command.Parameters.AddWithValue("@IdCatalogo", idcatalogo);
				command.Parameters.AddWithValue("@IDARTICULO", DBNull.Value);
				command.Parameters.AddWithValue("@ArchivoNombre", DBNull.Value);
				command.Parameters.AddWithValue("@Descripcion", DBNull.Value);
				command.Parameters.AddWithValue("@ArchivoBinario", DBNull.Value);

				dr = command.ExecuteReader();

				// Only the first row is read, even if the procedure returns several. The order of
				// rows is decided by the procedure.
				if (dr.Read())
					adjuntoscatarticulos = loadAdjuntosMinimoCatarticulos(dr);

				return adjuntoscatarticulos;
			}
			catch (Exception ex)
			{
				setError(ex, _message);
			}
			finally
			{
				closeConnection();
				closeCmd(command);
				closeDataReader(dr);
				checkOK();
			}
			return adjuntoscatarticulos;
		}

		/// <summary>
		/// Same query as selectFirstByIdCatalogo, but every returned row is mapped. The result is
		/// an empty list, never null, when there is no match.
		/// </summary>
		public List<AdjuntosCatarticulos> selectByIdCatalogo(string idcatalogo)
		{
			SqlDataReader dr = null;
			SqlCommand command = null;
			List<AdjuntosCatarticulos> listaadjuntoscatarticulos = new List<AdjuntosCatarticulos>();

			try
			{
				command = getSqlCommandSP("sp_AdjuntosCatarticulosLoadDynamically");
				command.Parameters.AddWithValue("@ID", DBNull.Value);
				command.Parameters.AddWithValue("@IdCatalogo", idcatalogo);
				command.Parameters.AddWithValue("@IDARTICULO", DBNull.Value);
				command.Parameters.AddWithValue("@ArchivoNombre", DBNull.Value);
				command.Parameters.AddWithValue("@Descripcion", DBNull.Value);
				command.Parameters.AddWithValue("@ArchivoBinario", DBNull.Value);

				dr = command.ExecuteReader();

				while (dr.Read())
				{
					AdjuntosCatarticulos adjuntoscatarticulos = loadAdjuntosMinimoCatarticulos(dr);
					listaadjuntoscatarticulos.Add(adjuntoscatarticulos);
				}

				// Because the list is filled row by row, a failure partway through leaves the rows
				// already read in the list. That partial list is what the final return hands back.
				return listaadjuntoscatarticulos;
			}
			catch (Exception ex)
			{
				setError(ex, _message);
			}
			finally
			{
				closeConnection();
				closeCmd(command);
				closeDataReader(dr);
				checkOK();
			}
			return listaadjuntoscatarticulos;
		}

		/// <summary>
		/// Runs the same query as selectByIdCatalogo and only checks whether one row arrives. No
		/// entity is mapped.
		/// </summary>
		public bool existByIdCatalogo(string idcatalogo)
		{
			SqlDataReader dr = null;
			SqlCommand command = null;

			try
			{
				command = getSqlCommandSP("sp_AdjuntosCatarticulosLoadDynamically");
				command.Parameters.AddWithValue("@ID", DBNull.Value);
				command.Parameters.AddWithValue("@IdCatalogo", idcatalogo);
				command.Parameters.AddWithValue("@IDARTICULO", DBNull.Value);
				command.Parameters.AddWithValue("@ArchivoNombre", DBNull.Value);
				command.Parameters.AddWithValue("@Descripcion", DBNull.Value);
				command.Parameters.AddWithValue("@ArchivoBinario", DBNull.Value);

				dr = command.ExecuteReader();

				// True as soon as the first row is readable. Errors are swallowed and also produce
				// false, so false can mean "no match" or "query failed".
				if (dr.Read())
					return true;

				return false;
			}
			catch (Exception ex)
			{
				setError(ex, _message);
				return false;
			}
			finally
			{
				closeConnection();
				closeCmd(command);
				closeDataReader(dr);
				checkOK();
			}
		}

		/// <summary>
		/// Article-key counterpart of selectFirstByIdCatalogo. It returns the first matching row
		/// without the binary payload, or null.
		/// </summary>
		public AdjuntosCatarticulos selectFirstByIDARTICULO(string idarticulo)
		{
			SqlDataReader dr = null;
			SqlCommand command = null;
			AdjuntosCatarticulos adjuntoscatarticulos = null;

			try
			{
				command = getSqlCommandSP("sp_AdjuntosCatarticulosLoadDynamically");
				command.Parameters.AddWithValue("@ID", DBNull.Value);
				command.Parameters.AddWithValue("@IdCatalogo", DBNull.Value);
				command.Parameters.AddWithValue("@IDARTICULO", idarticulo);
				command.Parameters.AddWithValue("@ArchivoNombre", DBNull.Value);
				command.Parameters.AddWithValue("@Descripcion", DBNull.Value);
				command.Parameters.AddWithValue("@ArchivoBinario", DBNull.Value);

				dr = command.ExecuteReader();

				if (dr.Read())
					adjuntoscatarticulos = loadAdjuntosMinimoCatarticulos(dr);

				return adjuntoscatarticulos;
			}
			catch (Exception ex)
			{
				setError(ex, _message);
			}
			finally
			{
				closeConnection();
				closeCmd(command);
				closeDataReader(dr);
				checkOK();
			}
			return adjuntoscatarticulos;
		}

		/// <summary>
		/// Returns every row whose article key matches, as a list that is empty, never null, when
		/// there is no match.
		/// </summary>
		public List<AdjuntosCatarticulos> selectByIDARTICULO(string idarticulo)
		{
			SqlDataReader dr = null;
			SqlCommand command = null;
			List<AdjuntosCatarticulos> listaadjuntoscatarticulos = new List<AdjuntosCatarticulos>();

			try
			{
				command = getSqlCommandSP("sp_AdjuntosCatarticulosLoadDynamically");
				command.Parameters.AddWithValue("@ID", DBNull.Value);
				command.Parameters.AddWithValue("@IdCatalogo", DBNull.Value);
				command.Parameters.AddWithValue("@IDARTICULO", idarticulo);
				command.Parameters.AddWithValue("@ArchivoNombre", DBNull.Value);
				command.Parameters.AddWithValue("@Descripcion", DBNull.Value);
				command.Parameters.AddWithValue("@ArchivoBinario", DBNull.Value);

				dr = command.ExecuteReader();

				while (dr.Read())
				{
					AdjuntosCatarticulos adjuntoscatarticulos = loadAdjuntosMinimoCatarticulos(dr);
					listaadjuntoscatarticulos.Add(adjuntoscatarticulos);
				}

				return listaadjuntoscatarticulos;
			}
			catch (Exception ex)
			{
				setError(ex, _message);
			}
			finally
			{
				closeConnection();
				closeCmd(command);
				closeDataReader(dr);
				checkOK();
			}
			return listaadjuntoscatarticulos;
		}

		/// <summary>
		/// True when at least one row matches the article key; false on no match or on an
		/// exception.
		/// </summary>
		public bool existByIDARTICULO(string idarticulo)
		{
			SqlDataReader dr = null;
			SqlCommand command = null;

			try
			{
				command = getSqlCommandSP("sp_AdjuntosCatarticulosLoadDynamically");
				command.Parameters.AddWithValue("@ID", DBNull.Value);
				command.Parameters.AddWithValue("@IdCatalogo", DBNull.Value);
				command.Parameters.AddWithValue("@IDARTICULO", idarticulo);
				command.Parameters.AddWithValue("@ArchivoNombre", DBNull.Value);
				command.Parameters.AddWithValue("@Descripcion", DBNull.Value);
				command.Parameters.AddWithValue("@ArchivoBinario", DBNull.Value);

				dr = command.ExecuteReader();

				if (dr.Read())
					return true;

				return false;
			}
			catch (Exception ex)
			{
				setError(ex, _message);
				return false;
			}
			finally
			{
				closeConnection();
				closeCmd(command);
				closeDataReader(dr);
				checkOK();
			}
		}

		/// <summary>
		/// Filters on both keys at once. Either key may be null, and a null key is sent as SQL
		/// NULL, like an unused filter. For example, (null, "A7") behaves like
		/// selectFirstByIDARTICULO("A7").
		/// </summary>
		public AdjuntosCatarticulos selectFirstBy(string idcatalogo, string idarticulo)
		{
			SqlDataReader dr = null;
			SqlCommand command = null;
			AdjuntosCatarticulos adjuntoscatarticulos = null;

			try
			{
				command = getSqlCommandSP("sp_AdjuntosCatarticulosLoadDynamically");
				command.Parameters.AddWithValue("@ID", DBNull.Value);
				// The explicit null check is needed because AddWithValue with a C# null leaves the
				// parameter unsent. Mapping null to DBNull.Value keeps the parameter present with
				// a NULL value.
				if (idcatalogo == null)
				    command.Parameters.AddWithValue("@IdCatalogo", DBNull.Value);
				else
				    command.Parameters.AddWithValue("@IdCatalogo", idcatalogo);
				if (idarticulo == null)
				    command.Parameters.AddWithValue("@IDARTICULO", DBNull.Value);
				else
				    command.Parameters.AddWithValue("@IDARTICULO", idarticulo);
				command.Parameters.AddWithValue("@ArchivoNombre", DBNull.Value);
				command.Parameters.AddWithValue("@Descripcion", DBNull.Value);
				command.Parameters.AddWithValue("@ArchivoBinario", DBNull.Value);

				dr = command.ExecuteReader();

				if (dr.Read())
					adjuntoscatarticulos = loadAdjuntosMinimoCatarticulos(dr);

				return adjuntoscatarticulos;
			}
			catch (Exception ex)
			{
				setError(ex, _message);
			}
			finally
			{
				closeConnection();
				closeCmd(command);
				closeDataReader(dr);
				checkOK();
			}
			return adjuntoscatarticulos;
		}

		/// <summary>
		/// List form of selectFirstBy: same null-to-DBNull handling for the two keys. It returns an
		/// empty list when nothing matches.
		/// </summary>
		public List<AdjuntosCatarticulos> selectBy(string idcatalogo, string idarticulo)
		{
			SqlCommand command = null;
			SqlDataReader dr = null;
			List<AdjuntosCatarticulos> listaadjuntoscatarticulos = new List<AdjuntosCatarticulos>();

			try
			{
				command = getSqlCommandSP("sp_AdjuntosCatarticulosLoadDynamically");
				command.Parameters.AddWithValue("@ID", DBNull.Value);
				if (idcatalogo == null)
				    command.Parameters.AddWithValue("@IdCatalogo", DBNull.Value);
				else
				    command.Parameters.AddWithValue("@IdCatalogo", idcatalogo);
				if (idarticulo == null)
				    command.Parameters.AddWithValue("@IDARTICULO", DBNull.Value);
				else
				    command.Parameters.AddWithValue("@IDARTICULO", idarticulo);
				command.Parameters.AddWithValue("@ArchivoNombre", DBNull.Value);
				command.Parameters.AddWithValue("@Descripcion", DBNull.Value);

				dr = command.ExecuteReader();

				while (dr.Read())
				{
					AdjuntosCatarticulos adjuntoscatarticulos = loadAdjuntosMinimoCatarticulos(dr);
					listaadjuntoscatarticulos.Add(adjuntoscatarticulos);
				}

				return listaadjuntoscatarticulos;
			}
			catch (Exception ex)
			{
				setError(ex, _message);
			}
			finally
			{
				closeConnection();
				closeCmd(command);
				closeDataReader(dr);
				checkOK();
			}
			return listaadjuntoscatarticulos;
		}

		/// <summary>
		/// Existence test over the same two-key filter. It returns false both when no row comes
		/// back and when the query throws.
		/// </summary>
		public bool existBy(string idcatalogo, string idarticulo)
		{
			SqlCommand command = null;
			SqlDataReader dr = null;

			try
			{
				command = getSqlCommandSP("sp_AdjuntosCatarticulosLoadDynamically");
				command.Parameters.AddWithValue("@ID", DBNull.Value);
				if (idcatalogo == null)
				    command.Parameters.AddWithValue("@IdCatalogo", DBNull.Value);
				else
				    command.Parameters.AddWithValue("@IdCatalogo", idcatalogo);
				if (idarticulo == null)
				    command.Parameters.AddWithValue("@IDARTICULO", DBNull.Value);
				else
				    command.Parameters.AddWithValue("@IDARTICULO", idarticulo);
				command.Parameters.AddWithValue("@ArchivoNombre", DBNull.Value);
				command.Parameters.AddWithValue("@Descripcion", DBNull.Value);
				command.Parameters.AddWithValue("@ArchivoBinario", DBNull.Value);

				dr = command.ExecuteReader();

				if (dr.Read())
					return true;

				return false;
			}
			catch (Exception ex)
			{
				setError(ex, _message);
				return false;
			}
			finally
			{
				closeConnection();
				closeCmd(command);
				closeDataReader(dr);
				checkOK();
			}
		}
		#endregion

		#region SEARCH BY OPERACIONES

		/// <summary>
		/// The search methods mirror the select methods but call the search procedure instead of
		/// the dynamic-load one. How a key is matched there is decided inside that procedure. This
		/// one returns the first row or null.
		/// </summary>
		public AdjuntosCatarticulos searchFirstByIdCatalogo(string idcatalogo)
		{
			SqlDataReader dr = null;
			SqlCommand command = null;
			AdjuntosCatarticulos adjuntoscatarticulos = null;

			try
			{
				command = getSqlCommandSP("sp_AdjuntosCatarticulosLoadSearch");
				command.Parameters.AddWithValue("@ID", DBNull.Value);
				command.Parameters.AddWithValue("@IdCatalogo", idcatalogo);
				command.Parameters.AddWithValue("@IDARTICULO", DBNull.Value);
				command.Parameters.AddWithValue("@ArchivoNombre", DBNull.Value);
				command.Parameters.AddWithValue("@Descripcion", DBNull.Value);
				command.Parameters.AddWithValue("@ArchivoBinario", DBNull.Value);

				dr = command.ExecuteReader();

				if (dr.Read())
					adjuntoscatarticulos = loadAdjuntosMinimoCatarticulos(dr);

				return adjuntoscatarticulos;
			}
			catch (Exception ex)
			{
				setError(ex, _message);
			}
			finally
			{
				closeConnection();
				closeCmd(command);
				closeDataReader(dr);
				checkOK();
			}
			return adjuntoscatarticulos;
		}

		/// <summary>
		/// Returns every row the search procedure yields for the catalog key, mapped without the
		/// binary payload.
		/// </summary>
		public List<AdjuntosCatarticulos> searchByIdCatalogo(string idcatalogo)
		{
			SqlDataReader dr = null;
			SqlCommand command = null;
			List<AdjuntosCatarticulos> listaadjuntoscatarticulos = new List<AdjuntosCatarticulos>();

			try
			{
				command = getSqlCommandSP("sp_AdjuntosCatarticulosLoadSearch");
				command.Parameters.AddWithValue("@ID", DBNull.Value);
				command.Parameters.AddWithValue("@IdCatalogo", idcatalogo);
				command.Parameters.AddWithValue("@IDARTICULO", DBNull.Value);
				command.Parameters.AddWithValue("@ArchivoNombre", DBNull.Value);
				command.Parameters.AddWithValue("@Descripcion", DBNull.Value);
				command.Parameters.AddWithValue("@ArchivoBinario", DBNull.Value);

				dr = command.ExecuteReader();

				while (dr.Read())
				{
					AdjuntosCatarticulos adjuntoscatarticulos = loadAdjuntosMinimoCatarticulos(dr);
					listaadjuntoscatarticulos.Add(adjuntoscatarticulos);
				}

				return listaadjuntoscatarticulos;
			}
			catch (Exception ex)
			{
				setError(ex, _message);
			}
			finally
			{
				closeConnection();
				closeCmd(command);
				closeDataReader(dr);
				checkOK();
			}
			return listaadjuntoscatarticulos;
		}

		/// <summary>
		/// First search hit for the article key, or null when there is none or on error.
		/// </summary>
		public AdjuntosCatarticulos searchFirstByIDARTICULO(string idarticulo)
		{
			SqlDataReader dr = null;
			SqlCommand command = null;
			AdjuntosCatarticulos adjuntoscatarticulos = null;

			try
			{
				command = getSqlCommandSP("sp_AdjuntosCatarticulosLoadSearch");
				command.Parameters.AddWithValue("@ID", DBNull.Value);
				command.Parameters.AddWithValue("@IdCatalogo", DBNull.Value);
				command.Parameters.AddWithValue("@IDARTICULO", idarticulo);
				command.Parameters.AddWithValue("@ArchivoNombre", DBNull.Value);
				command.Parameters.AddWithValue("@Descripcion", DBNull.Value);
				command.Parameters.AddWithValue("@ArchivoBinario", DBNull.Value);

				dr = command.ExecuteReader();

				if (dr.Read())
					adjuntoscatarticulos = loadAdjuntosMinimoCatarticulos(dr);

				return adjuntoscatarticulos;
			}
			catch (Exception ex)
			{
				setError(ex, _message);
			}
			finally
			{
				closeConnection();
				closeCmd(command);
				closeDataReader(dr);
				checkOK();
			}
			return adjuntoscatarticulos;
		}

		/// <summary>
		/// All search hits for the article key. The list is empty when there are none and holds the
		/// rows read so far if reading fails midway.
		/// </summary>
		public List<AdjuntosCatarticulos> searchByIDARTICULO(string idarticulo)
		{
			SqlDataReader dr = null;
			SqlCommand command = null;
			List<AdjuntosCatarticulos> listaadjuntoscatarticulos = new List<AdjuntosCatarticulos>();

			try
			{
				command = getSqlCommandSP("sp_AdjuntosCatarticulosLoadSearch");
				command.Parameters.AddWithValue("@ID", DBNull.Value);
				command.Parameters.AddWithValue("@IdCatalogo", DBNull.Value);
				command.Parameters.AddWithValue("@IDARTICULO", idarticulo);
				command.Parameters.AddWithValue("@ArchivoNombre", DBNull.Value);
				command.Parameters.AddWithValue("@Descripcion", DBNull.Value);
				command.Parameters.AddWithValue("@ArchivoBinario", DBNull.Value);

				dr = command.ExecuteReader();

				while (dr.Read())
				{
					AdjuntosCatarticulos adjuntoscatarticulos = loadAdjuntosMinimoCatarticulos(dr);
					listaadjuntoscatarticulos.Add(adjuntoscatarticulos);
				}

				return listaadjuntoscatarticulos;
			}
			catch (Exception ex)
			{
				setError(ex, _message);
			}
			finally
			{
				closeConnection();
				closeCmd(command);
				closeDataReader(dr);
				checkOK();
			}
			return listaadjuntoscatarticulos;
		}

		/// <summary>
		/// First search hit when filtering on both keys. A null key is sent as SQL NULL, so passing
		/// only one key searches on that key alone.
		/// </summary>
		public AdjuntosCatarticulos searchFirstBy(string idcatalogo, string idarticulo)
		{
			SqlDataReader dr = null;
			SqlCommand command = null;
			AdjuntosCatarticulos adjuntoscatarticulos = null;

			try
			{
				command = getSqlCommandSP("sp_AdjuntosCatarticulosLoadSearch");
				command.Parameters.AddWithValue("@ID", DBNull.Value);
				if (idcatalogo == null)
				    command.Parameters.AddWithValue("@IdCatalogo", DBNull.Value);
				else
				    command.Parameters.AddWithValue("@IdCatalogo", idcatalogo);
				if (idarticulo == null)
				    command.Parameters.AddWithValue("@IDARTICULO", DBNull.Value);
				else
				    command.Parameters.AddWithValue("@IDARTICULO", idarticulo);
				command.Parameters.AddWithValue("@ArchivoNombre", DBNull.Value);
				command.Parameters.AddWithValue("@Descripcion", DBNull.Value);
				command.Parameters.AddWithValue("@ArchivoBinario", DBNull.Value);

				dr = command.ExecuteReader();

				if (dr.Read())
					adjuntoscatarticulos = loadAdjuntosMinimoCatarticulos(dr);

				return adjuntoscatarticulos;
			}
			catch (Exception ex)
			{
				setError(ex, _message);
			}
			finally
			{
				closeConnection();
				closeCmd(command);
				closeDataReader(dr);
				checkOK();
			}
			return adjuntoscatarticulos;
		}

		/// <summary>
		/// List form of searchFirstBy with the same handling of null keys.
		/// </summary>
		public List<AdjuntosCatarticulos> searchBy(string idcatalogo, string idarticulo)
		{
			SqlCommand command = null;
			SqlDataReader dr = null;
			List<AdjuntosCatarticulos> listaadjuntoscatarticulos = new List<AdjuntosCatarticulos>();

			try
			{
				command = getSqlCommandSP("sp_AdjuntosCatarticulosLoadSearch");
				command.Parameters.AddWithValue("@ID", DBNull.Value);
				if (idcatalogo == null)
				    command.Parameters.AddWithValue("@IdCatalogo", DBNull.Value);
				else
				    command.Parameters.AddWithValue("@IdCatalogo", idcatalogo);
				if (idarticulo == null)
				    command.Parameters.AddWithValue("@IDARTICULO", DBNull.Value);
				else
				    command.Parameters.AddWithValue("@IDARTICULO", idarticulo);
				command.Parameters.AddWithValue("@ArchivoNombre", DBNull.Value);
				command.Parameters.AddWithValue("@Descripcion", DBNull.Value);

				dr = command.ExecuteReader();

				while (dr.Read())
				{
					AdjuntosCatarticulos adjuntoscatarticulos = loadAdjuntosMinimoCatarticulos(dr);
					listaadjuntoscatarticulos.Add(adjuntoscatarticulos);
				}

				return listaadjuntoscatarticulos;
			}
			catch (Exception ex)
			{
				setError(ex, _message);
			}
			finally
			{
				closeConnection();
				closeCmd(command);
				closeDataReader(dr);
				checkOK();
			}
			return listaadjuntoscatarticulos;
		}
		#endregion

		#region CREATE
		/// <summary>
		/// Inserts a row built from loose values and returns the stored row as reloaded by
		/// selectById, including the binary payload. It returns null when the procedure reports a
		/// positive return value, when the reload finds nothing, or on an exception.
		/// </summary>
		public AdjuntosCatarticulos create(int id, string idcatalogo, string idarticulo, string archivonombre, string descripcion, byte[] archivobinario)
		{
			SqlCommand command = null;

			try
			{
				command = getSqlCommandSP("sp_AdjuntosCatarticulosInsert");
				
				// As in insert, @ID is output-only, so the key is generated by the procedure. The
				// id argument is not sent.
				SqlParameter p_ID = command.Parameters.Add("@ID", SqlDbType.Int);
				p_ID.Direction = ParameterDirection.Output;
				command.Parameters.AddWithValue("@IdCatalogo", idcatalogo);
				command.Parameters.AddWithValue("@IDARTICULO", idarticulo);
				command.Parameters.AddWithValue("@ArchivoNombre", archivonombre);
				command.Parameters.AddWithValue("@Descripcion", descripcion);
				command.Parameters.AddWithValue("@ArchivoBinario", archivobinario);

				SqlParameter p_return = command.Parameters.Add("@Return", SqlDbType.Int);
				p_return.Direction = ParameterDirection.ReturnValue;

				command.ExecuteNonQuery();
				// Same success rule as insert: a positive RETURN value is a failure, so it logs
				// "Error" and gives null instead of -1.
				if (Convert.ToInt32(p_return.Value) > 0)
				{
				    Alpha.Util.Log.Logger.Error("Error");
				    return null;
				}
				// The reload is a second round trip through selectById, which manages its own
				// command and reader. A reload exception goes to selectById's setError and comes
				// back here as null, not as a thrown exception.
				return selectById(Convert.ToInt32(p_ID.Value));
			}
			catch (Exception ex)
			{
				setError(ex, _message);
			}
			finally
			{
				closeConnection();
				closeCmd(command);
				checkOK();
			}
			return null;
		}
		#endregion

		#region DYNAMIC
		/// <summary>
		/// Passes all six values straight to the dynamic-load procedure without translating null to
		/// DBNull.Value. The int id is always sent as a number, so how 0 or other values act as
		/// filters depends on the procedure.
		/// </summary>
		public List<AdjuntosCatarticulos> selectBy(int id, string idcatalogo, string idarticulo, string archivonombre, string descripcion, byte[] archivobinario)
		{
			SqlCommand command = null;
			SqlDataReader dr = null;
			List<AdjuntosCatarticulos> listaadjuntoscatarticulos = new List<AdjuntosCatarticulos>();

			try
			{
				command = getSqlCommandSP("sp_AdjuntosCatarticulosLoadDynamically");
				command.Parameters.AddWithValue("@ID", id);
				command.Parameters.AddWithValue("@IdCatalogo", idcatalogo);
				command.Parameters.AddWithValue("@IDARTICULO", idarticulo);
				command.Parameters.AddWithValue("@ArchivoNombre", archivonombre);
				command.Parameters.AddWithValue("@Descripcion", descripcion);
				command.Parameters.AddWithValue("@ArchivoBinario", archivobinario);

				dr = command.ExecuteReader();

				while (dr.Read())
				{
					AdjuntosCatarticulos adjuntoscatarticulos = loadAdjuntosMinimoCatarticulos(dr);
					listaadjuntoscatarticulos.Add(adjuntoscatarticulos);
				}

				return listaadjuntoscatarticulos;
			}
			catch (Exception ex)
			{
				setError(ex, _message);
			}
			finally
			{
				closeConnection();
				closeCmd(command);
				closeDataReader(dr);
				checkOK();
			}
			return listaadjuntoscatarticulos;
		}
		#endregion

		#region SQL SELECT ALL
		/// <summary>
		/// Loads every row through the load-all procedure, with no parameters. Rows are mapped
		/// without the binary payload, so a large table does not pull every file into memory.
		/// </summary>
		public List<AdjuntosCatarticulos> selectAll()
		{
			SqlDataReader dr = null;
			SqlCommand command = null;
			List<AdjuntosCatarticulos> listaadjuntoscatarticulos = new List<AdjuntosCatarticulos>();

			try
			{
				command = getSqlCommandSP("sp_AdjuntosCatarticulosLoadAll");

				dr = command.ExecuteReader();

				while (dr.Read())
				{
					AdjuntosCatarticulos adjuntoscatarticulos = loadAdjuntosMinimoCatarticulos(dr);
					listaadjuntoscatarticulos.Add(adjuntoscatarticulos);
				}

				return listaadjuntoscatarticulos;
			}
			catch (Exception ex)
			{
				setError(ex, _message);
			}
			finally
			{
				closeConnection();
				closeCmd(command);
				closeDataReader(dr);
				checkOK();
			}
			return listaadjuntoscatarticulos;
		}
		#endregion

		#region DELETE
		/// <summary>
		/// Deletes by key and returns the affected row count: 0 when the ID does not exist, -1
		/// after an exception.
		/// </summary>
		public int deleteById(int id)
		{
			SqlCommand command = null;

			try
			{
				command = getSqlCommandSP("sp_AdjuntosCatarticulosDelete");
				command.Parameters.AddWithValue("@ID", id);

				return command.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				setError(ex, _message);
			}
			finally
			{
				closeConnection();
				closeCmd(command);
				checkOK();
			}
			return -1;
		}

		/// <summary>
		/// Same as deleteById, but reads the key from the entity. Only ID is used; the other fields
		/// are ignored.
		/// </summary>
		public int delete(AdjuntosCatarticulos adjuntoscatarticulos)
		{
			SqlCommand command = null;

			try
			{
				command = getSqlCommandSP("sp_AdjuntosCatarticulosDelete");
				command.Parameters.AddWithValue("@ID", adjuntoscatarticulos.ID);

				return command.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				setError(ex, _message);
			}
			finally
			{
				closeConnection();
				closeCmd(command);
				checkOK();
			}
			return -1;
		}
		#endregion

		#region SELECT BY PRIMARY KEY
		/// <summary>
		/// The only read that maps rows with the full loader, so the result includes
		/// ArchivoBinario. It returns null when the key is not found or when an exception occurs.
		/// </summary>
		public AdjuntosCatarticulos selectById(int id)
		{
			SqlDataReader dr = null;
			SqlCommand command = null;

			try
			{
				command = getSqlCommandSP("sp_AdjuntosCatarticulosLoadByPrimaryKey");
				command.Parameters.AddWithValue("@ID", id);

				dr = command.ExecuteReader();

				// Returning from inside try still runs finally, so the reader is closed after the
				// entity has been fully built from it.
				if (dr.Read())
					return loadAdjuntosCatarticulos(dr);

				return null;
			}
			catch (Exception ex)
			{
				setError(ex, _message);
			}
			finally
			{
				closeConnection();
				closeCmd(command);
				closeDataReader(dr);
				checkOK();
			}
			return null;
		}

		/// <summary>
		/// Key-existence check against the primary-key procedure. It reads no columns, and an
		/// exception gives false.
		/// </summary>
		public bool existById(int id)
		{
			SqlDataReader dr = null;
			SqlCommand command = null;

			try
			{
				command = getSqlCommandSP("sp_AdjuntosCatarticulosLoadByPrimaryKey");
				command.Parameters.AddWithValue("@ID", id);

				dr = command.ExecuteReader();

				if (dr.Read())
					return true;

				return false;
			}
			catch (Exception ex)
			{
				setError(ex, _message);
				return false;
			}
			finally
			{
				closeConnection();
				closeCmd(command);
				closeDataReader(dr);
				checkOK();
			}
		}
		#endregion

		#region loadAdjuntos OPERACIONES
		/// <summary>
		/// Maps the current reader row into a new entity, skipping ArchivoBinario, which keeps its
		/// default value. A NULL column leaves the matching property at its default. The reader
		/// must expose all five named columns, or the indexer throws and the calling method's catch
		/// handles it.
		/// </summary>
		public AdjuntosCatarticulos loadAdjuntosMinimoCatarticulos(SqlDataReader dr)
		{
			AdjuntosCatarticulos adjuntoscatarticulos = new AdjuntosCatarticulos();
			if (!Convert.IsDBNull(dr["ID"]))
				adjuntoscatarticulos.ID = Convert.ToInt32(dr["ID"]);
			if (!Convert.IsDBNull(dr["IdCatalogo"]))
				adjuntoscatarticulos.IdCatalogo = dr["IdCatalogo"].ToString();
			if (!Convert.IsDBNull(dr["IDARTICULO"]))
				adjuntoscatarticulos.IDARTICULO = dr["IDARTICULO"].ToString();
			if (!Convert.IsDBNull(dr["ArchivoNombre"]))
				adjuntoscatarticulos.ArchivoNombre = dr["ArchivoNombre"].ToString();
			if (!Convert.IsDBNull(dr["Descripcion"]))
				adjuntoscatarticulos.Descripcion = dr["Descripcion"].ToString();

			return adjuntoscatarticulos;
		}

		/// <summary>
		/// Full mapping used by selectById: the same five columns as loadAdjuntosMinimoCatarticulos
		/// plus the binary payload. The reader must therefore also contain an ArchivoBinario
		/// column.
		/// </summary>
		public AdjuntosCatarticulos loadAdjuntosCatarticulos(SqlDataReader dr)
		{
			AdjuntosCatarticulos adjuntoscatarticulos = new AdjuntosCatarticulos();
			if (!Convert.IsDBNull(dr["ID"]))
				adjuntoscatarticulos.ID = Convert.ToInt32(dr["ID"]);
			if (!Convert.IsDBNull(dr["IdCatalogo"]))
				adjuntoscatarticulos.IdCatalogo = dr["IdCatalogo"].ToString();
			if (!Convert.IsDBNull(dr["IDARTICULO"]))
				adjuntoscatarticulos.IDARTICULO = dr["IDARTICULO"].ToString();
			if (!Convert.IsDBNull(dr["ArchivoNombre"]))
				adjuntoscatarticulos.ArchivoNombre = dr["ArchivoNombre"].ToString();
			if (!Convert.IsDBNull(dr["Descripcion"]))
				adjuntoscatarticulos.Descripcion = dr["Descripcion"].ToString();
			// The cast requires the column to come back as varbinary data. A NULL payload leaves
			// ArchivoBinario at its default rather than setting an empty array.
			if (!Convert.IsDBNull(dr["ArchivoBinario"]))
				adjuntoscatarticulos.ArchivoBinario = (byte[])dr["ArchivoBinario"];
			return adjuntoscatarticulos;
		}
		#endregion
	}
}
