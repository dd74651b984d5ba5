/*
 * Drives the settings dialog and the stats dialog by clicking their buttons and setting their
 * controls, then checks what they return or show.
 */
using static PomodoroPro.Tests.Ui;

namespace PomodoroPro.Tests;

public class DialogTests
{
    [Fact]
    public void SettingsDialogEditsTemplatesAndReturnsTheChoices()
    {
        using var dlg = new SettingsDialog(AppSettings.DefaultPresets(), "短め", false, true, 0.8, "dark", 8, true, 0.65);
        dlg.Show();
        Click(dlg, "追加");
        Find<TextBox>(dlg).Text = "朝";
        // The focus-minutes control has no text to search for, so it is picked out by its maximum
        // of 120.
        All(dlg).OfType<NumericUpDown>().First(n => n.Maximum == 120).Value = 40;
        Click(dlg, "テンプレートを保存/更新");
        var list = Find<ListBox>(dlg);
        // After the save there are four templates; index 2 is 長め, which gets deleted, and index 2
        // then points at the new 朝 entry, which becomes the selection.
        list.SelectedIndex = 2;
        Click(dlg, "削除");
        list.SelectedIndex = 2;

        Find<CheckBox>(dlg, "常に最前面に表示する").Checked = true;
        Find<CheckBox>(dlg, "システムトレイに常駐する").Checked = false;
        Find<CheckBox>(dlg, "サウンドを有効にする").Checked = false;
        var bars = All(dlg).OfType<TrackBar>().ToList();
        // The bars work in percent: the first sets the volume to 0.4 and the second sets the
        // opacity to 0.5.
        bars[0].Value = 40;
        bars[1].Value = 50;
        Click(dlg, "ライト");
        // The daily-goal control is found by its maximum of 30.
        All(dlg).OfType<NumericUpDown>().First(n => n.Maximum == 30).Value = 12;
        Click(dlg, "適用して閉じる");

        Assert.Equal(DialogResult.OK, dlg.DialogResult);
        Assert.Equal(new[] { "標準", "短め", "朝" }, dlg.ResultPresets.Select(p => p.Name));
        Assert.Equal(("朝", 40), (dlg.SelectedConfig!.Name, dlg.SelectedConfig.Focus));
        Assert.True(dlg.ResultAlwaysOnTop);
        Assert.False(dlg.ResultTrayEnabled);
        Assert.False(dlg.ResultSoundEnabled);
        Assert.Equal((0.4, 0.5, "light", 12),
            (dlg.ResultSoundVolume, dlg.ResultOpacity, dlg.ResultTheme, dlg.ResultDailyGoal));
    }

    [Fact]
    public void SettingsDialogCancel()
    {
        using var dlg = new SettingsDialog(AppSettings.DefaultPresets(), "標準", false, true, 1.0, "dark", 8, true, 0.65);
        dlg.Show();
        Click(dlg, "キャンセル");
        Assert.Equal(DialogResult.Cancel, dlg.DialogResult);
    }

    [Fact]
    public void StatsDialogShowsTheSummaryAndTheLast30Days()
    {
        File.Delete(LogPath);
        using (var empty = new StatsDialog(ThemeManager.Dark))
            Assert.Equal("記録なし", Find<TextBox>(empty).Text);

        Log("FOCUS", 0, 25);
        Log("FOCUS", 0, 25);
        Log("SHORT_BREAK", 0, 5);
        Log("FOCUS", -1, 25);
        // Yesterday counts as this week unless today is Monday, so the week starts on Monday.
        int week = DateTime.Today.DayOfWeek == DayOfWeek.Monday ? 2 : 3;
        using var dlg = new StatsDialog(ThemeManager.Light);
        // Only focus records count here: today 2, in total 3, and 3 × 25 = 75 minutes; the short
        // break is left out.
        Assert.NotNull(Find<Label>(dlg, $"今日: 2 回　今週: {week} 回　通算: 3 回　通算集中時間: 75 分"));
        // Each day gets one block per focus session, with the newest day first.
        Assert.Equal($"{Day(0)}  ██  (2回){Environment.NewLine}{Day(-1)}  █  (1回)", Find<TextBox>(dlg).Text);
    }
}
