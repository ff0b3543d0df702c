/*
 * Renders text as a black-on-white QR code bitmap with QRCoder, using medium error correction and
 * forced UTF-8; the caller must dispose the bitmap.
 */
using QRCoder;

namespace GARTARIA
{
    public class QRCodeHelper
    {
        public static System.Drawing.Bitmap NewQrcode(string content)
        {
            QRCodeGenerator qRCodeGenerator = new QRCodeGenerator();
            QRCodeData qrCodeData = qRCodeGenerator.CreateQrCode(content, QRCodeGenerator.ECCLevel.M, true);
            QRCode qRCode=new QRCode(qrCodeData);

            // Uses 10 pixels per module and no quiet zone, so a 25-module code gives a 250 by 250
            // bitmap.
            return qRCode.GetGraphic(10,
                System.Drawing.Color.Black,
                System.Drawing.Color.White,
                false);
        }
    }
}
