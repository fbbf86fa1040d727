/*
 * Exercises sign-in, roles and sign-out. Each test signs in through the shared context, then reads
 * the result from the AuthenticationStateProvider, from recorded localStorage JS calls, from
 * rendered markup or from the NavigationManager URI. Admin rights are checked both in the UI and
 * by an API call that must be refused with 403. Other tests cover the balance badge, the dark-mode
 * switch with an open chart, both log-out buttons, and restoring a session from a token returned
 * by a mocked localStorage.getItem.
 */
using System.Net.Http.Json;
using Bunit;
using DataTransferObjects;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using TgAdNetwork.Components;
using Xunit;

namespace TgAdNetwork.Tests;

public class SignInTests : AppTestContext
{
    /// <summary>
    /// Asks the provider again on each call, so assertions see the state after the latest sign-in
    /// or log-out.
    /// </summary>
    private Task<AuthenticationState> State() => Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync();

    [Fact]
    public async Task Widget_callback_signs_in_with_name_and_admin_role_and_log_out_signs_out()
    {
        await SignIn(StandInApi.AdminId, "Ann");

        var user = (await State()).User;
        Assert.Equal("Ann", user.Identity!.Name);
        Assert.True(user.IsInRole("Admin"));
        JSInterop.VerifyInvoke("localStorage.setItem");

        await Services.GetRequiredService<SignInWithTelegram>().LogOut();

        Assert.False((await State()).User.Identity!.IsAuthenticated);
        JSInterop.VerifyInvoke("localStorage.removeItem");
    }

    [Fact]
    public async Task Only_ids_in_the_admin_setting_get_the_admin_role()
    {
        await SignIn(2002, "Bob");

        Assert.False((await State()).User.IsInRole("Admin"));
        // A non-admin must be refused by the API itself, not only kept out of the admin UI.
        Assert.Equal(System.Net.HttpStatusCode.Forbidden, (await Http.GetAsync("admin/GetListOfBots")).StatusCode);
    }

    [Fact]
    public async Task Protected_page_asks_to_sign_in_and_shows_after_sign_in()
    {
        var app = Open("/account");
        app.WaitForAssertion(() => Assert.Contains("Sign in with Telegram to open this page.", app.Markup));
        // The account component must not be rendered at all before sign-in, not merely hidden.
        Assert.Empty(app.FindComponents<Pages.AccountPage>());

        await SignIn(2002, "Bob");

        app.WaitForAssertion(() => Assert.Contains("Your turnover", app.Markup));
        Assert.Empty(app.FindComponents<NotAuthorizedView>());
    }

    [Fact]
    public async Task Admin_page_shows_for_admins_only()
    {
        await SignIn(2002, "Bob");
        var app = Open("/admin");
        app.WaitForAssertion(() => Assert.Single(app.FindComponents<NotAuthorizedView>()));

        // Signing in as the admin on the already open page must replace the not-authorized view
        // with AdminPage without opening it again.
        await SignIn(StandInApi.AdminId, "Ann");
        app.WaitForAssertion(() => Assert.Empty(app.FindComponents<NotAuthorizedView>()));
        Assert.Single(app.FindComponents<Pages.Administrator.AdminPage>());
    }

    [Fact]
    public async Task Balance_badge_shows_the_balance_in_publications_and_dollars()
    {
        await SignIn(StandInApi.AdminId);
        await Http.PostAsJsonAsync("admin/AddFunds", new PayDto { UserTelegramId = StandInApi.AdminId, PurchaseAmount = 2000 });

        var app = Open("/support");

        var balance = app.WaitForElement(".mud-badge-root");
        // After 2000 is added, the badge must show both the raw amount and the dollar value.
        app.WaitForAssertion(() => Assert.Contains("$3.00", balance.TextContent));
        Assert.Contains("2000", balance.TextContent);

        Click(() => app.Find(".mud-chip-close-button"));
        // Closing the chip fetches the balance again; the count of 2 includes the first load.
        app.WaitForAssertion(() => Assert.Equal(2, Requests.Count(r => r == "/wallet/getbalance")));

        app.WaitForAssertion(() => Assert.Contains("2000", app.Find(".mud-badge-root").TextContent));
        // Clicking the chip itself goes to the wallet page.
        Click(() => app.Find(".mud-badge-root .mud-chip"));
        app.WaitForAssertion(() => Assert.EndsWith("/wallet", Services.GetRequiredService<NavigationManager>().Uri));
    }

    [Fact]
    public void Balance_view_requests_the_balance_once_when_signed_out()
    {
        Render<CascadingAuthenticationState>(p => p.AddChildContent<BalanceView>());

        // The fixed wait gives any repeated requests time to happen before the test asserts that
        // exactly one was sent.
        Thread.Sleep(500);
        Assert.Single(Requests, "/wallet/getbalance");
    }

    [Fact]
    public async Task Dark_mode_switch_changes_the_theme_and_an_open_chart_follows()
    {
        await SignIn(2002, "Bob");
        await AddBot(Http, 777);
        var app = Open("/MyBots");
        app.WaitForAssertion(() => app.FindAll(".mud-expand-panel-header").Single(h => h.TextContent.Contains("Ads per day")).Click());
        // The chart's style carries a theme-dependent colour: #212121 in light mode and #f5f5f5
        // after switching.
        app.WaitForAssertion(() => Assert.Contains("#212121", app.Find(".apex-chart").GetAttribute("style")));

        Click(() => app.Find("button[title='Dark mode']"));
        try
        {
            app.WaitForAssertion(() => Assert.True(app.FindComponent<MudBlazor.MudThemeProvider>().Instance.IsDarkMode));
            app.WaitForAssertion(() => Assert.Contains("#f5f5f5", app.Find(".apex-chart").GetAttribute("style")));
        }
        finally
        {
            // Switching back in finally runs even when an assertion fails, because the static
            // IsDarkModeStatic flag checked below outlives this test.
            Click(() => app.Find("button[title='Dark mode']"));
        }
        Assert.False(Shared.MainLayout.IsDarkModeStatic);
    }

    [Theory]
    [InlineData("/account", ".mud-main-content button.mud-button-filled-error")]
    [InlineData("/support", "button[title='Log out']")]
    public async Task Log_out_button_returns_home_signed_out(string address, string button)
    {
        await SignIn(2002, "Bob");
        var app = Open(address);

        app.WaitForElement(button);
        Click(() => app.Find(button));

        // Both buttons must land on the root address and remove the Log out button.
        app.WaitForAssertion(() => Assert.Equal("http://localhost/", Services.GetRequiredService<NavigationManager>().Uri));
        Assert.False((await State()).User.Identity!.IsAuthenticated);
        app.WaitForAssertion(() => Assert.Empty(app.FindAll("button[title='Log out']")));
    }

    [Fact]
    public async Task A_reload_keeps_the_session_from_the_token_in_local_storage()
    {
        // A token is taken straight from the API, bypassing the widget, and served from
        // localStorage.getItem, so opening /account must rebuild the session as a page reload
        // would.
        var response = await Api.CreateClient().PostAsJsonAsync("usermanagement/SignInWithTelegram", new TelegramUserDto { Id = 2002, FirstName = "Bob" });
        JSInterop.Setup<string>("localStorage.getItem", "authToken").SetResult((await response.Content.ReadFromJsonAsync<TokenDto>())!.Token);

        var app = Open("/account");

        app.WaitForAssertion(() => Assert.Contains("Your turnover", app.Markup));
        Assert.Equal("Bob", (await State()).User.Identity!.Name);
    }
}
