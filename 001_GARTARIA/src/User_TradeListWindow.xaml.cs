/*
 * Shows member trade records through a UserTradeListWindowModel taken from the app's service
 * container.
 */
using GARTARIA.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace GARTARIA
{
    // User_TradeListWindow.xaml 的交互逻辑
    public partial class User_TradeListWindow
    {
        public User_TradeListWindow()
        {
            InitializeComponent();
            this.DataContext = App.Current.Services.GetService<UserTradeListWindowModel>();
        }
    }
}
