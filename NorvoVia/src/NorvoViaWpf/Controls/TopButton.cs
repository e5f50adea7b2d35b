using System;
using System.Windows.Controls;

namespace NorvoVia.Controls
{
    /// <summary>
    /// 标题栏按钮：没有内容时显示其提示文字
    /// </summary>
    public class TopButton : Button
    {
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            if (Content == null)
                Content = ToolTip;
        }
    }
}
