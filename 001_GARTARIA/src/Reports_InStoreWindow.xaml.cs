/*
 * Window for the in-store report; the code-behind only loads the XAML and binds to
 * ReportsInStoreWindowModel from the service container, which supplies the data.
 */
using GARTARIA.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using System.Windows;
using System.Windows.Controls;

namespace GARTARIA
{
    /// <summary>
    /// Reports_InStoreWindow.xaml 的交互逻辑
    /// </summary>
    public partial class Reports_InStoreWindow : Window
    {
        public Reports_InStoreWindow()
        {
            InitializeComponent();
            this.DataContext = App.Current.Services.GetService<ReportsInStoreWindowModel>();
        }
    }
}
