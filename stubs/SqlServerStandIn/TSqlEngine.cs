// Stand-in for SQL Server (not the real product): the T-SQL engine. It runs T-SQL batches and RPC calls
// (stored procedures, sp_executesql) on ONE shared SQLite database through Mono.Data.Sqlite: each
// statement is parsed (TSqlParser.cs), translated to SQLite SQL (TSqlTraductor.cs) and run; control
// flow (IF/ELSE, BEGIN...END, RETURN), variables, procedures and transactions are interpreted here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    internal class Variable { public string Nombre; public TipoSql Tipo; public object Valor = DBNull.Value; }

    /// <summary>One execution scope: a batch, a procedure call or an sp_executesql.</summary>
    internal class Ambito
    {
        public readonly Sesion S; public readonly Resultado Res;
        public readonly Dictionary<string, Variable> Vars = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);
        public long RowCount; public object ScopeIdentity = DBNull.Value; public int? Retorno; public bool Terminado;
        public readonly List<string> Temporales;   // #tables created here: dropped when a procedure ends, or with the session
        public Ambito(Sesion s, Resultado r, bool lote = false) { S = s; Res = r; Temporales = lote ? s.Temporales : new List<string>(); }

        public object Valor(string nombre, out TipoSql tipo)
        {
            switch (nombre.ToUpperInvariant())
            {
                case "@@ROWCOUNT": tipo = TipoSql.De(SqlTipo.Int); return RowCount;
                case "@@IDENTITY": tipo = TipoSql.De(SqlTipo.Decimal, 38, 0); return S.Identidad;
                case "SCOPE_IDENTITY()": tipo = TipoSql.De(SqlTipo.Decimal, 38, 0); return ScopeIdentity;
                case "@@TRANCOUNT": tipo = TipoSql.De(SqlTipo.Int); return (long)S.TranCount;
                // Always 0 here, where SQL Server's @@ERROR holds the error number of the last
                // statement.
                case "@@ERROR": tipo = TipoSql.De(SqlTipo.Int); return 0L;
                // A fixed 51 for every session, where SQL Server gives each connection its own id.
                case "@@SPID": tipo = TipoSql.De(SqlTipo.SmallInt); return 51L;
                case "@@VERSION": tipo = TipoSql.De(SqlTipo.NVarChar); return "Microsoft SQL Server stand-in (T-SQL run on SQLite)";
                case "@@SERVERNAME": tipo = TipoSql.De(SqlTipo.NVarChar); return "STANDIN";
            }
            if (!Vars.TryGetValue(nombre, out var v)) throw new TSqlError("Must declare the scalar variable \"" + nombre + "\".", 137, 15);
            tipo = v.Tipo; return v.Valor;
        }

        public void Asignar(string nombre, object valor)
        {
            if (!Vars.TryGetValue(nombre, out var v)) throw new TSqlError("Must declare the scalar variable \"" + nombre + "\".", 137, 15);
            v.Valor = Conv.Cast(valor, v.Tipo);
        }
    }

    /// <summary>One client connection: SET NOCOUNT, @@IDENTITY, the open transaction.</summary>
    internal sealed class Sesion : ISesion, IDisposable
    {
        readonly TSqlEngine m;
        internal bool NoCount; internal object Identidad = DBNull.Value; internal int TranCount;
        internal readonly List<string> Temporales = new List<string>();
        internal Sesion(TSqlEngine motor) { m = motor; }

        public Resultado EjecutarLote(string sql) => m.Correr(this, res => m.Lote(this, sql ?? "", res));
        public Resultado EjecutarRpc(string procedimiento, List<ParametroRpc> parametros) =>
            m.Correr(this, res => m.Rpc(this, procedimiento, parametros ?? new List<ParametroRpc>(), res));
        public void Begin() => Tx("BEGIN");
        public void Commit() => Tx("COMMIT");
        public void Rollback() => Tx("ROLLBACK");
        void Tx(string op) { var r = m.Correr(this, res => m.Transaccion(this, op)); if (r.Error != null) throw r.Error; }
        /// <summary>Call when the client disconnects: rolls back a transaction left open, drops its #tables.</summary>
        public void Dispose()
        {
            m.Correr(this, res => { if (TranCount > 0) m.Transaccion(this, "ROLLBACK"); m.BorrarTemporales(Temporales); });
        }
    }

    public class TSqlEngine : IDisposable
    {
        static TSqlEngine() { FuncionTSql.Registrar(); }

        readonly object cerrojo = new object();
        SqliteConnection con;
        readonly Dictionary<string, TablaInfo> tablas = new Dictionary<string, TablaInfo>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, ProcInfo> procs = new Dictionary<string, ProcInfo>(StringComparer.OrdinalIgnoreCase);
        Sesion duenoTx;
        /// <summary>How long a session waits for another session's transaction to end (then error 1222).</summary>
        public int EsperaTransaccionMs = 30000;

        /// <param name="archivoSqlite">SQLite file; null = a private in-memory database shared by all sessions.</param>
        public TSqlEngine(string archivoSqlite = null)
        {
            con = new SqliteConnection("Data Source=" + (archivoSqlite ?? ":memory:"));
            con.Open();
            Ejec("PRAGMA foreign_keys = ON");
            Ejec("CREATE TABLE IF NOT EXISTS __tsql_objetos (tipo TEXT, nombre TEXT COLLATE NOCASE, texto TEXT, PRIMARY KEY (tipo, nombre))");
            Recargar();
        }

        /// <summary>Runs a script: batches separated by lines holding just GO. Throws TSqlError on the first failure.</summary>
        public void EjecutarScript(string script)
        {
            var s = new Sesion(this);
            try
            {
                int n = 0;
                // A count after GO is matched and dropped, so the batch runs once, where sqlcmd
                // repeats it that many times.
                foreach (var lote in Regex.Split(script ?? "", @"^[ \t]*GO[ \t]*(?:\d+)?[ \t]*;?[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    n++;
                    if (string.IsNullOrWhiteSpace(lote)) continue;
                    var r = s.EjecutarLote(lote);
                    if (r.Error != null)
                    {
                        string ini = Regex.Replace(lote.Trim(), @"\s+", " ");
                        throw new TSqlError(r.Error.Message + " [script batch " + n + ": " + (ini.Length > 100 ? ini.Substring(0, 100) + "..." : ini) + "]", r.Error.Numero, r.Error.Severidad);
                    }
                }
            }
            finally { s.Dispose(); }
        }

        /// <summary>One session per client connection. Dispose it (or call CerrarSesion) when the client goes.</summary>
        public ISesion AbrirSesion() => new Sesion(this);
        public void CerrarSesion(ISesion s) => (s as IDisposable)?.Dispose();

        public void Dispose() { lock (cerrojo) { con?.Dispose(); con = null; } }

        // ================= plumbing =================
        internal Resultado Correr(Sesion s, Action<Resultado> accion)
        {
            var res = new Resultado();
            lock (cerrojo)
            {
                if (con == null) { res.Error = new TSqlError("The SQL Server stand-in engine is closed.", 50000, 20); return res; }
                var limite = DateTime.UtcNow.AddMilliseconds(EsperaTransaccionMs);
                // A session waits while any other session has a transaction open, whatever tables
                // it touches, so the whole database acts as one lock. SQL Server locks rows, pages
                // or tables and by default waits with no time limit, where this wait ends after
                // EsperaTransaccionMs with error 1222.
                while (duenoTx != null && duenoTx != s)
                {
                    var resta = limite - DateTime.UtcNow;
                    if (resta <= TimeSpan.Zero) { res.Error = new TSqlError("Lock request time out period exceeded.", 1222); return res; }
                    Monitor.Wait(cerrojo, resta);
                }
                // Any error, even a key or constraint violation, stops the rest of the batch or
                // procedure and is returned in res.Error. In SQL Server such errors end only the
                // failing statement, and the batch goes on.
                try { accion(res); }
                catch (TSqlError e) { res.Error = e; }
                catch (SqliteException e) { res.Error = Traducir(e); }
                catch (Exception e) { res.Error = new TSqlError(e.GetType().Name + ": " + e.Message, 50000); }
                finally { FuncionTSql.ErrorPendiente = null; }
            }
            return res;
        }

        static Dictionary<string, object> P(params object[] kv)
        {
            var d = new Dictionary<string, object>();
            for (int i = 0; i < kv.Length; i += 2) d[(string)kv[i]] = kv[i + 1];
            return d;
        }
        static string Q(string s) => Traductor.Q(s);
        static TSqlError NoSoportado(string que) => new TSqlError("The SQL Server stand-in does not support " + que + ".", 40000);

        /// <summary>Set TSQL_TRAZA=1 in the environment to print every SQLite statement to stderr.</summary>
        static readonly bool Traza = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("TSQL_TRAZA"));

        SqliteCommand Comando(string sql, Dictionary<string, object> ps)
        {
            if (Traza) Console.Error.WriteLine("sqlite> " + sql + (ps == null || ps.Count == 0 ? "" : "  -- " + string.Join(", ", ps.Select(kv => kv.Key + "=" + kv.Value))));
            var cmd = con.CreateCommand(); cmd.CommandText = sql;
            if (ps != null) foreach (var kv in ps) cmd.Parameters.Add(new SqliteParameter(kv.Key, kv.Value ?? DBNull.Value));
            return cmd;
        }

        static void Verificar()
        {
            var e = FuncionTSql.ErrorPendiente;
            if (e != null) { FuncionTSql.ErrorPendiente = null; throw e; }
        }

        long Ejec(string sql, Dictionary<string, object> ps = null)
        {
            using (var cmd = Comando(sql, ps)) { long n = cmd.ExecuteNonQuery(); Verificar(); return n; }
        }

        /// <summary>Runs a query: raw values (long, double, string, byte[], DBNull), column names and, if asked, each column's base table.column.</summary>
        List<object[]> Consultar(string sql, Dictionary<string, object> ps, out string[] nombres, out string[][] bases, bool conBases)
        {
            var filas = new List<object[]>();
            using (var cmd = Comando(sql, ps))
            using (var r = cmd.ExecuteReader())
            {
                int n = r.FieldCount; nombres = new string[n]; bases = new string[n][];
                for (int i = 0; i < n; i++) nombres[i] = r.GetName(i);
                if (conBases)
                    try
                    {
                        var st = r.GetSchemaTable();
                        for (int i = 0; i < n && i < st.Rows.Count; i++)
                        {
                            string t = st.Rows[i]["BaseTableName"] as string, c = st.Rows[i]["BaseColumnName"] as string;
                            if (!string.IsNullOrEmpty(t) && !string.IsNullOrEmpty(c)) bases[i] = new[] { t, c };
                        }
                    }
                    catch (Exception) { }
                while (r.Read())
                {
                    var f = new object[n];
                    for (int i = 0; i < n; i++) f[i] = r.IsDBNull(i) ? DBNull.Value : r.GetValue(i);
                    filas.Add(f);
                }
            }
            Verificar();
            return filas;
        }

        /// <summary>One statement is all-or-nothing (SQL Server's statement atomicity), also inside a transaction.</summary>
        long Atomico(Func<long> f)
        {
            Ejec("SAVEPOINT tsql_sentencia");
            try { long r = f(); Ejec("RELEASE tsql_sentencia"); return r; }
            catch
            {
                try { FuncionTSql.ErrorPendiente = null; Ejec("ROLLBACK TO tsql_sentencia"); Ejec("RELEASE tsql_sentencia"); } catch (Exception) { }
                throw;
            }
        }

        TSqlError Traducir(SqliteException e)
        {
            string det = e.Message.Split('\n').Last().Trim();
            Match x;
            if ((x = Regex.Match(det, @"UNIQUE constraint failed: ([^.]+)\.")).Success)
            {
                string t = x.Groups[1].Value;
                // Every UNIQUE failure is reported as a PRIMARY KEY violation, 2627, naming the
                // table's key. SQL Server reports a unique index failure as error 2601 and names
                // the constraint that failed.
                return new TSqlError("Violation of PRIMARY KEY constraint '" + (Tabla(t)?.NombrePk ?? "PK_" + t) + "'. Cannot insert duplicate key in object 'dbo." + t + "'.", 2627, 14);
            }
            // The message names no constraint, table or column, as SQL Server's does.
            if (det.Contains("FOREIGN KEY constraint failed")) return new TSqlError("The statement conflicted with a FOREIGN KEY constraint.", 547);
            if ((x = Regex.Match(det, @"NOT NULL constraint failed: ([^.]+)\.(.+)")).Success)
                return new TSqlError("Cannot insert the value NULL into column '" + x.Groups[2].Value + "', table 'dbo." + x.Groups[1].Value + "'; column does not allow nulls.", 515);
            if ((x = Regex.Match(det, @"no such table: (?:\w+\.)?(.+)")).Success) return new TSqlError("Invalid object name '" + x.Groups[1].Value + "'.", 208);
            if ((x = Regex.Match(det, @"no such column: (.+)")).Success) return new TSqlError("Invalid column name '" + x.Groups[1].Value.Split('.').Last() + "'.", 207);
            if ((x = Regex.Match(det, @"ambiguous column name: (.+)")).Success) return new TSqlError("Ambiguous column name '" + x.Groups[1].Value.Split('.').Last() + "'.", 209);
            if (Regex.IsMatch(det, @"has \d+ columns but \d+ values were supplied")) return new TSqlError("Column name or number of supplied values does not match table definition.", 213);
            return new TSqlError("SQLite: " + det, 50000);
        }

        // ================= catalogue =================
        internal TablaInfo Tabla(string nombre) => nombre != null && tablas.TryGetValue(nombre, out var t) ? t : null;

        bool ExisteTablaSqlite(string n) =>
            Consultar("SELECT count(*) FROM (SELECT name FROM sqlite_master WHERE type = 'table' UNION ALL SELECT name FROM sqlite_temp_master WHERE type = 'table') WHERE name = @n COLLATE NOCASE",
                P("@n", n), out _, out _, false)[0][0] is long k && k > 0;

        /// <summary>OBJECT_ID('name' [, 'U' | 'P']): a number when the table/procedure exists, else null.</summary>
        internal int? IdObjeto(string nombre, string tipo)
        {
            string n = NombreSimple(nombre);
            tipo = tipo?.Trim().ToUpperInvariant();
            bool tabla = tablas.ContainsKey(n) || ExisteTablaSqlite(n), proc = procs.ContainsKey(n);
            bool ok = tipo == "U" ? tabla : tipo == "P" ? proc : tabla || proc;
            // A number made from a hash of the upper-cased name, not an id from a catalogue as in
            // SQL Server, so two names could give the same number.
            return ok ? (int?)(Math.Abs(n.ToUpperInvariant().GetHashCode() % 1000000000) + 1) : null;
        }

        static string NombreSimple(string nombre)
        {
            try { var l = Lexico.Tokenizar(nombre).Where(t => t.EsNombre).ToList(); return l.Count > 0 ? l.Last().Texto : nombre; }
            catch (TSqlError) { return nombre; }
        }

        void Guardar(string tipo, string nombre, string texto) =>
            Ejec("INSERT OR REPLACE INTO __tsql_objetos (tipo, nombre, texto) VALUES (@t, @n, @x)", P("@t", tipo, "@n", nombre, "@x", texto));
        void Borrar(string tipo, string nombre) => Ejec("DELETE FROM __tsql_objetos WHERE tipo = @t AND nombre = @n", P("@t", tipo, "@n", nombre));

        /// <summary>Rebuilds the catalogue (declared column types, procedures) from the saved CREATE texts.</summary>
        void Recargar()
        {
            tablas.Clear(); procs.Clear();
            foreach (var f in Consultar("SELECT texto FROM __tsql_objetos", null, out _, out _, false))
                try
                {
                    foreach (var s in new Parser((string)f[0]).Lote())
                        if (s is CreateTableSent ct) tablas[ct.Tabla.Nombre] = ct.Tabla;
                        else if (s is CreateProcSent cp) procs[cp.Proc.Nombre] = cp.Proc;
                }
                catch (TSqlError) { }
        }

        // ================= transactions =================
        internal void Transaccion(Sesion s, string op)
        {
            switch (op)
            {
                case "BEGIN":
                    if (s.TranCount == 0) { Ejec("BEGIN"); duenoTx = s; }
                    s.TranCount++;
                    break;
                case "COMMIT":
                    if (s.TranCount == 0) throw new TSqlError("The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.", 3902);
                    if (--s.TranCount == 0) { try { Ejec("COMMIT"); } finally { Liberar(); } }
                    break;
                default:
                    if (s.TranCount == 0) throw new TSqlError("The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.", 3903);
                    s.TranCount = 0;
                    try { Ejec("ROLLBACK"); } finally { Liberar(); Recargar(); }
                    break;
            }
        }
        void Liberar() { duenoTx = null; Monitor.PulseAll(cerrojo); }

        // ================= batches and procedures =================
        internal void Lote(Sesion s, string sql, Resultado res) => Lista(new Parser(sql).Lote(), new Ambito(s, res, true));

        internal void BorrarTemporales(List<string> l)
        {
            foreach (var t in l) { Ejec("DROP TABLE IF EXISTS " + Q(t)); tablas.Remove(t); }
            l.Clear();
        }

        internal void Rpc(Sesion s, string nombre, List<ParametroRpc> ps, Resultado res)
        {
            var enlaces = new List<KeyValuePair<ParametroRpc, ParamDecl>>();
            res.EstadoRetorno = Llamar(NombreSimple(nombre), ps, new Ambito(s, res), enlaces, out Ambito llamada);
            foreach (var kv in enlaces.Where(k => k.Key.EsOutput))
                res.Salidas.Add(new ParametroRpc
                {
                    Nombre = kv.Key.Nombre, Tipo = kv.Key.Tipo, Precision = kv.Key.Precision, Escala = kv.Key.Escala, EsOutput = true,
                    Valor = Conv.Tipado(llamada.Vars[kv.Value.Nombre].Valor, kv.Key.Tipo, kv.Key.Escala)
                });
        }

        /// <summary>Calls a procedure (or sp_executesql): binds the parameters by name (or position), runs the body, gives RETURN's value.</summary>
        int Llamar(string nombre, List<ParametroRpc> ps, Ambito llamador, List<KeyValuePair<ParametroRpc, ParamDecl>> enlaces, out Ambito nuevo)
        {
            ProcInfo proc; bool dinamico = false; string decl = "";
            if (nombre.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                if (ps.Count == 0 || Conv.Nulo(ps[0].Valor)) throw new TSqlError("Procedure expects parameter '@statement' of type 'ntext/nchar/nvarchar'.", 214);
                var declaraciones = new List<ParamDecl>(); int k = 1;
                if (ps.Count > 1 && (string.IsNullOrEmpty(ps[1].Nombre) || ps[1].Nombre.Equals("@params", StringComparison.OrdinalIgnoreCase)))
                {
                    decl = Conv.Nulo(ps[1].Valor) ? "" : Conv.Texto(ps[1].Valor); k = 2;
                    var pd = new Parser(decl); declaraciones = pd.ParamsDecl();
                    if (!pd.AlFinal) throw new TSqlError("Incorrect syntax in the parameter declarations '" + decl + "'.", 102, 15);
                }
                proc = new ProcInfo { Nombre = "sp_executesql", Params = declaraciones, Cuerpo = new Parser(Conv.Texto(ps[0].Valor)).Lote() };
                ps = ps.Skip(k).ToList(); dinamico = true;
            }
            else if (!procs.TryGetValue(nombre, out proc)) throw new TSqlError("Could not find stored procedure '" + nombre + "'.", 2812);

            nuevo = new Ambito(llamador.S, llamador.Res);
            var vistos = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var ligados = new HashSet<string>(StringComparer.OrdinalIgnoreCase); int pos = 0;
            foreach (var p in ps)
            {
                ParamDecl d;
                // A positional argument is taken even after named ones, where SQL Server rejects
                // that mix with error 119.
                if (string.IsNullOrEmpty(p.Nombre))
                {
                    if (pos >= proc.Params.Count) throw new TSqlError("Procedure or function " + proc.Nombre + " has too many arguments specified.", 8144);
                    d = proc.Params[pos++];
                }
                else if ((d = proc.Params.Find(x => x.Nombre.Equals(p.Nombre, StringComparison.OrdinalIgnoreCase))) == null)
                    throw new TSqlError(p.Nombre + " is not a parameter for procedure " + proc.Nombre + ".", 8145);
                if (!vistos.Add(d.Nombre)) throw new TSqlError("Parameter '" + d.Nombre + "' was supplied multiple times.", 8143);
                if (p.EsOutput && !d.Output)
                    throw new TSqlError("The formal parameter \"" + d.Nombre + "\" was not declared as an OUTPUT parameter, but the actual parameter passed in requested output.", 8162);
                enlaces.Add(new KeyValuePair<ParametroRpc, ParamDecl>(p, d));
                if (p.PorDefecto) continue;   // DEFAULT flag: the declared default applies (below)
                nuevo.Vars[d.Nombre] = new Variable { Nombre = d.Nombre, Tipo = d.Tipo, Valor = Conv.Cast(Conv.Canonico(p.Valor), d.Tipo) };
                ligados.Add(d.Nombre);
            }
            foreach (var d in proc.Params.Where(x => !ligados.Contains(x.Nombre)))
            {
                if (!d.TieneDefecto)
                    throw dinamico ? new TSqlError("The parameterized query '(" + decl + ")' expects the parameter '" + d.Nombre + "', which was not supplied.", 8178)
                        : new TSqlError("Procedure or function '" + proc.Nombre + "' expects parameter '" + d.Nombre + "', which was not supplied.", 201);
                nuevo.Vars[d.Nombre] = new Variable { Nombre = d.Nombre, Tipo = d.Tipo, Valor = Conv.Cast(Evaluar(d.Defecto, nuevo), d.Tipo) };
            }
            bool nocount = llamador.S.NoCount;
            try { Lista(proc.Cuerpo, nuevo); }
            finally { llamador.S.NoCount = nocount; if (nuevo.Temporales.Count > 0) BorrarTemporales(nuevo.Temporales); }
            return nuevo.Retorno ?? 0;
        }

        void Lista(List<Sent> l, Ambito a)
        {
            foreach (var s in l) { Ejecutar(s, a); if (a.Terminado) return; }
        }

        void Ejecutar(Sent s, Ambito a)
        {
            switch (s)
            {
                case BloqueSent b: Lista(b.Sents, a); break;
                case SiSent si:
                    if (Condicion(si.Cond, a)) Ejecutar(si.Entonces, a);
                    else if (si.Sino != null) Ejecutar(si.Sino, a);
                    break;
                case SelectSent ss: Select(ss.Q, a); break;
                case InsertSent ins: Insert(ins, a); break;
                case UpdateSent up: Update(up, a); break;
                case DeleteSent del:
                    {
                        var tr = new Traductor(this, a); string sql = tr.Delete(del);
                        Contar(a, Atomico(() => Ejec(sql, tr.Params)));
                        break;
                    }
                case DeclareSent d:
                    foreach (var v in d.Vars)
                    {
                        if (a.Vars.ContainsKey(v.Item1))
                            throw new TSqlError("The variable name '" + v.Item1 + "' has already been declared. Variable names must be unique within a query batch or stored procedure.", 134, 15);
                        a.Vars[v.Item1] = new Variable { Nombre = v.Item1, Tipo = v.Item2 };
                        if (v.Item3 != null) a.Asignar(v.Item1, Evaluar(v.Item3, a));
                    }
                    break;
                case SetVarSent sv: a.Asignar(sv.Var, Evaluar(sv.E, a)); a.RowCount = 1; break;
                // Only NOCOUNT has an effect here; other SET options, such as XACT_ABORT or
                // ANSI_NULLS, are parsed and then ignored.
                case SetOpcionSent so: if (so.Opcion == "NOCOUNT") a.S.NoCount = so.Valor == "ON"; a.RowCount = 0; break;
                case ReturnSent r:
                    if (r.E != null) a.Retorno = Conv.Cast(Evaluar(r.E, a), TipoSql.De(SqlTipo.Int)) is long l ? (int)l : 0;
                    a.Terminado = true;
                    break;
                case RaiserrorSent re: Raiserror(re, a); break;
                case ExecSent ex: Exec(ex, a); break;
                case TranSent t: Transaccion(a.S, t.Op); a.RowCount = 0; break;
                case CreateTableSent ct: CrearTabla(ct, a); break;
                // An existing procedure of the same name is replaced without error, where SQL
                // Server's CREATE PROCEDURE fails with 2714.
                case CreateProcSent cp: procs[cp.Proc.Nombre] = cp.Proc; Guardar("P", cp.Proc.Nombre, cp.Texto); break;
                case CreateIndexSent ci:
                    Ejec("CREATE " + (ci.Unico ? "UNIQUE " : "") + "INDEX " + Q(ci.Tabla.Last() + "." + ci.Nombre) + " ON " + Q(ci.Tabla.Last()) + " (" + string.Join(", ", ci.Cols.Select(Q)) + ")");
                    break;
                case DropSent dr: Drop(dr); break;
                case TruncateSent tr:
                    {
                        string n = tr.Tabla.Last();
                        Ejec("DELETE FROM " + Q(n));
                        if (Tabla(n)?.Identidad != null) Ejec("DELETE FROM sqlite_sequence WHERE name = @n COLLATE NOCASE", P("@n", n));
                        break;
                    }
                case NadaSent _: break;
                default: throw NoSoportado(s.GetType().Name);
            }
        }

        object Evaluar(Expr e, Ambito a)
        {
            var tr = new Traductor(this, a);
            var f = Consultar("SELECT " + tr.E(e, new Alcance()), tr.Params, out _, out _, false);
            return f.Count > 0 ? f[0][0] : DBNull.Value;
        }

        bool Condicion(Expr e, Ambito a)
        {
            var tr = new Traductor(this, a);
            var f = Consultar("SELECT CASE WHEN " + tr.E(e, new Alcance()) + " THEN 1 ELSE 0 END", tr.Params, out _, out _, false);
            return f.Count > 0 && f[0][0] is long l && l == 1;
        }

        void Contar(Ambito a, long n)
        {
            a.RowCount = n;
            a.Res.Items.Add(new ItemResultado { FilasAfectadas = a.S.NoCount ? (long?)null : n });
        }

        void Select(SelectQ q, Ambito a)
        {
            var tr = new Traductor(this, a);
            string sql = tr.Select(q, null);
            if (q.Items.Any(i => i.AsignaA != null))
            {
                if (!q.Items.All(i => i.AsignaA != null))
                    throw new TSqlError("A SELECT statement that assigns a value to a variable must not be combined with data-retrieval operations.", 141, 15);
                var fs = Consultar(sql, tr.Params, out _, out _, false);
                if (fs.Count > 0) for (int i = 0; i < q.Items.Count; i++) a.Asignar(q.Items[i].AsignaA, fs[fs.Count - 1][i]);
                a.RowCount = fs.Count;
                return;
            }
            var items = tr.Items(q);
            var filas = Consultar(sql, tr.Params, out string[] nombres, out string[][] bases, true);
            int n = nombres.Length;
            var pistas = new TipoSql[n];   // the SELECT items' types, aligned with the columns (stars expanded)
            for (int i = 0, j = 0; i < items.Count && items[i].Ancho >= 0 && j < n; i++) { if (items[i].Ancho == 0) pistas[j++] = items[i].Tipo; else j += items[i].Ancho; }
            for (int i = items.Count - 1, j = n - 1; i >= 0 && items[i].Ancho >= 0 && j >= 0; i--) { if (items[i].Ancho == 0) pistas[j--] = items[i].Tipo; else j -= items[i].Ancho; }
            var rs = new ResultSet();
            for (int j = 0; j < n; j++)
            {
                // A computed column's type comes from its values when it has no base column or
                // item hint. The same expression can therefore arrive as int, bigint or nvarchar
                // depending on the rows, where SQL Server types it from the expression.
                TipoSql t = (bases[j] != null ? Tabla(bases[j][0])?.Col(bases[j][1])?.Tipo : null) ?? pistas[j] ?? Inferir(filas, j);
                bool dec = t.Tipo == SqlTipo.Decimal || t.Tipo == SqlTipo.Money;
                rs.Columnas.Add(new Columna { Nombre = nombres[j].StartsWith("__c") ? "" : nombres[j], Tipo = t.Tipo, Precision = dec ? Math.Min(38, t.Precision) : 18, Escala = dec ? t.Escala : 0 });
            }
            foreach (var f in filas)
            {
                var fila = new object[n];
                for (int j = 0; j < n; j++) fila[j] = Conv.Tipado(f[j], rs.Columnas[j].Tipo, rs.Columnas[j].Escala);
                rs.Filas.Add(fila);
            }
            a.Res.Items.Add(new ItemResultado { Resultado = rs });
            a.RowCount = filas.Count;
        }

        /// <summary>Type of a computed column from its values: text, then binary, float, int/bigint; only NULLs gives nvarchar.</summary>
        static TipoSql Inferir(List<object[]> filas, int j)
        {
            bool texto = false, real = false, ent = false, bin = false, grande = false;
            foreach (var f in filas)
                switch (f[j])
                {
                    case string _: texto = true; break;
                    case double _: real = true; break;
                    case byte[] _: bin = true; break;
                    case long l: ent = true; grande |= l < int.MinValue || l > int.MaxValue; break;
                }
            return TipoSql.De(texto ? SqlTipo.NVarChar : bin ? SqlTipo.VarBinary : real ? SqlTipo.Float : ent ? (grande ? SqlTipo.BigInt : SqlTipo.Int) : SqlTipo.NVarChar);
        }

        void Insert(InsertSent s, Ambito a)
        {
            var ti = Tabla(s.Tabla.Last());
            var tr = new Traductor(this, a);
            string sql = tr.Insert(s, ti);
            Contar(a, Atomico(() =>
            {
                long k = Ejec(sql, tr.Params);
                if (ti?.Identidad != null && k > 0)
                {
                    object id = Consultar("SELECT last_insert_rowid()", null, out _, out _, false)[0][0];
                    a.ScopeIdentity = id; a.S.Identidad = id;
                }
                return k;
            }));
        }

        void Update(UpdateSent s, Ambito a)
        {
            var tr = new Traductor(this, a);
            if (s.From.Count == 0)
            {
                string sql = tr.Update(s, Tabla(s.Tabla.Last()));
                Contar(a, Atomico(() => Ejec(sql, tr.Params)));
                return;
            }
            // UPDATE ... FROM: compute (rowid, new values) with the joins, then update those rows one by one.
            string sel = tr.UpdateDesde(s, out string tabla);
            var ti = Tabla(tabla);
            string upd = "UPDATE " + Q(tabla) + " SET " + string.Join(", ", s.Sets.Select((x, i) => Q(x.Key) + " = " + Traductor.Asignar("@u" + i, ti?.Col(x.Key)?.Tipo))) + " WHERE rowid = @rid";
            Contar(a, Atomico(() =>
            {
                var hechos = new HashSet<long>();
                foreach (var f in Consultar(sel, tr.Params, out _, out _, false))
                {
                    if (!(f[0] is long rid) || !hechos.Add(rid)) continue;
                    var ps = P("@rid", rid);
                    for (int i = 0; i < s.Sets.Count; i++) ps["@u" + i] = f[i + 1];
                    Ejec(upd, ps);
                }
                return hechos.Count;
            }));
        }

        void Exec(ExecSent e, Ambito a)
        {
            var ps = new List<ParametroRpc>(); var args = new Dictionary<ParametroRpc, ArgExec>();
            foreach (var arg in e.Args)
            {
                if (arg.Valor == null) { if (arg.Nombre == null) throw NoSoportado("DEFAULT as a positional EXEC argument"); continue; }
                object v = Evaluar(arg.Valor, a);
                TipoSql t = Conv.TipoDe(v);
                if (arg.Valor is EVar ev) a.Valor(ev.Nombre, out t);
                var p = new ParametroRpc { Nombre = arg.Nombre ?? "", Tipo = t.Tipo, Precision = t.Precision, Escala = t.Escala, Valor = Conv.Tipado(v, t.Tipo, t.Escala), EsOutput = arg.Output };
                ps.Add(p); args[p] = arg;
            }
            var enlaces = new List<KeyValuePair<ParametroRpc, ParamDecl>>();
            int ret = Llamar(NombreSimple(e.Proc.Last()), ps, a, enlaces, out Ambito nuevo);
            foreach (var kv in enlaces)
                if (kv.Key.EsOutput && args[kv.Key].Valor is EVar ev) a.Asignar(ev.Nombre, nuevo.Vars[kv.Value.Nombre].Valor);
            if (e.VarRetorno != null) a.Asignar(e.VarRetorno, (long)ret);
        }

        void Raiserror(RaiserrorSent r, Ambito a)
        {
            var v = r.Args.Select(x => Evaluar(x, a)).ToList();
            var entero = TipoSql.De(SqlTipo.Int);
            if (r.EsThrow)
            {
                if (v.Count < 2) throw NoSoportado("THROW without arguments");
                // The number is not checked here, while SQL Server's THROW requires 50000 or
                // higher.
                throw new TSqlError(Conv.Texto(v[1]), (int)(long)Conv.Cast(v[0], entero), 16);
            }
            int sev = v.Count > 1 && Conv.Cast(v[1], entero) is long sv ? (int)sv : 16;
            int num = 50000; string msg;
            // A numeric message id is not looked up in sys.messages; the text is a fixed "Error n
            // raised.".
            if (v[0] is long id) { num = (int)id; msg = "Error " + id + " raised."; }
            else
            {
                int k = 3;
                msg = Regex.Replace(Conv.Texto(v[0]), @"%%|%[-+ 0#]*\d*(?:\.\d+)?(?:h|l)?[sdiuxXo]", mm => mm.Value == "%%" ? "%" : k < v.Count ? Conv.Texto(v[k++]) : "(null)");
            }
            // Severity 10 or less is dropped without sending any message, where SQL Server returns
            // it as an informational message. A higher severity ends the batch here, while SQL
            // Server's RAISERROR lets the batch go on.
            if (sev > 10) throw new TSqlError(msg, num, sev);
        }

        void CrearTabla(CreateTableSent ct, Ambito a)
        {
            string n = ct.Tabla.Nombre;
            if (tablas.ContainsKey(n) || ExisteTablaSqlite(n)) throw new TSqlError("There is already an object named '" + n + "' in the database.", 2714);
            Ejec(new Traductor(this, a).CrearTabla(ct));
            var id = ct.Tabla.Identidad;
            if (id != null && id.Semilla != 1) Ejec("INSERT INTO sqlite_sequence (name, seq) VALUES (@n, @s)", P("@n", n, "@s", id.Semilla - 1));
            tablas[n] = ct.Tabla;
            if (ct.Temporal) a.Temporales.Add(n); else Guardar("U", n, ct.Texto);
        }

        void Drop(DropSent d)
        {
            foreach (var partes in d.Nombres)
            {
                string n = partes.Last();
                switch (d.Clase)
                {
                    case "TABLE":
                        if (tablas.ContainsKey(n) || ExisteTablaSqlite(n)) { Ejec("DROP TABLE " + Q(n)); tablas.Remove(n); Borrar("U", n); }
                        else if (!d.SiExiste) throw new TSqlError("Cannot drop the table '" + n + "', because it does not exist or you do not have permission.", 3701, 11);
                        break;
                    case "PROC":
                        if (procs.Remove(n)) Borrar("P", n);
                        else if (!d.SiExiste) throw new TSqlError("Cannot drop the procedure '" + n + "', because it does not exist or you do not have permission.", 3701, 11);
                        break;
                    case "INDEX":
                        // Always runs as IF EXISTS, so dropping an index that does not exist gives
                        // no error, unlike SQL Server's 3701.
                        Ejec("DROP INDEX IF EXISTS " + Q(partes.Count >= 2 ? partes[partes.Count - 2] + "." + n : n));
                        break;
                    default: throw NoSoportado("DROP " + d.Clase);
                }
            }
        }
    }
}
