using IniParser.Model;
using IniParser.Parser;
using MileRex.Model.Shared.Helpers;
using MileRex.Model.Shared.InstallationData;

namespace MileRex.Model.Shared.ProgramSettings
{
    /// <summary>
    /// Список установленных программ: INI-файл, по секции на ProgramId.
    /// </summary>
    public static class InstalledPrograms
    {
        public static List<SetupProgramInfo> ReadAll()
        {
            return Read().Sections.Select(section => new SetupProgramInfo
            {
                ProgramId = section.SectionName,
                ProgramNameRu = section.Keys["NameRu"],
                ProgramNameEng = section.Keys["NameEng"],
                ProgramVersion = section.Keys["Version"],
                InstallDirectory = section.Keys["InstallDirectory"],
                SetupDirectory = section.Keys["SetupDirectory"],
                TargetGroup = section.Keys["Group"],
                RenewMask = section.Keys["RenewMask"],
                MainFile = section.Keys["MainFile"]
            }).ToList();
        }

        public static SetupProgramInfo Find(string programId) =>
            ReadAll().FirstOrDefault(m => string.Equals(m.ProgramId, programId, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Writes the program's entry, replacing an earlier one.
        /// </summary>
        public static void Save(SetupProgramInfo programInfo)
        {
            IniData data = Read();
            data.Sections.RemoveSection(programInfo.ProgramId);
            data.Sections.AddSection(programInfo.ProgramId);
            KeyDataCollection keys = data.Sections[programInfo.ProgramId];
            keys["NameRu"] = programInfo.ProgramNameRu;
            keys["NameEng"] = programInfo.ProgramNameEng;
            keys["Version"] = programInfo.ProgramVersion;
            keys["InstallDirectory"] = programInfo.InstallDirectory;
            keys["SetupDirectory"] = programInfo.SetupDirectory;
            keys["Group"] = programInfo.TargetGroup;
            keys["RenewMask"] = programInfo.RenewMask;
            keys["MainFile"] = programInfo.MainFile;
            Write(data);
        }

        public static void Remove(string programId)
        {
            IniData data = Read();
            data.Sections.RemoveSection(programId);
            Write(data);
        }

        private static IniData Read()
        {
            string fileName = IOHelperShared.GetRalvenorIniFileName();
            return File.Exists(fileName) ? new IniDataParser().Parse(File.ReadAllText(fileName)) : new IniData();
        }

        private static void Write(IniData data)
        {
            string fileName = IOHelperShared.GetRalvenorIniFileName();
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            File.WriteAllText(fileName, data.ToString());
        }
    }
}
