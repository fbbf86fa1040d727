// Stand-in for the ad network's backend: its state, kept in memory. It starts empty and holds only
// what the client and the bots have posted to it.
using System.Text.RegularExpressions;
using Contracts;
using DataTransferObjects;

namespace AdNetworkApi;

public class User
{
    public long TelegramId { get; set; }
    public string Name { get; set; }
    public string Username { get; set; }
    public string PhotoUrl { get; set; }
    public decimal Balance { get; set; }
    public decimal Earned { get; set; }
    public decimal Spent { get; set; }
    public List<DepositDto> Deposits { get; } = new();
    public HashSet<long> FavouriteBotIds { get; } = new();
    public List<string> RedirectLinks { get; } = new();
}

public class Bot
{
    public long Id { get; set; }
    public long OwnerId { get; set; }
    public string Token { get; set; }
    public string AccessToken { get; set; }
    public int IntervalMinutesForUser { get; set; } = 10;
    public bool IsRestricted { get; set; }
    public Category Category { get; set; }
    public long FailedCount { get; set; }
    public HashSet<long> BannedPostIds { get; } = new();
    public string Username => $"bot{Id}_bot";
    public string Name => $"Bot {Id}";
}

public class Post
{
    public long Id { get; set; }
    public long OwnerId { get; set; }
    public string Text { get; set; }
    public string ButtonText { get; set; }
    public string Link { get; set; }
    public int Limit { get; set; }
    public int ExtraRate { get; set; }
    public List<string> ExcludedLanguages { get; set; } = new();
    public HashSet<long> ExceptedUsers { get; } = new();
    public HashSet<long> ExceptedBotIds { get; } = new();
    public bool Published { get; set; }
    public DateTimeOffset? ScheduleFrom { get; set; }
    public DateTimeOffset? ScheduleTill { get; set; }
}

public class Show
{
    public long Id { get; set; }
    public long BotId { get; set; }
    public long PostId { get; set; }
    public long ChatId { get; set; }
    public string Language { get; set; }
    public string ReaderName { get; set; }
    public string ReaderUsername { get; set; }
    public DateTime Date { get; set; }
    /// <summary>
    /// Publications charged to the advertiser and credited to the bot's owner.
    /// </summary>
    public decimal Charged { get; set; }
    public decimal Earned { get; set; }
}

public class PayoutRequest
{
    public long Id { get; set; }
    public long UserId { get; set; }
    public decimal Publications { get; set; }
    public double ToBePaid { get; set; }
    public string UsdtWallet { get; set; }
    public PayoutStatus Status { get; set; }
    public DateTime Created { get; set; }
}

/// <summary>
/// What a bot sends to ad/SendPost. The network reads the reader's language and name from
/// Telegram; the stand-in, which can't reach Telegram, takes them from the request when given.
/// </summary>
public class SendPostRequest
{
    public long SendToChatId { get; set; }
    public string LanguageCode { get; set; }
    public string FirstName { get; set; }
    public string Username { get; set; }
}

public class Store
{
    public const int PublishToChannelShows = 15000;

    private static readonly Regex TelegramToken = new(@"^(\d+):[A-Za-z0-9_-]{35}$");
    private static readonly Regex HashTag = new(@"#\w+");

    private long _lastId;

    public object Lock { get; } = new();
    public Dictionary<long, User> Users { get; } = new();
    public Dictionary<long, Bot> Bots { get; } = new();
    public Dictionary<long, Post> Posts { get; } = new();
    public List<Show> Shows { get; } = new();
    public List<PayoutRequest> PayoutRequests { get; } = new();

    /// <summary>
    /// Dollars per 1,000 publications.
    /// </summary>
    public double Rate { get; init; } = 1.5;
    /// <summary>
    /// Publications a bot's owner earns for a placement at the base price.
    /// </summary>
    public decimal SellRate { get; init; } = 0.7m;
    /// <summary>
    /// Publications a placement of one's own post on one's own bot costs at the base price.
    /// </summary>
    public decimal OwnRate { get; init; } = 0.3m;

    public long NextId() => ++_lastId;

    public static string NewAccessToken() => Convert.ToHexString(Guid.NewGuid().ToByteArray()).ToLowerInvariant();

    /// <summary>
    /// The bot id of a token of Telegram's form <c>&lt;digits&gt;:&lt;35 characters&gt;</c>, or null.
    /// </summary>
    public static long? BotIdFromToken(string token)
    {
        var match = TelegramToken.Match(token?.Trim() ?? "");
        return match.Success && long.TryParse(match.Groups[1].Value, out var id) ? id : null;
    }

