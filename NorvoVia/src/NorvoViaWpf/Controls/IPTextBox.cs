using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorvoVia.Controls
{
    /// <summary>
    /// IP地址输入框：只接受数字和点
    /// </summary>
    public class IPTextBox : TextBox
    {
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            e.Handled = e.Text.Any(c => !char.IsDigit(c) && c != '.');
            base.OnPreviewTextInput(e);
        }
    }
}
