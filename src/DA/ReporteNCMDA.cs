/*
 * Reads NCM report rows from SQL Server by catalog, by NCM prefix or by interno, joining tables
 * from three databases whose names come from the Initial Catalog of three connection strings. Both
 * setters must run before the report methods, which derive the database names from the stored
 * strings and from the DaoBase connection, then splice them into the query text with
 * string.Format. The three report methods turn each row into a FilaReporteNCM through
 * _cargarFilaReporteNCM, or its extension _cargarFilaReporteNCMPorInterno, which decodes tax codes
 * and skips null columns. The methods that use the DaoBase connection hand errors to setError in
 * their catch, return null after it, and call closeConnection and checkOK in finally.
 */
using System;
using Alpha.Persistence.Connection;
using System.Data.SqlClient;
using Alpha.CargaMasiva.Net.DAL.Entities;
using System.Collections.Generic;
using System.Data;

namespace Alpha.CargaMasiva.Net.DAL.DA
{
    public class ReporteNCMDA: DaoBase
    {
        /// <summary>
        /// Supplies the database name used as placeholder {1} and the connection that
        /// InternosConNcm opens; set it through setConnectionStringInternos before any query runs.
        /// </summary>
        private string connStringInternos;
        /// <summary>
        /// Supplies the database name used as placeholder {2}; set it through
        /// setConnectionStringNcm before the report methods run.
        /// </summary>
        private string connStringNcm;
        public static string GetFinalSqlWithParams(SqlCommand command)
        {
            string insertQuery = command.CommandText;
            foreach (SqlParameter p in command.Parameters)
            {
                var pName = p.ParameterName;
                var pValue = p.Value.ToString();
                if (p.DbType == DbType.String || p.DbType == DbType.DateTime)
                {
                    // Only String and DateTime values get quotes; other types go in bare, so Int32
                    // 5 becomes 5.
                    pValue = "'" + pValue + "'";
                }
                insertQuery = insertQuery.Replace(pName, pValue);
            }
            return insertQuery;
        }

