/*
 * Implements the authenticated "my posts" page: it lists the user's posts page by page, filters
 * them by status chip or by tag, and lets the user write, test and submit a new post. Posts, the
 * page number and the tag list live in fields, and LoadPosts refills them from the postmanagement
 * HTTP endpoints; every render method reads those fields. A submission runs Validate first, then a
 * test send through TestPost, and adds the post only if that test returns Success. Another
 * component can fill the create form through the static FillFields delegate. A page subscribes to
 * it after its first render and unsubscribes in Dispose.
 */
using MudBlazor;
using System.Net.Http.Json;
using DataTransferObjects;
using Contracts;
using Microsoft.AspNetCore.Authorization;
using System.Text.Json;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using TgAdNetwork.Components;
using TgAdNetwork.Shared.ResourceFiles;

namespace TgAdNetwork.Pages;

[Authorize]
[Route("/MyPosts")]
public class MyPosts : ComponentBase, IDisposable
{
    /// <summary>
    /// Reference captured when the chip set renders.
    /// </summary>
    MudChipSet<int> _filter;
    /// <summary>
    /// Counts the tag clicks; each one renders the chip set anew with no chip selected.
    /// </summary>
    int _filterResets;
    /// <summary>
    /// Text, ButtonText, ButtonUrl
    /// </summary>
    public static Action<string, string, string> FillFields;
    /// <summary>
    /// Status filters read by LoadPosts. The chip handler sets them, and a tag click clears all
    /// three.
    /// </summary>
    bool _showArchived;
    bool _showActiveOnly;
    bool _showFavouriteOnly;
    /// <summary>
    /// Bound two-way to the create-campaign panel's Expanded state. It is also set from code after
    /// a prefill, after an empty unfiltered load, and after a successful add.
    /// </summary>
    bool CreateCampaignExpanded;
    /// <summary>
    /// Guards LoadPosts against overlapping calls. While it is set, the posts area shows a progress
    /// bar and skeleton, and the chips and refresh button are disabled.
    /// </summary>
    bool _loadingPage;
    /// <summary>
    /// Disables the Add and Test buttons while a test send or an add request is in flight.
    /// </summary>
    bool _processing;
    /// <summary>
    /// Replaced by the rendered text field when its reference is captured, so Validate can focus
    /// the field that failed.
    /// </summary>
    MudTextField<string> _postTextInputRef = new MudTextField<string>();
    string _postText;
    MudTextField<string> _buttonTextInputRef = new MudTextField<string>();
    string _buttonText;
    MudTextField<string> _linkInputRef = new MudTextField<string>();
    string _buttonUrl;
    /// <summary>
    /// Tags shown in the tag menu, with their counts. They are refetched after each successful page
    /// load.
    /// </summary>
    public List<TagDto> _tags = new List<TagDto>();
    /// <summary>
    /// Tag filter sent to the server. An empty value means no tag filter and makes the menu button
    /// show the localized "Tags" label.
    /// </summary>
    public string _tagSelected = string.Empty;
    #region Vars for Pagination
    /// <summary>
    /// Page size sent as the count query parameter.
    /// </summary>
    long _totalShowsPerPage { get; set; } = 10;
    /// <summary>
    /// The last successfully loaded page. It stays null until the first load succeeds, and
    /// RenderPosts draws nothing but the loader while it is null.
    /// </summary>
    PagenableDto<PostDto> _pagenablePostsDto { get; set; }
    #endregion
    /// <summary>
    /// Counter shown under the post text. It starts at the full 160-character budget and is
    /// recomputed only when the debounce fires or the form is prefilled.
    /// </summary>
    private int _charsForPostLeft = 160;

    /// <summary>
    /// Recomputes the remaining budget as 160 minus the length the extension reports for the text.
    /// For example, a reported length of 40 leaves 120. The re-render goes through InvokeAsync
    /// because this runs as an async void callback.
    /// </summary>
    private async void OnDevounceInterval()
    {
        _charsForPostLeft = 160 - _postText.GetPostTextLengthWithoutMarkdown();
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Runs only once, on the first render. Posts are loaded there and the FillFields handler is
    /// attached there, so the event cannot reach the page before it has rendered. The handler is
    /// attached before the load is awaited, so a page disposed meanwhile has already removed it.
    /// </summary>
    protected override async void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            if (firstRender)
            {
            FillFields += FillFieldsFired;

            await LoadPosts(null);

            }
        }

    /// <summary>
    /// Maps the chip value to the status flags and always reloads from page 0. The values come from
    /// RenderFilterBar: 1 is All, 2 is Active only, 3 is Archive and 4 is Favourites. Any other
    /// value, such as 0 from an empty selection, matches no branch, so the tag is cleared but
    /// nothing reloads.
    /// </summary>
    private async Task MudChipChanged(IReadOnlyCollection<int> val)
    {
        // A status chip replaces any tag filter, so the tag is cleared before any reload.
        _tagSelected = string.Empty;
        var first = val.FirstOrDefault();
        if (first == 3) //archived
            {
                _showArchived = true;
                _showActiveOnly = false;
                _showFavouriteOnly = false;
                await LoadPosts(0);
            }
        else if (first == 1) //all
            {
                _showArchived = false;
                _showActiveOnly = false;
                _showFavouriteOnly = false;
                await LoadPosts(0);
            }
        else if (first == 2) //ActiveOnly
        {
            _showArchived = false;
            _showActiveOnly = true;
            _showFavouriteOnly = false;
            await LoadPosts(0);
        }
        else if (first == 4) //Favourites
        {
            // Only the favourites flag is set here. LoadPosts then calls the favourites endpoint,
            // which sends none of the other filters.
            _showFavouriteOnly = true;
            await LoadPosts(0);
        }
    }

