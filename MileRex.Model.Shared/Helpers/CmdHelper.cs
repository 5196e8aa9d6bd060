using System.ComponentModel;
using System.Diagnostics;

namespace MileRex.Model.Shared.Helpers
{
    public static class CmdHelper
    {
        /// <summary>
        /// A Delphi caller leaves stray quotes in a switch value, as in /STARTUP_CONT="C:\dist\"
        /// that arrives as C:\dist"; they are dropped. Null gives an empty string.
        /// </summary>
        public static string CorrectParamFromDelphi(string value) => (value ?? string.Empty).Replace("\"", string.Empty);

        /// <summary>
        /// Запуск программы
        /// </summary>
        /// <returns>0, если программа запущена, иначе код ошибки</returns>
        public static int RunCmd(string fileName, string arguments, bool wait, bool hidden, bool shellExecute, bool runAs, string workingDirectory)
        {
            try
            {
                using Process process = Process.Start(new ProcessStartInfo(fileName, arguments)
                {
                    UseShellExecute = shellExecute,
                    CreateNoWindow = hidden,
                    WindowStyle = hidden ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal,
                    Verb = runAs ? "runas" : string.Empty,
                    WorkingDirectory = workingDirectory
                });
                if (process == null)
                    return 1;
                if (wait)
                    process.WaitForExit();
                return 0;
            }
            catch (Win32Exception e)
            {
                return e.NativeErrorCode;
            }
        }
    }
}
