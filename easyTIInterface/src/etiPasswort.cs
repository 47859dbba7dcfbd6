/*
 * Changes the logged-in user's password. The same arguments are parsed twice, once for
 * neuesPasswort and once for the login fields. The current login password therefore also serves as
 * the old password in the change request.
 */
using mitaVex;
using Org.OpenAPITools.Api;
using System;
using static easyTIInterface.etiTools;

namespace easyTIInterface
{
    class etiPasswort
    {
        internal static int AenderePasswort(string[] args)
        {
            Param p = Tools.ParamObjectFromCommandLine<Param>(args);
            etiTools.StdEasyTIParam p2 = Tools.ParamObjectFromCommandLine<etiTools.StdEasyTIParam>(args);
            // Login sits outside the try, so its failures propagate instead of returning 1.
            InitAndLogin(args);
            try
            {
                UserAPIApi api = new UserAPIApi();
                var cp = new Org.OpenAPITools.Model.ChangePassword(p2.easyTIPasswort, p.neuesPasswort);
                var uu = GetUUIDofUser(p2.easyTIUser);
                api.ChangePasswordOfCurrentUser(uu, cp, null);

                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Fehler bei etiPasswort.AenderePasswort: " + Tools.SplitString(ex.Message));
                return 1;
            }
        }

        /// <summary>
        /// Scans all users for the first exact username match. If none matches it throws, and the
        /// catch in AenderePasswort turns that into exit code 1.
        /// </summary>
        private static string GetUUIDofUser(string easyTIUser)
        {
            var api = new UserAPIApi();
            var u = api.GetUsers();
            foreach (var usr in u.Data)
            {
                if (usr.Username == easyTIUser)
                {
                    return usr.EasytiUUID;
                }
            }
            throw new Exception("GetUUIDofUser: UUID von '" + easyTIUser + "' konnte nicht ermittelt werden.");
        }

        class Param
        {
            public string neuesPasswort;
        }
    }
}
