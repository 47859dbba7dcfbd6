/*
 * Opens a password-protected client certificate file and prints the last day it is valid, then
 * returns 0.
 */
using mitaVex;
using System;
using System.Security.Cryptography.X509Certificates;

namespace easyTIInterface
{
    internal class ClientZert
    {
        internal static int ClientZertifikatGueltigkeit(string[] args)
        {
            var par = Tools.ParamObjectFromCommandLine<ParClientZertifikatGueltigkeit>(args);
            X509Certificate2 zert = new X509Certificate2(par.ZertFile, par.ZertPassw);
            // The custom format gives a two-digit day and month and a four-digit year, separated
            // by literal dots, whatever the current culture.
            Console.WriteLine(zert.NotAfter.ToString("dd.MM.yyyy"));
            return 0;
        }

        private class ParClientZertifikatGueltigkeit
        {
            public string ZertFile;
            public string ZertPassw;
        }
    }
}
