/*
 * Loads a saved e-mail with MimeKit and writes the one part that BodyTypeToGet chooses through
 * Ausgabe: the text body, HTML body, sender, recipients, subject or all headers. The file name
 * goes to the error channel first. For HTML, ContainsUtf8 looks for a charset declaration. Run as
 * a program, that result picks the console encoding for the write. Otherwise codierungAnpassen
 * rewrites the text before it is handed on.
 */
using MimeKit;
using System;
using System.Text;


namespace mitaVex
{
    class MailAnalyze
    {
        public class MailAnalyzeParam
        {
            public string FilenameWin;
            public string BodyTypeToGet;
        }

        internal static int GetMailText(string[] args)
        {
            MailAnalyzeParam par = new MailAnalyzeParam();
            Tools.CommandLineToObject(args, par);

            Ausgabe.ErrorWriteLine("FilenameWin in GetMailText: " + par.FilenameWin);

            MimeMessage mm = MimeMessage.Load(par.FilenameWin);
            if (par.BodyTypeToGet == "TextBody")
            {
                Ausgabe.Write(mm.TextBody);
            }
            else if (par.BodyTypeToGet == "HtmlBody")
            {
                // In program mode the console encoding changes only for this one write and is then
                // set back, so later output keeps the previous encoding.
                if (Ausgabe.GetAusgabeArtIstExe())
                {
                    // A null or empty HTML body writes nothing in either branch.
                    if (mm.HtmlBody?.Length > 0)
                    {
                        // Konsolencodierung hier speichern
                        Encoding codierung = Console.OutputEncoding;

                        // Neue Konsolencodierung festlegen
                        if (ContainsUtf8(mm.HtmlBody))
                        {
                            Console.OutputEncoding = Encoding.GetEncoding("utf-8");
                        }
                        else
                        {
                            Console.OutputEncoding = Encoding.GetEncoding(1252);        //latin1
                        }
                        Ausgabe.Write(mm.HtmlBody);
                        Console.OutputEncoding = codierung;

                    }
                }
                else
                {
                    if (mm.HtmlBody?.Length > 0)
                    {

                        Ausgabe.Write(codierungAnpassen(mm.HtmlBody));

                    }
                }
            }
            else if (par.BodyTypeToGet == "From")
            {
                // A missing From or To list writes an empty string instead.
                Ausgabe.Write((mm.From)?.ToString() ?? "");
            }
            else if (par.BodyTypeToGet == "To")
            {
                Ausgabe.Write((mm.To)?.ToString() ?? "");
            }
            else if (par.BodyTypeToGet == "Subject")
            {
                Ausgabe.Write(mm.Subject);
            }
            else if (par.BodyTypeToGet == "Headers")
            {
                foreach (var h in mm.Headers)
                {
                    Ausgabe.WriteLine(h.Field);
                    Ausgabe.WriteLine(h.Value);
                }
            }
            else
            {
                // Any other value, including null, throws, and by this point the mail file has
                // already been loaded.
                throw new System.SystemException("GetMailText: BodyTypeToGet ungültig:" + par.BodyTypeToGet);
            }
            return 0;
        }

        private static string codierungAnpassen(string htmlBody)
        {
            string ua;
            if (!ContainsUtf8(htmlBody))
            {
                // Without a UTF-8 declaration the text is round-tripped through code page 1252, so
                // characters outside that code page do not come back unchanged.
                byte[] Bytes = Encoding.GetEncoding(1252).GetBytes(htmlBody);
                ua = Encoding.GetEncoding(1252).GetString(Bytes);
            }
            else
            {

                // With a UTF-8 declaration, each UTF-8 byte becomes one Latin-1 character. For
                // example, ä (U+00E4) gives the bytes C3 A4, which become the two characters Ã¤.
                byte[] utf8Bytes = Encoding.UTF8.GetBytes(htmlBody);
                ua = Encoding.Latin1.GetString(utf8Bytes);

            }
            return ua;
        }

        private static bool ContainsUtf8(string htmlBody)
        {
            if (htmlBody == null)
            {
                return false;
            }

            // Only the first 500 characters are searched, ignoring case, for charset=utf-8 with or
            // without double quotes. Other spellings, such as ones with spaces or single quotes,
            // count as not UTF-8.
            string sub = htmlBody.Substring(0, Math.Min(htmlBody.Length, 500));
            return ContainsIgnoreCase(sub, "charset=utf-8") || ContainsIgnoreCase(sub, "charset=\"utf-8\"");

        }

        internal static bool ContainsIgnoreCase(string s, string sub)
        {
            return s.IndexOf(sub, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
