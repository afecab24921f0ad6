/*
 * A usage-history row for an article. DisplayName attributes give readable captions to components
 * that read System.ComponentModel metadata, while Interno, NCM and Cantidad fall back to their
 * property names.
 */
using System;
using System.ComponentModel;

namespace Alpha.CargaMasiva.Net.DAL.Entities
{
    public class RegistroHistorialUso
    {
        public string Interno { get; set; }

        [DisplayName("Código Articulo")]
        public string IdArticulo { get; set; }

        [DisplayName("Fecha Alta")]
        public Nullable<DateTime> FechaAlta { get; set; }

        [DisplayName("Nombre Importador")]
        public string NombreImportador { get; set; }

        public string NCM { get; set; }

        public Nullable<Double> Cantidad { get; set; }
        
        [DisplayName("Precio Unitario")]
        public Nullable<Double> PrecioUnitario { get; set; }

        [DisplayName("Fecha Transferencia")]
        public Nullable<DateTime> FechaTransferencia { get; set; }
    }
}
