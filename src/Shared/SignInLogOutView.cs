/*
 * Renders the sign-in area from the cascaded authentication state. While signed out it draws an
 * empty container, and after rendering a JavaScript call fills it with the login widget, passing a
 * .NET reference to the injected SignInWithTelegram service as the callback. While signed in it
 * draws the user's name and a log-out button. The _widgetLoaded flag limits the script call to
 * once per signed-out period. It is cleared when a signed-in state arrives, so a later log-out
 * loads the widget again.
 */
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;

namespace TgAdNetwork.Shared;

/// <summary>
/// Signed out: the Telegram login widget, loaded from the <c>TelegramWidgetAddress</c> setting,
/// whose callback signs the user in. Signed in: the user's name and a log-out button.
/// </summary>
public class SignInLogOutView : ComponentBase, IDisposable
{
    [CascadingParameter] private Task<AuthenticationState> AuthenticationState { get; set; }

    [Inject] private SignInWithTelegram SignInWithTelegramService { get; set; }
    [Inject] private IConfiguration Configuration { get; set; }
    [Inject] private IJSRuntime Js { get; set; }
    [Inject] private NavigationManager UriHelper { get; set; }
    [Inject] private IStringLocalizer<WasmResource> localizer { get; set; }

    private System.Security.Claims.ClaimsPrincipal _user;
    private ElementReference _widgetContainer;
    private bool _widgetLoaded;
    private DotNetObjectReference<SignInWithTelegram> _callback;

    protected override async Task OnParametersSetAsync()
    {
        // Until this await completes, _user stays null, and Blazor may already render in the
        // meantime.
        _user = (await AuthenticationState).User;
        if (_user.Identity?.IsAuthenticated == true)
            _widgetLoaded = false;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Draws nothing before the user is known, so neither the widget nor the name shows for the
        // wrong state.
        if (_user == null)
            return;

        if (_user.Identity?.IsAuthenticated != true)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "telegram-login");
            // The reference is only filled once the element is rendered, which is why the widget
            // is loaded in OnAfterRenderAsync rather than here.
            builder.AddElementReferenceCapture(2, element => _widgetContainer = element);
            builder.CloseElement();
            return;
        }

        builder.OpenComponent<MudStack>(3);
        builder.AddAttribute(4, "Row", true);
        builder.AddAttribute(5, "AlignItems", AlignItems.Center);
        builder.AddAttribute(6, "Spacing", 1);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(row =>
        {
            row.OpenComponent<MudText>(8);
            row.AddAttribute(9, "Typo", Typo.body1);
            row.AddAttribute(10, "ChildContent", (RenderFragment)(text => text.AddContent(11, _user.Identity.Name)));
            row.CloseComponent();

            row.OpenComponent<MudIconButton>(12);
            row.AddAttribute(13, "Icon", Icons.Material.Filled.Logout);
            row.AddAttribute(14, "Color", Color.Inherit);
            row.AddAttribute(15, "title", localizer["LogOut"].Value);
            row.AddAttribute(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, LogOut));
            row.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The widget is a script, which Blazor doesn't run when it renders one, so it is put into
    /// the container by the page's loadTelegramWidget function.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (_user == null || _user.Identity?.IsAuthenticated == true || _widgetLoaded)
            return;

        // Set before the await, so a render during the script call cannot start a second load into
        // the same container.
        _widgetLoaded = true;
        // One reference is reused across reloads; Dispose releases it.
        _callback ??= DotNetObjectReference.Create(SignInWithTelegramService);
        await Js.InvokeVoidAsync("loadTelegramWidget", _widgetContainer, Configuration["TelegramWidgetAddress"], Configuration["TelegramBotName"], _callback);
    }

    private async Task LogOut()
    {
        await SignInWithTelegramService.LogOut();
        UriHelper.NavigateTo("/");
    }

    public void Dispose() => _callback?.Dispose();
}
