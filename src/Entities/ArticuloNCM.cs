/*
 * Carries an article id, an ncm string and a decimal porcGanancias value.
 */
using System;

namespace Alpha.CargaMasiva.Net.DAL.Entities
{
    public class ArticuloNCM
    {
        public String idArticulo { get; set; }
        public String ncm { get; set; }
        public decimal porcGanancias { get; set; }
    }
}
