/*
 * Builds the LNA change report for one catalog. Each public method first refreshes the annex
 * columns of catarticulos through ActualizarLNA, using the connection from getSqlConnection. It
 * then runs a report stored procedure on that same connection and maps each row with
 * loadfilaReporte. The refresh is a side effect of reading either report. The finally blocks call
 * closeConnection and checkOK whether a list or null was returned.
 */
using System;
using System.Data;
using Alpha.CargaMasiva.Net.DAL.Entities;
using Alpha.Persistence.Connection;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace Alpha.CargaMasiva.Net.DAL.DA
{
    public class ReporteLNADA : DaoBase
    {
        /// <summary>
        /// tieneLNA becomes 1 when the article's ncm finds a row in LNAPosicionesRes5 through the
        /// LEFT JOIN, and 0 otherwise. Because unchanged rows are skipped, a second report call
        /// right after the first leaves anexoLNAanterior as the first call set it.
        /// </summary>
        private void ActualizarLNA(string idCatalogo, SqlConnection connection)
        {
            using (SqlCommand cmd = connection.CreateCommand())
            {
                // The previous annex is copied into anexoLNAanterior before anexoLNA is
                // overwritten, so the report can show both values. Rows whose annex has not
                // changed are skipped; ISNULL lets a NULL annex on either side count as a change.
                cmd.CommandText = @"UPDATE [catarticulos] SET anexoLNAanterior = anexoLNA,
                        tieneLNA = CASE WHEN posicion IS NULL THEN 0 ELSE 1 END, anexoLNA = anexo 
                        FROM catarticulos LEFT JOIN LNAPosicionesRes5 ON ncm = posicion
                        WHERE IdCatalogo=@IdCatalogo AND isnull(anexo,'')!=isnull(anexoLNA,'')";
                cmd.Parameters.AddWithValue("@IdCatalogo", idCatalogo);
                cmd.ExecuteNonQuery();
            }
        }
        
        public List<FilaReporteLNA> ArticulosConCambios(string idCatalogo)
        {
            try
            {
                SqlConnection sql = getSqlConnection();
                // The update runs before the procedure so the report reads the refreshed anexoLNA
                // and anexoLNAanterior values.
                ActualizarLNA(idCatalogo, sql);

                List<FilaReporteLNA> l = new List<FilaReporteLNA>();
                using (SqlCommand cmd = new SqlCommand("sp_ReporteLNAConCambios", sql))
	            {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@IdCatalogo", idCatalogo);
		            using (SqlDataReader dr = cmd.ExecuteReader())                
	                {
                        while (dr.Read())
                        {
                            l.Add(loadfilaReporte(dr));
                        }
                        return l;
                    }
	            }
            }
            catch (Exception ex)
            {
                setError(ex, _message);
                // Errors return null, not an empty list.
                return null;
            }
            finally
            {
                closeConnection();
                checkOK();
            }
        }

        public List<FilaReporteLNA> Articulos(string idCatalogo)
        {
            try
            {
                SqlConnection sql = getSqlConnection();
                // Same order as ArticulosConCambios: the annexes are refreshed before
                // sp_ReporteLNA runs.
                ActualizarLNA(idCatalogo, sql);
                
                List<FilaReporteLNA> l = new List<FilaReporteLNA>();
                using (SqlCommand cmd = new SqlCommand("sp_ReporteLNA", sql))
	            {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@IdCatalogo", idCatalogo);
		            using (SqlDataReader dr = cmd.ExecuteReader())                
	                {
                        while (dr.Read())
                        {
                            l.Add(loadfilaReporte(dr));
                        }
                        return l;
                    }
	            }
            }
            catch (Exception ex)
            {
                setError(ex, _message);
                return null;
            }
            finally
            {
                closeConnection();
                checkOK();
            }
        }

        public FilaReporteLNA loadfilaReporte(IDataReader dr)
        {
            FilaReporteLNA item = new FilaReporteLNA();
            if (!Convert.IsDBNull(dr["IDARTICULO"]))
            {
                item.IdArticulo = dr["IDARTICULO"].ToString();
            }
            // Convert.ToString turns a NULL annex into an empty string, so both NULL and empty are
            // shown as "No tiene LNA".
            string aActual = Convert.ToString(dr["anexoLNA"]);
            string aAnterior = Convert.ToString(dr["anexoLNAanterior"]);
            if (string.IsNullOrEmpty(aActual))
            {
                item.AnexoActual = "No tiene LNA";
            }
            else
            {
                item.AnexoActual = aActual;
            }
            if (string.IsNullOrEmpty(aAnterior))
            {
                item.AnexoAnterior = "No tiene LNA";
            }
            else
            {
                item.AnexoAnterior = aAnterior;
            }
            
            item.Unidad = Convert.ToString(dr["Descripcion"]);
            item.Nomenclador = Convert.ToString(dr["ncm"]);
            return item;
        }

    }
}
