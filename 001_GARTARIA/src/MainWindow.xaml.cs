/*
 * Shell window that runs the signed-in session. It shows a modal login when it loads and again on
 * logout, closes itself if no session results, and then fills the bound MainWindowModel from
 * App.Session. After a login it routes by App.Expire, sending the frame to the system page when
 * the service has expired and to the work page otherwise. Sidebar clicks either navigate the frame
 * or open modal windows owned by the main window. A one-minute timer starts after the first
 * successful login, refreshes store statistics from the database and stops when the window closes.
 */
using System.Windows;
using GARTARIA.ViewModels;
using GARTARIA.DatabaseModels;
using SqlSugar;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Extensions.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Linq;

namespace GARTARIA
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Resolved from the service container when the window is constructed; this one instance is
        /// the DataContext and receives every login and refresh update.
        /// </summary>
        private readonly MainWindowModel mainWindowModel = App.Current.Services.GetService<MainWindowModel>()!;
        /// <summary>
        /// Fires every minute and starts only after login, so the login values stay on screen until
        /// the first refresh a minute later.
        /// </summary>
        private readonly DispatcherTimer dispatcherTimer = new DispatcherTimer() { Interval = new TimeSpan(0, 1, 0) };

        public MainWindow()
        {
            InitializeComponent();
            this.DataContext = mainWindowModel;
            // The command toggles this window's state between Maximized and Normal, so it is
            // created here, where the window is available, and handed to the bound model.
            mainWindowModel.WindowSizeCommand = new RelayCommand(() =>
            {
                this.WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
            });
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The Tick handler is attached only here; logout calls Login again without
            // re-subscribing, so each tick runs the refresh once.
            dispatcherTimer.Tick += DispatcherTimer_Tick;
            Login();
        }

        /// <summary>
        /// async void because it is an event handler; the three queries run one after another on a
        /// new client that is disposed when the method ends.
        /// </summary>
        private async void DispatcherTimer_Tick(object? sender, EventArgs e)
        {
            // Any database error is swallowed. Values already assigned in this tick stay, and the
            // next tick tries again.
            try
            {
                // Skips the refresh while no session or store is set, for example while the login
                // dialog has cleared App.Session.
                if (App.Session?.StoreId == null) return;
                using var db = SqlSugarClientHelper.NewSqlSugarClient();
                mainWindowModel.StoreName = await db.Queryable<Stores>().Where(d => d.Id == App.Session.StoreId).Select(d => d.Name).FirstAsync();
                // Counts this store's UserTimes rows whose OTime is still null.
                mainWindowModel.StoreUserCount = await db.Queryable<UserTimes>().Where(d => d.StoreId == App.Session.StoreId).Where(d => d.OTime == null).CountAsync();
                // Sums Count over rentals that have no RTime, joined to Books so that only this
                // store's books count. For example, two open rentals with counts 1 and 3 give 4.
                mainWindowModel.OutStoreBookCount = await db.Queryable<UserRents>().LeftJoin<Books>((d, b) => d.BookId == b.Id).Where((d, b) => b.StoreId == App.Session.StoreId).Where((d, b) => d.RTime == null).SumAsync((d, b) => d.Count);
                // Set only after all three queries succeed, so the shown time marks the last
                // refresh in which every query worked.
                mainWindowModel.UpdateTimeTip = $"更新时间：{DateTime.Now.ToString("HH:mm")}";
            }
            catch { }
        }

        private void Menu_Books_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ContentFrame.Navigate(new Menu_BookPage());
        }

        private void Menu_Users_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ContentFrame.Navigate(new Menu_UserPage());
        }

        /// <summary>
        /// Logging out re-runs the whole login dialog, and if no one logs in, Login closes the
        /// window. After a new login the frame is routed by App.Expire: to the system page if
        /// expired, otherwise to the work page.
        /// </summary>
        private void LoginOut_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Login();
            if (App.Expire < DateTime.Today)
            {
                MessageWindowHelper.Show(this, $"服务已于{App.Expire.ToString("yyyy年MM月dd日到期")}{Environment.NewLine}请联系服务商进行续费操作。");
                ContentFrame.Navigate(new Menu_SystemPage());
                return;
            }
            ContentFrame.Navigate(new Menu_Work_Page());
        }

        /// <summary>
        /// Shared by startup and logout: it clears the session, shows the login dialog modally, and
        /// treats a session that is still null afterwards as a cancelled login.
        /// </summary>
        private void Login()
        {
            // Clearing first lets the check after ShowDialog tell whether the dialog set a new
            // session.
            App.Session = null;
            new LoginWindow()
            {
                Owner = this
            }.ShowDialog();
            if (App.Session == null)
            {
                // The return stops the model updates below, which all need a session.
                this.Close();
                return;
            }
            // Shows the expiry notices and does the first navigation for the new session.
            this.ProcessMessage();
            mainWindowModel.Account = App.Session.Account;
            mainWindowModel.StoreName = App.Session.StoreName;
            mainWindowModel.ProcessVersion = App.ProcessVersion;
            // The store switch is shown only for role 1 accounts when App.Version is above 0; in
            // every other case it is collapsed.
            mainWindowModel.StoreSwitchVisibility = App.Session.AccountRole == 1 && App.Version > 0 ? Visibility : Visibility.Collapsed;
            // Starts the timer only on the first successful login; later logins leave the running
            // timer as it is.
            if (!dispatcherTimer.IsEnabled)
            {
                dispatcherTimer.Start();
            }
        }

        /// <summary>
        /// Compares App.Expire with today. A date already past shows an expired notice and opens
        /// the system page. A date within the next 14 days shows a renewal warning and still opens
        /// the work page. For example, if today is the 1st, an expiry on the 10th warns but one on
        /// the 20th does not.
        /// </summary>
        private void ProcessMessage()
        {
            if (App.Expire < DateTime.Today)
            {
                MessageWindowHelper.Show(this, $"服务已于{App.Expire.ToString("yyyy年MM月dd日到期")}{Environment.NewLine}请联系服务商进行续费操作。");
                ContentFrame.Navigate(new Menu_SystemPage());
                return;
            }
            if (App.Expire < DateTime.Today.AddDays(14))
            {
                MessageWindowHelper.Show(this, $"服务将于{App.Expire.ToString("yyyy年MM月dd日到期")}{Environment.NewLine}请联系服务商进行续费操作。");
            }
            ContentFrame.Navigate(new Menu_Work_Page());
        }

        private void Menu_Systems_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ContentFrame.Navigate(new Menu_SystemPage());
        }

        /// <summary>
        /// Opens the store switch dialog; only a true result updates the shown store name and
        /// routes the frame again by expiry.
        /// </summary>
        private void StoreSwitch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var result = new StoreSwitchWindow()
            {
                Owner = this
            }.ShowDialog();
            if (result == true)
            {
                mainWindowModel.StoreName = App.Session?.StoreName;
                if (App.Expire < DateTime.Today)
                {
                    MessageWindowHelper.Show(this, $"服务已于{App.Expire.ToString("yyyy年MM月dd日到期")}{Environment.NewLine}请联系服务商进行续费操作。");
                    ContentFrame.Navigate(new Menu_SystemPage());
                    return;
                }
                ContentFrame.Navigate(new Menu_Work_Page());
            }
        }

        /// <summary>
        /// Drops the previous journal entry after each navigation, so the frame keeps no back
        /// history.
        /// </summary>
        private void ContentFrame_LoadCompleted(object sender, NavigationEventArgs e)
        {
            if (ContentFrame.CanGoBack)
            {
                ContentFrame.RemoveBackEntry();
            }
        }

        /// <summary>
        /// Copies every change to the search box into BookSearchKey; a sender that is not a TextBox
        /// gives null.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            mainWindowModel.BookSearchKey = (sender as TextBox)?.Text;
        }

        private void Menu_Works_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (App.Expire < DateTime.Today)
            {
                MessageWindowHelper.Show(this, $"服务已于{App.Expire.ToString("yyyy年MM月dd日到期")}{Environment.NewLine}请联系服务商进行续费操作。");
                ContentFrame.Navigate(new Menu_SystemPage());
                return;
            }
            ContentFrame.Navigate(new Menu_Work_Page());
        }

        /// <summary>
        /// Shortcut that opens the book list as a modal dialog owned by the application's main
        /// window.
        /// </summary>
        private void Short_BookList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            new Book_ListWindow()
            {
                Owner = Application.Current.MainWindow
            }.ShowDialog();
        }

        private void Short_UserList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            new User_ListWindow()
            {
                Owner = Application.Current.MainWindow
            }.ShowDialog();
        }

        /// <summary>
        /// Accounts with role 0 get a notice and are refused; any other role opens the settings
        /// page. The reports menu below uses the same check.
        /// </summary>
        private void Menu_Setting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (App.Session.AccountRole == 0)
            {
                MessageWindowHelper.Show(this, "需要管理员权限!");
                return;
            }
            ContentFrame.Navigate(new Menu_SettingPage());
        }

        private void Menu_Reports_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (App.Session.AccountRole == 0)
            {
                MessageWindowHelper.Show(this, "需要管理员权限!");
                return;
            }
            ContentFrame.Navigate(new Menu_ReportsPage());
        }

        private void Short_ReportsSummary_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            new Reports_SummaryWindow()
            {
                Owner = Application.Current.MainWindow
            }.ShowDialog();
        }

        /// <summary>
        /// Stops the refresh timer so that no tick queries the database once the window is closing.
        /// </summary>
        private void Window_Closing(object? sender, System.ComponentModel.CancelEventArgs e)
        {
            if (dispatcherTimer.IsEnabled)
            {
                dispatcherTimer.Stop();
            }
        }

        /// <summary>
        /// Lets the custom title area drag the window.
        /// </summary>
        private void Title_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
