/*
 * Boots the WebAssembly app: mounts App and HeadOutlet, registers the services for the configured
 * ApiBaseAddress, then runs.
 */
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using TgAdNetwork;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

builder.Services.AddTgAdNetwork(new Uri(builder.Configuration["ApiBaseAddress"]));

await builder.Build().RunAsync();
