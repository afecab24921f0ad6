/*
 * Plain record for a document: its ids, type name, number, descriptions, expiry date and Ncm, all
 * settable with no checks.
 */
namespace Alpha.CargaMasiva.Net.DAL.Entities
{
    public class Documento
    {
        public int Id { get; set; }

        public int TipoDocumentoId { get; set; }

        public string NombreTipoDocumento { get; set; }

        /// <summary>
        /// Registro de la tabla DOCUMENTO
        /// </summary>
        /// <value>
        /// Numero documento
        /// </value>
        public string Numero { get; set; }

        public string Descripcion { get; set; }

        /// <summary>
        /// This is a non-nullable DateTime, so an unset date reads as DateTime.MinValue.
        /// </summary>
        public System.DateTime FechaVencimiento { get; set; }

        public string Ncm { get; set; }

        public string Descripcion2 { get; set; }
    }
}
