// Stand-in for SQL Server (not the real product): the T-SQL tokenizer of the engine that runs
// the project's T-SQL on SQLite.
using System;
using System.Collections.Generic;
using System.Text;

namespace SqlServerStandIn
{
    internal enum TipoToken { Ident, IdentCitado, Variable, Cadena, Numero, Binario, Op, Fin }

    internal class Token
    {
        public TipoToken Tipo;
        public string Texto;      // identifier without brackets, string content, operator, number text
        public int Ini, Fin;      // source offsets
        public string Mayus => Tipo == TipoToken.Ident ? Texto.ToUpperInvariant() : null;
        public bool Es(string palabra) => Tipo == TipoToken.Ident && string.Equals(Texto, palabra, StringComparison.OrdinalIgnoreCase);
        public bool EsOp(string op) => Tipo == TipoToken.Op && Texto == op;
        public bool EsNombre => Tipo == TipoToken.Ident || Tipo == TipoToken.IdentCitado;
        public override string ToString() => Tipo == TipoToken.Fin ? "end of batch" : Texto;
    }

    internal static class Lexico
    {
        public static List<Token> Tokenizar(string sql)
        {
            var res = new List<Token>();
            int i = 0, n = sql.Length;
            while (i < n)
            {
                char c = sql[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && sql[i + 1] == '-') { while (i < n && sql[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < n && sql[i + 1] == '*')
                {
                    int prof = 0;
                    do
                    {
                        if (i + 1 < n && sql[i] == '/' && sql[i + 1] == '*') { prof++; i += 2; }
                        else if (i + 1 < n && sql[i] == '*' && sql[i + 1] == '/') { prof--; i += 2; }
                        else i++;
                    } while (prof > 0 && i < n);
                    continue;
                }
                int ini = i;
                // The N prefix is consumed and not kept on the token, so N'abc' and 'abc' give the
                // same Cadena token. SQL Server types 'abc' as varchar and N'abc' as nvarchar.
                if ((c == 'N' || c == 'n') && i + 1 < n && sql[i + 1] == '\'') { i++; c = '\''; }
                if (c == '\'')
                {
                    var sb = new StringBuilder(); i++;
                    while (true)
                    {
                        if (i >= n) throw Error(sql, ini, "Unclosed quotation mark after the character string '" + sb + "'.", 105);
                        if (sql[i] == '\'') { if (i + 1 < n && sql[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; }
                        sb.Append(sql[i++]);
                    }
                    res.Add(new Token { Tipo = TipoToken.Cadena, Texto = sb.ToString(), Ini = ini, Fin = i });
                    continue;
                }
                // Double quotes always delimit an identifier here. SQL Server does so only with
                // QUOTED_IDENTIFIER ON and reads them as string delimiters when it is OFF.
                if (c == '[' || c == '"')
                {
                    char cierre = c == '[' ? ']' : '"'; var sb = new StringBuilder(); i++;
                    while (true)
                    {
                        if (i >= n) throw Error(sql, ini, "Unclosed quotation mark / bracket.", 105);
                        if (sql[i] == cierre) { if (i + 1 < n && sql[i + 1] == cierre) { sb.Append(cierre); i += 2; continue; } i++; break; }
                        sb.Append(sql[i++]);
                    }
                    res.Add(new Token { Tipo = TipoToken.IdentCitado, Texto = sb.ToString(), Ini = ini, Fin = i });
                    continue;
                }
                if (c == '0' && i + 1 < n && (sql[i + 1] == 'x' || sql[i + 1] == 'X'))
                {
                    i += 2; while (i < n && Uri.IsHexDigit(sql[i])) i++;
                    res.Add(new Token { Tipo = TipoToken.Binario, Texto = sql.Substring(ini + 2, i - ini - 2), Ini = ini, Fin = i });
                    continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1])))
                {
                    while (i < n && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                    if (i < n && (sql[i] == 'e' || sql[i] == 'E') && i + 1 < n && (char.IsDigit(sql[i + 1]) || ((sql[i + 1] == '-' || sql[i + 1] == '+') && i + 2 < n && char.IsDigit(sql[i + 2]))))
                    { i += 2; while (i < n && char.IsDigit(sql[i])) i++; }
                    res.Add(new Token { Tipo = TipoToken.Numero, Texto = sql.Substring(ini, i - ini), Ini = ini, Fin = i });
                    continue;
                }
                if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
                {
                    i++;
                    while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$')) i++;
                    string t = sql.Substring(ini, i - ini);
                    res.Add(new Token { Tipo = c == '@' ? TipoToken.Variable : TipoToken.Ident, Texto = t, Ini = ini, Fin = i });
                    continue;
                }
                string op = null;
                if (i + 1 < n)
                {
                    string dos = sql.Substring(i, 2);
                    if (dos == "<>" || dos == "!=" || dos == "<=" || dos == ">=" || dos == "!<" || dos == "!>" || dos == "+=" || dos == "-=" || dos == "*=" || dos == "/=" || dos == "::") op = dos;
                }
                if (op == null)
                {
                    if ("=<>+-*/%&|^~(),;.".IndexOf(c) < 0) throw Error(sql, ini, "Incorrect syntax near '" + c + "'.", 102);
                    op = c.ToString();
                }
                i += op.Length;
                res.Add(new Token { Tipo = TipoToken.Op, Texto = op, Ini = ini, Fin = i });
            }
            res.Add(new Token { Tipo = TipoToken.Fin, Texto = "", Ini = n, Fin = n });
            return res;
        }

        /// <summary>
        /// The sql and pos arguments are ignored, so the error carries no line number, unlike SQL
        /// Server, which reports the line of the batch where the error arose.
        /// </summary>
        static TSqlError Error(string sql, int pos, string msg, int num) => new TSqlError(msg, num, 15);
    }
}
