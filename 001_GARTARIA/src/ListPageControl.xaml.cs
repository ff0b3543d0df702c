/*
 * User control whose code-behind only loads its XAML layout and has no logic of its own.
 */
using System.Windows.Controls;
using System.Windows;
using GARTARIA.ViewModels;
using GARTARIA.DatabaseModels;
using SqlSugar;

namespace GARTARIA
{
    public partial class ListPageControl : UserControl
    {
        public ListPageControl()
        {
            InitializeComponent();
        }

    }
}
