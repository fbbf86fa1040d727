/*
 * Tests the redirect-link form at /redirect-urls by reading user 2002's RedirectLinks straight
 * from the API's Store service, not from the UI. AddLink opens the page, types into the first text
 * field and clicks the Add button. Each test then checks the field's value, the recorded requests
 * and the stored list.
 */
using AdNetworkApi;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Xunit;

namespace TgAdNetwork.Tests;

public class RedirectLinksTests : AppTestContext
{
    private List<string> StoredLinks => Api.Services.GetRequiredService<Store>().Users[2002].RedirectLinks;

    private IRenderedComponent<App> AddLink(string link)
    {
        var page = Open("/redirect-urls");
        page.WaitForComponent<MudTextField<string>>().Find("input").Change(link);
        // Single throws if no button, or more than one button, contains "Add", so a second such
        // button would break every test here.
        Click(() => page.FindAll("button").Single(b => b.TextContent.Contains("Add")));
        return page;
    }

    private static string FieldValue(IRenderedComponent<App> page) => page.FindComponent<MudTextField<string>>().Instance.Value;

    [Fact]
    public async Task Added_link_is_stored_and_the_field_cleared()
    {
        await SignIn(2002, "Bob");

        var page = AddLink("https://example.com/offer");

        page.WaitForAssertion(() => Assert.Equal("", FieldValue(page)));
        Assert.Equal(new[] { "https://example.com/offer" }, StoredLinks);
    }

    [Theory]
    [InlineData("not a link", true)]
    [InlineData("   ", false)]
    public async Task Malformed_link_keeps_the_text_and_a_blank_one_sends_nothing(string link, bool sent)
    {
        await SignIn(2002, "Bob");

        var page = AddLink(link);

        // Malformed text is still posted to AddRedirectLink but is stored nowhere. Whitespace is
        // never posted, and in both cases the field keeps the typed text.
        page.WaitForAssertion(() => Assert.Equal(sent, Requests.Contains("/usermanagement/AddRedirectLink")));
        page.WaitForAssertion(() => Assert.Equal(link, FieldValue(page)));
        Assert.Empty(StoredLinks);
    }
}
