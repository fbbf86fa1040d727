// Stand-in for the ad network's backend API: its endpoints, computed from the state in Store.
using System.Security.Claims;
using Contracts;
using DataTransferObjects;
using DataTransferObjects.AdModels;

namespace AdNetworkApi;

public static class Endpoints
{
    /// <summary>
    /// Creates or updates the user the Telegram login widget handed to the client. The stand-in
    /// widget can't sign the user, so its hash is not checked.
    /// </summary>
    public static void MapSignIn(this WebApplication app)
    {
        app.MapPost("usermanagement/SignInWithTelegram", (TelegramUserDto telegramUser, Store store, Tokens tokens) =>
        {
            if (telegramUser.Id <= 0 || string.IsNullOrWhiteSpace(telegramUser.FirstName))
                return Results.BadRequest();
            lock (store.Lock)
            {
                if (!store.Users.TryGetValue(telegramUser.Id, out var user))
                    store.Users[telegramUser.Id] = user = new User { TelegramId = telegramUser.Id };
                user.Name = telegramUser.FirstName.Trim();
                user.Username = telegramUser.Username;
                user.PhotoUrl = telegramUser.PhotoUrl;
                return Results.Ok(new TokenDto { Token = tokens.Create(user) });
            }
        });

        var users = app.MapGroup("usermanagement").RequireAuthorization();
        users.MapGet("getme", (ClaimsPrincipal principal, Store store) =>
        {
            lock (store.Lock)
                return Results.Ok(store.ToDto(principal.CurrentUser(store)));
        });
        users.MapPost("AddRedirectLink", (RedirectLinkDto link, ClaimsPrincipal principal, Store store) =>
        {
            if (!Store.IsHttpLink(link.SourceLink?.Trim()))
                return Results.BadRequest();
            lock (store.Lock)
                principal.CurrentUser(store).RedirectLinks.Add(link.SourceLink.Trim());
            return Results.Ok();
        });
    }

