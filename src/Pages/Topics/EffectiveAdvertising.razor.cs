/*
 * Supplies the code-behind for a Blazor page that, after its first render, looks up a localized
 * description and passes it to a JavaScript function named updateMetaTags, then asks the component
 * to re-render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.Components.Web;
using TgAdNetwork.Shared.ResourceFiles;
using Microsoft.JSInterop;

namespace TgAdNetwork.Pages.Topics
{
    public partial class EffectiveAdvertising
    {

        [Inject]
        private IStringLocalizer<WasmResource> localizer { get; set; }
        [Inject] HttpClient HttpClient { get; set; }
        [Inject] private IJSRuntime Js { get; set; }

        protected override async void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            // Only the first render triggers the update, and any exception from the lookup or the
            // JS call is discarded, leaving the page as rendered.
            if (firstRender)
            {
                try
                {
                    var description = localizer["EffectiveAdvertisingOnTelegramDescription"];
                    await Js.InvokeVoidAsync("updateMetaTags", description.Value);
                    await InvokeAsync(() => StateHasChanged());
                }
                catch (System.Exception)
                {
                }
            }            
        }
    }
}
