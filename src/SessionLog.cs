/*
 * Keeps pomodoro records as one indented JSON array in a file beside the application, and every
 * operation reads or rewrites the whole file. Append loads, adds and saves in that order. The
 * counting methods reload the full list on each call and match "FOCUS" records by their Date
 * string, which must use the yyyy-MM-dd form built here for today.
 */
using Newtonsoft.Json;

namespace PomodoroPro
{
    /// <summary>記録ファイルの読み書きとファイルへのアクセスのみを担当</summary>
    public static class SessionLog
    {
        /// <summary>
        /// This is recomputed on each access and points into the application's base directory, not
        /// a per-user folder.
        /// </summary>
        private static string LogPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pomodoro_log.json");

        /// <param name="throwOnError">true なら読めないファイルを空とせず例外を投げる</param>
        public static List<LogRecord> Load(bool throwOnError = false)
        {
            if (!File.Exists(LogPath))
                return new List<LogRecord>();
            try
            {
                string json = File.ReadAllText(LogPath, System.Text.Encoding.UTF8);
                return JsonConvert.DeserializeObject<List<LogRecord>>(json) ?? new List<LogRecord>();
            }
            catch (Exception) when (!throwOnError)
            {
                // An unreadable or malformed file is treated as empty; Append leaves such a file
                // as it is.
                return new List<LogRecord>();
            }
        }

        public static void Append(LogRecord record)
        {
            List<LogRecord> records;
            // Asking for exceptions lets a failed read stop the append, so only a missing file
            // starts a fresh list.
            try { records = Load(throwOnError: true); }
            catch { return; } // 読めないファイルを新しい 1 件で上書きしない
            records.Add(record);
            Save(records);
        }

        public static void Save(List<LogRecord> records)
        {
            try
            {
                string json = JsonConvert.SerializeObject(records, Formatting.Indented);
                // This replaces the entire file and swallows any failure, so callers get no signal
                // that records were not written.
                File.WriteAllText(LogPath, json, System.Text.Encoding.UTF8);
            }
            catch { }
        }

        /// <summary>今日の完了済み集中回数を返す</summary>
        public static int CountToday()
        {
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            return Load()
                .Count(r => r.Type == "FOCUS" && r.Date == today);
        }

        /// <summary>統計値を返す (今日の回数, 今週の回数, 総回数, 総集中時間)</summary>
        public static (int today, int week, int total, int focusMinutes) GetStats()
        {
            var records    = Load();
            string today   = DateTime.Today.ToString("yyyy-MM-dd");
            // Steps back to Monday, because DayOfWeek counts Sunday as 0. On a Sunday (0 + 6) % 7
            // = 6 days back; on a Wednesday (3 + 6) % 7 = 2.
            string weekStart = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7)).ToString("yyyy-MM-dd");

            int todayCount = records.Count(r => r.Type == "FOCUS" && r.Date == today);
            // yyyy-MM-dd strings sort the same way as their dates, so comparing against Monday's
            // string selects this week. Null dates are excluded first.
            int weekCount  = records.Count(r => r.Type == "FOCUS" && r.Date != null && r.Date.CompareTo(weekStart) >= 0);
            int totalCount = records.Count(r => r.Type == "FOCUS");
            int focusMin   = records.Where(r => r.Type == "FOCUS").Sum(r => r.Minutes);

            return (todayCount, weekCount, totalCount, focusMin);
        }

        /// <summary>過去 N 日間の日別 FOCUS 件数を返す</summary>
        public static Dictionary<string, int> GetDailyCounts(int days = 30)
        {
            var records = Load();
            var result  = new Dictionary<string, int>();
            foreach (var r in records.Where(r => r.Type == "FOCUS"))
            {
                if (string.IsNullOrEmpty(r.Date)) continue;
                result.TryGetValue(r.Date, out int v);
                result[r.Date] = v + 1;
            }

            string cutoff = DateTime.Today.AddDays(-days).ToString("yyyy-MM-dd");
            // The keys are copied with ToList because removing from a dictionary while enumerating
            // it throws. The cutoff date itself is kept, so days = 30 keeps today plus the 30 days
            // before it.
            foreach (var k in result.Keys.Where(k => k.CompareTo(cutoff) < 0).ToList())
                result.Remove(k);

            return result;
        }
    }
}
