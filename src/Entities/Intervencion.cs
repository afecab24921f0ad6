/*
 * Holds a generator id, a name and the EsDeNcm flag.
 */
namespace Alpha.CargaMasiva.Net.DAL.Entities
{
    public class Intervencion
    {
        public int GeneradorId { get; set; }
        public string Nombre { get; set; }
        public bool EsDeNcm { get; set; }
    }
}
