// Stand-in for the maker's library Calbevex.Software.Cdnlib (not to be had): a plain text log file.
using System;
using System.IO;

namespace Calbevex.Software.Cdnlib.Util
{
    /// <summary>
    /// Appends lines of time, level and text to a log file in a folder that it creates.
    /// </summary>
    public class SimpleLogFile
    {
        private readonly string _path;

        public SimpleLogFile(string folder, string fileName)
        {
            Directory.CreateDirectory(folder);
            _path = Path.Combine(folder, fileName);
        }

        public void WriteInfo(string text)
        {
            Write("INFO", text);
        }

        public void WriteInfo(string format, params object[] args)
        {
            Write("INFO", String.Format(format, args));
        }

        public void WriteWarning(string format, params object[] args)
        {
            Write("WARNING", String.Format(format, args));
        }

        public void WriteError(string message, string stackTrace)
        {
            Write("ERROR", String.Format("{0}{1}{2}", message, Environment.NewLine, stackTrace));
        }

        private void Write(string level, string text)
        {
            File.AppendAllText(_path, String.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}{3}", DateTime.Now, level, text, Environment.NewLine));
        }
    }
}
