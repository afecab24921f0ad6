// Stand-in for SQL Server (not the real product): the syntax tree the T-SQL parser builds and the
// engine runs (on SQLite). Kept small: only what the project's SQL and its schema script need.
using System;
using System.Collections.Generic;

namespace SqlServerStandIn
{
    /// <summary>A declared T-SQL type: int, nvarchar(50), decimal(13,4), datetime ...</summary>
    internal class TipoSql
    {
        public string Nombre;            // lower case, e.g. "nvarchar"
        public SqlTipo Tipo;
        public int Precision = 18, Escala, Longitud;   // Longitud: 0 unspecified, -1 = max

        public static TipoSql De(string nombre, int? a = null, int? b = null, bool max = false)
        {
            var t = new TipoSql { Nombre = nombre.ToLowerInvariant() };
            switch (t.Nombre)
            {
                case "int": case "integer": t.Tipo = SqlTipo.Int; break;
                case "bigint": t.Tipo = SqlTipo.BigInt; break;
                case "smallint": t.Tipo = SqlTipo.SmallInt; break;
                case "tinyint": t.Tipo = SqlTipo.TinyInt; break;
                case "bit": t.Tipo = SqlTipo.Bit; break;
                case "float": t.Tipo = a.HasValue && a <= 24 ? SqlTipo.Real : SqlTipo.Float; break;
                case "real": t.Tipo = SqlTipo.Real; break;
                case "decimal": case "numeric": case "dec":
                    t.Tipo = SqlTipo.Decimal; t.Precision = a ?? 18; t.Escala = b ?? 0; break;
                case "money": case "smallmoney": t.Tipo = SqlTipo.Money; t.Precision = 19; t.Escala = 4; break;
                // datetime2 and datetimeoffset become a plain DateTime here, which carries no
                // offset; SQL Server keeps the offset and datetime2's finer precision.
                case "datetime": case "smalldatetime": case "datetime2": case "datetimeoffset": t.Tipo = SqlTipo.DateTime; break;
                case "date": t.Tipo = SqlTipo.Date; break;
                // time, xml and sql_variant all become nvarchar here, so a time value travels as
                // text, unlike SQL Server. A char type with no length gets 1 on every call, while
                // SQL Server uses 30 in CAST and CONVERT.
                case "char": case "varchar": case "nchar": case "nvarchar": case "text": case "ntext": case "sysname": case "xml": case "sql_variant": case "time":
                    t.Tipo = SqlTipo.NVarChar; t.Longitud = max ? -1 : (a ?? (t.Nombre.EndsWith("char") ? 1 : -1)); break;
                // timestamp and rowversion are treated as plain varbinary, where SQL Server sets a
                // rowversion column itself on each insert and update.
                case "binary": case "varbinary": case "image": case "timestamp": case "rowversion":
                    t.Tipo = SqlTipo.VarBinary; t.Longitud = max ? -1 : (a ?? -1); break;
                case "uniqueidentifier": t.Tipo = SqlTipo.UniqueIdentifier; break;
                default: throw new TSqlError("Column, parameter, or variable: cannot find data type " + nombre + ".", 2715);
            }
            return t;
        }
        public static TipoSql De(SqlTipo tipo, int precision = 18, int escala = 0)
        {
            var t = new TipoSql { Tipo = tipo, Precision = precision, Escala = escala };
            t.Nombre = tipo == SqlTipo.Money ? "money" : tipo == SqlTipo.UniqueIdentifier ? "uniqueidentifier" : tipo.ToString().ToLowerInvariant();
            if (tipo == SqlTipo.NVarChar || tipo == SqlTipo.VarBinary) t.Longitud = -1;
            return t;
        }

        public bool EsEntero => Tipo == SqlTipo.Int || Tipo == SqlTipo.BigInt || Tipo == SqlTipo.SmallInt || Tipo == SqlTipo.TinyInt;
        public bool EsFecha => Tipo == SqlTipo.DateTime || Tipo == SqlTipo.Date;
        public bool EsTexto => Tipo == SqlTipo.NVarChar || Tipo == SqlTipo.UniqueIdentifier;

        /// <summary>The SQLite declared type: gives the affinity, and Mono.Data.Sqlite returns raw values for it.</summary>
        public string DeclSqlite => EsEntero ? "INTEGER" : Tipo == SqlTipo.Float || Tipo == SqlTipo.Real ? "DOUBLE"
            : EsFecha ? "DATETEXT" : EsTexto ? "TEXT" : Tipo == SqlTipo.VarBinary ? "BLOB" : "TSQLNUM";

        /// <summary>T-SQL data type precedence (higher wins in + and CASE).</summary>
        public int Precedencia => Tipo switch
        {
            SqlTipo.DateTime => 10, SqlTipo.Date => 9, SqlTipo.Float => 8, SqlTipo.Real => 7, SqlTipo.Decimal => 6, SqlTipo.Money => 5,
            SqlTipo.BigInt => 4, SqlTipo.Int => 3, SqlTipo.SmallInt => 2, SqlTipo.TinyInt => 1, SqlTipo.Bit => 0, _ => -1
        };
    }

