using Microsoft.Win32;
using System;
using System.Runtime.CompilerServices;
using mitaVex;
using Org.OpenAPITools.Api;
using Org.OpenAPITools.Client;
using Org.OpenAPITools.Model;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Net.Http;

namespace easyTIInterface
{
    internal class LeseEasyTIKonf
    {

        /// <summary>
        /// Liest die Konfiguration des Anwenders vom Konnektor ein
        /// </summary>
        /// <param name="args">
        /// LeseEasyTIKonf.exe LiesEasyTIKonfig mit den Anmeldeparametern
        /// </param>
        /// <returns>0 wenn alles geklappt hat.
        /// Sonst eine C#-Ausnahme.</returns>
        internal static int LiesEasyTIKonfig(string[] args)
        {
            var par = Tools.ParamObjectFromCommandLine<Param>(args);
            etiTools.InitAndLogin(args);

            GetConnectorIP();
            HoleContext();
            HoleP12Datei();

            return 0;
        }

        private static void HoleP12Datei()
        {
            ClientsystemSettingsAPIApi apiInstance = new ClientsystemSettingsAPIApi();

            apiInstance.GetClientsystemSettingAsJson();
        }

        /// <summary>
        /// Liest den Kontext des Clients aus.
        /// </summary>
        private static void HoleContext()
        {


            ContextSettingsAPIApi apiInstance = new ContextSettingsAPIApi();

            CollectionRestResponseContext result = apiInstance.GetContexts();
            foreach (Context con in result.Data)
            {
                Console.Error.WriteLine("Arbeitsplatz: " + con.WorkplaceId + " Clientsystem: " + con.ClientSystemId + ", Mandant: " + con.MandantId
                    + ", dafault: " + con.IsDefault);
            }
        }

        /// <summary>
        /// Liest die Konnektor-IP vom EasyTIRoten aus.
        /// </summary>
        private static void GetConnectorIP()
        {
            ConnectorSettingsAPIApi apiInstance = new ConnectorSettingsAPIApi();

            RestResponseConnectorSetting result = apiInstance.GetConnectorSetting();
            Console.Error.WriteLine(result.Data.Host);
            Console.Error.WriteLine(result.Data.Tls.ToString());
        }

        private class Param
        {
        }


    }
}
