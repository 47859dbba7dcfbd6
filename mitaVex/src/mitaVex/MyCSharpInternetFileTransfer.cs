/*
 * Performs a single HTTP GET or POST from command-line parameters and stores the response body in
 * a local file. An HttpClientHandler is set up first, with an optional pinned server certificate
 * and an optional client certificate. An HttpClient then sends the request synchronously by
 * blocking on each task. The status code goes to the output writer's stdout and the method returns
 * 0, while a missing client certificate file or an unsupported verb returns 1.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace mitaVex
{
    internal class MyCSharpInternetFileTransfer
    {
        class param
        {
            public string KomplUrl;
            public string verb;
            public string zusatzHttpHeader;
            public string LokaleZielDateiWin;
            public string PostDataFileWin;
            public string ServerCertFileWin;
            public string ClienCertFileWin;
            public string PasswdForClientCert;
        }

        internal static int PostDataAndGetFileEx(string[] args)
        {
            param par = Tools.ParamObjectFromCommandLine<param>(args);

            using (HttpClientHandler handler = new HttpClientHandler())
            {
                handler.ClientCertificateOptions = ClientCertificateOption.Manual;
                // Only TLS 1.1 and TLS 1.2 may be negotiated.
                handler.SslProtocols = SslProtocols.Tls11 | SslProtocols.Tls12;
                handler.ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors)
               =>
                {
                    // When a server certificate file is given, acceptance depends only on its hash
                    // matching the presented certificate's hash, not on sslPolicyErrors. Without
                    // one, the standard validation result decides.
                    if (par.ServerCertFileWin != "")
                    {
                        if (!File.Exists(par.ServerCertFileWin))
                        {
                            Ausgabe.ErrorWrite("Serverzertifikatsdatei existiert nicht: " + par.ServerCertFileWin);
                            return false;
                        }
                        else
                        {
                            var comparezert = new X509Certificate2(par.ServerCertFileWin);
                            if (cert.GetCertHashString() == comparezert.GetCertHashString())
                                return true;
                            else
                            {
                                Ausgabe.ErrorWrite("Serverzertifikat nicht identisch mit der Voreinstellung.");
                                return false;
                            }
                        }
                    }

                    return sslPolicyErrors == SslPolicyErrors.None;
                };

                // Checked before the client is built, so a missing file yields exit code 1 instead
                // of an exception from the certificate constructor.
                if (par.ClienCertFileWin != "")
                {
                    if (!File.Exists(par.ClienCertFileWin))
                    {
                        Ausgabe.ErrorWrite("Clientzertifikatsdatei existiert nicht.");
                        return 1;
                    }
                    var cert = new X509Certificate2(par.ClienCertFileWin, par.PasswdForClientCert);
                    handler.ClientCertificates.Add(cert);
                }

                using (HttpClient client = new HttpClient(handler))
                {
                    // Requests that take longer than 30 seconds are cancelled, and the resulting
                    // exception propagates out of GetResult.
                    client.Timeout = new TimeSpan(0, 0, 30);
                    client.DefaultRequestHeaders.Clear();

                    HttpResponseMessage response;
                    switch (par.verb)
                    {
                        case "GET":
                            response = client.GetAsync(par.KomplUrl).GetAwaiter().GetResult();
                            break;
                        case "POST":
                            var filebytes = File.ReadAllBytes(par.PostDataFileWin);
                            var content = new ByteArrayContent(filebytes);
                            // Default content headers are removed, so only the headers parsed from
                            // zusatzHttpHeader are sent with the POST body.
                            content.Headers.Clear();
                            Tools.SplitHeader(par.zusatzHttpHeader, (name, val) => { content.Headers.Add(name, val); });
                            response = client.PostAsync(par.KomplUrl, content).GetAwaiter().GetResult();
                            break;
                        case "PUT":
                        case "DELETE":
                        default:
                            Ausgabe.ErrorWrite("PostDataAndGetFileEx: PUT und DELETE nicht implementiert");
                            return 1;
                    }
                    // The body is saved whatever the status code is, so a 404 response still
                    // overwrites LokaleZielDateiWin with whatever bytes the server returned.
                    byte[] serverdaten = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    File.WriteAllBytes(par.LokaleZielDateiWin, serverdaten);
                    // StatusCode.ToString() gives the enum name, for example "OK" for 200 or
                    // "NotFound" for 404.
                    Ausgabe.Write(response.StatusCode.ToString());
                    Ausgabe.ErrorWrite("IsSuccessStatusCode success");
                    return 0;
                }
            }
        }
    }
}
