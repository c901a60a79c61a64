using System;
using System.Windows.Forms;

namespace SYRAREX.Winform
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(CreateForm(args));
        }

        // The report screen for "pageID,pageType" (1,Pivot or 2,Generic), which its Load reads from Tag.
        public static frmPivotReport CreateForm(string[] args)
        {
            return new frmPivotReport { Tag = string.Join(",", args) };
        }
    }
}
