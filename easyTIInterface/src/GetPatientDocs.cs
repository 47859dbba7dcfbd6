/*
 * Command-line entry points that read their parameters from args, log in through
 * etiTools.InitAndLogin and then query patient documents through the generated API client.
 * DoGetPatientDocuments prints one line per document of a patient. GetPDFFromGuid saves one
 * document as a PDF file. GetDocumentInfo prints a document's metadata and also writes it to a
 * key-value file. Test logs in with the demo setup instead, saves every document of a fixed
 * patient as a numbered PDF and prints its info. Each entry returns 0 on success and lets API
 * exceptions propagate.
 */
using mitaVex;
using Org.OpenAPITools.Api;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Org.OpenAPITools.Model;
using System.IO;

namespace easyTIInterface
{
    class GetPatientDocs
    {
        /// <summary>
        /// Filled from the command line by Tools.ParamObjectFromCommandLine before login, like the
        /// two parameter classes below.
        /// </summary>
        class ParamDoGetPatientDocuments
        {
            public string guidPatient;
        }

        class ParamGetPDFFromGuid
        {
            public string guidPatient;
            public string PdfFileWin;
        }

        class ParamGetDocumentInfo
        {
            public string documentUuid;
            public string AssoArrayTmpFileWin;
        }

        /// <summary>
        /// Counter for test file names: the first call writes test1.pdf, the next test2.pdf.
        /// </summary>
        static int nr = 0;
        internal static int DoGetPatientDocuments(string[] args)
        {
            ParamDoGetPatientDocuments p =
                Tools.ParamObjectFromCommandLine<ParamDoGetPatientDocuments>(args);
            etiTools.InitAndLogin(args);
            var docapi = new PatientAPIDocumentsApi();
            var alleDocuments = docapi.GetPatientDocuments(p.guidPatient);
            // One line per document; the times are converted to local time in yyyy-MM-ddTHH:mm:ss.
            foreach (var doc in alleDocuments.Data)
            {
                // Tools.cc joins six fields per line in this order: UUID, type, creation time,
                // update time, state, file name.
                Console.WriteLine(
                Tools.cc(new string[]
                    { doc.EasytiDocumentUUID,
                        doc.DocType.ToString(),
                        doc.CreationTime.ToLocalTime().ToString("yyyy-MM-ddTHH:mm:ss"),
                        doc.UpdateTime.ToLocalTime().ToString("yyyy-MM-ddTHH:mm:ss"),
                        doc.DocState.ToString(),
                        doc.Filename})
                );


            }
            return 0;
        }
        


        /// <summary>
        /// The value given as guidPatient is passed to ausgebenPdf as the document UUID, and
        /// PdfFileWin names the target file.
        /// </summary>
        internal static int GetPDFFromGuid(string[] args)
        {
            ParamGetPDFFromGuid p = 
                Tools.ParamObjectFromCommandLine<ParamGetPDFFromGuid>(args);
            etiTools.InitAndLogin(args);
            ausgebenPdf(p.guidPatient, p.PdfFileWin);
            return 0;
        }

        /// <summary>
        /// Takes no arguments: it uses the demo login and a fixed patient UUID, and names the PDFs
        /// under T:\easyDocs from the shared counter nr.
        /// </summary>
        internal static int Test()
        {
            Console.WriteLine("GetPatientDocs.Test");
            T1_EasyTI_QuataRenDemoVersion.InitAndLogin();
            var docapi = new PatientAPIDocumentsApi();
            string demoPatientUuid = // Das ist Patient 1
                "2477717e-be94-4f7c-82ea-abec182ff908";

            var alleDocuments = docapi.GetPatientDocuments(demoPatientUuid);
            foreach (var doc in alleDocuments.Data)
            {
                ausgebenPdfTest(doc.EasytiDocumentUUID);
                InfoAusgeben(doc.EasytiDocumentUUID);
            }

            return 0;
        }
        

        /// <summary>
        /// Prints the same line as GetDocumentInfo but writes no key-value file. Its MM/dd/yyyy
        /// HH:mm:ss format differs from the yyyy-MM-ddTHH:mm:ss format used by
        /// DoGetPatientDocuments.
        /// </summary>
        private static void InfoAusgeben(string easytiDocumentUUID)
        {
            var capi = new DocumentAPIUseDocumentApi();
            var x = capi.GetDocumentInfo(easytiDocumentUUID);
            Console.WriteLine(
                easytiDocumentUUID + " erstellt am " +
                x.Data.CreationTime.ToLocalTime().ToString("MM/dd/yyyy HH:mm:ss") +
                " " +
                $"{x.Data.DocType}-{x.Data.DocState} "
                );
        }
        /// <summary>
        /// The console line and the file carry the same creation time in the same format.
        /// </summary>
        internal static int GetDocumentInfo(string[] args)
        {
            ParamGetDocumentInfo p =
               Tools.ParamObjectFromCommandLine<ParamGetDocumentInfo>(args);
            etiTools.InitAndLogin(args);
            var capi = new DocumentAPIUseDocumentApi();
            var x = capi.GetDocumentInfo(p.documentUuid);
            Console.WriteLine(
                p.documentUuid + " erstellt am " +
                x.Data.CreationTime.ToLocalTime().ToString("MM/dd/yyyy HH:mm:ss") +
                " " +
                $"{x.Data.DocType}-{x.Data.DocState} "
                );
            // Written in the key NUL value NUL format, so a caller can read the file back with
            // ReadFromFile.
            var ai = new AssoArrayStrings();
            ai.Put("CreationTime", x.Data.CreationTime.ToLocalTime().ToString("MM/dd/yyyy HH:mm:ss"));
            ai.Put("UpdateTime", x.Data.UpdateTime.ToLocalTime().ToString("MM/dd/yyyy HH:mm:ss"));
            ai.Put("Filename", x.Data.Filename);
                ai.Put("DocType", x.Data.DocType.ToString());
                ai.Put("DocState", x.Data.DocState.ToString());
            ai.Put("äöüßÄÖÜ€", "äöüßÄÖÜ");
            ai.WriteToFile(p.AssoArrayTmpFileWin);
            return 0;
        }

        /// <summary>
        /// Fetches the document as HTML and discards the result. On failure the message and stack
        /// trace go to stdout and the exception is rethrown unchanged.
        /// </summary>
        private static void ausgebenHtml(string easytiDocumentUUID)
        {
            try
            {
                var capi = new DocumentAPIUseDocumentApi();
                capi.GetDocumentAsHtml(easytiDocumentUUID);
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.Message + "  " + ex.StackTrace);
                throw;
            }
        }

        static void ausgebenPdfTest(string easytiDocumentUUID)
        {
            // Pre-increment numbers the files from 1.
            ausgebenPdf(easytiDocumentUUID, $@"T:\easyDocs\test{++nr}.pdf");
        }
        /// <summary>
        /// Streams the whole PDF response into filename. The response stream is closed after
        /// copying and disposed again when the method ends through using var.
        /// </summary>
        static void ausgebenPdf(string easytiDocumentUUID, string filename)
        {
            var capi = new DocumentAPIUseDocumentApi();
            using var x = capi.GetDocumentAsPdf(easytiDocumentUUID);
            // FileMode.Create overwrites an existing file.
            using (FileStream fs =  new FileStream(filename, FileMode.Create))
            {
                x.CopyTo(fs);
                x.Close();
            }
        }
    }
}
