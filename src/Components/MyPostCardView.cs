/*
 * Shows a post the way its reader receives it and lets the owner change its delivery settings from
 * the card. The text is HTML-encoded and converted by TelegramMarkdownToHtml, and the state lines
 * come from RenderState. Each action button opens a dialog through OpenDialog, passing this same
 * _myPost instance as myPost, then re-renders the card once the dialog closes Ok. The statistics
 * panel loads ChartView with the post when expanded and calls Closed when collapsed, and the copy
 * button hands the post to the static MyPosts.FillFields callback.
 */
using System.Net;
using System.Text.RegularExpressions;
using Contracts;
using DataTransferObjects;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TgAdNetwork.Pages;

namespace TgAdNetwork.Components;

/// <summary>
/// One of the user's posts as its reader sees it, with its state and the dialogs that change it:
/// limit, extra rate, schedule, excluded languages, excepted users and publishing to the channel.
/// A dialog that closes Ok has changed the shared _myPost, so the card just renders again.
/// </summary>
public class MyPostCardView : ComponentBase
{
    /// <summary>
    /// This instance is handed to every dialog, so changes a dialog makes to it show here on the
    /// next render.
    /// </summary>
    [Parameter] public PostDto _myPost { get; set; }
    [Parameter] public bool settingsButtonAvailable { get; set; }

    [Inject] private IDialogService DialogService { get; set; }
    [Inject] private IStringLocalizer<WasmResource> localizer { get; set; }

