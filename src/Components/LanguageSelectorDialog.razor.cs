/*
 * Dialog for choosing which languages a post excludes. On first render it copies the post's
 * current exclusions into InitialLanguagesExcluded, and InitSelected records the current selection
 * in selected. Submit turns selected into the exclusion list, sends it to the server only when the
 * post already has an Id, then writes it onto myPost and closes with an Ok result. The select and
 * unselect actions reset the initial list, raising loading and pausing briefly so the loading
 * state renders first.
 */
using Contracts;

namespace TgAdNetwork.Components;

public partial class LanguageSelectorDialog
{

    [Parameter]
    public DataTransferObjects.PostDto myPost { get; set; }

    /// <summary>
    /// Instance of the current dialog.
    /// </summary>
    [CascadingParameter] MudDialogInstance MudDialog { get; set; }


    [Inject]
    IStringLocalizer<WasmResource> localizer { get; set; }

    [Inject]
    HttpClient HttpClient { get; set; }

    [Inject]
    ISnackbar Snackbar { get; set; }

    string EmojiStyle { get; set; } = "";

    async Task UnselectAll()
    {
        loading = true; await InvokeAsync(StateHasChanged); await Task.Delay(50);

        InitialLanguagesExcluded.Clear();

        // Replaces the initial list with every key of Languages.ClientLanguages; selected itself
        // is not changed here.
        InitialLanguagesExcluded
            = Languages.ClientLanguages.Keys.ToList();

        loading = false; await InvokeAsync(StateHasChanged);
    }


    async Task SelectAll()
    {
        loading = true; await InvokeAsync(StateHasChanged); await Task.Delay(50);

        InitialLanguagesExcluded.Clear();

        // With selected cleared, Submit produces an empty exclusion list unless InitSelected
        // reports a new selection first.
        selected = null;

        loading = false; await InvokeAsync(StateHasChanged);
    }


    async Task CisOnly()
    {

    }

    private List<string> InitialLanguagesExcluded;

    async Task InitSelected(IReadOnlyCollection<string> slc)
    {
        selected = slc;

        await InvokeAsync(StateHasChanged);
    }

    private bool submitting = false;

    bool loading = false;

    IReadOnlyCollection<string> selected = null;

    protected override async void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        if (firstRender)
        {
            // Copying keeps edits from touching myPost.ExcludedLanguages until Submit succeeds.
            InitialLanguagesExcluded = myPost.ExcludedLanguages.ToList();

            await InvokeAsync(StateHasChanged);
        }
    }

    private async Task Submit()
    {
        try
        {
            submitting = true;

            List<string> languagesExcluded = new List<string>();

            // A null or empty selection yields an empty list, meaning no language is excluded.
            if (selected != null && selected.Any())
            {
                languagesExcluded = selected.ToList();
            }

            if (myPost.Id != 0) // edit mode
            {
                var patchResult = await HttpClient
                    .PostAsJsonAsync("postmanagement/SetExcludedLanguages",
                    new DataTransferObjects.PostDto()
                    {
                        Id = myPost.Id,
                        ExcludedLanguages = languagesExcluded
                    });

                if (!patchResult.IsSuccessStatusCode)
                {
                    // On a failed status the dialog stays open and myPost keeps its old list; the
                    // finally block still clears submitting.
                    return;
                }
            }

            // Also reached for a post with Id 0, where nothing is sent and only the passed-in
            // object holds the new list.
            myPost.ExcludedLanguages = languagesExcluded;
            MudDialog.Close(DialogResult.Ok(true));
        }
        catch
        {
            // Exceptions from the request show an error snackbar and leave the dialog open.
            Snackbar.Add(localizer["SomethingWentWrong"], Severity.Error);
        }
        finally
        {
            submitting = false; await InvokeAsync(StateHasChanged);
        }
    }


    void Cancel() => MudDialog.Cancel();


}
