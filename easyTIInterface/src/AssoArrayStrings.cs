/*
 * Holds string key-value pairs in memory and exchanges them with other programs through a file in
 * code page 1252, where every key and value ends with a NUL character. Put inserts or overwrites a
 * key. ReadFromFile parses the layout that WriteToFile produces and passes each pair through Put,
 * so a later duplicate key replaces an earlier one.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace easyTIInterface
{
	internal class AssoArrayStrings
	{
		private Dictionary<string, string> aas;
		public AssoArrayStrings()
		{
			aas = new Dictionary<string, string>();
		}

		public AssoArrayStrings(string filename) : this() //ohne this() wird der Standard-Konstruktor nicht ausgeführt
		{
			ReadFromFile(filename);
		}

		internal void Put(string name, string val)
		{
			if (aas.ContainsKey(name))
				aas[name] = val;
			else
				aas.Add(name,val);
		}

		internal void WriteToFile(string assoArrayTmpFileWin)
		{
			using (var sw = new StreamWriter(assoArrayTmpFileWin, false, System.Text.Encoding.GetEncoding(1252 /*Latin*/)))
			{
				foreach (var e in aas)
				{
					// A NUL inside a key or value would make ReadFromFile split it there. An empty
					// dictionary writes an empty file.
					sw.Write(e.Key + "\0" + e.Value + "\0");
				}
			}
		}

		internal void ReadFromFile(string assoArrayTmpFileWin)
		{
            int pos = 0;
            string gs = File.ReadAllText(assoArrayTmpFileWin, System.Text.Encoding.GetEncoding(1252 /*Latin*/));

			string name;
			Console.WriteLine("Alles:" + gs);

			// Names and values alternate. For "a\0b\0c\0" the result is a=b plus c with an empty
			// value, because a failed read of the value still yields an empty string.
			while (psgetstring(out name))
			{
				string val;
				psgetstring(out val);
				Put(name, val);
			}

			bool psgetstring(out string s)
			{
				var e = new System.Text.StringBuilder(200);
				// At the end of the input this returns false with an empty string. A last segment
				// without a closing NUL is still returned, because the loop also stops at the end
				// of the text.
				if (pos >= gs.Length) { s = ""; return false; }
				while (pos < gs.Length && gs[pos] != 0)
				{
					e.Append(gs[pos]);
					pos++;
				}
				pos++;  //das leere NUll-Byte nicht mit zum PString rechnen
				s = e.ToString();
				return true;
			}
		}


		/// <summary>
		/// Round trip: writes four pairs containing non-ASCII letters to a fixed path and prints
		/// them, then reads them into a new instance and prints them again. It returns 1.
		/// </summary>
		internal static int Test()
		{

			var x = new AssoArrayStrings();
			x.Put("test1", "äöüÄÖÜß1");
			x.Put("test2", "äöüÄÖÜß2");
			x.Put("test3", "äöüÄÖÜß3");
			x.Put("test4", "äöüÄÖÜß4");
			x.WriteToFile(@"t:\asso.txt");
            x.Enum((x, y) => Console.WriteLine(x + ":" + y));

            var y = new AssoArrayStrings();
            y.ReadFromFile(@"t:\asso.txt");
			y.Enum((x, y) => Console.WriteLine(x + ":" + y));

            return 1;
		}

		public void Enum(Action<string, string> a)
		{	
			foreach (KeyValuePair<string, string> e in aas)
			{
				a(e.Key, e.Value);
			}
		}


	}
}
