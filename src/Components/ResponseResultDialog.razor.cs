/*
 * Builds a MudBlazor dialog directly in BuildRenderTree rather than from Razor markup. A
 * scrollable container holds a localized description, a sample success response and a fixed list
 * of numeric result codes, and a single button closes the dialog. Submit closes the dialog through
 * the cascaded MudDialogInstance, so the component works only when shown through MudBlazor's
 * dialog service, which supplies that cascade.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;

using TgAdNetwork.Shared.ResourceFiles;

namespace TgAdNetwork.Components
{
    public class ResponseResultDialog : ComponentBase
    {
        /// <summary>
        /// This is raw HTML, rendered with AddMarkupContent, so its tags are emitted as markup
        /// instead of escaped text.
        /// </summary>
        private const string SuccessSample =
            "<pre>\r\n{\"SendPostResult\":1}\r\n\r\n</pre>\r\n\r\n";

        private const string ResultCodes =
            "<pre style=\"overflow-y:scroll; font-family: 'Courier New', monospace;\">\r\n" +
            "Undefined = 0,\r\n" +
            "Success = 1,\r\n" +
            "RevokedTokenError = 2,\r\n" +
            "UserForbiddenError = 3,\r\n" +
            "ToManyRequestsError = 4,\r\n" +
            "OtherBotApiError = 5,\r\n" +
            "OtherError = 6,\r\n" +
            "\r\n" +
            "AdLimited = 7,\r\n" +
            "NoAds = 8,\r\n" +
            "BotIsNotEnabled=9,\r\n" +
            "Banned=10,\r\n" +
            "InReview=11,\r\n" +
            "</pre>";

        [CascadingParameter]
        MudDialogInstance MudDialog { get; set; } = default!;

        /// <summary>
        /// Closing with Ok(true) lets whoever awaits the dialog's result see a non-cancelled
        /// result.
        /// </summary>
        void Submit() => MudDialog.Close(DialogResult.Ok(true));
        void Cancel() => MudDialog.Cancel();

        [Inject]
        IStringLocalizer<WasmResource> localizer { get; set; } = default!;

        /// <summary>
        /// Sequence numbers 0 to 16 are fixed literals, one per source position. Blazor's diffing
        /// relies on them staying stable across renders, so a new frame needs a new unused number
        /// rather than a renumbering.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudContainer>(2);
                content.AddAttribute(3, "Style", "max-height: 300px; overflow-y: scroll");
                content.AddAttribute(4, "ChildContent", (RenderFragment)(body =>
                {
                    // AddContent HTML-encodes the localized string, unlike the markup frames that
                    // follow it.
                    body.AddContent(5, localizer["ResultDescription"].Value);
                    body.AddMarkupContent(6, "\r\n            <br>\r\n            <br>\r\n\r\n");
                    body.AddMarkupContent(7, "<p style=\"color:limegreen\"><b>\"200 OK\":</b></p>\r\n");
                    body.AddMarkupContent(8, SuccessSample);
                    body.AddMarkupContent(9, ResultCodes);
                }));
                content.CloseComponent();
            }));
            builder.AddAttribute(10, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(11);
                actions.AddAttribute(12, "Variant", Variant.Filled);
                actions.AddAttribute(13, "Color", Color.Info);
                // The callback is bound with this component as receiver, so after Submit runs
                // Blazor also re-renders this component.
                actions.AddAttribute(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
                actions.AddAttribute(15, "ChildContent", (RenderFragment)(label =>
                {
                    label.AddContent(16, "Ok");
                }));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
