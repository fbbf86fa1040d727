/*
 * Shows a MudBlazor dialog, built directly with RenderTreeBuilder, that loads a text file of
 * numeric IDs for one post and sends them to the server. Picking a file runs UploadFile, which
 * reads it and hands the text to IdsChanged. IdsChanged parses the text into a set of distinct IDs
 * and updates the displayed count. Save runs Submit, which posts the set with the post's Id,
 * stores the returned count on myPost and closes the dialog with an OK result. The shared
 * submitting flag disables Save and shows a spinner during both upload and submit. Failures show
 * an error snackbar.
 */
using DataTransferObjects;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using System.Collections.Concurrent;
using System.Net.Http.Json;
using TgAdNetwork.Shared.ResourceFiles;

namespace TgAdNetwork.Components;

public class AddExceptedUsersDialog : ComponentBase
{
    /// <summary>
    /// SVG path markup passed as the upload button's StartIcon.
    /// </summary>
    const string UploadIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19.35 10.04C18.67 6.59 15.64 4 12 4 9.11 4 6.6 5.64 5.35 8.04 2.34 8.36 0 10.91 0 14c0 3.31 2.69 6 6 6h13c2.76 0 5-2.24 5-5 0-2.64-2.05-4.78-4.65-4.96zM14 13v4h-4v-4H7l5-5 5 5h-3z\"/>";

    /// <summary>
    /// Cascaded by the dialog host; Submit closes through it with an OK result and Cancel dismisses
    /// through it.
    /// </summary>
    [CascadingParameter] MudDialogInstance MudDialog { get; set; } = null!;

    /// <summary>
    /// Submit sends this post's Id and overwrites its ExceptedUsersCount with the server's reply.
    /// </summary>
    [Parameter]
    public PostDto myPost { get; set; } = new();

    /// <summary>
    /// Distinct IDs from the last parsed upload, shown with N0 formatting, so 12345 renders as
    /// 12,345 under an en-US culture.
    /// </summary>
    int countOfIds { get; set; }
    /// <summary>
    /// Used as a set: the keys are the distinct IDs and every value added is 0.
    /// </summary>
    ConcurrentDictionary<long, byte> dictionary = new();
    /// <summary>
    /// True while a file is being read or a submit is in flight. It disables Save but not Cancel.
    /// </summary>
    bool submitting;

    /// <summary>
    /// Every builder call keeps its own fixed sequence number so Blazor's diffing can match frames
    /// between renders, so the numbers must stay constant and must not be computed at run time.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudStack>(2);
            content.AddAttribute(3, "AlignItems", (AlignItems?)AlignItems.Center);
            content.AddAttribute(4, "Justify", (Justify?)Justify.Center);
            content.AddAttribute(5, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<MudText>(6);
                stack.AddAttribute(7, "Align", Align.Start);
                stack.AddAttribute(8, "Typo", Typo.button);
                stack.AddAttribute(9, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(10, localizer["ExceptedUsersDescription"].Value)));
                stack.CloseComponent();
                stack.AddMarkupContent(11, "\r\n\r\n            ");

