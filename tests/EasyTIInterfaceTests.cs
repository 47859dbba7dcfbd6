/*
 * Runs the easyTIInterface commands that need no gateway, each as its own process through
 * LaufEasyTI. Every test works in a fresh temporary folder from NeuerOrdner and checks the exit
 * code, standard output and standard error. Some tests build their inputs on the fly: a
 * Windows-1252 pair file, self-signed certificates from Zertifikat, and a one-shot TLS server on a
 * loopback port. Relative file names in the arguments resolve against that folder, because Lauf
 * sets it as the process's working directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Xunit;
using static Praxis.Tests.Hilfen;

namespace Praxis.Tests
{
    /// <summary>
    /// Die Befehle von easyTIInterface, die kein Gateway brauchen.
    /// </summary>
    public class EasyTIInterfaceTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets its own folder and fixed
        /// names like "a.json" never collide.
        /// </summary>
        readonly string ordner = NeuerOrdner();

        [Fact]
        public void GibIPAdressV4_loest_localhost_auf()
        {
            var r = LaufEasyTI(ordner, "GibIPAdressV4", "-Hostname", "localhost");
            Assert.Equal((0, "127.0.0.1"), (r.Rc, r.Aus));
        }

        [Fact]
        public void CreateJsonFile_und_JsonFileAuslese_tauschen_Paare_mit_Umlauten()
        {
            // Code page 1252 is already available here because the field initializer called into
            // Hilfen, whose static constructor registers the code-page provider.
            var ansi = Encoding.GetEncoding(1252);
            // The pair file holds key and value alternately, each ending in a NUL, with the last
            // entry having an empty value. The round trip at the end requires JsonFileAuslese to
            // reproduce these bytes exactly, including the empty "Leer" entry.
            byte[] paare = ansi.GetBytes("Name\0Müller\0Betrag\012 €\0Leer\0\0");
            File.WriteAllBytes(Path.Combine(ordner, "ein.txt"), paare);
            Assert.Equal(0, LaufEasyTI(ordner, "CreateJsonFile", "-AssoArrayTmpFileWin", "ein.txt", "-JsonFileWin", "a.json").Rc);
            var json = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(ordner, "a.json")));
            Assert.Equal(("Müller", "12 €", ""), ((string)json["Name"], (string)json["Betrag"], (string)json["Leer"]));

            Assert.Equal(0, LaufEasyTI(ordner, "JsonFileAuslese", "-JsonFileWin", "a.json", "-AssoArrayTmpFileWin", "aus.txt").Rc);
            Assert.Equal(paare, File.ReadAllBytes(Path.Combine(ordner, "aus.txt")));
        }

        [Fact]
        public void ErmittleHerausgeber_nennt_den_Namen_aus_dem_Zertifikat()
        {
            File.WriteAllBytes(Path.Combine(ordner, "s.cer"), Zertifikat("Praxissoftware Signatur").Export(X509ContentType.Cert));
            var r = LaufEasyTI(ordner, "CheckCodeSignature2.ErmittleHerausgeber", "-exefileWin", "s.cer");
            Assert.Equal((0, "Praxissoftware Signatur"), (r.Rc, r.Aus));
        }

        [Fact]
        public void LiesKonnektorServerCertAus_speichert_das_Serverzertifikat()
        {
            var zert = Zertifikat("konnektor.local");
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            // The server side runs on a pool thread. It accepts one connection, completes the TLS
            // handshake with the self-signed certificate, reads the request and answers with an
            // empty 200 response that closes the connection.
            var bedienen = Task.Run(() =>
            {
                using var tcp = server.AcceptTcpClient();
                using var ssl = new SslStream(tcp.GetStream());
                ssl.AuthenticateAsServer(zert);
                // A single read of up to 4096 bytes consumes the request so the reply can follow
                // it.
                ssl.Read(new byte[4096]);
                ssl.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
            });
            // Binding to port 0 lets the system pick a free port, and the real port is read back
            // here for the URL.
            int port = ((IPEndPoint)server.LocalEndpoint).Port;
            var r = LaufEasyTI(ordner, "KonEinstellungen.LiesKonnektorServerCertAus", "-url", $"https://127.0.0.1:{port}/", "-ServerCertFileWin", "k.cer");
            // The 10-second limit makes a stuck handshake fail the test instead of hanging it. The
            // listener is stopped only after the server task has finished.
            Assert.True(bedienen.Wait(10000));
            server.Stop();
            Assert.Equal(0, r.Rc);
            Assert.Equal(zert.RawData, File.ReadAllBytes(Path.Combine(ordner, "k.cer")));
            // Builds the expected fingerprint as uppercase hex pairs separated by spaces, so bytes
            // 0xAB 0x01 give "AB 01". The assertion also requires a space after the last pair.
            string sha = string.Join(" ", Convert.ToHexString(SHA256.HashData(zert.RawData)).Chunk(2).Select(c => new string(c)));
            Assert.Contains("Subject: CN=konnektor.local|SHA256: " + sha + " ", r.Aus);
        }

        [Fact]
        public void ClientZertifikatGueltigkeit_liest_das_Ablaufdatum_und_braucht_das_Passwort()
        {
            File.WriteAllBytes(Path.Combine(ordner, "c.p12"), Zertifikat("Client").Export(X509ContentType.Pkcs12, "pin123"));
            var r = LaufEasyTI(ordner, "KonEventService.ClientZertifikatGueltigkeit", "-ZertFile", "c.p12", "-ZertPassw", "pin123");
            // The output is trimmed of its line break. The expected day is the end of the validity
            // window set in Zertifikat, written as day.month.year.
            Assert.Equal((0, "30.06.2031"), (r.Rc, r.Aus.Trim()));
            var f = LaufEasyTI(ordner, "KonEventService.ClientZertifikatGueltigkeit", "-ZertFile", "c.p12", "-ZertPassw", "falsch");
            Assert.Equal(1, f.Rc);
            // A wrong PKCS#12 password must surface as exit code 1, with the generic exception
            // text on standard error.
            Assert.Contains("Ausnahme in easyTIInterface", f.Err);
        }

        [Fact]
        public void Test_ohne_und_unbekannter_Befehl()
        {
            var t = LaufEasyTI(ordner, "test");
            Assert.Equal(0, t.Rc);
            // The test command prints how it splits a fixed sample command line, with the parts
            // joined by '|'. The value containing spaces must stay a single part.
            Assert.Contains("SplitArgs: test|-Name|Wert mit Leerzeichen|-ZeigStackTrace|1", t.Aus);
            // Running with no arguments at all must also end with exit code 1.
            Assert.Equal(1, LaufEasyTI(ordner).Rc);
            var u = LaufEasyTI(ordner, "Gibtsnicht");
            Assert.Equal(1, u.Rc);
            Assert.Contains("unbekannter Befehl:", u.Err);
        }

        [Fact]
        public void PatientNeuAnlegen_prueft_die_KVNR_vor_dem_Login()
        {
            // The gateway URL points to loopback port 9. The number is one digit shorter than
            // those accepted in GatewayTests, and the command must reject it before any login
            // attempt.
            var r = LaufEasyTI(ordner, "PatientNeuAnlegen", "-PVersNummer", "A12345678", "-easyTIBasisUrl", "http://127.0.0.1:9");
            Assert.Equal(1, r.Rc);
            Assert.Contains("PatientNeuAnlegen:Ungültige Patientennummer: A12345678", r.Err);
        }
    }
}
