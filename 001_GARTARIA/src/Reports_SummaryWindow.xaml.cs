/*
 * Window for the summary report; the code-behind only loads the XAML and binds to
 * ReportsSummaryWindowModel from the service container, which supplies the data.
 */
using GARTARIA.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using System.Windows;
using System.Windows.Controls;

namespace GARTARIA
{
    /// <summary>
    /// Reports_SummaryWindow.xaml 的交互逻辑
    /// </summary>
    public partial class Reports_SummaryWindow : Window
    {
        public Reports_SummaryWindow()
        {
            InitializeComponent();
            this.DataContext = App.Current.Services.GetService<ReportsSummaryWindowModel>();
        }
    }
}
