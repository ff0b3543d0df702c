/*
 * Lists the session store's loans one page at a time, newest first, filtered by a member IC or name
 * or a book name or ISBN fragment. Load, search, a page change on this window's own page control and
 * any loan change message (a resale) all reload the page.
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
    public partial class UserRentListWindowModel : ObservableRecipient,
        IRecipient<ListPageControlModelChangedMessage>, IRecipient<UserRentInfoModelChangedMessage>
    {
        [ObservableProperty]
        public string? searchKey;

        [ObservableProperty]
        public ObservableCollection<UserRentInfoModel>? pageDatas;

        [ObservableProperty]
        public ListPageControlModel listPage;

        [ObservableProperty]
        public string? windowTitle;

        public UserRentListWindowModel()
        {
            WindowTitle = "借阅记录";
            // The page model is set through the field, before the view binds, so no change
            // notification is needed.
            listPage = new ListPageControlModel();
        }

        [RelayCommand]
        public async Task WindowLoaded()
        {
            // Activation registers both Receive handlers, so page and loan messages reload the
            // list only while the window is open.
            IsActive = true;
            await QueryDataAsync();
        }

        [RelayCommand]
        public void WindowClosed()
        {
            // Deactivation unregisters the handlers, so a closed window stops querying on later
            // messages.
            IsActive = false;
        }

        [RelayCommand]
        public async Task Search()
        {
            await QueryDataAsync();
        }

        public async void Receive(ListPageControlModelChangedMessage message)
        {
            // The sender's page model must be this window's own; page changes from other list
            // windows are ignored.
            if (message.Value == ListPage)
            {
                await QueryDataAsync();
            }
        }

        /// <summary>
        /// Every loan change message reloads the current page, with the same search and page
        /// number.
        /// </summary>
        public async void Receive(UserRentInfoModelChangedMessage message)
        {
            await QueryDataAsync();
        }

        public async Task QueryDataAsync()
        {
            using var db = SqlSugarClientHelper.NewSqlSugarClient();
            // The store filter tests the joined book's StoreId, so a loan whose book row is
            // missing drops out despite the left join. A loan with a missing account or member
            // stays, showing a null Account, UserIC and UserName. With a SearchKey, such a loan
            // can still match on the book's name or ISBN.
            var datas = await db.Queryable<UserRents>()
                .LeftJoin<Books>((s, b) => s.BookId == b.Id)
                .LeftJoin<Accounts>((s, b, a) => s.AccountId == a.Id)
                .LeftJoin<Users>((s, b, a, u) => s.UserId == u.Id)
                .Where((s, b, a, u) => b.StoreId == App.Session.StoreId)
                .WhereIF(SearchKey != null, (s, b, a, u) => u.IC.Contains(SearchKey!) || u.Name.Contains(SearchKey!) || b.Name.Contains(SearchKey!) || b.ISBN.Contains(SearchKey!))
                .Select((s, b, a, u) => new UserRentInfoModel
                {
                    Id = s.Id,
                    Account = a.Account,
                    AccountId = s.AccountId,
                    BookId = s.BookId,
                    BookISBN = b.ISBN,
                    BookName = b.Name,
                    Count = s.Count,
                    LTime = s.LTime,
                    Note = s.Note,
                    UserId = s.UserId,
                    Amount = s.Amount,
                    EAmount = s.EAmount,
                    ERTime = s.ERTime,
                    RTime = s.RTime,
                    UserIC = u.IC,
                    UserName = u.Name
                })
                .OrderBy(d => d.LTime, OrderByType.Desc)
                .ToPageListAsync(ListPage?.PageNumber ?? 1, ListPage?.PageSize ?? 20);
            // LTime descending puts the newest loans first, so page 1 of size 20 holds the 20
            // latest. The new collection replaces the old one in a single change notification.
            PageDatas = new ObservableCollection<UserRentInfoModel>(datas);
        }
    }
}
