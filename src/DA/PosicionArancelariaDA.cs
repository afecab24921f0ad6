/*
 * Reads the tariff-position data used by the bulk load. It looks positions up in the ncm table,
 * maintains the wildcard (Comodin=1) rows of LNAPosicionesRes5, and copies each position's
 * interventions onto loaded articles. SelectByPosicion and SelectAll share one projection that
 * composes the position text, joins the description columns and computes four 0/1 flags with
 * EXISTS subqueries, which loadPosicion turns into a PosicionArancelaria. The read methods pass
 * errors to setError and return a sentinel, while the three wildcard-writing methods let
 * exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Alpha.CargaMasiva.Net.DAL.Entities;
using Alpha.DamNet;
using System.Linq;
using System.Globalization;

namespace Alpha.CargaMasiva.Net.DAL.DA
{
    public class PosicionArancelariaDA : DaoVersatil
    {
        public List<string> SeleccionarNCMComodines()
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = "select posicion from LNAPosicionesRes5 where Comodin=1";
                        List<string> ncms = new List<string>();
                        using (IDataReader dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                ncms.Add(Convert.ToString(dr["posicion"]));

                            }
                            return ncms;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex, "");
                // Unlike most readers here, an error returns null rather than an empty list, so
                // callers need a null check.
                return null;
            }
        }

        public bool ExisteComodin(string comodin)
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand cmd = connection.CreateCommand())
                    {
                        // Counts only wildcard rows, so a non-wildcard row with the same posicion
                        // is not counted.
                        cmd.CommandText = "select count(*) from LNAPosicionesRes5 where posicion=@comodin and Comodin=1";
                        cmd.AgregarParametro("@comodin", comodin);

                        using (IDataReader dr = cmd.ExecuteReader())
                        {
                            if (dr.Read())
                            {
                                // count(*) with no GROUP BY yields exactly one row, and any count
                                // above zero means the wildcard exists.
                                return Convert.ToInt32(dr[0]) > 0;                                
                            }
                            return false;
                        }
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
        /// No try/catch here, so database errors reach the caller. ExisteComodin can be called
        /// first to avoid inserting the same wildcard twice.
        /// </summary>
        public void AgregarComodin(string comodin)
        {
            using (IDbConnection connection = createConnection())
            {
                using (IDbCommand cmd = connection.CreateCommand())
                {
                        // The VALUES list names no columns, so it depends on the table's column
                        // order: the wildcard text goes first, NULL second and 1 third.
                        cmd.CommandText = "insert into LNAPosicionesRes5 values (@comodin,null,1)";
                        cmd.AgregarParametro("@comodin", comodin);

                        cmd.ExecuteNonQuery();
                    }
             }
        }

        public void ModificarComodin(string comodinAModificar, string nuevoComodin)
        {
            using (IDbConnection connection = createConnection())
            {
                using (IDbCommand cmd = connection.CreateCommand())
                {
                    // Only wildcard rows are renamed. If comodinAModificar matches none, nothing
                    // changes and no error is raised.
                    cmd.CommandText = "update LNAPosicionesRes5 set posicion=@comodinNuevo where posicion=@comodinViejo and Comodin=1";
                    cmd.AgregarParametro("@comodinNuevo", nuevoComodin);
                    cmd.AgregarParametro("@comodinViejo", comodinAModificar);

                    cmd.ExecuteNonQuery();
                }
            }
        }

        public void EliminarComodin(string comodin)
        {
            using (IDbConnection connection = createConnection())
            {
                using (IDbCommand cmd = connection.CreateCommand())
                {
                    // The Comodin=1 condition keeps ordinary positions that have the same text
                    // from being deleted.
                    cmd.CommandText = "delete from LNAPosicionesRes5 where posicion=@comodin and Comodin=1";
                    cmd.AgregarParametro("@comodin", comodin);

                    cmd.ExecuteNonQuery();
                }
            }
        }

        public void CargarIntervencionesNcm(IEnumerable<Icarticulos_vista_resultado> articulos)
        {            
            // Articles are grouped by ncm so each distinct position is queried once. For example,
            // five articles spread over two ncm values cost two lookups, and every article in a
            // group gets the same comma-joined string.
            foreach (var a in articulos.GroupBy(a => a.ncm))
	        {
                PosicionArancelaria AEncontrada = SelectByPosicion(a.Key);
                // When the position is not found, has an unsupported length or the lookup fails,
                // the articles keep their existing intervencionesNcm.
                if(AEncontrada != null)
                {
                    string intervenciones = string.Join(",", AEncontrada.GetIntervenciones().ToArray());
                    foreach (Icarticulos_vista_resultado b in a)
                    {
                        b.intervencionesNcm = intervenciones;
                    }
                    
                }
	        }
        }       

        public PosicionArancelaria SelectByPosicion(string Posicion)
        {
            if (string.IsNullOrEmpty(Posicion)) return null;
            string parte1, parte2, parte3 = null;
            // Only 14- and 15-character inputs are accepted. Characters 0–9 become [001],
            // character 10 is skipped, 11–13 become [002], and in the 15-character form character
            // 14 becomes [003]. Any other length returns null without querying.
            if (Posicion.Length == 15)
            {
                parte1 = Posicion.Substring(0,10);
                parte2 = Posicion.Substring(11, 3);
                parte3 = Posicion.Substring(14, 1);
            }
            else if (Posicion.Length == 14)
            {
                parte1 = Posicion.Substring(0,10);
                parte2 = Posicion.Substring(11, 3);
            }
            else
            {
                return null;
            }
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand cmd = connection.CreateCommand())
                    {
                        // Posicion is rebuilt as [001] + '.' + [002] + [003]. LNA is set when any
                        // LNAPosicionesRes5 row has that position, wildcard or not. DJCP compares
                        // only the first ten characters of DJCP.ncm with [001], while DUMPING and
                        // BDCapital need the full composed position.
                        var query = @"Select [001] + '.' + [002] + [003] as Posicion,
                    [004] + [005] + [006] + [007] + [008] + [009] + [010] as Descripcion,
                    [052],[019],
                    CASE WHEN EXISTS(SELECT * FROM LNAPosicionesRes5 AS l WHERE l.posicion=([001]+'.'+[002]+[003])) THEN 1 ELSE 0 END AS LNA,
                    CASE WHEN EXISTS(SELECT * FROM DJCP AS d WHERE left(d.ncm,10)=[001]) THEN 1 ELSE 0 END AS DJCP,
                    CASE WHEN EXISTS(SELECT * FROM NCM_DUMPING AS nd WHERE nd.ncm=([001]+'.'+[002]+[003])) THEN 1 ELSE 0 END AS DUMPING,
                    CASE WHEN EXISTS(SELECT * FROM NCM_BienDeCapital AS bk WHERE bk.ncm=([001]+'.'+[002]+[003])) THEN 1 ELSE 0 END AS BDCapital
                     from ncm where [001]=@ncm1 and [002]=@ncm2";

                        // Without parte3 the query matches every [003] under the same [001] and
                        // [002].
                        if (parte3 != null) //si parte3 es distinta de null tambien valido por parte 3
                        {
                            query += " and [003]=@ncm3";
                        }
                        cmd.CommandText = query;
                        cmd.AgregarParametro("@ncm1", parte1);
                        cmd.AgregarParametro("@ncm2", parte2);
                        if (parte3 != null)
                        {
                            cmd.AgregarParametro("@ncm3", parte3);
                        }
                        IDataReader dr = cmd.ExecuteReader();
                        // Only the first row is loaded. With a 14-character input several rows can
                        // match, and since there is no ORDER BY, the database decides which one
                        // comes first.
                        if (dr.Read())
                        {
                            return loadPosicion(dr);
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

        public List<PosicionArancelaria> SelectAll()
        {
            // Created before the try so that an error returns the rows read so far instead of
            // null.
            List<PosicionArancelaria> lista = new List<PosicionArancelaria>();
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = @"Select [001] + '.' + [002] + [003] as Posicion,
                    [004] + [005] + [006] + [007] + [008] + [009] + [010] as Descripcion,
                    [052],[019],
                    CASE WHEN EXISTS(SELECT * FROM LNAPosicionesRes5 AS l WHERE l.posicion=([001]+'.'+[002]+[003])) THEN 1 ELSE 0 END AS LNA,
                    CASE WHEN EXISTS(SELECT * FROM DJCP AS d WHERE left(d.ncm,10)=[001]) THEN 1 ELSE 0 END AS DJCP,
                    CASE WHEN EXISTS(SELECT * FROM NCM_DUMPING AS nd WHERE nd.ncm=([001]+'.'+[002]+[003])) THEN 1 ELSE 0 END AS DUMPING,
                    CASE WHEN EXISTS(SELECT * FROM NCM_BienDeCapital AS BK WHERE BK.ncm=([001]+'.'+[002]+[003])) THEN 1 ELSE 0 END AS BDCapital
                    
                     from ncm";
                        IDataReader dr = cmd.ExecuteReader();
                        //el reader.Read() retorna true si hay resultados, dará false al pricipio en este caso.
                        while (dr.Read())
                        {
                            PosicionArancelaria p = loadPosicion(dr);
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

        /// <summary>
        /// On a match the stored POSICION_ARANCELARIA is written into ncmCompleto. With no match or
        /// an error, ncmCompleto keeps the value the caller passed in.
        /// </summary>
        public bool ValidarNcmYBuscarLetra(string parte1, string parte2, ref string ncmCompleto)
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = "SELECT POSICION_ARANCELARIA FROM Ncm WHERE [001]=@parte1 AND [002]=@parte2";
                        cmd.AgregarParametro("@parte1", parte1);
                        cmd.AgregarParametro("@parte2", parte2);
                        using (IDataReader dr = cmd.ExecuteReader())
                        {
                            if (dr.Read())
                            {
                                ncmCompleto = Convert.ToString(dr["POSICION_ARANCELARIA"]);
                                return true;
                            }                            
                            return false;                            
                        }
                    }
                }
            }
            catch (Exception e)
            {
                setError(e, "");
                return false;
            }
        }

        public bool ExisteNcm(string ncm)
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand cmd = connection.CreateCommand())
                    {
                        // Unlike SelectByPosicion, this compares the whole POSICION_ARANCELARIA
                        // value as given, with no splitting or length check.
                        cmd.CommandText = "SELECT COUNT(*) FROM ncm WHERE POSICION_ARANCELARIA=@Ncm";
                        cmd.AgregarParametro("@Ncm", ncm);

                        return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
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
        /// Needs a reader exposing the columns of the shared projection: Posicion, Descripcion,
        /// 052, 019, DUMPING, LNA, DJCP and BDCapital.
        /// </summary>
        public PosicionArancelaria loadPosicion(IDataReader dr)
        {
            PosicionArancelaria item = new PosicionArancelaria();
            if (!Convert.IsDBNull(dr["Posicion"]))
            {
                item.Posicion = dr["Posicion"].ToString();
            }
            if (!Convert.IsDBNull(dr["Descripcion"]))
            {
                item.Descripcion = dr["Descripcion"].ToString();
            }
            if (!Convert.IsDBNull(dr["052"]))
            {
                // SegElectrica is true when [052] holds any non-empty text; NULL leaves it at its
                // default.
                item.SegElectrica = dr["052"].ToString() != "";
            }
            if (!Convert.IsDBNull(dr["DUMPING"]))
            {
                item.Dumping = Convert.ToInt32(dr["DUMPING"]) == 1;
            }
            decimal reintegros;
            // [019] is parsed with the invariant culture and NumberStyles.Number, so "1,234.5"
            // reads as 1234.5 whatever the server locale. Text that does not parse leaves
            // Reintegros unset instead of throwing.
            if (!Convert.IsDBNull(dr["019"]) && decimal.TryParse(dr["019"].ToString(), NumberStyles.Number, CultureInfo.InvariantCulture, out reintegros))
            {
                item.Reintegros = reintegros;
            }
            if (!Convert.IsDBNull(dr["LNA"]))
            {
                // The EXISTS flags are 1 or 0, so comparing with 1 gives the boolean.
                item.LNA = Convert.ToInt32(dr["LNA"]) == 1;
            }
            if (!Convert.IsDBNull(dr["DJCP"]))
            {
                item.DJCP = Convert.ToInt32(dr["DJCP"]) == 1;
            }

            if (!Convert.IsDBNull(dr["BDCapital"]))
            {
                item.BDCapital = Convert.ToInt32(dr["BDCapital"]) == 1;
            }
            return item;
        }

        
    }
}
