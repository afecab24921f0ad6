/*
 * Reads and writes the catarticulos article table and its side tables (intervention links,
 * advantages, extra information, suffixes), on SQL Server or Access as chosen by the inherited
 * tipoConexion. Each database call runs on a connection obtained from createConnection for that
 * call alone, binds its values through the AgregarParametro extension, and then either maps reader
 * rows into catarticulos objects through the loaders at the end of the class or returns a row
 * count. Exceptions go to setError and become a sentinel that depends on the method: null, -1,
 * false, an empty list or the rows read so far. The larger SQL Server queries span two databases
 * named by getNombresDb, so setConnectionStringNcm must run before them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Alpha.Util;
using Alpha.Util.Crud;
using Alpha.Persistence;
using Alpha.DamNet;
using Alpha.CargaMasiva.Net.DAL.Entities;
using System.Security.Principal;
using Alpha.Util.Log;
using System.Data.SqlClient;

namespace Alpha.CargaMasiva.Net.DAL.DA
{
    /// <summary>
    /// Gets connectionString, tipoConexion, createConnection, setError and ObtenerSqlAccess from
    /// DaoVersatil; its only state of its own is the second connection string. No connection,
    /// command or reader is shared between calls, so methods can be called in any order, except
    /// that the second string has to be set before the cross-database queries.
    /// </summary>
    public class catarticulosDA : DaoVersatil
    {
        /// <summary>
        /// Holds a connection string that is never opened here; getNombresDb only reads its Initial
        /// Catalog to name the database that {1} stands for in the SQL Server queries. It is
        /// assigned only through setConnectionStringNcm.
        /// </summary>
        private string connectionStringNcm;


        /// <summary>
        /// Parses both connection strings with one SqlConnectionStringBuilder and returns their
        /// Initial Catalog values. The callers paste these into their SQL with string.Format: if
        /// the first string names database A and the second names B, "{0}.dbo.catarticulos" becomes
        /// "A.dbo.catarticulos" and "{1}.dbo.ncm" becomes "B.dbo.ncm". The names go into the SQL
        /// text and are not bound as parameters, because T-SQL cannot take object names as
        /// parameters.
        /// </summary>
        private void getNombresDb(out string baseDatosCatalogos, out string baseDatosNcm)
        {
            // The builder only parses the strings; reading the names does not connect to either
            // database.
            SqlConnectionStringBuilder s = new SqlConnectionStringBuilder(connectionString);
            baseDatosCatalogos = s.InitialCatalog;
            // The catalog name has to be read before this assignment, because setting
            // ConnectionString replaces every key the builder held, Initial Catalog included.
            s.ConnectionString = connectionStringNcm;
            baseDatosNcm = s.InitialCatalog;
        }

        /// <summary>
        /// Lists the interno values found in subitems for one catalog and article. Returns an empty
        /// list when nothing matches and null after setError when the query fails. DISTINCT works
        /// on the stored text before any trimming, so stored values "A" and " A" are different rows
        /// in SQL and both come back as "A", giving a repeated entry.
        /// </summary>
        public List<string> SelectInternosConArticulo(string idCatalogo, string idArticulo)
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT DISTINCT interno FROM subitems WHERE IdCatalogo=@IdCatalogo AND IDARTICULO=@IdArticulo";
                        command.AgregarParametro("@IdCatalogo", idCatalogo);
                        command.AgregarParametro("@IdArticulo", idArticulo);
                        using (IDataReader dr = command.ExecuteReader())
                        {
                            List<string> lst = new List<string>();
                            while (dr.Read())
                            {
                                // Convert.ToString turns a DBNull into an empty string, so NULL
                                // interno values are dropped by the test below together with blank
                                // ones.
                                string i = Convert.ToString(dr["interno"]);
                                // The Trim test also drops values made only of spaces, such as "
                                // ", which IsNullOrEmpty alone would keep; kept values are stored
                                // trimmed.
                                if (!String.IsNullOrEmpty(i) && i.Trim() != "")
                                {
                                    lst.Add(i.Trim());
                                }
                            }
                            return lst;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
                return null;
            }
        }
        /// <summary>
        /// Links one intervention id to one article. The INSERT names no columns, so the three
        /// values must follow the column order of IntervencionesCatarticulos: catalog, article,
        /// intervention. No existing link is checked for here, unlike AgregarIntervencionPorNcm,
        /// and any database error goes only to setError since the method returns nothing.
        /// </summary>
        public void CrearIntervencionDeArticulo(string idCatalogo, string idArticulo, int idIntervencion){
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "INSERT INTO IntervencionesCatarticulos VALUES (@IdCatalogo,@IdArticulo,@IdIntervencion)";
                        command.AgregarParametro("@IdCatalogo", idCatalogo);
                        command.AgregarParametro("@IdArticulo", idArticulo);
                        command.AgregarParametro("@IdIntervencion", idIntervencion);
                        // The affected-row count is ignored, so the caller learns neither whether
                        // a row was written nor whether setError was called.
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
            }
        }
        /// <summary>
        /// Removes the one link matching all three keys. Deleting a link that does not exist
        /// affects zero rows and is not an error; any other failure only reaches setError.
        /// </summary>
        public void EliminarIntervencionDeArticulo(string idCatalogo, string idArticulo, int idIntervencion)
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = @"DELETE FROM IntervencionesCatarticulos WHERE IdCatalogo=@IdCatalogo AND IdArticulo=@IdArticulo AND
                        IdIntervencion=@IdIntervencion";
                        command.AgregarParametro("@IdCatalogo", idCatalogo);
                        command.AgregarParametro("@IdArticulo", idArticulo);
                        command.AgregarParametro("@IdIntervencion", idIntervencion);
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
            }
        }
        /// <summary>
        /// Links an intervention to every article of one catalog whose ncm equals the given code,
        /// in a single INSERT ... SELECT. The NOT EXISTS test skips articles already linked to that
        /// intervention, so repeating the call adds nothing. Example: articles A and B both carry
        /// the code and A already has intervention 7; a call with 7 inserts only the row for B.
        /// Articles that get the code later are not linked by this call.
        /// </summary>
        public void AgregarIntervencionPorNcm(string idCatalogo, string ncm, int idIntervencion)
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = @"INSERT INTO IntervencionesCatarticulos (IdCatalogo,IdArticulo,IdIntervencion)
                        SELECT @IdCatalogo,cat.IDARTICULO,@IdIntervencion
                        FROM catarticulos AS cat
                        WHERE cat.IdCatalogo=@IdCatalogo AND cat.ncm=@Ncm
                        AND NOT EXISTS (SELECT * FROM IntervencionesCatarticulos AS ic WHERE cat.IdCatalogo=ic.IdCatalogo AND cat.IDARTICULO=ic.IdArticulo AND ic.IdIntervencion=@IdIntervencion)";
                        // The SQL uses @IdCatalogo twice, in the select list and in the filter;
                        // one named parameter serves both places.
                        command.AgregarParametro("@IdCatalogo", idCatalogo);
                        command.AgregarParametro("@IdIntervencion", idIntervencion);
                        command.AgregarParametro("@Ncm", ncm);
                        // The number of links inserted is discarded; a code carried by no article
                        // of the catalog inserts nothing and reports nothing.
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
            }
        }
        /// <summary>
        /// Deletes, through a join, the links of the given intervention for articles of the catalog
        /// whose current ncm equals the code. The match uses each article's ncm at delete time: a
        /// link added by AgregarIntervencionPorNcm stays if the article's ncm has changed since,
        /// and a link added one by one for an article now carrying the code is removed too. DELETE
        /// alias FROM ... JOIN is T-SQL syntax.
        /// </summary>
        public void EliminarIntervencionPorNcm(string idCatalogo, string ncm, int idIntervencion)
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = @"DELETE ic FROM IntervencionesCatarticulos AS ic
                    INNER JOIN catarticulos AS cat ON ic.IdCatalogo=cat.IdCatalogo and ic.IdArticulo=cat.IDARTICULO
                    WHERE ic.IdCatalogo=@IdCatalogo AND cat.ncm=@Ncm AND ic.IdIntervencion=@IdIntervencion";
                        command.AgregarParametro("@IdCatalogo", idCatalogo);
                        command.AgregarParametro("@Ncm", ncm);
                        command.AgregarParametro("@IdIntervencion", idIntervencion);
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
            }
        }
        /// <summary>
        /// Returns the interventions linked to one article, with names taken from Intervenciones
        /// through GeneradorId. An empty list means no links; null means the query failed and
        /// setError was called. A link whose id has no row in Intervenciones is left out by the
        /// inner join.
        /// </summary>
        public List<Intervencion> IntervencionesDeArticulo(string idCatalogo, string idArticulo)
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        if (tipoConexion == Tipos.SQLSERVER)
                        {
                            // ic.IdIntervencion is compared with i.GeneradorId, the same id that
                            // updateIntervencionesArticulo writes from Intervencion.GeneradorId.
                            command.CommandText = @"SELECT ic.IdIntervencion,i.Nombre FROM IntervencionesCatarticulos AS ic INNER JOIN Intervenciones 
                            AS i ON ic.IdIntervencion=i.GeneradorId WHERE ic.IdCatalogo=@IdCatalogo AND ic.IdArticulo=@IdArticulo";
                        }
                        else if (tipoConexion == Tipos.ACCESS)
                        {
                           command.CommandText = @"SELECT ic.IdIntervencion,i.Nombre FROM IntervencionesCatarticulos AS ic INNER JOIN Intervenciones 
                            AS i ON ic.IdIntervencion=i.GeneradorId WHERE ic.IdCatalogo=@IdCatalogo AND ic.IdArticulo=@IdArticulo";
                        }
                        command.AgregarParametro("@IdCatalogo", idCatalogo);
                        command.AgregarParametro("@IdArticulo", idArticulo);
                        List<Intervencion> lst = new List<Intervencion>();
                        using (IDataReader dr = command.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                Intervencion i = new Intervencion();
                                // A NULL IdIntervencion makes Convert.ToInt32 throw, which ends in
                                // the catch and a null result for the whole list.
                                i.GeneradorId = Convert.ToInt32(dr["IdIntervencion"]);
                                i.Nombre = Convert.ToString(dr["Nombre"]);
                                // Every item here comes from the per-article link table, and
                                // EsDeNcm is set false for all of them.
                                i.EsDeNcm = false;
                                lst.Add(i);
                            }
                            return lst;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
                return null;
            }
        }
        /// <summary>
        /// Searches articles with three optional filters, each switched off by a null or empty
        /// argument: catalog and ncm match exactly, the article number matches as a substring.
        /// Example: idCatalogo null, ncm "" and nroArticulo "12" return articles from every catalog
        /// whose IDARTICULO contains "12", such as "A120". The term goes into LIKE as given, so %
        /// and _ in it act as wildcards. Only nine columns are mapped; the rest keep their
        /// defaults.
        /// </summary>
        public List<catarticulos> BusquedaArticulosCatalogoPorNcmYNroArt(string idCatalogo, string ncm, string nroArticulo)
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        // Each filter is a parenthesised OR group, so the three ANDed groups
                        // switch on or off independently of each other.
                        command.CommandText = @"SELECT * FROM catarticulos 
                    WHERE (@IdCatalogo IS NULL OR @IdCatalogo='' OR IdCatalogo=@IdCatalogo) 
                    AND (@NroArticulo IS NULL OR @NroArticulo='' OR IDARTICULO LIKE '%'+@NroArticulo+'%')
                    AND (@Ncm IS NULL OR @Ncm='' OR ncm=@Ncm)";
                        // Null arguments become "" so every parameter has a value, and the =''
                        // test in the WHERE clause then turns that filter off.
                        command.AgregarParametro("@IdCatalogo", idCatalogo ?? "");
                        command.AgregarParametro("@NroArticulo", nroArticulo ?? "");
                        command.AgregarParametro("@Ncm", ncm ?? "");
                        List<catarticulos> lst = new List<catarticulos>();
                        using (IDataReader dr = command.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                catarticulos r = new catarticulos();
                                if (!Convert.IsDBNull(dr["IdCatalogo"]))
                                {
                                    r.IdCatalogo = dr["IdCatalogo"].ToString();
                                }
                                if (!Convert.IsDBNull(dr["IDARTICULO"]))
                                {
                                    r.IDARTICULO = dr["IDARTICULO"].ToString();
                                }
                                if (!Convert.IsDBNull(dr["ncm"]))
                                {
                                    r.ncm = dr["ncm"].ToString();
                                }
                                if (!Convert.IsDBNull(dr["IdUnidad"]))
                                {
                                    r.IdUnidad = dr["IdUnidad"].ToString();
                                }
                                if (!Convert.IsDBNull(dr["Cantidad"]))
                                {
                                    r.Cantidad = Convert.ToDouble(dr["Cantidad"]);
                                }
                                if (!Convert.IsDBNull(dr["Preciounitario"]))
                                {
                                    r.Preciounitario = Convert.ToDouble(dr["Preciounitario"]);
                                }
                                if (!Convert.IsDBNull(dr["IdPais"]))
                                {
                                    r.IdPais = dr["IdPais"].ToString();
                                }
                                if (!Convert.IsDBNull(dr["Sufijos"]))
                                {
                                    r.Sufijos = dr["Sufijos"].ToString();
                                }
                                if (!Convert.IsDBNull(dr["descripcion"]))
                                {
                                    r.descripcion = dr["descripcion"].ToString();
                                }
                                lst.Add(r);
                            }
                            return lst;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
                return null;
            }
        }
        /// <summary>
        /// Moves articles to another catalog. In each pair the Key is the current catalog and the
        /// Value the article id; for each pair the catalog id is rewritten in catarticulos and then
        /// in articulo_informacion. All updates share one transaction that is committed only after
        /// the last pair, so either every pair moves or, if a statement throws, nothing is
        /// committed. There is no catch here: the exception reaches the caller rather than
        /// setError. An empty list commits an empty transaction.
        /// </summary>
        public void MoverArticulosACatalogo(List<KeyValuePair<string, string>> articulosACambiar, string idNuevoCatalogo)
        {
            using (IDbConnection connection = createConnection())
            {
                using (IDbTransaction t = connection.BeginTransaction())
                {
                    foreach (KeyValuePair<string, string> item in articulosACambiar)
                    {
                        using (IDbCommand command = connection.CreateCommand())
                        {
                            // Every command run on this connection while the transaction is open
                            // has to carry it; SqlClient refuses to execute a command without it
                            // in that state.
                            command.Transaction = t;
                            command.CommandText = "update catarticulos set IdCatalogo=@nuevoCatalogo where IdCatalogo=@catalogo and IDARTICULO=@articulo";
                            command.AgregarParametro("@nuevoCatalogo", idNuevoCatalogo);
                            // A pair that matches no row updates nothing and raises no error, so a
                            // wrong key passes without notice.
                            command.AgregarParametro("@catalogo", item.Key);
                            command.AgregarParametro("@articulo", item.Value);
                            command.ExecuteNonQuery();
                        }
                        using (IDbCommand command = connection.CreateCommand())
                        {
                            command.Transaction = t;
                            // Moving the articulo_informacion rows too keeps the extra information
                            // that selectInformacionComp reads attached to the article under its
                            // new catalog id.
                            command.CommandText = "update articulo_informacion set idcatalogo=@nuevoCatalogo where idcatalogo=@catalogo and idarticulo=@articulo";
                            command.AgregarParametro("@nuevoCatalogo", idNuevoCatalogo);
                            command.AgregarParametro("@catalogo", item.Key);
                            command.AgregarParametro("@articulo", item.Value);
                            command.ExecuteNonQuery();
                        }
                    }
                    // Commit sits after the loop; leaving the using block through an exception
                    // skips it.
                    t.Commit();
                }
            }
        }

        #region Metodos_modificados_por_dam
        /// <summary>
        /// Saves an article through the ActualizarArticulo_CargaMasiva procedure on SQL Server or
        /// the Access SQL stored under that name. Before binding, it overwrites the object's
        /// usuario and fecha, and these changes stay on the object even when the save fails.
        /// Returns the row count from ExecuteNonQuery, or -1 after setError; ExecuteNonQuery itself
        /// also yields -1 when the statement reports no row count, so -1 alone does not prove a
        /// failure.
        /// </summary>
        public int save(catarticulos catarticulos)
        {
            try
            {
                catarticulos.usuario = WindowsIdentity.GetCurrent().Name;
                catarticulos.fecha = DateTime.Now;
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                {
                    // Only SQL Server switches CommandType to StoredProcedure; on Access the
                    // command keeps the default text type and runs the SQL that ObtenerSqlAccess
                    // returns.
                    switch (tipoConexion)
                    { 
                        case Tipos.ACCESS :
                            command.CommandText = ObtenerSqlAccess( "ActualizarArticulo_CargaMasiva");
                            break;
                        case Tipos.SQLSERVER :
                            command.CommandType = System.Data.CommandType.StoredProcedure;
                            command.CommandText = "ActualizarArticulo_CargaMasiva";
                            break;
                    }
                    command.AgregarParametro("@IdCatalogo", catarticulos.IdCatalogo);
                    command.AgregarParametro("@IdArticulo", catarticulos.IDARTICULO);
                    command.AgregarParametro("@Descripcion", catarticulos.descripcion);
                    command.AgregarParametro("@Descripcion_Maria", catarticulos.Descripcion_Maria);
                    // ncm is cut to its first 15 characters: a 17-character value sends its first
                    // 15, a value of 15 or fewer goes unchanged, and null stays null.
                    command.AgregarParametro("@NCM", 
                        catarticulos.ncm == null ? 
                            null : (catarticulos.ncm.Length > 15 ? 
                                catarticulos.ncm.Substring(0,15) : catarticulos.ncm));
                    command.AgregarParametro("@IdPais", catarticulos.IdPais);
                    // The property ArtKgUnitario is bound as @KgUnitario, so here the parameter
                    // name does not follow the property name.
                    command.AgregarParametro("@KgUnitario", catarticulos.ArtKgUnitario);
                    command.AgregarParametro("@Usuario", catarticulos.usuario);
                    command.AgregarParametro("@fecha", catarticulos.fecha);
                    // EstadoMercaderia keeps only its first character: "AB" becomes "A", "" stays
                    // "" because its length is not above 1, and null stays null. This is the
                    // EstadoMercaderia property; insert and update bind EstadoMerc instead.
                    command.AgregarParametro("@EstadoMercaderia", catarticulos.EstadoMercaderia == null ? null : (catarticulos.EstadoMercaderia.Length > 1 ? catarticulos.EstadoMercaderia.Substring(0,1) : catarticulos.EstadoMercaderia));
                    command.AgregarParametro("@sufijos", catarticulos.Sufijos);
                    command.AgregarParametro("@IdUnidad", catarticulos.IdUnidad);
                    command.AgregarParametro("@observacion1", catarticulos.observacion1);
                    command.AgregarParametro("@observacion2", catarticulos.observacion2);
                    command.AgregarParametro("@observacion3", catarticulos.observacion3);
                    command.AgregarParametro("@observacion4", catarticulos.observacion4);
                    command.AgregarParametro("@observacion5", catarticulos.observacion5);
                    command.AgregarParametro("@observacion6", catarticulos.observacion6);
                    command.AgregarParametro("@observacion7", catarticulos.observacion7);
                    command.AgregarParametro("@observacion8", catarticulos.observacion8);
                    command.AgregarParametro("@observacion9", catarticulos.observacion9);
                    command.AgregarParametro("@estado", catarticulos.estado);
                    command.AgregarParametro("@codigoean", catarticulos.codigoean);
                    return command.ExecuteNonQuery();
                }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
            }
            return -1;
        }
        /// <summary>
        /// Builds the full catalog report, SQL Server only: every article with its LNA annex, the
        /// chas value from the ncm table, the names of its linked interventions, the ncm-based
        /// intervention list and the BDCapital mark. A non-empty idcatalogo narrows it to one
        /// catalog, and conLna keeps only rows whose LNA join found a match. The result is typed as
        /// Icarticulos_vista_resultado, holding catarticulos objects. A failure while mapping any
        /// row returns null.
        /// </summary>
        public List<Icarticulos_vista_resultado> selectReporteGeneral(bool conLna, string idcatalogo)
        {
            List<Icarticulos_vista_resultado> lst = new List<Icarticulos_vista_resultado>();
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        IDataReader dr = null;
                        if (tipoConexion == Tipos.SQLSERVER)
                        {
                            string nombreCatalogos, nombreNcm;
                            getNombresDb(out nombreCatalogos, out nombreNcm);
                            // The joins to LNAPosicionesRes5 and ncm compare only the first 14
                            // characters of both sides, so a longer article ncm still finds rows
                            // agreeing in those 14; selectByCatalogo and the searches compare the
                            // whole value. COLLATE DATABASE_DEFAULT puts both sides of each
                            // cross-database comparison under one collation so the two databases'
                            // collations cannot clash. intervencionesUsuario uses FOR XML PATH to
                            // join ","+name per link, and STUFF drops the first character: ",X,Y"
                            // becomes "X,Y"; no links give NULL.
                            string sql = string.Format(@"SELECT c.[IdCatalogo],c.[IDARTICULO],c.[ncm],c.[IdUnidad],c.[Cantidad],c.[Preciounitario],c.[Estadistica],c.[valorrelacionestadistica],c.[IdPais],c.[EstadoMerc],
                        c.[Sufijos],c.[descripcion],c.[Biendeuso],c.[codprorrateo],c.[insumostemp],c.[insumosacons],c.[cancelaciones],c.[cancCantidad],c.[cancnroitem],c.[cancnrosubitem],c.[deresp],
                        c.[valorderesp],c.[lapi],c.[KGNETO],c.[FOB],c.[ITFILLER],c.[otros],c.[codigoean],c.[ArtKgUnitario],c.[ONCCACategoria],c.[ONCCACortes],c.[usuario],c.[fecha],c.[estado],
                        c.[idpaisproc],c.[naladisa],c.[Descripcion_Maria],c.[observacion1],c.[observacion2],c.[observacion3],c.[observacion4],c.[observacion5],c.[observacion6],c.[observacion7],
                        c.[observacion8],c.[observacion9],c.[IDNormasOrigenNCM],c.[IDNormasOrigenNALADISA],LNA=L.anexo,chas=n.[076],c.[EstadoMerc],
                        intervencionesUsuario=STUFF((SELECT DISTINCT ','+i.Nombre FROM {0}.dbo.Intervenciones i INNER JOIN {0}.dbo.IntervencionesCatarticulos ic ON ic.IdIntervencion=i.GeneradorId
                        WHERE ic.IdCatalogo=c.IdCatalogo AND ic.IdArticulo=c.IdArticulo FOR XML PATH ('')),1,1,'') , 
                        intervencionesNCM =(select case when len(ListaIntervencionesNCM.IntervencionesNCM) > 0 then right(ListaIntervencionesNCM.IntervencionesNCM,
                        len(ListaIntervencionesNCM.IntervencionesNCM) - 1)  else '' end from (Select case when [052] = '*' THEN ',Seguridad Electrica' else '' end + 
                        case when [019] IS NULL THEN '' else ',Reintegros' END + CASE WHEN EXISTS(SELECT * FROM {1}.dbo.LNAPosicionesRes5 AS l WHERE
                        l.posicion=(posicion_arancelaria)) THEN ',LNA' ELSE '' END + CASE WHEN EXISTS(SELECT * FROM {1}.dbo.DJCP AS d WHERE left(d.ncm,10)=left(POSICION_ARANCELARIA,10)) 
                        THEN ',DJCP' ELSE '' END + CASE WHEN EXISTS(SELECT * FROM {1}.dbo.NCM_DUMPING AS nd WHERE nd.ncm=POSICION_ARANCELARIA) THEN ',Dumping' ELSE '' END +
                        CASE WHEN EXISTS(SELECT * FROM {1}.dbo.NCM_BienDeCapital AS bk WHERE bk.ncm=POSICION_ARANCELARIA) THEN ',Bien de Capital' ELSE '' END as IntervencionesNCM 
                        from ncm where posicion_arancelaria = c.ncm ) as ListaIntervencionesNCM),Case WHEN BK.NCM is not null then '*' END as BDCapital
                        FROM {0}.dbo.[catarticulos] c 
                        left join {1}.dbo.LNAPosicionesRes5 L on left(L.posicion,14) COLLATE DATABASE_DEFAULT= left(c.ncm,14) COLLATE DATABASE_DEFAULT
                        left join {1}.dbo.ncm n on left(n.POSICION_ARANCELARIA,14) COLLATE DATABASE_DEFAULT=left(c.ncm,14) COLLATE DATABASE_DEFAULT
                        left join {1}.dbo.NCM_BienDeCapital bk on BK.NCM COLLATE DATABASE_DEFAULT=c.ncm COLLATE DATABASE_DEFAULT
                        LEFT join {0}.dbo.Desripcion_Anexo d on d.idarticulo = c.idarticulo and d.idcatalogo = c.idcatalogo", nombreCatalogos, nombreNcm);
                            // Filters are appended as plain text. With idcatalogo "" and conLna
                            // true the query gets " WHERE L.anexo IS NOT NULL"; with idcatalogo
                            // "X" and conLna true it gets " WHERE c.IdCatalogo = @IDCATALOGO AND
                            // L.anexo IS NOT NULL"; with neither, no WHERE at all.
                            if (!string.IsNullOrEmpty(idcatalogo))
                            {
                                sql += " WHERE c.IdCatalogo = @IDCATALOGO";
                            }
                            if (conLna)
                            {
                                sql += string.IsNullOrEmpty(idcatalogo) ? " WHERE L.anexo IS NOT NULL" : " AND L.anexo IS NOT NULL";
                            }
                            // ORDER BY is appended last so it always follows whatever WHERE text
                            // was built.
                            sql += " ORDER BY IdCatalogo,IDARTICULO";
                            command.CommandText = sql;
                            // The parameter is bound even when no WHERE clause names it; SqlClient
                            // accepts a parameter the text does not use.
                            command.AgregarParametro("@IDCATALOGO", idcatalogo ?? "");
                            // CommandTimeout is in seconds, so the report gets ten minutes instead
                            // of the 30-second default.
                            command.CommandTimeout = 600;
                        } else if (tipoConexion == Tipos.ACCESS) {
                            // The exception is raised inside the try, so it reaches setError and
                            // the caller receives null like any other failure.
                            throw new Exception("Reporte general no funciona en access");
                        }
                        dr = command.ExecuteReader();
                        while (dr.Read())
                        {
                            catarticulos catarticulos = null;
                            // A conversion error on any single row abandons the whole result and
                            // returns null instead of skipping that row; the list methods below
                            // repeat this.
                            try
                            {
                                catarticulos = loadcatarticulos(dr);
                            }
                            catch (Exception ex)
                            {
                                setError(ex);
                                return null;
                            }
                            lst.Add(catarticulos);
                        }
                        return lst;
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
            }
            return null;
        }
        /// <summary>
        /// Loads the articles of one catalog, or of a set of catalogs when idCatalogo starts with
        /// '#': "#12" selects every catalog listed in catalogoConjunto under ConjuntoId "12",
        /// because SUBSTRING from position 2 drops the '#'. A top above 0 keeps the first top rows
        /// by IDARTICULO; 0 or less returns all. On Access the SQL stored as
        /// catarticulosLoadByIdCatalogo runs instead, without top. Null on error.
        /// </summary>
        public List<catarticulos> selectByCatalogo(string idCatalogo, int top = 0)
        {
            List<catarticulos> lst = new List<catarticulos>();
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        IDataReader dr = null;
                        if (tipoConexion == Tipos.SQLSERVER)
                        {
                            string nombreCatalogos, nombreNcm;
                            getNombresDb(out nombreCatalogos, out nombreNcm);
                            // TOP needs parentheses to take a parameter, and the clause is emitted
                            // only for a positive top, so @Top is bound only in that case.
                            string sql = top > 0 ? "SELECT TOP(@Top) " : "SELECT ";
                            // intervencionesNCM looks up the ncm table row whose
                            // posicion_arancelaria equals the article's ncm, appends a ",label"
                            // token for each test that row passes, then RIGHT(s, LEN(s)-1) drops
                            // the leading comma: tokens ",LNA" and ",Dumping" give "LNA,Dumping".
                            // If no token applies the value is ''; if no ncm row matches, the
                            // subquery gives NULL. The DJCP test compares only the first 10
                            // characters. BDCapital is '*' when NCM_BienDeCapital holds the exact
                            // ncm, otherwise NULL.
                            sql += @" c.[IdCatalogo],c.[IDARTICULO],c.[ncm],c.[IdUnidad],c.[Cantidad],c.[Preciounitario],c.[Estadistica],c.[valorrelacionestadistica],c.[IdPais],c.[EstadoMerc],
                        c.[Sufijos],c.[descripcion],c.[Biendeuso],c.[codprorrateo],c.[insumostemp],c.[insumosacons],c.[cancelaciones],c.[cancCantidad],
                        c.[cancnroitem],c.[cancnrosubitem],c.[deresp],c.[valorderesp],c.[lapi],c.[KGNETO],c.[FOB],c.[ITFILLER],c.[otros],c.[codigoean],c.[ArtKgUnitario],c.[ONCCACategoria],c.[ONCCACortes],c.[usuario],
                        c.[fecha],c.[estado],c.[idpaisproc],c.[naladisa],c.[Descripcion_Maria],c.[observacion1],c.[observacion2],c.[observacion3],c.[observacion4],c.[observacion5],c.[observacion6],c.[observacion7],c.[observacion8],c.[observacion9],
                        c.[IDNormasOrigenNCM],c.[IDNormasOrigenNALADISA],LNA=L.anexo,chas=n.[076],c.[EstadoMerc],
                        intervencionesUsuario=STUFF((SELECT DISTINCT ','+i.Nombre
                        FROM {0}.dbo.Intervenciones i 
                        INNER JOIN {0}.dbo.IntervencionesCatarticulos ic ON ic.IdIntervencion=i.GeneradorId
                        WHERE ic.IdCatalogo=c.IdCatalogo AND ic.IdArticulo=c.IdArticulo
                        FOR XML PATH ('')),1,1,'') , 

intervencionesNCM =(select case when len(ListaIntervencionesNCM.IntervencionesNCM) > 0 then 
right(ListaIntervencionesNCM.IntervencionesNCM,len(ListaIntervencionesNCM.IntervencionesNCM) - 1)  else '' end from (
Select 
case when [052] = '*' THEN ',Seguridad Electrica' else '' end + 
case when [019] IS NULL THEN '' else ',Reintegros' END +
CASE WHEN EXISTS(SELECT * FROM {1}.dbo.LNAPosicionesRes5 AS l WHERE
l.posicion=(posicion_arancelaria)) THEN ',LNA' ELSE '' END +
CASE WHEN EXISTS(SELECT * FROM {1}.dbo.DJCP AS d WHERE left(d.ncm,10)=left(POSICION_ARANCELARIA,10)) THEN ',DJCP' ELSE '' END +
CASE WHEN EXISTS(SELECT * FROM {1}.dbo.NCM_DUMPING AS nd WHERE nd.ncm=POSICION_ARANCELARIA) THEN ',Dumping' ELSE '' END +
CASE WHEN EXISTS(SELECT * FROM {1}.dbo.NCM_BienDeCapital AS bk WHERE bk.ncm=POSICION_ARANCELARIA) THEN ',Bien de Capital' ELSE '' END as IntervencionesNCM 
from ncm where posicion_arancelaria = c.ncm ) as ListaIntervencionesNCM)
,

                        
                        Case WHEN BK.NCM is not null then '*' END as BDCapital
                        FROM {0}.dbo.[catarticulos] c 
                        left join {1}.dbo.LNAPosicionesRes5 L on L.posicion COLLATE DATABASE_DEFAULT= c.ncm COLLATE DATABASE_DEFAULT
                        left join {1}.dbo.ncm n on n.POSICION_ARANCELARIA COLLATE DATABASE_DEFAULT=c.ncm COLLATE DATABASE_DEFAULT
                        left join {1}.dbo.NCM_BienDeCapital bk on BK.NCM COLLATE DATABASE_DEFAULT=c.ncm COLLATE DATABASE_DEFAULT
                        LEFT join {0}.dbo.Desripcion_Anexo d on d.idarticulo = c.idarticulo and d.idcatalogo = c.idcatalogo
                        WHERE  (c.[IdCatalogo] = @IdCatalogo) OR (@IdCatalogo LIKE '#%' AND EXISTS(SELECT * FROM {0}.dbo.catalogoConjunto AS cc WHERE
                        cc.Catalogo=c.IdCatalogo AND cc.ConjuntoId=SUBSTRING(@IdCatalogo,2,9999))) ORDER BY IDARTICULO";
                            // string.Format reads every brace in this SQL, so a literal { or }
                            // added to the query has to be written doubled.
                            sql = string.Format(sql, nombreCatalogos, nombreNcm);
                            command.CommandText = sql;
                            if (top > 0)
                            {
                                command.AgregarParametro("@Top", top);
                            }
                        } else if (tipoConexion == Tipos.ACCESS) {
                            command.CommandText = ObtenerSqlAccess("catarticulosLoadByIdCatalogo");
                        }
                        // Bound after the switch because both backends use @IdCatalogo.
                        command.AgregarParametro("@IdCatalogo", idCatalogo);
                        dr = command.ExecuteReader();
                        while (dr.Read())
                        {
                            catarticulos catarticulos = null;
                            try
                            {
                                catarticulos = loadcatarticulos(dr);
                            }
                            catch (Exception ex)
                            {
                                setError(ex);
                                return null;
                            }
                            lst.Add(catarticulos);
                        }
                        return lst;
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
            }
            return null;
        }
        /// <summary>
        /// Loads a catalog's articles for the Excel export through
        /// sp_catarticulosLoadArtConUsoParaExcel on SQL Server or the Access SQL of the same name,
        /// passing fechaDesde along; how the date limits the rows is decided in that SQL. Rows go
        /// through loadcatarticulosParaExcel, so the result must also carry idarticulo_anexo,
        /// descripcion_anexo, LNA, anexo and BienDeCapital; a missing column makes the name lookup
        /// throw and the method return null.
        /// </summary>
        public List<catarticulos> selectArtConUsoParaExcel(string idCatalogo, DateTime fechaDesde)
        {
            List<catarticulos> lst = new List<catarticulos>();
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        switch (tipoConexion)
                        { 
                            case Tipos.SQLSERVER :
                                command.CommandText = "sp_catarticulosLoadArtConUsoParaExcel";
                                command.CommandType = System.Data.CommandType.StoredProcedure;
                                break;
                            case Tipos.ACCESS :
                                command.CommandText = ObtenerSqlAccess("sp_catarticulosLoadArtConUsoParaExcel");
                                 break;
                        }
                        command.AgregarParametro("@IdCatalogo", idCatalogo);
                        command.AgregarParametro("@FechaDesde",fechaDesde);
                        IDataReader dr = command.ExecuteReader();
                        while (dr.Read())
                        {
                            catarticulos catarticulos = null;
                            try
                            {
                                catarticulos = loadcatarticulosParaExcel(dr);
                            }
                            catch (Exception ex)
                            {
                                setError(ex);
                                return null;
                            }
                            lst.Add(catarticulos);
                        }
                        return lst;
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
            }
            return null;
        }
        /// <summary>
        /// The same export without dates, through sp_catarticulosLoadByIdCatalogoParaExcel or
        /// catarticulosLoadByIdCatalogoParaExcel on Access, with the same column needs and the same
        /// null on error.
        /// </summary>
        public List<catarticulos> selectByCatalogoParaExcel(string idCatalogo)
        {
            List<catarticulos> lst = new List<catarticulos>();
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        switch (tipoConexion)
                        { 
                            case Tipos.SQLSERVER :
                                command.CommandText = "sp_catarticulosLoadByIdCatalogoParaExcel";
                                command.CommandType = System.Data.CommandType.StoredProcedure;
                                break;
                            case Tipos.ACCESS :
                                command.CommandText = ObtenerSqlAccess("catarticulosLoadByIdCatalogoParaExcel");
                                 break;
                        }
                        command.AgregarParametro("@IdCatalogo", idCatalogo);
                        IDataReader dr = command.ExecuteReader();
                        while (dr.Read())
                        {
                            catarticulos catarticulos = null;
                            try
                            {
                                catarticulos = loadcatarticulosParaExcel(dr);
                            }
                            catch (Exception ex)
                            {
                                setError(ex);
                                return null;
                            }
                            lst.Add(catarticulos);
                        }
                        return lst;
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
            }
            return null;
        }
        /// <summary>
        /// The export limited by fechaDesde and fechaHasta, both passed to
        /// sp_catarticulosLoadByIdCatalogoParaExcelFechas or its Access text; whether the bounds
        /// are inclusive is decided by that SQL.
        /// </summary>
        public List<catarticulos> selectByCatalogoParaExcelFechas(string idCatalogo, DateTime fechaDesde, DateTime fechaHasta)
        {
            List<catarticulos> lst = new List<catarticulos>();
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        switch (tipoConexion)
                        { 
                            case Tipos.SQLSERVER :
                                command.CommandText = "sp_catarticulosLoadByIdCatalogoParaExcelFechas";
                                command.CommandType = System.Data.CommandType.StoredProcedure;
                                break;
                            case Tipos.ACCESS :
                                command.CommandText = ObtenerSqlAccess("catarticulosLoadByIdCatalogoParaExcelFechas");
                                 break;
                        }
                        command.AgregarParametro("@IdCatalogo", idCatalogo);
                        command.AgregarParametro("@FechaDesde", fechaDesde);
                        command.AgregarParametro("@FechaHasta", fechaHasta);
                        IDataReader dr = command.ExecuteReader();
                        while (dr.Read())
                        {
                            catarticulos catarticulos = null;
                            try
                            {
                                catarticulos = loadcatarticulosParaExcel(dr);
                            }
                            catch (Exception ex)
                            {
                                setError(ex);
                                return null;
                            }
                            lst.Add(catarticulos);
                        }
                        return lst;
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
            }
            return null;
        }
        /// <summary>
        /// The reduced export, mapped by loadcatarticulosParaExcelReducida, so the result must
        /// carry TextoAviso, LNA, anexo and BienDeCapital besides the basic columns. Null on error.
        /// </summary>
        public List<catarticulos> selectByCatalogoParaExcelReducido(string idCatalogo)
        {
            List<catarticulos> lst = new List<catarticulos>();
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        switch (tipoConexion)
                        { 
                            case Tipos.SQLSERVER :
                                command.CommandText = "sp_catarticulosLoadByIdCatalogoParaExcelReducido";
                                command.CommandType = System.Data.CommandType.StoredProcedure;
                                break;
                            case Tipos.ACCESS :
                                command.CommandText = ObtenerSqlAccess("catarticulosLoadByIdCatalogoParaExcelReducido");
                                 break;
                        }
                        command.AgregarParametro("@IdCatalogo", idCatalogo);
                        IDataReader dr = command.ExecuteReader();
                        while (dr.Read())
                        {
                            catarticulos catarticulos = null;
                            try
                            {
                                catarticulos = loadcatarticulosParaExcelReducida(dr);
                            }
                            catch (Exception ex)
                            {
                                setError(ex);
                                return null;
                            }
                            lst.Add(catarticulos);
                        }
                        return lst;
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
            }
            return null;
        }
        /// <summary>
        /// The reduced export between desde and hasta. Here the second branch is a default rather
        /// than an ACCESS case, so every connection type other than SQL Server gets the Access
        /// text.
        /// </summary>
        public List<catarticulos> selectByCatalogoParaExcelReducidoFechas(string idCatalogo, DateTime desde, DateTime hasta)
        {
            List<catarticulos> lst = new List<catarticulos>();
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        switch (tipoConexion)
                        { 
                            case Tipos.SQLSERVER :
                                command.CommandType = System.Data.CommandType.StoredProcedure;
                                command.CommandText = "sp_catarticulosLoadByIdCatalogoParaExcelReducidoFechas"; 
                                break;
                            default :
                                command.CommandText = ObtenerSqlAccess("catarticulosLoadByIdCatalogoParaExcelReducidoFechas");
                                 break;
                        }
                        command.AgregarParametro("@IdCatalogo", idCatalogo);
                        command.AgregarParametro("@desde", desde);
                        command.AgregarParametro("@hasta", hasta);
                        IDataReader dr = command.ExecuteReader();
                        while (dr.Read())
                        {
                            catarticulos catarticulos = null;
                            try
                            {
                                catarticulos = loadcatarticulosParaExcelReducida(dr);
                            }
                            catch (Exception ex)
                            {
                                setError(ex);
                                return null;
                            }
                            lst.Add(catarticulos);
                        }
                        return lst;
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
            }
            return null;
        }
        /// <summary>
        /// Wraps selectByCatalogo, copying each article as Icarticulos_vista_resultado. top follows
        /// the same rule of 0 or less meaning all rows. Returns null when selectByCatalogo does.
        /// </summary>
        public List<Icarticulos_vista_resultado> selectByCatalogo_Icarticulos_vista_resultado(string idCatalogo, int top)
        {
            List<catarticulos> pl = selectByCatalogo(idCatalogo,top);
            if (pl == null) return null;
            List<Icarticulos_vista_resultado> temp = new List<Icarticulos_vista_resultado>();

            foreach (catarticulos d in pl)
            {
                // Adding a catarticulos to this list is a reference conversion to the interface,
                // so the items are the same objects selectByCatalogo returned, not new instances.
                temp.Add(d);
            }
            return temp;
        }
        /// <summary>
        /// Finds articles by id through sp_catarticulosLoadByIdArticulo on SQL Server, or by
        /// substring of IdArticulo on Access. On SQL Server loadcatarticulos also reads
        /// intervencionesUsuario, intervencionesNCM, chas, lna and BDCapital, so the procedure's
        /// rows must include them or every call ends in setError and null. The body matches
        /// selectByArticulo; only the list type differs.
        /// </summary>
        public List<Icarticulos_vista_resultado> selectByArticulo_Icarticulos_vista_resultado(string idArticulo)
        {
            List<Icarticulos_vista_resultado> lst = new List<Icarticulos_vista_resultado>();
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        switch (tipoConexion)
                        { 
                            case Tipos.SQLSERVER :
                                command.CommandType = System.Data.CommandType.StoredProcedure;
                                command.CommandText = "sp_catarticulosLoadByIdArticulo";
                                break;
                            case Tipos.ACCESS :
                                command.CommandText = "SELECT * FROM [catarticulos] WHERE ([IdArticulo] like '%'+@IdArticulo+'%')";
                                 break;
                        }
                        command.AgregarParametro("@idArticulo", idArticulo);
                        IDataReader dr = command.ExecuteReader();
                        while (dr.Read())
                        {
                            catarticulos catarticulos = null;
                            try
                            {
                                catarticulos = loadcatarticulos(dr);
                            }
                            catch (Exception ex)
                            {
                                setError(ex);
                                return null;
                            }
                            lst.Add(catarticulos);
                        }
                        return lst;
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
            }
            return null;
        }
        public List<Icarticulos_vista_resultado> selectByArticulo_Icarticulos_vista_resultado2(string idArticulo, string idCatalogo, int top)
        {
            List<Icarticulos_vista_resultado> lst = new List<Icarticulos_vista_resultado>();
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        // dr stays null when tipoConexion matches neither case; dr.Read below then
                        // throws into the outer catch, giving null.
                        IDataReader dr = null;
                        switch (tipoConexion)
                        {
                            case Tipos.SQLSERVER:
                                string nombreCatalogos, nombreNcm;
                                getNombresDb(out nombreCatalogos, out nombreNcm);
                                string sql = top > 0 ? "SELECT TOP(@Top) " : "SELECT ";
                                // The IdArticulo_Anexo join matches on article id alone, without
                                // the catalog, so an alternate id reaches that article id in every
                                // catalog.
                                sql += @"c.[IdCatalogo],c.[IDARTICULO],c.[ncm],c.[IdUnidad],c.[Cantidad],c.[Preciounitario],c.[Estadistica],c.[valorrelacionestadistica],c.[IdPais],c.[EstadoMerc],
                        c.[Sufijos],c.[descripcion],c.[Biendeuso],c.[codprorrateo],c.[insumostemp],c.[insumosacons],c.[cancelaciones],c.[cancCantidad],
                        c.[cancnroitem],c.[cancnrosubitem],c.[deresp],c.[valorderesp],c.[lapi],c.[KGNETO],c.[FOB],c.[ITFILLER],c.[otros],c.[codigoean],c.[ArtKgUnitario],c.[ONCCACategoria],c.[ONCCACortes],c.[usuario],
                        c.[fecha],c.[estado],c.[idpaisproc],c.[naladisa],c.[Descripcion_Maria],c.[observacion1],c.[observacion2],c.[observacion3],c.[observacion4],c.[observacion5],c.[observacion6],c.[observacion7],c.[observacion8],c.[observacion9],
                        c.[IDNormasOrigenNCM],c.[IDNormasOrigenNALADISA],LNA=L.anexo,chas=n.[076],c.[EstadoMerc],
                        intervencionesUsuario=STUFF((SELECT DISTINCT ','+i.Nombre
                        FROM {0}.dbo.Intervenciones i 
                        INNER JOIN {0}.dbo.IntervencionesCatarticulos ic ON ic.IdIntervencion=i.GeneradorId
                        WHERE ic.IdCatalogo=c.IdCatalogo AND ic.IdArticulo=c.IdArticulo
                        FOR XML PATH ('')),1,1,'')  , 
intervencionesNCM =(select case when len(ListaIntervencionesNCM.IntervencionesNCM) > 0 then 
right(ListaIntervencionesNCM.IntervencionesNCM,len(ListaIntervencionesNCM.IntervencionesNCM) - 1)  else '' end from (
Select 
case when [052] = '*' THEN ',Seguridad Electrica' else '' end + 
case when [019] IS NULL THEN '' else ',Reintegros' END +
CASE WHEN EXISTS(SELECT * FROM {1}.dbo.LNAPosicionesRes5 AS l WHERE
l.posicion=(posicion_arancelaria)) THEN ',LNA' ELSE '' END +
CASE WHEN EXISTS(SELECT * FROM {1}.dbo.DJCP AS d WHERE left(d.ncm,10)=left(POSICION_ARANCELARIA,10)) THEN ',DJCP' ELSE '' END +
CASE WHEN EXISTS(SELECT * FROM {1}.dbo.NCM_DUMPING AS nd WHERE nd.ncm=POSICION_ARANCELARIA) THEN ',Dumping' ELSE '' END +
CASE WHEN EXISTS(SELECT * FROM {1}.dbo.NCM_BienDeCapital AS bk WHERE bk.ncm=POSICION_ARANCELARIA) THEN ',Bien de Capital' ELSE '' END as IntervencionesNCM 
from ncm where posicion_arancelaria = c.ncm ) as ListaIntervencionesNCM)
,
Case WHEN BK.NCM is not null then '*' END as BDCapital  
                        FROM {0}.dbo.[catarticulos] c 
                        left join {1}.dbo.LNAPosicionesRes5 L on L.posicion COLLATE DATABASE_DEFAULT= c.ncm COLLATE DATABASE_DEFAULT
                        left join {1}.dbo.ncm n on n.POSICION_ARANCELARIA COLLATE DATABASE_DEFAULT=c.ncm COLLATE DATABASE_DEFAULT
                        left join {1}.dbo.NCM_BienDeCapital bk on BK.NCM COLLATE DATABASE_DEFAULT=c.ncm COLLATE DATABASE_DEFAULT
                        left join {0}.dbo.IdArticulo_Anexo i on i.idarticulo = c.idarticulo
                        WHERE (@IdCatalogo IS NULL OR @IdCatalogo='' OR (c.[IdCatalogo] = @IdCatalogo) OR (@IdCatalogo LIKE '#%' AND EXISTS(SELECT *
                        FROM {0}.dbo.catalogoConjunto AS cc WHERE cc.Catalogo=c.IdCatalogo AND cc.ConjuntoId=SUBSTRING(@IdCatalogo,2,99)))) AND
                        (1=Case WHEN c.[IdArticulo]=@IdArticulo OR i.idarticulo_anexo=@IdArticulo THEN 1
                        WHEN ((c.[IdArticulo] like '%'+@IdArticulo+'%') or (i.idarticulo_anexo like '%'+@IdArticulo+'%')) AND @IdArticulo<>''  THEN 1 ELSE 0 END)
                        ORDER BY IDARTICULO";
                                sql = string.Format(sql, nombreCatalogos, nombreNcm);
                                command.CommandText = sql;
                                command.AgregarParametro("@IdArticulo", idArticulo);
                                command.AgregarParametro("@IdCatalogo", idCatalogo ?? "");
                                if (top > 0)
                                {
                                    command.AgregarParametro("@Top", top);
                                }
                                dr = command.ExecuteReader();
                                break;
                            case Tipos.ACCESS:
                                command.CommandText = ObtenerSqlAccess("catarticulos_IdArticuloAnexo_LoadByIdArticulo");
                                command.CommandType = CommandType.Text;
                                // On Access the % wildcards are put around the value here, so the
                                // stored Access SQL receives a finished LIKE pattern: "12" is sent
                                // as "%12%".
                                command.AgregarParametro("@IdArticulo", "%" + idArticulo + "%");
                                command.AgregarParametro("@IdCatalogo", idCatalogo ?? "");
                                dr = command.ExecuteReader();
                                break;
                        }
                        while (dr.Read())
                        {
                            catarticulos catarticulos = null;
                            try
                            {
                                catarticulos = loadcatarticulos(dr);
                            }
                            catch (Exception ex)
                            {
                                setError(ex);
                                return null;
                            }
                            lst.Add(catarticulos);
                        }
                    }
                }
                return lst;
            }
            catch (Exception ex)
            {
                setError(ex);
            }
            return null;
        }
        /// <summary>
        /// Returns every article, from all catalogs, whose ncm equals the argument exactly. There
        /// is no tipoConexion switch, so this T-SQL with database names runs for every connection
        /// type. An empty list means no match; null means an error after setError.
        /// </summary>
        public List<catarticulos> selectByNcm(string ncm)
        {
            List<catarticulos> lst = new List<catarticulos>();
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        string nombreCatalogos, nombreNcm;
                        getNombresDb(out nombreCatalogos, out nombreNcm);

                        // The LNA, chas, intervention and BDCapital columns are returned as '' so
                        // loadcatarticulos finds them. The LNA join does not feed any column. In T-SQL,
                        // SUBSTRING(c.ncm,0,11) yields the first 10 characters, because position 0
                        // counts toward the length.
                        command.CommandText = @"SELECT c.*,LNA='',chas='',intervencionesUsuario='',intervencionesNCM='',BDCapital=''
                    FROM {0}.dbo.[catarticulos] AS c 
                    left join {1}.dbo.LNAPosicionesRes5 L on L.posicion COLLATE DATABASE_DEFAULT= SUBSTRING(c.ncm,0,11) COLLATE DATABASE_DEFAULT
                    WHERE ncm=@ncm";
                        // The database names are filled in after the text is assigned; the same
                        // doubled-brace rule applies to any literal brace added to this query.
                        command.CommandText = string.Format(command.CommandText, nombreCatalogos, nombreNcm);
                        command.AgregarParametro("@ncm", ncm);
                        
                        IDataReader dr = command.ExecuteReader();
                        while (dr.Read())
                        {
                            catarticulos catarticulos = null;
                            try
                            {
                                catarticulos = loadcatarticulos(dr);
                            }
                            catch (Exception ex)
                            {
                                setError(ex);
                                return null;
                            }
                            lst.Add(catarticulos);
                        }
                        return lst;
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
            }
            return null;
        }
        /// <summary>
        /// The same lookup as selectByArticulo_Icarticulos_vista_resultado, typed as
        /// List&lt;catarticulos&gt;: sp_catarticulosLoadByIdArticulo on SQL Server, a substring
        /// match on IdArticulo on Access. On SQL Server the procedure's rows must carry the
        /// computed columns loadcatarticulos reads, or the call returns null.
        /// </summary>
        public List<catarticulos> selectByArticulo(string idArticulo)
        {
            List<catarticulos> lst = new List<catarticulos>();
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        switch (tipoConexion)
                        { 
                            case Tipos.SQLSERVER :
                                command.CommandType = System.Data.CommandType.StoredProcedure;
                                command.CommandText = "sp_catarticulosLoadByIdArticulo";
                                break;
                            case Tipos.ACCESS :
                                command.CommandText = "SELECT * FROM [catarticulos] WHERE ([IdArticulo] like '%'+@IdArticulo+'%')";
                                 break;
                        }
                        command.AgregarParametro("@idArticulo", idArticulo);
                        IDataReader dr = command.ExecuteReader();
                        while (dr.Read())
                        {
                            catarticulos catarticulos = null;
                            try
                            {
                                catarticulos = loadcatarticulos(dr);
                            }
                            catch (Exception ex)
                            {
                                setError(ex);
                                return null;
                            }
                            lst.Add(catarticulos);
                        }
                        return lst;
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
            }
            return null;
        }
        /// <summary>
        /// Searches descriptions through sp_catarticulosLoadByDescripcion on SQL Server, or by
        /// substring of descripcion on Access, and returns the rows typed for the view interface.
        /// The SQL Server rows must carry the columns loadcatarticulos reads there; null on error.
        /// </summary>
        public List<Icarticulos_vista_resultado> selectByDescripcion_Icarticulos_vista_resultado(string desc)
        {
            List<Icarticulos_vista_resultado> lst = new List<Icarticulos_vista_resultado>();
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        switch (tipoConexion)
                        { 
                            case Tipos.SQLSERVER :
                                command.CommandText = "sp_catarticulosLoadByDescripcion";
                                command.CommandType = System.Data.CommandType.StoredProcedure;
                                break;
                            case Tipos.ACCESS :
                                command.CommandText = "SELECT * FROM [catarticulos] WHERE ([descripcion] like '%'+@descripcion+'%')";
                                break;
                        }
                        command.AgregarParametro("@descripcion",desc);
                        IDataReader dr = command.ExecuteReader();
                        while (dr.Read())
                        {
                            catarticulos catarticulos = null;
                            try
                            {
                                catarticulos = loadcatarticulos(dr);
                            }
                            catch (Exception ex)
                            {
                                setError(ex);
                                return null;
                            }
                            lst.Add(catarticulos);
                        }
                        return lst;
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
            }
            return null;
        }
        public List<Icarticulos_vista_resultado> selectByDescripcion_Icarticulos_vista_resultado2(string desc, string idCatalogo, int top)
        {
            List<Icarticulos_vista_resultado> lst = new List<Icarticulos_vista_resultado>();
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        IDataReader dr = null;
                        switch (tipoConexion)
                        {
                            case Tipos.SQLSERVER:
                                string nombreCatalogos, nombreNcm;
                                getNombresDb(out nombreCatalogos, out nombreNcm);
                                string sql = top > 0 ? "SELECT TOP(@Top) " : "SELECT ";
                                // The Desripcion_Anexo join, on article and catalog, supplies
                                // descripcion_anexo as the third description compared below.
                                sql += @"c.[IdCatalogo],c.[IDARTICULO],c.[ncm],c.[IdUnidad],c.[Cantidad],c.[Preciounitario],c.[Estadistica],c.[valorrelacionestadistica],c.[IdPais],c.[EstadoMerc],
                        c.[Sufijos],c.[descripcion],c.[Biendeuso],c.[codprorrateo],c.[insumostemp],c.[insumosacons],c.[cancelaciones],c.[cancCantidad],
                        c.[cancnroitem],c.[cancnrosubitem],c.[deresp],c.[valorderesp],c.[lapi],c.[KGNETO],c.[FOB],c.[ITFILLER],c.[otros],c.[codigoean],c.[ArtKgUnitario],c.[ONCCACategoria],c.[ONCCACortes],c.[usuario],
                        c.[fecha],c.[estado],c.[idpaisproc],c.[naladisa],c.[Descripcion_Maria],c.[observacion1],c.[observacion2],c.[observacion3],c.[observacion4],c.[observacion5],c.[observacion6],c.[observacion7],c.[observacion8],c.[observacion9],
                        c.[IDNormasOrigenNCM],c.[IDNormasOrigenNALADISA],LNA=L.anexo,chas=n.[076],c.[EstadoMerc],
                        intervencionesUsuario=STUFF((SELECT DISTINCT ','+i.Nombre
                        FROM {0}.dbo.Intervenciones i 
                        INNER JOIN {0}.dbo.IntervencionesCatarticulos ic ON ic.IdIntervencion=i.GeneradorId
                        WHERE ic.IdCatalogo=c.IdCatalogo AND ic.IdArticulo=c.IdArticulo
                        FOR XML PATH ('')),1,1,'')   , 
intervencionesNCM =(select case when len(ListaIntervencionesNCM.IntervencionesNCM) > 0 then 
right(ListaIntervencionesNCM.IntervencionesNCM,len(ListaIntervencionesNCM.IntervencionesNCM) - 1)  else '' end from (
Select 
case when [052] = '*' THEN ',Seguridad Electrica' else '' end + 
case when [019] IS NULL THEN '' else ',Reintegros' END +
CASE WHEN EXISTS(SELECT * FROM {1}.dbo.LNAPosicionesRes5 AS l WHERE
l.posicion=(posicion_arancelaria)) THEN ',LNA' ELSE '' END +
CASE WHEN EXISTS(SELECT * FROM {1}.dbo.DJCP AS d WHERE left(d.ncm,10)=left(POSICION_ARANCELARIA,10)) THEN ',DJCP' ELSE '' END +
CASE WHEN EXISTS(SELECT * FROM {1}.dbo.NCM_DUMPING AS nd WHERE nd.ncm=POSICION_ARANCELARIA) THEN ',Dumping' ELSE '' END +
CASE WHEN EXISTS(SELECT * FROM {1}.dbo.NCM_BienDeCapital AS bk WHERE bk.ncm=POSICION_ARANCELARIA) THEN ',Bien de Capital' ELSE '' END as IntervencionesNCM 
from ncm where posicion_arancelaria = c.ncm ) as ListaIntervencionesNCM)
,
                        Case WHEN BK.NCM is not null then '*' END as BDCapital
                        FROM {0}.dbo.[catarticulos] c 
                        left join {1}.dbo.LNAPosicionesRes5 L on L.posicion COLLATE DATABASE_DEFAULT = c.ncm COLLATE DATABASE_DEFAULT
                        left join {1}.dbo.ncm n on n.POSICION_ARANCELARIA COLLATE DATABASE_DEFAULT= c.ncm COLLATE DATABASE_DEFAULT
                        left join {1}.dbo.NCM_BienDeCapital bk on BK.NCM COLLATE DATABASE_DEFAULT=c.ncm COLLATE DATABASE_DEFAULT
                        LEFT join {0}.dbo.Desripcion_Anexo d on d.idarticulo = c.idarticulo and d.idcatalogo = c.idcatalogo
                        WHERE (@IdCatalogo IS NULL OR @IdCatalogo='' OR (c.[IdCatalogo] = @IdCatalogo) OR (@IdCatalogo LIKE '#%' AND EXISTS(SELECT * FROM {0}.dbo.catalogoConjunto AS cc WHERE 
                        cc.Catalogo=c.IdCatalogo AND cc.ConjuntoId=SUBSTRING(@IdCatalogo,2,9999))) ) AND
                        1=Case WHEN c.[descripcion]=@desc OR d.descripcion_anexo=@desc or c.[Descripcion_Maria]=@desc  THEN 1
                        WHEN ((c.[descripcion] like '%'+@desc+'%') or (c.[Descripcion_Maria] like '%'+@desc+'%') or (d.descripcion_anexo like '%'+@desc+'%')) AND @desc<>''  THEN 1 ELSE 0 END
                        ORDER BY IDARTICULO";
                                sql = string.Format(sql, nombreCatalogos, nombreNcm);
                                command.CommandText = sql;
                                // CommandTimeout is in seconds, so this search gets two minutes;
                                // only the SQL Server branch sets it.
                                command.CommandTimeout = 120;
                                command.AgregarParametro("@desc", desc);
                                command.AgregarParametro("@IdCatalogo", idCatalogo ?? "");
                                if (top > 0)
                                {
                                    command.AgregarParametro("@Top", top);
                                }
                                dr = command.ExecuteReader();
                                break;
                            case Tipos.ACCESS:
                                command.CommandText = ObtenerSqlAccess("catarticulos_DescripcionAnexoLoadByDescripcion");
                                // As in the id search, the Access branch wraps the term in % here,
                                // so "bolt" is sent as "%bolt%".
                                command.AgregarParametro("@desc", "%" + desc + "%");
                                command.AgregarParametro("@IdCatalogo", idCatalogo ?? "");
                                dr = command.ExecuteReader();
                                break;
                        }
                        while (dr.Read())
                        {
                            catarticulos catarticulos = null;
                            try
                            {
                                catarticulos = loadcatarticulos(dr);
                            }
                            catch (Exception ex)
                            {
                                setError(ex);
                                return null;
                            }
                            lst.Add(catarticulos);
                        }
                    }
                }
                return lst;
            }
            catch (Exception ex)
            {
                setError(ex);
            }
            return null;
        }
        /// <summary>
        /// The same search as selectByDescripcion_Icarticulos_vista_resultado, typed as
        /// List&lt;catarticulos&gt;, with the same procedure, Access text and null on error.
        /// </summary>
        public List<catarticulos> selectByDescripcion(string desc)
        {
            List<catarticulos> lst = new List<catarticulos>();
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        switch (tipoConexion)
                        { 
                            case Tipos.SQLSERVER :
                                command.CommandType = System.Data.CommandType.StoredProcedure;
                                command.CommandText = "sp_catarticulosLoadByDescripcion";
                                break;
                            case Tipos.ACCESS :
                                command.CommandText = "SELECT * FROM [catarticulos] WHERE ([descripcion] like '%'+@descripcion+'%')";
                                 break;
                        }
                        command.AgregarParametro("@descripcion", desc);
                        IDataReader dr = command.ExecuteReader();
                        while (dr.Read())
                        {
                            catarticulos catarticulos = null;
                            try
                            {
                                catarticulos = loadcatarticulos(dr);
                            }
                            catch (Exception ex)
                            {
                                setError(ex);
                                return null;
                            }
                            lst.Add(catarticulos);
                        }
                        return lst;
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
            }
            return null;
        }
        /// <summary>
        /// Searches observacion1 through observacion8 by substring within an optional catalog or
        /// '#' set; observacion9 is not searched. Unlike the id and description searches there is
        /// no test for an empty term: "" turns every pattern into '%%', which matches any non-NULL
        /// value, so every article with at least one non-NULL observation among the eight comes
        /// back. The Access check throws before any SQL is built, and the catch turns it into null.
        /// </summary>
        public List<Icarticulos_vista_resultado> selectByObservacion_Icarticulos_vista_resultado(string observ, string idCatalogo, int top)
        {
            List<Icarticulos_vista_resultado> lst = new List<Icarticulos_vista_resultado>();
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        if (tipoConexion == Tipos.ACCESS)
                        {
                            throw new InvalidOperationException("No se puede realizar esta consulta con bases de datos access");
                        }
                        string nombreCatalogos, nombreNcm;
                        getNombresDb(out nombreCatalogos, out nombreNcm);
                        string sql = top > 0 ? "SELECT TOP(@Top) " : "SELECT ";
                        sql += @"c.[IdCatalogo],c.[IDARTICULO],c.[ncm],c.[IdUnidad],c.[Cantidad],c.[Preciounitario],c.[Estadistica],c.[valorrelacionestadistica],c.[IdPais],c.[EstadoMerc],
                        c.[Sufijos],c.[descripcion],c.[Biendeuso],c.[codprorrateo],c.[insumostemp],c.[insumosacons],c.[cancelaciones],c.[cancCantidad],
                        c.[cancnroitem],c.[cancnrosubitem],c.[deresp],c.[valorderesp],c.[lapi],c.[KGNETO],c.[FOB],c.[ITFILLER],c.[otros],c.[codigoean],c.[ArtKgUnitario],c.[ONCCACategoria],c.[ONCCACortes],c.[usuario],
                        c.[fecha],c.[estado],c.[idpaisproc],c.[naladisa],c.[Descripcion_Maria],c.[observacion1],c.[observacion2],c.[observacion3],c.[observacion4],c.[observacion5],c.[observacion6],c.[observacion7],c.[observacion8],c.[observacion9],
                        c.[IDNormasOrigenNCM],c.[IDNormasOrigenNALADISA],LNA=L.anexo,chas=n.[076],c.[EstadoMerc],
                        intervencionesUsuario=STUFF((SELECT DISTINCT ','+i.Nombre
                        FROM {0}.dbo.Intervenciones i 
                        INNER JOIN {0}.dbo.IntervencionesCatarticulos ic ON ic.IdIntervencion=i.GeneradorId
                        WHERE ic.IdCatalogo=c.IdCatalogo AND ic.IdArticulo=c.IdArticulo
                        FOR XML PATH ('')),1,1,'') , 
intervencionesNCM =(select case when len(ListaIntervencionesNCM.IntervencionesNCM) > 0 then 
right(ListaIntervencionesNCM.IntervencionesNCM,len(ListaIntervencionesNCM.IntervencionesNCM) - 1)  else '' end from (
Select 
case when [052] = '*' THEN ',Seguridad Electrica' else '' end + 
case when [019] IS NULL THEN '' else ',Reintegros' END +
CASE WHEN EXISTS(SELECT * FROM {1}.dbo.LNAPosicionesRes5 AS l WHERE
l.posicion=(posicion_arancelaria)) THEN ',LNA' ELSE '' END +
CASE WHEN EXISTS(SELECT * FROM {1}.dbo.DJCP AS d WHERE left(d.ncm,10)=left(POSICION_ARANCELARIA,10)) THEN ',DJCP' ELSE '' END +
CASE WHEN EXISTS(SELECT * FROM {1}.dbo.NCM_DUMPING AS nd WHERE nd.ncm=POSICION_ARANCELARIA) THEN ',Dumping' ELSE '' END +
CASE WHEN EXISTS(SELECT * FROM {1}.dbo.NCM_BienDeCapital AS bk WHERE bk.ncm=POSICION_ARANCELARIA) THEN ',Bien de Capital' ELSE '' END as IntervencionesNCM 
from ncm where posicion_arancelaria = c.ncm ) as ListaIntervencionesNCM)
,

Case WHEN BK.NCM is not null then '*' END as BDCapital 
                        FROM {0}.dbo.[catarticulos] c 
                        left join {1}.dbo.LNAPosicionesRes5 L on L.posicion COLLATE DATABASE_DEFAULT= c.ncm COLLATE DATABASE_DEFAULT
                        left join {1}.dbo.ncm n on n.POSICION_ARANCELARIA COLLATE DATABASE_DEFAULT=c.ncm COLLATE DATABASE_DEFAULT
                        left join {1}.dbo.NCM_BienDeCapital bk on BK.NCM COLLATE DATABASE_DEFAULT=c.ncm COLLATE DATABASE_DEFAULT
                        LEFT join {0}.dbo.Desripcion_Anexo d on d.idarticulo = c.idarticulo and d.idcatalogo = c.idcatalogo
                        WHERE  ((c.[observacion1] like '%'+@observ+'%') or (c.[observacion2] like '%'+@observ+'%') or (c.[observacion3] like '%'+@observ+'%') or (c.[observacion4] like '%'+@observ+'%') or (c.[observacion5] like '%'+@observ+'%') or (c.[observacion6] like '%'+@observ+'%') or (c.[observacion7] like '%'+@observ+'%') or (c.[observacion8] like '%'+@observ+'%'))            AND (@IdCatalogo IS NULL OR @IdCatalogo='' OR (c.[IdCatalogo] = @IdCatalogo) OR (@IdCatalogo LIKE '#%' AND EXISTS(SELECT * FROM {0}.dbo.catalogoConjunto AS cc WHERE
                    cc.Catalogo=c.IdCatalogo AND cc.ConjuntoId=SUBSTRING(@IdCatalogo,2,9999))) ) ORDER BY IDARTICULO";
                        sql = string.Format(sql, nombreCatalogos, nombreNcm);
                        command.CommandText = sql;
                        if (top > 0)
                        {
                            command.AgregarParametro("@Top", top);
                        }
                        command.AgregarParametro("@IdCatalogo", idCatalogo ?? "");
                        command.AgregarParametro("@observ", observ);
                        IDataReader dr = command.ExecuteReader();
                        while (dr.Read())
                        {
                            catarticulos catarticulos = null;
                            try
                            {
                                catarticulos = loadcatarticulos(dr);
                            }
                            catch (Exception ex)
                            {
                                setError(ex);
                                return null;
                            }
                            lst.Add(catarticulos);
                        }
                    }
                }
                return lst;
            }
            catch (Exception ex)
            {
                setError(ex);
            }
            return null;
        }
        /// <summary>
        /// Replaces an article's advantages: deletes every row for the catalog and article, then
        /// inserts one row per entry, duplicates included, in list order. The statements share a
        /// connection but no transaction, so a failure partway leaves the delete and the inserts
        /// already run in place and returns false after setError. An empty list only clears the
        /// advantages; a null list throws at the foreach after the delete, so the old rows are gone
        /// and the result is false.
        /// </summary>
        public bool updateVentajasArticulo(string catalogo, string articulo, IList<string> ventajas)
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "delete from articulo_ventaja where idcatalogo=@catalogo and idarticulo=@articulo";
                        command.AgregarParametro("@catalogo", catalogo);
                        command.AgregarParametro("@articulo", articulo);
                        command.ExecuteNonQuery();
                    }
                    foreach(string venta in ventajas) 
                    {
                        using (IDbCommand command = connection.CreateCommand())
                        {
                            // The INSERT names no columns, so the values must follow the column
                            // order of articulo_ventaja: catalog, article, advantage.
                            command.CommandText = "insert into articulo_ventaja values (@catalogo,@articulo,@ventaja)";
                            command.AgregarParametro("@catalogo", catalogo);
                            command.AgregarParametro("@articulo", articulo);
                            command.AgregarParametro("@ventaja", venta);
                            command.ExecuteNonQuery();
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                setError(ex);
                return false;
            }
        }
        /// <summary>
        /// Replaces an article's intervention links the same delete-then-insert way, writing one
        /// row per item from its GeneradorId. There is no transaction and no duplicate filtering;
        /// an error returns false after setError with the statements run before it left applied.
        /// intervenciones is enumerated once, after the delete.
        /// </summary>
        public bool updateIntervencionesArticulo(string catalogo, string articulo, IEnumerable<Intervencion> intervenciones)
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        // Every link of the article goes, including those added by
                        // AgregarIntervencionPorNcm, and only the given items are written back.
                        command.CommandText = "DELETE FROM IntervencionesCatarticulos WHERE IdCatalogo=@IdCatalogo AND IdArticulo=@IdArticulo";
                        command.AgregarParametro("@IdCatalogo", catalogo);
                        command.AgregarParametro("@IdArticulo", articulo);
                        command.ExecuteNonQuery();
                    }
                    foreach (Intervencion i in intervenciones)
                    {
                        using (IDbCommand command = connection.CreateCommand())
                        {
                            command.CommandText = "INSERT INTO IntervencionesCatarticulos VALUES (@IdCatalogo,@IdArticulo,@IdIntervencion)";
                            command.AgregarParametro("@IdCatalogo", catalogo);
                            command.AgregarParametro("@IdArticulo", articulo);
                            // GeneradorId is the property IntervencionesDeArticulo fills from
                            // IdIntervencion, so a list read there can be passed back here
                            // unchanged.
                            command.AgregarParametro("@IdIntervencion", i.GeneradorId);
                            command.ExecuteNonQuery();
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                setError(ex);
                return false;
            }
        }
        /// <summary>
        /// Replaces an article's extra-information rows the same way; each informacionComp becomes
        /// a row of catalog, article, id, descripcion and valor in that column order, because the
        /// INSERT names no columns. Returns false after setError on any failure, with statements
        /// run before it left applied.
        /// </summary>
        public bool updateInformacionArticulo(string catalogo, string articulo, IList<informacionComp> informacion)
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "delete from articulo_informacion where idcatalogo=@catalogo and idarticulo=@articulo";
                        command.AgregarParametro("@catalogo", catalogo);
                        command.AgregarParametro("@articulo", articulo);
                        command.ExecuteNonQuery();
                    }
                    foreach (informacionComp info in informacion)
                    {
                        using (IDbCommand command = connection.CreateCommand())
                        {
                            command.CommandText = "insert into articulo_informacion values (@catalogo,@articulo,@id,@descripcion,@valor)";
                            command.AgregarParametro("@catalogo", catalogo);
                            command.AgregarParametro("@articulo", articulo);
                            command.AgregarParametro("@id", info.id);
                            command.AgregarParametro("@descripcion", info.descripcion);
                            command.AgregarParametro("@valor", info.valor);
                            command.ExecuteNonQuery();
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                setError(ex);
                return false;
            }
        }
        /// <summary>
        /// Updates a subset of an article's fields through sp_catarticulosUpdateEspecial or the
        /// Access SQL catarticulosUpdateEspecial. Unlike save, it sends usuario and fecha as they
        /// are on the object; unlike insert, it sends null strings as they are. The two
        /// IdNormasOrigen parameters are added only on SQL Server. Returns the ExecuteNonQuery
        /// count, or -1 after setError.
        /// </summary>
        public int updateEspecial(catarticulos catarticulos)
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                {
                    switch (tipoConexion)
                    { 
                        case Tipos.SQLSERVER :
                            command.CommandText = "sp_catarticulosUpdateEspecial";
                            command.CommandType = System.Data.CommandType.StoredProcedure;
                            break;
                        case Tipos.ACCESS :
                            command.CommandText = ObtenerSqlAccess("catarticulosUpdateEspecial");
                             break;
                    }
                    command.AgregarParametro("@IdCatalogo", catarticulos.IdCatalogo);
                    command.AgregarParametro("@IDARTICULO", catarticulos.IDARTICULO);
                    command.AgregarParametro("@ncm", catarticulos.ncm);
                    command.AgregarParametro("@IdUnidad", catarticulos.IdUnidad);
                    // Binds EstadoMercaderia under @EstadoMerc, the property save also uses, while
                    // insert and update send the EstadoMerc property under that name.
                    command.AgregarParametro("@EstadoMerc", catarticulos.EstadoMercaderia);
                    command.AgregarParametro("@Preciounitario", catarticulos.Preciounitario);
                    command.AgregarParametro("@IdPais", catarticulos.IdPais);
                    command.AgregarParametro("@Sufijos", catarticulos.Sufijos);
                    command.AgregarParametro("@descripcion", catarticulos.descripcion);
                    command.AgregarParametro("@otros", catarticulos.otros);
                    command.AgregarParametro("@ArtKgUnitario", catarticulos.ArtKgUnitario);
                    command.AgregarParametro("@usuario", catarticulos.usuario);
                    command.AgregarParametro("@fecha", catarticulos.fecha);
                    command.AgregarParametro("@naladisa", catarticulos.naladisa);
                    command.AgregarParametro("@Descripcion_Maria", catarticulos.Descripcion_Maria);
                    command.AgregarParametro("@observacion1", catarticulos.observacion1);
                    command.AgregarParametro("@observacion2", catarticulos.observacion2);
                    command.AgregarParametro("@observacion3", catarticulos.observacion3);
                    command.AgregarParametro("@observacion4", catarticulos.observacion4);
                    command.AgregarParametro("@observacion5", catarticulos.observacion5);
                    command.AgregarParametro("@observacion6", catarticulos.observacion6);
                    command.AgregarParametro("@observacion7", catarticulos.observacion7);
                    command.AgregarParametro("@observacion8", catarticulos.observacion8);
                    command.AgregarParametro("@BienDeUso", catarticulos.Biendeuso);
                    command.AgregarParametro("@codigoean", catarticulos.codigoean);
                    command.AgregarParametro("@ITFILLER", catarticulos.ITFILLER);
                    if(tipoConexion == Tipos.SQLSERVER)
                    {
                        command.AgregarParametro("@IdNormasOrigenNCM", catarticulos.IdNormasOrigenNCM);
                        command.AgregarParametro("@IdNormasOrigenNALADISA", catarticulos.IdNormasOrigenNALADISA); 
                    }
                    return command.ExecuteNonQuery();
                }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
            }
            return -1;
        }
        #endregion

        /// <summary>
        /// Builds an article from the arguments, without the nine observations, and stores it
        /// through insert. Any result other than -1 counts as success and returns the object; -1
        /// gives null. insert replaces null strings with "" and a null Estadistica with "0" only in
        /// what it sends, so the returned object still holds the nulls.
        /// </summary>
        public catarticulos create(string idcatalogo, string idarticulo, string ncm, string idunidad, double cantidad, double preciounitario, string estadistica, double valorrelacionestadistica, string idpais, string estadomerc, string sufijos, string descripcion, string biendeuso, string codprorrateo, string insumostemp, string insumosacons, string cancelaciones, string canccantidad, string cancnroitem, string cancnrosubitem, string deresp, string valorderesp, string lapi, double kgneto, double fob, string itfiller, string otros, string codigoean, double artkgunitario, string onccacategoria, string onccacortes, string usuario, DateTime fecha, string estado, string idpaisproc, string naladisa, string descripcion_maria)
        {
            catarticulos catarticulos = new catarticulos();
            catarticulos.IdCatalogo=idcatalogo;
            catarticulos.IDARTICULO=idarticulo;
            catarticulos.ncm=ncm;
            catarticulos.IdUnidad=idunidad;
            catarticulos.Cantidad=cantidad;
            catarticulos.Preciounitario=preciounitario;
            catarticulos.Estadistica=estadistica;
            catarticulos.valorrelacionestadistica=valorrelacionestadistica;
            catarticulos.IdPais=idpais;
            catarticulos.EstadoMerc=estadomerc;
            catarticulos.Sufijos=sufijos;
            catarticulos.descripcion=descripcion;
            catarticulos.Biendeuso=biendeuso;
            catarticulos.codprorrateo=codprorrateo;
            catarticulos.insumostemp=insumostemp;
            catarticulos.insumosacons=insumosacons;
            catarticulos.cancelaciones=cancelaciones;
            catarticulos.cancCantidad=canccantidad;
            catarticulos.cancnroitem=cancnroitem;
            catarticulos.cancnrosubitem=cancnrosubitem;
            catarticulos.deresp=deresp;
            catarticulos.valorderesp=valorderesp;
            catarticulos.lapi=lapi;
            catarticulos.KGNETO=kgneto;
            catarticulos.FOB=fob;
            catarticulos.ITFILLER=itfiller;
            catarticulos.otros=otros;
            catarticulos.codigoean=codigoean;
            catarticulos.ArtKgUnitario=artkgunitario;
            catarticulos.ONCCACategoria=onccacategoria;
            catarticulos.ONCCACortes=onccacortes;
            catarticulos.usuario=usuario;
            catarticulos.fecha=fecha;
            catarticulos.estado=estado;
            catarticulos.idpaisproc=idpaisproc;
            catarticulos.naladisa=naladisa;
            catarticulos.Descripcion_Maria=descripcion_maria;
            // insert returns 0 on a normal success in both branches, and -1 after an exception or,
            // on SQL Server, after a positive procedure return value.
            if (insert(catarticulos) != -1)
                return catarticulos;
            else
                return null;
        }

        /// <summary>
        /// Maps an export row, replacing each NULL text column with "", a NULL ArtKgUnitario with 0
        /// and a NULL fecha with one day after DateTime.MinValue; IdCatalogo and IDARTICULO are
        /// left null when NULL. It reads columns outside catarticulos (idarticulo_anexo,
        /// descripcion_anexo, LNA, anexo, BienDeCapital), so every query it serves must return
        /// them, or the indexer throws and the caller returns null.
        /// </summary>
        public catarticulos loadcatarticulosParaExcel(IDataReader dr)
        {
            catarticulos catarticulos = new catarticulos();
            if (!Convert.IsDBNull(dr["IdCatalogo"]))
                catarticulos.IdCatalogo = dr["IdCatalogo"].ToString();
            if (!Convert.IsDBNull(dr["IDARTICULO"]))
                catarticulos.IDARTICULO = dr["IDARTICULO"].ToString();
            if (!Convert.IsDBNull(dr["ncm"]))
                catarticulos.ncm = dr["ncm"].ToString();
            else
                catarticulos.ncm = "";
            if (!Convert.IsDBNull(dr["IdPais"]))
                catarticulos.IdPais = dr["IdPais"].ToString();
            else
                catarticulos.IdPais = "";
            if (!Convert.IsDBNull(dr["Sufijos"]))
                catarticulos.Sufijos = dr["Sufijos"].ToString();
            else
                catarticulos.Sufijos = "";
            if (!Convert.IsDBNull(dr["descripcion"]))
                catarticulos.descripcion = dr["descripcion"].ToString();
            else
                catarticulos.descripcion = "";
            if (!Convert.IsDBNull(dr["otros"]))
                catarticulos.otros = dr["otros"].ToString();
            else
                catarticulos.otros = "";
            if (!Convert.IsDBNull(dr["ArtKgUnitario"]))
                catarticulos.ArtKgUnitario = Convert.ToDouble(dr["ArtKgUnitario"]);
            else
                catarticulos.ArtKgUnitario = 0;
            if (!Convert.IsDBNull(dr["usuario"]))
                catarticulos.usuario = dr["usuario"].ToString();
            else
                catarticulos.usuario = "";
            if (!Convert.IsDBNull(dr["fecha"]))
                catarticulos.fecha = Convert.ToDateTime(dr["fecha"]);
            else
                catarticulos.fecha = DateTime.MinValue.AddDays(1);
            if (!Convert.IsDBNull(dr["naladisa"]))
                catarticulos.naladisa = dr["naladisa"].ToString();
            else
                catarticulos.naladisa = "";
            if (!Convert.IsDBNull(dr["Descripcion_Maria"]))
                catarticulos.Descripcion_Maria = dr["Descripcion_Maria"].ToString();
            else
                catarticulos.Descripcion_Maria = "";
            if (!Convert.IsDBNull(dr["observacion1"]))
                catarticulos.observacion1 = dr["observacion1"].ToString();
            else
                catarticulos.observacion1 = "";
            if (!Convert.IsDBNull(dr["observacion2"]))
                catarticulos.observacion2 = dr["observacion2"].ToString();
            else
                catarticulos.observacion2 = "";
            if (!Convert.IsDBNull(dr["observacion3"]))
                catarticulos.observacion3 = dr["observacion3"].ToString();
            else
                catarticulos.observacion3 = "";
            if (!Convert.IsDBNull(dr["observacion4"]))
                catarticulos.observacion4 = dr["observacion4"].ToString();
            else
                catarticulos.observacion4 = "";
            if (!Convert.IsDBNull(dr["observacion5"]))
                catarticulos.observacion5 = dr["observacion5"].ToString();
            else
                catarticulos.observacion5 = "";
            if (!Convert.IsDBNull(dr["observacion6"]))
                catarticulos.observacion6 = dr["observacion6"].ToString();
            else
                catarticulos.observacion6 = "";
            if (!Convert.IsDBNull(dr["observacion7"]))
                catarticulos.observacion7 = dr["observacion7"].ToString();
            else
                catarticulos.observacion7 = "";
            if (!Convert.IsDBNull(dr["observacion8"]))
                catarticulos.observacion8 = dr["observacion8"].ToString();
            else
                catarticulos.observacion8 = "";
            if (!Convert.IsDBNull(dr["observacion9"]))
                catarticulos.observacion9 = dr["observacion9"].ToString();
            else
                catarticulos.observacion9 = "";
            if (!Convert.IsDBNull(dr["idarticulo_anexo"]))
                catarticulos.Idarticulo_anexo = dr["idarticulo_anexo"].ToString();
            else
                catarticulos.Idarticulo_anexo = "";
            if (!Convert.IsDBNull(dr["descripcion_anexo"]))
                catarticulos.Descripcion_anexo = dr["descripcion_anexo"].ToString();
            else
                catarticulos.Descripcion_anexo = "";
            if (!Convert.IsDBNull(dr["LNA"]))
                catarticulos.LNA = dr["LNA"].ToString();
            else
                catarticulos.LNA = "";
            if (!Convert.IsDBNull(dr["anexo"]))
                catarticulos.anexo = dr["anexo"].ToString();
            else
                catarticulos.anexo = "";
            if (!Convert.IsDBNull(dr["codigoean"]))
                catarticulos.codigoean = dr["codigoean"].ToString();
            else
                catarticulos.codigoean = "";
            // The column is named BienDeCapital in the export results but lands in the BDCapital
            // property, which loadcatarticulos fills from a column named BDCapital.
            if (!Convert.IsDBNull(dr["BienDeCapital"]))
                catarticulos.BDCapital = dr["BienDeCapital"].ToString();
            else
                catarticulos.BDCapital = "";
            return catarticulos;
        }
        /// <summary>
        /// Maps a row of the reduced export: keys, ncm, fecha, codigoean, the first two
        /// observations, TextoAviso, LNA, anexo and BienDeCapital, with the same "" and
        /// one-day-after-MinValue defaults as loadcatarticulosParaExcel. Every column named here
        /// must exist in the result.
        /// </summary>
        public catarticulos loadcatarticulosParaExcelReducida(IDataReader dr)
        {
            catarticulos catarticulos = new catarticulos();
            if (!Convert.IsDBNull(dr["IdCatalogo"]))
                catarticulos.IdCatalogo = dr["IdCatalogo"].ToString();
            if (!Convert.IsDBNull(dr["IDARTICULO"]))
                catarticulos.IDARTICULO = dr["IDARTICULO"].ToString();
            if (!Convert.IsDBNull(dr["ncm"]))
                catarticulos.ncm = dr["ncm"].ToString();
            else
                catarticulos.ncm = "";
            if (!Convert.IsDBNull(dr["fecha"]))
                catarticulos.fecha = Convert.ToDateTime(dr["fecha"]);
            else
                catarticulos.fecha = DateTime.MinValue.AddDays(1);
            if (!Convert.IsDBNull(dr["codigoean"]))
                catarticulos.codigoean = dr["codigoean"].ToString();
            else
                catarticulos.codigoean = "";
            if (!Convert.IsDBNull(dr["observacion1"]))
                catarticulos.observacion1 = dr["observacion1"].ToString();
            else
                catarticulos.observacion1 = "";
            if (!Convert.IsDBNull(dr["observacion2"]))
                catarticulos.observacion2 = dr["observacion2"].ToString();
            else
                catarticulos.observacion2 = "";
            if (!Convert.IsDBNull(dr["TextoAviso"]))
                catarticulos.TextoAviso = dr["TextoAviso"].ToString();
            else
                catarticulos.TextoAviso = "";
            if (!Convert.IsDBNull(dr["LNA"]))
                catarticulos.LNA = dr["LNA"].ToString();
            else
                catarticulos.LNA = "";
            if (!Convert.IsDBNull(dr["anexo"]))
                catarticulos.anexo = dr["anexo"].ToString();
            else
                catarticulos.anexo = "";
            if (!Convert.IsDBNull(dr["BienDeCapital"]))
                catarticulos.BDCapital = dr["BienDeCapital"].ToString();
            else
                catarticulos.BDCapital = "";
            return catarticulos;
        }
        /// <summary>
        /// Stores the second connection string read by getNombresDb; it must be set before any
        /// method that formats database names into its SQL: the report, the catalog load, the three
        /// searches with a top argument, selectByNcm and selectById on SQL Server.
        /// </summary>
        public void setConnectionStringNcm(string connString)
        {
            connectionStringNcm = connString;
        }
        
        /// <summary>
        /// Inserts one article. On SQL Server it runs sp_catarticulosInsert and reads the
        /// procedure's return value: a positive value is logged and mapped to -1, anything else,
        /// normally 0, is returned as is. On Access it runs the stored SQL and returns 0.
        /// Exceptions give -1 after setError. Null text properties are sent as "", so those columns
        /// get no NULL from here; IdCatalogo, IDARTICULO, ncm and IdUnidad are sent unchanged.
        /// </summary>
        public int insert(catarticulos catarticulos)
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        switch (tipoConexion)
                        { 
                            case Tipos.SQLSERVER :
                                command.CommandType = System.Data.CommandType.StoredProcedure;
                                command.CommandText = "sp_catarticulosInsert";
                                break;
                            case Tipos.ACCESS :
                                command.CommandText = ObtenerSqlAccess("catArticulosInsert");
                                break;
                        }
                        command.AgregarParametro("@IdCatalogo", catarticulos.IdCatalogo);
                        command.AgregarParametro("@IDARTICULO", catarticulos.IDARTICULO);
                        command.AgregarParametro("@ncm", catarticulos.ncm);
                        command.AgregarParametro("@IdUnidad", catarticulos.IdUnidad);
                        command.AgregarParametro("@Cantidad", catarticulos.Cantidad);
                        command.AgregarParametro("@Preciounitario", catarticulos.Preciounitario);
                        // A missing Estadistica is stored as the text "0", not as "" like the
                        // other strings.
                        command.AgregarParametro("@Estadistica", catarticulos.Estadistica ?? "0");
                        command.AgregarParametro("@valorrelacionestadistica", catarticulos.valorrelacionestadistica);
                        command.AgregarParametro("@IdPais", catarticulos.IdPais ?? "");
                        command.AgregarParametro("@EstadoMerc", catarticulos.EstadoMerc ?? "");
                        command.AgregarParametro("@Sufijos", catarticulos.Sufijos ?? "");
                        command.AgregarParametro("@descripcion", catarticulos.descripcion ?? "");
                        command.AgregarParametro("@Biendeuso", catarticulos.Biendeuso ?? "");
                        command.AgregarParametro("@codprorrateo", catarticulos.codprorrateo ?? "");
                        command.AgregarParametro("@insumostemp", catarticulos.insumostemp ?? "");
                        command.AgregarParametro("@insumosacons", catarticulos.insumosacons ?? "");
                        command.AgregarParametro("@cancelaciones", catarticulos.cancelaciones ?? "");
                        command.AgregarParametro("@cancCantidad", catarticulos.cancCantidad ?? "");
                        command.AgregarParametro("@cancnroitem", catarticulos.cancnroitem ?? "");
                        command.AgregarParametro("@cancnrosubitem", catarticulos.cancnrosubitem ?? "");
                        command.AgregarParametro("@deresp", catarticulos.deresp ?? "");
                        command.AgregarParametro("@valorderesp", catarticulos.valorderesp ?? "");
                        command.AgregarParametro("@lapi", catarticulos.lapi ?? "");
                        command.AgregarParametro("@KGNETO", catarticulos.KGNETO);
                        command.AgregarParametro("@FOB", catarticulos.FOB);
                        command.AgregarParametro("@ITFILLER", catarticulos.ITFILLER ?? "");
                        command.AgregarParametro("@otros", catarticulos.otros ?? "");
                        command.AgregarParametro("@codigoean", catarticulos.codigoean ?? "");
                        command.AgregarParametro("@ArtKgUnitario", catarticulos.ArtKgUnitario);
                        command.AgregarParametro("@ONCCACategoria", catarticulos.ONCCACategoria ?? "");
                        command.AgregarParametro("@ONCCACortes", catarticulos.ONCCACortes ?? "");
                        command.AgregarParametro("@usuario", catarticulos.usuario ?? "");
                        // DbType.Date carries only the date part, so the time of day in fecha is
                        // not stored through insert, while save and update bind fecha without a
                        // DbType.
                        command.AgregarParametro("@fecha", catarticulos.fecha, DbType.Date);
                        command.AgregarParametro("@estado", catarticulos.estado ?? "");
                        command.AgregarParametro("@idpaisproc", catarticulos.idpaisproc ?? "");
                        command.AgregarParametro("@naladisa", catarticulos.naladisa ?? "");
                        command.AgregarParametro("@Descripcion_Maria", catarticulos.Descripcion_Maria ?? "");
                        command.AgregarParametro("@observacion1", catarticulos.observacion1 ?? "");
                        command.AgregarParametro("@observacion2", catarticulos.observacion2 ?? "");
                        command.AgregarParametro("@observacion3", catarticulos.observacion3 ?? "");
                        command.AgregarParametro("@observacion4", catarticulos.observacion4 ?? "");
                        command.AgregarParametro("@observacion5", catarticulos.observacion5 ?? "");
                        command.AgregarParametro("@observacion6", catarticulos.observacion6 ?? "");
                        command.AgregarParametro("@observacion7", catarticulos.observacion7 ?? "");
                        command.AgregarParametro("@observacion8", catarticulos.observacion8 ?? "");
                        command.AgregarParametro("@observacion9", catarticulos.observacion9 ?? "");
                        // The IdNormasOrigen parameters and the return-value check exist only in
                        // the SQL Server branch.
                        if(tipoConexion == Tipos.SQLSERVER)
                        {
                        command.AgregarParametro("@IdNormasOrigenNCM", catarticulos.IdNormasOrigenNCM ?? "");
                        command.AgregarParametro("@IdNormasOrigenNALADISA", catarticulos.IdNormasOrigenNALADISA ?? "");
                        // A ReturnValue parameter receives the integer from the procedure's RETURN
                        // and is filled once ExecuteNonQuery completes; a procedure that ends
                        // without RETURN gives 0. Example: RETURN 1 makes this method log "Error"
                        // and return -1; RETURN 0 returns 0.
                        IDbDataParameter outputParameter = command.CreateParameter();
                        outputParameter.ParameterName = "@Return";
                        outputParameter.DbType = DbType.Int32;
                        outputParameter.Direction = ParameterDirection.ReturnValue;
                        command.Parameters.Add(outputParameter);
                        command.ExecuteNonQuery();
                        if (Convert.ToInt32(outputParameter.Value) > 0)
                        {
                            Logger.Error("Error");
                            return -1;
                        }
                        else
                            return Convert.ToInt32(outputParameter.Value);
                        }
                        else
                        {
                        // Access gives no procedure return value, so success is reported as 0, the
                        // same as the normal SQL Server result.
                        command.ExecuteNonQuery();
                        return 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
            }
            return -1;
        }
        /// <summary>
        /// Updates every field of the article through sp_catarticulosUpdate or the Access SQL
        /// catArticulosUpdate, binding values as they are, with no null replacement and no stamping
        /// of usuario or fecha. The two IdNormasOrigen parameters go only to SQL Server. Returns
        /// whatever ExecuteNonQuery reports, or -1 after setError.
        /// </summary>
        public int update(catarticulos catarticulos)
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                {
                    switch (tipoConexion)
                    { 
                        case Tipos.SQLSERVER :
                            command.CommandText = "sp_catarticulosUpdate";
                            command.CommandType = System.Data.CommandType.StoredProcedure;
                            break;
                        case Tipos.ACCESS :
                            command.CommandText = ObtenerSqlAccess("catArticulosUpdate");
                             break;
                    }
                    command.AgregarParametro("@IdCatalogo", catarticulos.IdCatalogo);
                    command.AgregarParametro("@IDARTICULO", catarticulos.IDARTICULO);
                    command.AgregarParametro("@ncm", catarticulos.ncm);
                    command.AgregarParametro("@IdUnidad", catarticulos.IdUnidad);
                    command.AgregarParametro("@Cantidad", catarticulos.Cantidad);
                    command.AgregarParametro("@Preciounitario", catarticulos.Preciounitario);
                    command.AgregarParametro("@Estadistica", catarticulos.Estadistica);
                    command.AgregarParametro("@valorrelacionestadistica", catarticulos.valorrelacionestadistica);
                    command.AgregarParametro("@IdPais", catarticulos.IdPais);
                    command.AgregarParametro("@EstadoMerc", catarticulos.EstadoMerc);
                    command.AgregarParametro("@Sufijos", catarticulos.Sufijos);
                    command.AgregarParametro("@descripcion", catarticulos.descripcion);
                    command.AgregarParametro("@Biendeuso", catarticulos.Biendeuso);
                    command.AgregarParametro("@codprorrateo", catarticulos.codprorrateo);
                    command.AgregarParametro("@insumostemp", catarticulos.insumostemp);
                    command.AgregarParametro("@insumosacons", catarticulos.insumosacons);
                    command.AgregarParametro("@cancelaciones", catarticulos.cancelaciones);
                    command.AgregarParametro("@cancCantidad", catarticulos.cancCantidad);
                    command.AgregarParametro("@cancnroitem", catarticulos.cancnroitem);
                    command.AgregarParametro("@cancnrosubitem", catarticulos.cancnrosubitem);
                    command.AgregarParametro("@deresp", catarticulos.deresp);
                    command.AgregarParametro("@valorderesp", catarticulos.valorderesp);
                    command.AgregarParametro("@lapi", catarticulos.lapi);
                    command.AgregarParametro("@KGNETO", catarticulos.KGNETO);
                    command.AgregarParametro("@FOB", catarticulos.FOB);
                    command.AgregarParametro("@ITFILLER", catarticulos.ITFILLER);
                    command.AgregarParametro("@otros", catarticulos.otros);
                    command.AgregarParametro("@codigoean", catarticulos.codigoean);
                    command.AgregarParametro("@ArtKgUnitario", catarticulos.ArtKgUnitario);
                    command.AgregarParametro("@ONCCACategoria", catarticulos.ONCCACategoria);
                    command.AgregarParametro("@ONCCACortes", catarticulos.ONCCACortes);
                    command.AgregarParametro("@usuario", catarticulos.usuario);
                    command.AgregarParametro("@fecha", catarticulos.fecha);
                    command.AgregarParametro("@estado", catarticulos.estado);
                    command.AgregarParametro("@idpaisproc", catarticulos.idpaisproc);
                    command.AgregarParametro("@naladisa", catarticulos.naladisa);
                    command.AgregarParametro("@Descripcion_Maria", catarticulos.Descripcion_Maria);
                    command.AgregarParametro("@observacion1", catarticulos.observacion1);
                    command.AgregarParametro("@observacion2", catarticulos.observacion2);
                    command.AgregarParametro("@observacion3", catarticulos.observacion3);
                    command.AgregarParametro("@observacion4", catarticulos.observacion4);
                    command.AgregarParametro("@observacion5", catarticulos.observacion5);
                    command.AgregarParametro("@observacion6", catarticulos.observacion6);
                    command.AgregarParametro("@observacion7", catarticulos.observacion7);
                    command.AgregarParametro("@observacion8", catarticulos.observacion8);
                    command.AgregarParametro("@observacion9", catarticulos.observacion9);
                    if(tipoConexion == Tipos.SQLSERVER)
                    {
                    command.AgregarParametro("@IdNormasOrigenNCM", catarticulos.IdNormasOrigenNCM);
                    command.AgregarParametro("@IdNormasOrigenNALADISA", catarticulos.IdNormasOrigenNALADISA);
                    }
                    return command.ExecuteNonQuery();
                }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
            }
            return -1;
        }
        public List<catarticulos> selectBy(ICRUD form)
        {
            if (form != null)
            {
                if (form.getID() == -1)
                {
                    form.getID2();
                    return selectAll();
                }
                else
                {
                    return selectAll();
                }
            }
            else
                return selectAll();
        }
        public static List<catarticulos> selectBy(int id1,int id2)
        {
            return null;
        }
        
        /// <summary>
        /// The same as the shorter create, but also fills the nine observations and wraps the work
        /// in its own try; insert's result decides between the object and null in the same way.
        /// </summary>
        public catarticulos create(string idcatalogo, string idarticulo, string ncm, string idunidad, double cantidad, double preciounitario, string estadistica, double valorrelacionestadistica, string idpais, string estadomerc, string sufijos, string descripcion, string biendeuso, string codprorrateo, string insumostemp, string insumosacons, string cancelaciones, string canccantidad, string cancnroitem, string cancnrosubitem, string deresp, string valorderesp, string lapi, double kgneto, double fob, string itfiller, string otros, string codigoean, double artkgunitario, string onccacategoria, string onccacortes, string usuario, DateTime fecha, string estado, string idpaisproc, string naladisa, string descripcion_maria, string observacion1, string observacion2, string observacion3, string observacion4, string observacion5, string observacion6, string observacion7, string observacion8, string observacion9)
        {
            try
            {
                catarticulos catarticulos = new catarticulos();
                catarticulos.IdCatalogo=idcatalogo;
                catarticulos.IDARTICULO=idarticulo;
                catarticulos.ncm=ncm;
                catarticulos.IdUnidad=idunidad;
                catarticulos.Cantidad=cantidad;
                catarticulos.Preciounitario=preciounitario;
                catarticulos.Estadistica=estadistica;
                catarticulos.valorrelacionestadistica=valorrelacionestadistica;
                catarticulos.IdPais=idpais;
                catarticulos.EstadoMerc=estadomerc;
                catarticulos.Sufijos=sufijos;
                catarticulos.descripcion=descripcion;
                catarticulos.Biendeuso=biendeuso;
                catarticulos.codprorrateo=codprorrateo;
                catarticulos.insumostemp=insumostemp;
                catarticulos.insumosacons=insumosacons;
                catarticulos.cancelaciones=cancelaciones;
                catarticulos.cancCantidad=canccantidad;
                catarticulos.cancnroitem=cancnroitem;
                catarticulos.cancnrosubitem=cancnrosubitem;
                catarticulos.deresp=deresp;
                catarticulos.valorderesp=valorderesp;
                catarticulos.lapi=lapi;
                catarticulos.KGNETO=kgneto;
                catarticulos.FOB=fob;
                catarticulos.ITFILLER=itfiller;
                catarticulos.otros=otros;
                catarticulos.codigoean=codigoean;
                catarticulos.ArtKgUnitario=artkgunitario;
                catarticulos.ONCCACategoria=onccacategoria;
                catarticulos.ONCCACortes=onccacortes;
                catarticulos.usuario=usuario;
                catarticulos.fecha=fecha;
                catarticulos.estado=estado;
                catarticulos.idpaisproc=idpaisproc;
                catarticulos.naladisa=naladisa;
                catarticulos.Descripcion_Maria=descripcion_maria;
                catarticulos.observacion1=observacion1;
                catarticulos.observacion2=observacion2;
                catarticulos.observacion3=observacion3;
                catarticulos.observacion4=observacion4;
                catarticulos.observacion5=observacion5;
                catarticulos.observacion6=observacion6;
                catarticulos.observacion7=observacion7;
                catarticulos.observacion8=observacion8;
                catarticulos.observacion9=observacion9;
                if (insert(catarticulos) != -1)
                    return catarticulos;
                else
                    return null;
            }catch (Exception ex)
            {
                setError(ex);
            }
            return null;
        }
        /// <summary>
        /// Passes every field to sp_catarticulosLoadDynamically, or the Access SQL
        /// catarticulosLoadDynamically, and maps each row with loadcatarticulos; which arguments
        /// act as filters is decided by that SQL. Rows are mapped without a per-row catch, and on
        /// any exception the rows read so far are returned instead of null, so an error and a
        /// shorter result look alike.
        /// </summary>
        public List<catarticulos> selectBy(string idcatalogo, string idarticulo, string ncm, string idunidad, double cantidad, double preciounitario, string estadistica, double valorrelacionestadistica, string idpais, string estadomerc, string sufijos, string descripcion, string biendeuso, string codprorrateo, string insumostemp, string insumosacons, string cancelaciones, string canccantidad, string cancnroitem, string cancnrosubitem, string deresp, string valorderesp, string lapi, double kgneto, double fob, string itfiller, string otros, string codigoean, double artkgunitario, string onccacategoria, string onccacortes, string usuario, DateTime fecha, string estado, string idpaisproc, string naladisa, string descripcion_maria, string observacion1, string observacion2, string observacion3, string observacion4, string observacion5, string observacion6, string observacion7, string observacion8, string observacion9)
        {
            List<catarticulos> lst = new List<catarticulos>();
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                {
                    switch (tipoConexion)
                    { 
                        case Tipos.SQLSERVER :
                            command.CommandText = "sp_catarticulosLoadDynamically";
                            command.CommandType = System.Data.CommandType.StoredProcedure;
                            break;
                        case Tipos.ACCESS :
                            command.CommandText = ObtenerSqlAccess("catarticulosLoadDynamically");
                             break;
                    }
                    command.AgregarParametro("@IdCatalogo", idcatalogo);
                    command.AgregarParametro("@IDARTICULO", idarticulo);
                    command.AgregarParametro("@ncm", ncm);
                    command.AgregarParametro("@IdUnidad", idunidad);
                    command.AgregarParametro("@Cantidad", cantidad);
                    command.AgregarParametro("@Preciounitario", preciounitario);
                    command.AgregarParametro("@Estadistica", estadistica);
                    command.AgregarParametro("@valorrelacionestadistica", valorrelacionestadistica);
                    command.AgregarParametro("@IdPais", idpais);
                    command.AgregarParametro("@EstadoMerc", estadomerc);
                    command.AgregarParametro("@Sufijos", sufijos);
                    command.AgregarParametro("@descripcion", descripcion);
                    command.AgregarParametro("@Biendeuso", biendeuso);
                    command.AgregarParametro("@codprorrateo", codprorrateo);
                    command.AgregarParametro("@insumostemp", insumostemp);
                    command.AgregarParametro("@insumosacons", insumosacons);
                    command.AgregarParametro("@cancelaciones", cancelaciones);
                    command.AgregarParametro("@cancCantidad", canccantidad);
                    command.AgregarParametro("@cancnroitem", cancnroitem);
                    command.AgregarParametro("@cancnrosubitem", cancnrosubitem);
                    command.AgregarParametro("@deresp", deresp);
                    command.AgregarParametro("@valorderesp", valorderesp);
                    command.AgregarParametro("@lapi", lapi);
                    command.AgregarParametro("@KGNETO", kgneto);
                    command.AgregarParametro("@FOB", fob);
                    command.AgregarParametro("@ITFILLER", itfiller);
                    command.AgregarParametro("@otros", otros);
                    command.AgregarParametro("@codigoean", codigoean);
                    command.AgregarParametro("@ArtKgUnitario", artkgunitario);
                    command.AgregarParametro("@ONCCACategoria", onccacategoria);
                    command.AgregarParametro("@ONCCACortes", onccacortes);
                    command.AgregarParametro("@usuario", usuario);
                    command.AgregarParametro("@fecha", fecha);
                    command.AgregarParametro("@estado", estado);
                    command.AgregarParametro("@idpaisproc", idpaisproc);
                    command.AgregarParametro("@naladisa", naladisa);
                    command.AgregarParametro("@Descripcion_Maria", descripcion_maria);
                    command.AgregarParametro("@observacion1", observacion1);
                    command.AgregarParametro("@observacion2", observacion2);
                    command.AgregarParametro("@observacion3", observacion3);
                    command.AgregarParametro("@observacion4", observacion4);
                    command.AgregarParametro("@observacion5", observacion5);
                    command.AgregarParametro("@observacion6", observacion6);
                    command.AgregarParametro("@observacion7", observacion7);
                    command.AgregarParametro("@observacion8", observacion8);
                    command.AgregarParametro("@observacion9", observacion9);

                    IDataReader dr = command.ExecuteReader();
                    while (dr.Read())
                    {
                        catarticulos catarticulos = loadcatarticulos(dr);
                        lst.Add(catarticulos);
                    }
                    return lst;
                }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
                return lst;
            }
        }
        
        /// <summary>
        /// Loads every article through sp_catarticulosLoadAll or a plain SELECT * on Access. On
        /// error it returns the rows read before the failure, possibly none, instead of null. On
        /// SQL Server the procedure's rows must carry the computed columns loadcatarticulos reads.
        /// </summary>
        public List<catarticulos> selectAll()
        {
            List<catarticulos> lst = new List<catarticulos>();
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                {
                    switch (tipoConexion)
                    { 
                        case Tipos.SQLSERVER :
                            command.CommandType = System.Data.CommandType.StoredProcedure;
                            command.CommandText = "sp_catarticulosLoadAll";
                            break;
                        case Tipos.ACCESS :
                            command.CommandText = "SELECT * FROM [catarticulos]";
                             break;
                    }
                    IDataReader dr = command.ExecuteReader();
                    while (dr.Read())
                    {
                        catarticulos catarticulos = loadcatarticulos(dr);
                        lst.Add(catarticulos);
                    }
                    return lst;
                }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
                return lst;
            }
        }
        
        /// <summary>
        /// Deletes an article: first its links in IntervencionesCatarticulos, then the article
        /// itself through sp_catarticulosDelete or a DELETE on Access, so no link row outlives its
        /// article. The two statements run without a transaction, so if the second fails the links
        /// are already gone. Returns the second statement's count, or -1 after setError.
        /// </summary>
        public int deleteById(string idcatalogo, string idarticulo)
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "DELETE FROM IntervencionesCatarticulos WHERE IdCatalogo=@IdCatalogo AND IdArticulo=@IdArticulo";
                        command.AgregarParametro("@IdCatalogo", idcatalogo);
                        command.AgregarParametro("@IdArticulo", idarticulo);
                        command.ExecuteNonQuery();
                    }
                    using (IDbCommand command = connection.CreateCommand())
                {
                    switch (tipoConexion)
                    { 
                        case Tipos.SQLSERVER :
                            command.CommandText = "sp_catarticulosDelete";
                            command.CommandType = System.Data.CommandType.StoredProcedure;
                            break;
                        case Tipos.ACCESS :
                            command.CommandText = "DELETE FROM [catarticulos] WHERE [IdCatalogo] = @IdCatalogo AND [IDARTICULO] = @IDARTICULO";
                             break;
                    }
                    command.AgregarParametro("@IdCatalogo", idcatalogo);
                    command.AgregarParametro("@IDARTICULO", idarticulo);
                    return command.ExecuteNonQuery();
                }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
                return -1;
            }
        }
        
        /// <summary>
        /// Deletes by the object's two keys through deleteById; a null argument throws here,
        /// outside deleteById's catch.
        /// </summary>
        public int delete(catarticulos catarticulos)
        {
            return deleteById(catarticulos.IdCatalogo, catarticulos.IDARTICULO);
        }
        
        /// <summary>
        /// Returns one article by catalog and id, or null when no row exists or the query fails;
        /// the two cases look the same. On SQL Server the query adds the report's computed columns,
        /// with LNA and chas joined on the first 14 characters of ncm. Only the first row is read
        /// even if the joins return more than one.
        /// </summary>
        public catarticulos selectById(string idcatalogo, string idarticulo)
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                {
                    IDataReader dr;
                    switch (tipoConexion)
                    {
                        case Tipos.SQLSERVER:
                            string nombreCatalogos, nombreNcm;
                            getNombresDb(out nombreCatalogos, out nombreNcm);
                            command.CommandText = string.Format(@"SELECT c.*,LNA=L.anexo,chas=n.[076],
                        intervencionesUsuario=STUFF((SELECT DISTINCT ','+i.Nombre
                        FROM {0}.dbo.Intervenciones i 
                        INNER JOIN {0}.dbo.IntervencionesCatarticulos ic ON ic.IdIntervencion=i.GeneradorId
                        WHERE ic.IdCatalogo=c.IdCatalogo AND ic.IdArticulo=c.IdArticulo
                        FOR XML PATH ('')),1,1,'') ,

intervencionesNCM =(select case when len(ListaIntervencionesNCM.IntervencionesNCM) > 0 then 
right(ListaIntervencionesNCM.IntervencionesNCM,len(ListaIntervencionesNCM.IntervencionesNCM) - 1)  else '' end from (
Select 
case when [052] = '*' THEN ',Seguridad Electrica' else '' end + 
case when [019] IS NULL THEN '' else ',Reintegros' END +
CASE WHEN EXISTS(SELECT * FROM {1}.dbo.LNAPosicionesRes5 AS l WHERE
l.posicion=(posicion_arancelaria)) THEN ',LNA' ELSE '' END +
CASE WHEN EXISTS(SELECT * FROM {1}.dbo.DJCP AS d WHERE left(d.ncm,10)=left(POSICION_ARANCELARIA,10)) THEN ',DJCP' ELSE '' END +
CASE WHEN EXISTS(SELECT * FROM {1}.dbo.NCM_DUMPING AS nd WHERE nd.ncm=POSICION_ARANCELARIA) THEN ',Dumping' ELSE '' END +
CASE WHEN EXISTS(SELECT * FROM {1}.dbo.NCM_BienDeCapital AS bk WHERE bk.ncm=POSICION_ARANCELARIA) THEN ',Bien de Capital' ELSE '' END as IntervencionesNCM 
from ncm where posicion_arancelaria = c.ncm ) as ListaIntervencionesNCM)
,
Case WHEN BK.NCM is not null then '*' END as BDCapital
                        FROM {0}.dbo.[catarticulos] c 
                        left join {1}.dbo.LNAPosicionesRes5 L on left(L.posicion,14) COLLATE DATABASE_DEFAULT= left(c.ncm,14) COLLATE DATABASE_DEFAULT
                        left join {1}.dbo.ncm n on left(n.POSICION_ARANCELARIA,14) COLLATE DATABASE_DEFAULT=left(c.ncm,14) COLLATE DATABASE_DEFAULT
                        left join {1}.dbo.NCM_BienDeCapital bk on BK.NCM COLLATE DATABASE_DEFAULT=c.ncm COLLATE DATABASE_DEFAULT
                        LEFT join {0}.dbo.Desripcion_Anexo d on d.idarticulo = c.idarticulo and d.idcatalogo = c.idcatalogo
                        WHERE  (c.[IdCatalogo] = @IdCatalogo) AND (c.[IDARTICULO] = @IDARTICULO)", nombreCatalogos, nombreNcm);
                            break;
                        case Tipos.ACCESS:
                            command.CommandText = "SELECT * FROM [catarticulos] WHERE [IdCatalogo] = @IdCatalogo AND [IDARTICULO] = @IDARTICULO";
                            break;
                    }
                    command.AgregarParametro("@IdCatalogo", idcatalogo);
                    command.AgregarParametro("@IDARTICULO", idarticulo);
                    dr = command.ExecuteReader();
                    if (dr.Read())
                    {
                        return loadcatarticulos(dr);
                    }
                    else
                        return null;
                }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
                return null;
            }
        }
        
        /// <summary>
        /// Reports whether selectById found the article; a query error also yields false, since
        /// selectById returns null in both cases.
        /// </summary>
        public bool existById(string idcatalogo, string idarticulo)
        {
            return selectById(idcatalogo, idarticulo) != null;
        }
      
        /// <summary>
        /// Maps a reader row to catarticulos, leaving each property whose column is NULL at its
        /// default. Lookups are by column name, so every query passed in must return all the
        /// columns read, or the indexer throws and the caller's catch ends with null. On SQL Server
        /// it also reads intervencionesUsuario, intervencionesNCM, chas, the two IdNormasOrigen
        /// columns, lna, the nine observations and BDCapital; selectByNcm returns the computed ones
        /// as '' for this reason. On Access all of these stay unset.
        /// </summary>
        public catarticulos loadcatarticulos(IDataReader dr)
        {
            catarticulos catarticulos = new catarticulos();
            if (!Convert.IsDBNull(dr["IdCatalogo"]))
                catarticulos.IdCatalogo = dr["IdCatalogo"].ToString();
            if (!Convert.IsDBNull(dr["IDARTICULO"]))
                catarticulos.IDARTICULO = dr["IDARTICULO"].ToString();
            if (!Convert.IsDBNull(dr["ncm"]))
                catarticulos.ncm = dr["ncm"].ToString();
            if (!Convert.IsDBNull(dr["IdUnidad"]))
                catarticulos.IdUnidad = dr["IdUnidad"].ToString();
            if (!Convert.IsDBNull(dr["Cantidad"]))
                catarticulos.Cantidad = Convert.ToDouble(dr["Cantidad"]);
            if (!Convert.IsDBNull(dr["Preciounitario"]))
                catarticulos.Preciounitario = Convert.ToDouble(dr["Preciounitario"]);
            if (!Convert.IsDBNull(dr["Estadistica"]))
                catarticulos.Estadistica = dr["Estadistica"].ToString();
            if (!Convert.IsDBNull(dr["valorrelacionestadistica"]))
                catarticulos.valorrelacionestadistica = Convert.ToDouble(dr["valorrelacionestadistica"]);
            if (!Convert.IsDBNull(dr["IdPais"]))
                catarticulos.IdPais = dr["IdPais"].ToString();
            if (!Convert.IsDBNull(dr["EstadoMerc"]))
                catarticulos.EstadoMerc = dr["EstadoMerc"].ToString();
            if (!Convert.IsDBNull(dr["Sufijos"]))
                catarticulos.Sufijos = dr["Sufijos"].ToString();
            if (!Convert.IsDBNull(dr["descripcion"]))
                catarticulos.descripcion = dr["descripcion"].ToString();
            if (!Convert.IsDBNull(dr["Biendeuso"]))
                catarticulos.Biendeuso = dr["Biendeuso"].ToString();
            if (!Convert.IsDBNull(dr["codprorrateo"]))
                catarticulos.codprorrateo = dr["codprorrateo"].ToString();
            if (!Convert.IsDBNull(dr["insumostemp"]))
                catarticulos.insumostemp = dr["insumostemp"].ToString();
            if (!Convert.IsDBNull(dr["insumosacons"]))
                catarticulos.insumosacons = dr["insumosacons"].ToString();
            if (!Convert.IsDBNull(dr["cancelaciones"]))
                catarticulos.cancelaciones = dr["cancelaciones"].ToString();
            if (!Convert.IsDBNull(dr["cancCantidad"]))
                catarticulos.cancCantidad = dr["cancCantidad"].ToString();
            if (!Convert.IsDBNull(dr["cancnroitem"]))
                catarticulos.cancnroitem = dr["cancnroitem"].ToString();
            if (!Convert.IsDBNull(dr["cancnrosubitem"]))
                catarticulos.cancnrosubitem = dr["cancnrosubitem"].ToString();
            if (!Convert.IsDBNull(dr["deresp"]))
                catarticulos.deresp = dr["deresp"].ToString();
            if (!Convert.IsDBNull(dr["valorderesp"]))
                catarticulos.valorderesp = dr["valorderesp"].ToString();
            if (!Convert.IsDBNull(dr["lapi"]))
                catarticulos.lapi = dr["lapi"].ToString();
            if (!Convert.IsDBNull(dr["KGNETO"]))
                catarticulos.KGNETO = Convert.ToDouble(dr["KGNETO"]);
            if (!Convert.IsDBNull(dr["FOB"]))
                catarticulos.FOB = Convert.ToDouble(dr["FOB"]);
            if (!Convert.IsDBNull(dr["ITFILLER"]))
                catarticulos.ITFILLER = dr["ITFILLER"].ToString();
            if (!Convert.IsDBNull(dr["otros"]))
                catarticulos.otros = dr["otros"].ToString();
            if (!Convert.IsDBNull(dr["codigoean"]))
                catarticulos.codigoean = dr["codigoean"].ToString();
            if (!Convert.IsDBNull(dr["ArtKgUnitario"]))
                catarticulos.ArtKgUnitario = Convert.ToDouble(dr["ArtKgUnitario"]);
            if (!Convert.IsDBNull(dr["ONCCACategoria"]))
                catarticulos.ONCCACategoria = dr["ONCCACategoria"].ToString();
            if (!Convert.IsDBNull(dr["ONCCACortes"]))
                catarticulos.ONCCACortes = dr["ONCCACortes"].ToString();
            if (!Convert.IsDBNull(dr["usuario"]))
                catarticulos.usuario = dr["usuario"].ToString();
            if (!Convert.IsDBNull(dr["fecha"]))
                catarticulos.fecha = Convert.ToDateTime(dr["fecha"]);
            if (!Convert.IsDBNull(dr["estado"]))
                catarticulos.estado = dr["estado"].ToString();
            if (!Convert.IsDBNull(dr["idpaisproc"]))
                catarticulos.idpaisproc = dr["idpaisproc"].ToString();
            if (!Convert.IsDBNull(dr["naladisa"]))
                catarticulos.naladisa = dr["naladisa"].ToString();
            if (!Convert.IsDBNull(dr["Descripcion_Maria"]))
                catarticulos.Descripcion_Maria = dr["Descripcion_Maria"].ToString();
            if (!Convert.IsDBNull(dr["Biendeuso"]))
                catarticulos.Biendeuso = dr["Biendeuso"].ToString();
            // The Access SQL texts shown in this class select only catarticulos columns, so the
            // computed columns read in this block are looked up only on SQL Server.
            if (tipoConexion == Tipos.SQLSERVER)
            {
                if (!Convert.IsDBNull(dr["intervencionesUsuario"]))
                    catarticulos.intervencionesUsuario = dr["intervencionesUsuario"].ToString();
                if (!Convert.IsDBNull(dr["intervencionesNCM"]))
                    catarticulos.intervencionesNcm = dr["intervencionesNCM"].ToString();
                if (!Convert.IsDBNull(dr["chas"]))
                    catarticulos.chas = dr["chas"].ToString();
                if (!Convert.IsDBNull(dr["IdNormasOrigenNCM"]))
                    catarticulos.IdNormasOrigenNCM = dr["IdNormasOrigenNCM"].ToString();
                if (!Convert.IsDBNull(dr["IdNormasOrigenNALADISA"]))
                    catarticulos.IdNormasOrigenNALADISA = dr["IdNormasOrigenNALADISA"].ToString();
                // The queries alias this column LNA; the lowercase lookup still finds it because
                // SqlDataReader falls back to a case-insensitive name match.
                if (!Convert.IsDBNull(dr["lna"]))
                    catarticulos.LNA = dr["lna"].ToString();
                if (!Convert.IsDBNull(dr["observacion1"]))
                    catarticulos.observacion1 = dr["observacion1"].ToString();
                if (!Convert.IsDBNull(dr["observacion2"]))
                    catarticulos.observacion2 = dr["observacion2"].ToString();
                if (!Convert.IsDBNull(dr["observacion3"]))
                    catarticulos.observacion3 = dr["observacion3"].ToString();
                if (!Convert.IsDBNull(dr["observacion4"]))
                    catarticulos.observacion4 = dr["observacion4"].ToString();
                if (!Convert.IsDBNull(dr["observacion5"]))
                    catarticulos.observacion5 = dr["observacion5"].ToString();
                if (!Convert.IsDBNull(dr["observacion6"]))
                    catarticulos.observacion6 = dr["observacion6"].ToString();
                if (!Convert.IsDBNull(dr["observacion7"]))
                    catarticulos.observacion7 = dr["observacion7"].ToString();
                if (!Convert.IsDBNull(dr["observacion8"]))
                    catarticulos.observacion8 = dr["observacion8"].ToString();
                if (!Convert.IsDBNull(dr["observacion9"]))
                    catarticulos.observacion9 = dr["observacion9"].ToString();
                if (!Convert.IsDBNull(dr["BDCapital"]))
                    catarticulos.BDCapital = dr["BDCapital"].ToString();
            }
            return catarticulos;
        }

        /// <summary>
        /// Returns the advantages stored for an article, skipping NULL values and keeping
        /// duplicates. On error it returns an empty list after setError, so an error reads the same
        /// as no advantages.
        /// </summary>
        public List<string> selectVentajas(string catalogo, string articulo)
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT ventaja FROM articulo_ventaja WHERE idcatalogo=@catalogo and idarticulo=@articulo";
                        command.AgregarParametro("@catalogo", catalogo);
                        command.AgregarParametro("@articulo", articulo);
                        using (IDataReader dr = command.ExecuteReader())
                        {
                            List<string> lst = new List<string>();
                            while (dr.Read())
                            {
                                if (!Convert.IsDBNull(dr["ventaja"]))
                                {
                                    lst.Add(Convert.ToString(dr["ventaja"]));
                                }
                            }
                            return lst;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
                return new List<string>();
            }
        }
        /// <summary>
        /// Returns an article's extra-information rows; Convert.ToString turns a NULL id,
        /// descripcion or valor into "". An empty list means no rows; null means an error after
        /// setError.
        /// </summary>
        public List<informacionComp> selectInformacionComp(string catalogo, string articulo)
        {
            try
            {
                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "select id,descripcion,valor from articulo_informacion where idcatalogo=@catalogo and idarticulo=@articulo";
                        command.AgregarParametro("@catalogo", catalogo);
                        command.AgregarParametro("@articulo", articulo);
                        using (IDataReader dr = command.ExecuteReader())
                        {
                            List<informacionComp> ret = new List<informacionComp>();
                            while (dr.Read())
                            {
                                informacionComp comp = new informacionComp();
                                comp.id = Convert.ToString(dr["id"]);
                                comp.descripcion = Convert.ToString(dr["descripcion"]);
                                comp.valor = Convert.ToString(dr["valor"]);
                                ret.Add(comp);
                            }
                            return ret;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
                return null;
            }
        }
         /// <summary>
         /// Returns the suffix rows for a position string through the ObtenerSufijos procedure on
         /// SQL Server or a query on the sufidos table on Access, mapping each row with loadsufijo.
         /// On error it returns an empty list after setError, which reads the same as no suffixes.
         /// </summary>
         public List<Sufijo> SelectSufijos(string Posicion)
        {
            try
            {
                List<Sufijo> lstRet = new List<Sufijo>();

                using (IDbConnection connection = createConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        switch (tipoConexion)
                        {
                            case Tipos.SQLSERVER:
                                command.CommandText = "ObtenerSufijos";
                                command.CommandType = System.Data.CommandType.StoredProcedure;
                                break;
                            case Tipos.ACCESS:
                                // The Access query matches sim against the position cut at 2, 4,
                                // 7, 10 and 14 characters, each padded to 14 with the blanks and
                                // dots of the full layout, plus the raw value. For
                                // "1234.56.78.901" the candidates are "12  .  .  .   ", "1234.  .
                                // .   ", "1234.56.  .   ", "1234.56.78.   " and "1234.56.78.901",
                                // so rows stored at any of those levels match.
                                command.CommandText = "select * from sufidos where sim in (left(@Posicion,2) + '  .  .  .   ',left(@Posicion,4) + '.  .  .   ',left(@Posicion,7) + '.  .   ',left(@Posicion,10) + '.   ',left(@Posicion,14), @Posicion)";
                                break;
                        }
                        command.AgregarParametro("@Posicion", Posicion);
                        IDataReader dr = command.ExecuteReader();
                        while (dr.Read())
                        {
                            Sufijo s = loadsufijo(dr);
                            lstRet.Add(s);
                        }
                        return lstRet;
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex);
                return new List<Sufijo>();
            }
        }
        /// <summary>
        /// Maps SUFIJO to Codigo and DETALLE to Detalle, leaving either at its default when NULL;
        /// both columns must exist in the result, or the lookup throws and SelectSufijos returns an
        /// empty list.
        /// </summary>
        public Sufijo loadsufijo(IDataReader dr)
        {

            Sufijo sufijo = new Sufijo();
            
            if (!Convert.IsDBNull(dr["SUFIJO"]))
                sufijo.Codigo = dr["SUFIJO"].ToString();

            if (!Convert.IsDBNull(dr["DETALLE"]))
                sufijo.Detalle = dr["DETALLE"].ToString();

            return sufijo;
        }
    }
}
