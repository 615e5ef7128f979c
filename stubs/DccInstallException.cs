// Stand-in for the maker's library Calbevex.Software.Cdnlib (not to be had): an install error.
using System;
using Calbevex.Software.Cdnlib.Util;

namespace Calbevex.Software.Cdnlib.Install
{
    /// <summary>
    /// Install error that writes its message and code to the install log when it is constructed.
    /// </summary>
    public class DccInstallException : Exception
    {
        public DccInstallException(int errorCode, string message, SimpleLogFile log)
            : base(message)
        {
            log.WriteError(String.Format("{0} (error code {1})", message, errorCode), Environment.StackTrace);
        }
    }
}
