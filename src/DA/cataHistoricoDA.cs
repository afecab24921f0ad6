/*
 * Appends one row to the CataHistorico table that records a change to an article within a catalog.
 * The row is stamped with the local current time and the Windows account running the process. Only
 * SQL Server connections write anything, and exceptions go to the inherited setError instead of
 * being thrown.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Alpha.CargaMasiva.Net.DAL.Entities;
using Alpha.DamNet;
using Alpha.Util.Crud;
using Alpha.DamNetOle;
using Alpha.Util;
using System.Security.Principal;

namespace Alpha.CargaMasiva.Net.DAL.DA
{
    public class cataHistoricoDA : DaoVersatil
    {
        public void grabar(string idCatalogo,string idArticulo,string observaciones)
        {
            try
            {
                // There is no Access branch, so for any other connection type the call returns
                // without touching the database.
                if (tipoConexion == Tipos.SQLSERVER)
                {
                    using (IDbConnection conn = createConnection())
                    {
                        using (IDbCommand command = conn.CreateCommand())
                        {
                            command.CommandText = 
                                @"INSERT INTO [dbo].[CataHistorico] ([IDCatalogo],[IDArticulo],[FechaModificacion],[Usuario]
                        ,[Observaciones]) VALUES (@IdCatalogo,@IdArticulo,@FechaModificacion,@Usuario,@Observaciones)";

                            command.AgregarParametro("@IdCatalogo",  idCatalogo);
                            command.AgregarParametro("@IdArticulo",  idArticulo);
                            command.AgregarParametro("@FechaModificacion", DateTime.Now);
                            // The user recorded is the process's Windows identity name, not a
                            // value supplied by the caller.
                            command.AgregarParametro("@Usuario", WindowsIdentity.GetCurrent().Name);
                            // A null observation is stored as an empty string.
                            command.AgregarParametro("@Observaciones", observaciones??"");
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed here, and the message passed on names the article and
                // catalog so the failed write can be traced.
                base.setError(ex, "Error al grabar cambio en articulo " + idArticulo + " del catalogo " + idCatalogo);
            }
        }
    }
}
