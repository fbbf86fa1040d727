/*
 * Renders the bot list for users in the Admin role. After the first render it fetches every bot
 * from the server, sorts the bots by category and shows each one as a card with its counters and a
 * manage button. _bots stays null until a load succeeds, and the render tree draws nothing while
 * it is null. The manage button opens a dialog for that one bot and rerenders when the dialog is
 * confirmed. A case-insensitive name filter is bound to a search string that starts empty.
 */
using Contracts;
using DataTransferObjects;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using System.Net.Http.Json;
using System.Web;
using TgAdNetwork.Components;
using TgAdNetwork.Shared.ResourceFiles;

namespace TgAdNetwork.Pages.Administrator
{
    /// <summary>
    /// Only users in the Admin role pass the authorization check for the /adminbots route.
    /// </summary>
    [Authorize(Roles = "Admin")]
    [Route("/adminbots")]
    public class AdminBots : ComponentBase
    {
        [Inject] private IDialogService DialogService { get; set; } = default!;
        [Inject] private IStringLocalizer<WasmResource> localizer { get; set; } = default!;
        [Inject] private HttpClient HttpClient { get; set; } = default!;
        [Inject] private ISnackbar Snackbar { get; set; } = default!;
        /// <summary>
        /// Null until LoadBots assigns it; the render guard relies on that to show nothing before
        /// the first load.
        /// </summary>
        private List<BotDto> _bots = default!;
        private BotDto selectedItem1 = null;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Until a list has loaded, the component renders nothing at all, not even a
            // placeholder or spinner.
            if (_bots is not null)
            {
                __builder.OpenComponent<MudStack>(0);
                __builder.AddAttribute(1, "ChildContent", (RenderFragment)(list =>
                {
                    // The sequence numbers are constants tied to source position, so every bot's
                    // card reuses the same numbers and the render-tree diff matches cards by their
                    // position in the loop.
                    foreach (var bot in _bots)
                    {
                        list.OpenComponent<MudPaper>(2);
                        list.AddAttribute(3, "Elevation", 10);
                        list.AddAttribute(4, "Style", "padding:5px;");
                        list.AddAttribute(5, "ChildContent", (RenderFragment)(paper =>
                        {
                            paper.OpenComponent<MudStack>(6);
                            paper.AddAttribute(7, "Spacing", 1);
                            paper.AddAttribute(8, "ChildContent", (RenderFragment)(card =>
                            {
                                card.OpenComponent<MudText>(9);
                                card.AddAttribute(10, "ChildContent", (RenderFragment)(text =>
                                {
                                    text.AddContent(11, "Id: ");
                                    text.AddContent(12, bot.Id);
                                }));
                                card.CloseComponent();
                                card.AddMarkupContent(13, "\r\n                    ");

                                card.OpenComponent<MudText>(14);
                                card.AddAttribute(15, "ChildContent", (RenderFragment)(text =>
                                {
                                    text.AddContent(16, "Username: ");
                                    text.AddContent(17, bot.Username);
                                }));
                                card.CloseComponent();
                                card.AddMarkupContent(18, "\r\n                    ");

                                card.OpenComponent<MudText>(19);
                                card.AddAttribute(20, "ChildContent", (RenderFragment)(text =>
                                {
                                    text.AddContent(21, "Name: ");
                                    text.AddContent(22, bot.Name);
                                }));
                                card.CloseComponent();
                                card.AddMarkupContent(23, "\r\n                    ");

                                card.OpenComponent<MudText>(24);
                                card.AddAttribute(25, "ChildContent", (RenderFragment)(text =>
                                {
                                    text.AddContent(26, "Shows/Failed: ");
                                    // Shows and failures share one line, for example
                                    // "Shows/Failed: 120 / 3".
                                    text.AddContent(27, bot.TotalShows);
                                    text.AddContent(28, " / ");
                                    text.AddContent(29, bot.FailedCount);
                                }));
                                card.CloseComponent();
                                card.AddMarkupContent(30, "\r\n                    ");

                                card.OpenComponent<MudText>(31);
                                card.AddAttribute(32, "ChildContent", (RenderFragment)(text =>
                                {
                                    text.AddContent(33, "Intervals: ");
                                    text.AddContent(34, bot.IntervalMinutesForUser);
                                }));
                                card.CloseComponent();
                                card.AddMarkupContent(35, "\r\n                    ");

                                card.OpenComponent<MudText>(36);
                                card.AddAttribute(37, "ChildContent", (RenderFragment)(text =>
                                {
                                    text.AddContent(38, "Restricted: ");
                                    text.AddContent(39, bot.IsRestricted);
                                }));
                                card.CloseComponent();
                                card.AddMarkupContent(40, "\r\n                    ");

                                card.OpenComponent<MudButton>(41);
                                card.AddAttribute(42, "Style", "width:200px;");
                                card.AddAttribute(43, "FullWidth", false);
                                card.AddAttribute(44, "Size", Size.Small);
                                card.AddAttribute(45, "Variant", Variant.Filled);
                                // Bots in the Recommendation category get a warning-coloured
                                // button and all others a success colour; because the list is
                                // sorted by Category, buttons of one colour sit together.
                                card.AddAttribute(46, "Color", bot.Category == Category.Recommendation ? Color.Warning : Color.Success);
                                // A C# foreach gives each iteration its own bot variable, so each
                                // button opens the dialog for its own card.
                                card.AddAttribute(47, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => { await ManageBot(bot); }));
                                card.AddAttribute(48, "ChildContent", (RenderFragment)(text =>
                                {
                                    text.AddContent(49, "Manage ");
                                    text.AddContent(50, bot.Id);
                                }));
                                card.CloseComponent();
                            }));
                            paper.CloseComponent();
                        }));
                        list.CloseComponent();
                    }
                }));
                __builder.CloseComponent();
            }
        }

        /// <summary>
        /// Loading starts only after the first render, so the first paint has _bots null and shows
        /// nothing; LoadBots then requests the rerender itself, and later renders do not reload.
        /// </summary>
        protected override async void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            if (firstRender)
            {
                await LoadBots();
            }
        }

        async Task LoadBots()
        {
            try
            {
                // The relative path resolves against the injected HttpClient's BaseAddress.
                var response = await HttpClient.GetAsync("admin/GetListOfBots");
                // A non-success status leaves _bots untouched and shows no snackbar; only
                // exceptions reach the catch.
                if (response.IsSuccessStatusCode)
                {
                    // A JSON null body makes bots null and the OrderBy call throws; the catch
                    // reports it and _bots keeps its previous value.
                    List<BotDto> bots = await response.Content.ReadFromJsonAsync<List<BotDto>>();
                    // OrderBy is a stable sort, so bots with the same Category keep the order the
                    // server sent them in.
                    _bots = bots.OrderBy(b => b.Category).ToList();
                    // The return still runs the finally block, so a successful load also triggers
                    // the rerender.
                    return;
                }
            }
            catch
            {
                // Any exception from the request, the JSON read or the sort ends here with the
                // localized error message.
                Snackbar.Add(localizer["SomethingWentWrong"], Severity.Error);
            }
            finally
            {
                // Runs on every path; InvokeAsync schedules StateHasChanged on the component's
                // dispatcher after the awaits.
                await InvokeAsync(StateHasChanged);
            }
        }

        async Task ManageBot(BotDto bot)
        {
            var options = new DialogOptions { CloseOnEscapeKey = true };
            var parameters = new DialogParameters
            {
                ["bot"] = bot
            };
            // The dialog receives this BotDto under the parameter name "bot"; the title is a fixed
            // English string and is not localized.
            var dialog = await DialogService.ShowAsync<AdministratorBotManagementDialog>("Manage bot", parameters, options);
            var result = await dialog.Result;

            // A confirmed dialog only rerenders the current _bots; the list is not fetched again
            // from the server.
            if (!result.Canceled)
            {
                await InvokeAsync(StateHasChanged);
            }
        }


        /// <summary>
        /// Binds the filter to searchString1; because that field starts as an empty string, every
        /// bot passes until the string changes.
        /// </summary>
        private bool FilterFunc1(BotDto element) => FilterFunc(element, searchString1);

        /// <summary>
        /// A blank or whitespace search matches everything; otherwise a bot matches when the text
        /// appears in Username or Name, ignoring case, so "news" matches the username
        /// "DailyNewsBot".
        /// </summary>
        private bool FilterFunc(BotDto element, string searchString)
        {
            if (string.IsNullOrWhiteSpace(searchString))
                return true;
            if (element.Username.Contains(searchString, StringComparison.OrdinalIgnoreCase))
                return true;
            if (element.Name.Contains(searchString, StringComparison.OrdinalIgnoreCase))
                return true;
            return false;
        }

        private string searchString1 = "";
    }
}
