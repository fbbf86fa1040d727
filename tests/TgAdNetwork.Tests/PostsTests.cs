/*
 * Exercises the advertiser's post pages as Ann, whose id is the admin's, rendering the whole app
 * with bUnit against the in-process API. State is built through the API with Advertise, ApiAs,
 * AddBot and SendPost. Where a test needs show counts no bot would reach, the state is written
 * straight into the API's Store under its lock. Each test then drives the create form, the post
 * cards and their dialogs, and checks the markup, the Requests log and what the API stores.
 * Log.Answer is set to fail chosen calls and is reset to null before the next call is meant to go
 * through.
 */
using System.Net;
using System.Net.Http.Json;
using AdNetworkApi;
using Bunit;
using Contracts;
using DataTransferObjects;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using TgAdNetwork.Components;
using Xunit;

namespace TgAdNetwork.Tests;

public class PostsTests : AppTestContext
{
    /// <summary>
    /// Ann uses the admin id, which the admin/AddFunds call in Advertise relies on.
    /// </summary>
    private const long Ann = StandInApi.AdminId;

    /// <summary>
    /// The API's own state, taken from its service container, so tests can read and write it
    /// directly.
    /// </summary>
    private Store Store => Api.Services.GetRequiredService<Store>();

    /// <summary>
    /// Shows of the post recorded straight into the stand-in's state, for counts no bot reaches
    /// in a test.
    /// </summary>
    private void RecordShows(long postId, int count)
    {
        // The lock is the Store's own, shared with the API's request handling; each show takes the
        // first bot as its sender, so a bot must exist before this is called, since First throws
        // on an empty set.
        lock (Store.Lock)
            for (var i = 0; i < count; i++)
                Store.Shows.Add(new Show { Id = Store.NextId(), PostId = postId, BotId = Store.Bots.Keys.First(), ChatId = i, Date = DateTime.UtcNow });
    }

    private IRenderedComponent<App> OpenMyPosts()
    {
        // The tags request marks that the page has started loading.
        var page = Open("/MyPosts");
        page.WaitForAssertion(() => Assert.Contains("/postmanagement/gettags", Requests));
        return page;
    }

    /// <summary>
    /// Clicks the first button whose trimmed text is exactly the given text.
    /// </summary>
    private static void ClickButton(IRenderedComponent<App> page, string text)
        => Click(() => page.FindAll("button").First(b => b.TextContent.Trim() == text));

    /// <summary>
    /// The post text reaches the page after the field's 500 ms debounce.
    /// </summary>
    private static void TypePostText(IRenderedComponent<App> page, string text)
    {
        // Input starts the field's debounce; waiting until the component's Value equals the text
        // keeps the next step from running on the old value.
        page.Find("textarea").Input(text);
        page.WaitForAssertion(() => Assert.Equal(text, page.FindComponents<MudTextField<string>>().Single(f => f.Instance.Placeholder == "Post text").Instance.Value));
    }

    /// <summary>
    /// Text of the first card's content area, where the post's settings are listed.
    /// </summary>
    private static string CardText(IRenderedComponent<App> page) => page.FindComponent<MyPostCardView>().Find(".mud-card-content").TextContent;

    private IRenderedComponent<App> OpenCardDialog(IRenderedComponent<App> page, string title)
    {
        // A card's dialog buttons are found by their title, and the click is retried until the
        // card has rendered.
        page.WaitForAssertion(() => page.FindComponent<MyPostCardView>().Find($"button[title='{title}']").Click());
        page.WaitForElement(".mud-dialog");
        return page;
    }

