/*
 * Provides extension methods on IDbCommand that build a parameter through the command's own
 * CreateParameter, so the result is whatever parameter type the command's provider creates. Each
 * method names the parameter and appends it to the command's Parameters collection. The overloads
 * differ in what else they set: a value only, a value and a DbType, a size as well, or an output
 * direction.
 */
using System;
using System.Data;


namespace Alpha.CargaMasiva.Net.DAL
{
    public static class MetodosExtension
    {
        /// <summary>
        /// DbType is left unset here, so whatever default the provider applies stays in place. The
        /// object is assigned to Value as is, null included.
        /// </summary>
        public static void AgregarParametro(this IDbCommand command, String nombre,
                                             object objeto)
        {
            IDbDataParameter param = command.CreateParameter();
            param.ParameterName = nombre;
            param.Value = objeto;
            command.Parameters.Add(param);
        }

        public static void AgregarParametro(this IDbCommand command, String nombre,
                                             object objeto, DbType tipo)
        {
            IDbDataParameter param = command.CreateParameter();
            param.ParameterName = nombre;
            param.Value = objeto;
            param.DbType = tipo;
            command.Parameters.Add(param);
        }

        /// <summary>
        /// Same as the DbType overload, plus Size. For example, 50 for a column declared with that
        /// length.
        /// </summary>
        public static void AgregarParametro(this IDbCommand command, String nombre,
                                              object objeto, DbType tipo, int tamaño)
        {
            IDbDataParameter param = command.CreateParameter();
            param.ParameterName = nombre;
            param.Value = objeto;
            param.DbType = tipo;
            param.Size = tamaño;
            command.Parameters.Add(param);
        }

        /// <summary>
        /// Sets no Value and returns the parameter, so the caller can keep it and read Value after
        /// the command has run.
        /// </summary>
        public static IDbDataParameter AgregarParametroOutput(this IDbCommand command, String nombre,
                                              DbType tipo)
        {
            IDbDataParameter param = command.CreateParameter();
            param.ParameterName = nombre;
            param.DbType = tipo;
            param.Direction = ParameterDirection.Output;
            command.Parameters.Add(param);
            return param;
        }
    }
}
