namespace MileRex.Model.Shared.InstallationData
{
    public class ExecutionSetupResults
    {
        public bool Success { get; set; }
        /// <summary>
        /// The program as the task left it; after unpacking, SetupDirectory is the unpacked folder.
        /// </summary>
        public SetupProgramInfo ResultProgramInfo { get; set; }
    }
}
