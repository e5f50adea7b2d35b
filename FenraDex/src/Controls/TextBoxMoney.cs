/*
 * A text box that keeps its text a non-negative amount with at most two decimals and converts it
 * to hundredths or to a currency string. KeyPress drops most keys before they reach the text and
 * records the caret. TextChanged then checks the whole new text and, when it breaks the rules,
 * puts back the last accepted text and caret kept in textOld and selectionStartOld. Both
 * conversions parse with the invariant culture and fall back to zero when parsing fails.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;

namespace FenraDex.Controls
{
    //金额输入框，只能输入数字和小数点，且小数点后只能两位小数
    //支持的双位数格式：0.12、0.1、0.、0、1、12
    public class TextBoxMoney : TextBox
    {
        private static readonly CultureInfo _formatCulture = CultureInfo.GetCultureInfo("zh-CN");

        private System.ComponentModel.IContainer components;

        public TextBoxMoney()
        {
            InitializeComponent();
        }

        //获取以分为单位的输入数量字符串,以分为单位。如金额为0.1元，则返回：10
        public string GetMoneyCentValue()
        {
            string valStr;
            try
            {
                // Example: "0.1" parses to 0.1, and times 100 that is 10, so "10" is returned;
                // empty text or a lone "." fails to parse and gives "0".
                var valDecimal = System.Convert.ToDecimal(this.Text, CultureInfo.InvariantCulture);
                valStr = System.Convert.ToInt64(valDecimal * 100).ToString();
            }
            catch
            {
                valStr = "0";
            }
            return valStr;
        }

        //获取已格式化的文本,如：￥ 0.1
        public string GetMoneyFormattedValue()
        {
            decimal money = 0;
            try
            {
                money = System.Convert.ToDecimal(this.Text, CultureInfo.InvariantCulture);
            }
            catch
            {
            }
            // Formats with zh-CN currency rules, meaning its currency symbol and two decimals, so
            // 12.5 becomes 12.50 after the symbol; unparsed text shows zero.
            return money.ToString("C", _formatCulture);
        }

        //检测文本变动，仅允许输入数字和小数点，且一个小数点，且小数点后只能两位小数
        //支持的双位数格式：0.12、0.1、0.、0、1、12
        private string textOld = "";
        private int selectionStartOld;
        private void TextBoxMoney_TextChanged(object sender, EventArgs e)
        {
            // Setting Text below raises this event again with textOld, and that call ends here
            // after restoring the caret.
            if (this.Text == textOld)
            {
                this.SelectionStart = selectionStartOld;
                return;
            }

            bool isError = true;
            string text = this.Text;
            if (text.Contains('.'))
            {
                int countDotChar = 0;
                int dotPos = -1;
                for (int i = 0; i < this.Text.Length; i++)
                {
                    if (this.Text[i] == '.')
                    {
                        countDotChar += 1;
                        dotPos = i;
                    }
                }
                // Example: "1.23" has length 4 and the dot at 1, so 3 passes; "1.234" gives 4 and
                // is rejected.
                isError = (countDotChar > 1) || (((this.Text.Length - dotPos) > 3)) || this.Text.Any(c => (!Char.IsDigit(c)) && (!(c == '.')));
            }
            else
            {
                isError = this.Text.Any(c => !Char.IsDigit(c));
            }
            if (isError)
            {
                this.Text = textOld;
                this.SelectionStart = selectionStartOld;
            }
            else
            {
                textOld = text;
                selectionStartOld = this.SelectionStart;
            }
        }

        //阻止输入非法字符
        private void TextBoxMoney_KeyPress(object sender, KeyPressEventArgs e)
        {
            this.selectionStartOld = this.SelectionStart;
            char keyChar = e.KeyChar;
            // Backspace, '%' and the apostrophe get through here, as does 'n' while there is no
            // dot, but TextChanged then undoes any non-digit other than '.'.
            if ((Char.IsDigit(keyChar)) || (keyChar == '.') || (keyChar == Convert.ToChar(8))
                || (keyChar == '%') || (keyChar == '\''))
            {
                e.Handled = false;
            }
            else if ((keyChar == 'n') && (!this.textOld.Contains(".")))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.TextChanged += new System.EventHandler(this.TextBoxMoney_TextChanged);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TextBoxMoney_KeyPress);
            this.ResumeLayout(false);
        }
    }
}
