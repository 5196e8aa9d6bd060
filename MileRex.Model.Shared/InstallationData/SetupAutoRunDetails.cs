namespace MileRex.Model.Shared.InstallationData
{
    /// <summary>
    /// What the command line asks the wizard for.
    /// </summary>
    public class SetupAutoRunDetails
    {
        public SetupTaskEnum SetupTask { get; set; }
        /// <summary>
        /// Файл обновления (/RNW)
        /// </summary>
        public string RenewFile { get; set; }
    }
}
