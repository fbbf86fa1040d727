/*
 * Renders the signed-in member's account page as a Blazor component whose markup is built by hand
 * with RenderTreeBuilder. After the first render, OnAfterRender fetches the conversion rate and
 * then the user record, stores them in _rate and _user, and re-renders. Until then a progress bar
 * and a skeleton view show. BuildContent draws a rate line and four cards from those two fields:
 * AddCard wraps each Build* method's output, and the small AddText helpers produce every typed
 * text line. The chart panel captures a reference to its chart view so that expanding or
 * collapsing the panel can load or close the chart, and the log-out button signs out and returns
 * to the root path.
 */
using DataTransferObjects;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Extensions.Localization;
using MudBlazor;
using System.Net.Http.Json;
using TgAdNetwork.Components;
using TgAdNetwork.Shared.ResourceFiles;

namespace TgAdNetwork.Pages;

/// <summary>
/// Authorize keeps unauthenticated visitors from rendering this routed page, so the getme request
/// below always runs for a signed-in session.
/// </summary>
[Authorize]
[Route("/account")]
public class AccountPage : ComponentBase
{
    /// <summary>
    /// Shared by every card through AddCard; the embedded line break is plain whitespace inside the
    /// inline style.
    /// </summary>
    private const string CardStyle = "margin-top:20px; border-radius:10px; background-color: #e2d5e6;\r\nbackground-image: linear-gradient(167.7deg,#e6e2f4 0,#f4e2ed 100.38%); padding:10px;";
    /// <summary>
    /// Same gradient as CardStyle without the top margin and with forced black text; only the chart
    /// expansion panel uses it.
    /// </summary>
    private const string PanelStyle = "border-radius:10px; background-color: #e2d5e6;\r\nbackground-image: linear-gradient(167.7deg,#e6e2f4 0,#f4e2ed 100.38%); padding:10px;color:black";
    /// <summary>
    /// Inner SVG markup, the form MudBlazor icon parameters take, used as the log-out button's end
    /// icon.
    /// </summary>
    private const string LogOutIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 7l-1.41 1.41L18.17 11H8v2h10.17l-2.58 2.58L17 17l5-5zM4 5h8V3H4c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h8v-2H4V5z\"/>";

    [Inject] private IJSRuntime Js { get; set; }
    [Inject] private NavigationManager UriHelper { get; set; }
    [Inject] private SignInWithTelegram SignInWithTelegramService { get; set; }
    [Inject] private HttpClient HttpClient { get; set; }
    [Inject] private IStringLocalizer<WasmResource> localizer { get; set; }
    [Inject] private ISnackbar Snackbar { get; set; }
    /// <summary>
    /// Starts true so the very first render, which happens before OnAfterRender starts any request,
    /// already shows the progress bar and skeleton.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Dollars per 1,000 publications, as the rate line shows; stays 0 until GetRate succeeds, and
    /// every dollar figure on the page multiplies by it.
    /// </summary>
    private double _rate;
    /// <summary>
    /// Null until GetMe succeeds; BuildContent renders the cards only when it is set, and the
    /// Build* methods dereference it without further checks because of that gate.
    /// </summary>
    private UserDto _user;
    /// <summary>
    /// Assigned by the component reference capture in BuildChartPanel and read by
    /// ChartViewExpanded.
    /// </summary>
    private IncomesExpensesChartView chartView;

    private string Text(string key) => localizer[key];

