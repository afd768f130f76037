/*
 * Exercises the exporter's setup script through its two host entry points: RunUI, which shows the
 * setup dialog, and ActionEvent, which answers host actions. Each test opens a Host in a using
 * block and often saves starting settings with host.Save. It then runs the dialog while a callback
 * drives its controls and closes it with OK or Cancel. Results are checked by reading settings
 * back through a fresh ExporterSettings over host.Setup(), or by comparing the batch file's text
 * before and after. Controls and non-public methods are reached by name through Host.Field,
 * Host.Click and Host.Call, so renaming one in a dialog breaks these tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Kofax.ReleaseLib;
using TalneVel.Dialog;
using TalneVel.Setup;
using Xunit;

namespace TalneVel.Tests
{
    /// <summary>
    /// The setup script as the host starts it: RunUI and ActionEvent on a batch class.
    /// </summary>
    public class SetupTests
    {
        /// <summary>
        /// Builds a new ExporterSetup over the host's current setup data on every call, so a second
        /// RunUI in the same test opens on what the first one saved.
        /// </summary>
        private static void RunUI(Host host, Action<SetupDialog> act)
        {
            Host.Drive(() => new ExporterSetup { SetupData = host.Setup() }.RunUI(), act);
        }

        /// <summary>
        /// Single throws when no item or several items carry that caption, so a renamed or
        /// duplicated menu entry fails the test here instead of clicking the wrong item.
        /// </summary>
        private static void Pick(ContextMenuStrip menu, string text)
        {
            menu.Items.OfType<ToolStripMenuItem>().Single(item => item.Text == text).PerformClick();
        }

        [Fact]
        public void ConfigureOpensOnSavedSettings_OkSavesThemAndTheLinks_CancelChangesNothing()
        {
            using (var host = new Host())
            {
                host.Save(settings => settings.Folder = "box/Contracts");
                RunUI(host, dialog =>
                {
                    Assert.Equal("box/Contracts", dialog.Folder);
                    dialog.Folder = "box/Invoices/2026";
                    Host.Click(dialog, "btnOK");
                });
                Assert.Equal("box/Invoices/2026", new ExporterSettings(host.Setup()).Folder);
                // OK also wrote links whose sources are the host's index fields in this order,
                // although the test never touched the mappings.
                Assert.Equal(new[] { "Number", "Customer", "Date" }, host.Setup().Links.Select(link => link.Source));

                // Snapshot of the whole batch file: Cancel must leave it unchanged as text, not
                // just keep Folder at its saved value.
                var saved = File.ReadAllText(host.BatchFile);
                RunUI(host, dialog =>
                {
                    dialog.Folder = "box/Contracts";
                    Host.Click(dialog, "btnCancel");
                });
                Assert.Equal(saved, File.ReadAllText(host.BatchFile));
            }
        }

        [Fact]
        public void ConnectionSignsInOnFirstOpen_LoginRenewsTokens_OptionsSaved()
        {
            using (var host = new Host())
            {
                // Empty tokens make the dialog sign in when it opens, which the first assertion
                // inside checks.
                host.Save(settings => settings.ConnectionSettings.SaveTokens(string.Empty, string.Empty));
                string token = null;
                RunUI(host, dialog =>
                {
                    Assert.NotEmpty(dialog.ConnectionSettings.AccessToken);
                    Host.Click(dialog, "btnConnect");
                    // Read after btnConnect, so the assertion after OK proves the renewed token is
                    // the one saved.
                    token = dialog.ConnectionSettings.AccessToken;
                    // The timeout goes in through the text box rather than a property, so the
                    // saved 45 shows the text is parsed on OK.
                    Host.Field<TextBox>(dialog, "txtTimeOut").Text = "45";
                    dialog.RetryDelay = 12;
                    dialog.Log = true;
                    Host.Click(dialog, "btnOK");
                });
                var saved = new ExporterSettings(host.Setup());
                Assert.Equal(token, saved.ConnectionSettings.AccessToken);
                Assert.Equal(45, saved.ConnectionSettings.Timeout);
                Assert.Equal(12, saved.RetryDelay);
                Assert.True(saved.Log);

                // Both sign-ins fail on Load: once their messages are closed, the dialog closes unsaved.
                var before = File.ReadAllText(host.BatchFile);
                // The "gone" folder is never created, which makes both sign-ins fail when the
                // dialog loads.
                Environment.SetEnvironmentVariable("BOX_ACCOUNT_FOLDER", Path.Combine(host.Folder, "gone"));
                var timer = new Timer { Interval = 50 };
                // Every 50 ms this closes the first visible form that is not the setup dialog, so
                // each error message is dismissed and RunUI can return instead of waiting on a
                // modal box.
                timer.Tick += (sender, e) => Application.OpenForms.OfType<Form>().FirstOrDefault(form => form.Visible && !(form is SetupDialog))?.Close();
                timer.Start();
                // RunUI still answers Ok when the dialog closes unsaved; the file comparison below
                // is what shows nothing was written.
                Assert.Equal(KfxReturnValue.KfxReturnValueOk, new ExporterSetup { SetupData = host.Setup() }.RunUI());
                timer.Dispose();
                Assert.Equal(before, File.ReadAllText(host.BatchFile));
            }
        }

        [Fact]
        public void OutputOffersTheHostsMultipageTypes_DefaultsToType5_PdfDisablesThem()
        {
            using (var host = new Host())
            {
                // With -1 saved, the dialog picks the type itself on open; the assertion inside
                // expects 5.
                host.Save(settings => settings.TifFormat = -1);
                RunUI(host, dialog =>
                {
                    var types = Host.Field<ComboBox>(dialog, "lstTifFormat");
                    // The list must hold exactly these three captions, in this order.
                    Assert.Equal(new[] { "Multipage TIFF - CCITT Group 4", "Multipage TIFF - JPEG", "Multipage TIFF - Uncompressed" }, types.Items.Cast<object>().Select(type => type.ToString()));
                    Assert.Equal(5, dialog.TifFormat);
                    // PDF disables the TIFF type list; the file type is set back to Tif before
                    // choosing type 2 so that choice is what gets saved.
                    dialog.FileType = ExporterSettings.ImageFileType.Pdf;
                    Assert.False(types.Enabled);
                    dialog.FileType = ExporterSettings.ImageFileType.Tif;
                    dialog.TifFormat = 2;
                    Host.Click(dialog, "btnOK");
                });
                var saved = new ExporterSettings(host.Setup());
                Assert.Equal(ExporterSettings.ImageFileType.Tif, saved.FileType);
                Assert.Equal(2, saved.TifFormat);
            }
        }

        [Fact]
        public void BrowseShowsTheAccountsFoldersAndSelectsTheSavedPath()
        {
            using (var host = new Host())
            {
                host.Save(settings => settings.Folder = "box/Invoices/2026");
                RunUI(host, dialog =>
                {
                    // Clicking btnFolder opens BrowseFolderDialog, which the second callback
                    // receives.
                    Host.Drive<BrowseFolderDialog>(() => Host.Click(dialog, "btnFolder"), browse =>
                    {
                        var tree = Host.Field<TreeView>(browse, "lstFolders");
                        // Waits because the browse dialog does not report the saved path as soon
                        // as it appears.
                        Host.Until(() => "box/Invoices/2026" == browse.Folder);
                        // The first root node's children are the account's folders; selecting one
                        // sets Folder to "box/" followed by its name.
                        Assert.Equal(new[] { "Contracts", "Invoices" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(node => node.Text));
                        tree.SelectedNode = tree.Nodes[0].Nodes[0];
                        Assert.Equal("box/Contracts", browse.Folder);
                        Host.Click(browse, "btnOK");
                    });
                    // OK in the browse dialog copies its folder into the setup dialog; the Cancel
                    // that follows discards it.
                    Assert.Equal("box/Contracts", dialog.Folder);
                    Host.Click(dialog, "btnCancel");
                });
            }
        }

        [Fact]
        public void FileNameMenuInsertsTokens_SampleFollows_InvalidPatternTurnsRed()
        {
            using (var host = new Host())
            {
                host.Save(settings => settings.FileName = string.Empty);
                RunUI(host, dialog =>
                {
                    var menu = Host.Field<ContextMenuStrip>(dialog, "popupMenuFileName");
                    var text = Host.Field<TextBox>(dialog, "txtFileName");
                    var sample = Host.Field<Label>(dialog, "txtSampleFileName");
                    Pick(menu, "Batch name");
                    // Moves the caret to the end so the second token is appended after the first
                    // rather than inserted before it.
                    text.SelectionStart = text.TextLength;
                    Pick(menu, "Customer");
                    // Batch fields are shown in braces and index fields in square brackets.
                    Assert.Equal("{Batch name}[Customer]", text.Text);
                    // The sample label is rebuilt from the pattern after each insertion.
                    Assert.Equal("Batch001@Customer.TIF", sample.Text);

                    // An unclosed brace makes the pattern invalid: the text turns red and the
                    // sample is cleared.
                    text.Text = "{Batch name";
                    Assert.Equal(System.Drawing.Color.Red, text.ForeColor);
                    Assert.Equal(string.Empty, sample.Text);

                    text.Text = "{Batch name}_{Document number}";
                    dialog.Description = "Customer";
                    Host.Click(dialog, "btnOK");
                });
                var saved = new ExporterSettings(host.Setup());
                // The saved pattern uses token names without spaces, so "{Batch name}" is stored
                // as "{BatchName}".
                Assert.Equal("{BatchName}_{DocumentNumber}", saved.FileName);
                Assert.Equal("Customer", saved.Description);
            }
        }

        [Fact]
        public void MetadataTemplateAndMappingsAreAddedModifiedDeletedAndSaved()
        {
            using (var host = new Host())
            {
                host.Save();
                RunUI(host, dialog =>
                {
                    Host.Field<ComboBox>(dialog, "lstTemplate").Text = "Invoice";
                    var mappings = Host.Field<ListBox>(dialog, "lstMapping");
                    // Each pass opens IndexFieldMappingDialog from btnMappingAdd and maps an index
                    // field to the metadata field of the same name.
                    foreach (var field in new[] { "Customer", "Date" })
                    {
                        Host.Drive<IndexFieldMappingDialog>(() => Host.Click(dialog, "btnMappingAdd"), mapping =>
                        {
                            Host.Field<ComboBox>(mapping, "lstIndexField").Text = field;
                            Host.Field<ComboBox>(mapping, "lstMetadataField").Text = field;
                            Host.Click(mapping, "btnOK");
                        });
                    }
                    // Modify and delete act on the list's selected entry.
                    mappings.SelectedIndex = 0;
                    Host.Drive<IndexFieldMappingDialog>(() => Host.Click(dialog, "btnMappingModify"), mapping =>
                    {
                        Assert.Equal("Customer", Host.Field<ComboBox>(mapping, "lstIndexField").Text);
                        Host.Field<ComboBox>(mapping, "lstMetadataField").Text = "Number";
                        Host.Click(mapping, "btnOK");
                    });
                    // After the modify, index 1 is the Date mapping, so deleting it leaves only
                    // Customer.
                    mappings.SelectedIndex = 1;
                    Host.Click(dialog, "btnMappingDelete");
                    Host.Click(dialog, "btnOK");
                });
                var saved = new ExporterSettings(host.Setup());
                Assert.Equal("Invoice", saved.TemplateName);
                var only = Assert.Single(saved.FieldMapping);
                // KofaxFieldId 1 is Customer's position among the host's index fields Number,
                // Customer and Date, counting from 0.
                Assert.Equal(new object[] { "Customer", 1, "Number" }, new object[] { only.KofaxFieldName, only.KofaxFieldId, only.DestinationFieldName });
            }
        }

        [Fact]
        public void DateFormatMenuInsertsDateParts()
        {
            using (var host = new Host())
            {
                host.Save();
                RunUI(host, dialog =>
                {
                    var text = Host.Field<TextBox>(dialog, "txtDateFormat");
                    text.Text = "DD.MM.YY";
                    // Selects "YY", characters 6 and 7, which the menu item replaces, so
                    // "DD.MM.YY" becomes "DD.MM.YYYY".
                    text.Select(6, 2);
                    Pick(Host.Field<ContextMenuStrip>(dialog, "popupMenuDateFormat"), "YYYY - Year (4 digits)");
                    Host.Click(dialog, "btnOK");
                });
                Assert.Equal("DD.MM.YYYY", new ExporterSettings(host.Setup()).DateFormat);
            }
        }

        [Fact]
        public void LicenceShowsDemonstrationMode_OpensActivation_OkRefusesAllButTiffType2()
        {
            using (var host = new Host())
            {
                host.Save();
                RunUI(host, dialog =>
                {
                    // Waits because the licence state is not yet in the title when the dialog
                    // first appears.
                    Host.Until(() => dialog.Text.EndsWith(" - Setup - Demonstration mode"));
                    var activation = false;
                    // Closing the activation dialog at once is enough; the flag only proves
                    // btnLicense opened it.
                    Host.Drive<GALRANIA.Common.ActivationDialog>(() => Host.Click(dialog, "btnLicense"), shown =>
                    {
                        activation = true;
                        shown.Close();
                    });
                    Assert.True(activation);

                    dialog.FileType = ExporterSettings.ImageFileType.Pdf;
                    // ValidateExportSettings is called directly: in demonstration mode it throws
                    // for PDF and for TIFF type 5, and passes for type 2.
                    Assert.Contains("The PDF image file type is not available.", Assert.ThrowsAny<Exception>(() => Host.Call(dialog, "ValidateExportSettings")).Message);
                    dialog.FileType = ExporterSettings.ImageFileType.Tif;
                    dialog.TifFormat = 5;
                    Assert.Contains("The only TIFF image file type available is Multipage TIFF - Uncompressed.", Assert.ThrowsAny<Exception>(() => Host.Call(dialog, "ValidateExportSettings")).Message);
                    dialog.TifFormat = 2;
                    Host.Call(dialog, "ValidateExportSettings");
                    Host.Click(dialog, "btnCancel");
                });
            }
        }

        [Fact]
        public void HelpButtonF1AndTitleBarQuestionMarkOpenTheHelpPage()
        {
            using (var host = new Host())
            {
                // With no URL opener set up, Mono runs the URL as a program found on PATH: a script
                // at that path records each opening.
                var opened = Path.Combine(host.Folder, "opened.txt");
                // The help script is placed under the host folder at the path made of the help
                // URL's segments, so running the URL from there finds it.
                var page = Path.Combine(host.Folder, "http:", "vendor.example", "box", "box-help");
                Directory.CreateDirectory(Path.GetDirectoryName(page));
                File.WriteAllText(page, "#!/bin/sh\necho opened >> " + opened + "\n");
                // Marks the script executable; otherwise starting it would fail and nothing would
                // be recorded.
                System.Diagnostics.Process.Start("chmod", "+x " + page).WaitForExit();
                var path = Environment.GetEnvironmentVariable("PATH");
                // Puts the host folder first on PATH; the finally block restores the old value so
                // later tests see the original.
                Environment.SetEnvironmentVariable("PATH", host.Folder + ":" + path);
                host.Save();
                try
                {
                    RunUI(host, dialog =>
                    {
                        Host.Click(dialog, "btnHelp");
                        // Calls ProcessCmdKey with F1 directly, because no key is actually
                        // pressed; an empty Message is passed.
                        Host.Call(dialog, "ProcessCmdKey", new Message(), Keys.F1);
                        Host.Call(dialog, "SetupDialog_HelpButtonClicked", dialog, new System.ComponentModel.CancelEventArgs());
                        // Three lines means each of the three routes opened the page once; the
                        // wait is needed because the script runs as a separate process.
                        Host.Until(() => File.Exists(opened) && 3 == File.ReadAllLines(opened).Length);
                        Host.Click(dialog, "btnCancel");
                    });
                }
                finally
                {
                    Environment.SetEnvironmentVariable("PATH", path);
                }
            }
        }

        /// <summary>
        /// ActionEvent takes the action and two strings by reference; this passes empty strings and
        /// returns only the result code.
        /// </summary>
        private static KfxReturnValue Act(ExporterSetup setup, KfxActionValue action)
        {
            string str1 = string.Empty, str2 = string.Empty;
            return setup.ActionEvent(ref action, ref str1, ref str2);
        }

        /// <summary>
        /// Reports whether act showed a SetupDialog; if it did, Cancel closes it so act can return.
        /// </summary>
        private static bool OpensSetup(Action act)
        {
            var opened = false;
            Host.Drive<SetupDialog>(act, dialog =>
            {
                opened = true;
                Host.Click(dialog, "btnCancel");
            });
            return opened;
        }

        [Fact]
        public void HostActionsOpenSetupSaveValidateAndAnswer()
        {
            using (var host = new Host())
            {
                var setup = new ExporterSetup { SetupData = host.Setup() };
                // Configure answers Ok without showing the dialog; it arms the next folder select,
                // as the second action test shows.
                Assert.Equal(KfxReturnValue.KfxReturnValueOk, Act(setup, KfxActionValue.KfxActionConfigure));
                Assert.True(OpensSetup(() => Assert.Equal(KfxReturnValue.KfxReturnValueOk, Act(setup, KfxActionValue.KfxActionAfterExportFolderSelect))));
                Assert.True(OpensSetup(() => Act(setup, KfxActionValue.KfxActionRun)));
                // Both dialogs were cancelled, so no batch file has been written yet.
                Assert.False(File.Exists(host.BatchFile));
                Assert.Equal(KfxReturnValue.KfxReturnValueOk, Act(setup, KfxActionValue.KfxActionOk));
                // KfxActionOk saves the setup and records a BoxKC.Version custom property.
                Assert.Contains("BoxKC.Version", host.Setup().CustomProperties.Keys);
                Assert.Equal(KfxReturnValue.KfxReturnValueOk, Act(setup, KfxActionValue.KfxActionInitialize));
                // An action value the script does not handle, such as 99, is answered with
                // DoesNotSupport.
                Assert.Equal(KfxReturnValue.KfxReturnValueDoesNotSupport, Act(setup, (KfxActionValue)99));

                // This setup data's only index field is Number, so the saved links to Customer and
                // Date no longer match: Validate fails and logs exactly one error naming the
                // action.
                var changed = new ExporterSetup { SetupData = new ReleaseSetupData(host.BatchFile, new[] { "Number" }) };
                Assert.Equal(KfxReturnValue.KfxReturnValueFail, Act(changed, KfxActionValue.KfxActionValidate));
                Assert.Contains("ActionEvent: KfxActionValidate", Assert.Single(changed.SetupData.ErrorLog));
                Assert.Equal(KfxReturnValue.KfxReturnValueOk, Act(setup, KfxActionValue.KfxActionValidate));
            }
        }

        [Fact]
        public void FolderSelectOpensSetupOnlyAfterAConfigureThatNoExportCleared()
        {
            using (var host = new Host())
            {
                var setup = new ExporterSetup { SetupData = host.Setup() };
                // Without a prior Configure, folder select opens nothing.
                Assert.False(OpensSetup(() => Act(setup, KfxActionValue.KfxActionAfterExportFolderSelect)));
                Act(setup, KfxActionValue.KfxActionConfigure);
                // AfterDocumentExport clears the pending Configure, so the next folder select
                // still opens nothing.
                Act(setup, KfxActionValue.KfxActionAfterDocumentExport);
                Assert.False(OpensSetup(() => Act(setup, KfxActionValue.KfxActionAfterExportFolderSelect)));
                Act(setup, KfxActionValue.KfxActionConfigure);
                Assert.True(OpensSetup(() => Act(setup, KfxActionValue.KfxActionAfterExportFolderSelect)));
                // The armed state is used up: a second folder select after one that opened the
                // dialog opens nothing.
                Assert.False(OpensSetup(() => Act(setup, KfxActionValue.KfxActionAfterExportFolderSelect)));
            }
        }

        [Fact]
        public void MappingRefusesAnEmptyChoiceAndADestinationThatAnotherEntryMaps()
        {
            // Drives the mapping dialog alone, without a host; the last constructor argument is -1
            // for a new entry and 0 to edit the first existing mapping.
            var fields = new[] { new GALRANIA.Common.Kofax.KfxIndexField("Number"), new GALRANIA.Common.Kofax.KfxIndexField("Customer") };
            var existing = new[] { new IndexFieldMapping("Number", 0, "Number"), new IndexFieldMapping("Customer", 1, "Customer") };
            using (var dialog = new IndexFieldMappingDialog(new[] { "Number", "Customer" }, fields, existing, -1))
            {
                // With nothing chosen, CreateMapping throws a message asking for a selection.
                Assert.Contains("Please select", Assert.ThrowsAny<Exception>(() => Host.Call(dialog, "CreateMapping")).Message);
                Host.Field<ComboBox>(dialog, "lstIndexField").Text = "Customer";
                Host.Field<ComboBox>(dialog, "lstMetadataField").Text = "Number";
                // Number is already the destination of the first entry, so a new entry may not map
                // to it.
                Assert.Contains("mapped already", Assert.ThrowsAny<Exception>(() => Host.Call(dialog, "CreateMapping")).Message);
            }
            using (var dialog = new IndexFieldMappingDialog(new[] { "Number", "Customer" }, fields, existing, 0))
            {
                Host.Field<ComboBox>(dialog, "lstIndexField").Text = "Customer";
                // When editing entry 0, that entry's own destination Number may be reused; the
                // result's text is the destination followed by the index field.
                Assert.Equal("Number - Customer", Host.Call(dialog, "CreateMapping").ToString());
            }
        }
    }
}
