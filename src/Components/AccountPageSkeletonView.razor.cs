/*
 * Draws a placeholder account page made of animated grey shapes for use while real content is not
 * yet shown. One vertical MudStack holds four rounded, raised cards and a centred bar at the end.
 * The first, taller card has a round avatar in its header, and the other three repeat a header, a
 * 60px block and a content line. The component has no parameters, state or lifecycle code, so
 * every render yields the same tree.
 */
using Microsoft.AspNetCore.Components;

namespace TgAdNetwork.Components;

/// <summary>
/// Derives from ComponentBase and overrides only rendering, so it takes no input and can be placed
/// anywhere a loading view is needed.
/// </summary>
public class AccountPageSkeletonView : ComponentBase
{
    /// <summary>
    /// Builds the whole layout in one pass. The first argument of every builder call is a sequence
    /// number. These must stay literal, unique and increasing across the method, including inside
    /// the nested lambdas, because the renderer pairs frames between renders by these numbers. A
    /// newly inserted element should get new numbers rather than reuse old ones.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The outer stack is the single root. Its CloseComponent is the last call, so every card
        // and the final bar are its children.
        __builder.OpenComponent<global::MudBlazor.MudStack>(0);
        // Each RenderFragment lambda runs only when the receiving component renders that content,
        // and it must write only to its own builder parameter. Writing to an outer builder from
        // inside would put frames into the wrong tree.
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            // First card, the only one with a fixed 250px height and an avatar slot. Attributes
            // must come right after OpenComponent and before any child frames or the matching
            // CloseComponent.
            __builder2.OpenComponent<global::MudBlazor.MudCard>(2);
            // The inline style sets a 10px radius and, on this card alone, a 250px height, so this
            // card keeps its size whatever its skeletons measure.
            __builder2.AddAttribute(3, "Style", "border-radius:10px;height:250px;");
            // TypeCheck returns its argument unchanged and only makes the compiler confirm the
            // value's type, here int for Elevation, the card's shadow depth. The same wrapper
            // guards the bool, enum and nullable values below.
            __builder2.AddAttribute(4, "Elevation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(10));
            __builder2.AddAttribute(5, "Square", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
            // The card body has three parts in order: a header, a 60px block and a content
            // section.
            __builder2.AddAttribute(6, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenComponent<global::MudBlazor.MudCardHeader>(7);
                // CardHeaderAvatar and CardHeaderContent are separate fragment parameters of the
                // header. The avatar fragment fills the leading slot and the content fragment
                // fills the rest.
                __builder3.AddAttribute(8, "CardHeaderAvatar", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.OpenComponent<global::MudBlazor.MudSkeleton>(9);
                    // A 50px by 50px circle with the Wave animation stands in for a profile
                    // picture.
                    __builder4.AddAttribute(10, "SkeletonType", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.SkeletonType>(global::MudBlazor.SkeletonType.Circle));
                    __builder4.AddAttribute(11, "Animation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Animation>(global::MudBlazor.Animation.Wave));
                    __builder4.AddAttribute(12, "Height", "50px");
                    __builder4.AddAttribute(13, "Width", "50px");
                    __builder4.CloseComponent();
                }
                ));
                // Two stacked lines of 40% and 25% width in the header suggest a title and a
                // shorter subtitle. Widths are relative to the header content area.
                __builder3.AddAttribute(14, "CardHeaderContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.OpenComponent<global::MudBlazor.MudSkeleton>(15);
                    __builder4.AddAttribute(16, "Animation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Animation>(global::MudBlazor.Animation.Wave));
                    __builder4.AddAttribute(17, "Width", "40%");
                    __builder4.CloseComponent();
                    // Whitespace text nodes like this sit between siblings throughout the method.
                    // They carry no visible content, but each one uses a sequence number.
                    __builder4.AddMarkupContent(18, "\r\n                ");
                    __builder4.OpenComponent<global::MudBlazor.MudSkeleton>(19);
                    __builder4.AddAttribute(20, "Animation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Animation>(global::MudBlazor.Animation.Wave));
                    __builder4.AddAttribute(21, "Width", "25%");
                    __builder4.CloseComponent();
                }
                ));
                // Closes the header before the 60px block is opened, so that block is a sibling of
                // the header inside the card and not part of it.
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(22, "\r\n        ");
                // A Rectangle type with only a Height set, 60px, so its width is left to the
                // component's default.
                __builder3.OpenComponent<global::MudBlazor.MudSkeleton>(23);
                __builder3.AddAttribute(24, "SkeletonType", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.SkeletonType>(global::MudBlazor.SkeletonType.Rectangle));
                __builder3.AddAttribute(25, "Animation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Animation>(global::MudBlazor.Animation.Wave));
                __builder3.AddAttribute(26, "Height", "60px");
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(27, "\r\n        ");
                // Two skeletons with no SkeletonType or Width use the library's default line
                // shape, giving two lines of body text.
                __builder3.OpenComponent<global::MudBlazor.MudCardContent>(28);
                __builder3.AddAttribute(29, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.OpenComponent<global::MudBlazor.MudSkeleton>(30);
                    __builder4.AddAttribute(31, "Animation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Animation>(global::MudBlazor.Animation.Wave));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(32, "\r\n            ");
                    __builder4.OpenComponent<global::MudBlazor.MudSkeleton>(33);
                    __builder4.AddAttribute(34, "Animation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Animation>(global::MudBlazor.Animation.Wave));
                    __builder4.CloseComponent();
                }
                ));
                __builder3.CloseComponent();
            }
            ));
            // After this close, the next card opens as a sibling in the outer stack. The
            // "\r\n\r\n" text node between them only adds whitespace.
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(35, "\r\n\r\n    ");
            // Second card. It has the same radius, elevation and square setting as the first, but
            // no fixed height, so its size follows its content.
            __builder2.OpenComponent<global::MudBlazor.MudCard>(36);
            __builder2.AddAttribute(37, "Style", "border-radius:10px;");
            __builder2.AddAttribute(38, "Elevation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(10));
            __builder2.AddAttribute(39, "Square", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
            __builder2.AddAttribute(40, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenComponent<global::MudBlazor.MudCardHeader>(41);
                // This header has no avatar slot. Its first line is 40% wide and its second has no
                // Width, so it takes the default width.
                __builder3.AddAttribute(42, "CardHeaderContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.OpenComponent<global::MudBlazor.MudSkeleton>(43);
                    __builder4.AddAttribute(44, "Animation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Animation>(global::MudBlazor.Animation.Wave));
                    __builder4.AddAttribute(45, "Width", "40%");
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(46, "\r\n                ");
                    __builder4.OpenComponent<global::MudBlazor.MudSkeleton>(47);
                    __builder4.AddAttribute(48, "Animation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Animation>(global::MudBlazor.Animation.Wave));
                    __builder4.CloseComponent();
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(49, "\r\n        ");
                // The same 60px rectangle as in the first card, keeping the shapes in the cards in
                // line with each other.
                __builder3.OpenComponent<global::MudBlazor.MudSkeleton>(50);
                __builder3.AddAttribute(51, "SkeletonType", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.SkeletonType>(global::MudBlazor.SkeletonType.Rectangle));
                __builder3.AddAttribute(52, "Animation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Animation>(global::MudBlazor.Animation.Wave));
                __builder3.AddAttribute(53, "Height", "60px");
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(54, "\r\n        ");
                // This card's content section holds a single default line, unlike the first card's
                // two.
                __builder3.OpenComponent<global::MudBlazor.MudCardContent>(55);
                __builder3.AddAttribute(56, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.OpenComponent<global::MudBlazor.MudSkeleton>(57);
                    __builder4.AddAttribute(58, "Animation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Animation>(global::MudBlazor.Animation.Wave));
                    __builder4.CloseComponent();
                }
                ));
                __builder3.CloseComponent();
            }
            ));
            // Closes the second card. The third and fourth cards repeat its structure exactly and
            // differ only in their sequence numbers, which must not be shared between them.
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(59, "\r\n\r\n    ");
            // Third card, identical in shape to the second. Changing one of these repeated cards
            // does not change the others, since each is written out in full.
            __builder2.OpenComponent<global::MudBlazor.MudCard>(60);
            __builder2.AddAttribute(61, "Style", "border-radius:10px;");
            __builder2.AddAttribute(62, "Elevation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(10));
            __builder2.AddAttribute(63, "Square", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
            __builder2.AddAttribute(64, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenComponent<global::MudBlazor.MudCardHeader>(65);
                __builder3.AddAttribute(66, "CardHeaderContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.OpenComponent<global::MudBlazor.MudSkeleton>(67);
                    __builder4.AddAttribute(68, "Animation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Animation>(global::MudBlazor.Animation.Wave));
                    __builder4.AddAttribute(69, "Width", "40%");
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(70, "\r\n                ");
                    __builder4.OpenComponent<global::MudBlazor.MudSkeleton>(71);
                    __builder4.AddAttribute(72, "Animation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Animation>(global::MudBlazor.Animation.Wave));
                    __builder4.CloseComponent();
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(73, "\r\n        ");
                __builder3.OpenComponent<global::MudBlazor.MudSkeleton>(74);
                __builder3.AddAttribute(75, "SkeletonType", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.SkeletonType>(global::MudBlazor.SkeletonType.Rectangle));
                __builder3.AddAttribute(76, "Animation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Animation>(global::MudBlazor.Animation.Wave));
                __builder3.AddAttribute(77, "Height", "60px");
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(78, "\r\n        ");
                __builder3.OpenComponent<global::MudBlazor.MudCardContent>(79);
                __builder3.AddAttribute(80, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.OpenComponent<global::MudBlazor.MudSkeleton>(81);
                    __builder4.AddAttribute(82, "Animation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Animation>(global::MudBlazor.Animation.Wave));
                    __builder4.CloseComponent();
                }
                ));
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(83, "\r\n\r\n    ");
            // Fourth and last card, again identical to the second. It is followed only by the
            // centred bar.
            __builder2.OpenComponent<global::MudBlazor.MudCard>(84);
            __builder2.AddAttribute(85, "Style", "border-radius:10px;");
            __builder2.AddAttribute(86, "Elevation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(10));
            __builder2.AddAttribute(87, "Square", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
            __builder2.AddAttribute(88, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenComponent<global::MudBlazor.MudCardHeader>(89);
                __builder3.AddAttribute(90, "CardHeaderContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.OpenComponent<global::MudBlazor.MudSkeleton>(91);
                    __builder4.AddAttribute(92, "Animation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Animation>(global::MudBlazor.Animation.Wave));
                    __builder4.AddAttribute(93, "Width", "40%");
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(94, "\r\n                ");
                    __builder4.OpenComponent<global::MudBlazor.MudSkeleton>(95);
                    __builder4.AddAttribute(96, "Animation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Animation>(global::MudBlazor.Animation.Wave));
                    __builder4.CloseComponent();
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(97, "\r\n        ");
                __builder3.OpenComponent<global::MudBlazor.MudSkeleton>(98);
                __builder3.AddAttribute(99, "SkeletonType", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.SkeletonType>(global::MudBlazor.SkeletonType.Rectangle));
                __builder3.AddAttribute(100, "Animation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Animation>(global::MudBlazor.Animation.Wave));
                __builder3.AddAttribute(101, "Height", "60px");
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(102, "\r\n        ");
                __builder3.OpenComponent<global::MudBlazor.MudCardContent>(103);
                __builder3.AddAttribute(104, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.OpenComponent<global::MudBlazor.MudSkeleton>(105);
                    __builder4.AddAttribute(106, "Animation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Animation>(global::MudBlazor.Animation.Wave));
                    __builder4.CloseComponent();
                }
                ));
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
            // The final whitespace text node before the closing block of the outer stack.
            __builder2.AddMarkupContent(107, "\r\n\r\n    ");
            // A nested stack with a 10px top margin sets the last item apart from the cards. It
            // holds exactly one skeleton.
            __builder2.OpenComponent<global::MudBlazor.MudStack>(108);
            __builder2.AddAttribute(109, "Style", "margin-top:10px;");
            // AlignItems and Justify are nullable parameters, so TypeCheck is given the nullable
            // type. Both are set to Center so the single child sits in the middle along both axes.
            __builder2.AddAttribute(110, "AlignItems", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::MudBlazor.AlignItems>>(global::MudBlazor.AlignItems.Center));
            __builder2.AddAttribute(111, "Justify", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::MudBlazor.Justify>>(global::MudBlazor.Justify.Center));
            __builder2.AddAttribute(112, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                // A 100px by 30px rectangle, the only fixed-width block apart from the avatar, so
                // it keeps its size on any screen width.
                __builder3.OpenComponent<global::MudBlazor.MudSkeleton>(113);
                __builder3.AddAttribute(114, "SkeletonType", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.SkeletonType>(global::MudBlazor.SkeletonType.Rectangle));
                __builder3.AddAttribute(115, "Animation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Animation>(global::MudBlazor.Animation.Wave));
                __builder3.AddAttribute(116, "Height", "30px");
                __builder3.AddAttribute(117, "Width", "100px");
                __builder3.CloseComponent();
            }
            ));
            // Closes the inner stack. The next lambda close ends the outer stack's ChildContent.
            __builder2.CloseComponent();
        }
        ));
        // Closes the root stack opened first. Every Open call above has exactly one matching Close
        // in nesting order, and removing or reordering one would leave the tree unbalanced.
        __builder.CloseComponent();

    }
}
