/*
 * Takes a code typed or scanned into txtData and sends it with the amount in cents: as a return
 * for PAY_ALL_RETURN, otherwise as a scan payment. The first successful reply builds the
 * Transaction. A return ends there with the result window, while a payment starts a 2-second
 * DispatcherTimer that sends paySearch on each tick. Later replies are read as query results by
 * searchCount: tag 25 "Z1" keeps waiting, and anything else ends with the result window. After the
 * first request btnPay becomes the search button, so further clicks query instead of paying again.
 */
using NorvoVia.Controls;
using NorvoVia.Sdk;
using NorvoVia.Sdk.Model;
using NorvoVia.Sdk.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace SolveLia
{
    /// <summary>
    /// ScanControl.xaml 的交互逻辑
    /// </summary>
    public partial class ScanControl : UserControl, NorvoViaListener
    {
        /// <summary>
        /// Cents as a string; set in the constructor and re-read from txtMoney0 on pay, so an
        /// edited amount is the one sent.
        /// </summary>
        private string mStrAmount = "0";
        /// <summary>
        /// Text of txtData; it must be at least 8 characters before any call is made.
        /// </summary>
        private string mStrCard;
        /// <summary>
        /// Tag 35 of the first reply, when present; every query sends it.
        /// </summary>
        private string mStrBill;
        /// <summary>
        /// A value of 0 marks the next reply as the pay or return reply; each query raises it.
        /// </summary>
        private int searchCount;
        private Transaction mTransaction;
        private Window parentWindow;
        private TransType mTransType;

        DispatcherTimer timer = new DispatcherTimer();

        public ScanControl()
            : base()
        {
            InitializeComponent();

            //附加文本
            txtMoney0.Visibility = Visibility.Visible;
        }

        public ScanControl(Window w, TransType t, string amount, string formattedAmount, string title)
            : this()
        {
            parentWindow = w;
            mStrAmount = amount;
            mTransType = t;
            if (mTransType.mIntId == TransType.PAY_ALL_RETURN)
            {
                // btnPay_Click tests the button label to detect the search state, so this refund
                // label has to differ from Const.ButtonSearch.
                btnPay.Content = Const.ButtonRefund;
            }
            // Cents to display by inserting a point before the last two digits: "5" becomes
            // "0.05", "50" becomes "0.50", "1234" becomes "12.34".
            string showAmount = amount;
            if (showAmount.Length == 1)
            {
                showAmount = "0.0" + showAmount;
            }
            else if (showAmount.Length == 2)
            {
                showAmount = "0." + showAmount;
            }
            else
            {
                showAmount = amount.Insert(amount.Length - 2, ".");
            }
            txtMoney0.Text = showAmount;
            lblTitle.Content = title;
            imgTitle.Source = new BitmapImage(new Uri(App.iconPath + t.mStrIcon, UriKind.RelativeOrAbsolute));
            imgTip.Source = new BitmapImage(new Uri(App.iconPath + t.mStrInputIcon, UriKind.RelativeOrAbsolute));
            lblTip.Content = t.mStrInputTip;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtData.Focus();
        }

        private void btnPay_Click(object sender, RoutedEventArgs e)
        {
            mStrCard = txtData.Text;
            mStrAmount = txtMoney0.GetMoneyCentValue();
            if (string.IsNullOrEmpty(mStrAmount) || mStrAmount == "0")
            {
                App.showToast("请先输入交易金额！");
                txtMoney0.Focus();
                return;
            }
            if (string.IsNullOrEmpty(mStrCard) || mStrCard.Length < 8)
            {
                App.showToast("请先输入正确的单号！");
                txtData.Focus();
                return;
            }

            // After the first request the label is the search text, so a click here only queries
            // and never repeats the charge.
            if (btnPay.Content as string == Const.ButtonSearch)
            {
                timer_Tick(null, null);
                return;
            }
            // searchCount is reset so the reply is handled as the pay reply, and the label is
            // switched before sending so a second click queries.
            searchCount = 0;
            btnPay.Content = Const.ButtonSearch;
            // Closed again in onNorvoViaResponse.
            App.ShowWaitingDialog(gridBusy, busyCtrl, "正在支付....");
            txtData.IsEnabled = false;
            btnPay.IsEnabled = false;
            // PAY_ALL_RETURN sends a return through payReturn; every other type sends payScan.
            if (mTransType.mIntId == TransType.PAY_ALL_RETURN)
            {
                App.mNorvoViaCaller.payReturn(this, mTransType.mIntId, mTransType.mIntTransCode, mStrCard, mStrAmount);
            }
            else
            {
                App.mNorvoViaCaller.payScan(this, mTransType.mIntId, mTransType.mIntTransCode, mStrCard, mStrAmount);
            }
            // btnMoney is locked as well, so the amount box cannot be reopened while the call is
            // pending.
            btnPay.IsEnabled = false;
            btnMoney.IsEnabled = false;
        }

        //重新输入支付金额。
        private void btnMoney_Click(object sender, RoutedEventArgs e)
        {
            txtMoney0.IsEnabled = true;
            txtMoney0.Focus();
        }

        #region NorvoViaListener接口

        public void onNorvoViaResponse(int command, int success, string response)
        {
            // Every reply re-enables the inputs, including replies to queries, which allows manual
            // searches while the timer is still running.
            App.CloseWaitingDialog();
            txtData.IsEnabled = true;
            btnPay.IsEnabled = true;
            btnMoney.IsEnabled = true;
            if (success == PosPCaller.SUCCESS)//调用成功
            {
                List<Tlv> result = TlvUtil.getTlvList(response);
                if (searchCount == 0)
                {
                    mTransaction = Transaction.getBaseTransaction(mTransType, result);
                    // Tag 35 is optional here; without it mStrBill stays null for the queries that
                    // follow.
                    if (TlvUtil.getTlv(result, 35) != null)
                    {
                        mStrBill = TlvUtil.getTlv(result, 35).getValue();
                        mTransaction.setPayBill(mStrBill);
                    }
                    // A return finishes with its first reply, and no polling is started.
                    if (mTransType.mIntId == TransType.PAY_ALL_RETURN)
                    {
                        App.ShowResultWindow(success, response, mTransaction, parentWindow);
                        return;
                    }

                    mTransaction.setTransFlag(0);
                    timer.Tick += new EventHandler(timer_Tick);
                    // Polls every 2 seconds; the handler is attached only in this first-reply
                    // branch.
                    timer.Interval = TimeSpan.FromSeconds(2);
                    timer.Start();
                }
                else//查询的结果
                {
                    if (TlvUtil.getTlv(result, 25) != null)
                    {
                        if (TlvUtil.getTlv(result, 25).getValue() == "Z1")
                        {
                            // The fifth waiting reply stops the timer and leaves btnPay enabled as
                            // the search button for manual queries.
                            if (searchCount > 4)
                            {
                                lblStatus.Content = "请在用户支付后进行查询确认！";
                                btnPay.Content = Const.ButtonSearch;
                                btnPay.IsEnabled = true;
                                timer.Stop();
                            }
                            else
                            {
                                lblStatus.Content = string.Format("等待支付中，已查询 {0} 次……", searchCount);
                            }
                        }
                        else
                        {
                            // Any status other than "Z1" ends polling. Tag 39, when present,
                            // replaces the transaction amount before the result is shown.
                            timer.Stop();
                            if (TlvUtil.getTlv(result, 39) != null)
                            {
                                mTransaction.resetRealAmount(Convert.ToInt64(TlvUtil.getTlv(result, 39).getValue()));
                            }
                            App.ShowResultWindow(success, response, mTransaction, parentWindow);
                        }
                    }
                }
            }
            else//调用失败
            {
                // A failed call at any stage stops polling and shows the result with no
                // transaction.
                timer.Stop();
                App.ShowResultWindow(success, response, null, parentWindow);
            }
        }

        #endregion

        //自动查询定时任务
        private void timer_Tick(object sender, EventArgs e)
        {
            // Every query, automatic or manual, shows the busy dialog and locks the inputs until
            // the reply arrives.
            App.ShowWaitingDialog(gridBusy, busyCtrl, "查询中....");
            txtData.IsEnabled = false;
            btnPay.IsEnabled = false;
            // Raised before sending so the reply is handled as a query result rather than a pay
            // reply.
            searchCount++;
            App.mNorvoViaCaller.paySearch(this, mTransType.mIntId, mTransType.mIntTransCodeSearch, mStrBill, mStrAmount);
        }


        //支付查询停止
        private void timerClose(object sender, EventArgs e)
        {
            (sender as DispatcherTimer).Stop();
        }
    }
}
