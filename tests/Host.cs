/*
 * A test fixture that plays the capture host against files in a fresh temporary folder. The
 * constructor lays out an account folder with two template definitions and an image file, then
 * points two process-wide environment variables at it, which is why the assembly attribute turns
 * off parallel tests. Save, Document and Export repeat the host's setup and release steps. Field,
 * Call and Click reach private members of forms by reflection, and Until and Drive pump messages
 * so that a test can act on a modal dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using Kofax.ReleaseLib;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TalneVel.Tests
{
    /// <summary>
    /// A batch class file and a Box stand-in account in a temporary folder, and what the host does
    /// with them.
    /// </summary>
    internal sealed class Host : IDisposable
    {
        internal readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        internal readonly string BatchFile;
        internal readonly string Account;
        internal readonly string Image;

        internal Host()
        {
            this.BatchFile = Path.Combine(this.Folder, "batch.xml");
            this.Account = Path.Combine(this.Folder, "box");
            this.Image = Path.Combine(this.Folder, "page.tif");
            // CreateDirectory makes the missing parents too, so this builds box, box/Invoices and
            // box/Invoices/2026.
            Directory.CreateDirectory(Path.Combine(this.Account, "Invoices", "2026"));
            Directory.CreateDirectory(Path.Combine(this.Account, "Contracts"));
            File.WriteAllText(Path.Combine(this.Account, "templates.txt"), "Invoice=Number,Customer,Date:date\nContract=Party\n");
            File.WriteAllText(this.Image, "II*\0 page");
            // Both variables belong to the whole process and stay set after Dispose; each new Host
            // replaces them.
            Environment.SetEnvironmentVariable("BOX_ACCOUNT_FOLDER", this.Account);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", this.Folder);
        }

        internal ReleaseSetupData Setup()
        {
            return new ReleaseSetupData(this.BatchFile, new[] { "Number", "Customer", "Date" });
        }

        /// <summary>
        /// Saves settings for TIFF type 2 into "box/Invoices", changed by the caller, as OK does.
        /// </summary>
        internal void Save(Action<ExporterSettings> change = null)
        {
            var setup = this.Setup();
            var settings = new ExporterSettings(setup) { FileType = ExporterSettings.ImageFileType.Tif, TifFormat = 2, Folder = "box/Invoices", FileName = "{BatchName}_{DocumentNumber}" };
            // Tokens are stored before change runs, so a test can still alter or clear them.
            settings.ConnectionSettings.SaveTokens("access", "refresh");
            change?.Invoke(settings);
            // Serialize writes the settings into the setup data's custom properties before Apply
            // is called on it.
            settings.Serialize();
            setup.Apply();
        }

        internal ReleaseData Document(string number, string customer = "ACME", string date = "20261214")
        {
            // Every document shares batch "Batch7" and the one image; only its index values
            // differ.
            return new ReleaseData(this.BatchFile, "Batch7", this.Image, new Dictionary<string, string> { { "Number", number }, { "Customer", customer }, { "Date", date } });
        }

        /// <summary>
        /// One batch: OpenScript, ReleaseDoc for each document, CloseScript; what each returned.
        /// </summary>
        internal KfxReturnValue[] Export(params ReleaseData[] documents)
        {
            var export = new ExporterExport();
            // OpenScript's result comes first and CloseScript's last, so n documents give n + 2
            // values; for example, two documents give four.
            var results = new List<KfxReturnValue> { export.OpenScript() };
            foreach (var document in documents)
            {
                export.DocumentData = document;
                results.Add(export.ReleaseDoc());
            }
            results.Add(export.CloseScript());
            return results.ToArray();
        }

        public void Dispose()
        {
            Directory.Delete(this.Folder, true);
        }

        internal static T Field<T>(object owner, string name)
        {
            // A name that matches no private instance field makes GetField return null, and this
            // line then throws NullReferenceException.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        internal static object Call(object owner, string name, params object[] args)
        {
            try
            {
                return owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);
            }
            catch (TargetInvocationException exception)
            {
                // Unwrapping lets a test see the exception the method itself threw, for example to
                // check its type or message.
                throw exception.InnerException;
            }
        }

        internal static void Click(Form form, string button)
        {
            Field<Button>(form, button).PerformClick();
        }

        /// <summary>
        /// Pumps the window messages until the condition holds, five seconds at most.
        /// </summary>
        internal static void Until(Func<bool> condition)
        {
            var end = DateTime.Now.AddSeconds(5);
            while (!condition() && DateTime.Now < end)
                Application.DoEvents();
            // The condition is checked again after the loop, so one that is still false after five
            // seconds fails the test.
            Xunit.Assert.True(condition());
        }

        /// <summary>
        /// Runs the action that opens a modal T, and acts on T once it shows; an exception closes
        /// it and fails the test.
        /// </summary>
        internal static void Drive<T>(Action open, Action<T> act) where T : Form
        {
            Exception failure = null;
            // A Windows Forms timer ticks on this thread's message loop, which the modal dialog
            // started by open keeps pumping while open blocks.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                var form = Application.OpenForms.OfType<T>().FirstOrDefault(shown => shown.Visible);
                if (null == form)
                    return;
                // The timer is stopped before act so that act runs only once, even if it opens
                // another dialog that pumps the loop.
                timer.Stop();
                try
                {
                    act(form);
                }
                catch (Exception exception)
                {
                    failure = exception;
                    // Closing the form ends its modal loop, so open returns and the failure is
                    // thrown from here.
                    form.Close();
                }
            };
            timer.Start();
            open();
            timer.Dispose();
            if (null != failure)
                throw failure;
        }
    }
}