    public static void MapBotManagement(this WebApplication app)
    {
        var bots = app.MapGroup("botmanagement").RequireAuthorization();

        bots.MapPost("addbot", (BotTokenDto dto, ClaimsPrincipal principal, Store store) =>
        {
            var id = Store.BotIdFromToken(dto.BotToken);
            if (id == null)
                return Results.BadRequest();
            lock (store.Lock)
            {
                var user = principal.CurrentUser(store);
                if (store.Bots.TryGetValue(id.Value, out var bot) && bot.OwnerId != user.TelegramId)
                    return Results.BadRequest();
                bot ??= store.Bots[id.Value] = new Bot { Id = id.Value, OwnerId = user.TelegramId, AccessToken = Store.NewAccessToken() };
                bot.Token = dto.BotToken.Trim();
                return Results.Ok(store.ToDto(bot));
            }
        });
        bots.MapGet("getmybots", (ClaimsPrincipal principal, Store store) =>
        {
            lock (store.Lock)
            {
                var user = principal.CurrentUser(store);
                return Results.Ok(store.Bots.Values.Where(b => b.OwnerId == user.TelegramId).Select(store.ToDto).ToList());
            }
        });
        bots.MapGet("GetMyBotInfoV2", (long botId, ClaimsPrincipal principal, Store store) =>
        {
            lock (store.Lock)
                return MyBot(principal, store, botId) is { } bot ? Results.Ok(store.ToDto(bot)) : Results.NotFound();
        });
        bots.MapPost("UpdateToken", (BotTokenDto dto, ClaimsPrincipal principal, Store store) =>
        {
            lock (store.Lock)
            {
                if (MyBot(principal, store, dto.BotId) is not { } bot)
                    return Results.NotFound();
                // A bot keeps its id when its token is changed, and the id leads the token.
                if (Store.BotIdFromToken(dto.BotToken) != bot.Id)
                    return Results.BadRequest();
                bot.Token = dto.BotToken.Trim();
                return Results.Ok(store.ToDto(bot));
            }
        });
        bots.MapPost("UpdateIntervals", (BotDto dto, ClaimsPrincipal principal, Store store) =>
        {
            if (dto.IntervalMinutesForUser is < 3 or > 60)
                return Results.BadRequest();
            lock (store.Lock)
            {
                if (MyBot(principal, store, dto.Id) is not { } bot)
                    return Results.NotFound();
                bot.IntervalMinutesForUser = dto.IntervalMinutesForUser;
                return Results.Ok(store.ToDto(bot));
            }
        });
        bots.MapPost("RegenerateBotNetApiAccessToken", (BotDto dto, ClaimsPrincipal principal, Store store) =>
        {
            lock (store.Lock)
            {
                if (MyBot(principal, store, dto.Id) is not { } bot)
                    return Results.NotFound();
                bot.AccessToken = Store.NewAccessToken();
                return Results.Ok(store.ToDto(bot));
            }
        });
        bots.MapGet("GetShows", (long botId, int count, int pageIndex, ClaimsPrincipal principal, Store store) =>
        {
            lock (store.Lock)
            {
                if (MyBot(principal, store, botId) is not { } bot)
                    return Results.NotFound();
                var shows = store.Shows.Where(s => s.BotId == bot.Id).Reverse().Select(store.ToDto);
                return Results.Ok(Store.Page(shows, count, pageIndex));
            }
        });
        bots.MapGet("GetStatistics", (long botId, int getDaysCount, ClaimsPrincipal principal, Store store) =>
        {
            lock (store.Lock)
            {
                if (MyBot(principal, store, botId) is not { } bot)
                    return Results.NotFound();
                return Results.Ok(Statistics(store.Shows.Where(s => s.BotId == bot.Id), getDaysCount));
            }
        });
        bots.MapGet("GetPostContentExceptions", (long botId, ClaimsPrincipal principal, Store store) =>
        {
            lock (store.Lock)
            {
                if (MyBot(principal, store, botId) is not { } bot)
                    return Results.NotFound();
                return Results.Ok(bot.BannedPostIds.Select(postId => BanDto(store, bot, store.Posts[postId])).ToList());
            }
        });
        bots.MapPost("BanPostContentFromBot", (BanPostContentFromBotDto dto, ClaimsPrincipal principal, Store store) => BanOrUnban(dto, principal, store, true));
        bots.MapPost("UnbanPostContentFromBot", (BanPostContentFromBotDto dto, ClaimsPrincipal principal, Store store) => BanOrUnban(dto, principal, store, false));
        bots.MapPost("AddOrRemoveFavourite", (BotDto dto, ClaimsPrincipal principal, Store store) =>
        {
            lock (store.Lock)
            {
                if (!store.Bots.ContainsKey(dto.Id))
                    return Results.NotFound();
                var favourites = principal.CurrentUser(store).FavouriteBotIds;
                if (!favourites.Remove(dto.Id))
                    favourites.Add(dto.Id);
                return Results.Ok();
            }
        });
        bots.MapGet("GetMyFavourites", (ClaimsPrincipal principal, Store store) =>
        {
            lock (store.Lock)
            {
                var user = principal.CurrentUser(store);
                return Results.Ok(user.FavouriteBotIds.Select(id => store.ToShowedDto(store.Bots[id], user, null)).ToList());
            }
        });
    }

    /// <summary>
    /// The post is named by PostId or, when that is 0, by the ShowId of one of this bot's shows.
    /// </summary>
    private static IResult BanOrUnban(BanPostContentFromBotDto dto, ClaimsPrincipal principal, Store store, bool ban)
    {
        lock (store.Lock)
        {
            if (MyBot(principal, store, dto.BotId) is not { } bot)
                return Results.NotFound();
            var postId = dto.PostId != 0 ? dto.PostId : store.Shows.FirstOrDefault(s => s.Id == dto.ShowId && s.BotId == bot.Id)?.PostId ?? 0;
            if (!store.Posts.TryGetValue(postId, out var post))
                return Results.NotFound();
            if (ban)
                bot.BannedPostIds.Add(post.Id);
            else
                bot.BannedPostIds.Remove(post.Id);
            return Results.Ok(BanDto(store, bot, post));
        }
    }

