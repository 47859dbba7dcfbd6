/*
 * Logs in, then prints the application version, build timestamp and architecture as one combined
 * line and returns 0. An API error is written to standard error and gives 1, while login errors
 * propagate.
 */
using mitaVex;
using Org.OpenAPITools.Api;
using System;

namespace easyTIInterface
{
    class etiVersion
    {
        internal static int Version(string[] args)
        {
            etiTools.InitAndLogin(args);
            try
            {
                VersionAPIApi cpi = new VersionAPIApi();
                var appver = cpi.GetApplicationVersion();
                Console.WriteLine(Tools.cc(new string[] {
                    appver.Data._Version,
                    appver.Data.Buildtimestamp,
                    appver.Data.Architecture
                }));

                return 0; // Das ist alles…
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Fehler bei etiVersion.GetApplicationVersion: "
                + Tools.SplitString(ex.Message)
                );
            }
            return 1;
        }
    }

}
