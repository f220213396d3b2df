using System.Drawing;
using ZXing;
using ZXing.Common;
using ZXing.OneD;

namespace BarcodeCam
{
    /// <summary>
    /// Finds the linear barcodes in an image; ZXing.Net decodes each row that is read.
    /// </summary>
    public class BarcodeImage_
    {
        MultiFormatOneDReader oReader = new MultiFormatOneDReader(null);

        /// <summary>
        /// Reads every iSkip-th row of the image across its whole width and adds the text of each
        /// barcode found to lstBarcodes, once.
        /// </summary>
        public void FullScanPage(ref System.Collections.ArrayList lstBarcodes, Bitmap oImage, int iSkip)
        {
            BinaryBitmap oBinary = new BinaryBitmap(new HybridBinarizer(new BitmapLuminanceSource(oImage)));
            BitArray oRow = null;

            for (int iRow = 0; iRow < oImage.Height; iRow += iSkip)
            {
                oRow = oBinary.getBlackRow(iRow, oRow);
                Result oResult = oReader.decodeRow(iRow, oRow, null);

                if (oResult != null && !lstBarcodes.Contains(oResult.Text))
                    lstBarcodes.Add(oResult.Text);
            }
        }
    }
}
