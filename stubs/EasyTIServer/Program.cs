/*
 * Plain stand-in for the TI gateway (the real one commands the TI connector and card terminals and
 * cannot be had here). It serves the routes of the client replacement in stubs/Org.OpenAPITools,
 * keeps all state in memory and lets easyTIInterface's commands run. Users come from the settings
 * (appsettings.json, overridable with --Benutzer:Name … --Benutzer:Passwort …); every route but
 * the login answers 401 without a token it handed out.
 * Start: dotnet run --project stubs/EasyTIServer -- --urls http://127.0.0.1:5080
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.OpenAPITools.Client;
using Org.OpenAPITools.Model;

namespace EasyTIServer
{
    internal class Dokument
    {
        public string PatientUuid;
        public string Titel;
        public DocumentInfo Info;
        public byte[] Inhalt;
    }

    internal class Gateway
    {
        readonly List<User> benutzer = new List<User>();
        readonly HashSet<string> tokens = new HashSet<string>();
        readonly Dictionary<string, object> einstellungen = new Dictionary<string, object>();
        readonly List<Context> kontexte = new List<Context>();
        readonly Dictionary<string, (bool aktiv, DateTime seit)> komfort = new Dictionary<string, (bool, DateTime)>();
        readonly Dictionary<string, Patient> patienten = new Dictionary<string, Patient>();
        readonly Dictionary<string, Dokument> dokumente = new Dictionary<string, Dokument>();
        readonly List<Practitioner> leistungserbringer = new List<Practitioner>();
        readonly List<Organization> organisationen = new List<Organization>();
        readonly X509Certificate2 signaturZertifikat;
        const int KomfortAnzahl = 250;
        static readonly TimeSpan KomfortDauer = TimeSpan.FromHours(24);

        static void Main(string[] args)
        {
            var app = WebApplication.CreateBuilder(args).Build();
            new Gateway(app.Configuration).Bediene(app);
            app.Run();
        }

        Gateway(IConfiguration konfig)
        {
            benutzer.Add(new User(konfig["Benutzer:Name"], konfig["Benutzer:Passwort"]) { EasytiUUID = Guid.NewGuid().ToString() });
            using var rsa = RSA.Create(2048);
            var anfrage = new CertificateRequest("CN=EasyTI Stand-in SMC-B", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            signaturZertifikat = anfrage.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
        }

        static async Task<T> Lies<T>(HttpRequest r)
        {
            using var sr = new StreamReader(r.Body);
            return JsonConvert.DeserializeObject<T>(await sr.ReadToEndAsync());
        }

        static IResult Antwort<T>(T data) =>
            Results.Text(JsonConvert.SerializeObject(new RestResponse<T> { Data = data }), "application/json");

        static IResult Fehler(int status, string text) => Results.Text(text, "text/plain", null, status);

        void Bediene(WebApplication app)
        {
            var sperre = new SemaphoreSlim(1);
            app.Use(async (ctx, next) =>
            {
                string auth = ctx.Request.Headers.Authorization.ToString();
                if (ctx.Request.Path != Routen.Login &&
                    !(auth.StartsWith("Bearer ") && tokens.Contains(auth.Substring(7))))
                {
                    ctx.Response.StatusCode = 401;
                    return;
                }
                await sperre.WaitAsync();
                try { await next(); } finally { sperre.Release(); }
            });

            app.MapPost(Routen.Login, async (HttpRequest r) =>
            {
                var u = await Lies<User>(r);
                if (!benutzer.Any(b => b.Username == u.Username && b.Password == u.Password))
                    return Fehler(401, "Benutzer oder Passwort falsch");
                var token = new Token { AccessToken = Guid.NewGuid().ToString("N") };
                tokens.Add(token.AccessToken);
                return Antwort(token);
            });

            Einstellung<ConnectorSetting>(app, Routen.Konnektor);
            Einstellung<ConnectorCertificate>(app, Routen.KonnektorZertifikat);
            Einstellung<ClientsystemKeystore>(app, Routen.Clientsystem);
            Einstellung<CardSettings>(app, Routen.Karten);
            Einstellung<ValueSetViewSetting>(app, Routen.ValueSetView);
            Einstellung<ProfileSetting>(app, Routen.Profil);

            app.MapPost(Routen.Kontexte, async (HttpRequest r) =>
            {
                foreach (var k in await Lies<List<Context>>(r))
                {
                    kontexte.RemoveAll(v => v.MandantId == k.MandantId && v.ClientSystemId == k.ClientSystemId && v.WorkplaceId == k.WorkplaceId);
                    kontexte.Add(k);
                }
                return Antwort(kontexte);
            });
            app.MapGet(Routen.Kontexte, () => Antwort(kontexte));

            app.MapGet(Routen.Benutzer, () => Antwort(benutzer.Select(b => new User(b.Username) { EasytiUUID = b.EasytiUUID }).ToList()));
            app.MapPost(Routen.Benutzer, async (HttpRequest r) =>
            {
                var u = await Lies<User>(r);
                if (benutzer.Any(b => b.Username == u.Username))
                    return Fehler(409, "Benutzer gibt es schon: " + u.Username);
                u.EasytiUUID = Guid.NewGuid().ToString();
                benutzer.Add(u);
                return Antwort(new User(u.Username) { EasytiUUID = u.EasytiUUID });
            });
            app.MapPut(Routen.Passwort, async (string uuid, HttpRequest r) =>
            {
                var cp = await Lies<ChangePassword>(r);
                var u = benutzer.FirstOrDefault(b => b.EasytiUUID == uuid);
                if (u == null)
                    return Fehler(404, "Benutzer nicht gefunden");
                if (u.Password != cp.OldPassword)
                    return Fehler(400, "Altes Passwort stimmt nicht");
                u.Password = cp.NewPassword;
                return Antwort(new User(u.Username) { EasytiUUID = u.EasytiUUID });
            });

            app.MapGet(Routen.Version, () =>
            {
                var asm = Assembly.GetExecutingAssembly();
                return Antwort(new ApplicationVersion
                {
                    _Version = asm.GetName().Version.ToString(),
                    Buildtimestamp = File.GetLastWriteTimeUtc(asm.Location).ToString("yyyy-MM-ddTHH:mm:ssZ"),
                    Architecture = RuntimeInformation.ProcessArchitecture.ToString()
                });
            });

            // Signs with a key pair and self-signed certificate that the constructor makes anew at
            // each start, so cardHandle and the shortText query value change nothing and a
            // signature from one run does not match the certificate of the next, whereas the
            // gateway itself has the card named by the handle sign through the connector.
            app.MapPost(Routen.SignaturCms, async (string cardHandle, HttpRequest r) =>
            {
                var daten = await Lies<DataToBeSigned>(r);
                var cms = new SignedCms(new ContentInfo(daten.Data), false);
                cms.ComputeSignature(new CmsSigner(signaturZertifikat));
                return Antwort(new SignedData { Data = cms.Encode() });
            });
            app.MapGet(Routen.Komfort, (string cardHandle) => Antwort(KomfortStatus(cardHandle)));
            app.MapPost(Routen.KomfortEin, (string cardHandle) =>
            {
                komfort[cardHandle] = (true, DateTime.UtcNow);
                return Antwort(KomfortStatus(cardHandle));
            });
            app.MapPost(Routen.KomfortAus, (string cardHandle) =>
            {
                komfort[cardHandle] = (false, DateTime.UtcNow);
                return Antwort(KomfortStatus(cardHandle));
            });

            app.MapPost(Routen.Patienten, async (HttpRequest r) =>
            {
                var neu = new List<Patient>();
                foreach (var tp in await Lies<List<TransientPatient>>(r))
                {
                    var p = new Patient { EasytiUUID = Guid.NewGuid().ToString(), InsurantId = tp.InsurantId, Active = tp.Active, Details = tp };
                    patienten[p.EasytiUUID] = p;
                    neu.Add(p);
                }
                return Antwort(neu);
            });
            app.MapPut(Routen.Patient, async (string uuid, HttpRequest r) =>
            {
                var tp = await Lies<TransientPatient>(r);
                if (!patienten.TryGetValue(uuid, out var p))
                    return Fehler(404, "Patient nicht gefunden: " + uuid);
                p.InsurantId = tp.InsurantId;
                p.Active = tp.Active;
                p.Details = tp;
                return Antwort(p);
            });
            app.MapPost(Routen.PatientenSuche, async (HttpRequest r) =>
            {
                var s = await Lies<PatientSearch>(r);
                return Antwort(patienten.Values.Where(p =>
                    (s.InsurantId == null || p.InsurantId == s.InsurantId) &&
                    (s.State != PatientSearch.StateEnum.ACTIVE || p.Active)).ToList());
            });
            app.MapDelete(Routen.Patient, (string uuid) =>
            {
                foreach (var d in dokumente.Where(d => d.Value.PatientUuid == uuid).ToList())
                    dokumente.Remove(d.Key);
                return Antwort(patienten.Remove(uuid));
            });

            app.MapPost(Routen.DokumentHochladen, async (string uuid, HttpRequest r) =>
            {
                if (!patienten.ContainsKey(uuid))
                    return Fehler(404, "Patient nicht gefunden: " + uuid);
                var form = await r.ReadFormAsync();
                var meta = JObject.Parse(form["documentsMetadata"].ToString());
                var datei = form.Files["documents"];
                using var ms = new MemoryStream();
                await datei.CopyToAsync(ms);
                string erstellt = (string)meta["creationTime"];
                var info = new DocumentInfo
                {
                    EasytiDocumentUUID = Guid.NewGuid().ToString(),
                    DocType = datei.ContentType,
                    DocState = "APPROVED",
                    Tags = new List<string>(),
                    Filename = datei.FileName,
                    CreationTime = erstellt == null ? DateTime.UtcNow
                        : DateTime.Parse(erstellt, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal),
                    UpdateTime = DateTime.UtcNow
                };
                dokumente[info.EasytiDocumentUUID] = new Dokument { PatientUuid = uuid, Titel = (string)meta["title"], Info = info, Inhalt = ms.ToArray() };
                return Antwort(info);
            });
            app.MapGet(Routen.PatientDokumente, (string uuid) =>
                Antwort(dokumente.Values.Where(d => d.PatientUuid == uuid).Select(d => d.Info).ToList()));
            app.MapGet(Routen.Dokument, (string uuid) =>
                dokumente.TryGetValue(uuid, out var d) ? Antwort(d.Info) : Fehler(404, "Dokument nicht gefunden: " + uuid));
            Delegate inhalt = (string uuid) =>
                dokumente.TryGetValue(uuid, out var d) ? Results.Bytes(d.Inhalt, d.Info.DocType) : Fehler(404, "Dokument nicht gefunden: " + uuid);
            app.MapGet(Routen.DokumentPdf, inhalt);
            app.MapGet(Routen.DokumentHtml, inhalt);

            Verzeichnis(app, Routen.Leistungserbringer, Routen.EinLeistungserbringer, leistungserbringer, l => l.Uuid, (l, u) => l.Uuid = u);
            Verzeichnis(app, Routen.Organisationen, Routen.Organisation, organisationen, o => o.Uuid, (o, u) => o.Uuid = u);
        }

        /// <summary>
        /// Eine Liste mit GET (alle), POST (neu, mit neuer uuid) und PUT (ersetzen, per uuid).
        /// </summary>
        void Verzeichnis<T>(WebApplication app, string alle, string eine, List<T> liste, Func<T, string> gibUuid, Action<T, string> setzeUuid)
        {
            app.MapGet(alle, () => Antwort(liste));
            app.MapPost(alle, async (HttpRequest r) =>
            {
                var e = await Lies<T>(r);
                setzeUuid(e, Guid.NewGuid().ToString());
                liste.Add(e);
                return Antwort(e);
            });
            app.MapPut(eine, async (string uuid, HttpRequest r) =>
            {
                var e = await Lies<T>(r);
                int i = liste.FindIndex(v => gibUuid(v) == uuid);
                if (i < 0)
                    return Fehler(404, "Nicht gefunden: " + uuid);
                setzeUuid(e, uuid);
                liste[i] = e;
                return Antwort(e);
            });
        }

        /// <summary>
        /// Eine Einstellung, die PUT speichert und GET zurückgibt (null, solange keine gespeichert ist).
        /// </summary>
        void Einstellung<T>(WebApplication app, string route)
        {
            app.MapPut(route, async (HttpRequest r) =>
            {
                var wert = await Lies<T>(r);
                einstellungen[route] = wert;
                return Antwort(wert);
            });
            app.MapGet(route, () => Antwort((T)einstellungen.GetValueOrDefault(route)));
        }

        /// <summary>
        /// Reports the comfort mode only from the on/off time stored here: CountRemaining stays 250
        /// while the mode is on, because signing neither lowers it nor checks the mode, unlike the
        /// TI, where each comfort signature uses up one of the 250; e.g. switched on 20 hours ago
        /// gives TimeRemaining 14400 seconds, and after more than 24 hours, or when switched off or
        /// never switched on, an empty ComfortSignatureMode comes back.
        /// </summary>
        ComfortSignatureMode KomfortStatus(string cardHandle)
        {
            if (!komfort.TryGetValue(cardHandle, out var k) || !k.aktiv || DateTime.UtcNow - k.seit > KomfortDauer)
                return new ComfortSignatureMode();
            return new ComfortSignatureMode
            {
                Active = true,
                CountRemaining = KomfortAnzahl,
                TimeRemaining = (KomfortDauer - (DateTime.UtcNow - k.seit)).TotalSeconds
            };
        }
    }
}
