/*
 * Code-behind for the staff account list window, which binds itself to an AccountListWindowModel
 * resolved from the service container.
 */
using GARTARIA.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace GARTARIA;

/// <summary>
/// Interaction logic for Account_ListWindow.xaml
/// </summary>
public partial class Account_ListWindow
{
    #region 构造方法

    public Account_ListWindow()
    {
        InitializeComponent();
        DataContext = App.Current.Services.GetService<AccountListWindowModel>();
    }

    #endregion 构造方法
}
