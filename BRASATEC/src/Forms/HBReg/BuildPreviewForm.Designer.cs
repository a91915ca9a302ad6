namespace BRASATEC.Forms.HBReg
{
    partial class BuildPreviewForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Timer timerUpdate;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripLabel tslRespondent;
        private System.Windows.Forms.ToolStripButton tsbtPrevious;
        private System.Windows.Forms.ToolStripButton tsbtNext;
        private FarPoint.Win.Spread.FpSpread gridData;
        private FarPoint.Win.Spread.SheetView sheetData;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BuildPreviewForm));
            FarPoint.Win.Spread.DefaultFocusIndicatorRenderer defaultFocusIndicatorRenderer1 = new FarPoint.Win.Spread.DefaultFocusIndicatorRenderer();
            FarPoint.Win.Spread.DefaultScrollBarRenderer defaultScrollBarRenderer1 = new FarPoint.Win.Spread.DefaultScrollBarRenderer();
            FarPoint.Win.Spread.DefaultScrollBarRenderer defaultScrollBarRenderer2 = new FarPoint.Win.Spread.DefaultScrollBarRenderer();
            this.timerUpdate = new System.Windows.Forms.Timer(this.components);
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsbtPrevious = new System.Windows.Forms.ToolStripButton();
            this.tslRespondent = new System.Windows.Forms.ToolStripLabel();
            this.tsbtNext = new System.Windows.Forms.ToolStripButton();
            this.gridData = new FarPoint.Win.Spread.FpSpread();
            this.sheetData = new FarPoint.Win.Spread.SheetView();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridData)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sheetData)).BeginInit();
            this.SuspendLayout();
            // 
            // timerUpdate
            // 
            this.timerUpdate.Enabled = true;
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbtPrevious,
            this.tslRespondent,
            this.tsbtNext});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(784, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tsbtPrevious
            // 
            this.tsbtPrevious.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtPrevious.Image = ((System.Drawing.Image)(resources.GetObject("tsbtPrevious.Image")));
            this.tsbtPrevious.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtPrevious.Name = "tsbtPrevious";
            this.tsbtPrevious.Size = new System.Drawing.Size(23, 22);
            this.tsbtPrevious.Text = "Previous";
            this.tsbtPrevious.ToolTipText = "Preview the previous respondent";
            this.tsbtPrevious.Click += new System.EventHandler(this.tsbtPrevious_Click);
            // 
            // tslRespondent
            // 
            this.tslRespondent.Name = "tslRespondent";
            this.tslRespondent.Size = new System.Drawing.Size(113, 22);
            this.tslRespondent.Text = "Respondent AAAAA";
            // 
            // tsbtNext
            // 
            this.tsbtNext.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtNext.Image = ((System.Drawing.Image)(resources.GetObject("tsbtNext.Image")));
            this.tsbtNext.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtNext.Name = "tsbtNext";
            this.tsbtNext.Size = new System.Drawing.Size(23, 22);
            this.tsbtNext.Text = "Next";
            this.tsbtNext.ToolTipText = "Preview the next respondent";
            this.tsbtNext.Click += new System.EventHandler(this.tsbtNext_Click);
            // 
            // gridData
            // 
            this.gridData.AccessibleDescription = "";
            this.gridData.AllowUserZoom = false;
            this.gridData.ClipboardOptions = FarPoint.Win.Spread.ClipboardOptions.NoHeaders;
            this.gridData.ColumnSplitBoxPolicy = FarPoint.Win.Spread.SplitBoxPolicy.Never;
            this.gridData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridData.FocusRenderer = defaultFocusIndicatorRenderer1;
            this.gridData.HorizontalScrollBar.Buttons = new FarPoint.Win.Spread.FpScrollBarButtonCollection("BackwardLineButton,ThumbTrack,ForwardLineButton");
            this.gridData.HorizontalScrollBar.Name = "";
            this.gridData.HorizontalScrollBar.Renderer = defaultScrollBarRenderer1;
            this.gridData.HorizontalScrollBar.TabIndex = 0;
            this.gridData.HorizontalScrollBarPolicy = FarPoint.Win.Spread.ScrollBarPolicy.AsNeeded;
            this.gridData.Location = new System.Drawing.Point(0, 25);
            this.gridData.Name = "gridData";
            this.gridData.RowSplitBoxPolicy = FarPoint.Win.Spread.SplitBoxPolicy.Never;
            this.gridData.Sheets.AddRange(new FarPoint.Win.Spread.SheetView[] {
            this.sheetData});
            this.gridData.Size = new System.Drawing.Size(784, 537);
            this.gridData.Skin = FarPoint.Win.Spread.DefaultSpreadSkins.Classic;
            this.gridData.TabIndex = 2;
            this.gridData.TabStripInsertTab = false;
            this.gridData.TabStripPolicy = FarPoint.Win.Spread.TabStripPolicy.Never;
            this.gridData.TitleInfo.BackColor = System.Drawing.SystemColors.Control;
            this.gridData.VerticalScrollBar.Buttons = new FarPoint.Win.Spread.FpScrollBarButtonCollection("BackwardLineButton,ThumbTrack,ForwardLineButton");
            this.gridData.VerticalScrollBar.Name = "";
            this.gridData.VerticalScrollBar.Renderer = defaultScrollBarRenderer2;
            this.gridData.VerticalScrollBar.TabIndex = 13;
            this.gridData.VerticalScrollBarPolicy = FarPoint.Win.Spread.ScrollBarPolicy.AsNeeded;
            this.gridData.VisualStyles = FarPoint.Win.VisualStyles.Off;
            // 
            // sheetData
            // 
            this.sheetData.Reset();
            this.sheetData.SheetName = "Sheet1";
            this.sheetData.ReferenceStyle = FarPoint.Win.Spread.Model.ReferenceStyle.R1C1;
            this.sheetData.ColumnCount = 5;
            this.sheetData.RowCount = 5;
            this.sheetData.RowHeader.ColumnCount = 1;
            this.sheetData.ActiveSkin = FarPoint.Win.Spread.DefaultSkins.Classic;
            this.sheetData.AutoCalculation = false;
            this.sheetData.AutoGenerateColumns = false;
            this.sheetData.ColumnFooter.Columns.Default.VisualStyles = FarPoint.Win.VisualStyles.Auto;
            this.sheetData.ColumnFooter.DefaultStyle.NoteIndicatorColor = System.Drawing.Color.Red;
            this.sheetData.ColumnFooter.DefaultStyle.Parent = "HeaderDefault";
            this.sheetData.ColumnFooter.Rows.Default.VisualStyles = FarPoint.Win.VisualStyles.Auto;
            this.sheetData.ColumnFooterSheetCornerStyle.NoteIndicatorColor = System.Drawing.Color.Red;
            this.sheetData.ColumnFooterSheetCornerStyle.Parent = "HeaderDefault";
            this.sheetData.ColumnHeader.AutoText = FarPoint.Win.Spread.HeaderAutoText.Blank;
            this.sheetData.ColumnHeader.Columns.Default.VisualStyles = FarPoint.Win.VisualStyles.Auto;
            this.sheetData.ColumnHeader.DefaultStyle.NoteIndicatorColor = System.Drawing.Color.Red;
            this.sheetData.ColumnHeader.DefaultStyle.Parent = "HeaderDefault";
            this.sheetData.ColumnHeader.Rows.Default.VisualStyles = FarPoint.Win.VisualStyles.Auto;
            this.sheetData.ColumnHeader.Rows.Get(0).Height = 39F;
            this.sheetData.OperationMode = FarPoint.Win.Spread.OperationMode.ReadOnly;
            this.sheetData.RowHeader.AutoText = FarPoint.Win.Spread.HeaderAutoText.Blank;
            this.sheetData.RowHeader.Columns.Default.Resizable = true;
            this.sheetData.RowHeader.Columns.Default.VisualStyles = FarPoint.Win.VisualStyles.Auto;
            this.sheetData.RowHeader.Columns.Get(0).Width = 35F;
            this.sheetData.RowHeader.DefaultStyle.NoteIndicatorColor = System.Drawing.Color.Red;
            this.sheetData.RowHeader.DefaultStyle.Parent = "HeaderDefault";
            this.sheetData.RowHeader.Rows.Default.VisualStyles = FarPoint.Win.VisualStyles.Auto;
            this.sheetData.SheetCornerStyle.NoteIndicatorColor = System.Drawing.Color.Red;
            this.sheetData.SheetCornerStyle.Parent = "HeaderDefault";
            this.sheetData.ReferenceStyle = FarPoint.Win.Spread.Model.ReferenceStyle.A1;
            // 
            // BuildPreviewForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(784, 562);
            this.Controls.Add(this.gridData);
            this.Controls.Add(this.toolStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.Name = "BuildPreviewForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Preview Design Matrix";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridData)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sheetData)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
