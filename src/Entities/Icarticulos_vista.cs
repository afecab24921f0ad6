namespace Alpha.CargaMasiva.Net.DAL.Entities
{
    /// <summary>
    /// Vista de un articulo de catalogo.
    /// </summary>
    public interface Icarticulos_vista
    {
    }

    /// <summary>
    /// Articulo devuelto por las busquedas: su posicion NCM y las intervenciones de esa posicion.
    /// </summary>
    public interface Icarticulos_vista_resultado
    {
        string ncm { get; set; }

        string intervencionesNcm { get; set; }
    }

    /// <summary>
    /// Vista de una descripcion anexa de un articulo.
    /// </summary>
    public interface IDescripcion_Anexos_vista
    {
    }
}
