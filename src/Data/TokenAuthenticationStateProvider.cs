using System.Security.Claims;
using System.Text;
using System.Text.Json;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Authorization;

namespace TgAdNetwork.Data;

/// <summary>
/// The signed-in user, read from the API's token kept in local storage: its <c>name</c> and
/// <c>role</c> claims give the user's name and roles. Without a token the user is anonymous.
/// </summary>
public class TokenAuthenticationStateProvider : AuthenticationStateProvider
{
    public const string TokenKey = "authToken";

    private readonly ILocalStorageService _localStorage;
    private string _token;
    private bool _tokenRead;

    public TokenAuthenticationStateProvider(ILocalStorageService localStorage)
    {
        _localStorage = localStorage;
    }

    /// <summary>
    /// The stored token, read from local storage once and then kept.
    /// </summary>
    public async Task<string> GetTokenAsync()
    {
        if (!_tokenRead)
        {
            _token = await _localStorage.GetItemAsStringAsync(TokenKey);
            _tokenRead = true;
        }
        return _token;
    }

    public override async Task<AuthenticationState> GetAuthenticationStateAsync()
        => new AuthenticationState(BuildUser(await GetTokenAsync()));

    /// <summary>
    /// Stores the token, or removes it when null, and tells the app the user has changed.
    /// </summary>
    public async Task SetTokenAsync(string token)
    {
        if (string.IsNullOrEmpty(token))
            await _localStorage.RemoveItemAsync(TokenKey);
        else
            await _localStorage.SetItemAsStringAsync(TokenKey, token);

        _token = token;
        _tokenRead = true;
        NotifyAuthenticationStateChanged(Task.FromResult(new AuthenticationState(BuildUser(token))));
    }

    /// <summary>
    /// Reads the claims from the token's payload, the middle of its three dot-separated parts; a
    /// token that can't be read gives the anonymous user.
    /// </summary>
    public static ClaimsPrincipal BuildUser(string token)
    {
        var parts = token?.Split('.');
        if (parts is not { Length: 3 })
            return new ClaimsPrincipal(new ClaimsIdentity());

        try
        {
            var payload = parts[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            using var json = JsonDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));

            var claims = new List<Claim>();
            foreach (var property in json.RootElement.EnumerateObject())
            {
                if (property.Value.ValueKind == JsonValueKind.Array)
                    claims.AddRange(property.Value.EnumerateArray().Select(value => new Claim(property.Name, value.ToString())));
                else
                    claims.Add(new Claim(property.Name, property.Value.ToString()));
            }
            return new ClaimsPrincipal(new ClaimsIdentity(claims, "jwt", "name", "role"));
        }
        catch (Exception)
        {
            return new ClaimsPrincipal(new ClaimsIdentity());
        }
    }
}
