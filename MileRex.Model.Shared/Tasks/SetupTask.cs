namespace MileRex.Model.Shared.Tasks
{
    /// <summary>
    /// What milerex.exe is started for, from its switches.
    /// </summary>
    public class SetupTask
    {
        /// <summary>
        /// Папка дистрибутива (/STARTUP)
        /// </summary>
        public string Startup { get; set; }
        /// <summary>
        /// Папка, из которой запущен setup.exe (/STARTUP_ORIGINAL)
        /// </summary>
        public string StartupOriginal { get; set; }
        /// <summary>
        /// Upgrading (/UPGRADE), Check (/CHECK), SupportRequest (/SUPPORT) or Unset
        /// </summary>
        public SetupTaskEnum Task { get; set; }
        public string RenewFile { get; set; }
        /// <summary>
        /// Удалить дистрибутив после закрытия мастера (/DELSOURCE)
        /// </summary>
        public bool DelSource { get; set; }
    }
}
