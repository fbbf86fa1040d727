/*
 * Shows a daily ad-count chart for either a bot or a post, with chips to choose a 7, 30 or 90 day
 * window and a bar or line style. A host calls one of the Load overloads, which configures chart
 * options, stores the target and starts QueryData. That fetch fills _data and clears _loading, so
 * the render tree swaps a skeleton placeholder for the chart and a total. The component also
 * follows the layout's static dark-mode event to redraw with a matching theme, and unsubscribes in
 * Closed or Dispose.
 */
using ApexCharts;
using DataTransferObjects;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using System.Net.Http.Json;
using TgAdNetwork.Shared;
using TgAdNetwork.Shared.ResourceFiles;

namespace TgAdNetwork.Components;

public class ChartView : ComponentBase, IDisposable
{
    [Inject] HttpClient? HttpClient { get; set; }
    [Inject] IStringLocalizer<WasmResource>? localizer { get; set; }
    [Inject] ISnackbar? Snackbar { get; set; }

    /// <summary>
    /// SVG markup passed as the Icon of the two series-type chips.
    /// </summary>
    private const string BarsIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><rect height=\"11\" width=\"4\" x=\"4\" y=\"9\"/><rect height=\"7\" width=\"4\" x=\"16\" y=\"13\"/><rect height=\"16\" width=\"4\" x=\"10\" y=\"4\"/></g></g>";
    private const string LinesIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3.5 18.49l6-6.01 4 4L22 6.92l-1.41-1.41-7.09 7.97-4-4L2 16.99z\"/>";

    /// <summary>
    /// One entry per placeholder bar shown while loading, 13 in all; a null entry leaves the
    /// skeleton's Animation parameter unset, so that bar keeps MudSkeleton's default.
    /// </summary>
    private static readonly MudBlazor.Animation?[] SkeletonAnimations =
    {
        null, MudBlazor.Animation.False, MudBlazor.Animation.Wave,
        null, MudBlazor.Animation.False, MudBlazor.Animation.Wave,
        null, MudBlazor.Animation.False, MudBlazor.Animation.Wave,
        null, MudBlazor.Animation.False, MudBlazor.Animation.Wave,
        MudBlazor.Animation.Wave
    };

    private ApexChartOptions<MyData> _options = new ApexChartOptions<MyData>();
    private ApexChart<MyData> _chart = new ApexChart<MyData>();

    /// <summary>
    /// Days requested from the server; it starts at 7 to match the chip marked Default and changes
    /// only through SelectedPeriodChanged.
    /// </summary>
    private int getDaysCount { get; set; } = 7;
    private SeriesType seriesType { get; set; } = SeriesType.Bar;
    /// <summary>
    /// Whichever of _myBot or _myPost is set picks the statistics endpoint and the chart title;
    /// QueryData checks _myBot first.
    /// </summary>
    public BotDto? _myBot { get; set; }
    public PostDto? _myPost { get; set; }
    private List<MyData> _data { get; set; } = new List<MyData>();

    /// <summary>
    /// True from construction until the first fetch ends, and again during each refetch; while true
    /// it hides the chart and disables every chip.
    /// </summary>
    private bool _loading = true;

