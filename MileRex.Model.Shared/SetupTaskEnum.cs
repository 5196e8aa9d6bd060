namespace MileRex.Model.Shared
{
    /// <summary>
    /// What the installer does. Install comes from the start step of a fresh install, Installation
    /// from the install step of an installed program; both install.
    /// </summary>
    public enum SetupTaskEnum
    {
        Unset,
        Install,
        Installation,
        Upgrading,
        Update,
        Repairing,
        RestoreData,
        LoadMainFileData,
        ShowErrors,
        Distrib,
        Renew,
        Reregister,
        Patching,
        Options,
        Remove,
        Check,
        SupportRequest
    }
}
