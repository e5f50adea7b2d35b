/*
 * Main payment window: it takes an amount and a payment code, starts a scan payment through
 * Program.mNorvoViaCaller, and lists today's transactions for this terminal. Both requests report
 * back to onNorvoViaResponse, which tells them apart by command. The list reloads each time the
 * window becomes visible and after a transaction popup closes. Activating a row opens ControlBill
 * with the row id kept in the item's Tag.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using FenraDex.Controls;
using FenraDex.TransControl;
using Newtonsoft.Json.Linq;
using NorvoVia.Sdk;
using NorvoVia.Sdk.Model;

namespace FenraDex
{
    /// <summary>
    /// 主窗口：扫码收款（统一主扫），今日交易列表，选中一笔查看详情并撤销
    /// </summary>
    public partial class FormMain : Form, NorvoViaListener
    {
        public FormMain()
        {
            InitializeComponent();
            // 再次启动程序时，已运行的实例显示主窗口
            if (Program.ProgramStarted != null)
                ThreadPool.RegisterWaitForSingleObject(Program.ProgramStarted, OnProgramStarted, null, -1, false);
            // 列宽按列表宽度分配（留出竖滚动条），不出现横滚动条
            int width = listBills.ClientSize.Width - SystemInformation.VerticalScrollBarWidth;
            // The four shares add to 100 percent and integer division rounds down; for 360 usable
            // pixels the widths are 82, 118, 64 and 93, totalling 357.
            listBills.Columns.Add("时间", width * 23 / 100);
            listBills.Columns.Add("交易", width * 33 / 100);
            listBills.Columns.Add("金额", width * 18 / 100, HorizontalAlignment.Right);
            listBills.Columns.Add("状态", width * 26 / 100);
            // A stored login type of "0" shows the user login; any other value shows the terminal
            // id.
            lblUser.Text = (Program.ReadConfig(Const.LoginType, "0") == "0" ? "★ 当前用户：" + PosPCaller.mUser.getLogin() : "★ 终端编号：" + PosPCaller.mUser.getPosId())
                + " ★ " + PosPCaller.mUser.getShopName();
        }

        private void OnProgramStarted(object state, bool timeout)
        {
            // The wait callback runs on a thread-pool thread and, with executeOnlyOnce false,
            // fires on every signal, so the window work is marshalled to the UI thread with
            // BeginInvoke.
            BeginInvoke(new Action(() =>
            {
                Show();
                WindowState = FormWindowState.Normal;
                Activate();
            }));
        }

        private void FormMain_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
                LoadBills();
        }

        /// <summary>
        /// 查询本终端今日交易
        /// </summary>
        private void LoadBills()
        {
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            // Today's date is passed as both range bounds, and the terminal is identified by point
            // id and pos id joined with ';'.
            Program.mNorvoViaCaller.getRealTimeTransAndCouponList(this, "3",
                PosPCaller.mUser.getPointId() + ";" + PosPCaller.mUser.getPosId(), today, today, 1, 50);
        }

        private void btnPay_Click(object sender, EventArgs e)
        {
            string amount = txtMoney.GetMoneyCentValue();
            // An amount of "0" is treated as nothing entered.
            if (amount == "0")
            {
                Program.showToast("请先输入交易金额！", this);
                txtMoney.Focus();
                return;
            }
            if (txtCode.Text.Length < 8)
            {
                Program.showToast("请先输入正确的付款码！", this);
                txtCode.Focus();
                return;
            }
            // The transaction type must be set before payScan, which reads
            // mTransType.mIntTransCode; onNorvoViaResponse later builds the Transaction from the
            // same mTransType.
            Program.mNorvoViaCaller.setTransType(TransType.PAY_ALL_SCAN);
            Program.ShowWaitingDialog(this, "正在支付....");
            // The button stays disabled until onNorvoViaResponse re-enables it, so a second click
            // cannot start another payment while one is waiting.
            btnPay.Enabled = false;
            Program.mNorvoViaCaller.payScan(this, TransType.PAY_ALL_SCAN, Program.mNorvoViaCaller.mTransType.mIntTransCode, txtCode.Text, amount);
        }

        private void listBills_ItemActivate(object sender, EventArgs e)
        {
            new FormPopup().ShowModel(new ControlBill((string)listBills.SelectedItems[0].Tag, true), true);
            // With modal true, ShowModel blocks until the popup closes, so the list reloads only
            // afterwards.
            LoadBills();
        }

        public void onNorvoViaResponse(int command, int success, string response)
        {
            // Every response, the list query included, closes the waiting dialog and re-enables
            // the pay button.
            Program.CloseWaitingDialog();
            btnPay.Enabled = true;
            if (command == RemoteCaller.TRANS_ID_GET_TRANSACTION_LIST)
            {
                // A failed list query leaves the current rows in place.
                if (success == PosPCaller.SUCCESS)
                    ShowBills(JObject.Parse(response));
                return;
            }
            Transaction t = null;
            if (success == PosPCaller.SUCCESS)
            {
                List<Tlv> tlvs = TlvUtil.getTlvList(response);
                t = Transaction.getBaseTransaction(Program.mNorvoViaCaller.mTransType, tlvs);
                // When tag 35 is present, its value is stored with setPayBill. The inputs are
                // cleared only on success, so a failed payment can be retried as entered.
                if (TlvUtil.getTlv(tlvs, 35) != null)
                    t.setPayBill(TlvUtil.getTlv(tlvs, 35).getValue());
                txtMoney.Text = "";
                txtCode.Text = "";
            }
            // On failure t stays null and only the status and raw response are passed on.
            Program.ShowControlResult(success, response, t);
        }

        private void ShowBills(JObject json)
        {
            listBills.Items.Clear();
            foreach (JToken row in json.GetValue("dayTicketList"))
            {
                // Substring(11) drops the first 11 characters of transdate, so a value in
                // yyyy-MM-dd HH:mm:ss form shows only the time.
                ListViewItem item = new ListViewItem(new string[] {
                    row["transdate"].ToString().Substring(11),
                    row["channelName"] + " " + row["transName"],
                    row["totalFee"].ToString(),
                    row["transStateDesc"].ToString() });
                // The rowId in Tag is what listBills_ItemActivate passes to ControlBill.
                item.Tag = row["rowId"].ToString();
                listBills.Items.Add(item);
            }
        }
    }
}
