/*
 * Runs the main window through a full short-break and long-break cycle by calling Tick directly,
 * then checks the log, pausing and reset.
 */
using static PomodoroPro.Tests.Ui;

namespace PomodoroPro.Tests;

public class MainFormTests
{
    [Fact]
    public void TimerRunsFocusAndBreaksLogsThemAndPausesAndResets()
    {
        File.Delete(LogPath);
        new AppSettings
        {
            // One-minute phases with a long break after every second focus, so three phases of 60
            // ticks each give short break, focus and long break in turn.
            Presets = { new("テスト", 1, 1, 1, 2) }, LastConfigName = "テスト",
            SoundEnabled = false, TrayEnabled = false,
        }.Save();
        using var form = new MainForm();
        form.Show();
        Assert.NotNull(Find<Label>(form, "01:00"));

        Click(form, "開始");
        var phases = new List<string>();
        for (int phase = 0; phase < 3; phase++)
        {
            for (int s = 0; s < 60; s++) form.Tick();
            phases.Add(All(form).OfType<Label>().First(l => l.Text is "集中" or "短休憩" or "長休憩").Text);
        }
        Assert.Equal(new[] { "短休憩", "集中", "長休憩" }, phases);
        Assert.Equal(new[] { "FOCUS", "SHORT_BREAK", "FOCUS" }, SessionLog.Load().Select(r => r.Type));
        Assert.All(SessionLog.Load(), r => Assert.Equal((Day(0), 1), (r.Date, r.Minutes)));
        // The two finished focus phases count against the default daily goal of 8.
        Assert.NotNull(Find<Label>(form, "今日: 2 / 8 回"));

        Click(form, "一時停止");
        // While paused, Tick returns at once, so the new long break stays at 01:00.
        form.Tick();
        Assert.NotNull(Find<Label>(form, "01:00"));
        Click(form, "再開");
        form.Tick();
        Assert.NotNull(Find<Label>(form, "00:59"));

        Click(form, "リセット");
        Assert.NotNull(Find<Label>(form, "準備"));
        Assert.NotNull(Find<Label>(form, "01:00"));
        Assert.NotNull(Find<Button>(form, "開始"));
    }
}
