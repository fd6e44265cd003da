/*
 * Draws a thumbnail stretched over the panel and the shown region as a red frame, both measured in
 * fractions of the panel from 0 to 1. Pressing inside the frame and dragging more than a few
 * pixels moves the frame, kept within the panel, and raises ChangedScaleEvent on release. A press
 * and release without a drag raises RequiredMoveEvent with the clicked point as fractions.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ExcelDiffTool.Views
{
    /// <summary>
    /// 結果の縮小画像と、Excel に表示中の範囲を示す枠を表示します。
    /// 枠も座標も結果範囲に対する 0～1 の割合です。
    /// </summary>
    public class ContentScaleControlPanel : UserControl
    {
        private Image image;
        /// <summary>
        /// Null means no frame is drawn.
        /// </summary>
        private RectangleF? region;
        /// <summary>
        /// Set only between a left press and its release.
        /// </summary>
        private Point? dragStart;
        /// <summary>
        /// The frame as it was at the press; Empty when the press was outside it, which turns off
        /// moving.
        /// </summary>
        private RectangleF dragRegion;
        private bool dragged;

        public event EventHandler ChangedScaleEvent;
        public event EventHandler<RequiredMoveEvent> RequiredMoveEvent;

        public ContentScaleControlPanel()
        {
            this.DoubleBuffered = true;
            this.ResizeRedraw = true;
            this.BackColor = Color.White;
            this.Size = new Size(200, 400);
        }

        public void SetImage(Image image)
        {
            // The panel takes ownership of the image and disposes the one it replaces.
            this.image?.Dispose();
            this.image = image;
            this.Invalidate();
        }

        public void SetRegion(RectangleF? region)
        {
            this.region = region;
            this.Invalidate();
        }

        public RectangleF GetRegion()
        {
            // Empty when no region is set.
            return this.region ?? RectangleF.Empty;
        }

        private RectangleF toClient(RectangleF r)
        {
            // For a region of (0.25, 0.5, 0.5, 0.1) on a 200×400 panel this gives (50, 200, 100,
            // 40).
            return new RectangleF(r.X * this.ClientSize.Width, r.Y * this.ClientSize.Height, r.Width * this.ClientSize.Width, r.Height * this.ClientSize.Height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (this.image != null)
                e.Graphics.DrawImage(this.image, this.ClientRectangle);
            if (this.region != null)
            {
                var r = this.toClient(this.region.Value);
                using (var pen = new Pen(Color.Red, 2))
                    e.Graphics.DrawRectangle(pen, r.X, r.Y, r.Width, r.Height);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left) return;
            this.dragStart = e.Location;
            this.dragged = false;
            // 枠の内側を押した場合だけ、枠をドラッグで動かせます。
            if (this.region != null && this.toClient(this.region.Value).Contains(e.Location))
                this.dragRegion = this.region.Value;
            else
                this.dragRegion = RectangleF.Empty;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (this.dragStart == null || this.dragRegion.IsEmpty) return;
            // Offsets are measured from the press and applied to the frame as it was then, so the
            // move does not build up error.
            var dx = (float)(e.X - this.dragStart.Value.X) / this.ClientSize.Width;
            var dy = (float)(e.Y - this.dragStart.Value.Y) / this.ClientSize.Height;
            // Until the pointer has travelled 3 pixels, counted as |dx| + |dy|, the press still
            // counts as a click.
            if (!this.dragged && Math.Abs(e.X - this.dragStart.Value.X) + Math.Abs(e.Y - this.dragStart.Value.Y) < 3) return;
            this.dragged = true;
            // The frame keeps its size and is clamped inside: with a width of 0.3, X stays between
            // 0 and 0.7.
            this.region = new RectangleF(
                Math.Max(0, Math.Min(1 - this.dragRegion.Width, this.dragRegion.X + dx)),
                Math.Max(0, Math.Min(1 - this.dragRegion.Height, this.dragRegion.Y + dy)),
                this.dragRegion.Width, this.dragRegion.Height);
            this.Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // A release that did not follow a left press is ignored.
            if (this.dragStart == null) return;
            this.dragStart = null;
            // A press outside the frame never sets dragged, so it always ends as a move request.
            if (this.dragged)
                this.ChangedScaleEvent?.Invoke(this, EventArgs.Empty);
            else
                this.RequiredMoveEvent?.Invoke(this, new RequiredMoveEvent((float)e.X / this.ClientSize.Width, (float)e.Y / this.ClientSize.Height));
        }
    }
}
