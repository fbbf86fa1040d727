/*
 * Renders the wallet page by hand as a render tree: a balance card with two top-up buttons, and a
 * payout card with an amount, a wallet field and a request button. After the first render it
 * fetches the dollar rate, then the balance, and then redraws. Each top-up asks the API for a
 * provider link and opens that provider's dialog with it, while a payout posts the amount and
 * wallet and then reloads the balance. The shared _processing flag disables every button while one
 * of these calls runs, and failures appear as snackbar messages instead of exceptions.
 */
using DataTransferObjects;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TgAdNetwork.Components;

namespace TgAdNetwork.Pages;

/// <summary>
/// The balance, the two ways to top it up, each opening its payment dialog with the provider's
/// link, and a payout request in publications to a USDT wallet.
/// </summary>
[Authorize]
[Route("/wallet")]
public class WalletPage : ComponentBase
{
    /// <summary>
    /// Inline style shared by both cards so that they look alike.
    /// </summary>
    private const string CardStyle = "border-radius:10px; background-color: #e2d5e6;\r\nbackground-image: linear-gradient(167.7deg,#e6e2f4 0,#f4e2ed 100.38%); padding:20px;color:black;";

    [Inject] private HttpClient HttpClient { get; set; }
    [Inject] private IDialogService DialogService { get; set; }
    [Inject] private ISnackbar Snackbar { get; set; }
    [Inject] private IStringLocalizer<WasmResource> localizer { get; set; }

