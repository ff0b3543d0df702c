/*
 * Code-behind for a window that either creates a staff account or edits one: each constructor
 * binds the window to an AccountAddWindowModel from the service container and seeds it, the
 * editing one copying the chosen account's values and locking the account name.
 */
using GARTARIA.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace GARTARIA;

/// <summary>
/// Interaction logic for Account_AddWindow.xaml
/// </summary>
public partial class Account_AddWindow
{
    #region 字段

    private readonly AccountAddWindowModel accountAddWindowModel =
        App.Current.Services.GetService<AccountAddWindowModel>();

    #endregion 字段

    #region 构造方法

    public Account_AddWindow()
    {
        InitializeComponent();
        DataContext = accountAddWindowModel;
        // New accounts default to the session's store; Value throws if the session has no store.
        accountAddWindowModel.StoreId = App.Session.StoreId.Value;
    }

    public Account_AddWindow(AccountInfoModel accountInfoModel)
    {
        accountAddWindowModel = App.Current.Services.GetService<AccountAddWindowModel>();
        InitializeComponent();
        DataContext = accountAddWindowModel;
        accountAddWindowModel.EditAccountId = accountInfoModel?.Id;
        accountAddWindowModel.EditAccountPassword = accountInfoModel?.Password;
        accountAddWindowModel.WindowTitle = "编辑账户";
        accountAddWindowModel.Account = accountInfoModel?.Account;
        // A null account leaves the id null and falls back to role 0 and the session store.
        accountAddWindowModel.Role = accountInfoModel?.Role ?? 0;
        accountAddWindowModel.Note = accountInfoModel?.Note;
        accountAddWindowModel.StoreId = accountInfoModel?.StoreId ?? App.Session.StoreId.Value;
        accountAddWindowModel.PasswordWatermark = "不修改则不填";
        accountAddWindowModel.AccountIsReadOnly = true;
    }

    #endregion 构造方法
}
