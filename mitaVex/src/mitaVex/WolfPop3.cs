/*
 * Uses MailKit, with POP3 settings parsed from the command line, to either print the mailbox's
 * message count or save up to a given number of messages as .eml files and optionally delete them.
 * Both methods accept only certificates with no policy errors, authenticate, do their work and
 * disconnect. Each writes its count through Ausgabe and returns 0.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using MailKit.Net.Pop3;
using MailKit.Security;
using MimeKit;

namespace mitaVex
{
    internal class Pop3Param
    {
        public string POP3Server;
        public string POP3Port;
        public string EnableSsl;
        public string Kontoname;
        public string Passwort;
    }

    class WolfPop3


    {


        internal static int AnzahlPOP3Mails(string[] args)
        {
            Pop3Param par = new Pop3Param();
            Tools.CommandLineToObject(args, par);
            using (var client = new Pop3Client())
            {
                // accept only SSL certificates that pass validation (also after STARTTLS)
                client.CheckCertificateRevocation = false;
                client.ServerCertificateValidationCallback = (s, c, h, e) => e == SslPolicyErrors.None;

                client.Connect(par.POP3Server, int.Parse(par.POP3Port), MailKitTools.SecureSocketOption(par.EnableSsl));

                client.Authenticate(par.Kontoname, par.Passwort);

                // get all messages
                Ausgabe.Write(client.Count.ToString() ?? "");

                client.Disconnect(true);
            }

            return 0;
        }


        public class Pop3ParamAbhol
        {
            public string MaxAnzahlAbholen;
            public string LoeschenNachAbholen;
            public string Dateiname;
        }

        internal static int POP3MailsAbholen(string[] args)
        {
            Pop3ParamAbhol par = new Pop3ParamAbhol();
            Tools.CommandLineToObject(args, par);

            // The same argument array is parsed twice, into download options and connection
            // options, so one command line carries both sets.
            Pop3Param parpop3 = new Pop3Param();
            Tools.CommandLineToObject(args, parpop3);

            int anz = 0;
            // int.Parse throws on a missing or non-numeric limit before any connection is opened.
            int maxabholen = int.Parse(par.MaxAnzahlAbholen);
            using (var client = new Pop3Client())
            {
                // 720000 ms is a 12-minute timeout per operation.
                client.Timeout = 720000;
                client.CheckCertificateRevocation = false;
                client.ServerCertificateValidationCallback = (s, c, h, e) => e == SslPolicyErrors.None;
                client.Connect(parpop3.POP3Server, int.Parse(parpop3.POP3Port), MailKitTools.SecureSocketOption(parpop3.EnableSsl));
                client.Authenticate(parpop3.Kontoname, parpop3.Passwort);

                // get all messages
                for (var i = 0; i < Math.Min(client.Count , maxabholen) ;i++ )
                {
                    
                    var message = client.GetMessage(i);
                    // The zero-based index is appended to the given prefix, so prefix "mail"
                    // yields mail0.eml, mail1.eml and so on.
                    message.WriteTo(par.Dateiname +i.ToString() +".eml");
                    anz++;

                    //process the message
                    if (par.LoeschenNachAbholen == "1")
                    {
                        // In POP3 a deletion only marks the message, so later indexes stay valid,
                        // and removal happens when Disconnect(true) ends the session.
                        client.DeleteMessage(i);
                    }
                }

                client.Disconnect(true);
                // The count of saved messages is printed after the session has closed.
                Ausgabe.Write(anz.ToString() ?? "");
            }

            return 0;
        }

    }

}
