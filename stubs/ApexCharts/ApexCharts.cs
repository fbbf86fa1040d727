// Stand-in for the Blazor-ApexCharts package (not served here): the members the client's charts
// use. Each series draws its points plainly as an SVG of bars or a line, with every value written
// beside its point, so the numbers can be read.
using System.Globalization;
using System.Text;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace ApexCharts;

/// <summary>
/// Draws each series itself as an inline SVG in the render tree: bars or a polyline, with each
/// value written as text. The package instead draws through the ApexCharts JavaScript library over
/// JS interop. These enums hold only two series types, two modes and one palette, where the package
/// offers many more. The options classes carry only markers, stroke and theme.
/// </summary>
public enum SeriesType { Bar, Line }

public enum Mode { Light, Dark }

public enum PaletteType { Palette1 }

public class Markers
{
    public int Size { get; set; }
}

public class Stroke
{
    public double Width { get; set; } = 2;
}

public class Theme
{
    public Mode Mode { get; set; }
    public PaletteType Palette { get; set; }
}

public class ApexChartOptions<TItem> where TItem : class
{
    public Markers Markers { get; set; }
    public Stroke Stroke { get; set; }
    public Theme Theme { get; set; }
}

/// <summary>
/// A titled frame whose series draw themselves inside it.
/// </summary>
public class ApexChart<TItem> : ComponentBase where TItem : class
{
    [Parameter] public ApexChartOptions<TItem> Options { get; set; } = new();
    [Parameter] public string Title { get; set; }
    [Parameter] public object Height { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    bool _rendered;

    internal int SeriesIndex;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        SeriesIndex = 0;
        var dark = Options?.Theme?.Mode == Mode.Dark;
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "apex-chart");
        builder.AddAttribute(2, "style", $"color:{(dark ? "#f5f5f5" : "#212121")};");
        if (!string.IsNullOrEmpty(Title))
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "apex-chart-title");
            builder.AddContent(5, Title);
            builder.CloseElement();
        }
        builder.OpenComponent<CascadingValue<ApexChart<TItem>>>(6);
        builder.AddAttribute(7, "Value", this);
        builder.AddAttribute(8, "ChildContent", ChildContent);
        builder.CloseComponent();
        builder.CloseElement();
    }

    protected override void OnAfterRender(bool firstRender) => _rendered = true;

    /// <summary>
    /// Draws the chart again with the current options and data; a chart not rendered yet has
    /// nothing to draw.
    /// </summary>
    public Task RenderAsync() => _rendered ? InvokeAsync(StateHasChanged) : Task.CompletedTask;
}

/// <summary>
/// One series: an x and a y value per item, drawn as bars or as a line.
/// </summary>
public class ApexPointSeries<TItem> : ComponentBase where TItem : class
{
    static readonly string[] Palette1 = { "#008FFB", "#00E396", "#FEB019", "#FF4560", "#775DD0" };

    [CascadingParameter] public ApexChart<TItem> Chart { get; set; }
    [Parameter] public IEnumerable<TItem> Items { get; set; }
    [Parameter] public string Name { get; set; }
    [Parameter] public SeriesType SeriesType { get; set; }
    [Parameter] public Func<TItem, object> XValue { get; set; }
    [Parameter] public Func<TItem, decimal?> YValue { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var index = Chart == null ? 0 : Chart.SeriesIndex++;
        var options = Chart?.Options;
        var color = Palette1[index % Palette1.Length];
        var points = (Items ?? Enumerable.Empty<TItem>())
            .Select(item => (X: Convert.ToString(XValue?.Invoke(item), CultureInfo.InvariantCulture), Y: YValue?.Invoke(item) ?? 0m))
            .ToList();

        const double height = 160, top = 20, bottom = 20;
        const double step = 40;
        var width = Math.Max(step, points.Count * step);
        var max = points.Count == 0 ? 0m : points.Max(p => p.Y);
        double Y(decimal value) => top + (max <= 0 ? height : height - (double)(value / max) * height);
        string F(double value) => value.ToString("0.##", CultureInfo.InvariantCulture);

        var svg = new StringBuilder();
        svg.Append($"<svg class=\"apex-series\" viewBox=\"0 0 {F(width)} {F(top + height + bottom)}\" width=\"100%\" style=\"max-height:200px\" fill=\"currentColor\" font-size=\"10\" text-anchor=\"middle\">");
        for (var i = 0; i < points.Count; i++)
        {
            var x = i * step + step / 2;
            var y = Y(points[i].Y);
            if (SeriesType == SeriesType.Bar)
                svg.Append($"<rect x=\"{F(x - step / 4)}\" y=\"{F(y)}\" width=\"{F(step / 2)}\" height=\"{F(top + height - y)}\" fill=\"{color}\"/>");
            else if (options?.Markers?.Size > 0)
                svg.Append($"<circle cx=\"{F(x)}\" cy=\"{F(y)}\" r=\"{options.Markers.Size}\" fill=\"{color}\"/>");
            svg.Append($"<text x=\"{F(x)}\" y=\"{F(y - 4)}\">{points[i].Y.ToString(CultureInfo.InvariantCulture)}</text>");
            svg.Append($"<text x=\"{F(x)}\" y=\"{F(top + height + bottom - 4)}\">{System.Net.WebUtility.HtmlEncode(points[i].X)}</text>");
        }
        if (SeriesType == SeriesType.Line && points.Count > 0)
        {
            var line = string.Join(" ", points.Select((p, i) => $"{F(i * step + step / 2)},{F(Y(p.Y))}"));
            svg.Append($"<polyline points=\"{line}\" fill=\"none\" stroke=\"{color}\" stroke-width=\"{F(options?.Stroke?.Width ?? 2)}\"/>");
        }
        svg.Append("</svg>");

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "apex-series-name");
        builder.AddAttribute(2, "style", $"color:{color};");
        builder.AddContent(3, Name);
        builder.CloseElement();
        builder.AddMarkupContent(4, svg.ToString());
    }
}
