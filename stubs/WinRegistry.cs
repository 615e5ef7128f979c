// Stand-in for the maker's library Calbevex.Software.Cdnlib (not to be had): string values under
// HKEY_LOCAL_MACHINE, kept by the host's registry.
using Microsoft.Win32;

namespace Calbevex.Software.Cdnlib.WindowsRegistry
{
    /// <summary>
    /// Reads and writes string values of Registry.LocalMachine.
    /// </summary>
    public class WinRegistry
    {
        /// <summary>
        /// Returns the value, or null when the key or the value is absent.
        /// </summary>
        public string Read(string subKey, string valueName)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subKey))
            {
                return key == null ? null : key.GetValue(valueName) as string;
            }
        }

        public void Write(string subKey, string valueName, string value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(subKey))
            {
                key.SetValue(valueName, value);
            }
        }
    }
}
