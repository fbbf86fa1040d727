/*
 * Shows the admin landing menu, which only users in the Admin role can reach. It is a vertical
 * stack of five buttons, each a plain link to another admin page. The component holds no state and
 * makes no server calls, and all navigation comes from the buttons' Href values.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace TgAdNetwork.Pages.Administrator
{
    [Authorize(Roles = "Admin")]
    [Route("/admin")]
    public class AdminPage : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<MudStack>(0);
            __builder.AddAttribute(1, "ChildContent", (RenderFragment)(menu =>
            {
                // Each button is a link with no click handler, and the sequence numbers keep
                // counting across buttons so every position in the tree is distinct.
                menu.OpenComponent<MudButton>(2);
                // The Href values have no leading slash, so the browser resolves them against the
                // app's base URI.
                menu.AddAttribute(3, "Href", "adminbalancer");
                menu.AddAttribute(4, "ChildContent", (RenderFragment)(label => label.AddContent(5, "Balancer")));
                menu.CloseComponent();
                menu.AddMarkupContent(6, "\r\n    ");

                menu.OpenComponent<MudButton>(7);
                menu.AddAttribute(8, "Href", "payoutrequests");
                menu.AddAttribute(9, "ChildContent", (RenderFragment)(label => label.AddContent(10, "Payout requests")));
                menu.CloseComponent();
                menu.AddMarkupContent(11, "\r\n    ");

                menu.OpenComponent<MudButton>(12);
                // This target is the /adminbots route of the AdminBots page.
                menu.AddAttribute(13, "Href", "adminbots");
                menu.AddAttribute(14, "ChildContent", (RenderFragment)(label => label.AddContent(15, "bots")));
                menu.CloseComponent();
                menu.AddMarkupContent(16, "\r\n    ");

                menu.OpenComponent<MudButton>(17);
                menu.AddAttribute(18, "Href", "admintopup");
                menu.AddAttribute(19, "ChildContent", (RenderFragment)(label => label.AddContent(20, "Top up")));
                menu.CloseComponent();
                menu.AddMarkupContent(21, "\r\n    ");

                menu.OpenComponent<MudButton>(22);
                menu.AddAttribute(23, "Href", "userswithbalances");
                menu.AddAttribute(24, "ChildContent", (RenderFragment)(label => label.AddContent(25, "users with balances")));
                menu.CloseComponent();
            }));
            __builder.CloseComponent();
        }
    }
}
