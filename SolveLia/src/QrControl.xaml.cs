/*
 * Shows a payment QR code for a bill-type transaction and polls for its outcome. The constructor
 * immediately requests the bill through payBill. The first successful reply (searchCount 0) builds
 * the Transaction, renders the returned URL as a QR image and starts a 5-second DispatcherTimer.
 * Each tick, and each btnSearch click, sends paySearch and raises searchCount, so later replies
 * are read as query results: tag 25 equal to "Z1" means keep waiting, and anything else ends with
 * the result window. After the fifth query that is still waiting, automatic polling stops and only
 * manual searches remain.
 */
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
    /// QrControl.xaml 的交互逻辑
    /// </summary>
    public partial class QrControl : UserControl, NorvoViaListener
    {

        /// <summary>
        /// Amount in cents as received from MoneyControl; it is sent with the bill request and with
        /// every query.
        /// </summary>
        private string mStrAmount;
        /// <summary>
        /// Bill number taken from the first reply; each paySearch sends it.
        /// </summary>
        private string mStrBill;
        /// <summary>
        /// Stays 0 until the first query is sent. It chooses which reply branch runs and caps
        /// automatic polling.
        /// </summary>
        private int searchCount;
        private Window parentWindow;
        private Transaction mTransaction;
        private TransType mTransType;

        /// <summary>
        /// The Tick handler is attached only in the first-reply branch, which runs once because
        /// searchCount rises on every later query.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();

        public QrControl()
            : base()
        {
            InitializeComponent();
        }

        public QrControl(Window w, TransType t, string amount, string formattedAmount, string title)
            : this()
        {
            parentWindow = w;
            mStrAmount = amount;
            mTransType = t;
            lblMoney.Content = formattedAmount;
            lblTitle.Content = title;
            imgTitle.Source = new BitmapImage(new Uri(App.iconPath + t.mStrIcon, UriKind.RelativeOrAbsolute));
            // Reset before the request so the reply handler treats the answer as the bill reply.
            searchCount = 0;
            App.ShowWaitingDialog(gridBusy, busyCtrl, "获取二维码....");
            btnSearch.IsEnabled = false;
            // The busy dialog is closed and btnSearch re-enabled in onNorvoViaResponse.
            App.mNorvoViaCaller.payBill(this, mTransType.mIntId, mTransType.mIntTransCode, mStrAmount);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Disabled again on load; onNorvoViaResponse re-enables it after each reply.
            btnSearch.IsEnabled = false;
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // A manual query takes the same path as a timer tick, including the counter increment.
            timer_Tick(null, null);
        }

        #region NorvoViaListener接口

        public void onNorvoViaResponse(int command, int success, string response)
        {
            // Every reply, success or not, closes the busy dialog and re-enables manual search.
            App.CloseWaitingDialog();
            btnSearch.IsEnabled = true;
            if (success == PosPCaller.SUCCESS)//调用成功
            {
                List<Tlv> result = TlvUtil.getTlvList(response);
                if (searchCount == 0)
                {
                    //成功的二维码返回结果，构造Transaction对象
                    mTransaction = Transaction.getBaseTransaction(mTransType, result);
                    // Tag 35 is kept as the bill number on the transaction and in mStrBill for
                    // later queries.
                    mStrBill = TlvUtil.getTlv(result, 35).getValue();
                    mTransaction.setPayBill(mStrBill);

                    mTransaction.setTransFlag(0);
                    string strCodeUrl = TlvUtil.getTlv(result, 36).getValue();
                    mTransaction.setPayBillUrl(strCodeUrl);
                    // The flag ends as 4 once the URL is stored; the 0 set just before is
                    // overwritten.
                    mTransaction.setTransFlag(4);

                    //根据返回结果生成二维码
                    BitmapImage bitmap = new BitmapImage(new Uri(App.iconPath + mTransType.mStrIcon, UriKind.RelativeOrAbsolute));
                    // The code URL is drawn into a QR image with the transaction type's icon
                    // passed in alongside it.
                    BitmapSource codeImage = ImageUtilWpf.CreateQRCodeBitmapWithPortrait(bitmap, strCodeUrl, 640);
                    imgQr.Source = codeImage;
                    timer.Tick += new EventHandler(timer_Tick);
                    timer.Interval = TimeSpan.FromSeconds(5);
                    timer.Start();
                }
                else//查询的结果
                {
                    // A query reply without tag 25 changes nothing, and polling continues.
                    if (TlvUtil.getTlv(result, 25) != null)
                    {
                        if (TlvUtil.getTlv(result, 25).getValue() == "Z1")
                        {
                            // For example, at searchCount 5 the timer stops and only manual
                            // searches follow; counts 1 to 4 just update the status line.
                            if (searchCount > 4)
                            {
                                lblStatus.Content = string.Format("请在用户支付后进行查询确认！", searchCount);
                                btnSearch.IsEnabled = true;
                                timer.Stop();
                            }
                            else
                            {
                                lblStatus.Content = string.Format("等待支付中，已查询 {0} 次……", searchCount);
                            }
                        }
                        else//交易结束
                        {
                            // Any status other than "Z1" ends polling. Tag 39, when present,
                            // replaces the transaction amount with its Int64 value before the
                            // result is shown.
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

        //自动查询定时任务
        private void timer_Tick(object sender, EventArgs e)
        {
            // The busy dialog appears only once more than five queries have already been sent;
            // earlier ones report progress in lblStatus instead.
            if (searchCount > 4)
            {
                App.ShowWaitingDialog(gridBusy, busyCtrl, "结果查询中....");
            }
            btnSearch.IsEnabled = false;
            // Raised before sending so the reply is handled as a query result.
            searchCount++;
            App.mNorvoViaCaller.paySearch(this, mTransType.mIntId, mTransType.mIntTransCodeSearch, mStrBill, mStrAmount);
        }

        //支付查询停止
        private void timerClose(object sender, EventArgs e)
        {
            (sender as DispatcherTimer).Stop();
        }

        #endregion

    }
}
