/*
 * xUnit tests that run the connector's release script through Host on a folder-based account and
 * check the files, metadata, log and return codes it leaves. They cover a successful batch, each
 * error that stops a batch, settings that were saved by older versions or damaged, and the
 * file-name pattern on its own. In every batch's result array, the first entry is OpenScript's and
 * the last is CloseScript's.
 */
using System;
using System.IO;
using System.Linq;

using GALRANIA.Common;
using Kofax.ReleaseLib;
using Xunit;

namespace TalneVel.Tests
{
    /// <summary>
    /// The release script as the host runs a batch, and the rules that it rests on.
    /// </summary>
    public class ReleaseTests
    {
        private const KfxReturnValue Success = KfxReturnValue.KFX_SUCCESS;
        private const KfxReturnValue Failure = KfxReturnValue.KFX_FAILURE;

        [Fact]
        public void ExportUploadsEachDocumentWithNameDescriptionAndMetadata_LogsTheCommunication()
        {
            using (var host = new Host())
            {
                // The name adds the Number index value, the description comes from the Customer
                // field, and two index fields map to template fields.
                host.Save(settings =>
                {
                    settings.Log = true;
                    settings.Description = "Customer";
                    settings.TemplateName = "Invoice";
                    settings.FileName = "{BatchName}_{DocumentNumber}_[Number]";
                    settings.FieldMapping = new[] { new IndexFieldMapping("Customer", 1, "Customer"), new IndexFieldMapping("Date", 2, "Date") };
                });
                // The temporary TIFF files present before the export are listed, so the test can
                // show afterwards that the export left none behind.
                var temporary = Directory.GetFiles(Path.GetTempPath(), "*.tif");

                Assert.Equal(new[] { Success, Success, Success, Success }, host.Export(host.Document("A1"), host.Document("A2", "Bob", "20260102")));

                // The name comes from "{BatchName}_{DocumentNumber}_[Number]": batch Batch7, the
                // second document of the batch and index value A2, with a .TIF extension.
                var second = Path.Combine(host.Account, "Invoices", "Batch7_2_A2.TIF");
                Assert.Equal(File.ReadAllText(host.Image), File.ReadAllText(second));
                // The sidecar file lists the description, the MIME type and each mapped field; the
                // date 20260102 is written as 2026-01-02.
                Assert.Equal(new[] { "Description=Bob", "MimeType=image/tiff", "Customer=Bob", "Date=2026-01-02" }, File.ReadAllLines(second + ".metadata"));
                Assert.True(File.Exists(Path.Combine(host.Account, "Invoices", "Batch7_1_A1.TIF")));
                // The log sits under the folder that Host set as XDG_DATA_HOME.
                var log = File.ReadAllLines(Path.Combine(host.Folder, "BoxKC", "ExportLogDirectory", "Box.log"));
                Assert.Equal(2, log.Count(line => line.Contains(" UploadFile: ")));
                Assert.EndsWith(" Close", log.Last());
                // The list must equal the earlier one, so every temporary TIFF made for the
                // uploads was deleted.
                Assert.Equal(temporary, Directory.GetFiles(Path.GetTempPath(), "*.tif"));
            }
        }

        /// <summary>
        /// In every case OpenScript succeeds, the first document fails with the message, the second
        /// fails without one, and CloseScript still succeeds.
        /// </summary>
        [Theory]
        [InlineData("unsaved", "Failed to retrieve export settings.")]
        [InlineData("licence", "The connector has not been activated.")]
        [InlineData("folder", "The destination folder is not defined.")]
        [InlineData("name", "The Document name is not defined.")]
        [InlineData("template", "Unknown metadata template: Order")]
        [InlineData("mapping", "Invalid 'Metadata' mapping.")]
        [InlineData("upload", "Box folder not found: box/Invoices/Old")]
        public void ExportErrorGoesToTheHostAndTheLog_TheRestOfTheBatchFails(string fault, string message)
        {
            using (var host = new Host())
            {
                // The unsaved case calls no Save, so no settings exist for the batch class.
                switch (fault)
                {
                    // Image type 5 is refused as not activated, while type 2, which Save uses,
                    // passes.
                    case "licence": host.Save(settings => settings.TifFormat = 5); break;
                    case "folder": host.Save(settings => settings.Folder = string.Empty); break;
                    case "name": host.Save(settings => settings.FileName = string.Empty); break;
                    case "template": host.Save(settings => settings.TemplateName = "Order"); break;
                    case "mapping": host.Save(settings => settings.FieldMapping = new[] { new IndexFieldMapping("Number", 0, "Total") }); break;
                    // The account has no Old folder under Invoices, so the failure comes at
                    // upload.
                    case "upload": host.Save(settings => settings.Folder = "box/Invoices/Old"); break;
                }
                var first = host.Document("A1");
                var second = host.Document("A2");

                Assert.Equal(new[] { Success, Failure, Failure, Success }, host.Export(first, second));

                Assert.Contains(message, Assert.Single(first.Messages));
                Assert.Contains(message, Assert.Single(first.ErrorLog));
                Assert.Empty(second.Messages);
                // GetFiles is not recursive, so the 2026 subfolder does not count; no file may
                // reach Invoices.
                Assert.Empty(Directory.GetFiles(Path.Combine(host.Account, "Invoices")));
            }
        }

