/*
 * Configures easyTI in one run from command-line parameters. After login it sends the connector
 * address and TLS flag, a workplace context, practice and author data, a fixed value-set view, a
 * maintenance user, an optional client p12 keystore, automatic card reading switched off, and an
 * optional connector certificate. Each step builds one model object and passes it to one generated
 * settings API call. The steps run in a fixed order, so a step that throws stops all later ones.
 */
using mitaVex;
using Org.OpenAPITools.Api;
using Org.OpenAPITools.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace easyTIInterface
{
    class KonfigEasyTI
    {
        /// <summary>
        /// Filled from the command line. tls is compared with "1", and an empty p12Datei or
        /// Cer_Datei skips that upload.
        /// </summary>
        class Param
        {
            public string mandantID;
            public string clientID;
            public string workplaceID;
            public string ZAVorname;
            public string ZANachname;
            public string ZATitel;
            public string ZAPraxisname;
            public string KonnektorIPOderName;
            public string tls;
            public string p12Datei;
            public string p12Passwort;
            public string Cer_Datei;
        }
        /// <summary>
        /// Every step throws on error and ends the run, except the maintenance user and the p12
        /// upload, which only report the error and continue.
        /// </summary>
        internal static int KonfiguriereEasyTI(string[] args)
        {
            Param p = Tools.ParamObjectFromCommandLine<Param>(args);

            // Login comes before every settings call below.
            etiTools.InitAndLogin(args);
            // Only the exact string "1" enables TLS; anything else, including "true", disables it.
            SetzeConnectorIP(p.KonnektorIPOderName, p.tls == "1");
            SetzeContext(p.mandantID, p.clientID, p.workplaceID);
            SetzePraxisdaten(p.ZAVorname, p.ZANachname, p.ZATitel, p.ZAPraxisname);
            SetzeKlassifikation();
            LegWartungsUserAn();
            SetzeP12Datei(p.p12Datei, p.p12Passwort);
            // Automatic card reading is always switched off here.
            KartenEinlesenAutomatisch(false);
            SetzeKonnektorZertifikat(p.Cer_Datei);
            return 0;
        }



        /// <summary>
        /// Wraps the flag in a CardSettings object and sends it with UpdateCardSettings;
        /// KonfiguriereEasyTI only passes false.
        /// </summary>
        private static void KartenEinlesenAutomatisch(bool automatischeinlesen)
        {
            var cr = new Org.OpenAPITools.Model.CardSettings(
                automatischeinlesen
            );
            var cpi = new Org.OpenAPITools.Api.CardSettingsAPIApi();
            cpi.UpdateCardSettings(cr);
        }

        /// <summary>
        /// Always sets the value-set view to LIEiNZ, regardless of the parameters.
        /// </summary>
        private static void SetzeKlassifikation()
        {
            var cp = new Org.OpenAPITools.Model.ValueSetViewSetting(
                Org.OpenAPITools.Model.ValueSetView.LIEiNZ
                );
            var pai = new EPASettingsAPIApi();
            pai.UpdateValueSetViewSetting(cp);
        }

        /// <summary>
        /// Builds the author doctor with no e-mail, the given first name, surname and title, and
        /// the type string AuthorDoctor. It adds an institution named ZAPraxisname with no e-mail.
        /// The facility and practice-setting codes are fixed.
        /// </summary>
        private static void SetzePraxisdaten(string ZAVorname, string ZANachname, string ZATitel, string ZAPraxisname)
        {
            //AuthorDoctor(string Email, AuthorName NameValue, string Type)
            var ad = new Org.OpenAPITools.Model.AuthorDoctor(
                null,
                new Org.OpenAPITools.Model.AuthorName(
                    ZAVorname, ZANachname, null, null, ZATitel), "AuthorDoctor");

            //AuthorInstitution(string Name, string Email)
            var ai = new Org.OpenAPITools.Model.AuthorInstitution(
                ZAPraxisname, null);

            var FT = Org.OpenAPITools.Model.HealthCareFacilityTypeCode.Value4; // attestationWithCode = praxis praxisArztr_1_1
            var PT = Org.OpenAPITools.Model.PracticeSettingCode.NUMBER72; // ~ 
                                                                          //2.16.840.1.113883.3.1937.777.24.5.3_9.33
            var cp = new Org.OpenAPITools.Model.ProfileSetting(ad, ai, FT, PT);
            var pai = new ProfileAPIApi();
            pai.UpdateProfileSetting(cp);
        }

        /// <summary>
        /// Sends the connector address and TLS flag, then prints the stored setting returned by the
        /// API as JSON on stdout.
        /// </summary>
        private static void SetzeConnectorIP(string KonnektorIPOderName, bool tls)
        {
            var cs = new ConnectorSetting(KonnektorIPOderName, tls);
            var c = new ConnectorSettingsAPIApi();
            var cc = c.UpdateConnectorSetting(cs);
            Console.WriteLine(cc.ToJson());
        }

        /// <summary>
        /// Creates one context from the three IDs, wrapped in a one-element list because
        /// CreateContexts takes a list.
        /// </summary>
        private static void SetzeContext(string mandantID, string clientID, string workplaceID)
        {
            var ctx = new Context(mandantID, clientID, workplaceID, true);
            var ctxList = new List<Context>() { ctx };
            var cpi = new ContextSettingsAPIApi();
            cpi.CreateContexts(ctxList);
        }

        private static void SetzeP12Datei(string p12Datei, string p12Passwort)
        {
            // An empty name skips the upload; a null name passes this check, and ReadAllBytes then
            // throws.
            if (p12Datei != "")
            {
                // Reading the file and building the keystore happen outside the try, so a missing
                // or unreadable file throws and ends the run. Only a failure of the API call is
                // caught.
                var v = File.ReadAllBytes(p12Datei);
                var filename = Path.GetFileName(p12Datei);
                // Only the file name without its directory is sent, together with the raw bytes
                // and the password.
                ClientsystemKeystore ks = new ClientsystemKeystore(filename, v, p12Passwort);

                try
                {
                    var cpi = new ClientsystemSettingsAPIApi();
                    cpi.UpdateClientsystemSettingWithJson(ks);
                }
                catch (Exception ex2)
                {
                    Console.Error.WriteLine("UpdateClientsystemSettingWithJson ignoriert.");
                    // Details are shown only under Tools.IsI7, and the message is cut to at most
                    // 60 characters.
                    if (Tools.IsI7())
                    {
                        Console.Error.WriteLine(Environment.NewLine +
                            " " + Environment.NewLine +
                            "Exception in UpdateClientsystemSettingWithJson:" +
                            $"\r\nMessage ({ex2.Message.Length}): " + ex2.Message.Substring(0, Math.Min(60, ex2.Message.Length)));
                    }
                }


                // Hinweis: <Konfigurationsspeicher> enthält jetzt im Eintrag
                // <clientSignatur> eine umfangreiche Zeichenfolge.
                // Offenbar die Base64-codierten Bytes des Zertifikats 
                // (Ich habe gesehen: Die Länge ist gerade)
         }
        }

        private static void SetzeKonnektorZertifikat(string CER_File)
        {
            // An empty name leaves the stored connector certificate unchanged.
            if (CER_File != "")
            {
                // Uploads the certificate's raw bytes under its bare file name. Unlike the p12
                // upload, a failing API call here is not caught.
                var v = File.ReadAllBytes(CER_File);
                var filename = Path.GetFileName(CER_File);
                ConnectorCertificate ks = new ConnectorCertificate(filename, v);

                ConnectorSettingsAPIApi cpi = new ConnectorSettingsAPIApi();
                cpi.UpdateConnectorCertificateJson(ks);
            }
            else
            {
                // Nichts ändern, siehe Dokumentation.
            }
        }

        /// <summary>
        /// Any exception from creating the user is written to stderr through Tools.SplitString and
        /// swallowed, so configuration goes on with the p12 upload.
        /// </summary>
        private static void LegWartungsUserAn()
        {
            try
            {
                var u = new Org.OpenAPITools.Model.User("ErgoAdmin",
                        Tools.JedesZweitesZeichen("PLACEHOLDER_PASSWORD"));
                var upi = new UserAPIApi();
                upi.CreateUser(u);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Hinweis:Anlegen des Wartungsbenutzers fehlgeschlagen: |" +
                    Tools.SplitString(ex.Message));

            }
        }
    }
}
