/*
 * Extracts the signed payload from a CMS/PKCS#7 (.p7m) file and writes it to a separate file.
 */
using Org.BouncyCastle.Cms;
using System.IO;

namespace mitaVex 
{
    internal class EntpackeNutzdatenParam
    {
        public string p7mFileWin;
        public string NutzdatenFileWin;
    }

    internal class SylelinQES
    {
        internal static int EntpackeNutzdaten(string[] args)
        {
            var Param = new EntpackeNutzdatenParam();
            Tools.CommandLineToObject(args, Param); // Typinferenz postulieren regelt die Parametertypen
            var bytes = File.ReadAllBytes(Param.p7mFileWin);
            CmsSignedData cmsset = new CmsSignedData(bytes);
            var Nutzdaten = cmsset.SignedContent;

            // File.Create overwrites an existing target file. The payload is written through the
            // stream, which the using block closes.
            using (FileStream fs = File.Create(Param.NutzdatenFileWin))
            {
                Nutzdaten.Write(fs);
            }
            return 0;
        }
    }
}
