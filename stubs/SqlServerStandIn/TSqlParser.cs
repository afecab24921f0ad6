// Stand-in for SQL Server (not the real product): a recursive-descent parser for the T-SQL subset the
// project sends (and its schema script uses). It builds the tree of TSqlArbol.cs; TSqlTraductor.cs
// turns it into SQLite SQL.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SqlServerStandIn
{
    internal class Parser
    {
        static readonly HashSet<string> Inicios = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "SELECT","INSERT","UPDATE","DELETE","DECLARE","SET","IF","ELSE","BEGIN","END","RETURN","EXEC","EXECUTE","PRINT",
          "RAISERROR","THROW","CREATE","DROP","ALTER","TRUNCATE","COMMIT","ROLLBACK","USE","WHILE","GO","WITH","MERGE","SAVE" };
        static readonly HashSet<string> Reservadas = new HashSet<string>(Inicios, StringComparer.OrdinalIgnoreCase)
        { "FROM","WHERE","GROUP","ORDER","HAVING","UNION","EXCEPT","INTERSECT","INTO","FOR","ON","JOIN","INNER","LEFT","RIGHT",
          "FULL","CROSS","OUTER","APPLY","AND","OR","NOT","AS","WHEN","THEN","CASE","IS","IN","LIKE","BETWEEN","NULL","VALUES",
          "OPTION","COLLATE","OUTPUT","OUT","DEFAULT","ASC","DESC","BY","ALL","DISTINCT","TOP","EXISTS","ESCAPE" };

        readonly List<Token> t; int p; public readonly string Fuente;
        public Parser(string sql) { Fuente = sql; t = Lexico.Tokenizar(sql); }

        Token Act => t[p];
        Token Sig(int k = 1) => t[Math.Min(p + k, t.Count - 1)];
        bool Es(string kw) => Act.Es(kw);
        bool EsOp(string op) => Act.EsOp(op);
        bool Acepta(string kw) { if (Es(kw)) { p++; return true; } return false; }
        bool AceptaOp(string op) { if (EsOp(op)) { p++; return true; } return false; }
        void Espera(string kw) { if (!Acepta(kw)) throw ErrorSintaxis(); }
        void EsperaOp(string op) { if (!AceptaOp(op)) throw ErrorSintaxis(); }
        TSqlError ErrorSintaxis() => new TSqlError(Act.Tipo == TipoToken.Fin ? "Incorrect syntax near the end of the batch." : "Incorrect syntax near '" + Act + "'.", 102, 15);
        static TSqlError NoSoportado(string que) => new TSqlError("The SQL Server stand-in does not support " + que + ".", 40000, 16);
        public static bool EsReservada(string s) => Reservadas.Contains(s);
        bool EsAlias => Act.Tipo == TipoToken.IdentCitado || (Act.Tipo == TipoToken.Ident && !Reservadas.Contains(Act.Texto));
        bool FinSentencia => Act.Tipo == TipoToken.Fin || EsOp(";") || (Act.Tipo == TipoToken.Ident && Inicios.Contains(Act.Texto));
        string Nombre1() { if (!Act.EsNombre) throw ErrorSintaxis(); return t[p++].Texto; }

        // ================= statements =================
        public List<Sent> Lote()
        {
            var l = new List<Sent>();
            while (Act.Tipo != TipoToken.Fin) { if (AceptaOp(";")) continue; l.Add(Sentencia()); }
            return l;
        }

        Sent Sentencia()
        {
            while (AceptaOp(";")) { }
            int ini = p;
            Sent s = SentenciaCore();
            s.Ini = t[ini].Ini; s.Fin = t[Math.Max(p - 1, ini)].Fin;
            if (s is CreateTableSent || s is CreateProcSent) s.Texto = Fuente.Substring(s.Ini, s.Fin - s.Ini);
            return s;
        }

        Sent SentenciaCore()
        {
            if (Act.Tipo != TipoToken.Ident) throw ErrorSintaxis();
            switch (Act.Mayus)
            {
                case "SELECT": return new SelectSent { Q = Select() };
                case "INSERT": return Insert();
                case "UPDATE": return Update();
                case "DELETE": return Delete();
                case "DECLARE": return Declare();
                case "SET": return Set();
                case "IF":
                    {
                        p++; var s = new SiSent { Cond = Expr() };
                        s.Entonces = Sentencia();
                        int q = p; while (AceptaOp(";")) { }
                        if (Acepta("ELSE")) s.Sino = Sentencia(); else p = q;
                        return s;
                    }
                case "BEGIN":
                    {
                        p++;
                        if (Acepta("TRAN") || Acepta("TRANSACTION")) { if (EsAlias || Act.Tipo == TipoToken.Variable) p++; return new TranSent { Op = "BEGIN" }; }
                        if (Es("TRY")) throw NoSoportado("BEGIN TRY");
                        var b = new BloqueSent();
                        while (!Es("END")) { if (Act.Tipo == TipoToken.Fin) throw ErrorSintaxis(); if (AceptaOp(";")) continue; b.Sents.Add(Sentencia()); }
                        p++;
                        return b;
                    }
                case "RETURN": p++; return new ReturnSent { E = PuedeEmpezarExpr() ? Expr() : null };
                case "RAISERROR":
                    {
                        p++; var r = new RaiserrorSent(); EsperaOp("(");
                        do r.Args.Add(Expr()); while (AceptaOp(","));
                        EsperaOp(")");
                        // Each RAISERROR option after WITH, such as NOWAIT, LOG or SETERROR, is
                        // stepped over and recorded nowhere, whereas SQL Server acts on them.
                        if (Acepta("WITH")) do p++; while (AceptaOp(","));
                        return r;
                    }
                case "THROW":
                    {
                        p++; var r = new RaiserrorSent { EsThrow = true };
                        if (PuedeEmpezarExpr()) do r.Args.Add(Expr()); while (AceptaOp(","));
                        return r;
                    }
                // The PRINT expression is parsed and then discarded, so no message reaches the
                // client, unlike SQL Server, which returns it as an informational message.
                case "PRINT": p++; Expr(); return new NadaSent();
                case "EXEC": case "EXECUTE": return Exec();
                case "CREATE": p++; if (Acepta("OR")) Espera("ALTER"); return Create();
                case "ALTER":
                    p++;
                    if (Es("PROC") || Es("PROCEDURE")) return CreateProc();
                    if (!Es("TABLE")) throw NoSoportado("ALTER " + Act);
                    // ALTER TABLE t [WITH [NO]CHECK] ADD CONSTRAINT ... / [NO]CHECK CONSTRAINT ...: accepted and ignored
                    // (SQLite cannot add constraints to an existing table).
                    p++; Nombre();
                    if (Acepta("WITH")) { if (!Acepta("CHECK")) Espera("NOCHECK"); }
                    if (!((Es("ADD") && (Sig().Es("CONSTRAINT") || Sig().Es("FOREIGN") || Sig().Es("PRIMARY") || Sig().Es("UNIQUE") || Sig().Es("CHECK")))
                          || ((Es("CHECK") || Es("NOCHECK")) && Sig().Es("CONSTRAINT"))))
                        throw NoSoportado("this form of ALTER TABLE");
                    while (!(Act.Tipo == TipoToken.Fin || EsOp(";") || (Act.Tipo == TipoToken.Ident && Inicios.Contains(Act.Texto) && !Es("WITH"))))
                        if (EsOp("(")) Saltar(); else p++;
                    return new NadaSent();
                case "DROP": return Drop();
                case "TRUNCATE": p++; Espera("TABLE"); return new TruncateSent { Tabla = Nombre() };
                case "COMMIT": case "ROLLBACK":
                    {
                        string op = Act.Mayus; p++;
                        if (Acepta("TRAN") || Acepta("TRANSACTION") || Acepta("WORK")) { if (EsAlias || Act.Tipo == TipoToken.Variable) p++; }
                        return new TranSent { Op = op };
                    }
                // USE is parsed and its database name dropped, whereas SQL Server switches the
                // connection's database context.
                case "USE": p++; Nombre(); return new NadaSent();
                default: throw Es("WITH") || Es("WHILE") || Es("MERGE") || Es("SAVE") ? NoSoportado(Act.Mayus) : ErrorSintaxis();
            }
        }

        bool PuedeEmpezarExpr()
        {
            if (Act.Tipo == TipoToken.Fin || EsOp(";")) return false;
            if (Act.Tipo == TipoToken.Ident) return !Reservadas.Contains(Act.Texto) || Es("NULL") || Es("CASE") || Es("EXISTS") || Es("NOT");
            return Act.Tipo != TipoToken.Op || EsOp("(") || EsOp("-") || EsOp("+") || EsOp("~");
        }

        void Saltar()   // a balanced ( ... )
        {
            int prof = 0;
            do { if (EsOp("(")) prof++; else if (EsOp(")")) prof--; else if (Act.Tipo == TipoToken.Fin) throw ErrorSintaxis(); p++; } while (prof > 0);
        }

        /// <summary>
        /// Table hints such as WITH (NOLOCK) or (UPDLOCK) are skipped and kept nowhere, while SQL
        /// Server applies them to locking.
        /// </summary>
        void SaltarHints() { if (Es("WITH") && Sig().EsOp("(")) { p++; Saltar(); } else if (EsOp("(") && (Sig().Es("NOLOCK") || Sig().Es("ROWLOCK") || Sig().Es("UPDLOCK"))) Saltar(); }

        Sent Insert()
        {
            p++; Acepta("INTO");
            var s = new InsertSent { Tabla = Nombre() };
            SaltarHints();
            if (EsOp("(") && !Sig().Es("SELECT"))
            {
                p++; s.Cols = new List<string>();
                do s.Cols.Add(Nombre().Last()); while (AceptaOp(","));
                EsperaOp(")");
            }
            if (Acepta("VALUES"))
            {
                s.Filas = new List<List<Expr>>();
                do
                {
                    EsperaOp("("); var f = new List<Expr>();
                    do f.Add(Expr()); while (AceptaOp(","));
                    EsperaOp(")"); s.Filas.Add(f);
                } while (AceptaOp(","));
            }
            else if (Es("SELECT")) s.Sel = Select();
            else if (EsOp("(") && Sig().Es("SELECT")) { p++; s.Sel = Select(); EsperaOp(")"); }
            else if (Acepta("DEFAULT")) Espera("VALUES");
            else if (Es("EXEC") || Es("EXECUTE")) throw NoSoportado("INSERT ... EXEC");
            else throw ErrorSintaxis();
            return s;
        }

        Sent Update()
        {
            p++; if (Es("TOP")) throw NoSoportado("UPDATE TOP");
            var s = new UpdateSent { Tabla = Nombre() };
            SaltarHints(); Espera("SET");
            do
            {
                if (Act.Tipo == TipoToken.Variable) throw NoSoportado("SET @variable in UPDATE");
                string col = Nombre().Last();
                string op = Act.Texto;
                if (!(EsOp("=") || EsOp("+=") || EsOp("-=") || EsOp("*=") || EsOp("/="))) throw ErrorSintaxis();
                p++;
                Expr e = Expr();
                if (op != "=") e = new EBin { Op = op.Substring(0, 1), I = new ECol { Partes = new List<string> { col } }, D = e };
                s.Sets.Add(new KeyValuePair<string, Expr>(col, e));
            } while (AceptaOp(","));
            if (Acepta("FROM")) s.From = Fuentes();
            if (Acepta("WHERE")) s.Where = Expr();
            return s;
        }

        Sent Delete()
        {
            p++; if (Es("TOP")) throw NoSoportado("DELETE TOP");
            Acepta("FROM");
            var s = new DeleteSent { Tabla = Nombre() };
            SaltarHints();
            if (Acepta("FROM")) s.From = Fuentes();
            if (Acepta("WHERE")) s.Where = Expr();
            return s;
        }

        Sent Declare()
        {
            p++; var s = new DeclareSent();
            do
            {
                if (Act.Tipo != TipoToken.Variable) throw ErrorSintaxis();
                string v = t[p++].Texto; Acepta("AS");
                if (Es("TABLE") || Es("CURSOR")) throw NoSoportado("DECLARE " + Act.Mayus);
                var tipo = Tipo(); Expr ini = null;
                if (AceptaOp("=")) ini = Expr();
                s.Vars.Add(Tuple.Create(v, tipo, ini));
            } while (AceptaOp(","));
            return s;
        }

        Sent Set()
        {
            p++;
            if (Act.Tipo == TipoToken.Variable)
            {
                string v = t[p++].Texto, op = Act.Texto;
                if (!(EsOp("=") || EsOp("+=") || EsOp("-=") || EsOp("*=") || EsOp("/="))) throw ErrorSintaxis();
                p++; Expr e = Expr();
                if (op != "=") e = new EBin { Op = op.Substring(0, 1), I = new EVar { Nombre = v }, D = e };
                return new SetVarSent { Var = v, E = e };
            }
            string opcion = Nombre1().ToUpperInvariant(), valor = "";
            while (!FinSentencia) valor = t[p++].Texto;
            return new SetOpcionSent { Opcion = opcion, Valor = valor.ToUpperInvariant() };
        }

        Sent Exec()
        {
            p++; var s = new ExecSent();
            if (Act.Tipo == TipoToken.Variable && Sig().EsOp("=")) { s.VarRetorno = Act.Texto; p += 2; }
            if (EsOp("(")) throw NoSoportado("EXEC (dynamic SQL)");
            s.Proc = Nombre();
            if (PuedeEmpezarExpr() || Es("DEFAULT"))
                do
                {
                    var a = new ArgExec();
                    if (Act.Tipo == TipoToken.Variable && Sig().EsOp("=")) { a.Nombre = Act.Texto; p += 2; }
                    if (Acepta("DEFAULT")) a.Valor = null; else a.Valor = Expr();
                    a.Output = Acepta("OUTPUT") || Acepta("OUT");
                    s.Args.Add(a);
                } while (AceptaOp(","));
            return s;
        }

        Sent Create()
        {
            if (Es("TABLE")) return CreateTable();
            if (Es("PROC") || Es("PROCEDURE")) return CreateProc();
            if (Es("UNIQUE") || Es("CLUSTERED") || Es("NONCLUSTERED") || Es("INDEX"))
            {
                var s = new CreateIndexSent { Unico = Acepta("UNIQUE") };
                if (!Acepta("CLUSTERED")) Acepta("NONCLUSTERED");
                Espera("INDEX"); s.Nombre = Nombre1(); Espera("ON"); s.Tabla = Nombre();
                s.Cols = ListaColumnas();
                if (Acepta("INCLUDE")) Saltar();
                // A filtered index's WHERE predicate is parsed and dropped, and INCLUDE columns
                // are skipped, so nothing of either is stored in the statement. SQL Server indexes
                // only the rows that meet the filter, and for UNIQUE checks only those rows.
                if (Acepta("WHERE")) Expr();
                ColaTabla();
                return s;
            }
            throw NoSoportado("CREATE " + Act);
        }

        List<string> ListaColumnas()
        {
            var l = new List<string>(); EsperaOp("(");
            do { l.Add(Nombre1()); if (!Acepta("ASC")) Acepta("DESC"); } while (AceptaOp(","));
            EsperaOp(")"); return l;
        }

        void ColaTabla()   // WITH (...) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]
        {
            while (true)
            {
                if (Es("WITH") && Sig().EsOp("(")) { p++; Saltar(); }
                else if (Es("ON") || Es("TEXTIMAGE_ON") || Es("FILESTREAM_ON")) { p++; if (EsOp("(")) Saltar(); else p++; }
                else return;
            }
        }

        Sent CreateTable()
        {
            p++; var nombre = Nombre();
            var s = new CreateTableSent { Tabla = new TablaInfo { Nombre = nombre.Last() } };
            s.Temporal = s.Tabla.Nombre.StartsWith("#");
            var pk = new List<string>();
            EsperaOp("(");
            do
            {
                if (EsOp(")")) break;
                string cnombre = null;
                if (Acepta("CONSTRAINT")) cnombre = Nombre1();
                if (Acepta("PRIMARY"))
                {
                    Espera("KEY"); if (!Acepta("CLUSTERED")) Acepta("NONCLUSTERED");
                    pk.AddRange(ListaColumnas()); s.Tabla.NombrePk = cnombre; ColaTabla();
                }
                else if (Acepta("UNIQUE"))
                {
                    if (!Acepta("CLUSTERED")) Acepta("NONCLUSTERED");
                    s.Restricciones.Add("UNIQUE (" + string.Join(", ", ListaColumnas().Select(Traductor.Q)) + ")"); ColaTabla();
                }
                else if (Acepta("FOREIGN"))
                {
                    Espera("KEY"); var cols = ListaColumnas();
                    s.Restricciones.Add("FOREIGN KEY (" + string.Join(", ", cols.Select(Traductor.Q)) + ")" + Referencias());
                }
                else if (Acepta("CHECK")) { Acepta("NOT"); Acepta("FOR"); Acepta("REPLICATION"); Saltar(); }
                else if (cnombre != null) throw ErrorSintaxis();
                else s.Tabla.Columnas.Add(Columna());
            } while (AceptaOp(","));
            EsperaOp(")");
            ColaTabla();
            foreach (var c in pk) { var col = s.Tabla.Col(c); if (col == null) throw new TSqlError("Column name '" + c + "' does not exist in the target table or view.", 1911); col.Pk = true; }
            return s;
        }

        string Referencias()
        {
            Espera("REFERENCES"); var tabla = Nombre().Last(); string r = " REFERENCES " + Traductor.Q(tabla);
            if (EsOp("(")) r += " (" + string.Join(", ", ListaColumnas().Select(Traductor.Q)) + ")";
            while (Es("ON") && (Sig().Es("DELETE") || Sig().Es("UPDATE")))
            {
                r += " ON " + Sig().Mayus; p += 2;
                if (Acepta("CASCADE")) r += " CASCADE";
                else if (Acepta("NO")) { Espera("ACTION"); r += " NO ACTION"; }
                else if (Acepta("SET")) { r += " SET " + Act.Mayus; p++; }
            }
            if (Acepta("NOT")) { Espera("FOR"); Espera("REPLICATION"); }
            return r;
        }

        ColInfo Columna()
        {
            var c = new ColInfo { Nombre = Nombre1() };
            if (Es("AS")) throw NoSoportado("computed columns");
            c.Tipo = Tipo();
            while (true)
            {
                if (Acepta("IDENTITY"))
                {
                    c.Identidad = true; c.NoNulo = true;
                    // Only the seed is read, and the tokens after it up to ')' are skipped. So
                    // IDENTITY(1, 5) keeps seed 1 and drops the step of 5 that SQL Server would
                    // use.
                    if (AceptaOp("(")) { c.Semilla = long.Parse(t[p++].Texto, CultureInfo.InvariantCulture); while (!EsOp(")")) p++; p++; }
                }
                else if (Acepta("NOT")) { Espera("NULL"); c.NoNulo = true; }
                else if (Acepta("NULL")) { }
                else if (Acepta("CONSTRAINT")) Nombre1();
                else if (Acepta("DEFAULT")) c.Defecto = Unario();
                else if (Acepta("PRIMARY")) { Espera("KEY"); if (!Acepta("CLUSTERED")) Acepta("NONCLUSTERED"); c.Pk = true; ColaTabla(); }
                else if (Acepta("UNIQUE")) { if (!Acepta("CLUSTERED")) Acepta("NONCLUSTERED"); c.Extra += " UNIQUE"; }
                else if (Es("REFERENCES")) c.Extra += Referencias();
                else if (Es("FOREIGN")) { p++; Espera("KEY"); c.Extra += Referencias(); }
                else if (Acepta("CHECK")) Saltar();
                else if (Acepta("COLLATE")) p++;
                else if (Acepta("ROWGUIDCOL") || Acepta("SPARSE")) { }
                else return c;
            }
        }

        Sent CreateProc()
        {
            p++;
            var proc = new ProcInfo { Nombre = Nombre().Last() };
            if (AceptaOp(";")) p++;
            bool par = AceptaOp("(");
            proc.Params = ParamsDecl();
            if (par) EsperaOp(")");
            // Procedure options such as WITH RECOMPILE or EXECUTE AS OWNER are read past and not
            // stored. The loop stops at the AS that opens the body, not at the AS inside EXECUTE
            // AS.
            if (Acepta("WITH")) while ((!Es("AS") || Sig().Es("OWNER") || Sig().Es("CALLER") || Sig().Es("SELF")) && Act.Tipo != TipoToken.Fin) p++;
            Espera("AS");
            while (Act.Tipo != TipoToken.Fin) { if (AceptaOp(";")) continue; proc.Cuerpo.Add(Sentencia()); }
            return new CreateProcSent { Proc = proc };
        }

        /// <summary>Parameter declarations: "@a int = 0, @b nvarchar(50) OUTPUT" (procedures and sp_executesql's @params).</summary>
        public List<ParamDecl> ParamsDecl()
        {
            var l = new List<ParamDecl>();
            while (Act.Tipo == TipoToken.Variable)
            {
                var d = new ParamDecl { Nombre = t[p++].Texto }; Acepta("AS");
                d.Tipo = Tipo(); Acepta("VARYING");
                if (AceptaOp("=")) { d.TieneDefecto = true; d.Defecto = Unario(); }
                d.Output = Acepta("OUTPUT") || Acepta("OUT");
                Acepta("READONLY");
                l.Add(d);
                if (!AceptaOp(",")) break;
            }
            return l;
        }
        public bool AlFinal => Act.Tipo == TipoToken.Fin;

        Sent Drop()
        {
            p++; var s = new DropSent { Clase = Act.Mayus == "PROCEDURE" ? "PROC" : Act.Mayus };
            if (!(s.Clase == "TABLE" || s.Clase == "PROC" || s.Clase == "INDEX" || s.Clase == "VIEW" || s.Clase == "FUNCTION")) throw ErrorSintaxis();
            p++;
            if (Acepta("IF")) { Espera("EXISTS"); s.SiExiste = true; }
            do
            {
                var n = Nombre();
                if (s.Clase == "INDEX" && Acepta("ON")) n = new List<string> { Nombre().Last(), n.Last() };
                s.Nombres.Add(n);
            } while (AceptaOp(","));
            return s;
        }

        // ================= SELECT =================
        public SelectQ Select()
        {
            var q = SelectCore();
            while (Es("UNION") || Es("EXCEPT") || Es("INTERSECT"))
            {
                string op = Act.Mayus; p++;
                if (Acepta("ALL")) op += " ALL";
                bool par = AceptaOp("(");
                var q2 = par ? Select() : SelectCore();
                if (par) EsperaOp(")");
                q.Uniones.Add(new KeyValuePair<string, SelectQ>(op, q2));
            }
            if (Acepta("ORDER"))
            {
                Espera("BY");
                do { var e = Expr(); bool desc = Acepta("DESC"); if (!desc) Acepta("ASC"); q.OrderBy.Add(new KeyValuePair<Expr, bool>(e, desc)); }
                while (AceptaOp(","));
            }
            if (Acepta("FOR"))
            {
                Espera("XML"); Espera("PATH"); q.ForXml = true;
                if (AceptaOp("(")) { if (Act.Tipo == TipoToken.Cadena) q.XmlRaiz = t[p++].Texto; EsperaOp(")"); }
                while (AceptaOp(",")) p++;
            }
            // OPTION (...) query hints are skipped as a balanced group and not kept.
            if (Acepta("OPTION")) Saltar();
            return q;
        }

        SelectQ SelectCore()
        {
            Espera("SELECT");
            var q = new SelectQ();
            if (Acepta("DISTINCT")) q.Distinct = true; else Acepta("ALL");
            if (Acepta("TOP"))
            {
                if (AceptaOp("(")) { q.Top = Expr(); EsperaOp(")"); } else q.Top = Primario();
                // TOP n PERCENT clears Top, so the percentage is not kept, where SQL Server would
                // return n percent of the rows.
                if (Acepta("PERCENT")) q.Top = null;
                // WITH TIES is consumed and not recorded. SQL Server would also return the rows
                // tied with the last one under ORDER BY.
                if (Es("WITH") && Sig().Es("TIES")) p += 2;
            }
            do q.Items.Add(Item()); while (AceptaOp(","));
            if (Es("INTO")) throw NoSoportado("SELECT ... INTO");
            if (Acepta("FROM")) q.From = Fuentes();
            if (Acepta("WHERE")) q.Where = Expr();
            if (Acepta("GROUP")) { Espera("BY"); do q.GroupBy.Add(Expr()); while (AceptaOp(",")); }
            if (Acepta("HAVING")) q.Having = Expr();
            return q;
        }

        ItemSelect Item()
        {
            if (AceptaOp("*")) return new ItemSelect { E = new EEstrella() };
            int k = p;
            while (t[k].EsNombre && t[k + 1].EsOp(".")) k += 2;
            if (k > p && t[k].EsOp("*")) { var it = new ItemSelect { E = new EEstrella { Calif = t[k - 2].Texto } }; p = k + 1; return it; }
            if (Act.Tipo == TipoToken.Variable && (Sig().EsOp("=") || Sig().EsOp("+=") || Sig().EsOp("-=")))
            {
                string v = Act.Texto, op = Sig().Texto; p += 2; Expr e = Expr();
                if (op != "=") e = new EBin { Op = op.Substring(0, 1), I = new EVar { Nombre = v }, D = e };
                return new ItemSelect { AsignaA = v, E = e };
            }
            if ((EsAlias || Act.Tipo == TipoToken.Cadena) && Sig().EsOp("="))
            {
                string alias = Act.Texto; p += 2;
                return new ItemSelect { Alias = alias, E = Expr() };
            }
            var item = new ItemSelect { E = Expr() };
            if (Acepta("AS")) { if (!(Act.EsNombre || Act.Tipo == TipoToken.Cadena)) throw ErrorSintaxis(); item.Alias = t[p++].Texto; }
            else if (EsAlias || Act.Tipo == TipoToken.Cadena) item.Alias = t[p++].Texto;
            return item;
        }

        List<Fuente> Fuentes()
        {
            var l = new List<Fuente> { FuentePrimaria(null) };
            while (true)
            {
                string u;
                if (AceptaOp(",")) u = ",";
                else if (Acepta("JOIN")) u = "JOIN";
                else if (Acepta("INNER")) { Espera("JOIN"); u = "JOIN"; }
                else if ((Es("LEFT") || Es("RIGHT") || Es("FULL")) && (Sig().Es("JOIN") || Sig().Es("OUTER"))) { u = Act.Mayus + " JOIN"; p++; Acepta("OUTER"); Espera("JOIN"); }
                else if (Es("CROSS") && Sig().Es("JOIN")) { p += 2; u = "CROSS JOIN"; }
                else if (Es("CROSS") || Es("OUTER")) throw NoSoportado("APPLY");
                else break;
                var f = FuentePrimaria(u);
                if (u != "," && u != "CROSS JOIN") { Espera("ON"); f.On = Expr(); }
                l.Add(f);
            }
            return l;
        }

        Fuente FuentePrimaria(string union)
        {
            var f = new Fuente { Union = union };
            if (EsOp("("))
            {
                if (!Sig().Es("SELECT")) throw NoSoportado("parenthesized joins");
                p++; f.Sub = Select(); EsperaOp(")");
            }
            else f.Tabla = Nombre();
            if (Acepta("AS")) f.Alias = Nombre1();
            else if (EsAlias) f.Alias = t[p++].Texto;
            SaltarHints();
            if (f.Sub != null && f.Alias == null) throw ErrorSintaxis();
            return f;
        }

        /// <summary>A multi-part name; empty parts stay empty: ".dbo.t" gives ["", "dbo", "t"].</summary>
        List<string> Nombre()
        {
            var partes = new List<string>();
            if (EsOp(".")) partes.Add("");
            else partes.Add(Nombre1());
            while (EsOp("."))
            {
                p++;
                if (EsOp(".")) { partes.Add(""); continue; }
                partes.Add(Nombre1());
            }
            return partes;
        }

        TipoSql Tipo()
        {
            string n = Nombre1(); int? a = null, b = null; bool max = false;
            if (n.Equals("double", StringComparison.OrdinalIgnoreCase) && Acepta("PRECISION")) n = "float";
            if (AceptaOp("("))
            {
                if (Acepta("MAX")) max = true; else a = int.Parse(t[p++].Texto, CultureInfo.InvariantCulture);
                if (AceptaOp(",")) b = int.Parse(t[p++].Texto, CultureInfo.InvariantCulture);
                EsperaOp(")");
            }
            return TipoSql.De(n, a, b, max);
        }

        // ================= expressions =================
        public Expr Expr()
        {
            var e = And();
            while (Acepta("OR")) e = new EBin { Op = "OR", I = e, D = And() };
            return e;
        }
        Expr And()
        {
            var e = Not();
            while (Acepta("AND")) e = new EBin { Op = "AND", I = e, D = Not() };
            return e;
        }
        Expr Not() => Acepta("NOT") ? new EUn { Op = "NOT", E = Not() } : Pred();

        Expr Pred()
        {
            if (Acepta("EXISTS")) { EsperaOp("("); var q = Select(); EsperaOp(")"); return new EExiste { Q = q }; }
            var e = Suma();
            if (Act.Tipo == TipoToken.Op)
            {
                string op = Act.Texto;
                switch (op)
                {
                    case "=": case "<>": case "<": case ">": case "<=": case ">=": case "!=": case "!<": case "!>":
                        p++;
                        op = op == "!=" ? "<>" : op == "!<" ? ">=" : op == "!>" ? "<=" : op;
                        return new EBin { Op = op, I = e, D = Suma() };
                }
            }
            int q0 = p; bool no = Acepta("NOT");
            if (Acepta("LIKE"))
            {
                var c = new EComo { E = e, Patron = Suma(), No = no };
                if (Acepta("ESCAPE")) c.Escape = Suma();
                return c;
            }
            if (Acepta("IN"))
            {
                var c = new EEn { E = e, No = no }; EsperaOp("(");
                if (Es("SELECT")) c.Sub = Select();
                else { c.Lista = new List<Expr>(); do c.Lista.Add(Expr()); while (AceptaOp(",")); }
                EsperaOp(")"); return c;
            }
            if (Acepta("BETWEEN"))
            {
                var c = new EEntre { E = e, No = no, Desde = Suma() }; Espera("AND"); c.Hasta = Suma(); return c;
            }
            p = q0;
            if (Acepta("IS")) { bool n = Acepta("NOT"); Espera("NULL"); return new EEsNulo { E = e, No = n }; }
            return e;
        }

        Expr Suma()
        {
            var e = Mult();
            while (EsOp("+") || EsOp("-") || EsOp("&") || EsOp("|") || EsOp("^")) { string op = t[p++].Texto; e = new EBin { Op = op, I = e, D = Mult() }; }
            return e;
        }
        Expr Mult()
        {
            var e = Unario();
            while (EsOp("*") || EsOp("/") || EsOp("%")) { string op = t[p++].Texto; e = new EBin { Op = op, I = e, D = Unario() }; }
            return e;
        }
        Expr Unario()
        {
            if (AceptaOp("-"))
            {
                var x = Unario();
                if (x is ELit l && l.Tipo != null && l.Tipo.Precedencia >= 0 && !l.Sql.StartsWith("-")) { l.Sql = "-" + l.Sql; return l; }
                return new EUn { Op = "-", E = x };
            }
            if (AceptaOp("+")) return Unario();
            if (AceptaOp("~")) return new EUn { Op = "~", E = Unario() };
            var e = Primario();
            while (Acepta("COLLATE")) p++;
            return e;
        }

        Expr Primario()
        {
            var k = Act;
            switch (k.Tipo)
            {
                case TipoToken.Numero:
                    {
                        p++; string s = k.Texto;
                        if (s.IndexOfAny(new[] { 'e', 'E' }) >= 0) return new ELit { Sql = s, Tipo = TipoSql.De(SqlTipo.Float) };
                        int punto = s.IndexOf('.');
                        if (punto >= 0)
                        {
                            if (punto == 0) s = "0" + s;
                            int esc = s.Length - s.IndexOf('.') - 1;
                            return new ELit { Sql = s.EndsWith(".") ? s + "0" : s, Tipo = TipoSql.De(SqlTipo.Decimal, Math.Max(s.Length - 1, 1), esc) };
                        }
                        // An integer literal above int's range becomes BigInt here, e.g.
                        // 2147483648. SQL Server instead types such a literal as decimal
                        // (numeric).
                        return new ELit { Sql = s, Tipo = TipoSql.De(long.TryParse(s, out long v) && v <= int.MaxValue ? SqlTipo.Int : SqlTipo.BigInt) };
                    }
                case TipoToken.Cadena: p++; return new ELit { Sql = Traductor.Cadena(k.Texto), Tipo = TipoSql.De(SqlTipo.NVarChar) };
                case TipoToken.Binario: p++; return new ELit { Sql = "X'" + (k.Texto.Length % 2 == 1 ? "0" : "") + k.Texto + "'", Tipo = TipoSql.De(SqlTipo.VarBinary) };
                case TipoToken.Variable: p++; return new EVar { Nombre = k.Texto };
                case TipoToken.Op:
                    if (!k.EsOp("(")) throw ErrorSintaxis();
                    p++;
                    Expr e = Es("SELECT") ? new ESub { Q = Select() } : Expr();
                    EsperaOp(")");
                    return e;
                case TipoToken.IdentCitado: return new ECol { Partes = Nombre() };
                case TipoToken.Ident:
                    switch (k.Mayus)
                    {
                        case "NULL": p++; return new ELit { Sql = "NULL" };
                        case "CASE": return Caso();
                        case "CAST":
                            {
                                p++; EsperaOp("("); var c = new ECast { E = Expr() }; Espera("AS"); c.Tipo = Tipo(); EsperaOp(")"); return c;
                            }
                        case "CONVERT": case "TRY_CONVERT":
                            {
                                // TRY_CONVERT builds the same ECast as CONVERT, with nothing to
                                // mark it. SQL Server's TRY_CONVERT returns NULL instead of
                                // raising an error when the conversion fails.
                                p++; EsperaOp("("); var c = new ECast { Tipo = Tipo() }; EsperaOp(","); c.E = Expr();
                                if (AceptaOp(",")) c.Estilo = Expr();
                                EsperaOp(")"); return c;
                            }
                        case "CURRENT_TIMESTAMP": p++; return new EFunc { Nombre = "GETDATE" };
                    }
                    if (Sig().EsOp("("))
                    {
                        var f = new EFunc { Nombre = k.Texto.ToUpperInvariant() }; p += 2;
                        if (AceptaOp(")")) return f;
                        if (AceptaOp("*")) f.Args.Add(new EEstrella());
                        else
                        {
                            if (Acepta("DISTINCT")) f.Distinct = true; else Acepta("ALL");
                            if ((f.Nombre == "DATEADD" || f.Nombre == "DATEDIFF" || f.Nombre == "DATEPART" || f.Nombre == "DATENAME") && Act.Tipo == TipoToken.Ident)
                            { f.Args.Add(new ELit { Sql = Traductor.Cadena(t[p++].Texto.ToLowerInvariant()) }); EsperaOp(","); }
                            do f.Args.Add(Expr()); while (AceptaOp(","));
                        }
                        EsperaOp(")");
                        if (Es("OVER")) throw NoSoportado("OVER (window functions)");
                        return f;
                    }
                    if (Reservadas.Contains(k.Texto)) throw ErrorSintaxis();
                    return new ECol { Partes = Nombre() };
            }
            throw ErrorSintaxis();
        }

        Expr Caso()
        {
            p++; var c = new ECaso();
            if (!Es("WHEN")) c.Operando = Expr();
            while (Acepta("WHEN")) { var w = Expr(); Espera("THEN"); c.Cuandos.Add(new[] { w, Expr() }); }
            if (c.Cuandos.Count == 0) throw ErrorSintaxis();
            if (Acepta("ELSE")) c.Sino = Expr();
            Espera("END");
            return c;
        }
    }
}
