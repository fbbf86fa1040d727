/*
 * Draws one bot as a card whose only behaviour is the statistics panel. All values are read from
 * myBot on each render. Expanding the panel calls the captured ChartView's Load with the bot, and
 * collapsing it calls Closed, so the chart fetches data and listens for theme changes only while
 * open. The avatar source is built from the HttpClient's base address, and the settings button
 * links to the bot's settings route by its id.
 */
using DataTransferObjects;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace TgAdNetwork.Components;

/// <summary>
/// One of the user's bots, laid out as MyBotCardSkeletonView draws its placeholder: the avatar,
/// name and username, the shows, the description, the ads-per-day statistics in a collapsible
/// panel and, when settingsButtonAvailable, a button to the bot's settings.
/// </summary>
public class MyBotCardView : ComponentBase
{
    /// <summary>
    /// Read directly on every render, so the card shows whatever the instance holds at that time.
    /// </summary>
    [Parameter] public BotDto myBot { get; set; }
    [Parameter] public bool settingsButtonAvailable { get; set; }

    /// <summary>
    /// Used only for its BaseAddress when building the avatar source; the card itself sends no
    /// request.
    /// </summary>
    [Inject] private HttpClient HttpClient { get; set; }
    [Inject] private IStringLocalizer<WasmResource> localizer { get; set; }

    /// <summary>
    /// Set by the reference capture inside the panel; ChartExpanded calls it on open and close.
    /// </summary>
    private ChartView _chartView;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddAttribute(1, "Style", "border-radius:10px;");
        builder.AddAttribute(2, "Elevation", 10);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardHeader>(4);
            card.AddAttribute(5, "CardHeaderAvatar", (RenderFragment)(avatar =>
            {
                avatar.OpenComponent<MudAvatar>(6);
                avatar.AddAttribute(7, "Style", "height:50px;width:50px;");
                avatar.AddAttribute(8, "ChildContent", (RenderFragment)(image =>
                {
                    image.OpenComponent<MudImage>(9);
                    // The base address and file name are joined as plain text, so the base address
                    // must end in '/' for botpics/ to follow it.
                    image.AddAttribute(10, "Src", $"{HttpClient.BaseAddress}botpics/{myBot.BotPic}");
                    image.AddAttribute(11, "Alt", myBot.Name);
                    image.CloseComponent();
                }));
                avatar.CloseComponent();
            }));
            card.AddAttribute(12, "CardHeaderContent", (RenderFragment)(header =>
            {
                header.OpenComponent<MudText>(13);
                header.AddAttribute(14, "Typo", Typo.body1);
                header.AddAttribute(15, "ChildContent", (RenderFragment)(text =>
                {
                    text.OpenElement(16, "b");
                    text.AddContent(17, myBot.Name);
                    text.CloseElement();
                }));
                header.CloseComponent();
                header.OpenComponent<MudLink>(18);
                header.AddAttribute(19, "Typo", Typo.body2);
                // The Telegram link uses the username without '@'; the '@' is added only to the
                // visible text.
                header.AddAttribute(20, "Href", $"https://t.me/{myBot.Username}");
                header.AddAttribute(21, "Target", "_blank");
                header.AddAttribute(22, "ChildContent", (RenderFragment)(link => link.AddContent(23, "@" + myBot.Username)));
                header.CloseComponent();
            }));
            card.CloseComponent();

            card.OpenComponent<MudStack>(24);
            card.AddAttribute(25, "Row", true);
            card.AddAttribute(26, "AlignItems", AlignItems.Center);
            card.AddAttribute(27, "Style", "min-height:60px;padding:0 16px;background: linear-gradient(to right, rgba(89,74,226,1) 30%, rgba(119,107,231,1) 100%);color:white;");
            card.AddAttribute(28, "ChildContent", (RenderFragment)(banner =>
            {
                banner.OpenComponent<MudIcon>(29);
                banner.AddAttribute(30, "Icon", Icons.Material.Filled.Visibility);
                banner.CloseComponent();
                banner.OpenComponent<MudText>(31);
                banner.AddAttribute(32, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(33, localizer["NumberOfPublishedAds"].Value);
                    text.AddContent(34, ": ");
                    // The count as loaded with the bot; the card never refreshes it.
                    text.AddContent(35, myBot.TotalShows);
                }));
                banner.CloseComponent();
            }));
            card.CloseComponent();

            card.OpenComponent<MudCardContent>(36);
            card.AddAttribute(37, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudText>(38);
                content.AddAttribute(39, "Typo", Typo.body2);
                // pre-wrap keeps the description's line breaks and repeated spaces as entered.
                content.AddAttribute(40, "Style", "white-space: pre-wrap;");
                content.AddAttribute(41, "ChildContent", (RenderFragment)(text => text.AddContent(42, myBot.BotDescription)));
                content.CloseComponent();

                content.OpenComponent<MudExpansionPanels>(43);
                content.AddAttribute(44, "Elevation", 0);
                content.AddAttribute(45, "ChildContent", (RenderFragment)(panels =>
                {
                    panels.OpenComponent<MudExpansionPanel>(46);
                    panels.AddAttribute(47, "Dense", true);
                    panels.AddAttribute(48, "Gutters", false);
                    panels.AddAttribute(49, "Text", localizer["AdsCount"].Value);
                    // Fires on both expand and collapse; ChartExpanded tells the two apart by the
                    // flag.
                    panels.AddAttribute(50, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, ChartExpanded));
                    panels.AddAttribute(51, "ChildContent", (RenderFragment)(panel =>
                    {
                        panel.OpenComponent<ChartView>(52);
                        panel.AddComponentReferenceCapture(53, view => _chartView = (ChartView)view);
                        panel.CloseComponent();
                    }));
                    panels.CloseComponent();
                }));
                content.CloseComponent();
            }));
            card.CloseComponent();

            // Without the flag the card has no actions area at all.
            if (settingsButtonAvailable)
            {
                card.OpenComponent<MudCardActions>(54);
                card.AddAttribute(55, "ChildContent", (RenderFragment)(actions =>
                {
                    actions.OpenComponent<MudButton>(56);
                    // The settings route is built from the bot's id.
                    actions.AddAttribute(57, "Href", $"/BotSettings/{myBot.Id}");
                    actions.AddAttribute(58, "Variant", Variant.Filled);
                    actions.AddAttribute(59, "Color", Color.Primary);
                    actions.AddAttribute(60, "StartIcon", Icons.Material.Filled.Settings);
                    actions.AddAttribute(61, "ChildContent", (RenderFragment)(button => button.AddContent(62, localizer["BotSettings"].Value)));
                    actions.CloseComponent();
                }));
                card.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Load receives the whole bot, and Closed detaches what Load attached, so open and close must
    /// alternate.
    /// </summary>
    private void ChartExpanded(bool expanded)
    {
        if (expanded)
            _chartView.Load(myBot);
        else
            _chartView.Closed();
    }
}
