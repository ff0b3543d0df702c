/*
 * Opens the combo edit window bound to a freshly resolved ComboEditWindowModel and copies the
 * chosen combo's id, name, month count and price into it, so the view model holds which record it
 * edits and its current values.
 */
using GARTARIA.ViewModels;

using Microsoft.Extensions.DependencyInjection;

using System;
using System.Windows;
using System.Windows.Controls;

namespace GARTARIA
{
    /// <summary>
    /// Combo_EditWindow.xaml 的交互逻辑
    /// </summary>
    public partial class Combo_EditWindow : Window
    {
        Guid? editComboId;
        ComboEditWindowModel comboEditWindowModel = App.Current.Services.GetService<ComboEditWindowModel>()!;

        public Combo_EditWindow(ComboInfoModel comboInfoModel)
        {
            InitializeComponent();
            DataContext = comboEditWindowModel;

            comboEditWindowModel.EditComboId = comboInfoModel.Id;
            comboEditWindowModel.Name = comboInfoModel?.Name;
            comboEditWindowModel.Month = comboInfoModel.Month;
            comboEditWindowModel.Price = comboInfoModel.Price;

        }
    }
}
