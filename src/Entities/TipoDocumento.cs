/*
 * Holds a numeric Id, a Nombre and a CodigoMaria string.
 */
namespace Alpha.CargaMasiva.Net.DAL.Entities
{
    public class TipoDocumento
    {
        public int Id { get; set; }

        public string Nombre { get; set; }

        public string CodigoMaria { get; set; }
    }
}
