/*
 * Builds a window showing session totals and a 30-day text bar chart, both read once from
 * SessionLog when the dialog is constructed. It also offers buttons to close or wipe the log. A
 * four-row table stacks the summary, a caption, the chart and a button strip, all colored from the
 * Theme passed in.
 */
namespace PomodoroPro;

public class StatsDialog : Form
{
    public StatsDialog(Theme theme)
    {
        Text = "統計・履歴";
        Size = new Size(500, 430);
        MinimumSize = new Size(400, 350);
        StartPosition = FormStartPosition.CenterParent;
        BackColor = theme.Bg;
        ForeColor = theme.Text;
        Font = new Font("メイリオ", 9f);

        var layout = new TableLayoutPanel
        {
            Dock = DockStyle.Fill,
            Padding = new Padding(10),
            RowCount = 4,
            ColumnCount = 1,
        };
        layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        // Only the chart row is percentage-sized, so it takes all height left by the three
        // auto-sized rows and grows or shrinks as the window is resized.
        layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
        layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        Controls.Add(layout);

        // The figures are fetched once here; nothing re-reads them while the dialog stays open.
        var (today, week, total, totalMinutes) = SessionLog.GetStats();
        var summary = new Label
        {
            Text = $"今日: {today} 回　今週: {week} 回　通算: {total} 回　通算集中時間: {totalMinutes} 分",
            AutoSize = true,
            ForeColor = theme.Text,
            Font = new Font("メイリオ", 9f, FontStyle.Bold),
            Padding = new Padding(0, 0, 0, 6),
        };
        layout.Controls.Add(summary, 0, 0);

        var chartLabel = new Label
        {
            Text = "直近30日 (集中セッション数):",
            AutoSize = true,
            ForeColor = theme.Text,
            Padding = new Padding(0, 0, 0, 4),
        };
        layout.Controls.Add(chartLabel, 0, 1);

        var chartBox = new TextBox
        {
            Multiline = true,
            ReadOnly = true,
            ScrollBars = ScrollBars.Vertical,
            Dock = DockStyle.Fill,
            BackColor = theme.Surface,
            ForeColor = theme.Text,
            Font = new Font("メイリオ", 9f),
            BorderStyle = BorderStyle.FixedSingle,
        };
        var dayCounts = SessionLog.GetDailyCounts(30);
        // Keys are listed in descending order, one per line. Each bar pads a single block to a
        // total width equal to that day's count, so a count of 5 gives five blocks followed by
        // (5回). An empty result shows 記録なし instead.
        chartBox.Text = dayCounts.Count > 0
            ? string.Join(Environment.NewLine, dayCounts.Keys.OrderByDescending(k => k)
                .Select(d => $"{d}  {("█".PadRight(dayCounts[d], '█').TrimEnd())}  ({dayCounts[d]}回)"))
            : "記録なし";
        layout.Controls.Add(chartBox, 0, 2);

        // Right-to-left flow puts the first-added button at the far right, so 閉じる sits right of
        // the clear button.
        var btnPanel = new FlowLayoutPanel
        {
            FlowDirection = FlowDirection.RightToLeft,
            AutoSize = true,
            Dock = DockStyle.Fill,
            Padding = new Padding(0, 6, 0, 0),
        };
        layout.Controls.Add(btnPanel, 0, 3);

        var closeBtn = MakeButton("閉じる", theme);
        closeBtn.Click += (_, _) => Close();
        btnPanel.Controls.Add(closeBtn);

        var clearBtn = MakeButton("ログをクリア", theme);
        clearBtn.Click += (_, _) =>
        {
            if (MessageBox.Show("ログをすべて削除しますか？", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Saving an empty list replaces the stored log; closing right after keeps the
                // now-stale counts from staying on screen.
                SessionLog.Save(new List<LogRecord>());
                MessageBox.Show("ログを削除しました。", "完了", MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
            }
        };
        btnPanel.Controls.Add(clearBtn);
    }

    /// <summary>
    /// Gives each dialog button the same flat, theme-colored look, with a small left margin
    /// separating neighbours in the flow panel.
    /// </summary>
    private static Button MakeButton(string text, Theme theme)
    {
        var b = new Button
        {
            Text = text,
            AutoSize = true,
            BackColor = theme.BtnBg,
            ForeColor = theme.BtnText,
            FlatStyle = FlatStyle.Flat,
            Font = new Font("メイリオ", 9f),
            Margin = new Padding(4, 0, 0, 0),
        };
        b.FlatAppearance.BorderColor = theme.Border;
        return b;
    }
}
