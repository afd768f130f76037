// Stand-in for Kofax.ReleaseLib, the capture host's release interop library. The host can't run
// here, so these are plain data classes with no host behind them: a batch class is a small XML
// file that holds the custom properties and index links that Apply saves, and the program that
// plays the host's part fills in the index fields and each document.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Kofax.ReleaseLib
{
    public enum KfxReturnValue
    {
        KfxReturnValueOk,
        KfxReturnValueFail,
        KfxReturnValueDoesNotSupport,
        KFX_SUCCESS,
        KFX_FAILURE,
        KFX_WARNING
    }

    public enum KfxActionValue
    {
        KfxActionAfterDocumentExport,
        KfxActionAfterExportFolderSelect,
        KfxActionClose,
        KfxActionConfigure,
        KfxActionOk,
        KfxActionRun,
        KfxActionValidate,
        KfxActionOnCommonDocProperties,
        KfxActionOnCommonBatchProperties,
        KfxActionEveryInterval,
        KfxActionIndetify,
        KfxActionInitialize,
        KfxActionOnUnitCommonProperties
    }

    public enum KfxLinkSourceType { KfxLinkSourceTypeIndex }

    public enum KfxInfoReturnValue { KFX_INFO_ERROR }

    public class CustomProperties : Dictionary<string, string> { }

    public class Link
    {
        public string Destination { get; set; }
        public string Source { get; set; }
        public KfxLinkSourceType SourceType { get; set; }
    }

    public class Links : List<Link>
    {
        public void RemoveAll()
        {
            this.Clear();
        }

        public void Add(string destination, KfxLinkSourceType sourceType, string source)
        {
            this.Add(new Link { Destination = destination, SourceType = sourceType, Source = source });
        }
    }

    public interface Value
    {
        string Destination { get; }
        string Value { get; }
    }

    public class Values : List<Value> { }

    public class ImageFiles : List<string>
    {
        /// <summary>
        /// Copies the document's image into a file of the given image type; a plain copy stands
        /// for the host's conversion.
        /// </summary>
        public void Copy(string destination, int imageType)
        {
            File.Copy(this[0], destination, true);
        }
    }

    /// <summary>
    /// What setup and release data share: the batch class's custom properties and index links,
    /// read from its file, and the host's error log.
    /// </summary>
    public abstract class HostData
    {
        private readonly string m_BatchClassFile;

        protected HostData(string batchClassFile)
        {
            this.m_BatchClassFile = batchClassFile;
            if (File.Exists(batchClassFile))
            {
                var batchClass = XElement.Load(batchClassFile);
                foreach (var property in batchClass.Elements("Property"))
                    this.CustomProperties[(string)property.Attribute("Name")] = (string)property.Attribute("Value");
                foreach (var link in batchClass.Elements("Link"))
                    this.Links.Add((string)link.Attribute("Destination"), KfxLinkSourceType.KfxLinkSourceTypeIndex, (string)link.Attribute("Source"));
            }
        }

        public CustomProperties CustomProperties { get; } = new CustomProperties();

        public Links Links { get; } = new Links();

        public List<string> ErrorLog { get; } = new List<string>();

        public void LogError(string text)
        {
            this.ErrorLog.Add(text);
        }

        protected void Save()
        {
            new XElement("BatchClass",
                this.CustomProperties.Select(property => new XElement("Property", new XAttribute("Name", property.Key), new XAttribute("Value", property.Value))),
                this.Links.Select(link => new XElement("Link", new XAttribute("Destination", link.Destination), new XAttribute("Source", link.Source))))
                .Save(this.m_BatchClassFile);
        }
    }

    public class ReleaseSetupData : HostData
    {
        public ReleaseSetupData(string batchClassFile, IEnumerable<string> indexFields)
            : base(batchClassFile)
        {
            this.IndexFields = indexFields.ToList();
        }

        public string ApplicationName { get; set; } = AppDomain.CurrentDomain.FriendlyName;

        public List<string> IndexFields { get; }

        public List<string> BatchFields { get; } = new List<string>();

        /// <summary>
        /// The host's multipage TIFF image types, by number.
        /// </summary>
        public Dictionary<int, string> MultiPageImageTypes { get; } = new Dictionary<int, string>
        {
            { 0, "Multipage TIFF - CCITT Group 4" },
            { 2, "Multipage TIFF - Uncompressed" },
            { 5, "Multipage TIFF - JPEG" }
        };

        public string ImageFilePath { get; set; }
        public string TextFilePath { get; set; }
        public int SkipFirstPage { get; set; }
        public string KofaxPDFPath { get; set; }
        public bool KofaxPDFReleaseScriptEnabled { get; set; }

        public void Apply()
        {
            this.Save();
        }
    }

    /// <summary>
    /// One document at release: its image, and a value for each index link, taken from the
    /// document's index field that the link's source names.
    /// </summary>
    public class ReleaseData : HostData
    {
        public ReleaseData(string batchClassFile, string batchName, string imageFile, IDictionary<string, string> indexValues)
            : base(batchClassFile)
        {
            this.BatchName = batchName;
            this.ImageFiles.Add(imageFile);
            this.KofaxPDFFileName = imageFile;
            foreach (var link in this.Links)
            {
                string value;
                indexValues.TryGetValue(link.Source, out value);
                this.Values.Add(new LinkValue { Destination = link.Destination, Value = value ?? string.Empty });
            }
        }

        public string BatchName { get; }
        public ImageFiles ImageFiles { get; } = new ImageFiles();
        /// <summary>
        /// The host's PDF of the document; here the document's image file stands for it.
        /// </summary>
        public string KofaxPDFFileName { get; }
        public Values Values { get; } = new Values();
        public List<string> Messages { get; } = new List<string>();

        public void SendMessage(string message, int messageNumber, KfxInfoReturnValue type)
        {
            this.Messages.Add(type + ": " + message);
        }

        private class LinkValue : Value
        {
            public string Destination { get; set; }
            public string Value { get; set; }
        }
    }
}
