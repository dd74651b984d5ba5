/*
 * Runs a focus and break cycle timer in a window. A one-second Windows Forms timer drives Tick,
 * which counts down the seconds of the current phase, appends a record to the session log when the
 * phase reaches zero, and moves to the next phase. The mode string, remaining seconds and focus
 * count are the shared state. SetMode restarts the countdown and the display, and ResetTimer puts
 * everything back to READY. Settings are loaded once in the constructor, edited through the
 * settings dialog, applied to the window, theme and tray by ApplySettings, and saved after each
 * edit and on closing.
 */
namespace PomodoroPro
{
    /// <summary>タイマー本体のウィンドウ。設定・統計ダイアログを開き、セッションを記録する</summary>
    public class MainForm : Form
    {
        // ----- 状態 -----
        private readonly AppSettings _settings;
        private PomodoroConfig       _config;
        private Theme                _theme;
        /// <summary>
        /// The same strings become the Type of each log record and select the label text and colour
        /// for the current phase.
        /// </summary>
        private string               _mode = "READY";   // READY / FOCUS / SHORT_BREAK / LONG_BREAK
        private int                  _remaining;        // 残り秒
        /// <summary>
        /// Counts finished focus phases since the last reset; Tick uses it to decide when a long
        /// break comes.
        /// </summary>
        private int                  _focusCount;       // サイクル内の集中回数

        private readonly System.Windows.Forms.Timer _timer = new() { Interval = 1000 };
        private readonly NotifyIcon _tray = new() { Icon = SystemIcons.Application, Text = "PomodoroPro" };

        private readonly Label  _modeLbl, _timeLbl, _configLbl, _todayLbl;
        private readonly Button _startBtn, _resetBtn, _settingsBtn, _statsBtn;

        public MainForm()
        {
            _settings = AppSettings.Load();
            // Falls back to the first preset when no preset carries the saved name.
            _config   = _settings.Presets.FirstOrDefault(p => p.Name == _settings.LastConfigName)
                        ?? _settings.Presets[0];
            _theme    = ThemeManager.Get(_settings.Theme);

            Text          = "PomodoroPro";
            StartPosition = FormStartPosition.Manual;
            Location      = new Point(_settings.WindowX, _settings.WindowY);
            Size          = new Size(_settings.WindowWidth, _settings.WindowHeight);
            Font          = new Font("メイリオ", 9);

            // ================================================================ UI 構築
            _modeLbl   = MakeLabel(new Font("メイリオ", 9, FontStyle.Bold));
            _timeLbl   = MakeLabel(new Font("メイリオ", 20, FontStyle.Bold));
            _configLbl = MakeLabel(new Font("メイリオ", 9));
            _todayLbl  = MakeLabel(new Font("メイリオ", 9));
            _startBtn    = MakeButton("開始", OnStartPause);
            _resetBtn    = MakeButton("リセット", (_, _) => { Play(SoundDef.Reset); ResetTimer(); });
            _settingsBtn = MakeButton("設定", OnSettings);
            _statsBtn    = MakeButton("統計", OnStats);

            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, Padding = new Padding(4) };
            foreach (var c in new Control[] { _modeLbl, _timeLbl, _configLbl, _todayLbl })
                layout.Controls.Add(c);
            layout.Controls.Add(MakeButtonRow(_startBtn, _resetBtn));
            layout.Controls.Add(MakeButtonRow(_settingsBtn, _statsBtn));
            Controls.Add(layout);

            // A Windows Forms timer raises Tick on the UI thread, so Tick can update labels
            // directly.
            _timer.Tick += (_, _) => Tick();
            _tray.DoubleClick += (_, _) => { Show(); WindowState = FormWindowState.Normal; };
            // With tray mode on, minimising hides the window from the taskbar; double-clicking the
            // tray icon shows it again.
            Resize += (_, _) => { if (WindowState == FormWindowState.Minimized && _settings.TrayEnabled) Hide(); };
            FormClosing += OnClosing;

