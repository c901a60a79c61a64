/*
 * A small fixed tool window with one centred label that fills it and starts as "Loading...";
 * SetDescription overrides the base wait form's hook so that each call replaces that label's text.
 */
using DevExpress.XtraWaitForm;
using System.Drawing;
using System.Windows.Forms;

namespace SYRAREX.Winform
{
    public class WaitForm1 : WaitForm
    {
        private readonly Label lblDescription = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Text = "Loading..." };

        public WaitForm1()
        {
            Text = "Please Wait";
            ClientSize = new Size(240, 60);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            Controls.Add(lblDescription);
        }

        public override void SetDescription(string description)
        {
            lblDescription.Text = description;
        }
    }
}
