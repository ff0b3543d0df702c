/*
 * Stand-in for OxyPlot.Wpf, a renderer: its PlotView is replaced by a plain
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
        new PropertyMetadata(null, (d, e) => d.Dispatcher.BeginInvoke(((PlotView)d).Show)));

    public PlotModel? Model
    {
        get => (PlotModel?)GetValue(ModelProperty);
        set => SetValue(ModelProperty, value);
    }

    // Drawn once the work under way on the UI thread is done, as the series are added after the model is set.
    private void Show()
    {
        var panel = new StackPanel();
        foreach (var series in Model?.Series.OfType<DataPointSeries>() ?? Enumerable.Empty<DataPointSeries>())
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
