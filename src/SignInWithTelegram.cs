using DataTransferObjects;
using TgAdNetwork.Data;

namespace TgAdNetwork;

/// <summary>
/// Signs the user in with the user the Telegram login widget hands back, and out again.
/// </summary>
public class SignInWithTelegram
{
    private readonly HttpClient _httpClient;
    private readonly TokenAuthenticationStateProvider _authenticationStateProvider;

    public SignInWithTelegram(HttpClient httpClient, TokenAuthenticationStateProvider authenticationStateProvider)
    {
        _httpClient = httpClient;
        _authenticationStateProvider = authenticationStateProvider;
    }

    /// <summary>
    /// Called by the widget's data-onauth callback: the API checks the user and answers with the
    /// token that is kept from then on. A refused sign-in leaves the user signed out.
    /// </summary>
    [JSInvokable]
    public async Task OnTelegramAuth(TelegramUserDto user)
    {
        var response = await _httpClient.PostAsJsonAsync("usermanagement/SignInWithTelegram", user);
        if (!response.IsSuccessStatusCode)
            return;

        var token = await response.Content.ReadFromJsonAsync<TokenDto>();
        await _authenticationStateProvider.SetTokenAsync(token.Token);
    }

    public Task LogOut() => _authenticationStateProvider.SetTokenAsync(null);
}
