using ApexCharts;
using DataTransferObjects;
using Microsoft.AspNetCore.Components.Rendering;
using TgAdNetwork.Shared;

namespace TgAdNetwork.Components;

/// <summary>
/// The account's incomes and expenses per day, in dollars, built like ChartView: Load must be
/// called before data appears, and the dark-mode handler it attaches is removed in Closed or
/// Dispose.
/// </summary>
public class IncomesExpensesChartView : ComponentBase, IDisposable
{
    [Inject] HttpClient HttpClient { get; set; }
    [Inject] IStringLocalizer<WasmResource> localizer { get; set; }

    /// <summary>
    /// The chart receives this same object on every render, so Load and SetTheme change it in place
    /// and then redraw.
    /// </summary>
    private ApexChartOptions<DayMoney> _options = new ApexChartOptions<DayMoney>();
    /// <summary>
    /// Replaced through the reference capture once the chart is rendered; until then, calls go to
    /// this standalone instance.
    /// </summary>
    private ApexChart<DayMoney> _chart = new ApexChart<DayMoney>();

    /// <summary>
    /// The number of days sent to the server. The initial 7 matches the chip marked as default.
    /// </summary>
    private int getDaysCount { get; set; } = 7;
    private SeriesType seriesType { get; set; } = SeriesType.Bar;
    /// <summary>
    /// Dollars per 1,000 publications.
    /// </summary>
    private double _rate;
    private List<DayMoney> _data { get; set; } = new List<DayMoney>();

