using MileRex.CheckVersion.ErrorResults;
using MileRex.InstallationData;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.ProgramSettings;

namespace MileRex.CheckVersion
{
    /// <summary>
    /// Checks an installed program against its distribution.
    /// </summary>
    public static class VersionChecker
    {
        /// <summary>
        /// A newer version already installed, and each file of the distribution that the install
        /// folder lacks. A program that is not installed has no errors.
        /// </summary>
        public static List<CheckVerError> Check(SetupProgramInfo programInfo)
        {
            var errors = new List<CheckVerError>();
            if (!programInfo.IsProgramInstalled)
                return errors;

            string installedVersion = InstalledPrograms.Find(programInfo.ProgramId)?.ProgramVersion;
            if (Version.TryParse(installedVersion, out Version installed) && Version.TryParse(programInfo.ProgramVersion, out Version setup) && installed > setup)
                errors.Add(new CheckVerErrorNewerVersionInstalled(installedVersion, programInfo.ProgramVersion));

            if (Directory.Exists(programInfo.SetupDirectory))
            {
                errors.AddRange(Directory.GetFiles(programInfo.SetupDirectory, "*", SearchOption.AllDirectories)
                    .Select(m => Path.GetRelativePath(programInfo.SetupDirectory, m))
                    .Where(m => !File.Exists(Path.Combine(programInfo.InstallDirectory, m)))
                    .Select(m => new CheckVerErrorFileMissing(m)));
            }

            return errors;
        }

        /// <summary>
        /// Copies the files that the install folder lacks from the distribution.
        /// </summary>
        public static void Repair(SetupProgramInfo programInfo) =>
            InstallOperations.CopyDirectory(programInfo.SetupDirectory, programInfo.InstallDirectory, false);
    }
}
