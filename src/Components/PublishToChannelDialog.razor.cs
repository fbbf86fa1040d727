/*
 * Shows a dialog that offers to publish the given post to a promotional channel, with a link to
 * the channel, links to two statistics pages and a publish button. BuildRenderTree reads the
 * post's published flag and show count to set the button's colour, label and enabled state, and
 * wires the two buttons to Submit and Cancel. Submit sends the post id to the server. On an OK
 * result it marks the post as published, shows a success message and closes the dialog with a true
 * result through the cascaded MudDialog instance.
 */
using Contracts;
using DataTransferObjects;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using TgAdNetwork.Shared.ResourceFiles;
using System.Net.Http.Json;
using System.Net.Http;

namespace TgAdNetwork.Components
{
    public class PublishToChannelDialog : ComponentBase
    {

        /// <summary>
        /// Supplied by the enclosing dialog host. Submit and Cancel both call it, so this component
        /// has to be rendered inside a dialog that cascades this value.
        /// </summary>
        [CascadingParameter]
        MudDialogInstance MudDialog { get; set; } = default!;

        /// <summary>
        /// Must be set before the first render, because BuildRenderTree reads
        /// DorlaFenPromoChannelPublished and TotalShows without a null check.
        /// </summary>
        [Parameter]
        public PostDto myPost { get; set; }

        [Inject]
        ISnackbar Snackbar { get; set; } = default!;

        [Inject]
        IStringLocalizer<WasmResource> localizer { get; set; } = default!;

        [Inject]
        HttpClient HttpClient { get; set; } = default!;

        /// <summary>
        /// Each builder call has its own fixed sequence number, and Blazor matches frames between
        /// renders by these numbers when it diffs. Every number must stay unique and keep its place
        /// when lines are added or moved.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(body =>
            {
                body.OpenComponent<MudText>(2);
                body.AddAttribute(3, "Typo", Typo.body1);
                body.AddAttribute(4, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(5, localizer["PublishingToChannel"].Value);
                    text.AddContent(6, " ");
                    text.OpenComponent<MudLink>(7);
                    text.AddAttribute(8, "target", "_blank");
                    text.AddAttribute(9, "Href", "https://t.me/DorlaFenPromo");
                    text.AddAttribute(10, "ChildContent", (RenderFragment)(link => link.AddContent(11, "@DorlaFenPromo.")));
                    text.CloseComponent();
                }));
                body.CloseComponent();

                body.OpenComponent<MudText>(12);
                body.AddAttribute(13, "Typo", Typo.subtitle1);
                body.AddAttribute(14, "ChildContent", (RenderFragment)(text => text.AddContent(15, localizer["MentionDescription"].Value)));
                body.CloseComponent();

                body.OpenComponent<MudText>(16);
                body.AddAttribute(17, "Typo", Typo.subtitle1);
                body.AddAttribute(18, "ChildContent", (RenderFragment)(text => text.AddContent(19, localizer["PublishingToChannelConditions"].Value)));
                body.CloseComponent();

                body.OpenComponent<MudStack>(20);
                body.AddAttribute(21, "Style", "margin-top:15px;");
                body.AddAttribute(22, "AlignItems", (AlignItems?)AlignItems.Center);
                body.AddAttribute(23, "Justify", (Justify?)Justify.Center);
                body.AddAttribute(24, "Row", true);
                body.AddAttribute(25, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.OpenComponent<MudLink>(26);
                    stack.AddAttribute(27, "Target", "_blank");
                    stack.AddAttribute(28, "Color", Color.Info);
                    stack.AddAttribute(29, "Href", "https://tgstat.com/channel/@DorlaFenPromo");
                    stack.AddAttribute(30, "ChildContent", (RenderFragment)(link => link.AddContent(31, "TgStat")));
                    stack.CloseComponent();

                    stack.OpenComponent<MudDivider>(32);
                    stack.AddAttribute(33, "DividerType", DividerType.Middle);
                    stack.AddAttribute(34, "Vertical", true);
                    stack.CloseComponent();

                    stack.OpenComponent<MudLink>(35);
                    stack.AddAttribute(36, "Target", "_blank");
                    stack.AddAttribute(37, "Color", Color.Info);
                    stack.AddAttribute(38, "Href", "https://telemetr.me/@dorlafenpromo");
                    stack.AddAttribute(39, "ChildContent", (RenderFragment)(link => link.AddContent(40, "Telemetr")));
                    stack.CloseComponent();
                }));
                body.CloseComponent();
            }));
            builder.AddAttribute(41, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(42);
                actions.AddAttribute(43, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                actions.AddAttribute(44, "ChildContent", (RenderFragment)(text => text.AddContent(45, localizer["Cancel"].Value)));
                actions.CloseComponent();

                actions.OpenComponent<MudButton>(46);
                // Colour and label follow the published flag, which Submit sets to true on
                // success, so a post that is already published opens with a green Published
                // button.
                actions.AddAttribute(47, "Color", myPost.DorlaFenPromoChannelPublished ? Color.Success : Color.Info);
                // Publishing needs at least 15000 total shows: a post with 14999 leaves the button
                // disabled, and one with 15000 enables it.
                actions.AddAttribute(48, "Disabled", myPost.TotalShows < 15000);
                actions.AddAttribute(49, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
                actions.AddAttribute(50, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(51, myPost.DorlaFenPromoChannelPublished ? localizer["Published"].Value : localizer["Publish"].Value)));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Any exception, including a failed request or unreadable JSON, is reported as an error,
        /// and the dialog stays open.
        /// </summary>
        private async Task Submit()
        {
            try
            {
                // A post whose flag is already set returns here without sending a request and
                // without any message.
                if (myPost.DorlaFenPromoChannelPublished)
                {
                    return;
                }

                // Only Id is filled in the PostDto that is sent; every other field keeps its
                // default value.
                var response = await HttpClient.PostAsJsonAsync("PostManagement/PublishToChannel", new PostDto { Id = myPost.Id });

                if (!response.IsSuccessStatusCode)
                {
                    Snackbar.Add(localizer["SomethingWentWrong"], Severity.Error);
                    return;
                }

                // The body is read as a SendPostResult. A body that can't be read that way throws,
                // and the catch reports it.
                var publishResult = await response.Content.ReadFromJsonAsync<SendPostResult>();

                if (publishResult == SendPostResult.OK)
                {
                    // The flag is set before the dialog closes, and the true result tells the
                    // caller that publishing succeeded.
                    myPost.DorlaFenPromoChannelPublished = true;
                    Snackbar.Add(localizer["Published"], Severity.Success);
                    MudDialog.Close(DialogResult.Ok(true));
                }
                else
                {
                    // Any result other than OK keeps the dialog open and appends the result's
                    // string form to the warning text.
                    Snackbar.Add($"{localizer["SomethingWentWrong"]}: {publishResult}", Severity.Warning);
                }

            }
            catch
            {
                Snackbar.Add(localizer["SomethingWentWrong"], Severity.Error);
            }
        }

        /// <summary>
        /// Closes the dialog as cancelled, so the caller gets no result data.
        /// </summary>
        private void Cancel() => MudDialog.Cancel();

    }
}
