/*
 * Switches a card's comfort signature on or off, or reports its state, through the signature API.
 * KomfortSignatur reads cardHandle and wasTun from the command line, logs in, then hands the Param
 * to one of three handlers. Each handler creates its own API client, returns 0 on success and 1 on
 * failure, and writes errors to standard error.
 */
using mitaVex;
using Org.OpenAPITools.Api;
using Org.OpenAPITools.Model;
using System;

namespace easyTIInterface
{
    class KomfortSig
    {
        class Param
        {
            public string cardHandle;
            public string wasTun;
        }

        /// <summary>
        /// Login runs before the switch, so every value of wasTun logs in, even an unknown one. An
        /// unknown value then returns 0 without any API call. Exceptions from parsing or login are
        /// not caught here and propagate to the caller.
        /// </summary>
        internal static int KomfortSignatur(string[] args)
        {
            Param p = Tools.ParamObjectFromCommandLine<Param>(args);

            etiTools.InitAndLogin(args);

            switch (p.wasTun)
            {
                case "Ein":
                    return Ein(p);
                case "Aus":
                    return Aus(p);
                case "Status":
                    return Status(p);
                default:
                    return 0;
            }



        }

        private static int Status(Param par)
        {
            SignatureAPIApi api = new SignatureAPIApi();
            var cardhandle = par.cardHandle;
            try
            {
                var res = api.GetComfortSignatureMode(cardhandle);
                // Prints one combined line of three fields: Active as 0 or 1, the remaining count,
                // and the remaining time formatted with "F".
                Console.WriteLine(Tools.cc(new string[]{
                    Tools.BoolTo01(res.Data.Active),
                    res.Data.CountRemaining.ToString(),
                    res.Data.TimeRemaining.ToString("F")
                }));
                return 0;

            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Fehler bei SignatureAPIApi.getComfortSignatureMode: " + Tools.SplitString(ex.Message));
                return 1;
            }
        }

        private static int Aus(Param par)
        {
            SignatureAPIApi api = new SignatureAPIApi();
            var cardhandle = par.cardHandle;
            try
            {
                var res = api.DeactivateComfortSignature(cardhandle);
                // A call that succeeds but still reports the signature as active counts as a
                // failure and returns 1.
                if (res.Data.Active == false)
                    return 0;
                Console.Error.WriteLine("Fehler bei SignatureAPIApi.DeactivateComfortSignature: " +
                 Environment.NewLine + "Success, aber nicht Active=false" + Environment.NewLine
                    );
                return 1;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Fehler bei SignatureAPIApi.DeactivateComfortSignature:" +
                    Environment.NewLine +
                    Tools.SplitString(ex.Message));
                return 1;
            }
        }

        private static int Ein(Param par)
        {
            SignatureAPIApi api = new SignatureAPIApi();
            var cardhandle = par.cardHandle;
            try
            {
                var res = api.ActivateComfortSignature(cardhandle);
                // Mirrors Aus: success needs Active to be true in the response. Otherwise 1 is
                // returned, even though no exception occurred.
                if (res.Data.Active == true)
                    return 0;
                Console.Error.WriteLine("Fehler bei SignatureAPIApi.ActivateComfortSignature: " +
                    Environment.NewLine + "Success, aber nicht Active=true" + Environment.NewLine
                    );
                return 1;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Fehler bei SignatureAPIApi.ActivateComfortSignature: " +
                    Environment.NewLine +
                    Tools.SplitString(ex.Message)
                    );
                return 1;
            }
        }
    }
}
