/*
 * Shows members' play-time records; the window itself only binds a UserTimeListWindowModel,
 * resolved from the app's service container after InitializeComponent.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using GARTARIA.DatabaseModels;
using GARTARIA.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;

namespace GARTARIA
{
    /// <summary>
    /// User_TimeListWindow.xaml 的交互逻辑
    /// </summary>
    public partial class User_TimeListWindow
    {
        public User_TimeListWindow()
        {
            InitializeComponent();
            this.DataContext = App.Current.Services.GetService<UserTimeListWindowModel>();
        }
    }
}
