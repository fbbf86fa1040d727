/*
 * Renders the /redirect-urls page: a card with a title, a text field for a link and a button that
 * sends that link to the server. The field is bound both ways to _sourceLink, and the button runs
 * AddLink. AddLink sets _processing while the request runs, which disables the button and swaps
 * its label for a spinner. On a success status it clears the field, then resets _processing and
 * asks for a re-render. The markup is built by hand in BuildRenderTree instead of from a Razor
 * template.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using TgAdNetwork.Shared.ResourceFiles;
using DataTransferObjects.AdModels;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using System.Net.Http.Json;
using CodeBeam.MudBlazor.Extensions.Components;

namespace TgAdNetwork.Pages
{
    /// <summary>
    /// The route attribute is what makes this component a routable page; without it the component
    /// could only be used nested inside another.
    /// </summary>
    [Route("/redirect-urls")]
    public class RedirectUrls : ComponentBase
    {
        [Inject] private IJSRuntime JsRuntime { get; set; }

        [Inject] private IStringLocalizer<WasmResource> localizer { get; set; }

        [Inject] private SignInWithTelegram SignInWithTelegramService { get; set; }

        [Inject] private HttpClient HttpClient { get; set; }

        [Inject] private NavigationManager UriHelper { get; set; }

        /// <summary>
        /// True only while AddLink is waiting on the server; BuildRenderTree reads it to disable
        /// the button and pick the button's content.
        /// </summary>
        bool _processing;

        /// <summary>
        /// Holds the field's current text; it starts empty and is cleared only after the server
        /// answers with a success status.
        /// </summary>
        string _sourceLink = string.Empty;

        /// <summary>
        /// Each sequence number is a fixed literal, so the renderer can match frames between
        /// renders when it diffs; they must not be computed or reused across source positions.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudStack>(0);
            builder.AddAttribute(1, "Spacing", 5);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<MudPaper>(3);
                stack.AddAttribute(4, "MinHeight", "200");
                // The solid rgb background comes before the gradient, so the later gradient
                // declaration wins wherever the browser supports it.
                stack.AddAttribute(5, "Style", "padding:10px; border-radius:10px;align-content:center;justify-content:space-between;vertical-align:central;\r\nbackground: rgb(226,120,88);\r\nbackground: linear-gradient(90deg,#a982ba 0,#e27855 100%)");
                stack.AddAttribute(6, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<MudStack>(7);
                    paper.AddAttribute(8, "AlignItems", (AlignItems?)AlignItems.Center);
                    paper.AddAttribute(9, "Justify", (Justify?)Justify.Center);
                    paper.AddAttribute(10, "ChildContent", (RenderFragment)(inner =>
                    {
                        inner.OpenComponent<MudText>(11);
                        inner.AddAttribute(12, "Style", "color:white;");
                        inner.AddAttribute(13, "Align", Align.Center);
                        inner.AddAttribute(14, "GutterBottom", true);
                        inner.AddAttribute(15, "Typo", Typo.h6);
                        inner.AddAttribute(16, "ChildContent", (RenderFragment)(title =>
                        {
                            title.OpenElement(17, "b");
                            title.AddContent(18, localizer["AddLink"].Value);
                            title.CloseElement();
                        }));
                        inner.CloseComponent();

                        inner.OpenComponent<MudTextField<string>>(20);
                        inner.AddAttribute(21, "FullWidth", true);
                        inner.AddAttribute(22, "Style", "background:white;color:black;font-weight:700;border-radius:5px;");
                        inner.AddAttribute(23, "Clearable", true);
                        inner.AddAttribute(24, "Label", localizer["ButtonLink"].Value);
                        inner.AddAttribute(25, "Variant", Variant.Outlined);
                        inner.AddAttribute(26, "Adornment", Adornment.End);
                        inner.AddAttribute(27, "AdornmentIcon", Icons.Material.Filled.Add);
                        inner.AddAttribute(28, "AdornmentColor", Color.Error);
                        // Value and ValueChanged together make the two-way binding; without
                        // ValueChanged typed text would never reach _sourceLink, and the next
                        // render would put the old value back.
                        inner.AddAttribute(29, "Value", _sourceLink);
                        inner.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _sourceLink = value));
                        inner.CloseComponent();

                        inner.OpenComponent<MudButton>(32);
                        // Disabling the button during a request keeps a second click from posting
                        // the same link twice.
                        inner.AddAttribute(33, "Disabled", _processing);
                        // Because the callback is created with this component as receiver, Blazor
                        // re-renders the component around AddLink: once when it first awaits,
                        // showing the spinner, and again when it completes.
                        inner.AddAttribute(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddLink));
                        inner.AddAttribute(35, "EndIcon", Icons.Material.Filled.Add);
                        inner.AddAttribute(36, "Color", Color.Success);
                        inner.AddAttribute(37, "Variant", Variant.Filled);
                        inner.AddAttribute(38, "ChildContent", (RenderFragment)(button =>
                        {
                            // In the processing state only the spinner and the Loading text are
                            // emitted; the return keeps the Add label from rendering as well.
                            if (_processing)
                            {
                                button.OpenComponent<MudProgressCircular>(39);
                                button.AddAttribute(40, "Size", Size.Small);
                                button.AddAttribute(41, "Color", Color.Default);
                                button.AddAttribute(42, "Indeterminate", true);
                                button.CloseComponent();
                                button.OpenComponent<MudText>(44);
                                button.AddAttribute(45, "Style", "color:white;");
                                button.AddAttribute(46, "Class", "ms-2");
                                button.AddAttribute(47, "ChildContent", (RenderFragment)(text =>
                                {
                                    text.AddContent(48, localizer["Loading"].Value);
                                }));
                                button.CloseComponent();
                                return;
                            }

                            button.OpenComponent<MudText>(49);
                            button.AddAttribute(50, "Class", "ms-2");
                            button.AddAttribute(51, "Style", "color:white;");
                            button.AddAttribute(52, "ChildContent", (RenderFragment)(text =>
                            {
                                text.AddContent(53, localizer["Add"].Value);
                            }));
                            button.CloseComponent();
                        }));
                        inner.CloseComponent();
                    }));
                    paper.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// A blank link sends nothing; a link the server refuses stays in the field.
        /// </summary>
        private async Task AddLink()
        {
            // Null, empty or whitespace-only text returns before _processing is set, so nothing is
            // sent and the button never shows the spinner.
            if (string.IsNullOrWhiteSpace(_sourceLink))
                return;

            // This must be set before the first await so that the re-render Blazor makes at that
            // point already shows the disabled button.
            _processing = true;
            try
            {
                // The relative path is resolved against the HttpClient's base address. For
                // example, a 200 reply empties the field, while a 400 leaves the typed link in
                // place.
                var response = await HttpClient.PostAsJsonAsync("usermanagement/AddRedirectLink", new RedirectLinkDto { SourceLink = _sourceLink });
                if (response.IsSuccessStatusCode)
                    _sourceLink = string.Empty;
            }
            catch
            {
            }
            finally
            {
                // The finally block runs on success, on a failure status and after an exception is
                // caught, so the button is always re-enabled.
                _processing = false;
                // InvokeAsync runs StateHasChanged on the renderer's dispatcher, so the re-enabled
                // button and any cleared field are drawn even if the await resumed elsewhere.
                await InvokeAsync(StateHasChanged);
            }
        }
    }
}
