/*
 * Paints a flat button: a background brush chosen by the toggle state, an optional image tinted
 * through DrawUtils image attributes, then text to the image's right. A click flips IsToggled
 * unless IsPushButton is set. Every actual change of IsToggled, from a click or from code,
 * repaints and raises ToggleChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TaskQueue.Monitor.Controls
{
    /// <summary>
    /// A flat button drawing a tinted image and a text on a custom brush. A push button only
    /// clicks; any other one toggles on each click and raises ToggleChanged.
    /// </summary>
    public class TQImageButton : Control
    {
        private bool isToggled;
        private string textButton;

        public TQImageButton()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            // Until a caller lowers it, an untoggled image is drawn fully opaque.
            this.LowOpacity = 255;
        }

        public string TextButton
        {
            get { return this.textButton; }
            set { this.textButton = value; this.Invalidate(); }
        }
        public Image ImageButton { get; set; }
        public Color ImageColor { get; set; }
        /// <summary>
        /// The control only borrows these brushes and never disposes them. A null brush falls back
        /// to BackColor.
        /// </summary>
        public Brush CustomBrush { get; set; }
        public Brush CustomBrushToggled { get; set; }
        public bool IsPushButton { get; set; }

        /// <summary>Opacity of the image of a button that is not toggled.</summary>
        public byte LowOpacity { get; set; }

        public event EventHandler ToggleChanged;

        public bool IsToggled
        {
            get { return this.isToggled; }
            set
            {
                // Setting the same value is a no-op, so ToggleChanged fires only on a real change.
                if (this.isToggled == value) return;
                this.isToggled = value;
                this.Invalidate();
                if (this.ToggleChanged != null) this.ToggleChanged(this, EventArgs.Empty);
            }
        }

        protected override void OnClick(EventArgs e)
        {
            // Toggling before base.OnClick lets Click handlers see the new state.
            if (!this.IsPushButton) this.IsToggled = !this.IsToggled;
            base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics gfx = e.Graphics;
            Brush background = this.IsToggled ? this.CustomBrushToggled : this.CustomBrush;
            if (background != null) gfx.FillRectangle(background, this.ClientRectangle);
            else using (Brush b = new SolidBrush(this.BackColor)) gfx.FillRectangle(b, this.ClientRectangle);

            int x = this.Padding.Left;
            if (this.ImageButton != null)
            {
                // The image is scaled into a square no taller than the control and centred
                // vertically. A 32-pixel image on a 24-pixel button fills 24×24 at y 0; a 16-pixel
                // one on 40 pixels sits at y 12.
                int side = Math.Min(this.Height, this.ImageButton.Height);
                var target = new Rectangle(x, (this.Height - side) / 2, side, side);
                // Push buttons and toggled ones draw at full opacity; only an untoggled toggle
                // button uses LowOpacity.
                int opacity = (this.IsToggled || this.IsPushButton) ? 255 : this.LowOpacity;
                using (var attributes = DrawUtils.CreateImageAttributes(Color.FromArgb(opacity, this.ImageColor)))
                    gfx.DrawImage(this.ImageButton, target, 0, 0, this.ImageButton.Width, this.ImageButton.Height, GraphicsUnit.Pixel, attributes);
                x += side + 2;
            }
            if (!string.IsNullOrEmpty(this.TextButton))
            {
                var bounds = new Rectangle(x, 0, Math.Max(0, this.Width - x), this.Height);
                TextRenderer.DrawText(gfx, this.TextButton, this.Font, bounds, this.ForeColor,
                    TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            }
        }
    }
}
