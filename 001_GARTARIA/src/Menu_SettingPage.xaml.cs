/*
 * Code-behind for a settings page with three click handlers. Each handler opens a different list
 * window as a modal dialog owned by the application's main window. ShowDialog blocks the handler
 * until that dialog closes, and nothing is passed to or read back from the dialogs.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace GARTARIA;

public partial class Menu_SettingPage : Page
{
    public Menu_SettingPage()
    {
        InitializeComponent();
    }

    private void Setting_Account_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Setting Owner ties the dialog to the main window, so it stays above that window while
        // open.
        Account_ListWindow account_ListWindow = new()
        {
            Owner = App.Current.MainWindow
        };
        account_ListWindow.ShowDialog();
    }

    private void Setting_Store_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        Store_ListWindow store_ListWindow = new()
        {
            Owner = App.Current.MainWindow
        };
        store_ListWindow.ShowDialog();
    }

    private void Setting_Combo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        Combo_ListWindow combo_ListWindow = new()
        {
            Owner = App.Current.MainWindow
        };
        combo_ListWindow.ShowDialog();
    }
}