    public static IEnumerable<string> Tags(string text) => HashTag.Matches(text ?? "").Select(m => m.Value).Distinct();

    /// <summary>
    /// The rule of the post form: visible text of 1-160 characters in at most 7 lines, a button
    /// text of 1-36 characters and an http(s) link.
    /// </summary>
    public static bool IsValidPost(PostDto post)
        => !string.IsNullOrWhiteSpace(post.Text)
           && post.Text.GetPostTextLengthWithoutMarkdown() <= 160
           && post.Text.Split('\n').Length <= 7
           && !string.IsNullOrWhiteSpace(post.ButtonText) && post.ButtonText.Length <= 36
           && IsHttpLink(post.Link);

    public static bool IsHttpLink(string link)
        => Uri.TryCreate(link, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) && uri.Host.Contains('.');

    public long TotalShows(Post post) => Shows.Count(s => s.PostId == post.Id);

    public static bool Enabled(Post post, long totalShows) => post.Limit == 0 || totalShows < post.Limit;

    /// <summary>
    /// A placement costs 1 publication, raised by the post's extra rate; on the advertiser's own
    /// bot it costs OwnRate instead and earns nothing. The bot's owner earns SellRate, raised the
    /// same way.
    /// </summary>
    public (decimal Charged, decimal Earned) Price(Post post, Bot bot)
    {
        var factor = 1 + post.ExtraRate / 100m;
        return post.OwnerId == bot.OwnerId ? (OwnRate * factor, 0) : (factor, SellRate * factor);
    }

    /// <summary>
    /// Whether the schedule, if any, lets the post be shown at this time of day (UTC); a schedule
    /// whose end is before its start runs over midnight.
    /// </summary>
    public static bool InSchedule(Post post, DateTime utcNow)
    {
        if (post.ScheduleFrom == null || post.ScheduleTill == null)
            return true;
        var now = utcNow.TimeOfDay;
        var from = post.ScheduleFrom.Value.UtcDateTime.TimeOfDay;
        var till = post.ScheduleTill.Value.UtcDateTime.TimeOfDay;
        return from < till ? now >= from && now < till : now >= from || now < till;
    }

    /// <summary>
    /// Shows one eligible post to the chat through the bot: records the show, charges the
    /// advertiser and credits the bot's owner. Posts with a higher extra rate go first, then
    /// those shown least.
    /// </summary>
    public SendPostResult SendPost(Bot bot, SendPostRequest request, DateTime utcNow)
    {
        if (bot.IsRestricted)
            return SendPostResult.BotIsNotEnabled;

        var lastShow = Shows.LastOrDefault(s => s.BotId == bot.Id && s.ChatId == request.SendToChatId);
        if (lastShow != null && utcNow - lastShow.Date < TimeSpan.FromMinutes(bot.IntervalMinutesForUser))
            return SendPostResult.AdLimited;

        var language = request.LanguageCode?.ToLowerInvariant();
        var post = Posts.Values
            .Select(p => (Post: p, Shows: TotalShows(p)))
            .Where(p => Enabled(p.Post, p.Shows)
                        && InSchedule(p.Post, utcNow)
                        && Users[p.Post.OwnerId].Balance >= Price(p.Post, bot).Charged
                        && !p.Post.ExceptedBotIds.Contains(bot.Id)
                        && !bot.BannedPostIds.Contains(p.Post.Id)
                        && !p.Post.ExceptedUsers.Contains(request.SendToChatId)
                        && (language == null || !p.Post.ExcludedLanguages.Contains(language)))
            .OrderByDescending(p => p.Post.ExtraRate).ThenBy(p => p.Shows).ThenBy(p => p.Post.Id)
            .Select(p => p.Post)
            .FirstOrDefault();
        if (post == null)
            return SendPostResult.NoAds;

        var (charged, earned) = Price(post, bot);
        var advertiser = Users[post.OwnerId];
        var owner = Users[bot.OwnerId];
        advertiser.Balance -= charged;
        advertiser.Spent += charged;
        owner.Balance += earned;
        owner.Earned += earned;

        Users.TryGetValue(request.SendToChatId, out var reader);
        Shows.Add(new Show
        {
            Id = NextId(),
            BotId = bot.Id,
            PostId = post.Id,
            ChatId = request.SendToChatId,
            Language = language,
            ReaderName = request.FirstName ?? reader?.Name,
            ReaderUsername = request.Username ?? reader?.Username,
            Date = utcNow,
            Charged = charged,
            Earned = earned
        });
        return SendPostResult.Success;
    }

