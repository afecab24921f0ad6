namespace Alpha.CargaMasiva.Net.DAL.Entities
{
  using Alpha.Util.Help;

  /// <summary>
  /// Descripción breve de IdArticulo_Anexos.
  /// </summary>
  public class IdArticulo_Anexos
  {
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad IdArticulo.
    /// </summary>
    private string _IdArticulo;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad IdArticulo_Anexo.
    /// </summary>
    private string _IdArticulo_Anexo;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad IdCatalogo.
    /// </summary>
    private string _IdCatalogo;
    /// <summary>
    /// All three members start null. IdCatalogo and IdArticulo together name the article, and
    /// IdArticulo_Anexo names the linked annex.
    /// </summary>
    public IdArticulo_Anexos()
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
    /// Propiedad de acceso a la propiedad IdArticulo.
    /// </summary>
    public string IdArticulo
    {
      get { return this._IdArticulo; }
      set { this._IdArticulo = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad IdArticulo_Anexo.
    /// </summary>
    public string IdArticulo_Anexo
    {
      get { return this._IdArticulo_Anexo; }
      set { this._IdArticulo_Anexo = value; }
    }
  }
}