            // This runs only after every label and button exists, because ApplySettings colours
            // the buttons and writes the labels; ResetTimer then shows the READY countdown.
            ApplySettings();
            ResetTimer();
        }

        // ================================================================ タイマー

        private void OnStartPause(object? s, EventArgs e)
        {
            // The first press starts a focus phase; later presses only toggle pause and resume and
            // leave the remaining seconds as they are.
            if (_mode == "READY")
            {
                Play(SoundDef.Start);
                SetMode("FOCUS");
                _timer.Start();
            }
            else if (_timer.Enabled)
            {
                Play(SoundDef.Pause);
                _timer.Stop();
            }
            else
            {
                Play(SoundDef.Resume);
                _timer.Start();
            }
            // The text follows the timer state: "一時停止" while running and "再開" while paused.
            _startBtn.Text = _timer.Enabled ? "一時停止" : "再開";
        }

        /// <summary>1 秒ごとの処理。0:00 でそのフェーズを記録し、次のフェーズへ進む</summary>
        internal void Tick()
        {
            // Returns while paused, so a call in that state leaves the countdown unchanged.
            if (!_timer.Enabled) return;
            // Decrements before testing, so from 1500 seconds the 1500th call reaches 0 and ends
            // the phase; a phase therefore lasts exactly its minutes times 60 ticks.
            if (--_remaining > 0) { UpdateDisplay(); return; }

            // The finished phase is logged with its configured length rather than measured time,
            // so pauses do not change the recorded minutes.
            SessionLog.Append(new LogRecord
            {
                Date = DateTime.Today.ToString("yyyy-MM-dd"), Type = _mode, Minutes = ModeMinutes(_mode),
            });
            if (_mode == "FOCUS")
            {
                _focusCount++;
                Play(SoundDef.FocusEnd);
                // With Interval 4, focus phases 4, 8 and 12 are followed by a long break and every
                // other focus phase by a short break.
                SetMode(_focusCount % _config.Interval == 0 ? "LONG_BREAK" : "SHORT_BREAK");
            }
            else
            {
                Play(SoundDef.BreakEnd);
                SetMode("FOCUS");
            }
            UpdateToday();
        }

        /// <summary>
        /// Drops the current phase without logging it and clears the focus count, so the next long
        /// break comes only after a full interval.
        /// </summary>
        private void ResetTimer()
        {
            _timer.Stop();
            _focusCount    = 0;
            _startBtn.Text = "開始";
            SetMode("READY");
        }

        private void SetMode(string mode)
        {
            _mode      = mode;
            // READY maps to the focus length, so the idle display already shows the first focus
            // countdown.
            _remaining = ModeMinutes(mode) * 60;
            UpdateDisplay();
        }

        private int ModeMinutes(string mode) => mode switch
        {
            "SHORT_BREAK" => _config.Short,
            "LONG_BREAK"  => _config.Long,
            _             => _config.Focus,
        };

        private void UpdateDisplay()
        {
            _modeLbl.Text = _mode switch
            {
                "FOCUS"       => "集中",
                "SHORT_BREAK" => "短休憩",
                "LONG_BREAK"  => "長休憩",
                _             => "準備",
            };
            // Example: 1499 seconds shows as 24:59.
            _timeLbl.Text = $"{_remaining / 60:00}:{_remaining % 60:00}";
            _modeLbl.ForeColor = _timeLbl.ForeColor = ThemeManager.ModeColor(_theme, _mode);
        }

        private void UpdateToday() => _todayLbl.Text = $"今日: {SessionLog.CountToday()} / {_settings.DailyGoal} 回";

        /// <summary>
        /// The sound on/off flag is passed to SinePlayer rather than checked here.
        /// </summary>
        private void Play((int freq, int dur) sound)
            => SinePlayer.Play(_settings.SoundEnabled, sound.freq, sound.dur, _settings.SoundVolume);

        // ================================================================ 設定・統計

