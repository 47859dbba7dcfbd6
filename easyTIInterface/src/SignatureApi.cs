/*
 * Signs one file as CMS through the signature API. The whole source file is read into memory and
 * sent with the card handle and short text, and the signed bytes from the response are written to
 * the target file.
 */
using mitaVex;
using Org.OpenAPITools.Api;
using Org.OpenAPITools.Model;
using System.IO;
using static System.Net.Mime.MediaTypeNames;

namespace easyTIInterface
{
    internal class SignatureApi
    {

        internal static int SignSingleCms(string[] args)
        {
            var par = Tools.ParamObjectFromCommandLine<Param>(args);
            etiTools.InitAndLogin(args);


            var api = new SignatureAPIApi();
            byte[] datei = File.ReadAllBytes(par.QuellFileNameWin);
            string cardHandle = par.cardHandle;
            string text = par.shortText;
            RestResponseSignedData signedData = api.SignSingleCmsFile(cardHandle, text, new DataToBeSigned(datei));
            // An existing target file is overwritten.
            File.WriteAllBytes(par.ZielFilenameWin, signedData.Data.Data);
            return 0;
        }


        /// <summary>
        /// Parameter
        /// </summary>
        private class Param
        {
            public string ZielFilenameWin;
            public string QuellFileNameWin;
            public string cardHandle;
            public string shortText;
        }
    }
}
