/*
 * Lets the cashier enter an amount for one transaction type and opens the payment popup for it.
 * Every constructor loads the screen-region settings used to read the amount by OCR into static
 * fields, and Window_Loaded uses them to prefill the amount box from a screen capture.
 * btnScan_Click takes the amount in cents and registers the transaction type with
 * App.mNorvoViaCaller. It then shows a PopupWindow holding a ScanControl for scan and return
 * types, or a QrControl for bill types, and finally resets the box for the next entry.
 */
using NorvoVia.Controls;
using NorvoVia.Sdk;
using NorvoVia.Sdk.Model;
using NorvoVia.Sdk.Util;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SolveLia
{
    /// <summary>
    /// MoneyControl.xaml 的交互逻辑
    /// </summary>
    public partial class MoneyControl : UserControl
    {
        /// <summary>
        /// These fields are static, so all MoneyControl instances share them, and each constructor
        /// overwrites them from config. A screenType below zero turns the OCR prefill off.
        /// </summary>
        public static int screenType = 0;
        public static int moneyTop = 0;
        public static int moneyLeft = 0;
        public static int moneyWidth = 0;
        public static int moneyHeight = 0;
        private NorvoVia.Sdk.Model.TransType mTransType;

        /// <summary>
        /// The zh-CN currency symbol, stripped from OCR text so the amount box receives only the
        /// number.
        /// </summary>
        private static string CurrencySymbol = CultureInfo.GetCultureInfo("zh-CN").NumberFormat.CurrencySymbol;

        public MoneyControl()
        {
            InitializeComponent();
            //附加文本
            txtMoney0.Visibility = Visibility.Visible;
            // int.Parse throws if a stored value is not an integer. The default of -1 means no OCR
            // until a screen is configured.
            screenType = int.Parse(App.ReadConfig(Const.ScreenType, "-1"));
            moneyTop = int.Parse(App.ReadConfig(Const.ScreenTop, "623"));
            moneyLeft = int.Parse(App.ReadConfig(Const.ScreenLeft, "833"));
            moneyWidth = int.Parse(App.ReadConfig(Const.ScreenWidth, "420"));
            moneyHeight = int.Parse(App.ReadConfig(Const.ScreenHeight, "45"));
        }

        /// <summary>
        /// 窗口显示时的动作，读取系统大屏信息。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtMoney0.Text = "";
            txtMoney0.Focus();
            // OCR runs only when the control is visible, the OcrMoney flag is "1" and a screen has
            // been chosen.
            if (this.IsVisible && App.ReadConfig(Const.OcrMoney, App.strDefaultValue) == "1" && screenType >= 0)
            {
                // Captures the saved region; with the defaults that is left 833, top 623, 420 wide
                // and 45 high.
                System.Drawing.Bitmap moneyBitmap = ImageUtil.CopyScreen(screenType, moneyLeft, moneyTop, moneyWidth, moneyHeight);
                string ocrMoney = FloatingWindow.StringOcr(moneyBitmap);
                if (moneyBitmap != null)
                    moneyBitmap.Dispose();
                // An empty or "0" result leaves the box empty. Otherwise, for example, "¥25.00"
                // becomes "25.00" once the symbol is removed.
                if (!string.IsNullOrEmpty(ocrMoney) && ocrMoney != "0")
                    txtMoney0.Text = ocrMoney.Replace(CurrencySymbol, string.Empty);
            }
        }

        public MoneyControl(string title, TransType t, bool scan)
            : this()
        {
            mTransType = t;
            lblTitle.Content = title + t.mStrName;
            imgTitle.Source = new BitmapImage(new Uri(App.iconPath + mTransType.mStrIcon, UriKind.RelativeOrAbsolute));
            lblTip.Content = t.mStrMoneyTip;
        }

        /// <summary>
        /// 支付按钮动作，根据不同交易类型，调用不同TransControl。
        /// </summary>
        private void btnScan_Click(object sender, RoutedEventArgs e)
        {
            // The value is the amount in cents as a string; empty or "0" blocks the payment.
            string txtMoneyCentValue = txtMoney0.GetMoneyCentValue();
            if (string.IsNullOrEmpty(txtMoneyCentValue) || txtMoneyCentValue == "0")
            {
                App.showToast("请先输入交易金额！");
                txtMoney0.Focus();
                return;
            }
            // The type is registered with the caller before the popup control sends its own
            // request.
            App.mNorvoViaCaller.setTransType(mTransType.mIntId);
            PopupWindow pop = new PopupWindow();
            string txtMoneyFormattedValue = txtMoney0.GetMoneyFormattedValue();
            switch (mTransType.mIntId)
            {
                case TransType.PAY_WEIXIN_SCAN:
                case TransType.PAY_WEIXIN_RETURN:
                case TransType.PAY_BAIDU_SCAN:
                case TransType.PAY_BAIDU_RETURN:
                case TransType.PAY_JINGDONG_SCAN:
                case TransType.PAY_JINGDONG_RETURN:
                case TransType.PAY_ALI_SCAN:
                case TransType.PAY_ALI_RETURN:
                case TransType.PAY_DIANPING_SCAN:
                case TransType.PAY_DIANPING_RETURN:
                case TransType.PAY_TELECOM_SCAN:
                case TransType.PAY_TELECOM_RETURN:
                case TransType.PAY_ALL_SCAN:
                case TransType.PAY_ALL_RETURN:
                case TransType.PAY_QQ_SCAN:
                    // Scan and return types go to ScanControl. Both popup controls receive the raw
                    // cent value, the formatted text, and the current title as theirs.
                    pop.Content = new ScanControl(pop, mTransType, txtMoneyCentValue, txtMoneyFormattedValue, lblTitle.Content as string);
                    break;
                case TransType.PAY_WEIXIN_BILL:
                case TransType.PAY_JINGDONG_BILL:
                case TransType.PAY_DIANPING_BILL:
                case TransType.PAY_ALI_BILL:
                case TransType.PAY_BAIDU_BILL:
                case TransType.PAY_ALL_BILL:
                case TransType.PAY_TELECOM_BILL:
                    // Bill types go to QrControl, which requests a bill and shows its QR code.
                    pop.Content = new QrControl(pop, mTransType, txtMoneyCentValue, txtMoneyFormattedValue, lblTitle.Content as string);
                    break;
            }
            App.ShowWindow(pop);
            // Rerunning Window_Loaded clears the amount and, when OCR is on, reads the screen
            // again for the next sale.
            Window_Loaded(null, null);
        }

    }
}
