/*
 * ShowHelp starts the help file through the shell and keeps the process in _helpProcess. A later
 * call opens the file again only once that process has exited, and Dispose kills it if it still
 * runs.
 */
using System.Diagnostics;

namespace MileRex.ViewModels.ModelInteraction
{
    /// <summary>
    /// Opens the help file of a distribution, its first *.chm, and closes it when disposed.
    /// </summary>
    public class HelpService : IDisposable
    {
        private Process _helpProcess;

        /// <summary>
        /// Null when the folder is missing or holds no .chm file.
        /// </summary>
        public static string FindHelpFile(string setupDirectory) =>
            Directory.Exists(setupDirectory) ? Directory.GetFiles(setupDirectory, "*.chm").FirstOrDefault() : null;

        public void ShowHelp(string setupDirectory)
        {
            string helpFile = FindHelpFile(setupDirectory);
            // Without a help file nothing is started.
            if (helpFile != null && (_helpProcess == null || _helpProcess.HasExited))
                _helpProcess = Process.Start(new ProcessStartInfo(helpFile) { UseShellExecute = true });
        }

        public void Dispose()
        {
            if (_helpProcess != null && !_helpProcess.HasExited)
                _helpProcess.Kill();
            _helpProcess?.Dispose();
        }
    }
}
