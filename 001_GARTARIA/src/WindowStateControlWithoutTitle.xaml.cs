/*
 * Window-state control without a title; each instance binds to its own new
 * WindowStateControlModel, shared with no other control.
 */
using GARTARIA.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace GARTARIA
{
    /// <summary>
    /// WindowStateControlWithOutTitle.xaml 的交互逻辑
    /// </summary>
    public partial class WindowStateControlWithOutTitle : UserControl
    {
        public WindowStateControlWithOutTitle()
        {
            InitializeComponent();
            this.DataContext = new WindowStateControlModel();
        }
    }
}
