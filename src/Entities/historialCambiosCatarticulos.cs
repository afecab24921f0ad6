/*
 * Extends catarticulos with the audit data of one change-history row. That data is when the change
 * happened, an integer Id, and the host, user and application names and the action recorded. Every
 * member is a plain accessor over its own private field.
 */
using System;


namespace Alpha.CargaMasiva.Net.DAL.Entities
{
    public class historialCambiosCatarticulos : catarticulos
    {
        #region Atributos Privados
        /// <summary>
        /// Nullable, so a row with no recorded date keeps null rather than DateTime.MinValue.
        /// </summary>
        private DateTime? _AuditFecha;
        private int _Id;
        private string _AuditHostName;
        private string _AuditUserName;
        private string _AuditAppName;
        private string _AuditAccion;
        #endregion

        #region Propiedades Publicas
        public DateTime? AuditFecha
        {
            get { return this._AuditFecha; }
            set { this._AuditFecha = value; }
        }

        public int Id
        {
            get { return this._Id; }
            set { this._Id = value; }
        }

        public string AuditHostName
        {
            get { return this._AuditHostName; }
            set { this._AuditHostName = value; }
        }

        public string AuditUserName
        {
            get { return this._AuditUserName; }
            set { this._AuditUserName = value; }
        }

        public string AuditAppName
        {
            get { return this._AuditAppName; }
            set { this._AuditAppName = value; }
        }

        public string AuditAccion
        {
            get { return this._AuditAccion; }
            set { this._AuditAccion = value; }
        } 
        #endregion
    }
}
