/*
 * Renders the signed-in user's bot management page from a hand-built render tree. The page has a
 * panel with a token field and an add button, followed by one of three things: a loading
 * placeholder, an empty-state message, or one card per bot with an optional search filter. All UI
 * state lives in component fields; event handlers change those fields and then ask for a
 * re-render. After the first render the bot list is fetched from the server. Adding a bot posts
 * the token and, on success, fetches the list again.
 */
using System.Net.Http;
using System.Net.Http.Json;
using DataTransferObjects;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Localization;
using MudBlazor;
using TgAdNetwork.Components;
using TgAdNetwork.Shared.ResourceFiles;

namespace TgAdNetwork.Pages
{
    /// <summary>
    /// The attributes make the page reachable at /MyBots only for authorized users; its markup is
    /// produced in BuildRenderTree rather than a template.
    /// </summary>
    [Authorize]
    [Route("/MyBots")]
    public class MyBots : ComponentBase
    {
        /// <summary>
        /// Raw SVG path markup passed to MudBlazor icon parameters, used both as the token field's
        /// end adornment and as the add button's end icon.
        /// </summary>
        private const string AddIconSvg = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";
        /// <summary>
        /// SVG path markup shown at the start of the search field.
        /// </summary>
        private const string SearchIconSvg = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";

        [Inject]
        private HttpClient HttpClient { get; set; }

        [Inject]
        private IJSRuntime Js {  get; set; }

        [Inject]
        private IStringLocalizer<WasmResource> localizer {get;set;}
        /// <summary>
        /// True while AddBot is posting; it disables the add button and swaps the button label for
        /// a spinner.
        /// </summary>
        private bool _processing;
        /// <summary>
        /// Set when an add attempt throws, including on a non-success status. It drives the token
        /// field's error state and is cleared at the start of the next attempt.
        /// </summary>
        private bool _error;
        /// <summary>
        /// Starts true so the first render shows the loading bar and skeleton until LoadMyBots
        /// finishes.
        /// </summary>
        private bool _loadingBots = true;
        /// <summary>
        /// Two-way bound to the token field through Value and ValueChanged, and cleared after a
        /// successful post.
        /// </summary>
        private string _token = string.Empty;
        /// <summary>
        /// Lower-cased in RenderBotList to filter the cards; a blank value shows every bot.
        /// </summary>
        private string _searchText = string.Empty;

        /// <summary>
        /// Null until the first non-empty fetch, because LoadMyBots assigns it only when the server
        /// returns at least one bot.
        /// </summary>
        private List<BotDto> _myBots;

