/*
 * Shows a dialog with a QR code that encodes the url parameter, a localized link that opens the
 * same url in a new tab, and one localized Cancel button. The markup is built by hand in
 * BuildRenderTree: each nested RenderFragment lambda gets its own builder for that child's
 * content. The sequence numbers are fixed literals that Blazor's diff uses to match frames between
 * renders, so they must stay constant and not be computed. Cancel dismisses the dialog through the
 * cascaded dialog instance and returns no data.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using MudExtensions;
using System.Net.Http;
using TgAdNetwork.Shared.ResourceFiles;
using ZXing;
using Microsoft.Extensions.Localization;

namespace TgAdNetwork.Components;

public class RublesTopupOptionsDialog : ComponentBase
{
    /// <summary>
    /// Cascaded by the MudBlazor dialog host. Cancel dereferences it, so the component only works
    /// when it is opened as a dialog.
    /// </summary>
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; }
    /// <summary>
    /// One string feeds both the barcode Value and the link Href. Any change to it shows up in both
    /// places on the next render.
    /// </summary>
    [Parameter] public string url { get; set; }

    [Inject] private IStringLocalizer<WasmResource> localizer { get; set; }
    [Inject] private HttpClient HttpClient { get; set; }
    
    // qr-code parameters
    private int _width = 200;
    /// <summary>
    /// The width and height are both 200, so the code renders square.
    /// </summary>
    private int _height = 200;
    private BarcodeFormat _barcodeFormat = BarcodeFormat.QR_CODE;
    private bool _clickable = true;
    private string _color = "black";
    private string _backgroundColor = "white";
    /// <summary>
    /// Left at its default of 0, then cast to double when it is passed to the barcode.
    /// </summary>
    private int _strokeWidth;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudGrid>(2);
            content.AddAttribute(3, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(4);
                // xs 12 here, and sm 8 with sm 4 on the next item. On extra-small screens the code
                // and the link stack at full width. From small screens up they share one 12-column
                // row as 8 + 4.
                grid.AddAttribute(5, "xs", 12);
                grid.AddAttribute(6, "sm", 8);
                grid.AddAttribute(7, "Class", "d-flex justify-center");
                grid.AddAttribute(8, "ChildContent", (RenderFragment)(codeItem =>
                {
                    codeItem.OpenComponent<MudBarcode>(9);
                    codeItem.AddAttribute(10, "Width", _width);
                    codeItem.AddAttribute(11, "Height", _height);
                    codeItem.AddAttribute(12, "BarcodeFormat", _barcodeFormat);
                    codeItem.AddAttribute(13, "Clickable", _clickable);
                    codeItem.AddAttribute(14, "Color", _color);
                    codeItem.AddAttribute(15, "BackgroundColor", _backgroundColor);
                    codeItem.AddAttribute(16, "StrokeWidth", (double)_strokeWidth);
                    codeItem.AddAttribute(17, "Value", url);
                    // Writes any value the barcode reports back into url, so the barcode and the
                    // link Href stay in step.
                    codeItem.AddAttribute(18, "ValueChanged", EventCallback.Factory.Create<string>(this, (string newUrl) => url = newUrl));
                    codeItem.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(19);
                grid.AddAttribute(20, "xs", 12);
                grid.AddAttribute(21, "sm", 4);
                grid.AddAttribute(22, "ChildContent", (RenderFragment)(linkItem =>
                {
                    linkItem.OpenComponent<MudStack>(23);
                    linkItem.AddAttribute(24, "AlignItems", AlignItems.Center);
                    linkItem.AddAttribute(25, "Justify", Justify.Center);
                    // The stack centres the link on both axes inside its 4-column cell.
                    linkItem.AddAttribute(26, "Spacing", 4);
                    linkItem.AddAttribute(27, "ChildContent", (RenderFragment)(stack =>
                    {
                        stack.OpenComponent<MudLink>(28);
                        stack.AddAttribute(29, "Href", url);
                        stack.AddAttribute(30, "Target", "_blank");
                        stack.AddAttribute(31, "Color", Color.Info);
                        // The link text comes from the ScanOrTap resource entry. The Href is the
                        // same url the QR code encodes.
                        stack.AddAttribute(32, "ChildContent", (RenderFragment)(link => link.AddContent(33, localizer["ScanOrTap"].Value)));
                        stack.CloseComponent();
                    }));
                    linkItem.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.AddAttribute(34, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(35);
            actions.AddAttribute(36, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(37, "ChildContent", (RenderFragment)(button => button.AddContent(38, localizer["Cancel"].Value)));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Closes with a cancelled result and sends no request.
    /// </summary>
    private void Cancel() => MudDialog.Cancel();
}
