/*
 * A WPF user control that takes an order number, sends it as a payment query through
 * App.mNorvoViaCaller and shows the outcome in a result window. btnSearch_Click checks the input,
 * shows a busy dialog, disables input and calls paySearch with this control as the listener. The
 * SDK then calls onNorvoViaResponse, which closes the dialog, re-enables input, parses the TLV
 * response into a Transaction and picks which result to show. The fields carry the transaction
 * type from construction, and the bill and parsed transaction from the click to the response.
 */
using NorvoVia;
using NorvoVia.Sdk;
using NorvoVia.Sdk.Model;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

namespace SolveLia
{
    /// <summary>
    /// SearchControl.xaml 的交互逻辑
    /// </summary>
    public partial class SearchControl : UserControl,NorvoViaListener
    {
        private String mStrBill;
        private Transaction mTransaction;
        private TransType mTransType;
        public SearchControl()
        {
            InitializeComponent();           
        }
        /// <summary>
        /// Title, icons and input tip come from the TransType, and each icon URI is App.iconPath
        /// joined directly to the type's file name.
        /// </summary>
        public SearchControl(TransType t,String title):this()
        {
            mTransType = t;
            lblTitle.Content = title;
            imgTitle.Source = new BitmapImage(new Uri(App.iconPath + t.mStrIcon, UriKind.RelativeOrAbsolute));
            imgTip.Source = new BitmapImage(new Uri(App.iconPath + t.mStrInputIcon, UriKind.RelativeOrAbsolute));
            lblTip.Content = t.mStrInputTip;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtData.Focus();
        }
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            mStrBill = txtData.Text;
            // The transaction type is set on the caller before validation, so rejected input still
            // sets it.
            App.mNorvoViaCaller.setTransType(mTransType.mIntId);
            // Only length is checked: "12345678" (8 characters) is rejected, while any text of 9
            // or more characters is sent.
            if (string.IsNullOrEmpty(mStrBill) ||mStrBill.Length < 9)
            {
               App.showToast("请输入正确的订单号！");
               txtData.Text = "";
               txtData.Focus();
               return;
            }

            App.ShowWaitingDialog(gridBusy, busyCtrl, "查询中....");

            // Input stays disabled until onNorvoViaResponse, so only one query is pending at a time.
            txtData.IsEnabled = false;
            btnSearch.IsEnabled = false;
            App.mNorvoViaCaller.paySearch(this, mTransType.mIntId, mTransType.mIntTransCodeSearch, mStrBill, "0");
            btnSearch.IsEnabled = false;
           
        }  

      
        public void onNorvoViaResponse(int command, int success, String response)
        {
            App.CloseWaitingDialog();

            this.btnSearch.IsEnabled = true;
            this.txtData.IsEnabled = true;
            this.txtData.Text = "";
            if (success == (int)ErrCode.NORVOVIA_SUCC)
            {
                // The transaction is built from the TLV list first, so an absent tag below leaves
                // its value from getBaseTransaction.
                List<Tlv> tlvs = TlvUtil.getTlvList(response);
                mTransaction = Transaction.getBaseTransaction(mTransType, tlvs);

                if (TlvUtil.getTlv(tlvs, (int)Tlv.tlv_tag.TLV_TAG_TRANSID) != null)
                {
                    // The bill number returned by the service replaces the typed one.
                    mStrBill = TlvUtil.getTlv(tlvs, (int)Tlv.tlv_tag.TLV_TAG_TRANSID).getValue();
                    mTransaction.setPayBill(mStrBill);
                }

                if (TlvUtil.getTlv(tlvs, (int)Tlv.tlv_tag.TLV_TAG_AMT) != null)
                {
                    // Convert.ToInt64 needs the amount tag to hold an integer string.
                    mTransaction.resetRealAmount(Convert.ToInt64(TlvUtil.getTlv(tlvs, (int)Tlv.tlv_tag.TLV_TAG_AMT).getValue()));
                }          

                // A result code of "Z1" turns a successful query into the waiting-for-payment
                // notice, and the parsed transaction is not shown.
                if (TlvUtil.getTlv(tlvs,(int)Tlv.tlv_tag.TLV_TAG_RESULT_CODE) != null && TlvUtil.getTlv(tlvs, (int)Tlv.tlv_tag.TLV_TAG_RESULT_CODE).getValue() == "Z1")
                {                    
                    App.ShowResultWindow((int)ErrCode.NORVOVIA_QUERY_WAITPAY, "等待支付中......", null, null);
                }
                else
                {
                    App.ShowResultWindow(success, response, mTransaction, null);
                }
            }
            else
            {
                // On failure, the raw response is shown with no transaction.
                App.ShowResultWindow(success, response, null, null);
            }
        }

        // 在弹出窗口中显示时的关闭按钮
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The whole hosting window closes, not only this control.
            Window.GetWindow(this).Close();
        }
    }
}
