// Stand-in for the DevExpress grid (DevExpress.XtraGrid and its editors), which can't be had: a
// DataGridView that shows one row per item of its data source and one column per visible column
// of its banded view, in band order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.BandedGrid.ViewInfo;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { Default, True, False }
    public enum HorzAlignment { Default, Near, Center, Far }
}

namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Ascending, Descending }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Combo, Ellipsis }

    public class EditorButton
    {
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public ButtonPredefines Kind { get; private set; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : ISupportInitialize
    {
        public string Name { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RepositoryItemProgressBar : RepositoryItem { }

    public class RepositoryItemPictureEdit : RepositoryItem
    {
        public double ZoomAccelerationFactor { get; set; }
    }

    public class RepositoryItemImageEdit : RepositoryItem
    {
        public RepositoryItemImageEdit() { Buttons = new List<DevExpress.XtraEditors.Controls.EditorButton>(); }
        public bool AutoHeight { get; set; }
        public List<DevExpress.XtraEditors.Controls.EditorButton> Buttons { get; private set; }
    }
}

namespace DevExpress.XtraGrid
{
    public class GridControl : DataGridView
    {
        private object m_dataSource;
        private readonly System.Threading.Thread m_thread = System.Threading.Thread.CurrentThread;

        public GridControl()
        {
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            // All cells are read-only here whatever the view's OptionsBehavior.Editable holds,
            // while a DevExpress grid view is editable by default and that option turns editing
            // off.
            ReadOnly = true;
            RowHeadersVisible = false;
            AutoGenerateColumns = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            RepositoryItems = new List<RepositoryItem>();
            ViewCollection = new List<BaseView>();
        }

        public new object DataSource
        {
            get { return m_dataSource; }
            set { m_dataSource = value; RefreshDataSource(); }
        }

        public BaseView MainView { get; set; }
        public List<RepositoryItem> RepositoryItems { get; private set; }
        public List<BaseView> ViewCollection { get; private set; }

        /// <summary>Shows the current values of the data source's items.</summary>
        public void RefreshDataSource()
        {
            AdvBandedGridView view = MainView as AdvBandedGridView;
            if (view == null || IsDisposed) return;
            // From another thread the grid is filled on its own thread; one with no window yet is
            // filled when its window is made.
            if (System.Threading.Thread.CurrentThread != m_thread)
            {
                if (InvokeRequired) BeginInvoke(new Action(RefreshDataSource));
                return;
            }
            List<BandedGridColumn> columns = view.Bands.Where(band => band.Visible).OrderBy(band => band.VisibleIndex)
                .SelectMany(band => band.Columns.Where(column => column.Visible)).ToList();
            if (!Columns.Cast<DataGridViewColumn>().Select(column => column.Tag).SequenceEqual(columns))
            {
                Columns.Clear();
                foreach (BandedGridColumn column in columns)
                {
                    DataGridViewColumn gridColumn = column.ColumnEdit is RepositoryItemPictureEdit
                        ? (DataGridViewColumn)new DataGridViewImageColumn() : new DataGridViewTextBoxColumn();
                    gridColumn.HeaderText = column.Caption;
                    gridColumn.Width = Math.Max(column.Width, 30);
                    gridColumn.Tag = column;
                    Columns.Add(gridColumn);
                }
            }
            // A data source that is not an IList, such as a DataTable, shows no rows here, while
            // the DevExpress grid also binds IListSource sources like DataTable.
            IList items = m_dataSource as IList ?? new object[0];
            view.RowOrder = Enumerable.Range(0, items.Count).ToList();
            foreach (DevExpress.XtraGrid.Columns.GridColumnSortInfo sort in view.SortInfo.AsEnumerable().Reverse())
            {
                // Sorting here compares the string form of each value and always ascends, ignoring
                // SortOrder, so numbers order as text (10 before 9). DevExpress compares the typed
                // values and honours Descending.
                view.RowOrder = view.RowOrder.OrderBy(index => Convert.ToString(sort.Column.ValueOf(items[index]))).ToList();
            }
            if (Rows.Count != items.Count)
            {
                Rows.Clear();
                if (items.Count > 0) Rows.Add(items.Count);
            }
            for (int row = 0; row < items.Count; row++)
            {
                for (int column = 0; column < columns.Count; column++)
                {
                    Rows[row].Cells[column].Value = columns[column].ValueOf(items[view.RowOrder[row]]);
                }
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            RefreshDataSource();
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            base.OnCellPainting(e);
            BandedGridColumn column = e.ColumnIndex >= 0 ? Columns[e.ColumnIndex].Tag as BandedGridColumn : null;
            if (e.RowIndex < 0 || column == null || !(column.ColumnEdit is RepositoryItemProgressBar)) return;
            // The bar's range is fixed at 0 to 100 here, while the DevExpress
            // RepositoryItemProgressBar scales by its Minimum and Maximum properties.
            int percent = Math.Max(0, Math.Min(100, Convert.ToInt32(e.Value ?? 0)));
            e.PaintBackground(e.CellBounds, false);
            Rectangle bar = new Rectangle(e.CellBounds.X + 2, e.CellBounds.Y + 3, (e.CellBounds.Width - 4) * percent / 100, e.CellBounds.Height - 6);
            e.Graphics.FillRectangle(Brushes.MediumSeaGreen, bar);
            TextRenderer.DrawText(e.Graphics, percent + "%", Font, e.CellBounds, Color.Black);
            e.Handled = true;
        }

        protected override void OnCellClick(DataGridViewCellEventArgs e)
        {
            base.OnCellClick(e);
            AdvBandedGridView view = MainView as AdvBandedGridView;
            if (view != null && e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                view.RaiseRowCellClick(new RowCellClickEventArgs((BandedGridColumn)Columns[e.ColumnIndex].Tag, e.RowIndex));
            }
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumnSortInfo
    {
        public GridColumnSortInfo(BandedGridColumn column, DevExpress.Data.ColumnSortOrder sortOrder)
        {
            Column = column;
            SortOrder = sortOrder;
        }
        public BandedGridColumn Column { get; private set; }
        public DevExpress.Data.ColumnSortOrder SortOrder { get; private set; }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public class BaseView { }
}

namespace DevExpress.XtraGrid.Views.BandedGrid.ViewInfo
{
    public enum BandedGridHitTest { None, RowCell }

    public class BandedGridHitInfo
    {
        public BandedGridHitInfo(BandedGridHitTest hitTest, BandedGridColumn column) { HitTest = hitTest; Column = column; }
        public BandedGridHitTest HitTest { get; private set; }
        public BandedGridColumn Column { get; private set; }
    }
}

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    public delegate void RowCellClickEventHandler(object sender, RowCellClickEventArgs e);

    public class RowCellClickEventArgs : EventArgs
    {
        public RowCellClickEventArgs(BandedGridColumn column, int rowHandle) { Column = column; RowHandle = rowHandle; }
        public BandedGridColumn Column { get; private set; }
        public int RowHandle { get; private set; }
    }

    /// <summary>
    /// Each option is only stored, and nothing in this stub grid reads it. ShowBands,
    /// ShowGroupPanel, column moving and the like change nothing on screen, unlike in DevExpress.
    /// </summary>
    public class OptionsBag
    {
        public DefaultBoolean AllowPixelScrolling { get; set; }
        public DefaultBoolean AllowSortAnimation { get; set; }
        public bool Editable { get; set; }
        public bool AllowBandMoving { get; set; }
        public bool AllowColumnMoving { get; set; }
        public bool AllowColumnResizing { get; set; }
        public bool ShowBandsInCustomizationForm { get; set; }
        public bool EnableMasterViewMode { get; set; }
        public bool ShowBands { get; set; }
        public bool ShowGroupPanel { get; set; }
        public bool AllowEdit { get; set; }
        public DefaultBoolean AllowMerge { get; set; }
        public bool AllowSize { get; set; }
        public bool FixedWidth { get; set; }
        public DefaultBoolean Visible { get; set; }
        public bool StartNewRow { get; set; }
        public bool UseTextOptions { get; set; }
        public HorzAlignment HAlignment { get; set; }
    }

    public class AppearanceHeader
    {
        public AppearanceHeader() { Options = new OptionsBag(); TextOptions = new OptionsBag(); }
        public OptionsBag Options { get; private set; }
        public OptionsBag TextOptions { get; private set; }
    }

    public class AdvBandedGridView : BaseView, ISupportInitialize
    {
        public AdvBandedGridView()
        {
            Bands = new List<GridBand>();
            Columns = new List<BandedGridColumn>();
            SortInfo = new List<DevExpress.XtraGrid.Columns.GridColumnSortInfo>();
            OptionsBehavior = new OptionsBag();
            OptionsCustomization = new OptionsBag();
            OptionsDetail = new OptionsBag();
            OptionsView = new OptionsBag();
            RowOrder = new List<int>();
        }

        public event RowCellClickEventHandler RowCellClick;

        public string Name { get; set; }
        public GridControl GridControl { get; set; }
        public Rectangle CustomizationFormBounds { get; set; }
        public int GroupCount { get; set; }
        public string PreviewFieldName { get; set; }
        public List<GridBand> Bands { get; private set; }
        public List<BandedGridColumn> Columns { get; private set; }
        public List<DevExpress.XtraGrid.Columns.GridColumnSortInfo> SortInfo { get; private set; }
        public OptionsBag OptionsBehavior { get; private set; }
        public OptionsBag OptionsCustomization { get; private set; }
        public OptionsBag OptionsDetail { get; private set; }
        public OptionsBag OptionsView { get; private set; }

        /// <summary>The data source index of each row shown, in the order shown.</summary>
        internal List<int> RowOrder { get; set; }

        public int ViewRowHandleToDataSourceIndex(int rowHandle) { return RowOrder[rowHandle]; }

        // Rows are sorted by the grouped column but not folded into group rows, so every row is
        // always shown and there is nothing to expand.
        public void ExpandAllGroups() { }
        public void ExpandGroupRow(int rowHandle) { }

        public BandedGridHitInfo CalcHitInfo(Point point)
        {
            DataGridView.HitTestInfo hit = GridControl.HitTest(point.X, point.Y);
            // Only data cells are told apart here, and headers and empty area all give None.
            // DevExpress also reports column headers, bands and other parts of the view.
            if (hit.Type != DataGridViewHitTestType.Cell || hit.RowIndex < 0) return new BandedGridHitInfo(BandedGridHitTest.None, null);
            return new BandedGridHitInfo(BandedGridHitTest.RowCell, (BandedGridColumn)GridControl.Columns[hit.ColumnIndex].Tag);
        }

        internal void RaiseRowCellClick(RowCellClickEventArgs e) { RowCellClick?.Invoke(this, e); }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class GridBand
    {
        public GridBand() { Visible = true; Columns = new List<BandedGridColumn>(); }
        public bool Visible { get; set; }
        public string Caption { get; set; }
        public string Name { get; set; }
        public int VisibleIndex { get; set; }
        public int Width { get; set; }
        public List<BandedGridColumn> Columns { get; private set; }
    }

    public class BandedGridColumn
    {
        public BandedGridColumn()
        {
            OptionsColumn = new OptionsBag();
            OptionsEditForm = new OptionsBag();
            AppearanceHeader = new AppearanceHeader();
        }

        public string FieldName { get; set; }
        public RepositoryItem ColumnEdit { get; set; }
        public string Caption { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; }
        public int Width { get; set; }
        public int RowCount { get; set; }
        public int RowIndex { get; set; }
        public bool AutoFillDown { get; set; }
        public OptionsBag OptionsColumn { get; private set; }
        public OptionsBag OptionsEditForm { get; private set; }
        public AppearanceHeader AppearanceHeader { get; private set; }

        /// <summary>The value of the row object's property named by FieldName.</summary>
        internal object ValueOf(object row)
        {
            // Only a public property named exactly FieldName is read, so a dotted path to a nested
            // field gives null here, while DevExpress resolves dotted paths into nested objects.
            var property = row == null ? null : row.GetType().GetProperty(FieldName);
            return property == null ? null : property.GetValue(row, null);
        }
    }
}
