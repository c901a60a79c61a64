// Stand-in for the DevExpress editors, layout, splash screen and data source (a control library no registry here
// serves): plain Windows Forms controls and classes with only the members that frmPivotReport and its Designer call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraWaitForm;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { Default, True, False }

    public enum FormatType { None, Numeric, DateTime }

    public enum Locations { Default, Top, Left }

    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; }

        /// <summary>
        /// The stub applies FormatString whenever it is set and the value is IFormattable, and
        /// ignores FormatType; in DevExpress a FormatType of None leaves the value unformatted.
        /// </summary>
        internal string Format(object value)
        {
            return value is IFormattable formattable && !string.IsNullOrEmpty(FormatString) ? formattable.ToString(FormatString, null) : Convert.ToString(value);
        }
    }

    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
    }

    public class AppearanceObject
    {
        public Color BackColor { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
    }
}

namespace DevExpress.XtraEditors.Mask
{
    public enum MaskType { None, DateTime }

    public class MaskProperties
    {
        public MaskType MaskType { get; set; }
        public string EditMask { get; set; }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public class RadioGroupItem
    {
        public RadioGroupItem(object value, string description)
        {
            Value = value;
            Description = description;
        }

        public object Value { get; }
        public string Description { get; }
    }
}

namespace DevExpress.DataAccess.Json
{
    /// <summary>
    /// This stub only joins the container and keeps a Name; unlike the DevExpress data source, it
    /// loads no JSON.
    /// </summary>
    public class JsonDataSource : Component
    {
        public JsonDataSource(IContainer container)
        {
            container.Add(this);
        }

        public string Name { get; set; }
    }
}

namespace DevExpress.XtraWaitForm
{
    public class WaitForm : Form
    {
        public virtual void SetDescription(string description)
        {
        }
    }
}

namespace DevExpress.XtraSplashScreen
{
    public class SplashScreenManager : Component
    {
        private WaitForm form;

        /// <summary>
        /// The stub ignores every argument here, so no parent form, splash type or fade is
        /// recorded; the constructor only makes this instance Default.
        /// </summary>
        public SplashScreenManager(Form parentForm, Type splashFormType, bool useFadeIn, bool useFadeOut)
        {
            Default = this;
        }

        public static SplashScreenManager Default { get; private set; }
        public int ClosingDelay { get; set; }
        public bool IsSplashFormVisible => form != null && form.Visible;

        /// <summary>
        /// The stub creates the wait form and shows it non-modally on the calling thread, whereas
        /// DevExpress runs the splash form on its own thread, so here the form responds only while
        /// the caller pumps messages.
        /// </summary>
        public static void ShowForm(Type splashFormType)
        {
            if (Default == null)
            {
                new SplashScreenManager(null, splashFormType, false, false);
            }
            Default.form = (WaitForm)Activator.CreateInstance(splashFormType);
            Default.form.StartPosition = FormStartPosition.CenterScreen;
            Default.form.Show();
        }

        public static void CloseForm()
        {
            Default?.form?.Close();
            Default.form = null;
        }

        public void SetWaitFormDescription(string description)
        {
            form?.SetDescription(description);
        }
    }
}

namespace DevExpress.XtraLayout.Utils
{
    public enum LayoutVisibility { Always, Never }

    public struct Padding
    {
        public Padding(int left, int right, int top, int bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public int Left { get; }
        public int Right { get; }
        public int Top { get; }
        public int Bottom { get; }
    }
}

namespace DevExpress.XtraLayout
{
    public class LayoutControlGroup
    {
        public string Text { get; set; }
    }

    public class LayoutControlItem
    {
        internal Control Control;
        internal Point? Caption;

        public string Text { get; set; }
        public bool TextVisible { get; set; } = true;
        /// <summary>
        /// Arrange never reads this, so in this stub captions always sit above their control,
        /// whereas DevExpress places a Left caption beside it.
        /// </summary>
        public Locations TextLocation { get; set; }
        public DevExpress.XtraLayout.Utils.Padding Padding { get; set; }
        public LayoutVisibility Visibility { get; set; }
    }

    // Stacks each item's control under its caption; the controls themselves sit directly in Controls.
    public class LayoutControl : Panel
    {
        private readonly List<LayoutControlItem> items = new List<LayoutControlItem>();

        public LayoutControlGroup Root { get; set; } = new LayoutControlGroup();

        public LayoutControlItem AddItem(string text, Control control)
        {
            LayoutControlItem item = new LayoutControlItem { Text = text, Control = control };
            items.Add(item);
            Controls.Add(control);
            return item;
        }

        public void BestFit()
        {
            PerformLayout();
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            return Arrange(false);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            Arrange(true);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (LayoutControlItem item in items)
            {
                if (item.Caption.HasValue)
                {
                    TextRenderer.DrawText(e.Graphics, item.Text, Font, item.Caption.Value, ForeColor);
                }
            }
        }

