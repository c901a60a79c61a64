// Stand-in for the DevExpress data grid (a control library no registry here serves): a GridControl that shows
// its DataSource in a Windows Forms DataGridView through its GridView, with only the members frmPivotReport calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraPrinting;

namespace DevExpress.Export
{
    public enum ClipboardMode { Default, PlainText, Formatted }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
    }

    public class GridColumn
    {
        public string FieldName { get; set; }
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public abstract class BaseView : Component, ISupportInitialize
    {
        public GridControl GridControl { get; set; }
        public string Name { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        internal abstract void Bind();
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum GridMultiSelectMode { RowSelect, CellSelect }

    public class RowClickEventArgs : EventArgs
    {
    }

    public delegate void RowClickEventHandler(object sender, RowClickEventArgs e);

    public class GridOptionsClipboard
    {
        public DefaultBoolean AllowCopy { get; set; }
        public DefaultBoolean AllowExcelFormat { get; set; }
        public DevExpress.Export.ClipboardMode ClipboardMode { get; set; }
    }

    public class GridOptionsSelection
    {
        public bool MultiSelect { get; set; }
        public GridMultiSelectMode MultiSelectMode { get; set; }
    }

    public class GridOptionsView
    {
        public bool ShowFooter { get; set; }
        public bool ColumnAutoWidth { get; set; } = true;
    }

    public class GridOptionsBehavior
    {
        public bool Editable { get; set; } = true;
    }

    public class GridView : BaseView
    {
        private string activeFilterString = "";

        public event RowClickEventHandler RowClick;

        public List<GridColumn> Columns { get; } = new List<GridColumn>();
        /// <summary>
        /// This stub stores OptionsClipboard, OptionsSelection and OptionsView but never reads
        /// them, so they change nothing on screen.
        /// </summary>
        public GridOptionsClipboard OptionsClipboard { get; } = new GridOptionsClipboard();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        /// <summary>
        /// Gives -1 when no cell is current, whereas DevExpress gives GridControl.InvalidRowHandle,
        /// which is int.MinValue.
        /// </summary>
        public int FocusedRowHandle => GridControl.Grid.CurrentCell?.RowIndex ?? -1;

        public string GroupPanelText
        {
            get
            {
                return GridControl.GroupPanel.Text;
            }
            set
            {
                GridControl.GroupPanel.Text = value;
                GridControl.GroupPanel.Visible = !string.IsNullOrEmpty(value);
            }
        }

        public string ActiveFilterString
        {
            get
            {
                return activeFilterString;
            }
            set
            {
                activeFilterString = value;
                // Each set rebuilds every column and row from scratch, keeping only AllowEdit per
                // field name, so column widths and sort are lost in this stub.
                Bind();
            }
        }

        public void RefreshData()
        {
            Bind();
        }

        public void BestFitColumns()
        {
            GridControl.Grid.AutoResizeColumns();
        }

        public object GetRow(int rowHandle)
        {
            return GridControl.Grid.Rows[rowHandle].Tag;
        }

        /// <summary>
        /// Removes the row from the DataGridView only; the bound data is untouched and the row
        /// comes back on the next Bind, unlike DevExpress, which deletes it from the data source.
        /// </summary>
        public void DeleteRow(int rowHandle)
        {
            GridControl.Grid.Rows.RemoveAt(rowHandle);
        }

        // The columns' order, width, visibility and sort, as XML.
        public void SaveLayoutToStream(Stream stream)
        {
            // Writes this stub's own XML, which only RestoreLayoutFromStream here can read;
            // DevExpress layout XML has another form.
            DataGridView grid = GridControl.Grid;
            ControlText.SaveLayout(stream, new XElement("GridLayout", grid.Columns.Cast<DataGridViewColumn>().Select(column => new XElement("Column",
                new XAttribute("Name", column.Name), new XAttribute("Index", column.DisplayIndex), new XAttribute("Width", column.Width),
                new XAttribute("Visible", column.Visible), new XAttribute("Sort", grid.SortedColumn == column ? grid.SortOrder : SortOrder.None)))));
        }

        public void RestoreLayoutFromStream(Stream stream)
        {
            Bind(XElement.Load(stream));
        }

        internal void OnRowClick()
        {
            RowClick?.Invoke(this, new RowClickEventArgs());
        }

        internal bool CanEdit(int columnIndex)
        {
            return OptionsBehavior.Editable && Columns[columnIndex].OptionsColumn.AllowEdit;
        }

        internal override void Bind()
        {
            Bind(null);
        }

        // A DataTable (or drill-down rows) shows through ActiveFilterString, any other list one column per property;
        // a restored layout gives the columns' order, width, visibility and sort.
        private void Bind(XElement layout)
        {
            DataGridView grid = GridControl?.Grid;
            if (grid == null)
            {
                return;
            }
            Dictionary<string, bool> allowEdit = Columns.ToDictionary(column => column.FieldName, column => column.OptionsColumn.AllowEdit);
            grid.Rows.Clear();
            grid.Columns.Clear();
            Columns.Clear();
            object source = GridControl.DataSource;
            DataTable table = source as DataTable ?? (source as PivotDrillDownDataSource)?.Table;
            // Only DataTable and drill-down sources are filtered; for any other list
            // ActiveFilterString is ignored, whereas DevExpress filters every source.
            IEnumerable list = table != null ? new DataView(table, activeFilterString, "", DataViewRowState.CurrentRows) : source as IEnumerable ?? new object[0];
            List<object> items = list.Cast<object>().ToList();
            PropertyDescriptorCollection properties = list is ITypedList typed ? typed.GetItemProperties(null) : items.Count > 0 ? TypeDescriptor.GetProperties(items[0]) : PropertyDescriptorCollection.Empty;
            List<XElement> saved = layout?.Elements("Column").ToList() ?? new List<XElement>();
            List<PropertyDescriptor> shown = properties.Cast<PropertyDescriptor>()
                .OrderBy(property => (int?)saved.FirstOrDefault(column => (string)column.Attribute("Name") == property.Name)?.Attribute("Index") ?? int.MaxValue).ToList();
            foreach (PropertyDescriptor property in shown)
            {
                grid.Columns.Add(new DataGridViewTextBoxColumn { Name = property.Name, HeaderText = property.Name, ValueType = property.PropertyType, SortMode = DataGridViewColumnSortMode.Automatic });
                bool editable;
                Columns.Add(new GridColumn { FieldName = property.Name, OptionsColumn = { AllowEdit = !allowEdit.TryGetValue(property.Name, out editable) || editable } });
            }
            foreach (object item in items)
            {
                grid.Rows[grid.Rows.Add(shown.Select(property => property.GetValue(item)).ToArray())].Tag = item;
            }
            foreach (XElement column in saved.Where(column => grid.Columns.Contains((string)column.Attribute("Name"))))
            {
                DataGridViewColumn target = grid.Columns[(string)column.Attribute("Name")];
                target.Width = (int)column.Attribute("Width");
                target.Visible = (bool)column.Attribute("Visible");
                SortOrder sort = (SortOrder)Enum.Parse(typeof(SortOrder), (string)column.Attribute("Sort"));
                if (sort != SortOrder.None)
                {
                    grid.Sort(target, sort == SortOrder.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending);
                }
            }
        }
    }
}

namespace DevExpress.XtraGrid
{
    public class GridControl : Panel, ISupportInitialize, ITextDocument
    {
        internal readonly DataGridView Grid = new DataGridView
        {
            Dock = DockStyle.Fill,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            AllowUserToOrderColumns = true,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect
        };
        internal readonly Label GroupPanel = new Label { Dock = DockStyle.Top, Height = 24, Visible = false };
        private object dataSource;
        private BaseView mainView;

        public GridControl()
        {
            Controls.Add(Grid);
            Controls.Add(GroupPanel);
            Grid.CellClick += (sender, e) =>
            {
                if (e.RowIndex >= 0)
                {
                    (mainView as GridView)?.OnRowClick();
                }
            };
            Grid.CellMouseDown += (sender, e) =>
            {
                if (e.Button == MouseButtons.Right && e.RowIndex >= 0)
                {
                    Grid.CurrentCell = Grid.Rows[e.RowIndex].Cells[Math.Max(0, e.ColumnIndex)];
                }
            };
            Grid.CellBeginEdit += (sender, e) => e.Cancel = !((mainView as GridView)?.CanEdit(e.ColumnIndex) ?? false);
        }

        public List<BaseView> ViewCollection { get; } = new List<BaseView>();

        public BaseView MainView
        {
            get
            {
                return mainView;
            }
            set
            {
                mainView = value;
                value.GridControl = this;
                value.Bind();
            }
        }

        public object DataSource
        {
            get
            {
                return dataSource;
            }
            set
            {
                dataSource = value;
                mainView?.Bind();
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void ExportToXlsx(string filePath)
        {
            // Writes tab-separated text lines, not an xlsx workbook, whatever the file name.
            File.WriteAllLines(filePath, ControlText.Lines(Grid, true));
        }

        IEnumerable<string> ITextDocument.GetLines()
        {
            return ControlText.Lines(Grid, true);
        }

        protected override void OnContextMenuStripChanged(EventArgs e)
        {
            base.OnContextMenuStripChanged(e);
            Grid.ContextMenuStrip = ContextMenuStrip;
        }
    }

    internal static class ControlText
    {
        public static void SaveLayout(Stream stream, XElement layout)
        {
            using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(stream))
            {
                layout.Save(writer);
            }
        }

        // The visible columns in display order, tab-separated: the captions if asked, then each row as shown.
        public static IEnumerable<string> Lines(DataGridView grid, bool captions)
        {
            List<DataGridViewColumn> columns = grid.Columns.Cast<DataGridViewColumn>().Where(column => column.Visible).OrderBy(column => column.DisplayIndex).ToList();
            if (captions)
            {
                yield return string.Join("\t", columns.Select(column => column.HeaderText));
            }
            foreach (DataGridViewRow row in grid.Rows)
            {
                yield return string.Join("\t", columns.Select(column => Convert.ToString(row.Cells[column.Index].FormattedValue)));
            }
        }
    }
}
