/*
 * A ListView that paints its own column headers, the empty header area past the last column, and
 * its outer frame. The constructor turns on owner drawing, so OnDrawColumnHeader fills each header
 * with the gradient from RenderBackgroundInternal while items keep default drawing. When the
 * handle is created, a HeaderNativeWindow subclasses the header control. After each header paint
 * it fills HeaderEndRect with the same gradient, and it is released when the handle is destroyed.
 * WndProc sends non-client painting through WmNcPaint, which fills the frame outside the client
 * and scroll-bar area with BackColor and draws a border in _borderColor.
 */
namespace ListViewEmbeddedControls;

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.ComponentModel;


/// <summary> 
/// ListView Class with all of the extras 
/// </summary> 
public class ListViewRebuild : ListView
{

    /// <summary>
    /// win32的API重写绘制背景颜色。
    /// </summary>
    #region 当绘制COLUMN 颜色
    private const int SB_HORZ = 0;
    private const int SB_VERT = 1;
    private const int LVM_FIRST = 0x1000;
    /// <summary>
    /// LVM_GETHEADER is sent to the list to get the header control's handle; the HDM_ messages
    /// below are then sent to that header.
    /// </summary>
    private const int LVM_GETHEADER = LVM_FIRST + 31;
    private const int HDI_ORDER = 0x0080;
    private const int HDI_WIDTH = 0x0001;
    private const int HDI_HEIGHT = HDI_WIDTH;
    private const int HDM_FIRST = 0x1200;
    private const int HDM_GETITEMCOUNT = HDM_FIRST + 0;
    private const int HDM_GETITEMA = HDM_FIRST + 3;
    private const int HDM_GETITEMRECT = HDM_FIRST + 7;
    Color _headColor = Color.White;
    /// <summary>
    /// _borderColor has no property; it colors the column-header borders and the outer frame.
    /// </summary>
    Color _borderColor = Color.Gray;

    #endregion



    /// <summary> 
    /// Standard Constructor 
    /// </summary> 
    public ListViewRebuild()
    {
        // Owner drawing is what makes OnDrawColumnHeader and OnDrawItem get called.
        base.OwnerDraw = true;
    }

    /// <summary>
    /// Holds the header subclass for the current handle; it is null before the handle is created
    /// and after it is destroyed.
    /// </summary>
    private HeaderNativeWindow _headerNativeWindow;

    /// <summary>
    /// 当绘制时，调用API函数。
    /// </summary>
    /// <param name="m"></param>
    protected override void WndProc(ref Message m)
    {

        switch (m.Msg)
        {
            // WmNcPaint calls base.WndProc itself, so this case must not call it again.
            case 0x85:
                WmNcPaint(ref m);
                break;
            case 0x47:
                base.WndProc(ref m);
                // WmNcPaint ends by setting m.Result to zero; the saved value keeps the result
                // that base produced for 0x47.
                IntPtr savedResult = m.Result;
                WmNcPaint(ref m);
                m.Result = savedResult;
                break;
            default:
                base.WndProc(ref m);
                break;
        }
        if (this.View == View.List || this.View == View.Details)
        {
            // Removing the horizontal scroll bar because .NET adds it when it's not needed
            ShowScrollBar(this.Handle, SB_HORZ, 0);
        }




    }

