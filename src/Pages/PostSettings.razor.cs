/*
 * Blazor page that shows one of the signed-in user's posts, the bots that have shown it, and a
 * paged report of its shows, all fetched as JSON from relative endpoints on the injected
 * HttpClient. After the first render, OnAfterRender pushes the page description to JavaScript and
 * calls InitialLoad. InitialLoad fetches the post first, then the bots, then the current report
 * page, because the later two requests need _myPost.Id. The flags _loading and _loadingPage
 * control the skeleton, the refresh button and the progress bar. The render tree is built by hand
 * in helper methods, and the favourite and exception toggles change local state only after the
 * server accepts the request.
 */
using DataTransferObjects;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using System.Net.Http.Json;
using TgAdNetwork.Components;
using TgAdNetwork.Shared.ResourceFiles;

namespace TgAdNetwork.Pages
{
    /// <summary>
    /// The route segment binds to the _postId parameter, and the Authorize attribute keeps the page
    /// from users who are not authenticated.
    /// </summary>
    [Route("/PostSettings/{_postId}")]
    [Authorize]
    public class PostSettings : ComponentBase
    {
        /// <summary>
        /// Raw text from the route segment, appended unchanged to the getmypost query in
        /// InitialLoad.
        /// </summary>
        [Parameter] public string _postId { get; set; }
        /// <summary>
        /// True only until the first InitialLoad finishes. Nothing sets it back to true, so a
        /// refresh keeps the old content on screen instead of showing the skeleton again.
        /// </summary>
        bool _loading = true;
        /// <summary>
        /// True while InitialLoad or LoadReport is running. It disables the refresh button and
        /// animates the progress bar under the shows list.
        /// </summary>
        bool _loadingPage = true;

        PostDto _myPost { get; set; }
        /// <summary>
        /// Page size sent as the count parameter of GetShows.
        /// </summary>
        long _totalShowsPerPage { get; set; } = 10;

        /// <summary>
        /// Number of bot cards shown. It is 20 when collapsed and int.MaxValue when expanded, so
        /// Take returns every bot.
        /// </summary>
        int _showBotsCount = 20;
        /// <summary>
        /// Icon markup for the collapsed state. ShowBotsCountButtonClicked swaps it with the other
        /// icon, and it is passed as both the start and end icon of the show-more button.
        /// </summary>
        string _showMoreArrowsIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><polygon points=\"18,6.41 16.59,5 12,9.58 7.41,5 6,6.41 12,12.41\"/><polygon points=\"18,13 16.59,11.59 12,16.17 7.41,11.59 6,13 12,19\"/></g></g>";
        /// <summary>
        /// Empty until OnAfterRender sets the localized ShowMore text. The button that displays it
        /// only appears after the bots have loaded, which happens after that assignment.
        /// </summary>
        string _showMoreButtonText = "";

        /// <summary>
        /// Toggles the bot list between the first 20 bots and all of them, and updates the button's
        /// icon and text to match. It is wired as the button's click handler through
        /// EventCallback.Factory.
        /// </summary>
        private async void ShowBotsCountButtonClicked()
        {
            // The current limit decides the direction: exactly 20 means collapsed, so the click
            // expands the list; any other value collapses it back to 20.
            if (_showBotsCount == 20)
            {
                _showBotsCount = int.MaxValue;
                _showMoreArrowsIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><polygon points=\"6,17.59 7.41,19 12,14.42 16.59,19 18,17.59 12,11.59\"/><polygon points=\"6,11 7.41,12.41 12,7.83 16.59,12.41 18,11 12,5\"/></g></g>";
                _showMoreButtonText = localizer["ShowLess"];
            }
            else
            {
                _showBotsCount = 20;
                _showMoreArrowsIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><polygon points=\"18,6.41 16.59,5 12,9.58 7.41,5 6,6.41 12,12.41\"/><polygon points=\"18,13 16.59,11.59 12,16.17 7.41,11.59 6,13 12,19\"/></g></g>";
                _showMoreButtonText = localizer["ShowMore"];
            }
            // Requests a re-render through the renderer's dispatcher so the new limit, icon and
            // text appear.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Stays null until GetBotsShowedMyPost succeeds. While it is null, BuildContent skips the
        /// whole bots section.
        /// </summary>
        private List<BotShowedMyPostDto> _botsShowedMyPost { get; set; }
        /// <summary>
        /// The last report page received. LoadReport reads its CurrentPageIndex so that a refresh
        /// reloads the same page, and it stays null until the first successful response.
        /// </summary>
        PagenableDto<ShowDto> _pagenableShowsDto { get; set; }

        /// <summary>
        /// Set when the getmypost request returns any non-success status, not only an authorization
        /// failure.
        /// </summary>
        bool _unauthorized { get; set; }

        /// <summary>
        /// Loading starts here on the first render only, after the component has rendered, so the
        /// JavaScript interop call can run. Later renders do nothing here.
        /// </summary>
        protected override async void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            if (firstRender)
            {
                // A failure in the updateMetaTags script is swallowed, so it cannot stop the
                // button text or the data load below.
                try
                {
                    var descriptionString = localizer["PostSettingsPageDescription"];
                    await Js.InvokeVoidAsync("updateMetaTags", descriptionString.Value);
                    await InvokeAsync(StateHasChanged);
                }
                catch { }
                // Set before InitialLoad, so the show-more button has its text by the time the
                // bots list can make it appear.
                _showMoreButtonText = localizer["ShowMore"];
                await InitialLoad();
            }
        }

