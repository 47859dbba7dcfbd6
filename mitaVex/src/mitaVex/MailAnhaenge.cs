/*
 * Lists and extracts the attachments of an .eml file for a calling program, with parameters passed
 * as "-Name Wert" pairs. GetMailAnhangListe loads the message, walks mm.Attachments in order and
 * writes one '|'-joined line per attachment: a 1-based index, "M" for an attached message or "A"
 * for any other part, and the file name with every '|' removed. SpeichereMailAnhang walks the same
 * list and counts the same way, so an index taken from the list picks the same entity. It returns
 * 0 once the file is written, or 1 when no attachment has that index.
 */
using MimeKit;
using System.IO;

namespace mitaVex
{
    class MailAnhaenge
    {

        private class GetMailAnhangListeParam
        {
            public string emlFileWin;
        }

        internal static int GetMailAnhangListe(string[] args)
        {
            GetMailAnhangListeParam par = new GetMailAnhangListeParam();
            Tools.CommandLineToObject<GetMailAnhangListeParam>(args, par);
            MimeMessage mm = MimeMessage.Load(par.emlFileWin);
            // The counter is raised before each line is written, so numbering starts at 1. For
            // example, a PDF followed by an attached mail gives "1|A|name.pdf" and then
            // "2|M|name.eml".
            int i = 0;
            foreach (MimeEntity n in mm.Attachments)
            {
                if (n is MessagePart)
                {
                    //if message part (attached .eml files)
                    var name = n.ContentDisposition?.FileName;
                    // This fallback covers a missing Content-Disposition as well as one without a
                    // file name.
                    if (string.IsNullOrEmpty(name))
                        name = "unbenannte-message.eml";
                    i++;
                    Ausgabe.WriteLine(Tools.cc((i).ToString(), "M", Tools.EntfStrich(name, 0)));
                }
                else
                {
                    //if general MimePart
                    var part = (MimePart)n;
                    // The name may be null. EntfStrich turns null into "", so the line still has
                    // all three fields.
                    string name = part.FileName;
                    i++;
                    Ausgabe.WriteLine(Tools.cc( (i).ToString() , "A",Tools.EntfStrich(name,0)));

                }
            }

            return 0;
        }


        private class SpeichereMailAnhangParam
        {
            public string emlFileWin;
            public string AnhangIndex;
            public string ZielDateinameWin;
        }

        internal static int SpeichereMailAnhang(string[] args)
        {
            SpeichereMailAnhangParam par = new SpeichereMailAnhangParam();
            Tools.CommandLineToObject<SpeichereMailAnhangParam>(args, par);

            MimeMessage mm = MimeMessage.Load(par.emlFileWin);
            // A missing -AnhangIndex arrives here as "", so int.Parse throws, and dispatch reports
            // the error and returns 1. A value of 0 or below never matches and ends at the "not
            // found" message.
            int zeigeIndex = int.Parse(par.AnhangIndex);
            int i = 0;
            foreach (MimeEntity n in mm.Attachments)
            {
                if (n is MessagePart)
                {
                    // Both branches raise i before comparing, which keeps the numbering identical
                    // to GetMailAnhangListe.
                    i++;
                    if (i == zeigeIndex)
                    {
                        var rfc822 = (MessagePart)n;
                        // File.Create overwrites any existing target. WriteTo writes the embedded
                        // message as complete MIME text.
                        using (var stream = System.IO.File.Create(par.ZielDateinameWin))
                            rfc822.Message.WriteTo(stream);
                        return 0;
                    }
                }
                else
                {
                    i++;
                    if (i == zeigeIndex)
                    {
                        var part = (MimePart)n;
                        // DecodeTo removes the transfer encoding, such as base64, so the file
                        // receives the decoded content bytes.
                        using (var stream = File.Create(par.ZielDateinameWin))
                            part.Content.DecodeTo(stream);
                        return 0;
                    }

                }
            }
            // This is reached when the index is below 1 or larger than the number of attachments.
            Ausgabe.ErrorWriteLine("Index nicht gefunden: " + zeigeIndex.ToString());
            return 1;
        }

    }
}
