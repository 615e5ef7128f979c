/*
 * Runs the installer end to end through its assembly entry point, passing one comma-separated
 * argument, then checks the SysConfig.ini lines, the copied web archive, the install log, the
 * registry value and the event log left behind. Each test instance builds its own temporary tree
 * in the constructor and removes it in Dispose. The default SysConfig.ini, the registry key and
 * the event-log environment variable are shared machine state, so the helpers save and restore
 * them around each body, and parallel runs are switched off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

// The tests share the registry, /usr/share and the process environment.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Calbevex.HscLiteCustomInstaller.Tests
{
    /// <summary>
    /// Runs the installer's entry point on an install folder, a SysConfig.ini and a web folder made
    /// for each test.
    /// </summary>
    public class InstallerTests : IDisposable
    {
        /// <summary>
        /// The SysConfig.ini setting name and the registry value name that the tests treat as the
        /// stored installation date; only their hex format and whether they persist are checked.
        /// </summary>
        private const string DateSetting = "EFD55535_B2FF_4859_9E01_FABA490041A2";
        private const string DateRegistryValue = "B23875B7_1C70_4FE2_B116_2EBDC5506226";

        /// <summary>
        /// The path the installer falls back to when the SysConfig field of the argument is empty;
        /// on Mono under Linux the common application data folder maps to /usr/share.
        /// </summary>
        private static readonly string DefaultSysConfig = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Calbevex", "Adaptive Issuance Suite", "main", "SysConfig.ini");

        /// <summary>
        /// A fresh folder per test instance, since xUnit constructs the class once per test; "N"
        /// gives 32 hex digits with no dashes.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string _app;
        private readonly string _web;
        private readonly string _sysConfig;

        public InstallerTests()
        {
            // The trailing "/" lets later code build paths by plain concatenation, and the
            // assertions expect the installer to store these folders with it.
            _app = Path.Combine(_root, "app") + "/";
            _web = Path.Combine(_root, "web") + "/";
            _sysConfig = _app + "SysConfig.ini";
            Directory.CreateDirectory(_app + "HSC-WS");
            Directory.CreateDirectory(_web);
            File.WriteAllText(_app + "HSC-WS/smartcard-ws.war", "archive");
            // The unrelated Other=keep line shows whether the installer keeps settings it does not
            // own.
            File.WriteAllText(_sysConfig, "Other=keep\n");
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        #region helpers

        private static void Run(params string[] args)
        {
            // Main receives the string array as its one parameter; an exception thrown inside it
            // reaches the test wrapped in a TargetInvocationException.
            typeof(Program).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        private void Install(string sysConfig)
        {
            Run(String.Format("2.1.0,{0},{1},{2},I", _app, sysConfig, _web));
        }

        private static Dictionary<string, string> Settings(string path)
        {
            // Splitting at most once keeps values that contain "=" whole; every line must contain
            // "=", and a duplicated name makes ToDictionary throw.
            return File.ReadAllLines(path).Select(line => line.Split(new[] { '=' }, 2)).ToDictionary(pair => pair[0], pair => pair[1]);
        }

        private string Log()
        {
            return File.ReadAllText(_app + "install/InstallLog.txt");
        }

        /// <summary>
        /// Lays the default SysConfig.ini for the body and puts back what was there.
        /// </summary>
        private static void WithDefaultSysConfig(Action body)
        {
            // A null here means no file existed, so the finally block deletes the file instead of
            // writing the old bytes back.
            byte[] saved = File.Exists(DefaultSysConfig) ? File.ReadAllBytes(DefaultSysConfig) : null;
            Directory.CreateDirectory(Path.GetDirectoryName(DefaultSysConfig));
            File.WriteAllText(DefaultSysConfig, "Other=keep\n");
            try
            {
                body();
            }
            finally
            {
                if (saved == null)
                {
                    File.Delete(DefaultSysConfig);
                }
                else
                {
                    File.WriteAllBytes(DefaultSysConfig, saved);
                }
            }
        }

        /// <summary>
        /// Writes the registry's install date when a value is given (empty text for none) and
        /// returns what it holds.
        /// </summary>
        private static object RegistryDate(object value)
        {
            // CreateSubKey opens the key, or creates it if absent, so reading works on a clean
            // machine; an absent value reads back as null.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Calbevex\"))
            {
                if (value != null)
                {
                    key.SetValue(DateRegistryValue, value);
                }
                return key.GetValue(DateRegistryValue);
            }
        }

        /// <summary>
        /// Runs the body with the event log kept under the test's folder and returns its entries.
        /// </summary>
        private string[] EventLogEntries(Action body)
        {
            string eventLog = Path.Combine(_root, "eventlog");
            // With "local:" plus a folder, Mono's EventLog writes each entry as a file under that
            // folder instead of a system log.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + eventLog);
            try
            {
                body();
            }
            finally
            {
                // Clearing the variable keeps later tests from logging into a folder that Dispose
                // deletes.
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            }
            // If no entry was written the folder never exists, and GetFiles throws
            // DirectoryNotFoundException.
            return Directory.GetFiles(eventLog, "*.log", SearchOption.AllDirectories).Select(File.ReadAllText).ToArray();
        }

        #endregion helpers

        [Fact]
        public void InstallWritesSettingsAndCopiesArchive()
        {
            Install(_sysConfig);

            Dictionary<string, string> settings = Settings(_sysConfig);
            Assert.Equal("keep", settings["Other"]);
            Assert.Equal("XPCOMBINED", settings["InstallType"]);
            Assert.Equal("True", settings["HscLite"]);
            Assert.Equal("2.1.0", settings["Version"]);
            Assert.Equal("2.1.0", settings["HostedScVersion"]);
            Assert.Equal(_app, settings["InstallDirectory"]);
            Assert.Equal(_app + @"Common\main\", settings["MainDirectory"]);
            Assert.Equal(_app + @"Chip Interface\bin\", settings["BinDirectory"]);
            Assert.Equal("True", settings["UseProgramDataDirectory"]);
            Assert.EndsWith(@"logs\trace.trc", settings["TraceFile"]);
            Assert.Equal(_web, settings["WebServerDirectory"]);
            Assert.NotEmpty(settings[DateSetting]);
            Assert.Equal(_sysConfig, Environment.GetEnvironmentVariable("SCS_CONFIG_FILE"));
            Assert.Equal("archive", File.ReadAllText(_web + "smartcard-ws.war"));
            Assert.Contains("Setting WebServerDirectory", Log());
            Assert.DoesNotContain("ERROR", Log());
            Assert.False(File.Exists(_sysConfig + ".installbak"));
        }

        [Fact]
        public void FailedInstallRollsBack()
        {
            // Removing the source archive makes the copy step fail after the settings have been
            // written.
            File.Delete(_app + "HSC-WS/smartcard-ws.war");
            // The pre-existing web copy is expected to be gone after the rollback, not kept as
            // "earlier".
            File.WriteAllText(_web + "smartcard-ws.war", "earlier");
            byte[] before = File.ReadAllBytes(_sysConfig);

            string[] entries = EventLogEntries(() => Install(_sysConfig));

            Assert.Contains("ERROR", Log());
            Assert.Contains("Restoring the SysConfig backup", Log());
            Assert.Equal(before, File.ReadAllBytes(_sysConfig));
            Assert.False(File.Exists(_sysConfig + ".installbak"));
            Assert.False(File.Exists(_web + "smartcard-ws.war"));
            // The event log entry names the missing archive path.
            Assert.Contains(entries, entry => entry.Contains("HSC-WS/smartcard-ws.war"));

            // A SysConfig that drops what is written fails the write test.
            File.WriteAllText(_app + "HSC-WS/smartcard-ws.war", "archive");
            // A symlink to /dev/null reads as empty and discards every write, so the installer's
            // write check reads back nothing.
            System.Diagnostics.Process.Start("ln", String.Format("-s /dev/null {0}Dropping.ini", _app)).WaitForExit();
            Install(_app + "Dropping.ini");
            Assert.Contains("Cannot modify the SysConfig file", Log());
            Assert.False(File.Exists(_web + "smartcard-ws.war"));
        }

        [Fact]
        public void MissingWebServerFolderIsLoggedAndInstallCarriesOn()
        {
            // Without the web folder the installer only logs; it neither rolls back nor creates
            // the folder.
            Directory.Delete(_web);

            Install(_sysConfig);

            Dictionary<string, string> settings = Settings(_sysConfig);
            Assert.Contains("Web server location not found", Log());
            Assert.DoesNotContain("Rolling back", Log());
            Assert.Equal("2.1.0", settings["HostedScVersion"]);
            Assert.NotEmpty(settings[DateSetting]);
            // WebServerDirectory is left unwritten, while the other settings are still stored.
            Assert.False(settings.ContainsKey("WebServerDirectory"));
            Assert.False(Directory.Exists(_web));
        }

        [Fact]
        public void EmptySysConfigFieldUsesDefaultSysConfig()
        {
            WithDefaultSysConfig(() =>
            {
                // An empty SysConfig field makes the installer edit DefaultSysConfig, which is why
                // WithDefaultSysConfig wraps this body.
                Install(String.Empty);

                Dictionary<string, string> settings = Settings(DefaultSysConfig);
                Assert.Equal("keep", settings["Other"]);
                Assert.Equal("2.1.0", settings["HostedScVersion"]);
                Assert.Equal(_web, settings["WebServerDirectory"]);
                Assert.True(File.Exists(_web + "smartcard-ws.war"));
            });
        }

        [Fact]
        public void InstallationDateIsKeptOnceStored()
        {
            object saved = RegistryDate(null);
            // Empty text stands for no stored value, so the first install must create both the
            // registry value and the setting.
            RegistryDate(String.Empty);
            try
            {
                Install(_sysConfig);
                object registryDate = RegistryDate(null);
                string configDate = Settings(_sysConfig)[DateSetting];
                // One or more blocks of 32 uppercase hex digits, the form Transform.ToHexString
                // gives for a byte array whose length is a multiple of 16.
                Assert.Matches("^([0-9A-F]{32})+$", (string)registryDate);
                Assert.Matches("^([0-9A-F]{32})+$", configDate);

                Install(_sysConfig);
                // A second install must leave both stored values exactly as they were.
                Assert.Equal(registryDate, RegistryDate(null));
                Assert.Equal(configDate, Settings(_sysConfig)[DateSetting]);

                // With only the SysConfig setting removed, the registry value stays unchanged and
                // the setting is written again in the same hex form.
                File.WriteAllLines(_sysConfig, File.ReadAllLines(_sysConfig).Where(line => !line.StartsWith(DateSetting)));
                Install(_sysConfig);
                Assert.Equal(registryDate, RegistryDate(null));
                Assert.Matches("^([0-9A-F]{32})+$", Settings(_sysConfig)[DateSetting]);
            }
            finally
            {
                // A value that was absent before the test is put back as empty text, which the
                // helper treats as none.
                RegistryDate(saved ?? String.Empty);
            }
        }

        [Fact]
        public void UninstallClearsDefaultSysConfigAndDeletesArchive()
        {
            WithDefaultSysConfig(() =>
            {
                Install(String.Empty);
                Run(String.Format("2.1.0,{0},,{1},U", _app, _web));

                Dictionary<string, string> settings = Settings(DefaultSysConfig);
                // Uninstall blanks these settings to empty text instead of removing the lines,
                // while Version and unrelated lines remain.
                Assert.Equal(String.Empty, settings["BinDirectory"]);
                Assert.Equal(String.Empty, settings["HostedScVersion"]);
                Assert.Equal(String.Empty, settings["WebServerDirectory"]);
                Assert.Equal("keep", settings["Other"]);
                Assert.Equal("2.1.0", settings["Version"]);
                Assert.False(File.Exists(_web + "smartcard-ws.war"));

                // A web server path given without its trailing separator.
                Run(String.Format("2.1.0,{0},,{1},I", _app, _web.TrimEnd('/')));
                // The archive must still be found and deleted when the web path lacks its trailing
                // separator.
                Run(String.Format("2.1.0,{0},,{1},U", _app, _web.TrimEnd('/')));
                Assert.False(File.Exists(_web + "smartcard-ws.war"));
            });
        }

        [Fact]
        public void MissingArgumentsGoToEventLog()
        {
            string[] entries = EventLogEntries(() =>
            {
                Run();
                Run(String.Format("2.1.0,{0}", _app));
            });

            // Both calls, with no arguments and with only two fields, each add exactly one entry.
            Assert.Equal(2, entries.Length);
            Assert.All(entries, entry => Assert.Contains("Source: HscLiteInstaller", entry));
            Assert.Contains(entries, entry => entry.Contains("Given: 2.1.0," + _app));
            // No install log folder is created, since the run stops before logging to a file.
            Assert.False(Directory.Exists(_app + "install"));
        }
    }
}
