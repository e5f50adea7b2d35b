/*
 * A small always-available toolbar window that gets a payment amount from its text box, or
 * optionally reads it off a screen region by OCR, and opens popup windows for scan payment, bill
 * search and the bill list. Ctrl plus function-key hotkeys, read from config, call the same
 * handlers as the mouse clicks, so both input paths behave the same. The popup handlers share
 * mPopupWindow and mCurrentWindow: each creates a PopupWindow, shows it through App.ShowWindow and
 * clears the field once that call returns. After a drag, the window's position is kept on the
 * primary screen and saved to config.
 */
using NorvoVia.Controls;
using NorvoVia.Sdk.Model;
using NorvoVia.Sdk.Util;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Shapes;

namespace SolveLia
{
	/// <summary>
	/// FloatingWindow.xaml 的交互逻辑
	/// </summary>
	public partial class FloatingWindow : Window
	{
		/// <summary>
		/// Shared capture settings loaded in the constructor and used by ButtonPayScan_Click for
		/// ImageUtil.CopyScreen; a screenType below zero turns the OCR amount capture off.
		/// </summary>
		public static int screenType = 0;
		public static int moneyTop = 0;
		public static int moneyLeft = 0;
		public static int moneyWidth = 0;
		public static int moneyHeight = 0;

		/// <summary>
		/// Values for mCurrentWindow, which records which popup kind was opened last and decides
		/// which else branch may close mPopupWindow; it stays -1 until the first popup.
		/// </summary>
		private const int WINDOW_SEARCH = 0;
		private const int WINDOW_LIST = 1;
		private const int WINDOW_SCAN = 2;
		private int mCurrentWindow = -1;
		private PopupWindow mPopupWindow;

		/// <summary>
		/// Set when a drag starts and cleared by TopStackPanel_MouseLeave after the position is
		/// clamped and saved, so only a moved window rewrites the config.
		/// </summary>
		private bool isMoving = false;
		private bool AltDown = false;                               //Alt键是否按下，默认按下false
		/// <summary>
		/// The zh-CN currency symbol, which is added to the OCR character whitelist and stripped
		/// from the recognized amount.
		/// </summary>
		private static string CurrencySymbol = System.Globalization.CultureInfo.GetCultureInfo("zh-CN").NumberFormat.CurrencySymbol;

		public FloatingWindow()
		{
			InitializeComponent();
			// Int32.Parse throws on a non-numeric config value, so a bad entry stops the window
			// from being built; by default OCR is off (-1) and the region is 420x45 at left 833,
			// top 623.
			screenType = Int32.Parse(App.ReadConfig(Const.ScreenType, "-1"));
			moneyTop = Int32.Parse(App.ReadConfig(Const.ScreenTop, "623"));
			moneyLeft = Int32.Parse(App.ReadConfig(Const.ScreenLeft, "833"));
			moneyWidth = Int32.Parse(App.ReadConfig(Const.ScreenWidth, "420"));
			moneyHeight = Int32.Parse(App.ReadConfig(Const.ScreenHeight, "45"));

			txtMoney0.Visibility = System.Windows.Visibility.Visible;

			// Points Tesseract's data lookup at the application directory; StringOcr also passes
			// that directory plus "tessdata" to the engine explicitly.
			Environment.SetEnvironmentVariable("TESSDATA_PREFIX", AppDomain.CurrentDomain.BaseDirectory);
		}

		[DllImport("Kernel32.DLL ", SetLastError = true, EntryPoint = "SetEnvironmentVariable")]
		public static extern bool SetEnvironmentVariable(string lpName, string lpValue);

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// With no saved position the window opens at the top-left corner, 0,0.
			this.Left = Convert.ToDouble(App.ReadConfig(Const.FloatingPositionLeft, "0"));
			this.Top = Convert.ToDouble(App.ReadConfig(Const.FloatingPositionTop, "0"));

