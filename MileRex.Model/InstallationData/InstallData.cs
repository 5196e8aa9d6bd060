using System.Text;
using IniParser.Model;
using IniParser.Parser;
using MileRex.Model.Shared;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.ProgramSettings;

namespace MileRex.InstallationData
{
    /// <summary>
    /// Reads the program of a distribution or of an installed copy of it.
    /// </summary>
    public class InstallData
    {
        private readonly string _installDirectory;
        private readonly string _setupDirectory;

        public InstallData(string installDirectory, string setupDirectory)
        {
            _installDirectory = installDirectory;
            _setupDirectory = setupDirectory;
        }

        /// <summary>
        /// setup.ini (cp1251) of the install folder, which holds a copy of the distribution renewed
        /// with it, or else of the distribution folder, joined with the program's entry in the
        /// installed-programs list. Without an entry the program is not installed and gets the
        /// default folder and group.
        /// </summary>
        public SetupProgramInfo GetProgramInfo()
        {
            var programInfo = new SetupProgramInfo { SetupDirectory = _setupDirectory };
            string iniFileName = new[] { _installDirectory, _setupDirectory }
                .Where(m => !string.IsNullOrEmpty(m))
                .Select(m => Path.Combine(m, "setup.ini"))
                .FirstOrDefault(File.Exists);
            if (iniFileName != null)
            {
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                IniData data = new IniDataParser().Parse(File.ReadAllText(iniFileName, Encoding.GetEncoding(1251)));
                programInfo.ProgramId = data.Sections["Products"]?["Product1"];
                KeyDataCollection product = programInfo.ProgramId == null ? null : data.Sections[programInfo.ProgramId];
                programInfo.ProgramNameRu = product?["ProductName1"];
                programInfo.ProgramVersion = product?["Version"];
                programInfo.RenewMask = product?["Tmpl"];
                programInfo.MainFile = product?["MainFile"];
                programInfo.ProgramNameEng = data.Sections["$00000409"]?["ProductName1"];
            }

            SetupProgramInfo installed = programInfo.ProgramId == null ? null : InstalledPrograms.Find(programInfo.ProgramId);
            programInfo.InstallDirectory = installed?.InstallDirectory;
            programInfo.TargetInstallDirectory = installed?.InstallDirectory ?? Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Programs", "Ralvenor", programInfo.ProgramId ?? string.Empty);
            programInfo.TargetGroup = installed?.TargetGroup ?? CommonInfo.CompanyNameByLang;
            return programInfo;
        }
    }
}
