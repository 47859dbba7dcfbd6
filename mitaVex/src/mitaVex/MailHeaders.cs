/*
 * Reads a list of .eml file names, one per line, and writes one '|'-joined line per file to an
 * output file. Each line holds the file name, subject, a reformatted date, from, to and
 * X-KIM-Dienstkennung. Only the header block of each mail is parsed. A file that fails to load
 * produces a shorter line with the exception text instead of stopping the run. Both list files use
 * Windows-1252.
 */
using System;
using System.IO;

namespace mitaVex
{
    class MailHeaders
    {
        public class GetMailHeadersParam
        {
            public string emlOrdnerWin;
            public string FilenameListFileWin;
            public string AusgabeListFileWin;
        }

        internal static int GetMailHeaders(string[] args)
        {
            GetMailHeadersParam par = new GetMailHeadersParam();
            Tools.CommandLineToObject<GetMailHeadersParam>(args, par);
            // Code page 1252 is only available because Program.init registers the code-pages
            // provider before dispatch runs.
            using var logInFile = new StreamReader(par.FilenameListFileWin, System.Text.Encoding.GetEncoding(1252));
            using var logOutFile = new StreamWriter(par.AusgabeListFileWin, false, System.Text.Encoding.GetEncoding(1252));
            string s;

            while( (s=logInFile.ReadLine()) != null)
            {
                // Each input line is taken as a file name inside emlOrdnerWin, joined with a
                // backslash.
                var str = GetHeaderDescString(par.emlOrdnerWin + "\\" + s);
                if(str != "")
                {
                    logOutFile.WriteLine(str);
                }
            }


            logOutFile.Close();
            logInFile.Close();

            return 0;
        }


        static string GetHeaderDescString(string emlFilename)
        {

            try
            {
                // Header names are matched case-insensitively, so "sUbject" finds Subject. A
                // missing header gives null, which EntfStrich turns into "".
                var hl = MimeKit.HeaderList.Load(emlFilename);
                string subj = Tools.EntfStrich(hl["sUbject"],0);
                string from = Tools.EntfStrich(hl["from"],0);
                string date = DatumUmformatieren(hl["date"]);
                string to = Tools.EntfStrich(hl["to"], 0);
                string kimdienst = Tools.EntfStrich(hl["X-KIM-Dienstkennung"], 0);
                return Tools.cc(System.IO.Path.GetFileName(emlFilename), subj, date, from, to, kimdienst);
            }
            catch (Exception e)
            {
                // The error line has only two fields: the file name, then the full path followed
                // by the exception message cut to 40 characters.
                return Tools.cc(Path.GetFileName(emlFilename), emlFilename + " " + Tools.EntfStrich(e.Message,40));
            }
        }

        private static string DatumUmformatieren(string d)
        {
            if (d == null) return "datum ungültig";
            // The header date is parsed into a DateTimeOffset and printed as dd.MM.yyyy HH:mm:ss
            // in the header's own offset, not converted to local time. A missing or unparsable
            // date gives "datum ungültig".
            if (MimeKit.Utils.DateUtils.TryParse(d, out var n))
                return n.ToString("dd.MM.yyyy HH:mm:ss");
            else
                return "datum ungültig";
        }

    }
}
