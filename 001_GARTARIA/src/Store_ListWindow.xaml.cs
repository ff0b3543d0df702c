/*
 * Shows the store list; all its behaviour comes from a StoreListWindowModel, resolved from the
 * app's service container and set as DataContext after InitializeComponent.
 */
using GARTARIA.DatabaseModels;
using GARTARIA.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using NLog;
using SqlSugar;
using System.ComponentModel.DataAnnotations;
using System.Printing;
using System.Windows;
using System.Windows.Controls;

namespace GARTARIA
{
    // Store_ListWindow.xaml 的交互逻辑
    public partial class Store_ListWindow : Window
    {
        public Store_ListWindow()
        {
            InitializeComponent();
            this.DataContext = App.Current.Services.GetService<StoreListWindowModel>();
        }
    }
}
