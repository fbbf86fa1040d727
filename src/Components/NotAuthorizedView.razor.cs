/*
 * Renders a purple card that asks the user to sign in, with two localized lines of text and a
 * SignInLogOutView below them. After the first render, it picks a page description from keywords
 * in the current URI and passes it to the browser-side function updateMetaTags. The semaphore
 * wraps that first-render work. Any exception in that work is swallowed.
 */
using System;
using System.Linq;
using System.Threading;

using TgAdNetwork.Data;
using Blazored.LocalStorage;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

using MudBlazor;

using TgAdNetwork;
using TgAdNetwork.Shared;
using TgAdNetwork.Shared.ResourceFiles;

namespace TgAdNetwork.Components;

public class NotAuthorizedView : ComponentBase
{


    /// <summary>
    /// Single-slot gate around the first-render metadata work; it starts with one free slot, so
    /// WaitAsync lets one caller through until Release is called.
    /// </summary>
    private SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);



    [Inject] private IJSRuntime jsRuntime { get; set; }

    [Inject] NavigationManager Navigation { get; set; }

    [Inject] private IStringLocalizer<WasmResource> localizer { get; set; }

    /// <summary>
    /// The sequence numbers passed to each builder call are fixed literals that Blazor uses to
    /// match frames between renders, so they must stay unique within this method and must never be
    /// computed at runtime.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddAttribute(1, "MinHeight", "200");
        builder.AddAttribute(2, "Style", "padding:10px;margin-bottom:150px; border-radius:10px;align-content:center;justify-content:space-between;vertical-align:central;\r\nbackground: rgb(131,58,180);\r\nbackground: linear-gradient(90deg, rgba(131,58,180,1) 22%);border-radius:10px;border-radius:10px;");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudStack>(4);
            paper.AddAttribute(5, "Justify", Justify.Center);
            paper.AddAttribute(6, "AlignItems", AlignItems.Center);
            paper.AddAttribute(7, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<MudText>(8);
                stack.AddAttribute(9, "Style", "color:white;");
                stack.AddAttribute(10, "Align", Align.Center);
                stack.AddAttribute(11, "GutterBottom", true);
                stack.AddAttribute(12, "Typo", Typo.h6);
                stack.AddAttribute(13, "ChildContent", (RenderFragment)(text =>
                {
                    text.OpenElement(14, "b");
                    text.AddContent(15, localizer["SignInRequired"].Value);
                    text.CloseElement();
                }));
                stack.CloseComponent();
                stack.AddMarkupContent(16, "\r\n        ");
                stack.OpenComponent<MudText>(17);
                stack.AddAttribute(18, "Style", "color:white;");
                stack.AddAttribute(19, "Align", Align.Center);
                stack.AddAttribute(20, "GutterBottom", true);
                stack.AddAttribute(21, "Typo", Typo.h6);
                stack.AddAttribute(22, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(23, localizer["SignInRequiredDescription"].Value);
                }));
                stack.CloseComponent();
                stack.AddMarkupContent(24, "\r\n        ");
                stack.OpenComponent<SignInLogOutView>(25);
                stack.CloseComponent();
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Because this method is async void, the framework does not await it, and exceptions thrown
    /// after the first await would go unobserved; the empty catch below takes all of them.
    /// </summary>
    protected override async void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);
        if (firstRender)
        {
            try
            {
                await semaphoreSlim.WaitAsync();

                // The checks run in sequence without else, so the last matching keyword wins: a
                // URI containing both "myposts" and "account" ends with AccountPageDescription.
                // Each test is a case-insensitive substring match on the whole URI, so "/MyBots"
                // counts.
                LocalizedString title = null;
                if (Navigation.Uri.Contains("myposts", StringComparison.InvariantCultureIgnoreCase))
                {
                    title = localizer["MyPostsPageDescription"];
                }
                if (Navigation.Uri.Contains("mybots", StringComparison.InvariantCultureIgnoreCase))
                {
                    title = localizer["MyBotsPageDescription"];
                }
                if (Navigation.Uri.Contains("wallet", StringComparison.InvariantCultureIgnoreCase))
                {
                    title = localizer["WalletPageDescription"];
                }
                if (Navigation.Uri.Contains("account", StringComparison.InvariantCultureIgnoreCase))
                {
                    title = localizer["AccountPageDescription"];
                }

                // When no keyword matched, title is still null and reading Value throws; the catch
                // swallows that exception, so both the JS call and the rerender are skipped.
                await jsRuntime.InvokeVoidAsync("updateMetaTags", title.Value);
                // The rerender that follows arrives with firstRender false, so this block does not
                // run a second time.
                await InvokeAsync(StateHasChanged);
            }
            catch
            {

            }
            finally
            {
                // Released in finally so the slot comes back even when the lookup or the JS call
                // throws.
                semaphoreSlim.Release();
            }
        }
    }


}
