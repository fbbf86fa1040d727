/*
 * Shows a PHP snippet that calls the ad-sending endpoint with the current bot's access token, plus
 * two chips above it. One chip copies the snippet to the clipboard through JS interop and reports
 * the outcome in a snackbar. The other chip opens ResponseResultDialog. The snippet is built from
 * _myBot on demand, so the displayed and copied text always match.
 */
using System;
using System.Threading.Tasks;

using TgAdNetwork.Data;
using Blazored.LocalStorage;

using DataTransferObjects;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Extensions.Localization;

using MudBlazor;

using TgAdNetwork;
using TgAdNetwork.Shared;
using TgAdNetwork.Shared.ResourceFiles;

namespace TgAdNetwork.Components;

public class PhpCodeExample : ComponentBase
{
    /// <summary>
    /// Supplies BotNetApiAccessToken, which is spliced into the snippet; it must be set before the
    /// first render, or building content throws a NullReferenceException.
    /// </summary>
    [Parameter] public BotDto _myBot { get; set; }

    [Inject] private IStringLocalizer<WasmResource> localizer { get; set; }

    [Inject] private ISnackbar Snackbar { get; set; }

    [Inject] private IJSRuntime Js { get; set; }
    [Inject] private IDialogService DialogService { get; set; }




    /// <summary>
    /// Computed on each read, so both the rendered block and the copied text use the token of the
    /// current _myBot. Doubled quotes are literal quote characters inside the verbatim string.
    /// </summary>
    private string content => @"
<?php 
// call this function wherever you want to show an ad, 
// for example your bot just made its job and 
// it's a great time to show an ad to a user
sendPostToChat($chatId);

function sendPostToChat($chatId) {
  $url = ""https://api.adnetwork.example/ad/SendPost"";  $data = array('SendToChatId' => $chatId);
  $payload = json_encode($data);

  $ch = curl_init($url);
  curl_setopt($ch, CURLOPT_POSTFIELDS, $payload);
  curl_setopt($ch, CURLOPT_HTTPHEADER, array('Content-Type:application/json', 'Authorization: bearer " + _myBot.BotNetApiAccessToken + @"'));
  curl_setopt($ch, CURLOPT_RETURNTRANSFER, true);

  $result = curl_exec($ch);
  $status_code = curl_getinfo($ch, CURLINFO_HTTP_CODE);
  curl_close($ch);

  if ($status_code != 200) {
      // something went wrong
      return;
  }

  echo ""Dorlafen: "" . $result;
}
?>

";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddAttribute(1, "Row", true);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<MudChip<string>>(3);
            stack.AddAttribute(4, "Text", localizer["CopyCode"].Value);
            stack.AddAttribute(5, "Color", Color.Info);
            // Creating the callback with this as receiver makes the click re-render this component
            // after CopyCode finishes.
            stack.AddAttribute(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CopyCode));
            stack.AddAttribute(7, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16 1H4c-1.1 0-2 .9-2 2v14h2V3h12V1zm3 4H8c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h11c1.1 0 2-.9 2-2V7c0-1.1-.9-2-2-2zm0 16H8V7h11v14z\"/>");
            stack.CloseComponent();
            stack.AddMarkupContent(8, "\r\n\r\n    ");
            stack.OpenComponent<MudChip<string>>(9);
            stack.AddAttribute(10, "Text", localizer["Result"].Value);
            stack.AddAttribute(11, "Color", Color.Success);
            stack.AddAttribute(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ResponseResultClicked));
            stack.AddAttribute(13, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 3L5 6.99h3V14h2V6.99h3L9 3zm7 14.01V10h-2v7.01h-3L15 21l4-3.99h-3z\"/>");
            stack.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(14, "\r\n\r\n");
        builder.OpenElement(15, "pre");
        builder.AddAttribute(16, "style", "overflow-y:scroll; font-family: 'Courier New', monospace;");
        // AddContent encodes the string as text, so the PHP tags appear literally instead of being
        // parsed as HTML.
        builder.AddContent(17, content);
        builder.CloseElement();
    }


    private async Task CopyCode()
    {
        try
        {



            // The browser can refuse clipboard access; the exception then skips the success
            // snackbar and an error is shown instead.
            await Js.InvokeVoidAsync("navigator.clipboard.writeText", content);
            Snackbar.Add(localizer["CopiedToClipboard"], Severity.Success);

        }
        catch (Exception ex)
        {
            // Any failure ends here with the generic error message, not only a refused clipboard.
            Snackbar.Add(localizer["SomethingWentWrong"], Severity.Error);
        }
    }

    void ResponseResultClicked()
    {
        // Opens the dialog with no parameters, titled with the same localized Result text as the
        // chip, and closable with the Escape key.
        DialogService.Show<ResponseResultDialog>(localizer["Result"], new DialogOptions { CloseOnEscapeKey = true });
    }


}
