/*
 * Opens the combo list window, binding it to a new ComboListWindowModel resolved from the
 * application's service container when the window is constructed.
 */
using GARTARIA.ViewModels;

using Microsoft.Extensions.DependencyInjection;

using System.Windows;

namespace GARTARIA
{
    /// <summary>
    /// Combo_ListWindow.xaml 的交互逻辑
    /// </summary>
    public partial class Combo_ListWindow : Window
    {
        public Combo_ListWindow()
        {
            InitializeComponent();
            DataContext = App.Current.Services.GetService<ComboListWindowModel>();
        }
    }
}
