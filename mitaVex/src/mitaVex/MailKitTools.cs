/*
 * Maps the strings "0" to "4" onto SecureSocketOptions None, Auto, SslOnConnect, StartTls and
 * StartTlsWhenAvailable, in that order; any other value, including "" or null, throws.
 */
using System;
using MailKit.Security;

namespace mitaVex
{
    class MailKitTools
    {

        public static SecureSocketOptions SecureSocketOption(string enableSsl)
        {
            if (enableSsl == "0")
            { return MailKit.Security.SecureSocketOptions.None; }
            else if (enableSsl == "1")
            { return MailKit.Security.SecureSocketOptions.Auto; }
            else if (enableSsl == "2")
            { return MailKit.Security.SecureSocketOptions.SslOnConnect; }
            else if (enableSsl == "3")
            { return MailKit.Security.SecureSocketOptions.StartTls; }
            else if (enableSsl == "4")
            { return MailKit.Security.SecureSocketOptions.StartTlsWhenAvailable; }
            else
                throw new Exception("SecureSocketOptions ungültig");
        }



    }
}
