/*
 * Runs each test body on one dedicated STA thread with a Windows Forms synchronization context,
 * and drives the pivot report form through the controls its user sees. Run queues the test onto
 * that thread and blocks the caller until it finishes or two minutes pass, then rethrows any
 * failure with its original stack. While a test waits, a timer on the thread gives each newly seen
 * visible modal form to the next answer queued by OnDialog, or closes it when none is queued.
 * WaitFor pumps messages, which is what lets timer ticks and back-end tasks progress. Before
 * creating the form, Report asks the back end for every saved grid and pivot format and deletes
 * each one.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraLayout;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraSplashScreen;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SYRAREX.Winform.Tests
{
    // Runs each test on one UI thread and answers its modal dialogs, in order, the way a user would.
    public static class Ui
    {
        /// <summary>
        /// Work items run in order on the UI thread; any thread may add them, and only that
        /// thread's loop takes them.
        /// </summary>
        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        /// <summary>
        /// The queue has no lock, so OnDialog is meant to be called from test code running inside
        /// Run, on the same thread as the timer.
        /// </summary>
        private static readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
        /// <summary>
        /// Dialogs already answered or closed, so one still open on the next tick is not handled
        /// twice.
        /// </summary>
        private static readonly HashSet<Form> seen = new HashSet<Form>();
        /// <summary>
        /// Holds an exception thrown by an answer; Run fails the test on it once the test body
        /// returns.
        /// </summary>
        private static Exception answerError;

        static Ui()
        {
            Thread thread = new Thread(() =>
            {
                // The context lets the timer and BeginInvoke reach this thread, but the loop below
                // has no message pump, so ticks only fire while something pumps, such as WaitFor's
                // DoEvents or a dialog's modal loop.
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (sender, e) => AnswerDialogs();
                timer.Start();
                // Blocks until a work item arrives; the collection is never marked complete here,
                // so the loop does not end.
                foreach (Action action in work.GetConsumingEnumerable())
                {
                    action();
                }
            });
            // Background, so the test host can exit while this loop is still blocked.
            thread.IsBackground = true;
            // Windows Forms controls and common dialogs need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Run(Action test)
        {
            // Written on the UI thread and read here only after done has been set.
            ExceptionDispatchInfo error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            work.Add(() =>
            {
                // Clears answers and errors left over from the previous test.
                answers.Clear();
                answerError = null;
                try
                {
                    test();
                    // Answer failures only close their dialog and are recorded, so this assert
                    // turns them into the test's failure.
                    Assert.Null(answerError);
                }
                catch (Exception ex)
                {
                    error = ExceptionDispatchInfo.Capture(ex);
                }
                finally
                {
                    // Copied with ToList because disposing a form removes it from OpenForms during
                    // the loop.
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        form.Dispose();
                    }
                    done.Set();
                }
            });
            Assert.True(done.Wait(TimeSpan.FromMinutes(2)), "the test did not finish");
            // Throw keeps the stack trace from the UI thread.
            error?.Throw();
        }

        // The next modal dialog that opens goes to answer; one that nobody expects is closed.
        public static void OnDialog(Action<Form> answer)
        {
            // Forgets hidden or closed dialogs, so the set stays small and a form shown again
            // later counts as new.
            seen.RemoveWhere(form => !form.Visible);
            answers.Enqueue(answer);
        }

        /// <summary>
        /// Polls every 20 ms and pumps messages between checks; fails after 20 seconds, and returns
        /// without pumping when the condition already holds.
        /// </summary>
        public static void WaitFor(Func<bool> condition, string what)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public static T Await<T>(Task<T> task)
        {
            // Pumps instead of blocking on Result, so continuations that need the UI context can
            // run; Result then rethrows a fault as an AggregateException.
            WaitFor(() => task.IsCompleted, "the back-end");
            return task.Result;
        }

        public static string Text(Form dialog)
        {
            // Without Public or FlattenHierarchy in the flags, only a private field declared on
            // the dialog's own runtime type is found; otherwise the caption is used.
            FieldInfo message = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return message == null ? dialog.Text : (string)message.GetValue(dialog);
        }

        /// <summary>
        /// Compares captions with ampersand mnemonics removed, so "&amp;Save" matches "Save",
        /// taking the first match in depth-first order; dynamic calls the runtime type's
        /// PerformClick.
        /// </summary>
        public static void Click(Control parent, string button)
        {
            ((dynamic)All<ButtonBase>(parent).First(candidate => candidate.Text.Replace("&", "") == button)).PerformClick();
        }

        public static void SaveAs(Form dialog, string path)
        {
            // The file-name box is the first editable combo box whose type name does not start
            // with "Dir".
            All<ComboBox>(dialog).First(box => box.DropDownStyle == ComboBoxStyle.DropDown && !box.GetType().Name.StartsWith("Dir")).Text = path;
            Click(dialog, "Save");
        }

        public static IEnumerable<T> All<T>(Control parent)
        {
            // Depth-first preorder, each child before its descendants; recursion stays on Control
            // and filters to T only at the end.
            return parent.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(All<Control>(child))).OfType<T>();
        }

        // Raises a DataGridView's mouse event on a cell the way a click there does.
        public static void CellClick(DataGridView grid, int row, int column, string handler, MouseButtons button = MouseButtons.Left)
        {
            // Note the argument order is column then row; the mouse args put the click at 0,0
            // inside the cell.
            object cell = handler == "OnCellMouseDown" ? (object)new DataGridViewCellMouseEventArgs(column, row, 0, 0, new MouseEventArgs(button, 1, 0, 0, 0)) : new DataGridViewCellEventArgs(column, row);
            // Only a left click moves the current cell; other buttons leave the selection as it
            // was.
            if (button == MouseButtons.Left)
            {
                grid.CurrentCell = grid.Rows[row].Cells[column];
            }
            // Calls the protected handler by name, so subscribers to the matching event run as
            // they would for a real click.
            typeof(DataGridView).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { cell });
        }

        private static void AnswerDialogs()
        {
            // seen.Add is false for forms already handled; ToList because closing a form changes
            // OpenForms.
            foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(form => form.Modal && form.Visible && seen.Add(form)).ToList())
            {
                if (answers.Count > 0)
                {
                    Action<Form> answer = answers.Dequeue();
                    // Deferred so the answer runs inside the dialog's own modal loop after this
                    // tick returns, not nested in the timer callback.
                    dialog.BeginInvoke((Action)(() =>
                    {
                        try
                        {
                            answer(dialog);
                        }
                        catch (Exception ex)
                        {
                            answerError = ex;
                            // Closing lets ShowDialog return, so the test keeps going and fails in
                            // Run.
                            dialog.Close();
                        }
                    }));
                }
                else
                {
                    // An unexpected dialog is closed so the test does not hang in ShowDialog.
                    dialog.Close();
                }
            }
        }
    }

    // The report screen as Program creates it, used through what its user sees.
    public class Report
    {
        public readonly frmPivotReport Form;

        public Report(string page)
        {
            // Formats are deleted before the form exists, and the wait ensures the filter pop-up
            // has been built before a test uses it.
            DeleteFormats();
            Form = Program.CreateForm(new[] { page });
            Form.Show();
            Ui.WaitFor(() => Filters.Count > 0, "the filter pop-up");
        }

        public GridControl GridControl => Get<GridControl>("gridControl1");
        public DataGridView Grid => Ui.All<DataGridView>(GridControl).Single();
        public PivotGridControl Pivot => Get<PivotGridControl>("pivotGridControl1");
        public PopupContainerControl Popup => Get<PopupContainerControl>("popupContainerControl");
        /// <summary>
        /// Filters are the tagged controls inside the pop-up's layout controls.
        /// </summary>
        public List<Control> Filters => Ui.All<LayoutControl>(Popup).SelectMany(layout => layout.Controls.Cast<Control>()).Where(control => control.Tag != null).ToList();

        public T Get<T>(string field)
        {
            // field is the form's private field name; a wrong name makes GetField return null and
            // GetValue throw.
            return (T)typeof(frmPivotReport).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        public Control Filter(string caption)
        {
            // The Tag is split on '$' and ','; a caption matches any piece, so "a$Customer,b"
            // matches "Customer".
            return Filters.First(control => control.Tag.ToString().Split('$', ',').Contains(caption));
        }

        /// <summary>
        /// A null argument leaves that filter's current value; dates are set as text.
        /// </summary>
        public void Display(string customer = null, string from = null, string to = null)
        {
            SearchLookUpEdit customers = (SearchLookUpEdit)Filter("Customer");
            if (customer != null)
            {
                // A customer not in the list gives an index of -1.
                customers.SelectedIndex = customers.Items.IndexOf(customer);
            }
            Filter("From Date").Text = from ?? Filter("From Date").Text;
            Filter("To Date").Text = to ?? Filter("To Date").Text;
            Ui.Click(Popup, "Display");
            WaitIdle();
        }

        // Waits until the wait form that a button's work shows has closed again.
        public void WaitIdle()
        {
            Ui.WaitFor(() => !SplashScreenManager.Default.IsSplashFormVisible, "the work to finish");
        }

        public void Click(string button)
        {
            // button is a private field name, not the caption on the screen.
            Get<SimpleButton>(button).PerformClick();
        }

        public void View(string item)
        {
            Ui.Click(Get<RadioGroup>("radioGrp"), item);
            // Lets the view change triggered by the radio item be processed before the test reads
            // the screen.
            Application.DoEvents();
        }

        /// <summary>
        /// Sorted by DisplayIndex, so this is the order on screen rather than the collection order.
        /// </summary>
        public List<string> ColumnOrder => Grid.Columns.Cast<DataGridViewColumn>().OrderBy(column => column.DisplayIndex).Select(column => column.Name).ToList();

        public List<object> Column(string name)
        {
            return Grid.Rows.Cast<DataGridViewRow>().Select(row => row.Cells[name].Value).ToList();
        }

        // Moves a pivot field to another area from the pivot's right-click menu.
        public void Move(string caption, string area)
        {
            ContextMenuStrip menu = Pivot.ContextMenuStrip;
            menu.Show(Pivot, Point.Empty);
            // Finds the field's menu item by its caption, then the "Move to" entry for the area in
            // its submenu.
            menu.Items.OfType<ToolStripMenuItem>().First(item => item.Text == caption).DropDownItems.Cast<ToolStripItem>().First(item => item.Text == "Move to " + area).PerformClick();
            menu.Close();
        }

        public void ShowRegionByProduct()
        {
            Move("Region", "Row Area");
            Move("Product", "Column Area");
            Move("Amount", "Data Area");
        }

        /// <summary>
        /// Every cell becomes a string, with null values turning into "".
        /// </summary>
        public List<List<string>> PivotLines => Pivot.Rows.Cast<DataGridViewRow>().Select(row => row.Cells.Cast<DataGridViewCell>().Select(cell => Convert.ToString(cell.Value)).ToList()).ToList();

        public Point PivotCell(string row, string column)
        {
            // X is the index of the column caption in the first line that contains it; Y is the
            // first line whose first cell equals the row caption, or -1 if there is none.
            int columnIndex = PivotLines.Select(line => line.IndexOf(column)).First(index => index >= 0);
            return new Point(columnIndex, PivotLines.FindIndex(line => line[0] == row));
        }

        public string PivotText(string row, string column)
        {
            Point cell = PivotCell(row, column);
            return PivotLines[cell.Y][cell.X];
        }

        public void SaveLayout(string name)
        {
            // The answer must be queued before the click, since the click opens the name dialog
            // modally.
            Ui.OnDialog(dialog =>
            {
                Ui.All<TextBox>(dialog).Single().Text = name;
                Ui.Click(dialog, "OK");
            });
            Click("btnSaveLayout");
            WaitIdle();
        }

        public static List<string> Formats(string controlType)
        {
            // Page and user are both fixed at 1, matching the deletion below.
            Dictionary<string, object> keyValuePairs = new Dictionary<string, object> { { "pPageID", 1 }, { "pLoggedInUserID", 1 }, { "pControlType", controlType } };
            return Ui.Await(new CommonFunctions().GetDataFromApi(Config.Configuration["ApiSettings:BackEndApiUrl"] + "api/Common/GetGridLayoutFormatList", keyValuePairs))
                .Select(row => (string)row.FormatName).ToList();
        }

        private static void DeleteFormats()
        {
            // Lists and then deletes formats for both control types.
            foreach (string controlType in new[] { "grid", "pivot" })
            {
                foreach (string name in Formats(controlType))
                {
                    Dictionary<string, object> keyValuePairs = new Dictionary<string, object> { { "pPageID", 1 }, { "pLoggedInUserID", 1 }, { "pControlType", controlType }, { "pFormatName", name } };
                    Ui.Await(new CommonFunctions().PostDataToApi(Config.Configuration["ApiSettings:BackEndApiUrl"] + "api/Common/DeleteGridLayout", keyValuePairs));
                }
            }
        }
    }
}