    /// <summary>
    /// Starts true, so a progress bar shows until the first query ends. While it is true, every
    /// chip renders disabled.
    /// </summary>
    private bool _loading = true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudChipSet<int>>(0);
        builder.AddAttribute(1, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, SelectedPeriodChanged));
        builder.AddAttribute(2, "SelectionMode", SelectionMode.SingleSelection);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(chips =>
        {
            // The chip values are the day counts themselves, and the selected one becomes
            // getDaysCount.
            foreach (var days in new[] { 7, 30, 90 })
                RenderChip(chips, days, $"{days} {localizer["Days"]}", days == 7);
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudChipSet<SeriesType>>(10);
        builder.AddAttribute(11, "Style", "margin-bottom:10px;");
        builder.AddAttribute(12, "SelectedValueChanged", EventCallback.Factory.Create<SeriesType>(this, SelectedSeriesTypeChanged));
        builder.AddAttribute(13, "SelectionMode", SelectionMode.SingleSelection);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(chips =>
        {
            RenderChip(chips, SeriesType.Bar, localizer["Bars"], true);
            RenderChip(chips, SeriesType.Line, localizer["Lines"], false);
        }));
        builder.CloseComponent();

        // While loading, only the chips and a progress bar are drawn.
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(20);
            builder.AddAttribute(21, "Color", Color.Primary);
            builder.AddAttribute(22, "Indeterminate", true);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<ApexChart<DayMoney>>(30);
        builder.AddAttribute(31, "Options", _options);
        builder.AddAttribute(32, "Title", localizer["IncomesExpenses"].Value);
        builder.AddAttribute(33, "Height", 250);
        builder.AddAttribute(34, "ChildContent", (RenderFragment)(chart =>
        {
            RenderSeries(chart, localizer["YouEarned"], day => day.Incomes);
            RenderSeries(chart, localizer["YouSpent"], day => day.Expenses);
        }));
        // Keeps _chart pointing at the rendered chart, so RenderAsync redraws after new data, a
        // series type change or a theme change.
        builder.AddComponentReferenceCapture(35, value => _chart = (ApexChart<DayMoney>)value);
        builder.CloseComponent();
    }

    private void RenderChip<T>(RenderTreeBuilder builder, T value, string text, bool isDefault)
    {
        builder.OpenComponent<MudChip<T>>(0);
        builder.AddAttribute(1, "Size", MudBlazor.Size.Small);
        builder.AddAttribute(2, "Variant", Variant.Filled);
        builder.AddAttribute(3, "Disabled", _loading);
        builder.AddAttribute(4, "SelectedColor", MudBlazor.Color.Info);
        builder.AddAttribute(5, "Value", value);
        // Default is set only on the chip that starts selected.
        if (isDefault)
            builder.AddAttribute(6, "Default", (bool?)true);
        builder.AddAttribute(7, "Text", text);
        builder.CloseComponent();
    }

    /// <summary>
    /// Both series read the same _data list and differ only in the value selector. The x value is
    /// the dd.MM label.
    /// </summary>
    private void RenderSeries(RenderTreeBuilder builder, string name, Func<DayMoney, decimal> value)
    {
        builder.OpenComponent<ApexPointSeries<DayMoney>>(0);
        builder.AddAttribute(1, "Items", (IEnumerable<DayMoney>)_data);
        builder.AddAttribute(2, "Name", name);
        builder.AddAttribute(3, "SeriesType", seriesType);
        builder.AddAttribute(4, "XValue", new Func<DayMoney, object>(day => day.Day));
        // Wraps the decimal selector into the nullable form that the YValue attribute is given.
        builder.AddAttribute(5, "YValue", new Func<DayMoney, decimal?>(day => value(day)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each call adds the dark-mode handler again, so Load should pair with one Closed or Dispose.
    /// Two calls without one in between attach the handler twice.
    /// </summary>
    public void Load(double rate)
    {
        MainLayout.DarkModeChangedAction += DarkModeChanged;
        SetTheme();
        _options.Markers = new Markers { Size = 3 };
        _options.Stroke = new Stroke { Width = 2 };
        _rate = rate;
        QueryData();
    }

    /// <summary>
    /// Clears the old points before the request, so a refused request, or one that throws, leaves
    /// no points. The finally block always ends loading and requests a render.
    /// </summary>
    private async void QueryData()
    {
        try
        {
            _loading = true;
            _data.Clear();
            var response = await HttpClient.GetAsync($"wallet/GetIncomesExpenses?getDaysCount={getDaysCount}");
            if (response.IsSuccessStatusCode)
            {
                // Each day is converted with the stored rate. For example, with a rate of 2.5, 400
                // publications earned becomes 400 / 1000 * 2.5 = 1.00 dollars.
                foreach (var day in await response.Content.ReadFromJsonAsync<List<IncomesExpensesDto>>())
                    _data.Add(ToDollars(day, _rate));
                await _chart.RenderAsync();
            }
        }
        catch (Exception) { }
        finally
        {
            _loading = false;
            // InvokeAsync is used because this continuation can run after the event handler that
            // started the query has already returned.
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Publications become dollars at points / 1000 * rate, so a rate of 0 gives zero dollars.
    /// </summary>
    public static DayMoney ToDollars(IncomesExpensesDto day, double rate) => new DayMoney
    {
        Day = new DateTime(day.Year, day.Month, day.Day).ToString("dd.MM"),
        Incomes = Math.Round((decimal)(day.Incomes / 1000d * rate), 2),
        Expenses = Math.Round((decimal)(day.Expenses / 1000d * rate), 2)
    };

    /// <summary>
    /// Ignored while a query is pending or when the current period is picked again, so this handler
    /// never starts an overlapping request.
    /// </summary>
    private void SelectedPeriodChanged(int days)
    {
        if (_loading || getDaysCount == days)
            return;
        getDaysCount = days;
        QueryData();
    }

    /// <summary>
    /// No refetch: only the series type changes, and the chart redraws from the current _data.
    /// </summary>
    private async Task SelectedSeriesTypeChanged(SeriesType type)
    {
        if (seriesType == type)
            return;
        seriesType = type;
        await _chart.RenderAsync();
    }

    /// <summary>
    /// Called from the layout's static event, outside this component's own event handling, so the
    /// render request goes through InvokeAsync.
    /// </summary>
    private async void DarkModeChanged(bool isDarkMode)
    {
        SetTheme();
        await _chart.RenderAsync();
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Reads the layout's static dark-mode flag at the moment of the call.
    /// </summary>
    private void SetTheme()
    {
        _options.Theme = new Theme
        {
            Mode = MainLayout.IsDarkModeStatic ? Mode.Dark : Mode.Light,
            Palette = PaletteType.Palette1
        };
    }

    /// <summary>
    /// Removing a handler that was never added does nothing, so calling Closed and then Dispose is
    /// allowed.
    /// </summary>
    public void Closed() => MainLayout.DarkModeChangedAction -= DarkModeChanged;

    public void Dispose() => MainLayout.DarkModeChangedAction -= DarkModeChanged;

    /// <summary>
    /// One chart point: Day is the dd.MM label, and both amounts are dollars rounded to two decimal
    /// places.
    /// </summary>
    public class DayMoney
    {
        public string Day { get; set; }
        public decimal Incomes { get; set; }
        public decimal Expenses { get; set; }
    }
}
