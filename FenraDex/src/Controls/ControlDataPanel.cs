/*
 * Builds rows of labels on a parent control, with the caller's top passed by ref so each call
 * places its row below the last one and moves top down for the next.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FenraDex.Controls
{
    /// <summary>
    /// 在面板上逐行显示交易数据：分隔线和“名称：值”行，top 随之下移
    /// </summary>
    public static class ControlDataPanel
    {
        /// <summary>
        /// Draws a 2-pixel sunken separator 3 pixels below top and moves top down by 8.
        /// </summary>
        public static void ShowLine(Control parent, int width, int x, ref int top)
        {
            Label line = new Label();
            line.BorderStyle = BorderStyle.Fixed3D;
            line.Location = new Point(x, top + 3);
            line.Size = new Size(width, 2);
            parent.Controls.Add(line);
            top += 8;
        }

        public static void ShowData(Control parent, string label, string value, ref int top, bool highlight)
        {
            Label name = new Label();
            name.AutoSize = true;
            name.Font = new Font("宋体", 12F);
            name.Location = new Point(16, top);
            name.Text = label;
            Label data = new Label();
            data.Font = new Font("宋体", 12F, highlight ? FontStyle.Bold : FontStyle.Regular);
            data.ForeColor = highlight ? Color.Red : parent.ForeColor;
            data.Location = new Point(130, top);
            // The value ends 16 pixels short of the parent's right edge, matching the name's left
            // margin; with a parent 400 wide it is 254 wide and spans x 130 to 384.
            data.Size = new Size(parent.Width - 146, 22);
            data.TextAlign = ContentAlignment.MiddleRight;
            data.Text = value;
            parent.Controls.Add(name);
            parent.Controls.Add(data);
            // Rows are 22 high, so moving top by 24 leaves a 2-pixel gap.
            top += 24;
        }
    }
}