    /// <summary>
    /// Sequence numbers only need to be unique and ordered within one builder; each nested
    /// RenderFragment lambda gets its own builder, so numbering restarts at 0 inside each of them.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, Text("Account"))));
        builder.CloseComponent();
        builder.OpenComponent<HeadContent>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(head =>
        {
            // The same localized description goes into the standard, Open Graph and Twitter meta
            // tags so that link previews on each read the same text.
            AddDescriptionMeta(head, "name", "description");
            AddDescriptionMeta(head, "property", "og:description");
            AddDescriptionMeta(head, "name", "twitter:description");
        }));
        builder.CloseComponent();
        builder.OpenComponent<MudStack>(4);
        builder.AddAttribute(5, "Spacing", 0);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)BuildContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// attributeName is "property" for Open Graph because that scheme keys its tags by property
    /// rather than name.
    /// </summary>
    private void AddDescriptionMeta(RenderTreeBuilder builder, string attributeName, string attributeValue)
    {
        builder.OpenElement(0, "meta");
        builder.AddAttribute(1, attributeName, attributeValue);
        builder.AddAttribute(2, "content", Text("AccountPageDescription"));
        builder.CloseElement();
    }

    private void BuildContent(RenderTreeBuilder builder)
    {
        // This check and the _user check below are independent, not if/else, so the progress area
        // and the cards are decided separately from _loading and _user.
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(0);
            builder.AddAttribute(1, "Color", Color.Primary);
            // Always true inside this branch, so the bar animates indefinitely until loading ends
            // and the branch drops out.
            builder.AddAttribute(2, "Indeterminate", _loading);
            builder.CloseComponent();
            // Empty bold element used only as a 40px spacer between the bar and the skeleton.
            builder.AddMarkupContent(3, "<b style=\"height:40px;\"></b>");
            builder.OpenComponent<AccountPageSkeletonView>(4);
            builder.CloseComponent();
        }
        if (_user != null)
        {
            builder.OpenComponent<MudText>(5);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(0, Text("Rate"));
                text.AddContent(1, ": 1 000 ");
                text.AddContent(2, Text("Publications"));
                text.AddContent(3, " = $");
                // The rate prints with default number formatting, while the card amounts below use
                // two decimals.
                text.AddContent(4, _rate);
            }));
            builder.CloseComponent();
            // Only the summary card gets extra content: the chart panel sits inside the same
            // paper, below the padded stack.
            AddCard(builder, BuildSummary, BuildChartPanel);
            AddCard(builder, BuildAdBuying);
            AddCard(builder, BuildAdSelling);
            AddCard(builder, BuildOwnAds);
            AddLogOutButton(builder);
        }
    }

    private void AddCard(RenderTreeBuilder builder, RenderFragment stackContent, RenderFragment extraContent = null)
    {
        builder.OpenComponent<MudPaper>(10);
        builder.AddAttribute(11, "Style", CardStyle);
        builder.AddAttribute(12, "MinHeight", "200");
        builder.AddAttribute(13, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudStack>(0);
            paper.AddAttribute(1, "Style", "padding:10px;");
            paper.AddAttribute(2, "ChildContent", stackContent);
            paper.CloseComponent();
            // The extra fragment is optional; cards built without it contain just the stack.
            if (extraContent != null)
            {
                paper.AddContent(3, extraContent);
            }
        }));
        builder.CloseComponent();
    }

    private void AddText(RenderTreeBuilder builder, Typo typo, RenderFragment content)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddAttribute(1, "Style", "color:black;");
        builder.AddAttribute(2, "Typo", typo);
        builder.AddAttribute(3, "ChildContent", content);
        builder.CloseComponent();
    }

    private void AddHeading(RenderTreeBuilder builder, string key)
    {
        AddText(builder, Typo.h6, text =>
        {
            text.OpenElement(0, "b");
            text.AddContent(1, Text(key));
            text.CloseElement();
        });
    }

    private void AddDescription(RenderTreeBuilder builder, string key)
    {
        AddText(builder, Typo.body1, text =>
        {
            text.OpenElement(0, "strong");
            text.AddContent(1, Text(key));
            text.CloseElement();
        });
    }

    /// <summary>
    /// value is object so both strings and numbers fit. With fromPrice true, a bold localized
    /// "From" precedes prefix and value; for example key CostInDollarsFor10000, prefix " $" and
    /// value 25 render "&lt;text&gt;: &lt;b&gt;From&lt;/b&gt; $25".
    /// </summary>
    private void AddCostLine(RenderTreeBuilder builder, string key, bool fromPrice, string prefix, object value)
    {
        AddText(builder, Typo.body1, text =>
        {
            text.AddContent(0, Text(key));
            text.AddContent(1, ": ");
            if (fromPrice)
            {
                text.OpenElement(2, "b");
                text.AddContent(3, Text("From"));
                text.CloseElement();
            }
            text.AddContent(4, prefix);
            text.AddContent(5, value);
        });
    }

    private void BuildSummary(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddAttribute(1, "Row", true);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(row =>
        {
            row.OpenComponent<MudAvatar>(0);
            row.AddAttribute(1, "Elevation", 10);
            row.AddAttribute(2, "ChildContent", (RenderFragment)BuildAvatar);
            row.CloseComponent();
            row.OpenComponent<MudStack>(3);
            row.AddAttribute(4, "Spacing", 0);
            row.AddAttribute(5, "ChildContent", (RenderFragment)(names =>
            {
                AddText(names, Typo.body1, text => text.AddContent(0, _user.Name));
                AddText(names, Typo.body2, text => text.AddContent(0, _user.TelegramId));
            }));
            row.CloseComponent();
        }));
        builder.CloseComponent();
        AddHeading(builder, "YourTurnover");
        AddText(builder, Typo.body1, text =>
        {
            text.AddContent(0, Text("YouEarned"));
            text.AddContent(1, ": ");
            text.AddContent(2, _user.Earned);
            text.AddContent(3, " ($");
            // Points convert at _rate dollars per 1,000, and the 1000d literal keeps the division
            // floating-point; Earned 2500 at rate 0.8 gives 2.5 * 0.8 = "2.00".
            text.AddContent(4, (_user.Earned / 1000d * _rate).ToString("F2"));
            text.AddContent(5, ")");
        });
        AddText(builder, Typo.body1, text =>
        {
            text.AddContent(0, Text("YouSpent"));
            text.AddContent(1, ": ");
            text.AddContent(2, _user.Spent);
            text.AddContent(3, " ($");
            text.AddContent(4, (_user.Spent / 1000d * _rate).ToString("F2"));
            text.AddContent(5, ")");
        });
    }

    private void BuildAvatar(RenderTreeBuilder builder)
    {
        // Uses the photo when the URL has any non-whitespace text; otherwise the avatar shows the
        // first character of Name.
        if (!string.IsNullOrWhiteSpace(_user.PhotoUrl))
        {
            builder.OpenComponent<MudImage>(0);
            builder.AddAttribute(1, "Fluid", true);
            builder.AddAttribute(2, "Src", _user.PhotoUrl);
            builder.AddAttribute(3, "ObjectFit", ObjectFit.Contain);
            builder.CloseComponent();
            return;
        }
        builder.OpenComponent<MudText>(4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(text => text.AddContent(0, _user.Name[0])));
        builder.CloseComponent();
    }

    private void BuildChartPanel(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudExpansionPanel>(0);
        builder.AddAttribute(1, "Style", PanelStyle);
        builder.AddAttribute(2, "Dense", true);
        builder.AddAttribute(3, "Gutters", false);
        builder.AddAttribute(4, "Text", Text("IncomesExpenses"));
        // ExpandedChanged fires on every toggle with the new state, which ChartViewExpanded uses
        // to decide between loading and closing the chart.
        builder.AddAttribute(5, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, ChartViewExpanded));
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(panel =>
        {
            panel.OpenComponent<IncomesExpensesChartView>(0);
            // Captures the rendered chart instance into chartView so the panel's toggle handler
            // can call into it.
            panel.AddComponentReferenceCapture(1, view => chartView = (IncomesExpensesChartView)view);
            panel.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildAdBuying(RenderTreeBuilder builder)
    {
        AddHeading(builder, "AdBuying");
        AddDescription(builder, "AdBuyingDescription");
        AddCostLine(builder, "CostOfPlacement", true, " ", "1");
        AddCostLine(builder, "CostOf1000Placements", true, " ", "1000");
        // Buying prices are fixed: 1 point per placement and 1000 per 1,000 placements, so 10,000
        // publications cost 10 * _rate dollars.
        AddCostLine(builder, "CostInDollarsFor10000", true, " $", 10d * _rate);
    }

    private void BuildAdSelling(RenderTreeBuilder builder)
    {
        AddHeading(builder, "AdSelling");
        AddDescription(builder, "AdSellingDescription");
        // The member's own Rate is the points per placement they earn, shown unformatted.
        AddCostLine(builder, "CostOfPlacement", true, " ", _user.Rate);
        // Selling prices scale with the member's own rate, e.g. a Rate of 0.5 shows 500 per 1,000
        // placements and 10 * 0.5 * _rate dollars per 10,000.
        AddCostLine(builder, "CostOf1000Placements", true, " ", 1000d * _user.Rate);
        AddCostLine(builder, "CostInDollarsFor10000", true, " $", 10d * _user.Rate * _rate);
    }

    private void BuildOwnAds(RenderTreeBuilder builder)
    {
        AddHeading(builder, "RunningOwnAds");
        AddDescription(builder, "RunningOwnAdsDescription");
        // Own ads pass fromPrice false and empty prefixes, so these lines carry no "From" and no
        // leading space. The dollar figure is fixed to two decimals: OwnRate 2 at rate 0.5 gives
        // 10 * 2 * 0.5 = "10.00".
        AddCostLine(builder, "CostOfPlacement", false, "", _user.OwnRate);
        AddCostLine(builder, "CostOf1000Placements", false, "", 1000d * _user.OwnRate);
        AddCostLine(builder, "CostInDollarsFor10000", false, "$", (10d * _user.OwnRate * _rate).ToString("F2"));
    }

    private void AddLogOutButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(20);
        builder.AddAttribute(21, "AlignItems", AlignItems.Center);
        builder.AddAttribute(22, "Justify", Justify.Center);
        builder.AddAttribute(23, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<MudButton>(0);
            stack.AddAttribute(1, "Style", "margin-top:15px;");
            stack.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, LogOut));
            stack.AddAttribute(3, "Size", Size.Medium);
            stack.AddAttribute(4, "Color", Color.Error);
            stack.AddAttribute(5, "Variant", Variant.Filled);
            stack.AddAttribute(6, "EndIcon", LogOutIcon);
            stack.AddAttribute(7, "FullWidth", false);
            stack.AddAttribute(8, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Log out")));
            stack.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Expanding passes the current _rate so the chart converts with the same factor as the cards;
    /// collapsing tells the view it was closed.
    /// </summary>
    private void ChartViewExpanded(bool expanded)
    {
        if (expanded)
        {
            chartView.Load(_rate);
        }
        else
        {
            chartView.Closed();
        }
    }

    /// <summary>
    /// async void: exceptions thrown after an await here are not observed by the renderer, which is
    /// why both fetches catch and report their own failures.
    /// </summary>
    protected override async void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);
        // The fetches run only on the first render; their own StateHasChanged calls trigger later
        // renders that must not start new requests.
        if (firstRender)
        {
            // The rate is fetched before the user so that the first render showing the user
            // already has the conversion factor; if the rate call fails, an error is shown and
            // _rate stays 0, so every dollar amount renders as 0.
            await GetRate();
            await GetMe();
        }
    }

    /// <summary>
    /// Sets _loading even though it starts true, so any later call shows the progress area again
    /// until the finally block clears it.
    /// </summary>
    private async Task GetMe()
    {
        _loading = true;
        try
        {
            // The relative path resolves against the injected HttpClient's base address.
            var response = await HttpClient.GetAsync("usermanagement/getme");
            if (response.IsSuccessStatusCode)
            {
                // A JSON null body yields null, which leaves _user null just like a failed
                // request.
                var user = await response.Content.ReadFromJsonAsync<UserDto>();
                // When the request fails or throws, an error is shown and _user stays null, so
                // after loading only the rate line and cards are absent and the page shows nothing
                // but the progress area removed.
                _user = user;
                return;
            }
            Snackbar.Add(localizer["SomethingWentWrong"], Severity.Error);
        }
        catch
        {
            Snackbar.Add(localizer["SomethingWentWrong"], Severity.Error);
        }
        finally
        {
            _loading = false;
            // Runs in finally so the loading flag clears and the page re-renders after success, a
            // failed status or an exception alike; InvokeAsync moves StateHasChanged onto the
            // renderer's context.
            await InvokeAsync(StateHasChanged);
        }
    }

    private async Task GetRate()
    {
        try
        {
            var response = await HttpClient.GetAsync("wallet/getrate");
            if (response.IsSuccessStatusCode)
            {
                // The body must be a bare JSON number; anything else throws and falls through to
                // the catch, leaving _rate unchanged.
                var rate = await response.Content.ReadFromJsonAsync<double>();
                _rate = rate;
                return;
            }
            Snackbar.Add(localizer["SomethingWentWrong"], Severity.Error);
        }
        catch
        {
            Snackbar.Add(localizer["SomethingWentWrong"], Severity.Error);
        }
        finally
        {
            // Re-renders after the rate arrives, whether or not the call succeeded, so a shown
            // error appears before the user fetch starts.
            await InvokeAsync(StateHasChanged);
        }
    }

    private async Task LogOut()
    {
        // The sign-out is awaited first; if it throws, NavigateTo is not reached and the member
        // stays on this page.
        await SignInWithTelegramService.LogOut();
        // Client-side navigation back to the root path once the sign-out has completed.
        UriHelper.NavigateTo("/");
    }
}
