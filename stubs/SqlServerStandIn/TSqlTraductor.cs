// Stand-in for SQL Server (not the real product): turns the parsed T-SQL tree into SQLite SQL.
// Names are quoted; `+` becomes tsql_plus (string concatenation or addition, decided at run time);
// text comparisons get the TSQLCI collation; T-SQL built-ins map to the functions of TSqlFunciones.cs;
// variables become SQLite parameters (@p0, @p1 ...). It also works out the T-SQL type of expressions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>One output column of a SELECT list: a single column (Ancho 0) or a star (its width, -1 = unknown).</summary>
    internal class InfoItem { public string Nombre; public TipoSql Tipo; public int Ancho; }

    internal class Traductor
    {
        const string Col = " COLLATE TSQLCI";
        readonly TSqlEngine m; readonly Ambito amb;
        /// <summary>SQLite parameter name -> value (storage form) of every variable the SQL uses.</summary>
        public readonly Dictionary<string, object> Params = new Dictionary<string, object>();
        readonly Dictionary<string, string> nombres = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, TipoSql> tiposVar = new Dictionary<string, TipoSql>(StringComparer.OrdinalIgnoreCase);

        public Traductor(TSqlEngine motor, Ambito ambito) { m = motor; amb = ambito; }

        /// <summary>Quotes a name with backticks: SQLite would read an unknown "name" as a string literal.</summary>
        public static string Q(string id) => "`" + id.Replace("`", "``") + "`";
        public static string Cadena(string s) => "'" + s.Replace("'", "''") + "'";
        static bool Igual(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        static readonly TipoSql Texto = TipoSql.De(SqlTipo.NVarChar), Entero = TipoSql.De(SqlTipo.Int), Fecha = TipoSql.De(SqlTipo.DateTime);

        string Param(string variable)
        {
            if (!nombres.TryGetValue(variable, out string pn))
            {
                object v = amb.Valor(variable, out TipoSql tipo);
                pn = "@p" + nombres.Count; nombres[variable] = pn; Params[pn] = v; tiposVar[variable] = tipo;
            }
            return pn;
        }

        // ================= SELECT =================
        public string Select(SelectQ q, Alcance padre)
        {
            var sb = new StringBuilder(Core(q, padre));
            foreach (var u in q.Uniones) sb.Append(' ').Append(u.Key).Append(' ').Append(Core(u.Value, padre));
            Orden(sb, q);
            if (q.Top != null) sb.Append(" LIMIT ").Append(E(q.Top, q.Alcance));
            return sb.ToString();
        }

        void Orden(StringBuilder sb, SelectQ q)
        {
            if (q.OrderBy.Count == 0) return;
            sb.Append(" ORDER BY ").Append(string.Join(", ", q.OrderBy.Select(o =>
                (o.Key is ELit l && l.Tipo != null && l.Tipo.EsEntero ? l.Sql : E(o.Key, q.Alcance) + Col) + (o.Value ? " DESC" : ""))));
        }

        string Core(SelectQ q, Alcance padre)
        {
            var al = new Alcance { Padre = padre }; q.Alcance = al;
            string from = q.From.Count > 0 ? " FROM " + Fuentes(q.From, al, padre) : "";
            var items = new List<string>();
            for (int i = 0; i < q.Items.Count; i++)
            {
                var it = q.Items[i];
                if (it.E is EEstrella st) items.Add(st.Calif == null ? "*" : Q(st.Calif) + ".*");
                else items.Add(E(it.E, al) + " AS " + Q(NombreItem(it, i)));
            }
            var sb = new StringBuilder("SELECT ");
            if (q.Distinct) sb.Append("DISTINCT ");
            sb.Append(string.Join(", ", items)).Append(from);
            Resto(sb, q, al);
            return sb.ToString();
        }

        void Resto(StringBuilder sb, SelectQ q, Alcance al)
        {
            if (q.Where != null) sb.Append(" WHERE ").Append(E(q.Where, al));
            if (q.GroupBy.Count > 0) sb.Append(" GROUP BY ").Append(string.Join(", ", q.GroupBy.Select(g => E(g, al) + Col)));
            if (q.Having != null) sb.Append(" HAVING ").Append(E(q.Having, al));
        }

        public static string NombreItem(ItemSelect it, int i) => it.Alias ?? (it.E is ECol c ? c.Nombre : it.AsignaA != null ? "__a" + i : "__c" + i);

        string Fuentes(List<Fuente> fs, Alcance al, Alcance padre)
        {
            var sb = new StringBuilder();
            foreach (var f in fs)
            {
                if (f.Union != null) sb.Append(f.Union == "," ? ", " : " " + f.Union + " ");
                if (f.Sub != null)
                {
                    sb.Append('(').Append(Select(f.Sub, padre)).Append(") AS ").Append(Q(f.Alias));
                    al.Fuentes.Add(new KeyValuePair<string, object>(f.Alias, f.Sub));
                }
                else
                {
                    // Only the last part of a multi-part table name is used here (also in Insert,
                    // Update and Delete), so database and schema qualifiers are dropped, unlike
                    // SQL Server, which resolves the table in the named schema or database.
                    string n = f.Tabla.Last();
                    sb.Append(Q(n));
                    if (f.Alias != null) sb.Append(" AS ").Append(Q(f.Alias));
                    al.Fuentes.Add(new KeyValuePair<string, object>(f.Alias ?? n, (object)m.Tabla(n) ?? n));
                }
                if (f.On != null) sb.Append(" ON ").Append(E(f.On, al));
            }
            return sb.ToString();
        }

        /// <summary>(SELECT ',' + x FROM ... FOR XML PATH('')) -> the rows' text concatenated, in order.</summary>
        string XmlPath(SelectQ q, Alcance al)
        {
            var al2 = new Alcance { Padre = al }; q.Alcance = al2;
            string from = q.From.Count > 0 ? " FROM " + Fuentes(q.From, al2, al) : "";
            string fila = string.Join(" || ", q.Items.Select(it =>
            {
                string x = "ifnull(tsql_xml(" + E(it.E, al2) + "), '')";
                return it.Alias != null ? Cadena("<" + it.Alias + ">") + " || " + x + " || " + Cadena("</" + it.Alias + ">") : x;
            }));
            if (q.XmlRaiz != "") fila = Cadena("<" + q.XmlRaiz + ">") + " || " + fila + " || " + Cadena("</" + q.XmlRaiz + ">");
            var sb = new StringBuilder("SELECT " + (q.Distinct ? "DISTINCT " : "") + fila + " AS __x" + from);
            Resto(sb, q, al2);
            Orden(sb, q);
            return "(SELECT tsql_concat(__x) FROM (" + sb + "))";
        }

        /// <summary>The output columns of a top-level SELECT, for typing the result set.</summary>
        public List<InfoItem> Items(SelectQ q)
        {
            var l = new List<InfoItem>();
            for (int i = 0; i < q.Items.Count; i++)
            {
                var it = q.Items[i];
                if (it.E is EEstrella st)
                {
                    int ancho = 0;
                    foreach (var f in q.Alcance.Fuentes.Where(f => st.Calif == null || Igual(f.Key, st.Calif)))
                    {
                        int a = f.Value is TablaInfo ti ? ti.Columnas.Count : f.Value is SelectQ sq && !sq.Items.Any(x => x.E is EEstrella) ? sq.Items.Count : -1;
                        ancho = a < 0 || ancho < 0 ? -1 : ancho + a;
                    }
                    l.Add(new InfoItem { Ancho = ancho == 0 ? -1 : ancho });
                }
                else l.Add(new InfoItem { Nombre = NombreItem(it, i), Tipo = Tipo(it.E, q.Alcance) });
            }
            return l;
        }

        // ================= expressions =================
        public string E(Expr e, Alcance al)
        {
            switch (e)
            {
                case ELit l: return l.Sql;
                case EVar v: return Param(v.Nombre);
                case ECol c: return c.Partes.Count >= 2 ? Q(c.Partes[c.Partes.Count - 2]) + "." + Q(c.Nombre) : Q(c.Nombre);
                case EEstrella _: return "*";
                case EFunc f: return Funcion(f, al);
                case EBin b: return Binario(b, al);
                case EUn u: return "(" + (u.Op == "NOT" ? "NOT " : u.Op) + E(u.E, al) + ")";
                case EEsNulo n: return "(" + E(n.E, al) + (n.No ? " IS NOT NULL)" : " IS NULL)");
                case EEn i:
                    return "((" + E(i.E, al) + ")" + Col + (i.No ? " NOT IN (" : " IN (")
                        + (i.Sub != null ? Select(i.Sub, al) : string.Join(", ", i.Lista.Select(x => E(x, al)))) + "))";
                case EEntre b: return "((" + E(b.E, al) + ")" + Col + (b.No ? " NOT BETWEEN " : " BETWEEN ") + E(b.Desde, al) + " AND " + E(b.Hasta, al) + ")";
                case EComo c: return "(" + (c.No ? "NOT " : "") + "tsql_like(" + E(c.E, al) + ", " + E(c.Patron, al) + (c.Escape != null ? ", " + E(c.Escape, al) : "") + "))";
                case EExiste x: return "(EXISTS (" + Select(x.Q, al) + "))";
                case ESub s: return s.Q.ForXml ? XmlPath(s.Q, al) : "(" + Select(s.Q, al) + ")";
                case ECaso k:
                    {
                        var sb = new StringBuilder("CASE");
                        if (k.Operando != null) sb.Append(" (").Append(E(k.Operando, al)).Append(')').Append(Col);
                        foreach (var w in k.Cuandos) sb.Append(" WHEN ").Append(E(w[0], al)).Append(" THEN ").Append(E(w[1], al));
                        if (k.Sino != null) sb.Append(" ELSE ").Append(E(k.Sino, al));
                        return sb.Append(" END").ToString();
                    }
                case ECast c: return Cast(E(c.E, al), c.Tipo, c.Estilo != null ? E(c.Estilo, al) : "NULL");
            }
            throw new TSqlError("Unsupported expression.", 40000);
        }

        public static string Cast(string sql, TipoSql t, string estilo = "NULL") =>
            "tsql_cast(" + sql + ", " + Cadena(t.Nombre) + ", " + t.Precision + ", " + t.Escala + ", " + t.Longitud + ", " + estilo + ")";

        /// <summary>A value stored in a column of type t: converted as SQL Server would (dates normalized, decimals rounded ...).</summary>
        public static string Asignar(string sql, TipoSql t) =>
            t == null || t.EsTexto || t.Tipo == SqlTipo.VarBinary || t.Tipo == SqlTipo.Float || t.Tipo == SqlTipo.Real ? sql : Cast(sql, t);

        string Binario(EBin b, Alcance al)
        {
            switch (b.Op)
            {
                case "AND": case "OR": return "(" + E(b.I, al) + " " + b.Op + " " + E(b.D, al) + ")";
                case "=": case "<>": case "<": case ">": case "<=": case ">=":
                    {
                        string i = E(b.I, al), d = E(b.D, al);
                        TipoSql ti = Tipo(b.I, al), td = Tipo(b.D, al);
                        if (ti != null && ti.EsFecha && td?.EsTexto == true) d = Cast(d, ti);
                        else if (td != null && td.EsFecha && ti?.EsTexto == true) i = Cast(i, td);
                        return "(" + i + " " + b.Op + " (" + d + ")" + Col + ")";
                    }
                case "+":
                    {
                        TipoSql ti = Tipo(b.I, al), td = Tipo(b.D, al);
                        string i = E(b.I, al), d = E(b.D, al);
                        if (ti != null && td != null && ti.EsFecha && td.Precedencia >= 0 && !td.EsFecha) return "tsql_dateadd('day', " + d + ", " + i + ")";
                        if (ti != null && td != null && ti.Precedencia >= 0 && td.Precedencia >= 0 && !ti.EsFecha && !td.EsFecha) return "(" + i + " + " + d + ")";
                        return "tsql_plus(" + i + ", " + d + ")";
                    }
                // The ^ operator, which SQL Server evaluates as the bitwise exclusive OR of
                // integers, is rejected by this stub with an error.
                case "^": throw new TSqlError("The SQL Server stand-in does not support the ^ operator.", 40000);
                default: return "(" + E(b.I, al) + " " + b.Op + " " + E(b.D, al) + ")";
            }
        }

        string Funcion(EFunc f, Alcance al)
        {
            string Todos() => string.Join(", ", f.Args.Select(x => E(x, al)));
            string n = f.Nombre.ToLowerInvariant();
            switch (f.Nombre)
            {
                case "ISNULL": return "ifnull(" + Todos() + ")";
                case "COALESCE": case "NULLIF": case "ABS": case "LTRIM": case "RTRIM": case "TRIM": return n + "(" + Todos() + ")";
                // Only the first two ROUND arguments reach the SQL; a third argument, which in SQL
                // Server makes ROUND truncate instead of round when it is not zero, is ignored
                // here.
                case "ROUND": return "round(" + E(f.Args[0], al) + ", " + E(f.Args[1], al) + ")";
                case "LEN": case "LEFT": case "RIGHT": case "SUBSTRING": case "STUFF": case "CHARINDEX": case "REPLACE": case "UPPER": case "LOWER":
                case "DATEADD": case "DATEDIFF": case "DATEPART": case "NEWID": case "FLOOR": case "CEILING":
                    return "tsql_" + n + "(" + Todos() + ")";
                case "DATENAME": return "CAST(tsql_datepart(" + Todos() + ") AS TEXT)";
                case "GETDATE": case "SYSDATETIME": return "tsql_getdate()";
                case "GETUTCDATE": case "SYSUTCDATETIME": return "tsql_getdate(1)";
                case "YEAR": case "MONTH": case "DAY": return "tsql_datepart('" + n + "', " + Todos() + ")";
                case "SCOPE_IDENTITY": return Param("SCOPE_IDENTITY()");
                case "OBJECT_ID":
                    {
                        string Lit(Expr x) => x is ELit l && l.Sql.StartsWith("'") ? l.Sql.Substring(1, l.Sql.Length - 2).Replace("''", "'") : null;
                        string nombre = Lit(f.Args[0]);
                        // This stub accepts only a quoted literal as the OBJECT_ID name, whereas
                        // SQL Server also takes variables and other string expressions.
                        if (nombre == null) throw new TSqlError("The SQL Server stand-in supports OBJECT_ID only with a literal name.", 40000);
                        return m.IdObjeto(nombre, f.Args.Count > 1 ? Lit(f.Args[1]) : null)?.ToString() ?? "NULL";
                    }
                case "COUNT": case "COUNT_BIG": return "count(" + (f.Distinct ? "DISTINCT " : "") + Todos() + ")";
                case "SUM": case "AVG": case "MIN": case "MAX": return n + "(" + (f.Distinct ? "DISTINCT " : "") + Todos() + ")";
                case "CONCAT": return "(" + string.Join(" || ", f.Args.Select(x => "ifnull(" + E(x, al) + ", '')")) + ")";
                case "IIF": return "(CASE WHEN " + E(f.Args[0], al) + " THEN " + E(f.Args[1], al) + " ELSE " + E(f.Args[2], al) + " END)";
                // DB_NAME here always yields the fixed text 'StandIn' and ignores any database id
                // argument, unlike SQL Server, which returns the name of the current or the given
                // database.
                case "DB_NAME": return "'StandIn'";
            }
            throw new TSqlError("'" + f.Nombre + "' is not a recognized built-in function name.", 195);
        }

        // ================= typing =================
        /// <summary>The T-SQL type of an expression when it can be told from the text; null = decide from the values.</summary>
        public TipoSql Tipo(Expr e, Alcance al)
        {
            switch (e)
            {
                case ELit l: return l.Tipo;
                case EVar v: Param(v.Nombre); return tiposVar[v.Nombre];
                case ECol c: return Resolver(c, al);
                case ECast c: return c.Tipo;
                case EUn u: return u.Op == "NOT" ? null : Tipo(u.E, al);
                case ESub s: return s.Q.ForXml ? Texto : s.Q.Alcance != null && !(s.Q.Items[0].E is EEstrella) ? Tipo(s.Q.Items[0].E, s.Q.Alcance) : null;
                case ECaso k: return Mayor(k.Cuandos.Select(w => Tipo(w[1], al)).Concat(new[] { k.Sino == null ? null : Tipo(k.Sino, al) }), false);
                case EBin b when "+-*/%".Contains(b.Op):
                    {
                        TipoSql ti = Tipo(b.I, al), td = Tipo(b.D, al);
                        if (ti == null || td == null) return null;
                        if (ti.EsFecha && td.Precedencia >= 0) return ti;
                        return Mayor(new[] { ti, td }, true);
                    }
                case EFunc f:
                    switch (f.Nombre)
                    {
                        case "LEN": case "CHARINDEX": case "COUNT": case "DATEDIFF": case "DATEPART": case "YEAR": case "MONTH": case "DAY": case "OBJECT_ID": return Entero;
                        case "COUNT_BIG": return TipoSql.De(SqlTipo.BigInt);
                        // SYSDATETIME and SYSUTCDATETIME are typed as datetime in this stub,
                        // whereas SQL Server types them as datetime2(7).
                        case "GETDATE": case "SYSDATETIME": case "GETUTCDATE": case "SYSUTCDATETIME": case "DATEADD": return Fecha;
                        case "LEFT": case "RIGHT": case "SUBSTRING": case "STUFF": case "REPLACE": case "UPPER": case "LOWER":
                        case "LTRIM": case "RTRIM": case "TRIM": case "CONCAT": case "DATENAME": case "DB_NAME": return Texto;
                        case "NEWID": return TipoSql.De(SqlTipo.UniqueIdentifier);
                        case "SCOPE_IDENTITY": return TipoSql.De(SqlTipo.Decimal, 38, 0);
                        case "ISNULL": case "NULLIF": case "ABS": case "ROUND": case "FLOOR": case "CEILING": case "SUM": case "AVG": case "MIN": case "MAX":
                            return f.Args.Count > 0 ? Tipo(f.Args[0], al) ?? (f.Nombre == "ISNULL" ? Tipo(f.Args[1], al) : null) : null;
                        case "COALESCE": return Mayor(f.Args.Select(a => Tipo(a, al)), false);
                        case "IIF": return Mayor(new[] { Tipo(f.Args[1], al), Tipo(f.Args[2], al) }, false);
                    }
                    return null;
            }
            return null;
        }

        static TipoSql Mayor(IEnumerable<TipoSql> ts, bool todos)
        {
            TipoSql r = null;
            foreach (var t in ts)
            {
                if (t == null) { if (todos) return null; continue; }
                if (r == null || t.Precedencia > r.Precedencia) r = t;
            }
            return r;
        }

        TipoSql Resolver(ECol c, Alcance al)
        {
            for (var a = al; a != null; a = a.Padre)
                foreach (var f in a.Fuentes)
                {
                    if (c.Partes.Count >= 2 && !Igual(f.Key, c.Partes[c.Partes.Count - 2])) continue;
                    TipoSql t = null;
                    if (f.Value is TablaInfo ti) t = ti.Col(c.Nombre)?.Tipo;
                    else if (f.Value is SelectQ q && q.Alcance != null)
                        for (int i = 0; i < q.Items.Count && t == null; i++)
                            if (Igual(NombreItem(q.Items[i], i), c.Nombre)) t = Tipo(q.Items[i].E, q.Alcance);
                    if (t != null) return t;
                }
            return null;
        }

        // ================= DML and DDL =================
        public string Insert(InsertSent s, TablaInfo ti)
        {
            var sb = new StringBuilder("INSERT INTO " + Q(s.Tabla.Last()));
            if (s.Filas == null && s.Sel == null) return sb + " DEFAULT VALUES";
            var cols = s.Cols ?? ti?.Columnas.Where(c => !c.Identidad).Select(c => c.Nombre).ToList();
            if (cols != null) sb.Append(" (").Append(string.Join(", ", cols.Select(Q))).Append(')');
            if (s.Sel != null) return sb.Append(' ').Append(Select(s.Sel, null)).ToString();
            var al = new Alcance();
            sb.Append(" VALUES ").Append(string.Join(", ", s.Filas.Select(f =>
            {
                if (cols != null && f.Count != cols.Count)
                    throw s.Cols == null ? new TSqlError("Column name or number of supplied values does not match table definition.", 213)
                        : new TSqlError("There are " + (f.Count < cols.Count ? "more" : "fewer") + " columns in the INSERT statement than values specified in the VALUES clause. The number of values in the VALUES clause must match the number of columns specified in the INSERT statement.", f.Count < cols.Count ? 109 : 110);
                return "(" + string.Join(", ", f.Select((x, i) => Asignar(E(x, al), cols == null ? null : ti?.Col(cols[i])?.Tipo))) + ")";
            })));
            return sb.ToString();
        }

        public string Update(UpdateSent s, TablaInfo ti)
        {
            string tabla = s.Tabla.Last();
            var al = new Alcance();
            al.Fuentes.Add(new KeyValuePair<string, object>(tabla, (object)ti ?? tabla));
            return "UPDATE " + Q(tabla) + " SET " + string.Join(", ", s.Sets.Select(x => Q(x.Key) + " = " + Asignar(E(x.Value, al), ti?.Col(x.Key)?.Tipo)))
                + (s.Where != null ? " WHERE " + E(s.Where, al) : "");
        }

        /// <summary>The FROM source an UPDATE/DELETE ... FROM targets (by alias, else by table name); added when absent.</summary>
        static Fuente Objetivo(List<string> nombre, List<Fuente> from, out List<Fuente> fuentes)
        {
            string n = nombre.Last();
            var f = from.FirstOrDefault(x => Igual(x.Alias, n)) ?? from.FirstOrDefault(x => x.Tabla != null && x.Alias == null && Igual(x.Tabla.Last(), n))
                ?? from.FirstOrDefault(x => x.Tabla != null && Igual(x.Tabla.Last(), n));
            fuentes = from;
            if (f == null)
            {
                f = new Fuente { Tabla = nombre };
                var f0 = from[0];
                fuentes = new List<Fuente> { f, new Fuente { Union = ",", Tabla = f0.Tabla, Sub = f0.Sub, Alias = f0.Alias, On = f0.On } };
                fuentes.AddRange(from.Skip(1));
            }
            if (f.Sub != null) throw new TSqlError("The target of an UPDATE/DELETE cannot be a derived table.", 4421);
            return f;
        }

        /// <summary>UPDATE t SET ... FROM ...: the SELECT of (target rowid, new values) that the engine then applies row by row.</summary>
        public string UpdateDesde(UpdateSent s, out string tabla)
        {
            var f = Objetivo(s.Tabla, s.From, out var fuentes);
            tabla = f.Tabla.Last();
            var al = new Alcance();
            string from = Fuentes(fuentes, al, null);
            var sb = new StringBuilder("SELECT " + Q(f.Alias ?? tabla) + ".rowid");
            foreach (var x in s.Sets) sb.Append(", ").Append(E(x.Value, al));
            sb.Append(" FROM ").Append(from);
            if (s.Where != null) sb.Append(" WHERE ").Append(E(s.Where, al));
            return sb.ToString();
        }

        public string Delete(DeleteSent s)
        {
            var al = new Alcance();
            if (s.From.Count == 0)
            {
                string t = s.Tabla.Last();
                al.Fuentes.Add(new KeyValuePair<string, object>(t, (object)m.Tabla(t) ?? t));
                return "DELETE FROM " + Q(t) + (s.Where != null ? " WHERE " + E(s.Where, al) : "");
            }
            var f = Objetivo(s.Tabla, s.From, out var fuentes);
            string from = Fuentes(fuentes, al, null);
            return "DELETE FROM " + Q(f.Tabla.Last()) + " WHERE rowid IN (SELECT " + Q(f.Alias ?? f.Tabla.Last()) + ".rowid FROM " + from
                + (s.Where != null ? " WHERE " + E(s.Where, al) : "") + ")";
        }

        public string CrearTabla(CreateTableSent s)
        {
            var ti = s.Tabla; var pk = ti.Columnas.Where(c => c.Pk).ToList();
            var partes = new List<string>();
            var al = new Alcance();
            foreach (var c in ti.Columnas)
            {
                if (c.Identidad) { partes.Add(Q(c.Nombre) + " INTEGER PRIMARY KEY AUTOINCREMENT"); continue; }
                var d = new StringBuilder(Q(c.Nombre) + " " + c.Tipo.DeclSqlite);
                if (c.NoNulo || c.Pk) d.Append(" NOT NULL");
                if (c.Defecto != null) d.Append(" DEFAULT (").Append(Asignar(E(c.Defecto, al), c.Tipo)).Append(')');
                if (c.Tipo.EsTexto) d.Append(Col);
                partes.Add(d.Append(c.Extra).ToString());
            }
            if (pk.Count > 0 && !(pk.Count == 1 && pk[0].Identidad))
                partes.Add((ti.Identidad != null ? "UNIQUE (" : "PRIMARY KEY (") + string.Join(", ", pk.Select(c => Q(c.Nombre))) + ")");
            partes.AddRange(s.Restricciones);
            return "CREATE " + (s.Temporal ? "TEMP " : "") + "TABLE " + Q(ti.Nombre) + " (" + string.Join(", ", partes) + ")";
        }
    }
}
