/*
 * Holds a Posicion code, a description and intervention flags, and GetIntervenciones turns the
 * flags that are set into a list of display labels.
 */
using System.Collections.Generic;

namespace Alpha.CargaMasiva.Net.DAL.Entities
{
    public class PosicionArancelaria
    {
        public string Posicion{get;set;}
        public string Descripcion { get; set; }
        // las intervenciones
        public bool SegElectrica{get;set;}
        public bool Dumping{get;set;}
        public decimal Reintegros { get; set; }
        public bool LNA{get;set;}
        public bool DJCP{get;set;}

        public bool BDCapital { get; set; }

        /// <summary>
        /// Labels follow the fixed order of the checks, and Reintegros counts only when it is above
        /// zero. With Dumping and DJCP true this gives Dumping then DJCP; with nothing set it gives
        /// an empty list, never null.
        /// </summary>
        public IEnumerable<string> GetIntervenciones()
        {
            var intervenciones = new List<string>();
            if (SegElectrica)
                intervenciones.Add("Seguridad Electrica");
            if (Dumping)
                intervenciones.Add("Dumping");
            if (Reintegros > 0)
                intervenciones.Add("Reintegros");
            if (LNA)
                intervenciones.Add("LNA");
            if (DJCP)
                intervenciones.Add("DJCP");
            if(BDCapital)
                intervenciones.Add("Bien de Capital");
            return intervenciones;
        }
    }
}
