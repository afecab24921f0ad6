/*
 * Builds and caches the program's data-access objects and connects each one through an entity
 * name. There are two data sources: the default one, fixed to the "CATALOGOS" entity, and a
 * secondary one. The secondary source takes the entity string of whichever entidades call comes
 * first. Most getters ask DamNetMain.getDatosConexion for a connection string and type and pass
 * them to the object's setConnection; some instead, or also, receive a shared DaoSqlConnection.
 * Call set_myAppInfo before any getter that forwards _myAppInfo, because that value is handed over
 * only when the object is created.
 */
using System;
using Alpha.CargaMasiva.Net.DAL.DA;
using Alpha.Persistence.Connection;
using Alpha.Persistence.Connection.ConnectOleDb;
using Alpha.DamNet;


namespace Alpha.CargaMasiva.Net.DAL
{
    /// <summary>
    /// Hands out one shared instance per data-access class, created on first request and reused for
    /// the life of the process. An instance is stored only once its connection data is set, so a
    /// failed lookup is tried again on the next request. Creation is not locked, so two threads
    /// arriving at the same time can each build an instance.
    /// </summary>
    public static class SqlFactoryDA
    {
        /// <summary>
        /// _conn belongs to the default data source and _connSys to the secondary one. Each is
        /// created once and returned to every later caller, so all of them share one connection
        /// object.
        /// </summary>
        static DaoSqlConnection _conn;
        static DaoSqlConnection _connSys;
        /// <summary>
        /// _dataSource is fixed to the "CATALOGOS" entity. _dataSourceSys keeps the entity name
        /// given by the first entidades call.
        /// </summary>
        static IDataSource _dataSource;
        static IDataSource _dataSourceSys;
        /// <summary>
        /// Stays null until set_myAppInfo gets a non-null value; until then, getters that forward
        /// it pass null.
        /// </summary>
        private static String _myAppInfo;

        private static IntervencionDA _intervencionDA;
        private static DocumentosDA _documentosDA;
        private static conjuntoCatalogoDA _conjuntoCatalogoDA;
        private static ReporteNCMDA _reporteNCMDA;
        private static ReporteLNADA _reporteLNADA;

        /// <summary>
        /// From here down, a getter with both a plain and an entidades overload uses one slot for
        /// both. Whichever overload runs first decides the data source and setup of the cached
        /// instance, and the other overload returns that instance.
        /// </summary>
        private static catalogoDA _catalogoDA;
        private static catarticulosDA _catarticulosDA;
        private static SubItemsDA _subItemsDA;
        private static SubItemsRETDA _subItemsRetDA;
        private static Desripcion_AnexoDA _desripcion_anexoDA;
        private static IdArticulo_AnexoDA _idarticulo_anexoDA;
        private static mapeo_paisDA _mapeo_paisDA;
        private static PAISDA _paisDA;
        private static OtrosDA _otrosDA;

        private static AdjuntosCatarticulosDA _adjuntoscatarticulosDA;
        private static UnidadDA _UnidadDA;
        private static PosicionArancelariaDA _PosicionDA;
        private static cataHistoricoDA _cataHistoricoDA;
        private static EstadoMercaderiaDA _EstadoMercaderiaDA;


        /// <summary>
        /// Null is ignored, so a stored value can be replaced but never cleared.
        /// </summary>
        public static void set_myAppInfo(String myAppInfo)
        {
            if (myAppInfo != null)
                _myAppInfo = myAppInfo;
        }

        public static String get_myAppInfo()
        {
            return _myAppInfo;
        }

        // Datasource es general ... no es especifico para sqlserver
        public static void loadDataSource()
        {
            // Los que no son de sqlserver utilizan la conexion por defecto
            // _dataSource es el que uso para obtener la cadena conexion de "Daminet"
            if (_dataSource == null)
            {
                // Created only once. Getters call this first so that _dataSource.NombreEntidad can
                // be read without a null check.
                _dataSource = new DataSourceDam();
                // getConnection() and the parameterless getters that look up
                // _dataSource.NombreEntidad all resolve their connection through this name.
                _dataSource.NombreEntidad = "CATALOGOS";
            }
        }

