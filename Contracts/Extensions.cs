using System.Text.RegularExpressions;

namespace Contracts;

/// <summary>
/// The post-length rule: a post may show 160 characters to its reader, so Telegram markdown
/// (<c>*bold*</c>, <c>_italic_</c>, <c>`code`</c>) and the bracket and url part of inline links
/// <c>[text](url)</c> are not counted.
/// </summary>
public static class Extensions
{
    static readonly Regex InlineLink = new(@"\[([^\]]*)\]\(([^)\s]*)\)");

    /// <summary>
    /// The number of characters of the text that the reader does not see; null text counts 0.
    /// </summary>
    public static int GetLengthOfInlineUrlsAndOtherMarkdownFromText(string text)
    {
        if (string.IsNullOrEmpty(text))
            return 0;

        var hidden = 0;
        var visible = InlineLink.Replace(text, link =>
        {
            hidden += link.Length - link.Groups[1].Length;
            return link.Groups[1].Value;
        });

        return hidden + visible.Count(c => c is '*' or '_' or '`');
    }

    /// <summary>
    /// The number of characters the reader sees; null text counts 0.
    /// </summary>
    public static int GetPostTextLengthWithoutMarkdown(this string text)
        => (text?.Length ?? 0) - GetLengthOfInlineUrlsAndOtherMarkdownFromText(text);
}
