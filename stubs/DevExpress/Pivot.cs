// Stand-in for the DevExpress pivot grid (a control library no registry here serves): a DataGridView that shows its
// DataTable as a cross-table of its fields' areas, with only the members frmPivotReport and its Designer call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraPivotGrid
{
    /// <summary>
    /// Mimics the DevExpress pivot grid on a plain WinForms DataGridView that reads only a
    /// DataTable. Setting DataSource, or a listed field's Area, AreaIndex or TotalsVisibility,
    /// rebuilds every row from scratch: header rows for the column and data fields, then one line
    /// per distinct row-field key whose cells sum numeric columns or count rows. DevExpress draws
    /// its own field headers and applies its appearance, print and data-processing options, which
    /// this code only stores.
    /// </summary>
    public enum PivotArea { FilterArea, RowArea, ColumnArea, DataArea }

    public enum PivotTotalsVisibility { AutomaticTotals, None }

    public enum PivotGridBestFitMode { Default, None }

    public enum PivotDataProcessingEngine { Default, Optimized }

    public class DataSourceColumnBinding
    {
    }

    public class PivotGridFieldOptions
    {
        public bool AllowRunTimeSummaryChange { get; set; }
    }

    public class PivotGridField
    {
        internal PivotGridControl Pivot;
        private PivotArea area;
        private int areaIndex;
        private PivotTotalsVisibility totalsVisibility;

        public string Name { get; set; }
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public string[] AutoPopulatedProperties { get; set; }
        public DataSourceColumnBinding DataBinding { get; set; }
        public PivotGridFieldOptions Options { get; } = new PivotGridFieldOptions();
        public FormatInfo ValueFormat { get; } = new FormatInfo();
        public FormatInfo CellFormat { get; } = new FormatInfo();

        public PivotArea Area
        {
            get
            {
                return area;
            }
            set
            {
                area = value;
                Pivot?.Draw();
            }
        }

        public int AreaIndex
        {
            get
            {
                return areaIndex;
            }
            set
            {
                areaIndex = value;
                Pivot?.Draw();
            }
        }

        public PivotTotalsVisibility TotalsVisibility
        {
            get
            {
                return totalsVisibility;
            }
            set
            {
                totalsVisibility = value;
                Pivot?.Draw();
            }
        }
    }

    public class PivotGridFieldCollection : Collection<PivotGridField>
    {
        private readonly PivotGridControl pivot;

        internal PivotGridFieldCollection(PivotGridControl pivot)
        {
            this.pivot = pivot;
        }

        public void AddRange(PivotGridField[] fields)
        {
            foreach (PivotGridField field in fields)
            {
                Add(field);
            }
        }

        protected override void InsertItem(int index, PivotGridField item)
        {
            item.Pivot = pivot;
            base.InsertItem(index, item);
        }
    }

    public class PivotFieldEventArgs : EventArgs
    {
        public PivotFieldEventArgs(PivotGridField field)
        {
            Field = field;
        }

        public PivotGridField Field { get; }
    }

    public delegate void PivotFieldEventHandler(object sender, PivotFieldEventArgs e);

    public class PivotCellDisplayTextEventArgs : EventArgs
    {
        internal PivotCellDisplayTextEventArgs(object value, string displayText)
        {
            Value = value;
            DisplayText = displayText;
        }

        public object Value { get; }
        public string DisplayText { get; set; }
    }

    public delegate void PivotCellDisplayTextEventHandler(object sender, PivotCellDisplayTextEventArgs e);

    public class PivotCellEventArgs : EventArgs
    {
        private readonly DataTable source;
        private readonly List<DataRow> rows;

        internal PivotCellEventArgs(DataTable source, List<DataRow> rows, PivotGridField dataField)
        {
            this.source = source;
            this.rows = rows;
            DataField = dataField;
        }

        public PivotGridField DataField { get; }

        public PivotDrillDownDataSource CreateDrillDownDataSource()
        {
            DataTable table = source.Clone();
            foreach (DataRow row in rows)
            {
                table.ImportRow(row);
            }
            return new PivotDrillDownDataSource { Table = table };
        }
    }

    public delegate void PivotCellEventHandler(object sender, PivotCellEventArgs e);

    // The source rows behind one pivot cell.
    public class PivotDrillDownDataSource
    {
        internal DataTable Table;

        public int RowCount => Table.Rows.Count;
    }

    public class PivotGridAppearances
    {
        public AppearanceObject Cell { get; } = new AppearanceObject();
        public AppearanceObject FieldValue { get; } = new AppearanceObject();
    }

    public class PivotGridOptionsBehavior
    {
        public PivotGridBestFitMode BestFitMode { get; set; }
    }

    public class PivotGridOptionsData
    {
        public PivotDataProcessingEngine DataProcessingEngine { get; set; }
    }

    public class PivotGridOptionsPrint
    {
        public DefaultBoolean PrintFilterHeaders { get; set; }
        public DefaultBoolean PrintColumnHeaders { get; set; }
        public DefaultBoolean PrintRowHeaders { get; set; }
        public bool PrintHeadersOnEveryPage { get; set; }
        public bool UsePrintAppearance { get; set; }
    }

    // Shows a row per distinct combination of the row fields' values and, for each data field, a column per distinct
    // combination of the column fields' values, each cell holding the sum (numbers) or count of its source rows.
    public class PivotGridControl : DataGridView, ITextDocument
    {
        private const string GrandTotal = "Grand Total";
        private readonly Dictionary<Point, PivotCellEventArgs> cells = new Dictionary<Point, PivotCellEventArgs>();
        private DataTable table;

        /// <summary>
        /// Fields change area here only through this context menu, which lists each area's fields
        /// with Move to entries and raises FieldAreaChanged; DevExpress also lets users drag field
        /// headers between areas.
        /// </summary>
        public PivotGridControl()
        {
            Fields = new PivotGridFieldCollection(this);
            ReadOnly = true;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            ColumnHeadersVisible = false;
            RowHeadersVisible = false;
            ContextMenuStrip = new ContextMenuStrip();
            ContextMenuStrip.Opening += FillFieldMenu;
            base.CellDoubleClick += (sender, e) =>
            {
                PivotCellEventArgs cell;
                if (cells.TryGetValue(new Point(e.ColumnIndex, e.RowIndex), out cell))
                {
                    CellDoubleClick?.Invoke(this, cell);
                }
            };
        }

        public event PivotFieldEventHandler FieldAreaChanged;
        public event PivotCellDisplayTextEventHandler CustomCellDisplayText;
        public new event PivotCellEventHandler CellDoubleClick;

        public PivotGridFieldCollection Fields { get; }
        public PivotGridAppearances Appearance { get; } = new PivotGridAppearances();
        public PivotGridAppearances AppearancePrint { get; } = new PivotGridAppearances();
        public PivotGridOptionsBehavior OptionsBehavior { get; } = new PivotGridOptionsBehavior();
        public PivotGridOptionsData OptionsData { get; } = new PivotGridOptionsData();
        public PivotGridOptionsPrint OptionsPrint { get; } = new PivotGridOptionsPrint();

        /// <summary>
        /// A value that is not a DataTable becomes null here and the grid empties, whereas
        /// DevExpress also binds lists and other data sources.
        /// </summary>
        public new object DataSource
        {
            get
            {
                return table;
            }
            set
            {
                table = value as DataTable;
                Draw();
            }
        }

        public void BestFit()
        {
            AutoResizeColumns();
        }

        // Each field's area, area index and totals visibility, as XML.
        public void SaveLayoutToStream(Stream stream)
        {
            ControlText.SaveLayout(stream, new XElement("PivotLayout", Fields.Select(field => new XElement("Field",
                new XAttribute("Name", field.FieldName ?? ""), new XAttribute("Area", field.Area), new XAttribute("AreaIndex", field.AreaIndex),
                new XAttribute("Totals", field.TotalsVisibility)))));
        }

        public void RestoreLayoutFromStream(Stream stream)
        {
            foreach (XElement saved in XElement.Load(stream).Elements("Field"))
            {
                PivotGridField field = Fields.FirstOrDefault(candidate => candidate.FieldName == (string)saved.Attribute("Name"));
                if (field != null)
                {
                    field.Area = (PivotArea)Enum.Parse(typeof(PivotArea), (string)saved.Attribute("Area"));
                    field.AreaIndex = (int)saved.Attribute("AreaIndex");
                    field.TotalsVisibility = (PivotTotalsVisibility)Enum.Parse(typeof(PivotTotalsVisibility), (string)saved.Attribute("Totals"));
                }
            }
        }

        IEnumerable<string> ITextDocument.GetLines()
        {
            return ControlText.Lines(this, false);
        }

        private List<PivotGridField> InArea(PivotArea area)
        {
            return Fields.Where(field => field.Area == area && table != null && table.Columns.Contains(field.FieldName ?? "")).OrderBy(field => field.AreaIndex).ToList();
        }

        private void FillFieldMenu(object sender, CancelEventArgs e)
        {
            ContextMenuStrip.Items.Clear();
            foreach (PivotArea area in Enum.GetValues(typeof(PivotArea)))
            {
                ContextMenuStrip.Items.Add(new ToolStripMenuItem(AreaName(area)) { Enabled = false });
                foreach (PivotGridField field in InArea(area))
                {
                    ToolStripMenuItem item = new ToolStripMenuItem(field.Caption);
                    foreach (PivotArea target in Enum.GetValues(typeof(PivotArea)))
                    {
                        if (target != area)
                        {
                            item.DropDownItems.Add("Move to " + AreaName(target), null, (s, a) => MoveField(field, target));
                        }
                    }
                    ContextMenuStrip.Items.Add(item);
                }
            }
            e.Cancel = false;
        }

        private static string AreaName(PivotArea area)
        {
            return area.ToString().Replace("Area", " Area");
        }

        private void MoveField(PivotGridField field, PivotArea area)
        {
            List<PivotGridField> target = InArea(area);
            field.Area = area;
            field.AreaIndex = target.Count == 0 ? 0 : target.Max(other => other.AreaIndex) + 1;
            FieldAreaChanged?.Invoke(this, new PivotFieldEventArgs(field));
        }

        internal void Draw()
        {
            Rows.Clear();
            Columns.Clear();
            cells.Clear();
            if (table == null)
            {
                return;
            }
            List<PivotGridField> rowFields = InArea(PivotArea.RowArea);
            List<PivotGridField> columnFields = InArea(PivotArea.ColumnArea);
            List<PivotGridField> dataFields = InArea(PivotArea.DataArea);
            List<DataRow> source = table.Rows.Cast<DataRow>().ToList();
            List<object[]> rowKeys = Keys(source, rowFields);
            List<object[]> columnKeys = Keys(source, columnFields);
            // Here a field's TotalsVisibility of None drops the whole Grand Total line or column
            // of its axis, and no subtotals are drawn for outer fields; in DevExpress the property
            // governs only that field's own totals, and grand totals have separate options.
            if (rowFields.Count > 0 && rowFields.All(field => field.TotalsVisibility == PivotTotalsVisibility.AutomaticTotals))
            {
                rowKeys.Add(null);
            }
            if (columnFields.Count > 0 && columnFields.All(field => field.TotalsVisibility == PivotTotalsVisibility.AutomaticTotals))
            {
                columnKeys.Add(null);
            }
            int left = Math.Max(1, rowFields.Count);
            int columnCount = left + columnKeys.Count * dataFields.Count;
            for (int i = 0; i < columnCount; i++)
            {
                Columns.Add(new DataGridViewTextBoxColumn { SortMode = DataGridViewColumnSortMode.NotSortable });
            }

            // Header rows: a row per column field with its values, then the row fields' and data fields' captions.
            for (int level = 0; level <= columnFields.Count; level++)
            {
                string[] header = new string[columnCount];
                int column = left;
                foreach (object[] key in columnKeys)
                {
                    foreach (PivotGridField dataField in dataFields)
                    {
                        header[column++] = level == columnFields.Count ? dataField.Caption
                            : key == null ? (level == 0 ? GrandTotal : "") : columnFields[level].ValueFormat.Format(key[level]);
                    }
                }
                if (level == columnFields.Count)
                {
                    for (int i = 0; i < rowFields.Count; i++)
                    {
                        header[i] = rowFields[i].Caption;
                    }
                }
                Rows.Add(header);
            }

            foreach (object[] rowKey in rowKeys)
            {
                string[] line = new string[columnCount];
                for (int i = 0; i < left; i++)
                {
                    line[i] = rowKey == null || rowFields.Count == 0 ? (i == 0 ? GrandTotal : "") : rowFields[i].ValueFormat.Format(rowKey[i]);
                }
                int rowIndex = Rows.Add(line);
                int column = left;
                foreach (object[] columnKey in columnKeys)
                {
                    List<DataRow> behind = source.Where(row => Matches(row, rowFields, rowKey) && Matches(row, columnFields, columnKey)).ToList();
                    foreach (PivotGridField dataField in dataFields)
                    {
                        if (behind.Count > 0)
                        {
                            object value = Summary(behind, dataField.FieldName);
                            PivotCellDisplayTextEventArgs display = new PivotCellDisplayTextEventArgs(value, dataField.CellFormat.Format(value));
                            CustomCellDisplayText?.Invoke(this, display);
                            Rows[rowIndex].Cells[column].Value = display.DisplayText;
                            cells[new Point(column, rowIndex)] = new PivotCellEventArgs(table, behind, dataField);
                        }
                        column++;
                    }
                }
            }
        }

        private static object[] Key(DataRow row, List<PivotGridField> fields)
        {
            return fields.Select(field => row[field.FieldName] is DBNull ? null : row[field.FieldName]).ToArray();
        }

        private static List<object[]> Keys(List<DataRow> rows, List<PivotGridField> fields)
        {
            return rows.Select(row => Key(row, fields)).GroupBy(key => string.Join("\u0001", key)).Select(group => group.First())
                .OrderBy(key => key, Comparer<object[]>.Create((a, b) => StructuralComparisons.StructuralComparer.Compare(a, b))).ToList();
        }

        private static bool Matches(DataRow row, List<PivotGridField> fields, object[] key)
        {
            return key == null || StructuralComparisons.StructuralEqualityComparer.Equals(Key(row, fields), key);
        }

        /// <summary>
        /// Only a sum for numeric columns or a count otherwise is offered, and
        /// Options.AllowRunTimeSummaryChange has no effect here, unlike DevExpress, where it lets
        /// users pick another summary at run time.
        /// </summary>
        private object Summary(List<DataRow> rows, string fieldName)
        {
            Type type = table.Columns[fieldName].DataType;
            TypeCode code = Type.GetTypeCode(type);
            if (code < TypeCode.SByte || code > TypeCode.Decimal)
            {
                return rows.Count;
            }
            decimal sum = rows.Where(row => !(row[fieldName] is DBNull)).Sum(row => Convert.ToDecimal(row[fieldName]));
            return Convert.ChangeType(sum, type);
        }
    }
}
