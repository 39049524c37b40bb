using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ListViewEmbeddedControls
{
    /// <summary>
    /// ListView whose cells hold embedded controls. A control is registered under a column and a
    /// row key; the row key is fixed when the control is added, and the control follows the item
    /// given with it, or else the item that sat at that index at that time.
    /// </summary>
    public class ListViewEx : ListView
    {
        private const int WM_PAINT = 0x000F;

        private class EmbeddedControl
        {
            public Control Control;
            public int Column;
            public int Row;
            public DockStyle Dock;
            public ListViewItem Item;
        }

        private readonly List<EmbeddedControl> _embedded = new List<EmbeddedControl>();

        // Scrolling and row removal do not always reach WndProc (Mono scrolls an inner child
        // window), so the controls are also placed again on a short timer.
        private readonly Timer _placeTimer = new Timer() { Interval = 100 };

        public ListViewEx()
        {
            _placeTimer.Tick += (sender, e) => { if (Visible) PlaceControls(); };
        }

        public void AddEmbeddedControl(Control c, int col, int row)
        {
            AddEmbeddedControl(c, col, row, DockStyle.Fill);
        }

        // DockStyle.Fill sizes the control to the cell; other values keep its size at the cell's corner.
        public void AddEmbeddedControl(Control c, int col, int row, DockStyle dock)
        {
            AddEmbeddedControl(c, col, row, dock, row >= 0 && row < Items.Count ? Items[row] : null);
        }

        // The control follows the given item; its row key need not be the item's index.
        public void AddEmbeddedControl(Control c, int col, int row, ListViewItem item)
        {
            AddEmbeddedControl(c, col, row, DockStyle.Fill, item);
        }

        private void AddEmbeddedControl(Control c, int col, int row, DockStyle dock, ListViewItem item)
        {
            if (c == null)
            {
                throw new ArgumentNullException("c");
            }
            EmbeddedControl ec = new EmbeddedControl() { Control = c, Column = col, Row = row, Dock = dock, Item = item };
            _embedded.Add(ec);
            Host.Controls.Add(c);
            c.BringToFront();
            PlaceControls();
        }

        // A control whose item is still in the list wins over a stale one; then the earliest added
        // (after rows are removed, a newer row can be added under an older live row's index).
        public Control GetEmbeddedControl(int col, int row)
        {
            EmbeddedControl stale = null;
            for (int i = 0; i < _embedded.Count; i++)
            {
                EmbeddedControl ec = _embedded[i];
                if (ec.Column == col && ec.Row == row)
                {
                    if (ec.Item != null && ec.Item.ListView == this)
                    {
                        return ec.Control;
                    }
                    stale = stale ?? ec;
                }
            }
            return stale == null ? null : stale.Control;
        }

        public void RemoveEmbeddedControl(Control c)
        {
            if (c == null)
            {
                return;
            }
            _embedded.RemoveAll(ec => ec.Control == c);
            Host.Controls.Remove(c);
        }

        // Mono draws the rows in an inner child window at the list's origin, which can be stacked
        // above controls added to the list itself and paint over them; there they go into it.
        private Control Host
        {
            get
            {
                FieldInfo rows = typeof(ListView).GetField("item_control", BindingFlags.Instance | BindingFlags.NonPublic);
                return rows == null ? this : (Control)rows.GetValue(this);
            }
        }

        private void PlaceControl(EmbeddedControl ec, int headerBottom)
        {
            bool show = View == View.Details && ec.Item != null && ec.Item.ListView == this
                && ec.Column >= 0 && ec.Column < Columns.Count;
            if (show)
            {
                // Column 0's sub-item bounds span the whole row, so the cell is built from the
                // row bounds and the column widths in display order.
                Rectangle row = ec.Item.Bounds;
                ColumnHeader header = Columns[ec.Column];
                int x = row.X;
                foreach (ColumnHeader other in Columns)
                {
                    if (other.DisplayIndex < header.DisplayIndex)
                    {
                        x += other.Width;
                    }
                }
                Rectangle cell = new Rectangle(x, row.Y, header.Width, row.Height);
                show = cell.Top >= headerBottom && cell.Top < ClientSize.Height && cell.Width > 0;
                Rectangle target = ec.Dock == DockStyle.Fill ? cell : new Rectangle(cell.Location, ec.Control.Size);
                if (show && ec.Control.Bounds != target)
                {
                    ec.Control.Bounds = target;
                }
            }
            if (ec.Control.Visible != show)
            {
                ec.Control.Visible = show;
            }
        }

        private void PlaceControls()
        {
            if (_embedded.Count == 0 || !IsHandleCreated)
            {
                return;
            }
            // The top of the first visible row is the bottom of the column header.
            ListViewItem top = (View == View.Details && Items.Count > 0) ? TopItem : null;
            int headerBottom = top != null ? top.Bounds.Top : 0;
            foreach (EmbeddedControl ec in _embedded.ToArray())
            {
                PlaceControl(ec, headerBottom);
            }
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_PAINT)
            {
                PlaceControls();
            }
            base.WndProc(ref m);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            _placeTimer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _placeTimer.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnColumnWidthChanged(ColumnWidthChangedEventArgs e)
        {
            base.OnColumnWidthChanged(e);
            PlaceControls();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            PlaceControls();
        }

        // Designers set OwnerDraw = true without drawing handlers; draw the defaults.
        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawColumnHeader(e);
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawItem(e);
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawSubItem(e);
        }
    }
}
