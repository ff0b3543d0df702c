/*
 * Builds a line chart of daily registration counts when the window loads. The load command awaits
 * the query, which groups Users rows by the date part of CTime, counts each group,
 * sorts the groups by date and adds one point per day. The finished chart is assigned to
 * PlotViewModel last, so the view receives it complete.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GARTARIA.Models;
using MiniExcelLibs.Attributes;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace GARTARIA.ViewModels;
public partial class ReportsRegisterWindowModel : ObservableObject
{
    /// <summary>
    /// The generated PlotViewModel property raises change notification only when a new PlotModel is
    /// assigned.
    /// </summary>
    [ObservableProperty]
    public PlotModel plotViewModel;

    [ObservableProperty]
    public string windowTitle;

    public ReportsRegisterWindowModel()
    {
        WindowTitle = "注册统计";
    }



    [RelayCommand]
    public async Task WindowLoaded()
    {
        await QueryDataAsync();
    }



    private async Task QueryDataAsync()
    {
        // 创建 OxyPlot 画布
        PlotModel plotModel = new PlotModel { Title = "注册统计" };

        // 创建折线图的数据
        LineSeries lineSeries = new LineSeries { Title = "每日注册人数" };

        // 查询SqlSugar 数据库
        using SqlSugarClient Db = SqlSugarClientHelper.NewSqlSugarClient();

        // 构建查询条件
        List<group_date_count<DateTime, int>> results = await Db.Queryable<DatabaseModels.Users>()
            .GroupBy(t => t.CTime.Date)
            .Select(t => new group_date_count<DateTime, int>
            {
                Date = t.CTime.Date,
                Count = SqlFunc.AggregateCount(t.CTime)
            })
            .ToListAsync();



        // 对查询结果按日期升序排序
        var sortedData = results.OrderBy(d => d.Date).ToList();

        // 填充图表数据
        foreach (var data in sortedData)
        {
            lineSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(data.Date), data.Count));
        }

        // 将数据系列添加到画布模型中
        plotModel.Series.Add(lineSeries);
        plotModel.Axes.Add(new DateTimeAxis() { Position = AxisPosition.Bottom, Title = "日期" });

        // 更新视图模型
        PlotViewModel = plotModel;
    }

}
