/*
 * Joins the exchange file of AssoArrayStrings (key NUL value NUL, code page 1252) with JSON:
 * CreateJsonFile writes the pairs of such a file as one JSON object, JsonFileAuslese writes the
 * properties of a JSON object back into such a file.
 */
using mitaVex;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;

namespace easyTIInterface
{
    internal class MyJson
    {
        internal static int CreateJsonFile(string[] args)
        {
            var par = Tools.ParamObjectFromCommandLine<Param>(args);
            var aas = new AssoArrayStrings(par.AssoArrayTmpFileWin);
            var jo = new JObject();
            aas.Enum((name, wert) => jo[name] = wert);
            File.WriteAllText(par.JsonFileWin, jo.ToString(Formatting.Indented));
            return 0;
        }

        internal static int JsonFileAuslese(string[] args)
        {
            var par = Tools.ParamObjectFromCommandLine<Param>(args);
            var jo = JObject.Parse(File.ReadAllText(par.JsonFileWin));
            var aas = new AssoArrayStrings();
            foreach (var p in jo.Properties())
            {
                aas.Put(p.Name, p.Value.ToString());
            }
            aas.WriteToFile(par.AssoArrayTmpFileWin);
            return 0;
        }

        private class Param
        {
            public string AssoArrayTmpFileWin;
            public string JsonFileWin;
        }
    }
}
