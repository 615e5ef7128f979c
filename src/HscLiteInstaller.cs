using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

using Microsoft.Win32;

using Calbevex.EDL.Configuration;

// Lib mgmt
using Calbevex.Software.Cdnlib.Install;
using Calbevex.Software.Cdnlib.Util;
using Calbevex.Software.Cdnlib.WindowsRegistry;
using Calbevex.HscLiteCustomInstaller.Encryption;


namespace Calbevex.HscLiteCustomInstaller
{
    /// <summary>
    /// HSC LITE installer definition
    /// </summary>
    public class HscLiteInstaller
    {
        #region constants

        private const String InstallationSettingRegistryPath = @"Software\Calbevex\";
        private const String InstallationDateRegistryKey = @"B23875B7_1C70_4FE2_B116_2EBDC5506226";

        private const string ScsConfigFileEnvVar = "SCS_CONFIG_FILE";

        /// <summary>
        /// Error codes passed to DccInstallException; values are kept as they stand.
        /// </summary>
        private const int ConfigurationErrorCode = 1398079520;
        private const int InvalidInputOptionsErrorCode = 1398079618;

        #endregion constant

        #region private declarations

        /// <summary>
        /// Filled nowhere in the shown code; rollback relies on the private path fields instead.
        /// </summary>
        private IDictionary stateSaver;

        private SysConfig _sysconfig;

        private SimpleLogFile LogFile;

