/*
 * Stand-in for the PDF417 encoder library that BarcodePDF417 calls; that library is not served by
 * the package registry here. Only the members TalmeFen calls. The encoding is handed on to
 * ZXing.Net's PDF417 writer, the PNG to SixLabors.ImageSharp.
 */
using System.Collections.Generic;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using ZXing;
using ZXing.Common;
using ZXing.PDF417;
using ZXing.PDF417.Internal;

namespace Pdf417EncoderLibrary
{
    public enum ErrorCorrectionLevel
    {
        Level_4 = 4
    }

    public class Pdf417BarcodeEncoder
    {
        public int DefaultDataColumns { get; set; }
        public ErrorCorrectionLevel ErrorCorrection { get; set; }

        private BitMatrix matrix;

        public void Encode(string text)
        {
            var hints = new Dictionary<EncodeHintType, object>
            {
                { EncodeHintType.PDF417_DIMENSIONS, new Dimensions(DefaultDataColumns, DefaultDataColumns, 3, 90) },
                { EncodeHintType.ERROR_CORRECTION, (PDF417ErrorCorrectionLevel)(int)ErrorCorrection },
                { EncodeHintType.CHARACTER_SET, "ISO-8859-1" },
                { EncodeHintType.MARGIN, 2 }
            };
            matrix = new PDF417Writer().encode(text, BarcodeFormat.PDF_417, 0, 0, hints);
        }

        public void SaveBarcodeToPngFile(string fileName)
        {
            const int modul = 2;
            using (var bild = new Image<L8>(matrix.Width * modul, matrix.Height * modul))
            {
                for (int y = 0; y < bild.Height; y++)
                    for (int x = 0; x < bild.Width; x++)
                        bild[x, y] = new L8(matrix[x / modul, y / modul] ? (byte)0 : (byte)255);
                bild.SaveAsPng(fileName);
            }
        }
    }
}
