/*
 * Builds a plain-text email with optional attachments and headers from command-line arguments and
 * sends it through MailKit. SmtpMail parses the arguments into smtpParam. DoSmtpMail assembles a
 * multipart/mixed message with the body text first and the attachments after it. SendeMitMailkit
 * can save the message to a file, then sends it through DSNSmtpClient, which asks for delivery
 * status notifications when DSN is "1". The attachment file streams are kept in a
 * SelbstLoeschendeFileStreamList that DoSmtpMail disposes once sending finishes or fails.
 */
using System;
using MailKit.Net.Smtp;
using MailKit;

using MailKit.Security;
using MimeKit;
using System.Threading;
using MailKit.Net.Pop3;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.IO;


namespace mitaVex
{
    internal class smtpParam
    {
        /// <summary>
        /// This default is used for authentication unless the command line supplies a value.
        /// </summary>
        public string Passwort = "test";      // gibt es beim API nicht
        public string EmailTo;
        public string BCC;
        public string EmailFrom;
        public string Subject;
        public string Body;
        public string BodyAsFile;
        public string Attachments;
        public string ContentDescriptions;

        /// <summary>
        /// Names and values are '|'-separated lists of equal length; the second pair lets a further
        /// header list be given on its own.
        /// </summary>
        public string XHeaderName;
        public string XHeaderWert;
        public string XHeaderName2;
        public string XHeaderWert2;
        public string SMTPServer;
        public string SMTPPort;
        public string EnableSsl;
        public string Kontoname;
        public string EmailFilename;
        public string DSN;
    }

    /// <summary>
    /// An SMTP client that either asks for delivery status notifications on every recipient or on
    /// none, chosen once in the constructor.
    /// </summary>
    internal class DSNSmtpClient : SmtpClient
    {
        bool DSN = false;
        public DSNSmtpClient(bool DSN) : base()
        {
            this.DSN = DSN;
        }

        /// <summary>
        /// MailKit asks this for each recipient. Null sends no NOTIFY parameter, while the flag set
        /// asks the server to report success, failure and delay.
        /// </summary>
        protected override DeliveryStatusNotification? GetDeliveryStatusNotifications(MimeMessage message, MailboxAddress mailbox)
        {
            if (DSN)
                return DeliveryStatusNotification.Success | DeliveryStatusNotification.Failure | DeliveryStatusNotification.Delay;
            else
                return null;
        }
    }


    static class WolfSMTP
    {

        internal static int SmtpMail(string[] args)
        {
            smtpParam par = new smtpParam();
            Tools.CommandLineToObject(args, par);
            DoSmtpMail(par);

            // Always returns 0; failures reach the caller as exceptions.
            return 0;
        }



        private static void DoSmtpMail(smtpParam p)
        {
            // Created before the try so the finally can dispose every attachment stream opened,
            // even if building or sending fails partway.
            var selbstLoeschendeFileStreamList = new SelbstLoeschendeFileStreamList();
            try
            {
                var message = new MimeMessage();
                // The display name is empty, so only the bare address is used.
                message.From.Add(new MailboxAddress("", p.EmailFrom));
                message.To.Add(new MailboxAddress("", p.EmailTo));
                if (p.BCC != "") { message.Bcc.Add(new MailboxAddress("", p.BCC)); }

                message.Subject = p.Subject;

                var textPart = new TextPart("plain")
                {
                    Text = GetBody(p)
                };


                AddHeaderList(ref message, ref p);

                // multipart/mixed keeps the text part first, with each attachment as a following
                // part.
                var mpart = new Multipart("mixed");

                mpart.Add(textPart);

                AddMultiPartList(mpart, ref p, selbstLoeschendeFileStreamList);

                message.Body = mpart;

                // The attachment streams must still be open here, because the attachment contents
                // are read from them while the message is written or sent.
                SendeMitMailkit(message, p);
            }
            finally
            {
                
                if (selbstLoeschendeFileStreamList != null)
                    selbstLoeschendeFileStreamList.Dispose();

            }
        }

