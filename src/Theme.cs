/*
 * Defines the colors the UI draws with and two fixed palettes, dark and light, built as static
 * instances from hex strings. Callers pick a palette by name through Get and map a timer mode
 * string to its accent color through ModeColor. All properties are init-only, so the shared
 * instances cannot be altered after construction.
 */
namespace PomodoroPro;

public class Theme
{
    public Color Bg { get; init; }
    public Color Surface { get; init; }
    public Color Text { get; init; }
    public Color Border { get; init; }
    public Color FocusColor { get; init; }
    public Color ShortColor { get; init; }
    public Color LongColor { get; init; }
    public Color ReadyColor { get; init; }
    public Color BtnBg { get; init; }
    public Color BtnText { get; init; }
    public Color BtnHover { get; init; }
    public Color StartBg { get; init; }
}

public static class ThemeManager
{
    /// <summary>
    /// Created once and shared by every caller, so the same instance comes back on each access.
    /// </summary>
    public static Theme Dark { get; } = new()
    {
        Bg = ColorTranslator.FromHtml("#1a1a2e"),
        Surface = ColorTranslator.FromHtml("#16213e"),
        Text = ColorTranslator.FromHtml("#e0e0e0"),
        Border = ColorTranslator.FromHtml("#2a3a5e"),
        FocusColor = ColorTranslator.FromHtml("#e74c3c"),
        ShortColor = ColorTranslator.FromHtml("#2ecc71"),
        LongColor = ColorTranslator.FromHtml("#3498db"),
        ReadyColor = ColorTranslator.FromHtml("#7f8c8d"),
        BtnBg = ColorTranslator.FromHtml("#0f3460"),
        BtnText = ColorTranslator.FromHtml("#e0e0e0"),
        BtnHover = ColorTranslator.FromHtml("#e74c3c"),
        StartBg = ColorTranslator.FromHtml("#27ae60"),
    };

    public static Theme Light { get; } = new()
    {
        Bg = ColorTranslator.FromHtml("#ffffff"),
        Surface = ColorTranslator.FromHtml("#f7f7f7"),
        Text = ColorTranslator.FromHtml("#1a1a1a"),
        Border = ColorTranslator.FromHtml("#cccccc"),
        FocusColor = ColorTranslator.FromHtml("#c0392b"),
        ShortColor = ColorTranslator.FromHtml("#27ae60"),
        LongColor = ColorTranslator.FromHtml("#2980b9"),
        ReadyColor = ColorTranslator.FromHtml("#95a5a6"),
        BtnBg = ColorTranslator.FromHtml("#e8e8e8"),
        BtnText = ColorTranslator.FromHtml("#1a1a1a"),
        BtnHover = ColorTranslator.FromHtml("#c0392b"),
        StartBg = ColorTranslator.FromHtml("#27ae60"),
    };

    /// <summary>
    /// Only the exact lowercase string "light" selects the light palette; any other value,
    /// including null or "Light", falls back to dark.
    /// </summary>
    public static Theme Get(string name) => name == "light" ? Light : Dark;

    /// <summary>
    /// Maps the three known mode strings to their colors; any other string gets ReadyColor.
    /// </summary>
    public static Color ModeColor(Theme t, string mode) => mode switch
    {
        "FOCUS" => t.FocusColor,
        "SHORT_BREAK" => t.ShortColor,
        "LONG_BREAK" => t.LongColor,
        _ => t.ReadyColor,
    };
}
