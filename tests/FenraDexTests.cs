/*
 * Exercises the WinForms cashier client end to end: sign-in through FormStart, settings saved by
 * FormConfig, payment and receipt printing in FormMain, and voiding a bill in ControlBill. The
 * constructor sets up every test the same way. It points Program at a StandIn caller and a
 * spool-file printer and deletes the saved user settings, and Dispose tears down the main window.
 * Asynchronous work is awaited with pumpUntil, which runs the message loop on this thread so
 * replies and the dialog-closing timer can run. Printing shows up as growth of the printer's spool
 * file, and dialogs as entries in the list the timer fills.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FenraDex;
using FenraDex.ConfigForm;
using FenraDex.Controls;
using FenraDex.TransControl;
using Newtonsoft.Json.Linq;
using NorvoVia.Sdk;
using NorvoVia.Sdk.Model;
using Xunit;

namespace Tests
{
    // Drives the WinForms client on the test thread (under Xvfb); modal dialogs it opens are
    // recorded and closed by a timer, as a cashier would close them.
    public class FenraDexTests : IDisposable
    {
        /// <summary>
        /// Dialogs in the order they were closed. A FormPopup is recorded as its content's type
        /// name, a colon, and the lblInfo text, which is filled only for a ControlResult. Any other
        /// modal form is recorded as "MessageBox". Tests check these entries by index.
        /// </summary>
        readonly List<string> mDialogs = new List<string>();
        /// <summary>
        /// A WinForms timer ticks only while a message loop runs: either in pumpUntil or in the
        /// loop of a modal dialog opened by a click. So its closing happens on this thread.
        /// </summary>
        readonly System.Windows.Forms.Timer mCloser = new System.Windows.Forms.Timer { Interval = 100 };

        public FenraDexTests()
        {
            // Anything posted through SynchronizationContext.Current is queued to this thread's
            // message loop, so it runs while pumpUntil or a modal dialog pumps.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            // Removes settings left by an earlier test, so each test starts from defaults, such as
            // the absence of a stored manager password that the void test relies on.
            File.Delete(AppDomain.CurrentDomain.BaseDirectory + "User.config");
            Program.mNorvoViaCaller = StandIn.caller();
            Program.mPrinter = new SolveLia.PrinterSystem("ReceiptPrinter");
            mCloser.Tick += (o, e) =>
            {
                // FormStart is skipped because start() waits on its own ShowDialog result. ToList
                // copies the forms first because Close changes Application.OpenForms while the
                // loop runs.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && !(f is FormStart)).ToList())
                {
                    Control content = f.Controls.Count > 0 ? f.Controls[0] : null;
                    // The popup's first control is the view it was shown with. For a
                    // ControlResult, its message is appended, as in the "ControlResult:" entry
                    // asserted after paying while signed out.
                    mDialogs.Add(f is FormPopup ? content.GetType().Name + ":" + (content is ControlResult ? content.Controls.Find("lblInfo", true)[0].Text : "") : "MessageBox");
                    f.Close();
                }
            };
            mCloser.Start();
        }

        public void Dispose()
        {
            mCloser.Stop();
            // MainWindow is static and shared between tests, so it is cleared to keep a later test
            // from seeing this one's window.
            Program.MainWindow?.Dispose();
            Program.MainWindow = null;
        }

        /// <summary>
        /// Checks done before each round and stops as soon as it holds. Otherwise it runs queued
        /// messages every 20 ms and fails the test once 30 seconds have passed.
        /// </summary>
        static void pumpUntil(Func<bool> done)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(sw.ElapsedMilliseconds < 30000, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Searches all nested controls and takes the first match. A name that is not found throws
        /// IndexOutOfRangeException instead of returning null.
        /// </summary>
        static T find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        static long spoolLength()
        {
            // A printer that has not written yet counts as length 0, so its first output still
            // shows up as growth.
            string file = Path.Combine(StandIn.SpoolDir, "ReceiptPrinter.prn");
            return File.Exists(file) ? new FileInfo(file).Length : 0;
        }

        DialogResult start()
        {
            // ShowDialog runs its own message loop until FormStart closes, so the timer and any
            // replies are handled meanwhile.
            using (FormStart f = new FormStart())
                return f.ShowDialog();
        }

        void signIn()
        {
            // Login type 1 signs in by merchant and terminal id. The terminal id then comes back
            // as the user's POS id.
            Program.WriteConfig(Const.LoginType, "1");
            Program.WriteConfig(Const.DefaultMerchId, "898310000000001");
            Program.WriteConfig(Const.DefaultTerminalId, "10000001");
            Assert.Equal(DialogResult.OK, start());
        }

        [Fact]
        public void FormStartSignsInByItself()
        {
            // With the settings file deleted, FormStart has nothing to sign in with and returns
            // Cancel.
            Assert.Equal(DialogResult.Cancel, start());
            signIn();
            Assert.Equal("10000001", PosPCaller.mUser.getPosId());

            // Login type 0 with auto login signs in a stored user, kept as "login:encrypted
            // password". The POS id then belongs to that account ("10000002"), not to a configured
            // terminal.
            Program.WriteConfig(Const.LoginType, "0");
            Program.WriteConfig(Const.LoginAuto, "1");
            Program.WriteConfig(Const.LoginUsers, "13800000002:" + MacUtil.encryptLoginPassword("13800000002", "123456"));
            Assert.Equal(DialogResult.OK, start());
            Assert.Equal("10000002", PosPCaller.mUser.getPosId());
        }

        [Fact]
        public void FormConfigSavesWhatFormStartReads()
        {
            FormConfig config = new FormConfig();
            // The fields are filled as a cashier would fill them. SaveConfig writes them to the
            // settings that FormStart and GetPasswordManager read.
            find<ComboBox>(config, "cmbLoginType").SelectedIndex = 0;
            find<TextBox>(config, "txtUser").Text = "13800000001";
            find<TextBox>(config, "txtPassword").Text = "123456";
            find<CheckBox>(config, "chkLoginAuto").Checked = true;
            find<TextBox>(config, "txtPasswordManager").Text = "654321";
            config.SaveConfig();
            config.Dispose();
            Assert.Equal("654321", FormStart.GetPasswordManager());
            // A new FormConfig loads the saved password back into its field, so the value
            // round-trips through the saved settings.
            Assert.Equal("123456", find<TextBox>(new FormConfig(), "txtPassword").Text);
            Assert.Equal(DialogResult.OK, start());
            Assert.Equal("13800000001", PosPCaller.mUser.getLogin());
        }

        [Fact]
        public void FormMainPaysAndPrintsTheReceipt()
        {
            signIn();
            Program.MainWindow = new FormMain();
            Program.MainWindow.Show();
            // The baseline taken before paying makes the later check see only this payment's
            // output.
            long printed = spoolLength();
            find<TextBox>(Program.MainWindow, "txtMoney").Text = "12.5";
            find<TextBox>(Program.MainWindow, "txtCode").Text = "134567890123456789";
            // The amount is read the same with a comma as decimal separator on the machine.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            find<Button>(Program.MainWindow, "btnPay").PerformClick();
            // The culture is restored right after the click, so only the part of the pay handler
            // that runs during PerformClick sees de-DE.
            Thread.CurrentThread.CurrentCulture = culture;
            // Ends once the ControlBill receipt popup has been recorded and the printer has
            // written.
            pumpUntil(() => mDialogs.Count > 0 && spoolLength() > printed);
            Assert.Equal("ControlBill:", mDialogs[0]);
            Assert.False(Program.MainWindow.Visible);
            Assert.Empty(Program.MainWindow.Controls.OfType<OpaqueLayer>());

            Program.MainWindow.Show();
            ListView list = find<ListView>(Program.MainWindow, "listBills");
            // The bill list fills asynchronously after Show. Column 2 holds the amount with two
            // decimals, so the 12.5 entered reads "12.50".
            pumpUntil(() => list.Items.Count > 0);
            Assert.Equal("12.50", list.Items[0].SubItems[2].Text);
            // The column widths together must fit beside a vertical scrollbar, so the list needs
            // no horizontal scrolling.
            Assert.True(list.Columns.Cast<ColumnHeader>().Sum(c => c.Width) <= list.ClientSize.Width - SystemInformation.VerticalScrollBarWidth);

            // 重打印 pressed again while the slip still prints waits for it, then prints too.
            Transaction paid = new Transaction(PosPCaller.getTransTypeById(TransType.PAY_ALL_SCAN));
            paid.setTransDate("20261213");
            paid.setTransTime("101010");
            FormPopup receipt = new FormPopup();
            receipt.ShowModel(new ControlBill(paid.getTransType(), paid), false);
            // Resets the baseline so the reprint count below sees only this popup's slips.
            printed = spoolLength();
            find<Button>(receipt, "btnPrint").PerformClick();
            find<Button>(receipt, "btnPrint").PerformClick();
            // Decodes the spool bytes written since the baseline as GBK and counts the reprint
            // marks. Splitting on a mark gives one more piece than there are marks, so two slips
            // give 3 pieces and a count of 2.
            Func<int> reprints = () => System.Text.Encoding.GetEncoding("GBK").GetString(File.ReadAllBytes(Path.Combine(StandIn.SpoolDir, "ReceiptPrinter.prn")).Skip((int)printed).ToArray()).Split(new[] { "重打印" }, StringSplitOptions.None).Length - 1;
            pumpUntil(() => reprints() == 2);
            receipt.Close();

            find<TextBox>(Program.MainWindow, "txtMoney").Text = "0.01";
            find<TextBox>(Program.MainWindow, "txtCode").Text = "00000000";
            // Status 0 makes the user count as signed out, so the pay click ends in a
            // ControlResult carrying the sign-in message.
            PosPCaller.mUser.setStatus(0);
            find<Button>(Program.MainWindow, "btnPay").PerformClick();
            pumpUntil(() => mDialogs.Count > 1);
            Assert.Equal("ControlResult:请先登录！", mDialogs[1]);
        }

        [Fact]
        public void ControlBillVoidsWithTheManagerPassword()
        {
            signIn();
            Program.MainWindow = new FormMain();
            Listener l = new Listener();
            Program.mNorvoViaCaller.payScan(l, TransType.PAY_ALL_SCAN, PosPCaller.TRANS_ID_PAY_ALL_SCAN, "284567890123456789", "990");
            Reply r = null;
            // poll gives null until a reply has arrived. The assignment inside the lambda keeps
            // that reply in r.
            pumpUntil(() => (r = l.poll()) != null);
            JObject pay = JObject.Parse(r.response);
            Program.mNorvoViaCaller.getRealTimeTransAndCouponList(l, "3", "898310000000001;10000001", DateTime.Now.ToString("yyyy-MM-dd"), DateTime.Now.ToString("yyyy-MM-dd"), 1, 50);
            pumpUntil(() => (r = l.poll()) != null);
            // The payment's shopBillNumber is matched to orderNo in today's list (page 1, up to 50
            // rows) to get the rowId that ControlBill loads.
            string rowId = JObject.Parse(r.response)["dayTicketList"].First(x => x["orderNo"].ToString() == pay["shopBillNumber"].ToString())["rowId"].ToString();

            FormPopup popup = new FormPopup();
            ControlBill bill = new ControlBill(rowId, true);
            popup.ShowModel(bill, false);
            Button btnReturn = find<Button>(bill, "btnReturn");
            // btnReturn is enabled only once the bill's detail has loaded, so the tests wait for
            // it before using the form.
            pumpUntil(() => btnReturn.Enabled);
            Assert.Equal(bill.Size, popup.ClientSize);
            // With no manager password stored in the settings, none is accepted.
            find<TextBox>(bill, "txtPass").Text = "123456";
            btnReturn.PerformClick();
            pumpUntil(() => mDialogs.Count > 0);
            // A rejected password leaves the button enabled and the popup open.
            Assert.True(btnReturn.Enabled && popup.Visible);
            // The manager password is stored in the same "mobile:encrypted password" form as the
            // login users.
            Program.WriteConfig(Const.PasswordManager, "13900000000:" + MacUtil.encryptLoginPassword("13900000000", "654321"));

            // A detail reply that cannot be read leaves nothing to void.
            bill.onNorvoViaResponse(RemoteCaller.TRANS_ID_GET_TRANSACTION, 0, "{}");
            pumpUntil(() => mDialogs.Count > 1);
            find<TextBox>(bill, "txtPass").Text = "654321";
            btnReturn.PerformClick();
            // This is checked right after the click without pumping: the handler returns with the
            // button still enabled.
            Assert.True(btnReturn.Enabled);
            // Disabling the button by hand makes the wait below end only when the fresh detail
            // reply enables it again.
            btnReturn.Enabled = false;
            Program.mNorvoViaCaller.getTransAndCouponInfo(bill, rowId);
            pumpUntil(() => btnReturn.Enabled);

            long printed = spoolLength();
            // Uses the manager password exactly as FormStart reads it from the settings.
            find<TextBox>(bill, "txtPass").Text = FormStart.GetPasswordManager();
            btnReturn.PerformClick();
            // A successful void closes and disposes the popup and prints a slip, adding the third
            // dialog entry.
            pumpUntil(() => popup.IsDisposed && spoolLength() > printed);
            Assert.Equal(3, mDialogs.Count);
            Program.mNorvoViaCaller.getTransAndCouponInfo(l, rowId);
            pumpUntil(() => (r = l.poll()) != null);
            // Asking the gateway again confirms the transaction itself now carries the voided
            // state.
            Assert.Equal("撤销", JObject.Parse(r.response)["transStateDesc"].ToString());
        }
    }
}
