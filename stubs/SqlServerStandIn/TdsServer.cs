// Stand-in for SQL Server (not the real product): the TDS front end. It listens on 127.0.0.1, answers
// PRELOGIN/LOGIN7, SQL batches, RPCs (sp_executesql and procedures by name), Transaction Manager requests and
// attentions, and hands every statement to an ISesion (the T-SQL engine over SQLite). With an instance name it
// also answers the SQL Browser on UDP 1434. Enough of TDS 7.4 for Mono's System.Data.SqlClient, no more.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    public class TdsServer : IDisposable
    {
        readonly Func<ISesion> abrirSesion;
        readonly int puerto;
        readonly string instancia;
        readonly List<TcpClient> clientes = new List<TcpClient>();
        TcpListener escucha;
        Socket navegador;
        volatile bool activo;

        public TdsServer(Func<ISesion> abrirSesion, int puerto, string instancia = null)
        {
            this.abrirSesion = abrirSesion ?? throw new ArgumentNullException(nameof(abrirSesion));
            this.puerto = puerto;
            this.instancia = instancia;
        }

        public void Iniciar()
        {
            // The listener binds only to the loopback address, unlike SQL Server, which can be
            // configured to accept connections on other network addresses.
            escucha = new TcpListener(IPAddress.Loopback, puerto);
            escucha.Start();
            activo = true;
            new Thread(Aceptar) { IsBackground = true, Name = "tds-accept" }.Start();
            if (string.IsNullOrEmpty(instancia)) return;
            try
            {
                navegador = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                navegador.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);  // a second stand-in must not take 1434 over
                navegador.Bind(new IPEndPoint(IPAddress.Any, 1434));
                new Thread(Navegador) { IsBackground = true, Name = "tds-browser" }.Start();
            }
            catch (Exception e) { Console.Error.WriteLine("stand-in: no SQL Browser on UDP 1434: " + e.Message); try { navegador?.Close(); } catch { } navegador = null; }
        }

        public void Detener()
        {
            activo = false;
            try { escucha?.Stop(); } catch { }
            try { navegador?.Close(); } catch { }
            lock (clientes) { foreach (var c in clientes) try { c.Close(); } catch { } clientes.Clear(); }
        }

        public void Dispose() => Detener();

        void Aceptar()
        {
            while (activo)
            {
                TcpClient c;
                try { c = escucha.AcceptTcpClient(); }
                catch { if (!activo) return; Thread.Sleep(50); continue; }
                c.NoDelay = true;
                lock (clientes) clientes.Add(c);
                new Thread(() =>
                {
                    try { new TdsConexion(c.GetStream(), abrirSesion).Atender(); }
                    catch (Exception e) { if (activo && !(e is IOException) && !(e is ObjectDisposedException)) Console.Error.WriteLine("stand-in: connection dropped: " + e); }
                    finally { lock (clientes) clientes.Remove(c); try { c.Close(); } catch { } }
                }) { IsBackground = true, Name = "tds-conn" }.Start();
            }
        }

        // SQL Server Resolution Protocol: CLNT_BCAST_EX (2), CLNT_UCAST_EX (3), CLNT_UCAST_INST (4) -> SVR_RESP (5).
        void Navegador()
        {
            var texto = Encoding.ASCII.GetBytes($"ServerName;{Environment.MachineName};InstanceName;{instancia};IsClustered;No;Version;12.0.0.0;tcp;{puerto};;");
            var resp = new byte[3 + texto.Length];
            resp[0] = 5; resp[1] = (byte)texto.Length; resp[2] = (byte)(texto.Length >> 8);
            Buffer.BlockCopy(texto, 0, resp, 3, texto.Length);
            while (activo)
            {
                EndPoint remoto = new IPEndPoint(IPAddress.Any, 0);
                var d = new byte[1024];
                int n;
                try { n = navegador.ReceiveFrom(d, ref remoto); }
                catch { if (!activo) return; continue; }
                if (n == 0) continue;
                bool responder = d[0] == 2 || d[0] == 3 || (d[0] == 4 &&
                    string.Equals(Encoding.ASCII.GetString(d, 1, n - 1).TrimEnd('\0'), instancia, StringComparison.OrdinalIgnoreCase));
                if (responder) try { navegador.SendTo(resp, remoto); } catch { }
            }
        }
    }

    /// <summary>One client connection: reads TDS messages, answers them with the session's results.</summary>
    class TdsConexion
    {
        const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        const ushort DoneMore = 0x1, DoneError = 0x2, DoneCount = 0x10, DoneAttn = 0x20;
        /// <summary>
        /// The login and every character column report this one collation, whereas SQL Server
        /// reports the database collation at login and each column's own collation.
        /// </summary>
        static readonly byte[] Colacion = { 0x09, 0x04, 0xD0, 0x00, 0x34 };  // SQL_Latin1_General_CP1_CI_AS, code page 1252
        static readonly string[] ProcIds = { null, "sp_cursor", "sp_cursoropen", "sp_cursorprepare", "sp_cursorexecute", "sp_cursorprepexec",
            "sp_cursorunprepare", "sp_cursorfetch", "sp_cursoroption", "sp_cursorclose", "sp_executesql", "sp_prepare", "sp_execute",
            "sp_prepexec", "sp_prepexecrpc", "sp_unprepare" };
        static readonly Encoding Ansi = ObtenerAnsi();
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly DateTime Base1900 = new DateTime(1900, 1, 1);
        static int ultimoSpid = 50;
        static long ultimaTransaccion;

        readonly Stream red;
        readonly Func<ISesion> abrirSesion;
        readonly int spid = Interlocked.Increment(ref ultimoSpid);
        ISesion sesion;
        int tamPaquete = 4096;
        bool enTransaccion;
        long transaccion;

        public TdsConexion(Stream red, Func<ISesion> abrirSesion) { this.red = red; this.abrirSesion = abrirSesion; }

        static Encoding ObtenerAnsi()
        {
            try { return Encoding.GetEncoding(1252); } catch { }
            try { return Encoding.GetEncoding(28591); } catch { return Encoding.UTF8; }
        }

        public void Atender()
        {
            sesion = abrirSesion();
            try
            {
                while (true)
                {
                    var msg = LeerMensaje(out byte tipo, out byte estado);
                    if (msg == null) return;
                    // Only open transactions are rolled back and only a disposable session is
                    // replaced; a session that is not IDisposable keeps its state, unlike SQL
                    // Server, whose connection reset clears session state such as temporary tables
                    // and SET options.
                    if ((estado & 0x08) != 0) Reiniciar();  // RESETCONNECTION (0x10, keep-transaction reset, changes nothing here)
                    switch (tipo)
                    {
                        case 0x12: Enviar(Prelogin()); break;
                        case 0x10: Login(msg); break;
                        case 0x01: Lote(msg); break;
                        case 0x03: Rpc(msg); break;
                        case 0x0E: Transaccion(msg); break;
                        case 0x06: { var w = new TdsEscritor(); FinDone(w, Done, DoneAttn, 0, 0); Enviar(w.Bytes()); break; }
                        // Any other packet type ends the connection with an exception, whereas SQL
                        // Server also handles requests such as bulk load.
                        default: throw new InvalidDataException("TDS packet type 0x" + tipo.ToString("X2") + " not supported");
                    }
                }
            }
            finally
            {
                if (enTransaccion) try { sesion.Rollback(); } catch { }
                (sesion as IDisposable)?.Dispose();
            }
        }

        // A pooled connection is reused: roll back what the client left open; a disposable session is replaced by a new one.
        void Reiniciar()
        {
            if (enTransaccion) { try { sesion.Rollback(); } catch { } enTransaccion = false; }
            if (sesion is IDisposable d) { d.Dispose(); sesion = abrirSesion(); }
        }

        // ---- packets ----

        byte[] LeerMensaje(out byte tipo, out byte estado)
        {
            var datos = new MemoryStream();
            var h = new byte[8];
            tipo = 0; estado = 0;
            for (bool primero = true; ; primero = false)
            {
                if (!LeerExacto(h, 8)) return null;
                if (primero) { tipo = h[0]; estado = h[1]; }
                int largo = (h[2] << 8) | h[3];
                if (largo < 8) throw new InvalidDataException("bad TDS packet length " + largo);
                var cuerpo = new byte[largo - 8];
                if (!LeerExacto(cuerpo, cuerpo.Length)) return null;
                datos.Write(cuerpo, 0, cuerpo.Length);
                if ((h[1] & 1) != 0) return datos.ToArray();
            }
        }

        bool LeerExacto(byte[] b, int n)
        {
            for (int p = 0; p < n;)
            {
                int k = red.Read(b, p, n - p);
                if (k <= 0) return false;
                p += k;
            }
            return true;
        }

        void Enviar(byte[] datos)
        {
            int max = tamPaquete - 8, pos = 0;
            byte id = 1;
            var buf = new MemoryStream(datos.Length + 8 * (datos.Length / max + 1));
            do
            {
                int n = Math.Min(max, datos.Length - pos);
                bool ultimo = pos + n >= datos.Length;
                buf.Write(new byte[] { 4, (byte)(ultimo ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), (byte)(spid >> 8), (byte)spid, id++, 0 }, 0, 8);
                buf.Write(datos, pos, n);
                pos += n;
            } while (pos < datos.Length);
            red.Write(buf.GetBuffer(), 0, (int)buf.Length);
            red.Flush();
        }

        // ---- login ----

        static byte[] Prelogin()
        {
            // VERSION, ENCRYPTION = NOT_SUP, INSTOPT, THREADID, MARS = off
            var opciones = new[] { new byte[] { 0x0F, 0x00, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            // Because encryption is answered as not supported, clients cannot negotiate TLS here,
            // unlike SQL Server, which can encrypt the login or the whole connection.
            var w = new TdsEscritor();
            int desplazamiento = 5 * opciones.Length + 1, acumulado = 0;
            for (int i = 0; i < opciones.Length; i++)
            {
                int off = desplazamiento + acumulado;
                w.Write((byte)i); w.Write((byte)(off >> 8)); w.Write((byte)off); w.Write((byte)0); w.Write((byte)opciones[i].Length);
                acumulado += opciones[i].Length;
            }
            w.Write((byte)0xFF);
            foreach (var o in opciones) w.Write(o);
            return w.Bytes();
        }

        void Login(byte[] m)
        {
            // No user name or password is read or checked; every LOGIN7 succeeds, unlike SQL
            // Server, which rejects logins it cannot authenticate.
            int pedido = BitConverter.ToInt32(m, 8);
            int ibDb = BitConverter.ToUInt16(m, 68), cchDb = BitConverter.ToUInt16(m, 70);
            string db = cchDb > 0 && ibDb + cchDb * 2 <= m.Length ? Encoding.Unicode.GetString(m, ibDb, cchDb * 2) : "master";
            int tam = pedido >= 512 && pedido <= 32767 ? pedido : 4096;
            var w = new TdsEscritor();
            // The requested database is reported as the current one without checking that it
            // exists, whereas SQL Server fails the login when the database cannot be opened.
            EnvChange(w, 1, TdsEscritor.BVarBytes(db), TdsEscritor.BVarBytes("master"));
            EnvChange(w, 7, new byte[] { 5 }.Concat(Colacion).ToArray(), new byte[] { 0 });
            EnvChange(w, 4, TdsEscritor.BVarBytes(tam.ToString(Inv)), TdsEscritor.BVarBytes("4096"));
            var ack = new TdsEscritor();
            ack.Write((byte)1); ack.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 }); ack.BVar("Microsoft SQL Server"); ack.Write(new byte[] { 0x0C, 0x00, 0x00, 0x00 });
            EscribirToken(w, 0xAD, ack);
            FinDone(w, Done, 0, 0, 0);
            Enviar(w.Bytes());
            tamPaquete = tam;
        }

        // ---- requests ----

        void Lote(byte[] m)
        {
            var r = new TdsLector(m);
            r.SaltarCabeceras();
            string sql = Encoding.Unicode.GetString(m, r.P, m.Length - r.P);
            var res = Ejecutar(() => sesion.EjecutarLote(sql));
            var w = new TdsEscritor();
            EscribirResultado(w, res, null, null, null, false, false);
            Enviar(w.Bytes());
        }

        void Rpc(byte[] m)
        {
            var r = new TdsLector(m);
            r.SaltarCabeceras();
            var w = new TdsEscritor();
            while (!r.Fin)
            {
                string nombre;
                int nl = r.U16();
                bool porId = nl == 0xFFFF;
                if (porId) { int id = r.U16(); nombre = id < ProcIds.Length && ProcIds[id] != null ? ProcIds[id] : "#" + id; }
                else nombre = r.Uni(nl);
                r.U16();  // option flags
                var pars = new List<ParametroRpc>();
                var tipos = new List<TdsTipo>();
                Resultado res = null;
                try
                {
                    while (!r.Fin && r.D[r.P] != 0x80 && r.D[r.P] != 0xFF && r.D[r.P] != 0xFE)
                    {
                        string pn = r.Uni(r.U8());
                        byte st = r.U8();
                        var t = LeerTipo(r, out bool fijo);
                        var v = LeerValor(r, t, fijo);
                        pars.Add(new ParametroRpc { Nombre = pn, Tipo = SqlTipoDe(t), Precision = t.Precision, Escala = t.Escala, Valor = v, EsOutput = (st & 1) != 0, PorDefecto = (st & 2) != 0 });
                        tipos.Add(t);
                    }
                }
                catch (NotSupportedException e) { res = new Resultado { Error = new TSqlError(e.Message, 8009) }; r.P = r.D.Length; }
                if (!r.Fin) r.U8();  // batch separator: another RPC follows
                if (nombre == "sp_executesql")
                    for (int i = 0; i < Math.Min(2, pars.Count); i++)
                        if (string.IsNullOrEmpty(pars[i].Nombre)) pars[i].Nombre = i == 0 ? "@stmt" : "@params";
                if (res == null) res = Ejecutar(() => sesion.EjecutarRpc(nombre, pars));
                EscribirResultado(w, res, nombre, pars, tipos, !porId, !r.Fin);
            }
            Enviar(w.Bytes());
        }

        void Transaccion(byte[] m)
        {
            var r = new TdsLector(m);
            r.SaltarCabeceras();
            int pedido = r.U16();
            var w = new TdsEscritor();
            TSqlError error = null;
            try
            {
                switch (pedido)
                {
                    case 5:  // TM_BEGIN_XACT: isolation level, name
                        sesion.Begin();
                        enTransaccion = true;
                        transaccion = Interlocked.Increment(ref ultimaTransaccion);
                        EnvChange(w, 8, Descriptor(transaccion), new byte[] { 0 });
                        break;
                    case 7:  // TM_COMMIT_XACT: name, flags
                        sesion.Commit();
                        enTransaccion = false;
                        EnvChange(w, 9, new byte[] { 0 }, Descriptor(transaccion));
                        break;
                    case 8:  // TM_ROLLBACK_XACT: name (a savepoint when given), flags
                    case 9:  // TM_SAVE_XACT: name
                        string nombre = r.Fin ? "" : r.Uni(r.U8() / 2);  // the length is in bytes here
                        if (pedido == 8 && nombre == "")
                        {
                            sesion.Rollback();
                            enTransaccion = false;
                            EnvChange(w, 10, new byte[] { 0 }, Descriptor(transaccion));
                        }
                        else
                        {
                            var res = sesion.EjecutarLote((pedido == 8 ? "ROLLBACK TRANSACTION [" : "SAVE TRANSACTION [") + nombre.Replace("]", "]]") + "]");
                            error = res?.Error;
                        }
                        break;
                    default: break;  // TM_GET_DTC_ADDRESS, TM_PROPAGATE_XACT, TM_PROMOTE_XACT: just DONE
                }
            }
            catch (Exception e) { error = AError(e); }
            if (error != null) EscribirError(w, error, "");
            FinDone(w, Done, (ushort)(error != null && error.Severidad > 10 ? DoneError : 0), 0, 0);
            Enviar(w.Bytes());
        }

        static byte[] Descriptor(long t) => new byte[] { 8 }.Concat(BitConverter.GetBytes(t)).ToArray();

        static Resultado Ejecutar(Func<Resultado> f)
        {
            try { return f() ?? new Resultado(); }
            catch (Exception e) { return new Resultado { Error = AError(e) }; }
        }

        static TSqlError AError(Exception e)
        {
            if (e is TSqlError t) return t;
            Console.Error.WriteLine("stand-in: engine exception: " + e);
            return new TSqlError(e.Message);
        }

        // ---- responses ----

        /// <summary>The tokens of one batch (proc == null) or one RPC; masRpc: another RPC of the same request follows.</summary>
        static void EscribirResultado(TdsEscritor w, Resultado res, string proc, List<ParametroRpc> pars, List<TdsTipo> tipos, bool esProcedimiento, bool masRpc)
        {
            bool rpc = proc != null, hayError = res.Error != null && res.Error.Severidad > 10;
            var items = res.Items ?? new List<ItemResultado>();
            for (int i = 0; i < items.Count; i++)
                EscribirItem(w, items[i], rpc ? DoneInProc : Done, rpc || res.Error != null || i < items.Count - 1);
            if (res.Error != null) EscribirError(w, res.Error, proc ?? "");
            if (!rpc)
            {
                if (items.Count == 0 || res.Error != null) FinDone(w, Done, (ushort)(hayError ? DoneError : 0), 0, 0);
                return;
            }
            if (res.EstadoRetorno.HasValue || (esProcedimiento && !hayError)) { w.Write((byte)0x79); w.Write(res.EstadoRetorno ?? 0); }
            foreach (var s in res.Salidas ?? new List<ParametroRpc>())
            {
                int idx = pars.FindIndex(p => string.Equals((p.Nombre ?? "").TrimStart('@'), (s.Nombre ?? "").TrimStart('@'), StringComparison.OrdinalIgnoreCase));
                var t = idx >= 0 && !tipos[idx].Largo32 ? tipos[idx] : TipoDe(s.Tipo, s.Precision, s.Escala);
                w.Write((byte)0xAC);
                w.Write((ushort)Math.Max(idx, 0));
                w.BVar(idx >= 0 ? pars[idx].Nombre : "@" + (s.Nombre ?? "").TrimStart('@'));
                w.Write((byte)1); w.Write(0u); w.Write((ushort)0);
                EscribirTipo(w, t);
                EscribirValor(w, t, Normalizar(t, s.Valor));
            }
            FinDone(w, DoneProc, (ushort)((masRpc ? DoneMore : 0) | (hayError ? DoneError : 0)), 0, 0);
        }

        static void EscribirItem(TdsEscritor w, ItemResultado it, byte token, bool mas)
        {
            ushort estado = mas ? DoneMore : (ushort)0;
            var rs = it.Resultado;
            if (rs != null && rs.Columnas.Count > 0)
            {
                EscribirResultSet(w, rs);
                FinDone(w, token, (ushort)(estado | DoneCount), 0xC1, it.FilasAfectadas ?? rs.Filas.Count);
            }
            else if (it.FilasAfectadas.HasValue) FinDone(w, token, (ushort)(estado | DoneCount), 0xC3, it.FilasAfectadas.Value);
            else FinDone(w, token, estado, 0, 0);
        }

        static void EscribirResultSet(TdsEscritor w, ResultSet rs)
        {
            int nc = rs.Columnas.Count;
            var tipos = rs.Columnas.Select(c => TipoDe(c.Tipo, c.Precision, c.Escala)).ToArray();
            var filas = new List<object[]>(rs.Filas.Count);
            foreach (var f in rs.Filas)
            {
                var o = new object[nc];
                for (int i = 0; i < nc; i++) o[i] = Normalizar(tipos[i], f != null && i < f.Length ? f[i] : null);
                filas.Add(o);
            }
            // nvarchar(4000) / varbinary(8000) unless a value needs (max)
            for (int i = 0; i < nc; i++)
                if (tipos[i].Plp && filas.All(f => f[i] == null || (f[i] is string s ? s.Length <= 4000 : ((byte[])f[i]).Length <= 8000)))
                    tipos[i].Largo = 8000;
            w.Write((byte)0x81);
            w.Write((ushort)nc);
            for (int i = 0; i < nc; i++)
            {
                // Every column is flagged nullable, whatever its data, whereas SQL Server reports
                // the real nullability of each result column.
                w.Write(0u); w.Write((ushort)0x0009);  // user type, flags: nullable
                EscribirTipo(w, tipos[i]);
                var n = rs.Columnas[i].Nombre ?? "";
                w.BVar(n.Length > 128 ? n.Substring(0, 128) : n);
            }
            foreach (var f in filas)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < nc; i++) EscribirValor(w, tipos[i], f[i]);
            }
        }

        static void EscribirError(TdsEscritor w, TSqlError e, string proc)
        {
            var c = new TdsEscritor();
            var msg = e.Message ?? "";
            c.Write(e.Numero); c.Write((byte)1); c.Write((byte)e.Severidad);
            c.UsVar(msg.Length > 4000 ? msg.Substring(0, 4000) : msg);
            // The server name is always STANDIN and the line number is always 1, unlike SQL
            // Server, which reports its own name and the line of the batch or procedure that
            // raised the message.
            c.BVar("STANDIN"); c.BVar(proc.Length > 128 ? proc.Substring(0, 128) : proc); c.Write(1);
            EscribirToken(w, (byte)(e.Severidad > 10 ? 0xAA : 0xAB), c);  // ERROR, or INFO for severity <= 10
        }

        static void FinDone(TdsEscritor w, byte token, ushort estado, ushort cmd, long filas)
        {
            w.Write(token); w.Write(estado); w.Write(cmd); w.Write(filas);
        }

        static void EnvChange(TdsEscritor w, byte tipo, byte[] nuevo, byte[] viejo)
        {
            var c = new TdsEscritor();
            c.Write(tipo); c.Write(nuevo); c.Write(viejo);
            EscribirToken(w, 0xE3, c);
        }

        static void EscribirToken(TdsEscritor w, byte token, TdsEscritor cuerpo)
        {
            var b = cuerpo.Bytes();
            w.Write(token); w.Write((ushort)b.Length); w.Write(b);
        }

        // ---- types ----

        static TdsTipo TipoDe(SqlTipo t, int p, int s)
        {
            switch (t)
            {
                case SqlTipo.Int: return new TdsTipo(0x26, 4);
                case SqlTipo.BigInt: return new TdsTipo(0x26, 8);
                case SqlTipo.SmallInt: return new TdsTipo(0x26, 2);
                case SqlTipo.TinyInt: return new TdsTipo(0x26, 1);
                case SqlTipo.Bit: return new TdsTipo(0x68, 1);
                case SqlTipo.Float: return new TdsTipo(0x6D, 8);
                case SqlTipo.Real: return new TdsTipo(0x6D, 4);
                case SqlTipo.Money: return new TdsTipo(0x6E, 8);
                case SqlTipo.DateTime: return new TdsTipo(0x6F, 8);
                case SqlTipo.Date: return new TdsTipo(0x28, 3);
                case SqlTipo.UniqueIdentifier: return new TdsTipo(0x24, 16);
                case SqlTipo.VarBinary: return new TdsTipo(0xA5, 0xFFFF);
                case SqlTipo.Decimal:
                    p = Math.Max(1, Math.Min(38, p));
                    return new TdsTipo(0x6A, 17) { Precision = (byte)p, Escala = (byte)Math.Max(0, Math.Min(p, s)) };
                // Types not listed above, such as varchar, char, time or datetime2, go out as
                // nvarchar(max) text, whereas SQL Server sends each column with its own TDS type.
                default: return new TdsTipo(0xE7, 0xFFFF) { Colacion = Colacion };
            }
        }

        static SqlTipo SqlTipoDe(TdsTipo t)
        {
            switch (t.Id)
            {
                case 0x26: return t.Largo == 1 ? SqlTipo.TinyInt : t.Largo == 2 ? SqlTipo.SmallInt : t.Largo == 8 ? SqlTipo.BigInt : SqlTipo.Int;
                case 0x68: return SqlTipo.Bit;
                case 0x6D: return t.Largo == 4 ? SqlTipo.Real : SqlTipo.Float;
                case 0x6A: case 0x6C: return SqlTipo.Decimal;
                case 0x6E: return SqlTipo.Money;
                case 0x6F: case 0x2A: case 0x2B: return SqlTipo.DateTime;
                case 0x28: return SqlTipo.Date;
                case 0x24: return SqlTipo.UniqueIdentifier;
                case 0xA5: case 0xAD: case 0x22: return SqlTipo.VarBinary;
                default: return SqlTipo.NVarChar;  // char types, text, ntext, time
            }
        }

        // Fixed-length types (no length byte) and the nullable type they read as.
        static readonly Dictionary<byte, TdsTipo> Fijos = new Dictionary<byte, TdsTipo>
        {
            [0x30] = new TdsTipo(0x26, 1), [0x34] = new TdsTipo(0x26, 2), [0x38] = new TdsTipo(0x26, 4), [0x7F] = new TdsTipo(0x26, 8),
            [0x32] = new TdsTipo(0x68, 1), [0x3B] = new TdsTipo(0x6D, 4), [0x3E] = new TdsTipo(0x6D, 8), [0x7A] = new TdsTipo(0x6E, 4),
            [0x3C] = new TdsTipo(0x6E, 8), [0x3A] = new TdsTipo(0x6F, 4), [0x3D] = new TdsTipo(0x6F, 8), [0x1F] = new TdsTipo(0x26, 0),
        };

        static TdsTipo LeerTipo(TdsLector r, out bool fijo)
        {
            byte id = r.U8();
            fijo = Fijos.TryGetValue(id, out var f);
            if (fijo) return new TdsTipo(f.Id, f.Largo);
            var t = new TdsTipo(id, 0);
            switch (id)
            {
                case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: t.Largo = r.U8(); break;
                case 0x37: case 0x3F: case 0x6A: case 0x6C:
                    t.Id = (byte)(id == 0x3F || id == 0x6C ? 0x6C : 0x6A);
                    t.Largo = r.U8(); t.Precision = r.U8(); t.Escala = r.U8(); break;
                case 0x28: t.Largo = 3; break;
                case 0x29: case 0x2A: case 0x2B: t.Escala = r.U8(); break;
                case 0xA5: case 0xAD: t.Largo = r.U16(); break;
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: t.Largo = r.U16(); t.Colacion = r.Bytes(5); break;
                case 0x22: t.Largo = r.I32(); t.Largo32 = true; break;
                case 0x23: case 0x63: t.Largo = r.I32(); t.Largo32 = true; t.Colacion = r.Bytes(5); break;
                default: throw new NotSupportedException("stand-in: parameter TDS type 0x" + id.ToString("X2") + " not supported");
            }
            return t;
        }

        static object LeerValor(TdsLector r, TdsTipo t, bool fijo)
        {
            byte[] b;
            if (t.Plp)
            {
                if (r.U64() == ulong.MaxValue) return null;
                var ms = new MemoryStream();
                for (uint n; (n = r.U32()) != 0;) ms.Write(r.Bytes((int)n), 0, (int)n);
                b = ms.ToArray();
            }
            else if (t.Largo32) { int n = r.I32(); if (n == -1) return null; b = r.Bytes(n); }
            else if (t.Id == 0xA5 || t.Id == 0xA7 || t.Id == 0xAD || t.Id == 0xAF || t.Id == 0xE7 || t.Id == 0xEF)
            {
                int n = r.U16(); if (n == 0xFFFF) return null; b = r.Bytes(n);
            }
            else { int n = fijo ? t.Largo : r.U8(); if (n == 0) return null; b = r.Bytes(n); }
            switch (t.Id)
            {
                case 0x26: return b.Length == 1 ? b[0] : b.Length == 2 ? BitConverter.ToInt16(b, 0) : b.Length == 4 ? BitConverter.ToInt32(b, 0) : (object)BitConverter.ToInt64(b, 0);
                case 0x68: return b[0] != 0;
                case 0x6D: return b.Length == 4 ? BitConverter.ToSingle(b, 0) : (object)BitConverter.ToDouble(b, 0);
                case 0x6A: case 0x6C: return LeerDecimal(b, t.Escala);
                case 0x6E: return b.Length == 4 ? BitConverter.ToInt32(b, 0) / 10000m : (((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4)) / 10000m;
                case 0x6F:
                    if (b.Length == 4) return Base1900.AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2));
                    return Base1900.AddDays(BitConverter.ToInt32(b, 0)).AddTicks((BitConverter.ToUInt32(b, 4) * 100000L + 1) / 3);
                case 0x28: return DateTime.MinValue.AddDays(Entero(b, 0, 3));
                case 0x29: return new TimeSpan(Entero(b, 0, b.Length) * Pot10(7 - t.Escala)).ToString("c");
                case 0x2A: case 0x2B:
                    {
                        int lt = LargoHora(t.Escala);
                        var dt = DateTime.MinValue.AddDays(Entero(b, lt, 3)).AddTicks(Entero(b, 0, lt) * Pot10(7 - t.Escala));
                        return t.Id == 0x2B ? dt.AddMinutes(BitConverter.ToInt16(b, lt + 3)) : dt;
                    }
                case 0x24: return new Guid(b);
                case 0xE7: case 0xEF: case 0x63: return Encoding.Unicode.GetString(b);
                case 0xA7: case 0xAF: case 0x23: return Ansi.GetString(b);
                default: return b;  // binary, varbinary, image
            }
        }

        static void EscribirTipo(TdsEscritor w, TdsTipo t)
        {
            w.Write(t.Id);
            switch (t.Id)
            {
                case 0x6A: case 0x6C: w.Write((byte)t.Largo); w.Write(t.Precision == 0 ? (byte)38 : t.Precision); w.Write(t.Escala); break;
                case 0x28: break;
                case 0x29: case 0x2A: case 0x2B: w.Write(t.Escala); break;
                case 0xA5: case 0xAD: w.Write((ushort)t.Largo); break;
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: w.Write((ushort)t.Largo); w.Write(t.Colacion ?? Colacion); break;
                default: w.Write((byte)t.Largo); break;
            }
        }

        /// <summary>The value as the CLR type EscribirValor writes for t, or null (NULL) when it does not convert.</summary>
        static object Normalizar(TdsTipo t, object v)
        {
            if (v == null || v is DBNull) return null;
            try
            {
                switch (t.Id)
                {
                    case 0x26:
                        long l = v is string s0 ? long.Parse(s0.Trim(), Inv) : Convert.ToInt64(v, Inv);
                        return t.Largo == 1 ? checked((byte)l) : t.Largo == 2 ? checked((short)l) : t.Largo == 4 ? checked((int)l) : (object)l;
                    case 0x68:
                        if (v is string s1) return s1.Trim() == "1" || (s1.Trim() != "0" && bool.Parse(s1.Trim()));
                        return Convert.ToBoolean(v, Inv);
                    case 0x6D:
                        double d = v is string s2 ? double.Parse(s2, NumberStyles.Float, Inv) : Convert.ToDouble(v, Inv);
                        return t.Largo == 4 ? (float)d : (object)d;
                    case 0x6A: case 0x6C: case 0x6E:
                        decimal m = v is string s3 ? decimal.Parse(s3, NumberStyles.Float, Inv) : Convert.ToDecimal(v, Inv);
                        if (t.Id != 0x6E) return m;
                        m = Math.Round(m, 4, MidpointRounding.AwayFromZero);
                        long u = decimal.ToInt64(m * 10000);
                        if (t.Largo == 4) checked { u = (int)u; }
                        return m;
                    case 0x6F: case 0x28: case 0x2A: case 0x2B:
                        DateTime dt = v is DateTime x ? x : v is DateTimeOffset o ? o.DateTime
                            : v is string s4 ? DateTime.Parse(s4, Inv, DateTimeStyles.AllowWhiteSpaces) : Convert.ToDateTime(v, Inv);
                        // A datetime outside the range the chosen width can carry is sent as NULL
                        // instead of raising the out-of-range error SQL Server gives.
                        if (t.Id == 0x6F && (t.Largo == 4 ? dt < Base1900 || dt >= new DateTime(2079, 6, 7) : dt.Year < 1753)) return null;
                        return dt;
                    case 0x29:
                        return v is TimeSpan ts ? ts : v is DateTime y ? y.TimeOfDay : TimeSpan.Parse(v.ToString(), Inv);
                    case 0x24:
                        return v is Guid g ? g : v is byte[] gb ? new Guid(gb) : Guid.Parse(v.ToString());
                    case 0xA5: case 0xAD: case 0x22:
                        var bytes = v is byte[] bb ? bb : v is Guid g2 ? g2.ToByteArray() : v is string s5 ? Encoding.Unicode.GetBytes(s5) : null;
                        return bytes != null && !t.Plp && !t.Largo32 && bytes.Length > t.Largo ? bytes.Take(t.Largo).ToArray() : bytes;
                    default:
                        string str = v is string s6 ? s6 : v is DateTime z ? z.ToString(z.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss.fff", Inv)
                            : v is bool bo ? (bo ? "1" : "0") : v is double db ? db.ToString("R", Inv) : v is float fl ? fl.ToString("R", Inv)
                            : v is Guid g3 ? g3.ToString().ToUpperInvariant() : v is byte[] bs ? "0x" + BitConverter.ToString(bs).Replace("-", "")
                            : Convert.ToString(v, Inv);
                        int max = t.Plp || t.Largo32 ? int.MaxValue : (t.Id == 0xE7 || t.Id == 0xEF ? t.Largo / 2 : t.Largo);
                        return str.Length > max ? str.Substring(0, max) : str;
                }
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                // A value that does not convert to the column type is sent as NULL, unlike SQL
                // Server, which raises a conversion error for it.
                return null;
            }
        }

        /// <summary>Writes a value already normalized for t (null = the type's NULL).</summary>
        static void EscribirValor(TdsEscritor w, TdsTipo t, object v)
        {
            if (t.Plp || t.Id == 0xA5 || t.Id == 0xA7 || t.Id == 0xAD || t.Id == 0xAF || t.Id == 0xE7 || t.Id == 0xEF)
            {
                byte[] b = v == null ? null : v is byte[] x ? x : (t.Id == 0xE7 || t.Id == 0xEF ? Encoding.Unicode : Ansi).GetBytes((string)v);
                if (!t.Plp) { w.Write((ushort)(b == null ? 0xFFFF : b.Length)); if (b != null) w.Write(b); return; }
                if (b == null) { w.Write(ulong.MaxValue); return; }
                w.Write((ulong)b.Length);
                if (b.Length > 0) { w.Write(b.Length); w.Write(b); }
                w.Write(0u);
                return;
            }
            if (v == null) { w.Write((byte)0); return; }
            switch (t.Id)
            {
                case 0x26: w.Write((byte)t.Largo); if (v is byte b1) w.Write(b1); else if (v is short b2) w.Write(b2); else if (v is int b4) w.Write(b4); else w.Write((long)v); break;
                case 0x68: w.Write((byte)1); w.Write((bool)v ? (byte)1 : (byte)0); break;
                case 0x6D: w.Write((byte)t.Largo); if (v is float f) w.Write(f); else w.Write((double)v); break;
                case 0x6A: case 0x6C: EscribirDecimal(w, (decimal)v, t.Escala); break;
                case 0x6E:
                    long mo = decimal.ToInt64((decimal)v * 10000);
                    w.Write((byte)t.Largo);
                    if (t.Largo == 4) w.Write((int)mo); else { w.Write((int)(mo >> 32)); w.Write((uint)mo); }
                    break;
                case 0x6F:
                    {
                        var dt = (DateTime)v;
                        int dias = (dt.Date - Base1900).Days;
                        if (t.Largo == 4)
                        {
                            int min = (int)Math.Round(dt.TimeOfDay.TotalMinutes);
                            if (min >= 1440) { dias++; min -= 1440; }
                            w.Write((byte)4); w.Write((ushort)dias); w.Write((ushort)min);
                        }
                        else
                        {
                            long t300 = (dt.TimeOfDay.Ticks * 3 + 50000) / 100000;
                            if (t300 >= 25920000) { dias++; t300 -= 25920000; }
                            w.Write((byte)8); w.Write(dias); w.Write((uint)t300);
                        }
                        break;
                    }
                case 0x28: w.Write((byte)3); EscribirEntero(w, (((DateTime)v).Date - DateTime.MinValue).Days, 3); break;
                case 0x29: { int lt = LargoHora(t.Escala); w.Write((byte)lt); EscribirEntero(w, ((TimeSpan)v).Ticks / Pot10(7 - t.Escala), lt); break; }
                case 0x2A: case 0x2B:
                    {
                        var dt = (DateTime)v;
                        int lt = LargoHora(t.Escala);
                        w.Write((byte)(lt + (t.Id == 0x2B ? 5 : 3)));
                        EscribirEntero(w, dt.TimeOfDay.Ticks / Pot10(7 - t.Escala), lt);
                        EscribirEntero(w, (dt.Date - DateTime.MinValue).Days, 3);
                        // The time zone offset is always written as zero, so a datetimeoffset
                        // output parameter loses its offset, which SQL Server keeps.
                        if (t.Id == 0x2B) w.Write((short)0);
                        break;
                    }
                case 0x24: w.Write((byte)16); w.Write(((Guid)v).ToByteArray()); break;
                default: throw new NotSupportedException("stand-in: cannot send TDS type 0x" + t.Id.ToString("X2"));
            }
        }

        static void EscribirDecimal(TdsEscritor w, decimal d, int escala)
        {
            d = Math.Round(d, Math.Min(escala, 28), MidpointRounding.AwayFromZero);
            d += new decimal(0, 0, 0, false, (byte)Math.Min(escala, 28));  // the scale becomes at least Min(escala, 28)
            int[] b = decimal.GetBits(d);
            var m = new uint[] { (uint)b[0], (uint)b[1], (uint)b[2], 0 };
            for (int sc = (b[3] >> 16) & 0xFF; sc < escala; sc++)
            {
                ulong acarreo = 0;
                for (int i = 0; i < 4; i++) { ulong x = (ulong)m[i] * 10 + acarreo; m[i] = (uint)x; acarreo = x >> 32; }
            }
            w.Write((byte)17); w.Write((byte)(b[3] < 0 ? 0 : 1));
            foreach (var x in m) w.Write(x);
        }

        static decimal LeerDecimal(byte[] b, int escala)
        {
            var m = new uint[4];
            for (int i = 0; i < (b.Length - 1) / 4; i++) m[i] = BitConverter.ToUInt32(b, 1 + 4 * i);
            while ((m[3] != 0 || escala > 28) && escala > 0)  // too many digits for decimal: drop the last ones
            {
                ulong resto = 0;
                for (int i = 3; i >= 0; i--) { ulong x = (resto << 32) | m[i]; m[i] = (uint)(x / 10); resto = x % 10; }
                escala--;
            }
            // Values that need more than the 28 or 29 digits of a .NET decimal lose their last
            // fraction digits above and are rejected here, whereas SQL Server accepts up to 38
            // digits.
            if (m[3] != 0) throw new NotSupportedException("stand-in: decimal parameter out of range");
            return new decimal((int)m[0], (int)m[1], (int)m[2], b[0] == 0, (byte)escala);
        }

        static int LargoHora(int escala) => escala <= 2 ? 3 : escala <= 4 ? 4 : 5;
        static long Pot10(int n) { long p = 1; while (n-- > 0) p *= 10; return p; }
        static long Entero(byte[] b, int desde, int n) { long v = 0; for (int i = n - 1; i >= 0; i--) v = (v << 8) | b[desde + i]; return v; }
        static void EscribirEntero(TdsEscritor w, long v, int n) { for (int i = 0; i < n; i++) w.Write((byte)(v >> (8 * i))); }
    }

    /// <summary>A TDS TYPE_INFO: type byte, max length, precision/scale, collation.</summary>
    class TdsTipo
    {
        public byte Id, Precision, Escala;
        public int Largo;
        public bool Largo32;     // text, ntext, image (4-byte lengths)
        public byte[] Colacion;
        public TdsTipo(byte id, int largo) { Id = id; Largo = largo; }
        public bool Plp => Largo == 0xFFFF && (Id == 0xA5 || Id == 0xA7 || Id == 0xAD || Id == 0xAF || Id == 0xE7 || Id == 0xEF);
    }

    class TdsEscritor : BinaryWriter
    {
        public TdsEscritor() : base(new MemoryStream()) { }
        public void BVar(string s) { s = s ?? ""; Write((byte)s.Length); Write(Encoding.Unicode.GetBytes(s)); }
        public void UsVar(string s) { s = s ?? ""; Write((ushort)s.Length); Write(Encoding.Unicode.GetBytes(s)); }
        public byte[] Bytes() { Flush(); return ((MemoryStream)BaseStream).ToArray(); }
        public static byte[] BVarBytes(string s) { var w = new TdsEscritor(); w.BVar(s); return w.Bytes(); }
    }

    class TdsLector
    {
        public readonly byte[] D;
        public int P;
        public TdsLector(byte[] d) { D = d; }
        public bool Fin => P >= D.Length;
        public byte U8() => D[P++];
        public ushort U16() { var v = BitConverter.ToUInt16(D, P); P += 2; return v; }
        public int I32() { var v = BitConverter.ToInt32(D, P); P += 4; return v; }
        public uint U32() { var v = BitConverter.ToUInt32(D, P); P += 4; return v; }
        public ulong U64() { var v = BitConverter.ToUInt64(D, P); P += 8; return v; }
        public byte[] Bytes(int n) { var b = new byte[n]; Buffer.BlockCopy(D, P, b, 0, n); P += n; return b; }
        public string Uni(int chars) { var s = Encoding.Unicode.GetString(D, P, chars * 2); P += chars * 2; return s; }
        /// <summary>Skips ALL_HEADERS (transaction descriptor etc.) of a batch, RPC or TM request.</summary>
        public void SaltarCabeceras() { if (D.Length >= 4) { int n = BitConverter.ToInt32(D, 0); if (n >= 4 && n <= D.Length) P = n; } }
    }
}
