using System.Threading.Tasks;
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot;
using SqlSugar;

namespace GARTARIA.ViewModels
{
    public partial class ReportsPayWindowModel : ObservableObject
    {
        [ObservableProperty]
        public PlotModel plotViewModel;
        [ObservableProperty]
        public string windowTitle;
        public ReportsPayWindowModel()
        {
            WindowTitle = "消费统计";
        }

        [RelayCommand]
        public async Task WindowLoaded()
        {
            await QueryDataAsync();
        }

        private async Task QueryDataAsync()
        {
            DateTime startTime = DateTime.Now.AddDays(-30);
            DateTime endtime = DateTime.Now;

            // 执行查询
            var bookBuyList = await Global.Db.Queryable<FundsLog>()
                .Where(i => i.OperateType == OperateType.图书采购 && i.CreateTime >= startTime && i.CreateTime <= endtime)
                .GroupBy(i => i.CreateTime.Date)
                .OrderBy(ip => ip.CreateTime.Date)
                .Select<h<DateTime, decimal>>(it => new h<DateTime, decimal> { Date = it.CreateTime.Date, Amount = SqlFunc.AggregateSum(it.Amount) })
                .ToListAsync();
            var cashList = await Global.Db.Queryable<FundsLog>()
                .Where(i => i.OperateType == OperateType.现金消费 && i.CreateTime >= startTime && i.CreateTime <= endtime)
                .GroupBy(i => i.CreateTime.Date)
                .OrderBy(ip => ip.CreateTime.Date)
                .Select<h<DateTime, decimal>>(it => new h<DateTime, decimal> { Date = it.CreateTime.Date, Amount = SqlFunc.AggregateSum(it.Amount) })
                .ToListAsync();
            var onlinePayList = await Global.Db.Queryable<FundsLog>()
                .Where(i => i.OperateType == OperateType.在线购书 && i.CreateTime >= startTime && i.CreateTime <= endtime)
                .GroupBy(i => i.CreateTime.Date)
                .OrderBy(ip => ip.CreateTime.Date)
                .Select<h<DateTime, decimal>>(it => new h<DateTime, decimal> { Date = it.CreateTime.Date, Amount = SqlFunc.AggregateSum(it.Amount) })
                .ToListAsync();
            var otherList = await Global.Db.Queryable<FundsLog>()
                .Where(i => i.OperateType == OperateType.其他书款 && i.CreateTime >= startTime && i.CreateTime <= endtime)
                .GroupBy(i => i.CreateTime.Date)
                .OrderBy(ip => ip.CreateTime.Date)
                .Select<h<DateTime, decimal>>(it => new h<DateTime, decimal> { Date = it.CreateTime.Date, Amount = SqlFunc.AggregateSum(it.Amount) })
                .ToListAsync();
            var smallList = await Global.Db.Queryable<FundsLog>()
                .Where(i => i.OperateType == OperateType.小额支出 && i.CreateTime >= startTime && i.CreateTime <= endtime)
                .GroupBy(i => i.CreateTime.Date)
                .OrderBy(ip => ip.CreateTime.Date)
                .Select<h<DateTime, decimal>>(it => new h<DateTime, decimal> { Date = it.CreateTime.Date, Amount = SqlFunc.AggregateSum(it.Amount) })
                .ToListAsync();

            PlotViewModel = new PlotModel();

            var series1 = new LineSeries
            {
                Title = "图书采购（元）",
                YAxisKey = "y",
                MarkerType = MarkerType.None
            };
            var series2 = new LineSeries
            {
                Title = "现金消费（元）",
                YAxisKey = "y",
                MarkerType = MarkerType.None
            };
            var series3 = new LineSeries
            {
                Title = "在线购书（元）",
                YAxisKey = "y",
                MarkerType = MarkerType.None
            };
            var series4 = new LineSeries
            {
                Title = "其他书款（元）",
                YAxisKey = "y",
                MarkerType = MarkerType.None
            };
            var series5 = new LineSeries
            {
                Title = "小额支出（元）",
                YAxisKey = "y",
                MarkerType = MarkerType.None
            };

            foreach (var d in bookBuyList)
            {
                series1.Points.Add(new DataPoint(DateTimeAxis.ToDouble(d.Date), Convert.ToDouble(-d.Amount)));
            }
            foreach (var d in cashList)
            {
                series2.Points.Add(new DataPoint(DateTimeAxis.ToDouble(d.Date), Convert.ToDouble(-d.Amount)));
            }
            foreach (var d in onlinePayList)
            {
                series3.Points.Add(new DataPoint(DateTimeAxis.ToDouble(d.Date), Convert.ToDouble(-d.Amount)));
            }
            foreach (var d in otherList)
            {
                series4.Points.Add(new DataPoint(DateTimeAxis.ToDouble(d.Date), Convert.ToDouble(-d.Amount)));
            }
            foreach (var d in smallList)
            {
                series5.Points.Add(new DataPoint(DateTimeAxis.ToDouble(d.Date), Convert.ToDouble(-d.Amount)));
            }

            PlotViewModel.Series.Add(series1);
            PlotViewModel.Series.Add(series2);
            PlotViewModel.Series.Add(series3);
            PlotViewModel.Series.Add(series4);
            PlotViewModel.Series.Add(series5);

            var xDateAxis = new DateTimeAxis() { Position = AxisPosition.Bottom, Title = "日期", MajorGridlineStyle = LineStyle.Solid, IsZoomEnabled = false, IsPanEnabled = false };
            var yAxis1 = new LinearAxis() { Position = AxisPosition.Left, Title = "消费/元", MajorGridlineStyle = LineStyle.Solid, IsZoomEnabled = false, IsPanEnabled = false };
            yAxis1.Minimum = 0;

            PlotViewModel.Axes.Add(xDateAxis);
            PlotViewModel.Axes.Add(yAxis1);
        }
    }
}
