/*
 * Builds and prints a settlement summary for a time range, for either a new settlement or an
 * existing Settle record. On load it asks the SDK for transaction sums over that range. The
 * reply's dayTicketList rows fill the grid and add up into settle's total and count. The reprint
 * button is enabled only after that reply, and it prints the summary. For a new settlement it also
 * advances the persisted serial and start time and appends the record to the settlement file.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorvoVia.Sdk.Model;
using NorvoVia.Sdk;
using System.IO;
using Xceed.Wpf.Toolkit;
using System.Collections.ObjectModel;
using Newtonsoft.Json.Linq;
using System.Windows.Controls.Primitives;

namespace SolveLia
{
    /// <summary>
    /// Interaction logic for OrderDetailsWindow.xaml
    /// </summary>
    public partial class OrderDetailsWindow : Window, NorvoViaListener
    {
        /// <summary>
        /// The grid's item source. It is cleared and refilled on each successful reply.
        /// </summary>
        public ObservableCollection<SettleData> listSettleData { get; set; }
        Settle settle;
        decimal total;
        int totalCount;
        bool isNew = true;

        public OrderDetailsWindow()
        {
            InitializeComponent();
            this.listSettleData = new ObservableCollection<SettleData>();
            this.DataContext = this;
            dataGrid.ItemsSource = this.listSettleData;
            dataGrid.DataContext = listSettleData;
            ShowSkin();
        }
        public OrderDetailsWindow(Settle s)
            : this()
        {
            // A null Settle means a new settlement. It takes the current serial and runs from the
            // stored start time to now, with total "0.00" until the reply arrives.
            isNew = (s == null);
            settle = s;
            if (isNew)
            {
                settle = new Settle(){serial=App.mSettleSerial.ToString(),startTime=App.mSettleStartTime,endTime=DateTime.Now.ToString(App.formatDateTime),total="0.00"};
                btnReprint.Content = App.mStringGaZhang + " (_J)";
            }
            lblEndTime.Content = settle.endTime;
            lblSerial.Content = settle.serial;
            lblStartTime.Content = settle.startTime;
            
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            App.SetFormPosition(this);
            // Reprint stays disabled until a reply has filled the totals, so an empty summary is
            // never saved.
            btnReprint.IsEnabled = false;
            lblType.Content = App.mStringGaZhang;
            App.ShowWaitingDialog(gridBusy, busyCtrl, "查询中....");
            // Both stored time strings are parsed back and reformatted in the short format.
            // DateTime.Parse throws if a stored string cannot be parsed.
            DateTime dt = DateTime.Parse(settle.startTime);
            string startTime = dt.ToString(App.formatDateTimeShort);
            string endTime = DateTime.Parse(settle.endTime).ToString(App.formatDateTimeShort);
            // The terminal is identified as point id and pos id joined by ";".
            App.mNorvoViaCaller.getRealTimeTransSum(this, "3", PosPCaller.mUser.getPointId() + ";" + PosPCaller.mUser.getPosId(), startTime, endTime);
        }
        private void ShowSkin()
        {

        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void btnReprint_Click(object sender, RoutedEventArgs e)
        {
            if (App.mPrinter != null)
            {
                // !isNew is passed as the print flag, so it is true when reprinting an existing
                // settlement.
                App.mPrinter.printSettleRunnable(settle, this.listSettleData, !isNew, App.mStringGaZhang);
            }
            //保存结账信息
            if (isNew)
            {
                // The next settlement starts where this one ends. The serial is incremented and
                // both values are persisted before the record line is written.
                App.mSettleStartTime = settle.endTime;
                App.mSettleSerial++;
                App.WriteConfig(Const.SetleSerial, App.mSettleSerial.ToString());
                App.WriteConfig(Const.SetleStart, App.mSettleStartTime);
                using (FileStream fs = new FileStream(SettleListControl.settleFileName, FileMode.Append))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        // Record format is serial;start;end;count;total, and total is already
                        // currency-formatted by the reply handler.
                        sw.WriteLine(settle.serial + ";" + settle.startTime + ";" + settle.endTime + ";" + settle.totalCount + ";" + settle.total);
                        sw.Flush();
                        sw.Close();
                    }
                }
            }
            this.Close();
        }

        public void onNorvoViaResponse(int command, int success, String response)
        {

            App.CloseWaitingDialog();
            if (success == PosPCaller.SUCCESS)
            {
                try
                {
                    JObject jsonResult = JObject.Parse(response);
                    JArray obj = JArray.Parse(jsonResult.GetValue("dayTicketList").ToString());
                    int count = obj.Count();
                    listSettleData.Clear();
                    // Totals are reset so that a repeated reply does not add on top of earlier
                    // sums.
                    total = 0;
                    totalCount = 0;
                    for (int i = 0; i < count; ++i)
                    {
                        JObject jsonData = JObject.Parse(obj[i].ToString());
                        SettleData sd = new SettleData() { 
                            channelName=jsonData.GetValue("channelName").ToString(),
                            transName = jsonData.GetValue("transName").ToString(), 
                            count = jsonData.GetValue("transCount").ToString(),
                            total = jsonData.GetValue("amount_all").ToString() };
                        listSettleData.Add(sd);
                        // Two rows with amount_all "12.50" and "7.50" and transCount "2" and "1"
                        // give a total of 20.00 and a count of 3.
                        total += Convert.ToDecimal(sd.total);
                        totalCount += Convert.ToInt32(sd.count);

                    }
                    btnReprint.IsEnabled = true;
                    // The total is formatted as currency by the current culture, and that text is
                    // what gets printed and saved.
                    settle.total = string.Format("{0:C}", total);
                    settle.totalCount = totalCount.ToString();
                    lblCount.Content = settle.totalCount;
                    lblTotal.Content = settle.total;

                }
                catch (Exception)
                {
                }
            }
            else
            {
                // A failed query is reported in the result window, and reprint stays disabled.
                App.ShowResultWindow(success, response, null, this);
            }
        }
    }
}
