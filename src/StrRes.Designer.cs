using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Calbevex.HscLiteCustomInstaller
{
    /// <summary>
    /// Strongly-typed access to the localized installer messages.
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class StrRes
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal StrRes()
        {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    ResourceManager temp = new ResourceManager("Calbevex.HscLiteCustomInstaller.StrRes", typeof(StrRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's UI culture for resource lookups.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string ErrCannotModifySysconfigFmt
        {
            get { return ResourceManager.GetString("ErrCannotModifySysconfigFmt", resourceCulture); }
        }

        internal static string ErrRequiredArgumentsMissing
        {
            get { return ResourceManager.GetString("ErrRequiredArgumentsMissing", resourceCulture); }
        }

        internal static string ErrRequiredArgumentsMissing1
        {
            get { return ResourceManager.GetString("ErrRequiredArgumentsMissing1", resourceCulture); }
        }

        internal static string ErrWebServerLocationNotFoundFmt
        {
            get { return ResourceManager.GetString("ErrWebServerLocationNotFoundFmt", resourceCulture); }
        }

        internal static string InfoBackupSysConfigFmt
        {
            get { return ResourceManager.GetString("InfoBackupSysConfigFmt", resourceCulture); }
        }

        internal static string InfoClearingBinDir
        {
            get { return ResourceManager.GetString("InfoClearingBinDir", resourceCulture); }
        }

        internal static string InfoClearingWebServerDir
        {
            get { return ResourceManager.GetString("InfoClearingWebServerDir", resourceCulture); }
        }

        internal static string InfoConfiguringDefaultSettings
        {
            get { return ResourceManager.GetString("InfoConfiguringDefaultSettings", resourceCulture); }
        }

        internal static string InfoCopyingHSCWarFileFmt
        {
            get { return ResourceManager.GetString("InfoCopyingHSCWarFileFmt", resourceCulture); }
        }

        internal static string InfoCustomInstallerEnd
        {
            get { return ResourceManager.GetString("InfoCustomInstallerEnd", resourceCulture); }
        }

        internal static string InfoCustomInstallerStarted
        {
            get { return ResourceManager.GetString("InfoCustomInstallerStarted", resourceCulture); }
        }

        internal static string InfoInstallEntryPointFmt
        {
            get { return ResourceManager.GetString("InfoInstallEntryPointFmt", resourceCulture); }
        }

        internal static string InfoInstallFolderFmt
        {
            get { return ResourceManager.GetString("InfoInstallFolderFmt", resourceCulture); }
        }

        internal static string InfoMachineNameFmt
        {
            get { return ResourceManager.GetString("InfoMachineNameFmt", resourceCulture); }
        }

        internal static string InfoOsVersionFmt
        {
            get { return ResourceManager.GetString("InfoOsVersionFmt", resourceCulture); }
        }

        internal static string InfoProgDataPathFmt
        {
            get { return ResourceManager.GetString("InfoProgDataPathFmt", resourceCulture); }
        }

        internal static string InfoRemovingInstalledVersion
        {
            get { return ResourceManager.GetString("InfoRemovingInstalledVersion", resourceCulture); }
        }

        internal static string InfoRestoringPathFmt
        {
            get { return ResourceManager.GetString("InfoRestoringPathFmt", resourceCulture); }
        }

        internal static string InfoRestoringSysConfigBackup
        {
            get { return ResourceManager.GetString("InfoRestoringSysConfigBackup", resourceCulture); }
        }

        internal static string InfoRollbackEntryPointFmt
        {
            get { return ResourceManager.GetString("InfoRollbackEntryPointFmt", resourceCulture); }
        }

        internal static string InfoRuntimeVersionFmt
        {
            get { return ResourceManager.GetString("InfoRuntimeVersionFmt", resourceCulture); }
        }

        internal static string InfoSettingBinDirFmt
        {
            get { return ResourceManager.GetString("InfoSettingBinDirFmt", resourceCulture); }
        }

        internal static string InfoSettingInstalledVersionFmt
        {
            get { return ResourceManager.GetString("InfoSettingInstalledVersionFmt", resourceCulture); }
        }

        internal static string InfoSettingPathFmt
        {
            get { return ResourceManager.GetString("InfoSettingPathFmt", resourceCulture); }
        }

        internal static string InfoSettingWebServerDirFmt
        {
            get { return ResourceManager.GetString("InfoSettingWebServerDirFmt", resourceCulture); }
        }

        internal static string InfoStartMsg
        {
            get { return ResourceManager.GetString("InfoStartMsg", resourceCulture); }
        }

        internal static string InfoSysConfigExistsFmt
        {
            get { return ResourceManager.GetString("InfoSysConfigExistsFmt", resourceCulture); }
        }

        internal static string InfoSysConfigFilePathFmt
        {
            get { return ResourceManager.GetString("InfoSysConfigFilePathFmt", resourceCulture); }
        }

        internal static string InfoUnInstallEntryPointFmt
        {
            get { return ResourceManager.GetString("InfoUnInstallEntryPointFmt", resourceCulture); }
        }

        internal static string MajorMinorVersion
        {
            get { return ResourceManager.GetString("MajorMinorVersion", resourceCulture); }
        }

        internal static string WarnRollbackConfigFailedFmt
        {
            get { return ResourceManager.GetString("WarnRollbackConfigFailedFmt", resourceCulture); }
        }

        internal static string WarnRollbackDeleteEnvVarFailedFmt
        {
            get { return ResourceManager.GetString("WarnRollbackDeleteEnvVarFailedFmt", resourceCulture); }
        }
    }
}
