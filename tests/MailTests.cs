/*
 * Tests the TalmeFen mail commands against a local SMTP and POP3 server pair that a shell script
 * starts over one Maildir. PostServer is a class fixture: it picks two free ports, runs
 * mail/start.sh with the folder, ports and account, and waits until both ports accept connections.
 * On dispose it kills the processes listed in the pids file. The test constructor empties the
 * mailbox before every test, so counts start at zero. Delivered mails are read from Maildir/new by
 * Zugestellt, which also deletes them.
 */
using System;
using System.IO;
using System.Linq;
using MimeKit;
using Xunit;
using static Praxis.Tests.Hilfen;

namespace Praxis.Tests
{
    /// <summary>
    /// SMTP (aiosmtpd) und POP3 (dovecot) auf einem Maildir, gestartet über tests/mail/start.sh.
    /// </summary>
    public sealed class PostServer : IDisposable
    {
        /// <summary>
        /// This is the mail servers' root folder; the script receives it first and writes the pids
        /// file into it.
        /// </summary>
        public readonly string Ordner = Path.Combine(Path.GetTempPath(), "praxis-post-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The ports are chosen up front and passed to the script and the commands as strings.
        /// </summary>
        public readonly string Smtp = FreierPort().ToString();
        public readonly string Pop3 = FreierPort().ToString();

        public PostServer()
        {
            Skript("mail/start.sh", Ordner, Smtp, Pop3, "praxis", "geheim");
            WarteAufPort(int.Parse(Smtp));
            WarteAufPort(int.Parse(Pop3));
        }

        /// <summary>
        /// Lists the files in one Maildir subfolder: new holds mails not yet seen, cur those
        /// already moved there.
        /// </summary>
        public string[] Neu(string teil = "new") => Directory.GetFiles(Path.Combine(Ordner, "Maildir", teil));

        public void LeereBox()
        {
            foreach (var f in Neu("new").Concat(Neu("cur")))
                File.Delete(f);
        }

        public void Dispose()
        {
            Beende(Path.Combine(Ordner, "pids"));
        }
    }

    public class MailTests : IClassFixture<PostServer>
    {
        readonly PostServer post;
        readonly string ordner = NeuerOrdner();

        public MailTests(PostServer post)
        {
            this.post = post;
            // This runs before each test, because xUnit constructs the class once per test, so
            // mails left over from earlier tests cannot disturb the counts.
            post.LeereBox();
        }

        /// <summary>
        /// Connects without TLS, since EnableSsl is 0. The password can be overridden to provoke a
        /// login failure.
        /// </summary>
        string[] Smtp(string passwort = "geheim") =>
            new[] { "-SMTPServer", "127.0.0.1", "-SMTPPort", post.Smtp, "-EnableSsl", "0", "-Kontoname", "praxis", "-Passwort", passwort };

        string[] Pop3(string passwort = "geheim") =>
            new[] { "-POP3Server", "127.0.0.1", "-POP3Port", post.Pop3, "-EnableSsl", "0", "-Kontoname", "praxis", "-Passwort", passwort };

        /// <summary>
        /// Uses a fixed sender, recipient and a subject with umlauts; the caller's options come
        /// after the server arguments.
        /// </summary>
        Ergebnis SmtpMail(params string[] args) =>
            LaufTalmeFen(ordner, new[] { "SmtpMail", "-EmailFrom", "praxis@example.org", "-EmailTo", "kasse@example.org", "-Subject", "Betreff äöü" }
                .Concat(Smtp()).Concat(args).ToArray());

        MimeMessage Zugestellt()
        {
            var neu = post.Neu();
            // Assert.Single fails if no mail or several mails arrived.
            Assert.Single(neu);
            var m = MimeMessage.Load(neu[0]);
            // Deleting the file means the next Zugestellt in the same test finds only the next
            // mail.
            File.Delete(neu[0]);
            return m;
        }

        void Sende(int anzahl)
        {
            for (int i = 0; i < anzahl; i++)
                Assert.Equal(0, SmtpMail("-Body", "Nr " + i).Rc);
        }

