/*
 * Searches patients by insurant number through the patient API after login, printing each match's
 * EasytiUUID on its own line to standard output, or an error message to standard error and exit
 * code 1 when the result list is empty.
 */
using System;
using mitaVex;
using Org.OpenAPITools.Api;
using Org.OpenAPITools.Model;

namespace easyTIInterface
{
    internal class FindPat
    {

        internal static int FindPatient(string[] args)
        {
            var par = Tools.ParamObjectFromCommandLine<Param>(args);
            etiTools.InitAndLogin(args);

            var api = new PatientAPIApi();
            var ps = new PatientSearch();
            // An empty number leaves InsurantId null instead of sending the empty string as the
            // search value.
            if (par.PVersNummer != "")
            {
                ps.InsurantId = par.PVersNummer;
            }
            else
            {
                ps.InsurantId = null;
            }
            PageableRestResponsePatient pa = api.FindPatients(ps);
            if (pa.Data.Count == 0)
            {
                Console.Error.WriteLine("FindPatient: Kein Patient mit ID " + par.PVersNummer + " gefunden");
                return 1;
            }
            foreach (Patient p in pa.Data)
            {
                Console.WriteLine(p.EasytiUUID);
            }
            return 0;
        }


        /// <summary>
        /// Parameter für FindPatient
        /// </summary>
        private class Param
        {
            public string PVersNummer;
        }

    }
}
