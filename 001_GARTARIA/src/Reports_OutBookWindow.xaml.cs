/*
 * Window for the out-book report; the code-behind only loads the XAML and binds to
 * ReportsOutBookWindowModel from the service container, which supplies the data.
 */
using GARTARIA.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using System.Windows;
using System.Windows.Controls;

namespace GARTARIA
{
    /// <summary>
    /// Reports_OutBookWindow.xaml 的交互逻辑
    /// </summary>
    public partial class Reports_OutBookWindow : Window
    {
        public Reports_OutBookWindow()
        {
            InitializeComponent();
            this.DataContext = App.Current.Services.GetService<ReportsOutBookWindowModel>();
        }
    }
}
