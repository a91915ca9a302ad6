// Stand-in for the FarPoint Spread grid control, which no package registry serves.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FarPoint.Win.Spread.CellType;
using FarPoint.Win.Spread.Model;

namespace FarPoint.Win.Spread
{
    public enum DefaultSkins
    {
        Classic
    }

    public enum HeaderAutoText
    {
        Blank
    }

    public enum OperationMode
    {
        ReadOnly
    }

    /// <summary>
    /// One sheet: its counts, headers, cells, columns and rows. Every change that shows is
    /// reported through Changed, which the FpSpread holding the sheet listens to.
    /// </summary>
    public class SheetView : ISupportInitialize
    {
        private int iColumnCount;
        private int iRowCount;
        private Color clrGrayArea;
        private bool bInit;

        internal event EventHandler Changed;

        public SheetView()
        {
            Reset();
        }

        public Cells Cells { get; private set; }
        public ItemCollection<Column> Columns { get; private set; }
        public ItemCollection<Row> Rows { get; private set; }
        public SheetHeader ColumnHeader { get; private set; }
        public SheetHeader RowHeader { get; private set; }
        public SheetHeader ColumnFooter { get; private set; }
        public SheetHeader SheetCorner { get; private set; }
        public StyleInfo SheetCornerStyle { get; private set; }
        public StyleInfo ColumnFooterSheetCornerStyle { get; private set; }
        public string SheetName { get; set; }
        public ReferenceStyle ReferenceStyle { get; set; }
        public DefaultSkins ActiveSkin { get; set; }
        public bool AutoCalculation { get; set; }
        public bool AutoGenerateColumns { get; set; }
        /// <summary>
        /// OperationMode is only stored here and the grid is always read-only; in Spread it sets
        /// how the user selects and edits.
        /// </summary>
        public OperationMode OperationMode { get; set; }

        public int ColumnCount
        {
            get { return iColumnCount; }
            set { iColumnCount = value; OnChanged(); }
        }

        public int RowCount
        {
            get { return iRowCount; }
            set { iRowCount = value; OnChanged(); }
        }

        public Color GrayAreaBackColor
        {
            get { return clrGrayArea; }
            set { clrGrayArea = value; OnChanged(); }
        }

        /// <summary>
        /// Empties the sheet: no rows, no columns, no texts, values, colours or borders.
        /// </summary>
        public void Reset()
        {
            iColumnCount = 0;
            iRowCount = 0;
            clrGrayArea = SystemColors.AppWorkspace;
            Cells = new Cells(this);
            Columns = new ItemCollection<Column>(i => new Column(this, i));
            Rows = new ItemCollection<Row>(i => new Row(this));
            ColumnHeader = new SheetHeader(this);
            RowHeader = new SheetHeader(this);
            ColumnFooter = new SheetHeader(this);
            SheetCorner = new SheetHeader(this);
            SheetCornerStyle = new StyleInfo();
            ColumnFooterSheetCornerStyle = new StyleInfo();
            OnChanged();
        }

        internal string GetText(int iRow, int iColumn)
        {
            NumberCellType oCellType = Columns[iColumn].CellType;
            object oValue = Cells[iRow, iColumn].Value;
            // Only the column's cell type formats a value here; Spread also applies cell types set
            // on single cells or rows.
            return (oCellType != null) ? oCellType.Format(oValue) : Convert.ToString(oValue);
        }

        internal void OnChanged()
        {
            if (!bInit && (Changed != null))
            {
                Changed(this, EventArgs.Empty);
            }
        }

        #region ISupportInitialize

        public void BeginInit()
        {
            bInit = true;
        }

        public void EndInit()
        {
            bInit = false;
            OnChanged();
        }

        #endregion
    }

    public class SheetHeader
    {
        internal SheetHeader(SheetView sheet)
        {
            Cells = new Cells(sheet);
            Columns = new ItemCollection<Column>(i => new Column(sheet, i));
            Rows = new ItemCollection<Row>(i => new Row(sheet));
            DefaultStyle = new StyleInfo();
            ColumnCount = 1;
        }

        public Cells Cells { get; private set; }
        public ItemCollection<Column> Columns { get; private set; }
        public ItemCollection<Row> Rows { get; private set; }
        public StyleInfo DefaultStyle { get; private set; }
        public HeaderAutoText AutoText { get; set; }
        public int ColumnCount { get; set; }
    }

    public class StyleInfo
    {
        public Color NoteIndicatorColor { get; set; }
        public string Parent { get; set; }
    }

    /// <summary>
    /// Columns or rows by index, each made when first asked for.
    /// </summary>
    public class ItemCollection<T>
    {
        private readonly Dictionary<int, T> dicItems = new Dictionary<int, T>();
        private readonly Func<int, T> fnCreate;

