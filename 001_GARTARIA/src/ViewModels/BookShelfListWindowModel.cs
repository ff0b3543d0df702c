/*
 * Loads a page of per-shelf book counts into PageDatas when the window loads, when Search
 * runs, and when this window's own paging model reports a change. Paging messages only arrive
 * while the window is active: WindowLoaded sets IsActive, which registers this recipient with the
 * messenger, and WindowClosed clears it. Each query replaces the whole collection rather than
 * updating rows.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Input;
using lhstudios.doubanisbn;
using GARTARIA.ValueChangedMessages;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace GARTARIA.ViewModels
{
    public partial class BookShelfListWindowModel : ObservableRecipient, IRecipient<ListPageControlModelChangedMessage>
    {

        public BookShelfListWindowModel()
        {
            WindowTitle = "书架列表";
            // Created here so Receive has a fixed instance to compare incoming paging messages
            // against.
            listPage = new ListPageControlModel();
        }

        [ObservableProperty] public string searchKey;
        [ObservableProperty] public ObservableCollection<BookShelfInfoModel> pageDatas;
        [ObservableProperty] public ListPageControlModel listPage;
        [ObservableProperty] public string windowTitle;


        [RelayCommand]
        public async Task WindowLoaded()
        {
            // Activating before the first query means paging changes are already delivered while
            // the initial load runs.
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



        public async void Receive(ListPageControlModelChangedMessage message)
        {
            // Reference comparison, so paging changes from other windows' models never trigger a
            // reload here.
            if (message.Value == listPage)
            {
                await QueryDataAsync();
            }
        }

        public async Task QueryDataAsync()
        {
            using var db = SqlSugarClientHelper.NewSqlSugarClient();
            // Groups all books by shelf string and counts each group; a null or empty shelf name
            // is labelled 未放置.
            List<BookShelfInfoModel> rows = await db.Queryable<DatabaseModels.Books>()
                .WhereIF(SearchKey != null, m => m.BookShelf.Contains(SearchKey))
                .GroupBy(m => m.BookShelf)
                .Select(m => new BookShelfInfoModel()
                {
                    BookShelf = string.IsNullOrEmpty(m.BookShelf) ? "未放置" : m.BookShelf,
                    Count = SqlFunc.AggregateCount(m.BookShelf),
                })
                .ToPageListAsync(ListPage?.PageNumber ?? 1, ListPage?.PageSize ?? 20);
            // A new collection is assigned so the property change swaps the bound list in one
            // step.
            PageDatas = new ObservableCollection<BookShelfInfoModel>(rows);
        }


    }
}
