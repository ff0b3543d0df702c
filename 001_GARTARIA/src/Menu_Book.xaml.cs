/*
 * Book menu page in which each handler opens one book window (list, add, shelf or stock) as a
 * modal dialog owned by the application's main window. The handler does not return until that
 * dialog closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GARTARIA
{
    public partial class Menu_BookPage : Page
    {
        public Menu_BookPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The page keeps no reference to the window, so each click creates a new instance with
        /// fresh state.
        /// </summary>
        private void Book_List_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            new Book_ListWindow()
            {
                Owner = Application.Current.MainWindow
            }.ShowDialog();
        }
        private void Book_Add_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            new Book_AddWindow()
            {
                Owner = Application.Current.MainWindow
            }.ShowDialog();
        }

        private void Book_Shelf_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            new Book_ShelfWindow()
            {
                Owner = Application.Current.MainWindow
            }.ShowDialog();
        }

        private void Book_Stock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            new Book_StockListWindow()
            {
                Owner = Application.Current.MainWindow
            }.ShowDialog();
        }
    }
}