    private ChartView _chartView;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddAttribute(1, "Style", "border-radius:10px;");
        builder.AddAttribute(2, "Elevation", 10);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardHeader>(4);
            card.AddAttribute(5, "CardHeaderContent", (RenderFragment)(header =>
            {
                header.OpenComponent<MudText>(6);
                header.AddAttribute(7, "Typo", Typo.body1);
                header.AddAttribute(8, "ChildContent", (RenderFragment)(text =>
                {
                    text.OpenElement(9, "b");
                    // The header reads "Post #" followed by the post id, with the first word
                    // localized.
                    text.AddContent(10, $"{localizer["Post"].Value} #{_myPost.Id}");
                    text.CloseElement();
                }));
                header.CloseComponent();
            }));
            card.AddAttribute(11, "CardHeaderActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudChip<string>>(12);
                actions.AddAttribute(13, "Size", Size.Small);
                // Enabled selects both the chip color and its label: success with "Active", or
                // warning with "Stopped".
                actions.AddAttribute(14, "Color", _myPost.Enabled ? Color.Success : Color.Warning);
                actions.AddAttribute(15, "Text", localizer[_myPost.Enabled ? "Active" : "Stopped"].Value);
                actions.CloseComponent();
            }));
            card.CloseComponent();

            card.OpenComponent<MudCardContent>(16);
            card.AddAttribute(17, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudPaper>(18);
                content.AddAttribute(19, "Elevation", 0);
                content.AddAttribute(20, "Outlined", true);
                content.AddAttribute(21, "Style", "padding:10px;border-radius:10px;white-space:pre-wrap;");
                content.AddAttribute(22, "ChildContent", (RenderFragment)(post =>
                {
                    // AddMarkupContent inserts the string as HTML. Because the text is encoded
                    // before conversion, only the tags TelegramMarkdownToHtml adds become markup.
                    post.AddMarkupContent(23, TelegramMarkdownToHtml(_myPost.Text));
                    post.OpenComponent<MudButton>(24);
                    post.AddAttribute(25, "Href", _myPost.Link);
                    post.AddAttribute(26, "Target", "_blank");
                    post.AddAttribute(27, "FullWidth", true);
                    post.AddAttribute(28, "Variant", Variant.Outlined);
                    post.AddAttribute(29, "Style", "margin-top:10px;text-transform:none;");
                    post.AddAttribute(30, "ChildContent", (RenderFragment)(button => button.AddContent(31, _myPost.ButtonText)));
                    post.CloseComponent();
                }));
                content.CloseComponent();

                content.OpenComponent<MudStack>(32);
                content.AddAttribute(33, "Spacing", 0);
                content.AddAttribute(34, "Style", "margin-top:10px;");
                // RenderState runs as the stack's content, so the state lines are rebuilt from
                // _myPost on every render.
                content.AddAttribute(35, "ChildContent", (RenderFragment)RenderState);
                content.CloseComponent();

                content.OpenComponent<MudExpansionPanels>(36);
                content.AddAttribute(37, "Elevation", 0);
                content.AddAttribute(38, "ChildContent", (RenderFragment)(panels =>
                {
                    panels.OpenComponent<MudExpansionPanel>(39);
                    panels.AddAttribute(40, "Dense", true);
                    panels.AddAttribute(41, "Gutters", false);
                    panels.AddAttribute(42, "Text", localizer["AdsCount"].Value);
                    panels.AddAttribute(43, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, ChartExpanded));
                    panels.AddAttribute(44, "ChildContent", (RenderFragment)(panel =>
                    {
                        panel.OpenComponent<ChartView>(45);
                        panel.AddComponentReferenceCapture(46, view => _chartView = (ChartView)view);
                        panel.CloseComponent();
                    }));
                    panels.CloseComponent();
                }));
                content.CloseComponent();
            }));
            card.CloseComponent();

            card.OpenComponent<MudCardActions>(47);
            card.AddAttribute(48, "Style", "flex-wrap:wrap;");
            card.AddAttribute(49, "ChildContent", (RenderFragment)(actions =>
            {
                // Each button uses one resource key for both its tooltip and its dialog's title.
                RenderDialogButton<SetPostLimitDialog>(actions, "LimitPublications", Icons.Material.Filled.Block);
                RenderDialogButton<SetRateDialog>(actions, "ExtraRate", Icons.Material.Filled.TrendingUp);
                RenderDialogButton<TimePickerDialog>(actions, "Schedule", Icons.Material.Filled.Schedule);
                RenderDialogButton<LanguageSelectorDialog>(actions, "ExcludedLanguages", Icons.Material.Filled.Translate);
                RenderDialogButton<AddExceptedUsersDialog>(actions, "ExceptedUsers", Icons.Material.Filled.PersonOff);
                RenderDialogButton<PublishToChannelDialog>(actions, "PublishingToChannel", Icons.Material.Filled.Campaign);

                // Copying and the settings link appear only where the flag is set; the six dialog
                // buttons are always shown.
                if (settingsButtonAvailable)
                {
                    actions.OpenComponent<MudIconButton>(50);
                    actions.AddAttribute(51, "Icon", Icons.Material.Filled.ContentCopy);
                    actions.AddAttribute(52, "title", localizer["CopyPost"].Value);
                    actions.AddAttribute(53, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CopyToForm));
                    actions.CloseComponent();

                    actions.OpenComponent<MudButton>(54);
                    actions.AddAttribute(55, "Href", $"/PostSettings/{_myPost.Id}");
                    actions.AddAttribute(56, "Variant", Variant.Filled);
                    actions.AddAttribute(57, "Color", Color.Primary);
                    actions.AddAttribute(58, "StartIcon", Icons.Material.Filled.Settings);
                    actions.AddAttribute(59, "ChildContent", (RenderFragment)(button => button.AddContent(60, localizer["PostSettings"].Value)));
                    actions.CloseComponent();
                }
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderState(RenderTreeBuilder builder)
    {
        RenderStateLine(builder, "NumberOfPublishedAds", _myPost.TotalShows.ToString());
        // A limit of 0 shows as ∞; any other value shows as the number.
        RenderStateLine(builder, "LimitPublications", _myPost.Limit == 0 ? "∞" : _myPost.Limit.ToString());
        // Converts hundredths to a rate with one decimal place, so 200 shows as 2.0.
        RenderStateLine(builder, "ExtraRate", (_myPost.ExtraRate / 100d).ToString("0.0"));
        // Shown only when both ends are set. Each end is converted to the app's local time and
        // printed as hours and minutes only.
        if (_myPost.UtcScheduleFrom != null && _myPost.UtcScheduleTill != null)
            RenderStateLine(builder, "Schedule", $"{_myPost.UtcScheduleFrom.Value.ToLocalTime():HH:mm} – {_myPost.UtcScheduleTill.Value.ToLocalTime():HH:mm}");
        // A known code shows the first word of its display name, so ru shows as Russian; an
        // unknown code shows as it is. An empty list shows a dash.
        RenderStateLine(builder, "ExcludedLanguages", _myPost.ExcludedLanguages.Count == 0
            ? "—"
            : string.Join(", ", _myPost.ExcludedLanguages.Select(code => Languages.ClientLanguages.TryGetValue(code, out var lang) ? lang.Split(" ").First() : code)));
        RenderStateLine(builder, "ExceptedUsers", _myPost.ExceptedUsersCount.ToString());
        // The channel line appears only after the post has been published there.
        if (_myPost.DorlaFenPromoChannelPublished)
            RenderStateLine(builder, "PublishingToChannel", localizer["Published"].Value);
    }

    /// <summary>
    /// Writes one line of the form label: value, with the value in bold and the label localized
    /// from key.
    /// </summary>
    private void RenderStateLine(RenderTreeBuilder builder, string key, string value)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddAttribute(1, "Typo", Typo.body2);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(text =>
        {
            text.AddContent(3, localizer[key].Value);
            text.AddContent(4, ": ");
            text.OpenElement(5, "b");
            text.AddContent(6, value);
            text.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// TDialog selects the dialog component that OpenDialog will show when the button is clicked.
    /// </summary>
    private void RenderDialogButton<TDialog>(RenderTreeBuilder builder, string titleKey, string icon) where TDialog : IComponent
    {
        builder.OpenComponent<MudIconButton>(0);
        builder.AddAttribute(1, "Icon", icon);
        builder.AddAttribute(2, "title", localizer[titleKey].Value);
        builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDialog<TDialog>(titleKey)));
        builder.CloseComponent();
    }

    /// <summary>
    /// The schedule dialog closes with the post the server returned; its schedule is copied into
    /// the shared post.
    /// </summary>
    private async Task OpenDialog<TDialog>(string titleKey) where TDialog : IComponent
    {
        // Escape closes the dialog with a canceled result, the same as its Cancel button.
        var options = new DialogOptions { CloseOnEscapeKey = true };
        // Every dialog gets the post under the parameter name myPost, so each dialog component
        // must declare a parameter with that name.
        var parameters = new DialogParameters { ["myPost"] = _myPost };
        var dialog = await DialogService.ShowAsync<TDialog>(localizer[titleKey].Value, parameters, options);
        var result = await dialog.Result;
        // A canceled dialog changes nothing here and causes no re-render.
        if (result.Canceled)
            return;

        // Only a result that carries a PostDto is copied: both schedule ends and Enabled. Other Ok
        // results lead only to the re-render below.
        if (result.Data is PostDto post)
        {
            _myPost.UtcScheduleFrom = post.UtcScheduleFrom;
            _myPost.UtcScheduleTill = post.UtcScheduleTill;
            _myPost.Enabled = post.Enabled;
        }
        // InvokeAsync is used because this code resumes after awaiting the dialog, outside the
        // click handler's original flow.
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// The form's link field takes the address without its https:// prefix.
    /// </summary>
    private void CopyToForm() => MyPosts.FillFields?.Invoke(_myPost.Text, _myPost.ButtonText, _myPost.Link is { } link ? System.Text.RegularExpressions.Regex.Replace(link, "^https://", "") : null);

    /// <summary>
    /// Load receives the whole post, and Closed detaches what Load attached when the panel
    /// collapses.
    /// </summary>
    private void ChartExpanded(bool expanded)
    {
        if (expanded)
            _chartView.Load(_myPost);
        else
            _chartView.Closed();
    }

    /// <summary>
    /// Telegram's markdown as the reader sees it: [text](url) links, *bold*, _italic_ and `code`.
    /// </summary>
    private static string TelegramMarkdownToHtml(string text)
    {
        // Encoding first turns <, >, &, and quotes into entities, while *, _, `, brackets and
        // parentheses stay as they are. The patterns below therefore see only markdown as markup,
        // and a null text becomes an empty string.
        var html = WebUtility.HtmlEncode(text ?? "");
        html = Regex.Replace(html, @"\[([^\]]*)\]\((https?://[^)\s]*)\)", "<a href=\"$2\" target=\"_blank\">$1</a>");
        // A pair of asterisks around text becomes bold, as *a* gives <b>a</b>; a lone asterisk
        // stays as it is.
        html = Regex.Replace(html, @"\*([^*]+)\*", "<b>$1</b>");
        // Underscores inside a word or after a slash are left alone. For example, _hi_ becomes
        // <i>hi</i>, but my_var_name stays plain.
        html = Regex.Replace(html, @"(?<![\w/])_([^_]+)_(?!\w)", "<i>$1</i>");
        // Text between two backticks becomes inline code; an unpaired backtick stays as it is.
        return Regex.Replace(html, @"`([^`]+)`", "<code>$1</code>");
    }
}
