namespace Alpha.CargaMasiva.Net.DAL.Entities
{
  using System;
  using System.Collections.Generic;
  using Alpha.Util.Help;

  /// <summary>
  /// Descripción breve de catarticulos.
  /// </summary>
  public class catarticulos : Icarticulos_vista, Icarticulos_vista_resultado
  {
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad IdCatalogo.
    /// </summary>
    private string _IdCatalogo;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad IDARTICULO.
    /// </summary>
    private string _IDARTICULO;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad ncm.
    /// </summary>
    private string _ncm;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad IdUnidad.
    /// </summary>
    private string _IdUnidad;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad Cantidad.
    /// </summary>
    private double _Cantidad;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad Preciounitario.
    /// </summary>
    private double _Preciounitario;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad Estadistica.
    /// </summary>
    private string _Estadistica;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad valorrelacionestadistica.
    /// </summary>
    private double _valorrelacionestadistica;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad IdPais.
    /// </summary>
    private string _IdPais;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad EstadoMerc.
    /// </summary>
    private string _EstadoMerc;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad Sufijos.
    /// </summary>
    private string _Sufijos;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad descripcion.
    /// </summary>
    private string _descripcion;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad Biendeuso.
    /// </summary>
    private string _Biendeuso;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad codprorrateo.
    /// </summary>
    private string _codprorrateo;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad insumostemp.
    /// </summary>
    private string _insumostemp;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad insumosacons.
    /// </summary>
    private string _insumosacons;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad cancelaciones.
    /// </summary>
    private string _cancelaciones;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad cancCantidad.
    /// </summary>
    private string _cancCantidad;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad cancnroitem.
    /// </summary>
    private string _cancnroitem;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad cancnrosubitem.
    /// </summary>
    private string _cancnrosubitem;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad deresp.
    /// </summary>
    private string _deresp;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad valorderesp.
    /// </summary>
    private string _valorderesp;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad lapi.
    /// </summary>
    private string _lapi;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad KGNETO.
    /// </summary>
    private double _KGNETO;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad FOB.
    /// </summary>
    private double _FOB;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad ITFILLER.
    /// </summary>
    private string _ITFILLER;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad otros.
    /// </summary>
    private string _otros;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad codigoean.
    /// </summary>
    private string _codigoean;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad ArtKgUnitario.
    /// </summary>
    private double _ArtKgUnitario;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad ONCCACategoria.
    /// </summary>
    private string _ONCCACategoria;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad ONCCACortes.
    /// </summary>
    private string _ONCCACortes;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad usuario.
    /// </summary>
    private string _usuario;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad fecha.
    /// </summary>
    private Nullable<DateTime> _fecha;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad estado.
    /// </summary>
    private string _estado;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad idpaisproc.
    /// </summary>
    private string _idpaisproc;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad naladisa.
    /// </summary>
    private string _naladisa;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad Descripcion_Maria.
    /// </summary>
    private string _Descripcion_Maria;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad observacion1.
    /// </summary>
    private string _observacion1;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad observacion2.
    /// </summary>
    private string _observacion2;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad observacion3.
    /// </summary>
    private string _observacion3;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad observacion4.
    /// </summary>
    private string _observacion4;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad observacion5.
    /// </summary>
    private string _observacion5;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad observacion6.
    /// </summary>
    private string _observacion6;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad observacion7.
    /// </summary>
    private string _observacion7;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad observacion8.
    /// </summary>
    private string _observacion8;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad observacion9.
    /// </summary>
    private string _observacion9;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad EstadoMercaderia.
    /// </summary>
    private string _EstadoMercaderia;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad Existe_en_Catalogo.
    /// </summary>
    private bool _Existe_en_Catalogo;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad ncm_catalogo.
    /// </summary>
    private string _ncm_catalogo;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad descripcion_catalogo.
    /// </summary>
    private string _descripcion_catalogo;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad estado_proceso.
    /// </summary>
    private string _estado_proceso;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad TextoAviso.
    /// </summary>
    private string _TextoAviso;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad LNA.
    /// </summary>
    private string _LNA;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad anexo.
    /// </summary>
    private string _anexo;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad MARCA.
    /// </summary>
    private string _MARCA;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad Modelo.
    /// </summary>
    private string _Modelo;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad FobTotal.
    /// </summary>
    private decimal _FobTotal;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad idarticulo_anexo.
    /// </summary>
    private string _idarticulo_anexo;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad descripcion_anexo.
    /// </summary>
    private string _descripcion_anexo;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad IdArticulos_Anexos.
    /// </summary>
    private List<IdArticulo_Anexos> _IdArticulos_Anexos = new List<IdArticulo_Anexos>();
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad Descripcion_Anexos.
    /// </summary>
    private List<IDescripcion_Anexos_vista> _Descripciones_Anexos = new List<IDescripcion_Anexos_vista>();
    /// <summary>
    /// Every field keeps its language default until set: strings and the nullable fecha start null,
    /// numbers start at 0 and Existe_en_Catalogo starts false. Only the two anexo lists are created
    /// up front, so they start empty rather than null.
    /// </summary>
    public catarticulos()
    { }
    /// <summary>
    /// Propiedad de acceso a la propiedad IdCatalogo.
    /// </summary>
    public string IdCatalogo
    {
      get { return this._IdCatalogo; }
      set { this._IdCatalogo = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad IDARTICULO.
    /// </summary>
    public string IDARTICULO
    {
      get { return this._IDARTICULO; }
      set { this._IDARTICULO = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad ncm.
    /// </summary>
    public string ncm
    {
      get { return this._ncm; }
      set { this._ncm = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad IdUnidad.
    /// </summary>
    public string IdUnidad
    {
      get { return this._IdUnidad; }
      set { this._IdUnidad = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad Cantidad.
    /// </summary>
    public double Cantidad
    {
      // Cantidad, Preciounitario, KGNETO, FOB and ArtKgUnitario are double, while FobTotal is held
      // as decimal. Mixing them in arithmetic needs an explicit conversion, and double values can
      // carry binary rounding, so 0.1 + 0.2 is not exactly 0.3.
      get { return this._Cantidad; }
      set { this._Cantidad = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad Preciounitario.
    /// </summary>
    public double Preciounitario
    {
      get { return this._Preciounitario; }
      set { this._Preciounitario = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad Estadistica.
    /// </summary>
    public string Estadistica
    {
      get { return this._Estadistica; }
      set { this._Estadistica = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad valorrelacionestadistica.
    /// </summary>
    public double valorrelacionestadistica
    {
      get { return this._valorrelacionestadistica; }
      set { this._valorrelacionestadistica = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad IdPais.
    /// </summary>
    public string IdPais
    {
      get { return this._IdPais; }
      set { this._IdPais = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad EstadoMerc.
    /// </summary>
    public string EstadoMerc
    {
      get { return this._EstadoMerc; }
      set { this._EstadoMerc = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad Sufijos.
    /// </summary>
    public string Sufijos
    {
      get { return this._Sufijos; }
      set { this._Sufijos = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad descripcion.
    /// </summary>
    public string descripcion
    {
      get { return this._descripcion; }
      set { this._descripcion = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad Biendeuso.
    /// </summary>
    public string Biendeuso
    {
      get { return this._Biendeuso; }
      set { this._Biendeuso = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad codprorrateo.
    /// </summary>
    public string codprorrateo
    {
      get { return this._codprorrateo; }
      set { this._codprorrateo = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad insumostemp.
    /// </summary>
    public string insumostemp
    {
      get { return this._insumostemp; }
      set { this._insumostemp = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad insumosacons.
    /// </summary>
    public string insumosacons
    {
      get { return this._insumosacons; }
      set { this._insumosacons = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad cancelaciones.
    /// </summary>
    public string cancelaciones
    {
      get { return this._cancelaciones; }
      set { this._cancelaciones = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad cancCantidad.
    /// </summary>
    public string cancCantidad
    {
      // cancCantidad, cancnroitem and cancnrosubitem are kept as text even though their names
      // suggest numbers. Any parsing, and its failure on empty or malformed input, is left to the
      // caller.
      get { return this._cancCantidad; }
      set { this._cancCantidad = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad cancnroitem.
    /// </summary>
    public string cancnroitem
    {
      get { return this._cancnroitem; }
      set { this._cancnroitem = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad cancnrosubitem.
    /// </summary>
    public string cancnrosubitem
    {
      get { return this._cancnrosubitem; }
      set { this._cancnrosubitem = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad deresp.
    /// </summary>
    public string deresp
    {
      get { return this._deresp; }
      set { this._deresp = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad valorderesp.
    /// </summary>
    public string valorderesp
    {
      get { return this._valorderesp; }
      set { this._valorderesp = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad lapi.
    /// </summary>
    public string lapi
    {
      get { return this._lapi; }
      set { this._lapi = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad KGNETO.
    /// </summary>
    public double KGNETO
    {
      get { return this._KGNETO; }
      set { this._KGNETO = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad FOB.
    /// </summary>
    public double FOB
    {
      get { return this._FOB; }
      set { this._FOB = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad ITFILLER.
    /// </summary>
    public string ITFILLER
    {
      get { return this._ITFILLER; }
      set { this._ITFILLER = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad otros.
    /// </summary>
    public string otros
    {
      get { return this._otros; }
      set { this._otros = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad codigoean.
    /// </summary>
    public string codigoean
    {
      get { return this._codigoean; }
      set { this._codigoean = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad ArtKgUnitario.
    /// </summary>
    public double ArtKgUnitario
    {
      get { return this._ArtKgUnitario; }
      set { this._ArtKgUnitario = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad ONCCACategoria.
    /// </summary>
    public string ONCCACategoria
    {
      get { return this._ONCCACategoria; }
      set { this._ONCCACategoria = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad ONCCACortes.
    /// </summary>
    public string ONCCACortes
    {
      get { return this._ONCCACortes; }
      set { this._ONCCACortes = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad usuario.
    /// </summary>
    public string usuario
    {
      get { return this._usuario; }
      set { this._usuario = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad fecha.
    /// </summary>
    public Nullable<DateTime> fecha
    {
      // fecha is nullable, so a missing date stays null instead of becoming DateTime.MinValue.
      // Readers must check HasValue before using Value.
      get { return this._fecha; }
      set { this._fecha = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad estado.
    /// </summary>
    public string estado
    {
      get { return this._estado; }
      set { this._estado = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad idpaisproc.
    /// </summary>
    public string idpaisproc
    {
      get { return this._idpaisproc; }
      set { this._idpaisproc = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad naladisa.
    /// </summary>
    public string naladisa
    {
      get { return this._naladisa; }
      set { this._naladisa = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad Descripcion_Maria.
    /// </summary>
    public string Descripcion_Maria
    {
      get { return this._Descripcion_Maria; }
      set { this._Descripcion_Maria = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad observacion1.
    /// </summary>
    public string observacion1
    {
      get { return this._observacion1; }
      set { this._observacion1 = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad observacion2.
    /// </summary>
    public string observacion2
    {
      get { return this._observacion2; }
      set { this._observacion2 = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad observacion3.
    /// </summary>
    public string observacion3
    {
      get { return this._observacion3; }
      set { this._observacion3 = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad observacion4.
    /// </summary>
    public string observacion4
    {
      get { return this._observacion4; }
      set { this._observacion4 = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad observacion5.
    /// </summary>
    public string observacion5
    {
      get { return this._observacion5; }
      set { this._observacion5 = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad observacion6.
    /// </summary>
    public string observacion6
    {
      get { return this._observacion6; }
      set { this._observacion6 = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad observacion7.
    /// </summary>
    public string observacion7
    {
      get { return this._observacion7; }
      set { this._observacion7 = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad observacion8.
    /// </summary>
    public string observacion8
    {
      get { return this._observacion8; }
      set { this._observacion8 = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad observacion9.
    /// </summary>
    public string observacion9
    {
      get { return this._observacion9; }
      set { this._observacion9 = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad IdNormasOrigenNCM.
    /// </summary>
    public string IdNormasOrigenNCM
    {
      // These auto-properties have no backing fields in the list above. They start null like the
      // other strings.
      get;
      set;
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad IdNormasOrigenNALADISA.
    /// </summary>
    public string IdNormasOrigenNALADISA
    {
      get;
      set;
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad intervencionesNcm.
    /// </summary>
    public string intervencionesNcm
    {
      get;
      set;
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad intervencionesUsuario.
    /// </summary>
    public string intervencionesUsuario
    {
      get;
      set;
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad BDCapital.
    /// </summary>
    public string BDCapital
    {
      get;
      set;
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad Idarticulo_anexo.
    /// </summary>
    public string Idarticulo_anexo
    {
      // Idarticulo_anexo and Descripcion_anexo hold a single value each, separate from the
      // IdArticulos_Anexos and Descripciones_Anexos lists. Setting one does not change the other.
      get { return this._idarticulo_anexo; }
      set { this._idarticulo_anexo = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad Descripcion_anexo.
    /// </summary>
    public string Descripcion_anexo
    {
      get { return this._descripcion_anexo; }
      set { this._descripcion_anexo = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad TextoAviso.
    /// </summary>
    public string TextoAviso
    {
      get { return this._TextoAviso; }
      set { this._TextoAviso = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad LNA.
    /// </summary>
    public string LNA
    {
      get { return this._LNA; }
      set { this._LNA = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad anexo.
    /// </summary>
    public string anexo
    {
      get { return this._anexo; }
      set { this._anexo = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad EstadoMercaderia.
    /// </summary>
    public string EstadoMercaderia
    {
      get { return this._EstadoMercaderia; }
      set { this._EstadoMercaderia = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad Estado_proceso.
    /// </summary>
    public string Estado_proceso
    {
      get { return this._estado_proceso; }
      set { this._estado_proceso = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad Descripciones_Anexos.
    /// </summary>
    public List<IDescripcion_Anexos_vista> Descripciones_Anexos
    {
      // The setter replaces the list reference and accepts null, so the empty-list guarantee from
      // construction holds only until null is assigned. The getter hands out the live list, and
      // callers that add to it change this object.
      get { return this._Descripciones_Anexos; }
      set { this._Descripciones_Anexos = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad IdArticulos_Anexos.
    /// </summary>
    public List<IdArticulo_Anexos> IdArticulos_Anexos
    {
      // Same rule as Descripciones_Anexos: the initial list is empty, not null, until a setter
      // assigns something else.
      get { return this._IdArticulos_Anexos; }
      set { this._IdArticulos_Anexos = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad ncm_catalogo.
    /// </summary>
    public string ncm_catalogo
    {
      get { return this._ncm_catalogo; }
      set { this._ncm_catalogo = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad descripcion_catalogo.
    /// </summary>
    public string descripcion_catalogo
    {
      get { return this._descripcion_catalogo; }
      set { this._descripcion_catalogo = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad Existe_en_Catalogo.
    /// </summary>
    public bool Existe_en_Catalogo
    {
      // This is a plain bool, so an unset article reads as false and cannot be told apart from one
      // checked and not found.
      get { return this._Existe_en_Catalogo; }
      set { this._Existe_en_Catalogo = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad MARCA.
    /// </summary>
    public string MARCA
    {
      get { return this._MARCA; }
      set { this._MARCA = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad Modelo.
    /// </summary>
    public string Modelo
    {
      get { return this._Modelo; }
      set { this._Modelo = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad chas.
    /// </summary>
    public string chas
    {
      get;
      set;
    }
  }
}
