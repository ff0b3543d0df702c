/*
 * Window for the register report; the code-behind only loads the XAML and binds to
 * ReportsRegisterWindowModel from the service container, which supplies the data.
 */
using GARTARIA.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using System.Windows;
using System.Windows.Controls;

namespace GARTARIA
{
    /// <summary>
    /// Reports_RegisterWindow.xaml 的交互逻辑
    /// </summary>
    public partial class Reports_RegisterWindow : Window
    {
        public Reports_RegisterWindow()
        {
            InitializeComponent();
            this.DataContext = App.Current.Services.GetService<ReportsRegisterWindowModel>();
        }
    }
}
