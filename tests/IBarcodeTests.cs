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
        // A COM host's working folder is not the one that holds BarcodeCam.dll.
        Environment.CurrentDirectory = Path.GetTempPath();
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

    // Runs MostraCapturaBarra as the operator does: dismisses the log message box, and does
    // oOperate, when given, to the window. Returns what the call added to the log.
    string Run(IBarcode oBarcode, Action<Form> oOperate)
    {
        string sBefore = File.Exists(sLog) ? File.ReadAllText(sLog) : "";
        Timer oOperator = new Timer { Interval = 300 };
        oOperator.Tick += (sender, e) =>
        {
            foreach (Form oForm in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (oForm.Name != "frmWebCam")
                    oForm.DialogResult = DialogResult.OK;
                else if (oOperate != null)
                    oOperate(oForm);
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

        Assert.Contains("MostraCapturaBarra() Inicio", Run(oBarcode, null));
        Assert.Equal("BC-12345", oBarcode.RetornoBarra);

        // A second call on the same object reads afresh, the first code it sees.
        Camera(null, "BC-2", "BC-3");
        Run(oBarcode, null);
        Assert.Equal("BC-2", oBarcode.RetornoBarra);
        oBarcode.Stop();
        oBarcode.Dispose();
    }

    [Fact]
    public void StopButtonAndCloseBoxCancel()
    {
        Camera(null, "BC-1");
        IBarcode oBarcode = new IBarcode();
        Run(oBarcode, null);

        // Cancelled after a read, the earlier code is not handed back.
        Camera(null, null);
        Run(oBarcode, oForm => ((Button)oForm.Controls["btnStop"]).PerformClick());
        Assert.Equal("", oBarcode.RetornoBarra);

        // Closed with the title-bar close box, capture stops too.
        Run(oBarcode, oForm => oForm.Close());
        Assert.Equal("", oBarcode.RetornoBarra);
        int iFrames = 0;
        oBarcode.CaptureInfo.FrameCaptureComplete += oFrame => iFrames++;
        for (DateTime dateEnd = DateTime.Now.AddSeconds(0.5); DateTime.Now < dateEnd; )
            Application.DoEvents();
        Assert.Equal(0, iFrames);
        oBarcode.Dispose();
    }

    [Fact]
    public void MissingCameraIsLoggedNotThrown()
    {
        Environment.SetEnvironmentVariable("CAPTURE_FRAMES", null);
        IBarcode oBarcode = new IBarcode();

        Assert.Matches(@"MostraCapturaBarra\(\)_Catch: \S", Run(oBarcode, null));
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
