using System.Text.Json.Serialization;
using Contracts;

namespace DataTransferObjects;

public class UserDto
{
    public long Id { get; set; }
    public long TelegramId { get; set; }
    public string Name { get; set; }
    public string Username { get; set; }
    public string PhotoUrl { get; set; }
    /// <summary>
    /// Publications earned by the user's bots.
    /// </summary>
    public double Earned { get; set; }
    /// <summary>
    /// Publications spent on the user's posts.
    /// </summary>
    public double Spent { get; set; }
    /// <summary>
    /// Publications the user's bots earn for one placement they show.
    /// </summary>
    public double Rate { get; set; }
    /// <summary>
    /// Publications charged for one placement of the user's own post on the user's own bot.
    /// </summary>
    public double OwnRate { get; set; }
    public double Balance { get; set; }
    public List<DepositDto> LastDeposits { get; set; } = new();
}

public class DepositDto
{
    public double Amount { get; set; }
    public string DepositReason { get; set; }
    /// <summary>
    /// UTC.
    /// </summary>
    public DateTime DateCreated { get; set; }
}

/// <summary>
/// Balance in publications.
/// </summary>
public class BalanceDto
{
    public double Balance { get; set; }
}

/// <summary>
/// Funds added by an administrator, in publications.
/// </summary>
public class PayDto
{
    public long UserTelegramId { get; set; }
    public int PurchaseAmount { get; set; }
}

public class PayoutRequestDto
{
    public long Id { get; set; }
    public PayoutStatus PayoutStatus { get; set; }
    /// <summary>
    /// The publications paid out.
    /// </summary>
    public double Publications { get; set; }
    /// <summary>
    /// Dollars.
    /// </summary>
    public double ToBePaid { get; set; }
    public string UsdtWallet { get; set; }
    /// <summary>
    /// UTC.
    /// </summary>
    public DateTime DateCreated { get; set; }
}

/// <summary>
/// The user the Telegram login widget hands to the page, in the widget's own field names.
/// </summary>
public class TelegramUserDto
{
    [JsonPropertyName("id")] public long Id { get; set; }
    [JsonPropertyName("first_name")] public string FirstName { get; set; }
    [JsonPropertyName("username")] public string Username { get; set; }
    [JsonPropertyName("photo_url")] public string PhotoUrl { get; set; }
    [JsonPropertyName("auth_date")] public long AuthDate { get; set; }
    [JsonPropertyName("hash")] public string Hash { get; set; }
}

public class TokenDto
{
    public string Token { get; set; }
}

/// <summary>
/// The payment provider's page where the user pays a top-up.
/// </summary>
public class TopUpLinkDto
{
    public string Link { get; set; }
}
