// Stand-in for the maker's licence, GALRANIA.Common.Activation and ActivationDialog. No licence
// can be had here, so it always refuses: every status is the demonstration mode, nothing
// activates, and the dialog only says so.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GALRANIA.Common
{
    public class Activation
    {
        public enum Status { Demonstration, Production, Expiring, Expired }

#pragma warning disable 67
        public static event EventHandler Activated;
        public static event EventHandler Deactivated;
#pragma warning restore 67

        public Activation(ExporterInfo exporter)
        {
        }

        public CbLicenseLevel LicenseLevel
        {
            get { return CbLicenseLevel.None; }
        }

        public DateTime ExpirationDate
        {
            get { return DateTime.MinValue; }
        }

        public Status GetStatus(CbLicenseLevel level)
        {
            return Status.Demonstration;
        }
    }

    public class ActivationDialog : Form
    {
        public ActivationDialog()
        {
            var message = new Label
            {
                Text = "The connector is not activated. It runs in demonstration mode, where the only image file type is Multipage TIFF - Uncompressed.",
                Location = new Point(12, 12),
                Size = new Size(360, 40)
            };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(297, 60) };
            this.Controls.AddRange(new Control[] { message, ok });
            this.AcceptButton = ok;
            this.ClientSize = new Size(384, 95);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "License";
        }
    }
}
