/*
 * Checks the theme lookup by name and the colour chosen for each timer mode.
 */
namespace PomodoroPro.Tests;

public class ThemeTests
{
    [Fact]
    public void ThemesAndModeColours()
    {
        Assert.Same(ThemeManager.Light, ThemeManager.Get("light"));
        // The name match is case-sensitive, and a name that matches nothing gives the dark theme.
        Assert.Same(ThemeManager.Dark, ThemeManager.Get("Light"));
        var t = ThemeManager.Light;
        Assert.Equal(t.FocusColor, ThemeManager.ModeColor(t, "FOCUS"));
        Assert.Equal(t.ShortColor, ThemeManager.ModeColor(t, "SHORT_BREAK"));
        Assert.Equal(t.LongColor, ThemeManager.ModeColor(t, "LONG_BREAK"));
        Assert.Equal(t.ReadyColor, ThemeManager.ModeColor(t, "READY"));
    }
}
