/*
 * One report row naming a catalog article and its Ncm value, all as strings.
 */
namespace Alpha.CargaMasiva.Net.DAL.Entities
{
    public class FilaReporteArticulosNCMNoVigente
    {
        public string IdCatalogo { get; set; }
        public string IdArticulo { get; set; }
        public string Ncm { get; set; }
    }
}
