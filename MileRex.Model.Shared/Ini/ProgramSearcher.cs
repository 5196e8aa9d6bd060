using System.IO.Enumeration;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.ProgramSettings;

namespace MileRex.Model.Shared.Ini
{
    public static class ProgramSearcher
    {
        /// <summary>
        /// Finds the first installed program whose renew mask, with its * and ? wildcards, fits the
        /// renew file's name, ignoring case.
        /// </summary>
        /// <param name="setupPath">The distribution folder of that program</param>
        /// <param name="error">Receives the message when no program fits</param>
        public static bool FindProgramInRalvenorIniByRenew(string renewFileName, out string setupPath, Action<string> log, Action<string> error)
        {
            SetupProgramInfo program = InstalledPrograms.ReadAll().FirstOrDefault(m =>
                !string.IsNullOrEmpty(m.RenewMask) && FileSystemName.MatchesSimpleExpression(m.RenewMask, renewFileName));
            setupPath = program?.SetupDirectory;
            if (program == null)
            {
                error($"Не найдена установленная программа, к которой относится файл обновления \"{renewFileName}\".");
                return false;
            }

            log($"Файл обновления \"{renewFileName}\" относится к программе \"{program.ProgramId}\", дистрибутив \"{setupPath}\".");
            return true;
        }
    }
}
