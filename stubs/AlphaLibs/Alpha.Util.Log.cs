// Stand-in for the maker's Alpha.Util.Log library (not the real one): writes each line to
// standard error and never throws.
using System;

namespace Alpha.Util.Log
{
    public static class Logger
    {
        public static void Error(string mensaje)
        {
            Escribir("ERROR", mensaje);
        }

        public static void Error(string mensaje, Exception error)
        {
            Escribir("ERROR", mensaje + (error == null ? "" : " - " + error.Message));
        }

        internal static void Escribir(string nivel, string mensaje)
        {
            try { Console.Error.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + nivel + " " + mensaje); }
            catch { }
        }
    }

    public class MyLog
    {
        private static readonly MyLog _log = new MyLog();

        public static MyLog getLog()
        {
            return _log;
        }

        public void Debug(string mensaje)
        {
            if (Environment.GetEnvironmentVariable("ALPHA_LOG_DEBUG") != null)
                Logger.Escribir("DEBUG", mensaje);
        }
    }
}