    [Fact]
    public async Task Create_post_tests_it_first_then_adds_it_with_the_link_normalised()
    {
        await SignIn(Ann, "Ann");
        var page = OpenMyPosts();

        TypePostText(page, "Learn *Go* in 30 days");
        page.FindAll("input").Single(i => i.GetAttribute("placeholder") == "Button text").Change("Start");
        page.FindAll("input").Single(i => i.GetAttribute("placeholder") == "Button link").Change("http://www.example.com/go");

        // A refused add is told, and the form keeps the post for another try.
        Log.Answer = request => request.RequestUri!.AbsolutePath.EndsWith("/AddPost") ? new HttpResponseMessage(HttpStatusCode.BadRequest) { Content = JsonContent.Create(new { title = "Bad Request" }) } : null;
        // Only AddPost is answered with 400; the TestPost sent before it still reaches the API.
        ClickButton(page, "Add");
        page.WaitForAssertion(() => Assert.Contains("Something went wrong", page.Markup));
        // The refused add leaves no card behind.
        Assert.Empty(page.FindComponents<MyPostCardView>());
        // With Answer null, calls reach the API again; the retry sits inside WaitForAssertion so
        // it waits until the button can be clicked after the re-render.
        Log.Answer = null;
        page.WaitForAssertion(() => ClickButton(page, "Add"));

        page.WaitForAssertion(() => Assert.Single(page.FindComponents<MyPostCardView>()));
        // Each Add sends TestPost before AddPost, so the refused try and the retry give these four
        // calls in this order.
        Assert.Equal(new[] { "/postmanagement/TestPost", "/postmanagement/AddPost", "/postmanagement/TestPost", "/postmanagement/AddPost" }, Requests.Where(r => r.Contains("Post") && !r.Contains("getmyposts")).ToArray());
        Assert.Contains("The test post has been sent to your Telegram", page.Markup);
        var post = page.FindComponent<MyPostCardView>().Instance._myPost;
        Assert.Equal("https://example.com/go", post.Link);
        Assert.Equal("Learn *Go* in 30 days", post.Text);
    }

    /// <summary>
    /// Each row leaves one field invalid: an empty text, an empty link, or eight lines; only the
    /// last case checks for a message.
    /// </summary>
    [Theory]
    [InlineData("", "example.com", null)]
    [InlineData("Text", "", null)]
    [InlineData("1\n2\n3\n4\n5\n6\n7\n8", "example.com", "At most 7 lines")]
    public async Task Create_post_refuses_an_empty_text_or_link_and_eight_lines_without_sending(string text, string link, string message)
    {
        await SignIn(Ann, "Ann");
        var page = OpenMyPosts();

        TypePostText(page, text);
        page.FindAll("input").Single(i => i.GetAttribute("placeholder") == "Button text").Change("Start");
        page.FindAll("input").Single(i => i.GetAttribute("placeholder") == "Button link").Change(link);
        ClickButton(page, "Test");

        if (message != null)
            page.WaitForAssertion(() => Assert.Contains(message, page.Markup));
        // Validation stops the form before any call, so neither TestPost nor AddPost is logged.
        Assert.DoesNotContain(Requests, r => r.Contains("TestPost") || r.Contains("AddPost"));
    }

    [Fact]
    public void Post_length_counts_what_the_reader_sees()
    {
        Assert.Equal(0, ((string)null).GetPostTextLengthWithoutMarkdown());
        // The reader sees "bold and link", 13 characters, out of a 40-character source.
        Assert.Equal("bold and link".Length, "*bold* and [link](https://example.com/a)".GetPostTextLengthWithoutMarkdown());
        Assert.Equal(2 + "(https://example.com/a)".Length + 2, Extensions.GetLengthOfInlineUrlsAndOtherMarkdownFromText("*bold* and [link](https://example.com/a)"));
    }

