namespace FenraDex.TransControl
{
    partial class ControlResult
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
            this.lblTitle = new System.Windows.Forms.Label();
            this.imgType = new System.Windows.Forms.PictureBox();
            this.lblType = new System.Windows.Forms.Label();
            this.lblInfo = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("宋体", 15F, System.Drawing.FontStyle.Bold);
            this.lblTitle.Location = new System.Drawing.Point(3, 12);
            this.lblTitle.Text = "交易结果";
            this.lblTitle.Name = "lblTitle";
            // 
            // imgType
            // 
            this.imgType.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.imgType.Location = new System.Drawing.Point(16, 56);
            this.imgType.Size = new System.Drawing.Size(32, 32);
            this.imgType.TabStop = false;
            this.imgType.Name = "imgType";
            // 
            // lblType
            // 
            this.lblType.AutoSize = true;
            this.lblType.Font = new System.Drawing.Font("宋体", 15F, System.Drawing.FontStyle.Bold);
            this.lblType.ForeColor = System.Drawing.Color.Red;
            this.lblType.Location = new System.Drawing.Point(56, 60);
            this.lblType.Name = "lblType";
            // 
            // lblInfo
            // 
            this.lblInfo.Font = new System.Drawing.Font("宋体", 12F);
            this.lblInfo.Location = new System.Drawing.Point(16, 100);
            this.lblInfo.Size = new System.Drawing.Size(358, 100);
            this.lblInfo.Name = "lblInfo";
            // 
            // btnClose
            // 
            this.btnClose.Font = new System.Drawing.Font("宋体", 15F);
            this.btnClose.Location = new System.Drawing.Point(204, 206);
            this.btnClose.Size = new System.Drawing.Size(180, 40);
            this.btnClose.Text = "关 闭 (&G)";
            this.btnClose.TabIndex = 0;
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Name = "btnClose";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // ControlResult
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Size = new System.Drawing.Size(390, 256);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.imgType);
            this.Controls.Add(this.lblType);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.btnClose);
            this.Name = "ControlResult";
            this.Load += new System.EventHandler(this.ControlResult_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.PictureBox imgType;
        private System.Windows.Forms.Label lblType;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.Button btnClose;
    }
}
