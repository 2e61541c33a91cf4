using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace WpfPdfReader
{
    public static class BrushHelper
    {
        /// <summary>
        /// A relative uri, such as images/PushPin.png, names a resource of this program.
        /// </summary>
        public static BitmapImage GetBitmapImage(Uri uri)
        {
            if (!uri.IsAbsoluteUri)
                uri = new Uri(new Uri("pack://application:,,,/"), uri);
            return new BitmapImage(uri);
        }

        /// <summary>
        /// Reads the stream from its start and loads the image fully, so the stream may be closed
        /// afterwards.
        /// </summary>
        public static BitmapImage GetBitmapImageFromStream(MemoryStream stream)
        {
            stream.Position = 0;
            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.StreamSource = stream;
            bitmapImage.EndInit();
            bitmapImage.Freeze();
            return bitmapImage;
        }
    }
}
