/*
 * Sends a stored .eml message over SMTP after replacing its sender and recipient with the single
 * addresses given on the command line.
 */
using MailKit.Net.Smtp;
using MimeKit;

namespace mitaVex
{
    class Param
    {
        public string SMTPServer;
        public string SMTPPort;
        public string EnableSsl;
        public string Kontoname;
        public string Passwort;
        public string EmlFilenameWin;
        public string From;
        public string To;
    }
    internal class SmtpSendEmlFile
    {
        internal static int SendEmlWithSmtp(string[] args)
        {
            Param par = Tools.ParamObjectFromCommandLine<Param>(args);
            var message = MimeMessage.Load(par.EmlFilenameWin );
            message.From.Clear();
            // Because the lists are cleared first, any From and To entries in the file are
            // dropped, and the new mailboxes get an empty display name.
            message.From.Add(new MailboxAddress("", par.From));
            message.To.Clear();
            message.To.Add(new MailboxAddress("", par.To));

            using (var smtpClient = new DSNSmtpClient(false))
            {
                smtpClient.CheckCertificateRevocation = false;
                // int.Parse throws on a non-numeric SMTPPort, and the encryption mode is derived
                // from EnableSsl by MailKitTools.SecureSocketOption.
                smtpClient.Connect(par.SMTPServer, int.Parse(par.SMTPPort), MailKitTools.SecureSocketOption(par.EnableSsl));
                smtpClient.Authenticate(par.Kontoname, par.Passwort);
                smtpClient.Send(message);
                smtpClient.Disconnect(true);
            }
            return 0;
        }
    }
}
