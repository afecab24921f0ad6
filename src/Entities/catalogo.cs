/*
 * Describes a catalog by id, description and sufijoAA, and builds its display text from the first
 * two. ToString returns that text. catalogoConjunto separately ties a numeric Id and a ConjuntoId
 * to a Catalogo string.
 */
using System;

namespace Alpha.CargaMasiva.Net.DAL.Entities
{
    public class catalogo
    {
        #region Atributos
        private String _idcatalogo;
        private String _descripcion;
        private String _sufijoAA;

        public String idcatalogo
        {
            get { return this._idcatalogo; }
            set { this._idcatalogo = value; }
        }

        public String descripcion
        {
            get { return this._descripcion; }
            set { this._descripcion = value; }
        }

        public String sufijoAA
        {
            get { return this._sufijoAA; }
            set { this._sufijoAA = value; }
        }

        public String idConDescripcion
        {
            // Built from the fields on every read, so it never goes stale. With id "01" and
            // description "Textiles" it yields "01 - Textiles". A null part joins as empty text,
            // giving "01 - " in that case.
            get { return this.idcatalogo + " - " + this.descripcion; }
        }
        #endregion

        #region Metodos Publicos
        public override String ToString()
        {
            return this.idConDescripcion;
        }
        #endregion

    }

    public class catalogoConjunto
    {
        public Int32 Id { get; set; }
        public String ConjuntoId { get; set; }
        public String Catalogo { get; set; }
    }

} 
