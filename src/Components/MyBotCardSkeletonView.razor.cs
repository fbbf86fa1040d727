/*
 * Renders three identical MudBlazor cards made only of wave-animated skeleton placeholders, each
 * with a circular avatar, two header bars, a rectangle block and a content bar. The tree is built
 * by hand with RenderTreeBuilder, and with no parameters or state every render produces the same
 * output.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;


namespace TgAdNetwork.Components
{

    public class MyBotCardSkeletonView : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The fixed bound of 3 sets the card count, and each pass reuses sequence numbers 0 to
            // 29, the usual Blazor pattern for loops, so the diff can match frames between
            // renders.
            for (int i = 0; i < 3; i++)
            {
                builder.OpenComponent<MudCard>(0);
                builder.AddAttribute(1, "Style", "border-radius:10px;");
                builder.AddAttribute(2, "Elevation", 10);
                builder.AddAttribute(3, "Square", false);
                // The card body is a RenderFragment lambda, so cardBuilder writes into the card's
                // child content rather than the outer tree.
                builder.AddAttribute(4, "ChildContent", (RenderFragment)(cardBuilder =>
                {
                    cardBuilder.OpenComponent<MudCardHeader>(5);
                    // The avatar slot holds one 50px by 50px circular skeleton.
                    cardBuilder.AddAttribute(6, "CardHeaderAvatar", (RenderFragment)(avatarBuilder =>
                    {
                        avatarBuilder.OpenComponent<MudSkeleton>(7);
                        avatarBuilder.AddAttribute(8, "SkeletonType", SkeletonType.Circle);
                        avatarBuilder.AddAttribute(9, "Animation", Animation.Wave);
                        avatarBuilder.AddAttribute(10, "Height", "50px");
                        avatarBuilder.AddAttribute(11, "Width", "50px");
                        avatarBuilder.CloseComponent();
                    }));
                    cardBuilder.AddAttribute(12, "CardHeaderContent", (RenderFragment)(headerBuilder =>
                    {
                        headerBuilder.OpenComponent<MudSkeleton>(13);
                        headerBuilder.AddAttribute(14, "Animation", Animation.Wave);
                        headerBuilder.AddAttribute(15, "Width", "40%");
                        headerBuilder.CloseComponent();
                        // These markup strings only insert literal whitespace between elements and
                        // draw nothing.
                        headerBuilder.AddMarkupContent(16, "\r\n                ");
                        headerBuilder.OpenComponent<MudSkeleton>(17);
                        headerBuilder.AddAttribute(18, "Animation", Animation.Wave);
                        headerBuilder.AddAttribute(19, "Width", "60%");
                        headerBuilder.CloseComponent();
                    }));
                    // The header is closed here so the rectangle and the content section become
                    // its siblings inside the card, not children of the header.
                    cardBuilder.CloseComponent();
                    cardBuilder.AddMarkupContent(20, "\r\n        ");
                    cardBuilder.OpenComponent<MudSkeleton>(21);
                    cardBuilder.AddAttribute(22, "SkeletonType", SkeletonType.Rectangle);
                    cardBuilder.AddAttribute(23, "Animation", Animation.Wave);
                    cardBuilder.AddAttribute(24, "Height", "60px");
                    cardBuilder.CloseComponent();
                    cardBuilder.AddMarkupContent(25, "\r\n        ");
                    cardBuilder.OpenComponent<MudCardContent>(26);
                    cardBuilder.AddAttribute(27, "ChildContent", (RenderFragment)(contentBuilder =>
                    {
                        // No Width or Height is set here, so the library's defaults size this bar.
                        contentBuilder.OpenComponent<MudSkeleton>(28);
                        contentBuilder.AddAttribute(29, "Animation", Animation.Wave);
                        contentBuilder.CloseComponent();
                    }));
                    cardBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }
    }
}
