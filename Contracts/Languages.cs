namespace Contracts;

public static class Languages
{
    /// <summary>
    /// Telegram language codes and their display names. Shows carry the reader's code, and a post's
    /// excluded languages are a list of these codes.
    /// </summary>
    public static Dictionary<string, string> ClientLanguages { get; } = new()
    {
        ["en"] = "English",
        ["ru"] = "Russian (Русский)",
        ["uk"] = "Ukrainian (Українська)",
        ["be"] = "Belarusian (Беларуская)",
        ["kk"] = "Kazakh (Қазақша)",
        ["uz"] = "Uzbek (Oʻzbek)",
        ["de"] = "German (Deutsch)",
        ["fr"] = "French (Français)",
        ["es"] = "Spanish (Español)",
        ["it"] = "Italian (Italiano)",
        ["pt-br"] = "Portuguese (Português)",
        ["pl"] = "Polish (Polski)",
        ["tr"] = "Turkish (Türkçe)",
        ["fa"] = "Persian (فارسی)",
        ["ar"] = "Arabic (العربية)",
        ["hi"] = "Hindi (हिन्दी)",
        ["id"] = "Indonesian (Bahasa)",
        ["zh"] = "Chinese (中文)"
    };
}
