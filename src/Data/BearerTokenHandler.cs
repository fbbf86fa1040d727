/*
 * Puts the signed-in user's token on each outgoing API request and then hands the request to the
 * next handler. The token comes from the shared TokenAuthenticationStateProvider, which reads
 * local storage on first use and keeps the value after that.
 */
using System.Net.Http.Headers;

namespace TgAdNetwork.Data;

/// <summary>
/// Adds <c>Authorization: Bearer &lt;token&gt;</c> to every API call while a user is signed in.
/// </summary>
public class BearerTokenHandler : DelegatingHandler
{
    private readonly TokenAuthenticationStateProvider _authenticationStateProvider;

    public BearerTokenHandler(TokenAuthenticationStateProvider authenticationStateProvider)
    {
        _authenticationStateProvider = authenticationStateProvider;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var token = await _authenticationStateProvider.GetTokenAsync();
        // With no token, the request goes out without a bearer header.
        if (!string.IsNullOrEmpty(token))
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

        return await base.SendAsync(request, cancellationToken);
    }
}
