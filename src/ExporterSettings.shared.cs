/*
 * Holds the export connector's settings, reads them from and writes them to the setup's custom
 * properties, and handles setup-time action events. Every constructor ends in Deserialize, which
 * reads a version number and then the fields stored for that version, falling back to built-in
 * defaults when any read fails. Serialize always writes the version 2 layout and then rebuilds the
 * setup's links from the document index fields, and Save pairs it with Settings.Apply. Setup edits
 * the values in a dialog and saves only on OK. ActionEvent routes host actions to Setup, Save or
 * Validate, using a static flag to carry a Configure request into a later folder-select event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using GALRANIA.Common;
using GALRANIA.Common.Kofax;

using Kofax.ReleaseLib;

namespace TalneVel
{
    /// <summary>
    /// Builds on KfxReleaseSettings, whose DocumentIndexFields, CustomProperties, Settings and
    /// SaveCaller members it uses to read, write and apply the values.
    /// </summary>
    internal class ExporterSettings : KfxReleaseSettings
    {
        /// <summary>
        /// Shared by every instance; its Id is handed to each Deserializer and Serializer, and its
        /// Label appears in the unexpected-version error and in the ActionEvent log entry.
        /// </summary>
        internal static ExporterInfo Exporter = new ExporterInfo("BoxKC", "Box for Kofax Capture");

        /// <summary>
        /// Stored as its integer value (Pdf 0, Tif 1) and cast back without a range check, so
        /// reordering or inserting members changes what saved settings mean.
        /// </summary>
        internal enum ImageFileType { Pdf, Tif };

        /// <summary>
        /// Static because ExporterSetup.ActionEvent builds a new ExporterSettings for every event;
        /// an instance field would be lost between the Configure event that sets it and the later
        /// AfterExportFolderSelect event that reads and clears it.
        /// </summary>
        private static bool m_OpenSetup = false;

        /// <summary>
        /// Set to false at the start of Deserialize, and back to true when reading fails and the
        /// defaults are put back.
        /// </summary>
        internal bool UsingDefaults = true;

        // Basic
        internal CB_Box.Box.ConnectionSettings ConnectionSettings = new CB_Box.Box.ConnectionSettings();

        // Advanced
        internal bool Log;
        /// <summary>
        /// Only version 2 data stores RetryDelay and only versions 1 and 2 store Log, so reading
        /// older data from a constructor leaves these initializer values in place.
        /// </summary>
        internal int RetryDelay = 30;

        // Output
        internal ImageFileType FileType = ImageFileType.Pdf;
        internal int TifFormat = TifFoldinFormat.TifFoldinFormat_None;
        internal string Folder = String.Empty;
        internal string FileName = String.Empty;
        internal string Description = String.Empty;
        internal string TemplateName = String.Empty;
        /// <summary>
        /// Names of index fields in their saved order; Deserialize fills it from the
        /// IndexFieldOrder.Count and IndexFieldOrder.Name.&lt;i&gt; keys.
        /// </summary>
        internal string[] IndexFieldOrder = new string[0];

        // Fields
        internal IndexFieldMapping[] FieldMapping = new IndexFieldMapping[0];
        /// <summary>
        /// Default and fallback value, also restored when reading fails.
        /// </summary>
        internal string DateFormat = "YYYYMMDD";

        /// <summary>
        /// Recomputed on every get by passing the saved IndexFieldOrder to the base overload of the
        /// same name.
        /// </summary>
        internal KfxIndexValue[] SortedDocumentIndexValues
        {
            get { return this.SortedDocumentIndexValues(this.IndexFieldOrder); }
        }

        /// <summary>
        /// Each constructor hands its arguments to the matching base constructor and then calls
        /// Deserialize, so a new instance holds either the stored values or the defaults.
        /// </summary>
        internal ExporterSettings(Kofax.ReleaseLib.ReleaseSetupData settings)
            : base(settings)
        {
            this.Deserialize();
        }

        internal ExporterSettings(Kofax.ReleaseLib.ReleaseData settings, ExporterInfo exporter)
            : base(settings, exporter)
        {
            this.Deserialize();
        }

        /// <summary>
        /// Passes false as the base cleanUp argument, making it the same as the overload below
        /// called with false.
        /// </summary>
        internal ExporterSettings(Kofax.ReleaseLib.ReleaseData settings)
            : base(settings, false)
        {
            this.Deserialize();
        }

        internal ExporterSettings(Kofax.ReleaseLib.ReleaseData settings, Boolean cleanUp)
            : base(settings, cleanUp)
        {
            this.Deserialize();
        }

        internal void Deserialize()
        {
            // Fetched once before reading and passed to each IndexFieldMapping constructor.
            KfxIndexField[] kofaxIndexFields = this.DocumentIndexFields;

            // Cleared before reading; only the catch block below sets it back to true.
            this.UsingDefaults = false;

            using (var reader = new Deserializer(Exporter.Id, this.CustomProperties))
            {
                try
                {
                    // The version selects which keys follow: 0 has no Log or RetryDelay, 1 adds
                    // Log, and 2 adds RetryDelay. Fields a version lacks keep their current
                    // values.
                    int version = reader.ReadInt32("Version");
                    switch (version)
                    {
                        case 0:
                            this.ConnectionSettings = CB_Box.Box.ConnectionSettings.Deserialize(reader, "ConnectionSettings");
                            this.FileType = (ImageFileType)reader.ReadInt32("FileType");
                            this.TifFormat = reader.ReadInt32("TifFormat");
                            this.Folder = reader.ReadString("Folder");
                            this.FileName = reader.ReadString("FileName");
                            this.Description = reader.ReadString("Description");
                            this.TemplateName = reader.ReadString("Template");
                            // Count first, then one key per name; a count of 2 reads
                            // IndexFieldOrder.Name.0 and IndexFieldOrder.Name.1. A negative count
                            // makes the array allocation throw, which sends everything to the
                            // defaults.
                            this.IndexFieldOrder = new String[reader.ReadInt32("IndexFieldOrder.Count")];
                            for (int i = 0; i < this.IndexFieldOrder.Length; ++i)
                                this.IndexFieldOrder[i] = reader.ReadString("IndexFieldOrder.Name" + "." + i.ToString());

                            var fieldMapping = new List<IndexFieldMapping>();
                            for (int i = 0; i < reader.ReadInt32("FieldMappingCount"); ++i)
                            {
                                // Each mapping is read in its own try, so one entry whose read
                                // throws, such as one with an unknown version, is dropped while
                                // the rest still load; FieldMapping can end up shorter than
                                // FieldMappingCount.
                                try
                                {
                                    fieldMapping.Add(new IndexFieldMapping(reader, "FieldMapping" + "." + i.ToString(), kofaxIndexFields));
                                }
                                catch (Exception)
                                {
                                }
                            }
                            this.FieldMapping = fieldMapping.ToArray();
                            this.DateFormat = reader.ReadString("DateFormat");

                            break;
                        // Same layout as version 0 apart from the Log value read right after the
                        // connection settings.
                        case 1:
                            this.ConnectionSettings = CB_Box.Box.ConnectionSettings.Deserialize(reader, "ConnectionSettings");

                            this.Log = reader.ReadBoolean("Log");

                            this.FileType = (ImageFileType)reader.ReadInt32("FileType");
                            this.TifFormat = reader.ReadInt32("TifFormat");
                            this.Folder = reader.ReadString("Folder");
                            this.FileName = reader.ReadString("FileName");
                            this.Description = reader.ReadString("Description");
                            this.TemplateName = reader.ReadString("Template");
                            this.IndexFieldOrder = new String[reader.ReadInt32("IndexFieldOrder.Count")];
                            for (int i = 0; i < this.IndexFieldOrder.Length; ++i)
                                this.IndexFieldOrder[i] = reader.ReadString("IndexFieldOrder.Name" + "." + i.ToString());

                            var fieldMapping2 = new List<IndexFieldMapping>();
                            for (int i = 0; i < reader.ReadInt32("FieldMappingCount"); ++i)
                            {
                                try
                                {
                                    fieldMapping2.Add(new IndexFieldMapping(reader, "FieldMapping" + "." + i.ToString(), kofaxIndexFields));
                                }
                                catch (Exception)
                                {
                                }
                            }
                            this.FieldMapping = fieldMapping2.ToArray();
                            this.DateFormat = reader.ReadString("DateFormat");

                            break;
                        // Matches what Serialize writes, key for key and in the same order.
                        case 2:
                            this.ConnectionSettings = CB_Box.Box.ConnectionSettings.Deserialize(reader, "ConnectionSettings");

                            this.Log = reader.ReadBoolean("Log");
                            this.RetryDelay = reader.ReadInt32("RetryDelay");

                            this.FileType = (ImageFileType)reader.ReadInt32("FileType");
                            this.TifFormat = reader.ReadInt32("TifFormat");
                            this.Folder = reader.ReadString("Folder");
                            this.FileName = reader.ReadString("FileName");
                            this.Description = reader.ReadString("Description");
                            this.TemplateName = reader.ReadString("Template");
                            this.IndexFieldOrder = new String[reader.ReadInt32("IndexFieldOrder.Count")];
                            for (int i = 0; i < this.IndexFieldOrder.Length; ++i)
                                this.IndexFieldOrder[i] = reader.ReadString("IndexFieldOrder.Name" + "." + i.ToString());

                            var fieldMapping3 = new List<IndexFieldMapping>();
                            for (int i = 0; i < reader.ReadInt32("FieldMappingCount"); ++i)
                            {
                                try
                                {
                                    fieldMapping3.Add(new IndexFieldMapping(reader, "FieldMapping" + "." + i.ToString(), kofaxIndexFields));
                                }
                                catch (Exception)
                                {
                                }
                            }
                            this.FieldMapping = fieldMapping3.ToArray();
                            this.DateFormat = reader.ReadString("DateFormat");

                            break;
                        // Any other version, including one newer than 2, is thrown into the catch
                        // below and ends in the defaults.
                        default:
                            throw new Exception(Exporter.Label + ": Deserialization: Unexpected version.");
                    }
                }
                catch (Exception)
                {
                    // Every field is reset, not only the one that failed, so values from a partial
                    // read never mix with defaults. These values repeat the field initializers and
                    // must be kept in step with them.
                    this.UsingDefaults = true;
                    this.ConnectionSettings = new CB_Box.Box.ConnectionSettings();
                    this.Log = false;
                    this.RetryDelay = 30;
                    this.FileType = ImageFileType.Pdf;
                    this.TifFormat = TifFoldinFormat.TifFoldinFormat_None;
                    this.Folder = String.Empty;
                    this.FileName = String.Empty;
                    this.Description = String.Empty;
                    this.TemplateName = String.Empty;
                    this.IndexFieldOrder = new String[0];
                    this.FieldMapping = new IndexFieldMapping[0];
                    this.DateFormat = "YYYYMMDD";
                }
            }
        }

        /// <summary>
        /// Writes the version 2 layout under the same keys Deserialize reads, then rebuilds the
        /// setup's links; in this class it runs only through Save, which applies the settings
        /// afterwards.
        /// </summary>
        internal void Serialize()
        {
            using (var writer = new Serializer(Exporter.Id, this.CustomProperties))
            {
                // Always the newest version, so data read in an older layout is stored as version
                // 2 the next time it is saved.
                writer.Write("Version", 2);

                this.ConnectionSettings.Serialize(writer, "ConnectionSettings");
                writer.Write("Log", this.Log);
                writer.Write("RetryDelay", this.RetryDelay);

                writer.Write("FileType", (int)this.FileType);
                writer.Write("TifFormat", this.TifFormat);
                writer.Write("Folder", this.Folder);
                writer.Write("FileName", this.FileName);
                writer.Write("Description", this.Description);
                writer.Write("Template", this.TemplateName);
                // The order written comes from the current DocumentIndexFields rather than from
                // IndexFieldOrder, so saving records the present fields and their order.
                writer.Write("IndexFieldOrder.Count", this.DocumentIndexFields.Length);
                for (int i = 0; i < this.DocumentIndexFields.Length; ++i)
                    writer.Write("IndexFieldOrder.Name" + "." + i.ToString(), this.DocumentIndexFields[i].Name);

                // Each mapping writes its own keys under FieldMapping.<i>, e.g.
                // FieldMapping.0.Version and FieldMapping.0.KofaxFieldName.
                writer.Write("FieldMappingCount", this.FieldMapping.Length);
                for (int i = 0; i < this.FieldMapping.Length; ++i)
                    this.FieldMapping[i].Serialize(writer, "FieldMapping" + "." + i.ToString());

                writer.Write("DateFormat", this.DateFormat);
                
                this.SaveCaller();

                // Links are cleared and rebuilt with one index-sourced link per document index
                // field, named after that field; Validate later checks every index link's source
                // against these names.
                this.Settings.Links.RemoveAll ();
                foreach (KfxIndexField kfxIndexField in this.DocumentIndexFields)
                    this.Settings.Links.Add(kfxIndexField.Name, KfxLinkSourceType.KfxLinkSourceTypeIndex, kfxIndexField.Name);
                // Fixed values for the host's image, text and PDF options, set on every save
                // whatever the dialog held.
                this.Settings.ImageFilePath = string.Empty;
                this.Settings.TextFilePath = string.Empty;
                this.Settings.SkipFirstPage = 0;
                this.Settings.KofaxPDFPath = string.Empty;
                this.Settings.KofaxPDFReleaseScriptEnabled = true;
            }
        }

        /// <summary>
        /// Returns true only when the dialog closes with OK. The dialog gets the current values and
        /// this instance; on any other result nothing is copied back or saved.
        /// </summary>
        internal bool Setup()
        {
            var dialog = new Dialog.SetupDialog(this, this.ConnectionSettings)
                {
                    Log = this.Log,
                    RetryDelay = this.RetryDelay,
                    
                    FileType = this.FileType,
                    TifFormat = this.TifFormat,
                    Folder = this.Folder,
                    FileName = this.FileName,
                    Description = this.Description,
                    TemplateName = this.TemplateName,

                    FieldMapping = this.FieldMapping,
                    DateFormat = this.DateFormat
                };
            if (System.Windows.Forms.DialogResult.OK == dialog.ShowDialog())
            {
                // Values are copied back before the dialog is disposed, since they are read from
                // its properties.
                this.ConnectionSettings = dialog.ConnectionSettings;

                this.Log = dialog.Log;
                this.RetryDelay = dialog.RetryDelay;

                this.FileType = dialog.FileType;
                this.TifFormat = dialog.TifFormat;
                this.Folder = dialog.Folder;
                this.FileName = dialog.FileName;
                this.Description = dialog.Description;
                this.TemplateName = dialog.TemplateName;
                
                this.FieldMapping = dialog.FieldMapping;
                this.DateFormat = dialog.DateFormat;
                dialog.Dispose();

                // Writes and applies at once, so OK in the dialog persists the settings without
                // waiting for another host event.
                this.Save();

                return true;
            }

            dialog.Dispose();
            return false;
        }

        /// <summary>
        /// Each handled action falls through by goto case to the shared group that returns Ok. Any
        /// exception from Setup, Save or Validate is logged and turned into Fail, and actions not
        /// listed return DoesNotSupport.
        /// </summary>
        internal KfxReturnValue ActionEvent(KfxActionValue actionId, String str1, String str2)
        {
            try
            {
                switch (actionId)
                {
                    case KfxActionValue.KfxActionAfterDocumentExport:
                        // After a document export, a pending Configure request is dropped without
                        // opening the dialog.
                        m_OpenSetup = false;
                        goto case KfxActionValue.KfxActionOnCommonDocProperties;
                    case KfxActionValue.KfxActionAfterExportFolderSelect:
                        // Opens the dialog only when a Configure event came earlier; the flag is
                        // cleared either way, so one request opens it at most once.
                        if (m_OpenSetup)
                        {
                            this.Setup();
                        }
                        m_OpenSetup = false;
                        goto case KfxActionValue.KfxActionOnCommonDocProperties;
                    case KfxActionValue.KfxActionClose:
                        this.Save();
                        goto case KfxActionValue.KfxActionOnCommonDocProperties;
                    case KfxActionValue.KfxActionConfigure:
                        // Only records the request; the dialog opens at the next
                        // AfterExportFolderSelect.
                        m_OpenSetup = true;
                        goto case KfxActionValue.KfxActionOnCommonDocProperties;
                    case KfxActionValue.KfxActionOk:
                        this.Save();
                        goto case KfxActionValue.KfxActionOnCommonDocProperties;
                    case KfxActionValue.KfxActionRun:
                        // The result of Setup is ignored, so Ok is returned whether the dialog was
                        // confirmed or cancelled.
                        this.Setup();
                        goto case KfxActionValue.KfxActionOnCommonDocProperties;
                    case KfxActionValue.KfxActionValidate:
                        // Validate throws on a mismatch, which the catch below turns into Fail.
                        this.Validate();
                        goto case KfxActionValue.KfxActionOnCommonDocProperties;
                    case KfxActionValue.KfxActionOnCommonDocProperties:
                    case KfxActionValue.KfxActionOnCommonBatchProperties:
                    case KfxActionValue.KfxActionEveryInterval:
                    case KfxActionValue.KfxActionIndetify:
                    case KfxActionValue.KfxActionInitialize:
                    case KfxActionValue.KfxActionOnUnitCommonProperties:
                        return KfxReturnValue.KfxReturnValueOk;
                    default:
                        return KfxReturnValue.KfxReturnValueDoesNotSupport;
                }
            }
            catch (Exception ex)
            {
                // Logs the action name along with the exception before reporting failure to the
                // host.
                Utilities.Log(this.Settings, String.Format("Export Connector: {0}", Exporter.Label), String.Format("ActionEvent: {0}", actionId.ToString()), ex);
                return KfxReturnValue.KfxReturnValueFail;
            }
        }

        /// <summary>
        /// Order matters: the custom properties and links are written first, then Settings.Apply is
        /// called.
        /// </summary>
        private void Save()
        {
            this.Serialize();
            this.Settings.Apply();
        }

        /// <summary>
        /// Examines only links whose source type is index. A link sourced from a field named Amount
        /// fails if no document index field is named Amount, as after that field is renamed or
        /// removed since the last save.
        /// </summary>
        private void Validate()
        {
            KfxIndexField[] kofaxIndexFields = this.DocumentIndexFields;

            foreach (Link link in this.Settings.Links)
            {
                if (link.SourceType == KfxLinkSourceType.KfxLinkSourceTypeIndex)
                {
                    bool found = false;
                    foreach (KfxIndexField kofaxIndexField in kofaxIndexFields)
                    {
                        // Exact, case-sensitive comparison of names.
                        if (kofaxIndexField.Name == link.Source)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        throw new Exception("Invalid field mapping. Please open the Export Connector Setup dialog and click OK.");
                    }
                }
            }
        }
    }
}
