/*
 * Opens the stock list window with a new BookStockListWindowModel from the application's service
 * container as its DataContext, so each window instance gets its own model.
 */
using GARTARIA.ViewModels;

using Microsoft.Extensions.DependencyInjection;

using System.Windows;
using System.Windows.Controls;

namespace GARTARIA
{
    /// <summary>
    /// Book_StockListWindow.xaml 的交互逻辑
    /// </summary>
    public partial class Book_StockListWindow : Window
    {
        public Book_StockListWindow()
        {
            InitializeComponent();
            DataContext = App.Current.Services.GetService<BookStockListWindowModel>();
        }
    }
}
