using System.Windows.Controls;

namespace NorvoVia.Controls
{
    /// <summary>
    /// 页签在左侧的 TabControl
    /// </summary>
    public class LeftTabControl : TabControl
    {
        public LeftTabControl()
        {
            TabStripPlacement = Dock.Left;
        }
    }
}
