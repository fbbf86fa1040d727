namespace TgAdNetwork.Shared.ResourceFiles;

/// <summary>
/// Marker type of <c>IStringLocalizer&lt;WasmResource&gt;</c>; the texts are in WasmResource.resx.
/// </summary>
public class WasmResource
{
}
