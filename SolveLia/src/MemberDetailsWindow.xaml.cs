/*
 * Shows one payment transaction's details and can void it. It has two modes. Given a Transaction,
 * it draws it at once and prints a receipt when a printer is set. Given a row id, it asks the SDK
 * for the record, and onNorvoViaResponse parses the JSON reply into mTrans and then calls
 * ShowData. In void mode, btnCancel_Click checks the supervisor password and sends cancelDeal
 * built from mTrans. The reply comes back through the same onNorvoViaResponse, which builds the
 * void transaction from TLV data, prints it and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using NorvoVia.Sdk;
using NorvoVia.Sdk.Model;
using Xceed.Wpf.Toolkit;
using Newtonsoft.Json.Linq;

namespace SolveLia
{
    /// <summary>
    /// Interaction logic for MemberDetailsWindow.xaml
    /// </summary>
    public partial class MemberDetailsWindow : Window, NorvoViaListener
    {
        /// <summary>
        /// Both other constructors chain here, so the password-manager flag is read before either
        /// mode starts. A missing setting defaults to "1", which means enabled.
        /// </summary>
        public MemberDetailsWindow()
        {
            InitializeComponent();
            isPasswordManagerEnabled = App.ReadConfig(Const.PasswordManagerEnabled, "1") == "1";
            ShowSkin();
        }

        /// <summary>
        /// The transaction that is shown, printed and voided. The display constructor sets it
        /// directly, a lookup reply replaces it, and a failed parse resets it to null.
        /// </summary>
        Transaction mTrans;
        TransType mTransType;
        /// <summary>
        /// Window_Loaded uses this to choose between the void panel and the close and print
        /// buttons.
        /// </summary>
        bool isForCancel;
        bool isPasswordManagerEnabled;

        public MemberDetailsWindow(TransType t,Transaction trans):this()
        {
            
            // In display mode the return button becomes the close button, and the void panel stays
            // collapsed because isForCancel is false.
            btnReturn.Content = Const.ButtonClose;
            mTrans = trans;
            mTransType = t;
            isForCancel = false;
            // The receipt prints as soon as the window is built, with false as the flag. The print
            // button passes true instead.
            if (App.mPrinter != null)
            {
                App.mPrinter.printRunnable(mTrans, false);
            }
            ShowData();
        }

        /// <summary>
        /// Lookup mode. mTrans stays null until the query reply reaches onNorvoViaResponse, so
        /// nothing is drawn and the void has no data before then.
        /// </summary>
        public MemberDetailsWindow(string rowId,bool forCancel):this()
        {
            // The window passes itself as the listener, so the query reply arrives in
            // onNorvoViaResponse.
            App.mNorvoViaCaller.getTransAndCouponInfo(this, rowId);
            btnCancel.Content = Const.ButtonCancel;
            isForCancel = forCancel;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            App.SetFormPosition(this);
            // The void panel and the return button are exclusive. Print is offered only outside
            // void mode and only when a printer exists. The password panel is Hidden rather than
            // Collapsed, so it keeps its layout space.
            panelCancel.Visibility = isForCancel ? Visibility.Visible : Visibility.Collapsed;
            btnReturn.Visibility = !isForCancel ? Visibility.Visible : Visibility.Collapsed;
            btnPrint.Visibility = App.mPrinter == null || isForCancel ? Visibility.Collapsed : Visibility.Visible;
            panelPassword.Visibility = (isForCancel && isPasswordManagerEnabled) ? Visibility.Visible : Visibility.Hidden;
        }

        private void ShowSkin()
        {

        }

        private void btnReturn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The password is checked before the button is disabled, so a wrong entry leaves it
        /// clickable. Once past the check, it stays disabled until onNorvoViaResponse re-enables it
        /// after any reply.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        { //收银员撤销消费

            // Before the lookup reply is read there is nothing to void.
            if (mTrans == null)
            {
                return;
            }
            // When the password manager is disabled, this check is skipped and any click goes
            // straight to the void.
            if (isPasswordManagerEnabled && txtPass.Password != App.GetPasswordManager())
            {
                App.showToast("请先输入正确的主管密码！");
                return ;
            }
            btnCancel.IsEnabled = false;
            // Card, coupon and bill default to an empty string, so cancelDeal gets "" rather than
            // a null or empty value from mTrans.
            string cardNo = "";
            if (!string.IsNullOrEmpty(mTrans.getCardNo()))
            {
                cardNo = mTrans.getCardNo();
            }
            string couponNo = "";
            if (!string.IsNullOrEmpty(mTrans.getCouponNo()))
            {
                couponNo = mTrans.getCouponNo();
            }
            String traceNo = mTrans.getTraceNo();
            String referNo = mTrans.getReferNo();
            String strTransCode = mTrans.getTransCode();
            // The amount is turned into text with default formatting, not through
            // getTransMoneyString as on screen.
            String transAmount = String.Format("{0}", mTrans.getTransAmount());
            string bill = "";
            if (!string.IsNullOrEmpty(mTrans.getPayBill()))
            {
                bill = mTrans.getPayBill();
            }
            // The SDK caller's transaction type is switched to PAY_ALL_CANCEL before the void
            // request is sent.
            App.mNorvoViaCaller.setTransType(TransType.PAY_ALL_CANCEL);
            // This dialog is closed at the top of onNorvoViaResponse, whatever the reply.
            App.ShowWaitingDialog(gridBusy, busyCtrl, "撤销中....");
            App.mNorvoViaCaller.cancelDeal(this, transAmount, traceNo, referNo, strTransCode, bill, cardNo, couponNo);
        }


        /// <summary>
        /// 显示数据
        /// </summary>
        private void ShowData()
        {
            if (mTrans != null)
            {
                // Lookup mode never sets mTransType. In that case the label falls back to the
                // transaction's own name and no icon is loaded.
                if (mTransType != null)
                {
                    // The label joins the type's display name with the transaction's getTransReal
                    // text.
                    lblType.Content = mTransType.mStrName + mTrans.getTransReal();
                    imgType.Source = new BitmapImage(new Uri(App.iconPath + mTransType.mStrIcon, UriKind.RelativeOrAbsolute));
                }
                else
                {
                    lblType.Content = mTrans.getTransName();
                }
                // The original-transaction block appears only when an original reference number
                // exists, as for a voided or refunded sale.
                if (!string.IsNullOrEmpty(mTrans.getOrigRefNo()))
                {
                    panelOrig.Visibility = Visibility.Visible;
                    lblOrigRefer.Content = mTrans.getOrigRefNo();
                    lblOrigTrace.Content = mTrans.getOrigTraceNumber();
                    lblOrigDate.Content = mTrans.getOrigDate();
                }
                string strDesc = mTrans.getTransStateDesc();
                // An empty state description is shown as the success text.
                if (string.IsNullOrEmpty(strDesc))
                {
                    strDesc = "交易成功";
                }
                lblResult.Text = strDesc;
                lblTerm.Content = mTrans.getTerminalId();
                lblBatch.Content = mTrans.getBatchNo();
                lblTrace.Content = mTrans.getTraceNo();
                lblRefer.Content = mTrans.getReferNo();
                lblTime.Content = mTrans.getDateTimeLong(mTrans.getTransDate(), mTrans.getTransTime());
                lblAmount.Content = mTrans.getTransMoneyString(mTrans.getTransAmount());
                // Optional panels are only ever made visible here and never collapsed again.
                // Refund appears for a positive refund amount, and discount and real amount appear
                // together for a positive coupon amount.
                if (mTrans.getRefundAmount() > 0)
                {
                    panelRefundAmount.Visibility = Visibility.Visible;
                    lblRefundAmount.Content = mTrans.getTransMoneyString(mTrans.getRefundAmount());
                }
                if (mTrans.getCouponAmount() > 0)
                {
                    panelDiscount.Visibility = Visibility.Visible;
                    panelRealAmount.Visibility = Visibility.Visible;
                    lblDiscount.Content = mTrans.getTransMoneyString(mTrans.getCouponAmount());
                    lblRealAmount.Content = mTrans.getTransMoneyString(mTrans.getRealAmount());
                }
                if (!string.IsNullOrEmpty(mTrans.getPayBill()))
                {
                    panelBill.Visibility = Visibility.Visible;
                    lblBill.Content = mTrans.getPayBill();
                }
                if (!string.IsNullOrEmpty(mTrans.getCouponNo()))
                {
                    panelCouponNo.Visibility = Visibility.Visible;
                    lblCouponNo.Content = mTrans.getCouponNo();
                }
                if (!string.IsNullOrEmpty(mTrans.getCouponName()))
                {
                    panelCouponName.Visibility = Visibility.Visible;
                    lblCouponName.Content = mTrans.getCouponName();
                }
                if (!string.IsNullOrEmpty(mTrans.getCardNo()))
                {
                    panelCard.Visibility = Visibility.Visible;
                    lblCard.Content = mTrans.getCardNo();
                }
                lblRemark.Content = mTrans.getTransRemark();
            }

        }

        /// <summary>
        /// TRANS_ID_CANCEL_DEAL takes the void path; any other successful reply is parsed as the JSON
        /// transaction record. The waiting dialog is closed whatever the outcome.
        /// </summary>
        public void onNorvoViaResponse(int command, int success, String response)
        {

            // The dialog is closed first, so it does not stay open on failure or on a parse error.
            App.CloseWaitingDialog();
            if (success == PosPCaller.SUCCESS)
            {
                if (command == PosPCaller.TRANS_ID_CANCEL_DEAL)
                { //撤销
                    // A void reply is TLV data, not JSON. It becomes a PAY_ALL_CANCEL transaction,
                    // and the original sale's name, trace, reference, code, bill and date are then
                    // copied from mTrans so the receipt points back to the voided sale.
                    List<Tlv> tlvs = TlvUtil.getTlvList(response);
                    Transaction cancelTrans = Transaction.getBaseTransaction(PosPCaller.getTransTypeById(TransType.PAY_ALL_CANCEL), tlvs);
                    cancelTrans.setTransReal(mTrans.getTransName());
                    cancelTrans.setOrigTraceNumber(mTrans.getTraceNo());
                    cancelTrans.setOrigRefNo(mTrans.getReferNo());
                    cancelTrans.setOrigTransType(mTrans.getTransCode());
                    if (!string.IsNullOrEmpty(mTrans.getPayBill()))
                    {
                        cancelTrans.setPayBill(mTrans.getPayBill());
                    }
                    // The original date is stored as date, a space, then time.
                    cancelTrans.setOrigDate(mTrans.getTransDate() + " " + mTrans.getTransTime());

                    if (App.mPrinter != null)
                    {
                        App.mPrinter.printRunnable(cancelTrans, false);
                    }
                    App.showToast("撤销成功！");
                    // After a successful void the window closes, and the re-enable at the end
                    // still runs on the closing window.
                    this.Close();
                }
                else
                {
                    // Every key read below must be present. GetValue returns null for a missing
                    // key, so the ToString call throws. The catch shows the error, ShowData is
                    // skipped and no mTrans is kept.
                    mTrans = new Transaction();
                    try
                    {
                        JObject jsonResult = JObject.Parse(response);
                        mTrans.setRowId(jsonResult.GetValue("rowId").ToString());
                        mTrans.setPayBill(jsonResult.GetValue("orderNo").ToString());
                        mTrans.setTransFlagName(jsonResult.GetValue("validFlag").ToString());
                        mTrans.setMerchName(jsonResult.GetValue("merchName").ToString());
                        mTrans.setShopName(jsonResult.GetValue("shopName").ToString());
                        // The code is mapped through getCancelTrans, so the stored code is the one
                        // btnCancel_Click later sends as strTransCode.
                        mTrans.setTransCode(PosPCaller.getCancelTrans(jsonResult.GetValue("transCode").ToString()));
                        mTrans.setTransStateDesc(jsonResult.GetValue("transStateDesc").ToString());
                        if (string.IsNullOrEmpty(mTrans.getTransStateDesc()))
                        {
                            mTrans.setTransStateDesc("交易成功");
                        }
                        // The channel name is rewritten by replaceSubChannel first, and the
                        // transaction name is then built from that rewritten channel.
                        mTrans.setChannelName(mTrans.replaceSubChannel(jsonResult.GetValue("channelName").ToString()));
                        mTrans.setTransName(mTrans.getChannelName(), jsonResult.GetValue("transName").ToString());
                        mTrans.setOutRefundNo(jsonResult.GetValue("outRefundNo").ToString());
                        mTrans.setCashbackTime(jsonResult.GetValue("cashbackTime").ToString());
                        mTrans.setReferNo(jsonResult.GetValue("refNum").ToString());
                        mTrans.setTraceNo(jsonResult.GetValue("traceNo").ToString());
                        mTrans.setBatchNo(jsonResult.GetValue("batchNo").ToString());
                        mTrans.setCardNo(jsonResult.GetValue("bankNo").ToString());
                        mTrans.setCouponNo(jsonResult.GetValue("couponCode").ToString());
                        mTrans.setCouponName(jsonResult.GetValue("actName").ToString());
                        // All four amounts go through getAmountFromCurrency before they are
                        // stored.
                        mTrans.setTransAmount(mTrans.getAmountFromCurrency(jsonResult.GetValue("totalFee").ToString()));
                        mTrans.setRealAmount(mTrans.getAmountFromCurrency(jsonResult.GetValue("payAmt").ToString()));
                        mTrans.setRefundAmount(mTrans.getAmountFromCurrency(jsonResult.GetValue("refundFee").ToString()));
                        mTrans.setCouponAmount(mTrans.getAmountFromCurrency(jsonResult.GetValue("couponAmt").ToString()));
                        // One transDate value is split: the first 10 characters become the date
                        // and the rest becomes the time. A 19-character value gives a 10-character
                        // date and a 9-character time part. A value shorter than 10 characters
                        // throws, and the catch handles it.
                        mTrans.setTransDate(jsonResult.GetValue("transDate").ToString().Substring(0, 10));
                        mTrans.setTransTime(jsonResult.GetValue("transDate").ToString().Substring(10));
                        mTrans.setTerminalId(jsonResult.GetValue("termCode").ToString());
                        // actName fills both the coupon name above and the activity name here.
                        mTrans.setActName(jsonResult.GetValue("actName").ToString());
                        mTrans.setActType(jsonResult.GetValue("actType").ToString());
                        mTrans.setOrigTermCode(jsonResult.GetValue("origTermCode").ToString());
                        mTrans.setOrigBatchNo(jsonResult.GetValue("origBatchNo").ToString());
                        mTrans.setReversalDate(jsonResult.GetValue("rowId").ToString());
                        mTrans.setOrigTransType(jsonResult.GetValue("origTransName").ToString());
                        mTrans.setOrigTraceNumber(jsonResult.GetValue("origTraceNo").ToString());
                        mTrans.setOrigDate(jsonResult.GetValue("origTransDate").ToString());
                        mTrans.setOrigRefNo(jsonResult.GetValue("origRefNum").ToString());
                        ShowData();

                    }
                    catch (Exception ex)
                    {
                        // Clearing mTrans makes btnCancel_Click return early, so no void can be
                        // sent from a partly parsed record.
                        mTrans = null;
                        App.showToast("交易详情解析失败：" + ex.Message);
                    }
                }
            }
            else
            {
                // On failure the SDK response text itself is shown to the user.
                App.showToast(response);
            }
            // Reached after every reply, success or failure, except when an exception escapes the
            // void path above.
            btnCancel.IsEnabled = true;
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            App.mPrinter.printRunnable(mTrans, true);
        }
    }
}
