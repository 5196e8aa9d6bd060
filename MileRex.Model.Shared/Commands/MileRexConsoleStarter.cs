using MileRex.Model.Shared.Helpers;
using MileRex.Model.Shared.Tasks;

namespace MileRex.Model.Shared.Commands
{
    /// <summary>
    /// Parses the switches of milerex.exe, NAME or NAME=VALUE with the name in any case.
    /// </summary>
    public class MileRexConsoleStarter
    {
        private readonly SetupTask _setupTask = new SetupTask();

        public MileRexConsoleStarter(string[] args)
        {
            foreach (string arg in args)
            {
                string[] parts = arg.Split('=', 2);
                string value = parts.Length > 1 ? CmdHelper.CorrectParamFromDelphi(parts[1]) : string.Empty;
                switch (parts[0].Trim('"').ToUpperInvariant())
                {
                    case "/STARTUP":
                        _setupTask.Startup = value;
                        break;
                    case "/STARTUP_ORIGINAL":
                        _setupTask.StartupOriginal = value;
                        break;
                    case "/RNW":
                        _setupTask.RenewFile = value;
                        break;
                    case "/DELSOURCE":
                        _setupTask.DelSource = true;
                        break;
                    case "/UPGRADE":
                        _setupTask.Task = SetupTaskEnum.Upgrading;
                        break;
                    case "/CHECK":
                        _setupTask.Task = SetupTaskEnum.Check;
                        break;
                    case "/SUPPORT":
                        _setupTask.Task = SetupTaskEnum.SupportRequest;
                        break;
                }
            }
        }

        /// <summary>
        /// Runs the task and returns what the function returns: the exit code.
        /// </summary>
        public int Run(Func<SetupTask, int> execute) => execute(_setupTask);
    }
}
