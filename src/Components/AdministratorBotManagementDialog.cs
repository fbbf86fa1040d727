/*
 * Edits a bot's category and restriction in a modal dialog. The dialog copies both values into
 * private fields once at start, and the select and switch change only those copies. Save posts the
 * copies to admin/UpdateBot, and only after the server accepts them does it copy them back into
 * the passed bot. A refused request leaves the dialog open with the user's choices intact.
 */
using Contracts;
using DataTransferObjects;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace TgAdNetwork.Components;

/// <summary>
/// Lets an administrator set a bot's category and restriction. A successful save writes both into
/// the same bot instance the caller passed and closes Ok; Cancel changes nothing.
/// </summary>
public class AdministratorBotManagementDialog : ComponentBase
{
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; }
    [Parameter] public BotDto bot { get; set; }

    [Inject] private HttpClient HttpClient { get; set; }
    [Inject] private ISnackbar Snackbar { get; set; }
    [Inject] private IStringLocalizer<WasmResource> localizer { get; set; }

    /// <summary>
    /// Working copies of the two editable values; until a save succeeds, the caller's bot keeps its
    /// original values.
    /// </summary>
    private Category _category;
    private bool _isRestricted;
    /// <summary>
    /// True while the update request is pending. The Save button is rendered disabled during that
    /// time, so repeated clicks do not send a second request.
    /// </summary>
    private bool _submitting;

    /// <summary>
    /// Runs once, so the copies are taken from the bot as it was when the dialog opened. A bot
    /// passed as null fails here.
    /// </summary>
    protected override void OnInitialized()
    {
        _category = bot.Category;
        _isRestricted = bot.IsRestricted;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudText>(2);
            content.AddAttribute(3, "Typo", Typo.subtitle1);
            content.AddAttribute(4, "ChildContent", (RenderFragment)(text => text.AddContent(5, $"@{bot.Username}")));
            content.CloseComponent();

            content.OpenComponent<MudSelect<Category>>(6);
            content.AddAttribute(7, "Label", "Category");
            content.AddAttribute(8, "Value", _category);
            // Updates only the local copy; nothing reaches the server or the caller's bot until
            // Save.
            content.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<Category>(this, category => _category = category));
            content.AddAttribute(10, "ChildContent", (RenderFragment)(items =>
            {
                // Builds one item per Category member, so adding a member to the enum adds an item
                // here. Each item's label is the localized resource named after the member.
                foreach (var category in Enum.GetValues<Category>())
                {
                    items.OpenComponent<MudSelectItem<Category>>(11);
                    items.AddAttribute(12, "Value", category);
                    items.AddAttribute(13, "ChildContent", (RenderFragment)(item => item.AddContent(14, localizer[category.ToString()].Value)));
                    items.CloseComponent();
                }
            }));
            content.CloseComponent();

            content.OpenComponent<MudSwitch<bool>>(15);
            content.AddAttribute(16, "Label", "Restricted");
            content.AddAttribute(17, "Color", Color.Error);
            content.AddAttribute(18, "Value", _isRestricted);
            content.AddAttribute(19, "ValueChanged", EventCallback.Factory.Create<bool>(this, restricted => _isRestricted = restricted));
            content.CloseComponent();
        }));
        builder.AddAttribute(20, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(21);
            actions.AddAttribute(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MudDialog.Cancel()));
            actions.AddAttribute(23, "ChildContent", (RenderFragment)(button => button.AddContent(24, "Cancel")));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(25);
            actions.AddAttribute(26, "Color", Color.Primary);
            actions.AddAttribute(27, "Disabled", _submitting);
            actions.AddAttribute(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            actions.AddAttribute(29, "ChildContent", (RenderFragment)(button => button.AddContent(30, "Save")));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private async Task Save()
    {
        _submitting = true;
        try
        {
            // The body sets only Id, Category and IsRestricted. Every other BotDto field is sent
            // with its default value: null, 0 or false.
            var response = await HttpClient.PostAsJsonAsync("admin/UpdateBot", new BotDto { Id = bot.Id, Category = _category, IsRestricted = _isRestricted });
            // On a refused request the user sees an error and the dialog stays open, so they can
            // retry or cancel. The bot has not been changed at this point.
            if (!response.IsSuccessStatusCode)
            {
                Snackbar.Add("Something went wrong", Severity.Error);
                return;
            }

            // The caller holds the same instance, so it sees the new values without reading the
            // dialog result.
            bot.Category = _category;
            bot.IsRestricted = _isRestricted;
            MudDialog.Close(DialogResult.Ok(true));
        }
        finally
        {
            // Runs even when the request throws, which re-enables Save. The exception still
            // propagates out of Save.
            _submitting = false;
        }
    }
}
