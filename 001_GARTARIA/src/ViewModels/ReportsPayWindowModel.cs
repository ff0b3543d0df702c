/*
 * Draws daily spending totals for four trade types over the last 30 days, one line each. Running
 * the loaded command calls QueryDataAsync, which runs four grouped sums over UserTrades one after
 * another on a single client. Each query filters on a different Type value. Their results become
 * four series on a new PlotModel with a shared date axis and money axis. Each load replaces the
 * whole model.
 */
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
    public partial class ReportsPayWindowModel : ObservableObject
    {
        /// <summary>
        /// Backing field for the generated PlotViewModel property, which notifies the view when a
        /// new model is assigned.
        /// </summary>
        [ObservableProperty]
        public PlotModel plotViewModel;
        [ObservableProperty]
        public string windowTitle;
        public ReportsPayWindowModel()
        {
            WindowTitle = "消费统计";
        }

        /// <summary>
        /// Generates WindowLoadedCommand, which awaits the four queries and the chart build.
        /// </summary>
        [RelayCommand]
        public async Task WindowLoaded()
        {
            await QueryDataAsync();
        }

        private async Task QueryDataAsync()
        {
            // The four queries share this range, which runs from 30 days before now up to now.
            DateTime startTime = DateTime.Now.AddDays(-30);
            DateTime endtime = DateTime.Now;

            // The using declaration disposes the client when the method ends, after all four
            // queries have completed.
            using var db = SqlSugarClientHelper.NewSqlSugarClient();

            // 执行查询
            var inStoreList = await db.Queryable<DatabaseModels.UserTrades>()
                .Where(i => i.Type == "进场" && i.CTime >= startTime && i.CTime <= endtime)
                .GroupBy(i => i.CTime.Date)
                .OrderBy(ip => ip.CTime.Date)
                .Select<group_date_amount<DateTime, decimal>>(it => new group_date_amount<DateTime, decimal> { Date = it.CTime.Date, Amount = SqlFunc.AggregateSum(it.Amount) })
                .ToListAsync();
            // Same query shape as the first, with a different Type filter. Each list holds only
            // the days on which that type has trades, so the four series can have different sets
            // of dates.
            var rentList = await db.Queryable<DatabaseModels.UserTrades>()
                .Where(i => i.Type == "借阅" && i.CTime >= startTime && i.CTime <= endtime)
                .GroupBy(i => i.CTime.Date)
                .OrderBy(ip => ip.CTime.Date)
                .Select<group_date_amount<DateTime, decimal>>(it => new group_date_amount<DateTime, decimal> { Date = it.CTime.Date, Amount = SqlFunc.AggregateSum(it.Amount) })
                .ToListAsync();
            // Again the same shape, only the Type value changes.
            var expireList = await db.Queryable<DatabaseModels.UserTrades>()
                .Where(i => i.Type == "续期" && i.CTime >= startTime && i.CTime <= endtime)
                .GroupBy(i => i.CTime.Date)
                .OrderBy(ip => ip.CTime.Date)
                .Select<group_date_amount<DateTime, decimal>>(it => new group_date_amount<DateTime, decimal> { Date = it.CTime.Date, Amount = SqlFunc.AggregateSum(it.Amount) })
                .ToListAsync();
            // Last of the four queries. The awaits run in order, so the total time is the sum of
            // all four.
            var sellList = await db.Queryable<DatabaseModels.UserTrades>()
                .Where(i => i.Type == "转售" && i.CTime >= startTime && i.CTime <= endtime)
                .GroupBy(i => i.CTime.Date)
                .OrderBy(ip => ip.CTime.Date)
                .Select<group_date_amount<DateTime, decimal>>(it => new group_date_amount<DateTime, decimal> { Date = it.CTime.Date, Amount = SqlFunc.AggregateSum(it.Amount) })
                .ToListAsync();

            // The model is published when assigned, and the four series and two axes are added to
            // it afterwards.
            PlotViewModel = new PlotModel();

            var series1 = new LineSeries
            {
                Title = "进场（元）",
                YAxisKey = "y",
                MarkerType = MarkerType.None
            };
            var series2 = new LineSeries
            {
                Title = "借阅（元）",
                YAxisKey = "y",
                MarkerType = MarkerType.None
            };
            var series3 = new LineSeries
            {
                Title = "续期（元）",
                YAxisKey = "y",
                MarkerType = MarkerType.None
            };
            var series4 = new LineSeries
            {
                Title = "转售（元）",
                YAxisKey = "y",
                MarkerType = MarkerType.None
            };

            // Amounts are negated before plotting. With the y axis floored at zero, a day whose
            // summed Amount is −120 plots at 120, and a day with a positive sum falls below the
            // visible range.
            foreach (var d in inStoreList)
            {
                series1.Points.Add(new DataPoint(DateTimeAxis.ToDouble(d.Date), Convert.ToDouble(-d.Amount)));
            }
            foreach (var d in rentList)
            {
                series2.Points.Add(new DataPoint(DateTimeAxis.ToDouble(d.Date), Convert.ToDouble(-d.Amount)));
            }
            foreach (var d in expireList)
            {
                series3.Points.Add(new DataPoint(DateTimeAxis.ToDouble(d.Date), Convert.ToDouble(-d.Amount)));
            }
            foreach (var d in sellList)
            {
                series4.Points.Add(new DataPoint(DateTimeAxis.ToDouble(d.Date), Convert.ToDouble(-d.Amount)));
            }

            // Series are added in this order, which is the order they are drawn and listed in the
            // legend.
            PlotViewModel.Series.Add(series1);
            PlotViewModel.Series.Add(series2);
            PlotViewModel.Series.Add(series3);
            PlotViewModel.Series.Add(series4);

            var xDateAxis = new DateTimeAxis() { Position = AxisPosition.Bottom, Title = "日期", MajorGridlineStyle = LineStyle.Solid, IsZoomEnabled = false, IsPanEnabled = false };
            var yAxis1 = new LinearAxis() { Position = AxisPosition.Left, Title = "消费/元", MajorGridlineStyle = LineStyle.Solid, IsZoomEnabled = false, IsPanEnabled = false };
            // Floors the money axis at zero, which works together with the negation above.
            yAxis1.Minimum = 0;

            PlotViewModel.Axes.Add(xDateAxis);
            PlotViewModel.Axes.Add(yAxis1);
        }
    }
}
