/*
 * Shows a modal message box whose view model comes from the app's service container, and tells the
 * caller whether OK closed it. The constructor fills the view model's text and button visibility
 * before display. The helper sets the owner, shows the dialog, and turns a null dialog result into
 * false.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using SqlSugar;
using System.Windows;
using System.Windows.Controls;

namespace GARTARIA
{
    /// <summary>
    /// MessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageWindow : Window
    {
        readonly ViewModels.MessageWindowModel messageWindowModel = App.Current.Services.GetService<ViewModels.MessageWindowModel>();

        public MessageWindow(string msg, bool cancel = false)
        {
            InitializeComponent();
            DataContext = messageWindowModel;
            messageWindowModel.Message = msg;
            // Only one button set is visible: a true cancel shows the OK/Cancel pair and hides the
            // lone OK, and a false cancel does the reverse. Hidden still keeps each hidden
            // button's layout space.
            messageWindowModel.OkCancelVisibility = cancel ? Visibility.Visible : Visibility.Hidden;
            messageWindowModel.OkVisibility = !cancel ? Visibility.Visible : Visibility.Hidden;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }

    public static class MessageWindowHelper
    {
        public static bool Show(Window? owner, string msg, bool cancel = false)
        {
            // A null owner skips the dialog and returns false, the same result as Cancel.
            if (owner == null)
            {
                return false;
            }
            return new MessageWindow(msg, cancel)
            {
                Owner = owner,
            }.ShowDialog() ?? default;
        }
    }
}
