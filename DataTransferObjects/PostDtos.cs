using Contracts;

namespace DataTransferObjects;

public class PostDto
{
    public long Id { get; set; }
    public string Text { get; set; }
    public string ButtonText { get; set; }
    public string Link { get; set; }
    public long TotalShows { get; set; }
    /// <summary>
    /// 0 means no limit.
    /// </summary>
    public int Limit { get; set; }
    public bool Enabled { get; set; }
    /// <summary>
    /// Extra rate in hundredths: 150 is 1.5.
    /// </summary>
    public int ExtraRate { get; set; }
    public List<string> ExcludedLanguages { get; set; } = new();
    public int ExceptedUsersCount { get; set; }
    public bool DorlaFenPromoChannelPublished { get; set; }
    public DateTimeOffset? UtcScheduleFrom { get; set; }
    public DateTimeOffset? UtcScheduleTill { get; set; }
    public NotSuccessExplanation NotSuccessExplanation { get; set; }
}

public class ScheduleDto
{
    public long PostId { get; set; }
    public DateTimeOffset UtcScheduleFrom { get; set; }
    public DateTimeOffset UtcScheduleTill { get; set; }
}

public class ExceptUsersDto
{
    public long PostId { get; set; }
    public List<long> ExceptedUsers { get; set; } = new();
}

public class TagDto
{
    public string Tag { get; set; }
    public int Count { get; set; }
}

public class ShowDto
{
    public long Id { get; set; }
    public string Language { get; set; }
    public string BotUsername { get; set; }
    /// <summary>
    /// UTC.
    /// </summary>
    public DateTime DateShowed { get; set; }
    public string PostText { get; set; }
    public string PostLink { get; set; }
    public string ButtonText { get; set; }
    public string ShowedToUserName { get; set; }
    public string ShowedToUserUsername { get; set; }
    /// <summary>
    /// Username of the advertiser whose post was shown.
    /// </summary>
    public string ForUsername { get; set; }
    public bool PostContentBannedFromBot { get; set; }
}

/// <summary>
/// Shows on one day.
/// </summary>
public class ChartDto
{
    public int Year { get; set; }
    public int Month { get; set; }
    public int Day { get; set; }
    public int Count { get; set; }
}

/// <summary>
/// One page of a list; CurrentPageIndex counts from 0.
/// </summary>
public class PagenableDto<T>
{
    public List<T> Items { get; set; } = new();
    public int CurrentPageIndex { get; set; }
    public int TotalPagesCount { get; set; }
    public int TotalItemsCount { get; set; }
}

/// <summary>
/// One day of the user's money: publications earned by the user's bots and spent on the user's
/// posts.
/// </summary>
public class IncomesExpensesDto
{
    public int Year { get; set; }
    public int Month { get; set; }
    public int Day { get; set; }
    public double Incomes { get; set; }
    public double Expenses { get; set; }
}
