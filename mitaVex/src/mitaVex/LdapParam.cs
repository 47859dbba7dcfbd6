/*
 * Holds LDAP connection and search settings as plain strings, including port and ssl, which are
 * not converted here.
 */
using System.DirectoryServices.Protocols;
using System.Security.Cryptography.X509Certificates;

namespace mitaVex
{
    internal class LdapParam
    {
        public string server;
        public string port;
        public string ssl;
        public string ZertfileWin;
        public string ZertPasswort;
        public string dc;
        public string suchstring;
    }
}
