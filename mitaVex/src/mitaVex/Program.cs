/*
 * Entry point for the command-line tool. Main registers code-page encodings, sets the console to
 * Windows-1252 and initialises Ausgabe. It then lets dispatch choose a handler by args[0] and
 * returns that handler's result as the exit code. Each handler receives the full args array, and
 * Tools.CommandLineToObject skips args[0] when reading "-Name Wert" pairs. dispatch catches every
 * exception a handler throws, writes a report and returns 1.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace mitaVex
{
    internal class Program
    {
        static int Main(string[] args)
        {
            // init must run first. Every later call to Encoding.GetEncoding(1252), for the console
            // and in MailHeaders and test, depends on the provider it registers.
            init();
            Ausgabe.InitFuerExe();
            return dispatch(args);
        }

        public static int dispatch(string[] args)
        {
            try
            {
                // Called without arguments, the tool prints its own exe path as an error and exits
                // with 1.
                if (args.Length == 0)
                {
                    Ausgabe.ErrorWriteLine("kein Parameter:" + Process.GetCurrentProcess().MainModule.FileName);
                    return 1;
                }
                // Command names must match exactly, including case. An unknown name lists all
                // arguments and returns 1.
                switch (args[0])
                {
                    case "SmtpMail":
                        return WolfSMTP.SmtpMail(args);
                    case "SendEmlWithSmtp":
                        return SmtpSendEmlFile.SendEmlWithSmtp(args);
                    case "GetMailText":
                        return MailAnalyze.GetMailText(args);
                    case "GetMailHeaders":
                        return MailHeaders.GetMailHeaders(args);
                    case "GetMailAnhangListe":
                        return MailAnhaenge.GetMailAnhangListe(args);
                    case "SpeichereMailAnhang":
                        return MailAnhaenge.SpeichereMailAnhang(args);
                    case "AnzahlPOP3Mails":
                        return WolfPop3.AnzahlPOP3Mails(args);
                    case "POP3MailsAbholen":
                        return WolfPop3.POP3MailsAbholen(args);
                    case "EntpackeNutzdaten":
                        return SylelinQES.EntpackeNutzdaten(args);
                    case "LDAP":
                        return WolfLDAP.MyLDAP(args);
                    case "ErzeugePDF417BarcodeFuerAU":
                        return BarcodePDF417.ErzeugePDF417BarcodeFuerAU(args);
                    case "test":
                        return TelematikID.Test();
                    case "GibTelematikIDAusZertifikat":
                        return TelematikID.GibTelematikIDAusZertifikat(args);
                    case "MyCSharpInternetFileTransfer.PostDataAndGetFileEx":
                        return MyCSharpInternetFileTransfer.PostDataAndGetFileEx(args);
                    default:
                        Ausgabe.ErrorWriteLine("falscher Parameter:" + ParamAlsString(args));
                        return 1;
                }
            }
            catch (Exception ex)
            {
                string inhalt = "";
                // For an SmtpException the report gains an extra line with the SMTP status code.
                if (ex is System.Net.Mail.SmtpException)
                {
                    String statusCode = ((System.Net.Mail.SmtpException)ex).StatusCode.ToString();
                    inhalt = "SMTP-Statuscode : " + statusCode + Environment.NewLine;
                }

                // The stack trace appears only when Tools.ZeigStackTrace finds "-ZeigStackTrace 1"
                // as a name/value pair at positions 1, 3, 5 and so on. For example, "LDAP
                // -ZeigStackTrace 1" shows it, but a stray value that shifts the pairs hides it.
                Ausgabe.ErrorWriteLine(Environment.NewLine +
                                        "Ausnahme in TalmeFen: " + Environment.NewLine +
                                        "Message: " + ex.Message + Environment.NewLine +
                                        inhalt +
                                        "Typ: " + ex.GetType()?.ToString() + Environment.NewLine +
                                        "TalmeFen-Version vom: " + ErstellungsDatum() + Environment.NewLine +
                                        (Tools.ZeigStackTrace(args) ? "StackTrace: " + ex.StackTrace + Environment.NewLine : "") +
                                        "Quelle: " + ex.Source + Environment.NewLine +
                                        "Exe: " + Process.GetCurrentProcess().MainModule.FileName);
                return 1;
            }
        }

        static string ErstellungsDatum()
        {
            return TalmeFen.Properties.Resources.ErstellungsDatum;
        }

        static string ParamAlsString(string[] args)
        {
            string s = "";
            for (int i = 0; i < args.Length; i++)
            {
                // Every argument is prefixed with '|'. For example, {"Foo", "-a", "1"} gives
                // "|Foo|-a|1".
                s = s + "|" + args[i];
            }
            return s;
        }

        static void init()
        {
            // On .NET Core and later, Windows code pages such as 1252 exist only after this
            // provider is registered. Without it, GetEncoding(1252) on the next line throws.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Console.OutputEncoding = Encoding.GetEncoding(1252);
        }
    }
}
