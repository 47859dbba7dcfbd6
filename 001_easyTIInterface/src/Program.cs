using mitaVex;
using System;

namespace easyTIInterface
{
    class CheckCodeSignature2
    {
        /// <summary>
        /// Gibt den Herausgeber aus der Signatur einer Datei aus.
        /// </summary>
        /// <param name="args"></param>
        internal static int ErmittleHerausgeber(string[] args)
        {
            ParErmittleHerausgeber p = Tools.ParamObjectFromCommandLine<ParErmittleHerausgeber>(args);
            // Loads the certificate embedded in the file's signature; throws if the file is not
            // signed.
            var cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(p.exefileWin);
            // false selects the subject name rather than the issuer; SimpleName returns the common
            // name or a fallback field.
            var s = cert.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, false);
            Console.Write (s);
            return 0;
        }

        class ParErmittleHerausgeber
        {
            public string exefileWin;
        }
    }
}
