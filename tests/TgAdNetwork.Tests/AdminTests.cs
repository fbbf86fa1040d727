/*
 * UI tests of the admin pages: each seeds users, bots, funds or payout requests through the API,
 * then signs in and opens a page. They check four things. An ordinary user is refused where the
 * administrator is let in. Bot dialogs change data only on Save. A search must find a user before
 * funds can be added. Lists come out in the expected order and drop paid requests.
 */
using System.Net.Http.Json;
using Bunit;
using Contracts;
using DataTransferObjects;
using MudBlazor;
using TgAdNetwork.Components;
using Xunit;

namespace TgAdNetwork.Tests;

public class AdminTests : AppTestContext
{
    private const long Ann = StandInApi.AdminId;

    private static string Content(IRenderedComponent<App> page) => page.Find(".mud-main-content").TextContent;

    [Theory]
    [InlineData("payoutrequests", "TWallet")]
    [InlineData("adminbots", "Id: 777")]
    [InlineData("admintopup", "Search")]
    [InlineData("userswithbalances", "Bob")]
    public async Task Admin_menu_reaches_an_admin_page_that_a_user_may_not_open(string address, string text)
    {
        // This setup gives every address in the theory something to show: bot 777 for the bot
        // list, Bob's funds for the balance list, and a 1000-publication payout to TWallet for the
        // payout requests.
        var bob = await ApiAs(2002, "Bob");
        await AddBot(bob, 777);
        await (await ApiAs(Ann, "Ann")).PostAsJsonAsync("admin/AddFunds", new PayDto { UserTelegramId = 2002, PurchaseAmount = 2000 });
        await bob.PostAsJsonAsync("wallet/RequestPayout", new PayoutRequestDto { Publications = 1000, UsdtWallet = "TWallet" });
        await SignIn(2002, "Bob");
        var refused = Open("/" + address);
        // Signed in as Bob, a plain user, each address must give the not-authorized view.
        refused.WaitForAssertion(() => Assert.Single(refused.FindComponents<NotAuthorizedView>()));

        await SignIn(Ann, "Ann");
        var menu = Open("/admin");
        // The menu must hold exactly one link whose href is the bare address, with no leading
        // slash.
        menu.WaitForAssertion(() => Assert.Single(menu.FindAll(".mud-main-content a"), a => a.GetAttribute("href") == address));
        var page = Open("/" + address);
        page.WaitForAssertion(() => Assert.Contains(text, Content(page)));
        Assert.Empty(page.FindComponents<NotAuthorizedView>());
    }

