/*
 * Opens the book list window, binding it to a new BookListWindowModel instance resolved from the
 * application's service container at construction.
 */
using GARTARIA.ViewModels;

using Microsoft.Extensions.DependencyInjection;

using System.Windows;

namespace GARTARIA
{
    /// <summary>
    /// Book_ListWindow.xaml 的交互逻辑
    /// </summary>
    public partial class Book_ListWindow : Window
    {
        public Book_ListWindow()
        {
            InitializeComponent();
            DataContext = App.Current.Services.GetService<BookListWindowModel>();
        }
    }
}
