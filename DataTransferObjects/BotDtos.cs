using Contracts;

namespace DataTransferObjects;

public class BotDto
{
    public long Id { get; set; }
    public string BotNetApiAccessToken { get; set; }
    public int IntervalMinutesForUser { get; set; }
    public string Name { get; set; }
    public string Username { get; set; }
    public string BotDescription { get; set; }
    /// <summary>
    /// File name of the bot's avatar under <c>botpics/</c> on the API host.
    /// </summary>
    public string BotPic { get; set; }
    public long TotalShows { get; set; }
    public long FailedCount { get; set; }
    public bool IsRestricted { get; set; }
    public Category Category { get; set; }
}

public class BotTokenDto
{
    public long BotId { get; set; }
    public string BotToken { get; set; }
}

/// <summary>
/// A bot that showed one of the user's posts, as listed in the post's settings and among the
/// user's favourite bots.
/// </summary>
public class BotShowedMyPostDto
{
    public long BotId { get; set; }
    public long PostId { get; set; }
    public bool IsFavourite { get; set; }
    public bool IsExcepted { get; set; }
    public string BotName { get; set; }
    public string BotUsername { get; set; }
    public string BotPic { get; set; }
    public Category Category { get; set; }
    public long Views { get; set; }
}

/// <summary>
/// A post's content banned from, or allowed back on, one bot. The post is named by PostId or by
/// the ShowId of one of its shows.
/// </summary>
public class BanPostContentFromBotDto
{
    public long PostId { get; set; }
    public long BotId { get; set; }
    public long ShowId { get; set; }
    public string ForUsername { get; set; }
    public string PostText { get; set; }
    public string PostLink { get; set; }
    public string PostButton { get; set; }
    public bool Banned { get; set; }
}
