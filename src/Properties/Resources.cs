using System.Drawing;

namespace BarcodeCam.Properties
{
    /// <summary>
    /// The component's pictures, embedded in BarcodeCam.dll.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The stop button's picture (a blank placeholder).
        /// </summary>
        internal static Bitmap Symbol_Logout_1
        {
            get { return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("BarcodeCam.Properties.Symbol_Logout_1.png")); }
        }
    }
}