    [DllImport("user32.dll")]
    public static extern int ShowScrollBar(IntPtr hWnd, int iBar, int bShow);

    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);
        // Subclass the Header control
        if (_headerNativeWindow == null)
        {
            // The null check keeps one subclass per handle; if no header handle exists at this
            // point, the end strip is not painted for this handle.
            if (HeaderWnd != IntPtr.Zero)
            {
                _headerNativeWindow = new HeaderNativeWindow(this);
            }
        }
    }

    protected override void OnHandleDestroyed(EventArgs e)
    {
        base.OnHandleDestroyed(e);
        if (_headerNativeWindow != null)
        {
            // Dispose releases the header subclass; a recreated handle gets a fresh one through
            // OnHandleCreated.
            _headerNativeWindow.Dispose();
            _headerNativeWindow = null;
        }
    }


    [DefaultValue(typeof(Color), "White")]
    public Color HeadColor
    {
        get
        {
            return _headColor;
        }
        set
        {
            _headColor = value;
            // Invalidate(true) also invalidates child windows, so the list repaints with the new
            // color.
            this.Invalidate(true);
        }
    }
    private IntPtr HeaderWnd
    {
        // The handle is asked for afresh each time, so it follows handle recreation; it is zero
        // when the list has no header.
        get { return new IntPtr(NativeMethods.SendMessage(Handle, LVM_GETHEADER, 0, 0)); }
    }

    private int ColumnCount
    {
        // Each call queries the header handle again.
        get { return NativeMethods.SendMessage(HeaderWnd, HDM_GETITEMCOUNT, 0, 0); }
    }

    private NativeMethods.RECT AbsoluteClientRECT
    {
        get
        {
            NativeMethods.RECT r = new NativeMethods.RECT();

            CreateParams cp = this.CreateParams;
            // AdjustWindowRectEx on an empty rect grows it by the frame the style adds, so Left
            // and Top turn negative by the border thickness; for a 2-pixel border r becomes
            // (-2,-2,2,2), and borderWidth and borderHeight are 2.
            NativeMethods.AdjustWindowRectEx(ref r, cp.Style, false, cp.ExStyle);

            int borderWidth = -r.Left;
            int borderHeight = -r.Top;

            // GetClientRect returns client coordinates from (0,0); shifting by the border turns
            // them into window coordinates, as the GetWindowDC drawing in WmNcPaint uses, so a
            // 100x50 client with a 2-pixel border becomes (2,2,102,52).
            NativeMethods.GetClientRect(Handle, ref r);

            r.Left = r.Left + borderWidth;
            r.Right = r.Right + borderWidth;
            r.Top = r.Top + borderHeight;
            r.Bottom = r.Bottom + borderHeight;

            return r;
        }
    }

    private Rectangle AbsoluteClientRectangle
    {
        get
        {
            NativeMethods.RECT client = AbsoluteClientRECT;
            Rectangle bounds = Rectangle.FromLTRB(client.Left, client.Top, client.Right, client.Bottom);

            // non-.NET Solution.
            // The client rect excludes scroll bars. Adding them back keeps WmNcPaint from filling
            // over the scroll bars. The list shows them itself, so the window's current style
            // tells, not the style it was created with.
            int style = NativeMethods.GetWindowLong(Handle, NativeMethods.GWL_STYLE);
            bool hscroll = ((style & NativeMethods.WS_HSCROLL) != 0);
            bool vscroll = ((style & NativeMethods.WS_VSCROLL) != 0);
            if (hscroll)
            {
                bounds.Height += SystemInformation.HorizontalScrollBarHeight;
            }
            if (vscroll)
            {
                bounds.Width += SystemInformation.VerticalScrollBarWidth;
            }

            return bounds;
        }
    }

    /// <summary>
    /// Returns the index of the header item shown at display position 'column', or 0 when no item
    /// is shown there or the query fails.
    /// </summary>
    private int ColumnAtIndex(int column)
    {
        // HDI_ORDER asks the header to fill only iOrder, the display position of item i, which
        // differs from i once columns are dragged into a new order.
        NativeMethods.HDITEM hdi = new NativeMethods.HDITEM() { mask = HDI_ORDER };

        for (int i = 0; i < ColumnCount; ++i)
        {
            // Example: with item 2 dragged to the front, item 2 has iOrder 0, so ColumnAtIndex(0)
            // returns 2; ColumnCount and HeaderWnd are queried again on each pass.
            if (NativeMethods.SendMessage(HeaderWnd, HDM_GETITEMA, i, ref hdi) != IntPtr.Zero && hdi.iOrder == column)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Adds a signed offset to each channel of colorBase and clamps each sum to 0..255; for
    /// example, base (A255,R200,G100,B50) with offsets (0,68,69,54) gives (255,255,169,104), with R
    /// clamped from 268.
    /// </summary>
    private static Color GetColor(Color colorBase, int a, int r, int g, int b)
    {
        int cA = colorBase.A;
        int cR = colorBase.R;
        int cG = colorBase.G;
        int cB = colorBase.B;

        if ((a + cA) > 255)
        {
            a = 255;
        }
        else
        {
            a = Math.Max((a + cA), 0);
        }

        if ((r + cR) > 255)
        {
            r = 255;
        }
        else
        {
            r = Math.Max((r + cR), 0);
        }

        if ((g + cG) > 255)
        {
            g = 255;
        }
        else
        {
            g = Math.Max((g + cG), 0);
        }

        if ((b + cB) > 255)
        {
            b = 255;
        }
        else
        {
            b = Math.Max((b + cB), 0);
        }
        return Color.FromArgb(a, r, g, b);
    }  
    #region 新建一个类。

    /// <summary>
    /// Subclasses the list's header control so that the space right of the last column, which the
    /// header paints itself, can be overpainted after each header paint.
    /// </summary>
    class HeaderNativeWindow : NativeWindow, IDisposable
    {
        private ListViewRebuild _owner;

        public HeaderNativeWindow(ListViewRebuild owner)
        {
            _owner = owner;
            // AssignHandle routes the header's messages through the WndProc below until
            // ReleaseHandle is called.
            AssignHandle(owner.HeaderWnd);
        }

        protected override void WndProc(ref Message m)
        {
            // The header paints first and the strip is drawn on top afterwards, so the default
            // paint cannot cover it.
            base.WndProc(ref m);
            // WM_PAINT or WM_WINDOWPOSCHANGED
            if (m.Msg == 0x000F || m.Msg == 0x0047)
            {
                // GetDC gets the header's client DC, which must be returned with ReleaseDC; that
                // is why the finally block is there.
                IntPtr hdc = NativeMethods.GetDC(m.HWnd);
                try
                {
                    using (Graphics g = Graphics.FromHdc(hdc))
                    {
                        Rectangle r = _owner.HeaderEndRect();
                        Color c = _owner.HeadColor;
                        Color cs = _owner.HeadColor;
                        Color bs = Color.FromArgb(150, 255, 255, 255);
                        if (_owner.ColumnCount > 0)
                        {
                            // With columns present, the strip starts one pixel further left so it
                            // covers the seam at the last column's right edge.
                            r.X -= 1;
                            r.Width += 1;
                        }

                        // Uses basePosition 0.45 and a translucent white inner line, unlike the
                        // 0.35 and _borderColor used for the column headers.
                        _owner.RenderBackgroundInternal(g, r, c, cs, bs, 0.45f, true, LinearGradientMode.Vertical);
                    }
                }
                finally
                {
                    NativeMethods.ReleaseDC(m.HWnd, hdc);
                }
            }
        }

        public void Dispose()
        {
            // ReleaseHandle hands the header back to its previous window procedure, and clearing
            // _owner drops the reference to the list.
            ReleaseHandle();
            _owner = null;
        }
    }
    #endregion

    protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
    {
        // The base call runs first; after it, the whole header cell is painted over.
        base.OnDrawColumnHeader(e);

        Graphics g = e.Graphics;
        Rectangle r = e.Bounds;
        Color c = _headColor;
        Color cs = _headColor;
        Color bs = _borderColor;
        RenderBackgroundInternal(g, r, c, cs, bs, 0.35f, true, LinearGradientMode.Vertical);

        TextFormatFlags flags = TextFormatFlags.VerticalCenter;

        // 列表文本除了上下居中外，左边还留了3Px的空白
        Rectangle textRect = new Rectangle(r.X + 3, r.Y, r.Width - 6, r.Height);

        if (e.Header.ImageList != null)
        {
            // An ImageIndex of -1 means no image; only ImageIndex is read, not ImageKey.
            Image image = (e.Header.ImageIndex == -1) ? null : e.Header.ImageList.Images[e.Header.ImageIndex];
            if (image != null)
            {
                // The image is a square sized to the header height less 4 and placed 2 pixels from
                // the top; for a 24-pixel header it is 20x20 at r.X+3, and the text then starts at
                // r.X+26.
                Rectangle imageRect = new Rectangle(r.X + 3, r.Y + 2, r.Height - 4, r.Height - 4);
                g.InterpolationMode = InterpolationMode.HighQualityBilinear;
                g.DrawImage(image, imageRect);
                textRect.X = imageRect.Right + 3;
                textRect.Width -= imageRect.Width;
            }
        }

        // VerticalCenter with no horizontal flag leaves the text left-aligned in textRect.
        TextRenderer.DrawText(g, e.Header.Text, e.Font, textRect, e.ForeColor, flags);
    }

    /// <summary>
    /// 列表项自绘
    /// </summary>
    /// <param name="e"></param>
    protected override void OnDrawItem(DrawListViewItemEventArgs e)
    {
        e.DrawDefault = true; // 列表项自绘会导致排序箭头丢失（Windows API 的锅），只能选择画默认
    }

    #region OnPaint

    /// <summary>
    /// Fills rect with a four-stop gradient and overlays a translucent highlight on its first part.
    /// When drawBorder is set, it also draws an outer border, an inner line and a fading shadow at
    /// the right edge. Both the column headers and the header end strip use it.
    /// </summary>
    internal void RenderBackgroundInternal(Graphics g, Rectangle rect, Color baseColor, Color borderColor, Color innerBorderColor, float basePosition, bool drawBorder, LinearGradientMode mode)
    {
        if (drawBorder)
        {
            // Shrink Rectangle for border.
            rect.Width -= 1;
            // Shrinking by one keeps DrawRectangle's right and bottom lines, which are drawn at
            // X+Width and Y+Height, inside the original bounds.
            rect.Height -= 1;
        }

        // Colors for gradient

        using (LinearGradientBrush brush = new LinearGradientBrush(rect, Color.Transparent, Color.Transparent, mode))
        {
            // Adding 255 to R, G and B clamps each to 255, so the first stop is white with
            // baseColor's alpha.
            Color[] colors = new[] {
                    // Lighten
                    GetColor(baseColor, 0, 255, 255, 255),
                    GetColor(baseColor, 0, 13, 8, 3),
                    baseColor,
                    GetColor(baseColor, 0, 68, 69, 54)
                };

            var blend = new ColorBlend();
            // ColorBlend positions must rise from 0 to 1, so basePosition must stay within
            // 0..0.95; with 0.35 the stops are 0, 0.35, 0.40 and 1, giving a sharp step to
            // baseColor just below the top third.
            blend.Positions = new[] { 0f, basePosition, basePosition + 0.05f, 1f };
            blend.Colors = colors;
            brush.InterpolationColors = blend;
            g.FillRectangle(brush, rect);
        }

        // Gleam
        if (baseColor.A > 80)
        {
            // Base colors with alpha 80 or less skip this highlight.
            Rectangle bounds = rect;
            if (mode == LinearGradientMode.Vertical)
            {
                // Example: a 23-pixel-high rect with basePosition 0.35 gets an 8-pixel highlight
                // (23×0.35 = 8.05, truncated).
                bounds.Height = (int)(bounds.Height * basePosition);
            }
            else
            {
                bounds.Width = (int)(rect.Width * basePosition);
            }
            SolidBrush gleamBrush = new SolidBrush(Color.FromArgb(80, 255, 255, 255));
            try
            {
                g.FillRectangle(gleamBrush, bounds);
            }
            finally
            {
                if (gleamBrush != null) gleamBrush.Dispose();
            }
        }

        if (drawBorder)
        {
            Pen borderPen = new Pen(borderColor);
            try
            {
                g.DrawRectangle(borderPen, rect);
            }
            finally
            {
                if (borderPen != null) borderPen.Dispose();
            }

            // After Inflate(-1,-1), rect.Y + rect.Height + 1 equals the outer rectangle's bottom
            // row, so the inner line overwrites that row from x 0 to just left of the right
            // border.
            rect.Inflate(-1, -1);
            borderPen = new Pen(innerBorderColor);
            try
            {
                g.DrawLine(borderPen, new Point(0, rect.Y + rect.Height + 1), new Point(rect.X + rect.Width, rect.Y + rect.Height + 1));
            }
            finally
            {
                if (borderPen != null) borderPen.Dispose();
            }


            // Right Shadow
            int shadowStart = rect.Y + rect.Height - 4;
            int shadowEnd = rect.Y + rect.Height + 1;
            for (int alpha = 100; alpha > 0; alpha -= 20)
            {
                if (shadowStart <= 0)
                {
                    break;
                }
                borderPen = new Pen(Color.FromArgb(alpha, innerBorderColor));
                try
                {
                    g.DrawLine(borderPen, new Point(rect.X + rect.Width, shadowStart), new Point(rect.X + rect.Width, shadowEnd));
                    shadowStart -= 5;
                    shadowEnd -= 5;
                }
                finally
                {
                    if (borderPen != null) borderPen.Dispose();
                }
            }
        }
    }
    // region relative to the header after an item
    private Rectangle HeaderEndRect()
    {
        // first section column
        NativeMethods.RECT r = new NativeMethods.RECT();

        IntPtr headerwnd = this.HeaderWnd;

        // The strip starts after the column shown last. With no columns, the query for item 0
        // fails, r stays zero, and the strip starts at the left edge of the header.
        NativeMethods.SendMessage(headerwnd, HDM_GETITEMRECT, ColumnAtIndex(this.ColumnCount - 1), ref r);

        // The last column's right edge is read here, before r is reused for the header's window
        // rectangle.
        int lastColumnRight = r.Right;

        NativeMethods.GetWindowRect(headerwnd, ref r);

        // GetWindowRect gives screen coordinates; moving the rect to the origin makes it
        // header-local, matching the DC used for drawing.
        NativeMethods.OffsetRect(ref r, -r.Left, -r.Top);

        r.Left = lastColumnRight;

        return Rectangle.FromLTRB(r.Left, r.Top, r.Right, r.Bottom);
    }

    private void WmNcPaint(ref Message m)
    {
        // Default non-client painting runs first, so the scroll bars and frame exist before they
        // are overpainted.
        base.WndProc(ref m);

        if (this.BorderStyle == System.Windows.Forms.BorderStyle.None)
        {
            return;
        }

        // GetWindowDC covers the whole window, frame included, in window coordinates starting at
        // (0,0).
        IntPtr hdc = NativeMethods.GetWindowDC(m.HWnd);

        if (hdc == IntPtr.Zero)
        {
            // A Win32Exception created without arguments reports the last Win32 error.
            throw new Win32Exception();
        }

        try
        {
            Color color = this.BackColor;
            Color borderColor = this._borderColor;

            Rectangle r = new Rectangle(0, 0, Width, Height);

            using (Graphics g = Graphics.FromHdc(hdc))
            {
                using (Region region = new Region(r))
                {
                    // Excluding the client and scroll-bar area leaves only the frame, so the
                    // BackColor fill cannot paint over list content.
                    region.Exclude(AbsoluteClientRectangle);

                    using (Brush brush = new SolidBrush(color))
                    {
                        g.FillRegion(brush, region);
                    }
                }

                // DrawBorder draws a one-pixel line along the window's outer edge.
                ControlPaint.DrawBorder(g, r, borderColor, ButtonBorderStyle.Solid);
            }
        }
        finally
        {
            NativeMethods.ReleaseDC(m.HWnd, hdc);
        }

        // A zero result tells Windows the message has been handled.
        m.Result = IntPtr.Zero;
    }

}
#endregion
