// Stand-in for CodeBeam.MudBlazor.Extensions (not served here): MudBarcode, the one component the
// client uses, encoding its value with ZXing.Net and drawing the code as SVG.
using System.Globalization;
using System.Net;
using System.Text;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ZXing;

namespace MudExtensions;

public class MudBarcode : ComponentBase
{
    [Parameter] public string Value { get; set; }
    [Parameter] public EventCallback<string> ValueChanged { get; set; }
    [Parameter] public BarcodeFormat BarcodeFormat { get; set; } = BarcodeFormat.QR_CODE;
    [Parameter] public int Width { get; set; } = 200;
    [Parameter] public int Height { get; set; } = 200;
    /// <summary>
    /// Makes the code a link to its value.
    /// </summary>
    [Parameter] public bool Clickable { get; set; }
    [Parameter] public string Color { get; set; } = "black";
    [Parameter] public string BackgroundColor { get; set; } = "white";
    [Parameter] public double StrokeWidth { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (string.IsNullOrEmpty(Value))
            return;

        // Encoded at its natural size, one unit a module; the view box scales it to Width x Height.
        var matrix = new MultiFormatWriter().encode(Value, BarcodeFormat, 0, 0);
        string F(double value) => value.ToString("0.##", CultureInfo.InvariantCulture);
        var svg = new StringBuilder();
        svg.Append($"<svg class=\"mud-barcode\" width=\"{Width}\" height=\"{Height}\" viewBox=\"0 0 {matrix.Width} {matrix.Height}\" preserveAspectRatio=\"none\" shape-rendering=\"crispEdges\">");
        svg.Append($"<rect width=\"100%\" height=\"100%\" fill=\"{BackgroundColor}\"/>");
        svg.Append($"<path fill=\"{Color}\" stroke=\"{Color}\" stroke-width=\"{F(StrokeWidth)}\" d=\"");
        for (var y = 0; y < matrix.Height; y++)
            for (var x = 0; x < matrix.Width; x++)
                if (matrix[x, y])
                    svg.Append($"M{x},{y}h1v1h-1z");
        svg.Append("\"/></svg>");

        if (Clickable)
        {
            builder.OpenElement(0, "a");
            builder.AddAttribute(1, "href", Value);
            builder.AddAttribute(2, "target", "_blank");
            builder.AddMarkupContent(3, svg.ToString());
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(4, svg.ToString());
        }
    }
}
