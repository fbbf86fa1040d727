/*
 * Edits a post's show limit in a dialog. After the first render the field is seeded from the
 * passed PostDto. Save posts the id and limit to PostManagement/SetLimit. On success it copies the
 * server's Limit, Enabled and TotalShows into that same PostDto instance and closes with Ok(true).
 * On a non-success status the dialog stays open and myPost is left untouched. Cancel closes
 * without any request.
 */
using DataTransferObjects;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using TgAdNetwork.Shared.ResourceFiles;
using Microsoft.Extensions.Localization;

namespace TgAdNetwork.Components;

public class SetPostLimitDialog : ComponentBase
{
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; }
    /// <summary>
    /// Updated in place on success, so a caller holding this reference sees the new values without
    /// reading the dialog result.
    /// </summary>
    [Parameter] public PostDto myPost { get; set; }

    [Inject] private IStringLocalizer<WasmResource> localizer { get; set; }
    [Inject] private HttpClient HttpClient { get; set; }

    /// <summary>
    /// Holds 0 until the first render copies myPost.Limit into it.
    /// </summary>
    private int limit { get; set; } = 0;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudText>(2);
            content.AddAttribute(3, "Typo", Typo.subtitle2);
            content.AddAttribute(4, "ChildContent", (RenderFragment)(text => text.AddContent(5, localizer["SetZeroForNoLimit"].Value)));
            content.CloseComponent();

            content.OpenComponent<MudNumericField<int>>(6);
            // N0 shows a whole number with group separators, for example 12345 as "12,345" under
            // an English culture. Min 0 keeps the field from producing negatives.
            content.AddAttribute(7, "Format", "N0");
            // Immediate updates limit on every keystroke instead of on blur, so a Save clicked
            // right after typing sends the typed number.
            content.AddAttribute(8, "Immediate", true);
            content.AddAttribute(9, "Min", 0);
            content.AddAttribute(10, "Value", limit);
            content.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create<int>(this, (int newLimit) => limit = newLimit));
            content.CloseComponent();
        }));
        builder.AddAttribute(12, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(13);
            actions.AddAttribute(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(15, "ChildContent", (RenderFragment)(button => button.AddContent(16, localizer["Cancel"].Value)));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(17);
            actions.AddAttribute(18, "Color", Color.Primary);
            actions.AddAttribute(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            actions.AddAttribute(20, "ChildContent", (RenderFragment)(button => button.AddContent(21, localizer["Save"].Value)));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        // Seeding after the first render means the first frame shows 0. StateHasChanged then
        // re-renders with myPost.Limit. myPost must be non-null by then.
        if (firstRender)
        {
            limit = myPost.Limit;
            await InvokeAsync(StateHasChanged);
        }
    }

    private async Task Submit()
    {
        // The body carries only Id and Limit, and every other PostDto field keeps its default.
        var response = await HttpClient.PostAsJsonAsync($"PostManagement/SetLimit", new PostDto { Id = myPost.Id, Limit = limit });
        if (response.IsSuccessStatusCode)
        {
            var respObj = await response.Content.ReadFromJsonAsync<PostDto>();

            // Takes the server's values rather than the local limit, because the response may also
            // change Enabled and TotalShows.
            myPost.Limit = respObj.Limit;
            myPost.Enabled = respObj.Enabled;
            myPost.TotalShows = respObj.TotalShows;

            await InvokeAsync(StateHasChanged);

            // Closes only after the copy-back, so the caller's object is already current when the
            // dialog result arrives.
            MudDialog.Close(DialogResult.Ok(true));
        }
    }

    private void Cancel() => MudDialog.Cancel();
}