    // ---------------- expressions ----------------
    internal abstract class Expr { }
    internal class ELit : Expr { public string Sql; public TipoSql Tipo; }                       // already SQLite text
    internal class EVar : Expr { public string Nombre; }                                         // @x or @@x
    internal class ECol : Expr { public List<string> Partes; public string Nombre => Partes[Partes.Count - 1]; }
    internal class EEstrella : Expr { public string Calif; }                                     // * or q.*
    internal class EFunc : Expr { public string Nombre; public List<Expr> Args = new List<Expr>(); public bool Distinct; }
    internal class EBin : Expr { public string Op; public Expr I, D; }                           // OR AND = <> < > <= >= + - * / % & |
    internal class EUn : Expr { public string Op; public Expr E; }                               // NOT, -, ~
    internal class EEsNulo : Expr { public Expr E; public bool No; }
    internal class EEn : Expr { public Expr E; public List<Expr> Lista; public SelectQ Sub; public bool No; }
    internal class EEntre : Expr { public Expr E, Desde, Hasta; public bool No; }
    internal class EComo : Expr { public Expr E, Patron, Escape; public bool No; }
    internal class EExiste : Expr { public SelectQ Q; }
    internal class ESub : Expr { public SelectQ Q; }
    internal class ECaso : Expr { public Expr Operando, Sino; public List<Expr[]> Cuandos = new List<Expr[]>(); }
    internal class ECast : Expr { public Expr E; public TipoSql Tipo; public Expr Estilo; }

    // ---------------- SELECT ----------------
    internal class ItemSelect { public Expr E; public string Alias; public string AsignaA; }
    internal class Fuente
    {
        public string Union;          // null for the first, "," or "JOIN" / "LEFT JOIN" ...
        public List<string> Tabla;    // a table name, or
        public SelectQ Sub;           // a derived table
        public string Alias;
        public Expr On;
    }
    internal class SelectQ
    {
        public bool Distinct; public Expr Top;
        public List<ItemSelect> Items = new List<ItemSelect>();
        public List<Fuente> From = new List<Fuente>();
        public Expr Where, Having; public List<Expr> GroupBy = new List<Expr>();
        public List<KeyValuePair<string, SelectQ>> Uniones = new List<KeyValuePair<string, SelectQ>>();
        public List<KeyValuePair<Expr, bool>> OrderBy = new List<KeyValuePair<Expr, bool>>();   // bool = DESC
        public bool ForXml; public string XmlRaiz = "";
        internal Alcance Alcance;      // filled by the translator (name scope), used for typing
    }
    /// <summary>Name scope of one SELECT while translating (FROM sources, and the enclosing query).</summary>
    internal class Alcance
    {
        public Alcance Padre;
        public List<KeyValuePair<string, object>> Fuentes = new List<KeyValuePair<string, object>>();  // alias -> TablaInfo or SelectQ
    }

    // ---------------- statements ----------------
    internal abstract class Sent { public int Ini, Fin; public string Texto; }
    internal class SelectSent : Sent { public SelectQ Q; }
    internal class InsertSent : Sent { public List<string> Tabla, Cols; public List<List<Expr>> Filas; public SelectQ Sel; }
    internal class UpdateSent : Sent { public List<string> Tabla; public List<KeyValuePair<string, Expr>> Sets = new List<KeyValuePair<string, Expr>>(); public List<Fuente> From = new List<Fuente>(); public Expr Where; }
    internal class DeleteSent : Sent { public List<string> Tabla; public List<Fuente> From = new List<Fuente>(); public Expr Where; }
    internal class DeclareSent : Sent { public List<Tuple<string, TipoSql, Expr>> Vars = new List<Tuple<string, TipoSql, Expr>>(); }
    internal class SetVarSent : Sent { public string Var; public Expr E; }
    internal class SetOpcionSent : Sent { public string Opcion, Valor; }
    internal class SiSent : Sent { public Expr Cond; public Sent Entonces, Sino; }
    internal class BloqueSent : Sent { public List<Sent> Sents = new List<Sent>(); }
    internal class ReturnSent : Sent { public Expr E; }
    internal class RaiserrorSent : Sent { public List<Expr> Args = new List<Expr>(); public bool EsThrow; }
    internal class ExecSent : Sent { public string VarRetorno; public List<string> Proc; public List<ArgExec> Args = new List<ArgExec>(); }
    internal class ArgExec { public string Nombre; public Expr Valor; public bool Output; }
    internal class TranSent : Sent { public string Op; }     // BEGIN, COMMIT, ROLLBACK
    internal class CreateTableSent : Sent { public TablaInfo Tabla; public List<string> Restricciones = new List<string>(); public bool Temporal; }
    internal class CreateProcSent : Sent { public ProcInfo Proc; }
    internal class CreateIndexSent : Sent { public bool Unico; public string Nombre; public List<string> Tabla; public List<string> Cols = new List<string>(); }
    internal class DropSent : Sent { public string Clase; public bool SiExiste; public List<List<string>> Nombres = new List<List<string>>(); }
    internal class TruncateSent : Sent { public List<string> Tabla; }
    internal class NadaSent : Sent { }

    // ---------------- catalogue ----------------
    internal class ColInfo { public string Nombre; public TipoSql Tipo; public bool Identidad, NoNulo, Pk; public long Semilla = 1; public Expr Defecto; public string Extra = ""; }
    internal class TablaInfo
    {
        public string Nombre, NombrePk;
        public List<ColInfo> Columnas = new List<ColInfo>();
        public ColInfo Identidad => Columnas.Find(c => c.Identidad);
        public ColInfo Col(string nombre) => Columnas.Find(c => string.Equals(c.Nombre, nombre, StringComparison.OrdinalIgnoreCase));
    }
    internal class ParamDecl { public string Nombre; public TipoSql Tipo; public Expr Defecto; public bool TieneDefecto, Output; }
    internal class ProcInfo { public string Nombre; public List<ParamDecl> Params = new List<ParamDecl>(); public List<Sent> Cuerpo = new List<Sent>(); }
}
