/*
 * Small working replacement for the generated REST client of the TI gateway (Org.OpenAPITools),
 * which no registry serves. Written from what easyTIInterface calls (see README). Every API call
 * is a real HTTP request with a JSON body (Newtonsoft.Json) to Configuration.Default.BasePath with
 * the default headers; a non-success answer throws ApiException with status and body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace Org.OpenAPITools.Client
{
    public class Configuration
    {
        public static Configuration Default { get; } = new Configuration();

        public string BasePath { get; set; }

        public Dictionary<string, string> DefaultHeaders { get; } = new Dictionary<string, string>();

        public void AddDefaultHeader(string key, string value)
        {
            DefaultHeaders[key] = value;
        }
    }

    public class ApiException : Exception
    {
        /// <summary>
        /// Unlike the generated ApiException, which keeps the given message unchanged and offers
        /// the response body as ErrorContent, this stub puts the status and body into a German
        /// message and exposes only ErrorCode.
        /// </summary>
        public ApiException(int errorCode, string body)
            : base("Fehler beim Aufruf des Gateways: HTTP " + errorCode + " " + body)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }

    /// <summary>
    /// Die Routen des Gateways, an einer Stelle; der Stand-in stubs/EasyTIServer bedient dieselben.
    /// </summary>
    public static class Routen
    {
        public const string Login = "/api/v1/auth/login";
        public const string Konnektor = "/api/v1/settings/connector";
        public const string KonnektorZertifikat = "/api/v1/settings/connector/certificate";
        public const string Kontexte = "/api/v1/settings/contexts";
        public const string Clientsystem = "/api/v1/settings/clientsystem";
        public const string Karten = "/api/v1/settings/cards";
        public const string ValueSetView = "/api/v1/settings/epa/valuesetview";
        public const string Profil = "/api/v1/settings/profile";
        public const string Benutzer = "/api/v1/users";
        public const string Passwort = "/api/v1/users/{uuid}/password";
        public const string Version = "/api/v1/version";
        public const string SignaturCms = "/api/v1/signature/{cardHandle}/cms";
        public const string Komfort = "/api/v1/signature/{cardHandle}/comfort";
        public const string KomfortEin = "/api/v1/signature/{cardHandle}/comfort/activate";
        public const string KomfortAus = "/api/v1/signature/{cardHandle}/comfort/deactivate";
        public const string Patienten = "/api/v1/patients";
        public const string PatientenSuche = "/api/v1/patients/search";
        public const string Patient = "/api/v1/patients/{uuid}";
        public const string PatientDokumente = "/api/v1/patients/{uuid}/documents";
        public const string DokumentHochladen = "/api/epa/v3/patients/{uuid}/documents";
        public const string Dokument = "/api/v1/documents/{uuid}";
        public const string DokumentPdf = "/api/v1/documents/{uuid}/pdf";
        public const string DokumentHtml = "/api/v1/documents/{uuid}/html";
        public const string Leistungserbringer = "/api/v1/practitioners";
        public const string EinLeistungserbringer = "/api/v1/practitioners/{uuid}";
        public const string Organisationen = "/api/v1/organizations";
        public const string Organisation = "/api/v1/organizations/{uuid}";

        /// <summary>
        /// Setzt einen Wert für den Platzhalter {…} der Route ein.
        /// </summary>
        public static string Mit(string route, string wert)
        {
            int von = route.IndexOf('{');
            return route.Substring(0, von) + Uri.EscapeDataString(wert) + route.Substring(route.IndexOf('}') + 1);
        }
    }

    internal static class ApiClient
    {
        private static readonly HttpClient http = new HttpClient();

        internal static T Rufe<T>(HttpMethod methode, string route, object body = null)
        {
            var antwort = Sende(methode, route, body);
            return JsonConvert.DeserializeObject<T>(antwort.Content.ReadAsStringAsync().GetAwaiter().GetResult());
        }

        internal static Stream RufeStream(string route)
        {
            return Sende(HttpMethod.Get, route, null).Content.ReadAsStream();
        }

        private static HttpResponseMessage Sende(HttpMethod methode, string route, object body)
        {
            // BasePath starts as null in this stub, so it must be set before the first call or
            // this line throws a NullReferenceException; the generated Configuration starts with a
            // default base path.
            var anfrage = new HttpRequestMessage(methode, Configuration.Default.BasePath.TrimEnd('/') + route);
            foreach (var h in Configuration.Default.DefaultHeaders)
                anfrage.Headers.TryAddWithoutValidation(h.Key, h.Value);
            if (body != null)
                anfrage.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            var antwort = http.Send(anfrage);
            if (!antwort.IsSuccessStatusCode)
                throw new ApiException((int)antwort.StatusCode, antwort.Content.ReadAsStringAsync().GetAwaiter().GetResult());
            return antwort;
        }
    }
}
