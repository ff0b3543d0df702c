/*
 * Lists members to choose from. Clicking a row's Select button reads the member from that button's
 * Tag, raises OnSelectUserChanged with it, and closes with a true dialog result. Callers must
 * subscribe before showing the window to receive the choice.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using SqlSugar;
using System;
using System.Windows;
using System.Windows.Controls;

namespace GARTARIA
{
    /// <summary>
    /// Operate_InStoreListWindow.xaml 的交互逻辑
    /// </summary>
    public partial class Operate_InStoreListWindow : Window
    {
        readonly ViewModels.OperateInStoreListWindowModel operateInStoreListWindowModel = App.Current.Services.GetService<ViewModels.OperateInStoreListWindowModel>();

        public event EventHandler<SelectUserChangedEventArgs> OnSelectUserChanged = null!;

        public Operate_InStoreListWindow()
        {
            InitializeComponent();
            DataContext = operateInStoreListWindowModel;
        }

        private void Select_Click(object sender, RoutedEventArgs e)
        {
            // A sender that is not a Button, or a Tag of another type, gives null here, and that
            // null is passed on as User.
            var userInfoModel = (sender as Button)?.Tag as ViewModels.UserInfoModel;
            OnSelectUserChanged?.Invoke(this, new SelectUserChangedEventArgs
            {
                User = userInfoModel!,
            });
            // Setting DialogResult works only when the window was opened with ShowDialog; WPF
            // throws for a window shown non-modally.
            DialogResult = true;
            Close();
        }

    }

    public class SelectUserChangedEventArgs : EventArgs
    {
        public ViewModels.UserInfoModel User { get; set; } = null!;
    }
}
