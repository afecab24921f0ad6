/*
 * Holds an id, a descripcion and a valor, all as strings.
 */
namespace Alpha.CargaMasiva.Net.DAL.Entities
{
    public class informacionComp
    {
        public string id { get; set; }
        public string descripcion { get; set; }
        public string valor { get; set; }
    }
}
