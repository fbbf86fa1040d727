/*
 * Lets the user pick a daily start and end time for a post in a MudBlazor dialog and sends them to
 * the server as a schedule. BuildRenderTree draws two time pickers bound to timeFrom and timeTill,
 * a note showing the local time zone and clock, and Cancel and Save buttons. Save runs Submit,
 * which checks the interval, turns both local times into UTC instants on today's date, posts a
 * ScheduleDto and closes the dialog with the post the server returns. Submit and the render code
 * share the submitting flag, which disables Save and shows a spinner while the request runs.
 */
namespace TgAdNetwork.Components
{
    using Blazored.LocalStorage;
    using DataTransferObjects;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.Extensions.Localization;
    using Microsoft.JSInterop;
    using MudBlazor;
    using System;
    using System.Net.Http;
    using System.Net.Http.Json;
    using TgAdNetwork.Shared.ResourceFiles;

    /// <summary>
    /// Диалог выбора интервала времени. 
    /// </summary>
    public class TimePickerDialog : ComponentBase
    {
        /// <summary>
        /// Cascaded in by the dialog host; Submit and Cancel close the dialog through it, and those
        /// close results are what the dialog's opener receives.
        /// </summary>
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; } = default!;

        /// <summary>
        /// The post being scheduled. An Id of 0 skips the request entirely, and on success this is
        /// replaced by the server's copy.
        /// </summary>
        [Parameter] public PostDto myPost { get; set; } = default!;

        [Inject] private ILocalStorageService localStorage { get; set; } = default!;
        [Inject] private IJSRuntime Js { get; set; } = default!;

        [Inject] private NavigationManager UriHelper { get; set; } = default!;
        [Inject] private ISnackbar Snackbar { get; set; } = default!;
        [Inject] private IStringLocalizer<WasmResource> localizer { get; set; } = default!;
        [Inject] HttpClient HttpClient { get; set; } = default!;

        /// <summary>
        /// Default window is 10:00 to 22:00. The pickers write back through TimeChanged, so these
        /// always hold the last picked values.
        /// </summary>
        private TimeSpan? timeFrom = new TimeSpan(10, 0, 0);
        private TimeSpan? timeTill = new TimeSpan(22, 0, 0);
        /// <summary>
        /// True only while Submit runs. It is reset in Submit's finally block so Save becomes
        /// usable again after any outcome.
        /// </summary>
        private bool submitting;

