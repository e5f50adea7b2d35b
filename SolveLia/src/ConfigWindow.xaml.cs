/*
 * Settings window that loads the stored configuration into its controls, checks edits and writes
 * them back through App.WriteConfig. Window_Loaded calls resetData to fill each control from
 * App.ReadConfig. Each save button writes only its own group of keys and, once its checks pass,
 * most of them call App.RestartApplication so the new values take effect. For OCR setup, the
 * window hides and runs a ScreenCapture, and its ScreenCaptured event copies the region into the
 * text boxes and saves the image to a bitmap file that the constructor and the OCR test read back.
 * Login-password changes go to a remote caller, and the answer returns through onNorvoViaResponse.
 */
using NorvoVia.ScreenCapture;
using NorvoVia.Sdk;
using NorvoVia.Sdk.Util;
using NorvoViaUpdater;
using Microsoft.Win32;
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Window = System.Windows.Window;
using NorvoVia.Controls;

namespace SolveLia
{
    /// <summary>
    /// ConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigWindow : Window, NorvoViaListener
    {
        /// <summary>
        /// Currency sign of the zh-CN culture, read once at type load; ButtonOcrTest_Click strips
        /// it from the OCR text, so a yuan sign followed by 12.50 becomes "12.50".
        /// </summary>
        static string CurrencySymbol = CultureInfo.GetCultureInfo("zh-CN").NumberFormat.CurrencySymbol;

        /// <summary>
        /// One capture helper serves the whole life of the window: its two events are subscribed
        /// once in the constructor, and OnScreenCaptured reads capturedRegion back from it.
        /// </summary>
        private readonly ScreenCapture screenCapture = new ScreenCapture();
        /// <summary>
        /// Set only by ButtonCancel_Click, so that OnScreenCaptureCancelled does not show again a
        /// window the user has closed.
        /// </summary>
        private bool isClosed;
        /// <summary>
        /// Capture image file beside the executable. OnScreenCaptured writes it, the constructor
        /// reads it for the preview, and ButtonOcrTest_Click reads it for recognition.
        /// </summary>
        private string bmpName = System.AppDomain.CurrentDomain.BaseDirectory + "capturedMoney.bmp";
        /// <summary>
        /// Pixel size of the most recent capture, set in OnScreenCaptured.
        /// </summary>
        private System.Windows.Size? lastSize;

       

        /// <summary>
        /// Only fixed visibility and event wiring happen here; resetData fills in the control
        /// values later, from Window_Loaded.
        /// </summary>
        public ConfigWindow()
        {
            InitializeComponent();
            // The login-password group needs a signed-in user, because ButtonSavePass_Click reads
            // PosPCaller.mUser, and it also needs login type "0"; the terminal login type hides
            // it.
            bool hasAccount = PosPCaller.mUser != null && App.ReadConfig(Const.LoginType, "0") == "0";
            groupPassword.Visibility = hasAccount ? Visibility.Visible : Visibility.Collapsed;
            btnSavePassword.Visibility = hasAccount ? Visibility.Visible : Visibility.Collapsed;
            // Hiding the test-print button when there is no printer keeps ButtonPrint_Click from
            // running while App.mPrinter is null.
            btnPrint.Visibility = App.mPrinter == null ? Visibility.Collapsed : Visibility.Visible;
            screenCapture.ScreenCaptured += OnScreenCaptured;
            screenCapture.ScreenCaptureCancelled += OnScreenCaptureCancelled;
            // A capture saved in an earlier session becomes the preview; the GDI+ bitmap is
            // disposed right after conversion so the file is not held open.
            if (File.Exists(bmpName))
            {
                var bmp = new Bitmap(bmpName);
                imgForOcr.Source = ImageUtilWpf.BitmapToBitmapSource(bmp);
                bmp.Dispose();
            }
            // In the App.isVersionLordeto build, manual update is hidden and the auto-update and
            // floating-window options cannot be changed.
            if (App.isVersionLordeto)
            {
                btnUpdate.Visibility = System.Windows.Visibility.Collapsed;
                chkUpdate.IsEnabled = false;
                chkFloating.IsEnabled = false;
            }
            // The background brush comes from the skin name stored in config.
            ShowSkin();
        }
        /// <summary>
        /// Adds or removes a Run entry under HKEY_LOCAL_MACHINE, named after the executable, so
        /// true makes Windows start SolveLiaWin.exe at logon and false removes the entry. Any old
        /// entry is deleted first, so calling it again with true still leaves a single value,
        /// pointing at the current install folder.
        /// </summary>
        public void AutoOpen(bool value)
        {
            string path = System.AppDomain.CurrentDomain.BaseDirectory + "SolveLiaWin.exe";
            string name = Path.GetFileNameWithoutExtension(path);
            RegistryKey hKLM = Registry.LocalMachine;
            try
            {
                // Opened as writable, which DeleteValue and SetValue need; if the key is missing
                // it is created.
                RegistryKey software = hKLM.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                if (software == null)
                {
                    software = hKLM.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
                }
                if (software.GetValue(name) != null)
                {
                    software.DeleteValue(name);
                }
                if (value)
                {
                    software.SetValue(name, path);
                }
                software.Close();
            }
            catch (Exception e)
            {
                // Failures inside the try, opening the key without administrator rights too, appear
                // as a toast and do not stop ButtonSaveLogin_Click from restarting the application.
                App.showToast(this, "错误消息为：" + e.Message);
            }
        }
     

        /// <summary>
        /// Fills every control from stored config, using the given fallback when a key is absent;
        /// it runs on load and after ButtonReset_Click. Index settings are parsed with
        /// Convert.ToInt32, so their stored values must be whole-number strings.
        /// </summary>
        private void resetData()
        {
            txtMoney0.Visibility = Visibility.Visible;
            // Setting SelectedIndex raises comboLogin_SelectionChanged, which switches between
            // panelLogin and panelTerm.
            comboLogin.SelectedIndex = Convert.ToInt32(App.ReadConfig(Const.LoginType, App.strDefaultValue));
            comboLoginAuto.SelectedIndex = Convert.ToInt32(App.ReadConfig(Const.LoginAuto, "0"));
            txtMerchId.Text = App.ReadConfig(Const.DefaultMerchId, "");
            txtTermId.Text = App.ReadConfig(Const.DefaultTerminalId, "");
            chkAutoStart.IsChecked = App.ReadConfig(Const.AutoStartUp, "0") == "1";
            string floating = App.ReadConfig(Const.ShowFloating, App.strDefaultValue);
            // When the floating window is on, its hotkey group is shown; later, chkFloating_Click
            // keeps the two in step.
            if (floating == "1")
            {
                chkFloating.IsChecked = true;
                groupFloatingKey.Visibility = Visibility.Visible;
            }
            else
            {
                chkFloating.IsChecked = false;
                groupFloatingKey.Visibility = Visibility.Collapsed;
            }
            string OcrMoney = App.ReadConfig(Const.OcrMoney, "0");
            chkOcrMoney.IsChecked = OcrMoney == "1";
            string Hotkey = App.ReadConfig(Const.Hotkey, "1");
            chkHotkey.IsChecked = Hotkey == "1";
            string AutoUpdate = App.ReadConfig(Const.AutoUpdate, App.strDefaultValue);
            chkUpdate.IsChecked = AutoUpdate == "1";
            string PasswordManagerEnabled = App.ReadConfig(Const.PasswordManagerEnabled, "1");
            chkPasswordManager.IsChecked = PasswordManagerEnabled == "1";
            comboScreen.SelectedIndex = Convert.ToInt32(App.ReadConfig(Const.ScreenType, "0"));
            // The default capture rectangle is left 623, top 833, width 420 and height 45;
            // ButtonSaveScreen_Click checks saved values against the primary screen.
            txtLeft.Text = App.ReadConfig(Const.ScreenLeft, "623");
            txtTop.Text = App.ReadConfig(Const.ScreenTop, "833");
            txtWidth.Text = App.ReadConfig(Const.ScreenWidth, "420");
            txtHeight.Text = App.ReadConfig(Const.ScreenHeight, "45");

            // Network fields fall back to "0" when unset; ButtonSaveNet_Click writes them back
            // without any check.
            txtIpPosP.Text = App.ReadConfig(Const.PosPHost, "0");
            txtPortPosP.Text = App.ReadConfig(Const.PosPPort, "0");
            txtIpPosPBak.Text = App.ReadConfig(Const.PosPHostBak, "0");
            txtPortPosPBak.Text = App.ReadConfig(Const.PosPPortBak, "0");
            txtIpWeb.Text = App.ReadConfig(Const.WebServerIp, "0");
            txtPortWeb.Text = App.ReadConfig(Const.WebServerPort, "0");
            txtUrlWeb.Text = App.ReadConfig(Const.WebServerUrl, "0");

            // The combo lists the installed printers and selects the one App.GetPrinter names.
            // With no match nothing is selected, and with duplicate names the last match wins.
            var printerList = PrinterSystemHelper.GetPrinterList();
            var defPrinterName = App.GetPrinter();
            comboPrinter.Items.Clear();
            for (int i = 0; i < printerList.Count; i++)
            {
                comboPrinter.Items.Add(printerList[i]);
                if (defPrinterName == printerList[i])
                {
                    comboPrinter.SelectedIndex = i;
                }
            }
            comboPrintType.SelectedIndex = Convert.ToInt32(App.ReadConfig(Const.PrintBillCount, "1"));
            comboPrintImage.SelectedIndex = Convert.ToInt32(App.ReadConfig(Const.PrintImage, "1"));
            // Each hotkey combo is rebuilt from F1 to F12 with its own default; for example, the
            // bill list falls back to F3.
            SetHotKey(comboTxtMoney, "HotKeyTxtMoney", "F2");
            SetHotKey(comboBillList, "HotKeyBillList", "F3");
            SetHotKey(comboBillSearch, "HotKeyBillSearch", "F4");
            SetHotKey(comboPayScan, "HotKeyPayScan", "F5");
            SetHotKey(comboMainWindow, "HotKeyMainWindow", "F1");
            SetHotKey(comboConfigWindow, "HotKeyConfigWindow", "F6");
        }

        /// <summary>
        /// Fills cbo with F1 to F12 and selects the value stored under key, or defaultKey when none
        /// is stored. A stored "F4" is the fourth item added, so it selects index 3. A value
        /// outside F1 to F12 leaves nothing selected, because Items.Clear resets the selection.
        /// </summary>
        private void SetHotKey(ComboBox cbo, string key, string defaultKey)
        {
            cbo.Items.Clear();
            string def = App.ReadConfig(key, defaultKey);
            for (int i = 1; i < 13; i++)
            {
                var item = "F" + i.ToString();
                cbo.Items.Add(item);
                if (item == def)
                {
                    cbo.SelectedIndex = cbo.Items.Count - 1;
                }
            }
        }

        /// <summary>
        /// The position is set before the data load; resetData runs here, once the window has
        /// loaded, rather than in the constructor.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            App.SetFormPosition(this);
            resetData();
        }

