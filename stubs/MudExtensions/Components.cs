// Stand-in for CodeBeam.MudBlazor.Extensions (not served here): the namespace the client imports.
namespace CodeBeam.MudBlazor.Extensions.Components;

/// <summary>
/// Marks the namespace; the client uses none of its types.
/// </summary>
internal static class NamespaceMarker
{
}
