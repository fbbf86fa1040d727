/*
 * Fetches the signed-in user's favourite bots from the server after the first render and sets the
 * page meta description through JavaScript. Toggling a bot posts its id to the server and then
 * re-renders the page.
 */
using System.Net.Http.Json;
using DataTransferObjects;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using TgAdNetwork.Shared.ResourceFiles;

namespace TgAdNetwork.Pages;

[Authorize]
[Route("/FavouriteBots")]
public partial class FavouriteBots
{
	[Inject] private HttpClient HttpClient { get; set; } = default!;
	[Inject] private IJSRuntime Js { get; set; } = default!;
	[Inject] private IStringLocalizer<WasmResource> localizer { get; set; } = default!;
	private bool _isLoading { get; set; } = true;
	private List<BotShowedMyPostDto> _bots { get; set; } = new List<BotShowedMyPostDto>();
	protected override async void OnAfterRender(bool firstRender)
	{
		base.OnAfterRender(firstRender);
		// Only the first render updates the meta tags and loads data. An exception from the
		// JavaScript call is swallowed so that LoadBots still runs.
		if (firstRender)
		{
			try
			{
				var s = localizer["FavouriteBotsDescription"];
				await Js.InvokeVoidAsync("updateMetaTags", s.Value);
				await InvokeAsync(StateHasChanged);
			}
			catch { }
			LoadBots();
		}
	}
	private async Task FavUnfavBot(BotShowedMyPostDto bot)
	{
		try
		{
			try
			{
				BotDto dto = new()
				{
					Id = bot.BotId
				};
				var response = await HttpClient.PostAsJsonAsync("botmanagement/AddOrRemoveFavourite", dto);
				if (response.IsSuccessStatusCode)
				{
					// The local flag flips only on a success status, so a failed request leaves
					// the displayed state unchanged.
					bot.IsFavourite = !bot.IsFavourite;
				}
			}
			catch { }
		}
		finally
		{
			await InvokeAsync(StateHasChanged);
		}
	}
	private async void LoadBots()
	{
		try
		{
			var response = await HttpClient.GetAsync("botmanagement/GetMyFavourites");
			if (response.IsSuccessStatusCode)
			{
				var result = await response.Content.ReadFromJsonAsync<List<BotShowedMyPostDto>>();
				// On a non-success status the existing list is kept.
				_bots = result!;
			}
		}
		catch { }
		finally
		{
			// Cleared in every outcome, so the page never stays in its loading state.
			_isLoading = false;
			await InvokeAsync(StateHasChanged);
		}
	}
}
