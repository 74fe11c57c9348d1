using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace EvraVio.CYROREX.Core.Helpers
{
    public static class ImageUtil
    {
        /// <summary>
        /// Copies the bitmap through a PNG stream into a frozen WPF image, so it keeps its pixels,
        /// transparency and dpi and can be used from any thread.
        /// </summary>
        public static ImageSource ConvertFromImage(Bitmap image)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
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
}
