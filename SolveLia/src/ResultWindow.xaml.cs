/*
 * Shows a transaction's result text with its type name and icon, centered over the main window
 * once loaded; its single button closes it.
 */
using NorvoVia.Sdk.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Xceed.Wpf.Toolkit;

namespace SolveLia
{
    /// <summary>
    /// ResultWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ResultWindow : Window
    {
        public ResultWindow()
        {
             InitializeComponent();
             ShowSkin();
             // The caption comes from the shared constant, so Alt+G closes the window.
             btnReturn.Content = Const.ButtonClose;
        }

        public ResultWindow(String info, TransType t)
            : this()
        {
            // Without a type, the label and icon keep their XAML defaults.
            if (t != null)
            {
                this.lblType.Content = t.mStrName;
                this.imgType.Source = new BitmapImage(new Uri(App.iconPath + t.mStrIcon, UriKind.RelativeOrAbsolute));
            }
           
            lblInfo.Text = info;

        }

        private void ShowSkin()
        {
        }

        private void btnReturn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            App.SetFormPosition(this);
        }
    }
}
