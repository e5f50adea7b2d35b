namespace FenraDex
{
    partial class FormMain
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
            this.lblUser = new System.Windows.Forms.Label();
            this.lblMoney = new System.Windows.Forms.Label();
            this.txtMoney = new FenraDex.Controls.TextBoxMoney();
            this.lblCode = new System.Windows.Forms.Label();
            this.txtCode = new System.Windows.Forms.TextBox();
            this.btnPay = new System.Windows.Forms.Button();
            this.lblList = new System.Windows.Forms.Label();
            this.listBills = new System.Windows.Forms.ListView();
            this.SuspendLayout();
            // 
            // lblUser
            // 
            this.lblUser.AutoSize = true;
            this.lblUser.Font = new System.Drawing.Font("宋体", 12F);
            this.lblUser.Location = new System.Drawing.Point(12, 12);
            this.lblUser.Text = "★";
            this.lblUser.Name = "lblUser";
            // 
            // lblMoney
            // 
            this.lblMoney.AutoSize = true;
            this.lblMoney.Font = new System.Drawing.Font("宋体", 12F);
            this.lblMoney.Location = new System.Drawing.Point(12, 52);
            this.lblMoney.Text = "消费金额：";
            this.lblMoney.Name = "lblMoney";
            // 
            // txtMoney
            // 
            this.txtMoney.Font = new System.Drawing.Font("宋体", 18F);
            this.txtMoney.Location = new System.Drawing.Point(120, 44);
            this.txtMoney.Size = new System.Drawing.Size(280, 42);
            this.txtMoney.TabIndex = 0;
            this.txtMoney.Name = "txtMoney";
            // 
            // lblCode
            // 
            this.lblCode.AutoSize = true;
            this.lblCode.Font = new System.Drawing.Font("宋体", 12F);
            this.lblCode.Location = new System.Drawing.Point(12, 100);
            this.lblCode.Text = "付款码：";
            this.lblCode.Name = "lblCode";
            // 
            // txtCode
            // 
            this.txtCode.Font = new System.Drawing.Font("宋体", 18F);
            this.txtCode.Location = new System.Drawing.Point(120, 92);
            this.txtCode.Size = new System.Drawing.Size(280, 42);
            this.txtCode.TabIndex = 1;
            this.txtCode.Name = "txtCode";
            // 
            // btnPay
            // 
            this.btnPay.Font = new System.Drawing.Font("宋体", 15F);
            this.btnPay.Location = new System.Drawing.Point(220, 142);
            this.btnPay.Size = new System.Drawing.Size(180, 40);
            this.btnPay.Text = "收 款 (&S)";
            this.btnPay.TabIndex = 2;
            this.btnPay.UseVisualStyleBackColor = true;
            this.btnPay.Name = "btnPay";
            this.btnPay.Click += new System.EventHandler(this.btnPay_Click);
            // 
            // lblList
            // 
            this.lblList.AutoSize = true;
            this.lblList.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Bold);
            this.lblList.Location = new System.Drawing.Point(12, 200);
            this.lblList.Text = "今日交易";
            this.lblList.Name = "lblList";
            // 
            // listBills
            // 
            this.listBills.Font = new System.Drawing.Font("宋体", 12F);
            this.listBills.FullRowSelect = true;
            this.listBills.HideSelection = false;
            this.listBills.Location = new System.Drawing.Point(12, 232);
            this.listBills.MultiSelect = false;
            this.listBills.Size = new System.Drawing.Size(388, 300);
            this.listBills.TabIndex = 3;
            this.listBills.View = System.Windows.Forms.View.Details;
            this.listBills.Name = "listBills";
            this.listBills.ItemActivate += new System.EventHandler(this.listBills_ItemActivate);
            // 
            // FormMain
            // 
            this.AcceptButton = this.btnPay;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(412, 544);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "都能收";
            this.Controls.Add(this.lblUser);
            this.Controls.Add(this.lblMoney);
            this.Controls.Add(this.txtMoney);
            this.Controls.Add(this.lblCode);
            this.Controls.Add(this.txtCode);
            this.Controls.Add(this.btnPay);
            this.Controls.Add(this.lblList);
            this.Controls.Add(this.listBills);
            this.Name = "FormMain";
            this.VisibleChanged += new System.EventHandler(this.FormMain_VisibleChanged);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label lblUser;
        private System.Windows.Forms.Label lblMoney;
        private FenraDex.Controls.TextBoxMoney txtMoney;
        private System.Windows.Forms.Label lblCode;
        private System.Windows.Forms.TextBox txtCode;
        private System.Windows.Forms.Button btnPay;
        private System.Windows.Forms.Label lblList;
        private System.Windows.Forms.ListView listBills;
    }
}