        public void setConnectionStringInternos(string connString)
        {
            connStringInternos = connString;
        }
        public void setConnectionStringNcm(string connString)
        {
            connStringNcm = connString;
        }
        /// <summary>
        /// Builds the report for one catalog, or for every catalog of a set when idCatalogo starts
        /// with '#'. INTERNO is selected as an empty string, so each returned row has interno set
        /// to ''.
        /// </summary>
        public List<FilaReporteNCM> CargarReporteNCM(string idCatalogo)
        {
            try
            {
                List<FilaReporteNCM> lista = new List<FilaReporteNCM>();

                // One builder is reused: each assignment to ConnectionString replaces all of its
                // keys, so InitialCatalog reads the database of the string just assigned.
                SqlConnectionStringBuilder csbAlpha = new SqlConnectionStringBuilder(connStringInternos);
                string dbInternos = csbAlpha.InitialCatalog;
                csbAlpha.ConnectionString=connStringNcm;
                string dbNcm = csbAlpha.InitialCatalog;
                var connAlpha = this.getSqlConnection();
                csbAlpha.ConnectionString=connAlpha.ConnectionString;
                  
                // This database name becomes {0}, with dbInternos as {1} and dbNcm as {2}.
                string dbAlpha = csbAlpha.InitialCatalog;
                // {0} holds the catalog and intervention tables and {2} the NCM tables; {1} is not
                // used in this query. The NCM row is matched on the first 14 characters of the
                // code. intervenciones gets a leading comma before each name through FOR XML PATH,
                // and STUFF removes the first character, so ',A,B' becomes 'A,B'.
                // intervencionesNCM builds its flags the same way and RIGHT drops the first comma,
                // so ',LNA,Dumping' becomes 'LNA,Dumping', while an empty string stays ''.
                using (SqlCommand command = new SqlCommand(string.Format(@"SELECT '' INTERNO ,IDARTICULO,
ncm=cat.ncm,
derImpoExtrazona=cast(n.[015] as numeric(13,4)),
estadistica=cast(n.[016] as numeric(13,4)),
derExpo=cast(n.[018] as numeric(13,4)),
reintegroExtrazona=cast(n.[019] as numeric(13,4)),
derImpoIntrazona=cast(n.[021] as numeric(13,4)),
reintegroBrasil=cast(n.[023] as numeric(13,4)),
reintegroUruguay=cast(n.[024] as numeric(13,4)),
reintegroParaguay=cast(n.[025] as numeric(13,4)),
iva=n.[048],ivaAdicional=n.[082],
descripcion,otros,tieneLna=case when exists (select * from {2}.dbo.LNAPosicionesRes5 as lna2 where lna2.posicion COLLATE DATABASE_DEFAULT=cat.ncm and lna2.Comodin=1)
or anexo is not null then 1 else 0 end
,anexo,observacion1,observacion2,segElectrica=n.[052],
tieneDJCP =case when exists (select * from {2}.dbo.djcp as dj where cat.ncm COLLATE DATABASE_DEFAULT like dj.ncm+'%') then 1 else 0 end,
dumping=CASE WHEN EXISTS (SELECT * FROM {2}.dbo.NCM_DUMPING AS nd WHERE nd.ncm COLLATE DATABASE_DEFAULT=n.POSICION_ARANCELARIA) THEN '*' ELSE '' END,
                intervenciones=STUFF((SELECT ','+i.Nombre FROM {0}.dbo.IntervencionesCatarticulos AS ic INNER JOIN {0}.dbo.Intervenciones 
                            AS i ON ic.IdIntervencion=i.GeneradorId WHERE ic.IdCatalogo=cat.IdCatalogo AND ic.IdArticulo=cat.IDARTICULO FOR XML PATH('')),1,1,''),              
    intervencionesNCM =(select case when len(ListaIntervencionesNCM.IntervencionesNCM) > 0 then 
    right(ListaIntervencionesNCM.IntervencionesNCM,len(ListaIntervencionesNCM.IntervencionesNCM) - 1)  else '' end from (
    Select 
    case when [052] = '*' THEN ',Seguridad Electrica' else '' end + 
    case when [019] IS NULL THEN '' else ',Reintegros' END +
    CASE WHEN EXISTS(SELECT * FROM {2}.dbo.LNAPosicionesRes5 AS l WHERE
    l.posicion=(posicion_arancelaria)) THEN ',LNA' ELSE '' END +
    CASE WHEN EXISTS(SELECT * FROM {2}.dbo.DJCP AS d WHERE left(d.ncm,10)=left(POSICION_ARANCELARIA,10)) THEN ',DJCP' ELSE '' END +
    CASE WHEN EXISTS(SELECT * FROM {2}.dbo.NCM_DUMPING AS nd WHERE nd.ncm=POSICION_ARANCELARIA) THEN ',Dumping' ELSE '' END +
    CASE WHEN EXISTS(SELECT * FROM {2}.dbo.NCM_BienDeCapital AS bk WHERE bk.ncm=POSICION_ARANCELARIA) THEN ',Bien de Capital' ELSE '' END as IntervencionesNCM 
    from ncm where posicion_arancelaria = cat.ncm ) as ListaIntervencionesNCM),
Case WHEN BK.NCM is not null then '*' END as BDCapital,
                ImpPais=IMP.Porcentaje,
                IIBB=NULL

from {0}.dbo.catarticulos as cat 
left join {2}.dbo.ncm as n on left(n.POSICION_ARANCELARIA,14) COLLATE DATABASE_DEFAULT=left(cat.ncm,14) 
left join {2}.dbo.LNAPosicionesRes5 as lna on lna.posicion COLLATE DATABASE_DEFAULT=n.POSICION_ARANCELARIA 
left join {2}.dbo.NCM_BienDeCapital bk on BK.NCM COLLATE DATABASE_DEFAULT=cat.ncm COLLATE DATABASE_DEFAULT
left join {2}.dbo.NCM_ImpuestoPais IMP on IMP.NCM COLLATE DATABASE_DEFAULT=cat.ncm COLLATE DATABASE_DEFAULT
where cat.IdCatalogo=@IDCATALOGO OR 
(@IDCATALOGO LIKE '#%' AND EXISTS(SELECT * FROM {0}.dbo.catalogoConjunto AS cc WHERE cc.Catalogo 
COLLATE DATABASE_DEFAULT=cat.IdCatalogo AND cc.ConjuntoId=SUBSTRING(@IDCATALOGO,2,9999)))",dbAlpha,dbInternos,dbNcm), this.getSqlConnection()))
                {
                  
                    // Besides an exact IdCatalogo match, a value such as '#12' selects every
                    // catalog that catalogoConjunto lists under ConjuntoId '12', the text after
                    // the '#'.
                    command.Parameters.AddWithValue("@idCatalogo", idCatalogo);

                    // Returning inside the using blocks still runs the finally block, so
                    // closeConnection runs after the rows are read.
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // An unknown iva or ivaAdicional code throws inside the mapper, so
                            // control goes to the catch and the partly built list is dropped.
                            lista.Add(this._cargarFilaReporteNCM(reader));
                        }
                        return lista;
                    }
                }
            }catch (Exception ex)
            {
                // Records the failure through the base class; after finally, the method falls
                // through to return null.
                setError(ex, _message);
            }
            finally
            {
                closeConnection();
                checkOK();
            }
            return null;
        }
        /// <summary>
        /// Lists the distinct interno values from subitems whose ncm starts with the given text, so
        /// '8471' matches '8471.30.12'; % or _ inside ncm act as LIKE wildcards. It opens and
        /// disposes its own connection from connStringInternos, so closeConnection and checkOK are
        /// not called here, and it returns null after setError on failure.
        /// </summary>
        public DataTable InternosConNcm(string ncm)
        {
           
            try {
                using (SqlConnection conn = new SqlConnection(connStringInternos))
                {
                    conn.Open();
                    using (SqlCommand command = new SqlCommand("SELECT DISTINCT interno FROM subitems WHERE ncm like @ncm +'%'", conn))
                    {
                        command.Parameters.AddWithValue("@ncm", ncm);
                        using (SqlDataAdapter adapter = new SqlDataAdapter(command))
                        {
                            DataTable dt = new DataTable();
                            adapter.Fill(dt);
                            return dt;
                        }
                    }
                }
                
            }
           
            catch (Exception ex)
            {
                setError(ex, _message);
            }
            return null;
        }
        /// <summary>
        /// Builds report rows for every subitems line whose ncm starts with the given text, in
        /// subitems id order, adding the declared quantity, unit, prices and weights to the NCM
        /// data.
        /// </summary>
        public List<FilaReporteNCM> CargarReporteNCMPorNcm(string ncm)
        {
            try
            {
                SqlConnectionStringBuilder csbAlpha = new SqlConnectionStringBuilder(connStringInternos);
                string dbInternos = csbAlpha.InitialCatalog;
                csbAlpha.ConnectionString=connStringNcm;
                string dbNcm = csbAlpha.InitialCatalog;
                var connAlpha = this.getSqlConnection();
                csbAlpha.ConnectionString=connAlpha.ConnectionString;
                  
                string dbAlpha = csbAlpha.InitialCatalog;

                List<FilaReporteNCM> itemsPosicionNcm = new List<FilaReporteNCM>();
                // Rows start from subitems in {1}, so a line keeps its row when no catalog
                // article, unit or NCM row matches, and those columns come back null. Bien de
                // Capital and Impuesto País are joined on the catalog article's ncm (c.ncm), not
                // on the line's own code, and IIBB is always NULL. LNAPosicionesRes5 inside
                // tieneLna and ncm inside the subquery have no database prefix, so they resolve in
                // the connection's current database.
                using (SqlCommand command = new SqlCommand(string.Format(@"SELECT s.IdCatalogo,s.IDARTICULO,s.INTERNO,s.ncm,derImpoExtrazona=cast(n.[015] as numeric(13,4))
                ,estadistica=cast(n.[016] as numeric(13,4)),derExpo=cast(n.[018] as numeric(13,4)),reintegroExtrazona=cast(n.[019] as numeric(13,4))
	            ,derImpoIntrazona=cast(n.[021] as numeric(13,4)),reintegroBrasil=cast(n.[023] as numeric(13,4))
                ,reintegroUruguay=cast(n.[024] as numeric(13,4)),reintegroParaguay=cast(n.[025] as numeric(13,4)),iva=n.[048],ivaAdicional=n.[082],s.descripcion
	            ,s.otros,tieneLna=case when exists (select * from LNAPosicionesRes5 as lna2 where lna2.posicion=s.ncm and lna2.Comodin=1) or anexo is 
                not null then 1 else 0 end,anexo,observacion1,observacion2,segElectrica=n.[052],tieneDJCP=case when exists (select *
                from {2}.dbo.djcp AS dj where s.ncm like dj.ncm+'%' COLLATE DATABASE_DEFAULT) then 1 else 0 end,cantDecl=s.Cantidad,
                descUnidadDecl=u.Descripcion,s.Preciounitario,s.FOB,s.InsumosACons, s.InsumosTemp,s.KGNETO,s.SUFIJOS,
                dumping=CASE WHEN EXISTS(SELECT * FROM {2}.dbo.NCM_DUMPING AS nd WHERE nd.ncm=n.POSICION_ARANCELARIA) THEN '*' ELSE '' END,
                intervenciones=STUFF((SELECT ','+i.Nombre FROM {0}.dbo.IntervencionesCatarticulos AS ic INNER JOIN {0}.dbo.Intervenciones 
                            AS i ON ic.IdIntervencion=i.GeneradorId WHERE ic.IdCatalogo=c.IdCatalogo AND ic.IdArticulo=c.IDARTICULO FOR XML PATH('')),1,1,''),              
    intervencionesNCM =(select case when len(ListaIntervencionesNCM.IntervencionesNCM) > 0 then 
    right(ListaIntervencionesNCM.IntervencionesNCM,len(ListaIntervencionesNCM.IntervencionesNCM) - 1)  else '' end from (
    Select 
    case when [052] = '*' THEN ',Seguridad Electrica' else '' end + 
    case when [019] IS NULL THEN '' else ',Reintegros' END +
    CASE WHEN EXISTS(SELECT * FROM {2}.dbo.LNAPosicionesRes5 AS l WHERE
    l.posicion=(posicion_arancelaria)) THEN ',LNA' ELSE '' END +
    CASE WHEN EXISTS(SELECT * FROM {2}.dbo.DJCP AS d WHERE left(d.ncm,10)=left(POSICION_ARANCELARIA,10)) THEN ',DJCP' ELSE '' END +
    CASE WHEN EXISTS(SELECT * FROM {2}.dbo.NCM_DUMPING AS nd WHERE nd.ncm=POSICION_ARANCELARIA) THEN ',Dumping' ELSE '' END +
    CASE WHEN EXISTS(SELECT * FROM {2}.dbo.NCM_BienDeCapital AS bk WHERE bk.ncm=POSICION_ARANCELARIA) THEN ',Bien de Capital' ELSE '' END as IntervencionesNCM 
    from ncm where posicion_arancelaria = c.ncm ) as ListaIntervencionesNCM)
,
Case WHEN BK.NCM is not null then '*' END as BDCapital,
                ImpPais=IMP.Porcentaje,
                IIBB=NULL
                from {1}.dbo.subitems AS s
	            left join {0}.dbo.catarticulos AS c on s.IdCatalogo=c.IdCatalogo and s.IDARTICULO=LTRIM(RTRIM(c.IDARTICULO)) COLLATE DATABASE_DEFAULT
	            left join {1}.dbo.unidades AS u on s.IdUnidad=u.id COLLATE DATABASE_DEFAULT
	            left join {2}.dbo.ncm AS n on left(n.POSICION_ARANCELARIA,14)=left(s.ncm,14) COLLATE DATABASE_DEFAULT
	            left join {2}.dbo.LNAPosicionesRes5 as lna on lna.posicion=n.POSICION_ARANCELARIA COLLATE DATABASE_DEFAULT
                left join {2}.dbo.NCM_BienDeCapital bk on BK.NCM COLLATE DATABASE_DEFAULT=c.ncm COLLATE DATABASE_DEFAULT
                left join {2}.dbo.NCM_ImpuestoPais IMP on IMP.NCM COLLATE DATABASE_DEFAULT=c.ncm COLLATE DATABASE_DEFAULT
	            where s.ncm LIKE @ncm + '%' order by s.id", dbAlpha, dbInternos, dbNcm), connAlpha))
                {
                    command.Parameters.AddWithValue("@ncm", ncm);
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The extended mapper is needed because this query also returns
                            // IdCatalogo and the declared-quantity columns.
                            itemsPosicionNcm.Add(this._cargarFilaReporteNCMPorInterno(reader));
                        }
                        return itemsPosicionNcm;
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex, _message);
            }
            finally
            {
                closeConnection();
                checkOK();
            }
            return null;
        }
        /// <summary>
        /// Same report as CargarReporteNCMPorNcm, but limited to the lines of one interno. Here
        /// Bien de Capital and Impuesto País are matched on the line's own ncm, and IIBB is looked
        /// up for each row.
        /// </summary>
        public List<FilaReporteNCM> CargarReporteNCMPorInterno(string interno)
        {
            try
            {
                
                SqlConnectionStringBuilder csbAlpha = new SqlConnectionStringBuilder(connStringInternos);
                string dbInternos = csbAlpha.InitialCatalog;
                csbAlpha.ConnectionString=connStringNcm;
                string dbNcm = csbAlpha.InitialCatalog;
                var connAlpha = this.getSqlConnection();
                csbAlpha.ConnectionString=connAlpha.ConnectionString;
                  
                string dbAlpha = csbAlpha.InitialCatalog;
                List<FilaReporteNCM> itemsPosicionNcm = new List<FilaReporteNCM>();
                // IIBB is the INGBRU of the clientes whose cuit is the cuitcliente of a caratula
                // with this interno. That scalar subquery must yield at most one value, or the
                // command fails and control goes to the catch. clientes and caratula have no
                // database prefix, so they resolve in the connection's current database.
                using (SqlCommand command = new SqlCommand(string.Format(@"SELECT s.Interno , s.IdCatalogo,s.IDARTICULO,s.ncm,derImpoExtrazona=cast(n.[015] as numeric(13,4))
                ,estadistica=cast(n.[016] as numeric(13,4)),derExpo=cast(n.[018] as numeric(13,4)),reintegroExtrazona=cast(n.[019] as numeric(13,4))
	            ,derImpoIntrazona=cast(n.[021] as numeric(13,4)),reintegroBrasil=cast(n.[023] as numeric(13,4))
                ,reintegroUruguay=cast(n.[024] as numeric(13,4)),reintegroParaguay=cast(n.[025] as numeric(13,4)),iva=n.[048],ivaAdicional=n.[082],s.descripcion
	            ,s.otros,tieneLna=case when exists (select * from LNAPosicionesRes5 as lna2 where lna2.posicion=s.ncm and lna2.Comodin=1) or anexo is 
                not null then 1 else 0 end,anexo,observacion1,observacion2,segElectrica=n.[052],tieneDJCP=case when exists (select *
                from {2}.dbo.djcp AS dj where s.ncm like dj.ncm+'%' COLLATE DATABASE_DEFAULT) then 1 else 0 end,cantDecl=s.Cantidad,
                descUnidadDecl=u.Descripcion,s.Preciounitario,s.FOB,s.InsumosACons,s.InsumosTemp, s.KGNETO,s.SUFIJOS,
                dumping=CASE WHEN EXISTS(SELECT * FROM {2}.dbo.NCM_DUMPING AS nd WHERE nd.ncm=n.POSICION_ARANCELARIA) THEN '*' ELSE '' END,
               intervenciones=STUFF((SELECT ','+i.Nombre FROM {0}.dbo.IntervencionesCatarticulos AS ic INNER JOIN {0}.dbo.Intervenciones 
                            AS i ON ic.IdIntervencion=i.GeneradorId WHERE ic.IdCatalogo=c.IdCatalogo AND ic.IdArticulo=c.IDARTICULO FOR XML PATH('')),1,1,''),              
    intervencionesNCM =(select case when len(ListaIntervencionesNCM.IntervencionesNCM) > 0 then 
right(ListaIntervencionesNCM.IntervencionesNCM,len(ListaIntervencionesNCM.IntervencionesNCM) - 1)  else '' end from (
Select 
case when [052] = '*' THEN ',Seguridad Electrica' else '' end + 
case when [019] IS NULL THEN '' else ',Reintegros' END +
CASE WHEN EXISTS(SELECT * FROM {2}.dbo.LNAPosicionesRes5 AS l WHERE
l.posicion=(posicion_arancelaria)) THEN ',LNA' ELSE '' END +
CASE WHEN EXISTS(SELECT * FROM {2}.dbo.DJCP AS d WHERE left(d.ncm,10)=left(POSICION_ARANCELARIA,10)) THEN ',DJCP' ELSE '' END +
CASE WHEN EXISTS(SELECT * FROM {2}.dbo.NCM_DUMPING AS nd WHERE nd.ncm=POSICION_ARANCELARIA) THEN ',Dumping' ELSE '' END +
CASE WHEN EXISTS(SELECT * FROM {2}.dbo.NCM_BienDeCapital AS bk WHERE bk.ncm=POSICION_ARANCELARIA) THEN ',Bien de Capital' ELSE '' END as IntervencionesNCM 
from ncm where posicion_arancelaria = s.ncm ) as ListaIntervencionesNCM)
,
                Case WHEN BK.NCM is not null then '*' END as BDCapital,
                ImpPais=IMP.Porcentaje,
                IIBB=(select INGBRU from clientes where cuit in (select cuitcliente from caratula where interno = s.interno))
                from {1}.dbo.subitems AS s
	            left join {0}.dbo.catarticulos AS c on s.IdCatalogo=c.IdCatalogo and s.IDARTICULO=LTRIM(RTRIM(c.IDARTICULO)) COLLATE DATABASE_DEFAULT
	            left join {1}.dbo.unidades AS u on s.IdUnidad=u.id COLLATE DATABASE_DEFAULT
	            left join {2}.dbo.ncm AS n on left(n.POSICION_ARANCELARIA,14)=left(s.ncm,14) COLLATE DATABASE_DEFAULT
	            left join {2}.dbo.LNAPosicionesRes5 as lna on lna.posicion=n.POSICION_ARANCELARIA COLLATE DATABASE_DEFAULT
                left join {2}.dbo.NCM_BienDeCapital bk on BK.NCM COLLATE DATABASE_DEFAULT=s.ncm COLLATE DATABASE_DEFAULT
                left join {2}.dbo.NCM_ImpuestoPais IMP on IMP.NCM COLLATE DATABASE_DEFAULT=s.ncm COLLATE DATABASE_DEFAULT
	            where s.interno=@interno order by s.id", dbAlpha, dbInternos, dbNcm), connAlpha))
                {
                    command.Parameters.AddWithValue("@interno", interno);
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            itemsPosicionNcm.Add(this._cargarFilaReporteNCMPorInterno(reader));
                        }
                        return itemsPosicionNcm;
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex, _message);
            }
            finally
            {
                closeConnection();
                checkOK();
            }
            return null;
        }
        /// <summary>
        /// Returns IDARTICULO and ncm for each article of one catalog, read from dbo.catarticulos
        /// in the DaoBase connection's database. A null column leaves that field at its default, a
        /// catalog with no articles gives an empty list, and a failure gives null after setError.
        /// </summary>
        public List<ArticuloNCM> CargarNCMParaWebService(string idCatalogo)
        {
            try
            {
                List<ArticuloNCM> lista = new List<ArticuloNCM>();
                
             
                using (SqlCommand command = new SqlCommand(@"SELECT IDARTICULO,ncm FROM dbo.catarticulos WHERE IdCatalogo=@idCatalogo", this.getSqlConnection()))
                {
                    command.Parameters.AddWithValue("@idCatalogo", idCatalogo);
                    

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var elem = new ArticuloNCM();
                            if (reader["IDARTICULO"] != DBNull.Value)
                            {
                                elem.idArticulo = reader["IDARTICULO"].ToString();
                            }
                            if (reader["ncm"] != DBNull.Value)
                            {
                                elem.ncm = reader["ncm"].ToString();
                            }
                            lista.Add(elem);
                        }
                        return lista;
                    }
                }
            }
            catch (Exception ex)
            {
                setError(ex, _message);
            }
            finally
            {
                closeConnection();
                checkOK();
            }
            return null;
        }
        /// <summary>
        /// Maps the columns that all three report queries share; a DBNull column leaves its field
        /// at the default. Each column named here must exist in the result, or the reader's indexer
        /// throws.
        /// </summary>
        private FilaReporteNCM _cargarFilaReporteNCM(SqlDataReader dr)
        {
            FilaReporteNCM fila = new FilaReporteNCM();
            if (!Convert.IsDBNull(dr["IDARTICULO"]))
            {
                fila.idArticulo = dr["IDARTICULO"].ToString();                
            }
            if (!Convert.IsDBNull(dr["ncm"]))
            {
                fila.ncm = dr["ncm"].ToString();                
            }
            if (!Convert.IsDBNull(dr["derImpoExtrazona"]))
            {
                fila.porcDerImpoExtrazona = Convert.ToDecimal(dr["derImpoExtrazona"]);                
            }
            if (!Convert.IsDBNull(dr["estadistica"]))
            {
                fila.porcEstadistica = Convert.ToDecimal(dr["estadistica"]);                
            }
            if (!Convert.IsDBNull(dr["derExpo"]))
            {
                fila.porcDerExpo = Convert.ToDecimal(dr["derExpo"]);                
            }
            if (!Convert.IsDBNull(dr["reintegroExtrazona"]))
            {
                fila.porcReintegroExtrazona=Convert.ToDecimal(dr["reintegroExtrazona"]);
            }
            if (!Convert.IsDBNull(dr["derImpoIntrazona"]))
            {
                fila.porcDerImpoIntrazona=Convert.ToDecimal(dr["derImpoIntrazona"]);
            }
            // Convert.ToString maps DBNull to an empty string, so these two fields are never null.
            fila.descripcion = Convert.ToString(dr["descripcion"]);
            
            fila.otros = Convert.ToString(dr["otros"]);
            if (!Convert.IsDBNull(dr["iva"]))
            {
                // iva holds a code, not a rate: 0 gives 0%, 1 gives 10.5%, 2 gives 21%, 3 marks
                // the rate as variable, and any other code throws.
                short ivaId = Convert.ToInt16(dr["iva"]);

                
                switch (ivaId)
                {
                    // Code 0 also sets porcIvaAdic to zero; a non-null ivaAdicional then
                    // overwrites it below.
                    case 0:
                        fila.porcIva = 0.0M;
                        fila.porcIvaAdic = 0.0M;
                        fila.ivaVariable = false;
                        break;
                    case 1:
                        fila.porcIva = 10.5M;
                        fila.ivaVariable = false;
                        break;
                    case 2:
                        fila.porcIva = 21.0M;
                        fila.ivaVariable = false;
                        break;
                    case 3:
                        fila.ivaVariable = true;
                        break;
                    default:
                        throw new InvalidOperationException("Iva adicional desconocido");
                }
            }
            // This runs after iva, so its ivaVariable wins: iva 3 with ivaAdicional 1 ends with
            // porcIvaAdic 10 and ivaVariable false. The codes are 0 for 0%, 1 for 10%, 3 for 20%
            // and 5 for variable; 2, 4 and any other value throw.
            if (!Convert.IsDBNull(dr["ivaAdicional"]))
            {                
                switch (Convert.ToInt16(dr["ivaAdicional"]))
                {
                    case 0:
                        fila.porcIvaAdic = 0.0M;
                        fila.ivaVariable = false;
                        break;
                    case 1:
                        fila.porcIvaAdic = 10.0M;
                        fila.ivaVariable = false;
                        break;
                    case 3:
                        fila.porcIvaAdic = 20.0M;
                        fila.ivaVariable = false;
                        break;
                    case 5:
                        fila.ivaVariable = true;
                        break;
                    default:
                        throw new InvalidOperationException("Iva adicional desconocido");
                }
            }
            // SQL sets tieneLna to 1 when an LNA row with Comodin=1 has exactly this code or the
            // joined LNA row has an anexo, else 0; only 1 maps to true.
            if(!Convert.IsDBNull(dr["tieneLna"]))
            {
                fila.tieneLna=Convert.ToInt32(dr["tieneLna"])==1;
            }
            
            // anexo comes from the joined LNA row, so a value of 3 becomes 'Anexo 3'.
            if (!Convert.IsDBNull(dr["anexo"]))
            {
                fila.anexoLna = "Anexo " + dr["anexo"].ToString();
            }
            if (!Convert.IsDBNull(dr["observacion1"]))
            {
                fila.observacion1 = dr["observacion1"].ToString();
            }
            if (!Convert.IsDBNull(dr["observacion2"]))
            {
                fila.observacion2 = dr["observacion2"].ToString();
            }
            if (!Convert.IsDBNull(dr["segElectrica"]))
            {
                fila.segElectrica = dr["segElectrica"].ToString();
            }
            // SQL sets tieneDJCP to 1 when some DJCP code is a prefix of this code, as DJCP '8471'
            // is for '8471.30.12'.
            if (!Convert.IsDBNull(dr["tieneDJCP"]))
            {
                fila.tieneDJCP = Convert.ToInt32(dr["tieneDJCP"]) == 1;
            }
            // SQL always returns '*' or '' here, so dumping is never left unset on a row.
            if (!Convert.IsDBNull(dr["dumping"]))
            {
                fila.dumping = dr["dumping"].ToString();
            }
            if (!Convert.IsDBNull(dr["intervenciones"]))
            {
                fila.intervenciones = dr["intervenciones"].ToString();
            }
            if (!Convert.IsDBNull(dr["intervencionesNCM"]))
            {
                fila.intervencionesNCM = dr["intervencionesNCM"].ToString();
            }
            // BDCapital is '*' or NULL from SQL, so the field stays at its default when no Bien de
            // Capital row matched.
            if (!Convert.IsDBNull(dr["BDCapital"]))
            {
                fila.BDCapital = dr["BDCapital"].ToString();
            }
            // ImpPais and IIBB are stored as float; IIBB is NULL in the catalog and NCM-prefix
            // queries, so only the interno query fills it.
            if (!Convert.IsDBNull(dr["ImpPais"]))
            {
                fila.ImpPais = Convert.ToSingle(dr["ImpPais"]);
            }
            if (!Convert.IsDBNull(dr["IIBB"]))
            {
                fila.IIBB = Convert.ToSingle(dr["IIBB"]);
            }
            // The catalog query names this column INTERNO; the reader's name lookup falls back to
            // a case-insensitive match, so 'interno' finds it and sets ''.
            if (!Convert.IsDBNull(dr["interno"]))
            {
                fila.interno = dr["interno"].ToString();
            }
           
            return fila;
        }
        /// <summary>
        /// Adds the subitems columns that only the NCM-prefix and interno queries select to the
        /// shared mapping; on the catalog query's reader it would throw at IdCatalogo.
        /// </summary>
        private FilaReporteNCM _cargarFilaReporteNCMPorInterno(SqlDataReader dr)
        {
            var fila = this._cargarFilaReporteNCM(dr);
            // A line with no matching catalog gives DBNull from the left join, which
            // Convert.ToString turns into ''.
            fila.IdCatalogo = Convert.ToString(dr["IdCatalogo"]);
            if (!Convert.IsDBNull(dr["cantDecl"]))
            {
                // Quantity, FOB, input values and net weight become float, while Preciounitario
                // stays decimal.
                fila.cantDecl = Convert.ToSingle(dr["cantDecl"]);
            }
            fila.descUnidadDecl = Convert.ToString(dr["descUnidadDecl"]);
            if (!Convert.IsDBNull(dr["Preciounitario"]))
            {
                fila.Preciounitario = Convert.ToDecimal(dr["Preciounitario"]);
            }
            if (!Convert.IsDBNull(dr["FOB"]))
            {
                fila.FOB = Convert.ToSingle(dr["FOB"]);
            }
            if (!Convert.IsDBNull(dr["InsumosACons"]))
            {
                fila.InsumosACons = Convert.ToSingle(dr["InsumosACons"]);
            }
            if (!Convert.IsDBNull(dr["InsumosTemp"]))
            {
                fila.InsumosTemp = Convert.ToSingle(dr["InsumosTemp"]);
            }
            if (!Convert.IsDBNull(dr["KGNETO"]))
            {
                fila.KGNETO = Convert.ToSingle(dr["KGNETO"]);
            }
            fila.SUFIJOS = Convert.ToString(dr["SUFIJOS"]);
            // This reads the same column the base mapper already read, so interno is set again
            // with the same value.
            if (!Convert.IsDBNull(dr["Interno"]))
            {
                fila.interno = dr["Interno"].ToString();
            }
           
            return fila;
        }


    }
}
