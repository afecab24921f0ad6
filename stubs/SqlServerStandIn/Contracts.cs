// Stand-in for SQL Server (not the real product): the types that join the TDS front end
// (TdsServer) to the T-SQL engine over SQLite (TSqlEngine).
using System;
using System.Collections.Generic;

namespace SqlServerStandIn
{
    /// <summary>SQL Server column/parameter types the stand-in sends and receives.</summary>
    public enum SqlTipo { Int, BigInt, SmallInt, TinyInt, Bit, Float, Real, Decimal, Money, DateTime, Date, NVarChar, VarBinary, UniqueIdentifier }

    /// <summary>A typed value: a parameter that arrives by RPC, or an OUTPUT value sent back.</summary>
    public class ParametroRpc
    {
        public string Nombre;          // with the leading @, as sent
        public SqlTipo Tipo;
        public int Precision, Escala;  // for Decimal
        public object Valor;           // int, long, short, byte, bool, double, float, decimal, DateTime, string, byte[], Guid; null = NULL
        public bool EsOutput;
        public bool PorDefecto;        // sent with the RPC DEFAULT flag (status bit 0x02; SqlClient does it for a C# null Value): "not supplied"
    }

    public class Columna
    {
        public string Nombre;
        public SqlTipo Tipo;
        public int Precision = 18, Escala = 0;  // for Decimal
    }

    /// <summary>One result set: its columns and rows (values typed as for ParametroRpc.Valor; null = NULL).</summary>
    public class ResultSet
    {
        public List<Columna> Columnas = new List<Columna>();
        public List<object[]> Filas = new List<object[]>();
    }

    /// <summary>What one statement gives back, in order: a result set, or a row count (DONE token).</summary>
    public class ItemResultado
    {
        public ResultSet Resultado;    // null when the statement gives no rows
        public long? FilasAfectadas;   // null when NOCOUNT is on or the statement counts nothing
    }

    /// <summary>What a batch or RPC gives back. Error is set when it failed (sent as an ERROR token).</summary>
    public class Resultado
    {
        public List<ItemResultado> Items = new List<ItemResultado>();
        public List<ParametroRpc> Salidas = new List<ParametroRpc>();  // OUTPUT values (RETURNVALUE tokens), in parameter order
        public int? EstadoRetorno;                                      // RETURN n of a procedure (RETURNSTATUS)
        public TSqlError Error;
    }

    /// <summary>An error the engine reports as SQL Server would (number, severity, message).</summary>
    public class TSqlError : Exception
    {
        public int Numero, Severidad;
        public TSqlError(string mensaje, int numero = 50000, int severidad = 16) : base(mensaje) { Numero = numero; Severidad = severidad; }
    }

    /// <summary>One client connection's state in the engine (NOCOUNT, SCOPE_IDENTITY, transaction).</summary>
    public interface ISesion
    {
        /// <summary>A SQL batch (packet type 1): several statements.</summary>
        Resultado EjecutarLote(string sql);
        /// <summary>An RPC: a procedure by name, or sp_executesql (stmt, params, then the values).</summary>
        Resultado EjecutarRpc(string procedimiento, List<ParametroRpc> parametros);
        void Begin();
        void Commit();
        void Rollback();
    }
}