        internal ItemCollection(Func<int, T> create)
        {
            fnCreate = create;
            Default = create(-1);
        }

        public T Default { get; private set; }

        public T this[int index]
        {
            get
            {
                T oItem;
                if (!dicItems.TryGetValue(index, out oItem))
                {
                    oItem = fnCreate(index);
                    dicItems[index] = oItem;
                }
                return oItem;
            }
        }

        public T Get(int index)
        {
            return this[index];
        }
    }

    public class Cells
    {
        private readonly Dictionary<long, Cell> dicCells = new Dictionary<long, Cell>();
        private readonly SheetView oSheet;

        internal Cells(SheetView sheet)
        {
            oSheet = sheet;
        }

        public Cell this[int row, int column]
        {
            get
            {
                long lKey = ((long)row << 32) | (uint)column;
                Cell oCell;
                if (!dicCells.TryGetValue(lKey, out oCell))
                {
                    oCell = new Cell(oSheet);
                    dicCells[lKey] = oCell;
                }
                return oCell;
            }
        }

        public Cell Get(int row, int column)
        {
            return this[row, column];
        }
    }

    public class Cell
    {
        private readonly SheetView oSheet;
        private object oValue;

        internal Cell(SheetView sheet)
        {
            oSheet = sheet;
        }

        public object Value
        {
            get { return oValue; }
            set { oValue = value; oSheet.OnChanged(); }
        }

        public string Text
        {
            // Text here is the raw value passed through Convert.ToString and ignores any cell
            // type, whereas Spread's Text gives the formatted text the cell shows.
            get { return Convert.ToString(oValue); }
            set { Value = value; }
        }
    }

    public class Column
    {
        private readonly SheetView oSheet;
        private readonly int iIndex;
        private float fWidth = 60F;
        private NumberCellType oCellType;
        private LineBorder oBorder;

        internal Column(SheetView sheet, int index)
        {
            oSheet = sheet;
            iIndex = index;
        }

        public float Width
        {
            get { return fWidth; }
            set { fWidth = value; oSheet.OnChanged(); }
        }

        public NumberCellType CellType
        {
            get { return oCellType; }
            set { oCellType = value; oSheet.OnChanged(); }
        }

        public LineBorder Border
        {
            get { return oBorder; }
            set { oBorder = value; oSheet.OnChanged(); }
        }

        /// <summary>
        /// Resizable is only stored and is never passed to the DataGridView, unlike Spread, where
        /// false stops the user dragging the column edge.
        /// </summary>
        public bool Resizable { get; set; }
        public VisualStyles VisualStyles { get; set; }

        /// <summary>
        /// The width that shows the widest text of the column, its header included.
        /// </summary>
        public float GetPreferredWidth()
        {
            // The header and cell texts are measured in Control.DefaultFont plus a fixed 8 pixels,
            // and cell styles and fonts are ignored, unlike Spread, which measures with the fonts
            // the cells use.
            int iWidth = TextRenderer.MeasureText(oSheet.ColumnHeader.Cells[0, iIndex].Text, Control.DefaultFont).Width;
            for (int i = 0; i < oSheet.RowCount; i++)
            {
                iWidth = Math.Max(iWidth, TextRenderer.MeasureText(oSheet.GetText(i, iIndex), Control.DefaultFont).Width);
            }
            return iWidth + 8;
        }
    }

    public class Row
    {
        private readonly SheetView oSheet;
        private Color clrBack;

        internal Row(SheetView sheet)
        {
            oSheet = sheet;
        }

        public Color BackColor
        {
            get { return clrBack; }
            set { clrBack = value; oSheet.OnChanged(); }
        }

        /// <summary>
        /// Setting Height raises no Changed here, so a new height shows only after some other
        /// change; Spread applies it at once.
        /// </summary>
        public float Height { get; set; } = 20F;
        public VisualStyles VisualStyles { get; set; }
    }
}

namespace FarPoint.Win.Spread.Model
{
    public enum ReferenceStyle
    {
        A1,
        R1C1
    }
}

namespace FarPoint.Win.Spread.CellType
{
    public class NumberCellType
    {
        public NumberCellType()
        {
            DecimalPlaces = 2;
            FixedPoint = true;
        }

        public int DecimalPlaces { get; set; }

        /// <summary>
        /// True shows every decimal place, trailing zeros too; false drops trailing zeros.
        /// </summary>
        public bool FixedPoint { get; set; }

        internal string Format(object value)
        {
            string strFormat = FixedPoint ? "F" + DecimalPlaces : "0." + new string('#', DecimalPlaces);
            return string.Format("{0:" + strFormat + "}", value);
        }
    }
}
