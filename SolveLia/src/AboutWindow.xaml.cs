/*
 * WPF window that loads its XAML layout and closes itself when its close-button click handler
 * runs.
 */
using Newtonsoft.Json;
using System.Windows;

namespace SolveLia
{
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
