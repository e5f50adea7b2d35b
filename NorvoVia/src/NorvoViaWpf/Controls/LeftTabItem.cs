using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;

namespace NorvoVia.Controls
{
    /// <summary>
    /// 左侧页签：图标（Background 图片）和标题
    /// </summary>
    public class LeftTabItem : TabItem
    {
        public LeftTabItem()
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            FrameworkElementFactory icon = new FrameworkElementFactory(typeof(Rectangle));
            icon.SetValue(WidthProperty, 40.0);
            icon.SetValue(HeightProperty, 40.0);
            icon.SetBinding(Shape.FillProperty, new Binding("Background") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(TabItem), 1) });
            FrameworkElementFactory header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetBinding(ContentPresenter.ContentProperty, new Binding());
            header.SetValue(ContentPresenter.RecognizesAccessKeyProperty, true);
            header.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            header.SetValue(MarginProperty, new Thickness(8, 0, 0, 0));
            panel.AppendChild(icon);
            panel.AppendChild(header);
            HeaderTemplate = new DataTemplate { VisualTree = panel };
        }
    }
}
