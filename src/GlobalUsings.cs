// The usings that the .razor.cs partials without using directives rely on.
global using System.Net.Http.Json;
global using Microsoft.AspNetCore.Components;
global using Microsoft.Extensions.Localization;
global using Microsoft.JSInterop;
global using MudBlazor;
global using TgAdNetwork.Shared.ResourceFiles;
