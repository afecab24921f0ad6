/*
 * Flat row for an Ncm report: article keys, percentage rates as decimals, yes/no flags, free-text
 * notes, and optional quantity and value figures, with no logic of its own.
 */
namespace Alpha.CargaMasiva.Net.DAL.Entities
{
    public class FilaReporteNCM
    {
        public string interno { get; set; }
        public string idArticulo { get; set; }
        public string ncm { get; set; }
        public decimal porcDerImpoIntrazona { get; set; }
        public decimal porcDerImpoExtrazona { get; set; }
        public decimal porcDerExpo { get; set; }
        public decimal porcEstadistica { get; set; }
        public decimal porcIva { get; set; }
        public decimal porcIvaAdic { get; set; }
        public decimal porcReintegroExtrazona { get; set; }
        public decimal porcReintegroIntrazona { get; set; }
        /// <summary>
        /// The flag fields are plain bool, so an unset value reads as false.
        /// </summary>
        public bool tieneLna { get; set; }
        public string anexoLna { get; set; }
        public string descripcion { get; set; }
        public string otros { get; set; }
        public string observacion1 { get; set; }
        public string observacion2 { get; set; }
        public bool ivaVariable { get; set; }
        public string segElectrica { get; set; }
        public bool tieneDJCP { get; set; }
        public string dumping { get; set; }
        public string intervenciones { get; set; }
        public string intervencionesNCM { get; set; }
        public string BDCapital { get; set; }
        /// <summary>
        /// The float? fields from here down can be null, so a missing figure stays distinct from
        /// zero, while the non-nullable decimals default to 0 when unset.
        /// </summary>
        public float? ImpPais { get; set; }
        public float? IIBB { get; set; }
        public string IdCatalogo { get; set; }
        public float? cantDecl { get; set; }
        public string descUnidadDecl { get; set; }
        /// <summary>
        /// Preciounitario is the only nullable decimal; the other nullable numbers are float, which
        /// keeps fewer significant digits than decimal.
        /// </summary>
        public decimal? Preciounitario { get; set; }
        public float? FOB { get; set; }
        public float? InsumosACons { get; set; }
        public float? InsumosTemp { get; set; }
        public float? KGNETO { get; set; }
        public string SUFIJOS { get; set; }
        public decimal porcGanancias { get; set; }
        public decimal porcIngBrutos { get; set; }

    }
}
