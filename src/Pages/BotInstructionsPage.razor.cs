/*
 * Renders a localized help page at /botinstructions: a page title, three description meta tags,
 * five collapsible panels that each pair a heading-styled text with a localized description, and a
 * closing line that links to the support page. All visible text and the meta content come from the
 * injected localizer, so changing wording means editing resource entries, not this class.
 * Rendering runs first; only after the first render does OnAfterRender send the same description
 * string to a browser script and queue one more render. The localizer is used by both methods,
 * while the JS runtime is used only after rendering, once the DOM exists.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Extensions.Localization;
using TgAdNetwork.Shared.ResourceFiles;

namespace TgAdNetwork.Pages;


    /// <summary>
    /// The route attribute registers the component with the router, so navigating to
    /// /botinstructions creates an instance and calls BuildRenderTree.
    /// </summary>
    [Route("/botinstructions")]
    public class BotInstructionsPage : ComponentBase
    {
        /// <summary>
        /// Filled in by the component activator before the first render; the null-forgiving default
        /// only silences nullable warnings and is never meant to be read.
        /// </summary>
        [Inject]
        private IJSRuntime Js { get; set; } = null!;
    
        /// <summary>
        /// Resolves keys against WasmResource. A missing key does not throw: the standard localizer
        /// returns the key name itself as the text, so a typo in any key below shows up on screen
        /// as the raw key.
        /// </summary>
        [Inject]
        private IStringLocalizer<WasmResource> localizer { get;
            set; } = null!;
    
        /// <summary>
        /// Builds the whole page on every render. Each integer argument is a sequence number that
        /// Blazor uses to match frames between renders, so each must stay unique and tied to its
        /// position; inserting markup means choosing numbers that keep this order rather than
        /// reusing existing ones.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // PageTitle sets the browser tab title from its child content, here the localized page
            // name.
            __builder.OpenComponent<PageTitle>(0);
            __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.AddContent(2, localizer["BotsInstructions"]);
            }
            ));
            __builder.CloseComponent();
            // Literal whitespace between components is kept as markup text; it has no effect on
            // layout beyond what the browser does with whitespace.
            __builder.AddMarkupContent(3, "\r\n");
            // HeadContent places its children in the document head, so the three meta elements
            // below end up there rather than in the page body.
            __builder.OpenComponent<HeadContent>(4);
            __builder.AddAttribute(5, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                // The same localized description is written to three meta tags (standard
                // description, Open Graph and Twitter) so each kind of consumer reads the same
                // text; a change to one key updates all three.
                __builder2.OpenElement(6, "meta");
                __builder2.AddAttribute(7, "name", "description");
                __builder2.AddAttribute(8, "content", localizer["BotInstructionsPageDescription"]);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(9, "\r\n    ");
                __builder2.OpenElement(10, "meta");
                __builder2.AddAttribute(11, "property", "og:description");
                __builder2.AddAttribute(12, "content", localizer["BotInstructionsPageDescription"]);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(13, "\r\n    ");
                __builder2.OpenElement(14, "meta");
                __builder2.AddAttribute(15, "name", "twitter:description");
                __builder2.AddAttribute(16, "content", localizer["BotInstructionsPageDescription"]);
                __builder2.CloseElement();
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(17, "\r\n\r\n");
            // A MudStack lays its children out in a vertical stack: the five panels first, then
            // the centered help line.
            __builder.OpenComponent<MudBlazor.MudStack>(18);
            __builder.AddAttribute(19, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                // First of five panels built from one identical pattern; only the title key, the
                // description key and the sequence numbers differ between them.
                __builder2.OpenComponent<MudBlazor.MudExpansionPanel>(20);
                // The inline style sets the rounded corners, the gradient background and white
                // bold-ish text; the earlier solid background acts as a fallback if the gradient
                // is not applied. The same string is repeated on every panel, so a visual change
                // has to be made five times.
                __builder2.AddAttribute(21, "Style", "border-radius:10px; background: rgb(226,120,88);\r\nbackground: linear-gradient(90deg,#a982ba 0,#e27855 100%);color:white;font-weight:500;");
                // Text is a string parameter; TypeCheck<string> forces the LocalizedString through
                // its implicit conversion to string, which yields its Value.
                __builder2.AddAttribute(22, "Text", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(localizer["AddingBot"]));
                __builder2.AddAttribute(23, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    // The inner stack adds padding so the panel body text does not touch the panel
                    // edges.
                    __builder3.OpenComponent<MudBlazor.MudStack>(24);
                    __builder3.AddAttribute(25, "Style", "padding:10px;");
                    __builder3.AddAttribute(26, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        // This MudText gets an h6 typography and a white color but no child
                        // content, so it renders as an empty heading element.
                        __builder4.OpenComponent<MudBlazor.MudText>(27);
                        __builder4.AddAttribute(28, "Style", "color:white;");
                        __builder4.AddAttribute(29, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(MudBlazor.Typo.h6));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(30, "\r\n            ");
                        // The body1 text carries the localized description that the panel reveals
                        // when expanded.
                        __builder4.OpenComponent<MudBlazor.MudText>(31);
                        __builder4.AddAttribute(32, "Style", "color:white;");
                        __builder4.AddAttribute(33, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(MudBlazor.Typo.body1));
                        __builder4.AddAttribute(34, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.AddContent(35, localizer["AddingBotDescription"]);
                        }
                        ));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
                // Separator markup between panels; it does not affect which panel is open.
                __builder2.AddMarkupContent(36, "\r\n\r\n    ");
                // Second panel, same structure as the first, with the Integration title and
                // description keys.
                __builder2.OpenComponent<MudBlazor.MudExpansionPanel>(37);
                __builder2.AddAttribute(38, "Style", "border-radius:10px; background: rgb(226,120,88);\r\nbackground: linear-gradient(90deg,#a982ba 0,#e27855 100%);color:white;font-weight:500;");
                __builder2.AddAttribute(39, "Text", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(localizer["Integration"]));
                __builder2.AddAttribute(40, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<MudBlazor.MudStack>(41);
                    __builder3.AddAttribute(42, "Style", "padding:10px;");
                    __builder3.AddAttribute(43, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<MudBlazor.MudText>(44);
                        __builder4.AddAttribute(45, "Style", "color:white;");
                        __builder4.AddAttribute(46, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(MudBlazor.Typo.h6));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(47, "\r\n            ");
                        __builder4.OpenComponent<MudBlazor.MudText>(48);
                        __builder4.AddAttribute(49, "Style", "color:white;");
                        __builder4.AddAttribute(50, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(MudBlazor.Typo.body1));
                        __builder4.AddAttribute(51, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.AddContent(52, localizer["IntegrationDescription"]);
                        }
                        ));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(53, "\r\n\r\n    ");
                // Third panel, titled and described by the OnOfAds keys.
                __builder2.OpenComponent<MudBlazor.MudExpansionPanel>(54);
                __builder2.AddAttribute(55, "Style", "border-radius:10px; background: rgb(226,120,88);\r\nbackground: linear-gradient(90deg,#a982ba 0,#e27855 100%);color:white;font-weight:500;");
                __builder2.AddAttribute(56, "Text", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(localizer["OnOfAds"]));
                __builder2.AddAttribute(57, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<MudBlazor.MudStack>(58);
                    __builder3.AddAttribute(59, "Style", "padding:10px;");
                    __builder3.AddAttribute(60, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<MudBlazor.MudText>(61);
                        __builder4.AddAttribute(62, "Style", "color:white;");
                        __builder4.AddAttribute(63, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(MudBlazor.Typo.h6));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(64, "\r\n            ");
                        __builder4.OpenComponent<MudBlazor.MudText>(65);
                        __builder4.AddAttribute(66, "Style", "color:white;");
                        __builder4.AddAttribute(67, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(MudBlazor.Typo.body1));
                        __builder4.AddAttribute(68, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.AddContent(69, localizer["OnOfAdsDescription"]);
                        }
                        ));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(70, "\r\n\r\n    ");
                // Fourth panel, using the LimitingFromAds keys.
                __builder2.OpenComponent<MudBlazor.MudExpansionPanel>(71);
                __builder2.AddAttribute(72, "Style", "border-radius:10px; background: rgb(226,120,88);\r\nbackground: linear-gradient(90deg,#a982ba 0,#e27855 100%);color:white;font-weight:500;");
                __builder2.AddAttribute(73, "Text", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(localizer["LimitingFromAds"]));
                __builder2.AddAttribute(74, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<MudBlazor.MudStack>(75);
                    __builder3.AddAttribute(76, "Style", "padding:10px;");
                    __builder3.AddAttribute(77, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<MudBlazor.MudText>(78);
                        __builder4.AddAttribute(79, "Style", "color:white;");
                        __builder4.AddAttribute(80, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(MudBlazor.Typo.h6));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(81, "\r\n            ");
                        __builder4.OpenComponent<MudBlazor.MudText>(82);
                        __builder4.AddAttribute(83, "Style", "color:white;");
                        __builder4.AddAttribute(84, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(MudBlazor.Typo.body1));
                        __builder4.AddAttribute(85, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.AddContent(86, localizer["LimitingFromAdsDescription"]);
                        }
                        ));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(87, "\r\n\r\n    ");
                // Fifth panel, using the WhatPostsCanMyBotPublish keys.
                __builder2.OpenComponent<MudBlazor.MudExpansionPanel>(88);
                __builder2.AddAttribute(89, "Style", "border-radius:10px; background: rgb(226,120,88);\r\nbackground: linear-gradient(90deg,#a982ba 0,#e27855 100%);color:white;font-weight:500;");
                __builder2.AddAttribute(90, "Text", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(localizer["WhatPostsCanMyBotPublish"]));
                __builder2.AddAttribute(91, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<MudBlazor.MudStack>(92);
                    __builder3.AddAttribute(93, "Style", "padding:10px;");
                    __builder3.AddAttribute(94, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<MudBlazor.MudText>(95);
                        __builder4.AddAttribute(96, "Style", "color:white;");
                        __builder4.AddAttribute(97, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(MudBlazor.Typo.h6));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(98, "\r\n            ");
                        __builder4.OpenComponent<MudBlazor.MudText>(99);
                        __builder4.AddAttribute(100, "Style", "color:white;");
                        __builder4.AddAttribute(101, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(MudBlazor.Typo.body1));
                        __builder4.AddAttribute(102, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.AddContent(103, localizer["WhatPostsCanMyBotPublishDescription"]);
                        }
                        ));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(104, "\r\n\r\n    ");
                // Centered closing line: the localized invitation text followed by a link on the
                // same text block.
                __builder2.OpenComponent<MudBlazor.MudText>(105);
                __builder2.AddAttribute(106, "Align", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(MudBlazor.Align.Center));
                __builder2.AddAttribute(107, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddContent(108, localizer["HelpUsImproveInstruction"]);
                    __builder3.AddMarkupContent(109, "\r\n        ");
                    __builder3.OpenComponent<MudBlazor.MudLink>(110);
                    __builder3.AddAttribute(111, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(MudBlazor.Color.Info));
                    // A relative href with no leading slash is resolved against the document base
                    // URI, so the link points to the support page under the app's base path.
                    __builder3.AddAttribute(112, "Href", "support");
                    __builder3.AddAttribute(113, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddContent(114, localizer["TextUs"]);
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }

        /// <summary>
        /// Runs after each render; the work below is gated so it happens once per component
        /// instance.
        /// </summary>
        protected override async void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            // firstRender is true only on the first call for this instance, so the script is
            // invoked once even though StateHasChanged below causes another render and another
            // call with firstRender false.
            if (firstRender)
            {
                try
                {
                    // Looks up the same key used for the meta tags, so the script receives the
                    // text that was rendered into the head.
                    var pageDescr = localizer["BotInstructionsPageDescription"];
                    // Calls the browser-side function named updateMetaTags with the plain string
                    // Value; the call only succeeds if a global function of that name is present
                    // on the page.
                    await Js.InvokeVoidAsync("updateMetaTags", pageDescr.Value);
                    // InvokeAsync runs StateHasChanged on the renderer's dispatcher after the
                    // awaited script call, queueing one more render of this component.
                    await InvokeAsync(StateHasChanged);
                }
                catch { }
            }
        }
    }
