/*
 * Holds the setting keys that App.ReadConfig and App.WriteConfig look up, plus shared button
 * captions and one server message text.
 */
namespace SolveLia
{
    public class Const
    {
        /// <summary>
        /// The App constructor joins the three web server settings into one http URL as IP, port
        /// and path.
        /// </summary>
        public const string WebServerIp = "WebServerIp";

        public const string WebServerPort = "WebServerPort";

        public const string WebServerUrl = "WebServerUrl";

        /// <summary>
        /// Passed to the remote caller; a missing port reads as 0.
        /// </summary>
        public const string PosPHost = "PosPHost";

        public const string PosPPort = "PosPPort";

        public const string PosPHostBak = "PosPHostBak";

        public const string PosPPortBak = "PosPPortBak";

        public const string WebCode = "WebCode";

        public const string WebVersion = "WebVersion";

        public const string UpdateVersion = "UpdateVersion";

        public const string UpdateSetup = "UpdateSetup";

        public const string LoginRemeber = "LoginRemeber";

        public const string DefaultMerchId = "DefaultMerchId";

        public const string DefaultTerminalId = "DefaultTerminalId";

        /// <summary>
        /// 0 selects user login, 1 merchant and terminal sign-in, anything else the config window.
        /// </summary>
        public const string LoginType = "LoginType";

        public const string LoginAuto = "LoginAuto";

        public const string AutoStartUp = "AutoStartUp";

        public const string OcrMoney = "OcrMoney";

        public const string Hotkey = "Hotkey";

        public const string ShowFloating = "ShowFloating";

        public const string AutoUpdate = "AutoUpdate";

        /// <summary>
        /// The first 11 characters hold the user name; the whole value is decrypted for the
        /// password.
        /// </summary>
        public const string LoginUsers = "LoginUsers";

        public const string Skin = "Skin";

        public const string PasswordManagerEnabled = "PasswordManagerEnabled";

        public const string PasswordKey = "<PASSWORD_KEY>";

        public const string PasswordManager = "PasswordManager";

        /// <summary>
        /// A serial of 0 means no batch has started and makes the App constructor open a new one.
        /// </summary>
        public const string SetleSerial = "SetleSerial";

        public const string SetleStart = "SetleStart";

        public const string ScreenType = "ScreenType";

        public const string ScreenLeft = "ScreenLeft";

        public const string ScreenTop = "ScreenTop";

        public const string ScreenWidth = "ScreenWidth";
        
        public const string ScreenHeight ="ScreenHeight";

        public const string FloatingPositionLeft = "FloatingPositionLeft";

        public const string FloatingPositionTop = "FloatingPositionTop";

        public const string MainPositionLeft = "MainPositionLeft";

        public const string MainPositionTop = "MainPositionTop";

        public const string HotKeyPayScan = "HotKeyPayScan";

        public const string HotKeyBillSearch = "HotKeyBillSearch";

        public const string HotKeyBillList = "HotKeyBillList";

        /// <summary>
        /// Hotkey settings hold the names F1 to F12, each mapped to Ctrl plus that key.
        /// </summary>
        public const string HotKeyMainWindow = "HotKeyMainWindow";

        public const string HotKeyConfigWindow = "HotKeyConfigWindow";

        public const string HotKeyTxtMoney = "HotKeyTxtMoney";

        /// <summary>
        /// A value of "0" leaves the application without a printer.
        /// </summary>
        public const string PrintBillCount = "PrintBillCount";

        public const string PrintImage = "PrintImage";

        public const string PrinterName = "PrinterName";

        /// <summary>
        /// The underscore marks each caption's access key, e.g. "_G" means Alt+G.
        /// </summary>
        public const string ButtonSearch = "查 询 (_C)";

        public const string ButtonCancel = "撤 销 (_C)";

        public const string ButtonClose = "关 闭 (_G)";

        public const string ButtonRefund = "退 货 (_T)";

        /// <summary>
        /// onNorvoViaResponse searches a failed response for this text and signs in again, so it must
        /// match the server's wording exactly.
        /// </summary>
        public const string TraceNoExisted = "交易流水已经存在";




    }
}
