/*
 * Renders a localized page of rules for ad posts: a page title, three description meta tags, and a
 * stack of numbered headings and paragraphs, with all text taken from the injected string
 * localizer. The render tree is built by hand. Each helper method takes a starting sequence number
 * and uses a fixed run of numbers after it. After the first render, the same description is also
 * passed to a JavaScript function.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using TgAdNetwork.Shared.ResourceFiles;

namespace TgAdNetwork.Pages;

[Route("/postrules")]
public class PostRules : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, localizer["PostRules"].Value)));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n");

        builder.OpenComponent<HeadContent>(4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(head =>
        {
            var description = localizer["PostRulesPageDescription"].Value;

            // AddMeta uses sequence through sequence+2, so this call takes 6 to 8 and the next
            // free number is 9.
            AddMeta(head, 6, "name", "description", description);
            head.AddMarkupContent(9, "\r\n    ");
            AddMeta(head, 10, "property", "og:description", description);
            head.AddMarkupContent(13, "\r\n    ");
            AddMeta(head, 14, "name", "twitter:description", description);
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(17, "\r\n\r\n");

        builder.OpenComponent<MudStack>(18);
        builder.AddAttribute(19, "Spacing", 0);
        builder.AddAttribute(20, "ChildContent", (RenderFragment)(stack =>
        {
            // AddHeading uses sequence through sequence+6, so this call takes 21 to 27 and the
            // markup that follows starts at 28.
            AddHeading(stack, 21, "1. ", "AdFormatCompliance");
            stack.AddMarkupContent(28, "\r\n    ");
            AddParagraph(stack, 29, localizer["AdFormatRules"].Value);
            stack.AddMarkupContent(34, "\r\n\r\n    ");
            AddHeading(stack, 35, "2. ", "AdRequirements");

            // Each line of the requirements text becomes its own paragraph.
            // StringSplitOptions.None keeps empty lines, so blank lines produce empty paragraphs.
            // Every iteration reuses sequence 42 because each one comes from the same source
            // position.
            foreach (var line in localizer["AdRequirementsDescription"].Value.Split("\n", StringSplitOptions.None))
            {
                AddParagraph(stack, 42, line);
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Writes one meta tag, keyed by either a name or a property attribute.
    /// </summary>
    private static void AddMeta(RenderTreeBuilder builder, int sequence, string keyAttribute, string keyValue, string content)
    {
        builder.OpenElement(sequence, "meta");
        builder.AddAttribute(sequence + 1, keyAttribute, keyValue);
        builder.AddAttribute(sequence + 2, "content", content);
        builder.CloseElement();
    }

    /// <summary>
    /// Not static because it reads the localizer. It shows the number prefix and the localized text
    /// for the key together in bold.
    /// </summary>
    private void AddHeading(RenderTreeBuilder builder, int sequence, string number, string key)
    {
        builder.OpenComponent<MudText>(sequence);
        builder.AddAttribute(sequence + 1, "Style", "margin-top:20px;");
        builder.AddAttribute(sequence + 2, "Typo", Typo.h6);
        builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(text =>
        {
            text.OpenElement(sequence + 4, "b");
            text.AddContent(sequence + 5, number);
            text.AddContent(sequence + 6, localizer[key].Value);
            text.CloseElement();
        }));
        builder.CloseComponent();
    }

    private static void AddParagraph(RenderTreeBuilder builder, int sequence, string content)
    {
        builder.OpenComponent<MudText>(sequence);
        builder.AddAttribute(sequence + 1, "GutterBottom", true);
        builder.AddAttribute(sequence + 2, "Typo", Typo.body1);
        builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(text => text.AddContent(sequence + 4, content)));
        builder.CloseComponent();
    }

    /// <summary>
    /// On the first render only, the description is sent to the updateMetaTags script. Any failure
    /// of that call or of the re-render is swallowed, so the page stays as it was rendered.
    /// </summary>
    protected override async void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        if (firstRender)
        {
            try
            {
                var seo = localizer["PostRulesPageDescription"];

                await Js.InvokeVoidAsync("updateMetaTags", seo.Value);

                // InvokeAsync runs StateHasChanged through the component's dispatcher after the
                // await.
                await InvokeAsync(StateHasChanged);
            }
            catch
            {
            }
        }
    }

    [Inject]
    private IJSRuntime Js { get; set; }

    [Inject]
    private IStringLocalizer<WasmResource> localizer { get; set; }
}
