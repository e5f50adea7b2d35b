/*
 * Builds and edits System.Drawing bitmaps: it centers one image over another, renders barcodes
 * through ZXing, scales or crops with bicubic interpolation, and captures a screen region. For
 * screenType 0, CopyScreen has the nested PrintScreen class send synthesized Print Screen key
 * events through user32, then reads the image back from the clipboard and crops it with
 * GetSubBitmap; any other screenType draws straight from the screen. The clipboard path clears the
 * shared system clipboard. ZoomBitmap and GetSubBitmap return null on any exception, while
 * CopyScreen swallows exceptions and returns whatever bitmap it had built, possibly null.
 */
using System;
using System.Drawing;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using System.Windows.Forms;
using System.Runtime.InteropServices;
namespace NorvoVia.Sdk.Util
{
    public class ImageUtil
    {
        /// <summary>
        /// 合并两张图片，dest为背景图，一般为白图，portrait覆盖在前面，形成徽标效果
        /// 注意，因为portrait为覆盖在dest图片上面，所以要求portrait小于dest
        /// </summary>
        /// <param name="portrait">前景图，覆盖在背景图上面</param>
        /// <param name="dest">背景图，被覆盖的底部</param>
        /// <returns></returns>
        public static Bitmap CombineBitmap(Bitmap portrait, Bitmap dest)
        {
            // Blending happens only when portrait is non-null and strictly smaller than dest in
            // both width and height. Otherwise dest itself is returned, not a copy, so the caller
            // may get back the same object it passed in.
            if (portrait != null && dest.Height > portrait.Height && dest.Width > portrait.Width)
            {
                //前景图宽高
                int fw = portrait.Width;
                int fh = portrait.Height;
                //背景图宽高
                int dw = dest.Width;
                int dh = dest.Height;
                //将前景图画到这个矩形中
                int x = (dw - fw) / 2;
                int y = (dh - fh) / 2;

                //实例化一个宽高为背景图宽高的位图
                Bitmap buffImg = new Bitmap(dest.Width, dest.Height);
                //获取此图片的画图工具
                Graphics graphics = System.Drawing.Graphics.FromImage(buffImg);
                //在缓冲图片上使用给定图像绘制矩形指定部分。将指定图像的指定部分绘制到目标坐标系中指定的平行四边形内，
                graphics.DrawImage(dest, new System.Drawing.Rectangle(0, 0, dest.Width, dest.Height), new System.Drawing.Rectangle(0, 0, dest.Width, dest.Height), System.Drawing.GraphicsUnit.Pixel);
                // dest is drawn first at full size and portrait second, so the portrait sits on
                // top. Each source rectangle covers the whole of its image.
                graphics.DrawImage(portrait, new System.Drawing.Rectangle(x, y, portrait.Width, portrait.Height), new System.Drawing.Rectangle(0, 0, portrait.Width, portrait.Height), System.Drawing.GraphicsUnit.Pixel);
                //释放此图片
                graphics.Dispose();
                //输出合并后的图片
                return buffImg;
            }
            else
            {
                return dest;
            }
        }
        /// <summary>
        /// MultiFormatWriter encodes content into a BitMatrix at the requested size with no hints,
        /// and BarcodeWriter renders that matrix. Unlike CreateBarCodeBitmap, this sets no margin
        /// or character set.
        /// </summary>
        public static Bitmap CreateBarCodeBitmapWithoutContent(BarcodeFormat format, string content, int width, int height)
        {
            MultiFormatWriter writer = new MultiFormatWriter();
            BitMatrix bm = writer.encode(content, format, width, height);
            Bitmap bitmap = new BarcodeWriter().Write(bm);
            return bitmap;
        }
        ///<summary>
        /// 生成条形码
        ///</summary>
        ///<param name="format">编码格式</param>
        ///<param name="content">内容</param>
        ///<param name="width">条形码宽度</param>
        ///<param name="height">条形码高度</param>
        ///<returns></returns>
        public static Bitmap CreateBarCodeBitmap(BarcodeFormat format, string content, int width, int height)
        {
            BarcodeWriter writer = null;
            // Width, Height and Margin come from the general encoding options, while CharacterSet
            // and DisableECI select UTF-8 without an ECI marker. A Margin of 0 removes the quiet
            // zone around the code.
            var options = new QrCodeEncodingOptions//设置了这个选项，才会生成指定长度的点
            {
                DisableECI = true,
                CharacterSet = "UTF-8",
                Width = width,//扫一扫最佳长度
                Height = height,
                Margin = 0// 设置图片的边距 
            };
            writer = new BarcodeWriter();
            writer.Format = format;//编码格式 
            writer.Options = options;//设置编码选项 
            Bitmap bmp = writer.Write(content);
            return bmp;
        }
        /// <summary>
        /// 缩放图片
        /// </summary>
        /// <param name="bmp">原位图</param>
        /// <param name="r">缩放比例</param>
        /// <returns></returns>
        public static Bitmap ZoomBitmap(Bitmap bmp, float r)
        {
            try
            {
                // Sizes are truncated toward zero, so a 101x50 bitmap at r = 0.5 becomes 50x25. A
                // size of 0 or less makes the Bitmap constructor throw, and null is returned.
                int w = (int)(bmp.Width * r);
                int h = (int)(bmp.Height * r);
                Bitmap b = new Bitmap(w, h);
                Graphics g = Graphics.FromImage(b);
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(bmp, new Rectangle(0, 0, w, h),
                new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
                g.Dispose();
                return b;
            }
            catch { return null; }
        }
        /// <summary>
        /// 根据指定起始位置和大小截取一部分图像
        /// </summary>
        /// <param name="bmp">原始位图</param>
        /// <param name="x">开始点横坐标</param>
        /// <param name="y">开始点纵坐标</param>
        /// <param name="w">截取宽</param>
        /// <param name="h">截取高</param>
        /// <returns>截取后位图</returns>
        public static Bitmap GetSubBitmap(Bitmap bmp, int x, int y, int w,
int h)
        {
            try
            {
                Bitmap b = new Bitmap(w, h);
                Graphics g = Graphics.FromImage(b);
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                // The source and destination rectangles are both w by h, so pixels are copied at
                // one-to-one scale. A non-positive w or h throws inside the try and yields null.
                g.DrawImage(bmp, new Rectangle(0, 0, b.Width, b.Height),
                new Rectangle(x, y, b.Width, b.Height), GraphicsUnit.Pixel);
                g.Dispose();
                return b;
            }
            catch { return null; }
        }
        /// <summary>
        /// 屏幕抓图 相关属性含义参见msdn以及MSDN论坛
        /// http://forums.microsoft.com/MSDN-CN/ShowPost.aspx?PostID=3323140&SiteID=57
        /// </summary>
        /// <param name="screenType">0:DirectX类型</param>
        /// <param name="left">顶点X</param>
        /// <param name="top">顶点Y</param>
        /// <param name="width">求取宽度</param>
        /// <param name="height">求取高度</param>
        /// <returns></returns>
        public static Bitmap CopyScreen(int screenType, int left, int top,
int width, int height)
        {
            Bitmap bitmap = null;
            try
            {
                //DirectX类型使用系统提供的截屏功能
                if (screenType == 0)
                {
                    // Clearing first lets ContainsImage tell a fresh capture from an image already
                    // on the clipboard, and bitmap stays null if none arrives. Clipboard calls
                    // need an STA thread; on any other thread they throw, and the catch leaves
                    // bitmap null.
                    System.Windows.Forms.Clipboard.Clear();
                    PrintScreen.printScreen();//模拟按键Print Screen,截图到剪贴板中
                    if (System.Windows.Forms.Clipboard.ContainsImage())
                    {
                        using (Image image = System.Windows.Forms.Clipboard.GetImage())
                        using (Bitmap screen = new Bitmap(image))
                        {
                            System.Windows.Forms.Clipboard.Clear();
                            // GetSubBitmap returns its own new bitmap cropped to the requested
                            // rectangle, so the using blocks can dispose image and screen
                            // afterwards.
                            bitmap = GetSubBitmap(screen, left, top, width, height);
                        }
                    }
                }
                //非DirectX直接抓图
                else
                {
                    bitmap = new Bitmap(width, height);
                    //用于绘图的Graphics对象，可用它来从屏幕抓图
                    Graphics graphics = Graphics.FromImage(bitmap);
                    // Copies the screen area whose upper-left corner is (left, top) into the
                    // bitmap at (0, 0), covering the bitmap's full size.
                    graphics.CopyFromScreen(left, top, 0, 0, bitmap.Size);
                    graphics.Dispose();
                }
            }
            catch (Exception)
            {
            }
            return bitmap;
        }
        /// <summary>
        /// Wraps user32 keybd_event to send synthesized key presses. Each key-down must be followed
        /// by the matching key-up, or the system treats the key as still held.
        /// </summary>
        public class PrintScreen
        {
            const int KEYEVENTF_KEYUP = 2;
            [DllImport("user32.dll")]
            static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);
            public static void keydown(Keys k)
            {
                // The Keys value is cast to byte as the virtual-key code. The scan code is 0, and
                // a flags value of 0 means a press.
                keybd_event((byte)k, 0, 0, System.UIntPtr.Zero);
            }
            public static void keyup(Keys k)
            {
                keybd_event((byte)k, 0, KEYEVENTF_KEYUP, System.UIntPtr.Zero);
            }
            public static void printScreen()
            {
                keydown(Keys.Snapshot);
                // DoEvents after each event lets the thread's message queue run between the press
                // and the release.
                Application.DoEvents();
                keyup(Keys.Snapshot);
                Application.DoEvents();
            }
            public static void altPrintScreen()
            {
                // Holds Alt (Keys.Menu) while pressing Print Screen, which Windows treats as
                // capturing the active window. The keys are released in reverse order, Print
                // Screen first.
                keydown(Keys.Menu);
                keydown(Keys.Snapshot);
                Application.DoEvents();
                keyup(Keys.Snapshot);
                keyup(Keys.Menu);
                Application.DoEvents();
            }
        }
    }
  
}
