using mitaVex;
using Org.OpenAPITools.Api;
using System;

using Newtonsoft.Json.Linq;
using Org.OpenAPITools.Client;
using Newtonsoft.Json;
using Org.OpenAPITools.Model;

namespace easyTIInterface
{
    class EtiLogin
    {
        /// <summary>
        /// Prints only the access token to stdout so a caller can capture it; login errors
        /// propagate as exceptions.
        /// </summary>
        internal static int LoginUndGibToken(string[] args)
        {
            etiTools.StdEasyTIParam p = Tools.ParamObjectFromCommandLine<etiTools.StdEasyTIParam>(args);
            etiTools.InitConnectionToEasyTI(p.easyTIBasisUrl);
            User user = new User(p.easyTIUser, p.easyTIPasswort);
            var apiToken = new AuthenticationAPIApi();
            RestResponseToken token = apiToken.Login(user);
            Console.WriteLine(token.Data.AccessToken);
            return 0;
        }
    }
}
