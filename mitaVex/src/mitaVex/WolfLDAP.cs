/*
 * Runs an anonymous LDAP subtree search built from command-line arguments and prints each returned
 * entry's DN and attribute values through Ausgabe. MyLDAP fills an LdapParam with
 * Tools.CommandLineToObject. DoLdap then connects, using SSL and a client certificate when asked,
 * binds, searches and prints the results.
 */
using System;
using System.Collections;
using System.DirectoryServices.Protocols;
using System.Security.Cryptography.X509Certificates;

namespace mitaVex
{
    class WolfLDAP
    {
        /// <summary>
        /// Erweiterung für TalmeFen, 
        /// Aufrufbeispiel:    (convert Dateien nach UTF-8)
        /// talmefen.exe LDAPTest -server "127.0.0.1" -port 636 -ssl 1 -ZertfileWin "client.pfx" -ZertPasswort "passwort" -dc "dc=example,dc=com" -filter "uid=user45,ou=m,c=de"
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        internal static int MyLDAP(string[] args)
        {
            var par = new LdapParam();
            Tools.CommandLineToObject(args, par);
            return DoLdap(par);
        }



        private static int DoLdap(LdapParam par)
        {
            using var con = new LdapConnection(par.server + ":" + par.port);
            con.SessionOptions.ProtocolVersion = 3;                 //Setting LDAPv3

            // A client certificate is loaded only when SSL is requested and a certificate file
            // name is given; without SSL the file is ignored.
            if (par.ssl == "1" & par.ZertfileWin != "")
            {
                con.ClientCertificates.Add(new X509Certificate2(par.ZertfileWin, par.ZertPasswort));
            }
            con.SessionOptions.SecureSocketLayer = (par.ssl == "1");
            con.AuthType = AuthType.Anonymous;

            // Requests that take longer than 16 seconds time out.
            con.Timeout = new TimeSpan(0, 0, 16);
            con.Bind();
            var searchRequest = new SearchRequest(
                    par.dc,
                    par.suchstring,
                    SearchScope.Subtree
            );
            // Caps the result at 100 entries.
            searchRequest.SizeLimit = 100;
            SearchResponse searchResponse = null;
            try
            {
                searchResponse = (SearchResponse)con.SendRequest(searchRequest);
            }
            catch (DirectoryOperationException e)
            {
                // When the server cuts a search short, SendRequest throws
                // DirectoryOperationException, but its Response still holds the entries already
                // received, so those are printed instead of being lost.
                searchResponse = (SearchResponse)e.Response;
            }
            foreach (SearchResultEntry entry in searchResponse.Entries)
            {
                Ausgabe.WriteLine("DN: " + entry.DistinguishedName);
                foreach (DictionaryEntry attrib in entry.Attributes)
                {
                    DirectoryAttribute at = (DirectoryAttribute)attrib.Value;
                    // An attribute can hold several values, so each value gets its own
                    // tab-indented line, and a blank line follows each attribute.
                    for (int i = 0; i < at.Count; i++)
                    {
                        Ausgabe.WriteLine("\t" + attrib.Key?.ToString() + ": " + at[i]?.ToString());
                    }
                    Ausgabe.WriteLine("");
                }
            }
            // Returns 0 on completion; a failed bind or connection ends in an exception instead.
            return 0;
        }


    }
}