    /// <summary>
    /// Sequence numbers are grouped per block (0s, 10s, 20s, 30s, 40s) so Blazor's diff can match
    /// each block between the loading and loaded renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudChipSet<int>>(0);
        builder.AddAttribute(1, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, days => SelectedPeriodChanged(days)));
        builder.AddAttribute(2, "SelectionMode", SelectionMode.SingleSelection);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(chips =>
        {
            RenderPeriodChip(chips, 7, true);
            RenderPeriodChip(chips, 30, false);
            RenderPeriodChip(chips, 90, false);
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudChipSet<SeriesType>>(10);
        builder.AddAttribute(11, "Style", "margin-bottom:10px;");
        builder.AddAttribute(12, "SelectedValueChanged", EventCallback.Factory.Create<SeriesType>(this, type => SelectedSeriesTypeChanged(type)));
        builder.AddAttribute(13, "SelectionMode", SelectionMode.SingleSelection);
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(chips =>
        {
            RenderSeriesTypeChip(chips, localizer["Bars"], SeriesType.Bar, true, BarsIcon);
            RenderSeriesTypeChip(chips, localizer["Lines"], SeriesType.Line, false, LinesIcon);
        }));
        builder.CloseComponent();

        // While loading, only the chip sets and the skeleton stack are emitted; returning here
        // keeps the chart out of the tree, so _chart is captured only by a render with _loading
        // false.
        if (_loading)
        {
            builder.OpenComponent<MudStack>(20);
            builder.AddAttribute(21, "Style", "height:250px;");
            builder.AddAttribute(22, "Spacing", 1);
            builder.AddAttribute(23, "ChildContent", (RenderFragment)(stack =>
            {
                foreach (var animation in SkeletonAnimations)
                {
                    stack.OpenComponent<MudSkeleton>(0);
                    if (animation != null)
                        stack.AddAttribute(1, "Animation", animation.Value);
                    stack.CloseComponent();
                }
            }));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudStack>(30);
        builder.AddAttribute(31, "Style", "height:250px;");
        builder.AddAttribute(32, "Spacing", 1);
        builder.AddAttribute(33, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<ApexChart<MyData>>(0);
            stack.AddAttribute(1, "Options", _options);
            // The title is "@" plus the bot username for a bot, otherwise "#" plus the post id.
            stack.AddAttribute(2, "Title", _myBot == null ? $"#{_myPost.Id}" : "@" + _myBot.Username);
            stack.AddAttribute(3, "Height", 250);
            stack.AddAttribute(4, "ChildContent", (RenderFragment)(chart =>
            {
                chart.OpenComponent<ApexPointSeries<MyData>>(0);
                chart.AddAttribute(1, "Items", (IEnumerable<MyData>)_data);
                chart.AddAttribute(2, "Name", (string)localizer["AdsCount"]);
                chart.AddAttribute(3, "SeriesType", seriesType);
                chart.AddAttribute(4, "XValue", new Func<MyData, object>(e => e.Day));
                chart.AddAttribute(5, "YValue", new Func<MyData, decimal?>(e => e.Count));
                chart.CloseComponent();
            }));
            stack.AddComponentReferenceCapture(5, value => _chart = (ApexChart<MyData>)value);
            stack.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(40);
        builder.AddAttribute(41, "Align", MudBlazor.Align.Center);
        builder.AddAttribute(42, "ChildContent", (RenderFragment)(text =>
        {
            text.OpenElement(0, "small");
            // Total of all daily counts; for example counts 2, 0 and 5 give "7 over period".
            text.AddContent(1, _data.Sum(d => d.Count));
            text.AddContent(2, " over period");
            text.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Emits one chip whose Value is the day count passed to SelectedPeriodChanged; only the chip
    /// given isDefault gets the Default parameter, so a single chip starts selected.
    /// </summary>
    private void RenderPeriodChip(RenderTreeBuilder builder, int days, bool isDefault)
    {
        builder.OpenComponent<MudChip<int>>(0);
        builder.AddAttribute(1, "Size", MudBlazor.Size.Small);
        builder.AddAttribute(2, "Variant", Variant.Filled);
        builder.AddAttribute(3, "Disabled", _loading);
        builder.AddAttribute(4, "SelectedColor", MudBlazor.Color.Info);
        builder.AddAttribute(5, "Value", days);
        if (isDefault)
            builder.AddAttribute(6, "Default", (bool?)true);
        builder.AddAttribute(7, "Text", $"{days} {localizer["Days"]}");
        builder.CloseComponent();
    }

    /// <summary>
    /// Emits one chip whose Value is passed to SelectedSeriesTypeChanged; as with the period chips,
    /// only the isDefault chip starts selected.
    /// </summary>
    private void RenderSeriesTypeChip(RenderTreeBuilder builder, string text, SeriesType type, bool isDefault, string icon)
    {
        builder.OpenComponent<MudChip<SeriesType>>(0);
        builder.AddAttribute(1, "Size", MudBlazor.Size.Small);
        builder.AddAttribute(2, "Variant", Variant.Filled);
        builder.AddAttribute(3, "Text", text);
        builder.AddAttribute(4, "Disabled", _loading);
        builder.AddAttribute(5, "SelectedColor", MudBlazor.Color.Info);
        builder.AddAttribute(6, "Color", MudBlazor.Color.Default);
        builder.AddAttribute(7, "Value", type);
        if (isDefault)
            builder.AddAttribute(8, "Default", (bool?)true);
        builder.AddAttribute(9, "Icon", icon);
        builder.CloseComponent();
    }

    /// <summary>
    /// Subscribes to dark-mode changes, sets the theme, size 3 markers and width 2 strokes, records
    /// the bot and starts the first fetch without waiting for it.
    /// </summary>
    public void Load(BotDto bot)
    {
        MainLayout.DarkModeChangedAction += DarkModeChanged;
        SetTheme();
        _options.Markers = new Markers()
        {
            Size = 3
        };

        _options.Stroke = new Stroke()
        {
            Width = 2
        };

        _myBot = bot;

        QueryData();
    }

    /// <summary>
    /// Same setup as the bot overload, but records a post, so QueryData uses the post endpoint and
    /// the title shows the post id.
    /// </summary>
    public void Load(PostDto post)
    {
        MainLayout.DarkModeChangedAction += DarkModeChanged;
        SetTheme();
        _options.Markers = new Markers()
        {
            Size = 3
        };

        _options.Stroke = new Stroke()
        {
            Width = 2
        };

        _myPost = post;

        QueryData();
    }

    /// <summary>
    /// Runs as async void, so callers return at the first await; any exception is caught here and
    /// reported through an error snackbar instead of reaching the caller.
    /// </summary>
    private async void QueryData()
    {
        try
        {
            _loading = true;
            // Clearing first keeps rows from the previous period out of the new result.
            _data.Clear();

            HttpResponseMessage? _httpResponseMessage = null;
            if (_myBot != null)
            {
                _httpResponseMessage = await HttpClient.GetAsync($"botmanagement/GetStatistics?botid={_myBot.Id}&getDaysCount={getDaysCount}");
            }
            else if(_myPost != null)
            {
                _httpResponseMessage = await HttpClient.GetAsync($"postmanagement/GetStatistics?postid={_myPost.Id}&getDaysCount={getDaysCount}");
            }

            if(_httpResponseMessage.IsSuccessStatusCode)
            {
                foreach (ChartDto data in await _httpResponseMessage.Content.ReadFromJsonAsync<List<ChartDto>>())
                {
                    // Each row's year, month and day become midnight UTC and are labelled day then
                    // month, two digits each, for the X axis.
                    var d = new DateTimeOffset(data.Year, data.Month, data.Day, 0, 0, 0, new TimeSpan(0));
                    _data.Add(new MyData { Day = d.ToString("dd.MM"), Count = data.Count });
                }
                await _chart.RenderAsync();
            }
        }
        catch(Exception ex)
        {
            Snackbar.Add(localizer["SomethingWentWrong"], Severity.Error);
        }
        finally
        {
            // Runs on success or failure, so the skeleton is always replaced and the chips
            // re-enabled; InvokeAsync routes the re-render through the component's dispatcher from
            // this continuation.
            _loading = false;
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Ignores clicks during a fetch and reselection of the current period, so each change triggers
    /// at most one request.
    /// </summary>
    private void SelectedPeriodChanged(int days)
    {
        if (_loading)
            return;

        if (getDaysCount == days)
            return;

        getDaysCount = days;

        QueryData();
    }

    /// <summary>
    /// Only the series type changes, so the chart is redrawn from the existing _data without a new
    /// request.
    /// </summary>
    private async void SelectedSeriesTypeChanged(SeriesType type)
    {
        if (seriesType == type)
            return;

        seriesType = type;

        await _chart.RenderAsync();
    }

    /// <summary>
    /// Handler for the layout's static event; it rebuilds the theme for the new mode, redraws the
    /// chart, then re-renders through InvokeAsync.
    /// </summary>
    private async void DarkModeChanged(bool isDarkMode)
    {
        SetTheme();
        await _chart.RenderAsync();
        await InvokeAsync(StateHasChanged);
    }

    private void SetTheme()
    {
        _options.Theme = new Theme()
        {
            Mode = MainLayout.IsDarkModeStatic ? Mode.Dark : Mode.Light,
            Palette = PaletteType.Palette1
        };
    }

    /// <summary>
    /// Closed and Dispose both detach the dark-mode handler; removing a handler that is not
    /// attached does nothing, so calling both raises no error.
    /// </summary>
    public void Closed()
    {
        MainLayout.DarkModeChangedAction -= DarkModeChanged;
    }

    public void Dispose()
    {
        MainLayout.DarkModeChangedAction -= DarkModeChanged;
    }

    /// <summary>
    /// One chart point: Day is the day-month label used as the X value and Count the Y value.
    /// </summary>
    public class MyData
    {
        public string Day { get; set; }
        public int Count { get; set; }
    }
}
