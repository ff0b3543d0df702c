/*
 * Opens the bookshelf edit window bound to a freshly resolved BookShelfEditWindowModel, seeding it
 * with the name of the shelf being edited.
 */
using GARTARIA.ViewModels;

using Microsoft.Extensions.DependencyInjection;

using System.Windows;
using System.Windows.Controls;

namespace GARTARIA
{
    /// <summary>
    /// BookShelf_EditWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BookShelf_EditWindow : Window
    {
        BookShelfEditWindowModel bookShelfEditWindowModel = App.Current.Services.GetService<BookShelfEditWindowModel>()!;
        public BookShelf_EditWindow(BookShelfInfoModel bookShelfInfoModel)
        {
            InitializeComponent();
            DataContext = bookShelfEditWindowModel;
            // A null model yields an empty EditBookShelfName, while Name on the next line stays
            // null.
            bookShelfEditWindowModel.EditBookShelfName = bookShelfInfoModel?.BookShelf ?? string.Empty;
            bookShelfEditWindowModel.Name = bookShelfInfoModel?.BookShelf;
        }
    }
}
