/*
 * Pairs a string Id with a Descripcion; holds data only.
 */
namespace Alpha.CargaMasiva.Net.DAL.Entities
{
    public class conjuntoCat
    {
        public string Id { get; set; }
        public string Descripcion { get; set; }
    }
}
