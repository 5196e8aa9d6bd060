using MileRex.InstallationData;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.Tasks;
using NLog;

namespace MileRex
{
    /// <summary>
    /// Runs the task of milerex.exe.
    /// </summary>
    public class Executor
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Reads the program of the /STARTUP folder and hands it with the auto-run details to the
        /// wizard; with /DELSOURCE the source folder is deleted once the wizard returns.
        /// </summary>
        /// <returns>Код завершения</returns>
        public int Execute(SetupTask setupTask, Action<SetupProgramInfo, SetupAutoRunDetails> startWizard)
        {
            _logger.Info($"Задача {setupTask.Task}, дистрибутив \"{setupTask.Startup}\"");
            SetupProgramInfo programInfo = new InstallData(null, setupTask.Startup).GetProgramInfo();
            startWizard(programInfo, new SetupAutoRunDetails { SetupTask = setupTask.Task, RenewFile = setupTask.RenewFile });

            if (setupTask.DelSource && Directory.Exists(setupTask.StartupOriginal))
            {
                _logger.Info($"Удаление дистрибутива \"{setupTask.StartupOriginal}\"");
                Directory.Delete(setupTask.StartupOriginal, true);
            }

            return 0;
        }
    }
}
