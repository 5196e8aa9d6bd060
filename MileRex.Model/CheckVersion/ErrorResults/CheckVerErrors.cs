namespace MileRex.CheckVersion.ErrorResults
{
    /// <summary>
    /// Установлена более новая версия программы, чем в дистрибутиве
    /// </summary>
    public class CheckVerErrorNewerVersionInstalled : CheckVerError
    {
        private readonly string _installedVersion;
        private readonly string _setupVersion;

        public CheckVerErrorNewerVersionInstalled(string installedVersion, string setupVersion)
        {
            _installedVersion = installedVersion;
            _setupVersion = setupVersion;
        }

        public override string GetMessage() =>
            $"Установлена версия {_installedVersion}, более новая, чем версия дистрибутива {_setupVersion}.";
    }

    /// <summary>
    /// В папке программы нет файла дистрибутива
    /// </summary>
    public class CheckVerErrorFileMissing : CheckVerError
    {
        public CheckVerErrorFileMissing(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }

        public override string GetMessage() => $"В папке программы отсутствует файл \"{FileName}\".";
    }

    /// <summary>
    /// Проверка прервана пользователем
    /// </summary>
    public class CheckVerErrorUserCancelled : CheckVerError
    {
        public override string GetMessage() => "Проверка прервана пользователем.";
    }
}
