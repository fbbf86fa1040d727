/*
 * Renders one show record as a MudBlazor card, building the render tree in code instead of markup.
 * BuildRenderTree reads every displayed value from the _show parameter, so the parent must set it
 * before the first render, and a null value throws at the first member access. The card stacks a
 * header with the bot link and date, a divider, the post body with its button and link caption,
 * and a footer. The footer names the user the post was shown to, followed by an optional username
 * link, an optional language chip and the time. Each nested RenderFragment lambda gets its own
 * builder and fills in the content of one component.
 */
using MudBlazor;
using System;
using DataTransferObjects;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TgAdNetwork.Components
{
    public class ShowCardView : ComponentBase
    {
        [Parameter]public ShowDto _show { get; set; }

        /// <summary>
        /// Sequence numbers mark fixed positions in the source, not items, so the diff can match
        /// frames between renders. When inserting calls, keep the numbers unique and increasing
        /// within each builder, and keep them constant inside loops.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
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
                        header.OpenComponent<MudLink>(10);
                        header.AddAttribute(11, "Color", Color.Info);
                        header.AddAttribute(12, "Target", "_blank");
                        header.AddAttribute(13, "Href", "https://t.me/" + _show.BotUsername);
                        header.AddAttribute(14, "ChildContent", (RenderFragment)(link =>
                        {
                            link.AddContent(15, "@");
                            link.AddContent(16, _show.BotUsername);
                        }));
                        header.CloseComponent();

                        // The spacer takes the row's free width, pushing the date to the right
                        // edge.
                        header.OpenComponent<MudSpacer>(18);
                        header.CloseComponent();

                        header.OpenComponent<MudText>(20);
                        header.AddAttribute(21, "ChildContent", (RenderFragment)(date =>
                            date.AddContent(22, _show.DateShowed.ToLocalTime().ToString("dd MMMM, yyyy"))));
                        header.CloseComponent();
                    }));
                    card.CloseComponent();

                    card.OpenComponent<MudDivider>(24);
                    card.CloseComponent();

                    card.OpenComponent<MudStack>(26);
                    card.AddAttribute(27, "Style", "margin:5px;");
                    card.AddAttribute(28, "Spacing", 1);
                    card.AddAttribute(29, "AlignItems", (AlignItems?)AlignItems.Center);
                    card.AddAttribute(30, "Justify", (Justify?)Justify.Center);
                    card.AddAttribute(31, "ChildContent", (RenderFragment)(post =>
                    {
                        // Splitting on newline with None keeps empty entries, so blank lines in
                        // the post become empty text rows and vertical spacing survives. For
                        // example, "Hi\n\nBye" renders three rows: "Hi", "" and "Bye". A "\r\n"
                        // break leaves a carriage return at the end of each row, and a null
                        // PostText throws here.
                        foreach (string line in _show.PostText.Split("\n", StringSplitOptions.None))
                        {
                            // Every iteration reuses sequence numbers 32 to 36, which is allowed
                            // because the numbers identify the source position and the repeated
                            // rows are matched by order.
                            post.OpenComponent<MudText>(32);
                            post.AddAttribute(33, "Style", "line-height:1.1;");
                            post.AddAttribute(34, "Align", Align.Center);
                            post.AddAttribute(35, "ChildContent", (RenderFragment)(text => text.AddContent(36, line)));
                            post.CloseComponent();
                        }

                        post.OpenComponent<MudButton>(37);
                        post.AddAttribute(38, "Color", Color.Primary);
                        post.AddAttribute(39, "Variant", Variant.Filled);
                        post.AddAttribute(40, "Size", Size.Small);
                        // PostLink is used twice: as the button's target, opened in a new tab, and
                        // as the visible caption under the button.
                        post.AddAttribute(41, "Href", _show.PostLink);
                        post.AddAttribute(42, "Target", "_blank");
                        post.AddAttribute(43, "ChildContent", (RenderFragment)(button =>
                        {
                            button.OpenComponent<MudText>(44);
                            button.AddAttribute(45, "Typo", Typo.body2);
                            button.AddAttribute(46, "ChildContent", (RenderFragment)(text => text.AddContent(47, _show.ButtonText)));
                            button.CloseComponent();
                        }));
                        post.CloseComponent();

                        post.OpenComponent<MudText>(49);
                        post.AddAttribute(50, "Align", Align.Center);
                        post.AddAttribute(51, "Typo", Typo.caption);
                        post.AddAttribute(52, "ChildContent", (RenderFragment)(text => text.AddContent(53, _show.PostLink)));
                        post.CloseComponent();
                    }));
                    card.CloseComponent();

                    card.OpenComponent<MudStack>(55);
                    card.AddAttribute(56, "ChildContent", (RenderFragment)(footer =>
                    {
                        footer.OpenComponent<MudStack>(57);
                        footer.AddAttribute(58, "Row", true);
                        footer.AddAttribute(59, "Spacing", 0);
                        footer.AddAttribute(60, "ChildContent", (RenderFragment)(nameRow =>
                        {
                            nameRow.OpenComponent<MudText>(61);
                            nameRow.AddAttribute(62, "Typo", Typo.body2);
                            nameRow.AddAttribute(63, "ChildContent", (RenderFragment)(text => text.AddContent(64, _show.ShowedToUserName)));
                            nameRow.CloseComponent();
                        }));
                        footer.CloseComponent();

                        footer.OpenComponent<MudStack>(66);
                        footer.AddAttribute(67, "Row", true);
                        footer.AddAttribute(68, "ChildContent", (RenderFragment)(infoRow =>
                        {
                            // The username link is optional. Without it the row starts with the
                            // spacer, and the chip and time still sit on the right.
                            if (!string.IsNullOrWhiteSpace(_show.ShowedToUserUsername))
                            {
                                infoRow.OpenComponent<MudLink>(69);
                                infoRow.AddAttribute(70, "Target", "_blank");
                                infoRow.AddAttribute(71, "Href", "https://t.me/" + _show.ShowedToUserUsername);
                                infoRow.AddAttribute(72, "Typo", Typo.input);
                                infoRow.AddAttribute(73, "ChildContent", (RenderFragment)(link =>
                                {
                                    link.AddContent(74, "@");
                                    link.AddContent(75, _show.ShowedToUserUsername);
                                }));
                                infoRow.CloseComponent();
                            }

                            // The spacer is rendered whether or not the optional items appear, so
                            // the language chip and time always stay right-aligned.
                            infoRow.OpenComponent<MudSpacer>(76);
                            infoRow.CloseComponent();

                            if (!string.IsNullOrWhiteSpace(_show.Language))
                            {
                                infoRow.OpenComponent<MudChip<string>>(77);
                                // The negative top margin moves the chip up two pixels relative to
                                // the text beside it.
                                infoRow.AddAttribute(78, "Style", "margin:0px;margin-top:-2px; ");
                                infoRow.AddAttribute(79, "Color", Color.Inherit);
                                infoRow.AddAttribute(80, "Size", Size.Small);
                                infoRow.AddAttribute(81, "ChildContent", (RenderFragment)(chip => chip.AddContent(82, _show.Language)));
                                infoRow.CloseComponent();
                            }

                            infoRow.OpenComponent<MudText>(83);
                            infoRow.AddAttribute(84, "Color", Color.Default);
                            infoRow.AddAttribute(85, "Typo", Typo.input);
                            infoRow.AddAttribute(86, "ChildContent", (RenderFragment)(time =>
                                time.AddContent(87, _show.DateShowed.ToLocalTime().ToString("HH:mm"))));
                            infoRow.CloseComponent();
                        }));
                        footer.CloseComponent();
                    }));
                    card.CloseComponent();
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
