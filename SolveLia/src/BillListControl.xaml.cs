/*
 * Shows a paged list of transactions in a DataGrid and opens a detail window for the chosen row.
 * Search asks the SDK caller for one page, passing this control as the listener, and
 * onNorvoViaResponse parses the reply, appends rows and relabels the search button as either
 * load-more or re-search. In cancel mode the query always covers today only, and rows are dropped
 * when their trans code has no cancel mapping or their state text marks failure or pending
 * payment. ClearData must run before Search to restart at page one.
 */
using NorvoVia.Sdk;
using NorvoVia.Sdk.Model;
using NorvoVia.Sdk.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace SolveLia
{
    /// <summary>
    /// BillListControl.xaml 的交互逻辑
    /// </summary>
    public partial class BillListControl : UserControl, NorvoViaListener
    {
        /// <summary>
        /// Page size sent with every request; onNorvoViaResponse also multiplies it by the page
        /// number to decide whether more pages remain.
        /// </summary>
        private const int RECORD_COUNT_PER_PAGE = 30;
        /// <summary>
        /// Bound to the grid; rows are only appended by responses and only emptied by ClearData.
        /// </summary>
        public ObservableCollection<Transaction> listTransRecord { get; set; }
        private int totalRecords;                     // 总记录数
        /// <summary>
        /// Incremented by Search before each request, then overwritten with the page number the
        /// server reports.
        /// </summary>
        private int currentPage;                      // 当前页
        private const string sdf = "yyyy-MM-dd";
        /// <summary>
        /// yyyyMMdd turns a date into an integer whose numeric order matches calendar order, which
        /// CheckDateSelected relies on.
        /// </summary>
        private const string sdfNumber = "yyyyMMdd";

        /// <summary>
        /// The label doubles as state: btnSearch_Click compares the button content to it to decide
        /// whether to reset paging first.
        /// </summary>
        private const string strReSearch = "重新查询 (_C)";

        /// <summary>
        /// Cancel mode hides the date panel, so Search falls back to today's date for both ends of
        /// the range.
        /// </summary>
        public BillListControl(bool forCancel) : this()
        {
            this.isForCancel = forCancel;
            if (forCancel)
            {
                lblSelect.Visibility = Visibility.Visible;
                panelDate.Visibility = Visibility.Collapsed;
                lblTitle.Content = "首页：统一撤销";
            }
        }
        DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// The initializer is overwritten by the parameterless constructor, and the forCancel
        /// constructor sets it again after chaining to that one.
        /// </summary>
        private bool isForCancel = true;

        public BillListControl()
        {
            InitializeComponent();
            listTransRecord = new ObservableCollection<Transaction>();
            this.DataContext = this;
            dataGrid.ItemsSource = listTransRecord;
            dataGrid.DataContext = listTransRecord;
            isForCancel = false;
        }

        /// <summary>
        /// Resetting currentPage to 0 makes the next Search request page 1.
        /// </summary>
        void ClearData()
        {
            currentPage = 0;
            listTransRecord.Clear();
            totalRecords = 0;
            btnSearch.IsEnabled = true;
        }

        void Search()
        {
            // Stops once the loaded row count reaches the server total; an empty list always
            // passes so a first query can run.
            if (listTransRecord.Count > 0 && listTransRecord.Count >= totalRecords)
            {
                return;
            }

            // Disabled until onNorvoViaResponse re-enables it, so no second page request is sent
            // while one is pending.
            btnSearch.IsEnabled = false;
            currentPage++;
            string start = DateTime.Now.ToString(sdf);
            string end = DateTime.Now.ToString(sdf);
            if (false == isForCancel)
            {
                if (datePickerStart.SelectedDate != null)
                {
                    start = datePickerStart.SelectedDate.Value.ToString(sdf);
                }
                if (datePickerEnd.SelectedDate != null)
                {
                    end = datePickerEnd.SelectedDate.Value.ToString(sdf);
                }
            }

            App.ShowWaitingDialog(gridBusy, busyCtrl, "查询中....");
            // Operator and POS users, and cancel mode, query with type "3" and a key of point id
            // and POS id joined by ';'; other users query with type "1" and the wangdian uuid.
            if (PosPCaller.mUser.getUserType() == User.USER_TYPE_OPERATOR || PosPCaller.mUser.getUserType() == User.USER_TYPE_POS || isForCancel)
            {
                App.mNorvoViaCaller.getRealTimeTransAndCouponList(this, "3",
                        PosPCaller.mUser.getPointId() + ";" + PosPCaller.mUser.getPosId(), start, end, currentPage, RECORD_COUNT_PER_PAGE);
                return;
            }
            {
                App.mNorvoViaCaller.getRealTimeTransAndCouponList(this, "1",
                        PosPCaller.mUser.getWangdianUuid(), start, end, currentPage, RECORD_COUNT_PER_PAGE);

            }
        }

        //重新查询重置按钮点击事件
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // When the button shows the re-search label, paging is reset so results start again
            // from page 1 instead of being appended.
            if (btnSearch.Content as String == strReSearch)
            {
                ClearData();
            }
            Search();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //有任何显示时重新查询
            if (IsVisible == true)
            {
                // Runs each time the control is loaded while visible, so showing it again always
                // reloads from page 1.
                ClearData();
                Search();
            }
        }

        /// <summary>
        /// 双击跳转到详情页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DataGridRow row = sender as DataGridRow;
            // Only a selected row opens details, and marking the event handled stops further
            // processing of the double click.
            if (null != row && row.IsSelected)
            {
                string rowId = (row.Item as Transaction).rowId;
                App.ShowWindow(new BillDetailsWindow(rowId, isForCancel));
                e.Handled = true;
            }
        }

        /// <summary>
        /// 回车跳转到详情页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Uses the grid's current item, so Enter opens whichever row has focus; a null
                // item does nothing.
                Transaction current = dataGrid.CurrentItem as Transaction;
                if (null == current)
                {
                    return;
                }
                string rowId = current.rowId;
                App.ShowWindow(new BillDetailsWindow(rowId, isForCancel));
                // Marks the key handled so the DataGrid does not also act on Enter.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Listener callback for the page request; the waiting dialog is closed first whatever the
        /// outcome.
        /// </summary>
        public void onNorvoViaResponse(int command, int success, string response)
        {
            App.CloseWaitingDialog();
            if (success == PosPCaller.SUCCESS)
            {
                try
                {
                    JObject outerObject = JObject.Parse(response);
                    JArray jsontbody = JArray.Parse(outerObject.GetValue("dayTicketList").ToString());
                    // total and page come from the reply and drive both the early return in Search
                    // and the button label below.
                    totalRecords = Convert.ToInt32(outerObject.GetValue("total").ToString());
                    currentPage = Convert.ToInt32(outerObject.GetValue("page").ToString());
                    if (jsontbody.Count != 0 && null != jsontbody)
                    {
                        for (int i = 0; i < jsontbody.Count; ++i)
                        {
                            Transaction transaction = new Transaction();

                            // Cancel mode skips rows whose trans code has no cancel transaction
                            // and rows whose state text contains failure, error, unpaid, waiting
                            // or please-scan wording.
                            if (isForCancel)
                            {
                                string tranCode = jsontbody[i]["transCode"].ToString();
                                if (StringUtil.empty(PosPCaller.getCancelTrans(tranCode)))
                                {
                                    continue;
                                }
                                tranCode = jsontbody[i]["transStateDesc"].ToString();
                                if (tranCode.Contains("失败") || tranCode.Contains("错误") || tranCode.Contains("未支付")
                                    || tranCode.Contains("等待") || tranCode.Contains("请扫描"))
                                {
                                    continue;
                                }
                            }

                            // Amount in cents: "12.34" becomes 12.34 * 100 and Convert.ToInt64
                            // rounds to the nearest value, giving 1234 rather than truncating.
                            transaction.setTransAmount(Convert.ToInt64(Convert.ToDouble(jsontbody[i]["totalFee"].ToString()) * 100));//总费用															
                            transaction.setReferNo(jsontbody[i]["refNum"].ToString());     //交易参考号 
                            transaction.setPayBill(jsontbody[i]["orderNo"].ToString());    //交易订单号													
                            // If transdate has the form yyyy-MM-dd HH:mm:ss, Substring(5, 11)
                            // gives "MM-dd HH:mm" and Substring(10) gives " HH:mm:ss" with its
                            // leading space.
                            transaction.setTransDate(jsontbody[i]["transdate"].ToString().Substring(5, 11)); //交易日期									
                            transaction.setTransTime(jsontbody[i]["transdate"].ToString().Substring(10));   //交易时间
                            transaction.setChannelName(jsontbody[i]["channelName"].ToString());
                            transaction.setTransName(transaction.getChannelName(), jsontbody[i]["transName"].ToString());

                            transaction.setTransStateDesc(jsontbody[i]["transStateDesc"].ToString());
                            if (string.IsNullOrEmpty(transaction.getTransStateDesc()))
                            {
                                transaction.setTransStateDesc("交易成功");
                            }
                            transaction.setRowId(jsontbody[i]["rowId"].ToString()); //详情进入时所用

                            listTransRecord.Add(transaction);
                        }
                    }
                    // With total 75, page 2 gives 60 < 75 so more can be loaded; page 3 gives 90,
                    // so the button switches to re-search.
                    if (RECORD_COUNT_PER_PAGE * currentPage < totalRecords)
                    {
                        btnSearch.Content = isForCancel ? "加载更多 (_C)" : $"加载更多(_C)（{listTransRecord.Count}/{totalRecords}）";
                    }
                    else
                    {
                        btnSearch.Content = strReSearch;
                    }
                    this.btnSearch.IsEnabled = true;
                }
                catch (Exception)
                {
                }
            }
            else
            {
                App.showToast(response);
            }
            // Re-enabled on every path, including parse failures caught above and error replies
            // shown as a toast.
            this.btnSearch.IsEnabled = true;
        }

        /// <summary>
        /// Reverts the picker that was just changed when the range is invalid; if either picker has
        /// no date, reading Value throws, the exception is caught and true is returned.
        /// </summary>
        private bool CheckDateSelected(bool isStart)
        {
            try
            {
                long currentDay = Convert.ToInt64(DateTime.Now.ToString(sdfNumber));
                long startDay = Convert.ToInt64(datePickerStart.SelectedDate.Value.ToString(sdfNumber));
                long endDay = Convert.ToInt64(datePickerEnd.SelectedDate.Value.ToString(sdfNumber));
                if (isStart && startDay > endDay)
                {
                    App.showToast("起始日期不能大于结束日期！");
                    // Assigning SelectedDate raises the changed event again, which re-runs the
                    // check and clearing with the corrected value.
                    datePickerStart.SelectedDate = datePickerEnd.SelectedDate;
                    return false;
                }
                if (!isStart)
                {
                    // The end date is first capped at today, then checked against the start date.
                    if (endDay > currentDay)
                    {
                        App.showToast("结束日期不能大于当前日期！");
                        datePickerEnd.SelectedDate = DateTime.Now;
                        return false;
                    }
                    if (startDay > endDay)
                    {
                        App.showToast("结束日期不能小于起始日期！");
                        datePickerEnd.SelectedDate = datePickerStart.SelectedDate;
                        return false;
                    }
                }
            }
            catch (Exception)
            {
            }
            return true;
        }

        private void datePickerStart_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsVisible == true)
            {
                CheckDateSelected(true);
                // Any date change discards loaded rows and sets the re-search label, so the next
                // click queries the new range from page 1.
                ClearData();
                btnSearch.Content = strReSearch;
            }
        }

        private void datePickerEnd_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsVisible == true)
            {
                CheckDateSelected(false);
                ClearData();
                btnSearch.Content = strReSearch;
            }
        }

        // 在弹出窗口中显示时的关闭按钮
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes the hosting window when the control is shown inside a popup.
            Window.GetWindow(this).Close();
        }
    }
}
