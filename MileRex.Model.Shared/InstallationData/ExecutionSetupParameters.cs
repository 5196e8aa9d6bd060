using MileRex.CheckVersion.ErrorResults;

namespace MileRex.Model.Shared.InstallationData
{
    /// <summary>
    /// What the wizard's steps have chosen; the execution step runs SetupTask with them.
    /// </summary>
    public class ExecutionSetupParameters
    {
        public SetupTaskEnum SetupTask { get; set; }
        public string InstallDirectory { get; set; }
        public string SetupDirectory { get; set; }
        public string TargetGroup { get; set; }
        public bool SaveUserFiles { get; set; }
        public bool IsAction { get; set; }
        public string ProgramVersionInstalled { get; set; }
        public List<CheckVerError> CheckVerErrors { get; set; } = new List<CheckVerError>();
        public string RenewFile { get; set; }
    }
}
