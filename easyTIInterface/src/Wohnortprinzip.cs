/*
 * Translates a code string into the matching InsuranceInformation.WopEnum member by a linear
 * search of a fixed table of code/enum pairs. Codes that are not in the table fall back to
 * Param00.
 */
using Org.OpenAPITools.Model;
using static easyTIInterface.Patienten;

namespace easyTIInterface
{
    internal class Wohnortprinzip
    {
        /// <summary>
        /// Wohnortprinzip
        /// </summary>
        internal static InsuranceInformation.WopEnum ErgoToEtiWohnortprinzip(string v)
        {
            // The table is rebuilt on every call. Each code appears once, so the first match is
            // the only one.
            tabelle[] t = new tabelle[] {
    new tabelle( "01", InsuranceInformation.WopEnum.Param01),
    new tabelle( "02", InsuranceInformation.WopEnum.Param02),
    new tabelle( "03", InsuranceInformation.WopEnum.Param03),
    new tabelle( "17", InsuranceInformation.WopEnum.Param17),
    new tabelle( "20", InsuranceInformation.WopEnum.Param20),
    new tabelle( "38", InsuranceInformation.WopEnum.Param38),
    new tabelle( "46", InsuranceInformation.WopEnum.Param46),
    new tabelle( "47", InsuranceInformation.WopEnum.Param47),
    new tabelle( "48", InsuranceInformation.WopEnum.Param48),
    new tabelle( "49", InsuranceInformation.WopEnum.Param49),
    new tabelle( "50", InsuranceInformation.WopEnum.Param50),
    new tabelle( "51", InsuranceInformation.WopEnum.Param51),
    new tabelle( "52", InsuranceInformation.WopEnum.Param52),
    new tabelle( "55", InsuranceInformation.WopEnum.Param55),
    new tabelle( "60", InsuranceInformation.WopEnum.Param60),
    new tabelle( "61", InsuranceInformation.WopEnum.Param61),
    new tabelle( "62", InsuranceInformation.WopEnum.Param62),
    new tabelle( "71", InsuranceInformation.WopEnum.Param71),
    new tabelle( "72", InsuranceInformation.WopEnum.Param72),
    new tabelle( "73", InsuranceInformation.WopEnum.Param73),
    new tabelle( "78", InsuranceInformation.WopEnum.Param78),
    new tabelle( "83", InsuranceInformation.WopEnum.Param83),
    new tabelle( "88", InsuranceInformation.WopEnum.Param88),
    new tabelle( "93", InsuranceInformation.WopEnum.Param93),
    new tabelle( "98", InsuranceInformation.WopEnum.Param98)};
            foreach (var tt in t)
            {
                // String == compares exactly: "17" yields Param17, while "17 " or "1" without its
                // leading zero match nothing. A null v never matches either.
                if (v == tt.Kuerzel)
                    return tt.wop;
            }
            // Reached for any unlisted code, including "00" itself, null and empty input.
            return InsuranceInformation.WopEnum.Param00;
        }
        /// <summary>
        /// Pairs one input code (Kuerzel) with the enum value it maps to.
        /// </summary>
        private class tabelle
        {
            public string Kuerzel;
            public InsuranceInformation.WopEnum wop;
            public tabelle(string Kuerzel, InsuranceInformation.WopEnum wop)
            {
                this.Kuerzel = Kuerzel;
                this.wop = wop;
            }
        }

    }
}
