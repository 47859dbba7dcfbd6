/*
 * Prepares the shared client configuration and logs in. The base URL is set on
 * Configuration.Default, then the login response's access token is added there as a Bearer
 * Authorization header. Commands call InitAndLogin before creating their API objects.
 */
using mitaVex;
using Newtonsoft.Json.Linq;
using Org.OpenAPITools.Api;
using Org.OpenAPITools.Client;
using System.Net;
using System.Net.Security;
using Org.OpenAPITools.Model;

namespace easyTIInterface
{
    class etiTools
    {
        internal static void InitAndLogin(string[] args)
        {
            StdEasyTIParam p = Tools.ParamObjectFromCommandLine<StdEasyTIParam>(args);
            InitAndLogin(p.easyTIBasisUrl, p.easyTIUser, p.easyTIPasswort);
        }
        internal static void InitAndLogin(string easyTIBasisUrl, string easyTIUser, string easyTIPasswort)
        {
            InitConnectionToEasyTI(easyTIBasisUrl);
            Login(easyTIUser, easyTIPasswort);
        }
        public static void InitConnectionToEasyTI(string easyTIBasisUrl)
        {
            Configuration.Default.BasePath = easyTIBasisUrl;
            // Adds a handler that accepts a server certificate only when there are no SSL policy
            // errors. Each call adds another handler.
            ServicePointManager.ServerCertificateValidationCallback +=
                         (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
        }

        public static void Login(string easyTIUser, string easyTIPasswort)
        {
            User user = new User(easyTIUser, easyTIPasswort);
            var apiToken = new AuthenticationAPIApi();
            RestResponseToken token = apiToken.Login(user);
            // The token is read from the path data.access_token of the response serialized to
            // JSON.
            JObject o = JObject.Parse(token.ToJson());
            var jzweig = o.SelectToken("data.access_token");
            var accessToken = (string)jzweig;
            Configuration.Default.AddDefaultHeader("Authorization", "Bearer " + accessToken);
        }
        internal class StdEasyTIParam
        {
            public string easyTIBasisUrl;
            public string easyTIUser;
            public string easyTIPasswort;
        }

    }
}