    /// <summary>
    /// The shows of each of the last <paramref name="days"/> days up to today, oldest first; a day
    /// without shows is there with none.
    /// </summary>
    public static IEnumerable<(DateTime Day, IEnumerable<Show> Shows)> PerDay(IEnumerable<Show> shows, int days, DateTime utcNow)
    {
        var byDay = shows.ToLookup(s => s.Date.Date);
        days = Math.Max(days, 1);
        return Enumerable.Range(0, days)
            .Select(i => utcNow.Date.AddDays(i - days + 1))
            .Select(day => (day, byDay[day]));
    }

    public static PagenableDto<T> Page<T>(IEnumerable<T> items, int count, int pageIndex)
    {
        var list = items.ToList();
        count = Math.Max(count, 1);
        return new PagenableDto<T>
        {
            Items = list.Skip(count * pageIndex).Take(count).ToList(),
            CurrentPageIndex = pageIndex,
            TotalItemsCount = list.Count,
            TotalPagesCount = (list.Count + count - 1) / count
        };
    }

    public UserDto ToDto(User user) => new()
    {
        Id = user.TelegramId,
        TelegramId = user.TelegramId,
        Name = user.Name,
        Username = user.Username,
        PhotoUrl = user.PhotoUrl,
        Earned = (double)user.Earned,
        Spent = (double)user.Spent,
        Rate = (double)SellRate,
        OwnRate = (double)OwnRate,
        Balance = (double)user.Balance,
        LastDeposits = user.Deposits.OrderByDescending(d => d.DateCreated).Take(10).ToList()
    };

    public BotDto ToDto(Bot bot) => new()
    {
        Id = bot.Id,
        BotNetApiAccessToken = bot.AccessToken,
        IntervalMinutesForUser = bot.IntervalMinutesForUser,
        Name = bot.Name,
        Username = bot.Username,
        BotDescription = $"Telegram bot #{bot.Id}",
        BotPic = $"{bot.Id}.svg",
        TotalShows = Shows.Count(s => s.BotId == bot.Id),
        FailedCount = bot.FailedCount,
        IsRestricted = bot.IsRestricted,
        Category = bot.Category
    };

    public PostDto ToDto(Post post)
    {
        var totalShows = TotalShows(post);
        return new PostDto
        {
            Id = post.Id,
            Text = post.Text,
            ButtonText = post.ButtonText,
            Link = post.Link,
            TotalShows = totalShows,
            Limit = post.Limit,
            Enabled = Enabled(post, totalShows),
            ExtraRate = post.ExtraRate,
            ExcludedLanguages = post.ExcludedLanguages.ToList(),
            ExceptedUsersCount = post.ExceptedUsers.Count,
            DorlaFenPromoChannelPublished = post.Published,
            UtcScheduleFrom = post.ScheduleFrom,
            UtcScheduleTill = post.ScheduleTill
        };
    }

    public ShowDto ToDto(Show show)
    {
        var post = Posts[show.PostId];
        return new ShowDto
        {
            Id = show.Id,
            Language = show.Language,
            BotUsername = Bots[show.BotId].Username,
            DateShowed = show.Date,
            PostText = post.Text,
            PostLink = post.Link,
            ButtonText = post.ButtonText,
            ShowedToUserName = show.ReaderName,
            ShowedToUserUsername = show.ReaderUsername,
            ForUsername = Users[post.OwnerId].Username,
            PostContentBannedFromBot = Bots[show.BotId].BannedPostIds.Contains(post.Id)
        };
    }

    public BotShowedMyPostDto ToShowedDto(Bot bot, User user, Post post) => new()
    {
        BotId = bot.Id,
        PostId = post?.Id ?? 0,
        IsFavourite = user.FavouriteBotIds.Contains(bot.Id),
        IsExcepted = post?.ExceptedBotIds.Contains(bot.Id) ?? false,
        BotName = bot.Name,
        BotUsername = bot.Username,
        BotPic = $"{bot.Id}.svg",
        Category = bot.Category,
        Views = Shows.Count(s => s.BotId == bot.Id && (post == null ? Posts[s.PostId].OwnerId == user.TelegramId : s.PostId == post.Id))
    };

    public PayoutRequestDto ToDto(PayoutRequest request) => new()
    {
        Id = request.Id,
        PayoutStatus = request.Status,
        Publications = (double)request.Publications,
        ToBePaid = request.ToBePaid,
        UsdtWallet = request.UsdtWallet,
        DateCreated = request.Created
    };
}
