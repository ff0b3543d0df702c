/*
 * Records a member's entry into the current store. The constructor binds the view model, assigns
 * the member and sets the entry time to now. On load, the window installs a command that switches
 * between maximized and normal size. The submit handler reads the member again from the database.
 * Inside one transaction it then inserts a time record with no exit time and an operation log row,
 * and commits both rows or rolls both back.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using SqlSugar;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xaml;

namespace GARTARIA
{
    /// <summary>
    /// Operate_InStoreWindow.xaml 的交互逻辑
    /// </summary>
    public partial class Operate_InStoreWindow : Window
    {
        readonly ViewModels.OperateInStoreWindowModel operateInStoreWindowModel = App.Current.Services.GetService<ViewModels.OperateInStoreWindowModel>();


        public Operate_InStoreWindow(ViewModels.UserInfoModel userInfoModel)
        {
            InitializeComponent();
            DataContext = operateInStoreWindowModel;
            operateInStoreWindowModel.User = userInfoModel;
            // The entry time starts at the current clock but can be edited. The submit handler
            // reads whatever ITime is bound when it runs, both for the time record and for the log
            // text.
            operateInStoreWindowModel.ITime = DateTime.Now;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //大小切换命令绑定
            operateInStoreWindowModel.WindowSizeCommand = new RelayCommand(() =>
            {
                if (WindowState == WindowState.Maximized)
                {
                    WindowState = WindowState.Normal;
                }
                else
                {
                    WindowState = WindowState.Maximized;
                }
            });
        }

        private async void Operate_InStoreClick(object sender, RoutedEventArgs e)
        {
            using (var db = SqlSugarClientHelper.NewSqlSugarClient())
            {
                // The member is read again by Id before the transaction opens, and this row's Id
                // is the key for both inserts.
                var user = await db.Queryable<DatabaseModels.Users>().FirstAsync(d => d.Id == operateInStoreWindowModel.User.Id);
                try
                {
                    //开启事务
                    db.BeginTran();

                    //1.插入进场时间
                    await db.Insertable(new DatabaseModels.UserTimes
                    {
                        AccountId = App.Session.AccountId,
                        StoreId = App.Session.StoreId!.Value,
                        Id = Guid.NewGuid(),
                        UserId = user.Id,
                        ITime = operateInStoreWindowModel.ITime,
                        Note = operateInStoreWindowModel.Note,
                        OTime = null,
                    }).ExecuteCommandAsync();

                    //2.插入记录
                    await db.Insertable(new DatabaseModels.UserOperates
                    {
                        Id = Guid.NewGuid(),
                        UserId = user.Id,
                        StoreId = App.Session.StoreId!.Value,
                        AccountId = App.Session.AccountId,
                        Count = 1,
                        Desc = $"会员进场（{operateInStoreWindowModel.ITime:yyyy-MM-dd HH:mm}）",
                        Operate = "进场",
                        OTime = DateTime.Now,
                        Amount = 0.00m,
                    }).ExecuteCommandAsync();

                    //提交事务
                    db.CommitTran();
                }
                catch (Exception ex)
                {
                    //回滚
                    db.RollbackTran();
                    // A failure in either insert rolls back both, logs the exception and shows an
                    // error. The handler then returns and leaves the window open so the user can
                    // try again.
                    NLog.LogManager.GetCurrentClassLogger().Error(ex);
                    MessageWindowHelper.Show(this, "操作失败，请稍后再试！");
                    return;
                }
            }
            // Success is reported only after the using block has disposed the client. The true
            // dialog result then tells the opener that the entry was saved.
            MessageWindowHelper.Show(this, "进场成功！");
            DialogResult = true;
            Close();
        }
    }
}
