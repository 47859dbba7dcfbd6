/*
 * Resolves a host name by DNS and prints the first address that isIPv4 accepts, without a newline,
 * or returns exit code 1 when none qualifies.
 */
using System;
using System.Net;
using mitaVex;

namespace easyTIInterface
{
    internal class WolfNetTools
    {
        internal static int GibIPAdressV4(string[] args)
        {
            var par = Tools.ParamObjectFromCommandLine<Param>(args);

            IPHostEntry heserver = Dns.GetHostEntry(par.Hostname);
            foreach (IPAddress x in heserver.AddressList)
            {
                if (isIPv4(x))
                {
                    Console.Write(x);
                    return 0;
                }
            }
            return 1;
        }

        private class Param
        {
            public string Hostname;
        }

        /// <summary>
        /// Counts the dots by comparing the text's length before and after removing them. Exactly
        /// three, as in a.b.c.d, counts as IPv4.
        /// </summary>
        internal static bool isIPv4(IPAddress address)
        {
            var t = address.ToString();
            var ll = t.Length - t.Replace(".", "").Length;
            return ll==3;
        }
    }
}
