/*
 * Hosts the main window: a row of top tabs, each filled with a bottom toolbar or the bill list,
 * plus a status bar built from the logged-in user and skin, hotkey and position handling backed by
 * App config. The window is not destroyed in normal use: Alt+F4, Alt+Space and the Closing event
 * hide it, and the close button hides the application's main window. The check mark on tray menu
 * item 4 follows its visibility. A thread-pool wait on App.ProgramStarted brings the window back
 * whenever that handle is signalled. The window position is saved to config when the mouse leaves
 * after a drag, and restored on load.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;
using System.Windows.Threading;
using System.Net.Sockets;
using System.Windows.Input;

using NorvoVia.Sdk;
using NorvoVia.Controls;

namespace SolveLia
{
	public partial class MainWindow : Window
	{
        /// <summary>
        /// Every top tab; tabItem_GotFocus walks this array to disable the focused tab and enable
        /// the rest.
        /// </summary>
        private TopTabItem[] tabItemArray;
        
        /// <summary>
        /// True between an Alt key-down and its key-up, so PreviewKeyDown can recognise Alt+F4 and
        /// Alt+Space.
        /// </summary>
        bool AltDown = false;
        
        public MainWindow()
		{
			this.InitializeComponent();
            #region 如果程序已经启动则不启动挂起等待
            // A timeout of -1 waits forever, and executeOnlyOnce false keeps the registration
            // alive. OnProgramStarted therefore runs on a pool thread each time App.ProgramStarted
            // is signalled, not only the first time.
            ThreadPool.RegisterWaitForSingleObject(App.ProgramStarted, OnProgramStarted, null, -1, false);
            #endregion

            //布局，写在最前可有效防止布局闪烁
            WindowBehaviorHelper window= new WindowBehaviorHelper(this);
            window.RepairBehavior();

            this.tabItemArray = new TopTabItem[] {  
                this.tabHome, this.tabMember, tabCoupon, this.tabCard, this.tabScan, this.tabScanned, this.tabBill
            };
            
            ShowSkin();


            // Each toolbar gets its BottomMenu value as an int plus the tab that owns it.
            this.tabHome.Content = new BottomControl((int)BottomMenu.Pay, this.tabHome); // tbHome的工具条
            this.tabMember.Content = new BottomControl((int)BottomMenu.Member, this.tabMember); // 工具条
            this.tabCoupon.Content = new BottomControl((int)BottomMenu.Coupon, this.tabCoupon);
            this.tabCard.Content = new BottomControl((int)BottomMenu.Card, this.tabCard);
            this.tabScan.Content = new BottomControl((int)BottomMenu.Scan, this.tabScan);
            this.tabScanned.Content = new BottomControl((int)BottomMenu.Scanned, this.tabScanned);

            this.tabBill.Content = new BillListControl(); // 对账列表内容
            // With LoginType "0" the text becomes "★ 当前用户：<login> ★ <shop> ★"; any other value
            // shows the terminal id in place of the login.
            string strTopStatusBar = PosPCaller.mUser.getShopName() + " ★";
            if (App.ReadConfig(Const.LoginType, "0") == "0")
            {
                strTopStatusBar = "★ 当前用户：" + PosPCaller.mUser.getLogin() + " ★ " + strTopStatusBar;
            }
            else
            {
                strTopStatusBar = "★ 终端编号：" + PosPCaller.mUser.getPosId() + " ★ " + strTopStatusBar;
            }
            this.lblUser.Content = strTopStatusBar;
            this.lblVersion.Content = "主程序版本：" + App.mVersion;
            this.lblTitle.Content = "都能收";
            // When this build flag is set, the title is swapped and the maximise button is
            // removed.
            if (App.isVersionLordeto) {
                this.lblTitle.Content = "都能收-舞东风定制版";
                this.btnMax.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        #region 如果程序已经启动，由其他线程触发显示主窗口事件
        private void OnProgramStarted(object state, bool timeout)
        {
            // The wait callback runs on a thread-pool thread, so the UI work is queued to this
            // window's Dispatcher.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() =>
            {
                //显示提示，表示该进程做过操作
                App.trayIcon.ShowBalloonTip(2000, "都能收", "已经启动...", System.Windows.Forms.ToolTipIcon.Info);
                this.WindowState = WindowState.Normal;
                this.Activate();
            }));
        }
        #endregion 

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Left = Convert.ToDouble(App.ReadConfig(Const.MainPositionLeft, "0"));
            this.Top = Convert.ToDouble(App.ReadConfig(Const.MainPositionTop, "0"));

            //如果配置工具浮动窗口关闭的话则显示窗口快捷键
            if (App.ReadConfig(Const.ShowFloating, App.strDefaultValue)=="0" && App.ReadConfig(Const.Hotkey, "1") == "1")
            {
                // Global Ctrl hotkeys are registered only when the floating tool window is off and
                // hotkeys are enabled. Any exception from registration is shown as a toast instead
                // of breaking the load.
                try
                {
                    System.Windows.Forms.Keys key;

                    // If the stored name is not a Keys member, TryParse leaves key as Keys.None,
                    // and that value is what gets registered.
                    System.Enum.TryParse<System.Windows.Forms.Keys>(App.ReadConfig(Const.HotKeyMainWindow, "F1"), out key);
                    HotKey hot = new HotKey(this, HotKey.KeyFlags.MOD_CONTROL, key);
                    hot.OnHotKey += new HotKey.OnHotKeyEventHandler(OnHotKey_ShowMainWindow);

                    string strHotKey = App.ReadConfig(Const.HotKeyConfigWindow, "F6");
                    System.Enum.TryParse<System.Windows.Forms.Keys>(strHotKey, out key);
                    // Ctrl plus the config-window key (F6 by default) opens configuration through
                    // the same path as the set button.
                    hot = new HotKey(this, HotKey.KeyFlags.MOD_CONTROL, key);
                    hot.OnHotKey += new HotKey.OnHotKeyEventHandler(OnHotKey_ShowConfigWindow);
                }
                catch (Exception ex)
                {
                    App.showToast(ex.Message);
                }
                
            }
            if (App.ReadConfig(Const.Hotkey, "1") == "1" )
            {
                // By default this reads "配置（Ctrl+F6)". It depends only on the Hotkey flag, not on
                // whether the registration above took place.
                this.setButton.ToolTip = "配置（Ctrl+" + App.ReadConfig(Const.HotKeyConfigWindow, "F6") + ")";
            }
            // Tray menu item at index 4 tracks main window visibility: it is set here, cleared in
            // btnClose_Click and synced in SolveLiaMain_IsVisibleChanged.
            App.trayIcon.ContextMenu.MenuItems[4].Checked = true;
		}

		private void skinButton_Click(object sender, RoutedEventArgs e)
		{
			this.skinui.IsOpen = true;

		}
		private void setButton_Click(object sender, RoutedEventArgs e)
		{
            App app = System.Windows.Application.Current as App;
            // Runs the app's tray config handler with null arguments; the Ctrl hotkey uses this
            // same entry point.
            if (app != null) app.TrayMenuConfig(null, null);

		}

		#region 皮肤设置
		private void btnSkin_Click(object sender, RoutedEventArgs e)
		{
			Button btn = (Button)sender;
			// The clicked button's Name doubles as the skin resource key. It is saved first and
			// then read back to apply the brush.
			App.WriteConfig(Const.Skin, btn.Name);
			this.skinbrush.Background = App.Current.FindResource(App.ReadConfig(Const.Skin, "default")) as Brush;
		}

		private void ShowSkin()
		{
			this.skinbrush.Background = App.Current.FindResource(App.ReadConfig(Const.Skin, "default")) as Brush;
		}
		#endregion 

		private void tabItem_GotFocus(object sender, RoutedEventArgs e)
		{
			TopTabItem oldTabFocus = sender as TopTabItem;
            for (int i = 0; i < this.tabItemArray.Length; i++)
            {
                // The tab that just got focus is disabled and every other tab is enabled;
                // tabItem_LostFocus turns it back on when focus moves away.
                this.tabItemArray[i].IsEnabled = oldTabFocus != this.tabItemArray[i];
            }
		}

		private void tabItem_LostFocus(object sender, RoutedEventArgs e)
		{
			TopTabItem tabItem = sender as TopTabItem;
			tabItem.IsEnabled = true;
		}
        /// <summary>
        /// 显示配置界面快捷键注册回调
        /// </summary>
        void OnHotKey_ShowConfigWindow()
        {
            setButton_Click(null, null);
        }

        /// <summary>
        /// 最小化主界面快捷键注册回调
        /// </summary>
        void OnHotKey_ShowMainWindow()
        {
            App.MinimizeMainWindow();
        }

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
            #region 隐藏主窗口
            // Hiding instead of closing keeps the window object alive, and the tray visibility
            // item is unchecked to match.
            Application.Current.MainWindow.Hide();
            App.trayIcon.ContextMenu.MenuItems[4].Checked = false;
            #endregion
		}

		private void btnMax_Click(object sender, RoutedEventArgs e)
		{

			if (this.WindowState != WindowState.Maximized)
			{
				this.WindowState = WindowState.Maximized;
			}
			else
			{
				this.WindowState = WindowState.Normal;
			}
		}

        void SolveLiaMain_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 监听ALT按下
            if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
            {
                this.AltDown = true;
            }
            else if (e.SystemKey == Key.F4 && this.AltDown || e.SystemKey == Key.Space && this.AltDown)
            {
                // Hiding the window and marking the key handled stops the system close or window
                // menu that Alt+F4 or Alt+Space would otherwise trigger.
                this.Hide();
                e.Handled = true;
            }
        }

        void SolveLiaMain_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // 监听ALT松开
            if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
            {
                // Clearing the flag on release means F4 or Space pressed alone never hides the
                // window.
                this.AltDown = false;
            }
        }

        void SolveLiaMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling keeps the window alive, so it can be shown again later, for example by
            // OnProgramStarted.
            this.Hide();
            e.Cancel = true;
        }

        // 窗口移动
        bool isMoving = false;
        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            // The position is saved only after a drag started in Window_MouseLeftButtonDown.
            // Values are truncated to int, so a Left of 120.6 is stored as "120".
            if (this.isMoving)
            {
                double positionLeft = this.Left;
                double positionTop = this.Top;
                App.WriteConfig(Const.MainPositionLeft, ((int)this.Left).ToString());
                App.WriteConfig(Const.MainPositionTop, ((int)this.Top).ToString());
                this.isMoving = false;
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //拖动窗体
            try
            {
                this.isMoving = true;
                // DragMove throws InvalidOperationException when the left button is not down, and
                // the empty catch ignores it. isMoving is set first so the next mouse leave still
                // saves the position.
                this.DragMove();
            }
            catch (Exception)
            {
            }

        }

        private void SolveLiaMain_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Keeps the tray item 4 check mark in step with every show or hide, whatever caused
            // it.
            App.trayIcon.ContextMenu.MenuItems[4].Checked = this.IsVisible;
        }
	}
}
