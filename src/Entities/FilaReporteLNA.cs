/*
 * One report row per article with its Unidad, Nomenclador, and current and previous annex text,
 * all as strings.
 */
namespace Alpha.CargaMasiva.Net.DAL.Entities
{
    public class FilaReporteLNA
    {
        public string IdArticulo { get; set; }
        public string Unidad { get; set; }
        public string Nomenclador { get; set; }
        public string AnexoActual { get; set; }
        public string AnexoAnterior { get; set; }
    }
}