    private static BanPostContentFromBotDto BanDto(Store store, Bot bot, Post post) => new()
    {
        PostId = post.Id,
        BotId = bot.Id,
        ForUsername = store.Users[post.OwnerId].Username,
        PostText = post.Text,
        PostLink = post.Link,
        PostButton = post.ButtonText,
        Banned = bot.BannedPostIds.Contains(post.Id)
    };

    public static void MapPostManagement(this WebApplication app)
    {
        var posts = app.MapGroup("postmanagement").RequireAuthorization();

        posts.MapPost("TestPost", (PostDto dto) => Results.Ok(Store.IsValidPost(dto) ? SendPostResult.Success : SendPostResult.SomeFailed));
        posts.MapPost("AddPost", (PostDto dto, ClaimsPrincipal principal, Store store) =>
        {
            if (!Store.IsValidPost(dto))
                return Results.BadRequest();
            lock (store.Lock)
            {
                var post = new Post
                {
                    Id = store.NextId(),
                    OwnerId = principal.CurrentUser(store).TelegramId,
                    Text = dto.Text.Trim(),
                    ButtonText = dto.ButtonText.Trim(),
                    Link = dto.Link.Trim()
                };
                store.Posts[post.Id] = post;
                return Results.Ok(store.ToDto(post));
            }
        });
        posts.MapGet("getmyposts", (int count, int pageIndex, bool? isArchived, bool? activeOnly, HttpRequest http, ClaimsPrincipal principal, Store store) =>
        {
            string tag = http.Query["tag"];
            lock (store.Lock)
            {
                var user = principal.CurrentUser(store);
                var mine = store.Posts.Values.Where(p => p.OwnerId == user.TelegramId).Reverse().Select(store.ToDto)
                    .Where(p => isArchived != true || !p.Enabled)
                    .Where(p => activeOnly != true || p.Enabled)
                    .Where(p => string.IsNullOrEmpty(tag) || Store.Tags(p.Text).Contains(tag));
                return Results.Ok(Store.Page(mine, count, pageIndex));
            }
        });
        // The posts that one of the user's favourite bots has shown.
        posts.MapGet("GetMyFavouritePosts", (ClaimsPrincipal principal, Store store) =>
        {
            lock (store.Lock)
            {
                var user = principal.CurrentUser(store);
                var favourite = store.Posts.Values
                    .Where(p => p.OwnerId == user.TelegramId && store.Shows.Any(s => s.PostId == p.Id && user.FavouriteBotIds.Contains(s.BotId)))
                    .Reverse().Select(store.ToDto).ToList();
                return Results.Ok(Store.Page(favourite, Math.Max(favourite.Count, 1), 0));
            }
        });
        posts.MapGet("gettags", (ClaimsPrincipal principal, Store store) =>
        {
            lock (store.Lock)
            {
                var user = principal.CurrentUser(store);
                return Results.Ok(store.Posts.Values.Where(p => p.OwnerId == user.TelegramId)
                    .SelectMany(p => Store.Tags(p.Text))
                    .GroupBy(t => t)
                    .Select(g => new TagDto { Tag = g.Key, Count = g.Count() })
                    .OrderByDescending(t => t.Count).ThenBy(t => t.Tag)
                    .ToList());
            }
        });
        posts.MapGet("getmypost", (long postId, ClaimsPrincipal principal, Store store) =>
        {
            lock (store.Lock)
                return MyPost(principal, store, postId) is { } post ? Results.Ok(store.ToDto(post)) : Results.NotFound();
        });
        posts.MapGet("GetShows", (long postId, int count, int pageIndex, ClaimsPrincipal principal, Store store) =>
        {
            lock (store.Lock)
            {
                if (MyPost(principal, store, postId) is not { } post)
                    return Results.NotFound();
                return Results.Ok(Store.Page(store.Shows.Where(s => s.PostId == post.Id).Reverse().Select(store.ToDto), count, pageIndex));
            }
        });
        posts.MapGet("GetStatistics", (long postId, int getDaysCount, ClaimsPrincipal principal, Store store) =>
        {
            lock (store.Lock)
            {
                if (MyPost(principal, store, postId) is not { } post)
                    return Results.NotFound();
                return Results.Ok(Statistics(store.Shows.Where(s => s.PostId == post.Id), getDaysCount));
            }
        });
        posts.MapGet("GetBotsShowedMyPost", (long postId, ClaimsPrincipal principal, Store store) =>
        {
            lock (store.Lock)
            {
                if (MyPost(principal, store, postId) is not { } post)
                    return Results.NotFound();
                var user = principal.CurrentUser(store);
                return Results.Ok(store.Shows.Where(s => s.PostId == post.Id).Select(s => s.BotId).Distinct()
                    .Select(id => store.ToShowedDto(store.Bots[id], user, post))
                    .OrderByDescending(b => b.Views).ToList());
            }
        });
        posts.MapPost("ExceptBot", (BotShowedMyPostDto dto, ClaimsPrincipal principal, Store store) => ChangePost(principal, store, dto.PostId, post => post.ExceptedBotIds.Add(dto.BotId)));
        posts.MapPost("UnexceptBot", (BotShowedMyPostDto dto, ClaimsPrincipal principal, Store store) => ChangePost(principal, store, dto.PostId, post => post.ExceptedBotIds.Remove(dto.BotId)));
        posts.MapPost("SetLimit", (PostDto dto, ClaimsPrincipal principal, Store store) => ChangePost(principal, store, dto.Id, post => post.Limit = Math.Max(dto.Limit, 0)));
        posts.MapPost("SetExtraRate", (PostDto dto, ClaimsPrincipal principal, Store store) => ChangePost(principal, store, dto.Id, post => post.ExtraRate = Math.Clamp(dto.ExtraRate, 0, 200)));
        posts.MapPost("SetExcludedLanguages", (PostDto dto, ClaimsPrincipal principal, Store store) => ChangePost(principal, store, dto.Id, post => post.ExcludedLanguages = (dto.ExcludedLanguages ?? new()).Distinct().ToList()));
        posts.MapPost("setschedule", (ScheduleDto dto, ClaimsPrincipal principal, Store store) =>
        {
            lock (store.Lock)
            {
                if (MyPost(principal, store, dto.PostId) is not { } post)
                    return Results.NotFound();
                // An interval that starts and ends at the same time of day is empty.
                if (dto.UtcScheduleFrom.UtcDateTime.TimeOfDay == dto.UtcScheduleTill.UtcDateTime.TimeOfDay)
                {
                    var refused = store.ToDto(post);
                    refused.NotSuccessExplanation = NotSuccessExplanation.TooShortInterval;
                    return Results.Ok(refused);
                }
                post.ScheduleFrom = dto.UtcScheduleFrom.ToUniversalTime();
                post.ScheduleTill = dto.UtcScheduleTill.ToUniversalTime();
                return Results.Ok(store.ToDto(post));
            }
        });
        posts.MapPost("AddExceptedUsersFromPost", (ExceptUsersDto dto, ClaimsPrincipal principal, Store store) =>
        {
            lock (store.Lock)
            {
                if (MyPost(principal, store, dto.PostId) is not { } post)
                    return Results.NotFound();
                post.ExceptedUsers.UnionWith(dto.ExceptedUsers ?? new());
                return Results.Text(post.ExceptedUsers.Count.ToString());
            }
        });
        posts.MapPost("PublishToChannel", (PostDto dto, ClaimsPrincipal principal, Store store) =>
        {
            lock (store.Lock)
            {
                if (MyPost(principal, store, dto.Id) is not { } post)
                    return Results.NotFound();
                if (store.TotalShows(post) < Store.PublishToChannelShows)
                    return Results.Ok(SendPostResult.AdLimited);
                post.Published = true;
                return Results.Ok(SendPostResult.OK);
            }
        });
    }

