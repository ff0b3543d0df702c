/*
 * Totals activity for the current session's store over a date range and exposes each figure as a
 * bindable property. The load and search commands both run the same query routine. That routine
 * opens one database client, runs ten count or sum queries in turn and assigns each result to its
 * property, so the view updates as each figure arrives. The two dates are shared filter state that
 * the view edits before searching.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GARTARIA.DatabaseModels;
using SqlSugar;
using System.Data;

namespace GARTARIA.ViewModels
{
    /// <summary>
    /// 报表汇总窗口
    /// </summary>
    public partial class ReportsSummaryWindowModel : ObservableObject
    {
        /// <summary>
        /// Both dates start at today, so the figures shown on first load cover the current day
        /// only.
        /// </summary>
        public ReportsSummaryWindowModel()
        {
            WindowTitle = "数据汇总";
            StartDate = DateTime.Today;
            EndDate = DateTime.Today;
        }

        [ObservableProperty]
        public int  userCount;

        [ObservableProperty]
        public int bookCount;

        [ObservableProperty]
        public int rentCount;

        [ObservableProperty]
        public int inStoreCount;

        [ObservableProperty]
        public decimal rechargeAmount;

        [ObservableProperty]
        public decimal payAmount;

        /// <summary>
        /// PayAmount1 to PayAmount4 split spending by trade type into entry, loan, renewal and
        /// resale, while PayAmount holds every non-top-up type together.
        /// </summary>
        [ObservableProperty]
        public decimal payAmount1;

        [ObservableProperty]
        public decimal payAmount2;
        
        [ObservableProperty]
        public decimal payAmount3;
        
        [ObservableProperty]
        public decimal payAmount4;

        /// <summary>
        /// A null date leaves that end of the range open, since every query adds its date filter
        /// only when the value is set.
        /// </summary>
        [ObservableProperty]
        public DateTime? startDate;

        [ObservableProperty]
        public DateTime? endDate;

        [ObservableProperty]
        public string? windowTitle;

        
        /// <summary>
        /// Runs when the window loads, so figures appear without pressing search.
        /// </summary>
        [RelayCommand]
        public async Task WindowLoaded()
        {
            await QueryDataAsync();
        }

        [RelayCommand]
        public async Task Search()
        {
            await QueryDataAsync();
        }

        private async Task QueryDataAsync()
        {
            // One client serves all ten queries in sequence and is disposed after the last one.
            using (SqlSugarClient sqlSugarClient = SqlSugarClientHelper.NewSqlSugarClient())
            {
                // Dates are compared by their Date part, so the end day counts in full: with both
                // dates set to one day, a row stamped 23:59 on that day is counted.
                UserCount =await sqlSugarClient.Queryable<Users>()
                         .WhereIF(StartDate.HasValue, d => d.CTime.Date>=StartDate)
                         .WhereIF(EndDate.HasValue, d => d.CTime.Date <= EndDate)
                         .Where(d=>d.StoreId==App.Session!.StoreId)
                         .CountAsync();

                BookCount = await sqlSugarClient.Queryable<Books>()
                         .WhereIF(StartDate.HasValue, d => d.CTime.Date >= StartDate)
                         .WhereIF(EndDate.HasValue, d => d.CTime.Date <= EndDate)
                         .Where(d => d.StoreId == App.Session!.StoreId)
                         .CountAsync();

                // Loans are filtered by the store of their book through the join to Books, so a
                // loan whose book has another store, or no matching book row, is left out.
                RentCount = await sqlSugarClient.Queryable<UserRents>()
                         .WhereIF(StartDate.HasValue, d => d.LTime.Date >= StartDate)
                         .WhereIF(EndDate.HasValue, d => d.LTime.Date <= EndDate)
                         .LeftJoin<Books>((d, b) => d.BookId == b.Id)
                         .Where((d, b) => b.StoreId == App.Session!.StoreId)
                         .CountAsync();

                InStoreCount = await sqlSugarClient.Queryable<UserTimes>()
                         .WhereIF(StartDate.HasValue, d => d.ITime.Date >= StartDate)
                         .WhereIF(EndDate.HasValue, d => d.ITime.Date <= EndDate)
                         .Where(d => d.StoreId == App.Session!.StoreId)
                         .CountAsync();

                // Top-ups are the trades whose type is 充值, and every spending figure below uses
                // the same date and store filters with a different type test.
                RechargeAmount = await sqlSugarClient.Queryable<UserTrades>()
                         .WhereIF(StartDate.HasValue, d => d.CTime.Date >= StartDate)
                         .WhereIF(EndDate.HasValue, d => d.CTime.Date <= EndDate)
                         .Where(d => d.Type == "充值")
                         .Where(d => d.StoreId == App.Session!.StoreId)
                         .SumAsync(d => d.Amount);

                // The sum is negated for display, so spending rows summing to -30 show as 30.
                PayAmount = 0 - await sqlSugarClient.Queryable<UserTrades>()
                         .WhereIF(StartDate.HasValue, d => d.CTime.Date >= StartDate)
                         .WhereIF(EndDate.HasValue, d => d.CTime.Date <= EndDate)
                         .Where(d => d.Type != "充值")
                         .Where(d => d.StoreId == App.Session!.StoreId)
                         .SumAsync(d => d.Amount);

                PayAmount1 = 0 - await sqlSugarClient.Queryable<UserTrades>()
                         .WhereIF(StartDate.HasValue, d => d.CTime.Date >= StartDate)
                         .WhereIF(EndDate.HasValue, d => d.CTime.Date <= EndDate)
                         .Where(d => d.Type == "进场")
                         .Where(d => d.StoreId == App.Session!.StoreId)
                         .SumAsync(d => d.Amount);

                PayAmount2 = 0 - await sqlSugarClient.Queryable<UserTrades>()
                         .WhereIF(StartDate.HasValue, d => d.CTime.Date >= StartDate)
                         .WhereIF(EndDate.HasValue, d => d.CTime.Date <= EndDate)
                         .Where(d => d.Type == "借阅")
                         .Where(d => d.StoreId == App.Session!.StoreId)
                         .SumAsync(d => d.Amount);

                PayAmount3 = 0 - await sqlSugarClient.Queryable<UserTrades>()
                         .WhereIF(StartDate.HasValue, d => d.CTime.Date >= StartDate)
                         .WhereIF(EndDate.HasValue, d => d.CTime.Date <= EndDate)
                         .Where(d => d.Type == "续期")
                         .Where(d => d.StoreId == App.Session!.StoreId)
                         .SumAsync(d => d.Amount);

                PayAmount4 = 0 - await sqlSugarClient.Queryable<UserTrades>()
                         .WhereIF(StartDate.HasValue, d => d.CTime.Date >= StartDate)
                         .WhereIF(EndDate.HasValue, d => d.CTime.Date <= EndDate)
                         .Where(d => d.Type == "转售")
                         .Where(d => d.StoreId == App.Session!.StoreId)
                         .SumAsync(d => d.Amount);
            }
        }
    }
}
