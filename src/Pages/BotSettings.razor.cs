/*
 * Renders the settings page for one bot named by the route value and talks to the server's
 * "botmanagement" endpoints through HttpClient. After the first render, OnAfterRender subscribes
 * Reload to _reloadNeeded and calls LoadBotInfo, which fetches the bot and then awaits LoadReport
 * for a page of shows. BuildRenderTree picks what to show from shared fields: _loading, _myBot,
 * _rulesAccepted, _showExceptions, _pagenableShowsDto, _loadingPage and _exceptions. Each handler
 * changes those fields and then asks for a re-render. From the page the user can copy or
 * regenerate the network API token, save the per-user interval and replace the bot token. The chip
 * set switches between paged shows and post-content exceptions, and each exception has a ban
 * toggle; Dispose detaches Reload.
 */
using DataTransferObjects;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using MudBlazor.Extensions;
using System.Net;
using System.Net.Http.Json;
using TgAdNetwork.Components;
using TgAdNetwork.Shared;
using TgAdNetwork.Shared.ResourceFiles;

namespace TgAdNetwork.Pages;

/// <summary>
/// The page needs an authenticated user. The route segment binds to _botId as a raw string, and
/// LoadBotInfo and LoadReport insert it unparsed into their query strings.
/// </summary>
[Authorize]
[Route("/BotSettings/{_botId}")]
public class BotSettings : ComponentBase, IDisposable
{
    #region Injectable
    /// <summary>
    /// Used only by RegenerateToken, to show the confirmation dialog before a token is revoked.
    /// </summary>
    [Inject]
    IDialogService DialogService { get; set; }

    /// <summary>
    /// JS interop serves two calls: the meta-tag update in OnAfterRender and the clipboard write in
    /// CopyApiToken.
    /// </summary>
    [Inject] 
    IJSRuntime Js { get; set; }= null!;

    [Inject] NavigationManager UriHelper { get; set; }= null!;

    /// <summary>
    /// Gives user feedback. Success and error toasts come from the save, copy, ban and load
    /// handlers.
    /// </summary>
    [Inject] private ISnackbar Snackbar { get; set; } = null!;

    /// <summary>
    /// Each request uses a relative "botmanagement/..." path, so it resolves against the base
    /// address this injected client was configured with.
    /// </summary>
    [Inject] private HttpClient HttpClient { get; set; } = null!;

    /// <summary>
    /// Resource keys are looked up on every render, so text follows the current culture. The same
    /// key ("BotsMainRule" or "Save", for example) is reused in several places.
    /// </summary>
    [Inject]
    private IStringLocalizer<WasmResource> localizer { get; set; } = null!;
    #endregion
    

    /// <summary>
    /// Set from the route. Bot info and shows are requested with this string, while exceptions,
    /// token regeneration and ban calls use _myBot.Id from the loaded bot instead.
    /// </summary>
    [Parameter] public string _botId { get; set; } = null!;
    /// <summary>
    /// Handed to every ShowFromBotCardView as a plain Action. OnAfterRender subscribes Reload, so a
    /// card invoking it reloads the current page of shows. Each card receives the delegate value
    /// current at the moment of that render.
    /// </summary>
    public event Action? _reloadNeeded;
    #region Fields

    /// <summary>
    /// Stays true until LoadBotInfo reaches its finally block. While true, the skeleton card
    /// replaces the bot card and settings panels.
    /// </summary>
    private bool _loading = true;
    
    /// <summary>
    /// Null until the first successful load. LoadBotInfo and UpdateAccessToken replace it whole.
    /// The interval field writes straight into this object, so unsaved edits live here until
    /// UpdateIntervalMinutes posts it.
    /// </summary>
    private BotDto _myBot;

    private bool _unauthorized;
    /// <summary>
    /// Starts with the resting icon. CopyApiToken switches it to okIcon for 1500 ms and then
    /// switches it back.
    /// </summary>
    private string _copyIcon = copyNotSetupIcon;
    
    /// <summary>
    /// Starts as true, so the refresh button is disabled until the first bot load has finished,
    /// with its report when the bot was found.
    /// </summary>
    private bool _loadingPage = true;
    /// <summary>
    /// Sent as the count query value to GetShows. For example, choosing the third pagination button
    /// requests pageIndex=2 with count=25.
    /// </summary>
    private int _totalShowsPerPage = 25;

    /// <summary>
    /// Two-way bound to the bot-token text field. UpdateAccessToken ignores null or whitespace and
    /// resets the field to an empty string after a successful save.
    /// </summary>
    private string? _newUpdateToken;
    /// <summary>
    /// Holds the last page that loaded in full. A failed or non-success load keeps the previous
    /// page. Its CurrentPageIndex is what LoadReport reuses when it is called without an index.
    /// </summary>
    private PagenableDto<ShowDto>? _pagenableShowsDto = null;
    /// <summary>
    /// Null until LoadExceptions succeeds, then replaced on each successful fetch.
    /// BanUnbanPostContent flips the Banned flag of entries in this list in place.
    /// </summary>
    public List<BanPostContentFromBotDto>? _exceptions;
    /// <summary>
    /// Chooses between the shows list and the exceptions list in the render. MudChipChanged sets it
    /// from the selected chip's boolean value, which is false for released ads and true for
    /// exceptions.
    /// </summary>
    private bool _showExceptions;

    #endregion
    /// <summary>
    /// SVG markup shown as the token field's adornment for 1500 ms after a successful copy.
    /// </summary>
    const string okIcon = "<g><path d=\"M20,4v12H8V4H20 M20,2H8C6.9,2,6,2.9,6,4v12c0,1.1,0.9,2,2,2h12c1.1,0,2-0.9,2-2V4C22,2.9,21.1,2,20,2L20,2z M12.47,14 L9,10.5l1.4-1.41l2.07,2.08L17.6,6L19,7.41L12.47,14z M4,6H2v14c0,1.1,0.9,2,2,2h14v-2H4V6z\"/><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g>";
    /// <summary>
    /// SVG markup used as the token field's resting adornment; CopyApiToken restores it after its
    /// delay.
    /// </summary>
    const string copyNotSetupIcon = "<rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M18,2H9C7.9,2,7,2.9,7,4v12c0,1.1,0.9,2,2,2h9c1.1,0,2-0.9,2-2V4C20,2.9,19.1,2,18,2z M18,16H9V4h9V16z M3,15v-2h2v2H3z M3,9.5h2v2H3V9.5z M10,20h2v2h-2V20z M3,18.5v-2h2v2H3z M5,22c-1.1,0-2-0.9-2-2h2V22z M8.5,22h-2v-2h2V22z M13.5,22L13.5,22l0-2h2 v0C15.5,21.1,14.6,22,13.5,22z M5,6L5,6l0,2H3v0C3,6.9,3.9,6,5,6z\"/>";

