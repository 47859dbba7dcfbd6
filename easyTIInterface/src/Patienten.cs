/*
 * Creates a patient on the gateway from command-line fields, or updates the active patient who
 * already has the same insurance number. PatientNeuAnlegen checks the number and logs in. It maps
 * the insurer fields packed into KassDat and the sex code onto the API's enums through the helpers
 * below, and builds the patient. It then searches by insurance number, updates the match or
 * creates a one-element list, and prints the gateway UUID on standard output.
 */
using Org.OpenAPITools.Api;
using Org.OpenAPITools.Client;
using Org.OpenAPITools.Model;
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using mitaVex;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using Patient = Org.OpenAPITools.Model.Patient;
using System.Net.Http;
using PatientSearch = Org.OpenAPITools.Model.PatientSearch;



namespace easyTIInterface
{
    internal class Patienten
    {



        internal static int PatientNeuAnlegen(string[] args)
        {
            var par = Tools.ParamObjectFromCommandLine<Param>(args);
            // The insurance number must be exactly ten characters long. Otherwise the method
            // returns 1 before logging in, so no gateway call is made.
            if (par.PVersNummer.Length != 10)
            {
                Console.Error.WriteLine("PatientNeuAnlegen:Ungültige Patientennummer: " + par.PVersNummer);
                return 1;
            }



            // Login happens before any PatientAPIApi is created, so a mapping error from the
            // helpers below surfaces after login but before any patient call.
            etiTools.InitAndLogin(args);

            var api = new PatientAPIApi();
            StreetAddress a = new StreetAddress(par.Strasse, par.HausNr, par.Land, par.Plz, "", par.Ort);
            // KassDat fields 63, 62, 64 and 65 (zero-based, split at '|') supply the insured kind,
            // the residence principle and the two trailing strings, so KassDat needs at least 66
            // fields.
            InsuranceInformation insu = new InsuranceInformation(InsuranceInformation.BesonderePersonengruppeEnum.Param00,
                InsuranceInformation.DmpKennzeichenEnum.Param00,
                ErgoToEtiVersArt(GetSubField(par.KassDat, 63)),
                Wohnortprinzip.ErgoToEtiWohnortprinzip(GetSubField(par.KassDat, 62)),
                null,
                InsuranceInformation.InsuranceTypeEnum.GKV,
                GetSubField(par.KassDat, 64),
                GetSubField(par.KassDat, 65));

            TransientPatient p = new TransientPatient(par.PVersNummer, par.Vorname, par.Nachname,
                ErgoToEtiGeschl(par.GeschlNr), par.Vorsatz, par.Zusatz, par.Titel, par.GebDatYYYY_MM_DD,
                null, a, TransientPatient.IdentifierTypeEnum.KVNR, insu, null, true);
            // An empty string means no active patient has this number. Otherwise the first match
            // is updated with the new data, its UUID is printed and nothing is created.
            string puuid = SuchePatientNachVersNummer(par.PVersNummer);
            if (puuid != "")
            {
                api.UpdatePatient(puuid, p);
                Console.WriteLine(puuid);
                return 0;
            }


            List<TransientPatient> pl = new List<TransientPatient>();
            pl.Add(p);
            var ba = api.CreatePatients(pl);
            Console.WriteLine(ba.Data[0].EasytiUUID);
            return 0;
        }

        private static string SuchePatientNachVersNummer(string pVersNummer)
        {
            var ps = new PatientSearch();
            ps.InsurantId = pVersNummer;
            ps.State = PatientSearch.StateEnum.ACTIVE;
            var api = new PatientAPIApi();
            // With several active matches, only the first one's UUID is used.
            var pp = api.FindPatients(ps);
            if (pp.Data.Count == 0)
                return "";
           return pp.Data[0].EasytiUUID;
        }

        private static InsuranceInformation.VersichertenartEnum ErgoToEtiVersArt(string VersichertenArt)
        {

            // Only the codes 1, 3 and 5 are accepted. Any other value, including an empty field,
            // throws and ends the command with Main's error output.
            switch (VersichertenArt)
            {
                case "1": return InsuranceInformation.VersichertenartEnum.PFLICHTMIT;
                case "3": return InsuranceInformation.VersichertenartEnum.FAMILIENVERSICHERT;
                case "5": return InsuranceInformation.VersichertenartEnum.RENTNER;
                default: throw new Exception("c#ErgoToEtiVersArt:VersichertenArt undefiniert:'" + VersichertenArt + "'");
            }
        }

        private static string GetSubField(string s, int index)
        {
            // Indexes are zero-based: for "a|b|c", index 1 gives "b", and an index past the last
            // field throws IndexOutOfRangeException.
            string[] v = s.Split('|');
            return v[index];
        }

        private static TransientPatient.GenderEnum ErgoToEtiGeschl(string geschlNr)
        {
            // Code 1 maps to M, codes 2 and 3 both map to W, and code 4 maps to X. Anything else
            // throws.
            switch (geschlNr)
            {
                    case "1": return TransientPatient.GenderEnum.M;
                    case "2": return TransientPatient.GenderEnum.W;
                    case "3": return TransientPatient.GenderEnum.W;
                    case "4": return TransientPatient.GenderEnum.X;
                    default: throw new Exception("c#ErgoToEtiGeschl:Geschlecht undefiniert:'" + geschlNr + "'");
            }
        }

        /// <summary>
        /// Parameter für PatientNeuAnlegen
        /// </summary>
        private class Param
        {
            public string GebDatYYYY_MM_DD;
            public string Nachname;
            public string Vorname;
            public string Titel;
            public string Vorsatz;
            public string Zusatz;
            public string Strasse;
            public string HausNr;
            public string Land;
            public string Plz;
            public string Ort;
            public string PVersNummer;
            public string GeschlNr;
            public string KassDat;
        }
    }

}
