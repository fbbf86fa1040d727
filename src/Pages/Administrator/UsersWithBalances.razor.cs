/*
 * Admin page that fetches a list of members with balances from the server once, after its first
 * render, and shows it.
 */
using System.Net.Http.Json;
using DataTransferObjects;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace TgAdNetwork.Pages.Administrator;

[Authorize(Roles = "Admin")]
[Route("/userswithbalances")]
public partial class UsersWithBalances
{
    [Inject] private HttpClient HttpClient { get; set; }
    [Inject] private ISnackbar Snackbar { get; set; }
    private List<UserDto> _users { get; set; }

    protected override async void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        // Only the first render loads. The re-render requested in LoadUsers has firstRender false,
        // so it does not fetch again.
        if (firstRender)
        {
            await LoadUsers();
        }
    }
    
    private async Task LoadUsers()
    {
        try
        {
            var response = await HttpClient.GetAsync("admin/GetTopUsersWithBalances");

            if (!response.IsSuccessStatusCode)
            {
                return;
            }

            var users = await response.Content.ReadFromJsonAsync<List<UserDto>>();
            // On any failure the page stays blank; an exception is reported as an error.
            _users = users;
        }
        catch (Exception e)
        {
            Snackbar.Add("Something went wrong", Severity.Error);
        }
        finally
        {
            // This also runs after the early return, so a re-render follows every attempt, whether
            // it succeeds or not.
            await InvokeAsync(StateHasChanged);
        }
    }
}
