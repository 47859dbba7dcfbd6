/*
 * Logs in to the gateway with the URL, user and password from the command line, prints only the
 * access token followed by a newline on standard output, and returns 0.
 */
using System;
using Org.OpenAPITools.Api;
using Org.OpenAPITools.Model;
using mitaVex;

namespace easyTIInterface
{
    internal class EtiLogin
    {
        internal static int LoginUndGibToken(string[] args)
        {
            var par = Tools.ParamObjectFromCommandLine<etiTools.StdEasyTIParam>(args);
            // The connection is set up with the base URL before the login call is made.
            etiTools.InitConnectionToEasyTI(par.easyTIBasisUrl);
            string UserName = par.easyTIUser;
            string Passwort = par.easyTIPasswort;

            //External-API-Login
            var user = new User(password: Passwort, username: UserName);
            RestResponseToken response = new AuthenticationAPIApi().Login(user);
            // Nothing else is written, so a calling program can capture the output as the token.
            Console.WriteLine(response.Data.AccessToken);
 

            return 0;
        }

    }
}
