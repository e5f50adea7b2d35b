/*
 * Runs the startup splash and tries an automatic login before the rest of the program starts.
 * ShowFormStart opens the form modally; on Shown it reads the login type and saved credentials
 * from config, then either calls Program.mNorvoViaCaller with itself as listener or closes with
 * Cancel. The listener callback closes with OK on success, retries the same sign-in when the
 * failure text contains Const.TraceNoExisted, and otherwise shows a toast and closes with Cancel.
 * Credentials travel through Program's static fields, and the login type stays in a static field
 * so that a retry repeats the same path.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NorvoVia.Sdk;
using NorvoVia.Sdk.Util;

namespace FenraDex
{
    public class FormStart : Form , NorvoViaListener
    {
        /// <summary>
        /// Replaced by each ShowFormStart call; the Instance property exposes it.
        /// </summary>
        private static FormStart instance;
        private Bitmap bitmap;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Static so that a retry from onNorvoViaResponse uses the login type read in
        /// FormStart_Shown.
        /// </summary>
        private static int mIntLoginType = 0;

        public static FormStart Instance
        {
            get { return FormStart.instance; }
            set { FormStart.instance = value; }
        }

        public FormStart()
        {
            InitializeComponent();
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            // Set after InitializeComponent, so the splash image's size overrides the 282x255 size
            // set by the designer.
            bitmap = new Bitmap(Properties.Resources.start);
            ClientSize = bitmap.Size;
            this.BackgroundImage = bitmap;
        }

        private void ShowStartUpWindow()
        {
            // Ending with Cancel makes ShowDialog return without any login call having been made.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Nulling the field means a second Dispose call skips the bitmap.
                if (bitmap != null)
                {
                    bitmap.Dispose();
                    bitmap = null;
                }
                components?.Dispose();

            }
            base.Dispose(disposing);
        }

        public static void ShowFormStart()
        {
            instance = new FormStart();
            // Blocks until one of the paths sets DialogResult and closes the form.
            instance.ShowDialog();
        }
    #region NorvoViaListener

    public void onNorvoViaResponse(int command, int success, string response)
    {
        // Closes the dialog that SignIn opened before this response arrived.
        Program.CloseWaitingDialog();

        // SUCCESS ends the dialog with OK; any other value is a failure.
        if (success == PosPCaller.SUCCESS)
        {
            DialogResult = DialogResult.OK;
            Close();
        }
        else
        {
            // The retry reuses the credentials already in Program's fields and mIntLoginType, so a
            // failure with this text leads straight into another SignIn.
            if (response.Contains(Const.TraceNoExisted))
            {
                SignIn();
            }
            else
            {
                Program.showToast(response, this.ParentForm);
                Close();
                DialogResult = DialogResult.Cancel;
            }					
        }
    }

    #endregion NorvoViaListener

        private void SignIn()
        {
            // Blocks the calling thread for 3 seconds before every attempt, including the first
            // one from FormStart_Shown.
            System.Threading.Thread.Sleep(3000);
            Program.ShowWaitingDialog(this, "登录中... ...", true, 0);
            // Only 0 and 1 reach here; FormStart_Shown sends every other login type to
            // ShowStartUpWindow instead.
            switch(mIntLoginType)
            {
                case 0:
                    Program.mNorvoViaCaller.loginPos(this, Program.mStringUser, Program.mStringPassword);
                    break;
                case 1:
                    Program.mNorvoViaCaller.signInPos(this, Program.mStringMerchId, Program.mStringPosId);
                    break;
            }
        }
        
        /// <summary>
        /// 读取管理密码
        /// </summary>
        /// <returns></returns>
        public static string GetPasswordManager()
        {
            // Callers get null for an empty setting, never an empty string.
            string passwordManager = Program.ReadConfig(Const.PasswordManager, "");
            // With nothing stored (App.config ships the default), no password matches; otherwise
            // the stored value is decrypted.
            if (string.IsNullOrEmpty(passwordManager))
            {
                passwordManager = null;
            }
            else
            {
                passwordManager = MacUtil.decryptLoginPassword(passwordManager);
            }
            return passwordManager;
        }

        private void FormStart_Shown(object sender, EventArgs e)
        {
            // A missing key yields -1 and takes the default branch; a non-numeric stored value
            // makes Convert.ToInt32 throw.
            mIntLoginType = Convert.ToInt32(Program.ReadConfig(Const.LoginType, "-1"));
            switch(mIntLoginType)
            {
                case 0:
                    string loginUsers = Program.ReadConfig(Const.LoginUsers, "");
                    // The stored value must be longer than 11 characters: a 20-character value
                    // gives a user name of its first 11 characters, and the whole 20-character
                    // string goes to decryptLoginPassword.
                    if (Program.ReadConfig(Const.LoginAuto, "0") == "1" && loginUsers.Length > 11)
                    {
                        Program.mStringUser = loginUsers.Substring(0, 11);
                        Program.mStringPassword = MacUtil.decryptLoginPassword(loginUsers);
                        this.SignIn();
                    }
                    else
                    {
                        this.ShowStartUpWindow();
                    }
                    break;
                case 1:
                    Program.mStringMerchId = Program.ReadConfig(Const.DefaultMerchId, "");
                    Program.mStringPosId = Program.ReadConfig(Const.DefaultTerminalId, "");
                    // Both IDs must have exact lengths, 15 for the merchant and 8 for the
                    // terminal; for example, a 14-character merchant ID leads to
                    // ShowStartUpWindow.
                    if (Program.mStringMerchId.Length == 15 && Program.mStringPosId.Length == 8)
                    {
                        this.SignIn();
                    }
                    else
                    {
                        this.ShowStartUpWindow();
                    }
                    break;
                default:
                    this.ShowStartUpWindow();
                    break;
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormStart));
            this.SuspendLayout();
            // 
            // FormStart
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(282, 255);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormStart";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FormStart";
            this.Shown += new System.EventHandler(this.FormStart_Shown);
            this.ResumeLayout(false);

        }
    }
}
