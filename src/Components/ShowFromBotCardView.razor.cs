/*
 * Renders one record of a post shown to a user as a MudBlazor card, and lets the viewer ban or
 * unban that post's content for a bot. BuildRenderTree reads every displayed value from the _show
 * parameter. It draws a header with an optional language chip, the recipient name and the date,
 * then a user row with an optional profile link and the time, then the post text, a link button
 * and a footer. The footer toggle calls BanUnbanPostContent, which sends the _show and _bot ids to
 * one of two endpoints, asks the parent to reload through _reloadNeeded and reports the outcome in
 * a snackbar. The component never changes _show itself, so a new banned state appears only after
 * the parent passes in updated data.
 */
using DataTransferObjects;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using System.Net.Http.Json;
using System.Text.Json;
using TgAdNetwork.Shared.ResourceFiles;

namespace TgAdNetwork.Components
{
    public class ShowFromBotCardView : ComponentBase
    {
        /// <summary>
        /// Must be non-null before the first render, because BuildRenderTree dereferences it
        /// unguarded; its PostText must also be non-null for the split below.
        /// </summary>
        [Parameter] public ShowDto _show { get; set; }
        /// <summary>
        /// Read only when the toggle is clicked, where its Id goes into the request body.
        /// </summary>
        [Parameter] public BotDto _bot { get; set; }
        /// <summary>
        /// Invoked after a successful ban or unban so the parent can refetch; this component has no
        /// other way to refresh _show.
        /// </summary>
        [Parameter] public Action _reloadNeeded { get; set; }

        [Inject] private ISnackbar Snackbar { get; set; }
        [Inject] private IStringLocalizer<WasmResource> localizer { get; set; }
        /// <summary>
        /// The request paths below are relative, so they resolve against this client's base
        /// address.
        /// </summary>
        [Inject] private HttpClient HttpClient { get; set; }

