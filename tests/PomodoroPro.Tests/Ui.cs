/*
 * Helpers that walk a form's control tree depth-first, find and click controls by text, and build
 * the file paths and dates the tests expect.
 */
namespace PomodoroPro.Tests;

/// <summary>フォーム内のコントロールを探して操作する</summary>
internal static class Ui
{
    /// <summary>
    /// Yields each control before its children, so Find returns the first match in that order.
    /// </summary>
    public static IEnumerable<Control> All(Control root)
        => root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

    /// <summary>
    /// With no text it returns the first control of the type; First throws when nothing matches, so
    /// the calling test fails.
    /// </summary>
    public static T Find<T>(Control root, string? text = null) where T : Control
        => All(root).OfType<T>().First(c => text == null || c.Text == text);

    public static void Click(Control root, string text) => Find<Button>(root, text).PerformClick();

    public static string IniPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pomodoro_settings.ini");
    public static string LogPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pomodoro_log.json");

    /// <summary>
    /// Uses the same yyyy-MM-dd format as the log dates, so records can be compared as strings.
    /// </summary>
    public static string Day(int offset) => DateTime.Today.AddDays(offset).ToString("yyyy-MM-dd");

    public static void Log(string type, int dayOffset, int minutes)
        => SessionLog.Append(new LogRecord { Type = type, Date = Day(dayOffset), Minutes = minutes });
}
