/*
 * Exercises the easyTIInterface commands that talk to a gateway. The Gateway class fixture starts
 * the EasyTIServer program on a free loopback port with a fixed account; xUnit shares that one
 * process across all GatewayTests and disposes it at the end. Eti appends the gateway URL and
 * credentials to every command. Anmelden fetches a token through the command itself and then
 * configures the generated OpenAPI client, which the tests use to inspect what the commands left
 * on the server. Because the server state persists across tests, each test uses its own KVNR, and
 * the password change is reverted.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Org.OpenAPITools.Api;
using Org.OpenAPITools.Client;
using Org.OpenAPITools.Model;
using Xunit;
using static Praxis.Tests.Hilfen;

namespace Praxis.Tests
{
    /// <summary>
    /// Der Gateway-Stand-in stubs/EasyTIServer auf einem Loopback-Port.
    /// </summary>
    public sealed class Gateway : IDisposable
    {
        /// <summary>
        /// This is the base URL without a trailing slash; Routen.Mit paths are appended to it.
        /// </summary>
        public readonly string Url;
        readonly Process prozess;

        public Gateway()
        {
            // FreierPort releases the port again before the server binds it. WarteAufPort then
            // polls until the server accepts connections, so no test runs before it is listening.
            int port = FreierPort();
            Url = "http://127.0.0.1:" + port;
            // The server runs from the test output folder with "--key value" configuration: the
            // URL to bind, plus the user name and password that Eti passes on.
            prozess = Start("EasyTIServer.dll", AppContext.BaseDirectory, "--urls", Url, "--Benutzer:Name", "praxis", "--Benutzer:Passwort", "geheim");
            WarteAufPort(port);
        }

        public void Dispose()
        {
            // The server process is killed, then its handle is released.
            prozess.Kill();
            prozess.Dispose();
        }
    }

    public class GatewayTests : IClassFixture<Gateway>
    {
        readonly Gateway gw;
        /// <summary>
        /// Each test gets a fresh working folder, as in the other test classes.
        /// </summary>
        readonly string ordner = NeuerOrdner();

        public GatewayTests(Gateway gw)
        {
            this.gw = gw;
        }

        /// <summary>
        /// Appends the gateway URL and the fixture's credentials after the command's own arguments.
        /// </summary>
        Ergebnis Eti(params string[] args) =>
            LaufEasyTI(ordner, args.Concat(new[] { "-easyTIBasisUrl", gw.Url, "-easyTIUser", "praxis", "-easyTIPasswort", "geheim" }).ToArray());

        /// <summary>
        /// Meldet den Testprozess selbst am Gateway an, um nachzusehen, was die Befehle dort hinterlassen haben.
        /// </summary>
        string Anmelden()
        {
            // The token is taken from the command's standard output, trimmed of its line break.
            string token = Eti("LoginUndGibToken").Aus.Trim();
            // Configuration.Default is shared static state. Any API client created afterwards
            // without its own configuration targets this gateway with this token.
            Configuration.Default.BasePath = gw.Url;
            Configuration.Default.AddDefaultHeader("Authorization", "Bearer " + token);
            return token;
        }

        string NeuerPatient(string kvnr)
        {
            // KassDat is a '|' list of 66 fields, and only indices 62 to 65 are filled. The test
            // below expects them to come back as wop 38, insurance type PFLICHTMIT for "1", the
            // cost unit id and the cost unit name.
            var felder = Enumerable.Repeat("", 66).ToArray();
            (felder[62], felder[63], felder[64], felder[65]) = ("38", "1", "109519005", "AOK Nordost");
            var r = Eti("PatientNeuAnlegen", "-PVersNummer", kvnr, "-Vorname", "Max", "-Nachname", "Müller", "-GeschlNr", "1",
                "-GebDatYYYY_MM_DD", "1970-01-31", "-Strasse", "Hauptstr.", "-HausNr", "1", "-Land", "D", "-Plz", "10115", "-Ort", "Berlin",
                "-KassDat", string.Join("|", felder));
            Assert.Equal(0, r.Rc);
            // The output is the patient's UUID, which later tests pass to other commands.
            return r.Aus.Trim();
        }

        [Fact]
        public void LoginUndGibToken_gibt_ein_Token_und_lehnt_falsches_Passwort_ab()
        {
            var r = Eti("LoginUndGibToken");
            Assert.Equal(0, r.Rc);
            // The token must be exactly 32 lowercase hex characters.
            Assert.Matches("^[0-9a-f]{32}$", r.Aus.Trim());
            // The arguments are built without Eti so the wrong password takes the place of the
            // fixture's.
            var f = LaufEasyTI(ordner, "LoginUndGibToken", "-easyTIBasisUrl", gw.Url, "-easyTIUser", "praxis", "-easyTIPasswort", "falsch");
            Assert.Equal(1, f.Rc);
            // The HTTP 401 status must appear in the error text.
            Assert.Contains("401", f.Err);
        }

        [Fact]
        public void KonfiguriereEasyTI_und_LiesEasyTIKonfig()
        {
            var zert = Zertifikat("Clientsystem");
            // One self-signed certificate serves both as the PKCS#12 client file and as the .cer
            // file.
            File.WriteAllBytes(Path.Combine(ordner, "c.p12"), zert.Export(X509ContentType.Pkcs12, "pin"));
            File.WriteAllBytes(Path.Combine(ordner, "k.cer"), zert.Export(X509ContentType.Cert));
            var k = Eti("KonfiguriereEasyTI", "-mandantID", "M1", "-clientID", "C1", "-workplaceID", "W1", "-ZAVorname", "Max", "-ZANachname", "Müller",
                "-ZATitel", "Dr.", "-ZAPraxisname", "Praxis Müller", "-KonnektorIPOderName", "konnektor.praxis", "-tls", "1",
                "-p12Datei", "c.p12", "-p12Passwort", "pin", "-Cer_Datei", "k.cer");
            Assert.Equal(0, k.Rc);
            // The command still exits with 0 even though creating the maintenance user fails. The
            // test requires that note on standard error.
            Assert.Contains("Hinweis:Anlegen des Wartungsbenutzers fehlgeschlagen", k.Err);
            // Standard output contains the written configuration as JSON, including the host name.
            Assert.Contains("\"Host\": \"konnektor.praxis\"", k.Aus);

            var l = Eti("LiesEasyTIKonfig");
            Assert.Equal(0, l.Rc);
            // LiesEasyTIKonfig writes to standard error; the host name and the TLS flag appear on
            // consecutive lines.
            Assert.Contains("konnektor.praxis" + Environment.NewLine + "True" + Environment.NewLine, l.Err);
            Assert.Contains("Arbeitsplatz: W1 Clientsystem: C1, Mandant: M1, dafault: True", l.Err);
            Anmelden();
            // The setting stored on the server carries the p12 file name exactly as given on the
            // command line.
            Assert.Equal("c.p12", new ClientsystemSettingsAPIApi().GetClientsystemSettingAsJson().Data.Filename);
        }

        [Fact]
        public void SignSingleCms_schreibt_CMS_mit_dem_Inhalt()
        {
            byte[] inhalt = Encoding.UTF8.GetBytes("Rezept äöü");
            File.WriteAllBytes(Path.Combine(ordner, "ein.txt"), inhalt);
            Assert.Equal(0, Eti("signSingleCms", "-QuellFileNameWin", "ein.txt", "-ZielFilenameWin", "aus.p7m", "-cardHandle", "SMC-B-1", "-shortText", "Rezept").Rc);
            var cms = new SignedCms();
            cms.Decode(File.ReadAllBytes(Path.Combine(ordner, "aus.p7m")));
            // CheckSignature(true) checks only the signature value and skips certificate chain
            // validation, which the self-signed certificate would fail.
            cms.CheckSignature(true);
            // The content must be embedded rather than detached, and byte-equal to the UTF-8
            // input.
            Assert.Equal(inhalt, cms.ContentInfo.Content);
        }

        [Fact]
        public void KomfortSignatur_Ein_Status_Aus()
        {
            // This local helper builds the command for one card handle with the action Ein, Status
            // or Aus.
            string[] Karte(string wasTun) => new[] { "KomfortSignatur", "-cardHandle", "HBA-7", "-wasTun", wasTun };
            Assert.Equal(0, Eti(Karte("Ein")).Rc);
            var s = Eti(Karte("Status"));
            // While enabled, Status prints 1, then 250, then a number with two decimal places,
            // separated by '|' and ending in a line break.
            Assert.Matches(@"^1\|250\|\d+\.\d\d\r?\n$", s.Aus);
            Assert.Equal(0, Eti(Karte("Aus")).Rc);
            // After Aus, both leading fields are 0.
            Assert.StartsWith("0|0|", Eti(Karte("Status")).Aus);
        }

        [Fact]
        public void PatientNeuAnlegen_legt_an_und_aktualisiert_dann()
        {
            string uuid = NeuerPatient("A000000001");
            Assert.Matches("^[0-9a-f-]{36}$", uuid);
            // A second call with the same KVNR must return the same UUID, which means an update
            // rather than a new record. Assert.Single below confirms there is only one patient.
            Assert.Equal(uuid, NeuerPatient("A000000001"));
            Anmelden();
            // This goes through the OpenAPI client configured by Anmelden.
            var gefunden = new PatientAPIApi().FindPatients(new PatientSearch { InsurantId = "A000000001" }).Data;
            var ins = Assert.Single(gefunden).Details.InsuranceInformation;
            Assert.Equal((InsuranceInformation.WopEnum.Param38, InsuranceInformation.VersichertenartEnum.PFLICHTMIT, "109519005", "AOK Nordost"),
                (ins.Wop, ins.Versichertenart, ins.CostUnitId, ins.CostUnitName));
        }

        [Fact]
        public void FindPatient_und_DeletePatient()
        {
            string uuid = NeuerPatient("A000000002");
            var f = Eti("FindPatient", "-PVersNummer", "A000000002");
            Assert.Equal((0, uuid), (f.Rc, f.Aus.Trim()));
            Assert.Equal(1, Eti("FindPatient", "-PVersNummer", "Z999999999").Rc);

            Assert.Equal(0, Eti("DeletePatient", "-guid", uuid).Rc);
            var d = Eti("DeletePatient", "-guid", uuid);
            Assert.Equal(1, d.Rc);
            Assert.Contains("Fehler bei DeletePatient mit guid " + uuid, d.Err);
        }

        [Fact]
        public void Dokumente_eines_Patienten_auflisten_beschreiben_und_holen()
        {
            string patient = NeuerPatient("A000000003");
            string token = Anmelden();
            byte[] pdf = Encoding.ASCII.GetBytes("%PDF-1.4 Befund");
            var form = new MultipartFormDataContent();
            // Uploads a document directly over HTTP as a multipart form. The parts are JSON
            // document metadata, empty submission-set metadata, and the PDF bytes under
            // "documents" with the file name befund.pdf.
            form.Add(new StringContent("{\"title\":\"Befund\",\"creationTime\":\"2026-12-01T09:30:00Z\"}", Encoding.UTF8, "application/json"), "documentsMetadata");
            form.Add(new StringContent("{}", Encoding.UTF8, "application/json"), "submissionSetMetadata");
            var datei = new ByteArrayContent(pdf);
            datei.Headers.ContentType = MediaTypeHeaderValue.Parse("application/pdf");
            form.Add(datei, "documents", "befund.pdf");
            using var http = new HttpClient();
            http.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
            // Routen.Mit builds the upload path for this patient, and .Result waits for the
            // request synchronously.
            Assert.True(http.PostAsync(gw.Url + Routen.Mit(Routen.DokumentHochladen, patient), form).Result.IsSuccessStatusCode);

            var liste = Eti("DoGetPatientDocuments", "-guidPatient", patient);
            // The output is one '|' line of six fields: 0 is the document UUID, 1 the MIME type, 2
            // the creation time and 5 the file name.
            var felder = liste.Aus.Trim().Split('|');
            Assert.Equal(6, felder.Length);
            // DateTime.Parse converts the "Z" time to local time, so the expected string depends
            // on the machine's time zone and carries no offset.
            Assert.Equal(("application/pdf", DateTime.Parse("2026-12-01T09:30:00Z").ToString("yyyy-MM-ddTHH:mm:ss"), "befund.pdf"), (felder[1], felder[2], felder[5]));
            string doc = felder[0];

            var info = Eti("GetDocumentInfo", "-documentUuid", doc, "-AssoArrayTmpFileWin", "info.txt");
            Assert.Equal(0, info.Rc);
            Assert.StartsWith(doc + " erstellt am ", info.Aus);
            // The info file is code page 1252 with NUL-separated name/value pairs, in the same
            // layout as the CreateJsonFile input.
            string werte = File.ReadAllText(Path.Combine(ordner, "info.txt"), Encoding.GetEncoding(1252));
            Assert.Contains("Filename\0befund.pdf\0DocType\0application/pdf\0", werte);

            // GetPDFFromGuid takes the document UUID under the argument name -guidPatient.
            Assert.Equal(0, Eti("GetPDFFromGuid", "-guidPatient", doc, "-PdfFileWin", "b.pdf").Rc);
            Assert.Equal(pdf, File.ReadAllBytes(Path.Combine(ordner, "b.pdf")));
        }

        [Fact]
        public void Leistungserbringer_und_Organisation_anlegen_dann_aktualisieren()
        {
            // This helper builds the practitioner command; only the title differs between the two
            // calls.
            string[] Zahnarzt(string titel) => new[] { "LeistungserbringerNeuAnlegen", "-zahnarztnummer", "123456789", "-berufsbezeichnung", "Zahnarzt",
                "-titel", titel, "-name", "Müller", "-vorname", "Max" };
            Assert.Equal(0, Eti(Zahnarzt("Dr.")).Rc);
            // The second call with the same number updates the existing practitioner.
            // Assert.Single later requires exactly one, carrying the newer title.
            Assert.Equal(0, Eti(Zahnarzt("Prof.")).Rc);
            string[] Praxis(string name) => new[] { "OrganisationNeuAnlegen", "-name", name, "-nummer", "991234500", "-ort", "Berlin",
                "-telefon", "030 1", "-strasse", "Hauptstr.", "-hausnummer", "1", "-plz", "10115" };
            Assert.Equal(0, Eti(Praxis("Praxis Müller")).Rc);
            // The same applies to the organisation: same number, new name.
            Assert.Equal(0, Eti(Praxis("Praxis Müller und Partner")).Rc);

            Anmelden();
            var za = Assert.Single(new PractitionersAPIApi().ReadAllLeistungserbringer().Data);
            // The generated enum member Value2 is what the server is expected to store for the
            // profession Zahnarzt.
            Assert.Equal(("Prof.", Practitioner.QualificationTypeEnum.Value2), (za.Title, za.QualificationType));
            Assert.Equal("Praxis Müller und Partner", Assert.Single(new OrganizationsAPIApi().ReadAllOrganisation().Data).Name);
        }

        [Fact]
        public void EtiVersion_gibt_Version_Zeit_und_Architektur()
        {
            var r = Eti("etiVersion");
            Assert.Equal(0, r.Rc);
            // The output is a four-part version, a UTC timestamp in ISO form and the architecture
            // X64 or Arm64, separated by '|'.
            Assert.Matches(@"^\d+\.\d+\.\d+\.\d+\|\d{4}-\d\d-\d\dT\d\d:\d\d:\d\dZ\|(X64|Arm64)\r?\n$", r.Aus);
        }

        [Fact]
        public void AenderePasswort_und_danach_mit_neuem_Passwort_anmelden()
        {
            // The new password contains '€', which checks that a non-ASCII password survives the
            // command line and the login.
            Assert.Equal(0, Eti("AenderePasswort", "-neuesPasswort", "neu€").Rc);
            Ergebnis MitNeuem(params string[] args) =>
                LaufEasyTI(ordner, args.Concat(new[] { "-easyTIBasisUrl", gw.Url, "-easyTIUser", "praxis", "-easyTIPasswort", "neu€" }).ToArray());
            Assert.Equal(0, MitNeuem("LoginUndGibToken").Rc);
            // Resets the password, because the fixture is shared and the other tests log in with
            // the original one.
            Assert.Equal(0, MitNeuem("AenderePasswort", "-neuesPasswort", "geheim").Rc);

            // An unknown user must fail with exit code 1.
            var f = LaufEasyTI(ordner, "AenderePasswort", "-easyTIBasisUrl", gw.Url, "-easyTIUser", "niemand", "-easyTIPasswort", "geheim", "-neuesPasswort", "x");
            Assert.Equal(1, f.Rc);
        }
    }
}
