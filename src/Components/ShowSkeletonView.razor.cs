/*
 * Shows loading placeholders shaped like the show card. It draws three papers, each with a header
 * row of two short wave-animated bars at opposite ends, a divider, then a longer bar above a row
 * of two bars, also at opposite ends. There are no parameters or state, so every render produces
 * the same output.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace TgAdNetwork.Components
{
    public class ShowSkeletonView : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A fixed count of three placeholder cards. Every pass reuses sequence numbers 0 to
            // 40, as loop bodies in a render tree do, and opens and closes one MudPaper, so the
            // cards end up as siblings.
            for (int i = 0; i < 3; i++)
            {
                // Uses the same elevation, padding and rounding as the paper in
                // ShowFromBotCardView, so a placeholder takes the outline of a real card.
                builder.OpenComponent<MudPaper>(0);
                builder.AddAttribute(1, "Elevation", 5);
                builder.AddAttribute(2, "Style", "padding:10px; border-radius:10px;");
                builder.AddAttribute(3, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<MudStack>(4);
                    paper.AddAttribute(5, "Spacing", 1);
                    paper.AddAttribute(6, "ChildContent", (RenderFragment)(card =>
                    {
                        card.OpenComponent<MudStack>(7);
                        card.AddAttribute(8, "Row", true);
                        card.AddAttribute(9, "ChildContent", (RenderFragment)(header =>
                        {
                            // Widths are fixed pixel values, so the bars do not follow the length
                            // of any real name or date.
                            header.OpenComponent<MudSkeleton>(10);
                            header.AddAttribute(11, "Width", "50px");
                            header.AddAttribute(12, "Animation", Animation.Wave);
                            header.CloseComponent();
                            // Inserts whitespace markup between sibling components, as the card
                            // view does; it adds no component.
                            header.AddMarkupContent(13, "\r\n            ");
                            // The spacer fills the row and pushes the second bar to the right
                            // edge, where the real header shows the date.
                            header.OpenComponent<MudSpacer>(14);
                            header.CloseComponent();
                            header.AddMarkupContent(15, "\r\n                ");
                            header.OpenComponent<MudSkeleton>(16);
                            header.AddAttribute(17, "Width", "50px");
                            header.AddAttribute(18, "Animation", Animation.Wave);
                            header.CloseComponent();
                        }));
                        card.CloseComponent();
                        card.AddMarkupContent(19, "\r\n            ");
                        card.OpenComponent<MudDivider>(20);
                        card.CloseComponent();
                        card.AddMarkupContent(21, "\r\n            ");
                        card.OpenComponent<MudStack>(22);
                        card.AddAttribute(23, "Spacing", 0);
                        card.AddAttribute(24, "ChildContent", (RenderFragment)(body =>
                        {
                            // A wider bar alone on its line, in the place of the username link in
                            // the real card.
                            body.OpenComponent<MudSkeleton>(25);
                            body.AddAttribute(26, "Width", "100px");
                            body.AddAttribute(27, "Animation", Animation.Wave);
                            body.CloseComponent();
                            body.AddMarkupContent(28, "\r\n                ");
                            body.OpenComponent<MudStack>(29);
                            body.AddAttribute(30, "Row", true);
                            body.AddAttribute(31, "ChildContent", (RenderFragment)(row =>
                            {
                                row.OpenComponent<MudSkeleton>(32);
                                row.AddAttribute(33, "Width", "50px");
                                row.AddAttribute(34, "Animation", Animation.Wave);
                                row.CloseComponent();
                                row.AddMarkupContent(35, "\r\n                ");
                                row.OpenComponent<MudSpacer>(36);
                                row.CloseComponent();
                                row.AddMarkupContent(37, "\r\n                    ");
                                // The narrow 20px bar at the end of this row sits where the real
                                // card shows the time.
                                row.OpenComponent<MudSkeleton>(38);
                                row.AddAttribute(39, "Width", "20px");
                                row.AddAttribute(40, "Animation", Animation.Wave);
                                row.CloseComponent();
                            }));
                            body.CloseComponent();
                        }));
                        card.CloseComponent();
                    }));
                    paper.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }
    }
}