        private void OnSettings(object? s, EventArgs e)
        {
            using var dlg = new SettingsDialog(_settings.Presets, _config.Name,
                _settings.AlwaysOnTop, _settings.TrayEnabled, _settings.Opacity, _settings.Theme,
                _settings.DailyGoal, _settings.SoundEnabled, _settings.SoundVolume);
            // Cancel leaves the settings, the config and any running phase untouched.
            if (dlg.ShowDialog(this) != DialogResult.OK) return;

            _settings.Presets      = dlg.ResultPresets;
            _settings.AlwaysOnTop  = dlg.ResultAlwaysOnTop;
            _settings.TrayEnabled  = dlg.ResultTrayEnabled;
            _settings.Opacity      = dlg.ResultOpacity;
            _settings.Theme        = dlg.ResultTheme;
            _settings.DailyGoal    = dlg.ResultDailyGoal;
            _settings.SoundEnabled = dlg.ResultSoundEnabled;
            _settings.SoundVolume  = dlg.ResultSoundVolume;
            // A null selection keeps the current config, and its name is stored so the next launch
            // picks the same template.
            _config = dlg.SelectedConfig ?? _config;
            _settings.LastConfigName = _config.Name;

            ApplySettings();
            _settings.Save();
            // This runs after every OK, so a phase in progress is discarded even when nothing
            // changed.
            ResetTimer();
        }

        private void OnStats(object? s, EventArgs e)
        {
            using (var dlg = new StatsDialog(_theme)) dlg.ShowDialog(this);
            UpdateToday();
        }

        /// <summary>最前面・透明度・テーマ・トレイを現在の設定に合わせる</summary>
        private void ApplySettings()
        {
            TopMost   = _settings.AlwaysOnTop;
            Opacity   = _settings.Opacity;
            // The theme is looked up again because the dialog may have chosen a different one.
            _theme    = ThemeManager.Get(_settings.Theme);
            BackColor = _theme.Bg;
            ForeColor = _theme.Text;
            foreach (var b in new[] { _startBtn, _resetBtn, _settingsBtn, _statsBtn })
            {
                // The start button gets its own background colour; the other three share the
                // ordinary button colour.
                b.BackColor = b == _startBtn ? _theme.StartBg : _theme.BtnBg;
                b.ForeColor = _theme.BtnText;
                b.FlatAppearance.BorderColor        = _theme.Border;
                b.FlatAppearance.MouseOverBackColor = _theme.BtnHover;
            }
            _tray.Visible   = _settings.TrayEnabled;
            _configLbl.Text = $"テンプレート: {_config.Name}";
            UpdateToday();
        }

        private void OnClosing(object? s, FormClosingEventArgs e)
        {
            // While the window is minimised or maximised, Bounds holds that state's geometry, so
            // RestoreBounds supplies the normal position and size for the next start.
            var b = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
            _settings.WindowX      = b.X;
            _settings.WindowY      = b.Y;
            _settings.WindowWidth  = b.Width;
            _settings.WindowHeight = b.Height;
            _settings.Save();
            // Disposing removes the tray icon so it does not stay in the notification area after
            // exit.
            _tray.Dispose();
        }

        // ================================================================ ファクトリメソッド

        private static Label MakeLabel(Font font) => new()
        {
            Dock      = DockStyle.Fill,
            AutoSize  = true,
            TextAlign = ContentAlignment.MiddleCenter,
            Font      = font,
        };

        private static Button MakeButton(string text, EventHandler onClick)
        {
            var b = new Button
            {
                Text      = text,
                Width     = 90,
                Height    = 26,
                FlatStyle = FlatStyle.Flat,
                Font      = new Font("メイリオ", 9),
                Margin    = new Padding(1),
            };
            b.Click += onClick;
            return b;
        }

        private static FlowLayoutPanel MakeButtonRow(params Button[] buttons)
        {
            // Anchor None centres the row in its table cell, and WrapContents false keeps the
            // buttons side by side on a narrow window.
            var row = new FlowLayoutPanel { AutoSize = true, Anchor = AnchorStyles.None, WrapContents = false };
            row.Controls.AddRange(buttons);
            return row;
        }
    }
}
