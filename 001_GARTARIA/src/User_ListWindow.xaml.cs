/*
 * Shows the member list; its data and commands come from a UserListWindowModel resolved from the
 * app's service container.
 */
using GARTARIA.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace GARTARIA
{
    /// <summary>
    /// User_ListWindow.xaml 的交互逻辑
    /// </summary>
    public partial class User_ListWindow
    {
        public User_ListWindow()
        {
            this.InitializeComponent();
            this.DataContext = App.Current.Services.GetService<UserListWindowModel>();
        }
    }
}
