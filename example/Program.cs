using System;

namespace Example
{
    /// <summary>
    /// Does what a COM client does: creates BarcodeCam.IBarcode, reads a barcode and prints it.
    /// </summary>
    class Program
    {
        [STAThread]
        static void Main()
        {
            BarcodeCam.IBarcode oBarcode = new BarcodeCam.IBarcode();
            oBarcode.MostraCapturaBarra();
            Console.WriteLine(oBarcode.RetornoBarra);
            oBarcode.Dispose();
        }
    }
}
