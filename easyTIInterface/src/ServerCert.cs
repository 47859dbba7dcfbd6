/*
 * Connects to a URL only to capture the server's TLS certificate. The validation callback prints
 * the issuer, subject and SHA-256 fingerprint, writes the certificate to a file and sets a flag.
 * The flag is checked after the blocking request returns and becomes exit code 0, or 1 when the
 * callback never ran.
 */
using mitaVex;
using Org.OpenAPITools.Client;
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Policy;

namespace easyTIInterface
{
    internal class ServerCert
    {

        internal static int LiesKonnektorServerCertAus(string[] args)
        {
            bool success = false;
            
            var par = Tools.ParamObjectFromCommandLine<ParLiesKonnektorServerCertAus>(args);
            var handler = new HttpClientHandler()
            {
                ClientCertificateOptions = ClientCertificateOption.Manual,
                SslProtocols = System.Security.Authentication.SslProtocols.Tls11 | System.Security.Authentication.SslProtocols.Tls12 | System.Security.Authentication.SslProtocols.Tls13,
                ServerCertificateCustomValidationCallback =
                    (sender, cert, chain, sslPolicyErrors) =>
                    {
                        Console.Write("Herausgeber: " + cert.Issuer + "; " + "|" + "Subject: " + cert.Subject
                            + "|");
                        Console.WriteLine("SHA256: " + machschoen(cert.GetCertHashString(HashAlgorithmName.SHA256)));
                        var x = cert.Export(X509ContentType.Cert);
                        // Exporting with X509ContentType.Cert yields the DER-encoded certificate
                        // without a private key, and WriteAllBytes replaces any existing file.
                        File.WriteAllBytes(par.ServerCertFileWin,x);
                        success = true;
                        return true;
                    }

            };
            // Only the exact string "1" adds a client certificate, loaded from ZertFile with
            // ZertPassw.
            if (par.UserClientCertB == "1")
            {
                var X5 = new X509Certificate2(par.ZertFile, par.ZertPassw);
                handler.ClientCertificates.Add(X5);
            }
            var httpClient = new HttpClient(handler);
            var result = httpClient.GetAsync(par.url).Result;
            if (success)
                return 0;
            Console.Error.WriteLine("ServerCertificateCustomValidationCallback nicht aufgerufen");
            return 1;
        }

        /// <summary>
        /// Appends a space after every second character, so "A1B2C3" becomes "A1 B2 C3 ". Even
        /// lengths keep a trailing space, and an empty string stays empty.
        /// </summary>
        private static string machschoen(string v)
        {
            string ret = "";
            for (int i=0;i< v.Length;i++)
            {
                ret += v[i];
                if (i % 2 == 1)
                    ret += " ";
            }
            return ret;
        }

        private class ParLiesKonnektorServerCertAus
        {
            public string url;
            public string ZertFile;
            public string ZertPassw;
            public string UserClientCertB;
            public string ServerCertFileWin;
        }
    }
}
