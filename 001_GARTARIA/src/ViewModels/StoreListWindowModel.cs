/*
 * Lists the stores one page at a time, filtered by a name fragment. Load, search, a successful add,
 * a page change on this window's own page control and any store change message all reload the page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GARTARIA.DatabaseModels;
using GARTARIA.ValueChangedMessages;
using SqlSugar;
using System.Collections.ObjectModel;
using System.Windows;

namespace GARTARIA.ViewModels
{
    public partial class StoreListWindowModel : ObservableRecipient,
        IRecipient<ListPageControlModelChangedMessage>, IRecipient<StoreInfoModelChangedMessage>
    {
        [ObservableProperty]
        public string? searchKey;

        [ObservableProperty]
        public ObservableCollection<StoreInfoModel>? pageDatas;

        [ObservableProperty]
        public ListPageControlModel listPage;

        [ObservableProperty]
        public string? windowTitle;

        public StoreListWindowModel()
        {
            WindowTitle = "门店列表";
            // The field is assigned directly in the constructor, before any view binds, so this
            // first page model needs no change notification.
            listPage = new ListPageControlModel();
        }

        [RelayCommand]
        public async Task WindowLoaded()
        {
            // Setting IsActive registers both Receive handlers with the messenger, so reloads
            // caused by messages happen only between WindowLoaded and WindowClosed.
            IsActive = true;
            await QueryDataAsync();
        }

        [RelayCommand]
        public void WindowClosed()
        {
            IsActive = false;
        }

        [RelayCommand]
        public async Task Search()
        {
            await QueryDataAsync();
        }

        [RelayCommand]
        public async Task Add(Window owner)
        {
            // ShowDialog blocks until the add window closes. Only a DialogResult of true reloads,
            // so a cancelled or closed dialog leaves the current page as it was.
            if (new Store_AddWindow() { Owner = owner }.ShowDialog() == true)
            {
                await QueryDataAsync();
            }
        }

        /// <summary>
        /// Receive must return void to satisfy IRecipient, so the reload runs as async void and the
        /// sender of the message does not wait for it.
        /// </summary>
        public async void Receive(ListPageControlModelChangedMessage message)
        {
            // A page change on another open list window also reaches this recipient, so only this
            // window's own page model triggers a reload.
            if (message.Value == ListPage)
            {
                await QueryDataAsync();
            }
        }

        public async void Receive(StoreInfoModelChangedMessage message)
        {
            await QueryDataAsync();
        }

        public async Task QueryDataAsync()
        {
            using var db = SqlSugarClientHelper.NewSqlSugarClient();
            // A null SearchKey drops the name filter. Paging is 1-based over the name-ordered
            // rows: page 2 with size 20 returns rows 21 to 40.
            var datas = await db.Queryable<Stores>()
                .WhereIF(SearchKey != null, d => d.Name.Contains(SearchKey!))
                .Select(d => new StoreInfoModel
                {
                    Id = d.Id,
                    Name = d.Name,
                    TelPhone = d.TelPhone,
                    Address = d.Address,
                    TimePrice = d.TimePrice,
                    RentPrice = d.RentPrice,
                    Print = d.Print
                })
                .OrderBy(d => d.Name, OrderByType.Asc)
                .ToPageListAsync(ListPage?.PageNumber ?? 1, ListPage?.PageSize ?? 20);
            // A new collection replaces the old one, so the generated setter raises
            // PropertyChanged once and the view rebinds to the whole page.
            PageDatas = new ObservableCollection<StoreInfoModel>(datas);
        }
    }
}
