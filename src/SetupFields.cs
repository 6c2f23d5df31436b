/*
 * Provides owner-drawn WinForms input controls with rounded, palette-colored frames, plus a small
 * record of host version details. PathField hosts a borderless TextBox inside a Panel and paints
 * the frame itself. ThemeComboBox clips itself to a rounded region and redraws its closed face
 * after the native paint. Both controls get their colors from FieldPalette through ApplyPalette,
 * and changing Enabled reapplies the current palette so the text switches between normal and
 * muted. PremiereVersion computes its year, id and range strings from Major.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Microsoft.Win32;

namespace RenriMex
{
    /// <summary>
    /// Panel that draws a rounded frame whose edge color comes from FieldPalette.Edge, based on the
    /// enabled, invalid, focus and hover state.
    /// </summary>
    sealed class PathField : Panel
    {
        readonly TextBox input;
        FieldPalette palette = new FieldPalette(false);
        bool hover, invalid;
        internal bool Invalid
        {
            get { return invalid; }
            set { invalid = value; Invalidate(); }
        }
        internal bool ReadOnly
        {
            get { return input.ReadOnly; }
            set { input.ReadOnly = value; }
        }
        public override string Text
        {
            get { return input != null ? input.Text : base.Text; }
            set { if (input == null) base.Text = value; else input.Text = value; }
        }
        internal PathField()
        {
            DoubleBuffered = true;
            Padding = new Padding(12, 7, 12, 6);
            SetStyle(ControlStyles.ResizeRedraw, true);
            input = new TextBox { BorderStyle = BorderStyle.None, Dock = DockStyle.Fill, AutoSize = false };
            Controls.Add(input);
            // Any edit clears the invalid flag, so the error ring disappears as soon as the user
            // types.
            input.TextChanged += delegate { Invalid = false; };
            input.Enter += delegate { Invalidate(); };
            input.Leave += delegate { Invalidate(); };
            // Hover is tracked on both the inner box and the panel, because the box covers most of
            // the panel and the panel gets no mouse events over it.
            input.MouseEnter += delegate { hover = true; Invalidate(); };
            input.MouseLeave += delegate { hover = false; Invalidate(); };
            MouseEnter += delegate { hover = true; Invalidate(); };
            MouseLeave += delegate { hover = false; Invalidate(); };
            // A click on the padding margin moves focus into the text box.
            Click += delegate { input.Focus(); };
            ApplyPalette(palette);
        }
        protected override void OnLayout(LayoutEventArgs e)
        {
            // The constructor sets Padding before input exists, which can run a layout pass while
            // input is still null.
            if (input != null)
            {
                // Centers the text vertically, for example Height 34 with a 15 px font gives
                // offset 9, so the top inset is 9 and the bottom inset is 8.
                int offset = Math.Max(5, (Height - input.Font.Height) / 2);
                Padding insets = new Padding(12, offset, 12, Math.Max(4, offset - 1));
                // Setting Padding requests another layout pass, so it is only assigned when the
                // value changes.
                if (Padding != insets) Padding = insets;
                input.AccessibleName = AccessibleName;
            }
            base.OnLayout(e);
        }
        internal void ApplyPalette(FieldPalette value)
        {
            palette = value;
            BackColor = input.BackColor = palette.Surface;
            ForeColor = input.ForeColor = Enabled ? palette.Text : palette.Muted;
            Invalidate();
        }
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            if (input != null) ApplyPalette(palette);
        }
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Painting the parent's color first makes the corners outside the rounded path blend
            // into the background.
            e.Graphics.Clear(Parent == null ? palette.Surface : Parent.BackColor);
            if (Width < 3 || Height < 3) return;
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (GraphicsPath shape = SetupButton.Rounded(new RectangleF(1, 1, Width - 2, Height - 2), 12))
            {
                using (SolidBrush fill = new SolidBrush(palette.Surface)) e.Graphics.FillPath(fill, shape);
                // A focused field gets a 2 px ring, otherwise the ring is 1 px.
                using (Pen ring = new Pen(palette.Edge(Enabled, invalid, ContainsFocus, hover), ContainsFocus ? 2 : 1)) e.Graphics.DrawPath(ring, shape);
            }
        }
    }

    sealed class ThemeComboBox : ComboBox
    {
        bool hover;
        FieldPalette palette = new FieldPalette(false);
        internal bool OriginalPalettes;
        internal ThemeComboBox()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
            FlatStyle = FlatStyle.Flat;
            ItemHeight = 23;
        }
        protected override CreateParams CreateParams
        {
            // Clears WS_BORDER and WS_EX_CLIENTEDGE so the native frame doesn't draw over the
            // painted ring.
            get { CreateParams value = base.CreateParams; value.Style &= ~0x00800000; value.ExStyle &= ~0x00000200; return value; }
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (Width < 3 || Height < 3) return;
            using (GraphicsPath shape = SetupButton.Rounded(new RectangleF(0, 0, Width, Height), 11))
            {
                // The new region is installed before the old one is disposed, so the control never
                // holds a disposed region.
                Region old = Region;
                Region = new Region(shape);
                if (old != null) old.Dispose();
            }
        }
        internal void ApplyPalette(FieldPalette value)
        {
            palette = value;
            BackColor = palette.Surface;
            ForeColor = Enabled ? palette.Text : palette.Muted;
            Invalidate();
        }
        protected override void OnMouseEnter(EventArgs e) { hover = true; base.OnMouseEnter(e); Invalidate(); }
        protected override void OnMouseLeave(EventArgs e) { hover = false; base.OnMouseLeave(e); Invalidate(); }
        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Invalidate(); }
        protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); Invalidate(); }
        protected override void OnDropDown(EventArgs e) { base.OnDropDown(e); Invalidate(); }
        protected override void OnDropDownClosed(EventArgs e) { base.OnDropDownClosed(e); Invalidate(); }
        protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); ApplyPalette(palette); }
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index < 0) return;
            // Only rows in the dropdown list show the highlight, never the edit portion.
            bool selected = (e.State & DrawItemState.Selected) != 0 && (e.State & DrawItemState.ComboBoxEdit) == 0;
            using (SolidBrush fill = new SolidBrush(selected ? palette.Hover : palette.Surface)) e.Graphics.FillRectangle(fill, e.Bounds);
            DrawValue(e.Graphics, GetItemText(Items[e.Index]), new Rectangle(e.Bounds.X + 7, e.Bounds.Y, e.Bounds.Width - 14, e.Bounds.Height));
        }
        void DrawValue(Graphics g, string text, Rectangle bounds)
        {
            Color color = Enabled ? palette.Text : palette.Muted;
            // With OriginalPalettes set, "A · B" splits into two parts: A is drawn normally, then
            // a small glyph, then B in a smaller font. Any other number of parts draws only the
            // first part.
            string[] parts = OriginalPalettes ? text.Split(new string[] { " · " }, StringSplitOptions.None) : new string[] { text };
            TextRenderer.DrawText(g, parts[0], Font, bounds, color, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
            if (parts.Length != 2) return;
            // The glyph starts 8 px after the measured width of the first part, and y centers its
            // 11 px height in the row.
            int x = bounds.X + TextRenderer.MeasureText(g, parts[0], Font).Width + 8, y = bounds.Y + (bounds.Height - 11) / 2;
            using (SolidBrush fill = new SolidBrush(color))
            {
                g.FillRectangle(fill, x, y, 4.5f, 11);
                g.FillPolygon(fill, new PointF[] { new PointF(x + 6.5f, y), new PointF(x + 12, y), new PointF(x + 6.5f, y + 11) });
            }
            using (Font small = new Font(Font.FontFamily, 8, FontStyle.Regular))
                TextRenderer.DrawText(g, parts[1], small, new Rectangle(x + 17, bounds.Y, Math.Max(0, bounds.Right - x - 17), bounds.Height), color, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
        }
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // Only WM_PAINT, WM_PRINT and WM_PRINTCLIENT are handled, and only once a handle
            // exists and the control is large enough to draw.
            if (m.Msg != 0xF && m.Msg != 0x0317 && m.Msg != 0x0318 || !IsHandleCreated || Width < 3 || Height < 3)
                return;
            // Print messages pass the target device context in WParam, and a zero value leaves
            // nothing to draw into.
            if (m.Msg != 0xF && m.WParam == IntPtr.Zero) return;
            // Runs after the base paint, so it draws over the native face with the rounded look.
            using (Graphics g = m.Msg == 0xF ? Graphics.FromHwnd(Handle) : Graphics.FromHdc(m.WParam))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                using (SolidBrush clear = new SolidBrush(Parent == null ? palette.Surface : Parent.BackColor)) g.FillRectangle(clear, ClientRectangle);
                using (GraphicsPath shape = SetupButton.Rounded(new RectangleF(1, 1, Width - 2, Height - 2), 11))
                {
                    using (SolidBrush fill = new SolidBrush(hover && Enabled ? palette.Hover : palette.Surface)) g.FillPath(fill, shape);
                    // The text area starts 11 px in and stops 32 px short of the right edge, which
                    // leaves room for the arrow.
                    DrawValue(g, SelectedIndex < 0 ? Text : GetItemText(SelectedItem), new Rectangle(11, 0, Math.Max(0, Width - 43), Height));
                    // The chevron is centered 17 px from the right edge and points up while the
                    // list is open.
                    int arrowX = Width - 17, y = Height / 2;
                    using (Pen ink = new Pen(Enabled ? palette.Text : palette.Muted, 1.6f) { StartCap = LineCap.Round, EndCap = LineCap.Round, LineJoin = LineJoin.Round })
                        g.DrawLines(ink, DroppedDown
                            ? new Point[] { new Point(arrowX - 4, y + 2), new Point(arrowX, y - 2), new Point(arrowX + 4, y + 2) }
                            : new Point[] { new Point(arrowX - 4, y - 2), new Point(arrowX, y + 2), new Point(arrowX + 4, y - 2) });
                    // A 2 px ring is drawn only when the box is focused and focus cues are shown.
                    using (Pen ring = new Pen(palette.Edge(Enabled, false, Focused, hover), Focused && ShowFocusCues ? 2 : 1)) g.DrawPath(ring, shape);
                }
            }
        }
    }

    /// <summary>
    /// Holds data about one host version, and its derived members depend only on Major.
    /// </summary>
    sealed class PremiereVersion
    {
        public int Major;
        public string Folder = "";
        public string Version = "";
        public string CepVersion = "";
        public int MinimumCep;
        /// <summary>
        /// Major 24 gives Year 2024.
        /// </summary>
        public int Year { get { return 2000 + Major; } }
        public string Id { get { return "com.ralronia.connector.ppro" + Major; } }
        /// <summary>
        /// Half-open range covering one major version, for example Major 24 gives "[24.0,25.0)".
        /// </summary>
        public string HostRange { get { return "[" + Major + ".0," + (Major + 1) + ".0)"; } }
    }
}