    /// <summary>
    /// Lays out title and meta tags, a top bar, the bot section (skeleton, or card plus settings
    /// panels), the view-switching chips, and then shows or exceptions. Each builder call's integer
    /// is a sequence number that Blazor's diffing uses to match frames between renders. Keep every
    /// number unique within this method and tied to its place, or diffing can mix up elements.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Sets the browser tab title from the localized "BotSettings" string.
        __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.AddContent(2, localizer["BotSettings"]);
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(3, "\r\n");
        // Emits three meta tags with the same localized description. OnAfterRender also pushes
        // this text through the updateMetaTags JS function.
        __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.HeadContent>(4);
        __builder.AddAttribute(5, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenElement(6, "meta");
            __builder2.AddAttribute(7, "name", "description");
            __builder2.AddAttribute(8, "content", localizer["BotSettingsPageDescription"]);
            __builder2.CloseElement();
            __builder2.AddMarkupContent(9, "\r\n    ");
            __builder2.OpenElement(10, "meta");
            __builder2.AddAttribute(11, "property", "og:description");
            __builder2.AddAttribute(12, "content", localizer["BotSettingsPageDescription"]);
            __builder2.CloseElement();
            __builder2.AddMarkupContent(13, "\r\n    ");
            __builder2.OpenElement(14, "meta");
            __builder2.AddAttribute(15, "name", "twitter:description");
            __builder2.AddAttribute(16, "content", localizer["BotSettingsPageDescription"]);
            __builder2.CloseElement();
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(17, "\r\n\r\n");
        // Top bar row: a back button on the left, a spacer, and the refresh button on the right.
        __builder.OpenComponent<MudBlazor.MudStack>(18);
        __builder.AddAttribute(19, "Style", "padding:5px;");
        __builder.AddAttribute(20, "Row", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true)));
        __builder.AddAttribute(21, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<MudBlazor.MudIconButton>(22);
            __builder2.AddAttribute(23, "Size", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Size>(MudBlazor.Size.Medium)));
            __builder2.AddAttribute(24, "Icon", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 11H7.83l5.59-5.59L12 4l-8 8 8 8 1.41-1.41L7.83 13H20v-2z\"/>")));
            // Navigates back to the bot list route.
            __builder2.AddAttribute(25, "Href", (object)("/mybots"));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(26, "\r\n    ");
            __builder2.OpenComponent<MudBlazor.MudSpacer>(27);
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(28, "\r\n    ");
            __builder2.OpenComponent<MudBlazor.MudIconButton>(29);
            __builder2.AddAttribute(30, "Size", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Size>(MudBlazor.Size.Medium)));
            // Refresh is blocked while _loadingPage is true. LoadBotInfo then reloads the bot and
            // calls LoadReport without an index, so the user stays on the current page of shows.
            __builder2.AddAttribute(31, "Disabled", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(_loadingPage)));
            __builder2.AddAttribute(32, "OnClick", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, LoadBotInfo))));
            __builder2.AddAttribute(33, "Icon", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17.65 6.35C16.2 4.9 14.21 4 12 4c-4.42 0-7.99 3.58-7.99 8s3.57 8 7.99 8c3.73 0 6.84-2.55 7.73-6h-2.08c-.82 2.33-3.04 4-5.65 4-3.31 0-6-2.69-6-6s2.69-6 6-6c1.66 0 3.14.69 4.22 1.78L13 11h7V4l-2.35 2.35z\"/>")));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(34, "\r\n");
        __builder.OpenComponent<MudBlazor.MudStack>(35);
        __builder.AddAttribute(36, "Spacing", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(5)));
        __builder.AddAttribute(37, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            // Three outcomes. While loading, a skeleton shows. Once _myBot is set, the card and
            // panels show. If loading ended without a bot (a 404, another failure or an
            // exception), this part renders nothing, but the chips below still render.
            if (_loading)
            {
                __builder2.OpenComponent<TgAdNetwork.Components.MyBotCardSkeletonView>(38);
                __builder2.CloseComponent();
            }
            else if (_myBot != null)
            {
                // The bot card gets the loaded DTO and false for settingsButtonAvailable.
                __builder2.OpenComponent<TgAdNetwork.Components.MyBotCardView>(39);
                __builder2.AddAttribute(40, "myBot", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<DataTransferObjects.BotDto>(_myBot)));
                __builder2.AddAttribute(41, "settingsButtonAvailable", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false)));
                __builder2.CloseComponent();
                // The token panel appears only after the rules button sets _rulesAccepted. That
                // flag is plain instance state, so a new instance of this page starts with the
                // rules notice again.
                if (_rulesAccepted)
                {
                    __builder2.OpenComponent<MudBlazor.MudPaper>(42);
                    __builder2.AddAttribute(43, "Elevation", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(5)));
                    __builder2.AddAttribute(44, "Style", "padding:15px; border-radius:10px;");
                    __builder2.AddAttribute(45, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        // Read-only three-line field that shows the network API token. Its end
                        // adornment is the copy button, bound to CopyApiToken.
                        __builder3.OpenComponent<MudBlazor.MudTextField<string>>(46);
                        __builder3.AddAttribute(47, "MaxLines", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(3)));
                        __builder3.AddAttribute(48, "Lines", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(3)));
                        __builder3.AddAttribute(49, "AdornmentIcon", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_copyIcon)));
                        __builder3.AddAttribute(50, "AdornmentColor", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Success)));
                        __builder3.AddAttribute(51, "OnAdornmentClick", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, CopyApiToken))));
                        __builder3.AddAttribute(52, "Adornment", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Adornment>(MudBlazor.Adornment.End)));
                        __builder3.AddAttribute(53, "Label", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(localizer["BotNetTokenDescription"])));
                        __builder3.AddAttribute(54, "Underline", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false)));
                        __builder3.AddAttribute(55, "ReadOnly", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true)));
                        // Shows the token from the loaded DTO. After RegenerateToken succeeds it
                        // reloads the bot, and this value updates on the next render.
                        __builder3.AddAttribute(56, "Value", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_myBot.BotNetApiAccessToken)));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(57, "\r\n                ");
                        __builder3.OpenComponent<MudBlazor.MudText>(58);
                        __builder3.AddAttribute(59, "GutterBottom", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true)));
                        __builder3.AddAttribute(60, "Color", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Warning)));
                        __builder3.AddAttribute(61, "Typo", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>(MudBlazor.Typo.caption)));
                        __builder3.AddAttribute(62, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(63, localizer["BotsMainRule"]);
                        }
                        ));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(64, "\r\n                ");
                        // Tab strip of code samples. The "GetCode" tab has no content. The Python,
                        // C#, PHP and JavaScript tabs each pass _myBot to a sample component.
                        __builder3.OpenComponent<MudBlazor.MudTabs>(65);
                        __builder3.AddAttribute(66, "MinimumTabWidth", "40px");
                        __builder3.AddAttribute(67, "Color", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Dark)));
                        __builder3.AddAttribute(68, "Outlined", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false)));
                        __builder3.AddAttribute(69, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            // This tab panel carries only a label and an icon, with no child
                            // content.
                            __builder4.OpenComponent<MudBlazor.MudTabPanel>(70);
                            __builder4.AddAttribute(71, "Text", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(localizer["GetCode"])));
                            __builder4.AddAttribute(72, "Icon", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("<path d=\"M10 17l5-5-5-5v10z\"/><path d=\"M0 24V0h24v24H0z\" fill=\"none\"/>")));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(73, "\r\n\r\n                    ");
                            __builder4.OpenComponent<MudBlazor.MudTabPanel>(74);
                            __builder4.AddAttribute(75, "Text", "Python");
                            __builder4.AddAttribute(76, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                __builder5.OpenComponent<MudBlazor.MudPaper>(77);
                                __builder5.AddAttribute(78, "Class", "mud-theme-dark");
                                __builder5.AddAttribute(79, "Style", "padding-top:10px;padding-bottom:15px; padding-left:10px; padding-right:10px;");
                                __builder5.AddAttribute(80, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                    __builder6.OpenComponent<TgAdNetwork.Components.PythonCodeExample>(81);
                                    __builder6.AddAttribute(82, "_myBot", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<DataTransferObjects.BotDto>(_myBot)));
                                    __builder6.CloseComponent();
                                }
                                ));
                                __builder5.CloseComponent();
                            }
                            ));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(83, "\r\n\r\n                    ");
                            __builder4.OpenComponent<MudBlazor.MudTabPanel>(84);
                            __builder4.AddAttribute(85, "Text", "C#");
                            __builder4.AddAttribute(86, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                __builder5.OpenComponent<MudBlazor.MudPaper>(87);
                                __builder5.AddAttribute(88, "Class", "mud-theme-dark");
                                __builder5.AddAttribute(89, "Style", "padding-top:10px;padding-bottom:15px; padding-left:10px; padding-right:10px;");
                                __builder5.AddAttribute(90, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                    __builder6.OpenComponent<TgAdNetwork.Components.CSharpCodeExample>(91);
                                    __builder6.AddAttribute(92, "_myBot", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<DataTransferObjects.BotDto>(_myBot)));
                                    __builder6.CloseComponent();
                                }
                                ));
                                __builder5.CloseComponent();
                            }
                            ));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(93, "\r\n\r\n                    ");
                            __builder4.OpenComponent<MudBlazor.MudTabPanel>(94);
                            __builder4.AddAttribute(95, "Text", "PHP");
                            __builder4.AddAttribute(96, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                __builder5.OpenComponent<MudBlazor.MudPaper>(97);
                                __builder5.AddAttribute(98, "Class", "mud-theme-dark");
                                __builder5.AddAttribute(99, "Style", "padding-top:10px;padding-bottom:15px; padding-left:10px; padding-right:10px;");
                                __builder5.AddAttribute(100, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                    __builder6.OpenComponent<TgAdNetwork.Components.PhpCodeExample>(101);
                                    __builder6.AddAttribute(102, "_myBot", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<DataTransferObjects.BotDto>(_myBot)));
                                    __builder6.CloseComponent();
                                }
                                ));
                                __builder5.CloseComponent();
                            }
                            ));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(103, "\r\n\r\n                    ");
                            __builder4.OpenComponent<MudBlazor.MudTabPanel>(104);
                            __builder4.AddAttribute(105, "Text", "JavaScript");
                            __builder4.AddAttribute(106, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                __builder5.OpenComponent<MudBlazor.MudPaper>(107);
                                __builder5.AddAttribute(108, "Class", "mud-theme-dark");
                                __builder5.AddAttribute(109, "Style", "padding-top:10px;padding-bottom:15px; padding-left:10px; padding-right:10px;");
                                __builder5.AddAttribute(110, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                    __builder6.OpenComponent<TgAdNetwork.Components.JavaScriptCodeExample>(111);
                                    __builder6.AddAttribute(112, "_myBot", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<DataTransferObjects.BotDto>(_myBot)));
                                    __builder6.CloseComponent();
                                }
                                ));
                                __builder5.CloseComponent();
                            }
                            ));
                            __builder4.CloseComponent();
                        }
                        ));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(113, "\r\n                ");
                        // Revoke link. RegenerateToken asks for confirmation first, so a click
                        // alone changes nothing on the server.
                        __builder3.OpenComponent<MudBlazor.MudLink>(114);
                        __builder3.AddAttribute(115, "Class", "d-flex flex-row-reverse flex-grow-1 gap-4");
                        __builder3.AddAttribute(116, "Color", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Secondary)));
                        __builder3.AddAttribute(117, "OnClick", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async ()=> {
    await RegenerateToken();
}
))));
                        __builder3.AddAttribute(118, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.OpenElement(119, "small");
                            __builder4.AddContent(120, localizer["RevokeToken"]);
                            __builder4.CloseElement();
                        }
                        ));
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                }
                else
                {
                    // Shown until the rules are accepted: a description, the main rule in warning
                    // colour, and the accept button.
                    __builder2.OpenComponent<MudBlazor.MudPaper>(121);
                    __builder2.AddAttribute(122, "Elevation", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(5)));
                    __builder2.AddAttribute(123, "Style", "padding:15px; border-radius:10px;");
                    __builder2.AddAttribute(124, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<MudBlazor.MudText>(125);
                        __builder3.AddAttribute(126, "GutterBottom", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true)));
                        __builder3.AddAttribute(127, "Typo", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>(MudBlazor.Typo.body1)));
                        __builder3.AddAttribute(128, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(129, localizer["AdFormatComplianceDescription"]);
                        }
                        ));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(130, "\r\n\r\n                ");
                        __builder3.OpenComponent<MudBlazor.MudText>(131);
                        __builder3.AddAttribute(132, "GutterBottom", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true)));
                        __builder3.AddAttribute(133, "Color", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Warning)));
                        __builder3.AddAttribute(134, "Typo", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>(MudBlazor.Typo.body1)));
                        __builder3.AddAttribute(135, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(136, localizer["BotsMainRule"]);
                        }
                        ));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(137, "\r\n                ");
                        __builder3.OpenComponent<MudBlazor.MudButton>(138);
                        __builder3.AddAttribute(139, "Size", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Size>(MudBlazor.Size.Small)));
                        // Setting the flag inside an EventCallback makes Blazor re-render
                        // afterwards, and that render swaps this notice for the token panel.
                        __builder3.AddAttribute(140, "OnClick", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ()=> {
    _rulesAccepted = true;
}
))));
                        __builder3.AddAttribute(141, "Variant", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Variant>(MudBlazor.Variant.Filled)));
                        __builder3.AddAttribute(142, "Color", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Secondary)));
                        __builder3.AddAttribute(143, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(144, localizer["AcceptRules"]);
                        }
                        ));
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                }
                // Interval panel, rendered whenever the bot is loaded, whether or not the rules
                // were accepted.
                __builder2.OpenComponent<MudBlazor.MudPaper>(145);
                __builder2.AddAttribute(146, "Elevation", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(5)));
                __builder2.AddAttribute(147, "Style", "padding:15px; border-radius:10px;");
                __builder2.AddAttribute(148, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<MudBlazor.MudText>(149);
                    __builder3.AddAttribute(150, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddContent(151, localizer["LimitFrequencyDescription"]);
                        __builder4.AddContent(152, " ");
                        // Reads the same property the numeric field writes. The caption therefore
                        // follows typed values at once, even before Save sends them.
                        __builder4.AddContent(153, _myBot.IntervalMinutesForUser);
                        __builder4.AddContent(154, " min");
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(155, "\r\n\r\n            ");
                    // MudNumericField keeps values inside Min 3 and Max 60, so a posted interval
                    // stays in that range unless _myBot arrives from the server with another
                    // value.
                    __builder3.OpenComponent<MudBlazor.MudNumericField<System.Int32>>(156);
                    __builder3.AddAttribute(157, "Label", (string)(localizer["LimitFrequencyHelper"]));
                    __builder3.AddAttribute(158, "Variant", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Variant>(MudBlazor.Variant.Text)));
                    __builder3.AddAttribute(159, "Min", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(3)));
                    __builder3.AddAttribute(160, "Max", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(60)));
                    __builder3.AddAttribute(161, "Adornment", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Adornment>(MudBlazor.Adornment.End)));
                    __builder3.AddAttribute(162, "AdornmentIcon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><g><path d=\"M12,2C6.5,2,2,6.5,2,12s4.5,10,10,10s10-4.5,10-10S17.5,2,12,2z M16.2,16.2L11,13V7h1.5v5.2l4.5,2.7L16.2,16.2z\"/></g></g></g>");
                    __builder3.AddAttribute(163, "HideSpinButtons", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true)));
                    __builder3.AddAttribute(164, "InputMode", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.InputMode>(MudBlazor.InputMode.numeric)));
                    __builder3.AddAttribute(165, "ShrinkLabel", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true)));
                    __builder3.AddAttribute(166, "Value", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(_myBot.IntervalMinutesForUser)));
                    // Writes each change straight into _myBot.IntervalMinutesForUser. Nothing
                    // reaches the server until the Save button below is pressed.
                    __builder3.AddAttribute(167, "ValueChanged", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Int32>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Int32>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _myBot.IntervalMinutesForUser = __value, _myBot.IntervalMinutesForUser)))));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(168, "\r\n\r\n            ");
                    __builder3.OpenComponent<MudBlazor.MudButton>(169);
                    // Save posts the whole _myBot, interval included, through
                    // UpdateIntervalMinutes.
                    __builder3.AddAttribute(170, "OnClick", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, UpdateIntervalMinutes))));
                    __builder3.AddAttribute(171, "Style", "margin-top:10px;");
                    __builder3.AddAttribute(172, "Size", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Size>(MudBlazor.Size.Small)));
                    __builder3.AddAttribute(173, "Color", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Primary)));
                    __builder3.AddAttribute(174, "Variant", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Variant>(MudBlazor.Variant.Filled)));
                    __builder3.AddAttribute(175, "EndIcon", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 3H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V7l-4-4zm-5 16c-1.66 0-3-1.34-3-3s1.34-3 3-3 3 1.34 3 3-1.34 3-3 3zm3-10H5V5h10v4z\"/>")));
                    __builder3.AddAttribute(176, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddContent(177, localizer["Save"]);
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
                // Panel for replacing the bot's access token. It has its own Save button, bound to
                // UpdateAccessToken.
                __builder2.OpenComponent<MudBlazor.MudPaper>(178);
                __builder2.AddAttribute(179, "Elevation", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(5)));
                __builder2.AddAttribute(180, "Style", "padding:15px; border-radius:10px;");
                __builder2.AddAttribute(181, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<MudBlazor.MudText>(182);
                    __builder3.AddAttribute(183, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddContent(184, localizer["UpdateAccessTokenDescription"]);
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(185, "\r\n\r\n            ");
                    __builder3.OpenComponent<MudBlazor.MudTextField<System.String>>(186);
                    __builder3.AddAttribute(187, "Placeholder", (string)(localizer["UpdateAccessTokenPlaceholder"]));
                    __builder3.AddAttribute(188, "Label", (string)(localizer["UpdateAccessTokenHelper"]));
                    __builder3.AddAttribute(189, "Variant", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Variant>(MudBlazor.Variant.Text)));
                    __builder3.AddAttribute(190, "Adornment", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Adornment>(MudBlazor.Adornment.End)));
                    __builder3.AddAttribute(191, "AdornmentIcon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M21,10h-8.35C11.83,7.67,9.61,6,7,6c-3.31,0-6,2.69-6,6s2.69,6,6,6c2.61,0,4.83-1.67,5.65-4H13l2,2l2-2l2,2l4-4.04L21,10z M7,15c-1.65,0-3-1.35-3-3c0-1.65,1.35-3,3-3s3,1.35,3,3C10,13.65,8.65,15,7,15z\"/></g>");
                    __builder3.AddAttribute(192, "InputType", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.InputType>(MudBlazor.InputType.Text)));
                    __builder3.AddAttribute(193, "InputMode", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.InputMode>(MudBlazor.InputMode.text)));
                    __builder3.AddAttribute(194, "ShrinkLabel", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true)));
                    __builder3.AddAttribute(195, "Value", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_newUpdateToken)));
                    // Two-way binding to _newUpdateToken. UpdateAccessToken reads this value and
                    // clears it after a successful save.
                    __builder3.AddAttribute(196, "ValueChanged", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _newUpdateToken = __value, _newUpdateToken)))));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(197, "\r\n            ");
                    __builder3.OpenComponent<MudBlazor.MudSpacer>(198);
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(199, "\r\n            ");
                    __builder3.OpenComponent<MudBlazor.MudButton>(200);
                    // UpdateAccessToken returns without a request or message when the field is
                    // empty or whitespace.
                    __builder3.AddAttribute(201, "OnClick", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, UpdateAccessToken))));
                    __builder3.AddAttribute(202, "Style", "margin-top:10px;");
                    __builder3.AddAttribute(203, "Size", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Size>(MudBlazor.Size.Small)));
                    __builder3.AddAttribute(204, "Color", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Primary)));
                    __builder3.AddAttribute(205, "Variant", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Variant>(MudBlazor.Variant.Filled)));
                    __builder3.AddAttribute(206, "EndIcon", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 3H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V7l-4-4zm-5 16c-1.66 0-3-1.34-3-3s1.34-3 3-3 3 1.34 3 3-1.34 3-3 3zm3-10H5V5h10v4z\"/>")));
                    __builder3.AddAttribute(207, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddContent(208, localizer["Save"]);
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
            }
            // The chip set sits outside the bot branch, so it renders even while the bot is
            // loading or missing.
            __builder2.OpenComponent<MudBlazor.MudChipSet<object>>(209);
            // MudChipChanged expects a collection, so the single selected value is wrapped in a
            // one-element array. For example, choosing Exceptions passes new[] { true }.
            __builder2.AddAttribute(210, "SelectedValueChanged", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Object>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Object>(this, value => MudChipChanged(new[] { value })))));
            __builder2.AddAttribute(211, "CheckMark", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true)));
            // Single selection keeps exactly one chip selected, so the view is always either released
            // ads or exceptions.
            __builder2.AddAttribute(212, "SelectionMode", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.SelectionMode>(MudBlazor.SelectionMode.SingleSelection)));
            __builder2.AddAttribute(213, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenComponent<MudBlazor.MudChip<object>>(214);
                // This chip starts selected with value false, which matches the initial
                // _showExceptions of false. The first view is therefore released ads.
                __builder3.AddAttribute(215, "Default", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean?>(true)));
                __builder3.AddAttribute(216, "Value", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Object>(false)));
                __builder3.AddAttribute(217, "SelectedColor", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Success)));
                __builder3.AddAttribute(218, "Text", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(localizer["ReleasedAds"])));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(219, "\r\n        ");
                __builder3.OpenComponent<MudBlazor.MudChip<object>>(220);
                // The value true marks the exceptions view. MudChipChanged reads it as a bool and
                // calls LoadExceptions.
                __builder3.AddAttribute(221, "Value", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Object>(true)));
                __builder3.AddAttribute(222, "SelectedColor", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Warning)));
                __builder3.AddAttribute(223, "Text", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(localizer["Exceptions"])));
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
            // In the shows view, a loaded page renders with pagination. If no page exists yet and
            // _loadingPage is still true, a skeleton renders instead. If neither holds, nothing
            // renders.
            if (!_showExceptions)
            {
                if (_pagenableShowsDto != null)
                {
                    __builder2.OpenComponent<MudBlazor.MudStack>(224);
                    __builder2.AddAttribute(225, "AlignItems", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<MudBlazor.AlignItems>>(MudBlazor.AlignItems.Stretch)));
                    __builder2.AddAttribute(226, "Justify", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<MudBlazor.Justify>>(MudBlazor.Justify.SpaceEvenly)));
                    __builder2.AddAttribute(227, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        // Renders one card per show on the current page. Each card gets the bot
                        // and the _reloadNeeded delegate, so it can ask this page to refresh.
                        foreach (var show in _pagenableShowsDto.Items)
                        {
                            __builder3.OpenComponent<TgAdNetwork.Components.ShowFromBotCardView>(228);
                            __builder3.AddAttribute(229, "_show", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<DataTransferObjects.ShowDto>(show)));
                            __builder3.AddAttribute(230, "_bot", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<DataTransferObjects.BotDto>(_myBot)));
                            __builder3.AddAttribute(231, "_reloadNeeded", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Action>(_reloadNeeded)));
                            __builder3.CloseComponent();
                        }
                        // Below the list, the progress bar animates while a page request is in
                        // flight and stays static otherwise.
                        __builder3.OpenComponent<MudBlazor.MudProgressLinear>(232);
                        __builder3.AddAttribute(233, "Color", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Dark)));
                        __builder3.AddAttribute(234, "Indeterminate", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(_loadingPage)));
                        __builder3.AddAttribute(235, "Class", "my-7");
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.OpenComponent<MudBlazor.MudStack>(236);
                    __builder2.AddAttribute(237, "AlignItems", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<MudBlazor.AlignItems>>(MudBlazor.AlignItems.Center)));
                    __builder2.AddAttribute(238, "Justify", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<MudBlazor.Justify>>(MudBlazor.Justify.Center)));
                    __builder2.AddAttribute(239, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<MudBlazor.MudPagination>(240);
                        __builder3.AddAttribute(241, "Variant", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Variant>(MudBlazor.Variant.Filled)));
                        // The page count comes from the last loaded DTO. It changes only when
                        // LoadReport stores a new page.
                        __builder3.AddAttribute(242, "Count", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(_pagenableShowsDto.TotalPagesCount)));
                        // MudPagination numbers pages from 1, while LoadReport takes a zero-based
                        // index. Clicking page 3 calls LoadReport(2).
                        __builder3.AddAttribute(243, "SelectedChanged", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Int32>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Int32>(this, (p)=> LoadReport(p - 1)))));
                        __builder3.AddAttribute(244, "MiddleCount", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(2)));
                        __builder3.AddAttribute(245, "BoundaryCount", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(2)));
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                }
                else if (_loadingPage)
                {
                    // Placeholder cards while the first page of shows loads.
                    __builder2.OpenComponent<TgAdNetwork.Components.ShowSkeletonView>(330);
                    __builder2.CloseComponent();
                }
            }
            else if (_exceptions != null && _exceptions.Any())
            {
                foreach (var exception in _exceptions)
                {
                    // Each panel shows the post text, a button that opens PostLink in a new tab,
                    // the link itself, a username chip and the ban toggle.
                    __builder2.OpenComponent<MudBlazor.MudPaper>(246);
                    __builder2.AddAttribute(247, "Elevation", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(5)));
                    __builder2.AddAttribute(248, "Style", "padding:10px; border-radius:10px;");
                    __builder2.AddAttribute(249, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<MudBlazor.MudStack>(250);
                        __builder3.AddAttribute(251, "Style", "margin:5px;");
                        __builder3.AddAttribute(252, "AlignItems", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<MudBlazor.AlignItems>>(MudBlazor.AlignItems.Center)));
                        __builder3.AddAttribute(253, "Justify", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<MudBlazor.Justify>>(MudBlazor.Justify.Center)));
                        __builder3.AddAttribute(254, "Spacing", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(1)));
                        __builder3.AddAttribute(255, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.OpenComponent<MudBlazor.MudText>(256);
                            __builder4.AddAttribute(257, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                __builder5.AddContent(258, exception.PostText);
                            }
                            ));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(259, "\r\n                        ");
                            __builder4.OpenComponent<MudBlazor.MudButton>(260);
                            // Target "_blank" makes the post open in a new browser tab and leaves
                            // this page in place.
                            __builder4.AddAttribute(261, "Href", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(exception.PostLink)));
                            __builder4.AddAttribute(262, "Target", "_blank");
                            __builder4.AddAttribute(263, "Size", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Size>(MudBlazor.Size.Small)));
                            __builder4.AddAttribute(264, "Variant", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Variant>(MudBlazor.Variant.Filled)));
                            __builder4.AddAttribute(265, "Color", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Primary)));
                            __builder4.AddAttribute(266, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                __builder5.OpenComponent<MudBlazor.MudText>(267);
                                __builder5.AddAttribute(268, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                    __builder6.OpenElement(269, "small");
                                    __builder6.AddContent(270, exception.PostButton);
                                    __builder6.CloseElement();
                                }
                                ));
                                __builder5.CloseComponent();
                            }
                            ));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(271, "\r\n                        ");
                            __builder4.OpenComponent<MudBlazor.MudText>(272);
                            __builder4.AddAttribute(273, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                __builder5.OpenElement(274, "small");
                                __builder5.AddContent(275, exception.PostLink);
                                __builder5.CloseElement();
                            }
                            ));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(276, "\r\n                        ");
                            __builder4.OpenComponent<MudBlazor.MudStack>(277);
                            __builder4.AddAttribute(278, "AlignItems", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<MudBlazor.AlignItems>>(MudBlazor.AlignItems.Center)));
                            __builder4.AddAttribute(279, "Justify", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<MudBlazor.Justify>>(MudBlazor.Justify.Center)));
                            __builder4.AddAttribute(280, "Row", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true)));
                            __builder4.AddAttribute(281, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                __builder5.OpenComponent<MudBlazor.MudChip<string>>(282);
                                __builder5.AddAttribute(283, "Href", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(exception.PostLink)));
                                __builder5.AddAttribute(284, "Target", "_blank");
                                __builder5.AddAttribute(285, "Text", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(exception.ForUsername)));
                                __builder5.AddAttribute(286, "Size", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Size>(MudBlazor.Size.Small)));
                                __builder5.CloseComponent();
                                __builder5.AddMarkupContent(287, "\r\n                            ");
                                // The toggle shows exception.Banned. Its new value is ignored:
                                // BanUnbanPostContent works out the target state from the entry's
                                // current flag, and the flag changes only after a successful
                                // server call.
                                __builder5.OpenComponent<MudBlazor.MudToggleIconButton>(288);
                                __builder5.AddAttribute(289, "Size", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Size>(MudBlazor.Size.Small)));
                                __builder5.AddAttribute(290, "ToggledSize", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Size>(MudBlazor.Size.Small)));
                                __builder5.AddAttribute(291, "Toggled", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(exception.Banned)));
                                __builder5.AddAttribute(292, "ToggledChanged", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Boolean>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, async () => {
    await BanUnbanPostContent(exception);
}
))));
                                __builder5.AddAttribute(293, "Icon", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm5 11H7v-2h10v2z\"/>")));
                                __builder5.AddAttribute(294, "ToggledIcon", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M12,2C6.48,2,2,6.48,2,12s4.48,10,10,10s10-4.48,10-10S17.52,2,12,2z M9.5,16.5v-9l7,4.5L9.5,16.5z\"/></g>")));
                                __builder5.AddAttribute(295, "Color", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Error)));
                                __builder5.AddAttribute(296, "ToggledColor", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Success)));
                                __builder5.CloseComponent();
                            }
                            ));
                            __builder4.CloseComponent();
                        }
                        ));
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                }
            }
        }
        ));
        __builder.CloseComponent();
    }

    /// <summary>
    /// Runs once per render. Work is limited to the first render, so the page shows the skeleton
    /// before any data is fetched. The JS meta update is wrapped so that a failure cannot stop the
    /// bot load that follows.
    /// </summary>
    protected override async void OnAfterRender(bool firstRender)
    {
        // Keeps the base class's after-render step before the first-render work.
        base.OnAfterRender(firstRender);
        if (firstRender)
        {
            
            try
            {
                // Gets the localized page description for the meta-tag update.
                LocalizedString metaText = localizer["BotSettingsPageDescription"];
                
                // Calls a page-level JS function named "updateMetaTags" with the description. It
                // has to exist in the host page; any error here is swallowed by the catch below.
                await Js.InvokeVoidAsync("updateMetaTags", metaText.Value);

                // Asks for a re-render through the component's dispatcher, since this continuation
                // follows a JS interop await.
                await InvokeAsync(StateHasChanged);
            }
            catch
            {

            }

            // Subscribing only on the first render adds Reload once per instance, and Dispose
            // removes that same handler.
            _reloadNeeded += Reload;

            // Loads the bot and, through it, the first page of shows. _loading is still true here,
            // so the skeleton is already on screen.
            await LoadBotInfo();
        }
    }

    /// <summary>
    /// Adapts the Action-typed event to the async LoadReport. Passing no index reloads whichever
    /// page is current; page 0 is used when none has loaded yet.
    /// </summary>
    private async void Reload()
    {
        await LoadReport();
    }


    /// <summary>
    /// Asks for confirmation, then posts a BotDto holding only the bot Id to the regenerate
    /// endpoint. On success it reloads the bot, and the shows with it, so the new token appears.
    /// Cancel, a non-success status and exceptions all end quietly with no message.
    /// </summary>
    private async Task RegenerateToken()
    {
        try
        {
            // Lets the Escape key close the confirmation dialog.
            var options = new DialogOptions { CloseOnEscapeKey = true };

            var revokeTokenDialog = await DialogService.ShowAsync<ConfirmRevokeTokenDialog>(localizer["RevokeToken"], options);
            var revokeTokenResult = await revokeTokenDialog.Result;

            // A cancelled dialog returns before any request, so the current token stays valid.
            if (revokeTokenResult.Canceled)
            {
                return;
            }

            // Only Id is filled in. The server reads nothing else from this DTO.
            var response = await HttpClient.PostAsJsonAsync("botmanagement/RegenerateBotNetApiAccessToken", new BotDto() { Id = _myBot.Id });

            if (!response.IsSuccessStatusCode)
                return;

            await LoadBotInfo();
        }
        catch
        {
        }
    }


    /// <summary>
    /// Turns the progress indicator on and picks a zero-based page index. It fetches that page,
    /// shortens language names and stores the result. Any failure leaves the previous page in
    /// place. The finally block clears _loadingPage and re-renders on every path, including the
    /// early return.
    /// </summary>
    private async Task LoadReport(int? pageIndex = null)
    {
        _loadingPage = true;

        try
        {
            // An explicit index wins, then the current page, then 0. For example, LoadReport()
            // while on index 4 reloads index 4, and LoadReport(1) loads index 1.
            pageIndex = pageIndex ?? (_pagenableShowsDto == null ? 0 : _pagenableShowsDto.CurrentPageIndex);

            // botId comes straight from the route string. count is _totalShowsPerPage, and
            // pageIndex is the index chosen above.
            var response = await HttpClient.GetAsync($"botmanagement/GetShows?botId={_botId}&count={_totalShowsPerPage}&pageIndex={pageIndex}");

            if (!response.IsSuccessStatusCode)
            {
                return;
            }

            // Deserializes the page of shows. It is only stored after the language pass below
            // finishes.
            var dto = await response.Content.ReadFromJsonAsync<PagenableDto<ShowDto>>();

            // Replaces each known language code with the first space-separated word of its entry
            // in Contracts.Languages.ClientLanguages. A value "Alpha Beta" would become "Alpha".
            // Blank or unknown codes stay as they are.
            foreach (var show in dto.Items)
            {
                if (!string.IsNullOrWhiteSpace(show.Language) && Contracts.Languages.ClientLanguages.TryGetValue(show.Language, out var lang))
                {
                    show.Language = $"{lang.Split(" ").First()}";
                }
            }

            // Storing the page is the last step, so a failure earlier in this block never leaves a
            // half-processed page on screen.
            _pagenableShowsDto = dto;
        }
        catch (Exception ex)
        {
            ex.ToString();
            // Any exception thrown in this block shows a generic error toast. The earlier page
            // stays visible.
            Snackbar.Add(localizer["SomethingWentWrong"], MudBlazor.Severity.Error);
        }
        finally
        {
            _loadingPage = false;

            await InvokeAsync(StateHasChanged);
        }
    }


    /// <summary>
    /// Takes the first selected value. Only a bool changes anything: it sets the view flag and
    /// starts the matching load. Null or other types leave the view as it is. Neither load is
    /// awaited; each one re-renders when it finishes.
    /// </summary>
    private void MudChipChanged(IReadOnlyCollection<object> val)
    {
        // With single selection, the collection normally holds the single selected chip value.
        var newVal = val.FirstOrDefault();

        // Chip values are boxed booleans, so this pattern match both filters the value and unboxes
        // it.
        if(newVal is bool isException)
        {
            _showExceptions = isException;

            if(isException == false)
            {
                // Going back to released ads reloads the current page of shows rather than showing
                // possibly stale data.
                Reload();
            }
            else
            {
                // Exceptions are fetched again each time this chip is selected, so ban changes
                // made elsewhere show up.
                LoadExceptions();
            }
        }
    }

    /// <summary>
    /// Posts the whole _myBot, including the interval edited in place, and reports the outcome in a
    /// toast. The response body is not read, so the local object stays exactly as the user edited
    /// it.
    /// </summary>
    private async Task UpdateIntervalMinutes()
    {
        try
        {
            // Sends the entire DTO, not just the interval, so any other field changed locally on
            // _myBot goes with it.
            var response = await HttpClient.PostAsJsonAsync("botmanagement/UpdateIntervals", _myBot);

            if (!response.IsSuccessStatusCode)
            {
                Snackbar.Add(localizer["SomethingWentWrong"], MudBlazor.Severity.Error);
                return;
            }

            Snackbar.Add(localizer["Saved"], MudBlazor.Severity.Success);
        }
        catch
        {
            Snackbar.Add(localizer["SomethingWentWrong"], MudBlazor.Severity.Error);
        }
    }

    /// <summary>
    /// Sends the bot Id and the entered token. On success it swaps in the bot returned by the
    /// server and clears the input. Non-success statuses and exceptions show an error toast and
    /// leave the field as typed.
    /// </summary>
    private async Task UpdateAccessToken()
    {
        try
        {
            // An empty or whitespace-only entry is skipped silently, with no request and no toast.
            if (string.IsNullOrWhiteSpace(_newUpdateToken))
            {
                return;
            }

            var dto = new BotTokenDto()
            {
                BotId = _myBot.Id,
                BotToken = _newUpdateToken
            };

            var response = await HttpClient.PostAsJsonAsync("botmanagement/UpdateToken", dto);

            if (!response.IsSuccessStatusCode)
            {
                Snackbar.Add(localizer["SomethingWentWrong"], MudBlazor.Severity.Error);
                return;
            }

            // The success toast appears before the response body is read. A failed read afterwards
            // would add an error toast but keep the old _myBot.
            Snackbar.Add(localizer["Saved"], MudBlazor.Severity.Success);

            var newBotDto = await response.Content.ReadFromJsonAsync<BotDto>();

            // Replaces the whole bot with the server's version, so the card and token panel show
            // the updated state on the next render.
            _myBot = newBotDto;

            // Clears the input so the new token is not left in the field after saving.
            _newUpdateToken = string.Empty;

            await InvokeAsync(StateHasChanged);
        }
        catch
        {
            Snackbar.Add(localizer["SomethingWentWrong"], MudBlazor.Severity.Error);
        }
    }


    /// <summary>
    /// Fetches the exception list for the loaded bot's Id, which needs _myBot set. The list is
    /// replaced only on success. The finally block re-renders in every case, so the view always
    /// reflects whatever _exceptions now holds.
    /// </summary>
    public async void LoadExceptions()
    {
        try
        {
            var response = await HttpClient.GetAsync($"botmanagement/GetPostContentExceptions?botId={_myBot.Id}");

            if (!response.IsSuccessStatusCode)
            {
                return;
            }

            // Deserializes into a fresh list. Entries from the previous fetch are dropped, ban
            // flags included.
            var exceptions = await response.Content.ReadFromJsonAsync<List<BanPostContentFromBotDto>>();

            _exceptions = exceptions;
        }
        catch
        {
        }
        finally
        {
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Flips the ban state of one post for this bot. It posts PostId and BotId to the ban or unban
    /// endpoint, then builds a toast from the server's reply. The local Banned flag changes only
    /// after a successful response; otherwise the toggle keeps showing the old state after
    /// re-render.
    /// </summary>
    private async Task BanUnbanPostContent(BanPostContentFromBotDto exception)
    {
        try
        {
            // Only PostId and BotId go to the server; the other fields of the entry are not sent.
            var dto = new BanPostContentFromBotDto()
            {
                PostId = exception.PostId,
                BotId = _myBot.Id
            };

            // The target state is the inverse of the flag currently stored. For example, Banned
            // false means a ban request.
            var toBeBanned = !exception.Banned;

            var response = toBeBanned == true
                ? await HttpClient.PostAsJsonAsync("botmanagement/BanPostContentFromBot", dto)
                : await HttpClient.PostAsJsonAsync("botmanagement/UnbanPostContentFromBot", dto);

            if (!response.IsSuccessStatusCode)
            {
                return;
            }

            var result = await response.Content.ReadFromJsonAsync<BanPostContentFromBotDto>();

            string message = toBeBanned == true
                ? localizer["PostContentBanned"]
                : localizer["PostContentUnbanned"];

            // Appends the localized post label and the returned PostId. With PostId 42 the message
            // reads "<ban text> <Post label> #42".
            message += $" {$"{localizer["Post"]}"} #{result.PostId}";

            // Adds ", @" plus the username only when the server returned a non-blank ForUsername.
            if (!string.IsNullOrWhiteSpace(result.ForUsername))
            {
                message += ", @" + result.ForUsername;
            }

            Snackbar.Add(message, MudBlazor.Severity.Success);

            // Updating the entry in place lets the re-render after this EventCallback show the new
            // toggle state without fetching the list again.
            exception.Banned = toBeBanned;
        }
        catch
        {
        }

        
    }

    #region Data
    /// <summary>
    /// Sets _loading, then requests the bot by the route Id. A 404 sets _unauthorized and stops
    /// before any shows are requested; another failure stops quietly. On success it stores the bot
    /// and awaits LoadReport, so the skeleton stays until the shows request has finished too.
    /// </summary>
    private async Task LoadBotInfo()
    {
        _loading = true;

        try
        {
            var response = await HttpClient.GetAsync($"botmanagement/GetMyBotInfoV2?BotId=" + _botId);

            // 404 is checked first, so it is told apart from other non-success statuses, which
            // skip the flag.
            if(response.StatusCode == HttpStatusCode.NotFound)
            {
                _unauthorized = true;
                return;
            }

            if (!response.IsSuccessStatusCode)
            {
                return;
            }

            // Deserializes the bot before storing it. The shows are requested only after _myBot is
            // set.
            var dto = await response.Content.ReadFromJsonAsync<BotDto>();

            _myBot = dto;

            // Awaited inside the try block, so a failure in loading shows is handled by LoadReport
            // itself and does not reach the catch here.
            await LoadReport();
        }
        catch (Exception ex)
        {
            // Shows a generic error toast for any exception during the bot request; the finally
            // below still resets the loading flags.
            Snackbar.Add(localizer["SomethingWentWrong"], MudBlazor.Severity.Error);
        }
        finally
        {
            // Reset in finally so the skeleton disappears, and the refresh button is enabled, on
            // every path: success, 404, other failure or exception.
            _loading = false;
            _loadingPage = false;

            await InvokeAsync(StateHasChanged);
        }
    }
    #endregion

    /// <summary>
    /// Each click starts its own 1500 ms timer. During quick repeated clicks, an earlier click's
    /// timer can restore the resting icon while a later click's timer is still running.
    /// </summary>
    private async Task CopyApiToken()
    {
        // Uses the browser clipboard API through JS interop. The icon swap and the snackbar run
        // only after the write call has returned; a refused write is reported as an error.
        try
        {
            await Js.InvokeVoidAsync("navigator.clipboard.writeText", _myBot.BotNetApiAccessToken);
        }
        catch (JSException)
        {
            Snackbar.Add(localizer["SomethingWentWrong"], MudBlazor.Severity.Error);
            return;
        }

        // Shows the confirmation icon at once; the re-render on the next line makes the change
        // visible before the delay starts.
        _copyIcon = okIcon;

        await InvokeAsync(StateHasChanged);

        Snackbar.Add(localizer["CopiedToClipboard"], MudBlazor.Severity.Success);

        // Holds the confirmation icon for 1.5 seconds before restoring the resting icon.
        await Task.Delay(1500);

        _copyIcon = copyNotSetupIcon;

        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Gates the token panel. It is false for each new page instance, and only the accept button
    /// sets it.
    /// </summary>
    private bool _rulesAccepted { get; set; } = false;

    /// <summary>
    /// Removes the handler added on the first render. After that, the delegate no longer refers to
    /// this instance's Reload.
    /// </summary>
    public void Dispose()
    {
        _reloadNeeded -= Reload;
    }

    
}
