using mitaVex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace easyTIInterface
{
    /// <summary>
    /// Holds string pairs and stores them as key NUL value NUL in code page 1252, so a key or value
    /// containing a NUL would split into extra fields when read back.
    /// </summary>
    class AssoArrayStrings
    {
        Dictionary<string, string> aas;
        public AssoArrayStrings()
        {
            aas = new Dictionary<string, string>();
        }
        public AssoArrayStrings(string filename) 
            : this()
        {
            ReadFromFile(filename);
        }
        internal void Put(string name, string val)
        {
            // Overwrites an existing key, where Dictionary.Add would throw on a duplicate.
            if (aas.ContainsKey(name))
                aas[name] = val;
            else
                aas.Add(name, val);
        }

        internal void WriteToFile(string assoArrayTmpFileWin)
        {
            // false truncates any existing file; code page 1252 writes umlauts and ß as one byte
            // each, e.g. "ä" becomes 0xE4.
            using (StreamWriter sw = new StreamWriter(assoArrayTmpFileWin, false, 
                System.Text.Encoding.GetEncoding(1252))) // Damit "ANSI" rauskommt
            {
                foreach (var kvp in aas)
                {
                    // Every pair writes two terminators, so ("a","b") becomes a\0b\0 and the file
                    // ends with a NUL.
                    sw.Write(kvp.Key + "\0" + kvp.Value + "\0");
                }
            }
        }
        /// <summary>
        /// Zum Wiedereinlesen
        /// </summary>
        internal void ReadFromFile(string assoArrayTmpFileWin)
        {
            int pos = 0;
            // Must use the same code page as WriteToFile, or non-ASCII characters come back
            // altered.
            string gs = File.ReadAllText(assoArrayTmpFileWin, System.Text.Encoding.GetEncoding(1252)); // Damit "ANSI" rauskommt
            Console.WriteLine("Alles:" + gs);
            // Reads a key, then its value; a trailing key without a value gets "" because the
            // reader returns "" at end of text. An empty file yields no entries.
            while (lese_naechsten_attributwert_oderAttribut(out string k, gs, ref pos))
            {
                lese_naechsten_attributwert_oderAttribut(out string w, gs, ref pos);
                    Put(k, w);
            }

        }

        private static bool lese_naechsten_attributwert_oderAttribut(out string s, string gs, ref int pos)
        {
            StringBuilder sb = new StringBuilder(200);
            if (pos >= gs.Length)
            {
                s = "";
                return false;
            }
            // Stops at the next NUL or at end of text; pos then moves past the separator, even
            // beyond the end, which the length check on the next call handles.
            while (pos < gs.Length && gs[pos] != '\0')
            {
                sb.Append(gs[pos]);
                pos++;
            }
            pos++; // über den Trenner
            s = sb.ToString();
            return true;
        }

        /// <summary>
        /// Test 
        /// </summary>
        internal static int Test()
        {
            AssoArrayStrings aas = new AssoArrayStrings();
            aas.Put ("test1", "äöüÄÖÜß1");
            aas.Put("test2", "äöüÄÖÜß2");
            aas.Put("test3", "äöüÄÖÜß3");
            aas.Put("test4", "äöüÄÖÜß4");
            aas.WriteToFile("t:\\asso.txt");
            aas.Enum((string x, string y) => Console.WriteLine(x + ":" + y));
            AssoArrayStrings aas2 = new AssoArrayStrings();
            aas2.ReadFromFile("t:\\asso.txt");
            aas2.Enum((string x, string y) => Console.WriteLine(x + ":" + y));
            return 1;
        }

        /// <summary>
        /// Calls a once per pair, in dictionary enumeration order.
        /// </summary>
        public void Enum(Action<string, string> a)
        {
            foreach (var kvp in aas)
            {
                a(kvp.Key, kvp.Value);
            }

        }

    }
}
