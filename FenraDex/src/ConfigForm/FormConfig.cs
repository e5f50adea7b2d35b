/*
 * Loads the stored settings into this dialog, writes them back on save, then restarts the program.
 * The constructor fills each text box from the config key at the same index in mKeys, and
 * SaveConfig writes back through the same pairing, so mFields and mKeys must keep matching order
 * and length. The login and manager passwords are each stored as a user, a colon, and the text
 * from MacUtil.encryptLoginPassword.
 */
using System;
using System.Windows.Forms;
using NorvoVia.Sdk;
using SolveLia;

namespace FenraDex.ConfigForm
{
    /// <summary>
    /// 设置参数：服务器、登录方式与账号、打印机、主管密码。保存后重新启动程序
    /// </summary>
    public partial class FormConfig : Form
    {
        // 主管密码与登录密码同样以 用户:密文 保存
        private const string ManagerUser = "13900000000";
        /// <summary>
        /// Text boxes set in the constructor; the box at index i belongs to mKeys[i].
        /// </summary>
        private TextBox[] mFields;
        /// <summary>
        /// Config keys in the same order as mFields; a new field needs its key at the same
        /// position.
        /// </summary>
        private string[] mKeys = { Const.WebServerIp, Const.WebServerPort, Const.WebServerUrl, Const.WebCode, Const.WebVersion,
            Const.PosPHost, Const.PosPPort, Const.DefaultMerchId, Const.DefaultTerminalId };

        public FormConfig()
        {
            InitializeComponent();
            mFields = new TextBox[] { txtWebServerIp, txtWebServerPort, txtWebServerUrl, txtWebCode, txtWebVersion,
                txtPosPHost, txtPosPPort, txtDefaultMerchId, txtDefaultTerminalId };
            for (int i = 0; i < mFields.Length; i++)
                mFields[i].Text = Program.ReadConfig(mKeys[i], "");

            cmbLoginType.Items.AddRange(new object[] { "用户登录", "商户终端签到" });
            // Only a stored "1" selects the second entry and any other value selects index 0;
            // SaveConfig writes the index back as "0" or "1".
            cmbLoginType.SelectedIndex = Program.ReadConfig(Const.LoginType, "0") == "1" ? 1 : 0;
            string loginUsers = Program.ReadConfig(Const.LoginUsers, "");
            // The first 11 characters are taken as the user name and the whole stored value goes
            // to decryption; a value of 11 characters or fewer leaves both boxes empty.
            if (loginUsers.Length > 11)
            {
                txtUser.Text = loginUsers.Substring(0, 11);
                txtPassword.Text = MacUtil.decryptLoginPassword(loginUsers);
            }
            chkLoginAuto.Checked = Program.ReadConfig(Const.LoginAuto, "0") == "1";

            // The leading empty entry is where selection lands when the stored printer name is not
            // in the system list, which the check below handles.
            cmbPrinterName.Items.Add("");
            cmbPrinterName.Items.AddRange(PrinterSystemHelper.GetPrinterList().ToArray());
            cmbPrinterName.SelectedItem = Program.ReadConfig(Const.PrinterName, "");
            if (cmbPrinterName.SelectedIndex < 0)
                cmbPrinterName.SelectedIndex = 0;
            cmbPrintBillCount.Items.AddRange(new object[] { "0", "1", "2" });
            // A stored value other than "0", "1" or "2" leaves nothing selected, and SaveConfig
            // then writes "1".
            cmbPrintBillCount.SelectedItem = Program.ReadConfig(Const.PrintBillCount, "1");
            chkPasswordManagerEnabled.Checked = Program.ReadConfig(Const.PasswordManagerEnabled, "1") == "1";
        }

        /// <summary>
        /// Text boxes are trimmed before writing. With an empty user box the stored login entry is
        /// not rewritten.
        /// </summary>
        public void SaveConfig()
        {
            for (int i = 0; i < mFields.Length; i++)
                Program.WriteConfig(mKeys[i], mFields[i].Text.Trim());
            Program.WriteConfig(Const.LoginType, cmbLoginType.SelectedIndex.ToString());
            if (txtUser.Text.Length > 0)
                Program.WriteConfig(Const.LoginUsers, txtUser.Text + ":" + MacUtil.encryptLoginPassword(txtUser.Text, txtPassword.Text));
            Program.WriteConfig(Const.LoginAuto, chkLoginAuto.Checked ? "1" : "0");
            Program.WriteConfig(Const.PrinterName, (string)cmbPrinterName.SelectedItem);
            Program.WriteConfig(Const.PrintBillCount, (string)cmbPrintBillCount.SelectedItem ?? "1");
            Program.WriteConfig(Const.PasswordManagerEnabled, chkPasswordManagerEnabled.Checked ? "1" : "0");
            // 主管密码留空则不修改
            if (txtPasswordManager.Text.Length > 0)
                Program.WriteConfig(Const.PasswordManager, ManagerUser + ":" + MacUtil.encryptLoginPassword(ManagerUser, txtPasswordManager.Text));
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            SaveConfig();
            Program.RestartApplication();
        }

        /// <summary>
        /// Closes without calling SaveConfig, so edits are dropped; as the form's CancelButton, Esc
        /// does the same.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
