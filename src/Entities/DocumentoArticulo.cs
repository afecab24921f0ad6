/*
 * Links a catalog article, keyed by IdCatalogo and IDARTICULO, to a document id.
 */
namespace Alpha.CargaMasiva.Net.DAL.Entities
{
    public class DocumentoArticulo
    {
        public string IdCatalogo { get; set; }
        public string IDARTICULO { get; set; }
        public int IdDocumento { get; set; }
    }
}