        [Fact]
        public void SmtpMail_sendet_Text_Anhaenge_und_XHeader()
        {
            File.WriteAllText(Path.Combine(ordner, "a.txt"), "Anhang A");
            File.WriteAllText(Path.Combine(ordner, "b.txt"), "Anhang B");
            // Multi-valued options are '|' lists paired by position, so a.txt gets Befund and
            // X-KIM-Dienstkennung gets "eAU;V1". The second header pair uses its own options.
            var r = SmtpMail("-Body", "Text €", "-Attachments", "a.txt|b.txt", "-ContentDescriptions", "Befund|Rechnung",
                "-XHeaderName", "X-KIM-Dienstkennung|X-Praxis", "-XHeaderWert", "eAU;V1|7", "-XHeaderName2", "X-Zwei", "-XHeaderWert2", "2",
                "-EmailFilename", "kopie.eml", "-DSN", "1", "-BCC", "blind@example.org");
            Assert.Equal(0, r.Rc);
            var m = Zugestellt();
            // The stored file's X-RcptTo header lists the envelope recipients, including the BCC
            // address.
            Assert.Equal("kasse@example.org, blind@example.org", m.Headers["X-RcptTo"]);
            Assert.Equal("Betreff äöü", m.Subject);
            Assert.Equal("Text €", m.TextBody);
            Assert.Equal(new[] { "eAU;V1", "7", "2" }, new[] { m.Headers["X-KIM-Dienstkennung"], m.Headers["X-Praxis"], m.Headers["X-Zwei"] });
            var anh = m.Attachments.Cast<MimePart>().ToList();
            Assert.Equal(new[] { "a.txt", "b.txt" }, anh.Select(a => a.FileName));
            Assert.Equal(new[] { "Befund", "Rechnung" }, anh.Select(a => a.Headers["Content-Description"]));
            // The copy requested with -EmailFilename lands in the working folder.
            Assert.Equal("Betreff äöü", MimeMessage.Load(Path.Combine(ordner, "kopie.eml")).Subject);

            // The body file is written in code page 1252, and the umlauts must arrive intact in
            // the delivered text.
            File.WriteAllText(Path.Combine(ordner, "body.txt"), "Aus der Datei äöü", System.Text.Encoding.GetEncoding(1252));
            Assert.Equal(0, SmtpMail("-Body", "", "-BodyAsFile", "body.txt").Rc);
            Assert.Equal("Aus der Datei äöü", Zugestellt().TextBody);

            // Two header names but only one value: the lists differ in length, so the run must end
            // with exit code 1.
            var f = SmtpMail("-Body", "x", "-XHeaderName", "X-A|X-B", "-XHeaderWert", "1");
            Assert.Equal(1, f.Rc);
            Assert.Contains("Header- und Wertliste sind ungleich lang", f.Err);
        }

        [Fact]
        public void SendEmlWithSmtp_ersetzt_Absender_und_Empfaenger()
        {
            var m = new MimeMessage { Subject = "Gespeichert", Body = new TextPart("plain") { Text = "alt" } };
            m.From.Add(new MailboxAddress("", "alt@example.org"));
            m.To.Add(new MailboxAddress("", "alt2@example.org"));
            m.WriteTo(Path.Combine(ordner, "alt.eml"));
            // Resends a stored .eml with From and To replaced; the subject must stay the same.
            var r = LaufTalmeFen(ordner, new[] { "SendEmlWithSmtp", "-EmlFilenameWin", "alt.eml", "-From", "neu@example.org", "-To", "ziel@example.org" }.Concat(Smtp()).ToArray());
            Assert.Equal(0, r.Rc);
            var z = Zugestellt();
            Assert.Equal(("Gespeichert", "neu@example.org", "ziel@example.org"), (z.Subject, z.From.ToString(), z.To.ToString()));
        }

        [Fact]
        public void AnzahlPOP3Mails_zaehlt_die_Mails()
        {
            // The box is empty from the constructor, so exactly three mails are on the server.
            Sende(3);
            var r = LaufTalmeFen(ordner, new[] { "AnzahlPOP3Mails" }.Concat(Pop3()).ToArray());
            Assert.Equal((0, "3"), (r.Rc, r.Aus));
        }

        [Fact]
        public void POP3MailsAbholen_schreibt_Dateien_und_loescht_auf_Wunsch()
        {
            Sende(3);
            string[] Abholen(string max, string loeschen) =>
                new[] { "POP3MailsAbholen", "-MaxAnzahlAbholen", max, "-LoeschenNachAbholen", loeschen, "-Dateiname", "mail" }.Concat(Pop3()).ToArray();
            // Fetches at most 2 mails without deleting them. Files are named with the given
            // prefix, a 0-based counter and ".eml".
            var r = LaufTalmeFen(ordner, Abholen("2", "0"));
            Assert.Equal((0, "2"), (r.Rc, r.Aus));
            Assert.Equal(new[] { "mail0.eml", "mail1.eml" }, Directory.GetFiles(ordner, "mail*").Select(Path.GetFileName).OrderBy(n => n));
            Assert.StartsWith("Nr ", MimeMessage.Load(Path.Combine(ordner, "mail1.eml")).TextBody);
            // Because the first fetch deleted nothing, a limit of 9 fetches all three and deletes
            // them; the count then drops to 0.
            Assert.Equal("3", LaufTalmeFen(ordner, Abholen("9", "1")).Aus);
            Assert.Equal("0", LaufTalmeFen(ordner, new[] { "AnzahlPOP3Mails" }.Concat(Pop3()).ToArray()).Aus);
        }

        [Fact]
        public void Falsches_Passwort_und_ungueltiges_EnableSsl_enden_mit_Exitcode_1()
        {
            var pop = LaufTalmeFen(ordner, new[] { "AnzahlPOP3Mails" }.Concat(Pop3("falsch")).ToArray());
            Assert.Equal(1, pop.Rc);
            Assert.Contains("Ausnahme in TalmeFen", pop.Err);
            var smtp = LaufTalmeFen(ordner, new[] { "SmtpMail", "-EmailFrom", "a@example.org", "-EmailTo", "b@example.org", "-Body", "x" }.Concat(Smtp("falsch")).ToArray());
            Assert.Equal(1, smtp.Rc);
            Assert.Contains("Ausnahme in TalmeFen", smtp.Err);
            // A second -EnableSsl with the value 5 is appended, and the run must fail with the
            // invalid SecureSocketOptions message.
            var ssl = LaufTalmeFen(ordner, new[] { "AnzahlPOP3Mails" }.Concat(Pop3()).Append("-EnableSsl").Append("5").ToArray());
            Assert.Equal(1, ssl.Rc);
            Assert.Contains("SecureSocketOptions ungültig", ssl.Err);
        }
    }
}
