/*
 * Shows one control in a borderless window sized to that control, either modally or not.
 */
using System.Windows.Forms;

namespace FenraDex.Controls
{
    /// <summary>
    /// 无边框弹出窗口，承载一个控件并按控件大小显示，位置以主窗口为中心
    /// </summary>
    public class FormPopup : Form
    {
        public FormPopup()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
        }

        public void ShowModel(Control content, bool modal)
        {
            Controls.Add(content);
            ClientSize = content.Size;
            // Keeps the window the same size as the content whenever the content resizes.
            content.SizeChanged += (o, e) => ClientSize = content.Size;
            // When a main window exists, placement is left to Program.SetFormPosition instead of
            // screen centring.
            if (Program.MainWindow != null)
            {
                StartPosition = FormStartPosition.Manual;
                Program.SetFormPosition(this);
            }
            if (modal)
                ShowDialog();
            else
                Show();
        }
    }
}
