/*
 * Holds string constants shared across the program, mostly the key names passed to
 * Program.ReadConfig, such as LoginType, LoginUsers, DefaultMerchId and PasswordManager, along
 * with button captions and one server message text. Most key constants use their own name as their
 * value, so a config entry and the constant that reads it share the same spelling.
 */
namespace FenraDex
{
    /// <summary>
    /// Members are const, so their values are compiled into each caller; changing a key's value
    /// means any stored config under the old key is no longer found.
    /// </summary>
    public class Const
    {
        public const string WebServerIp = "WebServerIp";
        public const string WebServerPort = "WebServerPort";
        public const string WebServerUrl = "WebServerUrl";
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
        public const string LoginType = "LoginType";
        public const string LoginAuto = "LoginAuto";
        public const string AutoStartUp = "AutoStartUp";
        public const string OcrMoney = "OcrMoney";
        public const string Hotkey = "Hotkey";
        public const string ShowFloating = "ShowFloating";
        public const string AutoUpdate = "AutoUpdate";
        public const string MoneyInput = "MoneyInput";
        public const string LoginUsers = "LoginUsers";
        public const string Skin = "Skin";
        public const string PasswordManagerEnabled = "PasswordManagerEnabled";
        /// <summary>
        /// Unlike the neighbouring entries, this value is not its own name, so it is not used as a
        /// key name in the same way.
        /// </summary>
        public const string PasswordKey = "10000000000";
        public const string PasswordManager = "PasswordManager";
        public const string SetleSerial = "SetleSerial";
        public const string SetleStart = "SetleStart";

        //界面配置
        public const string ScreenType = "ScreenType";
        public const string ScreenLeft = "ScreenLeft";
        public const string ScreenTop = "ScreenTop";
        public const string ScreenWidth = "ScreenWidth";
        public const string ScreenHeight = "ScreenHeight";
        public const string FloatingPositionLeft = "FloatingPositionLeft";
        public const string FloatingPositionTop = "FloatingPositionTop";
        public const string MainPositionLeft = "MainPositionLeft";
        public const string MainPositionTop = "MainPositionTop";

        //热键
        public const string HotKeyPayScan = "HotKeyPayScan";
        public const string HotKeyBillSearch = "HotKeyBillSearch";
        public const string HotKeyBillList = "HotKeyBillList";
        public const string HotKeyMainWindow = "HotKeyMainWindow";
        public const string HotKeyConfigWindow = "HotKeyConfigWindow";
        public const string HotKeyTxtMoney = "HotKeyTxtMoney";
        //打印
        public const string PrintBillCount = "PrintBillCount";
        public const string PrintImage = "PrintImage";
        public const string PrinterName = "PrinterName";

        /// <summary>
        /// The ampersand in each caption marks the following letter as the WinForms access key, so
        /// Alt plus that letter triggers the button.
        /// </summary>
        public const string ButtonSearch = "查 询 (&C)";
        public const string ButtonCancel = "撤 销 (&C)";
        public const string ButtonClose = "关 闭 (&G)";
        public const string ButtonRefund = "退 货 (&T)";
        /// <summary>
        /// FormStart.onNorvoViaResponse searches failed responses for this text; a match starts
        /// another sign-in attempt instead of closing, so this must match the server's wording
        /// exactly.
        /// </summary>
        public const string TraceNoExisted = "交易流水已经存在";
    }
}
