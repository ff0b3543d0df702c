/*
 * Draws a line chart of books lent per day over the last 30 days. Running the loaded command calls
 * QueryDataAsync, which totals UserRents records per calendar day and then assigns a new PlotModel
 * with one series and a date axis and a count axis. Every load queries again and replaces the
 * previous model.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GARTARIA.Models;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot;
using SqlSugar;

namespace GARTARIA.ViewModels
{
    public partial class ReportsOutBookWindowModel : ObservableObject
    {
        /// <summary>
        /// Backing field for the generated PlotViewModel property, which raises change notification
        /// when a new model is assigned.
        /// </summary>
        [ObservableProperty]
        public PlotModel plotViewModel;
        [ObservableProperty]
        public string windowTitle;
        /// <summary>
        /// Sets the window title shown by the bound view.
        /// </summary>
        public ReportsOutBookWindowModel()
        {
            WindowTitle = "借阅统计";
        }

        [RelayCommand]
        public async Task WindowLoaded()
        {
            await QueryDataAsync();
        }

        private async Task QueryDataAsync()
        {
            // The range ends now and starts 30 days earlier at the same time of day.
            DateTime startTime = DateTime.Now.AddDays(-30);
            DateTime endtime = DateTime.Now;
            using var db = SqlSugarClientHelper.NewSqlSugarClient();
            // Sums the Count column per day instead of counting rows: two records on one day with
            // Count 2 and 3 give 5. Only days with records appear, in ascending date order.
            var query = db.Queryable<DatabaseModels.UserRents>()
                .Where(i => i.LTime >= startTime && i.LTime <= endtime)
                .GroupBy(i => i.LTime.Date)
                .OrderBy(ip => ip.LTime.Date)
                .Select<group_date_count<DateTime, int>>(it => new group_date_count<DateTime, int> { Date = it.LTime.Date, Count = SqlFunc.AggregateSum(it.Count) });

            // Prints the generated SQL in debug builds only.
            Debug.WriteLine(query.ToSqlString());

            // 执行查询
            var res = await query.ToListAsync();

            PlotViewModel = new PlotModel();

            var series1 = new LineSeries
            {
                Title = "借阅数量（册）",
                YAxisKey = "y",
                MarkerType = MarkerType.None
            };

            for (int i = 0; i < res.Count; i++)
            {
                series1.Points.Add(new DataPoint(DateTimeAxis.ToDouble(res[i].Date), res[i].Count));
            }
            PlotViewModel.Series.Add(series1);

            var xDateAxis = new DateTimeAxis() { Position = AxisPosition.Bottom, Title = "日期", MajorGridlineStyle = LineStyle.Solid, IsZoomEnabled = false, IsPanEnabled = false };
            var yAxis1 = new LinearAxis() { Position = AxisPosition.Left, Title = "数量", MajorGridlineStyle = LineStyle.Solid, IsZoomEnabled = false, IsPanEnabled = false };
            // Keeps the y axis starting at zero.
            yAxis1.Minimum = 0;

            PlotViewModel.Axes.Add(xDateAxis);
            PlotViewModel.Axes.Add(yAxis1);
        }
    }
}
