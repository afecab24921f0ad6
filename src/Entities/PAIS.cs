/*
 * Holds an id and a descripcion in explicit backing fields.
 */
namespace Alpha.CargaMasiva.Net.DAL.Entities
{
    public class PAIS
    {
        private string _id;
        private string _descripcion;
        public PAIS()
        { }
        public string id
        {
            get { return this._id; }
            set { this._id = value; }
        }
        public string descripcion
        {
            get { return this._descripcion; }
            set { this._descripcion = value; }
        }
        /// <summary>
        /// Returns the descripcion, a space, then the id, and a null part becomes empty:
        /// descripcion "Uno" with id "01" gives "Uno 01".
        /// </summary>
        public override string ToString()
        {
            return _descripcion + " " +_id;
        }
    }
}