        public static void loadDataSource(String entidad)
        {
            // Only the first entidad is kept. If the first call passes "A", a later call with "B"
            // leaves NombreEntidad as "A".
            if (_dataSourceSys == null)
            {
                _dataSourceSys = new DataSourceDam();
                _dataSourceSys.NombreEntidad = entidad;
            }
        }

        public static IDaoSqlConnection getConnection()
        {
            // Runs before the connection is built, because setDataSource receives whatever
            // _dataSource holds at that moment.
            loadDataSource();
            if (_conn == null)
            {
                _conn = new DaoSqlConnection();
                _conn.setDataSource(_dataSource);
            }
            return _conn;
        }

        // Sirve cuando necesito varios esquemas para una misma consulta
        public static IDaoSqlConnection getConnection(String entidades)
        {
            // The connection is bound to _dataSourceSys on first use, so the entidades value in
            // effect then decides its entity for every later caller, whatever string they pass.
            loadDataSource(entidades);
            if (_connSys == null)
            {
                _connSys = new DaoSqlConnection();
                _connSys.setDataSource(_dataSourceSys);
            }
            return _connSys;
        }

        /////////////////////////////////////////IntervencionDA/////////////////////////////////////////
        public static IntervencionDA getIntervencionDA()
        {
            loadDataSource();
            // Unlike most getters here, this one passes no _myAppInfo to setConnection.
            if(_intervencionDA ==null)
            {
                DamNetMain v_main = new DamNetMain();
                DatosConexionNet v_cxn;
                // Looks up the connection string and type registered under _dataSource's entity
                // name, which is "CATALOGOS".
                v_cxn = v_main.getDatosConexion(_dataSource.NombreEntidad);
                _intervencionDA = new IntervencionDA();
                _intervencionDA.setConnection(v_cxn.ConnectionStringNet, v_cxn.Tipo);                
            }
            return _intervencionDA;
        }

        /////////////////////////////////////////DocumentosDA/////////////////////////////////////////
        public static DocumentosDA getDocumentosDA()
        {
            loadDataSource();
            // The connection is resolved the same way as for IntervencionDA, but _myAppInfo is
            // forwarded as well.
            if (_documentosDA == null)
            {
                DamNetMain v_main = new DamNetMain();
                DatosConexionNet v_cxn;
                v_cxn = v_main.getDatosConexion(_dataSource.NombreEntidad);
                _documentosDA = new DocumentosDA();
                _documentosDA.setConnection(v_cxn.ConnectionStringNet, v_cxn.Tipo, _myAppInfo);
            }
            return _documentosDA;
        }

        /////////////////////////////////////////conjuntoCatalogoDA/////////////////////////////////////////
        public static conjuntoCatalogoDA getConjuntoCatalogoDA()
        {
            loadDataSource();
            // Built like getDocumentosDA, forwarding _myAppInfo.
            if (_conjuntoCatalogoDA == null)
            {
                DamNetMain v_main = new DamNetMain();
                DatosConexionNet v_cxn;
                v_cxn = v_main.getDatosConexion(_dataSource.NombreEntidad);
                _conjuntoCatalogoDA = new conjuntoCatalogoDA();
                _conjuntoCatalogoDA.setConnection(v_cxn.ConnectionStringNet, v_cxn.Tipo, _myAppInfo);
            }
            return _conjuntoCatalogoDA;
        }

