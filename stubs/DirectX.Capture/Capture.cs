// Stand-in for the DirectX.Capture webcam library, which drives a Windows capture device. Its one
// camera is the folder of image files that the environment variable CAPTURE_FRAMES names.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DirectX.Capture
{
    /// <summary>
    /// A capture device: here, a folder of frames.
    /// </summary>
    public class Filter
    {
        public string Name;

        public Filter(string sFolder)
        {
            Name = sFolder;
        }
    }

    /// <summary>
    /// Lists the devices: one video input device when CAPTURE_FRAMES names an existing folder.
    /// </summary>
    public class Filters
    {
        public List<Filter> VideoInputDevices = new List<Filter>();

        public Filters()
        {
            string sFolder = Environment.GetEnvironmentVariable("CAPTURE_FRAMES");
            if (sFolder != null && Directory.Exists(sFolder))
                VideoInputDevices.Add(new Filter(sFolder));
        }
    }

    /// <summary>
    /// Captures the device's frames in turn, shows them in PreviewWindow and hands each one on.
    /// </summary>
    public class Capture
    {
        public delegate void FrameCapHandler(PictureBox Frame);
        public event FrameCapHandler FrameCaptureComplete;

        public Control PreviewWindow = null;

        string[] aFrames;
        int iNext = 0;
        bool bEnded = false;
        PictureBox oFrame = new PictureBox();

        public Capture(Filter videoDevice, Filter audioDevice)
        {
            aFrames = Directory.GetFiles(videoDevice.Name);
            Array.Sort(aFrames, StringComparer.Ordinal);
        }

        /// <summary>
        /// Takes the next frame, in name order and round again after the last.
        /// </summary>
        public void CaptureFrame()
        {
            if (bEnded || aFrames.Length == 0)
                return;

            using (Image oFile = Image.FromFile(aFrames[iNext]))
                oFrame.Image = new Bitmap(oFile);
            iNext = (iNext + 1) % aFrames.Length;

            if (PreviewWindow != null)
            {
                PreviewWindow.BackgroundImageLayout = ImageLayout.Stretch;
                PreviewWindow.BackgroundImage = oFrame.Image;
            }
            if (FrameCaptureComplete != null)
                FrameCaptureComplete(oFrame);
        }

        public void Stop()
        {
            bEnded = true;
        }

        public void Dispose()
        {
            bEnded = true;
        }

        public void DisposeCapture()
        {
            bEnded = true;
        }

        public void Close()
        {
            bEnded = true;
        }
    }
}
