/*
 * Renders a rounded gradient badge showing the localized price-per-impressions text, wrapped in a
 * link to the myposts page. The CSS for the badge is emitted inline by the component itself.
 */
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

public class PriceView : ComponentBase
{
    [Inject] private IStringLocalizer<WasmResource> localizer { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The style block is emitted as raw markup on every render and defines the two classes
        // used below.
        builder.AddMarkupContent(0, "<style>\r\n    .price-cloud {\r\n        position: relative;\r\n        width: 140px;\r\n        height: 60px;\r\n        background-color: #ffcc00;\r\n        border-radius: 50px;\r\n        display: flex;\r\n        align-items: center;\r\n        justify-content: center;\r\n        box-shadow: 0 4px 8px rgba(0, 0, 0, 0.2);\r\n    }\r\n\r\n    .price-text {\r\n        font-size: 14px;\r\n        font-weight: bold;\r\n        text-align: center;\r\n        color: #ffffff;\r\n        text-shadow: 2px 2px 4px rgba(0, 0, 0, 0.3);\r\n        line-height: 1.2;\r\n    }\r\n\r\n\r\n</style>\r\n\r\n");
        builder.OpenElement(1, "a");
        builder.AddAttribute(2, "href", "myposts");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "price-cloud");
        // The inline gradient takes precedence over the class's flat yellow background-color.
        builder.AddAttribute(5, "style", "background: linear-gradient(135deg, #ffcc00, #ff3366);");
        builder.OpenElement(6, "span");
        builder.AddAttribute(7, "class", "price-text");
        builder.AddContent(8, localizer["PricePerImpressions"].Value);
        // Closes the span, the div and then the link, in reverse order of opening.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }


}
