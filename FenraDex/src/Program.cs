/*
 * Starts a single-instance WinForms point-of-sale client and holds its process-wide state. Main
 * uses a named wait handle to detect a running copy, signals that copy and exits; otherwise it
 * installs error handlers, runs InitializeApp, then shows FormStart and opens FormMain or
 * FormConfig. Settings come through ReadConfig, which reads a User.config beside the executable
 * and falls back to the executable's own appSettings. InitializeApp builds the shared RemoteCaller
 * and optional printer, so it must run before anything uses mNorvoViaCaller, mPrinter or the
 * settle fields.
 */
using NorvoVia.Sdk;
using NorvoVia.Sdk.Model;
using SolveLia;
using FenraDex.ConfigForm;
using FenraDex.Controls;
using FenraDex.Properties;
using FenraDex.TransControl;
using NorvoViaUpdater;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace FenraDex
{
  internal static class Program
  {
    /// <summary>
    /// Format used when stamping the settle start time into User.config.
    /// </summary>
    public const string formatDateTime = "yyyy-MM-dd HH:mm:ss";
    public const string formatDateTimeShort = "yyyyMMddHHmmss";
    /// <summary>
    /// When true, InitializeApp switches the default value and label, skips the update check and
    /// turns off the printed logo.
    /// </summary>
    public static bool isVersionLordeto = false;
    /// <summary>
    /// Fallback for MoneyInput and AutoUpdate when neither config holds them. InitializeApp may
    /// change it before those reads, so the order there matters.
    /// </summary>
    public static string strDefaultValue = "1";
    public static string mUserSource = "10001";
    public static string mStringUser = "";
    public static string mStringPassword = "";
    public static string mStringMerchId = "";
    public static string mStringPosId = "";
    public static int mMoneyInput = 0;
    public static string mSettleStartTime = "";
    /// <summary>
    /// A stored value of 0 means settlement has not been set up yet. InitializeApp then resets it
    /// to 1.
    /// </summary>
    public static int mSettleSerial = 1;
    public static string mStringGaZhang = "交班轧账";
    /// <summary>
    /// Per-install settings file. GetUserConfiguration creates it from the executable's config on
    /// first access.
    /// </summary>
    private static string configUserPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "User.config";
    public static EventWaitHandle ProgramStarted;
    public static FormMain MainWindow;
    public static RemoteCaller mNorvoViaCaller;
    public static SolveLia.PrinterAbstract mPrinter;
    public static string mVersion;

    [STAThread]
    private static void Main()
    {
      bool createdNew;
      try
      {
        // With an AutoReset handle, createdNew is false when another process already owns the
        // name, and Set wakes one waiter in that process. If creation throws, the error is shown
        // and startup continues without the check.
        Program.ProgramStarted = new EventWaitHandle(false, EventResetMode.AutoReset, "NorvoVia_SolveLia", out createdNew);
        if (!createdNew)
        {
          Program.ProgramStarted.Set();
          return;
        }
      }
      catch (Exception ex)
      {
        Program.showToast(ex.ToString(), null);
      }
      Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
      Application.ThreadException += new ThreadExceptionEventHandler(Program.Application_ThreadException);
      AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(Program.CurrentDomain_UnhandledException);
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      Program.InitializeApp();
      FormStart formStart = new FormStart();
      // A result of OK leads to the main window. Any other result, such as cancel or closing the
      // dialog, makes FormConfig the message loop's root form instead.
      if (formStart.ShowDialog() == DialogResult.OK)
      {
        formStart.Dispose();
        Program.MainWindow = new FormMain();
        Application.Run(Program.MainWindow);
      }
      else
      {
        formStart.Dispose();
        FormConfig formConfig = new FormConfig();
        Application.Run(formConfig);
      }
    }

    private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
    {
      Program.showToast("遇到未处理的错误，请联系技术支持！" + Environment.NewLine + e.Exception.Message, null);
    }

    private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      Program.showToast("遇到未处理的错误，请联系技术支持！" + Environment.NewLine + (e.ExceptionObject as Exception).Message, null);
    }

    private static void InitializeApp()
    {
      try
      {
        // In this variant the shared default becomes "0", so MoneyInput is off
        // unless configured.
        if (Program.isVersionLordeto)
        {
          Program.strDefaultValue = "0";
          Program.mStringGaZhang = "交班扎帐";
        }
        // A missing SetleSerial reads as "0" and triggers the first-run branch, which writes
        // serial 1 and the current time. A non-numeric value makes Convert.ToInt32 throw, and the
        // catch then skips every later step.
        Program.mSettleStartTime = Program.ReadConfig(Const.SetleStart, "0");
        Program.mSettleSerial = Convert.ToInt32(Program.ReadConfig(Const.SetleSerial, "0"));
        if (Program.mSettleSerial == 0)
        {
          Program.mSettleStartTime = DateTime.Now.ToString(Program.formatDateTime);
          Program.mSettleSerial = 1;
          Program.WriteConfig(Const.SetleSerial, "1");
          Program.WriteConfig(Const.SetleStart, Program.mSettleStartTime);
        }
        
        Program.mVersion = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion;
        Program.mMoneyInput = Convert.ToInt32(Program.ReadConfig(Const.MoneyInput, Program.strDefaultValue));
        // With no AutoUpdate setting, the default "1" lets the check run unless isVersionLordeto
        // has changed the default to "0".
        if (!Program.isVersionLordeto && Program.ReadConfig(Const.AutoUpdate, Program.strDefaultValue) == "1")
          Updater.CheckUpdateStatus("SolveLiaWin", false);
        string domain = "http://" + Program.ReadConfig(Const.WebServerIp, "") + ":" + Program.ReadConfig(Const.WebServerPort, "") + "/" + Program.ReadConfig(Const.WebServerUrl, "");
        Program.mNorvoViaCaller = new RemoteCaller(domain, Program.ReadConfig(Const.WebCode, ""), Program.ReadConfig(Const.WebVersion, ""), Program.ReadConfig(Const.PosPHost, ""), Convert.ToInt32(Program.ReadConfig(Const.PosPPort, "0")), Program.mUserSource);
        string printer = Program.GetPrinter();
        // mPrinter stays null when no printer resolves or PrintBillCount is "0", so callers must
        // handle a missing printer.
        if (!string.IsNullOrEmpty(printer) && Program.ReadConfig(Const.PrintBillCount, "1") != "0")
        {
          Bitmap bitmap = new Bitmap(Resources.logo_print);
          PrinterSystem printerSystem = new PrinterSystem(printer);
          printerSystem.printBillCount = Convert.ToInt32(Program.ReadConfig(Const.PrintBillCount, "1"));
          printerSystem.mBoolPrintLogo = !Program.isVersionLordeto;
          printerSystem.mBoolPrintImage = Program.ReadConfig(Const.PrintImage, "1") == "1";
          printerSystem.mBmpLogo = bitmap;
          Program.mPrinter = printerSystem;
        }
      }
      catch (Exception ex)
      {
        Program.showToast(ex.ToString(), null);
      }
    }

    public static string ReadConfig(string key, string defaultValue)
    {
      // The file is reopened on every call, so a value from WriteConfig is visible to the next
      // read.
      System.Configuration.Configuration userConfiguration = Program.GetUserConfiguration();
      AppSettingsSection section = userConfiguration.AppSettings;
      string str = "";
      if (section.Settings[key] != null)
        str = section.Settings[key].Value;
      // An empty value is treated the same as a missing key. It falls through to the executable's
      // appSettings and then to defaultValue.
      if (string.IsNullOrEmpty(str))
        return Program.ReadConfigDefault(key, defaultValue);
      return str;
    }

    public static string ReadConfigDefault(string key, string defaultValue)
    {
      string appSetting = ConfigurationManager.AppSettings[key];
      if (!string.IsNullOrEmpty(appSetting))
        return appSetting;
      return defaultValue;
    }

    private static System.Configuration.Configuration GetUserConfiguration()
    {
      System.Configuration.Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap()
      {
        ExeConfigFilename = Program.configUserPath
      }, ConfigurationUserLevel.None);
      // With no User.config present, the executable's config is copied there and the method calls
      // itself again. That second call finds the file and returns it.
      if (!configuration.HasFile)
      {
        System.Configuration.Configuration execonfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        execonfig.SaveAs(Program.configUserPath);
        return Program.GetUserConfiguration();
      }
      return configuration;
    }

    public static void WriteConfig(string key, string value)
    {
      System.Configuration.Configuration userConfiguration = Program.GetUserConfiguration();
      AppSettingsSection section = (AppSettingsSection) userConfiguration.GetSection("appSettings");
      // Removing first leaves a single entry for the key whether or not it existed. Save with Full
      // writes the whole file.
      section.Settings.Remove(key);
      section.Settings.Add(key, value);
      userConfiguration.Save(ConfigurationSaveMode.Full);
      // This refreshes the cached executable config. ReadConfig still reads User.config straight
      // from disk.
      ConfigurationManager.RefreshSection("appSettings");
    }

    public static string GetPrinter()
    {
      string printerName = Program.ReadConfig(Const.PrinterName, "");
      List<string> printerList = PrinterSystemHelper.GetPrinterList();
      // When no name is configured but printers exist, the system default printer is used. A
      // configured name must equal a listed printer exactly, or the method returns "".
      if (string.IsNullOrEmpty(printerName) && printerList.Count > 0)
        return new PrintDocument().PrinterSettings.PrinterName;
      foreach (string str in printerList)
      {
        if (str == printerName)
          return printerName;
      }
      return "";
    }

    public static void showToast(string s, IWin32Window owner)
    {
        // A null owner falls back to the main window. Before that window exists, the message box
        // is shown without an owner.
        IWin32Window owner1 = owner == null ? Program.MainWindow : owner;
        if (owner1 != null)
            MessageBox.Show(owner1, s, "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        else
            MessageBox.Show(s, "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
    }

    public static void RestartApplication()
    {
      Program.showToast("重新启动程序！", null);
      Application.Exit();
      // 先释放单实例事件，新进程才不会把自己当作第二个实例
      Program.ProgramStarted?.Close();
      Application.Restart();
    }

    public static void MinimizeMainWindow()
    {
      // This toggles visibility rather than minimizing. It creates and shows a main window if none
      // exists yet.
      if (Program.MainWindow == null)
      {
        Program.MainWindow = new FormMain();
        Program.MainWindow.WindowState = FormWindowState.Normal;
        Program.MainWindow.Show();
      }
      else if (Program.MainWindow.Visible)
        Program.MainWindow.Hide();
      else
        Program.MainWindow.Show();
    }

    public static void ShowWaitingDialog(System.Windows.Forms.Control control, string info, bool isShowLoadingImage = true, int alpha = 125)
    {
      OpaqueLayer.ShowLayer(control, isShowLoadingImage, info, alpha);
    }

    public static void CloseWaitingDialog()
    {
      OpaqueLayer.HideLayer();
    }

    public static void ShowControlResult(int success, string strResult, Transaction t, Form window = null)
    {
      FormPopup formPopup = new FormPopup();
      // SUCCESS shows the receipt, and any other value shows the result text. Both paths need
      // mNorvoViaCaller and MainWindow to be set.
      if (success == PosPCaller.SUCCESS)
        formPopup.ShowModel(new ControlBill(Program.mNorvoViaCaller.mTransType, t), true);
      else
        formPopup.ShowModel(new ControlResult(strResult, Program.mNorvoViaCaller.mTransType), true);
      // The calling window is closed unless it is the main window, which is only hidden. Hiding it
      // would throw if MainWindow were still null.
      if (window != null && window != Program.MainWindow)
        window.Close();
      Program.MainWindow.Hide();
    }

    public static void SetFormPosition(Form f)
    {
      if (Program.MainWindow == null)
        return;
      // Centers f on the main window using integer halves. For example, a main window with top 100
      // and height 600 and a form of height 200 gives a top of 100 + 300 − 100 = 300.
      f.Top = Program.MainWindow.Top + Program.MainWindow.Height / 2 - f.Height / 2;
      f.Left = Program.MainWindow.Left + Program.MainWindow.Width / 2 - f.Width / 2;
    }
  }
}