        private Size Arrange(bool place)
        {
            int y = 0;
            int width = 0;
            foreach (LayoutControlItem item in items)
            {
                item.Caption = null;
                if (item.Visibility == LayoutVisibility.Never)
                {
                    continue;
                }
                y += item.Padding.Top;
                if (item.TextVisible && !string.IsNullOrEmpty(item.Text))
                {
                    item.Caption = new Point(item.Padding.Left, y);
                    y += Font.Height + 2;
                }
                if (place && item.Control.Dock == DockStyle.None)
                {
                    item.Control.Location = new Point(item.Padding.Left, y);
                }
                y += item.Control.Height + item.Padding.Bottom;
                width = Math.Max(width, item.Padding.Left + item.Control.Width + item.Padding.Right);
            }
            return new Size(width, y);
        }
    }
}

namespace DevExpress.XtraEditors
{
    public class SimpleButton : Button
    {
        public SimpleButton()
        {
            AutoSize = true;
        }
    }

    public class LabelControl : Label
    {
        public LabelControl()
        {
            AutoSize = true;
        }
    }

    public class PanelControl : Panel
    {
    }

    public class XtraForm : Form
    {
    }

    public class XtraScrollableControl : ScrollableControl
    {
    }

    public class PopupContainerControl : Panel
    {
    }

    public static class XtraMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }

    public static class XtraInputBox
    {
        public static string Show(string prompt, string title, string defaultResponse)
        {
            using (Form form = new Form { Text = title, ClientSize = new Size(300, 90), FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent })
            {
                TextBox answer = new TextBox { Text = defaultResponse, Location = new Point(10, 30), Width = 280 };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(130, 60) };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(215, 60) };
                form.Controls.AddRange(new Control[] { new Label { Text = prompt, Location = new Point(10, 8), AutoSize = true }, answer, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                return form.ShowDialog() == DialogResult.OK ? answer.Text : null;
            }
        }
    }