        private static void SendeMitMailkit(MimeMessage mime, smtpParam p)
        {

            // The file is written before connecting, so it exists even if sending then fails.
            if (p.EmailFilename != "") { mime.WriteTo(p.EmailFilename); }                       //p.EmailFilename ist von den Clients befüllt,  wird in der App nicht verwendet

            using (var client = new DSNSmtpClient(p.DSN == "1"))  //p.dsn==1 wird übergeben um DSN-Benachrichtigungen auszulösen
            {
                // 360000 ms is a 6-minute timeout.
                client.Timeout = 360000;
                client.CheckCertificateRevocation = false;
                client.ServerCertificateValidationCallback = (s, c, h, e) => e == SslPolicyErrors.None;
                client.Connect(p.SMTPServer, int.Parse(p.SMTPPort), MailKitTools.SecureSocketOption(p.EnableSsl));

                client.Authenticate(p.Kontoname, p.Passwort);

                client.Send(mime);
                client.Disconnect(true);
            }
        }






        /// <summary>
        /// Messageheaders anfügen
        /// Aufruf: AddHeaderList(X-Header-Name, X-Header-Wert);
        /// X-Header-Name und X-Header-Wert sind durch '|' aufgelistete Namen und Werte
        /// </summary>
        private static void AddHeaderList(ref MimeMessage message, ref smtpParam p)
        {
            AddHeader(p.XHeaderName, p.XHeaderWert, ref message);
            AddHeader(p.XHeaderName2, p.XHeaderWert2, ref message);
        }

        /// <summary>
        /// Splits both lists on '|' and pairs them by position: names "X-A|X-B" with values "1|2"
        /// add X-A: 1 and X-B: 2. Unequal counts throw before any header is added. An empty name
        /// list splits into one empty entry and adds nothing, so passing "" for both means no
        /// headers.
        /// </summary>
        private static void AddHeader(string HeaderNamen, string HeaderWerte, ref MimeMessage message)
        {
            string[] names = HeaderNamen.Split('|');
            string[] werte = HeaderWerte.Split('|');
            if (werte.Length != names.Length)
            {
                throw new Exception("AddHeaderList:Header- und Wertliste sind ungleich lang");
            }
            if (names[0].Equals(""))
            {
            }
            else
            {
                for (int i = 0; i < names.Length; i++)
                    message.Headers.Add(names[i], werte[i]);
            }
        }
        private static string GetBody(smtpParam p)
        {
            // The body file is read only when Body is empty and BodyAsFile names a file, decoding
            // it as Windows-1252.
            if (p.Body.Equals("") && !p.BodyAsFile.Equals(""))
            {
                return File.ReadAllText(p.BodyAsFile, System.Text.Encoding.GetEncoding(1252));
            }
            else
            {
                return p.Body;
            }
        }

        /// <summary>
        /// Returns the i-th '|'-separated description, or "" when i is out of range.
        /// </summary>
        private static string ContentDesc(int i, smtpParam p)
        {
            string[] ContentDescs = p.ContentDescriptions.Split('|');
            if (i >= 0 & i < ContentDescs.Length)
                return ContentDescs[i];
            else
                return "";
        }


        //Multipart Add attachments
        private static void AddMultiPartList(Multipart mpart, ref smtpParam p, SelbstLoeschendeFileStreamList selbstLoeschendeFileStreamList)
        {
            // Empty entries are skipped but still use up an index, so "a.pdf||c.txt" with
            // descriptions "A||C" pairs c.txt with C.
            string[] attachments = p.Attachments.Split('|');

            for (int i = 0; i < attachments.Length; i++)
            {
                string attachment = attachments[i];
                if (!attachment.Equals(""))
                {
                    var fs = File.OpenRead(attachment);
                    selbstLoeschendeFileStreamList.Add(fs);
                    MimePart mpart1 = new MimePart()
                    {
                        Content = new MimeContent(fs, ContentEncoding.Default),
                        ContentDisposition = new ContentDisposition(ContentDisposition.Attachment),
                        ContentTransferEncoding = ContentEncoding.Base64,
                        FileName = Path.GetFileName(attachment)
                    };

                    string ContentD = ContentDesc(i, p);
                    if (!ContentD.Equals(""))
                    {
                        // A Content-Description header is added only when a description exists for
                        // this position.
                        mpart1.Headers.Add("Content-Description", ContentD);
                    }
                    mpart.Add(mpart1);
                }
            }
        }


    }
}
