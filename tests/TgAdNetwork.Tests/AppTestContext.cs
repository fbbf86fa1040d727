using System.Net.Http.Headers;
using System.Net.Http.Json;
using Bunit;
using DataTransferObjects;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TgAdNetwork.Tests;

/// <summary>
/// The stand-in API, hosted in process with fresh state; Telegram id 1001 is an admin.
/// </summary>
public sealed class StandInApi : WebApplicationFactory<Program>
{
    public const long AdminId = 1001;

    protected override void ConfigureWebHost(IWebHostBuilder builder)
        => builder.UseSetting("AdminTelegramIds", AdminId.ToString());
}

public sealed class RequestLog(List<string> requests) : DelegatingHandler
{
    /// <summary>
    /// When it gives a response, that response answers the request in the API's place, as a
    /// failing server would.
    /// </summary>
    public Func<HttpRequestMessage, HttpResponseMessage> Answer { get; set; }

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        lock (requests)
            requests.Add(request.RequestUri!.PathAndQuery);
        return Answer?.Invoke(request) is { } answer ? Task.FromResult(answer) : base.SendAsync(request, cancellationToken);
    }
}

/// <summary>
/// Renders the client's components with the services Program.cs registers, calling the stand-in
/// API in process.
/// </summary>
public abstract class AppTestContext : BunitContext, IDisposable
{
    protected StandInApi Api { get; } = new();

    /// <summary>
    /// The paths and queries of the client's API calls, in order.
    /// </summary>
    protected List<string> Requests { get; } = new();

    /// <summary>
    /// The handler that logs the client's API calls; its Answer stands in for a failing server.
    /// </summary>
    protected RequestLog Log { get; }

    protected AppTestContext()
    {
        Log = new RequestLog(Requests) { InnerHandler = Api.Server.CreateHandler() };
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        JSInterop.Mode = JSRuntimeMode.Loose;
        // bUnit's placeholders give way to the app's own authorization.
        Services.RemoveAll<IAuthorizationService>();
        Services.RemoveAll<IAuthorizationPolicyProvider>();
        Services.AddTgAdNetwork(new Uri("http://localhost/"), Log);
        Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["TelegramWidgetAddress"] = "http://localhost/telegram-widget.js",
            ["TelegramBotName"] = "TestBot"
        }).Build());
    }

    /// <summary>
    /// Signs in as the widget would, through the client's SignInWithTelegram.
    /// </summary>
    protected Task SignIn(long telegramId, string name = "Ann", string username = "ann")
        => Services.GetRequiredService<SignInWithTelegram>().OnTelegramAuth(new TelegramUserDto { Id = telegramId, FirstName = name, Username = username });

    /// <summary>
    /// The API as the signed-in user calls it.
    /// </summary>
    protected HttpClient Http => Services.GetRequiredService<HttpClient>();

    /// <summary>
    /// Renders the whole app at the address, as the browser would open it.
    /// </summary>
    protected IRenderedComponent<App> Open(string address)
    {
        Services.GetRequiredService<NavigationManager>().NavigateTo(address);
        return Render<App>();
    }

    /// <summary>
    /// Clicks the element; a render between finding and clicking it retires its handler, so then
    /// it is found again.
    /// </summary>
    protected static void Click(Func<AngleSharp.Dom.IElement> find)
    {
        for (var attempt = 0; ; attempt++)
        {
            try
            {
                find().Click();
                return;
            }
            catch (Bunit.Rendering.UnknownEventHandlerIdException) when (attempt < 50)
            {
                Thread.Sleep(20);
            }
        }
    }

    /// <summary>
    /// The API as another user calls it, signed in through the stand-in.
    /// </summary>
    protected async Task<HttpClient> ApiAs(long telegramId, string name)
    {
        var http = Api.CreateClient();
        var response = await http.PostAsJsonAsync("usermanagement/SignInWithTelegram", new TelegramUserDto { Id = telegramId, FirstName = name, Username = name.ToLowerInvariant() });
        var token = (await response.Content.ReadFromJsonAsync<TokenDto>())!.Token;
        http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return http;
    }

    /// <summary>
    /// An advertiser with funds and one post, through the API: the admin, "Ann".
    /// </summary>
    protected async Task<PostDto> Advertise(string text = "Learn *Go* in 30 days #courses", int funds = 1000)
    {
        var ann = await ApiAs(StandInApi.AdminId, "Ann");
        await ann.PostAsJsonAsync("admin/AddFunds", new PayDto { UserTelegramId = StandInApi.AdminId, PurchaseAmount = funds });
        var response = await ann.PostAsJsonAsync("postmanagement/AddPost", new PostDto { Text = text, ButtonText = "Start", Link = "https://example.com/go" });
        return (await response.Content.ReadFromJsonAsync<PostDto>())!;
    }

    protected static string TelegramToken(long botId) => $"{botId}:{new string('A', 35)}";

    protected static async Task<BotDto> AddBot(HttpClient http, long botId)
    {
        var response = await http.PostAsJsonAsync("botmanagement/addbot", new BotTokenDto { BotToken = TelegramToken(botId) });
        return (await response.Content.ReadFromJsonAsync<BotDto>())!;
    }

    /// <summary>
    /// What a bot of the user sends to the ad API: one show to the chat.
    /// </summary>
    protected async Task<int> SendPost(string botAccessToken, long chatId, string languageCode = null)
    {
        using var bot = Api.CreateClient();
        bot.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", botAccessToken);
        var response = await bot.PostAsJsonAsync("ad/SendPost", new { SendToChatId = chatId, LanguageCode = languageCode });
        return (await response.Content.ReadFromJsonAsync<Dictionary<string, int>>())["SendPostResult"];
    }

    /// <summary>
    /// MudBlazor's services are disposed asynchronously only.
    /// </summary>
    void IDisposable.Dispose()
    {
        DisposeAsync().AsTask().GetAwaiter().GetResult();
        Api.Dispose();
    }
}
