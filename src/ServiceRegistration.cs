using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Authorization;
using MudBlazor.Services;
using TgAdNetwork.Data;

namespace TgAdNetwork;

public static class ServiceRegistration
{
    /// <summary>
    /// Everything the pages inject: the API's HttpClient at <paramref name="apiBaseAddress"/> with
    /// the signed-in user's token, MudBlazor, local storage, localization and the sign-in.
    /// <paramref name="apiHandler"/> sends the API calls; by default the browser's.
    /// </summary>
    public static IServiceCollection AddTgAdNetwork(this IServiceCollection services, Uri apiBaseAddress, HttpMessageHandler apiHandler = null)
    {
        services.AddMudServices();
        services.AddBlazoredLocalStorage();
        services.AddLocalization();
        services.AddAuthorizationCore();
        services.AddScoped<TokenAuthenticationStateProvider>();
        services.AddScoped<AuthenticationStateProvider>(sp => sp.GetRequiredService<TokenAuthenticationStateProvider>());
        services.AddScoped(sp => new HttpClient(new BearerTokenHandler(sp.GetRequiredService<TokenAuthenticationStateProvider>())
        {
            InnerHandler = apiHandler ?? new HttpClientHandler()
        })
        {
            BaseAddress = apiBaseAddress
        });
        services.AddScoped<SignInWithTelegram>();
        return services;
    }
}
