/*
 * Draws daily cash top-ups over the last 30 days as a single line. Running the loaded command
 * calls QueryDataAsync, which groups every UserTrades row in the range by calendar day and sums
 * only the amounts whose Type marks a top-up. It then assigns a new PlotModel with a date axis and
 * a money axis. Each load replaces the previous model.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GARTARIA.Models;
using MiniExcelLibs;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot;
using SqlSugar;

namespace GARTARIA.ViewModels
{
    public partial class ReportsRechargeWindowModel : ObservableObject
    {
        /// <summary>
        /// Backing field for the generated PlotViewModel property, which raises change notification
        /// on assignment.
        /// </summary>
        [ObservableProperty]
        public PlotModel plotViewModel;
        [ObservableProperty]
        public string windowTitle;
        public ReportsRechargeWindowModel()
        {
            WindowTitle = "充值统计";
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
            // The filter keeps every trade type, and the sum counts only top-up amounts. A day
            // with top-ups of 50 and 30 plus one other trade gives 80. A day with trades but no
            // top-ups still gets a point at 0, while days with no trades at all are missing.
            var query = db.Queryable<DatabaseModels.UserTrades>()
                .Where(i => i.CTime >= startTime && i.CTime <= endtime)
                .GroupBy(i => i.CTime.Date)
                .OrderBy(ip => ip.CTime.Date)
                .Select<group_date_amount<DateTime, decimal>>(it => new group_date_amount<DateTime, decimal>
                {
                    Date = it.CTime.Date,
                    Amount = SqlFunc.AggregateSum(it.Type == "充值" ? it.Amount : 0)
                });

            Debug.WriteLine(query.ToSqlString());

            // 执行查询
            var res = await query.ToListAsync();

            PlotViewModel = new PlotModel();

            var series1 = new LineSeries
            {
                Title = "现金充值（元）",
                YAxisKey = "y",
                MarkerType = MarkerType.None
            };

            for (int i = 0; i < res.Count; i++)
            {
                // The summed amount is plotted as is, without the sign flip used for spending, and
                // converted from decimal to double for OxyPlot.
                series1.Points.Add(new DataPoint(DateTimeAxis.ToDouble(res[i].Date), Convert.ToDouble(res[i].Amount)));
            }

            PlotViewModel.Series.Add(series1);

            var xDateAxis = new DateTimeAxis() { Position = AxisPosition.Bottom, Title = "日期", MajorGridlineStyle = LineStyle.Solid, IsZoomEnabled = false, IsPanEnabled = false };
            var yAxis1 = new LinearAxis() { Position = AxisPosition.Left, Title = "充值/元", MajorGridlineStyle = LineStyle.Solid, IsZoomEnabled = false, IsPanEnabled = false };
            // Keeps the money axis starting at zero.
            yAxis1.Minimum = 0;

            PlotViewModel.Axes.Add(xDateAxis);
            PlotViewModel.Axes.Add(yAxis1);
        }
    }
}