        /// <summary>
        /// Sequence numbers are fixed literals so Blazor's diff can match each frame across
        /// renders. A new frame needs its own number that no other frame uses.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudText>(2);
                content.AddAttribute(3, "Align", Align.Center);
                content.AddAttribute(4, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(5, (string)localizer["ScheduleDescription"]);
                }));
                content.CloseComponent();
                content.AddMarkupContent(6, "\r\n\r\n        ");

                content.OpenComponent<MudTimePicker>(7);
                content.AddAttribute(8, "TimeFormat", "HH:mm");
                content.AddAttribute(9, "Placeholder", "00:00");
                content.AddAttribute(10, "Editable", true);
                content.AddAttribute(11, "Orientation", Orientation.Landscape);
                content.AddAttribute(12, "Variant", Variant.Text);
                content.AddAttribute(13, "Label", (string)localizer["FromTime"]);
                content.AddAttribute(14, "AmPm", false);
                content.AddAttribute(15, "TimeEditMode", TimeEditMode.Normal);
                content.AddAttribute(16, "Time", timeFrom);
                // Two-way binding: the picker reads Time and reports edits here, which updates the
                // field used by Submit.
                content.AddAttribute(17, "TimeChanged", EventCallback.Factory.Create<TimeSpan?>(this, value => { timeFrom = value; }));
                content.CloseComponent();
                content.AddMarkupContent(18, "\r\n        ");

                content.OpenComponent<MudTimePicker>(19);
                content.AddAttribute(20, "TimeFormat", "HH:mm");
                content.AddAttribute(21, "Placeholder", "00:00");
                content.AddAttribute(22, "Editable", true);
                content.AddAttribute(23, "Label", (string)localizer["TillTime"]);
                content.AddAttribute(24, "TimeEditMode", TimeEditMode.Normal);
                content.AddAttribute(25, "Time", timeTill);
                content.AddAttribute(26, "TimeChanged", EventCallback.Factory.Create<TimeSpan?>(this, value => { timeTill = value; }));
                content.CloseComponent();
                content.AddMarkupContent(27, "\r\n        ");

                content.OpenComponent<MudText>(28);
                content.AddAttribute(29, "Color", Color.Info);
                content.AddAttribute(30, "ChildContent", (RenderFragment)(text =>
                {
                    text.OpenElement(31, "small");
                    string byLocalTime = localizer["ByLocalTime"];
                    // Read at render time, so the shown clock only changes when the dialog
                    // re-renders.
                    string now = DateTimeOffset.Now.ToString("HH:mm");
                    text.AddContent(32, $"{byLocalTime}: {TimeZoneInfo.Local}, {now}");
                    text.CloseElement();
                }));
                content.CloseComponent();
            }));
            builder.AddAttribute(33, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(34);
                actions.AddAttribute(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                actions.AddAttribute(36, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(37, (string)localizer["Cancel"]);
                }));
                actions.CloseComponent();
                actions.AddMarkupContent(38, "\r\n        ");

                actions.OpenComponent<MudButton>(39);
                // Prevents a second click from starting another request while one is in flight.
                actions.AddAttribute(40, "Disabled", submitting);
                actions.AddAttribute(41, "Color", Color.Primary);
                actions.AddAttribute(42, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
                actions.AddAttribute(43, "ChildContent", (RenderFragment)(button =>
                {
                    button.OpenComponent<MudStack>(44);
                    button.AddAttribute(45, "Row", true);
                    button.AddAttribute(46, "ChildContent", (RenderFragment)(stack =>
                    {
                        stack.AddContent(47, (string)localizer["Save"]);
                        if (submitting)
                        {
                            stack.OpenComponent<MudProgressCircular>(48);
                            stack.AddAttribute(49, "Class", "ms-n1");
                            stack.AddAttribute(50, "Size", Size.Small);
                            stack.AddAttribute(51, "Color", Color.Primary);
                            stack.AddAttribute(52, "Indeterminate", true);
                            stack.CloseComponent();
                        }
                    }));
                    button.CloseComponent();
                }));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private async void Submit()
        {
            try
            {
                submitting = true;

                // Unsaved posts get no schedule request. The dialog closes with the unchanged post
                // and the app goes to the post list.
                if (myPost.Id == 0)
                {
                    MudDialog.Close(DialogResult.Ok(myPost));
                    UriHelper.NavigateTo("/myposts");
                    return;
                }

                // Only an identical hour and minute is refused here. Any other pair goes on to the
                // server, including one where till is earlier than from.
                if (timeFrom!.Value.Hours == timeTill!.Value.Hours)
                {
                    if (timeFrom.Value.Minutes == timeTill.Value.Minutes)
                    {
                        Snackbar.Add(localizer["TooShortInterval"], Severity.Error);
                        return;
                    }
                }

                // Both picked times are placed on today's local date with the current local
                // offset, then converted to UTC. With offset +03:00, 10:00 becomes 07:00Z and
                // 22:00 becomes 19:00Z.
                var dateTimeLocal = DateTimeOffset.UtcNow.ToLocalTime();
                var offset = dateTimeLocal.Offset;
                var scheduleFrom = new DateTimeOffset(dateTimeLocal.Year, dateTimeLocal.Month, dateTimeLocal.Day, timeFrom.Value.Hours, timeFrom.Value.Minutes, 0, offset).ToUniversalTime();
                var scheduleTill = new DateTimeOffset(dateTimeLocal.Year, dateTimeLocal.Month, dateTimeLocal.Day, timeTill.Value.Hours, timeTill.Value.Minutes, 0, offset).ToUniversalTime();

                // Keeps the UTC hour and minute of the till time but puts it on the UTC calendar
                // day of the start time, with zero offset. In the +03:00 example the result is
                // 19:00Z on the same day as 07:00Z.
                var scheduleTillUtc = new DateTimeOffset(scheduleFrom.Year, scheduleFrom.Month, scheduleFrom.Day, scheduleTill.Hour, scheduleTill.Minute, 0, TimeSpan.FromHours(0));

                ScheduleDto ScheduleDto = new()
                {
                    PostId = myPost.Id,
                    UtcScheduleFrom = scheduleFrom,
                    UtcScheduleTill = scheduleTillUtc
                };

                // A non-success status shows the generic error below. Exceptions from the call or
                // the JSON read reach the catch and show the same message.
                HttpResponseMessage response = await HttpClient.PostAsJsonAsync("/postmanagement/setschedule", ScheduleDto);

                if (response.IsSuccessStatusCode)
                {
                    PostDto? result = await response.Content.ReadFromJsonAsync<PostDto?>();

                    // A 2xx reply can still refuse the schedule. The enum value's name is used as
                    // the localizer key for the warning, and the dialog stays open so the user can
                    // change the times.
                    if (result!.NotSuccessExplanation is not Contracts.NotSuccessExplanation.Success)
                    {
                        Snackbar.Add(localizer[result.NotSuccessExplanation.ToString()], Severity.Warning);
                        return;
                    }

                    myPost = result;

                    // Returns the server's post to the dialog's opener.
                    MudDialog.Close(DialogResult.Ok(result));
                }
                else
                {
                    Snackbar.Add(localizer["SomethingWentWrong"], Severity.Error);
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                Snackbar.Add(localizer["SomethingWentWrong"], Severity.Error);
            }
            finally
            {
                submitting = false;
                // Goes through InvokeAsync because this runs after awaits, so the re-render is
                // queued on the component's dispatcher to show the reset submitting state.
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Closes the dialog with a canceled result and sends no request.
        /// </summary>
        private void Cancel() => MudDialog.Cancel();
    }
}
