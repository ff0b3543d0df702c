/*
 * Lists the session store's books one page at a time, filtered by a book name or ISBN fragment.
 * Load, search, a successful add, a page change on this window's own page control and any book
 * change message all reload the page. Messages are handled between window load and close.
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
    public partial class BookListWindowModel : ObservableRecipient,
        IRecipient<ListPageControlModelChangedMessage>, IRecipient<BookInfoModelChangedMessage>
    {
        /// <summary>
        /// A fragment matched against Name or ISBN; null turns the filter off.
        /// </summary>
        [ObservableProperty]
        public string? searchKey;

        [ObservableProperty]
        public ObservableCollection<BookInfoModel>? pageDatas;

        /// <summary>
        /// This window's own pager. Page-change messages are acted on only when they carry this
        /// instance.
        /// </summary>
        [ObservableProperty]
        public ListPageControlModel listPage;

        [ObservableProperty]
        public string? windowTitle;

        public BookListWindowModel()
        {
            WindowTitle = "图书列表";
            // Created here so that ListPage is not null before any query reads its page number and
            // size.
            listPage = new ListPageControlModel();
        }

        [RelayCommand]
        public async Task WindowLoaded()
        {
            // Setting IsActive to true registers the IRecipient handlers with the messenger.
            // WindowClosed unregisters them, so a closed window stops reloading.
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
            // Reloads only when the add dialog returns true.
            if (new Book_AddWindow() { Owner = owner }.ShowDialog() == true)
            {
                await QueryDataAsync();
            }
        }

        /// <summary>
        /// async void because IRecipient.Receive must return void.
        /// </summary>
        public async void Receive(ListPageControlModelChangedMessage message)
        {
            if (message.Value == ListPage)
            {
                await QueryDataAsync();
            }
        }

        public async void Receive(BookInfoModelChangedMessage message)
        {
            await QueryDataAsync();
        }

        /// <summary>
        /// Reads the session store's books sorted by name, one page at a time. For example, page 3
        /// with size 20 returns rows 41 to 60. A null ListPage falls back to page 1 with size 20.
        /// </summary>
        public async Task QueryDataAsync()
        {
            using var db = SqlSugarClientHelper.NewSqlSugarClient();
            var datas = await db.Queryable<Books>()
                .Where(d => d.StoreId == App.Session.StoreId)
                .WhereIF(SearchKey != null, d => d.Name.Contains(SearchKey!) || d.ISBN.Contains(SearchKey!))
                .Select(d => new BookInfoModel
                {
                    Id = d.Id,
                    ISBN = d.ISBN,
                    Name = d.Name,
                    Pic = d.Pic,
                    Url = d.Url,
                    Author = d.Author,
                    Press = d.Press,
                    Pages = d.Pages,
                    Year = d.Year,
                    BookShelf = d.BookShelf,
                    Count = d.Count,
                    StoreId = d.StoreId,
                    CTime = d.CTime
                })
                .OrderBy(d => d.Name, OrderByType.Asc)
                .ToPageListAsync(ListPage?.PageNumber ?? 1, ListPage?.PageSize ?? 20);
            // A new collection replaces the old one, so the bound list refreshes through the
            // property change.
            PageDatas = new ObservableCollection<BookInfoModel>(datas);
        }
    }
}
