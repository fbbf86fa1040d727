// Stand-in for the ad network's backend: the sign-in tokens it hands out.
using System.Security.Claims;
using DataTransferObjects;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace AdNetworkApi;

/// <summary>
/// Signs the tokens that sign-in returns: the user's Telegram id as <c>sub</c>, the name as
/// <c>name</c>, and the role <c>Admin</c> for the ids in the AdminTelegramIds setting.
/// </summary>
public class Tokens(SecurityKey signingKey, IReadOnlySet<long> adminTelegramIds)
{
    public string Create(User user)
    {
        var claims = new Dictionary<string, object>
        {
            ["sub"] = user.TelegramId.ToString(),
            ["name"] = user.Name
        };
        if (adminTelegramIds.Contains(user.TelegramId))
            claims["role"] = "Admin";

        return new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
        {
            Claims = claims,
            SigningCredentials = new SigningCredentials(signingKey, SecurityAlgorithms.HmacSha256)
        });
    }
}

public static class CurrentUserExtensions
{
    /// <summary>
    /// The signed-in user. A valid token whose user the in-memory state no longer holds (the
    /// stand-in was restarted) brings the user back from its claims.
    /// </summary>
    public static User CurrentUser(this ClaimsPrincipal principal, Store store)
    {
        var telegramId = long.Parse(principal.FindFirstValue("sub")!);
        if (!store.Users.TryGetValue(telegramId, out var user))
            store.Users[telegramId] = user = new User { TelegramId = telegramId, Name = principal.FindFirstValue("name") };
        return user;
    }
}
