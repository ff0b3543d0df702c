/*
 * Opens a window for one member, using a view model taken from the service container. The
 * constructor sets that view model as the data context and then assigns the member, so bindings
 * can read the user when the window loads.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using SqlSugar;
using System.Diagnostics.Tracing;
using System.Windows;
using System.Windows.Controls;

namespace GARTARIA
{
    /// <summary>
    /// Operate_ExpireWindow.xaml 的交互逻辑
    /// </summary>
    public partial class Operate_ExpireWindow : Window
    {
        readonly ViewModels.OperateExpireWindowModel operateExpireWindowModel = App.Current.Services.GetService<ViewModels.OperateExpireWindowModel>();

        public Operate_ExpireWindow(ViewModels.UserInfoModel userInfoModel)
        {
            InitializeComponent();
            DataContext = operateExpireWindowModel;
            operateExpireWindowModel.User = userInfoModel;
        }
    }
}
