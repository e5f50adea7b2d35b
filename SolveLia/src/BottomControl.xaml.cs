/*
 * Fills the left tab list of one top-menu section with transaction types. The second constructor
 * walks that section's id list, looks each type up and adds a tab when it is permitted, numbering
 * access keys in the order tabs are added; AddTabItem picks the tab content by type id. When
 * nothing is added, the matching top tab is collapsed.
 */
using NorvoVia.Controls;
using NorvoVia.Sdk;
using NorvoVia.Sdk.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Xceed.Wpf.Toolkit;

namespace SolveLia
{
    /// <summary>
    /// BottomControl.xaml 的交互逻辑
    /// </summary>
    public partial class BottomControl : UserControl
    {

        /// <summary>
        /// Header prefixes indexed by WindowType and passed to the content controls; index 0 is
        /// home.
        /// </summary>
        private String[] TitleHead = new String[] { "首页：", "会员：",
        "兑券：", "银行卡：", "主扫：",
        "被扫：", "流水："
        };

        /// <summary>
        /// 跟顶部的菜单项对应
        /// </summary>
        public const int WINDOW_HOME = 0;
        public const int WINDOW_MEMBER = 1;
        public const int WINDOW_COUPON = 2;
        public const int WINDOW_CARD = 3;
        public const int WINDOW_SCAN = 4;
        public const int WINDOW_SCANNED = 5;

        public int WindowType{get;set;}

        public BottomControl()
        {
            InitializeComponent();
        }

        public BottomControl(int showType, TopTabItem tab):this()
        {
            // WindowType is set before the loop because AddTabItem reads it for the title prefix.
            WindowType = showType;
            bool result = false;
            int pos = 1; //跟菜单的访问快捷方式一致
            // pos grows only when a tab is added, so keys stay consecutive: with types A
            // permitted, B not and C permitted, A gets _1 and C gets _2. Ids with no matching type
            // are skipped.
            for (int i = 0; i < TransType.MENU_ARRAY[showType].Length; i++)
            {
                TransType t = PosPCaller.getTransTypeById(TransType.MENU_ARRAY[showType][i]);

                if (t != null)
                {
                    // PAY_SETTLE is added in the custom build even without permission.
                    if (t.mBoolPermitted || (t.mIntId == TransType.PAY_SETTLE && App.isVersionLordeto))
                    {
                        AddTabItem(t,pos);
                        result = true;
                        pos++;
                    }
                }
            }
            //没有对应的栏目就不显示tab
            if (result)
            {
                tab.Visibility = Visibility.Visible;
            }else{
                tab.Visibility = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// In the header, the underscore makes the following digit the tab's access key, e.g.
        /// "(_2)" is reached with Alt+2.
        /// </summary>
        private void AddTabItem(TransType t,int pos)
        {
            String icon = App.iconPath + t.mStrIcon;
            LeftTabItem newTab =
                new LeftTabItem()
                {
                    Header = t.mStrName + " (_"+ pos.ToString()  +")",
                    Height = 50,

                    Background =  new ImageBrush(new BitmapImage(new Uri(icon, UriKind.RelativeOrAbsolute)))
                    { Stretch = Stretch.UniformToFill },
                     Margin = new Thickness(0, 0, 0, 0)

                };
             // PAY_ALL_CANCEL shows the bill list, PAY_ALL_SEARCH a search, and PAY_SETTLE the
             // settlement list. Every other type gets money entry. In the custom build, PAY_SETTLE is labelled with the
             // shift-settlement wording instead of its own name.
             switch (t.mIntId){
                 case TransType.PAY_ALL_CANCEL:
                     newTab.Content = new BillListControl(true);
                     break;
                 case TransType.PAY_ALL_SEARCH:
                     newTab.Content = new SearchControl(t, TitleHead[WindowType] + t.mStrName);
                     break;
                 case TransType.PAY_SETTLE:
                     if (App.isVersionLordeto)
                     {
                         newTab.Header = App.mStringGaZhang + " (_" + pos.ToString() + ")";
                     }
                     newTab.Content = new SettleListControl();
                     break;
                default:
                     newTab.Content = new MoneyControl(TitleHead[WindowType], t,true);
                     break;
             }
           
            // Keeps the tab headers out of the Tab-key focus order.
            newTab.IsTabStop = false;
            tabLeft.Items.Add(newTab);
        }

       


    }
}