			txtMoney0.Text = "";
			txtMoney0.Focus();

            // Hotkeys are registered only while the Hotkey setting is "1", its default. All
            // registrations share one try block, so if RegisterHotKey returns null, the += throws
            // and the remaining keys are skipped after the toast.
            if (App.ReadConfig(Const.Hotkey, "1") == "1")
            {
                try
                {
                    // Ctrl + F5  主扫
                    HotKey hk = RegisterHotKey("HotKeyPayScan", "F5", "统一主扫", txtMoney0, btnPayScan, EllipsePayScan);
                    hk.OnHotKey += OnHotKey_PayScan;

                    // Ctrl + F3  流水
                    hk = RegisterHotKey("HotKeyBillList", "F3", "交易流水", null, null, EllipseBillList);
                    hk.OnHotKey += OnHotKey_BillList;

                    // Ctrl + F4  查询
                    hk = RegisterHotKey("HotKeyBillSearch", "F4", "统一查询", null, null, EllipseBillSearch);
                    hk.OnHotKey += OnHotKey_BillSearch;

                    // Ctrl + F1  主界面
                    hk = RegisterHotKey("HotKeyMainWindow", "F1", "主窗口", null, null, EllipseMainWindow);
                    hk.OnHotKey += OnHotKey_ShowMainWindow;

                    // Ctrl + F6  设置
                    hk = RegisterHotKey("HotKeyConfigWindow", "F6", "参数配置", null, null, null);
                    hk.OnHotKey += OnHotKey_ShowConfigWindow;
                    // Ctrl + F2  输入金额
                    hk = RegisterHotKey("HotKeyTxtMoney", "F2", "输入金额", txtMoney0, null, null);
                    hk.OnHotKey += OnHotKey_TxtMoney;
                }
                catch (Exception ex)
                {
                    App.showToast(ex.Message);
                }
            }
		}

		/// <summary>
		/// Reads the key name from config under conf, falling back to defaultKey, and registers it
		/// with the Ctrl modifier. The tooltip is built from the config text itself, so "F3" with
		/// info "交易流水" gives "交易流水（Ctrl+F3)" on each non-null control.
		/// </summary>
		HotKey RegisterHotKey(string conf, string defaultKey, string info, System.Windows.Controls.Control c, System.Windows.Controls.Control c2, Ellipse c3)
		{
			try
			{
				Keys key;
				string hotKeyConfVal = App.ReadConfig(conf, defaultKey);
				// The TryParse result is not checked; an unparseable name leaves key at
				// default(Keys), which is Keys.None.
				Enum.TryParse<Keys>(hotKeyConfVal, out key);
				HotKey hk = new HotKey(this, HotKey.KeyFlags.MOD_CONTROL, key);

				string tipContent = info + "（Ctrl+" + hotKeyConfVal + ")";
				if (c != null)
				{
					c.ToolTip = tipContent;
				}
				if (c2 != null)
				{
					c2.ToolTip = tipContent;
				}
				if (c3 != null)
				{
					c3.ToolTip = tipContent;
				}

				return hk;
			}
			catch (Exception ex)
			{
				App.showToast(ex.Message);
			}
			return null;
		}

