/*
 * Asks the user to confirm, holds no state and sends no request. It reports the user's choice only
 * through the MudBlazor dialog result.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace TgAdNetwork.Components;

/// <summary>
/// Asks before the bot's API access token is replaced: the old token stops working. Ok closes with
/// a result; Cancel or Escape cancels, and then nothing is sent.
/// </summary>
public class ConfirmRevokeTokenDialog : ComponentBase
{
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; }

    [Inject] private IStringLocalizer<WasmResource> localizer { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudText>(2);
            // The explanation shown is the localized RevokeTokenDescription resource.
            content.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(4, localizer["RevokeTokenDescription"].Value)));
            content.CloseComponent();
        }));
        builder.AddAttribute(5, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(6);
            actions.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MudDialog.Cancel()));
            actions.AddAttribute(8, "ChildContent", (RenderFragment)(button => button.AddContent(9, localizer["Cancel"].Value)));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(10);
            // The error color and filled variant mark Ok as the destructive choice, set apart from
            // the plain Cancel button.
            actions.AddAttribute(11, "Color", Color.Error);
            actions.AddAttribute(12, "Variant", Variant.Filled);
            // The result data is always true; no other value travels with the confirmation.
            actions.AddAttribute(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MudDialog.Close(DialogResult.Ok(true))));
            actions.AddAttribute(14, "ChildContent", (RenderFragment)(button => button.AddContent(15, localizer["Ok"].Value)));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
