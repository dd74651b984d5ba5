/*
 * Stores window, behavior, sound and timer-preset settings in an INI-style text file in the
 * application's base directory. Save writes fixed sections and keys in UTF-8. Load starts from the
 * defaults and the three built-in presets, and writes that file if none exists. Otherwise it
 * flattens every key=value line into a case-insensitive dictionary keyed "Section.Key", then reads
 * each property through typed helpers that keep the current value when an entry is missing or
 * unparsable. Presets are stored flat as a Count plus Preset{i}_ keys with indices from 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace PomodoroPro
{
    public class PomodoroConfig
    {
        public string Name { get; set; } = "標準";
        public int Focus { get; set; } = 25;
        public int Short { get; set; } = 5;
        public int Long { get; set; } = 15;
        public int Interval { get; set; } = 4;

        public PomodoroConfig() { }
        public PomodoroConfig(string name, int focus, int shortB, int longB, int interval)
        { Name = name; Focus = focus; Short = shortB; Long = longB; Interval = interval; }
        /// <summary>
        /// Builds a new instance with the same five values, so editing the copy leaves the original
        /// preset unchanged.
        /// </summary>
        public PomodoroConfig Clone() => new(Name, Focus, Short, Long, Interval);
        public override string ToString() => Name;
    }

    public class AppSettings
    {
        public int WindowX { get; set; } = 100;
        public int WindowY { get; set; } = 100;
        public int WindowWidth { get; set; } = 230;
        public int WindowHeight { get; set; } = 210;
        public bool AlwaysOnTop { get; set; } = false;
        public bool TrayEnabled { get; set; } = true;
        public double Opacity { get; set; } = 1.0;
        public string Theme { get; set; } = "dark";
        public int DailyGoal { get; set; } = 8;
        public bool SoundEnabled { get; set; } = true;
        public double SoundVolume { get; set; } = 0.65;
        public string LastConfigName { get; set; } = "標準";

        public List<PomodoroConfig> Presets { get; set; } = new();

        private static string IniPath
            => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pomodoro_settings.ini");

        public void Save()
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("[Window]");
            sb.AppendLine($"X={WindowX}");
            sb.AppendLine($"Y={WindowY}");
            sb.AppendLine($"Width={WindowWidth}");
            sb.AppendLine($"Height={WindowHeight}");
            sb.AppendLine("[Behavior]");
            // Booleans interpolate as "True" or "False"; GetBool compares case-insensitively, so
            // they read back correctly.
            sb.AppendLine($"AlwaysOnTop={AlwaysOnTop}");
            sb.AppendLine($"TrayEnabled={TrayEnabled}");
            // Invariant formatting always writes "." as the decimal separator, matching the
            // invariant parse in GetDouble whatever the system locale. F2 keeps two decimals, so
            // 0.333 is saved as "0.33".
            sb.AppendLine(FormattableString.Invariant($"Opacity={Opacity:F2}"));
            sb.AppendLine($"Theme={Theme}");
            sb.AppendLine($"DailyGoal={DailyGoal}");
            sb.AppendLine("[Sound]");
            sb.AppendLine($"Enabled={SoundEnabled}");
            sb.AppendLine(FormattableString.Invariant($"Volume={SoundVolume:F2}"));
            sb.AppendLine("[LastConfig]");
            sb.AppendLine($"Name={LastConfigName}");
            sb.AppendLine("[Presets]");
            // Count comes before the indexed entries; Load uses it to decide how many Preset{i}_
            // groups to read.
            sb.AppendLine($"Count={Presets.Count}");
            for (int i = 0; i < Presets.Count; i++)
            {
                var p = Presets[i];
                // Load splits each line at its first '=', so a name that itself contains '=' still
                // reads back whole.
                sb.AppendLine($"Preset{i}_Name={p.Name}");
                sb.AppendLine($"Preset{i}_Focus={p.Focus}");
                sb.AppendLine($"Preset{i}_Short={p.Short}");
                sb.AppendLine($"Preset{i}_Long={p.Long}");
                sb.AppendLine($"Preset{i}_Interval={p.Interval}");
            }
            // Rewrites the whole file each time rather than updating single keys.
            File.WriteAllText(IniPath, sb.ToString(), System.Text.Encoding.UTF8);
        }

        public static AppSettings Load()
        {
            var s = new AppSettings();
            // Presets are filled before the file is read, so a file without a usable Count keeps
            // the built-in list.
            s.Presets = DefaultPresets();

            // On first run the defaults are written out and returned at once.
            if (!File.Exists(IniPath)) { s.Save(); return s; }

            var dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string section = "";
            foreach (var raw in File.ReadAllLines(IniPath, System.Text.Encoding.UTF8))
            {
                var line = raw.Trim();
                // Lines before any header get keys with an empty section, such as ".X", which no
                // getter asks for.
                if (line.StartsWith("[") && line.EndsWith("]"))
                    section = line[1..^1];
                else
                {
                    // Blank lines and lines without '=' give -1 here and are skipped.
                    int idx = line.IndexOf('=');
                    if (idx >= 0)
                    {
                        var k = section + "." + line[..idx].Trim();
                        var v = line[(idx + 1)..].Trim();
                        // A repeated key overwrites the earlier one, so the last occurrence wins.
                        dict[k] = v;
                    }
                }
            }

            s.WindowX = GetInt(dict, "Window.X", s.WindowX);
            s.WindowY = GetInt(dict, "Window.Y", s.WindowY);
            s.WindowWidth = GetInt(dict, "Window.Width", s.WindowWidth);
            s.WindowHeight = GetInt(dict, "Window.Height", s.WindowHeight);
            s.AlwaysOnTop = GetBool(dict, "Behavior.AlwaysOnTop", s.AlwaysOnTop);
            s.TrayEnabled = GetBool(dict, "Behavior.TrayEnabled", s.TrayEnabled);
            s.Opacity = GetDouble(dict, "Behavior.Opacity", s.Opacity);
            s.Theme = GetStr(dict, "Behavior.Theme", s.Theme);
            s.DailyGoal = GetInt(dict, "Behavior.DailyGoal", s.DailyGoal);
            s.SoundEnabled = GetBool(dict, "Sound.Enabled", s.SoundEnabled);
            s.SoundVolume = GetDouble(dict, "Sound.Volume", s.SoundVolume);
            s.LastConfigName = GetStr(dict, "LastConfig.Name", s.LastConfigName);

            int count = GetInt(dict, "Presets.Count", 0);
            // A Count of 0, negative or unparsable keeps the three defaults, so a saved empty list
            // reloads as the defaults.
            if (count > 0)
            {
                s.Presets.Clear();
                for (int i = 0; i < count; i++)
                {
                    // Missing fields fall back per index. With Count=2 but only Preset0 keys
                    // present, the second preset becomes "標準" with 25, 5, 15, 4.
                    var name = GetStr(dict, $"Presets.Preset{i}_Name", "標準");
                    int f = GetInt(dict, $"Presets.Preset{i}_Focus", 25);
                    int sh = GetInt(dict, $"Presets.Preset{i}_Short", 5);
                    int lo = GetInt(dict, $"Presets.Preset{i}_Long", 15);
                    int iv = GetInt(dict, $"Presets.Preset{i}_Interval", 4);
                    s.Presets.Add(new PomodoroConfig(name, f, sh, lo, iv));
                }
            }
            return s;
        }

        public static List<PomodoroConfig> DefaultPresets() => new()
        {
            new("標準", 25, 5, 15, 4),
            new("短め", 15, 3, 10, 4),
            new("長め", 50, 10, 20, 4),
        };

        private static string GetStr(Dictionary<string, string> d, string k, string def)
            => d.TryGetValue(k, out var v) ? v : def;
        private static int GetInt(Dictionary<string, string> d, string k, int def)
            => d.TryGetValue(k, out var v) && int.TryParse(v, out var r) ? r : def;
        /// <summary>
        /// A present value other than "true" (for example "1" or "yes") gives false, not the
        /// default.
        /// </summary>
        private static bool GetBool(Dictionary<string, string> d, string k, bool def)
            => d.TryGetValue(k, out var v)
               ? v.Equals("true", StringComparison.OrdinalIgnoreCase) : def;
        private static double GetDouble(Dictionary<string, string> d, string k, double def)
            => d.TryGetValue(k, out var v) && double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var r) ? r : def;
    }
}
