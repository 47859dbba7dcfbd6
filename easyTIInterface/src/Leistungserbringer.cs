/*
 * Creates or updates a practitioner record from command-line fields. After login it builds one
 * Practitioner and reads the whole practitioner list. It updates the first entry that matches, and
 * only when none matches is a new one created.
 */
using mitaVex;
using static Org.OpenAPITools.Model.Practitioner;
using Org.OpenAPITools.Model;
using Org.OpenAPITools.Api;
using static easyTIInterface.etiTools;

namespace easyTIInterface
{
    class Leistungserbringer
    {
        class Param
        {
            public string zahnarztnummer;
            public string berufsbezeichnung;
            public string titel;
            public string name;
            public string vorname;
        }

        internal static int LeistungserbringerNeuAnlegen(string[] args)
        {
            Param p = Tools.ParamObjectFromCommandLine<Param>(args);

            InitAndLogin(args);

            PractitionersAPIApi pai = new PractitionersAPIApi();
            //leistungserbringer als die aktuellen in der Liste : updaten
            //ansonsten: anlegen
            var einzusetzen = new Org.OpenAPITools.Model.Practitioner(
                    p.zahnarztnummer,
                    IdentifierTypeEnum.Value2,
                    p.vorname,
                    p.name,
                    null,
                    QualificationTypeEnum.Value0,
                    p.berufsbezeichnung,
                    null,
                    null,
                    null,
                    null
                )
                {
                    QualificationType = QualificationTypeEnum.Value2,
                    Title = p.titel
                };

            var i = pai.ReadAllLeistungserbringer();
            foreach (var einer_in_easyTI in i.Data)
            {
                // An entry matches on equal surname and given name, or on equal identifier unless
                // that identifier is 999999991. For example, an entry with the same names but
                // another number is matched and gets the new number.
                if ((einer_in_easyTI.Surname == einzusetzen.Surname &&
                    einer_in_easyTI.GivenName == einzusetzen.GivenName) ||
                    (einer_in_easyTI.Identifier == einzusetzen.Identifier &&
                    einer_in_easyTI.Identifier != "999999991")
                    )
                {
                    var uuid = einer_in_easyTI.Uuid;
                    pai.UpdateLeistungserbringer(uuid, einzusetzen);
                    return 0;
                }
            }
                // Reached only when no entry matched. Errors from the API calls are not caught
                // here, so a return of 0 only means the calls returned.
                pai.CreateLeistungserbringer(einzusetzen);
                return 0;
        }
    
    }
}
