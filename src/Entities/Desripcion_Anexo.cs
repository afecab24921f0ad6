namespace Alpha.CargaMasiva.Net.DAL.Entities
{
  using Alpha.Util.Help;

  /// <summary>
  /// Descripción breve de Desripcion_Anexo.
  /// </summary>
  public class Desripcion_Anexo : IDescripcion_Anexos_vista
  {
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad IdDescripcion.
    /// </summary>
    private int _IdDescripcion;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad IdArticulo.
    /// </summary>
    private string _IdArticulo;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad Descripcion_Anexo.
    /// </summary>
    private string _Descripcion_Anexo;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad IdCatalogo.
    /// </summary>
    private string _IdCatalogo;
    /// <summary>
    /// IdDescripcion is an int, so an unset value reads as 0. The other members start null.
    /// </summary>
    public Desripcion_Anexo()
    { }
    /// <summary>
    /// Propiedad de acceso a la propiedad IdDescripcion.
    /// </summary>
    public int IdDescripcion
    {
      get { return this._IdDescripcion; }
      set { this._IdDescripcion = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad IdCatalogo.
    /// </summary>
    public string IdCatalogo
    {
      get { return this._IdCatalogo; }
      set { this._IdCatalogo = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad IdArticulo.
    /// </summary>
    public string IdArticulo
    {
      get { return this._IdArticulo; }
      set { this._IdArticulo = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad Descripcion_Anexo.
    /// </summary>
    public string Descripcion_Anexo
    {
      get { return this._Descripcion_Anexo; }
      set { this._Descripcion_Anexo = value; }
    }
  }
}
