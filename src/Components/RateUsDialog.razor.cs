/*
 * Shows a star-rating dialog whose label follows the hovered or chosen rating, with an OK button
 * that stays disabled until a rating is chosen. A rating of 4 or 5 turns that button into a link
 * that opens one of two review pages in a new tab. Submit records in local storage that the user
 * has been prompted, thanks them and closes the dialog. The rating's callbacks update selectedVal
 * and activeVal, and both the label and the button are rendered from these two fields.
 */
using DataTransferObjects;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using TgAdNetwork.Shared.ResourceFiles;
using Blazored.LocalStorage;
using System.Net.Http;

namespace TgAdNetwork.Components
{
    public class RateUsDialog : ComponentBase
    {
        [Inject]
        ILocalStorageService localStorage { get; set; } = default!;

        [Inject]
        IJSRuntime Js { get; set; } = default!;

        [Inject]
        NavigationManager UriHelper { get; set; } = default!;

        [CascadingParameter]
        MudDialogInstance MudDialog { get; set; } = default!;

        [Inject]
        ISnackbar Snackbar { get; set; } = default!;

        [Inject]
        IStringLocalizer<WasmResource> localizer { get; set; } = default!;

        [Inject]
        HttpClient HttpClient { get; set; } = default!;
        string trustPilotUri = "https://www.trustpilot.com/review/dorlafen.example";
        string productHuntUri = "https://www.producthunt.com/products/dorlafen/reviews/new";

        /// <summary>
        /// 0 means no rating has been chosen yet; the SelectedValueChanged callback stores the
        /// clicked value here.
        /// </summary>
        private int selectedVal;
        /// <summary>
        /// Holds the hovered rating, or null. While it has a value, LabelText uses it in place of
        /// selectedVal.
        /// </summary>
        private int? activeVal = null;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(body =>
            {
                body.OpenElement(2, "div");
                body.AddAttribute(3, "class", "d-flex flex-column align-center");

                body.OpenComponent<MudRating>(4);
                body.AddAttribute(5, "Size", Size.Large);
                // Callbacks created with this as their receiver re-render the component after they
                // run, so the label and the button follow each hover and selection.
                body.AddAttribute(6, "HoveredValueChanged", EventCallback.Factory.Create<int?>(this, HandleHoveredValueChanged));
                body.AddAttribute(7, "SelectedValue", selectedVal);
                body.AddAttribute(8, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, value => selectedVal = value));
                body.CloseComponent();

                body.OpenComponent<MudText>(9);
                body.AddAttribute(10, "Typo", Typo.subtitle2);
                body.AddAttribute(11, "ChildContent", (RenderFragment)(text => text.AddContent(12, LabelText)));
                body.CloseComponent();

                body.CloseElement();
            }));
            builder.AddAttribute(13, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(14);
                // Href is computed on every render, so GetUri may pick the other review page each
                // time the dialog re-renders. Ratings from 1 to 3 leave the button without a link.
                actions.AddAttribute(15, "Href", selectedVal == 5 || selectedVal == 4 ? GetUri() : null);
                actions.AddAttribute(16, "Target", "_blank");
                actions.AddAttribute(17, "Disabled", selectedVal == 0);
                actions.AddAttribute(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
                actions.AddAttribute(19, "ChildContent", (RenderFragment)(text => text.AddContent(20, localizer["Ok"].Value)));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void HandleHoveredValueChanged(int? val)
        {
            activeVal = val;
        }

        private string LabelText
        {
            get
            {
                // Hover takes precedence: hovering 2 while 5 is selected shows the Bad text. With
                // no hover and nothing selected, the value 0 falls through to the prompt text.
                return (activeVal ?? selectedVal) switch
                {
                    1 => localizer["VeryBad"],
                    2 => localizer["Bad"],
                    3 => localizer["Sufficient"],
                    4 => localizer["Good"],
                    5 => localizer["Awesome"],
                    _ => localizer["PromptReviewDescription"]
                };
            }
        }

        private string GetUri()
        {
            // Next(0, 100) yields 0 to 99, and values 0 to 49 pick Product Hunt. That gives 50 of
            // 100 outcomes to each.
            int val = new Random().Next(0, 100);
            return val < 50 ? productHuntUri : trustPilotUri;

        }

        /// <summary>
        /// Callers don't await this, so Submit and Cancel close the dialog without waiting for the
        /// write. A failed write is ignored and the key is left unset.
        /// </summary>
        private async void SetPrompted()
        {
            try
            {
                await localStorage.SetItemAsync("promptrateus", true);
            }
            catch { }
        }

        private void Submit()
        {
            // Marks the user as prompted whatever rating was chosen. The dialog then closes as
            // cancelled, so the caller receives no rating.
            SetPrompted();
            Snackbar.Add(localizer["ThankYou"], Severity.Success);
            MudDialog.Cancel();
        }

        private void Cancel()
        {
            // Records the prompt the same way Submit does, but closes without the thank-you
            // message.
            SetPrompted();
            MudDialog.Cancel();
        }
    }
}
