/*
 * Grants one record entitlement for a patient. The command line supplies the patient UUID, a
 * Base64 payload pn and an optional telematik ID, and login runs from the same arguments. On
 * success it prints the record host and the entitlement's expiry date as day.month.year and
 * returns 0.
 */
using System;
using mitaVex;
using Org.OpenAPITools.Api;
using Org.OpenAPITools.Model;

namespace easyTIInterface
{
    internal class Epa30Entitle
    {
        internal static int Entitle(string[] args)
        {
            var par = Tools.ParamObjectFromCommandLine<Param>(args);
            etiTools.InitAndLogin(args);

            var dataTest = new EPA30StatefulAPIApi();

            var txt = par.pn; 
            // pn must be valid Base64, or FromBase64String throws before any request is sent. The
            // decoded bytes become the content of SetEntitlement.
            var ba = Convert.FromBase64String(txt);
            var set = new SetEntitlement(ba);

            // An empty TelematikId is sent as null.
            string? TelematikId = par.TelematikId == "" ? null : par.TelematikId;
            try
            {
                Epa3RestResponseEntitlementGranted result = dataTest.SetSingleEntitlement(par.patientUuid, set, TelematikId);
                Console.WriteLine(Tools.cc(result.Data.EpaHost, result.Data.ValidToDate.ToString("dd.MM.yyyy")));
                return 0;
            }
            catch (Exception e)
            {
                // The error is written to standard error and then rethrown, so the caller gets the
                // exception rather than a return code.
                Console.Error.WriteLine("Exception EPA30StatefulAPIApi.setSingleEntitlement: " + Environment.NewLine + e.Message);
                throw e;
            }
        }

        private class Param
        {
            public string TelematikId;
            public string patientUuid;
            public string pn;
        }
    }
}
