/*
 * Builds the app shell by hand as a render tree: the MudBlazor providers, an app bar, a
 * collapsible side menu, and the routed page in a centered container. The app bar shows the price,
 * the balance (only for a signed-in user), the dark-mode toggle and the sign-in control. The
 * dark-mode choice lives in a static property so other components can read it, and a static event
 * tells them when it changes. The menu lists the fixed links in array order and adds an admin link
 * only for the Admin role.
 */
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using TgAdNetwork.Components;

namespace TgAdNetwork.Shared;

/// <summary>
/// The app bar with the price, the balance, the dark-mode switch and the sign-in control, and a
/// menu of the site's sections beside the page.
/// </summary>
public class MainLayout : LayoutComponentBase
{
    /// <summary>
    /// The theme the charts draw with; the layout changes it and raises DarkModeChangedAction.
    /// </summary>
    public static bool IsDarkModeStatic { get; private set; }

    /// <summary>
    /// Raised only by DarkModeToggled, after IsDarkModeStatic is set, so handlers that read the
    /// property see the new value.
    /// </summary>
    public static event Action<bool> DarkModeChangedAction;

    [Inject] private IStringLocalizer<WasmResource> localizer { get; set; }

    /// <summary>
    /// Starts open; both the menu button and the drawer's own OpenChanged update it.
    /// </summary>
    private bool _drawerOpen = true;

