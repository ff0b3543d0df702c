/*
 * Window for the pay report; the code-behind only loads the XAML and binds to
 * ReportsPayWindowModel from the service container, which supplies the data.
 */
using GARTARIA.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using System.Windows;
using System.Windows.Controls;

namespace GARTARIA
{
    /// <summary>
    /// Reports_PayWindow.xaml 的交互逻辑
    /// </summary>
    public partial class Reports_PayWindow : Window
    {
        public Reports_PayWindow()
        {
            InitializeComponent();
            this.DataContext = App.Current.Services.GetService<ReportsPayWindowModel>();
        }
    }
}
