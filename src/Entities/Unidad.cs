/*
 * Holds a numeric ID, a Descripcion and a Simple text.
 */
namespace Alpha.CargaMasiva.Net.DAL.Entities
{
    public class Unidad
    {
        public int ID { get; set; }

        public string Descripcion { get; set; }

        public string Simple { get; set; }
    }
}
