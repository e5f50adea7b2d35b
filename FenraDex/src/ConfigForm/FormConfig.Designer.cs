namespace FenraDex.ConfigForm
{
    partial class FormConfig
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.txtWebServerIp = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtWebServerPort = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtWebServerUrl = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtWebCode = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtWebVersion = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txtPosPHost = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.txtPosPPort = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.cmbLoginType = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.txtUser = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.txtDefaultMerchId = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.txtDefaultTerminalId = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.cmbPrinterName = new System.Windows.Forms.ComboBox();
            this.label14 = new System.Windows.Forms.Label();
            this.cmbPrintBillCount = new System.Windows.Forms.ComboBox();
            this.label15 = new System.Windows.Forms.Label();
            this.txtPasswordManager = new System.Windows.Forms.TextBox();
            this.chkLoginAuto = new System.Windows.Forms.CheckBox();
            this.chkPasswordManagerEnabled = new System.Windows.Forms.CheckBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("宋体", 12F);
            this.label1.Location = new System.Drawing.Point(20, 20);
            this.label1.Text = "平台地址：";
            this.label1.Name = "label1";
            // 
            // txtWebServerIp
            // 
            this.txtWebServerIp.Font = new System.Drawing.Font("宋体", 12F);
            this.txtWebServerIp.Location = new System.Drawing.Point(140, 16);
            this.txtWebServerIp.Size = new System.Drawing.Size(240, 28);
            this.txtWebServerIp.TabIndex = 0;
            this.txtWebServerIp.Name = "txtWebServerIp";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("宋体", 12F);
            this.label2.Location = new System.Drawing.Point(20, 56);
            this.label2.Text = "平台端口：";
            this.label2.Name = "label2";
            // 
            // txtWebServerPort
            // 
            this.txtWebServerPort.Font = new System.Drawing.Font("宋体", 12F);
            this.txtWebServerPort.Location = new System.Drawing.Point(140, 52);
            this.txtWebServerPort.Size = new System.Drawing.Size(240, 28);
            this.txtWebServerPort.TabIndex = 1;
            this.txtWebServerPort.Name = "txtWebServerPort";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("宋体", 12F);
            this.label3.Location = new System.Drawing.Point(20, 92);
            this.label3.Text = "平台路径：";
            this.label3.Name = "label3";
            // 
            // txtWebServerUrl
            // 
            this.txtWebServerUrl.Font = new System.Drawing.Font("宋体", 12F);
            this.txtWebServerUrl.Location = new System.Drawing.Point(140, 88);
            this.txtWebServerUrl.Size = new System.Drawing.Size(240, 28);
            this.txtWebServerUrl.TabIndex = 2;
            this.txtWebServerUrl.Name = "txtWebServerUrl";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("宋体", 12F);
            this.label4.Location = new System.Drawing.Point(20, 128);
            this.label4.Text = "平台编码：";
            this.label4.Name = "label4";
            // 
            // txtWebCode
            // 
            this.txtWebCode.Font = new System.Drawing.Font("宋体", 12F);
            this.txtWebCode.Location = new System.Drawing.Point(140, 124);
            this.txtWebCode.Size = new System.Drawing.Size(240, 28);
            this.txtWebCode.TabIndex = 3;
            this.txtWebCode.Name = "txtWebCode";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("宋体", 12F);
            this.label5.Location = new System.Drawing.Point(20, 164);
            this.label5.Text = "平台版本：";
            this.label5.Name = "label5";
            // 
            // txtWebVersion
            // 
            this.txtWebVersion.Font = new System.Drawing.Font("宋体", 12F);
            this.txtWebVersion.Location = new System.Drawing.Point(140, 160);
            this.txtWebVersion.Size = new System.Drawing.Size(240, 28);
            this.txtWebVersion.TabIndex = 4;
            this.txtWebVersion.Name = "txtWebVersion";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("宋体", 12F);
            this.label6.Location = new System.Drawing.Point(20, 200);
            this.label6.Text = "PosP地址：";
            this.label6.Name = "label6";
            // 
            // txtPosPHost
            // 
            this.txtPosPHost.Font = new System.Drawing.Font("宋体", 12F);
            this.txtPosPHost.Location = new System.Drawing.Point(140, 196);
            this.txtPosPHost.Size = new System.Drawing.Size(240, 28);
            this.txtPosPHost.TabIndex = 5;
            this.txtPosPHost.Name = "txtPosPHost";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("宋体", 12F);
            this.label7.Location = new System.Drawing.Point(20, 236);
            this.label7.Text = "PosP端口：";
            this.label7.Name = "label7";
            // 
            // txtPosPPort
            // 
            this.txtPosPPort.Font = new System.Drawing.Font("宋体", 12F);
            this.txtPosPPort.Location = new System.Drawing.Point(140, 232);
            this.txtPosPPort.Size = new System.Drawing.Size(240, 28);
            this.txtPosPPort.TabIndex = 6;
            this.txtPosPPort.Name = "txtPosPPort";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("宋体", 12F);
            this.label8.Location = new System.Drawing.Point(20, 272);
            this.label8.Text = "登录方式：";
            this.label8.Name = "label8";
            // 
            // cmbLoginType
            // 
            this.cmbLoginType.Font = new System.Drawing.Font("宋体", 12F);
            this.cmbLoginType.Location = new System.Drawing.Point(140, 268);
            this.cmbLoginType.Size = new System.Drawing.Size(240, 28);
            this.cmbLoginType.TabIndex = 7;
            this.cmbLoginType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLoginType.Name = "cmbLoginType";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("宋体", 12F);
            this.label9.Location = new System.Drawing.Point(20, 308);
            this.label9.Text = "用户名：";
            this.label9.Name = "label9";
            // 
            // txtUser
            // 
            this.txtUser.Font = new System.Drawing.Font("宋体", 12F);
            this.txtUser.Location = new System.Drawing.Point(140, 304);
            this.txtUser.Size = new System.Drawing.Size(240, 28);
            this.txtUser.TabIndex = 8;
            this.txtUser.Name = "txtUser";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("宋体", 12F);
            this.label10.Location = new System.Drawing.Point(20, 344);
            this.label10.Text = "密码：";
            this.label10.Name = "label10";
            // 
            // txtPassword
            // 
            this.txtPassword.Font = new System.Drawing.Font("宋体", 12F);
            this.txtPassword.Location = new System.Drawing.Point(140, 340);
            this.txtPassword.Size = new System.Drawing.Size(240, 28);
            this.txtPassword.TabIndex = 9;
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Name = "txtPassword";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("宋体", 12F);
            this.label11.Location = new System.Drawing.Point(20, 380);
            this.label11.Text = "商户号：";
            this.label11.Name = "label11";
            // 
            // txtDefaultMerchId
            // 
            this.txtDefaultMerchId.Font = new System.Drawing.Font("宋体", 12F);
            this.txtDefaultMerchId.Location = new System.Drawing.Point(140, 376);
            this.txtDefaultMerchId.Size = new System.Drawing.Size(240, 28);
            this.txtDefaultMerchId.TabIndex = 10;
            this.txtDefaultMerchId.Name = "txtDefaultMerchId";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new System.Drawing.Font("宋体", 12F);
            this.label12.Location = new System.Drawing.Point(20, 416);
            this.label12.Text = "终端号：";
            this.label12.Name = "label12";
            // 
            // txtDefaultTerminalId
            // 
            this.txtDefaultTerminalId.Font = new System.Drawing.Font("宋体", 12F);
            this.txtDefaultTerminalId.Location = new System.Drawing.Point(140, 412);
            this.txtDefaultTerminalId.Size = new System.Drawing.Size(240, 28);
            this.txtDefaultTerminalId.TabIndex = 11;
            this.txtDefaultTerminalId.Name = "txtDefaultTerminalId";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("宋体", 12F);
            this.label13.Location = new System.Drawing.Point(20, 452);
            this.label13.Text = "打印机：";
            this.label13.Name = "label13";
            // 
            // cmbPrinterName
            // 
            this.cmbPrinterName.Font = new System.Drawing.Font("宋体", 12F);
            this.cmbPrinterName.Location = new System.Drawing.Point(140, 448);
            this.cmbPrinterName.Size = new System.Drawing.Size(240, 28);
            this.cmbPrinterName.TabIndex = 12;
            this.cmbPrinterName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPrinterName.Name = "cmbPrinterName";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Font = new System.Drawing.Font("宋体", 12F);
            this.label14.Location = new System.Drawing.Point(20, 488);
            this.label14.Text = "打印联数：";
            this.label14.Name = "label14";
            // 
            // cmbPrintBillCount
            // 
            this.cmbPrintBillCount.Font = new System.Drawing.Font("宋体", 12F);
            this.cmbPrintBillCount.Location = new System.Drawing.Point(140, 484);
            this.cmbPrintBillCount.Size = new System.Drawing.Size(240, 28);
            this.cmbPrintBillCount.TabIndex = 13;
            this.cmbPrintBillCount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPrintBillCount.Name = "cmbPrintBillCount";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Font = new System.Drawing.Font("宋体", 12F);
            this.label15.Location = new System.Drawing.Point(20, 524);
            this.label15.Text = "主管密码：";
            this.label15.Name = "label15";
            // 
            // txtPasswordManager
            // 
            this.txtPasswordManager.Font = new System.Drawing.Font("宋体", 12F);
            this.txtPasswordManager.Location = new System.Drawing.Point(140, 520);
            this.txtPasswordManager.Size = new System.Drawing.Size(240, 28);
            this.txtPasswordManager.TabIndex = 14;
            this.txtPasswordManager.PasswordChar = '*';
            this.txtPasswordManager.Name = "txtPasswordManager";
            // 
            // chkLoginAuto
            // 
            this.chkLoginAuto.AutoSize = true;
            this.chkLoginAuto.Font = new System.Drawing.Font("宋体", 12F);
            this.chkLoginAuto.Location = new System.Drawing.Point(140, 556);
            this.chkLoginAuto.Text = "自动登录";
            this.chkLoginAuto.TabIndex = 20;
            this.chkLoginAuto.Name = "chkLoginAuto";
            // 
            // chkPasswordManagerEnabled
            // 
            this.chkPasswordManagerEnabled.AutoSize = true;
            this.chkPasswordManagerEnabled.Font = new System.Drawing.Font("宋体", 12F);
            this.chkPasswordManagerEnabled.Location = new System.Drawing.Point(260, 556);
            this.chkPasswordManagerEnabled.Text = "启用主管密码";
            this.chkPasswordManagerEnabled.TabIndex = 21;
            this.chkPasswordManagerEnabled.Name = "chkPasswordManagerEnabled";
            // 
            // btnSave
            // 
            this.btnSave.Font = new System.Drawing.Font("宋体", 15F);
            this.btnSave.Location = new System.Drawing.Point(20, 596);
            this.btnSave.Size = new System.Drawing.Size(170, 40);
            this.btnSave.Text = "保 存 (&S)";
            this.btnSave.TabIndex = 22;
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Name = "btnSave";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnClose
            // 
            this.btnClose.Font = new System.Drawing.Font("宋体", 15F);
            this.btnClose.Location = new System.Drawing.Point(210, 596);
            this.btnClose.Size = new System.Drawing.Size(170, 40);
            this.btnClose.Text = "关 闭 (&G)";
            this.btnClose.TabIndex = 23;
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Name = "btnClose";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // FormConfig
            // 
            this.AcceptButton = this.btnSave;
            this.CancelButton = this.btnClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(400, 652);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "设置参数";
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtWebServerIp);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtWebServerPort);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtWebServerUrl);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txtWebCode);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtWebVersion);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txtPosPHost);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.txtPosPPort);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.cmbLoginType);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.txtUser);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.txtDefaultMerchId);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.txtDefaultTerminalId);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.cmbPrinterName);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.cmbPrintBillCount);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.txtPasswordManager);
            this.Controls.Add(this.chkLoginAuto);
            this.Controls.Add(this.chkPasswordManagerEnabled);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnClose);
            this.Name = "FormConfig";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtWebServerIp;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtWebServerPort;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtWebServerUrl;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtWebCode;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtWebVersion;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtPosPHost;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txtPosPPort;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox cmbLoginType;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox txtUser;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox txtDefaultMerchId;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox txtDefaultTerminalId;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.ComboBox cmbPrinterName;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.ComboBox cmbPrintBillCount;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.TextBox txtPasswordManager;
        private System.Windows.Forms.CheckBox chkLoginAuto;
        private System.Windows.Forms.CheckBox chkPasswordManagerEnabled;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnClose;
    }
}