    [Fact]
    public async Task Bots_are_managed_by_category_and_restriction_and_cancel_changes_nothing()
    {
        await AddBot(await ApiAs(2002, "Bob"), 777);
        var carol = await ApiAs(3003, "Carol");
        await AddBot(carol, 888);
        await SignIn(Ann, "Ann");
        var page = Open("/adminbots");
        page.WaitForAssertion(() => Assert.Contains("Id: 888", Content(page)));
        Assert.Contains("Id: 777", Content(page));

        // Two bots are listed, so First and Last open different dialogs. Cancelling the first must
        // send no UpdateBot request at all.
        Click(() => page.FindAll("button").First(b => b.TextContent.Contains("Manage")));
        page.WaitForElement(".mud-dialog");
        Click(() => page.FindAll(".mud-dialog button").Single(b => b.TextContent.Trim() == "Cancel"));
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".mud-dialog")));
        Assert.DoesNotContain(Requests, r => r.Contains("UpdateBot"));

        Click(() => page.FindAll("button").Last(b => b.TextContent.Contains("Manage")));
        page.WaitForElement(".mud-dialog");
        // The category is set by invoking the select's ValueChanged directly rather than by
        // opening its popup.
        await page.InvokeAsync(() => page.FindComponent<MudSelect<Category>>().Instance.ValueChanged.InvokeAsync(Category.Recommendation));
        page.FindComponent<MudSwitch<bool>>().Find("input").Change(true);
        Click(() => page.FindAll(".mud-dialog button").Single(b => b.TextContent.Trim() == "Save"));
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".mud-dialog")));

        var bots = await Http.GetFromJsonAsync<List<BotDto>>("admin/GetListOfBots");
        // Single fails if both bots end with this category, so it also shows the cancelled dialog
        // set nothing.
        var managed = Assert.Single(bots!, b => b.Category == Category.Recommendation);
        Assert.True(managed.IsRestricted);
        page.WaitForAssertion(() => Assert.Contains("Restricted: True", Content(page)));
        // A send through the restricted bot must be answered BotIsNotEnabled instead of Success.
        Assert.Equal((int)SendPostResult.BotIsNotEnabled, await SendPost(managed.BotNetApiAccessToken, 1));
    }

    [Fact]
    public async Task Top_up_finds_a_user_adds_funds_and_lists_the_deposit()
    {
        await ApiAs(2002, "Bob");
        await SignIn(Ann, "Ann");
        var page = Open("/admintopup");

        page.WaitForElement("input").Change("9999");
        Click(() => page.FindAll("button").Single(b => b.TextContent.Trim() == "Search"));
        // The request log proves the search for 9999 went out; with no user found, no Add funds
        // control may appear.
        page.WaitForAssertion(() => Assert.Contains("/admin/SearchUserByTelegramId?telegramId=9999", Requests));
        Assert.DoesNotContain("Add funds", Content(page));

        page.Find("input").Change("2002");
        Click(() => page.FindAll("button").Single(b => b.TextContent.Trim() == "Search"));
        page.WaitForAssertion(() => Assert.Contains("Bob", Content(page)));
        // The second input is the amount; the first stays the telegram id search box.
        page.FindAll("input")[1].Change("2500");
        Click(() => page.FindAll("button").Single(b => b.TextContent.Trim() == "Add funds"));

        // The confirmation is looked for in the whole markup, not only the main content. The
        // deposit list must then show the 2,500 with its source.
        page.WaitForAssertion(() => Assert.Contains("Funds added", page.Markup));
        page.WaitForAssertion(() => Assert.Contains("2,500 Added by an administrator", Content(page)));
        var bob = await ApiAs(2002, "Bob");
        Assert.Equal(2500, (await bob.GetFromJsonAsync<BalanceDto>("wallet/getbalance"))!.Balance);

        // An unknown id searched after Bob leaves no one to add funds to.
        page.Find("input").Change("9999");
        Click(() => page.FindAll("button").Single(b => b.TextContent.Trim() == "Search"));
        // Waiting for a second request ending in telegramId=9999 makes sure the new search has
        // gone out before Bob's absence is checked.
        page.WaitForAssertion(() => Assert.Equal(2, Requests.Count(r => r.EndsWith("telegramId=9999"))));
        page.WaitForAssertion(() => Assert.DoesNotContain("Bob", Content(page)));
        Assert.DoesNotContain("Add funds", Content(page));
    }

    [Fact]
    public async Task Users_with_balances_are_ordered_highest_first()
    {
        await SignIn(Ann, "Ann");
        await ApiAs(2002, "Bob");
        await ApiAs(3003, "Carol");
        await Http.PostAsJsonAsync("admin/AddFunds", new PayDto { UserTelegramId = 2002, PurchaseAmount = 100 });
        await Http.PostAsJsonAsync("admin/AddFunds", new PayDto { UserTelegramId = 3003, PurchaseAmount = 300 });

        var page = Open("/userswithbalances");

        page.WaitForAssertion(() => Assert.Contains("Bob", Content(page)));
        var text = Content(page);
        // Carol's 300 must appear before Bob's 100 in the page text.
        Assert.True(text.IndexOf("Carol", StringComparison.Ordinal) < text.IndexOf("Bob", StringComparison.Ordinal));
    }

    [Fact]
    public async Task Paid_payout_requests_drop_off_the_pending_list()
    {
        var bob = await ApiAs(2002, "Bob");
        await SignIn(Ann, "Ann");
        await Http.PostAsJsonAsync("admin/AddFunds", new PayDto { UserTelegramId = 2002, PurchaseAmount = 2000 });
        await bob.PostAsJsonAsync("wallet/RequestPayout", new PayoutRequestDto { Publications = 1000, UsdtWallet = "TWalletA" });
        await bob.PostAsJsonAsync("wallet/RequestPayout", new PayoutRequestDto { Publications = 1000, UsdtWallet = "TWalletB" });

        var page = Open("/payoutrequests");
        page.WaitForAssertion(() => Assert.Contains("TWalletB", Content(page)));
        // Each request of 1000 publications at $1.5 per thousand shows as $1.5.
        Assert.Contains("$1.5", Content(page));

        // The test relies on the list keeping the order the requests were made in, so the first
        // Paid button belongs to TWalletA. After it is paid, only TWalletB stays pending.
        Click(() => page.FindAll("button").First(b => b.TextContent.Trim() == "Paid"));

        page.WaitForAssertion(() => Assert.DoesNotContain("TWalletA", Content(page)));
        Assert.Contains("TWalletB", Content(page));
    }
}