    private static IResult ChangePost(ClaimsPrincipal principal, Store store, long postId, Action<Post> change)
    {
        lock (store.Lock)
        {
            if (MyPost(principal, store, postId) is not { } post)
                return Results.NotFound();
            change(post);
            return Results.Ok(store.ToDto(post));
        }
    }

    public static void MapWallet(this WebApplication app)
    {
        var wallet = app.MapGroup("wallet").RequireAuthorization();

        wallet.MapGet("getrate", (Store store) => Results.Ok(store.Rate));
        wallet.MapGet("getbalance", (ClaimsPrincipal principal, Store store) =>
        {
            lock (store.Lock)
                return Results.Ok(new BalanceDto { Balance = (double)principal.CurrentUser(store).Balance });
        });
        wallet.MapGet("GetIncomesExpenses", (int getDaysCount, ClaimsPrincipal principal, Store store) =>
        {
            lock (store.Lock)
            {
                var userId = principal.CurrentUser(store).TelegramId;
                var shows = store.Shows.Where(s => store.Bots[s.BotId].OwnerId == userId || store.Posts[s.PostId].OwnerId == userId);
                return Results.Ok(Store.PerDay(shows, getDaysCount, DateTime.UtcNow).Select(d => new IncomesExpensesDto
                {
                    Year = d.Day.Year,
                    Month = d.Day.Month,
                    Day = d.Day.Day,
                    Incomes = (double)d.Shows.Where(s => store.Bots[s.BotId].OwnerId == userId).Sum(s => s.Earned),
                    Expenses = (double)d.Shows.Where(s => store.Posts[s.PostId].OwnerId == userId).Sum(s => s.Charged)
                }).ToList());
            }
        });
        // Billing stand-in: the link leads to the stand-in's own payment page, which never
        // confirms a payment.
        wallet.MapGet("GetTopUpLink", (string provider, HttpRequest request) =>
            Results.Ok(new TopUpLinkDto { Link = $"{request.Scheme}://{request.Host}/pay/{Uri.EscapeDataString(provider ?? "")}/{Guid.NewGuid():N}" }));
        wallet.MapPost("RequestPayout", (PayoutRequestDto dto, ClaimsPrincipal principal, Store store) =>
        {
            if (dto.Publications <= 0 || string.IsNullOrWhiteSpace(dto.UsdtWallet))
                return Results.BadRequest();
            lock (store.Lock)
            {
                var user = principal.CurrentUser(store);
                var publications = (decimal)dto.Publications;
                if (publications > user.Balance)
                    return Results.BadRequest();
                user.Balance -= publications;
                var payout = new PayoutRequest
                {
                    Id = store.NextId(),
                    UserId = user.TelegramId,
                    Publications = publications,
                    ToBePaid = dto.Publications / 1000d * store.Rate,
                    UsdtWallet = dto.UsdtWallet.Trim(),
                    Status = PayoutStatus.Pending,
                    Created = DateTime.UtcNow
                };
                store.PayoutRequests.Add(payout);
                return Results.Ok(store.ToDto(payout));
            }
        });
        app.MapGet("pay/{provider}/{id}", (string provider) => Results.Content(
            $"<!DOCTYPE html><html><body><h1>Payment stand-in ({System.Net.WebUtility.HtmlEncode(provider)})</h1><p>This page stands in for the payment provider. It never confirms a payment, so no balance is raised.</p></body></html>",
            "text/html"));
    }

