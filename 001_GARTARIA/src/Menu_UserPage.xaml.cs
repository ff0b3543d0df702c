/*
 * Code-behind for the user menu page with four click handlers. Each handler opens a different
 * user-related list window as a modal dialog owned by the main window. The balance entry opens the
 * trade list window. ShowDialog blocks until the dialog closes, and no data passes between this
 * page and the dialogs.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace GARTARIA;

public partial class Menu_UserPage : Page
{
    public Menu_UserPage()
    {
        InitializeComponent();
    }

    private void User_List_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        User_ListWindow user_ListWindow = new()
        {
            Owner = App.Current.MainWindow
        };
        user_ListWindow.ShowDialog();
    }

    private void User_RentBook_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        User_RentListWindow user_RentBookWindow = new()
        {
            Owner = App.Current.MainWindow
        };
        user_RentBookWindow.ShowDialog();
    }

    private void User_Time_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        User_TimeListWindow user_TimeWindow = new()
        {
            Owner = App.Current.MainWindow
        };
        user_TimeWindow.ShowDialog();
    }

    private void User_Balance_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        User_TradeListWindow user_TradeListWindow = new()
        {
            Owner = App.Current.MainWindow
        };
        user_TradeListWindow.ShowDialog();
    }
}
