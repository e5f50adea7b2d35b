using System.Windows.Controls;

namespace NorvoVia.Controls
{
    /// <summary>
    /// 主窗口顶部的功能页
    /// </summary>
    public class TopTabItem : TabItem
    {
    }
}