        /// <summary>
        /// Each integer passed to the builder is a sequence number that Blazor's diff uses to match
        /// output between renders, so each call site keeps its own constant value. Every
        /// OpenComponent needs its matching CloseComponent at the same nesting level, or the tree
        /// is malformed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddAttribute(1, "Elevation", 5);
            builder.AddAttribute(2, "Style", "padding:10px; border-radius:10px;");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudStack>(4);
                paper.AddAttribute(5, "Spacing", 1);
                paper.AddAttribute(6, "ChildContent", (RenderFragment)(card =>
                {
                    card.OpenComponent<MudStack>(7);
                    card.AddAttribute(8, "Row", true);
                    card.AddAttribute(9, "ChildContent", (RenderFragment)(header =>
                    {
                        // A null or whitespace-only language leaves out the chip, so the name
                        // becomes the first item in the row.
                        if (!string.IsNullOrWhiteSpace(_show.Language))
                        {
                            header.OpenComponent<MudChip<string>>(10);
                            header.AddAttribute(11, "Style", "margin-top:-1px;");
                            header.AddAttribute(12, "Color", Color.Inherit);
                            header.AddAttribute(13, "Size", Size.Small);
                            header.AddAttribute(14, "ChildContent", (RenderFragment)(chip => chip.AddContent(15, _show.Language)));
                            header.CloseComponent();
                        }
                        header.OpenComponent<MudText>(16);
                        header.AddAttribute(17, "Typo", Typo.body1);
                        header.AddAttribute(18, "ChildContent", (RenderFragment)(text => text.AddContent(19, _show.ShowedToUserName)));
                        header.CloseComponent();
                        // Inserts whitespace markup between sibling components; it adds no
                        // component of its own.
                        header.AddMarkupContent(20, "\r\n                ");
                        // The spacer takes up the free width of the row, which pushes the date to
                        // the right edge.
                        header.OpenComponent<MudSpacer>(21);
                        header.CloseComponent();
                        header.AddMarkupContent(22, "\r\n                ");
                        header.OpenComponent<MudText>(23);
                        // The timestamp is converted to local time and shown as a two-digit day,
                        // the full month name in the current culture and a four-digit year; the
                        // time of day goes in the user row below.
                        header.AddAttribute(24, "ChildContent", (RenderFragment)(text =>
                            text.AddContent(25, _show.DateShowed.ToLocalTime().ToString("dd MMMM, yyyy"))));
                        header.CloseComponent();
                    }));
                    card.CloseComponent();
                    card.AddMarkupContent(26, "\r\n            ");
                    card.OpenComponent<MudDivider>(27);
                    card.CloseComponent();
                    card.AddMarkupContent(28, "\r\n            ");
                    card.OpenComponent<MudStack>(29);
                    card.AddAttribute(30, "Spacing", 0);
                    card.AddAttribute(31, "ChildContent", (RenderFragment)(userBlock =>
                    {
                        userBlock.OpenComponent<MudStack>(32);
                        userBlock.AddAttribute(33, "Row", true);
                        userBlock.AddAttribute(34, "ChildContent", (RenderFragment)(userRow =>
                        {
                            // Without a username the link is left out and only the spacer and the
                            // time remain, so the time stays right-aligned.
                            if (!string.IsNullOrWhiteSpace(_show.ShowedToUserUsername))
                            {
                                userRow.OpenComponent<MudLink>(35);
                                userRow.AddAttribute(36, "Target", "_blank");
                                // Builds the Telegram profile address by appending the username as
                                // it is; the visible text puts an @ in front of it.
                                userRow.AddAttribute(37, "Href", "https://t.me/" + _show.ShowedToUserUsername);
                                userRow.AddAttribute(38, "Typo", Typo.body2);
                                userRow.AddAttribute(39, "ChildContent", (RenderFragment)(link =>
                                {
                                    link.AddContent(40, "@");
                                    link.AddContent(41, _show.ShowedToUserUsername);
                                }));
                                userRow.CloseComponent();
                            }
                            userRow.OpenComponent<MudSpacer>(42);
                            userRow.CloseComponent();
                            userRow.AddMarkupContent(43, "\r\n                ");
                            userRow.OpenComponent<MudText>(44);
                            userRow.AddAttribute(45, "Color", Color.Default);
                            userRow.AddAttribute(46, "Typo", Typo.body2);
                            userRow.AddAttribute(47, "ChildContent", (RenderFragment)(text =>
                                text.AddContent(48, _show.DateShowed.ToLocalTime().ToString("HH:mm"))));
                            userRow.CloseComponent();
                        }));
                        userBlock.CloseComponent();
                    }));
                    card.CloseComponent();
                    card.AddMarkupContent(49, "\r\n\r\n        ");
                    card.OpenComponent<MudStack>(50);
                    card.AddAttribute(51, "Style", "margin:5px;");
                    card.AddAttribute(52, "Spacing", 1);
                    card.AddAttribute(53, "AlignItems", (AlignItems?)AlignItems.Center);
                    card.AddAttribute(54, "Justify", (Justify?)Justify.Center);
                    card.AddAttribute(55, "ChildContent", (RenderFragment)(post =>
                    {
                        // Each newline-separated piece of the post becomes its own centred text
                        // block. For example, "a\n\nb" gives three blocks with an empty one in the
                        // middle, and text with no newline gives one block.
                        foreach (var line in _show.PostText.Split("\n", StringSplitOptions.None))
                        {
                            post.OpenComponent<MudText>(56);
                            post.AddAttribute(57, "Style", "line-height:1.1;");
                            post.AddAttribute(58, "Align", Align.Center);
                            // foreach gives each iteration a fresh line variable, so each fragment
                            // renders its own piece when it runs later; repeating sequence numbers
                            // 56 to 60 on every pass is expected inside a loop.
                            post.AddAttribute(59, "ChildContent", (RenderFragment)(text => text.AddContent(60, line)));
                            post.CloseComponent();
                        }
                        post.OpenComponent<MudButton>(61);
                        post.AddAttribute(62, "Color", Color.Primary);
                        post.AddAttribute(63, "Variant", Variant.Filled);
                        post.AddAttribute(64, "Size", Size.Small);
                        // Opens the post link in a new tab; the caption below shows the same link
                        // as plain text.
                        post.AddAttribute(65, "Href", _show.PostLink);
                        post.AddAttribute(66, "Style", "min-width:250px;");
                        post.AddAttribute(67, "Target", "_blank");
                        post.AddAttribute(68, "ChildContent", (RenderFragment)(button => button.AddContent(69, _show.ButtonText)));
                        post.CloseComponent();
                        post.AddMarkupContent(70, "\r\n                ");
                        post.OpenComponent<MudText>(71);
                        post.AddAttribute(72, "Align", Align.Center);
                        post.AddAttribute(73, "Typo", Typo.caption);
                        post.AddAttribute(74, "ChildContent", (RenderFragment)(text => text.AddContent(75, _show.PostLink)));
                        post.CloseComponent();
                        post.AddMarkupContent(76, "\r\n                ");
                        post.OpenComponent<MudStack>(77);
                        post.AddAttribute(78, "Row", true);
                        post.AddAttribute(79, "AlignItems", (AlignItems?)AlignItems.Center);
                        post.AddAttribute(80, "Justify", (Justify?)Justify.Center);
                        post.AddAttribute(81, "ChildContent", (RenderFragment)(footer =>
                        {
                            // The recipient chip appears only when ForUsername has non-whitespace
                            // text, and it links to the post, not to the user.
                            if (!string.IsNullOrWhiteSpace(_show.ForUsername))
                            {
                                footer.OpenComponent<MudChip<string>>(82);
                                footer.AddAttribute(83, "Size", Size.Small);
                                footer.AddAttribute(84, "Href", _show.PostLink);
                                footer.AddAttribute(85, "Target", "_blank");
                                footer.AddAttribute(86, "Text", _show.ForUsername);
                                footer.CloseComponent();
                            }
                            footer.OpenComponent<MudToggleIconButton>(87);
                            footer.AddAttribute(88, "Size", Size.Small);
                            footer.AddAttribute(89, "ToggledSize", Size.Small);
                            // Toggled mirrors the flag carried in _show and is never written back
                            // here.
                            footer.AddAttribute(90, "Toggled", _show.PostContentBannedFromBot);
                            // The new bool from the toggle is ignored, because BanUnbanPostContent
                            // decides the direction from the current flag in _show. Creating the
                            // callback with this as the receiver makes Blazor re-render this
                            // component after the handler finishes.
                            footer.AddAttribute(91, "ToggledChanged", EventCallback.Factory.Create<bool>(this, async () => await BanUnbanPostContent(_show)));
                            footer.AddAttribute(92, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm5 11H7v-2h10v2z\"/>");
                            footer.AddAttribute(93, "ToggledIcon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M12,2C6.48,2,2,6.48,2,12s4.48,10,10,10s10-4.48,10-10S17.52,2,12,2z M9.5,16.5v-9l7,4.5L9.5,16.5z\"/></g>");
                            // The Error colour and the Icon apply while content is not banned; the
                            // ToggledIcon and the Success colour apply while it is.
                            footer.AddAttribute(94, "Color", Color.Error);
                            footer.AddAttribute(95, "ToggledColor", Color.Success);
                            footer.CloseComponent();
                        }));
                        post.CloseComponent();
                    }));
                    card.CloseComponent();
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The request body holds the show id and the bot id, and the endpoint is chosen by the
        /// current flag. A non-success status ends the method without a snackbar or reload. Any
        /// exception is caught, including a null _bot, a failed request, unreadable JSON or a null
        /// body, and is reported as an error.
        /// </summary>
        private async Task BanUnbanPostContent(ShowDto show)
        {
            try
            {
                var requestModel = new BanPostContentFromBotDto
                {
                    ShowId = show.Id,
                    BotId = _bot.Id
                };

                // The action is the opposite of the current flag: a show already banned for the
                // bot is unbanned, and any other is banned.
                bool toBeBanned = !show.PostContentBannedFromBot;

                // Both branches assign resp before it is read, so the null starting value is never
                // used.
                HttpResponseMessage resp = null!;
                if (toBeBanned)
                {
                    //ban
                    resp = await HttpClient.PostAsJsonAsync("botmanagement/BanPostContentFromBot", requestModel);
                    if (!resp.IsSuccessStatusCode)
                        return;
                }
                else
                {
                    //unban
                    resp = await HttpClient.PostAsJsonAsync("botmanagement/UnbanPostContentFromBot", requestModel);
                    if (!resp.IsSuccessStatusCode)
                        return;
                }

                // The snackbar text takes PostId and ForUsername from the server's reply rather
                // than from _show.
                var response = await resp.Content.ReadFromJsonAsync<BanPostContentFromBotDto>();

                // Runs before the message is built, so the parent's reload is already triggered if
                // building the message then throws into the catch.
                _reloadNeeded.Invoke();

                // Example: after a ban of post 42 sent to @name, the message is the localized
                // PostContentBanned text, a space, the localized Post text, " #42", then ",
                // @name". With a blank ForUsername that last part is dropped.
                var snackMessage = toBeBanned ? $"{localizer["PostContentBanned"]}" : $"{localizer["PostContentUnbanned"]}";
                snackMessage += $" {localizer["Post"]}" + $" #{response!.PostId}";
                if (!string.IsNullOrWhiteSpace(response.ForUsername))
                    snackMessage += $", @{response.ForUsername}";
                Snackbar.Add(snackMessage, Severity.Success);

            }
            catch
            {
                Snackbar.Add(localizer["SomethingWentWrong"], Severity.Error);
            }
        }

    }
}
