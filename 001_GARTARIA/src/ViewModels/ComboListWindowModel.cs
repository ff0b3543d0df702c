/*
 * Lists packages one page at a time, optionally filtered by name and ordered by month count.
 * Loading the window activates it as a message recipient so that paging changes reach Receive, and
 * closing the window deactivates it. Loading, searching and paging changes all rerun the same
 * query, and each run replaces PageDatas with a new collection.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GARTARIA.DatabaseModels;
using GARTARIA.ValueChangedMessages;
using SqlSugar;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace GARTARIA.ViewModels
{
    public partial class ComboListWindowModel:ObservableRecipient, IRecipient<ListPageControlModelChangedMessage>
    {
        /// <summary>
        /// 搜索key
        /// </summary>
        [ObservableProperty]
        public string searchKey;
        /// <summary>
        /// 要显示的数据
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<ComboInfoModel> pageDatas;
        /// <summary>
        /// 分页控件模型
        /// </summary>
        [ObservableProperty]
        public ListPageControlModel listPage;
        /// <summary>
        /// 窗体标题
        /// </summary>
        [ObservableProperty]
        public string windowTitle;
        public ComboListWindowModel()
        {
            WindowTitle = "套餐列表";
            // This writes the backing field directly, so no change notification is raised. The
            // instance must exist before any message arrives, because Receive compares against it.
            listPage = new ListPageControlModel();
        }

        [RelayCommand]
        public async Task WindowLoaded()
        {
            // Activation registers this object for ListPageControlModelChangedMessage; while
            // inactive, page changes do not requery.
            IsActive = true;
            await QueryDataAsync();
        }
        [RelayCommand]
        public void WindowClosed()
        {
            IsActive = false;
        }
        /// <summary>
        /// 查询数据
        /// </summary>
        /// <returns></returns>
        public async Task QueryDataAsync()
        {
            using (var db = SqlSugarClientHelper.NewSqlSugarClient())
            {
                // The name filter is added only when SearchKey is non-null. Paging falls back to
                // page 1 with 20 rows when ListPage is null. For example, page 3 with size 20
                // skips the first 40 rows after ordering by Month.
                var datas = await db.Queryable<Combos>()
                    .WhereIF(SearchKey != null, d => d.Name.Contains(SearchKey))
                    .Distinct()
                    .Select(d => new ComboInfoModel()
                    {
                        Name = d.Name,
                        Id = d.Id,
                        Month = d.Month,
                        Price = d.Price
                    })
                    .OrderBy(d => d.Month)
                    .ToPageListAsync(ListPage?.PageNumber ?? 1, ListPage?.PageSize ?? 20);
                // A new collection raises a PageDatas change, so the bound list redisplays the new
                // page.
                PageDatas = new ObservableCollection<ComboInfoModel>(datas);
            }
        }
        [RelayCommand]
        public async Task Search()
        {
            await QueryDataAsync();
        }
        /// <summary>
        /// 监听分页控件更改，同步更新页面显示
        /// </summary>
        /// <param name="message"></param>
        public async void Receive(ListPageControlModelChangedMessage message)
        {
            // The reference comparison ignores messages that carry any other paging model
            // instance.
            if (message.Value == ListPage)
            {
                await QueryDataAsync();
            }
        }
    }
}
