/*
 * Holds one store's editable fields and two commands. Edit opens an editor dialog on this same
 * instance and broadcasts a change message when it is accepted. Delete asks for confirmation,
 * refuses the protected id, checks six tables for rows that reference the store, and only then
 * deletes the row and broadcasts the same message so listeners can reload.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GARTARIA.DatabaseModels;
using GARTARIA.ValueChangedMessages;

namespace GARTARIA.ViewModels;


/// <summary>
/// StoreModel
/// </summary>
public partial class StoreInfoModel : ObservableObject
{
    [ObservableProperty]
    public Guid id;

    [ObservableProperty]
    public string? name;

    [ObservableProperty]
    public string? telPhone;

    [ObservableProperty]
    public string? address;

    [ObservableProperty]
    public decimal timePrice;

    [ObservableProperty]
    public decimal rentPrice;

    [ObservableProperty]
    public bool print;


    [RelayCommand]
    public void Edit(Window owner)
    {
        // The dialog receives this instance itself, so edits land on it directly, and the message
        // is sent only when ShowDialog returns true.
        if (new Store_AddWindow(this) { Owner = owner }.ShowDialog() == true)
        {
            WeakReferenceMessenger.Default.Send(new StoreInfoModelChangedMessage(this));
        };
    }


    [RelayCommand]
    public async Task Delete(Window owner)
    {
        if (MessageWindowHelper.Show(owner, $"确定要删除{this.Name}吗?", true))
        {
            // This fixed id can never be deleted, and it is checked before any database work is
            // done.
            if (this.Id == Guid.Parse("6b13d5b6-7172-4293-a873-50d3b3d31849"))
            {
                MessageWindowHelper.Show(owner, $"不能删除{this.Name}！", false);
                return;
            };

            using var db = SqlSugarClientHelper.NewSqlSugarClient();


            // Each table's StoreId is projected into StoreInfoModel so the six queries share one
            // shape for the union. AnyAsync then returns true if any row in any of them matches
            // this Id.
            var exist = await db.UnionAll(
                db.Queryable<Books>()
                .Select(d => new StoreInfoModel() { Id = d.StoreId }),
                db.Queryable<Accounts>()
                .Select(d => new StoreInfoModel() { Id = d.StoreId }),
                db.Queryable<UserTrades>()
                .Select(d => new StoreInfoModel() { Id = d.StoreId }),
                db.Queryable<UserTimes>()
                .Select(d => new StoreInfoModel() { Id = d.StoreId }),
                db.Queryable<UserOperates>()
                .Select(d => new StoreInfoModel() { Id = d.StoreId }),
                db.Queryable<Users>()
                .Select(d => new StoreInfoModel() { Id = d.StoreId }))
                .AnyAsync(d => d.Id == this.Id);


            if (exist)
            {
                MessageWindowHelper.Show(owner, "资源被占用，无法删除！", false);
                return;
            };

            // Deletes by primary key and runs only after the usage check found nothing; the
            // message still carries this instance even though its row is gone.
            await db.Deleteable<Stores>(this.Id).ExecuteCommandAsync();
            WeakReferenceMessenger.Default.Send(new StoreInfoModelChangedMessage(this));
                       
        };
    }

}
