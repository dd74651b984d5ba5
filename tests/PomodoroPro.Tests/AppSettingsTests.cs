/*
 * Checks how settings round-trip through the INI file next to the program, how a missing file is
 * handled, and how unreadable values are handled.
 */
using System.Globalization;
using Newtonsoft.Json;
using static PomodoroPro.Tests.Ui;

namespace PomodoroPro.Tests;

public class AppSettingsTests
{
    [Fact]
    public void SaveThenLoadGivesBackEverySettingWhateverTheCulture()
    {
        var saved = new AppSettings
        {
            WindowX = 5, WindowY = 6, WindowWidth = 300, WindowHeight = 250,
            AlwaysOnTop = true, TrayEnabled = false, Opacity = 0.5, Theme = "light", DailyGoal = 3,
            SoundEnabled = false, SoundVolume = 0.25, LastConfigName = "朝",
            Presets = { new("朝", 40, 7, 20, 3), new("a=b", 1, 2, 3, 4) },
        };
        var culture = CultureInfo.CurrentCulture;
        // German culture writes 0,25 for decimals, so the INI must still contain a dot for the
        // values to read back under any culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            saved.Save();
            var loaded = AppSettings.Load();
            Assert.Contains("Volume=0.25", File.ReadAllText(IniPath));
            // Comparing the JSON of both objects checks every property at once, including the
            // preset whose name contains an equals sign.
            Assert.Equal(JsonConvert.SerializeObject(saved), JsonConvert.SerializeObject(loaded));
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void MissingFileGivesTheDefaultPresetsAndWritesThem()
    {
        File.Delete(IniPath);
        var s = AppSettings.Load();
        Assert.Equal(new[] { "標準", "短め", "長め" }, s.Presets.Select(p => p.Name));
        Assert.True(File.Exists(IniPath));
    }

    [Fact]
    public void UnusableValuesFallBack()
    {
        // "TRUE" is still read as true while "yes" reads as false, "abc" gives the default goal of
        // 8, and Count=0 gives the default presets even though a preset name is present.
        File.WriteAllText(IniPath, "[Behavior]\nAlwaysOnTop=TRUE\nTrayEnabled=yes\nDailyGoal=abc\n"
                                   + "[Presets]\nCount=0\nPreset0_Name=X\n");
        var s = AppSettings.Load();
        Assert.True(s.AlwaysOnTop);
        Assert.False(s.TrayEnabled);
        Assert.Equal(8, s.DailyGoal);
        Assert.Equal(new[] { "標準", "短め", "長め" }, s.Presets.Select(p => p.Name));
    }
}
