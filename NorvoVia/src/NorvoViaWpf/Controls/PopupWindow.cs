using System.Windows;

namespace NorvoVia.Controls
{
    /// <summary>
    /// 无边框弹出窗口，大小随内容
    /// </summary>
    public class PopupWindow : Window
    {
        public PopupWindow()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ShowInTaskbar = false;
        }
    }
}
