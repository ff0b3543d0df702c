/*
 * Lists the session store's entries one page at a time, newest first, with the member and the
 * account joined, filtered by a member IC or name fragment. Load, search, a page change on this
 * window's own page control and a member leaving the store reload the page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GARTARIA.DatabaseModels;
using GARTARIA.ValueChangedMessages;
using SqlSugar;
using System.Collections.ObjectModel;

namespace GARTARIA.ViewModels
{
    public partial class UserTimeListWindowModel : ObservableRecipient,
        IRecipient<ListPageControlModelChangedMessage>, IRecipient<UserTimeInfoModelChangedMessage>
    {
        [ObservableProperty]
        public string? searchKey;

        [ObservableProperty]
        public ObservableCollection<UserTimeInfoModel>? pageDatas;

        [ObservableProperty]
        public ListPageControlModel listPage;

        [ObservableProperty]
        public string? windowTitle;

        public UserTimeListWindowModel()
        {
            WindowTitle = "时长记录";
            // The field is assigned directly, as no view is bound yet during construction.
            listPage = new ListPageControlModel();
        }

        [RelayCommand]
        public async Task WindowLoaded()
        {
            // Turning IsActive on registers the page-change and entry-change handlers before the
            // first query runs.
            IsActive = true;
            await QueryDataAsync();
        }

        [RelayCommand]
        public void WindowClosed()
        {
            // Turning IsActive off unregisters both handlers, so no reload follows once the window
            // has closed.
            IsActive = false;
        }

        [RelayCommand]
        public async Task Search()
        {
            await QueryDataAsync();
        }

        public async void Receive(ListPageControlModelChangedMessage message)
        {
            // Only a change on this window's own page control reloads; the same message from other
            // list windows is ignored.
            if (message.Value == ListPage)
            {
                await QueryDataAsync();
            }
        }

        /// <summary>
        /// Any entry change message reloads, keeping the current search key and page.
        /// </summary>
        public async void Receive(UserTimeInfoModelChangedMessage message)
        {
            await QueryDataAsync();
        }

        public async Task QueryDataAsync()
        {
            using var db = SqlSugarClientHelper.NewSqlSugarClient();
            // Rows are filtered on the entry's own StoreId, so an entry whose member or account
            // row is missing still appears, with those joined columns null. With a SearchKey, such
            // an entry drops out, because only the member's IC and name are searched. ITime
            // descending puts the latest entries first.
            var datas = await db.Queryable<UserTimes>()
                .LeftJoin<Users>((t, u) => t.UserId == u.Id)
                .LeftJoin<Accounts>((t, u, a) => t.AccountId == a.Id)
                .Where((t, u, a) => t.StoreId == App.Session.StoreId)
                .WhereIF(SearchKey != null, (t, u, a) => u.IC.Contains(SearchKey!) || u.Name.Contains(SearchKey!))
                .Select((t, u, a) => new UserTimeInfoModel
                {
                    Id = t.Id,
                    AccountId = t.AccountId,
                    Account = a.Account,
                    UserId = t.UserId,
                    UserName = u.Name,
                    UserIC = u.IC,
                    Note = t.Note,
                    ITime = t.ITime,
                    OTime = t.OTime,
                    Amount = t.Amount,
                    EAmount = t.EAmount
                })
                .OrderBy(d => d.ITime, OrderByType.Desc)
                .ToPageListAsync(ListPage?.PageNumber ?? 1, ListPage?.PageSize ?? 20);
            // Assigning a new collection makes the view rebind to the new page in one
            // notification.
            PageDatas = new ObservableCollection<UserTimeInfoModel>(datas);
        }
    }
}