        [Fact]
        public void ADocumentThatFailsPartWayFailsTheRestOfTheBatchOnly()
        {
            using (var host = new Host())
            {
                host.Save(settings =>
                {
                    settings.TemplateName = "Invoice";
                    settings.FieldMapping = new[] { new IndexFieldMapping("Date", 2, "Date") };
                });
                var bad = host.Document("A2", date: "2.1.2026");

                // A1 succeeds, the bad document fails, and A3 fails after it.
                Assert.Equal(new[] { Success, Success, Failure, Failure, Success }, host.Export(host.Document("A1"), bad, host.Document("A3")));

                // Only A1's image and its sidecar remain, named from the default pattern, which
                // has no [Number]; ordinal order puts .TIF before .TIF.metadata.
                Assert.Equal(new[] { "Batch7_1.TIF", "Batch7_1.TIF.metadata" }, Directory.GetFiles(Path.Combine(host.Account, "Invoices")).Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal));
                Assert.Contains("The value \"2.1.2026\" of the date field Date doesn't fit the date format YYYYMMDD.", Assert.Single(bad.Messages));
            }
        }

        /// <summary>
        /// Each row sets the stored version over settings saved with Log true and RetryDelay 12:
        /// version 0 gives Log false and RetryDelay 30, version 1 keeps Log only, and version 2
        /// keeps both.
        /// </summary>
        [Theory]
        [InlineData("0", false, 30)]
        [InlineData("1", true, 30)]
        [InlineData("2", true, 12)]
        public void SavedSettingsOfEachVersionAreReadBack(string version, bool log, int retryDelay)
        {
            using (var host = new Host())
            {
                host.Save(settings =>
                {
                    settings.Log = true;
                    settings.RetryDelay = 12;
                    settings.FieldMapping = new[] { new IndexFieldMapping("Date", 2, "Date") };
                });
                var setup = host.Setup();
                // Only the version key is replaced; every other key still holds the latest save.
                setup.CustomProperties["BoxKC.Version"] = version;

                var read = new ExporterSettings(setup);

                Assert.False(read.UsingDefaults);
                Assert.Equal(new object[] { log, retryDelay, "box/Invoices", "access", "Date" }, new object[] { read.Log, read.RetryDelay, read.Folder, read.ConnectionSettings.AccessToken, read.FieldMapping.Single().DestinationFieldName });
            }
        }

        [Fact]
        public void ADamagedStoreFallsBackToDefaults_ADamagedMappingIsDropped()
        {
            using (var host = new Host())
            {
                host.Save(settings => settings.FieldMapping = new[] { new IndexFieldMapping("Number", 0, "Number"), new IndexFieldMapping("Date", 2, "Date") });
                var setup = host.Setup();
                // Only the first mapping's own version is changed, so that mapping alone is
                // dropped and Date remains.
                setup.CustomProperties["BoxKC.FieldMapping.0.Version"] = "1";
                Assert.Equal("Date", new ExporterSettings(setup).FieldMapping.Single().DestinationFieldName);

                // An unknown version, or a missing DateFormat key, discards the whole store: the
                // folder is empty, TifFormat is -1 and there are no mappings.
                foreach (var damage in new Action<CustomProperties>[] { properties => properties["BoxKC.Version"] = "3", properties => properties.Remove("BoxKC.DateFormat") })
                {
                    setup = host.Setup();
                    damage(setup.CustomProperties);
                    var read = new ExporterSettings(setup);
                    Assert.True(read.UsingDefaults);
                    Assert.Equal(new object[] { string.Empty, -1, 0 }, new object[] { read.Folder, read.TifFormat, read.FieldMapping.Length });
                }
            }
        }

        [Fact]
        public void FileNamePatternReplacesEveryToken()
        {
            // Normalize turns display token names into internal ones before Evaluate. The
            // arguments are batch B1, the export start, document number 7, page count 3, the
            // current time and the index values.
            var name = EvaluateFileName.Instance.Evaluate(
                EvaluateFileName.Instance.Normalize("{Batch name}-{Document number}-{Page count}-{Export start date}{Export start time}-{Current date}{Current time}-[Number]"),
                "B1", new DateTime(2026, 1, 2, 3, 4, 5), 7, 3, new DateTime(2026, 12, 14, 20, 30, 40),
                new[] { new GALRANIA.Common.Kofax.KfxIndexValue("Number", "A1") });

            Assert.Equal("B1-7-3-20260102030405-20261214203040-A1", name);
            // Localize goes the other way, from internal token names to display ones.
            Assert.Equal("{Batch name}_[Number]", EvaluateFileName.Instance.Localize("{BatchName}_[Number]"));
        }

        [Theory]
        [InlineData("{Unknown}")]
        [InlineData("{Batch name")]
        [InlineData("[Number")]
        [InlineData("[Customer]")]
        public void FileNamePatternRefusesUnknownAndUnclosedTokens(string text)
        {
            // The cases cover an unknown token, an unclosed brace, an unclosed bracket, and an
            // index field that is absent from the values.
            Assert.ThrowsAny<Exception>(() => EvaluateFileName.Instance.Evaluate(
                EvaluateFileName.Instance.Normalize(text), "B1", DateTime.Now, 1, 1, DateTime.Now,
                new[] { new GALRANIA.Common.Kofax.KfxIndexValue("Number", "A1") }));
        }
    }
}
