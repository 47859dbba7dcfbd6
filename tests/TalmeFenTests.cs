/*
 * Runs the TalmeFen commands that need no mail server. They read parts, headers and attachments of
 * .eml files, unpack signed data, read a Telematik-ID from a certificate, draw a PDF417 barcode,
 * transfer over HTTP, search LDAP and wrap commands in COM-style classes. Inputs are built in a
 * fresh folder per test: SchreibeMail writes a multipart mail with MimeKit, certificates come from
 * Zertifikat, and small HTTP and LDAP servers run on free loopback ports. Several tests also
 * require exit code 1 with a specific error text for bad input.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using MimeKit;
using Org.BouncyCastle.Asn1;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.PDF417;
using static Praxis.Tests.Hilfen;

namespace Praxis.Tests
{
    public class TalmeFenTests
    {
        readonly string ordner = NeuerOrdner();

        /// <summary>
        /// Eine Mail mit Text, HTML, einem Dateianhang und einer angehängten Mail.
        /// </summary>
        string SchreibeMail(string name)
        {
            // The inner message becomes the second attachment, as a MessagePart that can be saved
            // as its own .eml.
            var innen = new MimeMessage();
            innen.Subject = "Innen";
            innen.Body = new TextPart("plain") { Text = "innerer Text" };
            var bb = new BodyBuilder { TextBody = "Hallo äöü €", HtmlBody = "<p>Grüße</p>" };
            // The first attachment is a plain file, so the listing gives it index 1.
            bb.Attachments.Add("befund.txt", Encoding.ASCII.GetBytes("Befund 42"));
            bb.Attachments.Add(new MessagePart { Message = innen, ContentDisposition = new ContentDisposition(ContentDisposition.Attachment) { FileName = "weiter.eml" } });
            // A fixed UTC date lets the GetMailHeaders output be compared exactly.
            var m = new MimeMessage { Subject = "Betreff äöü", Body = bb.ToMessageBody(), Date = new DateTimeOffset(2026, 12, 1, 9, 30, 0, TimeSpan.Zero) };
            m.From.Add(new MailboxAddress("Praxis", "praxis@example.org"));
            m.To.Add(new MailboxAddress("", "kasse@example.org"));
            m.Headers.Add("X-KIM-Dienstkennung", "eAU;Einreichung;V1.0");
            string datei = Path.Combine(ordner, name);
            m.WriteTo(datei);
            return datei;
        }

        [Fact]
        public void GetMailText_gibt_jeden_Teil_aus_und_lehnt_Unbekanntes_ab()
        {
            string mail = SchreibeMail("m.eml");
            // This local helper returns only the standard output for one part name.
            string Teil(string t) => LaufTalmeFen(ordner, "GetMailText", "-FilenameWin", mail, "-BodyTypeToGet", t).Aus;
            Assert.Contains("Hallo äöü €", Teil("TextBody"));
            Assert.Contains("<p>Grüße</p>", Teil("HtmlBody"));
            // From is printed with its display name in quotes; To has no name, so only the address
            // appears.
            Assert.Equal("\"Praxis\" <praxis@example.org>", Teil("From"));
            Assert.Equal("kasse@example.org", Teil("To"));
            Assert.Equal("Betreff äöü", Teil("Subject"));
            // The Headers output puts each name and its value on separate lines.
            Assert.Contains("X-KIM-Dienstkennung" + Environment.NewLine + "eAU;Einreichung;V1.0", Teil("Headers"));

            // An unknown part name must fail with exit code 1.
            var r = LaufTalmeFen(ordner, "GetMailText", "-FilenameWin", mail, "-BodyTypeToGet", "Anhang");
            Assert.Equal(1, r.Rc);
            Assert.Contains("BodyTypeToGet ungültig", r.Err);
        }

        [Fact]
        public void GetMailHeaders_schreibt_eine_Zeile_je_Mail_und_meldet_fehlende()
        {
            // Der Befehl verbindet Ordner und Name mit '\': unter Linux ein Dateiname.
            SchreibeMail("post\\m1.eml");
            // The list file names one existing mail and one missing one.
            File.WriteAllLines(Path.Combine(ordner, "liste.txt"), new[] { "m1.eml", "fehlt.eml" });
            var r = LaufTalmeFen(ordner, "GetMailHeaders", "-emlOrdnerWin", "post", "-FilenameListFileWin", "liste.txt", "-AusgabeListFileWin", "aus.txt");
            Assert.Equal(0, r.Rc);
            var zeilen = File.ReadAllLines(Path.Combine(ordner, "aus.txt"), Encoding.GetEncoding(1252));
            // Each list entry gives one '|' line: path, subject, date, sender, recipient and the
            // service header. Here the sender appears without quotes, unlike in GetMailText.
            Assert.Equal("post\\m1.eml|Betreff äöü|01.12.2026 09:30:00|Praxis <praxis@example.org>|kasse@example.org|eAU;Einreichung;V1.0", zeilen[0]);
            // A missing file still produces a line, with an error text that begins with the path;
            // the exit code stays 0.
            Assert.StartsWith("post\\fehlt.eml|post\\fehlt.eml ", zeilen[1]);
        }

        [Fact]
        public void Anhaenge_werden_gelistet_und_gespeichert()
        {
            string mail = SchreibeMail("m.eml");
            var liste = LaufTalmeFen(ordner, "GetMailAnhangListe", "-emlFileWin", mail);
            // The listing shows a 1-based index, a type letter (A for a file, M for an attached
            // message) and the file name, one attachment per line.
            Assert.Equal("1|A|befund.txt" + Environment.NewLine + "2|M|weiter.eml" + Environment.NewLine, liste.Aus);

            Assert.Equal(0, LaufTalmeFen(ordner, "SpeichereMailAnhang", "-emlFileWin", mail, "-AnhangIndex", "1", "-ZielDateinameWin", "a1").Rc);
            Assert.Equal("Befund 42", File.ReadAllText(Path.Combine(ordner, "a1")));
            Assert.Equal(0, LaufTalmeFen(ordner, "SpeichereMailAnhang", "-emlFileWin", mail, "-AnhangIndex", "2", "-ZielDateinameWin", "a2").Rc);
            // Index 2 saves the attached message, which loads back as a mail with the inner
            // subject.
            Assert.Equal("Innen", MimeMessage.Load(Path.Combine(ordner, "a2")).Subject);

            // Index 3 lies past the two attachments.
            var r = LaufTalmeFen(ordner, "SpeichereMailAnhang", "-emlFileWin", mail, "-AnhangIndex", "3", "-ZielDateinameWin", "a3");
            Assert.Equal(1, r.Rc);
            Assert.Contains("Index nicht gefunden: 3", r.Err);
        }

        [Fact]
        public void EntpackeNutzdaten_holt_den_Inhalt_aus_der_Signatur()
        {
            byte[] inhalt = Encoding.UTF8.GetBytes("Nutzdaten äöü");
            // Passing false for detached embeds the content in the signature, so the command can
            // extract it.
            var cms = new SignedCms(new ContentInfo(inhalt), false);
            cms.ComputeSignature(new CmsSigner(Zertifikat("Signierer")));
            File.WriteAllBytes(Path.Combine(ordner, "d.p7m"), cms.Encode());
            var r = LaufTalmeFen(ordner, "EntpackeNutzdaten", "-p7mFileWin", "d.p7m", "-NutzdatenFileWin", "d.bin");
            Assert.Equal(0, r.Rc);
            Assert.Equal(inhalt, File.ReadAllBytes(Path.Combine(ordner, "d.bin")));
        }

        /// <summary>
        /// Builds a non-critical extension with the given OID around nested sequences. The
        /// Telematik-ID is the third string of the innermost sequence, which is where
        /// GibTelematikIDAusZertifikat must find it.
        /// </summary>
        static X509Extension Admission(string telematikId)
        {
            var info = new DerSequence(new DerPrintableString("Zahnarztpraxis"), new DerPrintableString("1.2.276.0.76.4.51"), new DerPrintableString(telematikId));
            var top = new DerSequence(new DerSequence(new DerSequence(info)));
            return new X509Extension("1.3.36.8.3.3", new DerSequence(new DerPrintableString("Kammer"), top).GetDerEncoded(), false);
        }

        [Fact]
        public void GibTelematikIDAusZertifikat_und_test_lesen_die_Telematik_ID()
        {
            File.WriteAllBytes(Path.Combine(ordner, "z.cer"), Zertifikat("Praxis", Admission("2-2.58.00000001")).Export(X509ContentType.Cert));
            var r = LaufTalmeFen(ordner, "GibTelematikIDAusZertifikat", "-ZertFileWin", "z.cer");
            Assert.Equal((0, "2-2.58.00000001"), (r.Rc, r.Aus));

            File.WriteAllBytes(Path.Combine(ordner, "ohne.cer"), Zertifikat("Ohne").Export(X509ContentType.Cert));
            // A certificate without that extension must end with exit code 1.
            Assert.Equal(1, LaufTalmeFen(ordner, "GibTelematikIDAusZertifikat", "-ZertFileWin", "ohne.cer").Rc);

            // test liest T:\BerndsTestX509Certificate.cer: unter Linux ein Dateiname im Arbeitsordner.
            File.Copy(Path.Combine(ordner, "z.cer"), Path.Combine(ordner, "T:\\BerndsTestX509Certificate.cer"));
            // The test command reads the copy of the same certificate and prints the ID after
            // "erg: ".
            var t = LaufTalmeFen(ordner, "test");
            Assert.Equal(0, t.Rc);
            Assert.Contains("erg: 2-2.58.00000001", t.Aus);
        }

        [Fact]
        public void ErzeugePDF417BarcodeFuerAU_schreibt_ein_lesbares_PNG()
        {
            string text = "AU;A123456789;Mustermann;01.12.2026";
            Assert.Equal(0, LaufTalmeFen(ordner, "ErzeugePDF417BarcodeFuerAU", "-text", text, "-PNGFileWin", "au.png").Rc);
            // Loading the PNG as 8-bit grayscale lets its pixel bytes go straight into ZXing as
            // Gray8.
            using var bild = Image.Load<L8>(Path.Combine(ordner, "au.png"));
            var pixel = new byte[bild.Width * bild.Height];
            bild.CopyPixelDataTo(pixel);
            var quelle = new RGBLuminanceSource(pixel, bild.Width, bild.Height, RGBLuminanceSource.BitmapFormat.Gray8);
            // HybridBinarizer turns the grayscale image into black and white, and the decoded text
            // must equal the input exactly.
            Assert.Equal(text, new PDF417Reader().decode(new BinaryBitmap(new HybridBinarizer(quelle))).Text);
        }

        [Fact]
        public void PostDataAndGetFileEx_holt_und_sendet_ueber_HTTP()
        {
            int port = FreierPort();
            using var server = new HttpListener();
            server.Prefixes.Add($"http://127.0.0.1:{port}/");
            server.Start();
            string gesendet = null;
            // The server answers exactly two requests, the GET and then the POST. It keeps the
            // method, content type, X-Praxis header and body of the last one, and replies "Antwort
            // " plus the method.
            var bedienen = Task.Run(() =>
            {
                for (int i = 0; i < 2; i++)
                {
                    var ctx = server.GetContext();
                    using var sr = new StreamReader(ctx.Request.InputStream);
                    gesendet = ctx.Request.HttpMethod + " " + ctx.Request.ContentType + " " + ctx.Request.Headers["X-Praxis"] + " " + sr.ReadToEnd();
                    byte[] antwort = Encoding.UTF8.GetBytes("Antwort " + ctx.Request.HttpMethod);
                    ctx.Response.OutputStream.Write(antwort);
                    ctx.Response.Close();
                }
            });
            string url = $"http://127.0.0.1:{port}/datei";
            var get = LaufTalmeFen(ordner, "MyCSharpInternetFileTransfer.PostDataAndGetFileEx", "-KomplUrl", url, "-verb", "GET", "-LokaleZielDateiWin", "get.txt");
            // On success the command prints OK and writes the response body to the target file.
            Assert.Equal((0, "OK"), (get.Rc, get.Aus));
            Assert.Equal("Antwort GET", File.ReadAllText(Path.Combine(ordner, "get.txt")));

            File.WriteAllText(Path.Combine(ordner, "daten.txt"), "Daten");
            var post = LaufTalmeFen(ordner, "MyCSharpInternetFileTransfer.PostDataAndGetFileEx", "-KomplUrl", url, "-verb", "POST", "-PostDataFileWin", "daten.txt",
                "-zusatzHttpHeader", "Content-Type: text/plain|X-Praxis: 7", "-LokaleZielDateiWin", "post.txt");
            Assert.Equal((0, "OK"), (post.Rc, post.Aus));
            // The wait comes only after the POST, because the server loop ends after its second
            // request.
            Assert.True(bedienen.Wait(10000));
            Assert.Equal("Antwort POST", File.ReadAllText(Path.Combine(ordner, "post.txt")));
            Assert.Equal("POST text/plain 7 Daten", gesendet);

            // The verb PUT must end with exit code 1.
            Assert.Equal(1, LaufTalmeFen(ordner, "MyCSharpInternetFileTransfer.PostDataAndGetFileEx", "-KomplUrl", url, "-verb", "PUT").Rc);
        }

        [Fact]
        public void LDAP_sucht_im_Verzeichnis()
        {
            int port = FreierPort();
            // The script starts an LDAP server and writes slapd.pid into the test folder. The
            // finally block uses that file to stop the server even if an assertion fails.
            Skript("ldap/start.sh", ordner, port.ToString());
            WarteAufPort(port);
            try
            {
                var r = LaufTalmeFen(ordner, "LDAP", "-server", "127.0.0.1", "-port", port.ToString(), "-ssl", "0", "-dc", "dc=example,dc=com", "-suchstring", "(uid=user45)");
                Assert.Equal(0, r.Rc);
                // The output starts with the DN of the found entry, followed by its attributes on
                // tab-indented "name: value" lines.
                Assert.StartsWith("DN: uid=user45,dc=example,dc=com", r.Aus);
                Assert.Contains("\tmail: max@example.com", r.Aus);
            }
            finally
            {
                Beende(Path.Combine(ordner, "slapd.pid"));
            }
        }

        [Fact]
        public void Ohne_oder_mit_unbekanntem_Befehl_Exitcode_1()
        {
            var ohne = LaufTalmeFen(ordner);
            Assert.Equal(1, ohne.Rc);
            Assert.Contains("kein Parameter", ohne.Err);
            var falsch = LaufTalmeFen(ordner, "Gibtsnicht", "-a", "b");
            Assert.Equal(1, falsch.Rc);
            // The error repeats the given arguments joined by '|' after the message.
            Assert.Contains("falscher Parameter:|Gibtsnicht|-a|b", falsch.Err);
        }

        [Fact]
        public void COM_Klassen_rufen_die_Befehle_mit_einer_Kommandozeile()
        {
            // The file name contains a space, so the command-line string below needs quotes to
            // keep the path whole.
            string mail = SchreibeMail("mit Leerzeichen.eml");
            var dll = new TalmeFenDll();
            var dll2 = new TalmeFenDllWithCallbacksClass();
            int ereignisse = 0;
            // Counts TestEvent01 raises; WolfHello on the callback class must raise it exactly
            // once.
            dll2.TestEvent01 += () => ereignisse++;
            Assert.Equal("Hello Welt", dll.WolfHello("Welt"));
            Assert.Equal("Hello nach TriggerEvent Welt", dll2.WolfHello("Welt"));
            Assert.Equal(1, ereignisse);
            foreach (var t in new[] { dll.TesteObjektZurueck(), dll2.TesteObjektZurueck() })
                Assert.Equal((12, "wout", "werr"), (t.ErrNr, t.stdout, t.stderr));
            foreach (var rufe in new Func<string, retObj>[] { dll.CallTalmeFenFunktionen, dll2.CallTalmeFenFunktionen })
            {
                // The whole command goes in as one string and is split like a command line, with
                // the quotes keeping the path a single argument.
                var r = rufe("GetMailText -FilenameWin \"" + mail + "\" -BodyTypeToGet Subject");
                Assert.Equal((0, "Betreff äöü"), (r.ErrNr, r.stdout));
                var f = rufe("GetMailText -FilenameWin \"" + mail + "\" -BodyTypeToGet Anhang");
                // Failures come back in the returned object rather than as a thrown exception:
                // ErrNr 1, with the exception text in stderr.
                Assert.Equal(1, f.ErrNr);
                Assert.Contains("Ausnahme in TalmeFen", f.stderr);
            }
        }
    }
}
