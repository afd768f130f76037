using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using GALRANIA.Common.Kofax;
using Kofax.ReleaseLib;

namespace GALRANIA.Common
{
    public enum CbLicenseLevel { None, Standard }

    /// <summary>
    /// The host's TIFF image types that the connectors name.
    /// </summary>
    public static class TifFoldinFormat
    {
        public const int TifFoldinFormat_None = -1;
        public const int TifFoldinFormat_Uncompressed = 2;
    }

    public static class Utilities
    {
        public enum SpecialName { ExportLogDirectory }

        public static Color BackgroundColor
        {
            get { return SystemColors.Control; }
        }

        /// <summary>
        /// Records the error in the host's error log; with no host data, in the trace.
        /// </summary>
        public static void Log(HostData hostData, string source, string context, Exception exception)
        {
            var text = string.Format("{0}: {1}: {2}", source, context, exception);
            if (null != hostData)
                hostData.LogError(text);
            else
                Trace.TraceError(text);
        }

        /// <summary>
        /// The exporter's own folder of that name, made if it isn't there.
        /// </summary>
        public static string GetSpecialName(SpecialName name, string id)
        {
            return Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), id, name.ToString())).FullName;
        }

        public static string GetAssemblyVersion(Type type)
        {
            return type.Assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// A licence level counts only for a host application that is known to run the setup.
        /// </summary>
        public static CbLicenseLevel GetLicenseLevel(CbLicenseLevel level, KfxApplication caller)
        {
            return null == caller ? CbLicenseLevel.None : level;
        }
    }

    /// <summary>
    /// Shows the wait cursor over a control until Close or Dispose.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private readonly Control m_Control;
        private readonly Cursor m_Cursor;

        public WaitCursor(Control control)
        {
            this.m_Control = control;
            this.m_Cursor = control.Cursor;
            control.Cursor = Cursors.WaitCursor;
        }

        public void Close()
        {
            this.m_Control.Cursor = this.m_Cursor;
        }

        public void Dispose()
        {
            this.Close();
        }
    }

    public static class Mime
    {
        public static string Type(string extension)
        {
            switch (extension.ToLowerInvariant())
            {
                case ".pdf":
                    return "application/pdf";
                case ".tif":
                case ".tiff":
                    return "image/tiff";
                default:
                    return "application/octet-stream";
            }
        }
    }
}
