/*
 * Presents a modal settings form that edits a private copy of the timer templates and collects the
 * display, sound, theme and goal options. The constructor copies the incoming template list, and
 * BuildUI lays out a fixed-width template list beside a scrolling column of inputs. It then
 * selects the current template so its values fill the edit fields. Add, save and delete change the
 * working list, and RefreshList rebuilds the list box so its items match that list index for
 * index. Nothing reaches the caller until OnApply copies the control values into the Result
 * properties and sets DialogResult to OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PomodoroPro
{
    /// <summary>設定ダイアログ。ポモドーロテンプレート編集・テーマ・トレイ・透明度を管理</summary>
    public class SettingsDialog : Form
    {
        // ----- 入力値（結果として返る） -----
        public List<PomodoroConfig> ResultPresets { get; private set; } = new();
        /// <summary>
        /// This is set only by OnApply and stays null when the dialog is cancelled.
        /// </summary>
        public PomodoroConfig?      SelectedConfig { get; private set; }
        public bool   ResultAlwaysOnTop { get; private set; }
        public bool   ResultTrayEnabled  { get; private set; }
        public double ResultOpacity      { get; private set; }
        public string ResultTheme        { get; private set; } = "light";
        public int    ResultDailyGoal    { get; private set; }
        public bool   ResultSoundEnabled { get; private set; }
        public double ResultSoundVolume  { get; private set; }

        // ----- 内部 -----
        private List<PomodoroConfig> _presets;
        /// <summary>
        /// Records the theme picked with the buttons. It only changes the button highlighting and
        /// is handed back as ResultTheme.
        /// </summary>
        private string               _currentTheme;
        /// <summary>
        /// Colors for every control come from here, taken once from the theme passed to the
        /// constructor. Picking another theme does not recolor this dialog.
        /// </summary>
        private Theme                _theme;

        private ListBox      _listBox;
        private TextBox      _nameEdit;
        private NumericUpDown _fSpin, _sSpin, _lSpin, _iSpin;
        private CheckBox     _chkOnTop, _chkTray, _chkSound;
        private TrackBar     _opacityBar, _volumeBar;
        private Label        _opacityLbl, _volumeLbl;
        private Button       _btnDark, _btnLight;
        private NumericUpDown _goalSpin;

        public SettingsDialog(List<PomodoroConfig> presets, string currentConfigName,
                              bool alwaysOnTop, bool trayEnabled, double opacity, string theme,
                              int dailyGoal, bool soundEnabled, double soundVolume)
        {
            // ToList builds a new list, so adding or removing templates here never changes the
            // caller's list. Each element is the result of Clone rather than the caller's own
            // item.
            _presets      = presets.Select(p => p.Clone()).ToList();
            _currentTheme = theme;
            _theme        = ThemeManager.Get(theme);

            Text            = "設定";
            Size            = new Size(520, 610);
            MinimumSize     = new Size(480, 420);
            StartPosition   = FormStartPosition.CenterParent;
            BackColor       = _theme.Bg;
            ForeColor       = _theme.Text;
            Font            = new Font("メイリオ", 9);

            BuildUI(currentConfigName, alwaysOnTop, trayEnabled, opacity, dailyGoal, soundEnabled, soundVolume);
        }

        // ================================================================ UI 構築

        private void BuildUI(string currentConfigName, bool alwaysOnTop, bool trayEnabled, double opacity,
                             int dailyGoal, bool soundEnabled, double soundVolume)
        {
            var main = new TableLayoutPanel
            {
                Dock        = DockStyle.Fill,
                ColumnCount = 2,
                RowCount    = 1,
                Padding     = new Padding(10),
            };
            // The template list keeps a fixed 160 pixels, and the settings column takes all
            // remaining width.
            main.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 160));
            main.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            Controls.Add(main);

            // ---------- 左カラム: テンプレートリスト ----------
            var left = new TableLayoutPanel
            {
                Dock        = DockStyle.Fill,
                RowCount    = 3,
                ColumnCount = 1,
            };
            left.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            left.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            left.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            left.Controls.Add(MakeLabel("テンプレート:"), 0, 0);

            _listBox = new ListBox
            {
                Dock      = DockStyle.Fill,
                BackColor = _theme.Surface,
                ForeColor = _theme.Text,
                Font      = new Font("メイリオ", 9),
            };
            // The list box shows names only, and its item positions are used as indexes into
            // _presets, so both must stay in the same order.
            foreach (var p in _presets) _listBox.Items.Add(p.Name);
            _listBox.SelectedIndexChanged += (_, _) => LoadPresetToForm();
            left.Controls.Add(_listBox, 0, 1);

            var actionPanel = new FlowLayoutPanel
            {
                AutoSize      = true,
                Dock          = DockStyle.Fill,
                FlowDirection = FlowDirection.LeftToRight,
                Margin        = new Padding(0, 2, 0, 0),
            };
            var btnAdd = MakeSmallButton("追加");
            var btnDel = MakeSmallButton("削除");
            btnAdd.Margin = new Padding(0, 0, 4, 0);
            btnDel.Margin = new Padding(0);
            btnAdd.Click += OnAddPreset;
            btnDel.Click += OnDeletePreset;
            actionPanel.Controls.Add(btnAdd);
            actionPanel.Controls.Add(btnDel);
            left.Controls.Add(actionPanel, 0, 2);

            main.Controls.Add(left, 0, 0);

            // ---------- 右カラム ----------
            var right = new FlowLayoutPanel
            {
                Dock          = DockStyle.Fill,
                FlowDirection = FlowDirection.TopDown,
                WrapContents  = false,
                AutoScroll    = true,
                Padding       = new Padding(8, 0, 0, 0),
            };

            // テンプレート編集
            var editPanel = new TableLayoutPanel
            {
                ColumnCount = 2,
                AutoSize    = true,
                Dock        = DockStyle.Fill,
            };
            editPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 90));
            editPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

            _nameEdit = new TextBox
            {
                BackColor = _theme.Surface, ForeColor = _theme.Text,
                Font = new Font("メイリオ", 9), Width = 150,
            };
            // The ranges are focus 1–120 minutes, short break 1–60, long break 1–60 and interval
            // 1–10. A template with values outside these makes LoadPresetToForm throw when it sets
            // Value.
            _fSpin = MakeSpin(1, 120, 25);
            _sSpin = MakeSpin(1, 60, 5);
            _lSpin = MakeSpin(1, 60, 15);
            _iSpin = MakeSpin(1, 10, 4);

            AddFormRow(editPanel, "名前:", _nameEdit);
            AddFormRow(editPanel, "集中 (分):", _fSpin);
            AddFormRow(editPanel, "短休憩 (分):", _sSpin);
            AddFormRow(editPanel, "長休憩 (分):", _lSpin);
            AddFormRow(editPanel, "回数:", _iSpin);

            right.Controls.Add(editPanel);

            var savePreset = MakeButton("テンプレートを保存/更新");
            savePreset.Click += OnSavePreset;
            right.Controls.Add(savePreset);

            right.Controls.Add(MakeHLine());

            _chkOnTop  = MakeCheck("常に最前面に表示する", alwaysOnTop);
            _chkTray   = MakeCheck("システムトレイに常駐する", trayEnabled);
            _chkSound  = MakeCheck("サウンドを有効にする", soundEnabled);
            right.Controls.Add(_chkOnTop);
            right.Controls.Add(_chkTray);
            right.Controls.Add(_chkSound);

            // 音量スライダー
            var volPanel = new TableLayoutPanel { AutoSize = true, ColumnCount = 3, RowCount = 2,
                                                   Margin = new Padding(0, 2, 0, 2) };
            volPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 52));
            volPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150));
            volPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 36));

            // Volume arrives as a fraction and the bar works in percent, so 0.65 becomes 65. A
            // volume outside 0.0–1.0 gives a bar value outside 0–100, which TrackBar rejects with
            // an exception.
            _volumeBar = new TrackBar
            {
                Minimum = 0, Maximum = 100, Value = (int)Math.Round(soundVolume * 100),
                Width = 145, Height = 30, TickFrequency = 10, Margin = new Padding(0),
            };
            _volumeLbl = new Label
            {
                Text = $"{(int)Math.Round(soundVolume * 100)}%", AutoSize = false, Width = 32,
                TextAlign = ContentAlignment.MiddleLeft, ForeColor = _theme.Text,
                Font = new Font("メイリオ", 9),
            };
            // Keeps the percentage label in step with every change; the label's initial text is
            // computed separately above.
            _volumeBar.ValueChanged += (_, _) => _volumeLbl.Text = $"{_volumeBar.Value}%";

            volPanel.Controls.Add(MakeLabel("音量:"), 0, 0);
            volPanel.Controls.Add(_volumeBar, 1, 0);
            volPanel.Controls.Add(_volumeLbl, 2, 0);

            // 透明度スライダー
            _opacityBar = new TrackBar
            {
                Minimum = 30, Maximum = 100, Value = (int)Math.Round(opacity * 100),
                Width = 145, Height = 30, TickFrequency = 10, Margin = new Padding(0),
            };
            // The opacity bar above spans 30–100, so the incoming opacity must lie between 0.30
            // and 1.00; 0.9 shows as 90%.
            _opacityLbl = new Label
            {
                Text = $"{(int)Math.Round(opacity * 100)}%", AutoSize = false, Width = 32,
                TextAlign = ContentAlignment.MiddleLeft, ForeColor = _theme.Text,
                Font = new Font("メイリオ", 9),
            };
            _opacityBar.ValueChanged += (_, _) => _opacityLbl.Text = $"{_opacityBar.Value}%";

            volPanel.Controls.Add(MakeLabel("透明度:"), 0, 1);
            volPanel.Controls.Add(_opacityBar, 1, 1);
            volPanel.Controls.Add(_opacityLbl, 2, 1);
            right.Controls.Add(volPanel);

            // テーマ選択
            var themePanel = new FlowLayoutPanel { AutoSize = true };
            themePanel.Controls.Add(MakeLabel("テーマ:"));
            _btnDark  = MakeSmallButton("ダーク");
            _btnLight = MakeSmallButton("ライト");
            _btnDark.Click  += (_, _) => SetTheme("dark");
            _btnLight.Click += (_, _) => SetTheme("light");
            // This runs after both buttons exist, so the theme passed in is highlighted from the
            // start.
            UpdateThemeButtons();
            themePanel.Controls.Add(_btnDark);
            themePanel.Controls.Add(_btnLight);
            right.Controls.Add(themePanel);

            // 日次目標
            var goalPanel = new FlowLayoutPanel { AutoSize = true };
            goalPanel.Controls.Add(MakeLabel("今日の目標:"));
            // The stored daily goal must lie within 1–30, or the spin box throws.
            _goalSpin = MakeSpin(1, 30, dailyGoal);
            goalPanel.Controls.Add(_goalSpin);
            right.Controls.Add(goalPanel);

            right.Controls.Add(MakeHLine());

            // 適用/キャンセル
            var bottomPanel = new FlowLayoutPanel
            {
                AutoSize = true,
                FlowDirection = FlowDirection.RightToLeft,
            };
            var cancelBtn = MakeButton("キャンセル");
            var applyBtn  = MakeButton("適用して閉じる");
            applyBtn.BackColor  = ColorTranslator.FromHtml("#3498db");
            applyBtn.ForeColor  = Color.White;
            applyBtn.Font       = new Font("メイリオ", 9, FontStyle.Bold);
            // Setting DialogResult on a modal form closes it, and on this path no Result property
            // is filled.
            cancelBtn.Click += (_, _) => { DialogResult = DialogResult.Cancel; };
            applyBtn.Click  += OnApply;
            // The RightToLeft flow puts the first-added Cancel button at the right edge and Apply
            // to its left.
            bottomPanel.Controls.Add(cancelBtn);
            bottomPanel.Controls.Add(applyBtn);
            right.Controls.Add(bottomPanel);

            main.Controls.Add(right, 1, 0);

            // 現在のテンプレートを選択
            int selIdx = _presets.FindIndex(p => p.Name == currentConfigName);
            // This runs last because setting SelectedIndex raises SelectedIndexChanged, whose
            // handler writes to the edit controls created above. An unknown name falls back to the
            // first template, and an empty list leaves nothing selected.
            _listBox.SelectedIndex = selIdx >= 0 ? selIdx : (_listBox.Items.Count > 0 ? 0 : -1);
        }

        // ================================================================ テンプレートフォーム

        private void LoadPresetToForm()
        {
            // With nothing selected, as after RefreshList fails to find a name, the edit fields
            // keep their previous values.
            if (_listBox.SelectedIndex < 0) return;
            var p = _presets[_listBox.SelectedIndex];
            _nameEdit.Text    = p.Name;
            _fSpin.Value      = p.Focus;
            _sSpin.Value      = p.Short;
            _lSpin.Value      = p.Long;
            _iSpin.Value      = p.Interval;
        }

        private void OnAddPreset(object? s, EventArgs e)
        {
            // Fills the fields with a default template but adds nothing to the list. The template
            // enters the list only when OnSavePreset runs with these values.
            _nameEdit.Text  = "新しいテンプレート";
            _fSpin.Value    = 25;
            _sSpin.Value    = 5;
            _lSpin.Value    = 15;
            _iSpin.Value    = 4;
            _nameEdit.Focus();
            _nameEdit.SelectAll();
        }

        private void OnSavePreset(object? s, EventArgs e)
        {
            string name = _nameEdit.Text.Trim();
            if (string.IsNullOrEmpty(name)) return;

            // Templates are keyed by exact trimmed name. Saving under an existing name overwrites
            // that entry, while changing the name and saving adds a new entry and keeps the old
            // one.
            int idx = _presets.FindIndex(p => p.Name == name);
            var updated = new PomodoroConfig(name,
                (int)_fSpin.Value, (int)_sSpin.Value, (int)_lSpin.Value, (int)_iSpin.Value);

            if (idx >= 0)
                _presets[idx] = updated;
            else
            {
                _presets.Add(updated);
                _listBox.Items.Add(updated.Name);
            }

            // Rebuilds the list box and reselects the saved name, which reloads the fields from
            // the stored template.
            RefreshList(name);
        }

        private void OnDeletePreset(object? s, EventArgs e)
        {
            if (_listBox.SelectedIndex < 0) return;
            // The template named 標準 is kept as a permanent entry and cannot be removed.
            if (_presets[_listBox.SelectedIndex].Name == "標準")
            {
                MessageBox.Show("「標準」は削除できません。");
                return;
            }
            // RemoveAt uses the list box index, which is valid only because the items mirror
            // _presets. The refresh then selects the first remaining template.
            _presets.RemoveAt(_listBox.SelectedIndex);
            RefreshList();
        }

        private void RefreshList(string? selectName = null)
        {
            // Clearing resets the selection to -1, and it stays there if selectName is not found.
            _listBox.Items.Clear();
            foreach (var p in _presets) _listBox.Items.Add(p.Name);

            if (selectName != null)
            {
                int idx = _presets.FindIndex(p => p.Name == selectName);
                if (idx >= 0) _listBox.SelectedIndex = idx;
            }
            else if (_listBox.Items.Count > 0)
                _listBox.SelectedIndex = 0;
        }

        // ================================================================ テーマ

        private void SetTheme(string name)
        {
            _currentTheme = name;
            UpdateThemeButtons();
        }

        private void UpdateThemeButtons()
        {
            // The selected theme gets a fixed blue background, and the other button gets the
            // theme's normal button color.
            _btnDark.BackColor  = _currentTheme == "dark"
                ? ColorTranslator.FromHtml("#3498db") : _theme.BtnBg;
            _btnLight.BackColor = _currentTheme == "light"
                ? ColorTranslator.FromHtml("#3498db") : _theme.BtnBg;
        }

        // ================================================================ 適用

        private void OnApply(object? s, EventArgs e)
        {
            // The working list itself is handed out, with saved additions and deletions, not a
            // further copy.
            ResultPresets      = _presets;
            ResultAlwaysOnTop  = _chkOnTop.Checked;
            ResultTrayEnabled  = _chkTray.Checked;
            ResultSoundEnabled = _chkSound.Checked;
            ResultSoundVolume  = _volumeBar.Value / 100.0;
            ResultOpacity      = _opacityBar.Value / 100.0;
            ResultTheme        = _currentTheme;
            ResultDailyGoal    = (int)_goalSpin.Value;

            // 現在入力中のテンプレートを選択結果にする
            string name = _nameEdit.Text.Trim();
            // Chooses by the trimmed name in the edit box, not by the list selection. If the name
            // matches a template, the saved values win: changing focus from 25 to 50 without
            // saving still returns 25. Otherwise a new config is built from the fields and is not
            // added to ResultPresets.
            var match   = _presets.FirstOrDefault(p => p.Name == name);
            SelectedConfig = match?.Clone()
                ?? new PomodoroConfig(name,
                    (int)_fSpin.Value, (int)_sSpin.Value, (int)_lSpin.Value, (int)_iSpin.Value);

            // Closes the modal dialog with OK, the only path on which the Result properties and
            // SelectedConfig are set.
            DialogResult = DialogResult.OK;
        }

        // ================================================================ ファクトリメソッド

        private Label MakeLabel(string text) => new()
        {
            Text      = text,
            AutoSize  = true,
            ForeColor = _theme.Text,
            Font      = new Font("メイリオ", 9),
            Padding   = new Padding(0, 3, 6, 0),
        };

        private Button MakeButton(string text) => new()
        {
            Text      = text,
            AutoSize  = true,
            BackColor = _theme.BtnBg,
            ForeColor = _theme.BtnText,
            FlatStyle = FlatStyle.Flat,
            Font      = new Font("メイリオ", 9),
            Margin    = new Padding(4, 4, 4, 4),
            FlatAppearance = { BorderColor = _theme.Border },
        };

        private Button MakeSmallButton(string text)
        {
            // MakeButton already sets AutoSize, so this returns the same kind of button MakeButton
            // does.
            var b = MakeButton(text);
            b.AutoSize = true;
            return b;
        }

        private CheckBox MakeCheck(string text, bool chk) => new()
        {
            Text      = text,
            Checked   = chk,
            AutoSize  = true,
            ForeColor = _theme.Text,
            Font      = new Font("メイリオ", 9),
            Padding   = new Padding(0, 2, 0, 2),
        };

        /// <summary>
        /// Minimum and Maximum are assigned before Value, so the initial value is checked against
        /// the new range rather than the default 0–100. This lets values above 100 pass where the
        /// range allows them.
        /// </summary>
        private NumericUpDown MakeSpin(int min, int max, int val) => new()
        {
            Minimum   = min,
            Maximum   = max,
            Value     = val,
            BackColor = _theme.Surface,
            ForeColor = _theme.Text,
            Font      = new Font("メイリオ", 9),
            Width     = 60,
        };

        /// <summary>
        /// A one-pixel-high panel in the border color serves as a horizontal divider.
        /// </summary>
        private Panel MakeHLine() => new()
        {
            Height    = 1,
            Width     = 300,
            BackColor = _theme.Border,
            Margin    = new Padding(0, 6, 0, 6),
        };

        private static void AddFormRow(TableLayoutPanel form, string label, Control ctrl)
        {
            // Each call appends one auto-sized row. With two columns the label fills column 0 and
            // the control column 1, so rows appear in call order.
            form.RowCount++;
            form.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            form.Controls.Add(new Label
            {
                Text     = label,
                AutoSize = true,
                Font     = new Font("メイリオ", 9),
            });
            form.Controls.Add(ctrl);
        }

        private void InitializeComponent() { /* BuildUI で代替 */ }
    }
}
