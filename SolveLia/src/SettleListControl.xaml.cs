/*
 * Lists saved settlement records page by page, newest first, and opens a detail window for a
 * chosen record or for a new settlement. LoadData reads SettleData.txt in the application's base
 * folder into listSettle and works out the page count. ShowDataPage then copies one page of
 * listSettle, counting back from its end, into listSettlePage, the collection bound to the grid.
 * Window_Loaded runs both steps, and btnSettle_Click calls it again after showing the settlement
 * window, so the list and page one are rebuilt.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using NorvoVia.Sdk;
using NorvoVia.Sdk.Model;
using NorvoVia.Controls;

using Newtonsoft.Json.Linq;


namespace SolveLia
{
    /// <summary>
    /// SettleListControl.xaml 的交互逻辑
    /// </summary>
    public partial class SettleListControl : UserControl
    {
        /// <summary>
        /// Rows per page, used both for the page count and for slicing in ShowDataPage.
        /// </summary>
        private const int RECORD_COUNT_PER_PAGE = 5;

        public static string settleFileName = AppDomain.CurrentDomain.BaseDirectory + @"SettleData.txt";

        //全部交易记录
        int totalRecords;

        //当前记录序号
        int currentPage;

        //总页数
        int pageCount;

        //交易记录
        private Collection<Settle> listSettle;

        //该页查询的结果
        public ObservableCollection<Settle> listSettlePage { get; set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        public SettleListControl()
        {
            InitializeComponent();

            // ShowDataPage clears and refills this same collection rather than replacing it, so
            // the grid's ItemsSource keeps pointing at it.
            listSettlePage = new ObservableCollection<Settle>();
            this.listSettle = new Collection<Settle>();
            this.DataContext = this;
            dataGrid.ItemsSource = listSettlePage;
            dataGrid.DataContext = listSettlePage;
        }

        private void LoadData()
        {
            // Clearing first keeps a reload from adding the file's records a second time.
            listSettle.Clear();

            if (File.Exists(settleFileName))
            {
                using (StreamReader sr = new StreamReader(settleFileName))
                {
                    while (sr.Peek() > 0)
                    {
                        string line = sr.ReadLine();
                        // Lines of 20 characters or fewer are skipped, so blank lines never reach
                        // the Settle constructor.
                        if (line.Length > 20)
                        {
                            this.listSettle.Add(new Settle(line));
                        }
                    }
                    sr.Close();
                }
            }

            this.totalRecords = listSettle.Count;

            //计算总页码
            this.pageCount = this.totalRecords / RECORD_COUNT_PER_PAGE;
            //如果有多余的记录，也加入一页
            if (this.totalRecords % RECORD_COUNT_PER_PAGE > 0)
            {
                pageCount++;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadData();
            lblTitle.Content = "首页：" + App.mStringGaZhang;
            btnSettle.Content = App.mStringGaZhang + " (_J)";
            lblSerial.Content = "当前班次：" + App.mSettleSerial;

            ShowDataPage(1);
        }

        private void ShowDataPage(int p)
        {
            // Pages count back from the newest record. With 12 records and p = 2, currentPage is 1
            // and index is 11 - 5 = 6, so items 6 down to 2 are shown. For page 3, index is 1, so
            // only items 1 and 0 are shown before the loop stops at -1.
            currentPage = p - 1;
            int index = listSettle.Count - 1 - currentPage * RECORD_COUNT_PER_PAGE;
            listSettlePage.Clear();

            int count;
            for (count = 0; count < RECORD_COUNT_PER_PAGE; count++)
            {
                if (index - count < 0)
                {
                    break;
                }
                listSettlePage.Add(listSettle[index - count]);
            }
            // The page box is rewritten to the page shown, so it stays in step after a reload
            // returns to page 1.
            txtPage.Text = p.ToString();
            lblPage.Content = string.Format("每页{0}条，共{1}条，第{2}/{3}页", RECORD_COUNT_PER_PAGE, totalRecords, currentPage + 1, pageCount);
        }

        private void btnSettle_Click(object sender, RoutedEventArgs e)
        {
            App.ShowWindow(new SettleDetailsWindow(null));

            // Calling the load handler again rereads the file and returns to page 1, so a
            // settlement saved by that window shows first.
            Window_Loaded(null, null);
        }

        /// <summary>
        /// 跳页处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPage_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtPage.Text))
            {
                App.showToast("请指定要显示的页码！");
                return;
            }
            // Non-numeric text, like a number outside 1..pageCount, is ignored without a message.
            int p;
            if (int.TryParse(txtPage.Text, out p) && p <= pageCount && p > 0)
            {
                ShowDataPage(p);
            }
        }

        /// <summary>
        /// 查看交易详情
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click on a selected row opens details. The event is then marked
            // handled.
            if (sender is System.Windows.Controls.DataGridRow)
            {
                DataGridRow row = (DataGridRow)sender;
                if (row.IsSelected)
                {
                    Settle tx = row.Item as Settle;
                    App.ShowWindow(new SettleDetailsWindow(tx));
                    e.Handled = true;
                }
            }
        }

        private void dataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // If there is no current Settle, null is passed, which is the same argument
                // btnSettle_Click uses to open the window for a new settlement.
                Settle tx = dataGrid.CurrentItem as Settle;
                App.ShowWindow(new SettleDetailsWindow(tx));
                // Marking the key handled keeps the grid from also acting on the Enter key.
                e.Handled = true;
            }
        }
    }
}
