/*
 * Renders a light, gradient-backed card with a bold localized "not found" heading, a localized
 * description and a button that links to the site root. The component has no state or parameters;
 * all text comes from the localizer.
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

public class NotFoundView : ComponentBase
{
    [Inject] private IStringLocalizer<WasmResource> localizer { get; set; }

    /// <summary>
    /// As in the other hand-built views, the numeric sequence arguments must stay fixed and unique
    /// so that render diffs line up.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddAttribute(1, "Style", "margin-top:20px; border-radius:10px; background-color: #e2d5e6;\r\nbackground-image: linear-gradient(167.7deg,#e6e2f4 0,#f4e2ed 100.38%); padding:10px;");
        builder.AddAttribute(2, "MinHeight", "200");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudStack>(4);
            paper.AddAttribute(5, "Style", "padding:10px;");
            paper.AddAttribute(6, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<MudText>(7);
                stack.AddAttribute(8, "Style", "color:black;");
                stack.AddAttribute(9, "Typo", Typo.h6);
                // The heading text is wrapped in a b element, so it is bold on top of the h6
                // typography.
                stack.AddAttribute(10, "ChildContent", (RenderFragment)(text =>
                {
                    text.OpenElement(11, "b");
                    text.AddContent(12, localizer["NotFound"].Value);
                    text.CloseElement();
                }));
                stack.CloseComponent();
                // Literal whitespace between the two texts, kept as markup content.
                stack.AddMarkupContent(13, "\r\n        ");
                stack.OpenComponent<MudText>(14);
                stack.AddAttribute(15, "Style", "color:black;");
                stack.AddAttribute(16, "Typo", Typo.body1);
                stack.AddAttribute(17, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(18, localizer["NotFoundDescription"].Value);
                }));
                stack.CloseComponent();
                stack.AddMarkupContent(19, "\r\n        ");
                // Href "/" makes a click go to the site root. The label is its own MudText so that
                // it picks up the black color style.
                stack.OpenComponent<MudButton>(20);
                stack.AddAttribute(21, "FullWidth", false);
                stack.AddAttribute(22, "IconColor", Color.Dark);
                stack.AddAttribute(23, "ButtonType", ButtonType.Submit);
                stack.AddAttribute(24, "Variant", Variant.Filled);
                // EndIcon takes raw SVG path markup, which is drawn after the label.
                stack.AddAttribute(25, "EndIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 4l-1.41 1.41L16.17 11H4v2h12.17l-5.58 5.59L12 20l8-8z\"/>");
                stack.AddAttribute(26, "Href", "/");
                stack.AddAttribute(27, "ChildContent", (RenderFragment)(button =>
                {
                    button.OpenComponent<MudText>(28);
                    button.AddAttribute(29, "Style", "color:black;");
                    button.AddAttribute(30, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(31, localizer["TeledorlaFen"].Value);
                    }));
                    button.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }


}
