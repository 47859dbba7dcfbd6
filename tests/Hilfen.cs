/*
 * These helpers are shared by all test classes. They start the built programs with dotnet in a
 * chosen working folder and capture the exit code and both output streams. They also start and
 * stop the external server scripts, and create temporary folders, free ports and self-signed
 * certificates. Output is decoded as Windows-1252, which the static constructor makes available
 * before any helper runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace Praxis.Tests
{
    /// <summary>
    /// Holds the exit code, standard output and standard error of one program run.
    /// </summary>
    public record Ergebnis(int Rc, string Aus, string Err);

    /// <summary>
    /// Startet die gebauten Programme als Prozess und liest ihre Ausgabe als Codepage 1252.
    /// </summary>
    public static class Hilfen
    {
        static Hilfen()
        {
            // Without this registration, Encoding.GetEncoding(1252) throws on .NET Core.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public static Ergebnis LaufTalmeFen(string ordner, params string[] args) => Lauf("TalmeFen.dll", ordner, args);

        public static Ergebnis LaufEasyTI(string ordner, params string[] args) => Lauf("easyTIInterface.dll", ordner, args);

        public static Ergebnis Lauf(string dll, string ordner, params string[] args)
        {
            using var p = Start(dll, ordner, args);
            // Standard error is read asynchronously while standard output is read to the end.
            // Reading both synchronously one after the other could block once the program fills
            // the pipe nobody is reading.
            var err = p.StandardError.ReadToEndAsync();
            string aus = p.StandardOutput.ReadToEnd();
            // WaitForExit after the reads ensures ExitCode is available.
            p.WaitForExit();
            return new Ergebnis(p.ExitCode, aus, err.Result);
        }

        public static Process Start(string dll, string ordner, params string[] args)
        {
            var psi = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = ordner,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.GetEncoding(1252),
                StandardErrorEncoding = Encoding.GetEncoding(1252)
            };
            // The program path is absolute in the test output folder, while relative arguments
            // resolve against ordner.
            psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, dll));
            // ArgumentList passes each argument as one item, so values containing spaces or '|'
            // need no quoting.
            foreach (var a in args)
                psi.ArgumentList.Add(a);
            return Process.Start(psi);
        }

        /// <summary>
        /// Führt ein Startskript aus dem Testordner (mail/start.sh, ldap/start.sh) mit bash aus und wartet auf sein Ende.
        /// </summary>
        public static void Skript(string skript, params string[] args)
        {
            var psi = new ProcessStartInfo("bash");
            psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, skript));
            foreach (var a in args)
                psi.ArgumentList.Add(a);
            using var p = Process.Start(psi);
            p.WaitForExit();
        }

        /// <summary>
        /// Beendet die Prozesse, deren Nummern in der Datei stehen.
        /// </summary>
        public static void Beende(string pidDatei)
        {
            // The file holds process numbers separated by spaces; empty entries from repeated
            // spaces are skipped.
            foreach (var pid in File.ReadAllText(pidDatei).Split(' ', StringSplitOptions.RemoveEmptyEntries))
                Process.GetProcessById(int.Parse(pid)).Kill();
        }

        public static string NeuerOrdner()
        {
            // A GUID in "N" format gives 32 hex characters without hyphens, which makes each
            // folder name unique.
            string o = Path.Combine(Path.GetTempPath(), "praxis-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(o);
            return o;
        }

        public static int FreierPort()
        {
            // Binding to port 0 lets the system choose a free port. It is released again before
            // returning so the caller can bind it.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static void WarteAufPort(int port)
        {
            // Tries up to 300 times with 100 ms pauses, about 30 seconds in total, before
            // throwing.
            for (int i = 0; i < 300; i++)
            {
                try
                {
                    using var c = new TcpClient();
                    c.Connect(IPAddress.Loopback, port);
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new TimeoutException("Port " + port + " antwortet nicht");
        }

        public static X509Certificate2 Zertifikat(string name, params X509Extension[] erweiterungen)
        {
            // Every call creates a fresh 2048-bit RSA key, with the subject set to "CN=" plus the
            // name.
            var anfrage = new CertificateRequest("CN=" + name, RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            foreach (var e in erweiterungen)
                anfrage.CertificateExtensions.Add(e);
            // The validity window is fixed. ClientZertifikatGueltigkeit compares its output
            // against the end of this window.
            return anfrage.CreateSelfSigned(new DateTimeOffset(2026, 1, 1, 0, 0, 0, TimeSpan.Zero), new DateTimeOffset(2031, 6, 30, 12, 0, 0, TimeSpan.Zero));
        }
    }
}
