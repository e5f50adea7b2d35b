using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;
using ZXing;

namespace NorvoVia.Sdk.Util
{
    /// <summary>
    /// WPF 图片与 System.Drawing 位图之间的转换，以及带图标的二维码
    /// </summary>
    public class ImageUtilWpf
    {
        public static Bitmap BitmapImage2Bitmap(BitmapImage bitmapImage)
        {
            return WpfBitmapSourceToBitmap(bitmapImage);
        }

        public static Bitmap WpfBitmapSourceToBitmap(BitmapSource source)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(source));
                encoder.Save(ms);
                // A Bitmap read from a stream needs that stream open for its whole life, so the
                // pixels are copied into a new Bitmap that outlives the MemoryStream.
                using (Bitmap bmp = new Bitmap(ms))
                    return new Bitmap(bmp);
            }
        }

        public static BitmapSource BitmapToBitmapSource(Bitmap bitmap)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                ms.Position = 0;
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad reads the whole image during EndInit, so the MemoryStream can be disposed
                // on return. Freeze lets other threads use the image.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = ms;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }

        /// <summary>
        /// 生成二维码，并把图标（缩为边长的1/5）放在中间
        /// </summary>
        public static BitmapSource CreateQRCodeBitmapWithPortrait(BitmapImage portrait, string content, int size)
        {
            Bitmap qr = ImageUtil.CreateBarCodeBitmap(BarcodeFormat.QR_CODE, content, size, size);
            Bitmap icon = BitmapImage2Bitmap(portrait);
            // For example, size 300 and an icon 120 wide give 300 / 5 / 120 = 0.5, so the icon
            // becomes 60 wide.
            icon = ImageUtil.ZoomBitmap(icon, (float)size / 5 / icon.Width);
            return BitmapToBitmapSource(ImageUtil.CombineBitmap(icon, qr));
        }
    }
}
