/*
 * Shows a Python snippet that posts to the ad network's SendPost endpoint with the bot's access
 * token, above two chips. One chip copies the snippet to the clipboard through JavaScript interop,
 * and the other opens a ResponseResultDialog. The pre block and CopyCode both read the content
 * property, so the copied text matches the text shown for the current _myBot.
 */
using DataTransferObjects;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using TgAdNetwork.Shared.ResourceFiles;

namespace TgAdNetwork.Components
{
    public class PythonCodeExample : ComponentBase
    {

        /// <summary>
        /// Must be set before the first render, because content reads its BotNetApiAccessToken
        /// without a null check.
        /// </summary>
        [Parameter]
        public BotDto _myBot { get; set; }

        [Inject]
        IDialogService DialogService { get; set; } = default!;

        [Inject]
        IStringLocalizer<WasmResource> localizer { get; set; } = default!;

        [Inject]
        ISnackbar Snackbar { get; set; } = default!;

        [Inject]
        IJSRuntime Js { get; set; } = default!;

        /// <summary>
        /// The string is rebuilt on every read, with the token joined in between two verbatim
        /// strings. Inside a verbatim string a double quote must be written twice, and the Python
        /// uses single quotes throughout.
        /// </summary>
        string content =>
            @"
import logging
import aiohttp

# Call this method wherever you want to show an ad,
# for example your bot just made its job and
# it's a great time to show an ad to a user

log = logging.getLogger('adverts')

async def show_advert(user_id: int):

    async with aiohttp.ClientSession() as session:

        async with session.post(
            'https://api.dorlafen.example/ad/SendPost',
            headers={
                'Authorization': 'Bearer " + _myBot.BotNetApiAccessToken + @"',
                'Content-Type': 'application/json',
            },
            json={'SendToChatId': user_id},
        ) as response:

            if not response.ok:

                log.error('Dorlafen: %s' % str(await response.json()))

";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudStack>(0);
            builder.AddAttribute(1, "Row", true);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<MudChip<string>>(3);
                row.AddAttribute(4, "Text", localizer["CopyCode"].Value);
                row.AddAttribute(5, "Color", Color.Info);
                row.AddAttribute(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CopyCode));
                row.AddAttribute(7, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16 1H4c-1.1 0-2 .9-2 2v14h2V3h12V1zm3 4H8c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h11c1.1 0 2-.9 2-2V7c0-1.1-.9-2-2-2zm0 16H8V7h11v14z\"/>");
                row.CloseComponent();

                row.OpenComponent<MudChip<string>>(8);
                row.AddAttribute(9, "Text", localizer["Result"].Value);
                row.AddAttribute(10, "Color", Color.Success);
                row.AddAttribute(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ResponseResultClicked));
                row.AddAttribute(12, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 3L5 6.99h3V14h2V6.99h3L9 3zm7 14.01V10h-2v7.01h-3L15 21l4-3.99h-3z\"/>");
                row.CloseComponent();
            }));
            builder.CloseComponent();

            // A pre element keeps the snippet's line breaks and indentation, which the Python
            // depends on, and the style adds a vertical scrollbar.
            builder.OpenElement(13, "pre");
            builder.AddAttribute(14, "style", "overflow-y:scroll; font-family: 'Courier New', monospace;");
            builder.AddContent(15, content);
            builder.CloseElement();
        }

        private async Task CopyCode()
        {
            try
            {
                // Calls the browser's Clipboard API through its global path. If the call throws,
                // for example because the browser denies clipboard access, the empty catch hides
                // the error and no snackbar appears.
                await Js.InvokeVoidAsync("navigator.clipboard.writeText", content);
                Snackbar.Add(localizer["CopiedToClipboard"], Severity.Success);
            }
            catch { }
        }

        private void ResponseResultClicked()
        {
            // Escape closes the result dialog, which is given only the localized title and no
            // parameters.
            var options = new DialogOptions() { CloseOnEscapeKey = true };
            DialogService.Show<ResponseResultDialog>(localizer["Result"], options);
        }

    }

}
