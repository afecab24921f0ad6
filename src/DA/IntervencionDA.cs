/*
 * Lists, creates and deletes rows of the Intervenciones table, matched by Nombre. Creation and
 * deletion each run a COUNT check and then the write, on one connection. They return false when
 * the check blocks the write or when an error has been logged, and true otherwise.
 */
using Alpha.CargaMasiva.Net.DAL.Entities;
using System;
using System.Collections.Generic;

namespace Alpha.CargaMasiva.Net.DAL.DA
{
    public class IntervencionDA : DaoVersatil
    {
        public List<Intervencion> SeleccionarIntervenciones()
        {
            try
            {
                using (var connection = createConnection())
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT * FROM Intervenciones";
                        List<Intervencion> intervenciones = new List<Intervencion>();

                        using (var reader = command.ExecuteReader())
                        {
                            // Convert.ToInt32 throws on a DBNull GeneradorId, which makes the
                            // whole call return null. A DBNull Nombre becomes an empty string.
                            while (reader.Read())
                            {
                                Intervencion i = new Intervencion();
                                i.GeneradorId = Convert.ToInt32(reader["GeneradorId"]);
                                i.Nombre = Convert.ToString(reader["Nombre"]);
                                intervenciones.Add(i);
                            }
                            return intervenciones;
                        }
                    }
                }
            }
            catch(Exception e)
            {
                this.setError(e);
                return null;
            }
        }

        public bool CrearIntervencion(string nombre)
        {
            try
            {
                using(var connection = createConnection())
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT COUNT(*) FROM Intervenciones WHERE Nombre=@Nombre";
                        command.AgregarParametro("@Nombre", nombre);

                        // The using block closes the reader before the INSERT runs. SqlClient
                        // refuses a second command on a connection whose reader is still open,
                        // unless multiple active result sets are enabled.
                        using (var reader = command.ExecuteReader())
                        {
                            reader.Read();
                            // A name that already exists makes the method return false without
                            // inserting, so a false result covers both a duplicate and a logged
                            // error.
                            if(Convert.ToInt32(reader[0]) > 0)
                            {
                                return false;
                            }
                        }
                    }
                    using (var command = connection.CreateCommand())
                    {
                        // The statement lists no columns, so the single value is matched against
                        // the table's columns by position.
                        command.CommandText = "INSERT INTO Intervenciones VALUES (@Nombre)";
                        command.AgregarParametro("@Nombre", nombre);

                        command.ExecuteNonQuery();
                        return true;
                    }
                }
            }
            catch(Exception e)
            {
                this.setError(e);
                return false;
            }
        }

        public bool EliminarIntervencion(string nombre)
        {
            try
            {
                using (var connection = createConnection())
                {
                    using (var command = connection.CreateCommand())
                    {
                        // Deletion is refused while any IntervencionesCatarticulos row points at
                        // this intervention through IdIntervencion = GeneradorId. The line break
                        // and spaces inside the text are only whitespace to the SQL parser.
                        command.CommandText = "SELECT COUNT(*) FROM IntervencionesCatarticulos AS ic INNER JOIN Intervenciones AS i \r\n                        ON ic.IdIntervencion=i.GeneradorId WHERE i.Nombre=@Nombre";
                        command.AgregarParametro("@Nombre", nombre);

                        using (var reader = command.ExecuteReader())
                        {
                            reader.Read();
                            if (Convert.ToInt32(reader[0]) > 0)
                            {
                                return false;
                            }
                        }
                    }
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "DELETE FROM Intervenciones WHERE Nombre=@Nombre";
                        command.AgregarParametro("@Nombre", nombre);

                        // The affected-row count is not read, so a name with no matching row still
                        // returns true.
                        command.ExecuteNonQuery();
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                this.setError(e);
                return false;
            }
        }
    }
}