    public static void MapAdmin(this WebApplication app)
    {
        var admin = app.MapGroup("admin").RequireAuthorization(policy => policy.RequireRole("Admin"));

        admin.MapGet("GetListOfBots", (Store store) =>
        {
            lock (store.Lock)
                return Results.Ok(store.Bots.Values.Select(store.ToDto).ToList());
        });
        admin.MapPost("UpdateBot", (BotDto dto, Store store) =>
        {
            lock (store.Lock)
            {
                if (!store.Bots.TryGetValue(dto.Id, out var bot))
                    return Results.NotFound();
                bot.Category = dto.Category;
                bot.IsRestricted = dto.IsRestricted;
                return Results.Ok(store.ToDto(bot));
            }
        });
        admin.MapGet("SearchUserByTelegramId", (long telegramId, Store store) =>
        {
            lock (store.Lock)
                return store.Users.TryGetValue(telegramId, out var user) ? Results.Ok(store.ToDto(user)) : Results.NotFound();
        });
        admin.MapPost("AddFunds", (PayDto dto, Store store) =>
        {
            if (dto.PurchaseAmount <= 0)
                return Results.BadRequest();
            lock (store.Lock)
            {
                if (!store.Users.TryGetValue(dto.UserTelegramId, out var user))
                    return Results.NotFound();
                user.Balance += dto.PurchaseAmount;
                user.Deposits.Add(new DepositDto { Amount = dto.PurchaseAmount, DepositReason = "Added by an administrator", DateCreated = DateTime.UtcNow });
                return Results.Ok();
            }
        });
        admin.MapGet("GetTopUsersWithBalances", (Store store) =>
        {
            lock (store.Lock)
                return Results.Ok(store.Users.Values.Where(u => u.Balance > 0).OrderByDescending(u => u.Balance).Take(100).Select(store.ToDto).ToList());
        });
        admin.MapGet("getpendingpayoutrequests", (Store store) =>
        {
            lock (store.Lock)
                return Results.Ok(store.PayoutRequests.Where(p => p.Status == PayoutStatus.Pending).Select(store.ToDto).ToList());
        });
        admin.MapPost("MarkPayoutRequestAsCompleted", (PayoutRequestDto dto, Store store) =>
        {
            lock (store.Lock)
            {
                if (store.PayoutRequests.FirstOrDefault(p => p.Id == dto.Id) is not { } payout)
                    return Results.NotFound();
                payout.Status = dto.PayoutStatus;
                return Results.Ok();
            }
        });
    }

