using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace mitaVex
{
    /// <summary>
    /// Hilfsfunktionen für TalmeFen und easyTIInterface (beide übersetzen diese Datei).
    /// Nur die BCL, damit die Datei in beiden Programmen läuft.
    /// </summary>
    internal static class Tools
    {
        /// <summary>
        /// Ein neues Parameterobjekt, gefüllt aus der Kommandozeile.
        /// </summary>
        internal static T ParamObjectFromCommandLine<T>(string[] args) where T : new()
        {
            T obj = new T();
            CommandLineToObject(args, obj);
            return obj;
        }

        /// <summary>
        /// args[0] ist der Befehl, danach Paare "-Name Wert". Ein öffentliches string-Feld mit dem Namen
        /// bekommt den Wert; unbekannte Namen werden übergangen. Nicht genannte Felder, die noch null
        /// sind, werden "".
        /// </summary>
        internal static void CommandLineToObject<T>(string[] args, T obj)
        {
            Type typ = obj.GetType();
            for (int i = 1; i + 1 < args.Length; i += 2)
            {
                FieldInfo feld = typ.GetField(args[i].TrimStart('-'), BindingFlags.Public | BindingFlags.Instance);
                if (feld != null && feld.FieldType == typeof(string))
                    feld.SetValue(obj, args[i + 1]);
            }
            foreach (FieldInfo feld in typ.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (feld.FieldType == typeof(string) && feld.GetValue(obj) == null)
                    feld.SetValue(obj, "");
            }
        }

        /// <summary>
        /// Zerlegt eine Kommandozeile wie das Betriebssystem die einer Exe: Leerzeichen trennen,
        /// doppelte Anführungszeichen fassen zusammen und fallen weg.
        /// </summary>
        internal static string[] SplitArgs(string Kommandozeile)
        {
            var liste = new List<string>();
            var akt = new StringBuilder();
            bool inAnfz = false, hatArg = false;
            foreach (char c in Kommandozeile)
            {
                if (c == '"')
                {
                    inAnfz = !inAnfz;
                    hatArg = true;
                }
                else if (char.IsWhiteSpace(c) && !inAnfz)
                {
                    if (hatArg)
                        liste.Add(akt.ToString());
                    akt.Clear();
                    hatArg = false;
                }
                else
                {
                    akt.Append(c);
                    hatArg = true;
                }
            }
            if (hatArg)
                liste.Add(akt.ToString());
            return liste.ToArray();
        }

        /// <summary>
        /// Die Felder mit '|' verbunden: das Zeilenformat, das das aufrufende Programm liest.
        /// </summary>
        internal static string cc(params string[] felder)
        {
            return string.Join("|", felder);
        }

        /// <summary>
        /// Entfernt jeden '|', damit ein Feld keine cc-Zeile spaltet; maxLaenge > 0 kürzt.
        /// </summary>
        internal static string EntfStrich(string s, int maxLaenge)
        {
            string erg = (s ?? "").Replace("|", "");
            if (maxLaenge > 0 && erg.Length > maxLaenge)
                erg = erg.Substring(0, maxLaenge);
            return erg;
        }

        /// <summary>
        /// "Name: Wert|Name2: Wert2" ruft add je Eintrag, geteilt am ersten ':'.
        /// </summary>
        internal static void SplitHeader(string header, Action<string, string> add)
        {
            if (header == "")
                return;
            foreach (string eintrag in header.Split('|'))
            {
                int pos = eintrag.IndexOf(':');
                add(eintrag.Substring(0, pos).Trim(), eintrag.Substring(pos + 1).Trim());
            }
        }

        /// <summary>
        /// true, wenn die Kommandozeile "-ZeigStackTrace 1" enthält.
        /// </summary>
        internal static bool ZeigStackTrace(string[] args)
        {
            for (int i = 1; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "-ZeigStackTrace" && args[i + 1] == "1")
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Für Fehlertexte: nach jeweils 80 Zeichen ein Zeilenumbruch.
        /// </summary>
        internal static string SplitString(string s)
        {
            if (s == null)
                return "";
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i += 80)
            {
                if (i > 0)
                    sb.Append(Environment.NewLine);
                sb.Append(s.Substring(i, Math.Min(80, s.Length - i)));
            }
            return sb.ToString();
        }

        internal static string BoolTo01(bool b)
        {
            return b ? "1" : "0";
        }

        /// <summary>
        /// true auf dem Rechner des Entwicklers (I7).
        /// </summary>
        internal static bool IsI7()
        {
            return Environment.MachineName == "I7";
        }

        /// <summary>
        /// Der Aufrufer verbirgt damit einen Text; der wird hier nicht entschlüsselt.
        /// </summary>
        internal static string JedesZweitesZeichen(string s)
        {
            throw new NotSupportedException("JedesZweitesZeichen: der verborgene Text wird nicht entschlüsselt.");
        }

        /// <summary>
        /// Befehl test: die Hilfsfunktionen auf einer Beispiel-Kommandozeile.
        /// </summary>
        internal static void Test()
        {
            string[] args = SplitArgs("test -Name \"Wert mit Leerzeichen\" -ZeigStackTrace 1");
            Console.WriteLine("SplitArgs: " + cc(args));
            Console.WriteLine("ZeigStackTrace: " + BoolTo01(ZeigStackTrace(args)));
            Console.WriteLine("EntfStrich: " + EntfStrich("a|b|c", 2));
            SplitHeader("Name: Wert|Name2: Wert2", (n, w) => Console.WriteLine("SplitHeader: " + n + "=" + w));
            Console.WriteLine("SplitString: " + SplitString(new string('x', 100)));
            Console.WriteLine("IsI7: " + BoolTo01(IsI7()));
        }
    }
}
