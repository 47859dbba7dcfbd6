/*
 * Uploads one local file with its metadata to a patient's record as a multipart POST to the
 * gateway's v3 documents endpoint. DokumentUpload and the test entry points collect connection
 * settings and document fields and hand both to DoUpload. DoUpload logs in for a bearer token and
 * builds the two JSON metadata parts from embedded templates by overwriting fields at JSON paths.
 * It then attaches the file with a MIME type chosen from its extension and sends the request. It
 * returns 0 on a success status, or 1 after printing the server's reply.
 */
using mitaVex;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Org.OpenAPITools.Api;
using Org.OpenAPITools.Model;


namespace easyTIInterface
{
    internal static class Epa30Dokument
    {
        public static int DokumentUpload(string[] args)
        {
            // Both parameter objects are filled from the same args, so one command line carries
            // the connection settings and the document fields together.
            var par0 = Tools.ParamObjectFromCommandLine<etiTools.StdEasyTIParam>(args);
            var par = Tools.ParamObjectFromCommandLine<ParamEpa30Dokument>(args);

            return DoUpload(par, par0);
        }


        /// <summary>
        /// Test always runs the TestM8 variant.
        /// </summary>
        public static int Test(string[] args)
        {
            return TestM8(args);
        }
        public static int TestM8(string[] args)
        {
            // The creation time is two hours before the current local time, written as text that
            // documentsMetadata copies into creationTime unchanged.
            var par = new ParamEpa30Dokument
            {
                ZANachname = "Mustermann",
                ZAVorname = "Max",
                ZATitel = "Dr.",
                ZANummer = "999999991",
                Praxisname = "Praxis Dr. Beispiel",
                DateinameWin = @"C:\Users\Anwender\Desktop\pdf\TestPDF_A-2Ehex.pdf",
                DokumentTitel = "MaxTestdokument",
                ErstellungsDatum = DateTime.Now.AddHours(-2).ToString("yyyy-MM-ddTHH:mm:ssZ")
            };

            var stdpar = T1_EasyTI_QuataRenDemoVersion.GibStdEasyTIParamM8();
            par.telematikID = "2-SMC-B-Testkarte--883110000153065";
            par.patientUuid = "ae4aed94-68ea-478e-9acc-88587a1b8bd0";

            return DoUpload(par, stdpar);
        }


        public static int TestT1(string[] args)
        {

            var par = new ParamEpa30Dokument
            {
                ZANachname = "Mustermann",
                ZAVorname = "Max",
                ZATitel = "Dr.",
                ZANummer = "999999991",
                Praxisname = "Praxis Dr. Beispiel",
                DateinameWin = @"C:\Users\Anwender\Desktop\pdf\TestPDF_A-2Ehex.pdf",
                DokumentTitel = "MaxTestdokument",
                ErstellungsDatum = DateTime.Now.AddHours(-2).ToString("yyyy-MM-ddTHH:mm:ssZ")
            };

            var stdpar = T1_EasyTI_QuataRenDemoVersion.GibStdEasyTIParam();
            par.telematikID = "2-SMC-B-Testkarte--883110000153036";
            par.patientUuid = "3caab62e-8bd8-415a-b0a9-3f5b39eee623";

            return DoUpload(par, stdpar);
        }

        /// <summary>
        /// Filled either from the command line or by the test methods. DateinameWin must end in
        /// .pdf, .txt, .xml or .json, or MimeType throws after login but before the upload request
        /// is sent.
        /// </summary>
        internal class ParamEpa30Dokument
        {
            public string ZANachname;
            public string ZAVorname;
            public string ZATitel;
            public string ZANummer;
            public string Praxisname;
            public string DateinameWin;
            public string DokumentTitel;
            public string ErstellungsDatum;
            /// <summary>
            /// Written as the author telematicId in both metadata parts.
            /// </summary>
            public string telematikID;
            /// <summary>
            /// Inserted into the URL path of the upload request.
            /// </summary>
            public string patientUuid;
        }


        internal static int DoUpload(ParamEpa30Dokument par, etiTools.StdEasyTIParam StdPar)
        {
            // The base URL used for login also prefixes the upload path, and the returned token
            // becomes the Bearer header below.
            string loginToken = etiTools.InitAndLogin(StdPar.easyTIBasisUrl, StdPar.easyTIUser, StdPar.easyTIPasswort);
             
            using var form = new MultipartFormDataContent();

            // The part names documentsMetadata, submissionSetMetadata and documents are the form
            // field names the endpoint receives. Both metadata parts are JSON text.
            form.Add(new StringContent(documentsMetadata(par), System.Text.Encoding.UTF8, "application/json"), "documentsMetadata");
            form.Add(new StringContent(submissionSetMetadata(par), System.Text.Encoding.UTF8, "application/json"), "submissionSetMetadata");

            // FileMode.Open throws if the file does not exist, and at this point login has already
            // happened.
            using var fileContent = new FileStream(par.DateinameWin, FileMode.Open, FileAccess.Read);
            var streamContent = new StreamContent(fileContent);

            streamContent.Headers.ContentType = MediaTypeFromName(par.DateinameWin);

            // The part's file name is the bare file name, the same value documentsMetadata writes
            // as uri.
            form.Add(streamContent, "documents", uri(par.DateinameWin));

            // submit the form to the server
            using var client = new HttpClient
            {
                Timeout = new TimeSpan(0, 2, 0)
            };
            // Requests from this client time out after two minutes, as set above.
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + loginToken);

