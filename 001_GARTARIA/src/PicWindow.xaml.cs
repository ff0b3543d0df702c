/*
 * Shows a picture. The window binds to a PicWindowModel taken from the service container and
 * passes it the picture string given to the constructor.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Windows;

namespace GARTARIA
{
    /// <summary>
    /// PicWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PicWindow : Window
    {
        private readonly ViewModels.PicWindowModel picWindowModel = App.Current.Services.GetService<ViewModels.PicWindowModel>();

        public PicWindow(string pic)
        {
            InitializeComponent();

            DataContext = picWindowModel;
            picWindowModel.Pic = pic;
        }
    }
}
