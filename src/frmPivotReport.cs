/*
 * Builds a report screen that reads a page id and page kind from the form's Tag, asks the backend
 * for that page's filter definitions, and builds filter editors in a popup. It then turns the
 * user's choices into a where-string that is sent with the page's query. The returned JSON rows
 * become one typed DataTable that feeds both a flat grid (Detail) and a pivot grid (Summary); the
 * radio group picks which one is visible and which one layout save, load, print and export act on.
 * pageID, pageAPI, FilterCriteria, FilterText and layoutFileName are shared state: Load fills the
 * first two, the checkers rebuild the filter strings on every Display, and the print header reads
 * the filter text and the last layout name. Two filter dialects exist, chosen by pagetype
 * "Generic", and each has its own builder, control factory, tag separator and checker, which must
 * stay paired.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraPrintingLinks;
using DevExpress.XtraSplashScreen;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using DevExpress.XtraPrinting;

namespace SYRAREX.Winform
{
    public partial class frmPivotReport : Form
    {
        /// <summary>
        /// Second part of the Tag after the comma; "Generic" selects the generic builder, checker
        /// and search endpoint, and any other value selects the pivot-report path.
        /// </summary>
        public string pagetype = "";
        /// <summary>
        /// Filled during Load: it holds the stored-procedure name on the generic path, or an
        /// endpoint path relative to the backend URL on the other path, and is sent with every
        /// Display search.
        /// </summary>
        private string pageAPI = "";
        CommonFunctions commonFunctions = new CommonFunctions();
        /// <summary>
        /// Name of the layout format last loaded; it is printed in the page header and cleared
        /// whenever the Detail/Summary choice changes.
        /// </summary>
        private string layoutFileName;
        /// <summary>
        /// Hosts the filter popup built at Load; Load Filter reopens it and a successful Display
        /// search closes it.
        /// </summary>
        private DevExpress.XtraEditors.PopupContainerEdit popupContainerEdit = new DevExpress.XtraEditors.PopupContainerEdit();
        /// <summary>
        /// Replaced with a fresh instance each time several saved formats are listed, so it always
        /// points at the newest picker.
        /// </summary>
        private DevExpress.XtraEditors.PopupContainerEdit formatPopupContainerEdit = new DevExpress.XtraEditors.PopupContainerEdit();
        private DevExpress.XtraEditors.PopupContainerControl popupContainerControl = new DevExpress.XtraEditors.PopupContainerControl();
        private DevExpress.XtraEditors.PopupContainerControl formatpopupContainerControl = new DevExpress.XtraEditors.PopupContainerControl();
        /// <summary>
        /// First part of the Tag, sent as pPageID with every layout and data request.
        /// </summary>
        public int pageID;
        /// <summary>
        /// Condition text built by the checkers and sent as pWhereString; it is reset each time
        /// Display is pressed.
        /// </summary>
        string FilterCriteria = "";
        /// <summary>
        /// Readable version of the same filters, shown in lblFilter and in the printed header.
        /// </summary>
        string FilterText = "";


        public frmPivotReport()
        {
            InitializeComponent();

            // Initial size only; each popup is resized to its contents after the filter controls
            // are built.
            popupContainerControl.Size = new System.Drawing.Size(300, 200);
            formatpopupContainerControl.Size = new System.Drawing.Size(300, 200);
            // Wired here rather than in the designer; it keeps filter-area fields sorted by
            // caption whenever the user drags a field between areas.
            this.pivotGridControl1.FieldAreaChanged += new DevExpress.XtraPivotGrid.PivotFieldEventHandler(this.PivotGridControl1_FieldAreaChanged);
        }

        /// <summary>
        /// Converts a list of JObject rows into a DataTable whose column types are guessed only
        /// from the first row's token types; it is used for the data-type hint table and returns an
        /// empty table on null or empty input without a message.
        /// </summary>
        private DataTable ConvertJsonDataToDataTable(List<dynamic> jsonData)
        {
            if (jsonData == null || jsonData.Count == 0)
            {
                return new DataTable();
            }

            DataTable table = new DataTable();

            // Assuming jsonData is a list of dynamic objects
            var firstItem = jsonData.FirstOrDefault();
            if (firstItem != null)
            {
                var jObject = firstItem as JObject;
                if (jObject != null)
                {
                    // Create columns dynamically based on the first item's properties
                    foreach (var property in jObject.Properties())
                    {
                        Type columnType;

                        // Infer column type from JSON values
                        switch (property.Value.Type)
                        {
                            // A JSON integer in the first row makes the column int, so a later
                            // value outside the int range makes ToObject throw.
                            case JTokenType.Integer:
                                columnType = typeof(int);
                                break;
                            case JTokenType.Float:
                                columnType = typeof(decimal);
                                break;
                            case JTokenType.String:
                                columnType = typeof(string);
                                break;
                            case JTokenType.Boolean:
                                columnType = typeof(bool);
                                break;
                            case JTokenType.Date:
                                columnType = typeof(DateTime);
                                break;
                            // A null in the first row cannot reveal a type, so the column falls
                            // back to string.
                            case JTokenType.Null:
                                columnType = typeof(string);
                                break;
                            default:
                                columnType = typeof(string); // Default to string if type is unknown
                                break;
                        }

                        table.Columns.Add(property.Name, columnType);
                    }

                    // Add rows based on the JSON data
                    foreach (var item in jsonData)
                    {
                        DataRow row = table.NewRow();
                        // Items that are not JObject are skipped and add no row.
                        var jItem = item as JObject;
                        if (jItem != null)
                        {
                            // Columns come only from the first item, so every property of a later
                            // item must also exist in the first item, or the column indexer
                            // throws.
                            foreach (var property in jItem.Properties())
                            {
                                // JSON null becomes DBNull; other values are converted to the
                                // column's type, e.g. 3 into an int column or "3" into a string
                                // column.
                                row[property.Name] = property.Value.Type == JTokenType.Null ? DBNull.Value : property.Value.ToObject(table.Columns[property.Name].DataType);
                            }
                            table.Rows.Add(row);
                        }
                    }
                }
            }

            return table;
        }
        /// <summary>
        /// Same conversion as ConvertJsonDataToDataTable, but a column's type comes first from the
        /// dataTypeTable row whose ResultName matches the property name, ignoring case, and only
        /// otherwise from the JSON tokens; it shows a message when there are no records.
        /// </summary>
        private DataTable ConvertJsonDataToDataTableWithDataType(List<dynamic> jsonData, DataTable dataTypeTable)
        {
            if (jsonData == null || jsonData.Count == 0)
            {
                MessageBox.Show("No Records Found!");
                return new DataTable();
            }

            DataTable table = new DataTable();

            // Assuming jsonData is a list of dynamic objects
            var firstItem = jsonData.FirstOrDefault();
            if (firstItem != null)
            {
                var jObject = firstItem as JObject;
                if (jObject != null)
                {
                    // Create columns dynamically based on the first item's properties
                    foreach (var property in jObject.Properties())
                    {
                        // String stays the result whenever no rule below picks another type.
                        Type columnType = typeof(string);
                        if (dataTypeTable.Rows.Count > 0)
                        {
                            var matchingRow = dataTypeTable.AsEnumerable()
                                                    .FirstOrDefault(r => r["ResultName"].ToString().Equals(property.Name, StringComparison.OrdinalIgnoreCase));
                            if (matchingRow != null)
                            {
                                // A DBNull ResultType is not null, so it still reaches the switch
                                // and falls to the default string case.
                                object dtType = matchingRow["ResultType"];
                                if (dtType != null)
                                {
                                    // The cases match boxed int values only; 1 maps to int, 2 to
                                    // decimal, 3 to string, 4 to bool, 5 to DateTime. ResultType
                                    // holds int when ConvertJsonDataToDataTable built it from JSON
                                    // integers.
                                    switch (dtType)
                                    {
                                        case 1:
                                            columnType = typeof(int);
                                            break;
                                        case 2:
                                            columnType = typeof(decimal);
                                            break;
                                        case 3:
                                            columnType = typeof(string);
                                            break;
                                        case 4:
                                            columnType = typeof(bool);
                                            break;
                                        case 5:
                                            columnType = typeof(DateTime);
                                            break;
                                        default:
                                            columnType = typeof(string); // Default to string if type is unknown
                                            break;
                                    }
                                }
                            }
                            else
                            {

                                // Infer column type from JSON values
                                switch (property.Value.Type)
                                {
                                    case JTokenType.Integer:
                                        // The first row alone cannot tell an integer column from a
                                        // decimal one, so every row is scanned: Qty 5 in the first
                                        // row and Qty 2.5 in a later row gives a decimal column,
                                        // and 2.5 is not forced into int.
                                        columnType = jsonData.Any(item => (item as JObject)?[property.Name]?.Type == JTokenType.Float) ? typeof(decimal) : typeof(int);
                                        break;
                                    case JTokenType.Float:
                                        columnType = typeof(decimal);
                                        break;
                                    case JTokenType.String:
                                        columnType = typeof(string);
                                        break;
                                    case JTokenType.Boolean:
                                        columnType = typeof(bool);
                                        break;
                                    case JTokenType.Date:
                                        columnType = typeof(DateTime);
                                        break;
                                    case JTokenType.Null:
                                        columnType = typeof(string);
                                        break;
                                    default:
                                        columnType = typeof(string); // Default to string if type is unknown
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // Infer column type from JSON values
                            switch (property.Value.Type)
                            {
                                case JTokenType.Integer:
                                    // The same whole-list scan applies when the hint table has no
                                    // rows at all.
                                    columnType = jsonData.Any(item => (item as JObject)?[property.Name]?.Type == JTokenType.Float) ? typeof(decimal) : typeof(int);
                                    break;
                                case JTokenType.Float:
                                    columnType = typeof(decimal);
                                    break;
                                case JTokenType.String:
                                    columnType = typeof(string);
                                    break;
                                case JTokenType.Boolean:
                                    columnType = typeof(bool);
                                    break;
                                case JTokenType.Date:
                                    columnType = typeof(DateTime);
                                    break;
                                case JTokenType.Null:
                                    columnType = typeof(string);
                                    break;
                                default:
                                    columnType = typeof(string); // Default to string if type is unknown
                                    break;
                            }
                        }
                        table.Columns.Add(property.Name, columnType);
                    }

                    // Add rows based on the JSON data
                    foreach (var item in jsonData)
                    {
                        DataRow row = table.NewRow();
                        var jItem = item as JObject;
                        if (jItem != null)
                        {
                            foreach (var property in jItem.Properties())
                            {
                                // Values are converted to the column's type, so text such as "abc"
                                // in an int column throws here; for a search that ends in the
                                // message box of OnShowButtonClicked.
                                row[property.Name] = property.Value.Type == JTokenType.Null ? DBNull.Value : property.Value.ToObject(table.Columns[property.Name].DataType);
                            }
                            table.Rows.Add(row);
                        }
                    }
                }
            }

            return table;
        }

        /// <summary>
        /// Rebinds the Detail grid to a new table and makes every column read-only.
        /// </summary>
        private void BindDataToGridControl(DataTable table, DataTable dataTypeTable)  
        {
            // Clearing the columns first lets the grid create columns for the new table's schema
            // instead of keeping those of the previous search.
            gridView1.Columns.Clear();
            gridControl1.DataSource = table;
            gridView1.RefreshData();
            // Auto width is turned off so BestFitColumns sizes each column to its content and the
            // grid scrolls sideways.
            gridView1.OptionsView.ColumnAutoWidth = false;
            gridView1.BestFitColumns();
            gridView1.OptionsView.ShowFooter = true;

            // Runs after binding because the columns exist only once the data source is set.
            DisableEditing(gridView1);
        }

        /// <summary>
        /// Rebuilds the pivot fields from the table's columns, all starting in the filter area, so
        /// the user or a loaded layout decides which go to rows, columns and data.
        /// </summary>
        private void BindDataToPivotControlGeneric(DataTable jsonData)
        {
            // Old fields and grid columns are dropped even when the new table is empty, so an
            // empty result leaves both views without columns.
            pivotGridControl1.Fields.Clear();
            gridView1.Columns.Clear();
            if (jsonData == null || jsonData.Rows.Count == 0)
            {
                MessageBox.Show("No Records Found!");
                return;
            }

            foreach (DataColumn column in jsonData.Columns)
            {
                // Field name and caption both equal the column name, which is what saved pivot
                // layouts refer to when they are restored.
                var pivotField = new PivotGridField
                {
                    FieldName = column.ColumnName,
                    Caption = column.ColumnName,
                    Area = PivotArea.FilterArea,
                };

                // Set formatting based on data type
                pivotField.Options.AllowRunTimeSummaryChange = true;

                // Decimal columns (JSON floats or ResultType 2) show two decimals; 1234.5 displays
                // as 1,234.50 under a culture with comma grouping.
                if (column.DataType == typeof(float) || column.DataType == typeof(decimal) || column.DataType == typeof(double))
                {
                    pivotField.ValueFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
                    pivotField.ValueFormat.FormatString = "N2"; // Two decimal places
                    pivotField.CellFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
                    pivotField.CellFormat.FormatString = "N2";
                }
                // Int columns show no decimals, so 1234 displays as 1,234.
                if (column.DataType == typeof(int))
                {
                    pivotField.ValueFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
                    pivotField.ValueFormat.FormatString = "n0"; // No decimal places
                    pivotField.CellFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
                    pivotField.CellFormat.FormatString = "n0";
                }

                this.pivotGridControl1.Fields.Add(pivotField);
            }

            // Sorting before binding makes the filter area list fields alphabetically from the
            // first display.
            SortFilterFields();

            // The data source is set after the fields are added, so the pivot computes once with
            // the full field list.
            this.pivotGridControl1.DataSource = jsonData;
            this.pivotGridControl1.BestFit();
        }

        /// <summary>
        /// Re-sorts after each area change, so a field dropped back into the filter area takes its
        /// alphabetical place.
        /// </summary>
        private void PivotGridControl1_FieldAreaChanged(object sender, PivotFieldEventArgs e)
        {
            SortFilterFields();
        }

        /// <summary>
        /// Gives filter-area fields consecutive AreaIndex values in caption order and leaves fields
        /// in other areas alone; captions Zone, Amount, Date become Amount 0, Date 1, Zone 2.
        /// </summary>
        private void SortFilterFields()
        {
            // Get fields in the FilterArea and sort them alphabetically
            var filterAreaFields = pivotGridControl1.Fields
                .Cast<PivotGridField>()
                .Where(f => f.Area == PivotArea.FilterArea)
                .OrderBy(f => f.Caption)
                .ToList();

            // Reorder fields based on the sorted order
            for (int i = 0; i < filterAreaFields.Count; i++)
            {
                filterAreaFields[i].AreaIndex = i;
            }
        }

        /// <summary>
        /// True when the value's text parses as decimal under the current culture; null gives a
        /// null string and therefore false.
        /// </summary>
        private bool IsNumeric(object value)
        {
            return decimal.TryParse(value?.ToString(), out _);
        }

        /// <summary>
        /// Reads the Tag, asks the backend for the page's filter definition, builds the popup and
        /// opens it; any exception, including a malformed Tag, ends in a message box.
        /// </summary>
        private async void frmPivotReport_Load(object sender, EventArgs e)
        {
            try
            {
                // The Tag must read "pageID,pagetype", e.g. "12,Generic"; without the comma part
                // the index throws and the catch below reports it.
                string[] tagValues = this.Tag.ToString().Split(',');
                pageID = Convert.ToInt32(tagValues[0]);
                pagetype = tagValues[1];
                Dictionary<string, object> keyValuePairs = new Dictionary<string, object>();
                keyValuePairs.Add("pPageID", pageID);
                keyValuePairs.Add("pLoggedInUserID", Properties.Settings.Default.UserID);

                string url = "";
                // On the generic path the filters arrive as a JArray inside the first record, and
                // the procedure name arrives in SPName.
                if (pagetype == "Generic")
                {
                    keyValuePairs.Add("pFactoryID", Properties.Settings.Default.FactoryID);
                    url = Config.Configuration["ApiSettings:BackEndApiUrl"] + "api/GenericSearchRegister/GetSearchPageDictionary";

                    var data = await commonFunctions.GetDataFromApi(url, keyValuePairs);
                    // Returning here leaves the popup unbuilt and unshown, and no Detail/Summary
                    // choice is set.
                    if (data == null || data.Count() == 0)
                    {                       
                        return;
                    }

                   

                    // Only the first record is read; its Filters and SPName properties feed the
                    // popup and the search.
                    var record = data[0];
                    bool filterAvailable = false;
                    JArray filters = new JArray();
                    foreach (var item in record)
                    {
                        if (item.Name == "Filters")
                        {
                            filters = item.Value;
                        }

                        if (item.Name == "SPName")
                        {
                            pageAPI = item.Value.ToString();
                        }
                    }

                    // When filterAvailable stays false, the popup is still built and holds only
                    // the Display button.
                    if (filters != null && filters.Count() > 0)
                    {
                        filterAvailable = true;
                    }

                    popupContainerControl.Visible = true;
                    await CreateDynamicControlsGeneric(popupContainerControl, filters, filterAvailable);
                }
                else
                {
                    // On the non-generic path each returned record is one filter row; a PageAPI
                    // value and a FilterName property on any record decide the endpoint and
                    // whether filter controls are made.
                    keyValuePairs.Add("pFactoryID", 1);
                    url = Config.Configuration["ApiSettings:BackEndApiUrl"] + "api/Common/GetPivotReportDetails";
                    var data = await commonFunctions.GetDataFromApi(url, keyValuePairs);
                    if (data == null || data.Count() == 0)
                    {
                        return;
                    }

                    var record = data[0];
                    bool filterAvailable = false;
                    foreach (var item in record)
                    {
                        if (item.Name == "PageAPI")
                        {
                            // A later record's PageAPI overwrites an earlier one, so the last
                            // record's value wins.
                            pageAPI = item.Value.ToString();
                        }

                        if (item.Name == "FilterName")
                        {
                            // The presence of the property, not its value, switches the filter
                            // controls on.
                            filterAvailable = true;
                        }
                    }

                    popupContainerControl.Visible = true;
                    // All records are passed because each one describes one filter control.
                    await CreateDynamicControls(popupContainerControl, data, filterAvailable);


                }



                // Hooks the built popup to the edit and places the edit at the screen's top right
                // before opening it.
                popupContainerEdit.Properties.PopupControl = popupContainerControl;
                popupContainerEdit.Location = new System.Drawing.Point(10, 10); 
                popupContainerEdit.Width = 150;
                // Added to the form itself rather than the button panel; CenterControlsInPopup
                // then moves it.
                this.Controls.Add(popupContainerEdit);
                this.CenterControlsInPopup(popupContainerEdit);
                this.popupContainerEdit.ShowPopup();
                // Setting Detail last raises radioGrp_EditValueChanged, which shows the grid and
                // hides the pivot; the grid has no data yet, so no layout is loaded for it.
                radioGrp.EditValue = "Detail";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// Asks for a format name, serialises the layout of whichever view is active, and posts it
        /// with id 0 as an insert-or-update.
        /// </summary>
        private async void btnSaveLayout_Click(object sender, EventArgs e)
        {
            try
            {
                string formatName = DevExpress.XtraEditors.XtraInputBox.Show("Enter Format Name:", "Format", "");
                // Cancel and empty input both stop here, before any wait form appears.
                if (string.IsNullOrEmpty(formatName))
                {
                    MessageBox.Show("Value Not Entered");
                    return;
                }

                // Avoids opening a second wait form when one is already showing; the finally block
                // closes it on every path.
                if (SplashScreenManager.Default == null || !SplashScreenManager.Default.IsSplashFormVisible)
                {
                    SplashScreenManager.ShowForm(typeof(WaitForm1));
                    SplashScreenManager.Default.SetWaitFormDescription("Saving...");
                }

                MemoryStream stream = new MemoryStream();

                // Index 1 is Summary, so the pivot layout is saved; Detail saves the grid view's
                // layout.
                if (radioGrp.SelectedIndex == 1)
                {
                    pivotGridControl1.SaveLayoutToStream(stream);
                }
                else
                {
                    gridView1.SaveLayoutToStream(stream);
                }

                // Saving leaves the position at the end of the stream, and reading from there
                // would give an empty string, so the stream is rewound first.
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                string text = new StreamReader(stream).ReadToEnd();

                Dictionary<string, object> keyValuePairs = new Dictionary<string, object>();
                keyValuePairs.Add("pFactoryID", 1);
                keyValuePairs.Add("pPageID", pageID);
                keyValuePairs.Add("pLoggedInUserID", Properties.Settings.Default.UserID);
                // Always 0 here; the request also carries page, user, format name and control
                // type.
                keyValuePairs.Add("pGridLayoutID", 0);
                keyValuePairs.Add("pFormatName", formatName);
                keyValuePairs.Add("pGridLayoutSetup", text);
                // The control type keeps grid and pivot layouts apart, so one format name can be
                // saved once for each view.
                if (radioGrp.SelectedIndex == 1)
                {
                    keyValuePairs.Add("pControlType", "pivot");
                }
                else
                {
                    keyValuePairs.Add("pControlType", "grid");
                }

                string url = Config.Configuration["ApiSettings:BackEndApiUrl"] + "api/Common/InsertOrUpdateGridLayout";
                await commonFunctions.PostDataToApi(url, keyValuePairs);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (SplashScreenManager.Default != null && SplashScreenManager.Default.IsSplashFormVisible)
                {
                    SplashScreenManager.CloseForm();
                }
            }
        }

        /// <summary>
        /// Fetches a saved layout by name for the active view and restores it; the backend text
        /// "False" means there is no layout, and the current one stays as it is.
        /// </summary>
        private async Task LoadFormat(string formatName)
        {
            try
            {
                Dictionary<string, object> keyValuePairs = new Dictionary<string, object>();
                keyValuePairs.Add("pFactoryID", 1);
                keyValuePairs.Add("pPageID", pageID);
                keyValuePairs.Add("pLoggedInUserID", Properties.Settings.Default.UserID);
                keyValuePairs.Add("pFormatName", formatName);
                keyValuePairs.Add("pControlType", radioGrp.SelectedIndex == 1 ? "pivot" : "grid");
                string url = Config.Configuration["ApiSettings:BackEndApiUrl"] + "api/Common/GetGridLayout";
                var data = await commonFunctions.GetXmlDataFromApi(url, keyValuePairs);
                if (data == "False")
                {
                    return;
                }

                // The layout text is encoded as UTF-8 bytes so the control can read it as a
                // stream.
                MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(data));

                // The radio index is read again at restore time and matches the control type sent
                // in the request above.
                if (radioGrp.SelectedIndex == 1)
                {
                    pivotGridControl1.RestoreLayoutFromStream(stream);
                }
                else
                {
                    gridView1.RestoreLayoutFromStream(stream);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Lists the saved formats for the page and the active view: none does nothing, one is
        /// loaded at once, and several open a picker.
        /// </summary>
        private async Task LoadFormatData()
        {
            Dictionary<string, object> keyValuePairs = new Dictionary<string, object>();
            keyValuePairs.Add("pPageID", pageID);
            keyValuePairs.Add("pLoggedInUserID", Properties.Settings.Default.UserID);
            keyValuePairs.Add("pFactoryID", 1);
            if (radioGrp.SelectedIndex == 1)
            {
                keyValuePairs.Add("pControlType", "pivot");
            }
            else
            {
                keyValuePairs.Add("pControlType", "grid");
            }
            string url = Config.Configuration["ApiSettings:BackEndApiUrl"] + "api/Common/GetGridLayoutFormatList";
            var data = await commonFunctions.GetDataFromApi(url, keyValuePairs);
            if (data == null || data.Count() == 0)
            {
                return;
            }

            string formatName = "";
            // With a single format, its FormatName is read and also stored for the print header.
            if (data.Count == 1)
            {
                foreach (var record in data)
                {
                    foreach (var item in record)
                    {
                        if (item.Name == "FormatName")
                        {
                            formatName = item.Value;
                        }
                    }
                }
                layoutFileName = formatName;
                await LoadFormat(formatName);
            }
            else
            {
                // The picker sets layoutFileName itself when the user clicks a row.
                await LoadFormatPopup(data);
            }
        }

        /// <summary>
        /// Wraps LoadFormatData in a wait form; when several formats exist, the picker opens and
        /// the wait form closes in finally before a row is chosen.
        /// </summary>
        private async void btnLoad_Click(object sender, EventArgs e)
        {
            try
            {
                if (SplashScreenManager.Default == null || !SplashScreenManager.Default.IsSplashFormVisible)
                {
                    SplashScreenManager.ShowForm(typeof(WaitForm1));
                    SplashScreenManager.Default.SetWaitFormDescription("Loading...");
                }

                await LoadFormatData();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (SplashScreenManager.Default != null && SplashScreenManager.Default.IsSplashFormVisible)
                {
                    SplashScreenManager.CloseForm();

                }
            }
        }

        /// <summary>
        /// Builds a picker that lists the format records in a grid inside a popup; clicking a row
        /// loads that format, and the context menu deletes one.
        /// </summary>
        private async Task LoadFormatPopup(List<dynamic> data)
        {
            GridView gridView2;
            try
            {
                // The controls are copied to a list first because disposing a control removes it
                // from the collection being walked.
                foreach (Control control in this.formatpopupContainerControl.Controls.Cast<Control>().ToList())
                {
                    control.Dispose();
                }
                this.formatpopupContainerControl.Controls.Clear();

                LayoutControl layoutControl = new LayoutControl
                {
                    Dock = DockStyle.Fill
                };

                formatpopupContainerControl.Controls.Add(layoutControl);

                // Create and configure the GridControl
                GridControl gridControl = new GridControl
                {
                    Dock = DockStyle.Fill,
                    DataSource = data
                };
                gridView2 = new GridView();
                gridControl.MainView = gridView2;

                // Configure GridView
                gridView2.OptionsView.ColumnAutoWidth = false;
                gridView2.OptionsView.ShowFooter = true;
                gridView2.BestFitColumns();

                // Set the FormatName column as read-only
                if (gridView2.Columns.Count > 0)
                {
                    // Column 0 is read as the format name on row click, so the first column of the
                    // format records must hold that name.
                    gridView2.Columns[0].OptionsColumn.AllowEdit = false;
                }
                // The whole view is read-only, so a click only selects a row.
                gridView2.OptionsBehavior.Editable = false;
                gridView2.OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;
                // A row click both loads the format and closes the popup.
                gridView2.RowClick += GridView2_RowClick;
                gridView2.GroupPanelText = "More than one format found, Please select one";
                gridView2.OptionsSelection.MultiSelect = true;

                // Add GridControl to LayoutControl
                layoutControl.AddItem("", gridControl).TextVisible = false;

                // Initialize and configure the PopupContainerEdit
                formatPopupContainerEdit = new PopupContainerEdit();
                // The same container control is reused; only the edit that hosts it is new.
                formatPopupContainerEdit.Properties.PopupControl = formatpopupContainerControl;
                formatPopupContainerEdit.Width = 200;
                formatPopupContainerEdit.Name = "dynamicpopup";

                // Context Menu Strip for deleting rows
                ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
                var deleteMenuItem = new ToolStripMenuItem("Delete Format");
                deleteMenuItem.Click += async (s, e) =>
                {
                    // Deletes only when a data row is focused; group rows and the new-item row
                    // have negative handles.
                    int rowHandle = gridView2.FocusedRowHandle;
                    if (rowHandle >= 0)
                    {
                        if (MessageBox.Show("Are you sure you want to delete this Format?", "Confirm Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                        {
                            dynamic row = gridView2.GetRow(rowHandle);
                            // Read by property name here, while the row click reads column 0; both
                            // must be the format name.
                            string formatName = row.FormatName;
                            Dictionary<string, object> keyValuePairs = new Dictionary<string, object>();
                            keyValuePairs.Add("pFactoryID", 1);
                            keyValuePairs.Add("pPageID", pageID);
                            keyValuePairs.Add("pLoggedInUserID", Properties.Settings.Default.UserID);
                            keyValuePairs.Add("pFormatName", formatName);
                            if (radioGrp.SelectedIndex == 1)
                            {
                                keyValuePairs.Add("pControlType", "pivot");
                            }
                            else
                            {
                                keyValuePairs.Add("pControlType", "grid");
                            }

                            string url = Config.Configuration["ApiSettings:BackEndApiUrl"] + "api/Common/DeleteGridLayout";
                            // The row leaves the view only after the post returns.
                            await commonFunctions.PostDataToApi(url, keyValuePairs);

                            gridView2.DeleteRow(rowHandle);
                        }
                    }
                };
                contextMenuStrip.Items.Add(deleteMenuItem);
                gridControl.ContextMenuStrip = contextMenuStrip;

                // Display the dynamic popup
                this.Controls.RemoveByKey(formatPopupContainerEdit.Name);
                this.Controls.Add(formatPopupContainerEdit);
                this.CenterControlsInPopup(formatPopupContainerEdit);
                this.formatPopupContainerEdit.ShowPopup();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Loads the clicked format and closes the picker.
        /// </summary>
        private async void GridView2_RowClick(object sender, DevExpress.XtraGrid.Views.Grid.RowClickEventArgs e)
        {
            var view = sender as GridView;
            if (view != null)
            {
                // Uses the focused row, which the click has already moved to the clicked row.
                int rowHandle = view.FocusedRowHandle;
                if (rowHandle >= 0)
                {
                    var row = view.GetRow(rowHandle);
                    // Indexes the row by the first column's field name; for a record whose first
                    // column is FormatName this yields the format's name.
                    var fieldValue = row == null ? null : ((dynamic)row)[view.Columns[0].FieldName];
                    string formatName = fieldValue?.ToString();
                    layoutFileName = formatName;
                    await LoadFormat(formatName);
                    formatPopupContainerEdit.ClosePopup();
                }
            }
        }

        /// <summary>
        /// Returns a pivot layout as XML text, rewinding the stream before reading it.
        /// </summary>
        static string SavePivotGridLayoutToXml(PivotGridControl pivotGridControl)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                pivotGridControl.SaveLayoutToStream(stream);
                stream.Position = 0;
                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Turns XML into JSON text with Json.NET; malformed XML makes LoadXml throw.
        /// </summary>
        static string ConvertXmlToJson(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            string json = JsonConvert.SerializeXmlNode(doc);
            return json;
        }
        /// <summary>
        /// Builds the non-generic filter editors: one per record, stacked in a layout with titles
        /// on top, then a Display button, and sizes the popup to fit.
        /// </summary>
        public async Task CreateDynamicControls(DevExpress.XtraEditors.PopupContainerControl popupContainer, List<dynamic> jsonData, bool filterAvailable)
        {

            XtraScrollableControl scrollable = new XtraScrollableControl();
            scrollable.Dock = DockStyle.Fill;

            // Clearing lets a later call replace the earlier layout instead of stacking a second
            // one.
            popupContainer.Controls.Clear();

            popupContainer.Controls.Add(scrollable);
            // Empty input leaves only an empty scroll area and no Display button.
            if (jsonData == null || jsonData.Count == 0)
            {
                return;
            }

            LayoutControl layout = new LayoutControl();
            layout.Dock = DockStyle.Fill;
            scrollable.Controls.Add(layout);

            LayoutControlGroup root = new LayoutControlGroup();
            layout.Root = root;
            layout.Root.Text = "Filter";

            if (filterAvailable)
            {
                foreach (dynamic item in jsonData)
                {
                    string fieldname = "";
                    int cType = 0;
                    string dataSource = "";
                    string watermark = "";
                    bool isMandatory = false;
                    // Each record is a set of name/value pairs; unknown names are ignored, and
                    // missing ones keep the defaults above.
                    foreach (var record in item)
                    {
                        if (record.Name == "FilterName")
                        {
                            fieldname = record.Value;
                        }
                        if (record.Name == "ControlType")
                        {
                            // Dynamic assignment needs ControlType convertible to int and
                            // IsMandatory convertible to bool, or it throws.
                            cType = record.Value;
                        }
                        if (record.Name == "DataSource")
                        {
                            dataSource = record.Value;
                        }
                        if (record.Name == "WaterMark")
                        {
                            watermark = record.Value;
                        }
                        if (record.Name == "IsMandatory")
                        {
                            isMandatory = record.Value;
                        }
                    }
                    // Throws for an unknown control type, which stops the rest of the build and
                    // reaches the message box in the Load handler.
                    Control control = await CreateControl(cType, dataSource);
                    if (control != null)
                    {
                        // Spaces are removed, so "Order Date" becomes ctrlOrderDate.
                        control.Name = "ctrl" + fieldname.Replace(" ", "");
                        // '$'-joined tag read by CheckControlsData: part 0 (watermark) is the
                        // column written into the criteria, part 1 is "True" or "False" for
                        // mandatory, part 2 is the label text, and part 3 is the control type,
                        // e.g. "A.Qty$True$Quantity$1".
                        control.Tag = $"{watermark}${isMandatory}${fieldname}${cType}";
                        var layoutItem = layout.AddItem("", control);
                        layoutItem.Text = fieldname;
                        layoutItem.TextLocation = DevExpress.Utils.Locations.Top;
                        layoutItem.TextVisible = true;
                        // The minimum size keeps each editor 300 wide, and that width drives the
                        // popup's preferred width below.
                        control.MinimumSize = new System.Drawing.Size(300, 28);
                        layoutItem.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 4, 12);
                    }
                }
            }

            // Add Show button
            SimpleButton btnShow = new SimpleButton
            {
                Text = "Display",
                Width = 90,
                Name = "btnSearch"
            };
            // Both builders wire Display to the same search handler, which picks the checker by
            // pagetype.
            btnShow.Click += (s, e) => OnShowButtonClicked();
            layout.AddItem("", btnShow).TextVisible = false;

            // The layout is performed before measuring so the preferred size includes every added
            // item.
            layout.PerformLayout();

            // Calculate optimal size
            Size preferredSize = layout.GetPreferredSize(Size.Empty);

            // Calculate optimal size
            int optimalWidth = preferredSize.Width;
            int optimalHeight = preferredSize.Height;

            // Add some padding
            optimalWidth += 40;
            // Forty units of padding are added each way, so a preferred 340 x 500 becomes 380 x
            // 540.
            optimalHeight += 40;

            // Get the screen working area
            int maxWidth = Screen.PrimaryScreen.WorkingArea.Width - 100;
            // On a 1920 x 1040 working area the caps are 1820 x 940, so 380 x 540 is kept, and
            // taller content is clipped to the cap and scrolls.
            int maxHeight = Screen.PrimaryScreen.WorkingArea.Height - 100;

            // Set the size of the popup container
            popupContainer.Width = Math.Min(optimalWidth, maxWidth);
            popupContainer.Height = Math.Min(optimalHeight, maxHeight);



            // Scrolling is enabled after sizing, so content taller than the capped height can
            // still be reached.
            scrollable.AutoScroll = true;
            scrollable.HorizontalScroll.Enabled = true;
            scrollable.VerticalScroll.Enabled = true;
        }
        /// <summary>
        /// Makes the editor for a non-generic filter type: 2 is a searchable lookup loaded from the
        /// backend, 1 a text box, 3 to 5 a date edit, and any other type throws.
        /// </summary>
        private async Task<Control> CreateControl(int cType, string dataSource)
        {
            switch (cType)
            {
                case 2:

                    // Lookup rows are fetched per control, so a page with several lookups makes
                    // one request for each while the popup is built.
                    Dictionary<string, object> keyValuePairs = new Dictionary<string, object>
                    {
                      { "pFactoryID", Properties.Settings.Default.FactoryID },
                      { "pDataSource", dataSource },
                      { "pCondition", "" },
                      { "pLoggedInUserID", Properties.Settings.Default.UserID }
                    };

                    string url = Config.Configuration["ApiSettings:BackEndApiUrl"] + "api/GenericSearchRegister/GetDropDownDataDictionary";
                    var data = await commonFunctions.GetDataFromApi(url, keyValuePairs);

                    var comboBox = new DevExpress.XtraEditors.SearchLookUpEdit();
                    // The data rows need ID and Name members; EditValue becomes the ID used in the
                    // criteria, and Text the Name used in the filter label.
                    comboBox.Properties.ValueMember = "ID";
                    comboBox.Properties.DisplayMember = "Name";
                    comboBox.Properties.DataSource = data;
                    comboBox.Properties.NullText = null;
                    return comboBox;
                case 1: // textBox
                    return new DevExpress.XtraEditors.TextEdit();
                case 3:
                case 4: // date
                case 5: // date
                    var dateTimePicker = new DevExpress.XtraEditors.DateEdit();
                    // Mask and formats share dd-MMM-yyyy, the same pattern the checkers write into
                    // the criteria.
                    dateTimePicker.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.DateTime;
                    dateTimePicker.Properties.Mask.EditMask = "dd-MMM-yyyy";
                    dateTimePicker.Properties.DisplayFormat.FormatString = "dd-MMM-yyyy";
                    dateTimePicker.Properties.EditFormat.FormatString = "dd-MMM-yyyy";
                    return dateTimePicker;
                default:
                    throw new Exception($"Unknown control type: {cType}");
            }
        }
        /// <summary>
        /// Generic-path builder: reads typed properties from each JObject filter, keeps hidden
        /// filters in the layout, and writes a comma-joined tag for CheckControlsDataGeneric.
        /// </summary>
        public async Task CreateDynamicControlsGeneric(DevExpress.XtraEditors.PopupContainerControl popupContainer, JArray jsonData, bool filterAvailable)
        {

            XtraScrollableControl scrollable = new XtraScrollableControl();
            scrollable.Dock = DockStyle.Fill;

            popupContainer.Controls.Clear();

            popupContainer.Controls.Add(scrollable);

            LayoutControl layout = new LayoutControl();
            layout.Dock = DockStyle.Fill;
            scrollable.Controls.Add(layout);

            LayoutControlGroup root = new LayoutControlGroup();
            layout.Root = root;
            layout.Root.Text = "Filter";

            if (filterAvailable)
            {
                // Reached only when filters exist, so the Display button is still added when the
                // page has none.
                if (jsonData == null || jsonData.Count == 0)
                {
                    return;
                }

                foreach (var item in jsonData)
                {
                    string fieldname = item["FilterColumnName"]?.ToString();
                    // A missing property gives a null token, which converts to 0;
                    // CreateFilterControl then returns null and the filter is skipped. A missing
                    // IsMandatory or IsVisible likewise gives false.
                    int cType = Convert.ToInt32(item["ControlType"]);
                    string dataSource = item["DataSource"]?.ToString();
                    string watermark = item["WaterMark"]?.ToString();
                    bool isMandatory = Convert.ToBoolean(item["IsMandatory"]);
                    bool isVisible = Convert.ToBoolean(item["IsVisible"]);
                    // Unknown types return null and are skipped without an error.
                    Control control = await CreateFilterControl(cType, dataSource);
                    if (control != null)
                    {
                        control.Visible = isVisible;
                        // FilterColumnName must be present, because a null name makes Replace
                        // throw.
                        control.Name = "ctrl" + fieldname.Replace(" ", "");
                        // Comma-joined tag: part 0 (watermark) is the label, part 1 mandatory,
                        // part 2 the column written into the criteria, part 3 the control type,
                        // e.g. "Factory,False,A.FactoryID,2". A comma inside the watermark would
                        // shift every later part.
                        control.Tag = $"{watermark},{isMandatory},{fieldname},{cType}";
                        var layoutItem = layout.AddItem("", control);
                        layoutItem.Text = watermark;
                        layoutItem.TextLocation = DevExpress.Utils.Locations.Top;
                        layoutItem.TextVisible = isVisible;
                        // Hidden items stay in layout.Controls, so the checker still reads their
                        // tags; that is how the A.FactoryID, A.SubDivisionID and X.UserID
                        // conditions are added from settings without a visible editor.
                        if (isVisible == false)
                        {
                            layoutItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                        }
                        control.MinimumSize = new System.Drawing.Size(200, 20);
                        layoutItem.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 2, 2);
                    }
                }
            }

            // Add Show button
            SimpleButton btnShow = new SimpleButton
            {
                Text = "Display",
                Width = 90,
                Name = "btnSearch"
            };
            btnShow.Click += (s, e) => OnShowButtonClicked();
            // Unlike the other builder, this item's empty caption area is left visible.
            layout.AddItem("", btnShow);
            // Best fit runs before measuring, so the preferred size reflects the fitted items.
            layout.BestFit();

            layout.PerformLayout();

            // Calculate optimal size
            Size preferredSize = layout.GetPreferredSize(Size.Empty);

            // Calculate optimal size
            int optimalWidth = preferredSize.Width;
            int optimalHeight = preferredSize.Height;

            // Add some padding
            optimalWidth += 40;
            optimalHeight += 40;

            // Get the screen working area
#pragma warning disable CA1416 // Validate platform compatibility
            int maxWidth = Screen.PrimaryScreen.WorkingArea.Width - 100;
#pragma warning restore CA1416 // Validate platform compatibility
#pragma warning disable CA1416 // Validate platform compatibility
            int maxHeight = Screen.PrimaryScreen.WorkingArea.Height - 100;
#pragma warning restore CA1416 // Validate platform compatibility

            // Set the size of the popup container
            popupContainer.Width = Math.Min(optimalWidth, maxWidth);
            popupContainer.Height = Math.Min(optimalHeight, maxHeight);
            scrollable.AutoScroll = true;
            scrollable.HorizontalScroll.Enabled = true;
            scrollable.VerticalScroll.Enabled = true;
        }
        /// <summary>
        /// Generic factory: 2 is a lookup, 1 a text box, and 16 to 18 a date edit; other types
        /// return null so the builder skips them.
        /// </summary>
        private async Task<Control> CreateFilterControl(int cType, string dataSource)
        {
            switch (cType)
            {
                case 2:
                    Dictionary<string, object> keyValuePairs = new Dictionary<string, object>
                    {
                      { "pFactoryID", Properties.Settings.Default.FactoryID },
                      { "pDataSource", dataSource },
                      { "pCondition", "" },
                      { "pLoggedInUserID", Properties.Settings.Default.UserID }
                    };
                    string url = Config.Configuration["ApiSettings:BackEndApiUrl"] + "api/GenericSearchRegister/GetDropDownDataDictionary";
                    var data = await commonFunctions.GetDataFromApi(url, keyValuePairs);

                    var comboBox = new DevExpress.XtraEditors.SearchLookUpEdit();
                    comboBox.Properties.ValueMember = "ID";
                    comboBox.Properties.DisplayMember = "Name";
                    comboBox.Properties.DataSource = data;
                    comboBox.Properties.NullText = null;
                    return comboBox;
                case 1: // textBox
                    return new DevExpress.XtraEditors.TextEdit();
                case 16:
                case 17:
                case 18:
                    var dateTimePicker = new DevExpress.XtraEditors.DateEdit();
                    dateTimePicker.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.DateTime;
                    dateTimePicker.Properties.Mask.EditMask = "dd-MMM-yyyy";
                    dateTimePicker.Properties.DisplayFormat.FormatString = "dd-MMM-yyyy";
                    dateTimePicker.Properties.EditFormat.FormatString = "dd-MMM-yyyy";
                    return dateTimePicker;
                default:
                    return null;
            }
        }


        /// <summary>
        /// Places the popup edit near the top right of the primary screen's working area, stacks
        /// any visible child controls centred on the widest one, then shows the edit.
        /// </summary>
        public void CenterControlsInPopup(DevExpress.XtraEditors.PopupContainerEdit popupContainer)
        {
            int maxWidth = 0;
            int totalHeight = 0;

            // Calculate the maximum width and total height of the controls inside the popup container
#pragma warning disable CA1416 // Validate platform compatibility
            foreach (Control control in popupContainer.Controls)
#pragma warning restore CA1416 // Validate platform compatibility
            {
                if (control.Visible)
                {
                    maxWidth = Math.Max(maxWidth, control.Width);
                    totalHeight += control.Height + control.Margin.Vertical;
                }
            }
            Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
            int marginfromRight = 10;
            int marginfromTop = 10;
            // With a working width of 1920 and an edit width of 150, x is 1760 and y is 10.
            int x = (workingArea.Width - popupContainer.Width) - marginfromRight;
            int y = (marginfromTop);

            popupContainer.Location = new System.Drawing.Point(x, y);
            // Center each control inside the popup container
            int currentY = 0;
#pragma warning disable CA1416 // Validate platform compatibility
            foreach (Control control in popupContainer.Controls)
#pragma warning restore CA1416 // Validate platform compatibility
            {
                if (control.Visible)
                {
                    // Children of widths 150 and 100 get x offsets 0 and 25, each placed below the
                    // one before it plus its vertical margin.
                    control.Location = new System.Drawing.Point(
                        (maxWidth - control.Width) / 2,
                        currentY);
                    currentY += control.Height + control.Margin.Vertical;
                }

            }

            popupContainer.Show();
        }

        /// <summary>
        /// Reads the non-generic popup: finds the scroll area, then its layout, then every tagged
        /// control, and appends a condition and a label for each filled one; it returns false at
        /// the first empty mandatory control.
        /// </summary>
        public bool CheckControlsData(DevExpress.XtraEditors.PopupContainerControl popupContainer)
        {
            // Starting with a space means the result reads " " followed by " AND col= 'v'" for
            // each filled control, so the criteria begin with " AND".
            FilterCriteria = " ";
            FilterText = "";
            // This placeholder remains when no scroll area exists, leaving nothing to check, and
            // the method then returns true.
            XtraScrollableControl scroll = new XtraScrollableControl();
#pragma warning disable CA1416 // Validate platform compatibility
            foreach (var cl in popupContainer.Controls)
#pragma warning restore CA1416 // Validate platform compatibility
            {
                if (cl is XtraScrollableControl)
                {
                    scroll = cl as XtraScrollableControl;
                }
            }

            LayoutControl layout = new LayoutControl();
#pragma warning disable CA1416 // Validate platform compatibility
            foreach (var cl in scroll.Controls)
#pragma warning restore CA1416 // Validate platform compatibility
            {
                if (cl is LayoutControl)
                {
                    layout = cl as LayoutControl;
                }
            }

#pragma warning disable CA1416 // Validate platform compatibility
            foreach (Control ctrl in layout.Controls)
#pragma warning restore CA1416 // Validate platform compatibility
            {
                Boolean isfilled = false;
                if (ctrl.Tag != null)
                {
                    // Split on '$' to match the tag written by CreateDynamicControls.
                    string[] tagValues = ctrl.Tag.ToString().Split(new string[] { "$" }, System.StringSplitOptions.None);


                    // Lookup and date edits are tested before TextEdit because both derive from
                    // TextEdit in DevExpress and would otherwise fall into the text branch.
                    if (ctrl is DevExpress.XtraEditors.SearchLookUpEdit lookupctrl && lookupctrl.EditValue != null)
                    {
                        // Single quotes in the value are doubled; with watermark A.Zone, value 3,
                        // label Zone and shown text North, this adds " AND A.Zone= '3'" and " |
                        // Zone = North".
                        FilterCriteria = FilterCriteria + " AND " + tagValues[0] + "= '" + Convert.ToString(lookupctrl.EditValue).Replace("'", "''") + "'";
                        FilterText = FilterText + " | " + tagValues[2] + " = " + lookupctrl.Text;
                        isfilled = true;
                    }
                    else if (ctrl is DevExpress.XtraEditors.DateEdit dtctrl && dtctrl.EditValue != null)
                    {
                        // Type 4 gives >= and a From label, type 5 gives <= and a To label, and
                        // any other date type gives an equality.
                        if (tagValues[3] == "4") //Greater than or equal
                        {
                            FilterCriteria = FilterCriteria + " AND " + tagValues[0] + ">= '" + dtctrl.DateTime.ToString("dd-MMM-yyyy") + "'";
                            FilterText = FilterText + " | " + tagValues[2] + " From : " + dtctrl.DateTime.ToString("dd-MMM-yyyy");

                        }
                        else if (tagValues[3] == "5") //Less than or equal
                        {
                            FilterCriteria = FilterCriteria + " AND " + tagValues[0] + "<= '" + dtctrl.DateTime.ToString("dd-MMM-yyyy") + "'";
                            FilterText = FilterText + " | " + tagValues[2] + " To : " + dtctrl.DateTime.ToString("dd-MMM-yyyy");

                        }
                        else
                        {
                            FilterCriteria = FilterCriteria + " AND " + tagValues[0] + "= '" + dtctrl.DateTime.ToString("dd-MMM-yyyy") + "'";
                            FilterText = FilterText + " | " + tagValues[2] + " = " + dtctrl.DateTime.ToString("dd-MMM-yyyy");
                        }

                        isfilled = true;
                    }
                    else if (ctrl is DevExpress.XtraEditors.TextEdit textctrl && !string.IsNullOrWhiteSpace(textctrl.Text))
                    {
                        FilterCriteria = FilterCriteria + " AND " + tagValues[0] + "= '" + textctrl.Text.Replace("'", "''") + "'";
                        FilterText = FilterText + " | " + tagValues[2] + " = " + textctrl.Text;
                        isfilled = true;
                    }

                    // The mandatory flag is compared with "True", the text a bool produces when it
                    // is written into the tag.
                    if (!isfilled & tagValues[1] == "True")
                    {
                        MessageBox.Show("Select " + tagValues[2]);
                        return false;
                    }
                }
            }

            // The label changes only when every mandatory filter is filled.
            lblFilter.Text = FilterText;
            return true;
        }
        /// <summary>
        /// Generic counterpart: splits on ',', adds fixed conditions from settings for three known
        /// column names, and ends each condition with " AND " instead of starting with it.
        /// </summary>
        public bool CheckControlsDataGeneric(DevExpress.XtraEditors.PopupContainerControl popupContainer)
        {
            FilterCriteria = " ";
            FilterText = "";
            XtraScrollableControl scroll = new XtraScrollableControl();
#pragma warning disable CA1416 // Validate platform compatibility
            foreach (var cl in popupContainer.Controls)
#pragma warning restore CA1416 // Validate platform compatibility
            {
                if (cl is XtraScrollableControl)
                {
                    scroll = cl as XtraScrollableControl;
                }
            }

            LayoutControl layout = new LayoutControl();
#pragma warning disable CA1416 // Validate platform compatibility
            foreach (var cl in scroll.Controls)
#pragma warning restore CA1416 // Validate platform compatibility
            {
                if (cl is LayoutControl)
                {
                    layout = cl as LayoutControl;
                }
            }

#pragma warning disable CA1416 // Validate platform compatibility
            foreach (Control ctrl in layout.Controls)
#pragma warning restore CA1416 // Validate platform compatibility
            {
                Boolean isfilled = false;
                if (ctrl.Tag != null)
                {

                    string[] tagValues = ctrl.Tag.ToString().Split(new string[] { "," }, System.StringSplitOptions.None);


                    // These conditions fire from the tag alone, whether the control is filled or
                    // hidden; part 2 A.FactoryID with FactoryID 5 in settings adds "A.FactoryID  =
                    // 5 AND ", and a filled control with that tag adds its own condition as well.
                    if (tagValues[2] == "A.FactoryID")
                    {
                        FilterCriteria = FilterCriteria + "A.FactoryID  = " + Properties.Settings.Default.FactoryID.ToString() + " AND ";
                    }
                    if (tagValues[2] == "A.SubDivisionID")
                    {
                        FilterCriteria = FilterCriteria + "A.SubDivisionID  = " + Properties.Settings.Default.SubDivisionID.ToString() + " AND ";
                    }
                    if (tagValues[2] == "X.UserID")
                    {
                        FilterCriteria = FilterCriteria + "X.UserID  = " + Properties.Settings.Default.UserID.ToString() + " AND ";
                    }
                    if (ctrl is DevExpress.XtraEditors.SearchLookUpEdit lookupctrl && lookupctrl.EditValue != null)
                    {
                        // A lookup tagged "Unit,False,A.UnitID,2" with value 4 adds "A.UnitID= '4'
                        // AND " and " | Unit = " followed by the shown name.
                        FilterCriteria = FilterCriteria + "" + tagValues[2] + "= '" + Convert.ToString(lookupctrl.EditValue).Replace("'", "''") + "'" + " AND ";
                        FilterText = FilterText + " | " + tagValues[0] + " = " + lookupctrl.Text;
                        isfilled = true;
                    }
                    else if (ctrl is DevExpress.XtraEditors.DateEdit dtctrl && dtctrl.EditValue != null)
                    {
                        if (tagValues[3] == "16") //From date
                        {
                            // The column is wrapped in CONVERT(DATE, ...) so the comparison
                            // ignores the time part; 16 gives >=, 17 gives <=, and other date
                            // types an equality.
                            FilterCriteria = FilterCriteria + " CONVERT(DATE, " + tagValues[2] + ") >= '" + dtctrl.DateTime.ToString("dd-MMM-yyyy") + "'" + " AND ";
                            FilterText = FilterText + " | " + tagValues[0] + " From : " + dtctrl.DateTime.ToString("dd-MMM-yyyy");

                        }
                        else if (tagValues[3] == "17") //To date
                        {
                            FilterCriteria = FilterCriteria + " CONVERT(DATE, " + tagValues[2] + ") <= '" + dtctrl.DateTime.ToString("dd-MMM-yyyy") + "'" + " AND ";
                            FilterText = FilterText + " | " + tagValues[0] + " To : " + dtctrl.DateTime.ToString("dd-MMM-yyyy");

                        }
                        else
                        {
                            FilterCriteria = FilterCriteria + " CONVERT(DATE, " + tagValues[2] + ") = '" + dtctrl.DateTime.ToString("dd-MMM-yyyy") + "'" + " AND ";
                            FilterText = FilterText + " | " + tagValues[0] + " = " + dtctrl.DateTime.ToString("dd-MMM-yyyy");
                        }

                        isfilled = true;
                    }
                    else if (ctrl is DevExpress.XtraEditors.TextEdit textctrl && !string.IsNullOrWhiteSpace(textctrl.Text))
                    {
                        // A text box tagged "Code,True,A.Code,1" holding X'1 adds "A.Code= 'X''1'
                        // AND ".
                        FilterCriteria = FilterCriteria + tagValues[2] + "= '" + textctrl.Text.Replace("'", "''") + "'" + " AND ";
                        FilterText = FilterText + " | " + tagValues[0] + " = " + textctrl.Text;
                        isfilled = true;
                    }

                    // Returns at the first empty mandatory control, naming it by its watermark.
                    if (!isfilled & tagValues[1] == "True")
                    {
                        MessageBox.Show("Select " + tagValues[0]);
                        return false;
                    }
                }
            }

            lblFilter.Text = FilterText;
            return true;
        }

        /// <summary>
        /// Display handler: validates the filters, loads the data-type hints, runs the page query
        /// with the built where-string, and binds the result to both the pivot and the grid.
        /// </summary>
        private async void OnShowButtonClicked()
        {
            try
            {

                if (SplashScreenManager.Default == null || !SplashScreenManager.Default.IsSplashFormVisible)
                {
                    SplashScreenManager.ShowForm(typeof(WaitForm1));
                    SplashScreenManager.Default.SetWaitFormDescription("Loading...");
                }

                if (pagetype == "Generic")
                {
                    // A failed check returns here, and the finally still closes the wait form.
                    if (!this.CheckControlsDataGeneric(popupContainerControl))
                    {
                        return;
                    }
                }
                else
                {
                    if (!this.CheckControlsData(popupContainerControl))
                    {
                        return;
                    }
                }

                string api = "";
                string url = "";
                Dictionary<string, object> keyValuePairs = new Dictionary<string, object>();
                keyValuePairs.Add("pFactoryID", 1);
                keyValuePairs.Add("pLoggedInUserID", Properties.Settings.Default.UserID);
                keyValuePairs.Add("pPageID", pageID);

                // Type hints are fetched for the page on every search, so column types follow
                // ResultType wherever it is given.
                api = "api/GenericPageRegister/GetGenericPageRegisterDataType";
                url = Config.Configuration["ApiSettings:BackEndApiUrl"] + api;
                List<dynamic> dataType = await commonFunctions.GetDataFromApi(url, keyValuePairs);
                DataTable dataTypeTable = ConvertJsonDataToDataTable(dataType);

                keyValuePairs = new Dictionary<string, object>();
                keyValuePairs.Add("pFactoryID", Properties.Settings.Default.FactoryID);
                // Sent as a fixed value with every search.
                keyValuePairs.Add("pYearID", 2);
                keyValuePairs.Add("pLoggedInUserID", Properties.Settings.Default.UserID);
                keyValuePairs.Add("pSPName", pageAPI);
                keyValuePairs.Add("pWhereString", FilterCriteria);

                List<dynamic> searchData;
                if (pagetype == "Generic")
                {
                    api = "api/GenericSearchRegister/GetSearchGridDictionary";
                    url = Config.Configuration["ApiSettings:BackEndApiUrl"] + api;
                    // Generic pages go through one search endpoint that receives the procedure
                    // name; other pages call pageAPI directly as a path.
                    searchData = await commonFunctions.GetDataFromApiSingle(url, keyValuePairs);
                }
                else
                {
                    url = Config.Configuration["ApiSettings:BackEndApiUrl"] + pageAPI;
                    searchData = await commonFunctions.GetDataFromApi(url, keyValuePairs);
                }

                // One typed table feeds both views, so switching between Detail and Summary needs
                // no new request.
                DataTable table = ConvertJsonDataToDataTableWithDataType(searchData, dataTypeTable);

                BindDataToPivotControlGeneric(table);
                BindDataToGridControl(table, dataTypeTable);

                // The popup closes only on success; after an error it stays open with the entered
                // values.
                this.popupContainerEdit.ClosePopup();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (SplashScreenManager.Default != null && SplashScreenManager.Default.IsSplashFormVisible)
                {
                    SplashScreenManager.CloseForm();
                }
            }
        }

        /// <summary>
        /// Reopens the existing filter popup, whose controls keep their earlier values.
        /// </summary>
        private async void btnLoadFilter_Click(object sender, EventArgs e)
        {
            this.popupContainerEdit.ShowPopup();
        }
        /// <summary>
        /// Blanks decimal zeros in pivot cells; int zeros and other types still show 0.
        /// </summary>
        private void pivotGridControl1_CustomCellDisplayText(object sender, DevExpress.XtraPivotGrid.PivotCellDisplayTextEventArgs e)
        {
            // Check if the value is zero
            if (e.Value != null && e.Value is decimal && (decimal)e.Value == 0)
            {
                // Set the display text to an empty string or any desired display value for zero
                e.DisplayText = string.Empty;
            }
        }

        /// <summary>
        /// Shows a print preview of the active view with a custom page header and footer.
        /// </summary>
        private void btnPrint_Click(object sender, EventArgs e)
        {
            try
            {
                if (SplashScreenManager.Default == null || !SplashScreenManager.Default.IsSplashFormVisible)
                {
                    SplashScreenManager.ShowForm(typeof(WaitForm1));
                    SplashScreenManager.Default.SetWaitFormDescription("Loading...");
                }

                CompositeLink composLink = new CompositeLink(new DevExpress.XtraPrinting.PrintingSystem());
                composLink.CreateMarginalHeaderArea += new CreateAreaEventHandler(this.composLink_CreateMarginalHeaderArea);
                composLink.CreateMarginalFooterArea += new CreateAreaEventHandler(this.composLink_CreateMarginalFooterArea);

                DevExpress.XtraPrinting.PrintableComponentLink printableComponentLink1 = new DevExpress.XtraPrinting.PrintableComponentLink();

                // Anything other than Detail prints the pivot, with headers repeated on every
                // page.
                if (radioGrp.EditValue != "Detail")
                {
                    pivotGridControl1.OptionsPrint.PrintHeadersOnEveryPage = true;
                    pivotGridControl1.OptionsPrint.PrintColumnHeaders = DevExpress.Utils.DefaultBoolean.True;
                    pivotGridControl1.OptionsPrint.PrintRowHeaders = DevExpress.Utils.DefaultBoolean.True;
                    pivotGridControl1.OptionsPrint.UsePrintAppearance = true;

                    printableComponentLink1.Component = this.pivotGridControl1;
                }
                else
                {
                    printableComponentLink1.Component = this.gridControl1;
                }

                // An empty link is appended after the report inside the composite.
                DevExpress.XtraPrinting.Link moreInfoLink = new DevExpress.XtraPrinting.Link();

                composLink.Links.Add(printableComponentLink1);
                composLink.Links.Add(moreInfoLink);
                // Landscape A4 with a 20-unit side margin, plus top and bottom room for the drawn
                // header and footer.
                composLink.Landscape = true;
                composLink.PaperKind = DevExpress.Drawing.Printing.DXPaperKind.A4;
                composLink.Margins.Left = 20;
                composLink.Margins.Right = 20;
                composLink.Margins.Top = 85;
                composLink.Margins.Bottom = 60;
                // Scales the content so it fits one page wide.
                composLink.PrintingSystem.Document.AutoFitToPagesWidth = 1;
                // The preview is modal, so the disposal below runs only after it closes.
                composLink.ShowPreviewDialog();
                composLink.PrintingSystem.Dispose();
                composLink.Dispose();
                printableComponentLink1.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (SplashScreenManager.Default != null && SplashScreenManager.Default.IsSplashFormVisible)
                {
                    SplashScreenManager.CloseForm();
                }
            }



        }

        /// <summary>
        /// Page header: a fixed name line, the form title, the current filter text and the layout
        /// name in a 900-wide box, with today's run date in a 500-wide box at x 900.
        /// </summary>
        void composLink_CreateMarginalHeaderArea(object sender, CreateAreaEventArgs e)
        {
            string headerText = "Northwind Traders Co." + ",";
            headerText = headerText + Environment.NewLine + this.Text + Environment.NewLine + lblFilter.Text + "  " + layoutFileName;

            e.Graph.DrawString(headerText, Color.Navy,
                new RectangleF(0, 0, 900, 60),
                DevExpress.XtraPrinting.BorderSide.None);

            e.Graph.DrawString("Run Date :" + DateTime.Now.ToString("dd-MMM-yyyy"), Color.Navy,
                new RectangleF(900, 0, 500, 60),
                DevExpress.XtraPrinting.BorderSide.None);


        }

        /// <summary>
        /// Page footer: fixed text and "Page n of m", both at x 850, with the page info 20 units
        /// lower.
        /// </summary>
        void composLink_CreateMarginalFooterArea(object sender, CreateAreaEventArgs e)
        {
            string footerText = "Report Generate By SyraRex";

            e.Graph.DrawString(footerText, Color.Navy,
                new RectangleF(850, 0, 500, 60),
                DevExpress.XtraPrinting.BorderSide.None);

            e.Graph.DrawPageInfo(DevExpress.XtraPrinting.PageInfo.NumberOfTotal,
            "Page {0} of {1}", Color.Navy,
            new RectangleF(850, 20, 200, 60),
            DevExpress.XtraPrinting.BorderSide.None);
        }
        /// <summary>
        /// Report header used for exports: a fixed short line, the form title and the filter text
        /// in 16 pt Arial, aligned near.
        /// </summary>
        void printableComponentLink1_CreateReportHeaderArea(object sender, CreateAreaEventArgs e)
        {
            string headerText = "NT";
            headerText = headerText + Environment.NewLine + this.Text + Environment.NewLine + lblFilter.Text;
            TextBrick title1 = e.Graph.DrawString(headerText, Color.Navy,
                new RectangleF(0, 0, 900, 60),
                DevExpress.XtraPrinting.BorderSide.None);
            title1.Font = new Font("Arial", 16);
            title1.StringFormat = new DevExpress.XtraPrinting.BrickStringFormat(DevExpress.Drawing.DXStringAlignment.Near);
        }

        /// <summary>
        /// Exports the active view in the format given by the chosen file's extension.
        /// </summary>
        private void btnExport_Click(object sender, EventArgs e)
        {
            try
            {
                if (SplashScreenManager.Default == null || !SplashScreenManager.Default.IsSplashFormVisible)
                {
                    SplashScreenManager.ShowForm(typeof(WaitForm1));
                    SplashScreenManager.Default.SetWaitFormDescription("Loading...");
                }

                PrintableComponentLink printableComponentLink1 = new PrintableComponentLink(new DevExpress.XtraPrinting.PrintingSystem());
                if (radioGrp.EditValue != "Detail")
                {
                    printableComponentLink1.Component = this.pivotGridControl1;
                }
                else
                {
                    printableComponentLink1.Component = this.gridControl1;
                }
                printableComponentLink1.CreateReportHeaderArea += new CreateAreaEventHandler(this.printableComponentLink1_CreateReportHeaderArea);

                this.saveFileDialog1.Filter = "Excel (2003)(.xls)|*.xls|Excel (2010) (.xlsx)|*.xlsx |RichText File (.rtf)|*.rtf |Pdf File (.pdf)|*.pdf |Html File (.html)|*.html";
                if (this.saveFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    string filename = this.saveFileDialog1.FileName;
                    FileInfo fi = new FileInfo(filename);
                    // The extension is compared as it stands, so ".XLSX" or any extension not
                    // listed writes no file and shows no message.
                    switch (fi.Extension)
                    {
                        case ".xls":
                            printableComponentLink1.ExportToXls(filename);
                            break;
                        case ".xlsx":
                            printableComponentLink1.ExportToXlsx(filename);
                            break;
                        case ".rtf":
                            printableComponentLink1.ExportToRtf(filename);
                            break;
                        case ".pdf":
                            printableComponentLink1.ExportToPdf(filename);
                            break;
                        case ".html":
                            printableComponentLink1.ExportToHtml(filename);
                            break;
                        case ".mht":
                            printableComponentLink1.ExportToMht(filename);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (SplashScreenManager.Default != null && SplashScreenManager.Default.IsSplashFormVisible)
                {
                    SplashScreenManager.CloseForm();
                }
            }
        }
        /// <summary>
        /// Marks every current column read-only; columns created later are not covered.
        /// </summary>
        private void DisableEditing(GridView gridView)
        {
            foreach (GridColumn column in gridView.Columns)
            {
                column.OptionsColumn.AllowEdit = false; // Disable editing for the column
            }
        }

        /// <summary>
        /// Switches views and reloads the matching saved layout.
        /// </summary>
        private void radioGrp_EditValueChanged(object sender, EventArgs e)
        {
            // Cleared so the print header does not show a layout name from the other view.
            layoutFileName = "";
            if (radioGrp.EditValue.ToString() == "Detail")
            {
                btnShowTotal.Visible = false;
                pivotGridControl1.Visible = false;
                // A grid layout is loaded only once data exists.
                if (gridControl1.DataSource != null)
                {
                    // Not awaited, so the grid is shown and fitted while the layout request is
                    // still running.
                    LoadFormatData();
                }
                gridControl1.Visible = true;
                gridView1.BestFitColumns();
            }
            else
            {
                btnShowTotal.Visible = true;
                pivotGridControl1.Visible = true;
                gridControl1.Visible = false;
                // The pivot layout is requested even before any data has been loaded.
                LoadFormatData();
                pivotGridControl1.BestFit();
            }
        }

        /// <summary>
        /// Flips totals field by field: a field with none gets automatic totals and any other field
        /// loses them, so fields in mixed states flip in opposite directions.
        /// </summary>
        private void btnShowTotal_Click(object sender, EventArgs e)
        {
            foreach (PivotGridField field in pivotGridControl1.Fields)
            {
                if (field.TotalsVisibility == PivotTotalsVisibility.None)
                {
                    field.TotalsVisibility = PivotTotalsVisibility.AutomaticTotals;
                }
                else
                {
                    field.TotalsVisibility = PivotTotalsVisibility.None;
                }
            }
        }

        /// <summary>
        /// Opens the records behind a pivot cell in a modal window and disposes the window when it
        /// closes.
        /// </summary>
        private void pivotGridControl1_CellDoubleClick(object sender, DevExpress.XtraPivotGrid.PivotCellEventArgs e)
        {
            var dataSet = e.CreateDrillDownDataSource();
            // The filter keeps only rows where the cell's data field is above zero, e.g. "Amount>0
            // ".
            string filtertext = e.DataField.FieldName + ">0 ";
            var detailForm = this.CreateDrillDownForm(dataSet, filtertext);
            detailForm.ShowDialog();
            detailForm.Dispose();
        }

        /// <summary>
        /// Builds a window with an export button above a grid bound to the drill-down rows; the
        /// record count appears in the title.
        /// </summary>
        private XtraForm CreateDrillDownForm(PivotDrillDownDataSource dataSource, string filtertext)
        {
            XtraForm form = new XtraForm
            {
                Bounds = new Rectangle(100, 100, 1200, 600),
                Text = $"Underlying Data - {dataSource.RowCount} Records",
                StartPosition = FormStartPosition.CenterParent
            };

            PanelControl panel = new PanelControl
            {
                Dock = DockStyle.Top,
                Height = 40
            };
            SimpleButton btnExport = new SimpleButton
            {
                Text = "Export to Excel",
                Dock = DockStyle.Right,
                Width = 120
            };
            panel.Controls.Add(btnExport);

            GridControl grid = new GridControl
            {
                Dock = DockStyle.Fill,
                DataSource = dataSource
            };

            GridView gridView = new GridView
            {
                OptionsView =
            {
                ColumnAutoWidth = false,
                ShowFooter = true
            }
            };

            grid.MainView = gridView;
            grid.ViewCollection.Add(gridView);
            if(!string.IsNullOrEmpty(filtertext))
            {
                // ActiveFilterString uses the grid's criteria syntax, so the field name must match
                // a column of the drill-down source.
                gridView.ActiveFilterString = filtertext;
            }
            

            gridView.BestFitColumns();

            // The panel is added after the grid, so it docks first at the top and the grid fills
            // the rest.
            form.Controls.Add(grid);
            form.Controls.Add(panel);

            btnExport.Click += (s, e) =>
            {
                SaveFileDialog sfd = new SaveFileDialog
                {
                    Filter = "Excel Files|*.xlsx",
                    FileName = "DrillDownData.xlsx"
                };

                using (sfd)
                {
                    if (sfd.ShowDialog() == DialogResult.OK)
                    {
                        // Exports the grid as shown, with the active filter applied, then confirms
                        // in a message box.
                        grid.ExportToXlsx(sfd.FileName);
                        XtraMessageBox.Show("Exported successfully!", "Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            };
            return form;
        }
    }
}
