/*
 * Shows a wallet chip and a dollar badge to signed-in users, filled from the "wallet/getbalance"
 * endpoint. Refresh runs on the first render and again whenever the chip's refresh icon is
 * clicked. It reads a BalanceDto and writes the display strings `_balance` and `_balanceDollars`.
 * While `_refreshing` is set or no balance has been read, the render code shows a pulsing skeleton
 * and a "-" badge. Once Refresh clears the flag and requests a re-render, it shows the values.
 */
using Microsoft.AspNetCore.Components;

namespace TgAdNetwork.Components;

using DataTransferObjects;
using System.Net.Http.Json;
using System.Text.Json;
using static TgAdNetwork.Shared.ApiMethods;

using static TgAdNetwork.Shared.Wallet.WalletService;


public class BalanceView : ComponentBase
{
    [Inject]
    private NavigationManager UriHelper { get; set; }

    [Inject]
    private MudBlazor.ISnackbar Snackbar { get; set; }

    [Inject]
    private HttpClient HttpClient { get; set; }

    [Inject]
    private Microsoft.Extensions.Localization.IStringLocalizer<TgAdNetwork.Shared.ResourceFiles.WasmResource> localizer { get; set; }

    /// <summary>
    /// Starts true so that the first render, which happens before any fetch, shows the skeleton.
    /// </summary>
    bool _refreshing = true;
    /// <summary>
    /// "-" means no balance has been read yet. It stays that way after a failed request or a
    /// non-success status, so the skeleton stays up even after `_refreshing` is cleared.
    /// </summary>
    string _balance = "-";
    string _balanceDollars = "-";
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The NotAuthorized fragment below is empty, so signed-out users see nothing at all from
        // this component.
        __builder.OpenComponent<Microsoft.AspNetCore.Components.Authorization.AuthorizeView>(0);
        __builder.AddAttribute(1, "Authorized", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) =>
        {
            __builder2.OpenComponent<MudBlazor.MudBadge>(2);
            __builder2.AddAttribute(3, "Origin", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Origin>(MudBlazor.Origin.TopCenter));
            __builder2.AddAttribute(4, "Elevation", 1);
            __builder2.AddAttribute(5, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Dark));
            __builder2.AddAttribute(6, "Max", 10000);
            __builder2.AddAttribute(7, "Overlap", true);
            // The badge uses the same loading test as the chip body, so the two switch together
            // from placeholder to values.
            __builder2.AddAttribute(8, "Content", (_refreshing || _balance == "-") ? "-" : (Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<TgAdNetwork.Components.BalanceView>(this)._balanceDollars));
            __builder2.AddAttribute(9, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
            {
                __builder3.OpenComponent<MudBlazor.MudChip<string>>(10);
                __builder3.AddAttribute(11, "title", ((Microsoft.Extensions.Localization.IStringLocalizer)localizer)["Wallet"]);
                __builder3.AddAttribute(12, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Tertiary));
                __builder3.AddAttribute(13, "Href", "/wallet");
                __builder3.AddAttribute(14, "Icon", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(MudBlazor.Icons.Material.Filled.AccountBalanceWallet));
                // The chip's close button is repurposed. The next attribute gives it a refresh
                // icon, and clicking it runs Refresh rather than removing the chip.
                __builder3.AddAttribute(15, "OnClose", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<MudBlazor.MudChip<string>>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MudBlazor.MudChip<string>>(this, Refresh)));
                __builder3.AddAttribute(16, "CloseIcon", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(MudBlazor.Icons.Material.Filled.Refresh));
                __builder3.AddAttribute(17, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                {
                    // Loading is shown both while a fetch is in flight and when no balance has
                    // ever been read.
                    if (_refreshing || _balance == "-")
                    {
                        __builder4.OpenComponent<MudBlazor.MudSkeleton>(18);
                        __builder4.AddAttribute(19, "Style", "width:40px;");
                        __builder4.AddAttribute(20, "Animation", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Animation>(MudBlazor.Animation.Pulse));
                        __builder4.AddAttribute(21, "SkeletonType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.SkeletonType>(MudBlazor.SkeletonType.Text));
                        __builder4.CloseComponent();
                    }
                    else
                    {
                        __builder4.OpenComponent<MudBlazor.MudText>(22);
                        __builder4.AddAttribute(23, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
                        {
                            __builder5.AddContent(24, _balance);
                        }
                        ));
                        __builder4.CloseComponent();
                    }
                }
                ));
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.AddAttribute(25, "NotAuthorized", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) =>
        {
        }
        ));
        __builder.CloseComponent();
    }

    protected override async void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);
        // Fetched on the first render only: each fetch ends in StateHasChanged, so fetching again
        // on later renders would re-request without end while the balance can't be had. The
        // chip's refresh icon fetches it again.
        if (firstRender)
        {
            await Refresh();
        }
    }

    /// <summary>
    /// Setting the flag first lets any render during the await show the skeleton again. The finally
    /// block clears the flag in every outcome. It then re-renders through InvokeAsync, which runs
    /// StateHasChanged on the component's renderer context.
    /// </summary>
    private async Task Refresh()
    {
        _refreshing = true;
        // Any exception from the request or the JSON read is swallowed. The previously shown
        // strings then stay in place.
        try
        {
            HttpResponseMessage response = await HttpClient.GetAsync("wallet/getbalance");

            // On a non-success status both strings keep their earlier values.
            if (response.IsSuccessStatusCode)
            {
                var newBalance = await response.Content.ReadFromJsonAsync<BalanceDto>();
                _balance = newBalance.Balance.ToString();
                // For example, a Balance of 2500 gives 2500 / 1000 × 1.5 = 3.75, shown as "$3.75".
                // "F2" always yields two decimals, so 1000 gives "$1.50", and the separator
                // follows the current culture.
                _balanceDollars = "$" + (newBalance.Balance / 1000d * 1.5).ToString("F2");
            }
        }
        catch (Exception)
        {

        }
        finally
        {
            _refreshing = false;
            await InvokeAsync(StateHasChanged);
        }
    }
}