    /// <summary>
    /// The bot-facing API: the bearer is a bot's BotNetApiAccessToken.
    /// </summary>
    public static void MapAdApi(this WebApplication app)
    {
        app.MapPost("ad/SendPost", (SendPostRequest request, HttpRequest http, Store store) =>
        {
            var header = http.Headers.Authorization.ToString();
            var accessToken = header.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : null;
            lock (store.Lock)
            {
                var bot = store.Bots.Values.FirstOrDefault(b => b.AccessToken == accessToken);
                if (bot == null)
                    return Results.Unauthorized();
                // The ad API answers in PascalCase: {"SendPostResult":1}.
                return Results.Json(new { SendPostResult = store.SendPost(bot, request, DateTime.UtcNow) }, new System.Text.Json.JsonSerializerOptions());
            }
        });
        // Every bot gets the same blank avatar.
        app.MapGet("botpics/{name}", (string name) => Results.Content(
            "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 50 50\"><circle cx=\"25\" cy=\"25\" r=\"25\" fill=\"#b0bec5\"/></svg>",
            "image/svg+xml"));
    }

    private static List<ChartDto> Statistics(IEnumerable<Show> shows, int days)
        => Store.PerDay(shows, days, DateTime.UtcNow)
            .Select(d => new ChartDto { Year = d.Day.Year, Month = d.Day.Month, Day = d.Day.Day, Count = d.Shows.Count() })
            .ToList();

    private static Bot MyBot(ClaimsPrincipal principal, Store store, long botId)
        => store.Bots.TryGetValue(botId, out var bot) && bot.OwnerId == principal.CurrentUser(store).TelegramId ? bot : null;

    private static Post MyPost(ClaimsPrincipal principal, Store store, long postId)
        => store.Posts.TryGetValue(postId, out var post) && post.OwnerId == principal.CurrentUser(store).TelegramId ? post : null;
}
