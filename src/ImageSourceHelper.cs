using System.IO;
using System.Windows.Media;

namespace WpfPdfReader
{
    public static class ImageSourceHelper
    {
        /// <summary>
        /// The image is copied, so the source bitmap may be disposed afterwards.
        /// </summary>
        public static ImageSource ImageToSource(System.Drawing.Image image)
        {
            return BrushHelper.GetBitmapImageFromStream(new MemoryStream(ImageHelper.ImageToBytes(image)));
        }
    }
}
