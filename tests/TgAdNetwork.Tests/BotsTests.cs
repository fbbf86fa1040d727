/*
 * Drives the bot owner's pages of the client as an ordinary signed-in user, rendering the whole
 * app with bUnit against the in-process API. Tests set up state either through the UI or straight
 * through the API with AddBot and ApiAs. They then check both the rendered markup and what the API
 * holds, read back through Http or the Requests log. Bot traffic is simulated with SendPost and
 * the bot's access token, and shows only succeed once Advertise has created a funded post. Clicks
 * go through Click or sit inside WaitForAssertion, so a re-render between finding and clicking an
 * element is retried.
 */
using System.Net;
using System.Net.Http.Json;
using AngleSharp.Dom;
using Bunit;
using Contracts;
using DataTransferObjects;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using TgAdNetwork.Components;
using Xunit;

namespace TgAdNetwork.Tests;

public class BotsTests : AppTestContext
{
    /// <summary>
    /// Bob is not AdminId, so his pages are those of an ordinary bot owner.
    /// </summary>
    private const long Bob = 2002;

    /// <summary>
    /// Raises the element's input event with the text, as typing would.
    /// </summary>
    private static void Type(IElement input, string text) => input.Input(text);

    [Fact]
    public async Task My_bots_adds_a_bot_by_token_refuses_a_malformed_one_and_searches()
    {
        await SignIn(Bob, "Bob");
        var page = Open("/MyBots");
        // A fresh API holds no bots for Bob, so the empty-state text appears once the list has
        // loaded.
        page.WaitForAssertion(() => Assert.Contains("You have no bots yet", page.Markup));

        var token = page.Find("input[placeholder='Bot token from @BotFather']");
        // Five digits with no colon and no secret part do not have a Telegram token's shape, so
        // the add is refused and the field keeps what was typed, as the component's Value shows.
        Type(token, "12345");
        Click(() => page.FindAll("button").Single(b => b.TextContent.Trim() == "Add"));
        page.WaitForAssertion(() => Assert.Contains("This token can't be processed", page.Markup));
        Assert.Equal("12345", page.FindComponents<MudBlazor.MudTextField<string>>().First().Instance.Value);

        // TelegramToken(777) yields "777:" plus 35 letters, the shape of a real token; the card
        // then shows the bot named from its id, @bot777_bot.
        Type(page.Find("input[placeholder='Bot token from @BotFather']"), TelegramToken(777));
        Click(() => page.FindAll("button").Single(b => b.TextContent.Trim() == "Add"));
        page.WaitForAssertion(() => Assert.Contains("@bot777_bot", page.FindComponent<MyBotCardView>().Markup));

        // Bots added through the API do not reach the page already rendered, so it is opened again
        // to load all three.
        await AddBot(Http, 888);
        await AddBot(Http, 999);
        page = Open("/MyBots");
        page.WaitForAssertion(() => Assert.Equal(3, page.FindComponents<MyBotCardView>().Count));
        // "BOT888" matches neither "Bot 888" nor "bot888" in exact case, so the single remaining
        // card shows that the search ignores case.
        Type(page.WaitForElement("input[placeholder='Search']"), "BOT888");
        page.WaitForAssertion(() => Assert.Equal("Bot 888", page.FindComponent<MyBotCardView>().Instance.myBot.Name));
        Assert.Single(page.FindComponents<MyBotCardView>());
    }

    /// <summary>
    /// Opens a bot's settings and accepts the bot rules; the click sits inside WaitForAssertion so
    /// it is retried until the button has rendered, and the token textarea only appears after
    /// acceptance.
    /// </summary>
    private async Task<IRenderedComponent<App>> OpenBotSettings(long botId)
    {
        var page = Open($"/BotSettings/{botId}");
        page.WaitForAssertion(() => page.FindAll("button").Single(b => b.TextContent.Contains("you accept the bot rules")).Click());
        page.WaitForAssertion(() => Assert.NotNull(page.Find("textarea")));
        return page;
    }

    /// <summary>
    /// Reads the access token from the textarea, whose value may be rendered either as an attribute
    /// or as text content.
    /// </summary>
    private static string AccessToken(IRenderedComponent<App> page) => page.Find("textarea").GetAttribute("value") ?? page.Find("textarea").TextContent;

