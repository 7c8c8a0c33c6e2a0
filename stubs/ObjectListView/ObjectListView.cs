// Stand-in for the ObjectListView library (namespace BrightIdeasSoftware), which is not served
// here: only the members that 007_PerformanceWindow calls, built on WinForms' ListView. Model
// objects become rows, each column's aspect (a property named by AspectName) becomes a cell, and
// the list draws its own rows, header and tooltips.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    /// <summary>
    /// Rows are the models that SetObjects copies and BuildList lays out, either as Items or, in
    /// VirtualMode, through OnRetrieveVirtualItem, with each cell's text from
    /// OLVColumn.GetStringValue; the drawing and tooltip overrides work from the same Rows.
    /// </summary>
    public delegate string AspectToStringConverterDelegate(object value);

    public class OLVColumn : ColumnHeader
    {
        public OLVColumn()
        {
            IsVisible = true;
            MaximumWidth = -1;
            MinimumWidth = -1;
        }

        /// <summary>Name of the model's property shown in this column.</summary>
        public string AspectName { get; set; }

        public AspectToStringConverterDelegate AspectToStringConverter { get; set; }

        public string AspectToStringFormat { get; set; }

        public HorizontalAlignment HeaderTextAlign { get; set; }

        /// <summary>
        /// Stored only: cells cannot be edited in this stub, while the library lets the user edit
        /// the cells of editable columns.
        /// </summary>
        public bool IsEditable { get; set; }

        /// <summary>Whether RebuildColumns puts this column into the list.</summary>
        public bool IsVisible { get; set; }

        public int MaximumWidth { get; set; }

        public int MinimumWidth { get; set; }

        public string ToolTipText { get; set; }

        public bool WordWrap { get; set; }

        internal string GetStringValue(object model)
        {
            object value = null;
            if (model != null && !String.IsNullOrEmpty(AspectName))
            {
                // Only a public property of the model's own type is looked up, by the exact name,
                // so a dotted path or the name of a field or method gives an empty cell here; the
                // library's aspect lookup also follows dotted paths and accepts fields and
                // methods.
                var property = model.GetType().GetProperty(AspectName);
                value = property == null ? null : property.GetValue(model, null);
            }
            if (value == null)
            {
                return "";
            }
            if (AspectToStringConverter != null)
            {
                return AspectToStringConverter(value);
            }
            return String.IsNullOrEmpty(AspectToStringFormat) ? value.ToString() : String.Format(AspectToStringFormat, value);
        }
    }

    public class FormatRowEventArgs : EventArgs
    {
        internal FormatRowEventArgs(object model, ListViewItem item)
        {
            Model = model;
            Item = item;
        }

        public object Model { get; private set; }

        public ListViewItem Item { get; private set; }
    }

    public class ToolTipShowingEventArgs : EventArgs
    {
        internal ToolTipShowingEventArgs(object model, string text, int autoPopDelay)
        {
            Model = model;
            Text = text;
            AutoPopDelay = autoPopDelay;
        }

        public object Model { get; private set; }

        /// <summary>The tooltip's text; none is shown while it is empty.</summary>
        public string Text { get; set; }

        /// <summary>Milliseconds the tooltip stays.</summary>
        public int AutoPopDelay { get; set; }
    }

    public class ObjectListView : ListView, ISupportInitialize, IMessageFilter
    {
        private const int WM_MOUSEMOVE = 0x200;
        private IList objects = new ArrayList();
        private readonly ToolTip toolTip = new ToolTip();
        private readonly Dictionary<ColumnHeader, Rectangle> headerBounds = new Dictionary<ColumnHeader, Rectangle>();
        private string toolTipPlace;

        public ObjectListView()
        {
            AllColumns = new List<OLVColumn>();
            HighlightBackgroundColor = SystemColors.Highlight;
            HighlightForegroundColor = SystemColors.HighlightText;
            UnfocusedHighlightBackgroundColor = SystemColors.Control;
            UnfocusedHighlightForegroundColor = SystemColors.ControlText;
        }

        public event EventHandler<ToolTipShowingEventArgs> CellToolTipShowing;

        public event EventHandler<ToolTipShowingEventArgs> HeaderToolTipShowing;

        public event EventHandler<FormatRowEventArgs> FormatRow;

        /// <summary>Every column, shown or not; RebuildColumns fills Columns from it.</summary>
        public List<OLVColumn> AllColumns { get; private set; }

        /// <summary>
        /// Stored only: the stub never paints alternate rows, while the library uses this color for
        /// them when UseAlternatingBackColors is on.
        /// </summary>
        public Color AlternateRowBackColor { get; set; }

        public Color HighlightBackgroundColor { get; set; }

        public Color HighlightForegroundColor { get; set; }

        public Color UnfocusedHighlightBackgroundColor { get; set; }

        public Color UnfocusedHighlightForegroundColor { get; set; }

        /// <summary>Whether the list draws the header's text itself, aligned by HeaderTextAlign.</summary>
        public bool OwnerDrawnHeader { get; set; }

        public bool SelectColumnsMenuStaysOpen { get; set; }

        /// <summary>
        /// Stored only: right-clicking the header opens no column menu here, unlike the library.
        /// </summary>
        public bool SelectColumnsOnRightClick { get; set; }

        /// <summary>
        /// Stored only: the stub neither sorts when a header is clicked nor draws sort arrows, both
        /// of which the library does.
        /// </summary>
        public bool ShowSortIndicators { get; set; }

        public bool SortGroupItemsByPrimaryColumn { get; set; }

        /// <summary>The models of the rows, in row order.</summary>
        protected IList Rows { get; private set; } = new ArrayList();

        public int SelectedIndex
        {
            get { return SelectedIndices.Count > 0 ? SelectedIndices[0] : -1; }
            set
            {
                SelectedIndices.Clear();
                if (value >= 0 && value < Rows.Count)
                {
                    SelectedIndices.Add(value);
                }
            }
        }

        public void SetObjects(IEnumerable collection)
        {
            objects = new ArrayList();
            foreach (object model in collection ?? new object[0])
            {
                objects.Add(model);
            }
            BuildList(true);
        }

        /// <summary>Makes the rows anew from the models; the selected model stays selected if asked.</summary>
        public void BuildList(bool shouldPreserveState)
        {
            object selected = shouldPreserveState ? GetSelectedObject() : null;
            BeginUpdate();
            SelectedIndices.Clear();
            Rows = GetRowModels();
            if (VirtualMode)
            {
                VirtualListSize = Rows.Count;
            }
            else
            {
                Items.Clear();
                for (int i = 0; i < Rows.Count; i++)
                {
                    Items.Add(MakeItem(i));
                }
            }
            SelectObject(selected);
            EndUpdate();
            Invalidate();
        }

        /// <summary>Puts the visible columns of AllColumns into the list, in their order.</summary>
        public void RebuildColumns()
        {
            BeginUpdate();
            Columns.Clear();
            headerBounds.Clear();
            foreach (OLVColumn column in AllColumns)
            {
                if (column.IsVisible)
                {
                    Columns.Add(column);
                }
            }
            BuildList(true);
            EndUpdate();
        }

        /// <summary>Shows the model's current values in its row.</summary>
        public void RefreshObject(object model)
        {
            int index = Rows.IndexOf(model);
            if (index >= 0)
            {
                if (VirtualMode)
                {
                    RedrawItems(index, index, true);
                }
                else
                {
                    Items[index] = MakeItem(index);
                }
            }
        }

        public object GetSelectedObject()
        {
            return SelectedIndices.Count == 1 && SelectedIndices[0] < Rows.Count ? Rows[SelectedIndices[0]] : null;
        }

        public void SelectObject(object model)
        {
            SelectedIndex = model == null ? -1 : Rows.IndexOf(model);
        }

        protected virtual IList GetRowModels()
        {
            return objects;
        }

        /// <summary>Draws the tree part at the start of the first cell; returns the space left for the text.</summary>
        protected virtual Rectangle DrawTreePart(Graphics g, int rowIndex, Rectangle cell, Color foreColor)
        {
            return cell;
        }

        /// <summary>The left edge of the first column's cells, as last drawn.</summary>
        protected int TreeCellLeft { get; private set; }

        private ListViewItem MakeItem(int index)
        {
            object model = Rows[index];
            string[] cells = new string[Math.Max(1, Columns.Count)];
            for (int i = 0; i < Columns.Count; i++)
            {
                OLVColumn column = Columns[i] as OLVColumn;
                cells[i] = column == null ? "" : column.GetStringValue(model);
            }
            ListViewItem item = new ListViewItem(cells);
            if (FormatRow != null)
            {
                FormatRow(this, new FormatRowEventArgs(model, item));
            }
            return item;
        }

        protected override void OnRetrieveVirtualItem(RetrieveVirtualItemEventArgs e)
        {
            e.Item = MakeItem(e.ItemIndex);
            base.OnRetrieveVirtualItem(e);
        }

        protected override void OnColumnWidthChanging(ColumnWidthChangingEventArgs e)
        {
            OLVColumn column = Columns[e.ColumnIndex] as OLVColumn;
            if (column != null && (e.NewWidth < column.MinimumWidth || (column.MaximumWidth > 0 && e.NewWidth > column.MaximumWidth)))
            {
                e.Cancel = true;
            }
            base.OnColumnWidthChanging(e);
        }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            headerBounds[e.Header] = e.Bounds;
            OLVColumn column = e.Header as OLVColumn;
            if (OwnerDrawnHeader && column != null)
            {
                e.DrawBackground();
                TextRenderer.DrawText(e.Graphics, column.Text, Font, Rectangle.Inflate(e.Bounds, -3, 0), ForeColor,
                    TextFlags(column.HeaderTextAlign, false));
            }
            else
            {
                e.DrawDefault = true;
            }
            base.OnDrawColumnHeader(e);
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            bool selected = e.Item.Selected && (FullRowSelect || e.ColumnIndex == 0) && (Focused || !HideSelection);
            Color back = !selected ? e.Item.BackColor : Focused ? HighlightBackgroundColor : UnfocusedHighlightBackgroundColor;
            Color fore = !selected ? e.Item.ForeColor : Focused ? HighlightForegroundColor : UnfocusedHighlightForegroundColor;
            Rectangle cell = e.Bounds;
            if (e.ColumnIndex == 0)
            {
                // The first cell's bounds may span the whole row: keep it to its column.
                cell.Width = e.Header.Width;
                TreeCellLeft = cell.X;
            }
            using (Brush brush = new SolidBrush(back))
            {
                e.Graphics.FillRectangle(brush, cell);
            }
            if (e.ColumnIndex == 0)
            {
                cell = DrawTreePart(e.Graphics, e.ItemIndex, cell, fore);
            }
            // A column that wraps its text does so only where the row has room for the lines.
            OLVColumn column = e.Header as OLVColumn;
            cell.Inflate(-2, 0);
            bool wrap = column != null && column.WordWrap
                && TextRenderer.MeasureText(e.SubItem.Text, Font, cell.Size, TextFormatFlags.WordBreak).Height <= cell.Height;
            TextRenderer.DrawText(e.Graphics, e.SubItem.Text, Font, cell, fore, TextFlags(e.Header.TextAlign, wrap));
            base.OnDrawSubItem(e);
        }

        private static TextFormatFlags TextFlags(HorizontalAlignment align, bool wordWrap)
        {
            TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix
                | (wordWrap ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
            if (align == HorizontalAlignment.Center)
            {
                flags |= TextFormatFlags.HorizontalCenter;
            }
            else if (align == HorizontalAlignment.Right)
            {
                flags |= TextFormatFlags.Right;
            }
            return flags;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The header is a window of its own, so the pointer is followed through the
            // application's messages rather than this control's mouse events.
            Application.AddMessageFilter(this);
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            Application.RemoveMessageFilter(this);
            toolTip.Hide(this);
            base.OnHandleDestroyed(e);
        }

        bool IMessageFilter.PreFilterMessage(ref Message m)
        {
            if (m.Msg == WM_MOUSEMOVE)
            {
                Control control = FromChildHandle(m.HWnd);
                while (control != null && control != this)
                {
                    control = control.Parent;
                }
                ShowToolTip(control == this ? PointToClient(MousePosition) : (Point?)null);
            }
            return false;
        }

        /// <summary>
        /// Asks the header or cell under the pointer for its tooltip, once each time the pointer
        /// enters another one.
        /// </summary>
        private void ShowToolTip(Point? point)
        {
            ToolTipShowingEventArgs args = null;
            string place = null;
            EventHandler<ToolTipShowingEventArgs> handler = null;
            if (point.HasValue)
            {
                foreach (KeyValuePair<ColumnHeader, Rectangle> header in headerBounds)
                {
                    if (header.Value.Contains(point.Value) && header.Key.ListView == this)
                    {
                        place = "header " + header.Key.Index;
                        args = new ToolTipShowingEventArgs(null, ((OLVColumn)header.Key).ToolTipText, toolTip.AutoPopDelay);
                        handler = HeaderToolTipShowing;
                    }
                }
                ListViewHitTestInfo hit = args == null ? HitTest(point.Value) : null;
                if (hit != null && hit.Item != null && hit.SubItem != null && hit.Item.Index < Rows.Count)
                {
                    place = "cell " + hit.Item.Index + " " + hit.Item.SubItems.IndexOf(hit.SubItem);
                    args = new ToolTipShowingEventArgs(Rows[hit.Item.Index], null, toolTip.AutoPopDelay);
                    handler = CellToolTipShowing;
                }
            }
            if (place == toolTipPlace)
            {
                return;
            }
            toolTipPlace = place;
            if (handler != null)
            {
                handler(this, args);
            }
            if (args == null || String.IsNullOrEmpty(args.Text))
            {
                toolTip.Hide(this);
            }
            else
            {
                toolTip.Show(args.Text, this, point.Value.X, point.Value.Y + 20, args.AutoPopDelay);
            }
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }
}
