/*
 * Presents the host's setup data, or one document's release data, through the members that a
 * connector's settings code reads. The constructor taking ReleaseSetupData fills Settings. The two
 * constructors taking ReleaseData fill the document and either an ExporterInfo, which
 * IsExportActivated needs, or the clean-up flag. Members that serve both phases choose their
 * source by whether Settings is null; the rest read only one side, so each must be used with the
 * matching constructor. SaveCaller stores the host's name in the custom properties at setup, and
 * Caller finds it there again at release.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Kofax.ReleaseLib;

namespace GALRANIA.Common.Kofax
{
    /// <summary>
    /// The release side, driven in this order: OpenScript, then DocumentData set and ReleaseDoc
    /// called once per document, then CloseScript.
    /// </summary>
    public interface IKfxReleaseScript
    {
        ReleaseData DocumentData { get; set; }

        KfxReturnValue OpenScript();

        KfxReturnValue ReleaseDoc();

        KfxReturnValue CloseScript();
    }

    public interface IKfxReleaseSetupScript
    {
        ReleaseSetupData SetupData { get; set; }

        KfxReturnValue OpenScript();

        KfxReturnValue RunUI();

        KfxReturnValue CloseScript();

        KfxReturnValue ActionEvent(ref KfxActionValue actionId, ref string str1, ref string str2);
    }

    public class KfxIndexField
    {
        public KfxIndexField(string name)
        {
            this.Name = name;
        }

        public string Name { get; }
    }

    public class KfxIndexValue
    {
        public KfxIndexValue(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; }

        public string Value { get; }
    }

    public class KfxImageFileFormat
    {
        private readonly string m_Description;

        public KfxImageFileFormat(int imageFormat, string description)
        {
            this.ImageFormat = imageFormat;
            this.m_Description = description;
        }

        public int ImageFormat { get; }

        /// <summary>
        /// Returns the description, so a list control that shows these objects displays that text.
        /// </summary>
        public override string ToString()
        {
            return this.m_Description;
        }
    }

    /// <summary>
    /// The host application that runs the setup.
    /// </summary>
    public class KfxApplication
    {
        public KfxApplication(string name)
        {
            this.Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// Wraps the host's setup data, or one document's release data, for a connector's settings.
    /// </summary>
    public class KfxReleaseSettings : IDisposable
    {
        private const string CallerId = "KfxReleaseSettings";

        /// <summary>
        /// The TIFF files that TifFileName made in this session; disposing settings built with
        /// cleanUp deletes them.
        /// </summary>
        private static readonly List<string> m_TemporaryFiles = new List<string>();

        private readonly ReleaseData m_Document;
        private readonly ExporterInfo m_Exporter;
        /// <summary>
        /// Set only by the clean-up constructor; the other constructors leave it false, so their
        /// Dispose deletes nothing.
        /// </summary>
        private readonly bool m_CleanUp;

        public KfxReleaseSettings(ReleaseSetupData settings)
        {
            this.Settings = settings;
        }

        public KfxReleaseSettings(ReleaseData document, ExporterInfo exporter)
        {
            this.m_Document = document;
            this.m_Exporter = exporter;
        }

        public KfxReleaseSettings(ReleaseData document, bool cleanUp)
        {
            this.m_Document = document;
            this.m_CleanUp = cleanUp;
        }

        public ReleaseSetupData Settings { get; }

        public CustomProperties CustomProperties
        {
            get { return null != this.Settings ? this.Settings.CustomProperties : this.m_Document.CustomProperties; }
        }

        public KfxIndexField[] DocumentIndexFields
        {
            get
            {
                // At setup these are the configured index field names; at release they are the
                // Destination of each value, in the document's order.
                var names = null != this.Settings ? this.Settings.IndexFields : this.m_Document.Values.Select(value => value.Destination);
                return names.Select(name => new KfxIndexField(name)).ToArray();
            }
        }

        public Values DocumentIndexValues
        {
            get { return this.m_Document.Values; }
        }

        public KfxIndexValue[] SortedDocumentIndexValues(string[] order)
        {
            // The order array decides the result: each name yields every value with that
            // destination, a name the document lacks yields nothing, and a repeated name repeats
            // its values. For example, order {"Date","Number"} puts the Date value first.
            return order.SelectMany(name => this.m_Document.Values.Where(value => value.Destination == name))
                .Select(value => new KfxIndexValue(value.Destination, value.Value)).ToArray();
        }

        public string BatchName
        {
            get { return this.m_Document.BatchName; }
        }

        public KfxImageFileFormat[] ImageMultiPageFileFormats
        {
            // Setup only: each entry's Key becomes the format number and its Value the
            // description.
            get { return this.Settings.MultiPageImageTypes.Select(type => new KfxImageFileFormat(type.Key, type.Value)).ToArray(); }
        }

        /// <summary>
        /// At setup, the host application that runs it; at release, the one that SaveCaller kept,
        /// or null.
        /// </summary>
        public KfxApplication Caller
        {
            get
            {
                if (null != this.Settings)
                    return new KfxApplication(this.Settings.ApplicationName);

                string name;
                // The key is "KfxReleaseSettings.Caller", the same one that SaveCaller's
                // Serializer builds from its id and "Caller".
                return this.CustomProperties.TryGetValue(CallerId + ".Caller", out name) ? new KfxApplication(name) : null;
            }
        }

        public void SaveCaller()
        {
            using (var writer = new Serializer(CallerId, this.CustomProperties))
            {
                // At release with no saved name, Caller is null and this line throws, so
                // SaveCaller belongs to the setup phase.
                writer.Write("Caller", this.Caller.Name);
            }
        }

        public bool IsExportActivated
        {
            get
            {
                var activation = new Activation(this.m_Exporter);
                // Only Production and Expiring count as activated; Demonstration and Expired do
                // not.
                var status = activation.GetStatus(Utilities.GetLicenseLevel(activation.LicenseLevel, this.Caller));
                return Activation.Status.Production == status || Activation.Status.Expiring == status;
            }
        }

        public string PdfFileName()
        {
            return this.m_Document.KofaxPDFFileName;
        }

        /// <summary>
        /// Has the host copy the document's images into a temporary TIFF file of that image type.
        /// </summary>
        public string TifFileName(int format)
        {
            var fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".tif");
            // The name is recorded before Copy, so a file that a failing Copy leaves behind is
            // still deleted later.
            m_TemporaryFiles.Add(fileName);
            this.m_Document.ImageFiles.Copy(fileName, format);
            return fileName;
        }

        public void Dispose()
        {
            if (this.m_CleanUp)
            {
                // The list is static, so this deletes the temporary files of every instance, not
                // only this one's; File.Delete ignores a file that is already gone.
                m_TemporaryFiles.ForEach(File.Delete);
                m_TemporaryFiles.Clear();
            }
        }
    }
}
