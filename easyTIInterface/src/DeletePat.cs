/*
 * Deletes one patient, identified by guid, through the patient API. It returns 0 when the API
 * answers true, and 1 with a message on standard error otherwise.
 */
using System;
using Org.OpenAPITools.Api;
using Org.OpenAPITools.Model;
using mitaVex;

namespace easyTIInterface
{
    internal class DeletePat
    {
        internal static int DeletePatient(string[] args)
        {
            var par = Tools.ParamObjectFromCommandLine<Param>(args);
            // The same argument array is parsed twice: once above into Param for the guid, and
            // once here for login.
            etiTools.InitAndLogin(args);

            var PatApi = new PatientAPIApi();
            var guid = par.guid;

            RestResponseBoolean res = PatApi.DeletePatient(guid);
            if (res.Data)
                return 0;
            else
            {
                Console.Error.WriteLine("Fehler bei DeletePatient mit guid " + guid);
                return 1;
            }

        }

        private class Param
        {
            public string guid;
        }
    }
}
