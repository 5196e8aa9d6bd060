namespace MileRex.Model.Shared.InstallationData
{
    /// <summary>
    /// The program of a distribution: what its setup.ini says, joined with its entry in the
    /// installed-programs list.
    /// </summary>
    public class SetupProgramInfo
    {
        public string ProgramId { get; set; }
        public string ProgramNameRu { get; set; }
        public string ProgramNameEng { get; set; }

        /// <summary>
        /// The name in the UI language, or the other one when that is missing or empty.
        /// </summary>
        public string ProgramName => CommonInfo.IsEnglishUI
            ? (string.IsNullOrEmpty(ProgramNameEng) ? ProgramNameRu : ProgramNameEng)
            : (string.IsNullOrEmpty(ProgramNameRu) ? ProgramNameEng : ProgramNameRu);
        public string ProgramVersion { get; set; }
        /// <summary>
        /// Маска имён файлов обновления (Tmpl), например "PRG*.up*"
        /// </summary>
        public string RenewMask { get; set; }
        public string MainFile { get; set; }
        /// <summary>
        /// Папка дистрибутива
        /// </summary>
        public string SetupDirectory { get; set; }
        /// <summary>
        /// Папка установленной программы; пуста, пока программа не установлена
        /// </summary>
        public string InstallDirectory { get; set; }
        /// <summary>
        /// Папка, предлагаемая для установки
        /// </summary>
        public string TargetInstallDirectory { get; set; }
        /// <summary>
        /// Группа ярлыков в меню «Пуск»
        /// </summary>
        public string TargetGroup { get; set; }
        public bool IsProgramInstalled => !string.IsNullOrEmpty(InstallDirectory);
    }
}
