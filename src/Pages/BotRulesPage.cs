/*
 * Serves the /botrules page, which shows a localized title, three description meta tags and two
 * numbered rule sections built from resource strings. BuildRenderTree writes the whole page on
 * every render. After the first render, OnAfterRender also sends the same description text to the
 * browser's updateMetaTags script and then asks for one more render. Any error from that script
 * call is caught and discarded, so the page still shows.
 */
namespace TgAdNetwork.Pages;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using TgAdNetwork.Shared.ResourceFiles;

[Route("/botrules")]
public class BotRulesPage : ComponentBase
{
    [Inject] private IJSRuntime Js { get; set; } = null!;
    [Inject] private IStringLocalizer<WasmResource> localizer { get; set; } = null!;

    /// <summary>
    /// Each frame's sequence number marks its position for Blazor's diffing. When editing, keep
    /// every number unique and never reuse one for a different element.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // PageTitle sets the browser tab title from the "BotRules" resource.
        __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 => {
            __builder2.AddContent(2, localizer["BotRules"]);
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(3, "\r\n");

        // All three tags read the same "BotRulesPageDescription" key, so the plain, Open Graph and
        // Twitter descriptions always match.
        __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.HeadContent>(4);
        __builder.AddAttribute(5, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 => {
            __builder2.OpenElement(6, "meta");
            __builder2.AddAttribute(7, "name", "description");
            __builder2.AddAttribute(8, "content", localizer["BotRulesPageDescription"]);
            __builder2.CloseElement();
            __builder2.AddMarkupContent(9, "\r\n    ");
            __builder2.OpenElement(10, "meta");
            __builder2.AddAttribute(11, "property", "og:description");
            __builder2.AddAttribute(12, "content", localizer["BotRulesPageDescription"]);
            __builder2.CloseElement();
            __builder2.AddMarkupContent(13, "\r\n    ");
            __builder2.OpenElement(14, "meta");
            __builder2.AddAttribute(15, "name", "twitter:description");
            __builder2.AddAttribute(16, "content", localizer["BotRulesPageDescription"]);
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(17, "\r\n\r\n");

        // Spacing 0 removes the stack's own gaps. The vertical space comes only from each
        // heading's margin-top:20px and each body text's GutterBottom.
        __builder.OpenComponent<MudBlazor.MudStack>(18);
        __builder.AddAttribute(19, "Spacing", 0);
        __builder.AddAttribute(20, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 => {
            __builder2.OpenComponent<MudBlazor.MudText>(21);
            __builder2.AddAttribute(22, "Style", "margin-top:20px;");
            __builder2.AddAttribute(23, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(MudBlazor.Typo.h6));
            __builder2.AddAttribute(24, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder3 => {
                __builder3.OpenElement(25, "b");
                // The "1. " and "2. " prefixes are fixed text outside the resource strings. If
                // sections are added or moved, they must be renumbered by hand.
                __builder3.AddContent(26, "1. ");
                __builder3.AddContent(27, localizer["AdFormatCompliance"]);
                __builder3.CloseElement();
            }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(28, "\r\n    ");

            __builder2.OpenComponent<MudBlazor.MudText>(29);
            __builder2.AddAttribute(30, "GutterBottom", true);
            __builder2.AddAttribute(31, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(MudBlazor.Typo.body1));
            __builder2.AddAttribute(32, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder3 => {
                __builder3.AddContent(33, localizer["AdFormatComplianceDescription"]);
            }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(34, "\r\n\r\n    ");

            __builder2.OpenComponent<MudBlazor.MudText>(35);
            __builder2.AddAttribute(36, "GutterBottom", true);
            // This line uses the warning colour to set the main bot rule apart from the plain body
            // paragraphs around it.
            __builder2.AddAttribute(37, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(MudBlazor.Color.Warning));
            __builder2.AddAttribute(38, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(MudBlazor.Typo.body1));
            __builder2.AddAttribute(39, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder3 => {
                __builder3.AddContent(40, localizer["BotsMainRule"]);
            }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(41, "\r\n\r\n    ");

            __builder2.OpenComponent<MudBlazor.MudText>(42);
            __builder2.AddAttribute(43, "Style", "margin-top:20px;");
            __builder2.AddAttribute(44, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(MudBlazor.Typo.h6));
            __builder2.AddAttribute(45, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder3 => {
                __builder3.OpenElement(46, "b");
                __builder3.AddContent(47, "2. ");
                __builder3.AddContent(48, localizer["TrafficQuality"]);
                __builder3.CloseElement();
            }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(49, "\r\n    ");

            __builder2.OpenComponent<MudBlazor.MudText>(50);
            __builder2.AddAttribute(51, "GutterBottom", true);
            __builder2.AddAttribute(52, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(MudBlazor.Typo.body1));
            __builder2.AddAttribute(53, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder3 => {
                __builder3.AddContent(54, localizer["TrafficQualityDescription"]);
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
    
    /// <summary>
    /// This is an async void override, so the renderer does not await it. The try/catch is
    /// therefore the only handler for errors raised after the first await.
    /// </summary>
    protected override async void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        // The JS call runs only on the first render. Later renders, including the one requested
        // below, skip it, so StateHasChanged does not cause a loop.
        if (firstRender)
        {
            try
            {
                var localizedString = localizer["BotRulesPageDescription"];

                // This calls a global browser function named updateMetaTags with the localized
                // text. If the function is missing, the call throws and the catch below ignores
                // it.
                await Js.InvokeVoidAsync("updateMetaTags", localizedString.Value);
                // The code after the await may not run on the renderer's context. InvokeAsync puts
                // StateHasChanged back on it before a render is queued.
                await InvokeAsync(StateHasChanged);
            }
            catch
            {
                // ignored
            }
        }
    }
}
