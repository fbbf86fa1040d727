/*
 * Renders a placeholder grid of 28 rounded skeleton blocks, each 80 by 40 pixels, spaced evenly
 * with a left-margin class; it has no parameters or state.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace TgAdNetwork.Components;

public class ChipSkeletonView : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(0);
        builder.AddAttribute(1, "Justify", Justify.SpaceEvenly);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(grid =>
        {
            // Every block reuses sequence numbers 0 to 4 inside the loop, which Blazor accepts for
            // repeated content.
            for (int i = 0; i < 28; i++)
            {
                grid.OpenComponent<MudSkeleton>(0);
                grid.AddAttribute(1, "Style", "border-radius:15px;");
                grid.AddAttribute(2, "Width", "80px");
                grid.AddAttribute(3, "Height", "40px");
                grid.AddAttribute(4, "Class", "ml-3");
                grid.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }
}
