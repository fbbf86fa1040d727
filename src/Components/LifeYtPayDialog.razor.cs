/*
 * Dialog that receives a Link parameter and closes itself through the cascaded dialog instance
 * when cancelled.
 */
namespace TgAdNetwork.Components;

public partial class LifeYtPayDialog
{
    [Parameter]
    public string Link { get; set; }

    /// <summary>
    /// Instance of the current dialog
    /// </summary>
    [CascadingParameter]
    MudDialogInstance MudDialog { get; set; }

    void Cancel() => MudDialog.Cancel();

    [Inject]
    ISnackbar Snackbar { get; set; }

    [Inject]
    IStringLocalizer<WasmResource> localizer { get; set; }

    [Inject]
    HttpClient HttpClient { get; set; }
}
