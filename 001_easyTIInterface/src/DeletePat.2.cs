using mitaVex;
using Org.OpenAPITools.Api;
using Org.OpenAPITools.Model;
using System;

namespace easyTIInterface
{
    class DeletePat
    {
        class Param
        {
            public string guid;
        }
        internal static int DeletePatient(string[] args)
        {
            Param p = Tools.ParamObjectFromCommandLine<Param>(args);

            etiTools.InitAndLogin(args);
            PatientAPIApi pai = new PatientAPIApi();
            var uu = p.guid;
            // Only a true result counts as success; false gives exit code 1 with the guid on
            // stderr.
            RestResponseBoolean x = pai.DeletePatient(uu);
            if (x.Data) // Das ist alles…
                return 0;
            Console.Error.WriteLine("Fehler bei DeletePatient mit guid " + uu);
            return 1;
        }

    }
}
