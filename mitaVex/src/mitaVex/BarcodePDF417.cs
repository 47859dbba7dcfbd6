/*
 * Renders a text argument as a PDF417 barcode and saves it as a PNG file.
 */
using Pdf417EncoderLibrary;

namespace mitaVex
{
    internal class BarcodePDF417
    {
        class ErzeugePDF417BarcodeFuerAUParam
        {
            public string text;
            public string PNGFileWin;
        }

        internal static int ErzeugePDF417BarcodeFuerAU(string[] args)
        {
            var par = new ErzeugePDF417BarcodeFuerAUParam();
            Tools.CommandLineToObject(args, par);
            var encoder = new Pdf417BarcodeEncoder();
            // The layout is fixed at 7 data columns and error correction level 4. The method
            // always returns 0, so failures surface only as exceptions.
            encoder.DefaultDataColumns = 7;
            encoder.ErrorCorrection = ErrorCorrectionLevel.Level_4;
            encoder.Encode(par.text);
            encoder.SaveBarcodeToPngFile(par.PNGFileWin);
            return 0;
        }
    }
}
