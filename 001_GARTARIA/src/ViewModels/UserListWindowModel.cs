/*
 * Lists the session store's members one page at a time with their store's name, filtered by an IC,
 * name or phone fragment. Load, search, a successful add, a page change on this window's own page
 * control and any member change message all reload the page.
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
    public partial class UserListWindowModel : ObservableRecipient,
        IRecipient<ListPageControlModelChangedMessage>, IRecipient<UserInfoModelChangedMessage>
    {
        [ObservableProperty]
        public string? searchKey;

        [ObservableProperty]
        public ObservableCollection<UserInfoModel>? pageDatas;

        [ObservableProperty]
        public ListPageControlModel listPage;

        [ObservableProperty]
        public string? windowTitle;

        public UserListWindowModel()
        {
            WindowTitle = "会员列表";
            // The page model is assigned through the field, before any binding exists, so no
            // notification is raised for it.
            listPage = new ListPageControlModel();
        }

        [RelayCommand]
        public async Task WindowLoaded()
        {
            // Activation subscribes this model to page-change and member-change messages. They
            // keep reloading the list until WindowClosed sets IsActive back to false.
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
            // The list reloads only when the add dialog returns true; cancelling the dialog costs
            // no query.
            if (new User_AddWindow() { Owner = owner }.ShowDialog() == true)
            {
                await QueryDataAsync();
            }
        }

        public async void Receive(ListPageControlModelChangedMessage message)
        {
            // Every list window's page control sends the same message type, so the sender's page
            // model is compared with this window's own model.
            if (message.Value == ListPage)
            {
                await QueryDataAsync();
            }
        }

        /// <summary>
        /// Any member change message reloads the page, whatever member or store the message
        /// concerns.
        /// </summary>
        public async void Receive(UserInfoModelChangedMessage message)
        {
            await QueryDataAsync();
        }

        public async Task QueryDataAsync()
        {
            using var db = SqlSugarClientHelper.NewSqlSugarClient();
            // Rows are first limited to App.Session.StoreId, then searched. A null Phone never
            // matches the fragment, but that row can still match on IC or Name. The left join
            // keeps a member whose store row is missing, with a null StoreName. Pages follow IC
            // ascending, 1-based: page 3 of size 20 holds rows 41 to 60.
            var datas = await db.Queryable<Users>()
                .Where(d => d.StoreId == App.Session.StoreId)
                .WhereIF(SearchKey != null, d => d.IC.Contains(SearchKey!) || d.Name.Contains(SearchKey!) || d.Phone!.Contains(SearchKey!))
                .LeftJoin<Stores>((d, s) => d.StoreId == s.Id)
                .Select((d, s) => new UserInfoModel
                {
                    Id = d.Id,
                    IC = d.IC,
                    Name = d.Name,
                    Phone = d.Phone,
                    Sex = d.Sex,
                    Pic = d.Pic,
                    Note = d.Note,
                    CTime = d.CTime,
                    Expire = d.Expire,
                    Balance = d.Balance,
                    StoreId = d.StoreId,
                    StoreName = s.Name
                })
                .OrderBy(d => d.IC, OrderByType.Asc)
                .ToPageListAsync(ListPage?.PageNumber ?? 1, ListPage?.PageSize ?? 20);
            // Replacing the collection raises one PropertyChanged, so the view swaps the whole
            // page at once.
            PageDatas = new ObservableCollection<UserInfoModel>(datas);
        }
    }
}