    [Fact]
    public async Task Bot_settings_copies_and_regenerates_the_access_token_only_when_confirmed()
    {
        await SignIn(Bob, "Bob");
        var bot = await AddBot(Http, 777);
        var page = await OpenBotSettings(777);
        // The page shows the same access token AddBot got back from the API.
        Assert.Equal(bot.BotNetApiAccessToken, AccessToken(page));

        // The copy button sits in the field's end adornment; with loose JS interop the clipboard
        // call is only recorded, so VerifyInvoke checks the argument it was given.
        Click(() => page.Find(".mud-input-adornment-end button"));
        Assert.Equal(bot.BotNetApiAccessToken, JSInterop.VerifyInvoke("navigator.clipboard.writeText").Arguments[0]);

        Click(() => page.FindAll("a, button").Single(b => b.TextContent.Trim() == "Revoke the token"));
        // Cancel in the confirmation dialog must close it without the API being asked to
        // regenerate.
        page.WaitForAssertion(() => page.Find(".mud-dialog").QuerySelectorAll("button").Single(b => b.TextContent.Trim() == "Cancel").Click());
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".mud-dialog")));
        Assert.DoesNotContain(Requests, r => r.Contains("RegenerateBotNetApiAccessToken"));

        Click(() => page.FindAll("a, button").Single(b => b.TextContent.Trim() == "Revoke the token"));
        // Ok regenerates: the page shows a new token, and the API returns that same token, so the
        // page holds no old copy.
        page.WaitForAssertion(() => page.Find(".mud-dialog").QuerySelectorAll("button").Single(b => b.TextContent.Trim() == "Ok").Click());
        page.WaitForAssertion(() => Assert.NotEqual(bot.BotNetApiAccessToken, AccessToken(page)));
        Assert.Equal(AccessToken(page), (await Http.GetFromJsonAsync<BotDto>("botmanagement/GetMyBotInfoV2?BotId=777"))!.BotNetApiAccessToken);
    }

    [Fact]
    public async Task Bot_settings_saves_the_interval_and_the_new_telegram_token()
    {
        await SignIn(Bob, "Bob");
        await AddBot(Http, 777);
        var page = await OpenBotSettings(777);

        // The interval is the page's integer field; Change sets the value as leaving the field
        // would.
        var interval = page.FindComponent<MudBlazor.MudNumericField<int>>().Find("input");
        interval.Change("25");
        // The first Save belongs to the interval, the last one to the Telegram token.
        Click(() => page.FindAll("button").First(b => b.TextContent.Trim() == "Save"));
        page.WaitForAssertion(() => Assert.Contains("Saved", page.Markup));
        // Reading the bot back proves the 25 reached the API, not only the page.
        Assert.Equal(25, (await Http.GetFromJsonAsync<BotDto>("botmanagement/GetMyBotInfoV2?BotId=777"))!.IntervalMinutesForUser);

        // The new Telegram token field is told apart from the other text fields by its
        // placeholder.
        var newToken = page.FindComponents<MudBlazor.MudTextField<string>>().Single(f => f.Instance.Placeholder == "123456789:AAH...");
        newToken.Find("input").Change("777:" + new string('B', 35));
        Click(() => page.FindAll("button").Last(b => b.TextContent.Trim() == "Save"));
        // Requests holds paths with their queries, so this exact entry shows UpdateToken was
        // called with no query string.
        page.WaitForAssertion(() => Assert.Contains("/botmanagement/UpdateToken", Requests));
        // A successful update empties the field, and the absent error text shows no failure was
        // reported.
        page.WaitForAssertion(() => Assert.True(string.IsNullOrEmpty(newToken.Instance.Value)));
        Assert.DoesNotContain("Something went wrong", page.Markup);
    }

    [Fact]
    public async Task Another_users_bot_is_not_shown()
    {
        // Alice signs in through the API only and owns bot 555; Bob does not.
        var alice = await ApiAs(3003, "Alice");
        await AddBot(alice, 555);
        await SignIn(Bob, "Bob");

        var page = Open("/BotSettings/555");

        // The client does ask for the bot, yet once the skeleton is gone no card has been drawn,
        // and the API itself answers Bob with 404.
        page.WaitForAssertion(() => Assert.Contains("/botmanagement/GetMyBotInfoV2?BotId=555", Requests));
        page.WaitForAssertion(() => Assert.Empty(page.FindComponents<MyBotCardSkeletonView>()));
        Assert.Empty(page.FindComponents<MyBotCardView>());
        Assert.Equal(HttpStatusCode.NotFound, (await Http.GetAsync("botmanagement/GetMyBotInfoV2?BotId=555")).StatusCode);
    }

    [Fact]
    public async Task Shows_appear_newest_first_with_the_readers_language_and_paged_by_25()
    {
        // Advertise gives Ann funds and a post, so the bot has an ad to show.
        var post = await Advertise();
        await SignIn(Bob, "Bob");
        var bot = await AddBot(Http, 777);
        // 26 shows, one more than a page holds; only the last, to chat 26, reports Russian.
        for (var chat = 1; chat <= 26; chat++)
            Assert.Equal((int)SendPostResult.Success, await SendPost(bot.BotNetApiAccessToken, chat, chat == 26 ? "ru" : "en"));

        var page = await OpenBotSettings(777);

        // The first page holds 25 cards with the newest first, so card 0 is the Russian show to
        // chat 26, carrying the post's text and the advertiser's username, "ann", lowered from
        // "Ann" by ApiAs.
        page.WaitForAssertion(() => Assert.Equal(25, page.FindComponents<ShowFromBotCardView>().Count));
        var newest = page.FindComponents<ShowFromBotCardView>()[0].Instance._show;
        Assert.Equal("Russian", newest.Language);
        Assert.Equal(post.Text, newest.PostText);
        Assert.Equal("ann", newest.ForUsername);

        // Page 2 holds only the oldest show, to chat 1, in English; language codes are shown as
        // names.
        Click(() => page.FindAll(".mud-pagination-item button").Single(b => b.TextContent.Trim() == "2"));
        page.WaitForAssertion(() => Assert.Single(page.FindComponents<ShowFromBotCardView>()));
        Assert.Equal("English", page.FindComponent<ShowFromBotCardView>().Instance._show.Language);
    }

    [Fact]
    public async Task A_post_banned_from_a_show_card_is_no_longer_sent_and_can_be_unbanned_from_the_exceptions()
    {
        var post = await Advertise();
        await SignIn(Bob, "Bob");
        var bot = await AddBot(Http, 777);
        await SendPost(bot.BotNetApiAccessToken, 1);
        var page = await OpenBotSettings(777);

        // Banning from the show card is confirmed with the post id and its advertiser; as Ann's
        // only post is now banned for this bot, the next send finds no ad.
        page.WaitForAssertion(() => page.FindComponent<ShowFromBotCardView>().Find(".mud-toggle-icon-button, button.mud-icon-button").Click());
        page.WaitForAssertion(() => Assert.Contains($"Banned Post #{post.Id}, @ann", page.Markup));
        Assert.Equal((int)SendPostResult.NoAds, await SendPost(bot.BotNetApiAccessToken, 2));

        // The Exceptions view lists the banned post by its text; its last icon button lifts the
        // ban, and chat 2 then gets the ad.
        Click(() => page.FindAll(".mud-chip").Single(c => c.TextContent.Contains("Exceptions")));
        page.WaitForAssertion(() => Assert.Contains("Learn *Go* in 30 days", page.Find(".mud-main-content").TextContent));
        Click(() => page.FindAll("button.mud-icon-button").Last());
        page.WaitForAssertion(() => Assert.Contains($"Allowed again Post #{post.Id}, @ann", page.Markup));
        Assert.Equal((int)SendPostResult.Success, await SendPost(bot.BotNetApiAccessToken, 2));
    }

    [Fact]
    public async Task Statistics_chart_counts_the_shows_per_period_and_switches_bars_and_lines()
    {
        // Three shows from one bot, to be counted by the chart on the bot list.
        await Advertise();
        await SignIn(Bob, "Bob");
        var bot = await AddBot(Http, 777);
        for (var chat = 1; chat <= 3; chat++)
            await SendPost(bot.BotNetApiAccessToken, chat);

        var page = Open("/MyBots");
        // The chart panel stays collapsed until its header is clicked.
        page.WaitForAssertion(() => page.FindAll(".mud-expand-panel-header").Single(h => h.TextContent.Contains("Ads per day")).Click());

        // The default period draws 7 bars and the 30 days chip draws 30, both totalling the 3
        // shows just sent.
        page.WaitForAssertion(() => Assert.Contains("3 over period", page.Find(".apex-chart").ParentElement!.ParentElement!.TextContent));
        Assert.Equal(7, page.FindAll(".apex-series rect").Count);
        Click(() => page.FindAll(".mud-chip").Single(c => c.TextContent.Contains("30 days")));
        page.WaitForAssertion(() => Assert.Equal(30, page.FindAll(".apex-series rect").Count));
        Assert.Contains("3 over period", page.Markup);

        // Lines replaces the bars with a single polyline for the one series.
        Click(() => page.FindAll(".mud-chip").Single(c => c.TextContent.Contains("Lines")));
        page.WaitForAssertion(() => Assert.Single(page.FindAll(".apex-series polyline")));
    }

    [Fact]
    public async Task Code_samples_carry_the_access_token_and_show_the_response_codes()
    {
        await SignIn(Bob, "Bob");
        var bot = await AddBot(Http, 777);
        var page = await OpenBotSettings(777);

        // The C# sample embeds the bot's own access token, and Copy puts the sample, token
        // included, on the clipboard.
        Click(() => page.FindAll(".mud-tab").Single(t => t.TextContent.Trim() == "C#"));
        page.WaitForAssertion(() => Assert.Contains(bot.BotNetApiAccessToken, page.Find("pre").TextContent));
        Click(() => page.FindAll(".mud-chip").Single(c => c.TextContent.Contains("Copy")));
        Assert.Contains(bot.BotNetApiAccessToken, (string)JSInterop.VerifyInvoke("navigator.clipboard.writeText").Arguments[0]!);

        // Result opens a dialog listing the API's response codes, NoAds among them.
        Click(() => page.FindAll(".mud-chip").Single(c => c.TextContent.Contains("Result")));
        page.WaitForAssertion(() => Assert.Contains("NoAds", page.Find(".mud-dialog").TextContent));
    }
}