        /////////////////////////////////////////ReporteNCMDA/////////////////////////////////////////
        public static ReporteNCMDA getReporteNCMDA()
        {
            loadDataSource();
            if (_reporteNCMDA == null)
            {
                // Built in a local variable and stored only after every connection is set, so if a
                // lookup throws the slot stays null and the next call starts over.
                ReporteNCMDA reporteNCMDA = new ReporteNCMDA();
                DamNetMain v_main = new DamNetMain();
                DatosConexionNet v_cxn;
                //Internos: Repositorio de Catalogos, por lo tanto su CXN WEB y por default "SQL"
                v_cxn = v_main.getDatosConexion("INTERNOS");
                // Only the connection string of the "INTERNOS" entry is used; its Tipo is ignored.
                reporteNCMDA.setConnectionStringInternos(v_cxn.ConnectionStringNet);
                //Recupero conexion NCM ya que puede ser WEB u ORACLE
                v_cxn = v_main.getDatosConexion("NCM");
                // v_cxn has just been reassigned, so from here it holds the "NCM" entry, not the
                // "INTERNOS" one.
                reporteNCMDA.setConnectionStringNcm(v_cxn.ConnectionStringNet);
                // Also receives the shared default connection, so this object uses the same
                // DaoSqlConnection as every other holder of getConnection().
                reporteNCMDA.setConnection(getConnection());
                _reporteNCMDA = reporteNCMDA;
            }
            return _reporteNCMDA;
        }

        /////////////////////////////////////////ReporteLNADA/////////////////////////////////////////
        public static ReporteLNADA getReporteLNADA()
        {
            loadDataSource();
            if (_reporteLNADA == null)
            {
                // No DamNetMain lookup here; the object gets only the shared default connection.
                _reporteLNADA = new ReporteLNADA();
                _reporteLNADA.setConnection(getConnection());
            }
            return _reporteLNADA;
        }

        // una base de datos "catalogos" / rapinet3
        /////////////////////////////////////////catalogoDA/////////////////////////////////////////
        public static catalogoDA getcatalogoDA()
        {
            // If getcatalogoDA(entidades) ran first, this returns that instance, bound to
            // _dataSourceSys and set up without _myAppInfo.
            loadDataSource();
            if (_catalogoDA == null)
            {
                DamNetMain v_main = new DamNetMain();
                DatosConexionNet v_cxn = v_main.getDatosConexion(_dataSource.NombreEntidad);
                _catalogoDA = new catalogoDA();
                _catalogoDA.setConnection(v_cxn.ConnectionStringNet, v_cxn.Tipo, _myAppInfo);
            }
            return _catalogoDA;
        }

