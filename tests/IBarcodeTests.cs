using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BarcodeCam;
using Xunit;
using ZXing;
using ZXing.Common;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class IBarcodeTests
{
    string sLog = new Log.Logs().Filename;

    public IBarcodeTests()
    {
        // IBarcode loads BarcodeCam.dll from the current folder.
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
    }

    // A 640x480 white frame with a Code 128 barcode near its top left corner, or blank.
    static Bitmap Frame(string sText)
    {
        Bitmap oFrame = new Bitmap(640, 480);
        using (Graphics oGraphics = Graphics.FromImage(oFrame))
        {
            oGraphics.Clear(Color.White);
            if (sText != null)
            {
                BarcodeWriter oWriter = new BarcodeWriter { Format = BarcodeFormat.CODE_128, Options = new EncodingOptions { Width = 300, Height = 200, PureBarcode = true } };
                oGraphics.DrawImage(oWriter.Write(sText), 10, 10);
            }
        }
        return oFrame;
    }

    // Points the camera at a new folder holding these frames.
    static void Camera(params string[] aTexts)
    {
        string sFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(sFolder);
        for (int i = 0; i < aTexts.Length; i++)
            Frame(aTexts[i]).Save(Path.Combine(sFolder, i + ".png"));
        Environment.SetEnvironmentVariable("CAPTURE_FRAMES", sFolder);
    }

    // Runs MostraCapturaBarra as the operator does: dismisses the log message box, and presses
    // btnStop when bPressStop is set. Returns what the call added to the log.
    string Run(IBarcode oBarcode, bool bPressStop)
    {
        string sBefore = File.Exists(sLog) ? File.ReadAllText(sLog) : "";
        Timer oOperator = new Timer { Interval = 300 };
        oOperator.Tick += (sender, e) =>
        {
            foreach (Form oForm in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (oForm.Name != "frmWebCam")
                    oForm.DialogResult = DialogResult.OK;
                else if (bPressStop)
                    ((Button)oForm.Controls["btnStop"]).PerformClick();
            }
        };
        oOperator.Start();
        oBarcode.MostraCapturaBarra();
        oOperator.Dispose();
        return File.ReadAllText(sLog).Substring(sBefore.Length);
    }

    [Fact]
    public void ReadsTheBarcodeInALaterFrameAndReleases()
    {
        Camera(null, "BC-12345");
        IBarcode oBarcode = new IBarcode();

        Assert.Contains("MostraCapturaBarra() Inicio", Run(oBarcode, false));
        Assert.Equal("BC-12345", oBarcode.RetornoBarra);
        oBarcode.Stop();
        oBarcode.Dispose();
    }

    [Fact]
    public void StopButtonCancels()
    {
        Camera(null, null);
        IBarcode oBarcode = new IBarcode();

        Run(oBarcode, true);
        Assert.Equal("", oBarcode.RetornoBarra);
        oBarcode.Dispose();
    }

    [Fact]
    public void MissingCameraIsLoggedNotThrown()
    {
        Environment.SetEnvironmentVariable("CAPTURE_FRAMES", null);
        IBarcode oBarcode = new IBarcode();

        Assert.Matches(@"MostraCapturaBarra\(\)_Catch: \S", Run(oBarcode, false));
        Assert.Equal("", oBarcode.RetornoBarra);
    }

    [Fact]
    public void GetThumbnailImageReducesAndNeverEnlarges()
    {
        Image oSmall = IBarcode.GetThumbnailImage(new Bitmap(640, 480), new Size(1024, 768));
        Assert.Equal(new Size(640, 480), oSmall.Size);

        Image oLarge = IBarcode.GetThumbnailImage(new Bitmap(2048, 1536), new Size(1024, 768));
        Assert.Equal(1024, oLarge.Width);
        Assert.InRange(oLarge.Height, 1, 768);
    }

    [Fact]
    public void FullScanPageListsEachBarcodeOnceAndNothingOnABlankImage()
    {
        ArrayList lstFound = new ArrayList();
        new BarcodeImage_().FullScanPage(ref lstFound, Frame("BC-12345"), 100);
        Assert.Equal(new ArrayList { "BC-12345" }, lstFound);

        lstFound.Clear();
        new BarcodeImage_().FullScanPage(ref lstFound, Frame(null), 100);
        Assert.Empty(lstFound);
    }
}
