/*
 * Pairs a Codigo with its Detalle text; holds data only.
 */
namespace Alpha.CargaMasiva.Net.DAL.Entities
{
    public class Sufijo
    {
        public string Codigo { get; set; }
        public string Detalle { get; set; }
    }
}
