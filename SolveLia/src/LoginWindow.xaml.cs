/*
 * Handles sign-in: it validates an 11-character phone number and a password of at least six
 * characters, then sends them through App.mNorvoViaCaller.loginPos with itself as the listener.
 * The reply arrives in onNorvoViaResponse. On success it opens the main window, saves the remember
 * and auto-login choices, and closes. On failure it shows the response text, or resends the same
 * login for one specific error. The login string saved after success is read back in Window_Loaded
 * to prefill the fields, and the two checkbox handlers stop auto-login being set without remember.
 */
using NorvoVia.Controls;
using NorvoVia.Sdk;
using NorvoVia.Sdk.Model;
using NorvoVia.Sdk.Util;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace SolveLia
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : Window, NorvoViaListener
    {
        public LoginWindow()
        {
            InitializeComponent();

            // Applies the saved skin brush before the window is shown, using the "default"
            // resource key when no skin has been configured.
            ShowSkin();
        }

        #region 控件事件

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
            // Shutdown ends the whole application, not only this window, so cancelling at login
            // exits the program.
            Application.Current.Shutdown();// 彻底关闭程序
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (App.ReadConfig(Const.LoginRemeber, "0") == "1")
            {
                chkRemember.IsChecked = true;
                string user = App.ReadConfig(Const.LoginUsers, "");
                // The stored value is the phone number, a colon and the encrypted password, as
                // built in onNorvoViaResponse. The first 11 characters are therefore the number
                // that passed the length check at login.
                userName.Text = user.Substring(0, 11);
                // The whole stored string, not just the part after the colon, is handed to the
                // decryption helper.
                passwordBox.Password = MacUtil.decryptLoginPassword(user);
            }
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        // 添加触发拖动窗口的事件 
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            string loginName = userName.Text;
            string loginPassword = passwordBox.Password;
            if (string.IsNullOrEmpty(loginName))
            {
                App.showToast("手机号不能为空！");
                userName.Focus();
                return;
            }
            // Only the length is checked here; the text is not tested for being all digits.
            if (loginName.Length != 11)
            {
                App.showToast("请输入11位手机号码！");
                userName.Focus();
                return;
            }
            // Any password of six or more characters passes this check.
            if (string.IsNullOrEmpty(loginPassword) || loginPassword.Length < 6)
            {
                App.showToast("请输入6位登录密码！");
                passwordBox.Focus();
                return;
            }

            // The waiting dialog is closed in onNorvoViaResponse on both success and failure.
            App.ShowWaitingDialog(gridBusy, busyCtrl, "登录中....");
            App.mNorvoViaCaller.loginPos(this, loginName, loginPassword);
        }

        #endregion

        #region NorvoViaListener接口

        public void onNorvoViaResponse(int command, int success, string response)
        {
            App.CloseWaitingDialog();
            if (success == PosPCaller.SUCCESS)
            {
                App.ShowMainWindow();
                // The remember flag is saved on every successful login. The user string and the
                // auto-login flag are written only when remember is checked; otherwise the earlier
                // stored values stay as they were.
                App.WriteConfig(Const.LoginRemeber, chkRemember.IsChecked.Value ? "1" : "0");
                if (chkRemember.IsChecked.Value)
                {
                    string user = userName.Text + ":" + MacUtil.encryptLoginPassword(userName.Text, passwordBox.Password);
                    App.WriteConfig(Const.LoginUsers, user);
                    App.WriteConfig(Const.LoginAuto, chkAutoLogin.IsChecked.Value ? "1" : "0");
                }
                this.Close();
            }
            else
            {
                // When the failure text contains Const.TraceNoExisted, the same login is resent by
                // rerunning btnLogin_Click. That run validates the fields again, reopens the
                // waiting dialog and calls loginPos with this window as the listener.
                if (response.Contains(Const.TraceNoExisted))
                {
                    btnLogin_Click(null, null);
                    return;
                }
                App.showToast(response);
            }
        }

        #endregion

        #region 方法

        private void ShowSkin()
        {
            // The skin setting is used as a resource key; FindResource throws if the key is
            // missing, and the as-cast yields null if the resource is not a Brush.
            skinbrush.Background = Application.Current.FindResource(App.ReadConfig(Const.Skin, "default")) as Brush;
        }

        private void btnSet_Click(object sender, RoutedEventArgs e)
        {
            // Each click opens a new, non-modal ConfigWindow.
            ConfigWindow win = new ConfigWindow();
            win.Show();
        }

        #endregion

        private void chkRemember_Click(object sender, RoutedEventArgs e)
        {
            // Unchecking remember also clears auto-login, since the auto flag is only saved
            // together with a remembered login.
            if ((sender as CheckBox).IsChecked == false) chkAutoLogin.IsChecked = false;
        }

        private void chkAutoLogin_Click(object sender, RoutedEventArgs e)
        {
            // Checking auto-login forces remember on, keeping the rule that auto-login implies
            // remember.
            if ((sender as CheckBox).IsChecked == true) chkRemember.IsChecked = true;
        }
    }
}
