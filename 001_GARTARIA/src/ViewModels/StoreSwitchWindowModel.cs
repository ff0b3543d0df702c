/*
 * Backs the store-switch dialog. On load it reads every store and preselects the one matching the
 * session's current StoreId, and OK copies the selection into App.Session before closing the
 * dialog with DialogResult true.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GARTARIA.DatabaseModels;
using System.Collections.ObjectModel;


namespace GARTARIA.ViewModels;

public partial class StoreSwitchWindowModel : ObservableObject
{
    [ObservableProperty]
    public ObservableCollection<Stores>? storeCollection;

    [ObservableProperty]
    public Stores? selectedStore;

    [ObservableProperty]
    public string? resultMessage;

    [ObservableProperty]
    public string? windowTitle;

    public StoreSwitchWindowModel()
    {
        this.WindowTitle = "切换门店";
    }



    [RelayCommand]
    public async Task WindowLoaded()
    {
        await QueryDataAsync();
    }




    [RelayCommand]
    public void OK(Window window)
    {
        // With no selection, StoreId and StoreName become null, StorePrint false and StoreIndex 0.
        App.Session.StoreId = this.SelectedStore?.Id;
        App.Session.StoreName = this.SelectedStore?.Name;
        App.Session.StorePrint = this.SelectedStore?.Print ?? false;
        App.Session.StoreIndex = this.SelectedStore?.Index ?? 0;

        // Setting DialogResult closes the dialog and makes its ShowDialog call return true.
        window.DialogResult = true;
    }

    async Task QueryDataAsync()
    {
        using var db = SqlSugarClientHelper.NewSqlSugarClient();

        var storeList = await db.Queryable<Stores>().ToListAsync();
        this.StoreCollection = new ObservableCollection<Stores>(storeList);
        // The selection stays null when no store matches the session's StoreId.
        this.SelectedStore = storeList?.FirstOrDefault(d => d.Id == App.Session?.StoreId);


    }


}
