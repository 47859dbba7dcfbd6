/*
 * Manual checks for Windows-1252 handling. They write German umlauts, ß and the euro sign to a
 * file and read them back, print each argument with its character codes, and call SylelinTestClass
 * and WolfMath. The file paths on drive T: are fixed. DoTest returns 42 instead of the usual 0 or
 * 1.
 */
using System;
using System.IO;
using System.Text;

namespace mitaVex
{
    internal class test
    {
        /// <summary>
        /// This works only after Program.init has registered the code-pages provider.
        /// </summary>
        public static Encoding Windows1252()
        {
            return Encoding.GetEncoding(1252);
        }
        private static void FileTest()
        {
            // The text is written and read back with the same encoding, so the printed file
            // content can be compared with the literal printed just before it.
            File.WriteAllText(@"t:\filename1.txt", "FileTestBernd DateiInhaltöäüÖÄÜß@€$§", Windows1252());
            Ausgabe.WriteLine("FileTestBernd DateiInhaltöäüÖÄÜß@€$§");
            Ausgabe.WriteLine("Inhalt der Datei:" + File.ReadAllText(@"t:\filename1.txt", Windows1252()));
        }

        private static void StringToFile(String v)
        {
            // Each call overwrites param.txt, so after ZeigAlleParameter only the last argument
            // remains in the file.
            File.WriteAllText(@"t:\param.txt", v, Windows1252());
        }

        private static void FileTest2()
        {
            try
            {
                // "<<" is not a valid Windows file name, so this shows the exception message the
                // file system call produces.
                File.WriteAllText("<<", "test");
            }
            catch (Exception ex)
            {
                Ausgabe.WriteLine("Bernds Exception:" + ex.Message);
            }
        }
        internal static int DoTest(string[] args)
        {
            Ausgabe.WriteLine("äöüÄÖÜß€");
            String blabla = File.ReadAllText(@"T:\TestED\test.txt", Windows1252());
            Ausgabe.WriteLine("body: " + blabla);
            ZeigAlleParameter(args);
            SylelinTestClass wolftest = new SylelinTestClass(1);
            Ausgabe.WriteLine("");
            Ausgabe.WriteLine("Bernds Test" + wolftest.ToString());
            Ausgabe.WriteLine("Bernds Test");
            Ausgabe.WriteLine("Anzahl Parameter:" + args.Length);
            Ausgabe.WriteLine("" + WolfMath.Plus(1, 1));
            double i = 2.0;
            // i is passed by ref, so the value printed next is whatever WolfMath.sqr left in it.
            WolfMath.sqr(ref i);
            Ausgabe.WriteLine("xx=" + i);
            FileTest();
            return 42;
        }

        private static void ZeigAlleParameter(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                // IntList output starts with a space, so it follows the argument value directly,
                // as in "…/ab IntString:97 98 ".
                Ausgabe.WriteLine("Parameter/Länge/Wert/Wert als Intlist " + i + "/" + args[i].Length + "/" + args[i] + IntList(args[i]));
                StringToFile(args[i]);
            }
        }

        private static string IntList(string s)
        {
            String erg = " IntString:";
            for (int i = 0; i < s.Length; i++)
            {
                // Each char is printed as its UTF-16 code followed by a space. For example, "ab"
                // gives " IntString:97 98 ".
                var c = (int)s[i];
                erg = erg + c + " ";
            }
            return erg;
        }
    }
}