    [Fact]
    public async Task Post_list_filters_by_state_and_tag_and_pages_by_10()
    {
        // Bob's bot exists only so that RecordShows has a sender.
        var ann = await ApiAs(Ann, "Ann");
        var bob = await ApiAs(2002, "Bob");
        await AddBot(bob, 777);
        // Twelve posts, of which only the first two are tagged #food.
        for (var i = 1; i <= 12; i++)
            await ann.PostAsJsonAsync("postmanagement/AddPost", new PostDto { Text = i <= 2 ? $"Post {i} #food" : $"Post {i}", ButtonText = "Go", Link = "https://example.com" });
        // Post 1 gets a limit of 1 and one recorded show, so it has used up its limit and belongs
        // in the archive.
        await ann.PostAsJsonAsync("PostManagement/SetLimit", new PostDto { Id = 1, Limit = 1 });
        RecordShows(1, 1);
        await SignIn(Ann, "Ann");

        var page = OpenMyPosts();
        // Ten cards a page: 12 posts give pages of 10 and 2.
        page.WaitForAssertion(() => Assert.Equal(10, page.FindComponents<MyPostCardView>().Count));
        page.WaitForAssertion(() => page.FindAll(".mud-pagination-item button").Single(b => b.TextContent.Trim() == "2").Click());
        page.WaitForAssertion(() => Assert.Equal(2, page.FindComponents<MyPostCardView>().Count));

        // Archive holds just post 1, and Active only leaves it out of a full page of 10.
        page.WaitForAssertion(() => page.FindAll(".mud-chip").Single(c => c.TextContent.Contains("Archive")).Click());
        page.WaitForAssertion(() => Assert.Equal(1, Assert.Single(page.FindComponents<MyPostCardView>()).Instance._myPost.Id));
        page.WaitForAssertion(() => page.FindAll(".mud-chip").Single(c => c.TextContent.Contains("Active only")).Click());
        page.WaitForAssertion(() => Assert.Equal(10, page.FindComponents<MyPostCardView>().Count));
        Assert.DoesNotContain(page.FindComponents<MyPostCardView>(), c => c.Instance._myPost.Id == 1);

        // The tag menu shows each tag with its post count; choosing #food leaves its 2 posts, and
        // the request carries the tag URL-encoded, # as %23.
        page.WaitForAssertion(() => page.FindAll("button").Single(b => b.TextContent.Trim() == "Tags").Click());
        page.WaitForAssertion(() => page.FindAll(".mud-menu-item, .mud-list-item").Single(i => i.TextContent.Contains("#food (2)")).Click());
        page.WaitForAssertion(() => Assert.Equal(2, page.FindComponents<MyPostCardView>().Count));
        Assert.Contains("/postmanagement/getmyposts?count=10&pageIndex=0&isArchived=False&activeOnly=False&tag=%23food", Requests);
    }

    [Fact]
    public async Task Card_copy_fills_the_create_form_and_scrolls_up()
    {
        await Advertise("Fresh *coffee*");
        await SignIn(Ann, "Ann");
        var page = OpenMyPosts();

        // Copying calls the page's scrollToTop through JS interop and fills the form with the
        // card's post.
        page.WaitForAssertion(() => page.FindComponent<MyPostCardView>().Find("button[title='Copy into a new post']").Click());

        JSInterop.VerifyInvoke("scrollToTop");
        page.WaitForAssertion(() => Assert.Equal("Fresh *coffee*", page.Find("textarea").GetAttribute("value") ?? page.Find("textarea").TextContent));
        Assert.Equal("example.com/go", page.FindComponents<MudTextField<string>>().Single(f => f.Instance.Placeholder == "Button link").Instance.Value);
    }

    [Fact]
    public async Task Limit_and_extra_rate_dialogs_change_the_post_and_the_card()
    {
        var post = await Advertise();
        await SignIn(Ann, "Ann");
        var page = OpenMyPosts();

        OpenCardDialog(page, "Placement limit");
        // Input sets the limit; after Save the card lists 500.
        page.FindComponent<MudNumericField<int>>().Find("input").Input("500");
        ClickButton(page, "Save");
        page.WaitForAssertion(() => Assert.Contains("Placement limit: 500", CardText(page)));

        OpenCardDialog(page, "Extra rate");
        // The slider's 1.5 shows as 1.5 on the card but is stored as 150, so the API keeps the
        // rate times 100.
        page.FindComponent<MudSlider<double>>().Find("input").Input("1.5");
        ClickButton(page, "Save");
        page.WaitForAssertion(() => Assert.Contains("Extra rate: 1.5", CardText(page)));

        var stored = await Http.GetFromJsonAsync<PostDto>($"postmanagement/getmypost?postId={post.Id}");
        Assert.Equal((500, 150), (stored!.Limit, stored.ExtraRate));
    }

