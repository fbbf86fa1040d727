namespace Contracts;

/// <summary>
/// Result of sending a post. Undefined to InReview are the codes the ad API answers to a bot
/// (<c>{"SendPostResult":1}</c>); the rest are the answers of the site's own post actions.
/// </summary>
public enum SendPostResult
{
    Undefined = 0,
    Success = 1,
    RevokedTokenError = 2,
    UserForbiddenError = 3,
    ToManyRequestsError = 4,
    OtherBotApiError = 5,
    OtherError = 6,
    AdLimited = 7,
    NoAds = 8,
    BotIsNotEnabled = 9,
    Banned = 10,
    InReview = 11,
    OK = 12,
    BotBlocked = 13,
    SomeFailed = 14,
    UnknownError = 15
}

public enum PayoutStatus
{
    Pending = 0,
    Completed = 1
}

/// <summary>
/// A bot's category, set by an administrator. Each member name is also a resource key.
/// </summary>
public enum Category
{
    General = 0,
    Recommendation = 1
}

/// <summary>
/// Why a post change was refused. Each member name is also a resource key.
/// </summary>
public enum NotSuccessExplanation
{
    Success = 0,
    TooShortInterval = 1
}
