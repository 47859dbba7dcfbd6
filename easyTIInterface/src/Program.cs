using System;
using System.Linq.Expressions;
using mitaVex;
using Org.OpenAPITools.Model;

namespace easyTIInterface
{
#if (!false)
    internal class Program
    {

        /// <summary>
        /// Setzt vor dem eigentlichen Programmlauf die Rahmenbedingungen.
        /// </summary>
        private static void init()
        {
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            // Für die Sonderzeichen im Passwort
            Console.OutputEncoding = System.Text.Encoding.GetEncoding(1252);
        }
        static int Main(string[] args)
        {
            try
            {
                return DoMain(args);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Ausnahme in easyTIInterface: "
                    + Environment.NewLine + "Message: " + Tools.SplitString(e.Message)
                    + Environment.NewLine + "Typ: " + e.GetType()
                    + Environment.NewLine + "easyTIInterface-Version vom: " + ErstellungsDatum()
                    + Environment.NewLine + (Tools.ZeigStackTrace(args) ? "StackTrace: " + Tools.SplitString(e.StackTrace)
                        + Environment.NewLine : "")
                    + "Quelle: " + Tools.SplitString(e.Source)
                    );
                return 1;
            }

        }




        static string ErstellungsDatum()
        {
        
            return Properties.Resources.ErstellungsDatum;
        }
        private static int DoMain(string[] args)
        {
            init();
            // Wenn kein Kommando angegeben wird, beenden.
            if (args.Length == 0)
            {
                Console.Error.WriteLine("kein Parameter:" + System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                return 1;
            }

            switch (args[0])
            {
                case "KonfiguriereEasyTI":
                    return KonfigEasyTI.KonfiguriereEasyTI(args);
                case "LiesEasyTIKonfig":
                    return LeseEasyTIKonf.LiesEasyTIKonfig(args);
                case "GibIPAdressV4":
                    return WolfNetTools.GibIPAdressV4(args);
                case "signSingleCms":
                    return SignatureApi.SignSingleCms(args);
                case "KomfortSignatur":
                    return KomfortSig.KomfortSignatur(args);
                case "PatientNeuAnlegen":
                    return Patienten.PatientNeuAnlegen(args);
                case "FindPatient":
                    return FindPat.FindPatient(args);
                case "DeletePatient":
                    return DeletePat.DeletePatient(args);
                case "DoGetPatientDocuments":
                    return GetPatientDocs.DoGetPatientDocuments(args);
                case "GetPDFFromGuid":
                    return GetPatientDocs.GetPDFFromGuid(args);
                case "GetDocumentInfo":
                    return GetPatientDocs.GetDocumentInfo(args);
                case "LeistungserbringerNeuAnlegen":
                    return Leistungserbringer.LeistungserbringerNeuAnlegen(args);
                case "OrganisationNeuAnlegen":
                    return Organisation.OrganisationNeuAnlegen(args);
                case "LoginUndGibToken":
                    return EtiLogin.LoginUndGibToken(args);
                case "etiVersion":
                    return etiVersion.Version(args);
                case "AenderePasswort":
                    return etiPasswort.AenderePasswort(args);
                case "CreateJsonFile":
                    return MyJson.CreateJsonFile(args); 
                case "JsonFileAuslese":
                    return MyJson.JsonFileAuslese(args);
                case "CheckCodeSignature2.ErmittleHerausgeber":
                    return CheckCodeSignature2.ErmittleHerausgeber(args);
                case "KonEinstellungen.LiesKonnektorServerCertAus":
                    return ServerCert.LiesKonnektorServerCertAus(args);
                case "KonEventService.ClientZertifikatGueltigkeit":
                    return ClientZert.ClientZertifikatGueltigkeit(args);

                case "test":
                    Tools.Test();
                    return 0;

                default:
                    Console.Error.WriteLine("unbekannter Befehl:" + System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName + "  " + args[0]);
                    return 1;

            }
        }
    }
#endif
}