    /// <summary>
    /// Selecting a tag switches from status filtering to tag filtering. Bumping _filterResets
    /// changes the chip set's key, so Blazor rebuilds it. Because the counter is no longer zero,
    /// the rebuilt "All" chip is not marked Default, and no status chip appears selected while the
    /// tag applies.
    /// </summary>
    private async void TagClicked(string tag)
    {
        _filterResets++;
        _showArchived = _showActiveOnly = _showFavouriteOnly = false;
        
        _tagSelected = tag;
        await LoadPosts(0);
    }

    /// <summary>
    /// Handler attached to the static FillFields delegate. It copies the text, button text and URL
    /// into the form and recomputes the character counter. It opens the create panel, calls the
    /// page's scrollToTop JavaScript function so the form is visible, and then re-renders. The
    /// re-render goes through InvokeAsync because the caller may not be on this component's
    /// dispatcher.
    /// </summary>
    private async void FillFieldsFired(string text, string button, string url)
    {
        _postText = text;
        _buttonText = button;
        _buttonUrl = url;
        OnDevounceInterval();
        CreateCampaignExpanded = true;
        await jsRuntime.InvokeVoidAsync("scrollToTop");

        await InvokeAsync(StateHasChanged);
    }

    [Inject]
    IJSRuntime jsRuntime { get; set; }

    [Inject] ISnackbar Snackbar { get; set; }

    [Inject] HttpClient HttpClient { get; set; }

    [Inject] IStringLocalizer<WasmResource> localizer { get; set; }

    #region Add or update post

    [Inject] IDialogService DialogService { get; set; }

    /// <summary>
    /// Adds a post in three steps: validate the form, send it as a test, then add it. The add
    /// request is sent only when the test result is Success. A validation failure or a failed test
    /// returns quietly, because Validate and TestPost have already focused the field or shown a
    /// message.
    /// </summary>
    async Task AddPost()
    {
        try
        {
            if (!await Validate())
                return;
            var dto = new PostDto
            {
                Text = _postText,
                ButtonText = _buttonText,
                Link = "https://" + _buttonUrl.Trim(),
            };
            var res = await TestPost(dto);
            if (res != SendPostResult.Success)
                return;
            _processing = true;

            var responsePost = await HttpClient.PostAsJsonAsync("postmanagement/AddPost", dto);
            // A non-success status throws here, so the catch shows the generic error and the panel
            // stays open with the user's input intact.
            responsePost.EnsureSuccessStatusCode();
            var p = await responsePost.Content.ReadFromJsonAsync<PostDto>();

            // After a successful add, the list jumps back to the first page.
            await LoadPosts(0);

            CreateCampaignExpanded = false;
        }
        catch
        {
            Snackbar.Add(localizer["SomethingWentWrong"], Severity.Error);
        }
        finally
        {
            _processing = false;
        }
    }

    #endregion

    #region Test

    /// <summary>
    /// Parameterless overload used as the Test button's click callback. It passes null, so the
    /// other overload builds the post from the current form fields.
    /// </summary>
    Task TestPost() => TestPost(null);

    #endregion

    #region Load posts

