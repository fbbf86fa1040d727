/*
 * Builds a JavaScript snippet that posts an ad request to the network's API with the bot's access
 * token filled in, and lets the user copy it to the clipboard or open a result dialog. Because
 * content is a computed property, the snippet is rebuilt from the current _myBot on every read.
 */
namespace TgAdNetwork.Components;

public partial class JavaScriptCodeExample
{
    private string content
    {
        get
        {
            // The $$ raw string means only doubled braces interpolate C# values, so the single
            // braces of the JavaScript functions and objects stay literal text.
            return
                $$"""

                // call this method wherever you want to show an ad,
                // for example your bot just made its job and
                // it's a great time to show an ad to a user

                SendPostToChat(message.from.id);

                async function SendPostToChat(chatId) {
                  const token = "{{_myBot.BotNetApiAccessToken}}";

                  const headers = new Headers();
                  headers.append("Authorization", `bearer ${token}`);

                  const sendPostDto = { SendToChatId: chatId };
                  const json = JSON.stringify(sendPostDto);
                  const content = new Blob([json], { type: "application/json" });

                  const response = await fetch("https://api.adnetwork.example/ad/SendPost", {
                    method: "POST",
                    body: content,
                    headers: headers,
                  });

                  if (!response.ok) {
                    // something went wrong
                    return;
                  }

                  const result = await response.text();
                }


                """;
        }
    }

    [Inject]
    IDialogService DialogService { get; set; }
    [Inject]
    IStringLocalizer<WasmResource> localizer { get; set; }
    [Inject]
    ISnackbar Snackbar { get; set; }

    [Inject]
    IJSRuntime Js { get; set; }

    /// <summary>
    /// Its BotNetApiAccessToken is embedded in the snippet, so it must be set before content is
    /// read.
    /// </summary>
    [Parameter]
    public DataTransferObjects.BotDto _myBot { get; set; }

    async Task CopyCode()
    {
        try
        {
            // Any JavaScript failure, such as a refused clipboard permission, surfaces as an
            // exception here, so the success snackbar below is only shown when the copy actually
            // succeeded.
            await Js.InvokeVoidAsync("navigator.clipboard.writeText", content);

            Snackbar.Add(localizer["CopiedToClipboard"], severity: Severity.Success);
        }
        catch
        {
        }
    }

    void ResponseResultClicked()
    {
        DialogOptions options = new DialogOptions();
        // Lets the user dismiss the result dialog with the Escape key.
        options.CloseOnEscapeKey = true;

        DialogService.Show<ResponseResultDialog>(
        localizer["Result"],
        options);
    }
}
