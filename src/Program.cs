/*********************************************************************************************************
* Class Name: Program
*
* Description:
*
* HSC Lite Custom Installer
*   Native Custom Installer is developed to execute additional custom actions during the installation of .Net applications.
*   It performs the following actions during the installation
*       - Updates SysConfig.ini file with HSCLite specific updates
*       - Updates Environment variables
*       - Copies the web service archive to the web server folder
*       - If the web server folder path is invalid, the web service will not be installed properly.
***********************************************************************************************************/

using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Calbevex.EDL.Configuration;

// Lib mgmt
using Calbevex.Software.Cdnlib.Util;
using Calbevex.Software.Cdnlib.WindowsRegistry;
using Calbevex.HscLiteCustomInstaller.Encryption;
using Calbevex.Software.Cdnlib;

namespace Calbevex.HscLiteCustomInstaller
{
    /// <summary>
    /// Console entry point invoked by the product installer with a single comma-separated argument
    /// string that selects install or uninstall.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Entry point for custom installer
        /// </summary>
        /// <param name="args">command line arguments to custom installer</param>
        private static void Main(string[] args)
        {
            try
            {
                SimpleLogFile logFile = null;
                // The event log is the only sink available here because the log file path comes
                // from the arguments themselves.
                if (  ( args == null ) || ( args.Length < 1 ) )
                {
                    // not enough arguments to execute installer
                    System.Diagnostics.EventLog.WriteEntry("HscLiteInstaller", String.Format(StrRes.ErrRequiredArgumentsMissing, String.Empty), System.Diagnostics.EventLogEntryType.Error);
                    return;
                }

                // arg[0]: Product version | Installation Type (I - Install, U - Uninstall)
                string arguments = args[0];

                // Split the arguments
                string[] argItems = arguments.Split(',');

                // Fields are version, install path, existing SysConfig path, web server path and
                // action; an empty third field selects the default SysConfig location.
                if ( (argItems != null) && ( argItems.Length >= 5) )
                {
                    // Create logfile instance
                    logFile = CreateLogFile(argItems[1]);
                    // CreateLogFile returns null when the log cannot be created, so this line then
                    // throws and the outer catch reports it to the event log.
                    logFile.WriteInfo(String.Format(StrRes.InfoCustomInstallerStarted, argItems[0]));
                    logFile.WriteInfo(String.Format("Install path : {0}", argItems[1]));
                    logFile.WriteInfo(String.Format("Sysconfig Exists : {0}", argItems[2]));
                    logFile.WriteInfo(String.Format("Web Server Path : {0}", argItems[3]));

                    // Create installer instance
                    HscLiteInstaller hscLiteInstaller = new HscLiteInstaller(logFile, argItems[0], argItems[1], argItems[2], argItems[3]);

                    if (String.Compare(argItems[4].Trim(), "I", true) == 0)
                    {
                        hscLiteInstaller.Install();
                    }
                    else if (String.Compare(argItems[4].Trim(), "U", true) == 0)
                    {
                        hscLiteInstaller.UnInstall();
                    }
                }
                else
                {
                    // not enough arguments to execute installer
                    System.Diagnostics.EventLog.WriteEntry("HscLiteInstaller", String.Format(StrRes.ErrRequiredArgumentsMissing, args[0]), System.Diagnostics.EventLogEntryType.Error);
                }

                // logFile is only assigned in the five-field branch, so argItems is known to hold
                // at least one item here.
                if (logFile != null)
                {
                    logFile.WriteInfo(String.Format(StrRes.InfoCustomInstallerEnd, argItems[0]));
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.EventLog.WriteEntry("HscLiteInstaller", String.Format("Error Message = {0} \n Stack Trace = {1}", ex.Message, ex.StackTrace), System.Diagnostics.EventLogEntryType.Error);
            }

        }

        /// <summary>
        /// The install path is expected to end with a separator, since "install" is appended
        /// directly to it.
        /// </summary>
        static SimpleLogFile CreateLogFile(string logPath)
        {
            SimpleLogFile logFile = null;
            try
            {
                // Failures go to the event log and null is returned; callers must cope with a null log.
                logFile = new SimpleLogFile(logPath + "install", "InstallLog.txt");
            }
            catch (Exception ex)
            {
                System.Diagnostics.EventLog.WriteEntry("HscLiteInstaller", String.Format("Error Message = {0} \n Stack Trace = {1}", ex.Message, ex.StackTrace), System.Diagnostics.EventLogEntryType.Error);
            }

            return logFile;
        }
    }
}
