/*
 * Window-state buttons control; each instance creates its own WindowStateControlModel directly
 * instead of using the service container.
 */
using GARTARIA.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace GARTARIA
{
    /// <summary>
    /// WindowStateControl.xaml 的交互逻辑
    /// </summary>
    public partial class WindowStateControl : UserControl
    {
        public WindowStateControl()
        {
            InitializeComponent();
            this.DataContext = new WindowStateControlModel();
        }
    }
}
