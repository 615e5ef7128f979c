// Stand-in for the maker's library Calbevex.EDL.Configuration (not to be had): the settings of
// SysConfig.ini that the installer uses, kept in the file as Name=value lines.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;

namespace Calbevex.EDL.Configuration
{
    /// <summary>
    /// Installation types.
    /// </summary>
    public enum InstallType
    {
        XPCOMBINED
    }

    /// <summary>
    /// SysConfig.ini at a path; each setting reads and writes the file at once.
    /// </summary>
    public class SysConfig
    {
        private readonly string _path;

        public SysConfig(string path)
        {
            _path = path;
        }

        #region settings

        public SysConfigSetting<string> BinDirectory { get { return Setting<string>(nameof(BinDirectory)); } }
        public SysConfigSetting<string> HostedScVersion { get { return Setting<string>(nameof(HostedScVersion)); } }
        public SysConfigSetting<string> WebServerDirectory { get { return Setting<string>(nameof(WebServerDirectory)); } }
        public SysConfigSetting<string> ModTest { get { return Setting<string>(nameof(ModTest)); } }
        public SysConfigSetting<string> Version { get { return Setting<string>(nameof(Version)); } }
        public SysConfigSetting<string> InstallDirectory { get { return Setting<string>(nameof(InstallDirectory)); } }
        public SysConfigSetting<string> MainDirectory { get { return Setting<string>(nameof(MainDirectory)); } }
        public SysConfigSetting<string> TraceFile { get { return Setting<string>(nameof(TraceFile)); } }
        public SysConfigSetting<string> EFD55535_B2FF_4859_9E01_FABA490041A2 { get { return Setting<string>(nameof(EFD55535_B2FF_4859_9E01_FABA490041A2)); } }
        public SysConfigSetting<bool> HscLite { get { return Setting<bool>(nameof(HscLite)); } }
        public SysConfigSetting<bool> UseProgramDataDirectory { get { return Setting<bool>(nameof(UseProgramDataDirectory)); } }
        public SysConfigSetting<InstallType> InstallType { get { return Setting<InstallType>(nameof(InstallType)); } }

        #endregion settings

        private SysConfigSetting<T> Setting<T>(string name)
        {
            return new SysConfigSetting<T>(this, name);
        }

        /// <summary>
        /// Returns the text after "name=", or an empty string when the file has no such line.
        /// </summary>
        internal string Read(string name)
        {
            List<string> lines = new List<string>(File.ReadAllLines(_path));
            int index = Find(lines, name);
            return index < 0 ? String.Empty : lines[index].Substring(name.Length + 1);
        }

        internal void Write(string name, string value)
        {
            List<string> lines = new List<string>(File.ReadAllLines(_path));
            int index = Find(lines, name);
            string line = String.Format("{0}={1}", name, value);
            if (index < 0)
            {
                lines.Add(line);
            }
            else
            {
                lines[index] = line;
            }
            File.WriteAllLines(_path, lines);
        }

        private static int Find(List<string> lines, string name)
        {
            return lines.FindIndex(line => line.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// One setting of a SysConfig; an absent setting reads as empty text, false or the enum's default.
    /// </summary>
    public class SysConfigSetting<T>
    {
        private readonly SysConfig _sysConfig;
        private readonly string _name;

        internal SysConfigSetting(SysConfig sysConfig, string name)
        {
            _sysConfig = sysConfig;
            _name = name;
        }

        public T GetValue()
        {
            string text = _sysConfig.Read(_name);
            if (text.Length == 0 && typeof(T) != typeof(string))
            {
                return default(T);
            }
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text);
        }

        public void SetValue(T value)
        {
            _sysConfig.Write(_name, Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }
}
