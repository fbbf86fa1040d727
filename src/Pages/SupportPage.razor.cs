/*
 * After the first render, passes the localized support-page description to the JavaScript function
 * updateMetaTags and requests a re-render, swallowing any failure.
 */
using Contracts;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using System.Net.Http;
using System.Net.Http.Json;
using TgAdNetwork.Shared.ResourceFiles;

namespace TgAdNetwork.Pages;

public partial class SupportPage
{
    [Inject] private IJSRuntime Js { get; set; }
    [Inject] private IStringLocalizer<WasmResource> localizer { get; set; }

    protected override async void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);
        // The first render only, so the re-render that StateHasChanged triggers below doesn't
        // repeat the JavaScript call or loop.
        if (firstRender)
        {
            try
            {
                var message = localizer["SupportPageDescription"];
                await Js.InvokeVoidAsync("updateMetaTags", message.Value);
                await InvokeAsync(StateHasChanged);
            }
            catch
            {

            }
        }
    }
}
