using System.IO.Compression;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using MileRex.InstallationData;
using MileRex.Model.Shared;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels;
using MileRex.ViewModels.ModelInteraction;
using Ralvenor.Localization;
using Ralvenor.Model.Shared.Enums;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MileRex.Tests
{
    /// <summary>
    /// Points the user's folders (ApplicationData, LocalApplicationData, the profile and the temp
    /// folder) into a folder of this run, so that the tests write nowhere else.
    /// </summary>
    internal static class TestSupport
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "MileRexTests" + Environment.ProcessId);

        [ModuleInitializer]
        internal static void Initialize()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // The folders must exist: GetFolderPath gives an empty path for a missing one.
            foreach (var (variable, folder) in new[] { ("XDG_CONFIG_HOME", "config"), ("XDG_DATA_HOME", "data"), ("HOME", "home"), ("TMPDIR", "tmp") })
                Environment.SetEnvironmentVariable(variable, Directory.CreateDirectory(Path.Combine(Root, folder)).FullName);
            Localizer.Instance.AddAssemblies(new[] { Assembly.Load("MileRex.ViewModels") },
                new[] { new KeyValuePair<string, string>("MileRex.ViewModels", "MileRex.UI") });
            AppDomain.CurrentDomain.ProcessExit += (_, _) => Directory.Delete(Root, true);
        }

        public static string NewFolder() => Directory.CreateDirectory(Path.Combine(Root, Guid.NewGuid().ToString("N"))).FullName;

        public static string NewId() => "P" + Guid.NewGuid().ToString("N")[..8];

        /// <summary>
        /// A distribution folder: setup.ini in cp1251 and the main file prog.exe.
        /// </summary>
        public static string CreateDistribution(string id, string version = "1.0", string folder = null)
        {
            folder ??= NewFolder();
            File.WriteAllText(Path.Combine(folder, "setup.ini"),
                $"[Products]\r\nProduct1={id}\r\n[{id}]\r\nProductName1=Программа {id}\r\nVersion={version}\r\nTmpl={id}*.up*\r\nMainFile=prog.exe\r\n" +
                $"[$00000409]\r\nProductName1=Program {id}\r\n", Encoding.GetEncoding(1251));
            File.WriteAllText(Path.Combine(folder, "prog.exe"), "program " + version);
            return folder;
        }

        /// <summary>
        /// An archive as copy /b makes it: the stub followed by a zip of the folder written on its own.
        /// </summary>
        public static string CreateArchive(string archiveName, byte[] stub, string folder)
        {
            string archive = Path.Combine(NewFolder(), archiveName);
            ZipFile.CreateFromDirectory(folder, archive + ".zip");
            File.WriteAllBytes(archive, stub.Concat(File.ReadAllBytes(archive + ".zip")).ToArray());
            return archive;
        }

        /// <summary>
        /// A distribution and the program installed from it into a folder of its own.
        /// </summary>
        public static (string id, string setup, string install) Install(string version = "1.0")
        {
            string id = NewId();
            string setup = CreateDistribution(id, version);
            string install = Path.Combine(NewFolder(), id);
            InstallOperations.Execute(new InstallData(null, setup).GetProgramInfo(),
                new ExecutionSetupParameters { SetupTask = SetupTaskEnum.Install, InstallDirectory = install, TargetGroup = "G" }, TestQuestions.Create(out _));
            return (id, setup, install);
        }

        /// <summary>
        /// The wizard as milerex.exe opens it for the distribution folder.
        /// </summary>
        public static MainViewModel Wizard(string setup, SetupTaskEnum task, out TestQuestions questions, params MessageBoxButton[] answers)
        {
            UIInteractionClass uiInteraction = TestQuestions.Create(out questions, answers);
            return new MainViewModel(new InstallData(null, setup).GetProgramInfo(), new SetupAutoRunDetails { SetupTask = task },
                uiInteraction, new MessageBoxService(uiInteraction), new HelpService());
        }
    }

    /// <summary>
    /// Answers the questions with the answers the test gives, in order, and records them.
    /// </summary>
    internal class TestQuestions : IUserQuestionsHandler, IProgressInteraction
    {
        public readonly Queue<MessageBoxButton> Answers = new Queue<MessageBoxButton>();
        public readonly List<string> Asked = new List<string>();
        public readonly List<string> Steps = new List<string>();
        public string Folder;

        public static UIInteractionClass Create(out TestQuestions questions, params MessageBoxButton[] answers)
        {
            questions = new TestQuestions();
            foreach (MessageBoxButton answer in answers)
                questions.Answers.Enqueue(answer);
            return new UIInteractionClass(questions, questions);
        }

        public Task<MessageBoxButton> AskUserNewAsync(string text, string caption, MessageBoxIcon icon, List<MessageBoxButton> buttons, bool topmost, nint ownerHandle, MessageBoxButton defaultButton)
        {
            Asked.Add(text);
            return Task.FromResult(Answers.Count > 0 ? Answers.Dequeue() : defaultButton);
        }

        public Task<KeyValuePair<bool, string>> BrowseFolderAsync(string selectedPath, string description, bool showNewFolderButton, nint ownerHandle) =>
            Task.FromResult(new KeyValuePair<bool, string>(Folder != null, Folder ?? selectedPath));

        public void ReportStep(string text) => Steps.Add(text);
    }
}