    public class SplitGroupPanel : Panel, ISupportInitialize
    {
        public int MinSize { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    // Two panels side by side, or stacked when Horizontal is false, split at SplitterPosition.
    public class SplitContainerControl : Control, ISupportInitialize
    {
        private const int SplitterWidth = 5;

        public SplitContainerControl()
        {
            Controls.Add(Panel1);
            Controls.Add(Panel2);
        }

        public SplitGroupPanel Panel1 { get; } = new SplitGroupPanel();
        public SplitGroupPanel Panel2 { get; } = new SplitGroupPanel();
        public bool Horizontal { get; set; } = true;
        public int SplitterPosition { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            int length = Horizontal ? Width : Height;
            int position = Math.Max(0, Math.Max(Panel1.MinSize, Math.Min(SplitterPosition, length - Panel2.MinSize - SplitterWidth)));
            int rest = Math.Max(0, length - position - SplitterWidth);
            Panel1.Bounds = Horizontal ? new Rectangle(0, 0, position, Height) : new Rectangle(0, 0, Width, position);
            Panel2.Bounds = Horizontal ? new Rectangle(length - rest, 0, rest, Height) : new Rectangle(0, length - rest, Width, rest);
        }
    }

    public class RadioGroupProperties : ISupportInitialize
    {
        internal RadioGroup Owner;

        public List<RadioGroupItem> Items { get; } = new List<RadioGroupItem>();

        public void BeginInit()
        {
        }

        /// <summary>
        /// Buttons are built only here, so in this stub items added after EndInit do not appear
        /// until it runs again; DevExpress updates the group as Items change.
        /// </summary>
        public void EndInit()
        {
            Owner.CreateButtons();
        }
    }

    public class RadioGroup : FlowLayoutPanel
    {
        private object editValue;

        public RadioGroup()
        {
            Properties = new RadioGroupProperties { Owner = this };
        }

        public event EventHandler EditValueChanged;

        public RadioGroupProperties Properties { get; }
        public int SelectedIndex => Properties.Items.FindIndex(item => Equals(item.Value, editValue));

        public object EditValue
        {
            get
            {
                return editValue;
            }
            set
            {
                if (Equals(editValue, value))
                {
                    return;
                }
                editValue = value;
                foreach (RadioButton button in Controls)
                {
                    button.Checked = Equals(button.Tag, value);
                }
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal void CreateButtons()
        {
            Controls.Clear();
            foreach (RadioGroupItem item in Properties.Items)
            {
                RadioButton button = new RadioButton { Text = item.Description, Tag = item.Value, AutoSize = true, Checked = Equals(item.Value, editValue) };
                button.CheckedChanged += (sender, e) =>
                {
                    if (button.Checked)
                    {
                        EditValue = button.Tag;
                    }
                };
                Controls.Add(button);
            }
        }
    }

    public class TextEdit : TextBox
    {
    }

    public class PopupContainerEditProperties
    {
        public PopupContainerControl PopupControl { get; set; }
    }

    // Shows its PopupControl in a borderless window under the edit until ClosePopup.
    public class PopupContainerEdit : TextEdit
    {
        private Form popup;

        public PopupContainerEditProperties Properties { get; } = new PopupContainerEditProperties();

        public void ShowPopup()
        {
            Control control = Properties.PopupControl;
            if (popup == null)
            {
                popup = new Form { FormBorderStyle = FormBorderStyle.None, ShowInTaskbar = false, StartPosition = FormStartPosition.Manual };
            }
            if (control.Parent != popup)
            {
                popup.ClientSize = control.Size;
                control.Dock = DockStyle.Fill;
                popup.Controls.Add(control);
            }
            Point location = PointToScreen(new Point(0, Height));
            Rectangle screen = Screen.FromControl(this).WorkingArea;
            popup.Location = new Point(Math.Max(screen.Left, Math.Min(location.X, screen.Right - popup.Width)), location.Y);
            if (!popup.Visible)
            {
                popup.Show(FindForm());
            }
        }

        public void ClosePopup()
        {
            popup?.Hide();
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            ShowPopup();
        }
    }

    public class DateEditProperties
    {
        public MaskProperties Mask { get; } = new MaskProperties();
        /// <summary>
        /// DisplayFormat is never read; the text always uses EditFormat, focused or not, whereas
        /// DevExpress shows DisplayFormat while the editor is not focused.
        /// </summary>
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public FormatInfo EditFormat { get; } = new FormatInfo();
    }

    // A date typed in the EditMask format, or picked from the calendar that a double-click drops down.
    public class DateEdit : TextEdit
    {
        public DateEditProperties Properties { get; } = new DateEditProperties();

        public object EditValue
        {
            get
            {
                DateTime date;
                // The mask only guides parsing here and does not restrict typing as a DevExpress
                // mask does; text that matches neither the mask nor a general parse gives null.
                if (DateTime.TryParseExact(Text, Properties.Mask.EditMask ?? "d", CultureInfo.InvariantCulture, DateTimeStyles.None, out date) || DateTime.TryParse(Text, out date))
                {
                    return date;
                }
                return null;
            }
            set
            {
                Text = value == null ? "" : Properties.EditFormat.Format(value);
            }
        }

        public DateTime DateTime => (DateTime)(EditValue ?? DateTime.MinValue);

        /// <summary>
        /// The stub drops its calendar down on a double-click; DevExpress opens it from the
        /// editor's drop-down button.
        /// </summary>
        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            MonthCalendar calendar = new MonthCalendar { MaxSelectionCount = 1 };
            ToolStripDropDown dropDown = new ToolStripDropDown();
            dropDown.Items.Add(new ToolStripControlHost(calendar));
            calendar.DateSelected += (sender, args) =>
            {
                EditValue = args.Start;
                dropDown.Close();
            };
            dropDown.Show(this, 0, Height);
        }
    }

    public class SearchLookUpEditProperties
    {
        internal SearchLookUpEdit Owner;
        private object dataSource;

        public string ValueMember { get; set; }
        public string DisplayMember { get; set; }
        /// <summary>
        /// Stored but never shown in this stub.
        /// </summary>
        public string NullText { get; set; }

        public object DataSource
        {
            get
            {
                return dataSource;
            }
            set
            {
                dataSource = value;
                // Rows and captions are read only at this point, so in this stub ValueMember and
                // DisplayMember must be set before DataSource.
                Owner.Fill();
            }
        }
    }

    // A drop-down over the DataSource's rows showing DisplayMember; EditValue is the chosen row's ValueMember.
    public class SearchLookUpEdit : ComboBox
    {
        private readonly List<object> rows = new List<object>();

        public SearchLookUpEdit()
        {
            // A plain drop-down list, without the search box and popup grid of the DevExpress
            // editor.
            DropDownStyle = ComboBoxStyle.DropDownList;
            Properties = new SearchLookUpEditProperties { Owner = this };
        }

        public SearchLookUpEditProperties Properties { get; }
        public object EditValue => SelectedIndex < 0 ? null : Member(rows[SelectedIndex], Properties.ValueMember);

        internal void Fill()
        {
            Items.Clear();
            rows.Clear();
            foreach (object row in Properties.DataSource as IEnumerable ?? new object[0])
            {
                rows.Add(row);
                Items.Add(Convert.ToString(Member(row, Properties.DisplayMember)));
            }
        }

        private static object Member(object row, string name)
        {
            return TypeDescriptor.GetProperties(row)[name]?.GetValue(row);
        }
    }
}
