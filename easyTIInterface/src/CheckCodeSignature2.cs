/*
 * Prints the simple name of the certificate read from the file given as exefileWin, without a
 * trailing newline, and returns 0.
 */
using mitaVex;
using System;
using System.Security.Cryptography.X509Certificates;

namespace easyTIInterface
{
    internal class CheckCodeSignature2
    {
        internal static int ErmittleHerausgeber(string[] args)
        {
            var par = Tools.ParamObjectFromCommandLine<ParErmittleHerausgeber>(args);
            X509Certificate2 x509 = new X509Certificate2(par.exefileWin);
            // Passing false selects the subject's name, not the issuer's.
            var x = x509.GetNameInfo(X509NameType.SimpleName, false);

            Console.Write(x);

            return 0;
        }

        private class ParErmittleHerausgeber
        {
            public string exefileWin;
        }
    }
}
