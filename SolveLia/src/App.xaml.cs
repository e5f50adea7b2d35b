/*
 * Runs startup and shared services for the WPF application. The constructor keeps a single
 * instance through a named event, restores the settlement batch counters and builds the shared
 * remote caller, printer and optional floating window; App_Startup then picks a login path from
 * LoginType and either signs in or shows a login or config window. The sign-in result returns to
 * onNorvoViaResponse, which opens the main window and tray menu. Settings are read from
 * User.config, then the executable's config, then a default, and written only to User.config.
 * Static helpers serve every window with toasts, dialogs and a busy overlay.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using NorvoVia.Sdk;
using System.Diagnostics;
using MenuItem = System.Windows.Forms.MenuItem;
using NorvoVia.Sdk.Model;
using System.IO;
using NorvoVia.Controls;
using Xceed.Wpf.Toolkit;
using NorvoVia.Sdk.Util;
using System.Reflection;
using System.Drawing;


namespace SolveLia
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : System.Windows.Application,NorvoViaListener
    {
        /// <summary>
        /// 判断是否为定制版本，定制版优化界面统一字眼为解腌
        /// </summary>
        public static bool isVersionLordeto = false;
        /// <summary>
        /// 默认的布尔配置值，"1"表示开启
        /// </summary>
        public static string strDefaultValue = "1";
        /// <summary>
        /// 系统图标路径
        /// </summary>
        public const string iconPath = "pack://application:,,,/Skin/Icon/";
   
        /// <summary>
        /// Pattern for the settlement batch start time that the constructor writes to SetleStart
        /// when a new batch begins.
        /// </summary>
        public const string formatDateTime = "yyyy-MM-dd HH:mm:ss";
        public const string formatDateTimeShort = "yyyyMMddHHmmss";
   
        /// <summary>
        /// 网络交易来源，目前仅支持绑定为安卓：10001
        /// </summary>
        public static string mUserSource = "10001";

        /// <summary>
        /// POS机交易的批次开启时间
        /// </summary>
        public static string mSettleStartTime = "";

        /// <summary>
        /// POS机交易批次汇总的第几笔流水
        /// </summary>
        public static int mSettleSerial = 1;

        /// <summary>
        /// 交班轧账的字眼显示
        /// </summary>
        public static string mStringGaZhang = "交班轧账";

        /// <summary>
        /// User-level settings file in the application folder; GetUserConfiguration creates it as a
        /// copy of the executable's config the first time it is missing.
        /// </summary>
        private static string configUserPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "User.config";

         /// <summary>
         /// Win32 show-command values for the nCmdShow argument of ShowWindowAsync.
         /// </summary>
         private const int SW_HIDE = 0;
         private const int SW_SHOWNORMAL = 1;
         private const int SW_MAXIMIZE = 3;
         private const int SW_SHOWNOACTIVATE = 4;
         private const int SW_SHOW = 5;
         private const int SW_MINIMIZE = 6;
         private const int SW_RESTORE = 9;
         private const int SW_SHOWDEFAULT = 10;

         /// <summary>
         /// User32 imports for showing, activating, flashing and querying the state of native
         /// windows by handle.
         /// </summary>
         [DllImport("User32.DLL")]
         private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
         [DllImport("User32.DLL")]
         private static extern bool SetForegroundWindow(IntPtr hWnd);
         [DllImport("User32.DLL")]
         private static extern bool IsIconic(IntPtr hWnd);
         [DllImport("User32.DLL")]
         private static extern bool IsZoomed(IntPtr hWnd);
         [DllImport("User32.DLL")]
         private static extern IntPtr GetForegroundWindow();
         [DllImport("User32.DLL")]
         private static extern bool FlashWindow(IntPtr hWnd, bool bInvert);
         /// <summary>
         /// Named auto-reset event that marks a running instance; the constructor learns from its
         /// creation whether the name already existed, and RestartApplication closes it so the next
         /// process can create it afresh.
         /// </summary>
         public static EventWaitHandle ProgramStarted;

         /// <summary>
         /// Shared caller built once in the constructor; SignIn sends through it and
         /// ShowResultWindow reads its mTransType. It stays null if the constructor fails before
         /// reaching it.
         /// </summary>
         public static RemoteCaller mNorvoViaCaller;

         /// <summary>
         /// Login mode read in App_Startup: 0 logs in with user and password, 1 signs in with
         /// merchant and terminal ids, and any other value, including the default -1, leads to the
         /// config window.
         /// </summary>
         private int mIntLoginType = 0;

         /// <summary>
         /// Filled only by the auto-login path of App_Startup, from the stored LoginUsers value.
         /// </summary>
         private string mStringUser = "";

         private string mStringPassword = "";

         /// <summary>
         /// Merchant and terminal ids for login mode 1; App_Startup signs in only when they are
         /// exactly 15 and 8 characters long.
         /// </summary>
         private string mStringMerchId = "";

         private string mStringPosId = "";

         /// <summary>
         /// Stays null when no printer is resolved or PrintBillCount is "0".
         /// </summary>
         public static PrinterAbstract mPrinter;

         public static string mVersion;

         /// <summary>
         /// Created only when ShowFloating is "1"; whether it is null decides if ShowMainWindow
         /// shows it and if the tray menu gets its item.
         /// </summary>
         private static FloatingWindow floatingWindow;

         /// <summary>
         /// Remembered by ShowWaitingDialog so CloseWaitingDialog can hide the overlay without
         /// arguments; only the most recent pair is tracked.
         /// </summary>
         private static BusyIndicator busyIndicator;

         private static System.Windows.Controls.Grid busyGrid;

         /// <summary>
         /// Created in InitializeNotifyIcon and disposed and cleared by RemoveTrayIcon;
         /// MinimizeMainWindow and TrayMenuConfig index its menu items.
         /// </summary>
         public static NotifyIcon trayIcon;

         private System.Windows.Forms.ContextMenu notifyIconMenu;

         public App()
        {
            try{

                //判断程序是否已经启动
                 bool ret;
                 // ret comes back false when the name already exists, meaning another instance
                 // created the event; this one then sets the event and shuts down, leaving the
                 // rest of the constructor unrun.
                 ProgramStarted = new EventWaitHandle(false, EventResetMode.AutoReset, "NorvoVia_SolveLia", out ret);
                 if (!ret){
                     ProgramStarted.Set();
                     Shutdown();
                     return;
                 }

                // Unhandled dispatcher exceptions go to a toast and are marked handled instead of
                // ending the process.
                this.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
                 // The custom build flips the default of on/off settings to off and changes the
                 // shift-settlement wording; this must run before the ReadConfig calls below that
                 // pass strDefaultValue.
                 if (isVersionLordeto)
                 {
                     strDefaultValue = "0";
                     mStringGaZhang = "交班扎帐";
                 }

                // A SetleSerial of 0, including a missing key, means no batch has started, so a
                // new batch starts now with serial 1 and both values are saved. A non-numeric
                // serial makes Convert.ToInt32 throw into the catch below, skipping the rest of
                // setup.
                mSettleStartTime = ReadConfig(Const.SetleStart,"0");
                mSettleSerial  = Convert.ToInt32( ReadConfig(Const.SetleSerial,"0"));
                if (mSettleSerial == 0)
                {
                    mSettleStartTime = DateTime.Now.ToString(formatDateTime);
                    mSettleSerial = 1;
                    WriteConfig(Const.SetleSerial, "1");
                    WriteConfig(Const.SetleStart, mSettleStartTime);
                }

                // The version is taken from the file version resource of the entry executable.
                mVersion = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion;

                // Update checks run only outside the custom build and when AutoUpdate is "1",
                // whose default follows strDefaultValue.
                if (!isVersionLordeto && ReadConfig(Const.AutoUpdate, strDefaultValue) == "1")
                {
                    NorvoViaUpdater.Updater.CheckUpdateStatus("SolveLiaWin", false);
                }
            

                // The IP, port and path settings are joined into one http URL with a colon before
                // the port and a slash before the path; missing settings leave those pieces empty.
                String serverUrl = "http://"
                      + ReadConfig(Const.WebServerIp, "")
                      + ":"
                      + ReadConfig(Const.WebServerPort, "") + "/"
                      + ReadConfig(Const.WebServerUrl, "");

                // A missing PosPPort becomes port 0; a non-numeric one throws into the catch
                // below.
                mNorvoViaCaller =new RemoteCaller(serverUrl, ReadConfig(Const.WebCode, ""), ReadConfig(Const.WebVersion, ""),
                 ReadConfig(Const.PosPHost, ""), Convert.ToInt32(ReadConfig(Const.PosPPort,"0")),mUserSource);

                // Printing is set up only when GetPrinter finds an installed printer and
                // PrintBillCount is not "0".
                string printerName = GetPrinter();
                if (!String.IsNullOrEmpty(printerName) && ReadConfig(Const.PrintBillCount,"1") != "0") {

                    // The logo comes from the application's pack resources and is converted to a
                    // GDI Bitmap for the printer.
                    BitmapImage imageLogo = new BitmapImage(new Uri(iconPath + "logo_print.png", UriKind.RelativeOrAbsolute));
                    Bitmap image = ImageUtilWpf.BitmapImage2Bitmap(imageLogo);
                    
                    PrinterSystem printer = new PrinterSystem(printerName);
                    printer.printBillCount = Convert.ToInt32(ReadConfig(Const.PrintBillCount, "1"));
                    // The custom build never prints the logo.
                    printer.mBoolPrintLogo = !isVersionLordeto;
                    printer.mBoolPrintImage = ReadConfig(Const.PrintImage, "1") == "1";
                    printer.mBmpLogo = image;
                    mPrinter = printer;

                }

                // The floating window is only created here; ShowMainWindow shows it later.
                if (ReadConfig(Const.ShowFloating, strDefaultValue) == "1"){
                    floatingWindow = new FloatingWindow();
                }
              


            }
            catch (Exception e)
            {
            
                // Any startup failure is reported by toast, and fields assigned after the failing
                // step keep their defaults.
                showToast(null, e.ToString());
            }

        }

        /// <summary>
        /// 程序退出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ApplicationExit(object sender, ExitEventArgs e)
        {
            // OnExit routes here so the tray icon is removed before the base exit handling runs.
            RemoveTrayIcon();
            base.OnExit(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            ApplicationExit(this, e);
        }

        private void App_Startup(object sender, StartupEventArgs e)
        {
            try {
           
                // Clears any tray icon left from before so none stays visible while the user logs
                // in.
                RemoveTrayIcon();
                //初始化配置项
                mIntLoginType = Convert.ToInt32(ReadConfig(Const.LoginType, "-1"));

          
                // An unset LoginType reads as -1, which lands in the default branch and opens the
                // config window; a non-numeric value throws into the catch.
                switch (mIntLoginType){
                    case 0:
                         String loginInfo = ReadConfig(Const.LoginUsers, "");
                         // Auto-login needs LoginAuto "1" and a stored value longer than 11
                         // characters: the first 11 are the user name and the whole value goes to
                         // password decryption. A value of exactly 11 characters shows the login
                         // window instead.
                         if (ReadConfig(Const.LoginAuto, "0") == "1" && loginInfo.Length > 11)
                         {
                             this.mStringUser = loginInfo.Substring(0, 11);
                             this.mStringPassword = MacUtil.decryptLoginPassword(loginInfo);
                             SignIn();
                         }
                         else
                         {
                             ShowStartUpWindow();
                         }
                        break;
                     case 1:
                        this.mStringMerchId = ReadConfig(Const.DefaultMerchId, "");
                        this.mStringPosId = ReadConfig(Const.DefaultTerminalId, "");
                        // Both ids must have exact lengths, e.g. a 14-character merchant id opens
                        // the config window instead of signing in.
                        if (mStringMerchId.Length == 15 && mStringPosId.Length == 8 )
                        {
                           SignIn();
                        }
                        else
                        {
                            ShowStartUpWindow();
                        }
                        break;
                     default:
                        ShowStartUpWindow();
                        break;

                }
            }catch(Exception ex){

                  // Startup errors are shown without an owner window, since none may exist yet.
                  showToast(null, ex.ToString());
            }
            

        }

        /// <summary>
        /// This App is passed as the listener, so the result is handled in onNorvoViaResponse.
        /// </summary>
        void  SignIn()
        {
            // Uses the credentials App_Startup stored; any other login type sends nothing.
            switch (mIntLoginType)
            {
                case 0:
                    mNorvoViaCaller.loginPos(this,mStringUser, this.mStringPassword);
                    break;
                case 1:
                    mNorvoViaCaller.signInPos(this, this.mStringMerchId, this.mStringPosId);
                    break;
                default:
                    break;
               
            }
        }


        public static String GetPasswordManager()
        {
            // An empty setting (App.config ships the default) matches no password. Otherwise the
            // stored text is decrypted.
            string strPwd = ReadConfig(Const.PasswordManager, "");
            if (String.IsNullOrEmpty(strPwd))
            {
                strPwd = null;
            }
            else
            {
                // 管理员密码存储方式改进，使用加密存储（加解密key固定）
                strPwd = MacUtil.decryptLoginPassword(strPwd);
            }
            return strPwd;
        }

        /// <summary>
        /// 启动应用程序
        /// </summary>
        public static void RestartApplication()
        {
            showToast(App.Current.MainWindow, "重新启动程序！");
            // Shutdown ends this application, and Application.Restart from Windows Forms launches
            // a new process of the same executable.
            App.Current.Shutdown();
            // 先释放单实例事件，新进程才不会把自己当作第二个实例
            ProgramStarted?.Close();
            System.Windows.Forms.Application.Restart();
        }

        private void ShowStartUpWindow()
        {
            // Login mode 0 opens the login window; every other mode, including 1 after a failed
            // sign-in, opens the config window. The shown window becomes MainWindow.
            switch (mIntLoginType)
            {
                case 0:
                    LoginWindow login = new LoginWindow();
                    login.Show();
                    this.MainWindow = login;
                    break;
                default:
                    ConfigWindow conf = new ConfigWindow();
                    conf.Show();
                    this.MainWindow = conf;
                    break;
            }
        }

        public static void ShowMainWindow()
        {
            // Each call builds a new main window and a new tray icon; the floating window, if
            // created, is shown before the main window.
            MainWindow mainWindow = new MainWindow();
            App.Current.MainWindow = mainWindow;
    
            if (floatingWindow != null){
                floatingWindow.Show();
            }
            (App.Current as App).InitializeNotifyIcon();
            mainWindow.Show();
        }

        public static void MinimizeMainWindow()
        {
            // Creates the main window if none exists; otherwise toggles its visibility. The tick
            // on tray item 4 then follows the result, which relies on the item order built in
            // InitializeNotifyIcon.
            if (App.Current.MainWindow == null)
            {
                MainWindow mainWindow = new MainWindow();
                App.Current.MainWindow = mainWindow;
                mainWindow.Show();
            }else if (App.Current.MainWindow.IsVisible)
            {
              App.Current.MainWindow.Hide();
            }
            else
            {
                 App.Current.MainWindow.Show();
            }
            trayIcon.ContextMenu.MenuItems[4].Checked = App.Current.MainWindow.IsVisible;
        }

        public void onNorvoViaResponse(int command, int success, String response)
        {
            // SUCCESS means signed in. A failure containing TraceNoExisted signs in again
            // instead of reporting. Any other failure returns to the start window and shows the
            // server's text.
            if (success == PosPCaller.SUCCESS)
            {
                ShowMainWindow();
            }else{
                // The retry uses the same stored credentials, and returning skips both the start
                // window and the toast.
                if (response.Contains(Const.TraceNoExisted))
                {
                    SignIn();
                    return;
                }
                ShowStartUpWindow();
                showToast(null, response);
            } 
        }

        public static string GetPrinter()
        {
            // An empty PrinterName means the system default printer, used only if at least one
            // printer is installed; a named printer is used only if it is still installed.
            // Example: PrinterName "Counter" missing from the list returns "", so the constructor
            // skips printer setup.
            string strPrinterName = ReadConfig(Const.PrinterName, "");
            List<string> deviceName = PrinterSystemHelper.GetPrinterList();

            if (String.IsNullOrEmpty(strPrinterName))
            {
                if (deviceName.Count > 0)
                {
                    // A fresh PrintDocument's settings name the system default printer.
                    return new System.Drawing.Printing.PrintDocument().PrinterSettings.PrinterName;
                }
            }
            else
            {
                if (deviceName.Contains(strPrinterName))
                {
                    return strPrinterName;
                }
            }
            return "";
               
        }

        /// <summary>
        /// 提供给各个WPF窗口的提示信息
        /// </summary>
        /// <param name="s"></param>
        public static void showToast(string s)
        {
            // Modal message with the fixed title and an information icon.
            Xceed.Wpf.Toolkit.MessageBox.Show(s, "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        public static void showToast(System.Windows.Window owner, string s)
        {
            // With an owner the message box is tied to that window; without one it falls back to
            // the ownerless overload.
            if (owner != null)
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(owner, s, "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                showToast(s);
            }
        }



        /// <summary>
        /// //提供给各个窗口调用，显示对话框
        /// </summary>
        /// <param name="w"></param>
        public static void ShowWindow(System.Windows.Window w)
        {
            // Strips the frame and resizing, then shows modally, so this call returns only after
            // the window closes.
            w.WindowStyle = System.Windows.WindowStyle.None;
            w.ResizeMode = System.Windows.ResizeMode.NoResize;
            w.ShowDialog();//以对话框的形式来打开，这样子窗口没有关闭就无法操作父窗口
        }

        /// <summary>
        /// 显示正在等待对话框
        /// </summary>
        /// <param name="g"></param>
        /// <param name="i"></param>
        /// <param name="c"></param>
        public static void ShowWaitingDialog(System.Windows.Controls.Grid g, BusyIndicator i,String c)
        {
            // Shows the overlay grid and busy spinner with text c and keeps both so
            // CloseWaitingDialog can undo it; a second call replaces the remembered pair without
            // hiding the first.
            g.Visibility = Visibility.Visible;
            i.IsBusy = true;
            i.BusyContent = c;
            busyIndicator = i;
            busyGrid = g;
        }

        /// <summary>
        /// 关闭正在等待对话框
        /// </summary>
        public static void CloseWaitingDialog()
        {
           
            // Nothing happens when no dialog is shown; both fields are set together in
            // ShowWaitingDialog, so checking one covers both.
            if (busyIndicator != null) {
                busyGrid.Visibility = Visibility.Collapsed;
                busyGrid = null;
                busyIndicator.IsBusy = false;
                busyIndicator = null;
            }
        }

        public static void ShowResultWindow(int success, string strResult, Transaction t, System.Windows.Window window=null)
        {
            //close the waiting dialog
            if (window != null)
            {
                // Closes the caller's waiting window first so the result dialog is not stacked on
                // it.
                window.Close(); 
            }
            // Success shows the bill details for t, anything else the result text; both open
            // through ShowWindow, so the main window is hidden only after the user closes that
            // dialog.
            if (success == PosPCaller.SUCCESS)
            {
               ShowWindow(new BillDetailsWindow(App.mNorvoViaCaller.mTransType, t));
            }else{
               ShowWindow(new ResultWindow(strResult, App.mNorvoViaCaller.mTransType));   
            }
            App.Current.MainWindow.Hide();
        }

       


        /// <summary>
        /// 读取配置项
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static string ReadConfig(String key, String defaultValue)
        {

            // Each read reopens User.config. A key with an empty value there counts as missing,
            // e.g. PrintBillCount "" in User.config and "2" in the executable's config yields "2";
            // with neither, the caller's default is returned.
            AppSettingsSection appSettings = GetUserConfiguration().AppSettings;
            String result = "";
            if ((appSettings.Settings[key] != null))
            {
                result = appSettings.Settings[key].Value;
            }
            if (String.IsNullOrEmpty(result))
            {
                return ReadConfigDefault(key, defaultValue);
            }
            return result;
        }

        public static string ReadConfigDefault(String key, String defaultValue)
        {
            // Looks only in the executable's appSettings; an empty value falls through to
            // defaultValue.
            string result = ConfigurationManager.AppSettings[key];
            if (!String.IsNullOrEmpty(result))
            {
                return result;
            }
            return defaultValue;
        }

        private static System.Configuration.Configuration GetUserConfiguration()
        {

            //创建一个配置文件自定义对象
            ExeConfigurationFileMap map = new ExeConfigurationFileMap();
            //设置自定义的配置文件对象的执行文件对象为User.config文件
            map.ExeConfigFilename = configUserPath;

            //获得自定义的Configuration
            var configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            // On first use User.config does not exist, so the executable's config is saved there
            // as a copy and the method calls itself once to open that copy.
            if (!configuration.HasFile)
            {
                System.Configuration.Configuration fileconfiguration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                fileconfiguration.SaveAs(configUserPath);
                return GetUserConfiguration();
            }
            return configuration;
        }

        /// <summary>
        /// 更新配置，或添加配置key-value
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void WriteConfig(String key, String value)
        {

            Configuration configuration = GetUserConfiguration();
            AppSettingsSection appSettings = (AppSettingsSection)configuration.GetSection("appSettings");
            // Removing first leaves the key with exactly the new value whether or not it existed.
            appSettings.Settings.Remove(key);
            appSettings.Settings.Add(key, value);
            // Full mode writes every setting; refreshing appSettings makes ConfigurationManager
            // reload that section on its next read.
            configuration.Save(ConfigurationSaveMode.Full);
            ConfigurationManager.RefreshSection("appSettings");
        }


        #region 系统托盘菜单选项

        /// <summary>
        /// Index j holds Ctrl+F(j+1), matching the names F1 to F12 that GetShortCut compares
        /// against.
        /// </summary>
        private Shortcut[] sc = new Shortcut[]{Shortcut.CtrlF1, Shortcut.CtrlF2, Shortcut.CtrlF3, Shortcut.CtrlF4, Shortcut.CtrlF5,
         Shortcut.CtrlF6, Shortcut.CtrlF7, Shortcut.CtrlF8, Shortcut.CtrlF9, Shortcut.CtrlF10, Shortcut.CtrlF11, Shortcut.CtrlF12
         };

        private Shortcut GetShortCut(String conf, String defaultKey)
        {
            // The stored text must match exactly, e.g. "F6" hits index 5 and gives Ctrl+F6, while
            // "f6" or "F13" give no shortcut.
            String hotkeyconfig = ReadConfig(conf, defaultKey);
            for (int j = 0; j < sc.Length; j++)
            {
                if (hotkeyconfig == "F" + (j + 1))
                {
                    return sc[j];
                }

            }
            return Shortcut.None;
        }

        /// <summary>
        /// 初始化托盘菜单
        /// </summary>
        private void InitializeNotifyIcon()
        {

            System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();

            // The icon is read from an embedded resource whose name is the root namespace plus the
            // file name.
            Stream icoStream = myAssembly.GetManifestResourceStream("SolveLia.Tray.ico");

            trayIcon = new NotifyIcon();
            trayIcon.Icon = new System.Drawing.Icon(icoStream);
            icoStream.Dispose();
            trayIcon.Text = "都能收";
            trayIcon.Visible = true;
            trayIcon.DoubleClick += new EventHandler(TrayMenuShowMainWindow);
            trayIcon.Click += new EventHandler(TrayMenuShowMainWindow);
            // Item positions are fixed: separators at 1, 3 and 5, settings at 2 and show main
            // window at 4, which TrayMenuConfig and MinimizeMainWindow address by index.
            MenuItem[] items = new MenuItem[7];
            items[0] = new MenuItem();
            items[0].Text = "始终置顶";
            items[0].Click += new EventHandler(TrayMenuTopmost);
            items[0].Checked = true;
            // With the floating window off, the topmost item is unchecked and greyed out, since
            // there is no window to keep on top.
            if (ReadConfig(Const.ShowFloating,strDefaultValue) != "1")
            {
                items[0].Checked = false;
                items[0].Enabled = false;
            }
            items[1] = new MenuItem("-");

            items[2] = new MenuItem();
            items[2].Text = "设置参数";
            items[2].Click += new EventHandler(TrayMenuConfig);
            items[3] = new MenuItem("-");
            items[4] = new MenuItem();
            items[4].Text = "显示主窗口";
            // Hotkeys are attached only when Hotkey is "1": the main window defaults to F1, giving
            // Ctrl+F1, and settings to F6, giving Ctrl+F6.
            if (ReadConfig(Const.Hotkey,"1") == "1"){
                items[4].Shortcut = GetShortCut(Const.HotKeyMainWindow, "F1");
                items[2].Shortcut = GetShortCut(Const.HotKeyConfigWindow, "F6");
            }
            items[4].Click += new EventHandler(TrayMenuShowMainWindow);
            items[5] = new MenuItem("-");
            items[6] = new MenuItem();
            items[6].Text = "退出";
            items[6].Click += new EventHandler(TrayMenuExit);
            // DefaultItem draws the exit entry in bold.
            items[6].DefaultItem = true;
            notifyIconMenu = new ContextMenu(items);
            // The floating window item is appended after exit as index 7, so it never shifts the
            // indexed items.
            if (floatingWindow != null)
                notifyIconMenu.MenuItems.Add("显示悬浮窗", new EventHandler(TrayMenuShowFloatingWindow));
            trayIcon.ContextMenu = notifyIconMenu;
        }

        /// <summary>
        /// 移除托盘菜单
        /// </summary>
        private static void RemoveTrayIcon()
        {
            if (trayIcon != null)
            {
                // Hiding before disposing removes the icon from the notification area at once;
                // clearing the field makes later calls do nothing.
                trayIcon.Visible = false;
                trayIcon.Dispose();
                trayIcon = null;
            }

        }

        private void TrayMenuShowFloatingWindow(object sender, EventArgs e)
        {
            // Brings the floating window to the front; this item exists only when that window was
            // created.
            floatingWindow.Activate();
        }

        private void TrayMenuTopmost(object sender, EventArgs e)
        {
            try
            {
                // Flips the menu tick and applies the new state to the floating window; any
                // exception is swallowed.
                MenuItem menuitem = (MenuItem)sender;
                bool state = menuitem.Checked;
                menuitem.Checked = !state;
                floatingWindow.Topmost = menuitem.Checked;
            }
            catch
            {
            }
        }


        ConfigWindow mConfigWindow;
        public void TrayMenuConfig(object sender, EventArgs e)
        {
            // A null field means no settings dialog is open: one is shown modally with item 2
            // ticked, and the tick clears once it closes. Otherwise the open one is closed. The
            // field is reset either way.
            if (mConfigWindow == null)
            {
                trayIcon.ContextMenu.MenuItems[2].Checked = true;
                mConfigWindow = new ConfigWindow();
                mConfigWindow.ShowDialog();
                trayIcon.ContextMenu.MenuItems[2].Checked = false;
            }else{
                mConfigWindow.Close();
                trayIcon.ContextMenu.MenuItems[2].Checked = false;
            }
            mConfigWindow = null;
         
        }

        private void TrayMenuExit(object sender, System.EventArgs e)
        {
            // Hiding the icon first keeps it from lingering; Shutdown then runs OnExit, which
            // disposes it.
            trayIcon.Visible = false;
            System.Windows.Application.Current.Shutdown();
        }

        private void TrayMenuShowMainWindow(object sender, System.EventArgs e)
        {
            MinimizeMainWindow();
      
        }

        #endregion

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // One specific COM error code is dropped silently; every other exception is reported
            // with its message, and marking it handled keeps the application running.
            COMException ce = e.Exception as COMException;
            if (ce!=null){
                if (ce.ErrorCode == -2147221040){
                    e.Handled = true;
                    return;
                }
            }
            showToast(App.Current.MainWindow,"遇到未处理的错误，请联系技术支持！" + Environment.NewLine + e.Exception.Message);
            e.Handled = true;
        }

        public static void SetFormPosition(Window f)
        {
             // Centers f over the main window, e.g. a main window at Top 100 with Height 600 and a
             // dialog of Height 200 gives Top 100 + 300 - 100 = 300.
             f.Top = System.Windows.Application.Current.MainWindow.Top + System.Windows.Application.Current.MainWindow.Height / 2 - f.Height / 2;
             f.Left = System.Windows.Application.Current.MainWindow.Left + System.Windows.Application.Current.MainWindow.Width / 2 - f.Width / 2;
        }
      

    }

}
