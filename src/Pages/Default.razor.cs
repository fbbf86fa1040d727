/*
 * Once the page first renders, passes the localized TermsOfUse title to the JavaScript function
 * updateMetaTags, then asks the component to re-render.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace TgAdNetwork.Pages;

public partial class Terms_Of_Use
{
    protected override async void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);
        if (firstRender)
        {
            // Any exception from the lookup or the JavaScript calls is swallowed, so the page
            // stays as rendered.
            try
            {
                var title = localizer["TermsOfUse"];
                await Js.InvokeVoidAsync("updateMetaTags", title.Value);
                await InvokeAsync(StateHasChanged);
            }
            catch
            {
            }
        }
    }
}
