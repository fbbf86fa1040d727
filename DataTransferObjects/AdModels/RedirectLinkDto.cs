namespace DataTransferObjects.AdModels;

/// <summary>
/// A link the user keeps on the redirect links page.
/// </summary>
public class RedirectLinkDto
{
    public string SourceLink { get; set; }
}
