using System;
using System.Security.Cryptography.X509Certificates;
using mitaVex;

namespace easyTIInterface
{
    class ClientZert
    {
        internal static int ClientZertifikatGueltigkeit(string[] args)
        {
            ParClientZertifikatGueltigkeit p = Tools.ParamObjectFromCommandLine<ParClientZertifikatGueltigkeit>(args);

            // The password is needed to open the container; a wrong one throws and ends the
            // program.
            X509Certificate ZertObj1 = new X509Certificate2(p.ZertFile, p.ZertPassw); // NICHT MANGED!!!
            // NotAfter is in local time and is printed as two-digit day, two-digit month and
            // four-digit year, separated by dots.
            Console.WriteLine(((X509Certificate2)ZertObj1).NotAfter.ToString("dd.MM.yyyy")); // Umwandlung von NotAfter bringt das Datum ans Licht.
            return 0;
        }

        class ParClientZertifikatGueltigkeit
        {
            public string ZertFile;
            public string ZertPassw;
        }
    }
}
