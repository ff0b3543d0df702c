using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Windows;
using System.Windows.Media.TextFormatting;



namespace GARTARIA.ViewModels
{
    /// <summary>
    /// 这是主窗口的视图模型，主要作用是绑定主窗口大部分XML控件显示内容。
    /// </summary>
    public partial class MainWindowModel : ObservableObject
    {
        public MainWindowModel()            //构造函数
        {
            WindowTitle = "图书借阅系统";

            Account = "未登录";
            StoreName = "";

            // Falls back to an empty string when App.ProcessVersion is null, so the bound text is
            // never null.
            ProcessVersion = App.ProcessVersion ?? string.Empty;
            StoreSwitchVisibility = Visibility.Collapsed;//系统用户才显示，系统用户有全部书库权限，放在显示还是不显示事件处理
            Copyright = App.Copyright;

            // Sets the field directly, skipping the generated setter's notification, which no
            // binding needs during construction.
            updateTimeTip = $"即将更新，请稍后...";

        }

        [ObservableProperty]
        public string account;

        [ObservableProperty]
        public string processVersion;

        [ObservableProperty]
        public string storeName;

        /// <summary>
        /// The constructor never sets this or the next count, so both start at 0.
        /// </summary>
        [ObservableProperty]
        public int storeUserCount;

        [ObservableProperty]
        public int outStoreBookCount;

        [ObservableProperty]
        public string updateTimeTip;

        [ObservableProperty]
        public Visibility storeSwitchVisibility;   //显示或取消超级库管理权限切换

        [ObservableProperty]
        public string bookSearchKey;

        [ObservableProperty]
        public string copyright;
        [ObservableProperty]
        public string windowTitle;

        [ObservableProperty]
        public RelayCommand windowSizeCommand;





    }
}