    [Fact]
    public async Task Schedule_is_saved_in_utc_and_an_empty_interval_is_refused()
    {
        var post = await Advertise();
        await SignIn(Ann, "Ann");
        var page = OpenMyPosts();

        OpenCardDialog(page, "Schedule");
        // The second time picker is the end of the interval; the start is left untouched and is
        // stored below as 10:00 local, so an end of 10:00 gives an empty interval, refused before
        // any call.
        var till = page.FindComponents<MudTimePicker>()[1];
        // TimeChanged is invoked on the renderer's dispatcher, as picking a time would.
        await page.InvokeAsync(() => till.Instance.TimeChanged.InvokeAsync(new TimeSpan(10, 0, 0)));
        ClickButton(page, "Save");
        page.WaitForAssertion(() => Assert.Contains("The interval is too short", page.Markup));
        Assert.DoesNotContain(Requests, r => r.Contains("setschedule"));

        // A server that refuses the schedule, and a cleared field, are each told and keep the
        // dialog open.
        Log.Answer = request => request.RequestUri!.AbsolutePath.EndsWith("setschedule") ? new HttpResponseMessage(HttpStatusCode.InternalServerError) : null;
        await page.InvokeAsync(() => till.Instance.TimeChanged.InvokeAsync(new TimeSpan(22, 0, 0)));
        ClickButton(page, "Save");
        page.WaitForAssertion(() => Assert.Contains("Something went wrong", page.Markup));
        Log.Answer = null;
        // The earlier message is cleared so the next wait can only pass on a new one.
        Services.GetRequiredService<ISnackbar>().Clear();
        page.WaitForAssertion(() => Assert.DoesNotContain("Something went wrong", page.Markup));
        // A null end is refused with the same message.
        await page.InvokeAsync(() => till.Instance.TimeChanged.InvokeAsync(null));
        ClickButton(page, "Save");
        page.WaitForAssertion(() => Assert.Contains("Something went wrong", page.Markup));
        Assert.Single(page.FindAll(".mud-dialog"));

        await page.InvokeAsync(() => till.Instance.TimeChanged.InvokeAsync(new TimeSpan(22, 0, 0)));
        ClickButton(page, "Save");
        // A valid end of 22:00 saves and closes the dialog.
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".mud-dialog")));

        var today = DateTimeOffset.Now;
        // Expected start: today at 10:00 in the local offset, converted to UTC; the API must
        // return it with offset zero, and the end's UTC time of day must match 22:00 local.
        var from = new DateTimeOffset(today.Year, today.Month, today.Day, 10, 0, 0, today.Offset).ToUniversalTime();
        var stored = await Http.GetFromJsonAsync<PostDto>($"postmanagement/getmypost?postId={post.Id}");
        Assert.Equal(from, stored!.UtcScheduleFrom);
        Assert.Equal(TimeSpan.Zero, stored.UtcScheduleFrom!.Value.Offset);
        Assert.Equal(new DateTimeOffset(today.Year, today.Month, today.Day, 22, 0, 0, today.Offset).ToUniversalTime().TimeOfDay, stored.UtcScheduleTill!.Value.TimeOfDay);
        // The card turns the stored UTC start back into local time.
        Assert.Contains($"Schedule: {from.ToLocalTime():HH:mm} – 22:00", CardText(page));
    }

    [Fact]
    public async Task Excluded_languages_are_saved_and_shown_on_the_card()
    {
        var post = await Advertise();
        await SignIn(Ann, "Ann");
        var page = OpenMyPosts();

        OpenCardDialog(page, "Excluded languages");
        // A selected chip marks an excluded language, and the languages are stored as codes in the
        // order they were clicked.
        page.WaitForAssertion(() => page.FindAll(".mud-dialog .mud-chip").Single(c => c.TextContent.Contains("Russian")).Click());
        Click(() => page.FindAll(".mud-dialog .mud-chip").Single(c => c.TextContent.Contains("German")));
        ClickButton(page, "Save");

        page.WaitForAssertion(() => Assert.Contains("Excluded languages: Russian, German", CardText(page)));
        var stored = await Http.GetFromJsonAsync<PostDto>($"postmanagement/getmypost?postId={post.Id}");
        Assert.Equal(new[] { "ru", "de" }, stored!.ExcludedLanguages);

        OpenCardDialog(page, "Excluded languages");
        // Select all clears every chip's selection, so nothing is excluded and the card shows a
        // dash.
        page.WaitForAssertion(() => ClickButton(page, "Select all"));
        page.WaitForAssertion(() => Assert.Equal(Languages.ClientLanguages.Count, page.FindAll(".mud-dialog .mud-chip").Count));
        Assert.Empty(page.FindAll(".mud-dialog .mud-chip-selected"));
        ClickButton(page, "Save");
        page.WaitForAssertion(() => Assert.Contains("Excluded languages: —", CardText(page)));

        OpenCardDialog(page, "Excluded languages");
        // Unselect all selects every chip, and every client language code is stored as excluded,
        // in the dictionary's key order.
        page.WaitForAssertion(() => ClickButton(page, "Unselect all"));
        page.WaitForAssertion(() => Assert.Equal(Languages.ClientLanguages.Count, page.FindAll(".mud-dialog .mud-chip-selected").Count));
        ClickButton(page, "Save");
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".mud-dialog")));
        stored = await Http.GetFromJsonAsync<PostDto>($"postmanagement/getmypost?postId={post.Id}");
        Assert.Equal(Languages.ClientLanguages.Keys, stored!.ExcludedLanguages);
    }

    [Fact]
    public async Task Excepted_users_are_read_from_a_file_as_distinct_ids_skipping_junk()
    {
        var post = await Advertise();
        await SignIn(Ann, "Ann");
        var page = OpenMyPosts();

        OpenCardDialog(page, "Excepted users");
        // The file holds 5 twice, 7, "junk", "8,9" and 10; only 5, 7 and 10 are read, each once,
        // so neither the word nor the comma-joined pair counts.
        page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("5 5 7 junk\r\n8,9\n10", "ids.txt"));
        page.WaitForAssertion(() => Assert.Contains("User IDs found in the file: 3", page.Find(".mud-dialog").TextContent));
        ClickButton(page, "Save");

        page.WaitForAssertion(() => Assert.Contains("Excepted users: 3", CardText(page)));
        // The Store's order is not relied on, so the ids are sorted before comparing.
        Assert.Equal(new long[] { 5, 7, 10 }, Store.Posts[post.Id].ExceptedUsers.Order());
    }

    [Fact]
    public async Task Publishing_to_the_channel_waits_for_15000_shows()
    {
        var post = await Advertise();
        await AddBot(await ApiAs(2002, "Bob"), 777);
        await SignIn(Ann, "Ann");
        var page = OpenMyPosts();

        OpenCardDialog(page, "Publishing to the channel");
        // With no shows yet, the Publish button is disabled.
        Assert.True(page.FindComponents<MudButton>().Single(b => b.Markup.Contains(">Publish<")).Instance.Disabled);
        ClickButton(page, "Cancel");

        // Recording Store.PublishToChannelShows shows reaches the threshold; the page is opened
        // again to load the new count.
        RecordShows(post.Id, Store.PublishToChannelShows);
        page = OpenMyPosts();
        OpenCardDialog(page, "Publishing to the channel");
        Click(() => page.FindComponents<MudButton>().Single(b => b.Markup.Contains(">Publish<")).Find("button"));
        page.WaitForAssertion(() => Assert.Contains("Publishing to the channel: Published", CardText(page)));
        // Publishing sets the post's Published flag in the Store itself.
        Assert.True(Store.Posts[post.Id].Published);
    }

    [Fact]
    public async Task Post_settings_lists_the_bots_that_showed_the_post_to_favourite_and_except()
    {
        var post = await Advertise();
        var bob = await ApiAs(2002, "Bob");
        var bot = await AddBot(bob, 777);
        // Two shows of the post through Bob's bot, only the first naming its language.
        await SendPost(bot.BotNetApiAccessToken, 1, "en");
        await SendPost(bot.BotNetApiAccessToken, 2);
        await SignIn(Ann, "Ann");

        var page = Open($"/PostSettings/{post.Id}");
        // Shows are listed newest first, so the second card is the English one to chat 1.
        page.WaitForAssertion(() => Assert.Equal(2, page.FindComponents<ShowCardView>().Count));
        page.WaitForAssertion(() => Assert.Single(page.FindComponents<MyPostCardView>()));
        Assert.Contains("@bot777_bot", page.Find(".mud-main-content").TextContent);
        Assert.Equal("English", page.FindComponents<ShowCardView>()[1].Instance._show.Language);

        // The per-show toggles are picked by their small size, apart from the page's other toggle
        // buttons.
        var toggles = page.FindComponents<MudToggleIconButton>().Where(t => t.Instance.ToggledSize == Size.Small).ToList();
        Click(() => toggles[0].Find("button"));
        Click(() => toggles[1].Find("button"));
        page.WaitForAssertion(() => Assert.True(toggles[1].Instance.Toggled));
        Assert.True(toggles[0].Instance.Toggled);
        // With the bot excepted from Ann's only post, the next send finds no ad.
        Assert.Equal((int)SendPostResult.NoAds, await SendPost(bot.BotNetApiAccessToken, 3));

        var favourites = Open("/FavouriteBots");
        favourites.WaitForAssertion(() => Assert.Contains("@bot777_bot", favourites.Find(".mud-main-content").TextContent));
        var favourite = favourites.FindComponents<MudToggleIconButton>().Single(t => t.Instance.ToggledSize == Size.Small);
        // Unfavouriting on the favourites page empties the list in the API, and the page opened
        // again shows its empty state.
        Click(() => favourite.Find("button"));
        favourites.WaitForAssertion(() => Assert.False(favourite.Instance.Toggled));
        Assert.Empty(await Http.GetFromJsonAsync<List<BotShowedMyPostDto>>("botmanagement/GetMyFavourites"));
        var empty = Open("/FavouriteBots");
        empty.WaitForAssertion(() => Assert.Contains("No favourite bots yet", empty.Find(".mud-main-content").TextContent));
    }

    [Fact]
    public async Task Another_users_post_is_not_shown()
    {
        var post = await Advertise();
        await SignIn(2002, "Bob");

        var page = Open($"/PostSettings/{post.Id}");

        // The client asks for the post, but with no card drawn it never asks for the post's shows.
        page.WaitForAssertion(() => Assert.Contains($"/postmanagement/getmypost?postId={post.Id}", Requests));
        Assert.Empty(page.FindComponents<MyPostCardView>());
        Assert.DoesNotContain(Requests, r => r.Contains("GetShows"));
    }

    [Fact]
    public async Task Rate_us_prompt_shows_once_a_post_passes_1000_shows_until_answered()
    {
        var post = await Advertise();
        await AddBot(await ApiAs(2002, "Bob"), 777);
        await SignIn(Ann, "Ann");
        var page = OpenMyPosts();
        page.WaitForAssertion(() => Assert.Single(page.FindComponents<MyPostCardView>()));
        // No post has passed 1000 shows yet, so no prompt appears.
        Assert.Empty(page.FindComponents<RateUsDialog>());

        // 1001 shows pass the mark; opening the page again loads the new count.
        RecordShows(post.Id, 1001);
        page = OpenMyPosts();
        page.WaitForAssertion(() => Assert.Single(page.FindComponents<RateUsDialog>()));
        // A rating of 3 is picked through the component's callback on the renderer's dispatcher.
        await page.InvokeAsync(() => page.FindComponent<MudRating>().Instance.SelectedValueChanged.InvokeAsync(3));
        Click(() => page.Find(".mud-dialog").QuerySelectorAll("button").Single(b => b.TextContent.Trim() == "Ok"));
        page.WaitForAssertion(() => Assert.Contains("Thank you!", page.Markup));
        // The answer is remembered under the localStorage key promptrateus.
        Assert.Contains(JSInterop.Invocations["localStorage.setItem"], call => call.Arguments[0] as string == "promptrateus");

        // Loose JS interop answers hasOwnProperty with false unless set up; once it reports the
        // key, the prompt no longer appears.
        JSInterop.Setup<bool>("localStorage.hasOwnProperty", "promptrateus").SetResult(true);
        page = OpenMyPosts();
        page.WaitForAssertion(() => Assert.Single(page.FindComponents<MyPostCardView>()));
        Assert.Empty(page.FindComponents<RateUsDialog>());
    }
}
