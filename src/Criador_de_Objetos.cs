using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BarcodeCam
{
    /// <summary>
    /// Builds the capture window and its controls at run time.
    /// </summary>
    public class Criador_de_Objetos
    {
        /// <summary>
        /// A form of that name and size; the caption and icon are set only when given.
        /// </summary>
        public Form CreateDynamicForm(string sName, int iWidth, int iHeight, string sText, Icon oIcon)
        {
            Form oForm = new Form();
            oForm.Name = sName;
            oForm.Size = new Size(iWidth, iHeight);
            if (sText != null)
                oForm.Text = sText;
            if (oIcon != null)
                oForm.Icon = oIcon;
            return oForm;
        }

        /// <summary>
        /// A label with that name, text and bounds.
        /// </summary>
        public Label CreateDynamicLabel(string sName, string sText, int iLeft, int iTop, int iWidth, int iHeight)
        {
            Label oLabel = new Label();
            oLabel.Name = sName;
            oLabel.Text = sText;
            oLabel.SetBounds(iLeft, iTop, iWidth, iHeight);
            return oLabel;
        }

        /// <summary>
        /// A picture box with that name and bounds, left in BeginInit; the caller ends it.
        /// </summary>
        public PictureBox CreateDynamicPicBox(string sName, int iLeft, int iTop, int iWidth, int iHeight)
        {
            PictureBox oPicBox = new PictureBox();
            ((ISupportInitialize)(oPicBox)).BeginInit();
            oPicBox.Name = sName;
            oPicBox.SetBounds(iLeft, iTop, iWidth, iHeight);
            return oPicBox;
        }

        /// <summary>
        /// A button with that image, name, text and bounds.
        /// </summary>
        public Button CreateDynamicButton(Bitmap oImage, string sName, string sText, int iLeft, int iTop, int iWidth, int iHeight)
        {
            Button oButton = new Button();
            oButton.Image = oImage;
            oButton.Name = sName;
            oButton.Text = sText;
            oButton.SetBounds(iLeft, iTop, iWidth, iHeight);
            return oButton;
        }
    }
}
