/*
 * Store-switching window with no logic of its own: it loads the XAML and binds to
 * StoreSwitchWindowModel from the service container.
 */
using GARTARIA.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using System.Windows;
using System.Windows.Controls;

namespace GARTARIA
{
    /// <summary>
    /// StoreSwitchWindow.xaml 的交互逻辑
    /// </summary>
    public partial class StoreSwitchWindow : Window
    {
        public StoreSwitchWindow()
        {
            InitializeComponent();

            this.DataContext=App.Current.Services.GetService<StoreSwitchWindowModel>();

        }
    }
}
