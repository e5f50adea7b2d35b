using System;
using System.Globalization;
using System.Windows.Controls;

namespace NorvoVia.Controls
{
    /// <summary>
    /// 输入框：可输入任意文本（金额、单号、页码、坐标），并按金额读取其内容
    /// </summary>
    public class FieldTextBox : TextBox
    {
        private static readonly CultureInfo _formatCulture = CultureInfo.GetCultureInfo("zh-CN");

        //获取以分为单位的金额字符串，如金额为0.1元，则返回：10；空或无效返回 "0"
        public string GetMoneyCentValue()
        {
            try
            {
                return Convert.ToInt64(Convert.ToDecimal(Text) * 100).ToString();
            }
            catch
            {
                return "0";
            }
        }

        //获取已格式化的金额文本，如：￥0.10
        public string GetMoneyFormattedValue()
        {
            decimal money = 0;
            try
            {
                money = Convert.ToDecimal(Text);
            }
            catch
            {
            }
            return money.ToString("C", _formatCulture);
        }
    }
}
