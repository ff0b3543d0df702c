/*
 * Login dialog whose code-behind loads the layout and binds it to a LoginWindowModel taken from
 * the app's service container.
 */
using System.Windows;
using GARTARIA.ViewModels;
using GARTARIA.DatabaseModels;
using SqlSugar;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;

namespace GARTARIA
{
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();
            this.DataContext = App.Current.Services.GetService<LoginWindowModel>();
        }
    }
}
