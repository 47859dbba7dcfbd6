/*
 * Routes all program output through two delegates, which either write straight to the console (exe
 * mode) or append to in-memory strings (DLL mode), so the same command code serves both hosts. One
 * of the Init methods must run before any Write call, since the delegates are null until then.
 */
using System;

namespace mitaVex

{
    internal static class Ausgabe
    {
        private delegate void AusgabeCallback(string s);
        static AusgabeCallback stdoutCB;
        static AusgabeCallback stderrCB;
        static string stdoutPuffer;
        static string stderrPuffer;
        static bool AusgabeArtIstExe;


        public static void InitFuerExe()
        {
            stdoutCB = (Console.Write);
            stderrCB = (Console.Error.Write);
            AusgabeArtIstExe = true;
        }

        public static void InitFuerDLL()
        {
            // Resetting both buffers here means each DLL call starts with empty captured output
            // instead of the previous call's text.
            stdoutPuffer = "";
            stderrPuffer = "";
            stdoutCB = (x => { stdoutPuffer = stdoutPuffer + x; });
            stderrCB = (x => { stderrPuffer = stderrPuffer + x; });
            AusgabeArtIstExe = false;
        }


        internal static void Write(string v)
        {
            stdoutCB(v);
        }

        internal static void ErrorWrite(string v)
        {
            stderrCB(v);
        }

        internal static void ErrorWriteLine(string v)
        {
            ErrorWrite(v + Environment.NewLine);
        }

        internal static string GetStdErr()
        {
            return stderrPuffer;
        }

        internal static string GetStdOut()
        {
            return stdoutPuffer;
        }

        internal static bool GetAusgabeArtIstExe()
        {
            return AusgabeArtIstExe;
        }

        internal static void WriteLine(string v)
        {
            Write(v + Environment.NewLine);
        }
    }
}
