using System;
using System.Drawing;
using System.Windows.Forms;
using NorvoVia.Sdk.Model;

namespace FenraDex.TransControl
{
    /// <summary>
    /// 交易失败时显示的结果：交易类型（可为空）和结果信息
    /// </summary>
    public partial class ControlResult : UserControl
    {
        /// <summary>
        /// t may be null. The type label and icon then keep their designer state, and only info is
        /// shown.
        /// </summary>
        public ControlResult(string info, TransType t)
        {
            InitializeComponent();
            if (t != null)
            {
                lblType.Text = t.mStrName;
                imgType.BackgroundImage = Properties.Resources.ResourceManager.GetObject(t.mStrIcon.Replace(".png", "")) as Image;
            }
            lblInfo.Text = info;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            ParentForm.Close();
        }

        private void ControlResult_Load(object sender, EventArgs e)
        {
            // Enter and Esc both close the form.
            ParentForm.AcceptButton = btnClose;
            ParentForm.CancelButton = btnClose;
        }
    }
}