        // Aca si se usan 2 bases de datos / rapinetsys y rapinet3
        /////////////////////////////////////////catalogoDA/////////////////////////////////////////
        public static catalogoDA getcatalogoDA(String entidades)
        {
            // Runs even when _catalogoDA already exists, so a first call here fixes _dataSourceSys
            // for the rest of the process.
            loadDataSource(entidades);
            if (_catalogoDA == null)
            {
                catalogoDA catalogoDA = new catalogoDA();
                DamNetMain v_main = new DamNetMain();
                DatosConexionNet v_cxn;
                v_cxn = v_main.getDatosConexion(_dataSourceSys.NombreEntidad);
                // This overload passes no _myAppInfo.
                catalogoDA.setConnection(v_cxn.ConnectionStringNet, v_cxn.Tipo);
                // With a SQL Server or Oracle connection an extra "NCM" connection string is loaded
                // as well; other connection types do not get it.
                if (v_cxn.Tipo == Tipos.SQLSERVER || v_cxn.Tipo == Tipos.ORACLE)
                {
                    // Only the connection string of the "NCM" entry is used; its Tipo is not
                    // passed on.
                    v_cxn = v_main.getDatosConexion("NCM");
                    catalogoDA.setConnectionStringNcm(v_cxn.ConnectionStringNet);
                }
                // Stored last, so if either lookup throws the slot stays empty and the next call
                // retries.
                _catalogoDA = catalogoDA;
            }
            return _catalogoDA;
        }
        /////////////////////////////////////////catarticulosDA/////////////////////////////////////////
        public static catarticulosDA getcatarticulosDA()
        {
            // Shares the _catarticulosDA slot with the entidades overload, so the first caller
            // decides its connection. Only this overload loads the "NCM" string, and only for
            // SQL Server or Oracle.
            loadDataSource();
            if (_catarticulosDA == null)
            {
                catarticulosDA catarticulosDA = new catarticulosDA();

                DamNetMain v_main = new DamNetMain();
                DatosConexionNet v_cxn;
                v_cxn = v_main.getDatosConexion(_dataSource.NombreEntidad);
                catarticulosDA.setConnection(v_cxn.ConnectionStringNet, v_cxn.Tipo, _myAppInfo);
                if (v_cxn.Tipo == Tipos.SQLSERVER || v_cxn.Tipo == Tipos.ORACLE)
                {
                    v_cxn = v_main.getDatosConexion("NCM");
                    catarticulosDA.setConnectionStringNcm(v_cxn.ConnectionStringNet);
                }
                // Stored last, as in getcatalogoDA(entidades), so a throw during setup leaves the
                // slot empty.
                _catarticulosDA = catarticulosDA;
            }
            return _catarticulosDA;
        }
        /////////////////////////////////////////catarticulosDA/////////////////////////////////////////
        public static catarticulosDA getcatarticulosDA(String entidades)
        {
            // When this overload creates the instance, no "NCM" string is set.
            loadDataSource(entidades);
            if (_catarticulosDA == null)
            {
                DamNetMain v_main = new DamNetMain();
                // Resolved through _dataSourceSys, whose entity name may come from an earlier
                // entidades call rather than this one.
                DatosConexionNet v_cxn = v_main.getDatosConexion(_dataSourceSys.NombreEntidad);
                _catarticulosDA = new catarticulosDA();
                _catarticulosDA.setConnection(v_cxn.ConnectionStringNet ,v_cxn.Tipo);
            }
            return _catarticulosDA;
        }
        /////////////////////////////////////////SubItemsDA/////////////////////////////////////////
        public static SubItemsDA getSubItemsDA()
        {
            // Only a parameterless form exists here, so this object always uses the "CATALOGOS"
            // entry.
            loadDataSource();
            if (_subItemsDA == null)
            {
                DamNetMain v_main = new DamNetMain();
                DatosConexionNet v_cxn;
                v_cxn = v_main.getDatosConexion(_dataSource.NombreEntidad);
                _subItemsDA = new SubItemsDA();
                _subItemsDA.setConnection(v_cxn.ConnectionStringNet, v_cxn.Tipo);
            }
            return _subItemsDA;
        }
        /////////////////////////////////////////SubItemsRETDA/////////////////////////////////////////
        public static SubItemsRETDA getSubItemsRetDA(String entidades)
        {
            // loadDataSource(entidades) runs first, so _dataSourceSys is non-null below even if no
            // other entidades call came before. This getter has no parameterless form.
            loadDataSource(entidades);
            if (_subItemsRetDA == null)
            {
                DamNetMain v_main = new DamNetMain();
                DatosConexionNet v_cxn = v_main.getDatosConexion(_dataSourceSys.NombreEntidad);
                _subItemsRetDA = new SubItemsRETDA();
                _subItemsRetDA.setConnection(v_cxn.ConnectionStringNet, v_cxn.Tipo);
            }
            return _subItemsRetDA;
        }
        /////////////////////////////////////////Desripcion_AnexoDA/////////////////////////////////////////
        public static Desripcion_AnexoDA getDesripcion_AnexoDA()
        {
            loadDataSource();
            // Shares its slot with the entidades overload; only this form forwards _myAppInfo.
            if (_desripcion_anexoDA == null)
            {
                DamNetMain v_main = new DamNetMain();
                DatosConexionNet v_cxn;
                v_cxn = v_main.getDatosConexion(_dataSource.NombreEntidad);
                _desripcion_anexoDA = new Desripcion_AnexoDA();
                _desripcion_anexoDA.setConnection(v_cxn.ConnectionStringNet, v_cxn.Tipo, _myAppInfo);
            }
            return _desripcion_anexoDA;
        }
        /////////////////////////////////////////Desripcion_AnexoDA/////////////////////////////////////////
        public static Desripcion_AnexoDA getDesripcion_AnexoDA(String entidades)
        {
            loadDataSource(entidades);
            // If the parameterless form ran first, this returns that instance, bound to the
            // default data source.
            if (_desripcion_anexoDA == null)
            {
                DamNetMain v_main = new DamNetMain();
                DatosConexionNet v_cxn;
                v_cxn = v_main.getDatosConexion(_dataSourceSys.NombreEntidad);
                _desripcion_anexoDA = new Desripcion_AnexoDA();
                _desripcion_anexoDA.setConnection(v_cxn.ConnectionStringNet, v_cxn.Tipo);
            }
            return _desripcion_anexoDA;
        }
        /////////////////////////////////////////IdArticulo_AnexoDA/////////////////////////////////////////
        public static IdArticulo_AnexoDA getIdArticulo_AnexoDA()
        {
            loadDataSource();
            // Same slot sharing as the Desripcion_AnexoDA pair: only this form forwards
            // _myAppInfo.
            if (_idarticulo_anexoDA == null)
            {
                DamNetMain v_main = new DamNetMain();
                DatosConexionNet v_cxn;
                v_cxn = v_main.getDatosConexion(_dataSource.NombreEntidad);
                _idarticulo_anexoDA = new IdArticulo_AnexoDA();
                _idarticulo_anexoDA.setConnection(v_cxn.ConnectionStringNet, v_cxn.Tipo, _myAppInfo);
            }
            return _idarticulo_anexoDA;
        }
        /////////////////////////////////////////IdArticulo_AnexoDA/////////////////////////////////////////
        public static IdArticulo_AnexoDA getIdArticulo_AnexoDA(String entidades)
        {
            loadDataSource(entidades);
            // Returns the parameterless form's instance, bound to "CATALOGOS", if that form
            // created it first.
            if (_idarticulo_anexoDA == null)
            {
                DamNetMain v_main = new DamNetMain();
                DatosConexionNet v_cxn;
                v_cxn = v_main.getDatosConexion(_dataSourceSys.NombreEntidad);
                _idarticulo_anexoDA = new IdArticulo_AnexoDA();
                _idarticulo_anexoDA.setConnection(v_cxn.ConnectionStringNet, v_cxn.Tipo);
            }
            return _idarticulo_anexoDA;
        }

