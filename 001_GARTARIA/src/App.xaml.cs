/*
 * Boots the WPF application: it builds a dependency-injection container in which every view model
 * is registered as transient, and holds process-wide static settings such as edition, version
 * text, expiry and the current session. It also sends unhandled exceptions from the UI dispatcher,
 * unobserved tasks and the app domain to a logger and an error dialog. OnStartup hooks those three
 * handlers first, then awaits ProcessExlusion.RunAsync with an activate callback and an exit
 * callback, and only then calls base.OnStartup; OnExit calls ProcessExlusion.Exit. Windows read
 * their view models from App.Current.Services, so the container must exist before any window is
 * built.
 */
using GARTARIA.ViewModels;

using Microsoft.Extensions.DependencyInjection;

using syralix;

using System;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace GARTARIA
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {

        public const int SoftwareSource = 0;

        public App()
        {
            // Assigned before InitializeComponent and before any window exists, because window
            // field initializers call App.Current.Services.GetService and would get null
            // otherwise.
            Services = ConfigureServices();
            this.InitializeComponent();
        }

        /// <summary>
        /// Hides Application.Current so callers get the typed App, and with it Services, without
        /// casting; the cast assumes the running Application is this class.
        /// </summary>
        public static new App Current => (App)Application.Current;

        /// <summary>
        /// 配置服务<br/>
        /// 用于启动的时候获取服务<br/>
        /// 方便切换页面的时候获取数据<br/>
        /// </summary>
        public IServiceProvider Services { get; }

        private static IServiceProvider ConfigureServices()
        {
            ServiceCollection services = new();

            // Transient registration means each GetService call builds a fresh view model, so two
            // open windows of the same kind never share state through the container.
            services.AddTransient<AccountAddWindowModel>();
            services.AddTransient<AccountListWindowModel>();
            services.AddTransient<AccountPageModel>();

            services.AddTransient<BookAddWindowModel>();
            services.AddTransient<BookListWindowModel>();
            services.AddTransient<BookShelfEditWindowModel>();
            services.AddTransient<BookShelfListWindowModel>();
            services.AddTransient<BookStockListWindowModel>();

            services.AddTransient<ComboEditWindowModel>();
            services.AddTransient<ComboListWindowModel>();

            services.AddTransient<LoginWindowModel>();

            services.AddTransient<MainWindowModel>();
            services.AddTransient<MenuWorkPageModel>();
            services.AddTransient<MessageWindowModel>();

            services.AddTransient<OperateExpireWindowModel>();
            services.AddTransient<OperateInBookWindowModel>();
            services.AddTransient<OperateInStoreListWindowModel>();
            services.AddTransient<OperateInStoreWindowModel>();
            services.AddTransient<OperateOutBookWindowModel>();
            services.AddTransient<OperateOutStoreWindowModel>();
            services.AddTransient<OperateRechargeWindowModel>();

            services.AddTransient<PicWindowModel>();
            services.AddTransient<PrintWindowModel>();

            services.AddTransient<ReportsInStoreWindowModel>();
            services.AddTransient<ReportsOutBookWindowModel>();
            services.AddTransient<ReportsPayWindowModel>();
            services.AddTransient<ReportsRechargeWindowModel>();
            services.AddTransient<ReportsRegisterWindowModel>();
            services.AddTransient<ReportsSummaryWindowModel>();

            services.AddTransient<ScanToPhoneWindowModel>();

            services.AddTransient<StoreAddWindowModel>();
            services.AddTransient<StoreListWindowModel>();
            services.AddTransient<StoreSwitchWindowModel>();

            services.AddTransient<SystemPageModel>();

            services.AddTransient<UserAddWindowModel>();
            services.AddTransient<UserListWindowModel>();
            services.AddTransient<UserRentListWindowModel>();
            services.AddTransient<UserTimeListWindowModel>();
            services.AddTransient<UserTradeListWindowModel>();

            return services.BuildServiceProvider();
        }

        /// <summary>
        /// 使用的用户序号
        /// </summary>
        public static int UserIndex { get; set; } = 0;

        private static String[] VersionNames { get; } = new String[] { "标准版", "专业版", "旗舰版", "定制版", "试用版" };
        /// <summary>
        /// Looks up the edition label by the numeric Version. With the default Version of 4 this
        /// yields the fifth entry, 试用版, and a Version outside 0 to 4 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static string VersionName => VersionNames[Version];
        /// <summary>
        /// 本地连接字符串
        /// </summary>
        public static string ConnectionString { get; set; } =
            "<encrypted-connection-string>";
        /// <summary>
        /// Evaluated once when the static members are initialized, so it is one calendar month from
        /// the day the type is first used, not from each read.
        /// </summary>
        public static DateTime Expire { get; set; } = DateTime.Today.AddMonths(1);
        public static string Contact { get; set; } = "软件更新 | 功能介绍 | 操作说明 | 优惠活动 | 咨询续费 | 定制服务";
        /// <summary>
        /// 软件版本
        /// 0 标准版
        /// 1 专业版
        /// 2 旗舰版
        /// 3 定制版
        /// 4 试用版
        /// </summary>
        public static int Version { get; set; } = 4;

        /// <summary>
        /// Reads the resource assembly's version on every access; the literal is used only when the
        /// assembly, its name or its version is null.
        /// </summary>
        public static string CurrentVersion =>
            Application.ResourceAssembly?.GetName()?.Version?.ToString() ?? "1.6.2.0";

        public static string DeviceId { get; set; } = "";

        public static string AuthCode { get; set; } = "";

        /// <summary>
        /// Starts equal to CurrentVersion, so ProcessVersion shows no update marker until some
        /// caller assigns a different string.
        /// </summary>
        public static string LastVersion { get; set; } = CurrentVersion;

        public static string ProcessVersion => $"{VersionName} v{CurrentVersion}{(LastVersion != CurrentVersion ? " (有更新)" : "")}";

        /// <summary>
        /// The end year is taken from today's date each time the property is read.
        /// </summary>
        public static string Copyright => $"©2018-{DateTime.Today.Year} 远帆软件";

        /// <summary>
        /// Null until assigned elsewhere; Book_AddWindow reads App.Session.StoreId.Value, so it
        /// must be set before that window opens for editing.
        /// </summary>
        public static SessionModel Session { get; set; }

        protected override async void OnStartup(StartupEventArgs e)
        {
            // The three handlers are attached before the await so that exceptions raised while it
            // runs already reach them.
            DispatcherUnhandledException += App_DispatcherUnhandledException;

            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            //激活、退出事件
            await ProcessExlusion.RunAsync(53270, Activating_Handler, Exiting_Handler);

            // Runs only after RunAsync completes: because OnStartup is async void, WPF regains
            // control at the first incomplete await, and Startup event subscribers fire only when
            // this line is reached.
            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            ProcessExlusion.Exit();
            base.OnExit(e);
        }

        private void Exiting_Handler()
        {
            if (Current == null) return;
            // Dispatcher.Invoke runs Shutdown synchronously on the UI thread, which WPF requires
            // for application and window calls made from another thread.
            Dispatcher.Invoke(() =>
            {
                Current.Shutdown();
            });
        }

        private void Activating_Handler()
        {
            if (Current == null) return;
            Dispatcher.Invoke(() =>
            {
                // Restores a minimized main window before activating it so that it comes back into
                // view rather than staying on the taskbar.
                if (Current.MainWindow.WindowState == WindowState.Minimized) Current.MainWindow.WindowState = WindowState.Normal;

                Current.MainWindow.Activate();
            });
        }


        /// <summary>
        /// 当程序发生未处理异常时，可捕获到处理
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // This event cannot mark the exception handled, so the runtime still terminates
            // afterwards; the handler only logs and shows the message.
            NLog.LogManager.GetCurrentClassLogger().Error(e.ExceptionObject);
            Dispatcher.Invoke(() =>
            {
                MessageWindowHelper.Show(Current.MainWindow, $"抱歉，程序出错啦。我们会尽快解问题并更新程序!{Environment.NewLine}紧急情况请联系我们协助处理！{Environment.NewLine}推荐使用WIN10/11系统使用本软件！", false);
            });
        }

        /// <summary>
        /// 任务线程异常
        /// </summary>
        private void TaskScheduler_UnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
        {
            NLog.LogManager.GetCurrentClassLogger().Error(e.Exception);
            // SetObserved keeps the runtime from escalating the unobserved task exception, so the
            // process keeps running.
            e.SetObserved();
            Dispatcher.Invoke(() =>
            {
                MessageWindowHelper.Show(Current.MainWindow, $"抱歉，程序出错啦。我们会尽快解问题并更新程序!{Environment.NewLine}紧急情况请联系我们协助处理！{Environment.NewLine}推荐使用WIN10/11系统使用本软件！", false);
            });
        }

        /// <summary>
        /// 未知的异常捕获
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            NLog.LogManager.GetCurrentClassLogger().Error(e.Exception);
            // Marking it handled stops WPF from ending the application; the failed operation is
            // abandoned and the UI stays up.
            e.Handled = true;
            Dispatcher.Invoke(() =>
            {
                MessageWindowHelper.Show(Current.MainWindow, $"抱歉，程序出错啦。我们会尽快解问题并更新程序!{Environment.NewLine}紧急情况请联系我们协助处理！{Environment.NewLine}推荐使用WIN10/11系统使用本软件！", false);
            });
        }

    }
}
