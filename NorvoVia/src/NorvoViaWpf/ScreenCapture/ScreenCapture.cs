using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using NorvoVia.Sdk.Util;

namespace NorvoVia.ScreenCapture
{
    public class ScreenCapturedEventArgs : EventArgs
    {
        public BitmapSource Bmp { get; private set; }

        public ScreenCapturedEventArgs(BitmapSource bmp)
        {
            Bmp = bmp;
        }
    }

    /// <summary>
    /// 截屏选区：全屏显示当前屏幕，从给定区域开始，用鼠标拖出新区域；
    /// 松开鼠标或回车完成（ScreenCaptured），Esc 或超时取消（ScreenCaptureCancelled）
    /// </summary>
    public class ScreenCapture
    {
        public event EventHandler<ScreenCapturedEventArgs> ScreenCaptured;
        public event EventHandler ScreenCaptureCancelled;
        public Int32Rect capturedRegion;

        public void StartCapture(int timeoutSeconds, int x, int y, int width, int height)
        {
            System.Drawing.Rectangle screen = System.Windows.Forms.SystemInformation.VirtualScreen;
            BitmapSource shot;
            using (Bitmap full = new Bitmap(screen.Width, screen.Height))
            {
                using (Graphics g = Graphics.FromImage(full))
                    g.CopyFromScreen(screen.Left, screen.Top, 0, 0, full.Size);
                shot = ImageUtilWpf.BitmapToBitmapSource(full);
            }

            Canvas canvas = new Canvas { Background = System.Windows.Media.Brushes.Transparent };
            System.Windows.Shapes.Rectangle selection = new System.Windows.Shapes.Rectangle
            {
                Stroke = System.Windows.Media.Brushes.Red,
                StrokeThickness = 2,
                Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(40, 255, 0, 0))
            };
            canvas.Children.Add(selection);
            Window overlay = new Window
            {
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                Topmost = true,
                ShowInTaskbar = false,
                Left = screen.Left,
                Top = screen.Top,
                Width = screen.Width,
                Height = screen.Height,
                Cursor = Cursors.Cross,
                Background = new ImageBrush(shot),
                Content = canvas
            };
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(timeoutSeconds) };
            Int32Rect region = new Int32Rect(x, y, width, height);
            System.Windows.Point? start = null;
            bool done = false;

            Action show = () =>
            {
                Canvas.SetLeft(selection, region.X);
                Canvas.SetTop(selection, region.Y);
                selection.Width = region.Width;
                selection.Height = region.Height;
            };
            Action<bool> finish = ok =>
            {
                if (done) return;
                done = true;
                timer.Stop();
                overlay.Close();
                // 选区限制在屏幕内
                int left = Math.Max(0, region.X), top = Math.Max(0, region.Y);
                int right = Math.Min(shot.PixelWidth, region.X + region.Width), bottom = Math.Min(shot.PixelHeight, region.Y + region.Height);
                region = new Int32Rect(left, top, Math.Max(0, right - left), Math.Max(0, bottom - top));
                if (ok && region.Width > 0 && region.Height > 0)
                {
                    capturedRegion = region;
                    if (ScreenCaptured != null)
                        ScreenCaptured(this, new ScreenCapturedEventArgs(new CroppedBitmap(shot, region)));
                }
                else if (ScreenCaptureCancelled != null)
                    ScreenCaptureCancelled(this, EventArgs.Empty);
            };

            canvas.MouseLeftButtonDown += (s, e) => { start = e.GetPosition(canvas); canvas.CaptureMouse(); };
            canvas.MouseMove += (s, e) =>
            {
                if (start == null) return;
                System.Windows.Point p = e.GetPosition(canvas);
                region = new Int32Rect((int)Math.Min(p.X, start.Value.X), (int)Math.Min(p.Y, start.Value.Y),
                    (int)Math.Abs(p.X - start.Value.X), (int)Math.Abs(p.Y - start.Value.Y));
                show();
            };
            canvas.MouseLeftButtonUp += (s, e) => { canvas.ReleaseMouseCapture(); finish(start != null); };
            overlay.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape) finish(false);
                else if (e.Key == Key.Enter) finish(true);
            };
            timer.Tick += (s, e) => finish(false);
            show();
            overlay.Show();
            overlay.Activate();
            timer.Start();
        }
    }
}
