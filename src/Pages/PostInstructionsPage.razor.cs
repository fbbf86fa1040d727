/*
 * After the first render, passes a localized page description to the JavaScript function
 * updateMetaTags, then requests a re-render.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace TgAdNetwork.Pages
{
    public partial class PostInstructionsPage : ComponentBase
    {
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Any exception from the lookup, the JavaScript call or the re-render is ignored,
                // so the page stays as rendered.
                try
                {
                    var descr = localizer["PostInstructionsPageDescription"];
                    await Js.InvokeVoidAsync("updateMetaTags", descr.Value);

                    await InvokeAsync(StateHasChanged);
                }
                catch
                {
                }
            }
        }
    }
}
