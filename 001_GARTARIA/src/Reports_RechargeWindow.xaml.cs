/*
 * Window for the recharge report; the code-behind only loads the XAML and binds to
 * ReportsRechargeWindowModel from the service container, which supplies the data.
 */
using GARTARIA.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using System.Windows;
using System.Windows.Controls;

namespace GARTARIA
{
    /// <summary>
    /// Reports_RechargeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class Reports_RechargeWindow : Window
    {
        public Reports_RechargeWindow()
        {
            InitializeComponent();
            this.DataContext = App.Current.Services.GetService<ReportsRechargeWindowModel>();
        }
    }
}
