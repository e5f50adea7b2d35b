/*
 * Shows one payment transaction's details in a window and, when the window is opened for voiding,
 * sends a void request and prints its receipt. The window is built either from a Transaction
 * already in hand, which is shown at once, or from a row id, which asks the NorvoVia caller for
 * the details. That reply arrives in onNorvoViaResponse, which fills mTrans from JSON and then
 * calls ShowData. A void is started in btnCancel_Click from the fields of mTrans. Its reply also
 * comes through onNorvoViaResponse and becomes a new cancel Transaction linked to the original.
 * Window_Loaded decides which panels show, using isForCancel, the password flag and whether a
 * printer exists.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

using NorvoVia.Sdk;
using NorvoVia.Sdk.Model;
using NorvoVia.Controls;

using Newtonsoft.Json.Linq;


namespace SolveLia
{
    /// <summary>
    /// Interaction logic for BillDetailsWindow.xaml
    /// </summary>
    public partial class BillDetailsWindow : Window, NorvoViaListener
    {
        /// <summary>
        /// The transaction shown and voided. It is set by the two-argument constructor or by the
        /// detail reply, and it is null before that reply or after a failed parse.
        /// </summary>
        private Transaction mTrans;
        /// <summary>
        /// Only the two-argument constructor sets this. When it is null, ShowData takes the label
        /// from the transaction name and sets no icon.
        /// </summary>
        private TransType mTransType;

        /// <summary>
        /// Selects the cancel layout in Window_Loaded: the void panel is shown, and the return and
        /// print buttons are hidden.
        /// </summary>
        private bool isForCancel;
        /// <summary>
        /// When true, a void goes ahead only if the supervisor password typed into txtPass equals
        /// App.GetPasswordManager().
        /// </summary>
        private bool isPasswordManagerEnabled;

        /// <summary>
        /// 构造方法
        /// </summary>
        public BillDetailsWindow()
        {
            InitializeComponent();

            // Only the exact string "1" turns the check on. "1" is also passed to ReadConfig as
            // the default value.
            isPasswordManagerEnabled = "1".Equals(App.ReadConfig(Const.PasswordManagerEnabled, "1"));

            ShowSkin();
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="t"></param>
        /// <param name="trans"></param>
        public BillDetailsWindow(TransType t, Transaction trans)
            : this()
        {
            // The two-argument form is a view-only window, so the return button reads as close and
            // isForCancel stays false.
            btnReturn.Content = Const.ButtonClose;

            this.mTrans = trans;
            this.mTransType = t;
            isForCancel = false;

            //打印交易详情
            if (App.mPrinter != null)
            {
                // The receipt is printed on opening with false as the second argument, while
                // btnPrint_Click passes true for its reprint flag.
                App.mPrinter.printRunnable(mTrans, false);
            }

            // The data is already at hand here, so it is shown at once rather than after a reply.
            ShowData();
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="rowId"></param>
        /// <param name="forCancel"></param>
        public BillDetailsWindow(string rowId, bool forCancel)
            : this()
        {
            // Only the row id is known here. mTrans stays null until onNorvoViaResponse parses the
            // detail reply and calls ShowData.
            App.mNorvoViaCaller.getTransAndCouponInfo(this, rowId);

            // The cancel button text is set even when forCancel is false. Window_Loaded hides the
            // whole panel in that case.
            btnCancel.Content = Const.ButtonCancel;
            // isForCancel is stored after the request is sent. This still works because
            // Window_Loaded reads it later, and the reply handling never reads it.
            isForCancel = forCancel;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //重设窗口位置
            App.SetFormPosition(this);
            // The cancel panel and the return button are mutually exclusive, so a void window can
            // only be left through its cancel panel.
            panelCancel.Visibility = isForCancel ? Visibility.Visible : Visibility.Collapsed;
            btnReturn.Visibility = isForCancel ? Visibility.Collapsed : Visibility.Visible;

            //打印按钮
            btnPrint.Visibility = (App.mPrinter == null || isForCancel) ? Visibility.Collapsed : Visibility.Visible;
            // Hidden, unlike the Collapsed used above, keeps the password panel's layout space
            // when it is not shown.
            panelPassword.Visibility = (isForCancel && isPasswordManagerEnabled) ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// 皮肤设置
        /// </summary>
        private void ShowSkin()
        {
        }

        //返回上一级
        private void btnReturn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 撤销处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Before the detail reply is read there is nothing to void.
            if (this.mTrans == null)
            {
                return;
            }

            // If the password does not match, the method returns with the button still enabled and
            // sends nothing.
            if (isPasswordManagerEnabled)
            {
                if (!txtPass.Password.Equals(App.GetPasswordManager()))
                {
                    App.showToast("请先输入正确的主管密码！");
                    return;
                }
            }

            // Blocks a second void while one is pending. The button is re-enabled at the end of
            // onNorvoViaResponse, whatever the outcome.
            btnCancel.IsEnabled = false;

            //消费撤销通过原交易中的参考号及批次号来操作
            string cardno = "";
            // Card number, coupon number and pay bill fall back to "" when null or empty. Trace,
            // reference and transaction code are passed exactly as returned.
            if (!string.IsNullOrEmpty(this.mTrans.getCardNo()))
            {
                cardno = this.mTrans.getCardNo();
            }
            string couponno = "";
            if (!string.IsNullOrEmpty(this.mTrans.getCouponNo()))
            {
                couponno = this.mTrans.getCouponNo();
            }
            string traceno = this.mTrans.getTraceNo();
            string referno = this.mTrans.getReferNo();
            string transcode = this.mTrans.getTransCode();
            // string.Format with "{0}" passes the amount in its default text form.
            string amount = string.Format("{0}", this.mTrans.getTransAmount());
            string batchno = "";
            if (!string.IsNullOrEmpty(this.mTrans.getPayBill()))
            {
                // The pay bill, which the detail reply fills from orderNo, is sent as the
                // batch-number argument of cancelDeal.
                batchno = this.mTrans.getPayBill();
            }

            // The same type builds the void receipt in onNorvoViaResponse.
            App.mNorvoViaCaller.setTransType(TransType.PAY_ALL_CANCEL);
            // The waiting dialog stays up until onNorvoViaResponse closes it as its first step.
            App.ShowWaitingDialog(gridBusy, busyCtrl, "撤销中....");
            // Passing this makes the void reply arrive in onNorvoViaResponse.
            App.mNorvoViaCaller.cancelDeal(this, amount, traceno, referno, transcode, batchno, cardno, couponno);
        }

        /// <summary>
        /// 显示交易明细
        /// </summary>
        private void ShowData()
        {
            // Without mTrans nothing is filled in. This is the state of a row-id window until its
            // reply is parsed.
            if (mTrans != null)
            {
                if (mTransType != null)
                {
                    // The label joins the type name with getTransReal. The icon URI is
                    // App.iconPath followed by the type's icon name.
                    lblType.Content = mTransType.mStrName + mTrans.getTransReal();
                    imgType.Source = new BitmapImage(new Uri(App.iconPath + mTransType.mStrIcon, UriKind.RelativeOrAbsolute));
                }
                else
                {
                    lblType.Content = mTrans.getTransName();
                }
                // The original-transaction panel depends only on the original reference number.
                // Trace and date are copied even if they are empty.
                if (!string.IsNullOrEmpty(mTrans.getOrigRefNo()))
                {
                    // ShowData only ever sets these panels to Visible and never collapses them
                    // again.
                    panelOrig.Visibility = Visibility.Visible;
                    lblOrigRefer.Content = mTrans.getOrigRefNo();
                    lblOrigTrace.Content = mTrans.getOrigTraceNumber();
                    lblOrigDate.Content = mTrans.getOrigDate();
                }

                // A blank state is shown as the same success text that the detail parser stores as
                // its default.
                string state = mTrans.getTransStateDesc();
                if (string.IsNullOrEmpty(state))
                {
                    state = "交易成功";
                }
                lblResult.Text = state;

				lblTerm.Content = this.mTrans.getTerminalId();
				lblBatch.Content = this.mTrans.getBatchNo();
				lblTrace.Content = this.mTrans.getTraceNo();
				lblRefer.Content = this.mTrans.getReferNo();
				lblTime.Content = this.mTrans.getDateTimeLong(this.mTrans.getTransDate(), this.mTrans.getTransTime());
				lblAmount.Content = this.mTrans.getTransMoneyString(this.mTrans.getTransAmount());

                // The refund row appears only when the refund amount is above zero. A coupon
                // amount above zero shows both the discount and the amount actually paid.
                if (this.mTrans.getRefundAmount() > 0)
                {
                    panelRefundAmount.Visibility = Visibility.Visible;
					lblRefundAmount.Content = this.mTrans.getTransMoneyString(this.mTrans.getRefundAmount());
                }
                if (this.mTrans.getCouponAmount() > 0)
                {
                    panelDiscount.Visibility = Visibility.Visible;
                    panelRealAmount.Visibility = Visibility.Visible;
					lblDiscount.Content = this.mTrans.getTransMoneyString(this.mTrans.getCouponAmount());
					lblRealAmount.Content = this.mTrans.getTransMoneyString(this.mTrans.getRealAmount());
                }

                //以下信息可以为空
                if (!string.IsNullOrEmpty(mTrans.getPayBill()))
                {
                    panelBill.Visibility = Visibility.Visible;
					lblBill.Content = this.mTrans.getPayBill();
                }
				if (!string.IsNullOrEmpty(this.mTrans.getCouponNo()))
                {
                    panelCouponNo.Visibility = Visibility.Visible;
					lblCouponNo.Content = this.mTrans.getCouponNo();
                }
				if (!string.IsNullOrEmpty(this.mTrans.getCouponName()))
                {
                    panelCouponName.Visibility = Visibility.Visible;
					lblCouponName.Content = this.mTrans.getCouponName();
                }
				if (!string.IsNullOrEmpty(this.mTrans.getCardNo()))
                {
                    panelCard.Visibility = Visibility.Visible;
					lblCard.Content = this.mTrans.getCardNo();
                }

				lblRemark.Content = this.mTrans.getTransRemark();
            }
        }


        /// <summary>
        /// One callback serves both the detail lookup and the void. Any result other than
        /// PosPCaller.SUCCESS shows the response text as a toast.
        /// </summary>
        public void onNorvoViaResponse(int command, int success, string response)
        {
            // This closes the waiting dialog opened by btnCancel_Click.
            App.CloseWaitingDialog();

            if (success == PosPCaller.SUCCESS)
            {
                // TRANS_ID_CANCEL_DEAL is the void reply. Any other successful command is handled as the JSON
                // detail lookup started by the rowId constructor.
                if (command == PosPCaller.TRANS_ID_CANCEL_DEAL)
                {
                    // The void reply is TLV data, unlike the JSON detail reply. getBaseTransaction
                    // builds the cancel transaction from that TLV list.
                    List<Tlv> tlvList = TlvUtil.getTlvList(response);
                    Transaction t = Transaction.getBaseTransaction(PosPCaller.getTransTypeById(TransType.PAY_ALL_CANCEL), tlvList);
                    // The original name, trace, reference, code, pay bill and date are copied from
                    // mTrans, so the printed void receipt points back to the voided sale.
                    t.setTransReal(this.mTrans.getTransName());
                    t.setOrigTraceNumber(this.mTrans.getTraceNo());
                    t.setOrigRefNo(this.mTrans.getReferNo());
                    t.setOrigTransType(this.mTrans.getTransCode());
                    if (!string.IsNullOrEmpty(this.mTrans.getPayBill()))
                    {
                        t.setPayBill(this.mTrans.getPayBill());
                    }
                    // The original date is the stored date and time joined by one space.
                    t.setOrigDate(this.mTrans.getTransDate() + " " + this.mTrans.getTransTime());

                    //打印交易详情
                    if (App.mPrinter != null)
                    {
                        App.mPrinter.printRunnable(t, false);
                    }

                    App.showToast("撤销成功！");
                    // The window closes after a successful void. The re-enable line after this
                    // branch still runs on the closed window.
                    this.Close();
                }
                else
                {
                    // mTrans is replaced before parsing. A missing key, or a transDate shorter
                    // than 10 characters, throws; the error is shown and no mTrans is kept.
                    this.mTrans = new Transaction();
                    try
                    {
                        JObject jobj = JObject.Parse(response);

                        mTrans.setRowId(jobj.GetValue("rowId").ToString());
                        mTrans.setPayBill(jobj.GetValue("orderNo").ToString());
                        mTrans.setTransFlagName(jobj.GetValue("validFlag").ToString());
                        mTrans.setMerchName(jobj.GetValue("merchName").ToString());
                        mTrans.setShopName(jobj.GetValue("shopName").ToString());
                        // The stored code is PosPCaller.getCancelTrans applied to the reply's
                        // transCode. btnCancel_Click sends this converted value to cancelDeal.
                        mTrans.setTransCode(PosPCaller.getCancelTrans(jobj.GetValue("transCode").ToString()));
                        mTrans.setTransStateDesc(jobj.GetValue("transStateDesc").ToString());
                        if (string.IsNullOrEmpty(mTrans.getTransStateDesc()))
                        {
                            mTrans.setTransStateDesc("交易成功");
                        }

                        // The channel name is set first because setTransName on the next line
                        // reads it back through getChannelName.
                        mTrans.setChannelName(mTrans.replaceSubChannel(jobj.GetValue("channelName").ToString()));
                        mTrans.setTransName(mTrans.getChannelName(), jobj.GetValue("transName").ToString());
                        mTrans.setOutRefundNo(jobj.GetValue("outRefundNo").ToString());
                        mTrans.setCashbackTime(jobj.GetValue("cashbackTime").ToString());
                        mTrans.setReferNo(jobj.GetValue("refNum").ToString());
                        mTrans.setTraceNo(jobj.GetValue("traceNo").ToString());
                        mTrans.setBatchNo(jobj.GetValue("batchNo").ToString());
                        mTrans.setCardNo(jobj.GetValue("bankNo").ToString());
                        mTrans.setCouponNo(jobj.GetValue("couponCode").ToString());
                        mTrans.setCouponName(jobj.GetValue("actName").ToString());

                        // Each amount field is converted from the reply's text by
                        // getAmountFromCurrency before it is stored.
                        mTrans.setTransAmount(mTrans.getAmountFromCurrency(jobj.GetValue("totalFee").ToString()));
                        mTrans.setRealAmount(mTrans.getAmountFromCurrency(jobj.GetValue("payAmt").ToString()));
                        mTrans.setRefundAmount(mTrans.getAmountFromCurrency(jobj.GetValue("refundFee").ToString()));
                        mTrans.setCouponAmount(mTrans.getAmountFromCurrency(jobj.GetValue("couponAmt").ToString()));

                        // transDate holds date and time in one string: the first 10 characters
                        // become the date and the rest becomes the time. A 19-character value, for
                        // example, gives a 10-character date and a 9-character time.
                        mTrans.setTransDate(jobj.GetValue("transDate").ToString().Substring(0, 10));
                        mTrans.setTransTime(jobj.GetValue("transDate").ToString().Substring(10));

                        //重要的原始交易信息
                        mTrans.setTerminalId(jobj.GetValue("termCode").ToString());
                        mTrans.setActName(jobj.GetValue("actName").ToString());

                        mTrans.setActType(jobj.GetValue("actType").ToString());
                        mTrans.setOrigTermCode(jobj.GetValue("origTermCode").ToString());
                        mTrans.setOrigBatchNo(jobj.GetValue("origBatchNo").ToString());
                        mTrans.setReversalDate(jobj.GetValue("rowId").ToString());
                        mTrans.setOrigTransType(jobj.GetValue("origTransName").ToString());
                        mTrans.setOrigTraceNumber(jobj.GetValue("origTraceNo").ToString());
                        mTrans.setOrigDate(jobj.GetValue("origTransDate").ToString());
                        mTrans.setOrigRefNo(jobj.GetValue("origRefNum").ToString());

                        // ShowData runs only after every field is set, so each optional panel's
                        // test sees the final values.
                        ShowData();
                    }
                    catch (Exception ex)
                    {
                        // With mTrans null again, a later btnCancel_Click returns at its first
                        // check and sends nothing.
                        this.mTrans = null;
                        App.showToast("交易详情解析失败：" + ex.Message);
                    }
                }
            }
            else
            {
                // The response string itself is used as the toast message.
                App.showToast(response);
            }

            btnCancel.IsEnabled = true;
        }

        /// <summary>
        /// 打印交易详情
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            //重打印标志
            App.mPrinter.printRunnable(this.mTrans, true);
        }
    }
}
