using System;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;
using DirectX.Capture;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace BarcodeCam
{
    /// <summary>
    /// COM clients create this class through the ProgId, and AutoDual exposes its public members to
    /// them. After MostraCapturaBarra returns, RetornoBarra holds the barcode that was read.
    /// </summary>
    [ProgId("BarcodeCam.IBarcode")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class IBarcode : IDisposable
    {

        Log.Logs cLog = new Log.Logs();
        BarcodeImage_ BarcodeImage = new BarcodeImage_();

        Form oForm = new Form();
        PictureBox imgPreview = new PictureBox();
        Label lblxLeitura = new Label();
        Button btnStop = new Button();

        Criador_de_Objetos oCriaObj = new Criador_de_Objetos();

        Assembly assembly = Assembly.GetExecutingAssembly();

        Timer timer1 = new Timer();

        int m_TimeToCapture_milliseconds = 50;
        public int xLeitura = 0;

        public Filter Camera = null;
        public Capture CaptureInfo = null;
        public Filters CamContainer = null;

        bool bStopped = true; // FLAG (TRUE) iNDICA QUE O CAMERA ESTA PARADA. 
        		      // FLAG (FALSE) INDICA QUE O CAMERA ESTA ATIVADO.
        public bool bExit = false;

        private Image captureImage = null;
        public string RetornoBarra = "";

        private static bool bCheckForIllegalCrossThreadCalls;
        public static bool CheckForIllegalCrossThreadCalls
        {
            get { return bCheckForIllegalCrossThreadCalls; }
            set { bCheckForIllegalCrossThreadCalls = value; }
        }

        /// <summary>
        /// Each tick captures one frame and scans the most recent frame delivered by RefreshImage.
        /// The timer is stopped for the whole tick so that Sleep, scanning and DoEvents cannot
        /// cause overlapping ticks.
        /// </summary>
        private void timer1_Tick (object sender, EventArgs e) {
            // bExit is set once the dialog has returned, so any tick still queued shuts down
            // instead of capturing.
            if (bExit)
        	{
        	    Stop ();
        	    oForm.Close ();
        	}
        	else {
            	    timer1.Stop ();                    // Disable capture timer
            	    System.Threading.Thread.Sleep (m_TimeToCapture_milliseconds);
            	    CaptureInfo.CaptureFrame ();     // Capture the frame
                  
                    if (captureImage != null)
                    {
                        // Reduce the image to speed up image processing
                        Size Tamanho = new Size(1024, 768);
                        Bitmap imgReduced = (Bitmap) GetThumbnailImage(captureImage, Tamanho);
                        
                        // Carrega lista de barras localizadas na imagem
                        System.Collections.ArrayList lstDecodePdfLines = new System.Collections.ArrayList();

                        // Resolucao em que a barra sera buscada na imagem
                        // Quanto menor o numero, mais detalhes sao analizados
                        int iSkip = 100;
                        BarcodeImage.FullScanPage(ref lstDecodePdfLines, imgReduced, iSkip);
                        imgReduced.Dispose ();
						
                        // Verifica se houvew leitura de codigo de barras, por meio do controle de Stop foi definido para nao localizar codigo de barras duplicados.
                        if (lstDecodePdfLines.Count > 0)
                        {
                            // Only the first decoded barcode is kept, even when the scan finds
                            // several.
                            RetornoBarra = lstDecodePdfLines[0].ToString();
                            bStopped = true; //Para captura da WebCam

                            timer1.Stop ();
                            // Close Capture window
            			btnStop.DialogResult = DialogResult.OK; 
            			// btnStop carries DialogResult.OK, so this click ends ShowDialog with OK,
            			// which runs the shutdown path in MostraCapturaBarra.
            			btnStop.PerformClick();
                        }
                    } //----> Fim Testa se captureImage nao eh vaiza.

        	    GC.Collect();
            	    Application.DoEvents ();

            	    // The timer is rearmed only while capture is active. A found barcode or a call
            	    // to Stop leaves it off.
            	    if (bStopped == false)
                	timer1.Start();
        	}
        }

        /// <summary>
        /// This is the FrameCaptureComplete handler. It stores the PictureBox image, and
        /// timer1_Tick reads and scans that image.
        /// </summary>
        public void RefreshImage(PictureBox frame)
        {
            try
            {
                captureImage = frame.Image;
            }
            catch (Exception ex)
            {
                Version oversion = assembly.GetName().Version;
            	cLog.Componente ("BarcodeCam.dll v." + oversion.ToString(), 
	    			      "RefreshImage",
                                      ex.Message.ToString());
            }
        }

        public void Stop()
        {
            try
            {
                bStopped = true;
                timer1.Stop ();
                GC.Collect ();
                Application.DoEvents ();
            }
            catch (Exception ex)
            {
                Version oversion = assembly.GetName().Version;
            	cLog.Componente ("BarcodeCam.dll v." + oversion.ToString(), 
	    			      "Stop()",
                                      ex.Message.ToString());
            }

        }

        /// <summary>
        /// This method blocks in ShowDialog until a barcode closes the window or the operator
        /// presses btnStop. Any failure, such as having no video device, is logged rather than
        /// thrown to the COM caller.
        /// </summary>
        public void MostraCapturaBarra()
        {
            try
            {
                Version oversion = assembly.GetName().Version;
                cLog.Componente("BarcodeCam.dll v." + oversion.ToString(), 
                                "MostraCapturaBarra()", 
                                "Inicio");

                // A call on an instance that has read before starts afresh.
                bExit = false;
                RetornoBarra = "";

                // This message box is modal, so the camera does not start until it is dismissed.
                MessageBox.Show("Caminho Log: " + cLog.Filename.ToString());

            	// It creates the form frmWebCam
	            oForm = oCriaObj.CreateDynamicForm("frmWebCam", 385, 400, null, null);

            	// Create label lblxLeitura on screen
            	lblxLeitura = oCriaObj.CreateDynamicLabel("lblxLeitura", 
				"", 
				86, 327, 296, 73);
            	
	            // Create image control imgPreview on screen
            	imgPreview = oCriaObj.CreateDynamicPicBox("imgPreview", 3, 4, 379, 320);

            	// Create buttom btnStop on screen
            	btnStop = oCriaObj.CreateDynamicButton(new Bitmap(BarcodeCam.Properties.Resources.Symbol_Logout_1),
                                                   "btnStop",
						   "",
						   7, 327, 76, 76);

            	// Set buttom btnStop event exit
            	btnStop.DialogResult = DialogResult.OK;

            	oForm.KeyDown += form_keypress;
            	// An earlier call disposed its timer, so each call ticks on a new one.
            	timer1 = new Timer ();
            	timer1.Tick += timer1_Tick;

            	// Add all controls on form
            	oForm.Controls.Add(lblxLeitura);
    	    	oForm.Controls.Add(imgPreview);
            	oForm.Controls.Add(btnStop);
            	((System.ComponentModel.ISupportInitialize)(imgPreview)).EndInit();

            	// The first step is to look for a video capture device
            	CamContainer = new Filters();

	            // The first video input device is always used.
	            Camera = CamContainer.VideoInputDevices[0];

            	// The second major step is to build a capture graph to preview and capture video.
            	CaptureInfo = new Capture(Camera, null);

            	// Start preview
            	// Set camera preview
            	CaptureInfo.PreviewWindow = imgPreview;

            	// Greate capture event handler that is called once each time a frame is captured
            	CaptureInfo.FrameCaptureComplete += new Capture.FrameCapHandler(RefreshImage);

            	// This captures one frame at startup, before the timer starts, so a frame is
            	// requested before the first tick.
            	CaptureInfo.CaptureFrame ();
            	GC.Collect ();
            	timer1.Interval = m_TimeToCapture_milliseconds;
            	// bStopped must be false before the timer starts, or the first tick will not rearm
            	// it.
            	bStopped = false;
            	timer1.Start();

            	DialogResult dlgResult;
            	// The using block disposes oForm when ShowDialog returns, whatever the result.
            	using (oForm)
	    	{
            	    dlgResult = oForm.ShowDialog();

            	    // Accepted (OK) or closed with the title-bar close box (Cancel): capture is released.
            	    if (dlgResult == DialogResult.OK || dlgResult == DialogResult.Cancel)
    	    	    {
            		Stop ();
            		GC.Collect ();
            		// This is set before teardown so that a tick already queued goes to Stop and
            		// Close rather than to CaptureFrame.
            		bExit = true;

            		timer1.Stop ();
            		// -------------------------------------------
            		timer1.Dispose ();
            		CaptureInfo.Dispose ();
            		CaptureInfo.Stop ();
            		CaptureInfo.PreviewWindow = null;
            		CaptureInfo.DisposeCapture ();
            		// -------------------------------------------
            		CaptureInfo.Close ();
            		Application.DoEvents ();
            		// -------------------------------------------

            		oForm.Close();
    	    	    }
            	}
            }
            catch (Exception ex)
            {
                GC.Collect ();

                Version oversion = assembly.GetName().Version;
                cLog.Componente("BarcodeCam.dll v." + oversion.ToString(), 
                                "MostraCapturaBarra()_Catch:", 
                                ex.Message.ToString());
            }

        }

        public void form_keypress(object sender, KeyEventArgs e)
        {
        }

        // Destructor
	~IBarcode ()
	{
	    Dispose ();
	}

        /// <summary>
        /// Dispose is also called from the finalizer, so every member is checked for null before
        /// use.
        /// </summary>
        public void Dispose ()
        {
            if (CaptureInfo != null)
        	{
	    		CaptureInfo.Close();
	    		CaptureInfo.DisposeCapture();
	    		CaptureInfo.Dispose();
    		}
    		// ---------------------------
    		if (CamContainer != null)
    		{
	        	CamContainer = null;
        	}
		// ---------------------------
	        if (Camera != null)
        	{
    	    		Camera = null;
    		}
    		// ---------------------------
	        if (oForm != null)
        	{
	    		oForm.Dispose();
    		}
        	// ---------------------------
        	// Once disposed, the finalizer has nothing left to release.
        	GC.SuppressFinalize (this);
	}

        /// <summary>
        /// This scales the image down so that it fits within ThumbSize and never enlarges it. A
        /// 640x480 frame with a 1024x768 target stays 640x480.
        /// </summary>
        public static Image GetThumbnailImage (Image OriginalImage, Size ThumbSize)
        {
            int nImageWidth = ThumbSize.Width;
            int nImageHeight = ThumbSize.Height;

            int nOriginalWidth = OriginalImage.Width;
            int nOriginalHeight = OriginalImage.Height;
            int nNewThumbnailWidth = nImageWidth;
            int nNewThumbnailHeight = nImageWidth;
      
            // Normal resize
            if (nOriginalHeight > nOriginalWidth)
            {
                double sngRatio = (double) nOriginalWidth / (double) nOriginalHeight;
                nNewThumbnailHeight = (nOriginalHeight < nImageHeight)
                  ? nOriginalHeight : nImageHeight;
                nNewThumbnailWidth = (nImageWidth < nOriginalWidth)
                  ? (int)(sngRatio * nImageWidth) : nOriginalWidth;
            }
            else
            {
                // A landscape or square image has its width capped at ThumbSize.Width. Its height
                // becomes the height-to-width ratio times ThumbSize.Height, but only when the
                // original is taller than the target.
                double sngRatio = (double)nOriginalHeight / (double)nOriginalWidth;
                nNewThumbnailHeight = (nImageHeight < nOriginalHeight)
                  ? (int)(sngRatio * nImageHeight) : nOriginalHeight ;
                nNewThumbnailWidth = (nImageWidth < nOriginalWidth)
                  ? nImageWidth : nOriginalWidth;
            }

            // Generate a thumbnail based on the new dimensions.
            Bitmap bmpThumbnail = new Bitmap(nNewThumbnailWidth, nNewThumbnailHeight);
            Graphics gfxThumbnail = Graphics.FromImage(bmpThumbnail);

            gfxThumbnail.SmoothingMode = SmoothingMode.HighQuality;
            gfxThumbnail.CompositingQuality = CompositingQuality.HighQuality;
            gfxThumbnail.InterpolationMode = InterpolationMode.High;

            System.Drawing.Rectangle rectImage =
               new System.Drawing.Rectangle (0, 0, nNewThumbnailWidth, nNewThumbnailHeight);

            // The whole source is drawn into the new rectangle, so the scaling is done entirely by
            // this call.
            gfxThumbnail.DrawImage(OriginalImage, rectImage, 0, 0, nOriginalWidth, nOriginalHeight, GraphicsUnit.Pixel);
            gfxThumbnail.Dispose ();

            return bmpThumbnail;
        }
    } // End class IBarcode
} // End Namespace BarcodeCam
