// Stand-in for SQL Server (not the real product): the command-line host. It builds the T-SQL engine over SQLite,
// runs the schema scripts, and serves TDS on 127.0.0.1 until stdin closes (when it is a pipe or a terminal),
// Ctrl+C or process exit.
//   SqlServerStandIn [--port N] [--db file.sqlite] [--schema file.sql]... [--instance NAME]
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            // Defaults to port 14330, where a default SQL Server instance listens on 1433.
            int puerto = 14330;
            string db = null, instancia = null;
            var esquemas = new List<string>();
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "--port": puerto = int.Parse(args[++i]); break;
                        case "--db": db = args[++i]; break;
                        case "--schema": esquemas.Add(args[++i]); break;
                        case "--instance": instancia = args[++i]; break;
                        default: throw new ArgumentException("unknown option " + args[i]);
                    }
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine("usage: SqlServerStandIn [--port N] [--db file.sqlite] [--schema file.sql]... [--instance NAME]");
                return 2;
            }
            try
            {
                // Without --db the engine keeps its data in memory, so it is gone when the process
                // ends, unlike a SQL Server database.
                using (var motor = new TSqlEngine(db))
                {
                    foreach (var f in esquemas)
                    {
                        try { motor.EjecutarScript(File.ReadAllText(f)); }
                        catch (Exception e) { Console.Error.WriteLine("stand-in: schema " + f + ": " + e.Message); throw; }
                    }
                    using (var servidor = new TdsServer(() => motor.AbrirSesion(), puerto, instancia))
                    {
                        var fin = new ManualResetEvent(false);
                        Console.CancelKeyPress += (s, e) => { e.Cancel = true; fin.Set(); };
                        AppDomain.CurrentDomain.ProcessExit += (s, e) => fin.Set();
                        servidor.Iniciar();
                        Console.WriteLine("listening on 127.0.0.1:" + puerto);
                        Console.Out.Flush();
                        if (VigilarEntrada())
                            new Thread(() =>
                            {
                                try { var s = Console.OpenStandardInput(); var b = new byte[256]; while (s.Read(b, 0, b.Length) > 0) { } } catch { }
                                fin.Set();
                            }) { IsBackground = true, Name = "stdin" }.Start();
                        fin.WaitOne();
                    }
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("stand-in: " + e);
                return 1;
            }
        }

        [DllImport("libc", SetLastError = true)]
        static extern IntPtr readlink(string ruta, byte[] buf, IntPtr tam);

        /// <summary>Whether stdin's end means "stop": a pipe, socket or terminal, not /dev/null or a file.</summary>
        static bool VigilarEntrada()
        {
            try
            {
                var b = new byte[512];
                long n = (long)readlink("/proc/self/fd/0", b, (IntPtr)b.Length);
                if (n <= 0) return false;
                var destino = Encoding.UTF8.GetString(b, 0, (int)n);
                return destino.StartsWith("pipe:") || destino.StartsWith("socket:") || destino.StartsWith("/dev/pts/") || destino.StartsWith("/dev/tty");
            }
            catch { return false; }
        }
    }
}
