using System.Runtime.CompilerServices;
using System.Text;
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.UIInteraction;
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
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
            Environment.SetEnvironmentVariable("HOME", Path.Combine(Root, "home"));
            Environment.SetEnvironmentVariable("TMPDIR", Path.Combine(Root, "tmp"));
            Directory.CreateDirectory(Path.Combine(Root, "tmp"));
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
