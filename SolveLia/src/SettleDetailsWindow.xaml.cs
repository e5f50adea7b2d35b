/*
 * Shows the transaction summary for one settlement period and can close a period that is still
 * open. Passing null to the constructor builds a new Settle from App's running serial and start
 * time, ending now; a given Settle is shown as it is. When the window loads, it asks the NorvoVia
 * caller for real-time totals over that span. onNorvoViaResponse then fills the grid, adds the
 * amounts and counts into the Settle, and enables the reprint button. That button prints the
 * Settle, and for a new period it also advances App's serial and start time, saves them, and
 * appends a record to the settle file.
 */
using NorvoVia.Sdk;
using NorvoVia.Sdk.Model;

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

using Newtonsoft.Json.Linq;
using System.IO;

namespace SolveLia
{
    /// <summary>
    /// Interaction logic for SettleDetailsWindow.xaml
    /// </summary>
    public partial class SettleDetailsWindow : Window, NorvoViaListener
    {
        /// <summary>
        /// Bound to the data grid and rebuilt on each successful response.
        /// </summary>
        public ObservableCollection<SettleData> listSettleData { get; set; }
        private Settle settle;
        private bool isNew = true;
        private decimal total;
        private int totalCount;
        public SettleDetailsWindow()
        {
            this.InitializeComponent();

            listSettleData = new ObservableCollection<SettleData>();
            this.DataContext = this;
            dataGrid.ItemsSource = listSettleData;
            dataGrid.DataContext = listSettleData;
            ShowSkin();
        }

        public SettleDetailsWindow(Settle s)
            : this()
        {
            // A null Settle marks a new period being closed, which changes the button label and
            // makes reprinting save the period's closing state.
            this.isNew = s == null;
            this.settle = s;
            if (isNew)
            {
                settle = new Settle()
                {
                    serial = (App.mSettleSerial).ToString(),
                    startTime = App.mSettleStartTime,
                    endTime = DateTime.Now.ToString(App.formatDateTime),
                    total = "0.00"
                };
                btnReprint.Content = App.mStringGaZhang + " (_J)";
            }
            lblEndTime.Content = settle.endTime;
            lblSerial.Content = settle.serial;
            lblStartTime.Content = settle.startTime;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            App.SetFormPosition(this);
            // Stays disabled until a successful response arrives, so nothing is printed or closed
            // before totals are known.
            btnReprint.IsEnabled = false;
            lblType.Content = App.mStringGaZhang;
            App.ShowWaitingDialog(gridBusy, busyCtrl, "查询中....");
            String startTime = "", endTime="";
            {
                // The stored time strings go through DateTime.Parse and are resent in the
                // App.formatDateTimeShort layout for the query.
                DateTime start = DateTime.Parse(settle.startTime);
                startTime = start.ToString(App.formatDateTimeShort);
                endTime = DateTime.Parse(settle.endTime).ToString(App.formatDateTimeShort);
            }
            // The window is its own listener, so the answer comes back through onNorvoViaResponse.
            // The third argument joins point id and pos id with a semicolon, e.g. "12;3".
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
                App.mPrinter.printSettleRunnable(settle, listSettleData, !this.isNew, App.mStringGaZhang);
            }
            // Only a new period moves the books forward: its end time becomes the next start and
            // the serial grows by one, both written to config.
            if (isNew)
            {
                App.mSettleStartTime = settle.endTime;
                App.mSettleSerial += 1;
                App.WriteConfig(Const.SetleSerial, App.mSettleSerial.ToString());
                App.WriteConfig(Const.SetleStart, App.mSettleStartTime);
                using (FileStream fs = new FileStream(SettleListControl.settleFileName, FileMode.Append))
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    // Appends one semicolon-separated line per closed period:
                    // serial;start;end;count;total, where total is the currency-formatted string.
                    sw.WriteLine(settle.serial + ";" + settle.startTime + ";" + settle.endTime + ";" + settle.totalCount + ";" + settle.total);
                    sw.Flush();
                    sw.Close();
                }
            }
            this.Close();
        }

        #region NorvoViaListener members
        public void onNorvoViaResponse(int command, Int32 success, String response)
        {
            // Closed before the result is checked, so the dialog also goes away on failure.
            App.CloseWaitingDialog();
            if (success == PosPCaller.SUCCESS)
            {
                try
                {
                    JObject o = JObject.Parse(response);
                    JArray data = JArray.Parse(o.GetValue("dayTicketList").ToString());
                    int length = data.Count();
                    // The sums are reset together with the list, so a repeated response does not
                    // add onto earlier figures.
                    listSettleData.Clear();
                    total = 0;
                    totalCount = 0;
                    for (int i = 0; i < length; i++)
                    {
                        // Each entry needs channelName, transCount, transName and amount_all. A
                        // missing key, or a count or amount that will not convert, throws and ends
                        // in the toast below.
                        JObject obj = JObject.Parse(data[i].ToString());
                        SettleData settleData = new SettleData
                        {
                            channelName = obj.GetValue("channelName").ToString(),
                            count = obj.GetValue("transCount").ToString(),
                            transName = obj.GetValue("transName").ToString(),
                            total = obj.GetValue("amount_all").ToString()
                        };
                        listSettleData.Add(settleData);
                        // E.g. rows with amount_all "10.50" and "4.50" and transCount "2" and "1"
                        // give total 15.00 and totalCount 3.
                        total += Convert.ToDecimal(settleData.total);
                        totalCount += Convert.ToInt32(settleData.count);
                    }
                    btnReprint.IsEnabled = true;
                    // Uses the current culture's currency format, so the saved and printed total
                    // carries its currency symbol.
                    settle.total = String.Format("{0:C}", total);
                    settle.totalCount = totalCount.ToString();
                    lblCount.Content = settle.totalCount;
                    lblTotal.Content = settle.total;
                }
                catch (Exception e)
                {
                    App.showToast(this, "统计数据解析失败：" + e.Message);
                }
            }
            else
            {
                // A failed call is passed, with its response text, to the shared result window.
                App.ShowResultWindow(success, response, null, this);
            }
        }
        #endregion
    }
}
