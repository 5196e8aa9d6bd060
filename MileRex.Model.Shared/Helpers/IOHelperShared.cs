namespace MileRex.Model.Shared.Helpers
{
    /// <summary>
    /// Paths and folders shared by setup.exe, milerex.exe and the wizard.
    /// </summary>
    public static class IOHelperShared
    {
        /// <summary>
        /// Временная папка установщика: сюда копируется milerex.exe
        /// </summary>
        public static string GetSetupTempDirectory() => Path.Combine(Path.GetTempPath(), "RalvenorSetup");

        public static string GetSetupLogFolder() => Path.Combine(GetSetupTempDirectory(), "Logs");

        /// <summary>
        /// Папка для распаковки дистрибутивов в папке загрузок пользователя
        /// </summary>
        public static string GetDownloadsRalvenorInstFolder() =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads", "RalvenorInst");

        /// <summary>
        /// Список установленных программ
        /// </summary>
        public static string GetRalvenorIniFileName() =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Ralvenor", "Ralvenor.ini");

        public static string GetCurrentDirectory() => Directory.GetCurrentDirectory();

        public static string GetCurrentProcessFileName() => Environment.ProcessPath;

        /// <summary>
        /// True for a path on a mapped network drive, such as "Z:\dist".
        /// </summary>
        public static bool IsNetworkPath(string path) =>
            path.Length > 1 && path[1] == ':' && new DriveInfo(path[..1]).DriveType == DriveType.Network;

        /// <summary>
        /// Drops one trailing delimiter, even from a root ("D:\" gives "D:").
        /// </summary>
        public static string ExcludeTrailingPathDelimiter(string path) =>
            path.EndsWith(Path.DirectorySeparatorChar) || path.EndsWith(Path.AltDirectorySeparatorChar) ? path[..^1] : path;
    }
}
