/*
 * Backs a window that lists the current store's book stock records, filtered by keyword and date
 * range and ordered newest first. Search, window load and page-change messages from the pager all
 * go through QueryDataAsync, which reads one page into PageDatas. Export runs the same joins and
 * filters without paging, writes every match to a workbook and reports the outcome in a message
 * window. The window must activate the model on load so that pager messages reach Receive, and
 * deactivate it on close.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GARTARIA.DatabaseModels;
using GARTARIA.ValueChangedMessages;
using Microsoft.Win32;
using MiniExcelLibs;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace GARTARIA.ViewModels
{
    public partial class BookStockListWindowModel : ObservableRecipient, IRecipient<ListPageControlModelChangedMessage>
    {
        [ObservableProperty]
        public string searchKey;

        [ObservableProperty]
        public DateTime? beginTime;

        [ObservableProperty]
        public DateTime? endTime;

        /// <summary>
        /// Upper bound used with a strict less-than test: if EndTime is midnight of day D, this
        /// gives midnight of D+1, so records from anywhere in day D still match. A null EndTime
        /// stays null and drops the filter.
        /// </summary>
        public DateTime? EndTimeValue => EndTime?.AddDays(1);

        [ObservableProperty]
        public ObservableCollection<BookStockInfoModel> pageDatas;

        [ObservableProperty]
        public ListPageControlModel listPage;

        [ObservableProperty]
        public string windowTitle;

        public BookStockListWindowModel()
        {
            WindowTitle = "库存列表";
            // Sets the backing field directly, so no change notification is raised. The pager
            // model exists before any binding reads ListPage, and Receive later compares incoming
            // messages against this instance.
            listPage = new ListPageControlModel();
        }

        [RelayCommand]
        public async Task WindowLoaded()
        {
            // Activating the recipient registers it with the messenger. It must happen before
            // paging can drive requeries through Receive.
            IsActive = true;

            await QueryDataAsync();
        }

        [RelayCommand]
        public void WindowClosed()
        {
            // Unregisters from the messenger so a closed window no longer requeries when pager
            // messages arrive.
            IsActive = false;
        }

        [RelayCommand]
        public async Task Search()
        {
            await QueryDataAsync();
        }

        [RelayCommand]
        public async Task Export(Window owner)
        {
            try
            {
                // A role value of 0 is refused before any dialog opens or any query runs.
                if (App.Session.AccountRole == 0)
                {
                    MessageWindowHelper.Show(owner, "需要管理员权限!", false);
                    return;
                }

                SaveFileDialog dialog = new SaveFileDialog()
                {
                    FileName = $"图书借阅系统_库存记录_{DateTime.Now:yyyy年MM月dd日_HH时mm分ss秒}_导出数据.xlsx",
                    DefaultExt = ".xlsx",
                    Filter = "Excel文件|*.xlsx"
                };
                var result = dialog.ShowDialog();
                // ShowDialog returns a nullable bool, so both cancel (false) and null end the
                // export without a message.
                if (result != true) return;

                using var sqlSugarClient = SqlSugarClientHelper.NewSqlSugarClient();
                // Same joins, filters and ordering as QueryDataAsync, but ToListAsync returns
                // every matching row rather than a single page.
                var datas = await sqlSugarClient.Queryable<BookStocks>()
                    .LeftJoin<Books>((s, b) => s.BookId == b.Id)
                    .LeftJoin<Accounts>((s, b, a) => s.AccountId == a.Id)
                    .LeftJoin<Users>((s, b, a, u) => s.UserId == u.Id)
                    .Where((s, b, a, u) => b.StoreId == App.Session.StoreId)
                    .WhereIF(SearchKey != null, (s, b, a, u) => b.Name.Contains(SearchKey) || b.ISBN.Contains(SearchKey))
                    .WhereIF(BeginTime.HasValue, (s, b, a, u) => s.CTime >= BeginTime)
                    .WhereIF(EndTimeValue.HasValue, (s, b, a, u) => s.CTime < EndTimeValue)
                    .Select((s, b, a, u) => new BookStockInfoModel()
                    {
                        Id = s.Id,
                        Account = a.Account,
                        AccountId = s.AccountId,
                        BookId = s.BookId,
                        BookISBN = b.ISBN,
                        BookName = b.Name,
                        Count = s.Count,
                        CTime = s.CTime,
                        Note = s.Note,
                        UserId = s.UserId
                    })
                    .OrderBy(s => s.CTime, OrderByType.Desc)
                    .ToListAsync();

                // The dictionary keys become the sheet's column headers, in this order. Null text
                // is replaced with an empty string, and the time and count are formatted as
                // strings.
                var newDatas = datas.Select(d => new Dictionary<string, string?>
                {
                    ["ISBN"] = d.BookISBN??"",
                    ["书名"] = d.BookName??"",
                    ["时间"] = $"{d.CTime:yyyy-MM-dd HH:mm:ss}",
                    ["数量"] = $"{d.Count}",
                    ["操作员"] = d.Account??"",
                    ["备注"] = d.Note??""
                });

                await MiniExcel.SaveAsAsync(
                    dialog.FileName,
                    newDatas.ToArray(),
                    sheetName: "Sheet1",
                    excelType: ExcelType.UNKNOWN);

                MessageWindowHelper.Show(owner, "导出成功!", false);
            }
            catch (Exception ex)
            {
                // Any failure, including query and file write errors, is logged and shown to the
                // user, so the command itself never throws.
                NLog.LogManager.GetCurrentClassLogger().Error(ex);
                MessageWindowHelper.Show(owner, $"导出失败：{ex.Message}!", false);
            }
        }

        public async void Receive(ListPageControlModelChangedMessage message)
        {
            // Only a change from this model's own pager triggers a requery. Messages from other
            // pagers are ignored.
            if (message.Value == ListPage)
            {
                await QueryDataAsync();
            }
        }

        public async Task QueryDataAsync()
        {
            using var sqlSugarClient = SqlSugarClientHelper.NewSqlSugarClient();
            // Filters rows to the session's store through the joined book. If ListPage is null,
            // paging falls back to page 1 with 20 rows. For example, page 3 with size 20 returns
            // matches 41 to 60.
            var result = await sqlSugarClient.Queryable<BookStocks>()
                    .LeftJoin<Books>((s, b) => s.BookId == b.Id)
                    .LeftJoin<Accounts>((s, b, a) => s.AccountId == a.Id)
                    .LeftJoin<Users>((s, b, a, u) => s.UserId == u.Id)
                    .Where((s, b, a, u) => b.StoreId == App.Session.StoreId)
                    .WhereIF(SearchKey != null, (s, b, a, u) => b.Name.Contains(SearchKey) || b.ISBN.Contains(SearchKey))
                    .WhereIF(BeginTime.HasValue, (s, b, a, u) => s.CTime >= BeginTime)
                    .WhereIF(EndTimeValue.HasValue, (s, b, a, u) => s.CTime < EndTimeValue)
                    .Select((s, b, a, u) => new BookStockInfoModel()
                    {
                        Id = s.Id,
                        Account = a.Account,
                        AccountId = s.AccountId,
                        BookId = s.BookId,
                        BookISBN = b.ISBN,
                        BookName = b.Name,
                        Count = s.Count,
                        CTime = s.CTime,
                        Note = s.Note,
                        UserId = s.UserId
                    })
                    .OrderBy(s => s.CTime, OrderByType.Desc)
                    .ToPageListAsync(ListPage?.PageNumber ?? 1,
                    ListPage?.PageSize ?? 20);

            // Replaces the whole collection instead of editing it, so the property change
            // notification rebinds the list.
            PageDatas = new ObservableCollection<BookStockInfoModel>(result);
        }
    }
}