                stack.OpenComponent<MudText>(12);
                stack.AddAttribute(13, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(14, localizer["ExceptUsersMaxCount"].Value)));
                stack.CloseComponent();
                stack.AddMarkupContent(15, "\r\n            ");

                stack.OpenComponent<MudText>(16);
                stack.AddAttribute(17, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(18, localizer["ExceptUsersUploadedIds"].Value);
                    text.AddContent(19, " ");
                    text.OpenElement(20, "b");
                    // Read on each render, so the new count appears only after UploadFile calls
                    // StateHasChanged.
                    text.AddContent(21, countOfIds.ToString("N0"));
                    text.CloseElement();
                }));
                stack.CloseComponent();
                stack.AddMarkupContent(22, "\r\n\r\n            ");

                stack.OpenComponent<MudText>(23);
                stack.AddAttribute(24, "Align", Align.Start);
                stack.AddAttribute(25, "Color", Color.Warning);
                stack.AddAttribute(26, "Typo", Typo.button);
                stack.AddAttribute(27, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(28, localizer["ExceptUsersUploadRules"].Value)));
                stack.CloseComponent();
                stack.AddMarkupContent(29, "\r\n\r\n            ");

                stack.OpenComponent<MudFileUpload<IBrowserFile>>(30);
                stack.AddAttribute(31, "Accept", ".txt, .xlsx, .csv, .rtf, .docx");
                // With MaximumFileCount at 1, the callback receives a single file.
                stack.AddAttribute(32, "FilesChanged", EventCallback.Factory.Create<IBrowserFile>(this, UploadFile));
                stack.AddAttribute(33, "MaximumFileCount", 1);
                // The button is the upload's activator, so clicking it opens the file picker.
                stack.AddAttribute(34, "ActivatorContent", (RenderFragment)(button =>
                {
                    button.OpenComponent<MudButton>(35);
                    button.AddAttribute(37, "Variant", Variant.Filled);
                    button.AddAttribute(38, "Color", Color.Primary);
                    button.AddAttribute(39, "StartIcon", UploadIcon);
                    button.AddAttribute(41, "ChildContent", (RenderFragment)(label =>
                        label.AddContent(42, localizer["Upload"].Value)));
                    button.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.AddAttribute(43, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(44);
            actions.AddAttribute(45, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(46, "ChildContent", (RenderFragment)(text =>
                text.AddContent(47, localizer["Cancel"].Value)));
            actions.CloseComponent();
            actions.AddMarkupContent(48, "\r\n        ");

            actions.OpenComponent<MudButton>(49);
            actions.AddAttribute(50, "Disabled", submitting);
            actions.AddAttribute(51, "Color", Color.Primary);
            actions.AddAttribute(52, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            actions.AddAttribute(53, "ChildContent", (RenderFragment)(buttonContent =>
            {
                buttonContent.OpenComponent<MudStack>(54);
                buttonContent.AddAttribute(55, "Row", true);
                buttonContent.AddAttribute(56, "ChildContent", (RenderFragment)(row =>
                {
                    row.AddContent(57, localizer["Save"].Value);
                    // The spinner is part of the button content only while submitting is true.
                    if (submitting)
                    {
                        row.OpenComponent<MudProgressCircular>(58);
                        row.AddAttribute(59, "Class", "ms-n1");
                        row.AddAttribute(60, "Size", Size.Small);
                        row.AddAttribute(61, "Color", Color.Primary);
                        row.AddAttribute(62, "Indeterminate", true);
                        row.CloseComponent();
                    }
                }));
                buttonContent.CloseComponent();
            }));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Because it returns void, the event callback cannot await it. The try/catch/finally reports
    /// read and parse errors and always clears submitting and re-renders.
    /// </summary>
    async void UploadFile(IBrowserFile file)
    {
        try
        {
            submitting = true;
            // InvokeAsync runs StateHasChanged on the renderer's context, which matters after
            // awaits that may resume elsewhere.
            await InvokeAsync(StateHasChanged);

            // Files over 50 MB (52,428,800 bytes) make OpenReadStream throw; the catch reports it,
            // leaving the previous IDs and count unchanged.
            using var stream = file.OpenReadStream(maxAllowedSize: 1024 * 1024 * 50);
            using var ms = new MemoryStream();
            await stream.CopyToAsync(ms);
            // The whole file is decoded as UTF-8 into one string before parsing.
            var fileContent = System.Text.Encoding.UTF8.GetString(ms.ToArray());
            // Replaces any IDs from an earlier upload.
            IdsChanged(fileContent);
        }
        catch
        {
            Snackbar.Add(localizer["SomethingWentWrong"], Severity.Error);
        }
        finally
        {
            submitting = false;
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Splits on spaces, carriage returns and line feeds, drops blank tokens, keeps tokens that
    /// parse as long, and deduplicates them. For example, "123 abc\r\n456 123" gives the tokens
    /// 123, abc, "", 456 and 123. The blank is dropped, abc fails to parse, and the set ends as
    /// {123, 456} with a count of 2.
    /// </summary>
    void IdsChanged(string newIds)
    {
        try
        {
            dictionary.Clear();
            var ids = newIds.Split(' ', '\n', '\r')
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .ToList()
                .Select(s =>
                {
                    // Tokens such as "1,2" or "1.5" fail here and are skipped. A leading sign is
                    // accepted.
                    var r = long.TryParse(s, out var d);
                    if (r)
                        return d;
                    return (long?)null;
                })
                .Where(l => l != null)
                .Select(l => l!.Value)
                .ToList();
            // A new, empty set is built for each upload, so a file with no valid IDs leaves the
            // count at 0.
            dictionary = new ConcurrentDictionary<long, byte>();
            foreach (var telegramId in ids)
                dictionary.TryAdd(telegramId, 0);
            countOfIds = dictionary.Count;
        }
        catch 
        { 
        }

    }

    /// <summary>
    /// Sends the parsed IDs and, when the reply succeeds, records the new count and closes the
    /// dialog.
    /// </summary>
    async Task Submit()
    {
        try
        {
            submitting = true;

            // With nothing uploaded, no request is sent. The finally block still resets
            // submitting, and the dialog stays open with no message.
            if (dictionary.Count == 0)
                return;

            // ConcurrentDictionary does not guarantee key order, so the IDs may not be sent in
            // file order.
            ExceptUsersDto dto = new() { PostId = myPost.Id, ExceptedUsers = dictionary.Keys.ToList() };

            var response = await HttpClient.PostAsJsonAsync("postmanagement/AddExceptedUsersFromPost", dto);
            // On a non-success status, Submit returns without a snackbar and the dialog stays
            // open.
            if (!response.IsSuccessStatusCode)
                return;

            var result = await response.Content.ReadAsStringAsync();
            // The response body must be a plain integer; it becomes the post's new excluded-user
            // count. A non-numeric body throws into the catch, which reports it, and the dialog
            // stays open.
            myPost.ExceptedUsersCount = int.Parse(result);
            // Closes with true only after the post's count has been updated.
            MudDialog.Close(DialogResult.Ok(true));
        }
        catch
        {
            Snackbar.Add(localizer["SomethingWentWrong"], Severity.Error);
        }
        finally
        {
            submitting = false;
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Dismisses the dialog without a result. This button stays enabled while submitting.
    /// </summary>
    void Cancel() => MudDialog.Cancel();

    /// <summary>
    /// Supplies the localized strings for every label and for the error snackbar.
    /// </summary>
    [Inject]
    IStringLocalizer<WasmResource> localizer { get; set; } = null!;

    /// <summary>
    /// Used by Submit for the JSON POST.
    /// </summary>
    [Inject]
    HttpClient HttpClient { get; set; } = null!;

    /// <summary>
    /// Shows the error message when upload or submit fails.
    /// </summary>
    [Inject]
    ISnackbar Snackbar { get; set; } = null!;
}
