/*
 * Page code-behind that sends each member operation button to a modal dialog owned by the main
 * window. When a dialog returns true, the handler refreshes the shared MenuWorkPageModel through
 * QueryUserAsync or QueryDataAsync. The model is resolved once from the service container and
 * serves both as the page's DataContext and as the source of the currently loaded User. Handlers
 * that need a member first compare User.Id with Guid.Empty and, if no member is loaded, move focus
 * to icBox. The entry and exit handlers look up UserTimes rows with a null OTime for the session's
 * store before opening their dialogs, and the lending and return handlers loop so several
 * operations can be done in a row.
 */
using GARTARIA.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace GARTARIA
{
    /// <summary>
    /// Menu_Work_Page.xaml 的交互逻辑
    /// </summary>
    public partial class Menu_Work_Page : Page
    {
        /// <summary>
        /// Resolved once per page instance; this same object is bound as DataContext and read by
        /// every handler, so its User and SearchKey are the state shared between the bindings and
        /// the click handlers.
        /// </summary>
        private readonly MenuWorkPageModel menuWorkPageModel = App.Current.Services.GetService<MenuWorkPageModel>()!;

        public Menu_Work_Page()
        {
            this.InitializeComponent();

            DataContext = menuWorkPageModel;
        }

        private async void Edit_Click(object sender, RoutedEventArgs e)
        {
            // The row's member travels in the Button's Tag; a member whose Id is Guid.Empty counts
            // as no member, and the edit dialog is not opened.
            UserInfoModel data = (sender as Button)?.Tag as UserInfoModel;
            if (data!.Id == Guid.Empty)
            {
                return;
            }
            if (new User_AddWindow(data) { Owner = Application.Current.MainWindow }.ShowDialog() == true)
            {
                await menuWorkPageModel.QueryUserAsync();
            }
        }

        private async void User_AddClick(object sender, RoutedEventArgs e)
        {
            // Opened without a member, so the dialog works on a new one; the list is queried again
            // only when the dialog reports true.
            if (new User_AddWindow() { Owner = Application.Current.MainWindow }.ShowDialog() == true)
            {
                await menuWorkPageModel.QueryUserAsync();
            }
        }

        private async void Operate_RechargeClick(object sender, RoutedEventArgs e)
        {
            // Guid.Empty means no member is loaded yet; focusing icBox sends the operator back to
            // enter or scan one first.
            if (menuWorkPageModel.User.Id == Guid.Empty)
            {
                _ = icBox.Focus();
                return;
            }

            // Recharge and expire dialogs act on the model's current User rather than a row Tag,
            // so they need a member loaded through the search box.
            if (new Operate_RechargeWindow(menuWorkPageModel.User) { Owner = Application.Current.MainWindow }.ShowDialog() == true)
            {
                await menuWorkPageModel.QueryUserAsync();
            }
        }

        private async void Operate_ExpireClick(object sender, RoutedEventArgs e)
        {
            if (menuWorkPageModel.User.Id == Guid.Empty)
            {
                _ = icBox.Focus();
                return;
            }

            if (new Operate_ExpireWindow(menuWorkPageModel.User) { Owner = Application.Current.MainWindow }.ShowDialog() == true)
            {
                await menuWorkPageModel.QueryUserAsync();
            }
        }

        private async void Operate_OutBookClick(object sender, RoutedEventArgs e)
        {
            if (menuWorkPageModel.User.Id == Guid.Empty)
            {
                _ = icBox.Focus();
                return;
            }

            // The dialog is reopened after each confirmed lending so several can be done in a row;
            // a false or null result ends the loop.
            bool? result = false;

            //  加入循环支持
            do
            {
                Operate_OutBookWindow window = new(menuWorkPageModel.User)
                {
                    Owner = Application.Current.MainWindow
                };

                result = window.ShowDialog();

                //  重显示
                if (result == true)
                {
                    // This refresh finishes before the next window is built from the model's User.
                    await menuWorkPageModel.QueryDataAsync();
                }

            } while (result == true);

        }

        private async void Operate_InStoreClick(object sender, RoutedEventArgs e)
        {
            if (menuWorkPageModel.User.Id == Guid.Empty)
            {
                _ = icBox.Focus();
                return;
            }

            using (SqlSugarClient sqlSugarClient = SqlSugarClientHelper.NewSqlSugarClient())
            {
                // A row for this member and store with a null OTime is an entry with no exit yet;
                // if one exists the member is already inside, and a second entry is refused.
                if (await sqlSugarClient.Queryable<DatabaseModels.UserTimes>().Where(d => d.StoreId == App.Session.StoreId).Where(d => d.UserId == menuWorkPageModel.User.Id).FirstAsync(d => d.OTime == null) is not null)
                {
                    MessageWindowHelper.Show(App.Current.MainWindow, "该会员已进场，请勿重复操作！", false);
                    return;
                }
            }

            if (new Operate_InStoreWindow(menuWorkPageModel.User) { Owner = Application.Current.MainWindow }.ShowDialog() == true)
            {
                await menuWorkPageModel.QueryDataAsync();
            }
        }

        private async void Operate_OutStoreClick(object sender, RoutedEventArgs e)
        {
            if (menuWorkPageModel.User.Id == Guid.Empty)
            {
                //  无用户信息
                using (SqlSugarClient sqlSugarClient = SqlSugarClientHelper.NewSqlSugarClient())
                {
                    // With no member loaded, this checks whether anyone in this store has an open
                    // entry; if nobody does, there is nothing to exit and focus returns to icBox.
                    if (!await sqlSugarClient.Queryable<DatabaseModels.UserTimes>().Where(d => d.StoreId == App.Session.StoreId).Where(d => d.OTime == null).AnyAsync())
                    {
                        _ = icBox.Focus();
                        return;
                    }
                }

                //  无用户信息但需要离场的会员不为空，打开已进场用户列表进行筛选
                Operate_InStoreListWindow window = new()
                {
                    Owner = Application.Current.MainWindow
                };
                //  选中用户后进行替换
                window.OnSelectUserChanged += async (s, r) =>
                {
                    // Picking a member in the list loads it into the search box and into the
                    // model, so the open-entry lookup below uses the chosen User.Id.
                    icBox.Text = r.User?.IC;
                    menuWorkPageModel.SearchKey = r.User?.IC;
                    menuWorkPageModel.User = r.User;

                    await menuWorkPageModel.QueryDataAsync();
                };

                // Any result other than true cancels the exit, even if a member was already picked
                // and loaded.
                if (window.ShowDialog() != true)
                {
                    _ = icBox.Focus();
                    return;
                }
            }

            //  有用户信息
            DatabaseModels.UserTimes userTime;
            using (SqlSugarClient sqlSugarClient = SqlSugarClientHelper.NewSqlSugarClient())
            {
                // Fetches the member's open entry in this store; that row is passed to the exit
                // dialog together with the member.
                userTime = await sqlSugarClient.Queryable<DatabaseModels.UserTimes>().
                                                       Where(d => d.StoreId == App.Session.StoreId).
                                                       Where(d => d.UserId == menuWorkPageModel.User.Id).
                                                       FirstAsync(d => d.OTime == null)!;

                //  无记录，不能执行离场操作
                if (userTime is null)
                {
                    MessageWindowHelper.Show(Application.Current.MainWindow, "该会员无进场记录，无需离场操作！", false);
                    return;
                }
            }

            if (new Operate_OutStoreWindow(menuWorkPageModel.User, userTime) { Owner = Application.Current.MainWindow }.ShowDialog() == true)
            {
                await menuWorkPageModel.QueryUserAsync();
            }
        }

        private async void Operate_InBookClick(object sender, RoutedEventArgs e)
        {
            if (menuWorkPageModel.User.Id == Guid.Empty)
            {
                _ = icBox.Focus();
                return;
            }

            bool? okFlag = false;               //  确认且借书记录多于一条时重开，否则任何结果均退出
            List<ViewModels.UserRentInfoModel> list;
            do
            {
                using (SqlSugarClient sqlSugarClient = SqlSugarClientHelper.NewSqlSugarClient())
                {
                    // Loads the member's unreturned rentals (null RTime) in this store, joined
                    // with book, account and member details for the return dialog; the query runs
                    // again on each pass, so the list reflects earlier returns.
                    list = await sqlSugarClient.Queryable<DatabaseModels.UserRents>()
                        .LeftJoin<DatabaseModels.Books>((s, b) => s.BookId == b.Id)
                        .LeftJoin<DatabaseModels.Accounts>((s, b, a) => s.AccountId == a.Id)
                        .LeftJoin<DatabaseModels.Users>((s, b, a, u) => s.UserId == u.Id)
                        .Where((s, b, a, u) => b.StoreId == App.Session.StoreId)
                        .Where((s, b, a, u) => s.UserId == menuWorkPageModel.User.Id)
                        .Where((s, b, a, u) => s.RTime == null)
                        .Select((s, b, a, u) => new ViewModels.UserRentInfoModel
                        {
                            Id = s.Id,
                            Account = a.Account,
                            AccountId = s.AccountId,
                            BookId = s.BookId,
                            BookISBN = b.ISBN,
                            BookName = b.Name,
                            Count = s.Count,
                            LTime = s.LTime,
                            Note = s.Note,
                            UserId = s.UserId,
                            Amount = s.Amount,
                            EAmount = s.EAmount,
                            ERTime = s.ERTime,
                            RTime = s.RTime,
                            UserIC = u.IC,
                            UserName = u.Name
                        })
                        .ToListAsync();

                    // An empty list ends the handler at once, including on a later pass of the
                    // loop.
                    if (list.Count == 0)
                    {
                        //  未查询到借书记录
                        MessageWindowHelper.Show(App.Current.MainWindow, "没有查到借书记录！", false);
                        return;
                    }
                }

                Operate_InBookWindow window = new(menuWorkPageModel.User, list)
                {
                    Owner = Application.Current.MainWindow
                };

                // The loop repeats only when this result is true and the list shown had more than
                // one rental; with a single rental, a confirmed return does not reopen the dialog.
                okFlag = window.ShowDialog();

                //  确认时刷新会员信息
                if (okFlag == true)
                {
                    await menuWorkPageModel.QueryUserAsync();
                }
            } while (okFlag == true && list.Count > 1);
        }
    }
}
