// Stand-in for SQL Server (not the real product): the T-SQL built-ins, collation and value conversions
// the engine registers in SQLite (through Mono.Data.Sqlite) to run T-SQL there.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>Conversions between .NET values, the SQLite storage form and T-SQL types.
    /// Storage ("canonical") form: long, double, string, byte[] or DBNull; datetimes as 'yyyy-MM-dd HH:mm:ss.fff'.</summary>
    internal static class Conv
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        public static bool Nulo(object o) => o == null || o is DBNull;
        public static string Fecha(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv);

        /// <summary>A .NET value (RPC parameter) to the form bound to SQLite.</summary>
        public static object Canonico(object v)
        {
            switch (v)
            {
                case null: case DBNull _: return DBNull.Value;
                case bool b: return b ? 1L : 0L;
                case byte _: case sbyte _: case short _: case ushort _: case int _: case uint _: case long _: return Convert.ToInt64(v, Inv);
                case float _: case double _: case decimal _: return Convert.ToDouble(v, Inv);
                case DateTime d: return Fecha(d);
                // The offset is dropped and only the clock time is kept, unlike SQL Server, whose
                // datetimeoffset stores the offset with the value.
                case DateTimeOffset o: return Fecha(o.DateTime);
                case Guid g: return g.ToString().ToUpperInvariant();
                case string _: case byte[] _: return v;
                default: return Convert.ToString(v, Inv);
            }
        }

        public static string Texto(object o)
        {
            switch (o)
            {
                case string s: return s;
                case double d: return d.ToString("R", Inv);
                case byte[] b: return Encoding.Unicode.GetString(b);
                default: return Convert.ToString(o, Inv);
            }
        }

        static TSqlError ErrConv(object v, TipoSql t)
        {
            string tn = t.Nombre;
            if (t.EsFecha) return new TSqlError("Conversion failed when converting date and/or time from character string.", 241);
            if (t.Tipo == SqlTipo.Decimal || t.Tipo == SqlTipo.Money || t.Tipo == SqlTipo.Float || t.Tipo == SqlTipo.Real)
                return new TSqlError("Error converting data type nvarchar to " + (t.Tipo == SqlTipo.Float || t.Tipo == SqlTipo.Real ? "float" : "numeric") + ".", 8114);
            if (t.Tipo == SqlTipo.UniqueIdentifier) return new TSqlError("Conversion failed when converting from a character string to uniqueidentifier.", 8169);
            return new TSqlError("Conversion failed when converting the nvarchar value '" + Texto(v) + "' to data type " + tn + ".", 245);
        }

        public static bool IntentaFecha(object v, int estilo, out DateTime d)
        {
            d = default(DateTime);
            if (v is long || v is double) { d = new DateTime(1900, 1, 1).AddDays(Convert.ToDouble(v, Inv)); return true; }
            if (!(v is string s)) return false;
            s = s.Trim();
            string[] fmts = estilo == 103 || estilo == 3 ? new[] { "dd/MM/yyyy", "dd/MM/yyyy HH:mm:ss", "dd/MM/yy" }
                : estilo == 101 || estilo == 1 ? new[] { "MM/dd/yyyy", "MM/dd/yy" }
                : new[] { "yyyy-MM-dd HH:mm:ss.fff", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd", "yyyy-MM-dd HH:mm", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm:ss.FFFFFFF",
                          "yyyy-MM-ddTHH:mm:ss", "yyyyMMdd", "yyyyMMdd HH:mm:ss", "yyyyMMdd HH:mm:ss.fff" };
            if (DateTime.TryParseExact(s, fmts, Inv, DateTimeStyles.None, out d)) return true;
            return DateTime.TryParse(s, Inv, DateTimeStyles.None, out d);
        }

        /// <summary>CAST/CONVERT, and the conversion of a value assigned to a typed variable or column. Result in storage form.</summary>
        public static object Cast(object v, TipoSql t, int estilo = 0)
        {
            if (Nulo(v) || t == null) return Nulo(v) ? (object)DBNull.Value : v;
            var s = v as string;
            try
            {
                switch (t.Tipo)
                {
                    case SqlTipo.Int: case SqlTipo.BigInt: case SqlTipo.SmallInt: case SqlTipo.TinyInt:
                        {
                            long l;
                            if (v is long x) l = x;
                            else if (v is double d) l = (long)Math.Truncate(d);
                            else if (s != null && long.TryParse(s.Trim(), NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, Inv, out l)) { }
                            else throw ErrConv(v, t);
                            long min = t.Tipo == SqlTipo.Int ? int.MinValue : t.Tipo == SqlTipo.SmallInt ? short.MinValue : t.Tipo == SqlTipo.TinyInt ? 0 : long.MinValue;
                            long max = t.Tipo == SqlTipo.Int ? int.MaxValue : t.Tipo == SqlTipo.SmallInt ? short.MaxValue : t.Tipo == SqlTipo.TinyInt ? 255 : long.MaxValue;
                            if (l < min || l > max) throw new TSqlError("Arithmetic overflow error converting expression to data type " + t.Nombre + ".", 8115);
                            return l;
                        }
                    case SqlTipo.Bit:
                        if (v is long || v is double) return Convert.ToDouble(v, Inv) != 0 ? 1L : 0L;
                        if (s != null)
                        {
                            s = s.Trim();
                            if (s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase)) return 1L;
                            if (s == "0" || s.Equals("false", StringComparison.OrdinalIgnoreCase)) return 0L;
                        }
                        throw ErrConv(v, t);
                    case SqlTipo.Float: case SqlTipo.Real:
                        if (v is long || v is double) return Convert.ToDouble(v, Inv);
                        if (s != null && double.TryParse(s.Trim(), NumberStyles.Float, Inv, out double f)) return f;
                        throw ErrConv(v, t);
                    case SqlTipo.Decimal: case SqlTipo.Money:
                        {
                            decimal m;
                            if (v is long lx) m = lx;
                            else if (v is double dx) m = (decimal)dx;
                            else if (s != null && decimal.TryParse(s.Trim(), NumberStyles.Float, Inv, out m)) { }
                            else throw ErrConv(v, t);
                            m = Math.Round(m, t.Escala, MidpointRounding.AwayFromZero);
                            if (Math.Abs(m) >= (decimal)Math.Pow(10, Math.Min(28, t.Precision - t.Escala)))
                                throw new TSqlError("Arithmetic overflow error converting nvarchar to data type numeric.", 8115);
                            // A result with a fractional part is stored as double, so digits past
                            // about 15 to 17 significant ones are lost. SQL Server's decimal keeps
                            // up to 38 digits exactly, but here 0.1234567890123456789 at scale 19
                            // comes back as roughly 0.12345678901234568.
                            return m == Math.Truncate(m) && Math.Abs(m) < long.MaxValue ? (object)(long)m : (double)m;
                        }
                    case SqlTipo.DateTime: case SqlTipo.Date:
                        {
                            // Milliseconds are kept exactly as parsed, unlike SQL Server's
                            // datetime, which rounds them to .000, .003 or .007 of a second. A
                            // number also converts to date here, through the day count from
                            // 1900-01-01, where SQL Server refuses an explicit conversion from int
                            // to date.
                            if (!IntentaFecha(v, estilo, out DateTime d)) throw ErrConv(v, t);
                            return Fecha(t.Tipo == SqlTipo.Date ? d.Date : d);
                        }
                    case SqlTipo.NVarChar:
                        {
                            string r;
                            if (s != null) r = s;
                            else if (v is double d2) r = d2.ToString("0.##############", Inv);
                            else r = Texto(v);
                            if (s != null && estilo != 0 && IntentaFecha(s, 0, out DateTime fd) && s.Length >= 10 && s[4] == '-') r = FormatoEstilo(fd, estilo);
                            if (t.Longitud > 0 && r.Length > t.Longitud) r = r.Substring(0, t.Longitud);
                            return r;
                        }
                    case SqlTipo.VarBinary:
                        // An integer becomes eight bytes whatever its declared type, most
                        // significant first on little-endian hosts. SQL Server's CAST of the int 1
                        // to varbinary gives the four bytes 0x00000001, but here it gives
                        // 0x0000000000000001.
                        return v is byte[] ? v : s != null ? Encoding.Unicode.GetBytes(s) : BitConverter.GetBytes(Convert.ToInt64(v, Inv)).Reverse().ToArray();
                    case SqlTipo.UniqueIdentifier:
                        if (s != null && Guid.TryParse(s.Trim(), out Guid g)) return g.ToString().ToUpperInvariant();
                        throw ErrConv(v, t);
                }
            }
            catch (OverflowException) { throw new TSqlError("Arithmetic overflow error converting expression to data type " + t.Nombre + ".", 8115); }
            return v;
        }

        static string FormatoEstilo(DateTime d, int estilo)
        {
            switch (estilo)
            {
                case 101: return d.ToString("MM/dd/yyyy", Inv);
                case 103: return d.ToString("dd/MM/yyyy", Inv);
                case 104: return d.ToString("dd.MM.yyyy", Inv);
                case 105: return d.ToString("dd-MM-yyyy", Inv);
                case 108: return d.ToString("HH:mm:ss", Inv);
                case 112: return d.ToString("yyyyMMdd", Inv);
                case 120: return d.ToString("yyyy-MM-dd HH:mm:ss", Inv);
                case 23: return d.ToString("yyyy-MM-dd", Inv);
                case 126: return d.ToString("yyyy-MM-ddTHH:mm:ss.fff", Inv);
                default: return Fecha(d);
            }
        }

        /// <summary>A storage value to the .NET type SqlClient expects for the column/parameter type.</summary>
        public static object Tipado(object v, SqlTipo tipo, int escala = 0)
        {
            if (Nulo(v)) return null;
            var t = TipoSql.De(tipo, 38, escala);
            if (tipo == SqlTipo.NVarChar) return v is string s ? s : Cast(v, t);
            object c = Cast(v, t);
            switch (tipo)
            {
                case SqlTipo.Int: return (int)(long)c;
                case SqlTipo.BigInt: return (long)c;
                case SqlTipo.SmallInt: return (short)(long)c;
                case SqlTipo.TinyInt: return (byte)(long)c;
                case SqlTipo.Bit: return (long)c != 0;
                case SqlTipo.Float: return (double)c;
                case SqlTipo.Real: return (float)(double)c;
                case SqlTipo.Decimal: case SqlTipo.Money:
                    return Math.Round(c is long l ? l : v is string sv ? decimal.Parse(sv.Trim(), NumberStyles.Float, Inv) : (decimal)Convert.ToDouble(c, Inv), escala, MidpointRounding.AwayFromZero);
                case SqlTipo.DateTime: case SqlTipo.Date:
                    return DateTime.ParseExact((string)c, "yyyy-MM-dd HH:mm:ss.fff", Inv);
                case SqlTipo.UniqueIdentifier: return Guid.Parse((string)c);
                default: return c;
            }
        }

        /// <summary>T-SQL type of a .NET / storage value (EXEC arguments, untyped result columns).</summary>
        public static TipoSql TipoDe(object v)
        {
            switch (v)
            {
                case long l: return TipoSql.De(l >= int.MinValue && l <= int.MaxValue ? SqlTipo.Int : SqlTipo.BigInt);
                case int _: case short _: case byte _: return TipoSql.De(SqlTipo.Int);
                case bool _: return TipoSql.De(SqlTipo.Bit);
                case double _: case float _: return TipoSql.De(SqlTipo.Float);
                case decimal _: return TipoSql.De(SqlTipo.Decimal, 38, 10);
                case DateTime _: return TipoSql.De(SqlTipo.DateTime);
                case byte[] _: return TipoSql.De(SqlTipo.VarBinary);
                case Guid _: return TipoSql.De(SqlTipo.UniqueIdentifier);
                default: return TipoSql.De(SqlTipo.NVarChar);
            }
        }

        /// <summary>Default collation: case-insensitive, accent-sensitive, trailing spaces ignored.</summary>
        public static int Comparar(string x, string y)
        {
            x = x.TrimEnd(' '); y = y.TrimEnd(' ');
            if (string.Equals(x, y, StringComparison.OrdinalIgnoreCase)) return 0;
            int c = string.Compare(x, y, Inv, CompareOptions.IgnoreCase | CompareOptions.IgnoreWidth | CompareOptions.IgnoreKanaType);
            return c != 0 ? c : string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
        }

        static readonly Dictionary<string, Regex> Patrones = new Dictionary<string, Regex>();
        /// <summary>T-SQL LIKE: % _ [abc] [^a] [a-z], case-insensitive.</summary>
        public static bool Como(string v, string patron, string escape)
        {
            string clave = patron + "\u0001" + escape;
            Regex re;
            lock (Patrones)
                if (!Patrones.TryGetValue(clave, out re))
                {
                    var sb = new StringBuilder("^");
                    for (int i = 0; i < patron.Length; i++)
                    {
                        char c = patron[i];
                        if (escape != null && escape.Length > 0 && c == escape[0] && i + 1 < patron.Length) { sb.Append(Regex.Escape(patron[++i].ToString())); continue; }
                        if (c == '%') sb.Append(".*");
                        else if (c == '_') sb.Append('.');
                        else if (c == '[' && patron.IndexOf(']', i + 1) > i + 1)
                        {
                            int fin = patron.IndexOf(']', i + 1);
                            string cls = patron.Substring(i + 1, fin - i - 1);
                            bool neg = cls.StartsWith("^");
                            if (neg) cls = cls.Substring(1);
                            sb.Append(neg ? "[^" : "[").Append(cls.Replace("\\", "\\\\").Replace("[", "\\[")).Append(']');
                            i = fin;
                        }
                        else sb.Append(Regex.Escape(c.ToString()));
                    }
                    sb.Append('$');
                    re = new Regex(sb.ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
                    Patrones[clave] = re;
                }
            return re.IsMatch(v);
        }

        public static DateTime SumarFecha(string parte, long n, DateTime d)
        {
            switch (Parte(parte))
            {
                case "year": return d.AddYears((int)n);
                case "quarter": return d.AddMonths((int)n * 3);
                case "month": return d.AddMonths((int)n);
                case "week": return d.AddDays(7 * n);
                case "hour": return d.AddHours(n);
                case "minute": return d.AddMinutes(n);
                case "second": return d.AddSeconds(n);
                case "millisecond": return d.AddMilliseconds(n);
                default: return d.AddDays(n);
            }
        }
        /// <summary>
        /// Returns a 64-bit count, unlike SQL Server's DATEDIFF, which returns int and raises an
        /// overflow error past that range, for example for a span in seconds longer than about 68
        /// years.
        /// </summary>
        public static long DiferenciaFechas(string parte, DateTime a, DateTime b)
        {
            switch (Parte(parte))
            {
                case "year": return b.Year - a.Year;
                case "quarter": return (b.Year - a.Year) * 4 + (b.Month - 1) / 3 - (a.Month - 1) / 3;
                case "month": return (b.Year - a.Year) * 12 + b.Month - a.Month;
                case "week": return ((b.Date - a.Date).Days + (int)a.DayOfWeek - (int)b.DayOfWeek) / 7;
                case "hour": return (long)(Trunc(b, TimeSpan.TicksPerHour) - Trunc(a, TimeSpan.TicksPerHour)) / TimeSpan.TicksPerHour;
                case "minute": return (long)(Trunc(b, TimeSpan.TicksPerMinute) - Trunc(a, TimeSpan.TicksPerMinute)) / TimeSpan.TicksPerMinute;
                case "second": return (long)(Trunc(b, TimeSpan.TicksPerSecond) - Trunc(a, TimeSpan.TicksPerSecond)) / TimeSpan.TicksPerSecond;
                case "millisecond": return (long)(b - a).TotalMilliseconds;
                default: return (b.Date - a.Date).Days;
            }
        }
        static long Trunc(DateTime d, long ticks) => d.Ticks - d.Ticks % ticks;
        public static long ParteFecha(string parte, DateTime d)
        {
            // There is no case for week, so DATEPART(week, d) falls to the default and returns the
            // day of the month, unlike SQL Server, which returns the week of the year.
            switch (Parte(parte))
            {
                case "year": return d.Year;
                case "quarter": return (d.Month - 1) / 3 + 1;
                case "month": return d.Month;
                case "dayofyear": return d.DayOfYear;
                case "weekday": return (int)d.DayOfWeek + 1;
                case "hour": return d.Hour;
                case "minute": return d.Minute;
                case "second": return d.Second;
                case "millisecond": return d.Millisecond;
                default: return d.Day;
            }
        }
        static string Parte(string p)
        {
            switch (p.ToLowerInvariant())
            {
                case "yy": case "yyyy": case "year": return "year";
                case "qq": case "q": case "quarter": return "quarter";
                case "mm": case "m": case "month": return "month";
                case "dy": case "y": case "dayofyear": return "dayofyear";
                case "wk": case "ww": case "week": return "week";
                case "dw": case "w": case "weekday": return "weekday";
                case "hh": case "hour": return "hour";
                case "mi": case "n": case "minute": return "minute";
                case "ss": case "s": case "second": return "second";
                case "ms": case "millisecond": return "millisecond";
                // Any name not listed maps to day, so DATEADD, DATEDIFF and DATEPART quietly work
                // in days. SQL Server instead rejects an unrecognized datepart with an error.
                default: return "day";
            }
        }
    }

    /// <summary>Base of the scalar functions: an exception never crosses SQLite's native frames; it is kept
    /// here and raised by the engine once the statement returns.</summary>
    public abstract class FuncionTSql : SqliteFunction
    {
        [ThreadStatic] public static TSqlError ErrorPendiente;
        public override object Invoke(object[] a)
        {
            try { return Calc(a) ?? DBNull.Value; }
            catch (TSqlError e) { if (ErrorPendiente == null) ErrorPendiente = e; }
            catch (Exception e) { if (ErrorPendiente == null) ErrorPendiente = new TSqlError(e.Message, 50000); }
            return DBNull.Value;
        }
        protected abstract object Calc(object[] a);
        protected static bool AlgunNulo(object[] a) => a.Any(Conv.Nulo);
        protected static string T(object o) => Conv.Texto(o);
        protected static long L(object o) => (long)Conv.Cast(o, TipoSql.De(SqlTipo.BigInt));
        protected static DateTime F(object o) { if (!Conv.IntentaFecha(o, 0, out DateTime d)) throw new TSqlError("Conversion failed when converting date and/or time from character string.", 241); return d; }

        public static void Registrar()
        {
            foreach (var t in typeof(FuncionTSql).Assembly.GetTypes())
                if (t.IsSubclassOf(typeof(SqliteFunction)) && !t.IsAbstract && t.GetCustomAttributes(typeof(SqliteFunctionAttribute), false).Length > 0)
                    SqliteFunction.RegisterFunction(t);
        }
    }

    [SqliteFunction(Name = "TSQLCI", FuncType = FunctionType.Collation)]
    public class ColacionTSql : SqliteFunction { public override int Compare(string x, string y) => Conv.Comparar(x, y); }

    /// <summary>FOR XML PATH('') concatenation (no separator, NULLs skipped).</summary>
    [SqliteFunction(Name = "tsql_concat", Arguments = 1, FuncType = FunctionType.Aggregate)]
    public class FConcat : SqliteFunction
    {
        public override void Step(object[] a, int paso, ref object ctx)
        {
            var sb = ctx as StringBuilder ?? new StringBuilder(); ctx = sb;
            if (!Conv.Nulo(a[0])) sb.Append(Conv.Texto(a[0]));
        }
        public override object Final(object ctx) => ctx is StringBuilder sb ? (object)sb.ToString() : DBNull.Value;
    }

    [SqliteFunction(Name = "tsql_plus", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class FPlus : FuncionTSql
    {
        protected override object Calc(object[] a)
        {
            object x = a[0], y = a[1];
            if (AlgunNulo(a)) return null;
            if (x is string sx && y is string sy) return sx + sy;
            if (x is byte[] bx && y is byte[] by) return bx.Concat(by).ToArray();
            if (x is string) x = Conv.Cast(x, TipoSql.De(y is long ? SqlTipo.BigInt : SqlTipo.Float));
            if (y is string) y = Conv.Cast(y, TipoSql.De(x is long ? SqlTipo.BigInt : SqlTipo.Float));
            // Two integers are added in 64 bits whatever their declared types, so INT + INT past
            // 2147483647 yields a larger number here, where SQL Server raises arithmetic overflow
            // 8115. An overflow of 64 bits throws OverflowException, which Invoke records as error
            // 50000 with the .NET message rather than as 8115.
            if (x is long lx && y is long ly) return checked(lx + ly);
            return Convert.ToDouble(x) + Convert.ToDouble(y);
        }
    }

    [SqliteFunction(Name = "tsql_like", Arguments = -1, FuncType = FunctionType.Scalar)]
    public class FLike : FuncionTSql
    {
        protected override object Calc(object[] a) => Conv.Nulo(a[0]) || Conv.Nulo(a[1]) ? null : (object)(Conv.Como(T(a[0]), T(a[1]), a.Length > 2 && !Conv.Nulo(a[2]) ? T(a[2]) : null) ? 1L : 0L);
    }

    [SqliteFunction(Name = "tsql_len", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class FLen : FuncionTSql { protected override object Calc(object[] a) => AlgunNulo(a) ? null : (object)(long)T(a[0]).TrimEnd(' ').Length; }

    [SqliteFunction(Name = "tsql_left", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class FLeft : FuncionTSql
    {
        protected override object Calc(object[] a)
        {
            if (AlgunNulo(a)) return null;
            string s = T(a[0]); long n = L(a[1]);
            if (n < 0) throw new TSqlError("Invalid length parameter passed to the left function.", 536);
            return s.Substring(0, (int)Math.Min(n, s.Length));
        }
    }

    [SqliteFunction(Name = "tsql_right", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class FRight : FuncionTSql
    {
        protected override object Calc(object[] a)
        {
            if (AlgunNulo(a)) return null;
            string s = T(a[0]); long n = L(a[1]);
            if (n < 0) throw new TSqlError("Invalid length parameter passed to the right function.", 536);
            return s.Substring(s.Length - (int)Math.Min(n, s.Length));
        }
    }

    [SqliteFunction(Name = "tsql_substring", Arguments = 3, FuncType = FunctionType.Scalar)]
    public class FSubstring : FuncionTSql
    {
        protected override object Calc(object[] a)
        {
            if (AlgunNulo(a)) return null;
            string s = T(a[0]); long ini = L(a[1]), n = L(a[2]);
            if (n < 0) throw new TSqlError("Invalid length parameter passed to the substring function.", 537);
            long fin = Math.Min(ini + n, s.Length + 1L); ini = Math.Max(ini, 1);
            return fin <= ini ? "" : s.Substring((int)ini - 1, (int)(fin - ini));
        }
    }

    [SqliteFunction(Name = "tsql_stuff", Arguments = 4, FuncType = FunctionType.Scalar)]
    public class FStuff : FuncionTSql
    {
        protected override object Calc(object[] a)
        {
            if (Conv.Nulo(a[0]) || Conv.Nulo(a[1]) || Conv.Nulo(a[2])) return null;
            string s = T(a[0]); long ini = L(a[1]), n = L(a[2]);
            if (ini < 1 || ini > s.Length || n < 0) return null;
            n = Math.Min(n, s.Length - ini + 1);
            return s.Remove((int)ini - 1, (int)n).Insert((int)ini - 1, Conv.Nulo(a[3]) ? "" : T(a[3]));
        }
    }

    [SqliteFunction(Name = "tsql_charindex", Arguments = -1, FuncType = FunctionType.Scalar)]
    public class FCharindex : FuncionTSql
    {
        protected override object Calc(object[] a)
        {
            if (AlgunNulo(a)) return null;
            string b = T(a[0]), s = T(a[1]);
            long ini = a.Length > 2 ? Math.Max(1, L(a[2])) : 1;
            if (b.Length == 0 || ini > s.Length) return 0L;
            return (long)s.IndexOf(b, (int)ini - 1, StringComparison.OrdinalIgnoreCase) + 1;
        }
    }

    [SqliteFunction(Name = "tsql_replace", Arguments = 3, FuncType = FunctionType.Scalar)]
    public class FReplace : FuncionTSql
    {
        protected override object Calc(object[] a)
        {
            if (AlgunNulo(a)) return null;
            string s = T(a[0]), de = T(a[1]), a2 = T(a[2]);
            if (de.Length == 0) return s;
            var sb = new StringBuilder(); int i = 0, k;
            while ((k = s.IndexOf(de, i, StringComparison.OrdinalIgnoreCase)) >= 0) { sb.Append(s, i, k - i).Append(a2); i = k + de.Length; }
            return sb.Append(s.Substring(i)).ToString();
        }
    }

    [SqliteFunction(Name = "tsql_upper", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class FUpper : FuncionTSql { protected override object Calc(object[] a) => AlgunNulo(a) ? null : T(a[0]).ToUpperInvariant(); }

    [SqliteFunction(Name = "tsql_lower", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class FLower : FuncionTSql { protected override object Calc(object[] a) => AlgunNulo(a) ? null : T(a[0]).ToLowerInvariant(); }

    /// <summary>tsql_cast(value, type name, precision, scale, length, style).</summary>
    [SqliteFunction(Name = "tsql_cast", Arguments = 6, FuncType = FunctionType.Scalar)]
    public class FCast : FuncionTSql
    {
        protected override object Calc(object[] a)
        {
            var t = TipoSql.De(T(a[1]));
            t.Precision = (int)L(a[2]); t.Escala = (int)L(a[3]); t.Longitud = (int)L(a[4]);
            return Conv.Cast(a[0], t, Conv.Nulo(a[5]) ? 0 : (int)L(a[5]));
        }
    }

    [SqliteFunction(Name = "tsql_getdate", Arguments = -1, FuncType = FunctionType.Scalar)]
    public class FGetdate : FuncionTSql { protected override object Calc(object[] a) => Conv.Fecha(a.Length > 0 ? DateTime.UtcNow : DateTime.Now); }

    [SqliteFunction(Name = "tsql_dateadd", Arguments = 3, FuncType = FunctionType.Scalar)]
    public class FDateadd : FuncionTSql { protected override object Calc(object[] a) => AlgunNulo(a) ? null : Conv.Fecha(Conv.SumarFecha(T(a[0]), L(a[1]), F(a[2]))); }

    [SqliteFunction(Name = "tsql_datediff", Arguments = 3, FuncType = FunctionType.Scalar)]
    public class FDatediff : FuncionTSql { protected override object Calc(object[] a) => AlgunNulo(a) ? null : (object)Conv.DiferenciaFechas(T(a[0]), F(a[1]), F(a[2])); }

    [SqliteFunction(Name = "tsql_datepart", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class FDatepart : FuncionTSql { protected override object Calc(object[] a) => AlgunNulo(a) ? null : (object)Conv.ParteFecha(T(a[0]), F(a[1])); }

    [SqliteFunction(Name = "tsql_newid", Arguments = 0, FuncType = FunctionType.Scalar)]
    public class FNewid : FuncionTSql { protected override object Calc(object[] a) => Guid.NewGuid().ToString().ToUpperInvariant(); }

    [SqliteFunction(Name = "tsql_xml", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class FXml : FuncionTSql
    {
        protected override object Calc(object[] a) => AlgunNulo(a) ? null : T(a[0]).Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\r", "&#x0D;");
    }

    [SqliteFunction(Name = "tsql_floor", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class FFloor : FuncionTSql { protected override object Calc(object[] a) => AlgunNulo(a) ? null : a[0] is long ? a[0] : Math.Floor(Convert.ToDouble(Conv.Cast(a[0], TipoSql.De(SqlTipo.Float)))); }

    [SqliteFunction(Name = "tsql_ceiling", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class FCeiling : FuncionTSql { protected override object Calc(object[] a) => AlgunNulo(a) ? null : a[0] is long ? a[0] : Math.Ceiling(Convert.ToDouble(Conv.Cast(a[0], TipoSql.De(SqlTipo.Float)))); }
}