        /// <summary>
        /// Blazor diffs render trees by the sequence numbers passed to the builder, so each call
        /// site must keep a constant, unique number; add new numbers for new calls instead of
        /// renumbering existing ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // The title text comes from the localizer, so it follows the current culture.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, localizer["MyBotsPageTitle"].Value);
            }));
            builder.CloseComponent();

            builder.OpenComponent<HeadContent>(4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderHead);
            builder.CloseComponent();

            builder.OpenComponent<MudStack>(18);
            builder.AddAttribute(19, "Spacing", 7);
            builder.AddAttribute(20, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudPaper>(21);
                content.AddAttribute(22, "MinHeight", "200");
                // The inline style contains a literal CRLF between declarations, which the browser
                // treats as whitespace.
                content.AddAttribute(23, "Style", "padding:10px; border-radius:10px;align-content:center;justify-content:space-between;vertical-align:central;\r\nbackground: linear-gradient(to right, rgba(89,74,226,1) 30%, rgba(119,107,231,1) 100%);");
                content.AddAttribute(24, "ChildContent", (RenderFragment)RenderAddBotPanel);
                content.CloseComponent();

                // The bot list is written into the same stack fragment right after the paper, so
                // its elements become siblings of the add panel.
                RenderBotList(content);
            }));
            builder.CloseComponent();
        }

        private void RenderHead(RenderTreeBuilder head)
        {
            // Looked up once and reused for the standard description meta tag, the Open Graph tag
            // and the third description tag.
            string description = localizer["MyBotsPageDescription"].Value;

            head.OpenElement(6, "meta");
            head.AddAttribute(7, "name", "description");
            head.AddAttribute(8, "content", description);
            head.CloseElement();

            head.OpenElement(10, "meta");
            head.AddAttribute(11, "property", "og:description");
            head.AddAttribute(12, "content", description);
            head.CloseElement();

            head.OpenElement(14, "meta");
            head.AddAttribute(15, "name", "twitter:description");
            head.AddAttribute(16, "content", description);
            head.CloseElement();
        }

        private void RenderAddBotPanel(RenderTreeBuilder panel)
        {
            panel.OpenComponent<MudStack>(25);
            panel.AddAttribute(26, "AlignItems", (AlignItems?)AlignItems.Center);
            panel.AddAttribute(27, "Justify", (Justify?)Justify.Center);
            panel.AddAttribute(28, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<MudText>(29);
                stack.AddAttribute(30, "Style", "color:white;");
                stack.AddAttribute(31, "Align", Align.Center);
                stack.AddAttribute(32, "GutterBottom", true);
                stack.AddAttribute(33, "Typo", Typo.h6);
                stack.AddAttribute(34, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenElement(35, "b");
                    header.AddContent(36, localizer["AddBot"].Value);
                    header.CloseElement();
                }));
                stack.CloseComponent();

                stack.OpenComponent<MudTextField<string>>(38);
                stack.AddAttribute(39, "ErrorText", localizer["CantProcessToken"].Value);
                // _error is read at render time, so the error outline appears only after the
                // re-render that follows a failed AddBot.
                stack.AddAttribute(40, "Error", _error);
                // Immediate makes the field raise ValueChanged on each keystroke instead of on
                // blur, so _token is current when Add is clicked.
                stack.AddAttribute(41, "Immediate", true);
                stack.AddAttribute(42, "Style", "background:white;color:black;font-weight:700;border-radius:5px;");
                stack.AddAttribute(43, "Clearable", true);
                stack.AddAttribute(44, "Placeholder", localizer["InsertToken"].Value);
                stack.AddAttribute(45, "Variant", Variant.Outlined);
                stack.AddAttribute(46, "Adornment", Adornment.End);
                stack.AddAttribute(47, "AdornmentIcon", AddIconSvg);
                stack.AddAttribute(48, "AdornmentColor", Color.Error);
                stack.AddAttribute(49, "Value", _token);
                // The handler only stores the value; because the EventCallback is created with
                // this component as receiver, the component re-renders afterward.
                stack.AddAttribute(50, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _token = value; }));
                stack.CloseComponent();

                stack.OpenComponent<MudButton>(52);
                stack.AddAttribute(53, "Disabled", _processing);
                // As an EventCallback target, AddBot causes a re-render when it first yields at
                // its HTTP await, which is how the disabled state and spinner appear during the
                // post.
                stack.AddAttribute(54, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddBot));
                stack.AddAttribute(55, "EndIcon", AddIconSvg);
                stack.AddAttribute(56, "Color", Color.Success);
                stack.AddAttribute(57, "Variant", Variant.Filled);
                stack.AddAttribute(58, "ChildContent", (RenderFragment)RenderAddButtonContent);
                stack.CloseComponent();
            }));
            panel.CloseComponent();
        }

        private void RenderAddButtonContent(RenderTreeBuilder button)
        {
            // The two labels are mutually exclusive; the early return keeps the plain label from
            // rendering next to the spinner.
            if (_processing)
            {
                button.OpenComponent<MudProgressCircular>(59);
                button.AddAttribute(60, "Size", Size.Small);
                button.AddAttribute(61, "Color", Color.Default);
                button.AddAttribute(62, "Indeterminate", true);
                button.CloseComponent();

                button.OpenComponent<MudText>(64);
                button.AddAttribute(65, "Style", "color:white;");
                button.AddAttribute(66, "Class", "ms-2");
                button.AddAttribute(67, "ChildContent", (RenderFragment)(text => text.AddContent(68, localizer["Loading"].Value)));
                button.CloseComponent();
                return;
            }

            button.OpenComponent<MudText>(69);
            button.AddAttribute(70, "Class", "ms-2");
            button.AddAttribute(71, "Style", "color:white;");
            button.AddAttribute(72, "ChildContent", (RenderFragment)(text => text.AddContent(73, localizer["Add"].Value)));
            button.CloseComponent();
        }

        private void RenderBotList(RenderTreeBuilder content)
        {
            // While loading, only the progress bar and skeleton are rendered, and the empty-state
            // and card branches are skipped.
            if (_loadingBots)
            {
                content.OpenComponent<MudProgressLinear>(74);
                content.AddAttribute(75, "Color", Color.Primary);
                content.AddAttribute(76, "Indeterminate", _loadingBots);
                content.CloseComponent();

                content.OpenComponent<MyBotCardSkeletonView>(78);
                content.CloseComponent();
                return;
            }

            // LoadMyBots never stores an empty list, so in practice this branch is reached while
            // _myBots is still null.
            if (_myBots is null || !_myBots.Any())
            {
                content.OpenComponent<MudText>(79);
                content.AddAttribute(80, "Typo", Typo.body1);
                content.AddAttribute(81, "ChildContent", (RenderFragment)(text => text.AddContent(82, localizer["AddYourFirstBot"].Value)));
                content.CloseComponent();
                return;
            }

            // The search field appears only for three or more bots. It has no Value binding, so
            // _searchText changes only through TextChanged.
            if (_myBots.Count > 2)
            {
                content.OpenComponent<MudTextField<string>>(83);
                content.AddAttribute(84, "Style", "width:60%;margin-bottom:-15px;");
                content.AddAttribute(85, "Immediate", true);
                content.AddAttribute(86, "Clearable", true);
                content.AddAttribute(87, "Placeholder", localizer["Search"].Value);
                content.AddAttribute(88, "TextChanged", EventCallback.Factory.Create<string>(this, txt => { SearchTextChanged(txt); }));
                content.AddAttribute(89, "FullWidth", false);
                content.AddAttribute(90, "AdornmentIcon", SearchIconSvg);
                content.AddAttribute(91, "Variant", Variant.Text);
                content.AddAttribute(92, "Adornment", Adornment.Start);
                content.CloseComponent();
            }

            // Matching is a lower-cased substring test over description, name and username. For
            // example, the search "Shop" becomes "shop" and matches a bot whose Username is
            // "MyShopBot".
            if (!string.IsNullOrWhiteSpace(_searchText))
            {
                var search = _searchText.ToLower();
                foreach (var bot in _myBots)
                {
                    if (string.IsNullOrWhiteSpace(search)
                        || bot.BotDescription.ToLower().Contains(search)
                        || bot.Name.ToLower().Contains(search)
                        || bot.Username.ToLower().Contains(search))
                    {
                        // The filtered and unfiltered loops use separate sequence numbers, so the
                        // diff treats them as distinct call sites.
                        content.OpenComponent<MyBotCardView>(93);
                        content.AddAttribute(94, "myBot", bot);
                        content.AddAttribute(95, "settingsButtonAvailable", true);
                        content.CloseComponent();
                    }
                }
            }
            else
            {
                foreach (var bot in _myBots)
                {
                    content.OpenComponent<MyBotCardView>(96);
                    content.AddAttribute(97, "myBot", bot);
                    content.AddAttribute(98, "settingsButtonAvailable", true);
                    content.CloseComponent();
                }
            }
        }

        /// <summary>
        /// Invoked from the search field's TextChanged callback. It stores the text and queues a
        /// re-render through InvokeAsync so the render runs on the renderer's context.
        /// </summary>
        private async void SearchTextChanged(string newText)
        {
            _searchText = newText;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Loading starts only after the first render, so the skeleton is already visible while the
        /// request runs; later renders do not refetch.
        /// </summary>
        protected override async void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);

            if (firstRender)
            {
                await LoadMyBots();
            }
        }

        private async Task AddBot()
        {
            // Blank or whitespace-only tokens are ignored without touching the error or processing
            // flags.
            if(string.IsNullOrWhiteSpace(_token)) return;

            _processing = true;
            _error = false;
            
            try
            {
                // Posts the token wrapped in BotTokenDto to a path relative to the injected
                // client's base address.
                var response = await HttpClient.PostAsJsonAsync("BotManagement/addbot", new BotTokenDto {
                    BotToken = _token
                });
                // Any non-success status throws here and lands in the catch, which sets _error;
                // the typed token then stays in the field.
                response.EnsureSuccessStatusCode();
                this._token = string.Empty;
                if (response.IsSuccessStatusCode)
                {
                    // Reloads the whole list so the newly added bot appears; LoadMyBots manages
                    // its own loading flag and render.
                    await LoadMyBots();
                }

            }catch
            {
                // Every exception, whether from the network or from the status check, is reported
                // the same way through the field's error text.
                _error = true;
            }
            finally
            {
                // Runs on both the success and failure paths, so the button is re-enabled either
                // way before the final render.
                _processing = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        private async Task LoadMyBots()
        {
            // Marks the list as loading; the bar and skeleton show once the component next
            // renders.
            _loadingBots = true;
            try
            {
                // Deserializes a JSON array of BotDto. A non-success status or malformed JSON
                // throws and is handled by the catch below.
                var res = await HttpClient.GetFromJsonAsync<List<BotDto>>("BotManagement/getmybots");
                // A null or empty result returns without assigning, so any list fetched earlier
                // stays displayed.
                if (res is null || !res.Any())
                {
                    return;
                }

                _myBots = res;
            }
            catch
            {
                // Failures are swallowed, and the page keeps showing whatever _myBots already
                // held.
                return;
            }
            finally
            {
                // The finally block runs after either return, so the loading state ends and a
                // render is queued on every path.
                _loadingBots = false;
                await InvokeAsync(StateHasChanged);
            }
        }
    }
}