    /// <summary>
    /// The menu: address, resource key of its text and icon.
    /// </summary>
    private static readonly (string Href, string TextKey, string Icon)[] MenuLinks =
    {
        ("MyPosts", "MyPostsPageTitle", Icons.Material.Filled.Campaign),
        ("MyBots", "MyBotsPageTitle", Icons.Material.Filled.SmartToy),
        ("FavouriteBots", "FavouriteBotsTitle", Icons.Material.Filled.Bookmark),
        ("account", "Account", Icons.Material.Filled.AccountCircle),
        ("wallet", "Wallet", Icons.Material.Filled.AccountBalanceWallet),
        ("redirect-urls", "RedirectLinks", Icons.Material.Filled.Link),
        ("postinstructions", "PostInstructions", Icons.Material.Filled.MenuBook),
        ("botinstructions", "BotsInstructions", Icons.Material.Filled.IntegrationInstructions),
        ("postrules", "PostRules", Icons.Material.Filled.Rule),
        ("botrules", "BotRules", Icons.Material.Filled.Gavel),
        ("effective-ads-on-telegram", "EffectiveAdvertisingOnTelegramTitle", Icons.Material.Filled.Lightbulb),
        ("support", "Contacts", Icons.Material.Filled.SupportAgent),
        ("terms-of-use", "TermsOfUse", Icons.Material.Filled.Description),
        ("privacy-policy", "PrivacyPolicy", Icons.Material.Filled.PrivacyTip)
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The theme, popover, dialog and snackbar providers sit here once, so the dialogs and
        // snackbars that pages request through injected services have a place to render on every
        // page.
        builder.OpenComponent<MudThemeProvider>(0);
        // Read on each render; the toggle's callback is bound to this layout, so the layout
        // redraws after a change and passes the new mode down.
        builder.AddAttribute(1, "IsDarkMode", IsDarkModeStatic);
        builder.CloseComponent();
        builder.OpenComponent<MudPopoverProvider>(2);
        builder.CloseComponent();
        builder.OpenComponent<MudDialogProvider>(3);
        builder.CloseComponent();
        builder.OpenComponent<MudSnackbarProvider>(4);
        builder.CloseComponent();

        builder.OpenComponent<MudLayout>(5);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(layout =>
        {
            layout.OpenComponent<MudAppBar>(7);
            layout.AddAttribute(8, "Elevation", 1);
            layout.AddAttribute(9, "ChildContent", (RenderFragment)RenderAppBar);
            layout.CloseComponent();

            layout.OpenComponent<MudDrawer>(10);
            layout.AddAttribute(11, "Open", _drawerOpen);
            layout.AddAttribute(12, "OpenChanged", EventCallback.Factory.Create<bool>(this, open => _drawerOpen = open));
            layout.AddAttribute(13, "ClipMode", DrawerClipMode.Always);
            layout.AddAttribute(14, "Elevation", 2);
            layout.AddAttribute(15, "ChildContent", (RenderFragment)RenderMenu);
            layout.CloseComponent();

            layout.OpenComponent<MudMainContent>(16);
            layout.AddAttribute(17, "ChildContent", (RenderFragment)(main =>
            {
                main.OpenComponent<MudContainer>(18);
                main.AddAttribute(19, "MaxWidth", MaxWidth.Medium);
                main.AddAttribute(20, "Class", "mt-6 mb-6");
                // Body is the page the router picked for the current address.
                main.AddAttribute(21, "ChildContent", Body);
                main.CloseComponent();
            }));
            layout.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderAppBar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudIconButton>(0);
        builder.AddAttribute(1, "Icon", Icons.Material.Filled.Menu);
        builder.AddAttribute(2, "Color", Color.Inherit);
        builder.AddAttribute(3, "Edge", Edge.Start);
        // Flips the drawer; the EventCallback redraws the layout so that MudDrawer receives the
        // new Open value.
        builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _drawerOpen = !_drawerOpen));
        builder.CloseComponent();

        builder.OpenComponent<MudLink>(5);
        builder.AddAttribute(6, "Href", "/");
        builder.AddAttribute(7, "Color", Color.Inherit);
        builder.AddAttribute(8, "Underline", Underline.None);
        builder.AddAttribute(9, "Typo", Typo.h6);
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(link => link.AddContent(11, localizer["TeledorlaFen"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<MudSpacer>(12);
        builder.CloseComponent();

        // PriceView renders for everyone, whether signed in or not.
        builder.OpenComponent<PriceView>(13);
        builder.CloseComponent();

        // Created when the user signs in, so the balance is fetched for that user.
        builder.OpenComponent<AuthorizeView>(14);
        // The authentication context goes unused; only the BalanceView is rendered.
        builder.AddAttribute(24, "Authorized", (RenderFragment<AuthenticationState>)(context => balance =>
        {
            balance.OpenComponent<BalanceView>(25);
            balance.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudToggleIconButton>(15);
        builder.AddAttribute(16, "Toggled", IsDarkModeStatic);
        // Goes through DarkModeToggled, not a direct property write, so that subscribers of
        // DarkModeChangedAction hear of the change.
        builder.AddAttribute(17, "ToggledChanged", EventCallback.Factory.Create<bool>(this, DarkModeToggled));
        builder.AddAttribute(18, "Icon", Icons.Material.Filled.DarkMode);
        builder.AddAttribute(19, "ToggledIcon", Icons.Material.Filled.LightMode);
        builder.AddAttribute(20, "Color", Color.Inherit);
        builder.AddAttribute(21, "ToggledColor", Color.Inherit);
        builder.AddAttribute(22, "title", localizer["DarkMode"].Value);
        builder.CloseComponent();

        builder.OpenComponent<SignInLogOutView>(23);
        builder.CloseComponent();
    }

    private void RenderMenu(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudNavMenu>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(menu =>
        {
            // Items appear in the order of MenuLinks, and each text is looked up in the resources
            // by its key.
            foreach (var link in MenuLinks)
                RenderNavLink(menu, link.Href, localizer[link.TextKey].Value, link.Icon);

            menu.OpenComponent<AuthorizeView>(2);
            // Matches the role claims that TokenAuthenticationStateProvider builds from the
            // token's role entries, so only a token listing Admin shows this link; its text isn't
            // localized.
            menu.AddAttribute(3, "Roles", "Admin");
            menu.AddAttribute(4, "ChildContent", (RenderFragment<AuthenticationState>)(context => admin =>
                RenderNavLink(admin, "admin", "Admin", Icons.Material.Filled.AdminPanelSettings)));
            menu.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Static because it uses only its arguments; callers pass text that is already localized.
    /// </summary>
    private static void RenderNavLink(RenderTreeBuilder builder, string href, string text, string icon)
    {
        builder.OpenComponent<MudNavLink>(0);
        builder.AddAttribute(1, "Href", href);
        // Prefix matching keeps an item highlighted on deeper addresses; for example, wallet stays
        // active on wallet/history.
        builder.AddAttribute(2, "Match", NavLinkMatch.Prefix);
        builder.AddAttribute(3, "Icon", icon);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(link => link.AddContent(5, text)));
        builder.CloseComponent();
    }

    private void DarkModeToggled(bool isDarkMode)
    {
        // Set before the event is raised, so that listeners and the next render agree on the mode.
        IsDarkModeStatic = isDarkMode;
        DarkModeChangedAction?.Invoke(isDarkMode);
    }
}
