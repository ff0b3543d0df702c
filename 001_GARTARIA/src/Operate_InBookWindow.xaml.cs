/*
 * Prepares a window for one member and that member's rental records. The records are copied into
 * an observable collection for binding. The search key starts as the first record's ISBN, and the
 * sell flag comes from the caller.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using SqlSugar;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GARTARIA
{
    /// <summary>
    /// Operate_InBookWindow.xaml 的交互逻辑
    /// </summary>
    public partial class Operate_InBookWindow : Window
    {
        readonly ViewModels.OperateInBookWindowModel operateInBookWindowModel = App.Current.Services.GetService<ViewModels.OperateInBookWindowModel>();

        public Operate_InBookWindow(ViewModels.UserInfoModel userInfoModel, IList<ViewModels.UserRentInfoModel> userRentInfoModels, bool isSell = false)
        {
            InitializeComponent();
            DataContext = operateInBookWindowModel;
            operateInBookWindowModel.User = userInfoModel;
            operateInBookWindowModel.UserRents = new ObservableCollection<ViewModels.UserRentInfoModel>(userRentInfoModels);
            // An empty record list leaves the search key null instead of throwing.
            operateInBookWindowModel.SearchKey = userRentInfoModels.FirstOrDefault()?.BookISBN;
            // IsSellEnabled is always the opposite of IsSell. A caller passing true gets IsSell
            // set and IsSellEnabled false, while the default gives the reverse.
            operateInBookWindowModel.IsSell = isSell;
            operateInBookWindowModel.IsSellEnabled = !isSell;
        }
    }
}