        /// <summary>
        /// Shared data folder for the suite under CommonApplicationData; ends with a separator so
        /// "main\SysConfig.ini" and "logs\trace.trc" can be appended directly.
        /// </summary>
        private string _progDataPath = string.Format("{0}\\Calbevex\\Adaptive Issuance Suite\\", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
        private string _sysConfigFilePath = string.Empty;
        private string _backupSysConfigPath = string.Empty;
        private string _mainPath = string.Empty;
        private string _binPath = string.Empty;
        /// <summary>
        /// Holds the machine PATH as it was before this run, set only when AdjustPaths actually
        /// changed it, so rollback restores only what this run altered.
        /// </summary>
        private string _origPATH_ENV_VAR = string.Empty;
        /// <summary>
        /// Holds the machine SCS_CONFIG_FILE as it was before this run, so rollback puts back the
        /// value of an earlier installation.
        /// </summary>
        private string _origScsConfigFile = Environment.GetEnvironmentVariable(ScsConfigFileEnvVar, EnvironmentVariableTarget.Machine);

        #endregion private declarations

        #region properties
        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>The version.</value>
        public string Version { get; private set; }

        /// <summary>
        /// Gets or sets the install path.
        /// </summary>
        /// <value>The install path.</value>
        public string InstallPath { get; private set; }

        /// <summary>
        /// Gets or sets the Sysconfig exists
        /// </summary>
        /// <value>The sysconfig exists</value>
        public string SysconfigExists { get; private set; }

        /// <summary>
        /// Gets or sets the web server path.
        /// </summary>
        /// <value>The web server path.</value>
        public string WebServerPath { get; set; }

        #endregion properties

        #region publicmethods
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logFile"></param>
        /// <param name="version"></param>
        /// <param name="installPath"></param>
        /// <param name="sysconfigExists"></param>
        /// <param name="webServerPath"></param>
        public HscLiteInstaller(SimpleLogFile logFile, String version, String installPath, String sysconfigExists, String webServerPath)
        {
            LogFile = logFile;
            Version = version;
            InstallPath = installPath;
            SysconfigExists = sysconfigExists;
            WebServerPath = webServerPath;
            stateSaver = new Dictionary<string, string>();

            // InstallPath must end with a separator; for "C:\App\" this gives
            // "C:\App\Common\main\" and "C:\App\Chip Interface\bin\".
            _mainPath = String.Format(@"{0}Common\main\", InstallPath);
            _binPath = String.Format(@"{0}Chip Interface\bin\", InstallPath);
        }

        /// <summary>
        /// Perform the whole installation process
        /// </summary>
        public void Install()
        {
            try
            {
                LogFile.WriteInfo(StrRes.InfoStartMsg);

                LogFile.WriteInfo(string.Format(StrRes.InfoInstallEntryPointFmt, Version));
                LogFile.WriteInfo(StrRes.InfoInstallFolderFmt, InstallPath);
                LogFile.WriteInfo(StrRes.InfoMachineNameFmt, Environment.MachineName);
                LogFile.WriteInfo(StrRes.InfoOsVersionFmt, Environment.OSVersion.VersionString);
                LogFile.WriteInfo(StrRes.InfoRuntimeVersionFmt, Environment.Version.ToString());

                // modify/create sys config file
                PrepareConfigFile();

                // Configure the configuration settings
                SetConfiguration();

                // Configure environment
                SetEnvironment();

                // Install Web Service
                InstallHSCWebService();

                // Runs last so the install date is recorded only after every earlier step has
                // succeeded.
                SetInstallationDate();

            }
            catch (Exception ex)
            {
                LogFile.WriteError(ex.Message, ex.StackTrace);
                // Any failure in the steps above undoes environment, SysConfig and web archive
                // changes in one place.
                RollBack();
                throw;
            }
            finally
            {
                // Runs whether or not rollback happened; the backup is only needed for the
                // duration of this call.
                if (!string.IsNullOrEmpty(_backupSysConfigPath) && File.Exists(_backupSysConfigPath))
                {
                    File.Delete(_backupSysConfigPath);
                }
            }
        }

        /// <summary>
        /// Roll Back Installation Settings
        /// </summary>
        public void RollBack()
        {
            // Restore the saved system settings
            LogFile.WriteInfo(String.Format(StrRes.InfoRollbackEntryPointFmt, Version));

            // restore the PATH environment variable
            if (!string.IsNullOrEmpty(_origPATH_ENV_VAR))
            {
                LogFile.WriteInfo(String.Format(StrRes.InfoRestoringPathFmt, _origPATH_ENV_VAR));
                // Written at machine scope, matching how AdjustPaths changed it.
                Environment.SetEnvironmentVariable("PATH", _origPATH_ENV_VAR, EnvironmentVariableTarget.Machine);
            }

            // rollback sysconfig changes
            RollbackConfigFile();

            // remove sysconfig env var
            RollbackEnvironmentVariables();

            //To remove web server files during rollback in case of exception
            if (File.Exists(Path.Combine(WebServerPath, "smartcard-ws.war")))
            {
                // Deletes the archive from WebServerPath even if a copy existed before this run.
                File.Delete(Path.Combine(WebServerPath, "smartcard-ws.war"));
            }
        }

        /// <summary>
        /// UnInstall HSCLite
        /// </summary>
        public void UnInstall()
        {
            LogFile.WriteInfo(String.Format(StrRes.InfoUnInstallEntryPointFmt, Version));

            // Uninstall always uses the default SysConfig location, not a custom path given at
            // install time.
            _sysconfig = new SysConfig(String.Format(@"{0}main\SysConfig.ini", _progDataPath));

            // clear the bin dir
            LogFile.WriteInfo(StrRes.InfoClearingBinDir);
            _sysconfig.BinDirectory.SetValue(string.Empty);

            //Set the hosted_sc_version to empty
            LogFile.WriteInfo(StrRes.InfoRemovingInstalledVersion);
            _sysconfig.HostedScVersion.SetValue(string.Empty);

            //Delete the web service file and set the web server path to empty
            String fullPath = Path.Combine(_sysconfig.WebServerDirectory.GetValue(), "smartcard-ws.war");
            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }

            LogFile.WriteInfo(StrRes.InfoClearingWebServerDir);
            _sysconfig.WebServerDirectory.SetValue(string.Empty);
        }

        /// <summary>
        /// Prepare the config file(s). If the old sys config path is null, use the
        /// default config file path. Otherwise, use the provided path.
        /// </summary>
        public void PrepareConfigFile()
        {
            LogFile.WriteInfo("Old SysConfig Path: " + SysconfigExists);

            // default
            if (!String.IsNullOrEmpty(SysconfigExists))
            {
                // create a backup copy of the config file
                LogFile.WriteInfo(StrRes.InfoSysConfigExistsFmt, SysconfigExists);

                // prepare the backup file path
                string backupSysConfig = SysconfigExists + ".installbak";

                // backup the existing config file
                LogFile.WriteInfo(StrRes.InfoBackupSysConfigFmt, backupSysConfig);
                // Overwrites any backup left by an earlier run so the copy reflects the file as it
                // is now.
                File.Copy(SysconfigExists, backupSysConfig, true);

                _backupSysConfigPath = backupSysConfig;
            }
            else
            {
                // In the default case no backup is made, so rollback cannot restore this file.
                SysconfigExists = String.Format(@"{0}main\SysConfig.ini", _progDataPath);
                LogFile.WriteInfo(StrRes.InfoSysConfigFilePathFmt, SysconfigExists);

                // Clears read-only and other attributes so the settings below can be written;
                // throws if the file is missing.
                File.SetAttributes(SysconfigExists, FileAttributes.Normal);
            }

            _sysConfigFilePath = SysconfigExists;

            // instantiate the SysConfig object
            _sysconfig = new SysConfig(_sysConfigFilePath);

            // test if we can write to the config file
            string testValue = Guid.NewGuid().ToString();
            // Writing a fresh GUID and reading it back shows whether the file really accepts
            // changes before any real setting is written.
            _sysconfig.ModTest.SetValue(testValue);
            if (_sysconfig.ModTest.GetValue() != testValue)
            {
                throw new DccInstallException(
                    ConfigurationErrorCode,
                    String.Format(StrRes.ErrCannotModifySysconfigFmt, _sysConfigFilePath),
                    LogFile);
            }

            LogFile.WriteInfo(StrRes.InfoProgDataPathFmt, _progDataPath);
        }
        
        #endregion publicmethods

        #region privatemethods

        /// <summary>
        /// Perform the configuration of settings
        /// </summary>
        private void SetConfiguration()
        {
            _sysconfig.InstallType.SetValue(InstallType.XPCOMBINED);
            _sysconfig.HscLite.SetValue(true);
            _sysconfig.Version.SetValue(Version);

            ConfigureGeneralSettings();
        }

        /// <summary>
        /// Configure HSCLite general properties
        /// </summary>
        private void ConfigureGeneralSettings()
        {
            // InstallDir
            _sysconfig.InstallDirectory.SetValue(InstallPath);

            // MainDir
            _sysconfig.MainDirectory.SetValue(_mainPath);

            // BinDir
            LogFile.WriteInfo(String.Format(StrRes.InfoSettingBinDirFmt, _binPath));
            _sysconfig.BinDirectory.SetValue(_binPath);

            //Use Program Data Directory
            _sysconfig.UseProgramDataDirectory.SetValue(true);

            // Write installed Version in SysConfig
            LogFile.WriteInfo(String.Format(StrRes.InfoSettingInstalledVersionFmt, Version));
            _sysconfig.HostedScVersion.SetValue(Version);

            // TraceFile
            _sysconfig.TraceFile.SetValue(string.Format(@"{0}logs\trace.trc", _progDataPath));
        }

        /// <summary>
        /// Sets the SCS_CONFIG_FILE env var to the installed SysConfig.ini path.
        /// Also adjusts the environment PATH 
        /// </summary>
        private void SetEnvironment()
        {
            // Process scope makes the variable visible to this run at once; machine scope persists
            // it for later processes.
            Environment.SetEnvironmentVariable(ScsConfigFileEnvVar, _sysConfigFilePath, EnvironmentVariableTarget.Process);
            Environment.SetEnvironmentVariable(ScsConfigFileEnvVar, _sysConfigFilePath, EnvironmentVariableTarget.Machine);

            AdjustPaths();
        }

        /// <summary>
        /// Appends the bin folder and its "application" subfolder to the machine PATH unless
        /// already present, compared without case.
        /// </summary>
        private void AdjustPaths()
        {
            string appPath = _binPath + "application";

            // adjust environment as necessary
            // Outside Windows there is no machine-level PATH (null): it is taken as empty.
            string origEnvVarValue = Environment.GetEnvironmentVariable("PATH", EnvironmentVariableTarget.Machine) ?? string.Empty;
            string newEnvVarValue = origEnvVarValue;

            // Now add the paths if they don't exist
            string tempString = newEnvVarValue.ToLower();
            string checker = _binPath.ToLower();
            // An entry matches only when followed by ";" or at the very end, so a longer path that
            // merely starts with the same text is not taken as present.
            if (! tempString.Contains(checker + ";") 
                && ! tempString.EndsWith(checker))
            {
                // With a bin path of "C:\App\Chip Interface\bin\" and PATH "C:\Windows", the
                // result is "C:\Windows;C:\App\Chip Interface\bin\".
                newEnvVarValue += ";" + _binPath;
            }

            checker = appPath.ToLower();
            // Checked against the PATH as it was before the bin path was appended.
            if (! tempString.Contains(checker + ";")
                && ! tempString.EndsWith(checker))
            {
                newEnvVarValue += ";" + appPath;
            }

            if (newEnvVarValue != origEnvVarValue)
            {
                // set and save the original for later restore
                LogFile.WriteInfo(String.Format(StrRes.InfoSettingPathFmt, newEnvVarValue));
                Environment.SetEnvironmentVariable("PATH", newEnvVarValue, EnvironmentVariableTarget.Machine);
                _origPATH_ENV_VAR = origEnvVarValue;
            }
        }

        private void InstallHSCWebService()
        {
            LogFile.WriteInfo("webserverpath= " + WebServerPath);
            // When the folder is missing the archive is not copied and WebServerDirectory stays
            // unchanged, and installation carries on.
            if (!Directory.Exists(WebServerPath))
            {
                new DccInstallException(
                    InvalidInputOptionsErrorCode,
                    String.Format(StrRes.ErrWebServerLocationNotFoundFmt, WebServerPath),
                    LogFile);
                return;
            }

            //Copying  the war file to the web server directory
            LogFile.WriteInfo(String.Format(StrRes.InfoCopyingHSCWarFileFmt, WebServerPath));
            // Overwrites an archive already present in the web server folder.
            File.Copy(
                Path.Combine(InstallPath, "HSC-WS\\smartcard-ws.war"),
                Path.Combine(WebServerPath, "smartcard-ws.war"),
                true);

            //Setting the web server path information in the sysconfig
            LogFile.WriteInfo(String.Format(StrRes.InfoSettingWebServerDirFmt, WebServerPath));
            _sysconfig.WebServerDirectory.SetValue(WebServerPath);
        }

        #endregion privatemethods

        #region rollback

        private void RollbackConfigFile()
        {
            try
            {
                if (!String.IsNullOrEmpty(_backupSysConfigPath))
                {
                    // restore backup file
                    LogFile.WriteInfo(StrRes.InfoRestoringSysConfigBackup);
                    // Overwrites the modified SysConfig with the copy taken before installation
                    // started.
                    File.Copy(_backupSysConfigPath, _sysConfigFilePath, true);

                    // delete backup file
                    File.Delete(_backupSysConfigPath);
                }
            }
            catch (Exception ex)
            {
                if (LogFile != null)
                {
                    LogFile.WriteWarning(StrRes.WarnRollbackConfigFailedFmt, ex.Message);
                }
            }
        }

        private void RollbackEnvironmentVariables()
        {
            try
            {
                // Puts back the machine-level value from before this run; null removes the variable.
                Environment.SetEnvironmentVariable(ScsConfigFileEnvVar, _origScsConfigFile, EnvironmentVariableTarget.Machine);

            }
            catch (Exception ex)
            {
                if (LogFile != null)
                {
                    LogFile.WriteWarning(StrRes.WarnRollbackDeleteEnvVarFailedFmt, ScsConfigFileEnvVar, ex.Message);
                }
            }
        }

        #endregion rollback
        /// <summary>
        /// This function decript installation date from config and registry files.
        /// If no valid installation date is found in either, the current date is used.
        /// Otherwise the function compares both dates and keeps the lesser installation date.
        /// </summary>
        private void SetInstallationDate()
        {
            // Create default installation date with invalid date
            DateTime installationDate = DateTime.MinValue;
            // A stored date is kept only if it parses with the invariant culture and is not
            // MinValue; the earlier of registry and config wins, and each store is rewritten only
            // when its own value was missing or invalid.
            string decryptedInstallationDateString;

            // Read Installation date from the Registry
            DateTime installationDateFromRegistry = DateTime.MinValue;
            DateTime installationDateFromConfig = DateTime.MinValue;

            //Get Encription Key
            byte[] Key1 = Encoding.ASCII.GetBytes("REPLACE_WITH_32_BYTE_KEY_1______");
            // Registry and config file use separate keys, so each value must be decrypted with the
            // key used to write that store.
            byte[] Key2 = Encoding.ASCII.GetBytes("REPLACE_WITH_32_BYTE_KEY_2______");

            // Create Registry Component for reading/writing operations
            WinRegistry installationSettingReg = new WinRegistry();

            // Try to getting Registry Installation Data
            string encryptedInstallationDateRegistryString = installationSettingReg.Read(InstallationSettingRegistryPath, InstallationDateRegistryKey);

            // check if it has value then proceed
            if (!string.IsNullOrEmpty(encryptedInstallationDateRegistryString))
            {
                decryptedInstallationDateString = Encoding.UTF8.GetString(AESEncryption.Decrypt(encryptedInstallationDateRegistryString, Key1));

                // If valid installation date found then save it in the temp variable
                if (DateTime.TryParse(decryptedInstallationDateString, CultureInfo.InvariantCulture, DateTimeStyles.None, out installationDateFromRegistry) &&
                    installationDateFromRegistry != DateTime.MinValue)
                {
                    // Save installation date time into temp variable to compare with config file
                    installationDate = installationDateFromRegistry;
                }
            }

            // Try to getting Config file Data
            string encryptedInstallationDateConfigString = _sysconfig.EFD55535_B2FF_4859_9E01_FABA490041A2.GetValue();

            // check if it has value then proceed
            if (!string.IsNullOrEmpty(encryptedInstallationDateConfigString))
            {
                decryptedInstallationDateString = Encoding.UTF8.GetString(AESEncryption.Decrypt(encryptedInstallationDateConfigString, Key2));

                // If valid installation date found then save it in the temp variable
                if (DateTime.TryParse(decryptedInstallationDateString, CultureInfo.InvariantCulture, DateTimeStyles.None, out installationDateFromConfig) &&
                    installationDateFromConfig != DateTime.MinValue)
                {
                    //compare it with registry data

                    //if registry data is invalid 
                    //OR config data is less that registry data then
                    if (installationDate == DateTime.MinValue || installationDateFromConfig < installationDate)
                    {
                        //Save config data in temp variable to save it in Registry
                        installationDate = installationDateFromConfig;
                    }
                }
            }

            //if no data was found in both REGISTRY and CONFIG
            if (installationDate == DateTime.MinValue)
            {
                // Local time, written with the invariant culture so a later TryParse with the same
                // culture can read it back.
                installationDate = System.DateTime.Now;
            }

            // When invalid value in Registry found then save registry data
            if (installationDateFromRegistry == DateTime.MinValue)
            {
                // Registry and config may end up holding different dates; only an unreadable or
                // missing store is overwritten.
                string encryptedString = AESEncryption.Encrypt(Encoding.UTF8.GetBytes(Convert.ToString(installationDate, CultureInfo.InvariantCulture)), Key1);
                installationSettingReg.Write(InstallationSettingRegistryPath, InstallationDateRegistryKey, encryptedString);
            }

            // When invalid value in Config found then save config data
            if (installationDateFromConfig == DateTime.MinValue)
            {
                string encryptedString = AESEncryption.Encrypt(Encoding.UTF8.GetBytes(Convert.ToString(installationDate, CultureInfo.InvariantCulture)), Key2);
                _sysconfig.EFD55535_B2FF_4859_9E01_FABA490041A2.SetValue(encryptedString);
            }
	    }
    }
}
