/*
 * UI tests of the account and wallet pages, rendered with bUnit after BobEarns gives Bob a known
 * 140 publications. They read figures off the page text, open chart panels and payment dialogs by
 * clicking, and cross-check the page against direct API reads. One test calls the chart's dollar
 * conversion on its own.
 */
using System.Net.Http.Json;
using Bunit;
using Contracts;
using DataTransferObjects;
using MudBlazor;
using MudExtensions;
using TgAdNetwork.Components;
using Xunit;

namespace TgAdNetwork.Tests;

public class AccountWalletTests : AppTestContext
{
    private const long Bob = 2002;

    /// <summary>
    /// Ann's post, at an extra rate of 1 (2 publications a show), shown 100 times by Bob's bot:
    /// Bob earns 0.7 * 2 a show, 140 publications.
    /// </summary>
    private async Task BobEarns()
    {
        var post = await Advertise(funds: 1000);
        var ann = await ApiAs(StandInApi.AdminId, "Ann");
        await ann.PostAsJsonAsync("PostManagement/SetExtraRate", new PostDto { Id = post.Id, ExtraRate = 100 });
        var bot = await AddBot(await ApiAs(Bob, "Bob"), 777);
        // Chats 1 to 100 give one hundred sends through Bob's bot, and each must report Success;
        // at 1.4 publications a show that makes the 140 the other tests read back.
        for (var chat = 1; chat <= 100; chat++)
            Assert.Equal((int)SendPostResult.Success, await SendPost(bot.BotNetApiAccessToken, chat));
    }

    [Fact]
    public async Task Account_shows_the_user_turnover_prices_and_the_incomes_per_day()
    {
        await BobEarns();
        await SignIn(Bob, "Bob");

        var page = Open("/account");
        page.WaitForAssertion(() => Assert.Contains("Your turnover", page.Markup));
        var text = page.Find(".mud-main-content").TextContent;
        Assert.Contains("Bob", text);
        Assert.Contains("2002", text);
        Assert.Contains("Rate: 1 000 publications = $1.5", text);
        // At $1.5 per 1,000 publications, Bob's 140 publications are worth 140 / 1000 * 1.5 =
        // $0.21.
        Assert.Contains("You earned: 140 ($0.21)", text);
        Assert.Contains("You spent: 0 ($0.00)", text);
        Assert.Contains("Cost of 1,000 placements: from 1000", text);
        Assert.Contains("Cost of 1,000 placements: from 700", text);
        Assert.Contains("Cost of 1,000 placements: 300", text);

        Click(() => page.FindAll(".mud-expand-panel-header").Single(h => h.TextContent.Contains("Incomes and expenses")));
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".apex-series").Count));
        var incomes = page.FindAll(".apex-series")[0].QuerySelectorAll("text").Select(t => t.TextContent).ToList();
        // The stub chart writes each point's value text before its day-label text, so even indices
        // are the seven values and odd ones the labels. Only the last day carries Bob's 0.21, and
        // the last text of all is that day's label in dd.MM form.
        Assert.Equal(new[] { "0", "0", "0", "0", "0", "0", "0.21" }, incomes.Where((_, i) => i % 2 == 0));
        Assert.Equal(DateTime.Now.ToString("dd.MM"), incomes.Last());
    }

    [Fact]
    public void Dollars_are_publications_per_thousand_times_the_rate()
    {
        // At 0.8 dollars per thousand, 2500 / 1000 * 0.8 = 2.00 and 1000 / 1000 * 0.8 = 0.80. Day
        // 5 of month 3 gives the label 05.03.
        var day = new IncomesExpensesDto { Year = 2026, Month = 3, Day = 5, Incomes = 2500, Expenses = 1000 };

        var dollars = IncomesExpensesChartView.ToDollars(day, 0.8);
        Assert.Equal(("05.03", 2.00m, 0.80m), (dollars.Day, dollars.Incomes, dollars.Expenses));

        var atNoRate = IncomesExpensesChartView.ToDollars(day, 0);
        Assert.Equal((0m, 0m), (atNoRate.Incomes, atNoRate.Expenses));
    }

    [Fact]
    public async Task Wallet_top_ups_open_their_payment_dialogs_and_never_raise_the_balance()
    {
        await BobEarns();
        await SignIn(Bob, "Bob");
        var page = Open("/wallet");
        page.WaitForAssertion(() => Assert.Contains("Balance: 140 publications ($0.21)", page.Find(".mud-main-content").TextContent));

        Click(() => page.FindAll("button").Single(b => b.TextContent.Contains("Top up in roubles")));
        var barcode = page.WaitForElement(".mud-dialog .mud-barcode");
        var url = page.FindComponent<MudBarcode>().Instance.Value;
        Assert.StartsWith("http://localhost/pay/rubles/", url);
        // An anchor with no svg inside cannot be the barcode's own link if the barcode is
        // clickable; the link's address must equal the value the barcode encodes.
        Assert.Equal(url, page.Find(".mud-dialog a:not(:has(svg))").GetAttribute("href"));
        // A non-empty path means at least one dark module of the encoded URL was drawn.
        Assert.NotEmpty(barcode.QuerySelector("path")!.GetAttribute("d")!);
        Click(() => page.FindAll(".mud-dialog button").Single(b => b.TextContent.Trim() == "Cancel"));
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".mud-dialog")));

        Click(() => page.FindAll("button").Single(b => b.TextContent.Contains("Top up with LifeYtPay")));
        page.WaitForAssertion(() => Assert.StartsWith("http://localhost/pay/lifeytpay/", page.Find(".mud-dialog a").GetAttribute("href")));
        var payment = await Api.CreateClient().GetStringAsync(page.Find(".mud-dialog a").GetAttribute("href"));
        Assert.Contains("never confirms a payment", payment);

        // After both dialogs, the API still reports the 140 earned, so opening a top-up adds
        // nothing by itself.
        Assert.Equal(140, (await Http.GetFromJsonAsync<BalanceDto>("wallet/getbalance"))!.Balance);
    }

    [Fact]
    public async Task Payout_over_the_balance_is_refused_and_a_valid_one_reaches_the_admin()
    {
        await BobEarns();
        await SignIn(Bob, "Bob");
        var page = Open("/wallet");
        page.WaitForAssertion(() => Assert.Contains("140 publications", page.Find(".mud-main-content").TextContent));
        page.FindComponent<MudTextField<string>>().Find("input").Change("TWallet1");

        // 141 is one over the 140 balance, so this payout must be refused.
        page.FindComponent<MudNumericField<double>>().Find("input").Change("141");
        Click(() => page.FindAll("button").Single(b => b.TextContent.Contains("Request a payout")));
        page.WaitForAssertion(() => Assert.Contains("can't be more than your balance", page.Markup));

        page.FindComponent<MudNumericField<double>>().Find("input").Change("100");
        Click(() => page.FindAll("button").Single(b => b.TextContent.Contains("Request a payout")));
        page.WaitForAssertion(() => Assert.Contains("Balance: 40 publications", page.Find(".mud-main-content").TextContent));

        await SignIn(StandInApi.AdminId, "Ann");
        var admin = Open("/payoutrequests");
        admin.WaitForAssertion(() => Assert.Contains("TWallet1", admin.Find(".mud-main-content").TextContent));
        // The 100 publications paid out at $1.5 per thousand come to $0.15, which the page prints
        // as $.15.
        Assert.Contains("$.15", admin.Find(".mud-main-content").TextContent);
        Assert.Contains("Pending", admin.Find(".mud-main-content").TextContent);
    }
}
