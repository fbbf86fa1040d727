/*
 * Renders each public address through the app and checks that an expected English string reaches
 * the user. The string may appear in the main content area, or it may be the first argument of an
 * updateMetaTags JavaScript call, which covers pages whose body is not localized.
 */
using Bunit;
using Xunit;

namespace TgAdNetwork.Tests;

public class PublicPagesTests : AppTestContext
{
    /// <summary>
    /// The page's localized text shows in its content, or, for the pages whose body is not
    /// localized, goes to the page's meta description.
    /// </summary>
    [Theory]
    [InlineData("/terms-of-use", "Terms of use")]
    [InlineData("/privacy-policy", "Privacy policy")]
    [InlineData("/support", "Write to us on Telegram")]
    [InlineData("/postrules", "The link must lead to the page or chat the post describes.")]
    [InlineData("/botrules", "Shows to bots, fake accounts or users who didn't use the bot are not paid")]
    [InlineData("/", "Press Test to receive the post in your own Telegram chat")]
    [InlineData("/postinstructions", "Press Test to receive the post in your own Telegram chat")]
    [InlineData("/botinstructions", "paste the token @BotFather gave your bot")]
    [InlineData("/effective-ads-on-telegram", "Bot users are active")]
    [InlineData("/no-such-page", "The page you are looking for doesn't exist or has moved.")]
    public void Public_page_shows_its_localized_text(string address, string text)
    {
        var app = Open(address);

        // The check is retried until it passes or times out, because the text can arrive only
        // after asynchronous rendering. An unknown address is expected to show the not-found text.
        app.WaitForAssertion(() => Assert.True(
            app.Find(".mud-main-content").TextContent.Contains(text)
            || JSInterop.Invocations["updateMetaTags"].Any(call => call.Arguments[0] as string == text),
            $"'{text}' is not shown on {address}"));
    }
}