    [Inject] ILocalStorageService localStorage { get; set; }
    /// <summary>
    /// Loads one page of posts for the current filters, then refreshes the tag list. A null
    /// pageIndex keeps the current page, or uses 0 if nothing has been loaded yet. A call that
    /// arrives while another load is running returns immediately and is dropped, not queued.
    /// </summary>
    async Task LoadPosts(int? pageIndex)
    {
        #region Load pageable

        if (_loadingPage)
            return;
        _loadingPage = true;
        try
        {
            // Example: LoadPosts(null) with page 2 loaded requests page 2; LoadPosts(null) before
            // any load requests page 0; LoadPosts(5) requests page 5.
            pageIndex = pageIndex ?? _pagenablePostsDto?.CurrentPageIndex ?? 0;

            HttpResponseMessage response;

            // The normal endpoint receives the page size, page index, status flags and the escaped
            // tag. EscapeDataString turns a tag such as "a b" into "a%20b" so spaces and reserved
            // characters cannot break the query string. The favourites endpoint is called with no
            // parameters at all.
            if (!_showFavouriteOnly)
                response = await HttpClient.GetAsync(
                          "postmanagement/getmyposts" +
                          $"?count={_totalShowsPerPage}&pageIndex={pageIndex}&isArchived={_showArchived}&activeOnly={_showActiveOnly}&tag={Uri.EscapeDataString(_tagSelected ?? string.Empty)}");
            else
                response = await HttpClient.GetAsync("postmanagement/GetMyFavouritePosts");

            // A non-success status leaves the previous page, tags and panel state unchanged and
            // shows no message. Only thrown exceptions reach the snackbar.
            if (response.IsSuccessStatusCode)
            {
                _pagenablePostsDto = await response.Content.ReadFromJsonAsync<PagenableDto<PostDto>>();

                // A user with no posts at all, seen through the unfiltered view, gets the create
                // form opened automatically. An empty filtered view does not open it.
                if (_pagenablePostsDto.TotalItemsCount == 0 && !_showActiveOnly && !_showArchived && !_showFavouriteOnly)
                {
                    CreateCampaignExpanded = true;
                }

                _tags = await HttpClient.GetFromJsonAsync<List<TagDto>>("postmanagement/gettags");

                PromptToRate();
            }

            #endregion
        }
        catch
        {
            Snackbar.Add(localizer["SomethingWentWrong"], Severity.Error);
        }
        finally
        {
            // The flag is cleared in finally and the page re-renders, so a failed load still
            // removes the loader and re-enables the controls.
            _loadingPage = false;
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Fire-and-forget prompt for a review. It is skipped when local storage already holds the
    /// "promptrateus" key, or when no post on the loaded page has more than 1000 shows. Any
    /// exception, including from storage or the dialog, is swallowed so the page load is never
    /// affected.
    /// </summary>
    async void PromptToRate()
    {
        try
        {
            if (await localStorage.ContainKeyAsync("promptrateus") || _pagenablePostsDto.Items.Any(p => p.TotalShows > 1000) == false)
                return;

            var options = new DialogOptions { CloseOnEscapeKey = true };
            var dialog = await DialogService.ShowAsync<RateUsDialog>(localizer["PromptReview"], options);
            var result = await dialog.Result;
        }
        catch
        {

        }
    }

    #endregion


    #region Test

    /// <summary>
    /// Validates the form, sends the post to the TestPost endpoint, and maps the returned result to
    /// a snackbar. Success and BotBlocked have their own messages, and any other result is appended
    /// to the generic failure text. A failed validation returns SomeFailed without a request. An
    /// exception, such as a network error or an unreadable body, returns UnknownError.
    /// </summary>
    async Task<SendPostResult> TestPost(PostDto? postDto = null)
    {
        _processing = true;
        try
        {
            var res = await Validate();
            if (!res)
                return SendPostResult.SomeFailed;

            // When AddPost passes its dto, that same object is tested, so the test and the real
            // add send identical content.
            postDto ??= new PostDto
            {
                Text = _postText,
                ButtonText = _buttonText,
                Link = "https://" + _buttonUrl.Trim(),
            };

            var responseTest = await HttpClient.PostAsJsonAsync("postmanagement/TestPost", postDto);
            // The body is read as the result enum without checking the status code first. A body
            // that cannot be parsed throws and ends up as UnknownError.
            var testResult = await responseTest.Content.ReadFromJsonAsync<SendPostResult>();
            if (testResult == SendPostResult.Success)
                Snackbar.Add(localizer["TestPostSent"], Severity.Success);
            else if (testResult == SendPostResult.BotBlocked)
                Snackbar.Add(localizer["ServiceBotBlocked"], Severity.Error);
            else
                Snackbar.Add(localizer["CouldntSendTestPost"] + " - error: " + testResult, Severity.Error);

            return testResult;
        }
        catch
        {
            Snackbar.Add(localizer["CouldntSendTestPost"], Severity.Error);
            return SendPostResult.UnknownError;
        }
        finally
        {
            _processing = false;
        }
    }

    #endregion

    #region Validate


    /// <summary>
    /// Normalizes the form fields in place, then checks them in display order: text, line count,
    /// button text, URL. It focuses the first field that fails and returns false. Only the
    /// line-count failure shows a message; the others rely on focus and the fields' Required
    /// errors.
    /// </summary>
    async Task<bool> Validate()
    {
        if (!string.IsNullOrWhiteSpace(_buttonUrl))
        {
            _buttonUrl = System.Text.RegularExpressions.Regex.Replace(_buttonUrl, "^https://", "");
            _buttonUrl = System.Text.RegularExpressions.Regex.Replace(_buttonUrl, "^(http://)?www\\.", "");
            _buttonUrl = System.Text.RegularExpressions.Regex.Replace(_buttonUrl, "^http://", "");
        }

        // Trims the text and removes every occurrence of the character in the literal. A text made
        // only of such characters becomes empty and fails the next check. A null text stays null.
        _postText = _postText?.Trim().Replace("⠀", "");

        if (string.IsNullOrWhiteSpace(_postText))
        {
            await _postTextInputRef.FocusAsync();
            return false;
        }

        // Splitting on "\n" yields line count, so up to 7 lines, meaning 6 line breaks, are
        // accepted, and an 8th line is rejected.
        if (_postText.Split("\n").Length > 7)
        {
            await _postTextInputRef.FocusAsync();
            Snackbar.Add(localizer["TooManyLineBreaks"], Severity.Warning);
            return false;
        }

        if (string.IsNullOrWhiteSpace(_buttonText))
        {
            await _buttonTextInputRef.FocusAsync();
            return false;
        }

        if (string.IsNullOrWhiteSpace(_buttonUrl))
        {
            await _linkInputRef.FocusAsync();
            return false;
        }
        await InvokeAsync(StateHasChanged);
        return true;
    }

    #endregion

    #region Layout

    /// <summary>
    /// Gradient shared by the create panel header and the paper inside it, so both show the same
    /// background.
    /// </summary>
    const string PanelBackground = "background: linear-gradient(to right, rgba(89,74,226,1) 30%, rgba(119,107,231,1) 100%);";
    const string InputStyle = "background:white;color:black;font-weight:700;border-radius:5px;";
    /// <summary>
    /// SVG path markup strings, passed as Icon values to MudBlazor components.
    /// </summary>
    const string AddIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";
    const string PlayIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M8 5v14l11-7z\"/>";
    /// <summary>
    /// Targets of the external links in the create form. Each opens in a new tab.
    /// </summary>
    const string SamplesUrl = "https://t.me/ExamplePromoChannel";
    const string GuideUrl = "https://dzen.ru/a/example-guide";
    const string CommunityUrl = "https://t.me/ExampleCommunityChat";

    /// <summary>
    /// Builds the page: the title and description meta tags, the collapsible create-campaign panel,
    /// the filter bar, and the posts list. Each part after the head content is delegated to a
    /// render method that reads the current field values on every render.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, localizer["MyPostsPageTitle"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<HeadContent>(3);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(head =>
        {
            head.OpenElement(5, "meta");
            head.AddAttribute(6, "name", "description");
            // The same localized description feeds the standard, og and twitter description tags.
            head.AddAttribute(7, "content", localizer["MyPostsPageDescription"].Value);
            head.CloseElement();
            head.OpenElement(8, "meta");
            head.AddAttribute(9, "property", "og:description");
            head.AddAttribute(10, "content", localizer["MyPostsPageDescription"].Value);
            head.CloseElement();
            head.OpenElement(11, "meta");
            head.AddAttribute(12, "name", "twitter:description");
            head.AddAttribute(13, "content", localizer["MyPostsPageDescription"].Value);
            head.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudExpansionPanel>(14);
        builder.AddAttribute(15, "Gutters", false);
        builder.AddAttribute(16, "Dense", true);
        builder.AddAttribute(17, "Text", localizer["CreateCampaign"].Value);
        builder.AddAttribute(18, "Style", "border-radius:10px;\r\n" + PanelBackground + "color:white;font-weight:500;");
        builder.AddAttribute(19, "Icon", AddIcon);
        builder.AddAttribute(20, "Expanded", CreateCampaignExpanded);
        // Writes the user's expand or collapse back into the field, so code that sets the field
        // and user toggles stay in sync.
        builder.AddAttribute(21, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, value => CreateCampaignExpanded = value));
        builder.AddAttribute(22, "ChildContent", (RenderFragment)RenderCreatePostPaper);
        builder.CloseComponent();

        builder.OpenComponent<MudStack>(23);
        builder.AddAttribute(24, "AlignItems", AlignItems.Center);
        builder.AddAttribute(25, "Justify", Justify.Center);
        builder.AddAttribute(26, "Style", "padding:5px;margin-top:10px;width:100%;");
        builder.AddAttribute(27, "Row", true);
        builder.AddAttribute(28, "ChildContent", (RenderFragment)RenderFilterBar);
        builder.CloseComponent();

        builder.OpenComponent<MudStack>(29);
        builder.AddAttribute(30, "Style", "width:100%;");
        builder.AddAttribute(31, "Spacing", 7);
        builder.AddAttribute(32, "ChildContent", (RenderFragment)RenderPosts);
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders the status chips, a spacer and a refresh button. The chip set's selection feeds
    /// MudChipChanged as a one-element collection.
    /// </summary>
    void RenderFilterBar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudChipSet<int>>(100);
        // Keyed by the reset counter, so each tag click produces a new chip set instead of reusing
        // the old selection state.
        builder.SetKey(_filterResets);
        builder.AddAttribute(101, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, value => MudChipChanged(new[] { value })));
        builder.AddAttribute(103, "CheckMark", true);
        // Single selection keeps one chip always selected. The "All" chip is the default.
        builder.AddAttribute(104, "SelectionMode", SelectionMode.SingleSelection);
        builder.AddAttribute(105, "ChildContent", (RenderFragment)(chips =>
        {
            // The values passed here are the ones MudChipChanged switches on; changing one means
            // changing both places.
            RenderFilterChip(chips, 2, Color.Success, "ActiveOnly", PlayIcon);
            RenderFilterChip(chips, 1, Color.Success, "All",
                "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 13h2v-2H3v2zm0 4h2v-2H3v2zm0-8h2V7H3v2zm4 4h14v-2H7v2zm0 4h14v-2H7v2zM7 7v2h14V7H7z\"/>", true);
            RenderFilterChip(chips, 4, Color.Success, "Favourites",
                "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 3H7c-1.1 0-1.99.9-1.99 2L5 21l7-3 7 3V5c0-1.1-.9-2-2-2z\"/>");
            chips.OpenComponent<MudSpacer>(0);
            chips.CloseComponent();
            RenderFilterChip(chips, 3, Color.Warning, "Archive",
                "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>");
        }));
        // Keeps a reference to the rendered chip set in _filter.
        builder.AddComponentReferenceCapture(106, chipSet => _filter = (MudChipSet<int>)chipSet);
        builder.CloseComponent();

        builder.OpenComponent<MudSpacer>(107);
        builder.CloseComponent();

        builder.OpenComponent<MudIconButton>(108);
        builder.AddAttribute(109, "Disabled", _loadingPage);
        builder.AddAttribute(110, "Size", Size.Medium);
        // Reloads the page currently shown with the current filters, or page 0 before anything has
        // loaded.
        builder.AddAttribute(111, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => LoadPosts(_pagenablePostsDto?.CurrentPageIndex ?? 0)));
        builder.AddAttribute(112, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17.65 6.35C16.2 4.9 14.21 4 12 4c-4.42 0-7.99 3.58-7.99 8s3.57 8 7.99 8c3.73 0 6.84-2.55 7.73-6h-2.08c-.82 2.33-3.04 4-5.65 4-3.31 0-6-2.69-6-6s2.69-6 6-6c1.66 0 3.14.69 4.22 1.78L13 11h7V4l-2.35 2.35z\"/>");
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders one filter chip, disabled while a page loads. The Default attribute is added only
    /// before the first tag click, so "All" starts selected on first render and is not re-selected
    /// after a tag resets the set.
    /// </summary>
    void RenderFilterChip(RenderTreeBuilder builder, int value, Color selectedColor, string textKey, string icon, bool isDefault = false)
    {
        builder.OpenComponent<MudChip<int>>(1);
        builder.AddAttribute(2, "Disabled", _loadingPage);
        if (isDefault && _filterResets == 0)
            builder.AddAttribute(3, "Default", (bool?)true);
        builder.AddAttribute(4, "Value", value);
        builder.AddAttribute(5, "SelectedColor", selectedColor);
        builder.AddAttribute(6, "Text", localizer[textKey].Value);
        builder.AddAttribute(7, "Icon", icon);
        builder.AddAttribute(8, "Size", Size.Small);
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders the posts area. While loading it shows only a progress bar and a skeleton. Once a
    /// page exists it shows the tag menu (if there are tags), one card per post, and the pager.
    /// </summary>
    void RenderPosts(RenderTreeBuilder builder)
    {
        if (_loadingPage)
        {
            builder.OpenComponent<MudProgressLinear>(200);
            builder.AddAttribute(201, "Color", Color.Primary);
            builder.AddAttribute(202, "Indeterminate", _loadingPage);
            builder.CloseComponent();
            builder.OpenComponent<MyBotCardSkeletonView>(203);
            builder.CloseComponent();
            return;
        }

        if (_pagenablePostsDto == null)
            return;

        if (_tags.Any())
        {
            builder.OpenComponent<MudStack>(204);
            builder.AddAttribute(205, "Style", "width:100%;margin-bottom:-15px;");
            builder.AddAttribute(206, "Row", true);
            builder.AddAttribute(207, "Justify", Justify.Center);
            builder.AddAttribute(208, "AlignItems", AlignItems.Center);
            builder.AddAttribute(209, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<MudMenu>(210);
                row.AddAttribute(211, "Dense", true);
                row.AddAttribute(212, "AnchorOrigin", Origin.BottomLeft);
                row.AddAttribute(213, "MaxHeight", (int?)200);
                row.AddAttribute(214, "FullWidth", true);
                row.AddAttribute(215, "ActivatorContent", (RenderFragment)(activator =>
                {
                    activator.OpenComponent<MudButton>(216);
                    activator.AddAttribute(217, "Variant", Variant.Text);
                    activator.AddAttribute(218, "Style", "height:25px;min-width:300px;");
                    activator.AddAttribute(219, "Size", Size.Small);
                    activator.AddAttribute(220, "T", "string");
                    activator.AddAttribute(221, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M7 10l5 5 5-5z\"/>");
                    activator.AddAttribute(222, "Color", Color.Default);
                    activator.AddAttribute(223, "ChildContent", (RenderFragment)(button =>
                    {
                        button.OpenComponent<MudText>(224);
                        button.AddAttribute(225, "ChildContent", (RenderFragment)(text =>
                            text.AddContent(226, string.IsNullOrWhiteSpace(_tagSelected) ? localizer["Tags"].Value : _tagSelected)));
                        button.CloseComponent();
                    }));
                    activator.CloseComponent();
                }));
                row.AddAttribute(227, "ChildContent", (RenderFragment)(menu =>
                {
                    // Each menu item's click lambda captures its own foreach variable, so every
                    // item filters by its own tag. Items show as "tag (count)" with a divider
                    // after each.
                    foreach (var tag in _tags)
                    {
                        menu.OpenComponent<MudMenuItem>(228);
                        menu.AddAttribute(229, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => TagClicked(tag.Tag)));
                        menu.AddAttribute(230, "ChildContent", (RenderFragment)(item =>
                        {
                            item.AddContent(231, tag.Tag);
                            item.AddContent(232, " (");
                            item.AddContent(233, tag.Count);
                            item.AddContent(234, ")");
                        }));
                        menu.CloseComponent();
                        menu.OpenComponent<MudDivider>(235);
                        menu.CloseComponent();
                    }
                }));
                row.CloseComponent();
            }));
            builder.CloseComponent();
        }

        foreach (var post in _pagenablePostsDto.Items)
        {
            builder.OpenComponent<MyPostCardView>(236);
            builder.AddAttribute(237, "settingsButtonAvailable", true);
            builder.AddAttribute(238, "_myPost", post);
            builder.CloseComponent();
        }

        builder.OpenComponent<MudStack>(239);
        builder.AddAttribute(240, "AlignItems", AlignItems.Center);
        builder.AddAttribute(241, "Justify", Justify.Center);
        builder.AddAttribute(242, "ChildContent", (RenderFragment)(pager =>
        {
            pager.OpenComponent<MudPagination>(243);
            pager.AddAttribute(244, "Variant", Variant.Filled);
            // The pager counts pages from 1 and the DTO from 0, so the index is shifted both ways.
            // With CurrentPageIndex 0 the pager shows page 1 selected, and clicking page 3 calls
            // LoadPosts(2).
            pager.AddAttribute(245, "Count", _pagenablePostsDto.TotalPagesCount);
            pager.AddAttribute(246, "Selected", _pagenablePostsDto.CurrentPageIndex + 1);
            pager.AddAttribute(247, "SelectedChanged", EventCallback.Factory.Create<int>(this, p => LoadPosts(p - 1)));
            pager.AddAttribute(248, "MiddleCount", 2);
            pager.AddAttribute(249, "BoundaryCount", 2);
            pager.CloseComponent();
        }));
        builder.CloseComponent();
    }

    void RenderCreatePostPaper(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(300);
        builder.AddAttribute(301, "MinHeight", "200");
        builder.AddAttribute(302, "Style", "padding:10px; border-radius:10px;align-content:center;justify-content:space-between;vertical-align:central;\r\n" + PanelBackground);
        builder.AddAttribute(303, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudStack>(304);
            paper.AddAttribute(305, "AlignItems", AlignItems.Center);
            paper.AddAttribute(306, "Justify", Justify.Center);
            paper.AddAttribute(307, "ChildContent", (RenderFragment)RenderCreatePostForm);
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders the create form: a heading, links to samples and a guide, the text, button text and
    /// URL fields with hints, the Add and Test buttons, and a help link. Each field's value is
    /// bound two-way to its backing field, and each field's reference is captured for Validate.
    /// </summary>
    void RenderCreatePostForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(320);
        builder.AddAttribute(321, "Style", "color:white;");
        builder.AddAttribute(322, "Align", Align.Center);
        builder.AddAttribute(323, "GutterBottom", true);
        builder.AddAttribute(324, "Typo", Typo.body1);
        builder.AddAttribute(325, "ChildContent", (RenderFragment)(text =>
        {
            text.OpenElement(326, "b");
            text.AddContent(327, localizer["AddPost"].Value);
            text.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudDivider>(328);
        builder.AddAttribute(329, "Style", "margin-top:-15px;width:80%;");
        builder.AddAttribute(330, "DividerType", DividerType.FullWidth);
        builder.CloseComponent();

        builder.OpenComponent<MudStack>(331);
        builder.AddAttribute(332, "Style", "width:100%;");
        builder.AddAttribute(333, "AlignItems", AlignItems.Start);
        builder.AddAttribute(334, "ChildContent", (RenderFragment)(links =>
        {
            RenderIconLink(links, SamplesUrl, null,
                "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M2 12.5C2 9.46 4.46 7 7.5 7H18c2.21 0 4 1.79 4 4s-1.79 4-4 4H9.5C8.12 15 7 13.88 7 12.5S8.12 10 9.5 10H17v2H9.41c-.55 0-.55 1 0 1H18c1.1 0 2-.9 2-2s-.9-2-2-2H7.5C5.57 9 4 10.57 4 12.5S5.57 16 7.5 16H17v2H7.5C4.46 18 2 15.54 2 12.5z\"/>",
                "Samples");
            RenderIconLink(links, GuideUrl, localizer["DzenGuideDesc"].Value,
                "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm1 15h-2v-6h2v6zm0-8h-2V7h2v2z\"/>",
                "DzenGuide");
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(340);
        builder.AddAttribute(341, "RequiredError", localizer["CantProcessToken"].Value);
        builder.AddAttribute(342, "Required", true);
        builder.AddAttribute(343, "Lines", 5);
        builder.AddAttribute(344, "Style", InputStyle);
        builder.AddAttribute(345, "FullWidth", true);
        builder.AddAttribute(346, "Placeholder", localizer["InsertText"].Value);
        builder.AddAttribute(347, "Variant", Variant.Outlined);
        builder.AddAttribute(348, "Adornment", Adornment.End);
        builder.AddAttribute(349, "AdornmentIcon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><g><path d=\"M2.5,4v3h5v12h3V7h5V4H2.5z M21.5,9h-9v3h3v7h3v-7h3V9z\"/></g></g></g>");
        // Immediate pushes the value on every keystroke. The debounce callback runs 500 ms after
        // typing stops and updates the character counter.
        builder.AddAttribute(350, "Immediate", true);
        builder.AddAttribute(351, "DebounceInterval", 500d);
        // The input limit is 160 plus whatever the extension reports for the current text. It is
        // recomputed on each render, so it changes as the text changes.
        builder.AddAttribute(352, "MaxLength", 160 + Contracts.Extensions.GetLengthOfInlineUrlsAndOtherMarkdownFromText(_postText));
        builder.AddAttribute(353, "OnDebounceIntervalElapsed", EventCallback.Factory.Create<string>(this, OnDevounceInterval));
        builder.AddAttribute(354, "Color", Color.Error);
        builder.AddAttribute(355, "Value", _postText);
        builder.AddAttribute(356, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _postText = value));
        builder.AddComponentReferenceCapture(357, field => _postTextInputRef = (MudTextField<string>)field);
        builder.CloseComponent();

        builder.OpenComponent<MudText>(358);
        builder.AddAttribute(359, "Align", Align.Start);
        builder.AddAttribute(360, "Style", "color:lightgray;width:100%;margin-top:-12px;font-size:12px;");
        builder.AddAttribute(361, "ChildContent", (RenderFragment)(text =>
        {
            text.AddContent(362, localizer["CharsLeft"].Value);
            text.AddContent(363, " ");
            text.AddContent(364, _charsForPostLeft);
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudExpansionPanels>(365);
        builder.AddAttribute(366, "MultiExpansion", true);
        builder.AddAttribute(367, "Outlined", false);
        builder.AddAttribute(368, "Elevation", 5);
        builder.AddAttribute(369, "ChildContent", (RenderFragment)(panels =>
        {
            RenderInstructionsPanel(panels, "Formatting", "MarkdownInstructions");
            RenderInstructionsPanel(panels, "Mention", "MentionInstructions");
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(370);
        builder.AddAttribute(371, "RequiredError", localizer["CantProcessToken"].Value);
        builder.AddAttribute(372, "Required", true);
        builder.AddAttribute(373, "Style", InputStyle);
        builder.AddAttribute(374, "FullWidth", true);
        builder.AddAttribute(375, "Placeholder", localizer["ButtonText"].Value);
        builder.AddAttribute(376, "Variant", Variant.Outlined);
        builder.AddAttribute(377, "Adornment", Adornment.Start);
        builder.AddAttribute(378, "AdornmentIcon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M22,9v6c0,1.1-0.9,2-2,2h-1l0-2h1V9H4v6h6v2H4c-1.1,0-2-0.9-2-2V9c0-1.1,0.9-2,2-2h16C21.1,7,22,7.9,22,9z M14.5,19 l1.09-2.41L18,15.5l-2.41-1.09L14.5,12l-1.09,2.41L11,15.5l2.41,1.09L14.5,19z M17,14l0.62-1.38L19,12l-1.38-0.62L17,10l-0.62,1.38 L15,12l1.38,0.62L17,14z M14.5,19l1.09-2.41L18,15.5l-2.41-1.09L14.5,12l-1.09,2.41L11,15.5l2.41,1.09L14.5,19z M17,14l0.62-1.38 L19,12l-1.38-0.62L17,10l-0.62,1.38L15,12l1.38,0.62L17,14z\"/></g>");
        builder.AddAttribute(379, "MaxLength", 36);
        builder.AddAttribute(380, "Color", Color.Error);
        builder.AddAttribute(381, "Value", _buttonText);
        builder.AddAttribute(382, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _buttonText = value));
        builder.AddComponentReferenceCapture(383, field => _buttonTextInputRef = (MudTextField<string>)field);
        builder.CloseComponent();

        // RenderHint uses its sequence and the next five numbers (here 384 to 389), so the
        // following component must start at 390 or later.
        RenderHint(builder, 384, "PostButtonTextTooltip");

        builder.OpenComponent<MudTextField<string>>(390);
        builder.AddAttribute(391, "RequiredError", localizer["CantProcessToken"].Value);
        builder.AddAttribute(392, "Required", true);
        builder.AddAttribute(393, "Pattern", "/^(https?|ftp):\\/\\/[^\\s/$.?#].[^\\s]*$/i");
        builder.AddAttribute(394, "AdornmentText", "https://");
        builder.AddAttribute(395, "Style", InputStyle);
        builder.AddAttribute(396, "FullWidth", true);
        builder.AddAttribute(397, "Placeholder", localizer["ButtonLink"].Value);
        builder.AddAttribute(398, "Variant", Variant.Outlined);
        builder.AddAttribute(399, "Adornment", Adornment.Start);
        builder.AddAttribute(400, "MaxLength", 160);
        builder.AddAttribute(401, "Color", Color.Error);
        builder.AddAttribute(402, "Value", _buttonUrl);
        builder.AddAttribute(403, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _buttonUrl = value));
        builder.AddComponentReferenceCapture(404, field => _linkInputRef = (MudTextField<string>)field);
        builder.CloseComponent();

        RenderHint(builder, 405, "PostLinkInputTooltip");

        builder.OpenComponent<MudStack>(420);
        builder.AddAttribute(421, "Row", true);
        builder.AddAttribute(422, "ChildContent", (RenderFragment)(row =>
        {
            row.OpenComponent<MudButton>(423);
            row.AddAttribute(424, "Disabled", _processing);
            // AddPost's own flow sets _processing around the requests, so both buttons disable and
            // this one shows a spinner with a loading label.
            row.AddAttribute(425, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddPost));
            row.AddAttribute(426, "EndIcon", AddIcon);
            row.AddAttribute(427, "Color", Color.Success);
            row.AddAttribute(428, "Variant", Variant.Filled);
            row.AddAttribute(429, "ChildContent", (RenderFragment)(button =>
            {
                if (_processing)
                {
                    button.OpenComponent<MudProgressCircular>(430);
                    button.AddAttribute(431, "Size", Size.Small);
                    button.AddAttribute(432, "Color", Color.Default);
                    button.AddAttribute(433, "Indeterminate", true);
                    button.CloseComponent();
                    button.OpenComponent<MudText>(434);
                    button.AddAttribute(435, "Style", "color:white;");
                    button.AddAttribute(436, "Class", "ms-2");
                    button.AddAttribute(437, "ChildContent", (RenderFragment)(text => text.AddContent(438, localizer["Loading"].Value)));
                    button.CloseComponent();
                    return;
                }
                button.OpenComponent<MudText>(439);
                button.AddAttribute(440, "Class", "ms-2");
                button.AddAttribute(441, "Style", "color:white;");
                button.AddAttribute(442, "ChildContent", (RenderFragment)(text => text.AddContent(443, localizer["Add"].Value)));
                button.CloseComponent();
            }));
            row.CloseComponent();

            row.OpenComponent<MudButton>(444);
            row.AddAttribute(445, "Disabled", _processing);
            row.AddAttribute(446, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TestPost));
            row.AddAttribute(447, "EndIcon", PlayIcon);
            row.AddAttribute(448, "Style", "color:white;border-color:white;");
            row.AddAttribute(449, "Variant", Variant.Outlined);
            row.AddAttribute(450, "ChildContent", (RenderFragment)(button =>
            {
                button.OpenComponent<MudText>(451);
                button.AddAttribute(452, "Style", "color:white;");
                button.AddAttribute(453, "Class", "ms-2");
                button.AddAttribute(454, "ChildContent", (RenderFragment)(text => text.AddContent(455, localizer["TestPost"].Value)));
                button.CloseComponent();
            }));
            row.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudLink>(460);
        builder.AddAttribute(461, "Style", "color:white;");
        builder.AddAttribute(462, "Color", Color.Default);
        builder.AddAttribute(463, "Href", CommunityUrl);
        builder.AddAttribute(464, "Target", "_blank");
        builder.AddAttribute(465, "ChildContent", (RenderFragment)(link =>
        {
            link.OpenElement(466, "small");
            link.AddContent(467, localizer["GetHelp"].Value);
            link.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders a link that opens in a new tab, showing an icon and a bold localized label. The
    /// tooltip title attribute is added only when a title is given.
    /// </summary>
    void RenderIconLink(RenderTreeBuilder builder, string href, string title, string icon, string textKey)
    {
        builder.OpenComponent<MudLink>(0);
        if (title != null)
            builder.AddAttribute(1, "title", title);
        builder.AddAttribute(2, "Underline", Underline.None);
        builder.AddAttribute(3, "Href", href);
        builder.AddAttribute(4, "Target", "_blank");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(link =>
        {
            link.OpenComponent<MudStack>(6);
            link.AddAttribute(7, "AlignItems", AlignItems.Center);
            link.AddAttribute(8, "Justify", Justify.Center);
            link.AddAttribute(9, "Row", true);
            link.AddAttribute(10, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<MudIcon>(11);
                row.AddAttribute(12, "Style", "color:white;");
                row.AddAttribute(13, "Icon", icon);
                row.CloseComponent();
                row.OpenComponent<MudText>(14);
                row.AddAttribute(15, "Typo", Typo.body2);
                row.AddAttribute(16, "Style", "color:white;");
                row.AddAttribute(17, "ChildContent", (RenderFragment)(text =>
                {
                    text.OpenElement(18, "b");
                    text.AddContent(19, localizer[textKey].Value);
                    text.CloseElement();
                }));
                row.CloseComponent();
            }));
            link.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders a small grey caption. It uses sequence numbers from sequence to sequence+5, so
    /// callers must leave that range free for it.
    /// </summary>
    void RenderHint(RenderTreeBuilder builder, int sequence, string textKey)
    {
        builder.OpenComponent<MudText>(sequence);
        builder.AddAttribute(sequence + 1, "Typo", Typo.caption);
        builder.AddAttribute(sequence + 2, "Align", Align.Start);
        builder.AddAttribute(sequence + 3, "Style", "color:lightgray; width:100%;");
        builder.AddAttribute(sequence + 4, "ChildContent", (RenderFragment)(text => text.AddContent(sequence + 5, localizer[textKey].Value)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders a collapsed panel whose body is the localized instructions text split on "\n". Each
    /// blank line becomes a &lt;br&gt;, and every other line becomes its own MudText. For example,
    /// "a\n\nb" renders a, a break, then b. A line that is only "\r" from CRLF text counts as
    /// blank.
    /// </summary>
    void RenderInstructionsPanel(RenderTreeBuilder builder, string titleKey, string instructionsKey)
    {
        builder.OpenComponent<MudExpansionPanel>(0);
        builder.AddAttribute(1, "Style", "background:transparent;color:white;");
        builder.AddAttribute(2, "Text", localizer[titleKey].Value);
        builder.AddAttribute(3, "Expanded", false);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(panel =>
        {
            foreach (var line in localizer[instructionsKey].ToString().Split('\n'))
            {
                if (string.IsNullOrWhiteSpace(line))
                {
                    panel.AddMarkupContent(5, "<br>");
                }
                else
                {
                    panel.OpenComponent<MudText>(6);
                    panel.AddAttribute(7, "Style", "color:ghostwhite");
                    panel.AddAttribute(8, "ChildContent", (RenderFragment)(text => text.AddContent(9, line)));
                    panel.CloseComponent();
                }
            }
        }));
        builder.CloseComponent();
    }

    #endregion

    /// <summary>
    /// Detaches this instance's handler from the static delegate. Without this, the shared delegate
    /// would keep a disposed page reachable, and a later prefill would try to scroll and re-render
    /// it.
    /// </summary>
    public void Dispose()
    {
        FillFields -= FillFieldsFired;
    }
}
