/*
 * Shows members' rental records, with all behaviour in a UserRentListWindowModel resolved from the
 * app's service container.
 */
using GARTARIA.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace GARTARIA
{
    /// <summary>
    /// User_RentListWindow.xaml 的交互逻辑
    /// </summary>
    public partial class User_RentListWindow
    {
        public User_RentListWindow()
        {
            InitializeComponent();
            this.DataContext = App.Current.Services.GetService<UserRentListWindowModel>();
        }
    }
}
