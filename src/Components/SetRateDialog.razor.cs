/*
 * Edits a post's extra rate with a slider from 0 to 2 in steps of 0.1. The stored integer
 * ExtraRate is shown divided by 100 and sent back multiplied by 100, so an ExtraRate of 150
 * appears as 1.5. While the slider moves, a signed caption, a colour band and an estimated cost
 * increase are recomputed on each render. Save posts the id and the scaled rate to
 * PostManagement/SetExtraRate. On success it copies the returned ExtraRate into the passed PostDto
 * and closes with Ok(true). Cancel closes without any request.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using TgAdNetwork.Shared.ResourceFiles;
using DataTransferObjects;
using Microsoft.Extensions.Localization;

namespace TgAdNetwork.Components;

public class SetRateDialog : ComponentBase
{
    string[] tickLabels = new[] { "0", "0.1", "0.2", "0.3", "0.4", "0.5", "0.6", "0.7", "0.8", "0.9", "1", "1.1", "1.2", "1.3", "1.4", "1.5", "1.6", "1.7", "1.8", "1.9" , "2"};
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; }
    [Parameter] public PostDto myPost { get; set; }

    [Inject] private IStringLocalizer<WasmResource> localizer { get; set; }
    [Inject] private HttpClient HttpClient { get; set; }

    /// <summary>
    /// Slider position in display units, where 1.5 corresponds to a stored ExtraRate of 150.
    /// </summary>
    private double value = 0;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Computed once per render and shared by the caption, the slider and the estimate, so all
        // three change colour together. For example, 0 gives Primary, 0.5 and 1.0 give Success,
        // and 1.1 and above give Warning because the check is strictly below 1.1.
        var rateColor = value == 0d ? Color.Primary : value > 0d && value < 1.1 ? Color.Success : Color.Warning;

        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudStack>(2);
            content.AddAttribute(3, "Spacing", 3);
            content.AddAttribute(4, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<MudText>(5);
                stack.AddAttribute(6, "Align", Align.Center);
                stack.AddAttribute(7, "Typo", Typo.caption);
                stack.AddAttribute(8, "Color", rateColor);
                stack.AddAttribute(9, "ChildContent", (RenderFragment)(text =>
                {
                    // Prefixes "+" only for non-zero values, so 0.3 renders as "+0.3" and 0
                    // renders as "0".
                    text.AddContent(10, value == 0d ? "" : "+");
                    text.AddContent(11, value);
                }));
                stack.CloseComponent();

                stack.OpenComponent<MudSlider<double>>(12);
                stack.AddAttribute(13, "TickMarks", true);
                stack.AddAttribute(14, "Color", rateColor);
                stack.AddAttribute(15, "Size", Size.Large);
                stack.AddAttribute(16, "Variant", Variant.Filled);
                stack.AddAttribute(17, "Min", 0d);
                stack.AddAttribute(18, "Max", 2d);
                stack.AddAttribute(19, "Immediate", true);
                stack.AddAttribute(20, "Step", 0.1);
                stack.AddAttribute(21, "Value", value);
                stack.AddAttribute(22, "ValueChanged", EventCallback.Factory.Create<double>(this, (double newValue) => value = newValue));
                stack.CloseComponent();

                stack.OpenComponent<MudText>(23);
                stack.AddAttribute(24, "Align", Align.Center);
                stack.AddAttribute(25, "Typo", Typo.caption);
                stack.AddAttribute(26, "Color", rateColor);
                stack.AddAttribute(27, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(28, localizer["ExpectedCostIncrease"].Value);
                    text.AddContent(29, " ");
                    // At 0 this part is empty, so the line reads the estimate label followed by
                    // 0%.
                    text.AddContent(30, value == 0d ? "" : localizer["UpTo"].Value + " ≈");
                    text.AddContent(31, " ");
                    // Estimate is 30v² + 10v, plus 10v² only when v is above 1. For v = 1 that is
                    // 30 + 10 = 40. For v = 2 it is 120 + 20 + 40 = 180. Convert.ToInt32 rounds
                    // halves to even, so v = 0.5 gives 7.5 + 5 = 12.5, which rounds to 12.
                    text.AddContent(32, Convert.ToInt32(10d * (value * value) * 3d + (value * 10d + (value <= 1d ? 0d : value * value * 10d))));
                    text.AddContent(33, "%");
                }));
                stack.CloseComponent();

                stack.OpenComponent<MudContainer>(34);
                // Caps the description at 250px tall and lets it scroll, so long text does not
                // push the buttons out of view.
                stack.AddAttribute(35, "Style", "max-height: 250px; overflow-y: scroll");
                stack.AddAttribute(36, "ChildContent", (RenderFragment)(container =>
                {
                    container.OpenComponent<MudText>(37);
                    container.AddAttribute(38, "Typo", Typo.subtitle1);
                    // pre-wrap keeps the line breaks that are in the resource text.
                    container.AddAttribute(39, "Style", "white-space: pre-wrap;");
                    container.AddAttribute(40, "ChildContent", (RenderFragment)(text => text.AddContent(41, localizer["AddRateDescription"].Value)));
                    container.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.AddAttribute(42, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(43);
            actions.AddAttribute(44, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(45, "ChildContent", (RenderFragment)(button => button.AddContent(46, localizer["Cancel"].Value)));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(47);
            actions.AddAttribute(48, "Color", Color.Primary);
            actions.AddAttribute(49, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            actions.AddAttribute(50, "ChildContent", (RenderFragment)(button => button.AddContent(51, localizer["Save"].Value)));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        // Seeding runs after the first render, so the first frame shows 0 and then re-renders with
        // the stored rate. myPost must be set by then.
        if (firstRender)
        {
            await SetInitialRate();
        }
    }

    private async Task SetInitialRate()
    {
        // Divides by 100d to get a fractional value. With integer division, 150 / 100 would give 1
        // instead of 1.5.
        value = myPost.ExtraRate / 100d;

        await InvokeAsync(StateHasChanged);
    }

    private async Task Submit()
    {
        // Convert.ToInt32 rounds instead of truncating, so a product that lands slightly below an
        // integer, such as 29.999999999999996, still becomes 30.
        int val = Convert.ToInt32(value * 100);
        // The body carries only Id and ExtraRate, and other PostDto fields keep their defaults.
        var response = await HttpClient.PostAsJsonAsync($"PostManagement/SetExtraRate", new PostDto { Id = myPost.Id, ExtraRate = val });
        if (response.IsSuccessStatusCode)
        {
            var respObj = await response.Content.ReadFromJsonAsync<PostDto>();

            // Only ExtraRate is copied back, and the caller's other PostDto fields stay as they
            // were.
            myPost.ExtraRate = respObj.ExtraRate;
            
            await InvokeAsync(StateHasChanged);

            MudDialog.Close(DialogResult.Ok(true));
        }
    }

    private void Cancel() => MudDialog.Cancel();
}
