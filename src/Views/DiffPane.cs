/*
 * Lays out two or three read-only text boxes, one per file, and colours the characters in which a
 * file's cell value differs from another file's. Compare reads DiffTextModel, marks differences
 * for each pair of existing files and paints; SetColor stores the result colours and repaints.
 * Painting does nothing before Compare and colours marks only after SetColor. The arrow buttons
 * raise RequiredMoveEvent with ResultColor's coloured cells and the direction.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ExcelDiffTool.Models;

namespace ExcelDiffTool.Views
{
    /// <summary>
    /// アクティブなブロックの各ファイルの値を並べ、他のファイルと異なる文字をファイルの色で示します。
    /// </summary>
    public class DiffPane : UserControl
    {
        private Button btnPrevious;
        private Button btnNext;
        private Label lblSheet;
        private TableLayoutPanel layout;
        private Label[] labels = new Label[3];
        private RichTextBoxUpdate[] boxes = new RichTextBoxUpdate[3];
        private ResultColor resultColor;
        private DiffDataFile[] files;
        private string[] texts;
        /// <summary>
        /// marks[i][k] is true when character k of texts[i] lies outside a longest common
        /// subsequence with some other existing file.
        /// </summary>
        private bool[][] marks;

        /// <summary>
        /// Item2 が true なら前、false なら次の色付きセルへ移動を要求します。
        /// </summary>
        public event EventHandler<Tuple<List<ResultCell>, bool>> RequiredMoveEvent;

        public DiffTextModel DiffTextModel { get; set; }

        public DiffPane()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.btnPrevious = new Button() { Text = "◀", Width = 40 };
            this.btnNext = new Button() { Text = "▶", Width = 40 };
            this.lblSheet = new Label() { AutoSize = true, Margin = new Padding(6, 8, 3, 3) };
            var top = new FlowLayoutPanel() { Dock = DockStyle.Top, Height = 32, TabIndex = 0 };
            top.Controls.AddRange(new Control[] { this.btnPrevious, this.btnNext, this.lblSheet });
            this.layout = new TableLayoutPanel() { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 6, TabIndex = 1 };
            this.layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            for (var i = 0; i < 3; i++)
            {
                this.labels[i] = new Label() { AutoSize = true, Text = "File " + (i + 1) };
                this.boxes[i] = new RichTextBoxUpdate() { Dock = DockStyle.Fill, ReadOnly = true, BackColor = Color.White };
                this.layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                this.layout.RowStyles.Add(new RowStyle(SizeType.Percent, 33.3F));
                this.layout.Controls.Add(this.labels[i], 0, i * 2);
                this.layout.Controls.Add(this.boxes[i], 0, i * 2 + 1);
            }
            this.btnPrevious.Click += (s, e) => this.requireMove(true);
            this.btnNext.Click += (s, e) => this.requireMove(false);
            this.Controls.Add(this.layout);
            this.Controls.Add(top);
            this.Size = new Size(300, 400);
        }

        public void SetColor(ResultColor resultColor)
        {
            this.resultColor = resultColor;
            this.paint();
        }

        private void requireMove(bool previous)
        {
            var list = this.resultColor?.GetColoredList()?.ToList() ?? new List<ResultCell>();
            this.RequiredMoveEvent?.Invoke(this, Tuple.Create(list, previous));
        }

        /// <summary>
        /// 各ファイルの値を比較して、他のファイルと異なる文字に印を付けます。
        /// </summary>
        public void Compare()
        {
            var model = this.DiffTextModel;
            this.files = model.ThreeWay ? new[] { model.File1, model.File2, model.File3 } : new[] { model.File1, model.File2 };
            this.texts = this.files.Select(a => a.Text ?? "").ToArray();
            this.marks = this.texts.Select(a => new bool[a.Length]).ToArray();
            // 行・列の無いファイル (DelColor) は比較しません。
            var exists = this.files.Select(a => a.Color.ToArgb() != model.DelColor.ToArgb()).ToArray();
            // Each pair is compared once and marks accumulate, so in three-way mode file 1 is
            // marked where it differs from file 2 or from file 3.
            for (var i = 0; i < this.files.Length; i++)
                for (var j = i + 1; j < this.files.Length; j++)
                    if (exists[i] && exists[j])
                        markDiff(this.texts[i], this.texts[j], this.marks[i], this.marks[j]);

            this.lblSheet.Text = model.SheetName;
            // Row 5 holds the third box; height 0 collapses it when only two files are shown.
            this.layout.RowStyles[5].Height = model.ThreeWay ? 33.3F : 0F;
            this.labels[2].Visible = model.ThreeWay;
            this.boxes[2].Visible = model.ThreeWay;
            this.paint();
        }

        /// <summary>
        /// 印を付けた文字をファイルの追加または変更の文字色で表示します。
        /// 行・列の無いファイルは背景を DelColor にします。
        /// </summary>
        private void paint()
        {
            if (this.files == null) return;
            for (var i = 0; i < this.files.Length; i++)
            {
                var box = this.boxes[i];
                // ARGB is compared because Color equality also checks names, so a named colour
                // never equals one built from the same numbers.
                var color = this.files[i].Color.ToArgb();
                box.BeginUpdate();
                box.Text = this.texts[i];
                box.SelectAll();
                box.SelectionColor = box.ForeColor;
                box.BackColor = color == this.DiffTextModel.DelColor.ToArgb() ? this.DiffTextModel.DelColor : Color.White;
                if (this.resultColor != null)
                {
                    // A file filled with its add colour gets the add font colour for its marks;
                    // any other fill gets the change font colour.
                    var add = color == this.resultColor.ColorAdd[i].ToArgb();
                    // Each run of consecutive marks takes one selection; start jumps to end, which
                    // is unmarked or past the array, so the increment skips it. Example:
                    // false,true,true,false selects (1, 2).
                    for (var start = 0; start < this.marks[i].Length; start++)
                    {
                        if (!this.marks[i][start]) continue;
                        var end = start;
                        while (end < this.marks[i].Length && this.marks[i][end]) end++;
                        box.Select(start, end - start);
                        box.SelectionColor = add ? this.resultColor.ColorFontAdd[i] : this.resultColor.ColorFontChange[i];
                        start = end;
                    }
                }
                box.Select(0, 0);
                box.EndUpdate();
            }
        }

        /// <summary>
        /// 2 つの文字列の最長共通部分列に含まれない文字に印を付けます。
        /// </summary>
        private static void markDiff(string a, string b, bool[] markA, bool[] markB)
        {
            // 共通の先頭と末尾は除いてから比較します。
            var p = 0;
            while (p < a.Length && p < b.Length && a[p] == b[p]) p++;
            // The suffix scan stops short of the prefix so the two never overlap. Example: cat and
            // cut give p = 1, s = 1 and middles a and u.
            var s = 0;
            while (s < a.Length - p && s < b.Length - p && a[a.Length - 1 - s] == b[b.Length - 1 - s]) s++;
            int n = a.Length - p - s, m = b.Length - p - s;
            var lcs = new int[n + 1, m + 1];
            for (var i = n - 1; i >= 0; i--)
                for (var j = m - 1; j >= 0; j--)
                    lcs[i, j] = a[p + i] == b[p + j] ? lcs[i + 1, j + 1] + 1 : Math.Max(lcs[i + 1, j], lcs[i, j + 1]);
            int x = 0, y = 0;
            // Equal characters advance both; otherwise the side whose step keeps the larger LCS is
            // marked and advanced, a on ties; for cat and cut both a and u end up marked.
            while (x < n || y < m)
            {
                if (x < n && y < m && a[p + x] == b[p + y]) { x++; y++; }
                else if (y == m || (x < n && lcs[x + 1, y] >= lcs[x, y + 1])) markA[p + x++] = true;
                else markB[p + y++] = true;
            }
        }
    }
}
