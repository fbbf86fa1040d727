/*
 * Admin page that looks up one member by numeric ID and credits funds to them. SearchUser fills
 * _user, which AddFunds reads as its target, so a search must succeed before a credit. After a
 * successful credit the search reruns to show the updated record.
 */
using System.Net.Http.Json;
using DataTransferObjects;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace TgAdNetwork.Pages.Administrator;

[Authorize(Roles = "Admin")]
[Route("/admintopup")]
public partial class AdminTopUp
{
    [Inject] private ISnackbar Snackbar { get; set; }
    [Inject] private HttpClient HttpClient { get; set; }
    private UserDto _user { get; set; }
    private long _userTelegramId;
    private long _topUpAmount;

    private async Task SearchUser()
    {
        try
        {
            // The ID goes into the query string unencoded, which works because it is a long. The
            // last member is cleared first, so after a failed lookup the panel shows no one rather
            // than someone other than the typed ID.
            _user = null;
            var response = await HttpClient.GetAsync($"admin/SearchUserByTelegramId?telegramId={_userTelegramId}");
            // A non-success status leaves _user null and shows no message; only exceptions reach
            // the snackbar.
            if (response.IsSuccessStatusCode)
            {
                var user = await response.Content.ReadFromJsonAsync<UserDto>();
                _user = user;
            }
        }
        catch (Exception ex)
        {
            Snackbar.Add("Something went wrong", Severity.Error);
        }
        finally
        {
            await InvokeAsync(StateHasChanged);
        }
    }

    private async Task AddFunds()
    {
        try
        {
            // If no search has succeeded, _user.TelegramId throws. Convert.ToInt32 throws for
            // amounts beyond int range, such as 3,000,000,000. Both cases land in the catch.
            var response = await HttpClient.PostAsJsonAsync("admin/AddFunds", new PayDto
            {
                UserTelegramId = _user.TelegramId,
                PurchaseAmount = Convert.ToInt32(_topUpAmount)
            });
            
            if (response.IsSuccessStatusCode)
            {
                Snackbar.Add("Funds added", Severity.Success);
                // The reload queries the ID in the search field, not _user.TelegramId, so it shows
                // a different member if the field was edited after the search.
                await SearchUser();
            }
            else
            {
                Snackbar.Add("Something went wrong", Severity.Error);   
            }
        }
        catch (Exception ex)
        {
            Snackbar.Add("Something went wrong", Severity.Error);
        }
        finally
        {
            await InvokeAsync(StateHasChanged);
        }
    }
}