        /// <summary>
        /// isClosed is set after Close so that a capture cancel arriving later does not call Show
        /// on this window.
        /// </summary>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
            isClosed = true;
        }

        /// <summary>
        /// Saves the login type and the general option flags, updates the Run entry, then closes
        /// and restarts. For terminal login (index 1) the merchant ID must be exactly 15 characters
        /// and the terminal ID exactly 8, and only the length is counted: "12345678" passes as a
        /// terminal ID, while "1234567" is refused. Any failed check returns before anything is
        /// written.
        /// </summary>
        private void ButtonSaveLogin_Click(object sender, RoutedEventArgs e)
        {
            if (comboLogin.SelectedIndex == 1)
            {
                string mercId = txtMerchId.Text;
                string termId = txtTermId.Text;
                if (String.IsNullOrEmpty(mercId))
                {
                    App.showToast(this, "网点编号不能为空！");
                    txtMerchId.Focus();
                    return;
                }
                else if (mercId.Length != 15)
                {
                    App.showToast(this, "请输入15位网点编号！");
                    txtMerchId.Focus();
                    return;
                }
                else if (String.IsNullOrEmpty(termId) || termId.Length != 8)
                {
                    App.showToast(this, "请输入8位终端编号！");
                    txtTermId.Focus();
                    return;
                }
                else
                {
                    App.WriteConfig(Const.DefaultMerchId, txtMerchId.Text);
                    App.WriteConfig(Const.DefaultTerminalId, txtTermId.Text);
                }
            }
            // Checkbox states are stored as "1" or "0", the same form resetData compares against.
            App.WriteConfig(Const.LoginType, comboLogin.SelectedIndex.ToString());
            App.WriteConfig(Const.LoginAuto, comboLoginAuto.SelectedIndex.ToString());
            App.WriteConfig(Const.AutoStartUp, chkAutoStart.IsChecked.Value ? "1" : "0");
            App.WriteConfig(Const.OcrMoney, chkOcrMoney.IsChecked.Value ? "1" : "0");
            App.WriteConfig(Const.AutoUpdate, chkUpdate.IsChecked.Value ? "1" : "0");
            App.WriteConfig(Const.ShowFloating, chkFloating.IsChecked.Value ? "1" : "0");
            App.WriteConfig(Const.PasswordManagerEnabled, chkPasswordManager.IsChecked.Value ? "1" : "0");
            App.WriteConfig(Const.Hotkey, chkHotkey.IsChecked.Value ? "1" : "0");
            AutoOpen(chkAutoStart.IsChecked.Value);
            Close();
            App.RestartApplication();
        }
    

        /// <summary>
        /// Restores only the seven network keys from App.ReadConfigDefault and reloads the
        /// controls; other settings stay as they are, and no restart follows.
        /// </summary>
        private void ButtonReset_Click(object sender, RoutedEventArgs e)
        {
            App.WriteConfig(Const.PosPHost, App.ReadConfigDefault(Const.PosPHost, "0"));
            App.WriteConfig(Const.PosPPort, App.ReadConfigDefault(Const.PosPPort, "0"));
            App.WriteConfig(Const.PosPHostBak, App.ReadConfigDefault(Const.PosPHostBak, "0"));
            App.WriteConfig(Const.PosPPortBak, App.ReadConfigDefault(Const.PosPPortBak, "0"));
            App.WriteConfig(Const.WebServerIp, App.ReadConfigDefault(Const.WebServerIp, "0"));
            App.WriteConfig(Const.WebServerPort, App.ReadConfigDefault(Const.WebServerPort, "0"));
            App.WriteConfig(Const.WebServerUrl, App.ReadConfigDefault(Const.WebServerUrl, "0"));
            resetData();
        }

        /// <summary>
        /// Checks the new login password locally in this order: both entries equal, different from
        /// the old one, exactly 6 characters, and each failure clears both new-password boxes. The
        /// old password is sent on without a local check. Example: old "123456" with new "123456"
        /// fails the second check, and new "12345" typed twice passes the first two checks but
        /// fails the length check.
        /// </summary>
        private void ButtonSavePass_Click(object sender, RoutedEventArgs e)
        {
            string oldPass = txtPass.Password;
            string newPass = txtPassNew.Password;
            string newPassAgain = txtPassNewAgain.Password;
            if (newPass != newPassAgain)
            {
                App.showToast(this, "两次输入的新密码不一致，请重新输入！");
                txtPassNew.Password = "";
                txtPassNewAgain.Password = "";
                return;
            }
            if (oldPass == newPass)
            {
                App.showToast(this, "新密码与老密码不能一样，请重新输入！");
                txtPassNew.Password = "";
                txtPassNewAgain.Password = "";
                return;
            }
            if (newPass.Length != 6)
            {
                App.showToast(this, "密码长度必须是6位，请重新输入！");
                txtPassNew.Password = "";
                txtPassNewAgain.Password = "";
                return;
            }
            App.ShowWaitingDialog(gridBusy, busyCtrl, "修改中....");
            // The result arrives asynchronously in onNorvoViaResponse, which also closes this
            // waiting dialog.
            App.mNorvoViaCaller.modifyPassword(this, PosPCaller.mUser.getUserName(), oldPass, newPass);
        }

        /// <summary>
        /// Changes the supervisor password that is stored locally in config. The current entry must
        /// equal App.GetPasswordManager(); then the new one must be 6 characters long, typed the
        /// same twice, and differ from the current one. Here the length is tested before the match,
        /// unlike in ButtonSavePass_Click.
        /// </summary>
        private void ButtonSavePasswordManager_Click(object sender, RoutedEventArgs e)
        {
            string oldPass = txtPass0.Password;
            string newPass = txtPassNew0.Password;
            string newPassAgain = txtPassNewAgain0.Password;
            if (oldPass != App.GetPasswordManager())
            {
                App.showToast(this, "当前主管密码错误，请重新输入！");
                txtPass0.Password = "";
                txtPass0.Focus();
                return;
            }
            if (newPass.Length != 6)
            {
                App.showToast(this, "密码长度必须是6位，请重新输入！");
                txtPassNew0.Password = "";
                txtPassNewAgain0.Password = "";
                return;
            }
            if (newPass != newPassAgain)
            {
                App.showToast(this, "两次输入的新密码不一致，请重新输入！");
                txtPassNew0.Password = "";
                txtPassNewAgain0.Password = "";
                return;
            }
            if (oldPass == newPass)
            {
                App.showToast(this, "新密码与老密码不能一样，请重新输入！");
                txtPassNew0.Password = "";
                txtPassNewAgain0.Password = "";
                return;
            }
            // Stored as the fixed prefix "13900000000", a colon, and the result of
            // MacUtil.encryptLoginPassword on that same prefix and the new password.
            var pass = "13900000000:" + MacUtil.encryptLoginPassword("13900000000", newPass);
            App.WriteConfig(Const.PasswordManager, pass);
            App.showToast(this, "主管密码修改成功！");
            App.RestartApplication();
        }
       
        /// <summary>
        /// Writes the seven network fields exactly as typed, with no format or range check, then
        /// restarts.
        /// </summary>
        private void ButtonSaveNet_Click(object sender, RoutedEventArgs e)
        {
            App.WriteConfig(Const.PosPHost, txtIpPosP.Text);
            App.WriteConfig(Const.PosPPort, txtPortPosP.Text);
            App.WriteConfig(Const.PosPHostBak, txtIpPosPBak.Text);
            App.WriteConfig(Const.PosPPortBak, txtPortPosPBak.Text);
            App.WriteConfig(Const.WebServerIp, txtIpWeb.Text);
            App.WriteConfig(Const.WebServerPort, txtPortWeb.Text);
            App.WriteConfig(Const.WebServerUrl, txtUrlWeb.Text);

            App.RestartApplication();
        }

        /// <summary>
        /// The stored skin name is used as an application resource key. FindResource throws when no
        /// resource has that key, and a resource that is not a Brush gives a null background.
        /// </summary>
        private void ShowSkin()
        {
            string skin = App.ReadConfig(Const.Skin, "default");
            skinbrush.Background = System.Windows.Application.Current.FindResource(skin) as System.Windows.Media.Brush;
        }

        /// <summary>
        /// Index 0 shows the account login panel; any other index shows the merchant and terminal
        /// ID panel that ButtonSaveLogin_Click validates.
        /// </summary>
        private void comboLogin_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboLogin.SelectedIndex == 0)
            {
                panelLogin.Visibility = System.Windows.Visibility.Visible;
                panelTerm.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                panelLogin.Visibility = System.Windows.Visibility.Collapsed;
                panelTerm.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Callback for NorvoViaListener. The waiting dialog is closed on every response; any failure
        /// shows the server's response text, and only success with TRANS_ID_MODIFY_PASSWORD clears LoginRemeber
        /// and restarts.
        /// </summary>
        public void onNorvoViaResponse(int command, int success, string response)
        {
            App.CloseWaitingDialog();
            if (success == PosPCaller.SUCCESS)
            {
                // A successful response to any other command is ignored here.
                if (command == RemoteCaller.TRANS_ID_MODIFY_PASSWORD)
                {
                    App.showToast(this, "密码修改成功，请重新登录！");
                    // LoginRemeber is set to "0" before the restart, in line with the toast's
                    // request to log in again.
                    App.WriteConfig(Const.LoginRemeber, "0");
                    App.RestartApplication();
                }
            }
            else
            {
                App.showToast(this, response);
            }
        }

        /// <summary>
        /// Only reachable when App.mPrinter exists, since the constructor hides the button
        /// otherwise.
        /// </summary>
        private void ButtonPrint_Click(object sender, RoutedEventArgs e)
        {
            App.mPrinter.printTest();
        }

        /// <summary>
        /// The print count and image options are stored as combo indexes, which resetData reads
        /// back into SelectedIndex; the printer is stored by name.
        /// </summary>
        private void ButtonSavePos_Click(object sender, RoutedEventArgs e)
        {
            App.WriteConfig(Const.PrintBillCount, comboPrintType.SelectedIndex.ToString());
            App.WriteConfig(Const.PrintImage, comboPrintImage.SelectedIndex.ToString());
            App.WriteConfig(Const.PrinterName, comboPrinter.SelectedValue as string);
            App.RestartApplication();
        }

        /// <summary>
        /// Refuses to save when any two of the six hotkeys are the same; otherwise it writes all
        /// six and restarts. The nested loops compare each pair once, 15 comparisons for six items,
        /// and stop at the first match: F2 for both money entry and bill search sets conflict at i
        /// 0, j 3.
        /// </summary>
        private void ButtonSaveHotKey_Click(object sender, RoutedEventArgs e)
        {
            string s1 = comboTxtMoney.SelectedValue.ToString();
            string s2 = comboPayScan.SelectedValue.ToString();
            string s3 = comboMainWindow.SelectedValue.ToString();
            string s4 = comboBillSearch.SelectedValue.ToString();
            string s5 = comboBillList.SelectedValue.ToString();
            string s6 = comboConfigWindow.SelectedValue.ToString();
            string[] ss = { s1, s2, s3, s4, s5, s6 };
            bool conflict = false;
            for (int i = 0; i < ss.Length - 1; i++)
            {
                for (int j = i + 1; j < ss.Length; j++)
                {
                    if (ss[i] == ss[j])
                    {
                        conflict = true;
                        break;
                    }
                }
                if (conflict) break;
            }
            if (conflict)
            {
                App.showToast(this, "热键设置冲突，请重新设置！");
                return;
            }
            App.WriteConfig(Const.HotKeyTxtMoney, comboTxtMoney.SelectedValue.ToString());
            App.WriteConfig(Const.HotKeyPayScan, comboPayScan.SelectedValue.ToString());
            App.WriteConfig(Const.HotKeyMainWindow, comboMainWindow.SelectedValue.ToString());
            App.WriteConfig(Const.HotKeyBillSearch, comboBillSearch.SelectedValue.ToString());
            App.WriteConfig(Const.HotKeyBillList, comboBillList.SelectedValue.ToString());
            App.WriteConfig(Const.HotKeyConfigWindow, comboConfigWindow.SelectedValue.ToString());
            App.RestartApplication();
        }

        /// <summary>
        /// Raised when a capture started by ButtonSetScreen_Click is cancelled; the hidden window
        /// comes back unless Cancel has already closed it.
        /// </summary>
        private void OnScreenCaptureCancelled(object sender, EventArgs e)
        {
            if (!isClosed)
            {
                Show();
                this.Focus();
            }
        }

        /// <summary>
        /// Runs FloatingWindow.StringOcr on the last saved capture and shows the result without the
        /// currency sign; if no capture file exists yet, it asks for a screenshot first.
        /// </summary>
        private void ButtonOcrTest_Click(object sender, RoutedEventArgs e)
        {
            if (File.Exists(bmpName))
            {
                var bmp = new Bitmap(bmpName);
                if (bmp != null)
                {
                    string money = FloatingWindow.StringOcr(bmp);
                    // Disposed so the capture file can be saved over again.
                    bmp.Dispose();
                    txtMoney0.Text = money.Replace(CurrencySymbol, String.Empty);
                }
            }
            else
            {
                App.showToast(this, "请先截图！");
            }
        }

        /// <summary>
        /// Checks the capture rectangle against the primary screen size, saves it along with the
        /// screen type, then restarts. Left and top must lie between 0 and the screen width or
        /// height. Width and height must exceed 5 and keep the rectangle on screen: on a screen
        /// 1920 wide, left 623 with width 420 ends at 1043 and passes, while left 1600 with width
        /// 420 ends at 2020 and is refused.
        /// </summary>
        private void ButtonSaveScreen_Click(object sender, RoutedEventArgs e)
        {
            int left = CheckNull("左侧横坐标", txtLeft.Text);
            if (left < 0 || left > SystemParameters.PrimaryScreenWidth)
            {
                App.showToast(this, "请设置正确的左侧横坐标！");
                txtLeft.Focus();
                return;
            }
            int top = CheckNull("左侧纵坐标", txtTop.Text);
            if (top < 0 || top > SystemParameters.PrimaryScreenHeight)
            {
                App.showToast(this, "请设置正确的左侧纵坐标！");
                txtTop.Focus();
                return;
            }
            int w = CheckNull("截图宽度", txtWidth.Text);
            if (w <= 5 || w + left > SystemParameters.PrimaryScreenWidth)
            {
                App.showToast(this, "请设置正确的截图宽度！");
                txtWidth.Focus();
                return;
            }
            int h = CheckNull("截图高度", txtHeight.Text);
            if (h <= 5 || h + top > SystemParameters.PrimaryScreenHeight)
            {
                App.showToast(this, "请设置正确的截图高度！");
                txtHeight.Focus();
                return;
            }

            App.WriteConfig(Const.ScreenType, comboScreen.SelectedIndex.ToString());
            App.WriteConfig(Const.ScreenLeft, txtLeft.Text);
            App.WriteConfig(Const.ScreenTop, txtTop.Text);
            App.WriteConfig(Const.ScreenWidth, txtWidth.Text);
            App.WriteConfig(Const.ScreenHeight, txtHeight.Text);
            App.RestartApplication();
        }

        /// <summary>
        /// Returns -1 after a toast for empty input, and -1 for text that is no whole number, which
        /// every caller's range check rejects; the caller then shows its own toast as well.
        /// </summary>
        private int CheckNull(string t, string v)
        {
            // Example: "" shows the label followed by a cannot-be-empty toast and returns -1,
            // "abc" returns -1 with no toast, and "45" returns 45.
            if (String.IsNullOrEmpty(v))
            {
                App.showToast(this, t + "不能为空");
                return -1;
            }
            else
            {
                int n;
                return int.TryParse(v, out n) ? n : -1;
            }
        }

        /// <summary>
        /// Starts an interactive capture seeded with the rectangle from the four fields; the result
        /// comes back through OnScreenCaptured or OnScreenCaptureCancelled.
        /// </summary>
        private void ButtonSetScreen_Click(object sender, RoutedEventArgs e)
        {
            // The fields are read before the window hides, so a wrong one leaves it shown.
            int left, top, w, h;
            if (!int.TryParse(txtLeft.Text, out left) || !int.TryParse(txtTop.Text, out top)
                || !int.TryParse(txtWidth.Text, out w) || !int.TryParse(txtHeight.Text, out h))
            {
                App.showToast(this, "请设置正确的截图区域！");
                return;
            }
            // The window is hidden so it is off the screen during the capture, and the 30 ms pause
            // runs on the UI thread before the capture starts.
            Hide();
            System.Threading.Thread.Sleep(30);
            screenCapture.StartCapture(30, left, top, w, h);
        }

        /// <summary>
        /// Copies the captured region into the four fields, shows the image as the preview, and
        /// saves it over bmpName for ButtonOcrTest_Click and the next opening of the window. The
        /// fields are only filled in here; ButtonSaveScreen_Click is what stores them.
        /// </summary>
        private void OnScreenCaptured(object sender, ScreenCapturedEventArgs e)
        {
            lastSize = new System.Windows.Size(e.Bmp.Width, e.Bmp.Height);
            txtLeft.Text = screenCapture.capturedRegion.X.ToString();
            txtTop.Text = screenCapture.capturedRegion.Y.ToString();
            txtWidth.Text = screenCapture.capturedRegion.Width.ToString();
            txtHeight.Text = screenCapture.capturedRegion.Height.ToString();
            imgForOcr.Source = e.Bmp;
            // Converted to a GDI+ bitmap so it can be saved, then disposed so the file is
            // released.
            var bmp = ImageUtilWpf.WpfBitmapSourceToBitmap(e.Bmp);
            bmp.Save(bmpName);
            bmp.Dispose();
            Show();
        }

        /// <summary>
        /// Enables the three supervisor-password boxes only while the supervisor-password option is
        /// checked.
        /// </summary>
        private void chkPasswordManager_Click(object sender, RoutedEventArgs e)
        {
            bool isChecked = chkPasswordManager.IsChecked.Value;
            txtPass0.IsEnabled = isChecked;
            txtPassNew0.IsEnabled = isChecked;
            txtPassNewAgain0.IsEnabled = isChecked;
        }

        /// <summary>
        /// Shows the hotkey tab only while global hotkeys are on; ButtonSaveLogin_Click saves this
        /// choice.
        /// </summary>
        private void chkHotKey_Click(object sender, RoutedEventArgs e)
        {
            bool isChecked = chkHotkey.IsChecked.Value;
            tabHotKey.Visibility = isChecked ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// The screen-capture tab is shown only while OCR amount reading is checked; this choice is
        /// also saved by ButtonSaveLogin_Click.
        /// </summary>
        private void chkOcrMoney_Click(object sender, RoutedEventArgs e)
        {
            tabScreen.Visibility = chkOcrMoney.IsChecked.Value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Mirrors the floating-window checkbox onto its hotkey group, as resetData does at load.
        /// </summary>
        private void chkFloating_Click(object sender, RoutedEventArgs e)
        {
            groupFloatingKey.Visibility = chkFloating.IsChecked.Value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }
        /// <summary>
        /// This window hides before the update check runs; Updater.CheckUpdateStatus receives the
        /// executable name without its extension.
        /// </summary>
        private void ButtonUpdate_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
            Updater.CheckUpdateStatus("SolveLiaWin", true);
        }

        /// <summary>
        /// While this window is shown, the application's main window is hidden unless this window
        /// is itself the main window. The tray menu item at index 2 has a check mark that follows
        /// this window's visibility, and that step is skipped when App.trayIcon is null.
        /// </summary>
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                if (!(System.Windows.Application.Current.MainWindow is ConfigWindow))
                {
                    System.Windows.Application.Current.MainWindow.Hide();
                }
            }
            if (App.trayIcon != null)
            {
                App.trayIcon.ContextMenu.MenuItems[2].Checked = this.IsVisible;
            }
        }
    }
}
