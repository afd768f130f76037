/*
 * Acts as a COM-visible Kofax release script that uploads each released document's image file
 * through a BoxConnector. OpenScript resets the per-batch state. The first ReleaseDoc loads and
 * validates the settings, opens the connector and checks the metadata mapping against the
 * template. Every ReleaseDoc then builds a destination path, a description and field bindings, and
 * uploads the file. After the first failure, each later ReleaseDoc skips its work and returns
 * failure, and CloseScript closes the connector.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Kofax.ReleaseLib;
using GALRANIA.Common;
using CB_Box.Box;


namespace TalneVel
{
	[Guid("8A1A98C0-3900-4fe5-B8F6-027362AFF478")]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("TalneVel.Export")]
	[ComVisible(true)]
	public class ExporterExport: GALRANIA.Common.Kofax.IKfxReleaseScript, IDisposable
	{
		#region Public interface

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected void Dispose(bool disposing)
		{
			if (null != DocumentData)
			{
				// The Values collection is released before the DocumentData object that owns it.
				Marshal.FinalReleaseComObject(DocumentData.Values);
				Marshal.FinalReleaseComObject(DocumentData);
				DocumentData = null;
			}
		}

		#endregion

		#region IReleaseCustomScript Members

		public ReleaseData DocumentData { get; set; }

		public KfxReturnValue OpenScript()
		{
			// Batch start time and document counter are reset here because every document name in
			// the batch is built from them.
			m_ExportSucceeded = true;
			m_Initialized = false;
			m_ExportStart = DateTime.Now;
			m_DocumentNumber = 0;

			return KfxReturnValue.KFX_SUCCESS;
		}

		public KfxReturnValue ReleaseDoc()
		{
			if (m_ExportSucceeded)
			{
				try
				{
					ExporterSettings settings;

					// Later documents only re-read their settings; activation checks, validation,
					// connection and the mapping check run only for the first document.
					if (m_Initialized)
					{
						settings = new ExporterSettings(DocumentData);
						if (settings.UsingDefaults)
						{
							throw new Exception("Failed to retrieve export settings.");
						}
					}
					else
					{
						settings = new ExporterSettings(DocumentData, ExporterSettings.Exporter);
						if (settings.UsingDefaults)
						{
							throw new Exception("Failed to retrieve export settings.");
						}

						m_Initialized = true;

						// Without activation only uncompressed multipage TIFF is accepted, so a
						// PDF setup or any other TIFF format is rejected.
						if (!settings.IsExportActivated)
						{
							if (!(ExporterSettings.ImageFileType.Tif == settings.FileType) || !(TifFoldinFormat.TifFoldinFormat_Uncompressed == settings.TifFormat))
							{
								throw new Exception("Invalid setup. The connector has not been activated. The only TIFF image file type available is Multipage TIFF - Uncompressed.");
							}
						}

						ValidateExportSettings(settings);

						var logFile = string.Empty;
						// When logging is off the connector is opened with an empty log file name.
						if (settings.Log)
						{
							logFile = Utilities.GetSpecialName(Utilities.SpecialName.ExportLogDirectory, ExporterSettings.Exporter.Id);
						}

						m_Connector.Open(logFile, settings.ConnectionSettings, settings.RetryDelay, false);
						
						var templateIndexFields = new List<string>();
						foreach (IndexField field in m_Connector.GetIndexFields(settings.TemplateName))
						{
							templateIndexFields.Add(field.Name);
						}
						// Every mapped destination field must exist in the template's index
						// fields; a single missing name rejects the whole setup.
						if (
							Array.Exists(settings.FieldMapping,
							             delegate(IndexFieldMapping field) {
							             return !templateIndexFields.Contains(field.DestinationFieldName);}))
						{
							throw new Exception("Invalid 'Metadata' mapping. See in the export setup dialog box.");
						}
					}

					// The counter goes up before naming, so the first document of a batch is
					// number 1.
					m_DocumentNumber++;

					string filePath;
					switch (settings.FileType)
					{
						case ExporterSettings.ImageFileType.Pdf:
							filePath = settings.PdfFileName();
							break;
						case ExporterSettings.ImageFileType.Tif:
							filePath = settings.TifFileName(settings.TifFormat);
							break;
						default:
							throw new Exception("Unknown destination image file type.");
					}

					string documentPath;
					try
					{
						// The path is folder, a slash, the evaluated name and an extension; for
						// example folder "In" with name "Scan1" as TIFF gives "In/Scan1.TIF".
						// Naming errors are wrapped with a readable message.
						documentPath = string.Format(@"{0}/{1}{2}", settings.Folder, EvaluateFileName.Instance.Evaluate(settings.FileName, settings.BatchName,
						                                                                            m_ExportStart, m_DocumentNumber,
						                                                                            DocumentData.ImageFiles.Count,
						                                                                            DateTime.Now, settings.SortedDocumentIndexValues), ExporterSettings.ImageFileType.Tif == settings.FileType ? ".TIF" : ".PDF");
					}
					catch (Exception exception)
					{
						throw new Exception("Invalid document name.", exception);
					}

					string documentDescription = string.Empty;
					// The description is the first index value whose destination equals the
					// configured description field, or empty if none matches.
					foreach (Value documentIndexValue in settings.DocumentIndexValues)
					{
						if (settings.Description == documentIndexValue.Destination)
						{
							documentDescription = documentIndexValue.Value;
							break;
						}
					}

					var parameterBindings = new Dictionary<string, string>();
					foreach (IndexFieldMapping fieldMapping in settings.FieldMapping)
					{
						foreach (Value documentIndexValue in settings.DocumentIndexValues)
						{
							if (fieldMapping.KofaxFieldName == documentIndexValue.Destination)
							{
								// Each mapping takes its first matching index value, and mappings
								// without one are left out; two mappings with the same destination
								// field make Add throw, which fails the export.
								parameterBindings.Add(fieldMapping.DestinationFieldName, documentIndexValue.Value);
								break;
							}
						}
					}

					m_Connector.UploadFile(filePath, documentPath, Mime.Type(Path.GetExtension(filePath)), documentDescription, parameterBindings, settings.DateFormat);
				}
				catch (Exception exception)
				{
					// Clearing the flag makes later ReleaseDoc calls return failure without doing
					// any work.
					m_ExportSucceeded = false;

					m_Connector.LogException(exception);
					m_Connector.Close();

					if (DocumentData != null)
					{
						DocumentData.SendMessage(exception.Message, 0, KfxInfoReturnValue.KFX_INFO_ERROR);
					}

					Utilities.Log(DocumentData, string.Format(@"Export Connector: {0}", ExporterSettings.Exporter.Label), "Export.ReleaseDoc", exception);
				}
			}

			return m_ExportSucceeded ? KfxReturnValue.KFX_SUCCESS : KfxReturnValue.KFX_FAILURE;
		}

		public KfxReturnValue CloseScript()
		{
			try
			{
				m_Connector.Close();
				using (new ExporterSettings(DocumentData, true))
				{
					// We do not expect any exception
				}
			}
			catch (Exception exception)
			{
				// Errors while closing are only reported when the exports went well; after a
				// failed export they are swallowed and SUCCESS is returned, as the failure was
				// already reported.
				if (m_ExportSucceeded)
				{
					if (DocumentData != null)
					{
						DocumentData.SendMessage(exception.Message, 0, KfxInfoReturnValue.KFX_INFO_ERROR);
					}

					Utilities.Log(DocumentData, string.Format(@"Export Connector: {0}", ExporterSettings.Exporter.Label), "Export.CloseScript", exception);

					return KfxReturnValue.KFX_WARNING;
				}
			}

			return KfxReturnValue.KFX_SUCCESS;
		}

		#endregion

		#region Private implementation

		/// <summary>
		/// Rejects a TIFF setup without a format, an empty destination folder and an empty document
		/// name pattern.
		/// </summary>
		private static void ValidateExportSettings(ExporterSettings settings)
		{
			if (ExporterSettings.ImageFileType.Tif == settings.FileType && TifFoldinFormat.TifFoldinFormat_None == settings.TifFormat)
			{
				throw new Exception("The tiff format is not defined. Please verify the export setup.");
			}

			if (string.IsNullOrEmpty(settings.Folder))
			{
				throw new Exception("The destination folder is not defined. Please verify the export setup.");
			}

			if (string.IsNullOrEmpty(settings.FileName))
			{
				throw new Exception("The Document name is not defined. Please verify the export setup.");
			}
		}

		private readonly BoxConnector m_Connector = new BoxConnector();
		private bool m_ExportSucceeded;
		private bool m_Initialized;
		private DateTime m_ExportStart;
		private int m_DocumentNumber;

		#endregion
	}
}
