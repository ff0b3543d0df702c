/*
 * Stand-in for OxyPlot.Wpf, which is not served here: PlotView, a renderer, is replaced by a plain
 * control whose Model holds OxyPlot.Core's PlotModel and that shows each series' title and its points
 * (the day and the value) as text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using OxyPlot.Axes;
using OxyPlot.Series;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf;

public class PlotView : ContentControl
{
    public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(nameof(Model), typeof(PlotModel), typeof(PlotView),
        new PropertyMetadata(null, (d, e) => ((PlotView)d).Show((PlotModel?)e.NewValue)));

    public PlotModel? Model
    {
        get => (PlotModel?)GetValue(ModelProperty);
        set => SetValue(ModelProperty, value);
    }

    private void Show(PlotModel? model)
    {
        var panel = new StackPanel();
        foreach (var series in model?.Series.OfType<DataPointSeries>() ?? Enumerable.Empty<DataPointSeries>())
        {
            panel.Children.Add(new TextBlock { Text = series.Title });
            foreach (var point in series.Points)
            {
                panel.Children.Add(new TextBlock { Text = $"{DateTimeAxis.ToDateTime(point.X, TimeSpan.FromSeconds(1)):yyyy-MM-dd}  {point.Y}" });
            }
        }
        Content = new ScrollViewer { Content = panel };
    }
}
