/*
 * Opens the bookshelf list window, binding it to a new BookShelfListWindowModel resolved from the
 * application's service container when the window is constructed.
 */
using GARTARIA.ViewModels;

using Microsoft.Extensions.DependencyInjection;

using System.Windows;

namespace GARTARIA
{
    /// <summary>
    /// Book_ShelfWindow.xaml 的交互逻辑
    /// </summary>
    public partial class Book_ShelfWindow : Window
    {
        public Book_ShelfWindow()
        {
            InitializeComponent();
            DataContext = App.Current.Services.GetService<BookShelfListWindowModel>();
        }
    }
}