        /// <summary>
        /// Sends only the bot's Id to AddOrRemoveFavourite. The same endpoint is called for both
        /// directions, so the server decides which change to make. The local IsFavourite flag flips
        /// only on a success status. The re-render in finally resets the toggle button to the
        /// stored flag when the request fails or throws.
        /// </summary>
        private async Task FavUnfavBot(BotShowedMyPostDto bot)
        {
            try
            {
                try
                {
                    BotDto addOrRemoveFavourite = new BotDto { Id = bot.BotId };
                    var response = await HttpClient.PostAsJsonAsync("botmanagement/AddOrRemoveFavourite", addOrRemoveFavourite);
                    if (!response.IsSuccessStatusCode) return;
                    bot.IsFavourite = !bot.IsFavourite;
                }
                catch { }
            }
            finally
            {
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Calls UnexceptBot when the bot is currently excepted and ExceptBot otherwise, then flips
        /// IsExcepted only on success. For example, a bot with IsExcepted false goes to ExceptBot
        /// and becomes true once the server answers with success.
        /// </summary>
        private async Task ExceptOrUnexceptBot(BotShowedMyPostDto bot)
        {
            try
            {
                try
                {
                    // The whole DTO from GetBotsShowedMyPost is sent as the request body, so the
                    // current post's Id is stamped onto it first.
                    bot.PostId = _myPost.Id;
                    HttpResponseMessage response;
                    if (bot.IsExcepted)
                    {
                        response = await HttpClient.PostAsJsonAsync("postmanagement/UnexceptBot", bot);
                    }
                    else
                    {
                        response = await HttpClient.PostAsJsonAsync("postmanagement/ExceptBot", bot);
                    }
                    if (!response.IsSuccessStatusCode) return;
                    bot.IsExcepted = !bot.IsExcepted;
                }
                catch { }
            }
            finally
            {
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Used both for the first load and by the refresh button. The steps run in sequence
        /// because LoadBotsShowedMyPost and LoadReport both read _myPost.Id. An exception at any
        /// step is swallowed and skips the steps after it.
        /// </summary>
        async Task InitialLoad()
        {
            _loadingPage = true;
            try
            {
                try
                {
                    var response = await HttpClient.GetAsync($"postmanagement/getmypost?postId=" + _postId);
                    // A non-success status stops the load here, so any bots and report from an
                    // earlier load stay on screen unchanged.
                    if (!response.IsSuccessStatusCode)
                    {
                        _unauthorized = true;
                        return;
                    }
                    var responseString = await response.Content.ReadFromJsonAsync<PostDto>();
                    _myPost = responseString;
                    // LoadReport runs without a page index, so a refresh reloads the page the user
                    // is viewing, or page 0 the first time.
                    await LoadBotsShowedMyPost();
                    await LoadReport();
                }
                catch { }
            }
            finally
            {
                // Cleared in finally so the skeleton is replaced, and the refresh button enabled,
                // even when the post request fails or throws.
                _loading = false;
                _loadingPage = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Loads one page of shows. pageIndex is zero-based, and null means keep the current page,
        /// or use 0 when nothing has loaded yet. On a non-success status or an exception, the
        /// previous page stays in place.
        /// </summary>
        async Task LoadReport(int? pageIndex = null)
        {
            _loadingPage = true;
            try
            {
                try
                {
                    // For example, a null argument while the user is on CurrentPageIndex 3
                    // requests pageIndex=3 again. A call from the pager with 2 requests
                    // pageIndex=2.
                    pageIndex = pageIndex ?? (_pagenableShowsDto == null ? 0 : _pagenableShowsDto.CurrentPageIndex);
                    var response = await HttpClient.GetAsync($"postmanagement/GetShows?postId={_myPost.Id}&count={_totalShowsPerPage}&pageIndex={pageIndex}");
                    if (!response.IsSuccessStatusCode) return;
                    var responseString = await response.Content.ReadFromJsonAsync<PagenableDto<ShowDto>>();
                    foreach (var show in responseString.Items)
                    {
                        // Replaces a language code with its entry from ClientLanguages, keeping
                        // only the part before the first space. Blank codes and codes not found in
                        // the map are left as received.
                        if (!string.IsNullOrWhiteSpace(show.Language) && Contracts.Languages.ClientLanguages.TryGetValue(show.Language, out var lang))
                        {
                            show.Language = lang.Split(" ").First();
                        }
                    }
                    // Assigned only after the mapping, so a render never shows a raw code from
                    // this response.
                    _pagenableShowsDto = responseString;
                }
                catch { }
            }
            finally
            {
                _loadingPage = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Replaces the bots list with the server's list for the current post. A failure keeps the
        /// previous list, and the finally block still re-renders.
        /// </summary>
        async Task LoadBotsShowedMyPost()
        {
            try
            {
                try
                {
                    var response = await HttpClient.GetAsync($"postmanagement/GetBotsShowedMyPost?postId={_myPost.Id}");
                    if (!response.IsSuccessStatusCode) return;
                    var responseString = await response.Content.ReadFromJsonAsync<List<BotShowedMyPostDto>>();
                    _botsShowedMyPost = responseString;
                }
                catch { }
            }
            finally
            {
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Builds the page by hand. Each frame has a fixed sequence number at its call site so
        /// Blazor's diff can match frames between renders. The helper methods below keep their own
        /// number ranges inside the fragments they fill.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // The browser tab title comes from the localized PostSettings resource.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, localizer["PostSettings"].Value)));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n");
            builder.OpenComponent<HeadContent>(4);
            // Adds description meta tags through HeadContent, alongside the updateMetaTags script
            // call made in OnAfterRender.
            builder.AddAttribute(5, "ChildContent", (RenderFragment)BuildMetaTags);
            builder.CloseComponent();
            builder.AddMarkupContent(17, "\r\n\r\n");
            builder.OpenComponent<MudStack>(18);
            builder.AddAttribute(19, "Style", "padding:5px;");
            builder.AddAttribute(20, "Row", true);
            builder.AddAttribute(21, "ChildContent", (RenderFragment)BuildToolbar);
            builder.CloseComponent();
            builder.AddMarkupContent(34, "\r\n\r\n");
            builder.OpenComponent<MudStack>(35);
            builder.AddAttribute(36, "Spacing", 5);
            builder.AddAttribute(37, "ChildContent", (RenderFragment)BuildContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Writes the same localized description into three meta tags: the plain description, the
        /// og:description property and twitter:description.
        /// </summary>
        private void BuildMetaTags(RenderTreeBuilder head)
        {
            string description = localizer["PostSettingsPageDescription"].Value;
            head.OpenElement(6, "meta");
            head.AddAttribute(7, "name", "description");
            head.AddAttribute(8, "content", description);
            head.CloseElement();
            head.AddMarkupContent(9, "\r\n    ");
            head.OpenElement(10, "meta");
            head.AddAttribute(11, "property", "og:description");
            head.AddAttribute(12, "content", description);
            head.CloseElement();
            head.AddMarkupContent(13, "\r\n    ");
            head.OpenElement(14, "meta");
            head.AddAttribute(15, "name", "twitter:description");
            head.AddAttribute(16, "content", description);
            head.CloseElement();
        }

        /// <summary>
        /// Toolbar with a back button that links to /MyPosts, a spacer, and a refresh button.
        /// </summary>
        private void BuildToolbar(RenderTreeBuilder toolbar)
        {
            toolbar.OpenComponent<MudIconButton>(22);
            toolbar.AddAttribute(23, "Size", Size.Medium);
            toolbar.AddAttribute(24, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 11H7.83l5.59-5.59L12 4l-8 8 8 8 1.41-1.41L7.83 13H20v-2z\"/>");
            toolbar.AddAttribute(25, "Href", "/MyPosts");
            toolbar.CloseComponent();
            toolbar.AddMarkupContent(26, "\r\n    ");
            toolbar.OpenComponent<MudSpacer>(27);
            toolbar.CloseComponent();
            toolbar.AddMarkupContent(28, "\r\n    ");
            toolbar.OpenComponent<MudIconButton>(29);
            toolbar.AddAttribute(30, "Size", Size.Medium);
            toolbar.AddAttribute(31, "Disabled", _loadingPage);
            // The refresh button reruns InitialLoad, which fetches the post, the bots and the
            // current report page again. It stays disabled while _loadingPage is true, so two
            // loads cannot overlap from this button.
            toolbar.AddAttribute(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, InitialLoad));
            toolbar.AddAttribute(33, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17.65 6.35C16.2 4.9 14.21 4 12 4c-4.42 0-7.99 3.58-7.99 8s3.57 8 7.99 8c3.73 0 6.84-2.55 7.73-6h-2.08c-.82 2.33-3.04 4-5.65 4-3.31 0-6-2.69-6-6s2.69-6 6-6c1.66 0 3.14.69 4.22 1.78L13 11h7V4l-2.35 2.35z\"/>");
            toolbar.CloseComponent();
        }

        /// <summary>
        /// The skeleton shows until the first load finishes, and after that the post card appears
        /// if a post was received. The bots and shows sections depend only on their own data.
        /// LoadBotsShowedMyPost re-renders before InitialLoad clears _loading, so during the first
        /// load the bots section can appear below the skeleton.
        /// </summary>
        private void BuildContent(RenderTreeBuilder content)
        {
            if (_loading)
            {
                content.OpenComponent<MyBotCardSkeletonView>(38);
                content.CloseComponent();
            }
            else if (_myPost != null)
            {
                content.OpenComponent<MudStack>(39);
                content.AddAttribute(40, "Spacing", 5);
                content.AddAttribute(41, "ChildContent", (RenderFragment)(post =>
                {
                    post.OpenComponent<MyPostCardView>(42);
                    post.AddAttribute(43, "_myPost", _myPost);
                    post.CloseComponent();
                }));
                content.CloseComponent();
            }

            if (_botsShowedMyPost != null)
            {
                BuildBotsSection(content);
            }

            if (_pagenableShowsDto != null)
            {
                BuildShowsSection(content);
            }
        }

        /// <summary>
        /// Renders a heading, a warning line with a link that opens postinstructions in a new tab,
        /// a grid holding the first _showBotsCount bots, and the show-more button when it is
        /// needed.
        /// </summary>
        private void BuildBotsSection(RenderTreeBuilder content)
        {
            content.OpenComponent<MudText>(44);
            content.AddAttribute(45, "Align", Align.Center);
            content.AddAttribute(46, "ChildContent", (RenderFragment)(text => text.AddContent(47, localizer["WhereReleased"].Value)));
            content.CloseComponent();
            content.AddMarkupContent(48, "\r\n        ");
            content.OpenComponent<MudText>(49);
            content.AddAttribute(50, "Color", Color.Warning);
            content.AddAttribute(51, "Typo", Typo.subtitle2);
            content.AddAttribute(52, "Align", Align.Center);
            content.AddAttribute(53, "ChildContent", (RenderFragment)(warning =>
            {
                warning.AddMarkupContent(54, "\r\n            ⚠\uFE0F ");
                warning.AddContent(55, localizer["ControlEfficiency"].Value);
                warning.AddMarkupContent(56, "\r\n            ");
                warning.OpenComponent<MudLink>(57);
                warning.AddAttribute(58, "Href", "postinstructions");
                warning.AddAttribute(59, "Target", "_blank");
                warning.AddAttribute(60, "Color", Color.Info);
                warning.AddAttribute(61, "ChildContent", (RenderFragment)(link => link.AddContent(62, localizer["AboutVariables"].Value)));
                warning.CloseComponent();
            }));
            content.CloseComponent();
            content.OpenComponent<MudGrid>(63);
            content.AddAttribute(64, "Justify", Justify.Center);
            content.AddAttribute(65, "ChildContent", (RenderFragment)(grid =>
            {
                // Take stops at 20 bots when collapsed. With int.MaxValue it returns the whole
                // list.
                foreach (var bot in _botsShowedMyPost.Take(_showBotsCount))
                {
                    BuildBotItem(grid, bot);
                }
            }));
            content.CloseComponent();

            // The threshold matches the collapsed limit. With exactly 20 bots every card already
            // fits, so no button is shown.
            if (_botsShowedMyPost.Count > 20)
            {
                content.OpenComponent<MudButton>(150);
                content.AddAttribute(151, "Style", "width:300px;align-self:center;");
                content.AddAttribute(152, "FullWidth", true);
                content.AddAttribute(153, "StartIcon", _showMoreArrowsIcon);
                content.AddAttribute(154, "EndIcon", _showMoreArrowsIcon);
                content.AddAttribute(155, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowBotsCountButtonClicked));
                content.AddAttribute(156, "Variant", Variant.Filled);
                content.AddAttribute(157, "Color", Color.Primary);
                content.AddAttribute(158, "ChildContent", (RenderFragment)(button => button.AddContent(159, _showMoreButtonText)));
                content.CloseComponent();
            }
        }

        /// <summary>
        /// One grid cell per bot. It spans the full row on xs and sm and half the row on md and lg.
        /// Inside is a card with a header row, a divider, and a footer with the bot's name and
        /// category.
        /// </summary>
        private void BuildBotItem(RenderTreeBuilder grid, BotShowedMyPostDto bot)
        {
            grid.OpenComponent<MudItem>(66);
            grid.AddAttribute(67, "xs", 12);
            grid.AddAttribute(68, "sm", 12);
            grid.AddAttribute(69, "md", 6);
            grid.AddAttribute(70, "lg", 6);
            grid.AddAttribute(71, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudPaper>(72);
                item.AddAttribute(73, "Style", "padding:10px;");
                item.AddAttribute(74, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<MudStack>(75);
                    paper.AddAttribute(76, "Spacing", 1);
                    paper.AddAttribute(77, "ChildContent", (RenderFragment)(card =>
                    {
                        card.OpenComponent<MudStack>(78);
                        card.AddAttribute(79, "Spacing", 1);
                        card.AddAttribute(80, "Row", true);
                        card.AddAttribute(81, "ChildContent", (RenderFragment)(header => BuildBotHeader(header, bot)));
                        card.CloseComponent();
                        card.AddMarkupContent(135, "\r\n                            ");
                        card.OpenComponent<MudDivider>(136);
                        card.CloseComponent();
                        card.AddMarkupContent(137, "\r\n                            ");
                        card.OpenComponent<MudStack>(138);
                        card.AddAttribute(139, "Spacing", 1);
                        card.AddAttribute(140, "Row", true);
                        card.AddAttribute(141, "ChildContent", (RenderFragment)(footer =>
                        {
                            footer.OpenElement(142, "small");
                            footer.AddContent(143, bot.BotName);
                            footer.CloseElement();
                            footer.AddMarkupContent(144, "\r\n                                ");
                            footer.OpenComponent<MudSpacer>(145);
                            footer.CloseComponent();
                            footer.AddMarkupContent(146, "\r\n                                ");
                            footer.OpenElement(147, "small");
                            footer.AddAttribute(148, "style", "text-decoration:wavy");
                            // The category's enum name is used as the resource key, so each
                            // category value needs a matching localized entry.
                            footer.AddContent(149, localizer[bot.Category.ToString()].Value);
                            footer.CloseElement();
                        }));
                        card.CloseComponent();
                    }));
                    paper.CloseComponent();
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }

        /// <summary>
        /// The header row holds an avatar, a link to the bot's Telegram username, the favourite
        /// toggle, a chip with the view count and a tooltip, and the exception toggle.
        /// </summary>
        private void BuildBotHeader(RenderTreeBuilder header, BotShowedMyPostDto bot)
        {
            header.OpenComponent<MudAvatar>(82);
            header.AddAttribute(83, "Size", Size.Small);
            header.AddAttribute(84, "Elevation", 10);
            header.AddAttribute(85, "Variant", Variant.Outlined);
            header.AddAttribute(86, "Color", Color.Inherit);
            header.AddAttribute(87, "ChildContent", (RenderFragment)(avatar =>
            {
                if (!string.IsNullOrWhiteSpace(bot.BotPic))
                {
                    avatar.OpenComponent<MudImage>(88);
                    avatar.AddAttribute(89, "Fluid", true);
                    avatar.AddAttribute(90, "ObjectFit", ObjectFit.Contain);
                    // The picture URL is the HttpClient base address, followed by botpics/ and the
                    // stored file name.
                    avatar.AddAttribute(91, "Src", $"{HttpClient.BaseAddress}botpics/{bot.BotPic}");
                    avatar.CloseComponent();
                    return;
                }
                // When the bot has no picture, the avatar shows the first character of the bot's
                // name.
                avatar.AddContent(92, bot.BotName[0]);
            }));
            header.CloseComponent();
            header.AddMarkupContent(93, "\r\n                                ");
            header.OpenComponent<MudLink>(94);
            header.AddAttribute(95, "Target", "_blank");
            header.AddAttribute(96, "Color", Color.Info);
            header.AddAttribute(97, "Href", "https://t.me/" + bot.BotUsername);
            header.AddAttribute(98, "ChildContent", (RenderFragment)(link =>
            {
                link.OpenElement(99, "small");
                link.AddContent(100, "@");
                link.AddContent(101, bot.BotUsername);
                link.CloseElement();
            }));
            header.CloseComponent();
            header.AddMarkupContent(102, "\r\n                                ");
            header.OpenComponent<MudSpacer>(103);
            header.CloseComponent();
            header.AddMarkupContent(104, "\r\n                                ");
            header.OpenComponent<MudToggleIconButton>(105);
            header.AddAttribute(106, "Size", Size.Small);
            header.AddAttribute(107, "ToggledSize", Size.Small);
            header.AddAttribute(108, "Toggled", bot.IsFavourite);
            // The new toggle value is ignored. FavUnfavBot acts on the bot's current flag, and the
            // button shows the flag again on the next render.
            header.AddAttribute(109, "ToggledChanged", EventCallback.Factory.Create<bool>(this, () => FavUnfavBot(bot)));
            header.AddAttribute(110, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 3H7c-1.1 0-1.99.9-1.99 2L5 21l7-3 7 3V5c0-1.1-.9-2-2-2zm0 15l-5-2.18L7 18V5h10v13z\"/>");
            header.AddAttribute(111, "ToggledIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 3H7c-1.1 0-1.99.9-1.99 2L5 21l7-3 7 3V5c0-1.1-.9-2-2-2z\"/>");
            header.AddAttribute(112, "Color", Color.Default);
            header.AddAttribute(113, "ToggledColor", Color.Warning);
            header.CloseComponent();
            header.AddMarkupContent(114, "\r\n                                ");
            header.OpenComponent<MudTooltip>(115);
            header.AddAttribute(116, "Arrow", true);
            header.AddAttribute(117, "Color", Color.Default);
            header.AddAttribute(118, "Text", localizer["NumberOfPublishedAds"].Value);
            header.AddAttribute(119, "ChildContent", (RenderFragment)(tooltip =>
            {
                tooltip.OpenComponent<MudChip<string>>(120);
                tooltip.AddAttribute(121, "Color", Color.Primary);
                tooltip.AddAttribute(122, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 4.5C7 4.5 2.73 7.61 1 12c1.73 4.39 6 7.5 11 7.5s9.27-3.11 11-7.5c-1.73-4.39-6-7.5-11-7.5zM12 17c-2.76 0-5-2.24-5-5s2.24-5 5-5 5 2.24 5 5-2.24 5-5 5zm0-8c-1.66 0-3 1.34-3 3s1.34 3 3 3 3-1.34 3-3-1.34-3-3-3z\"/>");
                tooltip.AddAttribute(123, "Size", Size.Small);
                tooltip.AddAttribute(124, "Text", bot.Views.ToString());
                tooltip.CloseComponent();
            }));
            header.CloseComponent();
            header.AddMarkupContent(125, "\r\n                                ");
            header.OpenComponent<MudToggleIconButton>(126);
            header.AddAttribute(127, "Size", Size.Small);
            header.AddAttribute(128, "ToggledSize", Size.Small);
            // Shows the exception state: ToggledIcon in the success color when the bot is
            // excepted, and Icon in the error color when it is not.
            header.AddAttribute(129, "Toggled", bot.IsExcepted);
            // As with the favourite toggle, the handler ignores the new value and chooses the
            // endpoint from bot.IsExcepted.
            header.AddAttribute(130, "ToggledChanged", EventCallback.Factory.Create<bool>(this, () => ExceptOrUnexceptBot(bot)));
            header.AddAttribute(131, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm5 11H7v-2h10v2z\"/>");
            header.AddAttribute(132, "ToggledIcon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M12,2C6.48,2,2,6.48,2,12s4.48,10,10,10s10-4.48,10-10S17.52,2,12,2z M9.5,16.5v-9l7,4.5L9.5,16.5z\"/></g>");
            header.AddAttribute(133, "Color", Color.Error);
            header.AddAttribute(134, "ToggledColor", Color.Success);
            header.CloseComponent();
        }

        /// <summary>
        /// Renders a heading, one ShowCardView per item on the current page, a progress bar, and a
        /// pager whose Count is the server's TotalPagesCount.
        /// </summary>
        private void BuildShowsSection(RenderTreeBuilder content)
        {
            content.OpenComponent<MudText>(160);
            content.AddAttribute(161, "Align", Align.Center);
            content.AddAttribute(162, "ChildContent", (RenderFragment)(text => text.AddContent(163, localizer["ReleasedAds"].Value)));
            content.CloseComponent();
            content.OpenComponent<MudStack>(164);
            content.AddAttribute(165, "AlignItems", AlignItems.Stretch);
            content.AddAttribute(166, "Justify", Justify.SpaceEvenly);
            content.AddAttribute(167, "ChildContent", (RenderFragment)(shows =>
            {
                foreach (var show in _pagenableShowsDto.Items)
                {
                    shows.OpenComponent<ShowCardView>(168);
                    shows.AddAttribute(169, "_show", show);
                    shows.CloseComponent();
                }
                shows.OpenComponent<MudProgressLinear>(170);
                shows.AddAttribute(171, "Color", Color.Dark);
                // The bar animates only while _loadingPage is true, so it signals loading without
                // hiding the shows already listed.
                shows.AddAttribute(172, "Indeterminate", _loadingPage);
                shows.AddAttribute(173, "Class", "my-7");
                shows.CloseComponent();
            }));
            content.CloseComponent();
            content.OpenComponent<MudStack>(174);
            content.AddAttribute(175, "AlignItems", AlignItems.Center);
            content.AddAttribute(176, "Justify", Justify.Center);
            content.AddAttribute(177, "ChildContent", (RenderFragment)(pager =>
            {
                pager.OpenComponent<MudPagination>(178);
                pager.AddAttribute(179, "Variant", Variant.Filled);
                pager.AddAttribute(180, "Count", _pagenableShowsDto.TotalPagesCount);
                // MudPagination numbers its pages from 1, but LoadReport expects a zero-based
                // index. Choosing page 3 therefore calls LoadReport(2).
                pager.AddAttribute(181, "SelectedChanged", EventCallback.Factory.Create<int>(this, page => LoadReport(page - 1)));
                pager.AddAttribute(182, "MiddleCount", 2);
                pager.AddAttribute(183, "BoundaryCount", 2);
                pager.CloseComponent();
            }));
            content.CloseComponent();
        }

        [Inject] IJSRuntime Js { get; set; }
        [Inject] NavigationManager UriHelper { get; set; }
        [Inject] ISnackbar Snackbar { get; set; }
        /// <summary>
        /// Every request uses a relative path, so the client's BaseAddress decides which server is
        /// called. The same address is used to build bot picture URLs.
        /// </summary>
        [Inject] HttpClient HttpClient { get; set; }
        /// <summary>
        /// Supplies every visible string by resource key, including keys built at runtime from bot
        /// categories.
        /// </summary>
        [Inject] IStringLocalizer<WasmResource> localizer { get; set; }
    }
}