        /////////////////////////////////////////mapeo_paisDA/////////////////////////////////////////
        public static mapeo_paisDA getmapeo_paisDA()
        {
            loadDataSource();
            // Takes the shared _conn rather than a connection string; the entidades form takes
            // _connSys instead.
            if (_mapeo_paisDA == null)
            {
                _mapeo_paisDA = new mapeo_paisDA();
                _mapeo_paisDA.setConnection(getConnection());
            }
            return _mapeo_paisDA;
        }
        /////////////////////////////////////////mapeo_paisDA/////////////////////////////////////////
        public static mapeo_paisDA getmapeo_paisDA(string entidades)
        {
            loadDataSource(entidades);
            if (_mapeo_paisDA == null)
            {
                _mapeo_paisDA = new mapeo_paisDA();
                // getConnection(entidades) calls loadDataSource(entidades) again, which has no
                // effect because the source already exists.
                _mapeo_paisDA.setConnection(getConnection(entidades));
            }
            return _mapeo_paisDA;
        }
        /////////////////////////////////////////PAISDA/////////////////////////////////////////
        public static PAISDA getPAISDA()
        {
            loadDataSource();
            // Both PAISDA forms build the object the same way and differ only in which data
            // source's entity name they look up.
            if (_paisDA == null)
            {
                DamNetMain v_main = new DamNetMain();
                DatosConexionNet v_cxn;
                v_cxn = v_main.getDatosConexion(_dataSource.NombreEntidad);
                _paisDA = new PAISDA();
                _paisDA.setConnection(v_cxn.ConnectionStringNet, v_cxn.Tipo);
            }
            return _paisDA;
        }
        /////////////////////////////////////////PAISDA/////////////////////////////////////////
        public static PAISDA getPAISDA(string entidades)
        {
            loadDataSource(entidades);
            if (_paisDA == null)
            {
                DamNetMain v_main = new DamNetMain();
                DatosConexionNet v_cxn;
                v_cxn = v_main.getDatosConexion(_dataSourceSys.NombreEntidad);
                _paisDA = new PAISDA();
                _paisDA.setConnection(v_cxn.ConnectionStringNet, v_cxn.Tipo);
            }
            return _paisDA;
        }
        /////////////////////////////////////////OtrosDA/////////////////////////////////////////
        public static OtrosDA getOtrosDA()
        {
            loadDataSource();
            // Reads the "CATALOGOS" entry and passes no _myAppInfo.
            if (_otrosDA == null)
            {
                DamNetMain v_main = new DamNetMain();
                DatosConexionNet v_cxn;
                v_cxn = v_main.getDatosConexion(_dataSource.NombreEntidad);
                _otrosDA = new OtrosDA();
                _otrosDA.setConnection(v_cxn.ConnectionStringNet, v_cxn.Tipo);
            }
            return _otrosDA;
        }
        /////////////////////////////////////////AdjuntosCatarticulosDA/////////////////////////////////////////
        public static AdjuntosCatarticulosDA getAdjuntosCatarticulosDA()
        {
            loadDataSource();
            // Receives the shared default DaoSqlConnection, the same object that getReporteLNADA
            // and getmapeo_paisDA() hand out.
            if (_adjuntoscatarticulosDA == null)
            {
                _adjuntoscatarticulosDA = new AdjuntosCatarticulosDA();
                _adjuntoscatarticulosDA.setConnection(getConnection());
            }
            return _adjuntoscatarticulosDA;
        }
        /////////////////////////////////////////UnidadDA/////////////////////////////////////////
        public static UnidadDA getUnidadDA()
        {
            loadDataSource();
            if (_UnidadDA == null)
            {
                DamNetMain v_main = new DamNetMain();
                DatosConexionNet v_cxn = v_main.getDatosConexion(_dataSource.NombreEntidad);
                _UnidadDA = new UnidadDA();
                _UnidadDA.setConnection(v_cxn.ConnectionStringNet, v_cxn.Tipo);
            }
            return _UnidadDA;
        }
        /////////////////////////////////////////PosicionArancelariaDA/////////////////////////////////////////
        public static PosicionArancelariaDA getPosicionDA()
        {
            // Called although the lookup below uses the fixed name "NCM" rather than _dataSource.
            loadDataSource();
            if (_PosicionDA == null)
            {
                DamNetMain v_main = new DamNetMain();
                DatosConexionNet v_cxn;
                v_cxn = v_main.getDatosConexion("NCM");
                // No uso el _dataSource.NombreEntidad: es util para todo esquema ya que el 
                //                                      repositorio NCM es de Daminet
                _PosicionDA = new PosicionArancelariaDA();
                // The Tipo of the "NCM" entry is passed too, so this object follows whatever type
                // that entry names, and _myAppInfo is forwarded.
                _PosicionDA.setConnection(v_cxn.ConnectionStringNet, v_cxn.Tipo, _myAppInfo);
            }
            return _PosicionDA;
        }
        /////////////////////////////////////////cataHistoricoDA/////////////////////////////////////////
        public static cataHistoricoDA getCataHistoricoDA()
        {
            loadDataSource();
            // Built like getDocumentosDA: "CATALOGOS" entry plus _myAppInfo.
            if (_cataHistoricoDA == null)
            {
                DamNetMain v_main = new DamNetMain();
                DatosConexionNet v_cxn;
                v_cxn = v_main.getDatosConexion(_dataSource.NombreEntidad);
                _cataHistoricoDA = new cataHistoricoDA();
                _cataHistoricoDA.setConnection(v_cxn.ConnectionStringNet, v_cxn.Tipo, _myAppInfo);
            }
            return _cataHistoricoDA;
        }
        /////////////////////////////////////////EstadoMercaderiaDA/////////////////////////////////////////
        public static EstadoMercaderiaDA getEstadoMercaderiaDA()
        {
            loadDataSource();
            // Built like getUnidadDA: it reads the "CATALOGOS" entry and passes no _myAppInfo.
            if (_EstadoMercaderiaDA == null)
            {
                DamNetMain v_main = new DamNetMain();
                DatosConexionNet v_cxn = v_main.getDatosConexion(_dataSource.NombreEntidad);
                _EstadoMercaderiaDA = new EstadoMercaderiaDA();
                _EstadoMercaderiaDA.setConnection(v_cxn.ConnectionStringNet, v_cxn.Tipo);
            }
            return _EstadoMercaderiaDA;
        }
    }
}
