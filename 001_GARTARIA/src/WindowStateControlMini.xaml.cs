/*
 * Compact window-state control; like the other variants, each instance gets its own newly created
 * WindowStateControlModel.
 */
using GARTARIA.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace GARTARIA
{
    /// <summary>
    /// WindowStateControlMini.xaml 的交互逻辑
    /// </summary>
    public partial class WindowStateControlMini : UserControl
    {
        public WindowStateControlMini()
        {
            InitializeComponent();
            this.DataContext = new WindowStateControlModel();
        }
    }
}
