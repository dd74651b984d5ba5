namespace PomodoroPro
{
    /// <summary>記録ファイル (pomodoro_log.json) の 1 件</summary>
    public class LogRecord
    {
        public string? Date { get; set; }   // yyyy-MM-dd
        public string? Type { get; set; }   // FOCUS / SHORT_BREAK / LONG_BREAK
        public int Minutes { get; set; }
    }
}
