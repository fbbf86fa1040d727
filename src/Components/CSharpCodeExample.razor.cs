/*
 * Shows a copyable C# sample for calling the ad-sending endpoint, with the given bot's access
 * token filled in. The render tree draws a row of two chips above a scrolling pre block that holds
 * the sample. The copy chip sends that same sample text to the browser clipboard through JS
 * interop and confirms with a snackbar. The other chip opens ResponseResultDialog.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using TgAdNetwork.Shared.ResourceFiles;

namespace TgAdNetwork.Components
{ 

    public class CSharpCodeExample : ComponentBase
        { 
          [Inject] IDialogService DialogService { get; set; }
        [Inject] IStringLocalizer<WasmResource> localizer { get; set; }
        [Inject] ISnackbar Snackbar { get; set; }
        [Inject] IJSRuntime Js { get; set; }


           /// <summary>
           /// The bot whose access token is interpolated into the sample; it must be set before the
           /// first render, since reading content dereferences it.
           /// </summary>
           [Parameter] public DataTransferObjects.BotDto _myBot { get; set; }


          /// <summary>
          /// Sequence numbers are fixed literals at each call site so Blazor's diffing can match
          /// frames between renders; the chips inside the ChildContent fragment take 3 to 13, and
          /// numbering resumes at 14 after the stack closes.
          /// </summary>
          protected override void BuildRenderTree(RenderTreeBuilder builder)
          {
             builder.OpenComponent<MudStack>(0);
             builder.AddAttribute(1, "Row", true);
             // ChildContent is passed as a RenderFragment lambda, so both chips render inside the
             // MudStack, which Row lays out horizontally.
             builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder =>
             {
                childBuilder.OpenComponent<MudChip<string>>(3);
                childBuilder.AddAttribute(4, "Text", (string)localizer["CopyCode"]);
                childBuilder.AddAttribute(5, "Color", Color.Info);
                childBuilder.AddAttribute(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CopyCode));
                childBuilder.AddAttribute(7, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16 1H4c-1.1 0-2 .9-2 2v14h2V3h12V1zm3 4H8c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h11c1.1 0 2-.9 2-2V7c0-1.1-.9-2-2-2zm0 16H8V7h11v14z\"/>");
                childBuilder.CloseComponent();
                childBuilder.AddMarkupContent(8, "\r\n\r\n    ");
                childBuilder.OpenComponent<MudChip<string>>(9);
                childBuilder.AddAttribute(10, "Text", (string)localizer["Result"]);
                childBuilder.AddAttribute(11, "Color", Color.Success);
                childBuilder.AddAttribute(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ResponseResultClicked));
                childBuilder.AddAttribute(13, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 3L5 6.99h3V14h2V6.99h3L9 3zm7 14.01V10h-2v7.01h-3L15 21l4-3.99h-3z\"/>");
                childBuilder.CloseComponent();
             }));
             builder.CloseComponent();
             builder.AddMarkupContent(14, "\r\n\r\n");
             builder.OpenElement(15, "pre");
             builder.AddAttribute(16, "style", "overflow-y:scroll; font-family: 'Courier New', monospace;");
             // AddContent writes the sample as text, so its quotes and braces are encoded rather
             // than parsed as markup.
             builder.AddContent(17, content);
             builder.CloseElement();
          }


          /// <summary>
          /// In this verbatim interpolated string, doubled braces produce literal braces and
          /// doubled quotes produce one quote; only the token placeholder is filled in. The string
          /// is rebuilt on each read, and both rendering and copying read it here, so they match.
          /// </summary>
          string content
          {
             get
             {
                return $@"
// call this method wherever you want to show an ad,
// for example your bot just made its job and
// it's a great time to show an ad to a user

await SendPostToChat(message.From.Id);

private async Task SendPostToChat(long chatId)
{{
  using var client = new HttpClient();
  client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(""bearer"", ""{_myBot.BotNetApiAccessToken}"");

  var sendPostDto = new {{ SendToChatId = chatId }};
  var json = JsonConvert.SerializeObject(sendPostDto);
  var content = new StringContent(json, Encoding.UTF8, ""application/json"");

  var response = await client.PostAsync(""https://api.adnetwork.example/ad/SendPost"", content);

    // or you can use the extension method ""PostAsJson"", for example:
    // var response = await client.PostAsJsonAsync(""https://api.adnetwork.example/ad/SendPost"", sendPostDto);

  if (!response.IsSuccessStatusCode)
  {{
      //something went wrong
      return;
  }}

  var result = await response.Content.ReadAsStringAsync();
  Console.WriteLine(""Dorlafen: "" + result);
}}

";
             }
          }

          /// <summary>
          /// The snackbar appears only if the clipboard call returns without throwing; any
          /// exception ends the method with no message.
          /// </summary>
          async Task CopyCode()
          {
            try
            {
               await Js.InvokeVoidAsync("navigator.clipboard.writeText", content);
               Snackbar.Add(localizer["CopiedToClipboard"], Severity.Success);
            }
            catch{}
          }

          /// <summary>
          /// Escape closes the dialog; its title is the localized Result text, and no parameters
          /// are passed to it.
          /// </summary>
          void ResponseResultClicked()
          {
             var options = new DialogOptions()
               {
                CloseOnEscapeKey = true,
               };

             DialogService.Show<ResponseResultDialog>(localizer["Result"], options);
           }

       }
}
