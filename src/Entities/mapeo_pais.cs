namespace Alpha.CargaMasiva.Net.DAL.Entities
{
  using Alpha.Util.Help;

  /// <summary>
  /// Descripción breve de mapeo_pais.
  /// </summary>
  public class mapeo_pais
  {
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad idPais.
    /// </summary>
    private string _idPais;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad Pais_Externo.
    /// </summary>
    private string _Pais_Externo;
    /// <summary>
    /// Pairs an internal idPais with an external country code, Pais_Externo. Both start null, and
    /// nothing here checks for duplicates or missing values.
    /// </summary>
    public mapeo_pais()
    {
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad idPais.
    /// </summary>
    public string idPais
    {
      get { return this._idPais; }
      set { this._idPais = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad Pais_Externo.
    /// </summary>
    public string Pais_Externo
    {
      get { return this._Pais_Externo; }
      set { this._Pais_Externo = value; }
    }
  }
}
