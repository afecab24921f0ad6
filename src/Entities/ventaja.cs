/*
 * Pairs a string id with a descripcion; holds data only.
 */
namespace Alpha.CargaMasiva.Net.DAL.Entities
{
    public class ventaja
    {
        public string id { get; set; }
        public string descripcion { get; set; }
    }
}
