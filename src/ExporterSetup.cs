/*
 * Exposes the settings as a COM setup script: RunUI and ActionEvent each build a fresh
 * ExporterSettings from SetupData, so every call starts from the stored properties, and
 * CloseScript releases the COM objects held by SetupData.
 */
using System;
using System.Runtime.InteropServices;

using GALRANIA.Common.Kofax;

namespace TalneVel
{
    /// <summary>
    /// COM clients find the class by this ProgId and Guid, so changing them needs the class
    /// registered again.
    /// </summary>
    [ComVisible(true), ProgId("TalneVel.Setup"), Guid("EEF16C9B-9A55-4909-9F63-ADB30FCB5B09"), ClassInterface(ClassInterfaceType.None)]
    public class ExporterSetup : IKfxReleaseSetupScript, IDisposable
    {
        /// <summary>
        /// Releases the child collections before SetupData itself and then nulls the property, so a
        /// second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (this.SetupData != null)
            {
                Marshal.FinalReleaseComObject(this.SetupData.BatchFields);
                Marshal.FinalReleaseComObject(this.SetupData.CustomProperties);
                Marshal.FinalReleaseComObject(this.SetupData.IndexFields);
                Marshal.FinalReleaseComObject(this.SetupData.Links);
                Marshal.FinalReleaseComObject(this.SetupData);
                this.SetupData = null;
            }
        }

        // ============================
        // Kofax Capture Release Script
        // ============================

        public Kofax.ReleaseLib.ReleaseSetupData SetupData
        {
            get;
            set;
        }

        public Kofax.ReleaseLib.KfxReturnValue OpenScript()
        {
            return Kofax.ReleaseLib.KfxReturnValue.KfxReturnValueOk;
        }

        /// <summary>
        /// Returns Ok whether the dialog was confirmed or cancelled.
        /// </summary>
        public Kofax.ReleaseLib.KfxReturnValue RunUI()
        {
            (new ExporterSettings(this.SetupData)).Setup();
            return Kofax.ReleaseLib.KfxReturnValue.KfxReturnValueOk;
        }

        public Kofax.ReleaseLib.KfxReturnValue CloseScript()
        {
            this.Dispose();
            return Kofax.ReleaseLib.KfxReturnValue.KfxReturnValueOk;
        }

        public Kofax.ReleaseLib.KfxReturnValue ActionEvent(ref Kofax.ReleaseLib.KfxActionValue actionId, ref String str1, ref String str2)
        {
            // The ref arguments are passed on by value, so nothing is written back through them.
            return (new ExporterSettings(this.SetupData)).ActionEvent(actionId, str1, str2);
        }
    }
}
