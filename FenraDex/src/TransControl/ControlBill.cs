/*
 * Shows the details of one payment transaction and, in cancel mode, cancels it. Three constructors
 * set up the state: a bare one, one taking a just-finished Transaction with its TransType (printed
 * at once), and one taking a stored row id plus a cancel flag. On Load, a held transaction is
 * shown right away; otherwise a waiting dialog opens and Program.mNorvoViaCaller queries the
 * record by row id. This control is the listener, so the query reply arrives in
 * onNorvoViaResponse, which parses the JSON into mTrans and calls ShowData. The cancel reply
 * arrives there too, and is turned into a cancellation slip that is printed before the parent form
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorvoVia.Sdk;
using NorvoVia.Sdk.Model;
using Newtonsoft.Json.Linq;
using FenraDex.Controls;

namespace FenraDex.TransControl
{
    public partial class ControlBill:UserControl,NorvoViaListener
    {
        /// <summary>
        /// The record that is shown, reprinted and cancelled. It is set by the second constructor
        /// or rebuilt from the query reply. After a parse failure it is null, which makes a cancel
        /// click do nothing.
        /// </summary>
        Transaction mTrans;
        /// <summary>
        /// Only the second constructor sets this. When it is null, ShowData titles the panel with
        /// the transaction's own name and keeps the designer's default icon.
        /// </summary>
        TransType mTransType;
        /// <summary>
        /// When true, the confirm button starts a cancellation instead of closing the form, the
        /// password row may be shown, and reprint stays hidden.
        /// </summary>
        private bool isForCancel;
        /// <summary>
        /// Only the exact config value "1" enables the password check. A missing key defaults to
        /// "1", while "0" or "true" disable it.
        /// </summary>
        private bool isPasswordManagerEnabled;

        /// <summary>
        /// Set only by the row-id constructor. Load passes it to the query when mTrans is null.
        /// </summary>
        private String strRowId;

        /// <summary>
        /// Leaves mTrans, mTransType and strRowId unset and isForCancel false.
        /// </summary>
        public ControlBill()
            : base()
        {
            this.InitializeComponent();

            isPasswordManagerEnabled = Program.ReadConfig(Const.PasswordManagerEnabled, "1") == "1";
            ShowSkin();
        }

        /// <summary>
        /// Shows a transaction the caller already holds. No query is made because mTrans is
        /// non-null by Load time.
        /// </summary>
        public ControlBill(TransType t,Transaction  trans)
        {
            this.InitializeComponent();

            isPasswordManagerEnabled = Program.ReadConfig(Const.PasswordManagerEnabled, "1") == "1";
            ShowSkin();
            
            // With isForCancel false, this button just closes the form.
            btnReturn.Text = Const.ButtonClose;
            mTrans = trans;
            mTransType = t;
            isForCancel = false;

            // Printing starts during construction, before the control is shown. With no printer,
            // nothing prints and Load keeps btnPrint hidden.
            if (Program.mPrinter != null)
            {
                Program.mPrinter.printRunnable(mTrans, false);
            }

        }

        /// <summary>
        /// mTrans stays null here, so Load fetches the record by rowId before anything can be shown
        /// or cancelled.
        /// </summary>
        public ControlBill(String rowId, bool forCancel)
            : base()
        {
            this.InitializeComponent();
            isPasswordManagerEnabled = Program.ReadConfig(Const.PasswordManagerEnabled, "1") == "1";
            ShowSkin();
   
            isForCancel = forCancel;
            strRowId = rowId;
        }

        /// <summary>
        /// Every constructor calls this, but its body is empty.
        /// </summary>
        private void ShowSkin()
        {

        }

        /// <summary>
        /// Load also makes this button the parent form's CancelButton, so Escape lands here as
        /// well.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            ParentForm.Close();
        }

        /// <summary>
        /// Load makes this the parent form's AcceptButton, so Enter triggers it too. Outside cancel
        /// mode it only closes the form.
        /// </summary>
        private void btnReturn_Click(object sender, EventArgs e)
        {
            if (!isForCancel)
            {
                this.ParentForm.Close();
                return;
            }

            // mTrans is null while the query is still pending or after its reply failed to parse.
            if (mTrans == null)
            {
                return;
            }

            // The whole entered text, at most 6 characters, must equal the manager password. The
            // box is cleared whenever the control's visibility changes.
            if (isPasswordManagerEnabled && (txtPass.Text != FormStart.GetPasswordManager()))
            {
                Program.showToast("请先输入正确的主管密码！", this.ParentForm);
                return;
            }

            // Disabling the button stops a second cancel request while one is pending.
            // onNorvoViaResponse enables it again whatever the outcome.
            btnReturn.Enabled = false;

            // A missing card or coupon number is sent as an empty string, not null.
            String cardno = "";
            if (!string.IsNullOrEmpty(mTrans.getCardNo()))
            {
                cardno = mTrans.getCardNo();
            }

                String couponNo = "";
                if (!string.IsNullOrEmpty(mTrans.getCouponNo()))
                {
                    couponNo = mTrans.getCouponNo(); 
                }
            
                String oldVoucherNo = mTrans.getTraceNo();
                String oldReferenceNo = mTrans.getReferNo();
                String oldTransCode = mTrans.getTransCode();
            // The amount is sent in the default string form of whatever getTransAmount returns.
            String oldAmount = String.Format("{0}", mTrans.getTransAmount());
            String oldOrderNo = "";
            if (!string.IsNullOrEmpty(mTrans.getPayBill()))
            {
                oldOrderNo = mTrans.getPayBill(); 
            }

           
            // The caller's transaction type is set before cancelDeal, so the request is made as
            // PAY_ALL_CANCEL.
            Program.mNorvoViaCaller.setTransType(TransType.PAY_ALL_CANCEL);
            // onNorvoViaResponse closes this dialog as its first step.
            Program.ShowWaitingDialog(this, "撤销中....", true, 125);
            Program.mNorvoViaCaller.cancelDeal(this, oldAmount, oldVoucherNo, oldReferenceNo, oldTransCode, oldOrderNo, cardno, couponNo);
        }

        /// <summary>
        /// One callback serves both the row-id query and the cancel request; command tells them
        /// apart.
        /// </summary>
        public void onNorvoViaResponse(int command, int success, String response)
        {
            Program.CloseWaitingDialog();

            if (success == PosPCaller.SUCCESS)
            {
                // TRANS_ID_CANCEL_DEAL builds and prints the cancellation slip. Every other successful
                // command is parsed as the JSON transaction record.
                if (command == PosPCaller.TRANS_ID_CANCEL_DEAL)
                {
                    
                    // The cancel reply is a TLV string, not JSON like the query reply.
                    List<Tlv> tlvs = TlvUtil.getTlvList(response);
                    Transaction trans = Transaction.getBaseTransaction(PosPCaller.getTransTypeById(TransType.PAY_ALL_CANCEL), tlvs);
                    trans.setTransReal(mTrans.getTransName());
                    // The original trace, reference number and code are copied into the orig
                    // fields, so the slip names the transaction it reverses.
                    trans.setOrigTraceNumber(mTrans.getTraceNo());
                    trans.setOrigRefNo(mTrans.getReferNo());
                    trans.setOrigTransType(mTrans.getTransCode());

                    if (!string.IsNullOrEmpty(mTrans.getPayBill()))
                    {
                        trans.setPayBill(mTrans.getPayBill());
                    }
                    // The original date and time are joined with one space between them.
                    trans.setOrigDate(mTrans.getTransDate() + " " + mTrans.getTransTime());
                    
                    if (Program.mPrinter != null)
                    {
                        Program.mPrinter.printRunnable(trans, false);
                    }

                     Program.showToast("撤销成功！",this.ParentForm);
                     ParentForm.Close();

                }
                else
                {
                    // A fresh object replaces the held record, so no fields of an earlier
                    // transaction carry over into the parsed one.
                    mTrans = new Transaction();
                    try
                    {
                        JObject jo = JObject.Parse(response);

                        mTrans.setRowId(jo.GetValue("rowId").ToString());

                        mTrans.setPayBill(jo.GetValue("orderNo").ToString());
                        mTrans.setTransFlagName(jo.GetValue("validFlag").ToString());
                        mTrans.setMerchName(jo.GetValue("merchName").ToString());
                        mTrans.setShopName(jo.GetValue("shopName").ToString());

                        // The code is stored after getCancelTrans maps it. A later cancel sends
                        // this mapped value as oldTransCode.
                        mTrans.setTransCode(PosPCaller.getCancelTrans(jo.GetValue("transCode").ToString()));

                        mTrans.setTransStateDesc(jo.GetValue("transStateDesc").ToString());
                        // An empty state description becomes the success text, the same default
                        // ShowData applies.
                        if (string.IsNullOrEmpty(mTrans.getTransStateDesc())) { 
                            mTrans.setTransStateDesc("交易成功");
                        }

                        // The channel name is normalised first because setTransName receives it as
                        // its first argument.
                        mTrans.setChannelName(mTrans.replaceSubChannel(jo.GetValue("channelName").ToString()));
                        mTrans.setTransName(mTrans.getChannelName(), jo.GetValue("transName").ToString());
                        mTrans.setOutRefundNo(jo.GetValue("outRefundNo").ToString());
                        mTrans.setCashbackTime(jo.GetValue("cashbackTime").ToString());

                        mTrans.setReferNo(jo.GetValue("refNum").ToString());
                        mTrans.setTraceNo(jo.GetValue("traceNo").ToString());
                        mTrans.setBatchNo(jo.GetValue("batchNo").ToString());
                        mTrans.setCardNo(jo.GetValue("bankNo").ToString());
                        mTrans.setCouponNo(jo.GetValue("couponCode").ToString());
                        mTrans.setCouponName(jo.GetValue("actName").ToString());

                        // Each amount string goes through getAmountFromCurrency. ShowData then
                        // compares the coupon and refund amounts with zero to choose rows.
                        mTrans.setTransAmount(mTrans.getAmountFromCurrency(jo.GetValue("totalFee").ToString()));
                        mTrans.setRealAmount(mTrans.getAmountFromCurrency(jo.GetValue("payAmt").ToString()));
                        mTrans.setRefundAmount(mTrans.getAmountFromCurrency(jo.GetValue("refundFee").ToString()));
                        mTrans.setCouponAmount(mTrans.getAmountFromCurrency(jo.GetValue("couponAmt").ToString()));

                        // The first 10 characters of transDate are the date and the rest is the
                        // time, so a 16-character value gives a 10-character date and a
                        // 6-character time. A value shorter than 10 characters, or any missing
                        // key, throws inside this try, and then ShowData is not called and no
                        // record is kept to cancel.
                        mTrans.setTransDate(jo.GetValue("transDate").ToString().Substring(0,10));
                        mTrans.setTransTime(jo.GetValue("transDate").ToString().Substring(10));

                        mTrans.setTerminalId(jo.GetValue("termCode").ToString());
                        mTrans.setActName(jo.GetValue("actName").ToString());
                        mTrans.setActType(jo.GetValue("actType").ToString());
                        mTrans.setOrigTermCode(jo.GetValue("origTermCode").ToString());
                        mTrans.setOrigBatchNo(jo.GetValue("origBatchNo").ToString());

                        mTrans.setReversalDate(jo.GetValue("rowId").ToString());
                        mTrans.setOrigTransType(jo.GetValue("origTransName").ToString());
                        mTrans.setOrigTraceNumber(jo.GetValue("origTraceNo").ToString());
                        mTrans.setOrigDate(jo.GetValue("origTransDate").ToString());
                        mTrans.setOrigRefNo(jo.GetValue("origRefNum").ToString());

                        ShowData();
                    }
                    catch (Exception e)
                    {
                        // With mTrans null, ShowData was never reached, the buttons stay disabled
                        // until the line below, and a cancel click then returns early.
                        mTrans = null;
                        Program.showToast("交易详情解析失败：" + e.Message, this.ParentForm);
                    }
                }
            }
            else
            {
                // On failure, the response text itself is the message shown.
                Program.showToast(response,this.ParentForm);
            }

            // This runs after every reply, including a failed cancel, so the user can try again.
            btnReturn.Enabled = true;
        }
    
        /// <summary>
        /// Passes true where the constructor passes false. The button is visible only with a
        /// printer and outside cancel mode, and enabled only after ShowData.
        /// </summary>
        private void btnPrint_Click(object sender, EventArgs e)
        {
            Program.mPrinter.printRunnable(mTrans, true);
        }


        private void ControlBill_Load(object sender,EventArgs  e)
        {

            // For the rowId constructor the record is queried asynchronously, and ShowData runs
            // from onNorvoViaResponse.
            if (mTrans == null)
            {
               Program.ShowWaitingDialog(this, "查询中....", true, 125);
               Program.mNorvoViaCaller.getTransAndCouponInfo(this, strRowId);
            }
            else
            {
                 ShowData();
            }

            // The password row appears only when the cancel mode and the config switch are both
            // on.
            if (isForCancel) {

                btnReturn.Text = Const.ButtonCancel;
                if (isPasswordManagerEnabled)
                {
                    labelManager.Visible = true;
                    txtPass.Visible = true;
                }
            }

           
            btnPrint.Visible = Program.mPrinter != null && !isForCancel;

            // Load needs ParentForm to be non-null. Enter maps to the return button and Escape to
            // the close button.
            ParentForm.AcceptButton = btnReturn;
            ParentForm.CancelButton = btnClose;
        }


        /// <summary>
        /// 显示交易信息
        /// </summary>
        private void ShowData()
        {
            // Rows start 10 pixels below the icon. Each ShowLine or ShowData call moves top down
            // by reference, so rows stack in call order.
            int top = imgType.Bottom+10;

            if (mTrans != null)
            {

                if (mTransType != null)
                {
                    lblType.Text = mTransType.mStrName + mTrans.getTransReal();
                    // The resource name is the icon file name without ".png". If no such resource
                    // is found, the cast yields null.
                    imgType.BackgroundImage = Properties.Resources.ResourceManager.GetObject(mTransType.mStrIcon.Replace(".png", "")) as Image; 
                }
                else {
                    lblType.Text = mTrans.getTransName();
                }

                // Divider lines span the parent form's width, not the panel's.
                ControlDataPanel.ShowLine(panelContent,ParentForm.Width,0, ref top);

                String strRes = mTrans.getTransStateDesc();
                if (string.IsNullOrEmpty(strRes))
                {
                    strRes = "交易成功"; 
                }

                ControlDataPanel.ShowData(panelContent, "交易结果：", strRes, ref top,true);
                ControlDataPanel.ShowData(panelContent, "终端编号：", mTrans.getTerminalId(), ref top, false);
                ControlDataPanel.ShowData(panelContent, "批次号：", mTrans.getBatchNo(), ref top, false);
                ControlDataPanel.ShowData(panelContent, "凭证号：", mTrans.getTraceNo(), ref top, false);
                ControlDataPanel.ShowData(panelContent, "参考号：", mTrans.getReferNo(), ref top, false);

                // Optional rows are added only when their value is non-empty. For example, with no
                // order number, the time row moves up into its place.
                if (!string.IsNullOrEmpty(mTrans.getPayBill()))
                {
                    ControlDataPanel.ShowData(panelContent, "订单号：", mTrans.getPayBill(), ref top, false);
                }

                ControlDataPanel.ShowData(panelContent, "交易时间：", mTrans.getDateTimeLong(mTrans.getTransDate(),mTrans.getTransTime()), ref top, false);

                if (!string.IsNullOrEmpty(mTrans.getCouponNo()))
                {
                    ControlDataPanel.ShowData(panelContent, "承兑串码：", mTrans.getCouponNo(), ref top, false);
                }
                if (!string.IsNullOrEmpty(mTrans.getCouponName()))
                {
                    ControlDataPanel.ShowData(panelContent, "券名称：", mTrans.getCouponName(), ref top, false);
                }

                if (!string.IsNullOrEmpty(mTrans.getCardNo()))
                {
                    ControlDataPanel.ShowData(panelContent, "银行卡号：", mTrans.getCardNo(), ref top, false);
                }

                ControlDataPanel.ShowLine(panelContent, ParentForm.Width, 0, ref top);

                ControlDataPanel.ShowData(panelContent, "消费金额：", mTrans.getTransMoneyString(mTrans.getTransAmount()), ref top, false);
                // The discount and paid-amount rows appear only when the coupon amount is above
                // zero.
                if (mTrans.getCouponAmount() > 0)
                {
                    ControlDataPanel.ShowData(panelContent, "优惠金额：", mTrans.getTransMoneyString(mTrans.getCouponAmount()), ref top, false);
                    ControlDataPanel.ShowData(panelContent, "实付金额：", mTrans.getTransMoneyString(mTrans.getRealAmount()), ref top, false);
                }

                if (mTrans.getRefundAmount() > 0)
                {
                    ControlDataPanel.ShowData(panelContent, "退货金额：", mTrans.getTransMoneyString(mTrans.getRefundAmount()), ref top, false);
                }

                if (!string.IsNullOrEmpty(mTrans.getTransRemark()))
                {
                    ControlDataPanel.ShowLine(panelContent, ParentForm.Width, 0, ref top);
                    ControlDataPanel.ShowData(panelContent, "备注：", mTrans.getTransRemark(), ref top, false);
                }

                // The original-transaction block depends only on the original reference number
                // being present.
                if (!string.IsNullOrEmpty(mTrans.getOrigRefNo()))
                {
                    ControlDataPanel.ShowLine(panelContent, ParentForm.Width, 0, ref top);
                    ControlDataPanel.ShowData(panelContent, "原凭证号：", mTrans.getOrigTraceNumber(), ref top, false);
                    ControlDataPanel.ShowData(panelContent, "原参考号：", mTrans.getOrigRefNo(), ref top, false);
                    ControlDataPanel.ShowData(panelContent, "原交易时间：", mTrans.getOrigDate(), ref top, false);
                }
                
                ControlDataPanel.ShowLine(panelContent, ParentForm.Width, 0, ref top);

                // The print and return buttons stay disabled from the designer until a record has
                // actually been drawn.
                btnPrint.Enabled = true;
                btnReturn.Enabled = true;
            }
        }

    
        private void ControlBill_VisibleChanged(object sender, EventArgs e)
        {
            
            // The password is wiped each time the control is shown or hidden, so an earlier entry
            // never carries over.
            txtPass.Text = "";
        }

        
    }

    
}
