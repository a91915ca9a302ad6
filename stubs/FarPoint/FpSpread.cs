// Stand-in for the FarPoint Spread grid control, which no package registry serves.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FarPoint.Win.Spread
{
    /// <summary>
    /// Imitates the Spread control by copying the first sheet of Sheets into a read-only
    /// DataGridView. A sheet's Changed event queues a single ShowSheet through BeginInvoke, so a
    /// burst of edits is redrawn once when the message loop next runs. Nothing is queued before the
    /// handle exists, and between BeginInit and EndInit.
    /// </summary>
    public enum ClipboardOptions
    {
        NoHeaders
    }

    public enum SplitBoxPolicy
    {
        Never
    }

    public enum ScrollBarPolicy
    {
        AsNeeded
    }

    public enum TabStripPolicy
    {
        Never
    }

    public enum DefaultSpreadSkins
    {
        Classic
    }

    public class DefaultFocusIndicatorRenderer
    {
    }

    public class DefaultScrollBarRenderer
    {
    }

    public class FpScrollBarButtonCollection
    {
        public FpScrollBarButtonCollection(string buttons)
        {
            Buttons = buttons;
        }

        public string Buttons { get; private set; }
    }

    public class FpScrollBar
    {
        public FpScrollBarButtonCollection Buttons { get; set; }
        public string Name { get; set; }
        public DefaultScrollBarRenderer Renderer { get; set; }
        public int TabIndex { get; set; }
    }

    public class TitleInfo
    {
        public Color BackColor { get; set; }
    }

    public class SheetViewCollection : Collection<SheetView>
    {
        private readonly FpSpread oSpread;

        internal SheetViewCollection(FpSpread spread)
        {
            oSpread = spread;
        }

        public void AddRange(SheetView[] sheets)
        {
            foreach (SheetView oSheet in sheets)
            {
                Add(oSheet);
            }
        }

        protected override void InsertItem(int index, SheetView item)
        {
            base.InsertItem(index, item);
            item.Changed += oSpread.OnSheetChanged;
            oSpread.OnSheetChanged(item, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Shows its active sheet, the first of Sheets, in a DataGridView. Changes to a sheet are
    /// gathered and shown together once the message loop runs again.
    /// </summary>
    public class FpSpread : Control, ISupportInitialize
    {
        private readonly DataGridView dgvGrid = new DataGridView();
        private bool bInit;
        private bool bPending;

        public FpSpread()
        {
            Sheets = new SheetViewCollection(this);
            HorizontalScrollBar = new FpScrollBar();
            VerticalScrollBar = new FpScrollBar();
            TitleInfo = new TitleInfo();
            dgvGrid.Dock = DockStyle.Fill;
            dgvGrid.ReadOnly = true;
            dgvGrid.AllowUserToAddRows = false;
            dgvGrid.AllowUserToDeleteRows = false;
            dgvGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dgvGrid.CellPainting += dgvGrid_CellPainting;
            Controls.Add(dgvGrid);
        }

        public SheetViewCollection Sheets { get; private set; }
        public FpScrollBar HorizontalScrollBar { get; private set; }
        public FpScrollBar VerticalScrollBar { get; private set; }
        public TitleInfo TitleInfo { get; private set; }
        /// <summary>
        /// These settings are only stored and change nothing shown here, unlike Spread, where they
        /// control zooming, clipboard headers, split boxes, scroll bars, skin and tab strip.
        /// </summary>
        public bool AllowUserZoom { get; set; }
        public ClipboardOptions ClipboardOptions { get; set; }
        public SplitBoxPolicy ColumnSplitBoxPolicy { get; set; }
        public SplitBoxPolicy RowSplitBoxPolicy { get; set; }
        public DefaultFocusIndicatorRenderer FocusRenderer { get; set; }
        public ScrollBarPolicy HorizontalScrollBarPolicy { get; set; }
        public ScrollBarPolicy VerticalScrollBarPolicy { get; set; }
        public DefaultSpreadSkins Skin { get; set; }
        public bool TabStripInsertTab { get; set; }
        public TabStripPolicy TabStripPolicy { get; set; }
        public VisualStyles VisualStyles { get; set; }

        internal void OnSheetChanged(object sender, EventArgs e)
        {
            if (!bInit && !bPending && IsHandleCreated)
            {
                bPending = true;
                BeginInvoke(new MethodInvoker(ShowSheet));
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            ShowSheet();
        }

        private void ShowSheet()
        {
            bPending = false;
            if (Sheets.Count == 0)
            {
                return;
            }
            // Only the first sheet is ever shown here; Spread shows its ActiveSheet, which need
            // not be the first.
            SheetView oSheet = Sheets[0];
            dgvGrid.BackgroundColor = oSheet.GrayAreaBackColor;
            dgvGrid.TopLeftHeaderCell.Value = oSheet.SheetCorner.Cells[0, 0].Text;
            dgvGrid.ColumnHeadersHeight = (int)oSheet.ColumnHeader.Rows[0].Height;
            dgvGrid.RowHeadersWidth = (int)oSheet.RowHeader.Columns[0].Width;
            dgvGrid.ColumnCount = oSheet.ColumnCount;
            // A DataGridView holds no rows without columns.
            dgvGrid.RowCount = (oSheet.ColumnCount > 0) ? oSheet.RowCount : 0;
            for (int j = 0; j < oSheet.ColumnCount; j++)
            {
                dgvGrid.Columns[j].SortMode = DataGridViewColumnSortMode.NotSortable;
                dgvGrid.Columns[j].HeaderText = oSheet.ColumnHeader.Cells[0, j].Text;
                dgvGrid.Columns[j].Width = (int)oSheet.Columns[j].Width;
            }
            for (int i = 0; i < dgvGrid.RowCount; i++)
            {
                DataGridViewRow oRow = dgvGrid.Rows[i];
                oRow.HeaderCell.Value = oSheet.RowHeader.Cells[i, 0].Text;
                oRow.DefaultCellStyle.BackColor = oSheet.Rows[i].BackColor;
                for (int j = 0; j < oSheet.ColumnCount; j++)
                {
                    oRow.Cells[j].Value = oSheet.GetText(i, j);
                }
            }
            // No cell is current, as in a read-only spread: no highlight, no row-header glyph.
            dgvGrid.CurrentCell = null;
            dgvGrid.Invalidate();
        }

        private void dgvGrid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            LineBorder oBorder = (e.RowIndex >= 0 && e.ColumnIndex >= 0) ? Sheets[0].Columns[e.ColumnIndex].Border : null;
            if (oBorder == null)
            {
                return;
            }
            e.Paint(e.ClipBounds, DataGridViewPaintParts.All);
            Rectangle rcCell = e.CellBounds;
            using (Pen oPen = new Pen(oBorder.Color, oBorder.Thickness))
            {
                if (oBorder.Left)
                {
                    e.Graphics.DrawLine(oPen, rcCell.Left, rcCell.Top, rcCell.Left, rcCell.Bottom - 1);
                }
                if (oBorder.Top)
                {
                    e.Graphics.DrawLine(oPen, rcCell.Left, rcCell.Top, rcCell.Right - 1, rcCell.Top);
                }
                if (oBorder.Right)
                {
                    e.Graphics.DrawLine(oPen, rcCell.Right - 1, rcCell.Top, rcCell.Right - 1, rcCell.Bottom - 1);
                }
                if (oBorder.Bottom)
                {
                    e.Graphics.DrawLine(oPen, rcCell.Left, rcCell.Bottom - 1, rcCell.Right - 1, rcCell.Bottom - 1);
                }
            }
            e.Handled = true;
        }

        #region ISupportInitialize

        public void BeginInit()
        {
            bInit = true;
        }

        public void EndInit()
        {
            bInit = false;
            OnSheetChanged(this, EventArgs.Empty);
        }

        #endregion
    }
}
