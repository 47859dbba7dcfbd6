/*
 * Creates or updates an organisation from command-line parameters. It builds the record, looks
 * through all existing organisations for one with the same identifier and updates that one;
 * otherwise it creates a new one, and both paths return 0.
 */
using Org.OpenAPITools.Api;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using mitaVex;

namespace easyTIInterface
{
    internal class Organisation
    {


        internal static int OrganisationNeuAnlegen(string[] args)
        {
            var par = Tools.ParamObjectFromCommandLine<Param>(args);
            etiTools.InitAndLogin(args);

            var api = new OrganizationsAPIApi();
            // The identifier type is always NUMBER9_1BSNR, and the address gets the country "D"
            // and null as its fifth argument.
            var org = new Org.OpenAPITools.Model.Organization(par.nummer,
                Org.OpenAPITools.Model.Organization.IdentifierTypeEnum.NUMBER9_1BSNR,
                par.name,
                new Org.OpenAPITools.Model.StreetAddress(par.strasse, par.hausnummer, "D", par.plz, null, par.ort),
                par.telefon

                );
            var orgvor = api.ReadAllOrganisation();
            // The first equal identifier wins: that entry is updated by its Uuid and the method
            // returns at once, so later duplicates are left untouched.
            foreach (var o in orgvor.Data)
            {
                if (o.Identifier == org.Identifier)
                {
                    api.UpdateOrganisation(o.Uuid, org);
                    return 0;
                }
            }


            api.CreateOrganisation(org);
            return 0;
        }
        private class Param
        {
            public string name;
            public string nummer;
            public string ort;
            public string telefon;
            public string strasse;
            public string hausnummer;
            public string plz;
        }
    }
}
