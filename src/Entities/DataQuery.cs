namespace Alpha.CargaMasiva.Net.DAL.Entities
{
  using System.Data;

  /// <summary>
  /// Propiedad que contiene el atributo de la entidad DataQuery.
  /// </summary>
  internal class DataQuery
  {
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad CodigoError.
    /// </summary>
    private decimal codigoError;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad MensajeError.
    /// </summary>
    private string mensajeError;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad ObjData.
    /// </summary>
    private DataSet objData;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad Resultado.
    /// </summary>
    private bool resultado;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad CodigoAuxiliar.
    /// </summary>
    private object codigoAuxiliar;
    /// <summary>
    /// Propiedad que contiene el atributo de la entidad FilasAfectadas.
    /// </summary>
    private int filasAfectadas;
    /// <summary>
    /// The defaults describe a query that has not succeeded: Resultado is false, CodigoError is 0,
    /// MensajeError is empty and FilasAfectadas is 0. ObjData is left null, so callers must check
    /// it before reading tables.
    /// </summary>
    public DataQuery()
    {
      this.CodigoError = decimal.Zero;
      this.FilasAfectadas = 0;
      this.MensajeError = "";
      // CodigoAuxiliar is typed object but starts as an empty string. Code that casts it must
      // allow for both that string and whatever value is later assigned.
      this.CodigoAuxiliar = "";
      this.Resultado = false;
    }

    /// <summary>
    /// Propiedad de acceso a la propiedad CodigoError.
    /// </summary>
    public decimal CodigoError
    {
      get { return this.codigoError; }
      set { this.codigoError = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad MensajeError.
    /// </summary>
    public string MensajeError
    {
      get { return this.mensajeError; }
      set { this.mensajeError = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad ObjData.
    /// </summary>
    public DataSet ObjData
    {
      get { return this.objData; }
      set { this.objData = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad Resultado.
    /// </summary>
    public bool Resultado
    {
      get { return this.resultado; }
      set { this.resultado = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad CodigoAuxiliar.
    /// </summary>
    public object CodigoAuxiliar
    {
      get { return this.codigoAuxiliar; }
      set { this.codigoAuxiliar = value; }
    }
    /// <summary>
    /// Propiedad de acceso a la propiedad FilasAfectadas.
    /// </summary>
    public int FilasAfectadas
    {
      get { return this.filasAfectadas; }
      set { this.filasAfectadas = value; }
    }
  }
}
