using static PomodoroPro.Tests.Ui;

namespace PomodoroPro.Tests;

public class SessionLogTests
{
    // 月曜から今日までの日数
    private static readonly int SinceMonday = ((int)DateTime.Today.DayOfWeek + 6) % 7;

    [Fact]
    public void AppendedRecordsAreCountedByDayWeekAndTotal()
    {
        File.Delete(LogPath);
        Log("FOCUS", 0, 25);
        Log("SHORT_BREAK", 0, 5);
        Log("FOCUS", -SinceMonday, 10);
        Log("FOCUS", -SinceMonday - 1, 10);
        Log("FOCUS", -30, 10);
        Log("FOCUS", -31, 10);

        // On a Monday, the -SinceMonday record also falls on today.
        int today = SinceMonday == 0 ? 2 : 1;
        Assert.Equal(6, SessionLog.Load().Count);
        Assert.Equal(today, SessionLog.CountToday());
        // Today, this week, all-time focus count and minutes: the short break is excluded, so 25 +
        // 4 × 10 = 65.
        Assert.Equal((today, 2, 5, 65), SessionLog.GetStats());

        var daily = SessionLog.GetDailyCounts(30);
        Assert.Equal(today, daily[Day(0)]);
        // The 30-day window includes day -30 but not day -31.
        Assert.Equal(1, daily[Day(-30)]);
        Assert.False(daily.ContainsKey(Day(-31)));
    }

    [Fact]
    public void MalformedFileReadsAsEmpty()
    {
        File.WriteAllText(LogPath, "{not json");
        Assert.Empty(SessionLog.Load());
        Assert.Equal(0, SessionLog.CountToday());

        // 読めないファイルは追記で上書きしない
        Log("FOCUS", 0, 25);
        // An unreadable file must be left unchanged.
        Assert.Equal("{not json", File.ReadAllText(LogPath));
    }
}
