/*
 * Backs one account card: the observable fields hold the account's row data, Edit opens the
 * add/edit window on this same instance, and Delete asks for confirmation, checks for usage
 * records and removes the row. Both commands send AccountInfoModelChangedMessage carrying this
 * instance so listeners can refresh; nothing is sent on cancel or refusal.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GARTARIA.DatabaseModels;
using GARTARIA.ValueChangedMessages;
using SqlSugar;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace GARTARIA.ViewModels
{
    /// <summary>
    /// 初始化卡片数据的实体类
    /// </summary>
    public partial class AccountInfoModel:ObservableObject
    {
        [ObservableProperty] public Guid id;
        [ObservableProperty] public string account;
        [ObservableProperty] public int role;
        [ObservableProperty] public string note;
        [ObservableProperty] public string password;
        [ObservableProperty] public Guid storeId;
        [ObservableProperty] public string storeName;
        /// <summary>
        /// Only role 1 shows the administrator label; 0 or any other value shows the staff label.
        /// </summary>
        public string RoleText =>Role==1?"管理员":"职员";

        [RelayCommand]
        public void Edit(Window owner)
        {
            var result=new Account_AddWindow(this) { Owner=owner }.ShowDialog();
            // ShowDialog returns a nullable bool, so a false or null result sends no message.
            if (result==true)
            {
                WeakReferenceMessenger.Default.Send(new AccountInfoModelChangedMessage(this));
            }
        }
        [RelayCommand]
        public async Task Delete(Window owner)
        {
            if (MessageWindowHelper.Show(owner,"确定要删除" + Account + "吗?",true))
            {
                // The confirmation is asked first, so this fixed account is refused only after the
                // user has agreed to delete it.
                if (Id==Guid.Parse("d539495c-5d0d-4600-92f6-c8cebf6df31e"))
                {
                    MessageWindowHelper.Show(owner, "不能删除" + Account + "！", false);
                    return;
                }
                // The union projects each record's AccountId into AccountInfoModel.Id so the four
                // tables share one column, and a match in any of them blocks the delete.
                using (var db = SqlSugarClientHelper.NewSqlSugarClient())
                {
                    //判断该用户是否被使用过，如果被使用过，无法删除
                    var accountIsUsed = db.UnionAll(
                                   db.Queryable<UserOperates>().Select(d => new AccountInfoModel { Id = d.AccountId }),
                                   db.Queryable<UserRents>().Select(d => new AccountInfoModel { Id = d.AccountId }),
                                   db.Queryable<UserTimes>().Select(d => new AccountInfoModel { Id = d.AccountId }),
                                   db.Queryable<UserTrades>().Select(d => new AccountInfoModel { Id = d.AccountId }))
                               .AnyAsync(d => d.Id == this.Id);
                    if (await accountIsUsed)
                    {
                        MessageWindowHelper.Show(owner, "资源被占用，无法删除！", false);
                        return;
                    }
                    // Deletes by primary key, and is reached only when no record uses the account.
                    await db.Deleteable<Accounts>(this.Id).ExecuteCommandAsync();
                }
                WeakReferenceMessenger.Default.Send(new AccountInfoModelChangedMessage(this));

            }
        }
    }
}
