/*
 * Lists user accounts one page at a time, joined with their store name and filtered by an
 * account-name fragment and a chosen store. On window load it fills the store picker, with a
 * leading "all stores" entry, then queries the first page. Search, a successful add dialog, a page
 * change on this window's own page control, or any account-change message all lead to the same
 * reload through QueryDataAsync. Message handling is only active between window load and window
 * close.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SqlSugar;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using GARTARIA.ValueChangedMessages;
using System;
using GARTARIA.DatabaseModels;

namespace GARTARIA.ViewModels
{
    /// <summary>
    /// 账户列表对话框模型
    /// </summary>
    public partial class AccountListWindowModel : ObservableRecipient,
        IRecipient<ListPageControlModelChangedMessage>, IRecipient<AccountInfoModelChangedMessage>
    {
        /// <summary>
        /// When null, QueryDataAsync applies no account-name filter.
        /// </summary>
        [ObservableProperty]
        public string searchKey;

        [ObservableProperty]
        public ObservableCollection<AccountInfoModel> pageDatas;

        /// <summary>
        /// 列表页控制模型
        /// </summary>
        [ObservableProperty]
        public ListPageControlModel listPage;

        /// <summary>
        /// 门店Id
        /// </summary>
        [ObservableProperty]
        public Guid storeId;

        /// <summary>
        /// The first entry always carries Guid.Empty, so choosing it turns the store filter off.
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<Stores> storeCollection;

        [ObservableProperty]
        public string windowTitle;

        public AccountListWindowModel()
        {
            WindowTitle = "账户列表";
            // Assigned through the field, so no change notification is raised.
            listPage = new ListPageControlModel();
        }

        [RelayCommand]
        public async Task WindowLoaded()
        {
            // Activating the recipient registers both Receive handlers with the messenger.
            IsActive = true;
            //将门店列表绑定到界面
            using (SqlSugarClient client = SqlSugarClientHelper.NewSqlSugarClient())
            {
                var stores = await client.Queryable<Stores>()
                    .OrderBy(d => d.Name, OrderByType.Asc)
                    .ToListAsync();
                // Guid.Empty marks the "all stores" choice, and QueryDataAsync skips the store
                // filter for that value.
                stores.Insert(0, new Stores() { Id = Guid.Empty, Name = "全部门店" });
                StoreCollection = new ObservableCollection<Stores>(stores);
            }
            await QueryDataAsync();
        }

        [RelayCommand]
        public void WindowClosed()
        {
            // Deactivating unregisters the handlers, so closed windows stop reloading on messages.
            IsActive = false;
        }

        //模糊查询
        [RelayCommand]
        public async Task Search()
        {
            await QueryDataAsync();
        }

        //添加账户
        [RelayCommand]
        public async void Add(Window owner)
        {
            var dialog = new Account_AddWindow() { Owner = owner };
            // ShowDialog blocks until the dialog closes, and the list is reloaded only when it
            // reports success.
            if (dialog.ShowDialog() == true)
            {
                await QueryDataAsync();
            }
        }

        /// <summary>
        /// 接收列表页控制变更消息
        /// </summary>
        /// <param name="message"></param>
        public async void Receive(ListPageControlModelChangedMessage message)
        {
            // Compared by reference, so only page changes from this window's own page control
            // trigger a reload.
            if (message.Value == ListPage)
            {
                await QueryDataAsync();
            }
        }

        /// <summary>
        /// 接收账户信息变更消息
        /// </summary>
        public async void Receive(AccountInfoModelChangedMessage message)
        {
            // Any account change reloads the current page, whatever the changed account.
            await QueryDataAsync();
        }

        //页面数据源查询
        public async Task QueryDataAsync()
        {
            using (SqlSugarClient client = SqlSugarClientHelper.NewSqlSugarClient())
            {
                // Filters run before the left join, so accounts with no matching store still
                // appear with a null StoreName. For example, page 2 with size 20 returns rows 21
                // to 40 in account order. Without a page control it falls back to page 1 of 20.
                var pageDatas = await client.Queryable<Accounts>()
                    .WhereIF(SearchKey != null, d => d.Account.Contains(SearchKey))
                    .WhereIF(StoreId != Guid.Empty, d => d.StoreId == StoreId)
                    .LeftJoin<Stores>((d, s) => d.StoreId == s.Id)
                    .Select((d, s) => new AccountInfoModel
                    {
                        Account = d.Account,
                        Id = d.Id,
                        Note = d.Note,
                        Role = d.Role,
                        Password = d.Password,
                        StoreId = d.StoreId,
                        StoreName = s.Name
                    })
                    .OrderBy(d => d.Account, OrderByType.Asc)
                    .ToPageListAsync(ListPage?.PageNumber ?? 1, ListPage?.PageSize ?? 20);
                // A new collection is assigned so the PageDatas property raises a change for the
                // bound list.
                PageDatas = new ObservableCollection<AccountInfoModel>(pageDatas);
            }
        }
    }
}