    /// <summary>
    /// Null until the balance request succeeds; until then the card shows only its label.
    /// </summary>
    private BalanceDto _balance;
    /// <summary>
    /// Dollars per 1,000 publications.
    /// </summary>
    private double _rate;
    /// <summary>
    /// Payout amount in publications, not dollars; it is bound to the numeric field and reset to 0
    /// after an accepted request.
    /// </summary>
    private double _payoutPublications;
    private string _usdtWallet;
    /// <summary>
    /// One flag serves all three buttons, so while any top-up or payout call runs, none of them can
    /// start another.
    /// </summary>
    private bool _processing;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, localizer["Wallet"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<MudStack>(3);
        builder.AddAttribute(4, "Spacing", 4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<MudPaper>(6);
            stack.AddAttribute(7, "Style", CardStyle);
            stack.AddAttribute(8, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudText>(9);
                paper.AddAttribute(10, "Typo", Typo.h6);
                paper.AddAttribute(11, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(12, localizer["Balance"].Value);
                    text.AddContent(13, ": ");
                    if (_balance != null)
                    {
                        text.OpenElement(14, "b");
                        // Dollars are publications / 1000 × rate; for example, 2500 publications
                        // at a rate of 4 give 2500 / 1000 × 4 = 10, shown as $10.00. Dividing by
                        // 1000d keeps the fraction, and a rate that failed to load stays 0, which
                        // gives $0.00.
                        text.AddContent(15, $"{_balance.Balance} {localizer["Publications"].Value} (${_balance.Balance / 1000d * _rate:F2})");
                        text.CloseElement();
                    }
                }));
                paper.CloseComponent();

                paper.OpenComponent<MudStack>(16);
                paper.AddAttribute(17, "Row", true);
                paper.AddAttribute(18, "Style", "margin-top:10px;flex-wrap:wrap;");
                paper.AddAttribute(19, "ChildContent", (RenderFragment)(row =>
                {
                    // The two providers differ in their API key, in the parameter name their
                    // dialog expects for the link, and in the title resource key; that name has to
                    // match the dialog component's own parameter.
                    RenderButton(row, "TopUpRubles", Icons.Material.Filled.QrCode, () => TopUp<RublesTopupOptionsDialog>("rubles", "url", "TopUpRubles"));
                    RenderButton(row, "TopUpLifeYtPay", Icons.Material.Filled.CreditCard, () => TopUp<LifeYtPayDialog>("lifeytpay", "Link", "TopUpLifeYtPay"));
                }));
                paper.CloseComponent();
            }));
            stack.CloseComponent();

            stack.OpenComponent<MudPaper>(20);
            stack.AddAttribute(21, "Style", CardStyle);
            stack.AddAttribute(22, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudText>(23);
                paper.AddAttribute(24, "Typo", Typo.h6);
                paper.AddAttribute(25, "ChildContent", (RenderFragment)(text => text.AddContent(26, localizer["Payout"].Value)));
                paper.CloseComponent();

                paper.OpenComponent<MudNumericField<double>>(27);
                paper.AddAttribute(28, "Label", localizer["PayoutAmount"].Value);
                paper.AddAttribute(29, "Min", 0d);
                paper.AddAttribute(30, "Value", _payoutPublications);
                paper.AddAttribute(31, "ValueChanged", EventCallback.Factory.Create<double>(this, value => _payoutPublications = value));
                paper.CloseComponent();

                paper.OpenComponent<MudTextField<string>>(32);
                paper.AddAttribute(33, "Label", localizer["UsdtWallet"].Value);
                paper.AddAttribute(34, "Value", _usdtWallet);
                paper.AddAttribute(35, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _usdtWallet = value));
                paper.CloseComponent();

                paper.OpenComponent<MudStack>(36);
                paper.AddAttribute(37, "Row", true);
                paper.AddAttribute(38, "Style", "margin-top:10px;");
                paper.AddAttribute(39, "ChildContent", (RenderFragment)(row => RenderButton(row, "RequestPayout", Icons.Material.Filled.Payments, RequestPayout)));
                paper.CloseComponent();
            }));
            stack.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderButton(RenderTreeBuilder builder, string textKey, string icon, Func<Task> onClick)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddAttribute(1, "Variant", Variant.Filled);
        builder.AddAttribute(2, "Color", Color.Primary);
        builder.AddAttribute(3, "StartIcon", icon);
        // Blazor redraws after an event handler first yields and again when it ends, so the
        // buttons grey out while a call is pending and come back once the finally block clears the
        // flag.
        builder.AddAttribute(4, "Disabled", _processing);
        builder.AddAttribute(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(button => button.AddContent(7, localizer[textKey].Value)));
        builder.CloseComponent();
    }

    protected override async void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);
        if (firstRender)
        {
            try
            {
                // The rate is fetched before the balance because LoadBalance's redraw is the only
                // one here; a failed rate request leaves 0, and the balance still loads.
                _rate = await HttpClient.GetFromJsonAsync<double>("wallet/getrate");
            }
            catch { }
            await LoadBalance();
        }
    }

    private async Task LoadBalance()
    {
        try
        {
            var response = await HttpClient.GetAsync("wallet/getbalance");
            // A refused request keeps whatever balance was shown before.
            if (response.IsSuccessStatusCode)
                _balance = await response.Content.ReadFromJsonAsync<BalanceDto>();
        }
        catch { }
        finally
        {
            // Runs on success and failure alike, since OnAfterRender doesn't redraw by itself;
            // this redraw also shows the rate loaded just before.
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Asks for the provider's payment link and shows it in the provider's dialog, under the
    /// dialog's own name for it.
    /// </summary>
    private async Task TopUp<TDialog>(string provider, string linkParameter, string titleKey) where TDialog : IComponent
    {
        _processing = true;
        try
        {
            var response = await HttpClient.GetAsync($"wallet/GetTopUpLink?provider={provider}");
            if (!response.IsSuccessStatusCode)
            {
                Snackbar.Add(localizer["SomethingWentWrong"], Severity.Error);
                // The finally block still runs, so returning here re-enables the buttons.
                return;
            }
            // If the body deserializes to null, reading link.Link throws, and the catch below
            // shows the error message.
            var link = await response.Content.ReadFromJsonAsync<TopUpLinkDto>();
            var options = new DialogOptions { CloseOnEscapeKey = true };
            await DialogService.ShowAsync<TDialog>(localizer[titleKey].Value, new DialogParameters { [linkParameter] = link.Link }, options);
        }
        catch
        {
            Snackbar.Add(localizer["SomethingWentWrong"], Severity.Error);
        }
        finally
        {
            _processing = false;
        }
    }

    private async Task RequestPayout()
    {
        _processing = true;
        try
        {
            // Sends the fields as they stand; the API decides whether the amount and wallet are
            // acceptable, and any non-success status counts as a refusal.
            var response = await HttpClient.PostAsJsonAsync("wallet/RequestPayout", new PayoutRequestDto { Publications = _payoutPublications, UsdtWallet = _usdtWallet });
            if (!response.IsSuccessStatusCode)
            {
                Snackbar.Add(localizer["PayoutRefused"], Severity.Error);
                return;
            }
            Snackbar.Add(localizer["PayoutRequested"], Severity.Success);
            // Only the amount is cleared; the wallet address stays for the next request.
            _payoutPublications = 0;
            // Reloads so that the card shows the server's balance after the request.
            await LoadBalance();
        }
        catch
        {
            Snackbar.Add(localizer["SomethingWentWrong"], Severity.Error);
        }
        finally
        {
            _processing = false;
        }
    }
}
