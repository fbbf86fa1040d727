/*
 * Admin page that lists payout requests fetched from the server and lets an admin set a status on
 * each one. The list loads once, after the first render. Each successful status change reloads the
 * whole list rather than editing the local copy.
 */
using System.Net.Http.Json;
using Contracts;
using DataTransferObjects;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace TgAdNetwork.Pages.Administrator;

[Authorize(Roles = "Admin")]
[Route("/payoutrequests")]
public partial class PayoutRequests
{
    [Inject] private HttpClient HttpClient { get; set; }
    [Inject] private ISnackbar Snackbar { get; set; }
    private List<PayoutRequestDto> _payoutRequests { get; set; }

    protected override async void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        // The load's StateHasChanged triggers another render, but firstRender is then false, so
        // the list is not fetched again.
        if (firstRender)
        {
            await LoadPayoutRequests();
        }
    }

    private async Task MarkPayoutRequestAsCompleted(long payoutRequestId, PayoutStatus status)
    {
        try
        {
            var response = await HttpClient.PostAsJsonAsync("admin/MarkPayoutRequestAsCompleted", new PayoutRequestDto()
            {
                Id = payoutRequestId,
                PayoutStatus = status
            });
            // A rejected update returns quietly, with no message and no reload, so the row keeps
            // its old status.
            if (!response.IsSuccessStatusCode)
            {
                return;
            }

            await LoadPayoutRequests();
        }
        catch 
        {
            Snackbar.Add("Something went wrong", Severity.Error);
        }
    }

    private async Task LoadPayoutRequests()
    {
        try
        {
            var response = await HttpClient.GetAsync("admin/getpendingpayoutrequests");

            // Returning here still runs the finally block, so the page re-renders with the
            // previous list.
            if (!response.IsSuccessStatusCode)
            {
                return;
            }

            var requests = await response.Content.ReadFromJsonAsync<List<PayoutRequestDto>>();
            _payoutRequests = requests;
        }
        catch (Exception e)
        {
            Snackbar.Add("Something went wrong", Severity.Error);
        }
        finally
        {
            await InvokeAsync(StateHasChanged);
        }
    }
}
