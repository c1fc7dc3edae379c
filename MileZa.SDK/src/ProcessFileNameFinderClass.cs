using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace MileZa.SDK
{
    /// <summary>
    /// Finds the programs that are running, to tell whether a browser is open.
    /// </summary>
    public static class ProcessFileNameFinderClass
    {
        /// <summary>
        /// The executable file names of the running processes, such as "chrome.exe", in lower case.
        /// The set ignores case, so "MicrosoftEdge.exe" is found as well.
        /// </summary>
        public static HashSet<string> GetAllRunningProcessFileNames()
        {
            HashSet<string> fileNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                foreach (Process process in Process.GetProcesses())
                {
                    using (process)
                        fileNames.Add(process.ProcessName.ToLowerInvariant() + ".exe");
                }
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "ProcessFileNameFinderClass => GetAllRunningProcessFileNames");
            }
            return fileNames;
        }
    }
}