		// 移动悬浮窗
		private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// DragMove throws if the left button is no longer pressed, for example when called
			// from a stale event; the exception is swallowed.
			try
			{
				this.isMoving = true;
				this.DragMove();
			}
			catch (Exception)
			{
			}
		}

		// 显示左侧（主窗口）
		private void ShowMainWindow_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			App.MinimizeMainWindow();
		}

		// 查询
		private void BillSearch_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Opens the search popup when no popup is held, otherwise closes the held one only if
			// it is a search popup.
			if (mPopupWindow == null)
			{
				// Set before the control is built, because SearchControl is handed
				// mNorvoViaCaller.mTransType.
				App.mNorvoViaCaller.setTransType(TransType.PAY_ALL_SEARCH);
				mPopupWindow = new PopupWindow();

				SearchControl sc = new SearchControl(App.mNorvoViaCaller.mTransType, "统一查询");
				sc.btnCancel.Visibility = System.Windows.Visibility.Visible;
				mPopupWindow.Content = sc;
				mCurrentWindow = WINDOW_SEARCH;
				App.ShowWindow(mPopupWindow);
				mPopupWindow = null;
			}
			else
			{
				if (mCurrentWindow == WINDOW_SEARCH)
				{
					mPopupWindow.Close();
					mPopupWindow = null;
				}
			}
		}

		// 配置
		private void OnHotKey_ShowConfigWindow()
		{
			App app = System.Windows.Application.Current as App;
			if (app != null)
			{
				app.TrayMenuConfig(null, null);
			}
		}

		// 列表
		private void BillList_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Same toggle as BillSearch_MouseDown, for the bill list.
			if (mPopupWindow == null)
			{
				mPopupWindow = new PopupWindow();
				BillListControl blc = new BillListControl();
				blc.btnCancel.Visibility = System.Windows.Visibility.Visible;
				mPopupWindow.Content = blc;
				mCurrentWindow = WINDOW_LIST;
				App.ShowWindow(mPopupWindow);
				mPopupWindow = null;
			}
			else
			{
				if (mCurrentWindow == WINDOW_LIST)
				{
					mPopupWindow.Close();
					mPopupWindow = null;
				}
			}
		}

        // 主扫
        private void PayScan_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (mPopupWindow == null)
            {
                string money = "";
                string showMoney = "";

                // The amount is taken in cents for the transaction and also as formatted text for
                // display; an empty value or "0" stops here and returns focus to the box.
                money = txtMoney0.GetMoneyCentValue();
                showMoney = txtMoney0.GetMoneyFormattedValue();
                if (string.IsNullOrEmpty(money) || money == "0")
                {
                    App.showToast("请先输入交易金额！");
                    txtMoney0.Focus();
                    return;
                }

                // Set before ScanControl is built, because it is handed mNorvoViaCaller.mTransType.
                App.mNorvoViaCaller.setTransType(TransType.PAY_ALL_SCAN);
                mPopupWindow = new PopupWindow();
                mPopupWindow.Content = new ScanControl(mPopupWindow, App.mNorvoViaCaller.mTransType, money, showMoney, "统一主扫");
                mCurrentWindow = WINDOW_SCAN;
                App.ShowWindow(mPopupWindow);
                mPopupWindow = null;

                // Clears the amount so the next payment starts from an empty box.
                this.txtMoney0.Text = "";
                this.txtMoney0.Focus();
            }
            else
            {
                if (mCurrentWindow == WINDOW_SCAN)
                {
                    mPopupWindow.Close();
                    mPopupWindow = null;
                }
            }
        }

		private void ButtonPayScan_Click(object sender, RoutedEventArgs e)
		{
			if (mPopupWindow == null)
			{
				string t = "";
				t = txtMoney0.GetMoneyCentValue();
				// OCR runs only when the box holds zero, OCR is enabled in config and a screen
				// type is set. A failure in capture or recognition leaves ret as "0". The currency
				// symbol is then removed, so a reading of "¥12.50" becomes "12.50" before
				// PayScan_MouseDown reads the box again.
				if (t == "0" && App.ReadConfig(Const.OcrMoney, App.strDefaultValue) == "1" && screenType >= 0)
				{
					string ret = "0";
					try
					{
						Bitmap b = ImageUtil.CopyScreen(screenType, moneyLeft, moneyTop, moneyWidth, moneyHeight);
						ret = StringOcr(b);
						// The bitmap is disposed only when StringOcr returns normally.
						if (b != null)
							b.Dispose();
					}
					catch (Exception)
					{
					}
					txtMoney0.Text = ret.Replace(CurrencySymbol, string.Empty);
				}
				PayScan_MouseDown(null, null);
			}
		}

		/// <summary>
		/// Builds a new Tesseract engine for each call, limits recognition to digits, separators
		/// and currency signs, and uses page segmentation mode 3, which is fully automatic. A null
		/// bitmap, an error or empty text all give "0", so callers never receive an empty string.
		/// </summary>
		public static string StringOcr(Bitmap src)
		{
			string ret = "";
			if (src != null)
			{
				try
				{
					Tesseract.Pix p = Tesseract.PixConverter.ToPix(src);
					Tesseract.TesseractEngine ocr = new Tesseract.TesseractEngine(AppDomain.CurrentDomain.BaseDirectory + "tessdata", "eng");
					ocr.SetVariable("tessedit_char_whitelist", "0123456789$¥.," + CurrencySymbol);
					ocr.SetVariable("classify_bln_numeric_mode", "1234567890¥.,$" + CurrencySymbol);
					ocr.SetVariable("tessedit_pageseg_mode", "3");
					Tesseract.Page Buffer = ocr.Process(p);
					// Spaces inside the text are removed, so "12 .50" becomes "12.50".
					ret = Buffer.GetText().Trim().Replace(" ", string.Empty);
					Buffer.Dispose();
					ocr.Dispose();
					p.Dispose();
				}
				catch (Exception e1)
				{
					System.Diagnostics.Trace.TraceError(e1.ToString());
					App.showToast(e1.ToString());
				}
			}
			if (!string.IsNullOrEmpty(ret))
			{
				return ret;
			}
			return "0";
		}

		private void OnHotKey_PayScan()
		{
			// The hotkey goes through the button handler, so Ctrl+key also gets the OCR fallback.
			ButtonPayScan_Click(null, null);
		}

		private void OnHotKey_ShowMainWindow()
		{
			ShowMainWindow_MouseDown(null, null);
		}

		private void OnHotKey_BillSearch()
		{
			BillSearch_MouseDown(null, null);
		}

		private void OnHotKey_BillList()
		{
			BillList_MouseDown(null, null);
		}

		private void OnHotKey_TxtMoney()
		{
			this.txtMoney0.Focus();
		}

		/// <summary>
		/// Keeps the window inside the primary screen and saves the result as whole pixels. For
		/// example, with a screen 1920 wide and a window 300 wide, a Left of 1700 becomes 1620, and
		/// a negative Left becomes 0.
		/// </summary>
		private void TopStackPanel_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			if (this.isMoving)
			{
				int x, y;
				x = (int)this.Left;
				y = (int)this.Top;
				if (x + this.Width > SystemParameters.PrimaryScreenWidth)
				{
					this.Left = SystemParameters.PrimaryScreenWidth - this.Width;
				}
				else
				{
					if (x < 0)
					{
						this.Left = 0;
					}
				}
				if (y + this.Height > SystemParameters.PrimaryScreenHeight)
				{
					this.Top = SystemParameters.PrimaryScreenHeight - this.Height;
				}
				else
				{
					if (y < 0)
					{
						this.Top = 0;
					}
				}

				App.WriteConfig(Const.FloatingPositionLeft, ((int)this.Left).ToString());
				App.WriteConfig(Const.FloatingPositionTop, ((int)this.Top).ToString());
				this.isMoving = false;
			}
		}

		private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Alt arrives as a SystemKey; the flag is needed because F4 and Space arrive as
			// separate events. Marking them handled blocks Alt+F4 closing the window and Alt+Space
			// opening the system menu.
			if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
			{
				AltDown = true;
				return;
			}
			//Alt+F4  Alt+Space
			if ((e.SystemKey == Key.F4 && AltDown)
				|| (e.SystemKey == Key.Space && AltDown))
			{
				e.Handled = true;
				return;
			}
		}

		private void Window_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Clears the flag so a later F4 or Space alone is not blocked.
			if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
			{
				AltDown = false;
			}
		}
	}
}
