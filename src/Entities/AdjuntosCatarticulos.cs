/*
 * Holds one attachment record: an integer ID, catalog and article ids as strings, a file name, a
 * description and the file contents as a byte array. Each property only reads or writes its own
 * private field, with no checks, so null, empty or duplicate values pass through unchanged.
 */
using System;

namespace Alpha.CargaMasiva.Net.DAL.Entities
{
        public class AdjuntosCatarticulos
        {
            #region Atributos Privados
            private int _ID;
            private String _IdCatalogo;
            private String _IDARTICULO;
            private String _ArchivoNombre;
            private String _Descripcion;
            private Byte[] _ArchivoBinario;
            #endregion

            #region Propiedades Publicas
            public int ID
            {
                get { return _ID; }
                set { _ID = value; }
            }

            public String IdCatalogo
            {
                get { return _IdCatalogo; }
                set { _IdCatalogo = value; }
            }

            public String IDARTICULO
            {
                get { return _IDARTICULO; }
                set { _IDARTICULO = value; }
            }

            public String ArchivoNombre
            {
                get { return _ArchivoNombre; }
                set { _ArchivoNombre = value; }
            }

            public String Descripcion
            {
                get { return _Descripcion; }
                set { _Descripcion = value; }
            }

            /// <summary>
            /// The getter returns the stored array reference itself, so changes made through the
            /// returned array also show up in this object.
            /// </summary>
            public Byte[] ArchivoBinario
            {
                get { return _ArchivoBinario; }
                set { _ArchivoBinario = value; }
            } 
            #endregion
        }
}