            // Result blocks until the response arrives. A timeout or network failure surfaces as
            // an exception from Result rather than as a return of 1.
            var response = client.PostAsync(StdPar.easyTIBasisUrl + "/api/epa/v3/patients/" + par.patientUuid + "/documents", form).Result;
            if (response.IsSuccessStatusCode)
            {
                Console.WriteLine("File uploaded successfully." + response.Content.ReadAsStringAsync().Result);
                return 0;
            }
            else
            {
                // The response body goes to standard error before the reason phrase.
                Console.Error.WriteLine("File upload failed: " + Environment.NewLine + Tools.SplitString(response.Content.ReadAsStringAsync().Result));
                Console.Error.WriteLine("Reason: " + response.ReasonPhrase);

                return 1;
            }
        }


        private static MediaTypeHeaderValue MediaTypeFromName(string filenameMitPfad)
        {
            return MediaTypeHeaderValue.Parse(MimeType(filenameMitPfad));
        }

        private static string MimeType(string filenameMitPfad)
        {
            // The comparison uses the lowercased name, so Bericht.PDF gives application/pdf. Any
            // other extension, including none, throws.
            if (filenameMitPfad.ToLower().EndsWith(".pdf")) return "application/pdf";
            else if (filenameMitPfad.ToLower().EndsWith(".txt")) return "text/plain";
            else if (filenameMitPfad.ToLower().EndsWith(".xml")) return "application/xml";
            else if (filenameMitPfad.ToLower().EndsWith(".json")) return "application/json";
            else throw new Exception("MimeType : ungültige Dateiendung: " + filenameMitPfad);
        }

        private static string uri(string filenameMitPfad)
        {
            return Path.GetFileName(filenameMitPfad);
        }


        private static string submissionSetMetadata(ParamEpa30Dokument par)
        {
            //https://www.newtonsoft.com/json/help/html/t_newtonsoft_json_linq_jtoken.htm
            //https://www.newtonsoft.com/json/help/html/QueryJson.htm
            var x = JObject.Parse(Properties.Resources.submissionSetMetadata);

            // Every path must already exist in the template. SelectToken returns null for a
            // missing path, and the Replace call on it then fails.
            q("author[0].authorInstitution.institutionName", par.Praxisname);
            q("author[0].authorInstitution.telematicId", par.telematikID);
            q("author[0].authorPerson.firstName", par.ZAVorname);
            q("author[0].authorPerson.lastName", par.ZANachname);
            q("author[0].authorPerson.prefix", par.ZATitel);
            q("author[0].authorPerson.identifier", par.ZANummer);
            q("author[0].authorPerson.identifierType", "ZANR");
            q("author[0].authorRole[0].code", "8");
            q("author[0].authorSpecialty[0].system", "urn:oid:1.2.276.0.76.5.492");
            q("author[0].authorSpecialty[0].code", "1");
            q("contentTypeCode.code", "8");

            string gib = JsonConvert.SerializeObject(x, Formatting.Indented);
            return gib;


            void q(string jasonpath, string wert)
            {
                // An empty path is skipped without touching the JSON.
                if (jasonpath == "")
                    return;
                x.SelectToken(jasonpath).Replace(wert);
            }

        }


        private static string documentsMetadata(ParamEpa30Dokument par)
        {
            var x = JObject.Parse(Properties.Resources.documentsMetadata);

            // Here authorInstitution is indexed as an array, unlike in the submission set, so the
            // template must have that shape.
            r("author[0].authorInstitution[0].institutionName", par.Praxisname);
            r("author[0].authorInstitution[0].telematicId", par.telematikID);
            r("author[0].authorPerson.firstName", par.ZAVorname);
            r("author[0].authorPerson.lastName", par.ZANachname);
            r("author[0].authorPerson.prefix", par.ZATitel);
            // The suffix is always set to an empty string.
            r("author[0].authorPerson.suffix", "");
            r("author[0].authorPerson.identifier", par.ZANummer);
            r("author[0].authorPerson.identifierType", "ZANR");
            r("author[0].authorRole[0].code", "8");
            r("author[0].authorSpecialty[0].system", "urn:oid:1.2.276.0.76.5.492");
            r("author[0].authorSpecialty[0].code", "1");
            r("classCode.code", "DOK");
            r("creationTime", par.ErstellungsDatum);
            r("healthCareFacilityTypeCode.code", "PRA");
            // mimeType and uri are derived from the same name as the attached file. For
            // C:\docs\a.pdf they become application/pdf and a.pdf.
            r("mimeType", MimeType(par.DateinameWin));
            r("practiceSettingCode.code", "MZKH");
            r("title", par.DokumentTitel);
            r("uri", uri(par.DateinameWin));    
            r("typeCode.code","FPRO");

            string gib = JsonConvert.SerializeObject(x, Formatting.Indented);
            return gib;


            void r(string jasonpath, string wert)
            {
                if (jasonpath == "")
                    return;
                x.SelectToken(jasonpath).Replace(wert);
            }
        }
    }
}
