/*
 * Drives the setup wizard through its view models the way the UI would. Each test builds a
 * MainViewModel for a distribution, sets fields on the current step and calls OnClickNext. It then
 * checks which step type CurrentStep holds and what changed on disk or in InstalledPrograms.
 * TestQuestions plays the user: it answers message boxes from a queue and folder dialogs with its
 * Folder field. FromTaskSelector opens the wizard for an installed program, picks a task on the
 * selector and returns the wizard after one Next.
 */
using System.IO.Compression;
using System.Reflection;
using MileRex.InstallationData;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Commands;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.ProgramSettings;
using MileRex.ViewModels;
using MileRex.ViewModels.ModelInteraction;
using MileRex.ViewModels.SupportRequest;
using RalvenorTools.Model.SupportRequest;
using static MileRex.Tests.TestSupport;

namespace MileRex.Tests
{
    public class WizardTests
    {
        /// <summary>
        /// For a program that is not installed, the wizard opens on the start step. Next stays
        /// unavailable there until the agreement is approved. Next moves to the shortcuts step, and
        /// Next there runs the install: it saves the chosen group, creates its shortcut and reaches
        /// a finish step that shows its exec check box.
        /// </summary>
        [Fact]
        public async Task FreshInstall_GoesThroughStartAndShortcutsToFinish()
        {
            string id = NewId();
            MainViewModel wizard = Wizard(CreateDistribution(id), SetupTaskEnum.Unset, out _);
            var start = Assert.IsType<StartViewModel>(wizard.CurrentStep);
            string install = Path.Combine(NewFolder(), id);
            start.SetupInstallSettingsViewModel.SelectedFolder = install;
            Assert.True(start.NextNotAvailable);
            start.CheckAgreementViewModel.UserApprovedAgreement = true;
            await start.OnClickNext();

            var shortcuts = Assert.IsType<ShortcutsViewModel>(wizard.CurrentStep);
            shortcuts.SelectedGroup = "Группа";
            await shortcuts.OnClickNext();

            var finish = Assert.IsType<FinishViewModel>(wizard.CurrentStep);
            Assert.True(wizard.ExecutionSetupResults.Success);
            Assert.True(finish.ShowExecCheckBox);
            Assert.Equal("Группа", InstalledPrograms.Find(id).TargetGroup);
            Assert.True(File.Exists(InstallOperations.GetShortcutFileName(wizard.ExecutionSetupResults.ResultProgramInfo)));
            // Starting over, the installed program skips the start step.
            await finish.OnClickNext();
            Assert.IsType<TaskSelectorViewModel>(wizard.CurrentStep);
        }

        /// <summary>
        /// The queued answers are No and then Yes. The first Next on Remove stays on the selector
        /// and leaves the folder in place. The second Next removes the folder and the entry and
        /// reaches the finish step. The first question asked names the program id.
        /// </summary>
        [Fact]
        public async Task InstalledProgram_RemoveAsksFirst()
        {
            var (id, setup, install) = Install();
            MainViewModel wizard = Wizard(setup, SetupTaskEnum.Unset, out TestQuestions questions, MessageBoxButton.No, MessageBoxButton.Yes);
            var selector = Assert.IsType<TaskSelectorViewModel>(wizard.CurrentStep);
            selector.SelectedTask = SetupTaskEnum.Remove;

            await selector.OnClickNext();
            Assert.Same(selector, wizard.CurrentStep);
            Assert.True(Directory.Exists(install));

            await selector.OnClickNext();
            Assert.IsType<FinishViewModel>(wizard.CurrentStep);
            Assert.False(Directory.Exists(install));
            Assert.Null(InstalledPrograms.Find(id));
            Assert.Contains(id, questions.Asked[0]);
        }

        /// <summary>
        /// Renew, Options, Patching and Reregister run in turn on one installed program, each
        /// through a new wizard from FromTaskSelector.
        /// </summary>
        [Fact]
        public async Task InstalledProgram_RenewOptionsReregisterPatching()
        {
            var (id, setup, install) = Install("1.0");
            // The renew file is placed in the setup folder itself and named by the mask; the renew
            // step applies it, and the recorded version becomes 1.5.
            ZipFile.CreateFromDirectory(CreateDistribution(id, "1.5"), Path.Combine(setup, id + "_15.up1"));

            var renew = Assert.IsType<RenewViewModel>((await FromTaskSelector(setup, SetupTaskEnum.Renew)).CurrentStep);
            await renew.OnClickNext();
            Assert.Equal("1.5", InstalledPrograms.Find(id).ProgramVersion);

            var shortcuts = Assert.IsType<ShortcutsViewModel>((await FromTaskSelector(setup, SetupTaskEnum.Options)).CurrentStep);
            shortcuts.SelectedGroup = "Новая";
            await shortcuts.OnClickNext();
            Assert.True(File.Exists(InstallOperations.GetShortcutFileName(InstalledPrograms.Find(id))));

            // Patching copies the changed prog.exe from the setup folder. The recorded version
            // goes from 1.5 back to 1.0, which setup.ini still declares.
            File.WriteAllText(Path.Combine(setup, "prog.exe"), "patched");
            Assert.IsType<FinishViewModel>((await FromTaskSelector(setup, SetupTaskEnum.Patching)).CurrentStep);
            Assert.Equal("patched", File.ReadAllText(Path.Combine(install, "prog.exe")));
            Assert.Equal("1.0", InstalledPrograms.Find(id).ProgramVersion);

            // The entry's version is spoiled to 0 and its shortcut deleted; Reregister restores
            // both, taking 1.0 from setup.ini.
            SetupProgramInfo entry = InstalledPrograms.Find(id);
            entry.ProgramVersion = "0";
            InstalledPrograms.Save(entry);
            File.Delete(InstallOperations.GetShortcutFileName(entry));
            await FromTaskSelector(setup, SetupTaskEnum.Reregister);
            Assert.Equal("1.0", InstalledPrograms.Find(id).ProgramVersion);
            Assert.True(File.Exists(InstallOperations.GetShortcutFileName(entry)));
        }

        /// <summary>
        /// The program must already be installed, so that the wizard opens on the task selector;
        /// otherwise IsType fails.
        /// </summary>
        private static async Task<MainViewModel> FromTaskSelector(string setup, SetupTaskEnum task)
        {
            MainViewModel wizard = Wizard(setup, SetupTaskEnum.Unset, out _);
            var selector = Assert.IsType<TaskSelectorViewModel>(wizard.CurrentStep);
            selector.SelectedTask = task;
            await selector.OnClickNext();
            return wizard;
        }

        /// <summary>
        /// The starter runs with /UPGRADE and /RNW, and the wizard is built inside the Executor
        /// callback. The wizard applies the renew file with no Next and no queued answers, so
        /// CurrentStep is already the finish step when Run returns.
        /// </summary>
        [Fact]
        public void Upgrade_AppliesRenewFileWithoutQuestionsAndEndsOnFinish()
        {
            var (id, setup, install) = Install("1.0");
            string renew = Path.Combine(NewFolder(), id + "_2.up1");
            ZipFile.CreateFromDirectory(CreateDistribution(id, "2.0"), renew);
            MainViewModel wizard = null;

            new MileRexConsoleStarter(new[] { $"/STARTUP={setup}", "/UPGRADE", $"/RNW={renew}" }).Run(task => new Executor().Execute(task, (info, details) =>
            {
                var uiInteraction = TestQuestions.Create(out _);
                wizard = new MainViewModel(info, details, uiInteraction, new MessageBoxService(uiInteraction), new HelpService());
            }));

            var finish = Assert.IsType<FinishViewModel>(wizard.CurrentStep);
            Assert.Equal("Программа обновлена до версии 2.0.", finish.ResultString);
            Assert.Equal("program 2.0", File.ReadAllText(Path.Combine(install, "prog.exe")));
        }

        /// <summary>
        /// With setup.ini lowered to 0.9, the check step lists one error that mentions the
        /// installed 1.0 and marks the run as special. Next carries the same list to the finish
        /// step. A distribution that was never installed gives no errors, the next button reads
        /// Продолжить, and Next moves to the start step.
        /// </summary>
        [Fact]
        public async Task Check_WithErrorsShowsThemOnFinish_WithoutErrorsContinuesToStart()
        {
            var (id, setup, _) = Install("1.0");
            CreateDistribution(id, "0.9", setup);
            MainViewModel wizard = Wizard(setup, SetupTaskEnum.Check, out _);
            var check = Assert.IsType<CheckResultsViewModel>(wizard.CurrentStep);
            Assert.Contains("1.0", Assert.Single(check.ErrorList));
            Assert.True(wizard.IsSpecialTask);
            await check.OnClickNext();
            var finish = Assert.IsType<FinishViewModel>(wizard.CurrentStep);
            Assert.Equal(check.ErrorList, finish.ErrorList);

            wizard = Wizard(CreateDistribution(NewId()), SetupTaskEnum.Check, out _);
            check = Assert.IsType<CheckResultsViewModel>(wizard.CurrentStep);
            Assert.Equal("Продолжить", check.NextButtonText);
            await check.OnClickNext();
            Assert.IsType<StartViewModel>(wizard.CurrentStep);
        }

        /// <summary>
        /// A folder without setup.ini yields the error step, whose message includes the folder
        /// path.
        /// </summary>
        [Fact]
        public void ErrorStep_ShownWithoutSetupIni()
        {
            string folder = NewFolder();
            var error = Assert.IsType<ErrorViewModel>(Wizard(folder, SetupTaskEnum.Unset, out _).CurrentStep);
            Assert.Contains(folder, error.ErrorMessage);
        }

        /// <summary>
        /// Program info with only MainFile, id and version set opens the unpack step.
        /// BrowseFolderAsync takes questions.Folder. The archive lands in a subfolder built from
        /// the id and the version with its dot replaced: for Pab12cd34 and 3.1 that is
        /// UP_Pab12cd34.3_1.
        /// </summary>
        [Fact]
        public async Task Unpack_ExtractsArchiveIntoChosenFolder()
        {
            string id = NewId();
            string archive = Path.Combine(NewFolder(), "dist.zip");
            ZipFile.CreateFromDirectory(CreateDistribution(id, "3.1"), archive);
            var uiInteraction = TestQuestions.Create(out TestQuestions questions);
            questions.Folder = NewFolder();
            var wizard = new MainViewModel(new SetupProgramInfo { MainFile = archive, ProgramId = id, ProgramVersion = "3.1" }, new SetupAutoRunDetails(),
                uiInteraction, new MessageBoxService(uiInteraction), new HelpService());

            var unpack = Assert.IsType<UnpackViewModel>(wizard.CurrentStep);
            await unpack.BrowseFolderAsync();
            await unpack.OnClickNext();

            string target = Path.Combine(questions.Folder, $"UP_{id}.3_1");
            Assert.True(wizard.ExecutionSetupResults.Success);
            Assert.Equal(target, wizard.ExecutionSetupResults.ResultProgramInfo.SetupDirectory);
            Assert.True(File.Exists(Path.Combine(target, "setup.ini")));
        }

        /// <summary>
        /// CopyToClipboard is replaced by a delegate that captures the text, so the copy command
        /// needs no clipboard. The private SaveErrorsList, reached by reflection, writes the same
        /// text to MileRexErrors.txt in the folder the dialog returns.
        /// </summary>
        [Fact]
        public async Task ErrorList_CopiedAndSavedIntoChosenFolder()
        {
            var (id, setup, install) = Install("1.0");
            File.Delete(Path.Combine(install, "prog.exe"));
            MainViewModel wizard = Wizard(setup, SetupTaskEnum.Check, out TestQuestions questions);
            var check = Assert.IsType<CheckResultsViewModel>(wizard.CurrentStep);
            string copied = null;
            check.CopyToClipboard = m => copied = m;
            check.CopyErrorsListCommand.Execute(null);
            Assert.Contains("prog.exe", copied);

            questions.Folder = NewFolder();
            await (Task)typeof(CheckResultsViewModel).GetMethod("SaveErrorsList", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(check, null);
            Assert.Equal(copied, File.ReadAllText(Path.Combine(questions.Folder, "MileRexErrors.txt")));
        }

        /// <summary>
        /// The support request runs through select, diagnostics, description and contacts. With
        /// prog.exe deleted, diagnostics reports errors it fixed, and the file is back. The
        /// description and contacts steps keep Next unavailable until a text is entered and, on the
        /// contacts step, until the email is set last.
        /// </summary>
        [Fact]
        public async Task SupportRequest_DiagnosesRepairsAndSendsRequest()
        {
            var (id, setup, install) = Install();
            File.Delete(Path.Combine(install, "prog.exe"));
            MainViewModel wizard = Wizard(setup, SetupTaskEnum.SupportRequest, out _);
            var select = Assert.IsType<SelectProgramViewModel>(wizard.CurrentStep);
            Assert.Equal(id, select.SelectedProgram.ProgramId);
            await select.OnClickNext();

            var results = Assert.IsType<DiagnosticResultsViewModel>(wizard.CurrentStep);
            Assert.True(results.WereErrorsAndFixed);
            Assert.True(File.Exists(Path.Combine(install, "prog.exe")));
            await results.OnClickNext();

            var description = Assert.IsType<RequestDescriptionViewModel>(wizard.CurrentStep);
            Assert.True(description.NextNotAvailable);
            description.Description = "Не запускается " + id;
            await description.OnClickNext();

            var contacts = Assert.IsType<ContactDetailsViewModel>(wizard.CurrentStep);
            (contacts.FIO, contacts.Company, contacts.City, contacts.Phone) = ("Иванов", "ООО", "Город", "123");
            Assert.True(contacts.NextNotAvailable);
            contacts.Email = "a@b.c";
            Assert.False(contacts.NextNotAvailable);
            await contacts.OnClickNext();

            Assert.IsType<FinishRequestViewModel>(wizard.CurrentStep);
            // Other requests may also sit in the outbox, so the request is picked out by the id in
            // its description.
            string request = Directory.GetFiles(SupportRequestSender.OutboxFolder).Select(File.ReadAllText).Single(m => m.Contains(id));
            Assert.Contains("Иванов", request);
            // A freshly created SupportRequestParameters already holds the email, so the contact
            // data outlives the wizard.
            Assert.Equal("a@b.c", new SupportRequestParameters().Email);
        }

        /// <summary>
        /// Prev from the shortcuts step does not return the same InstallViewModel. It builds a new
        /// one that keeps the earlier choices: user files off, agreement approved and the chosen
        /// folder.
        /// </summary>
        [Fact]
        public async Task Prev_RebuildsInstallStepWithItsChoices()
        {
            var (_, setup, _) = Install();
            MainViewModel wizard = await FromTaskSelector(setup, SetupTaskEnum.Install);
            var install = Assert.IsType<InstallViewModel>(wizard.CurrentStep);
            install.SaveUserFiles = false;
            install.CheckAgreementViewModel.UserApprovedAgreement = true;
            string folder = Path.Combine(NewFolder(), "new");
            install.SetupInstallSettingsViewModel.SelectedFolder = folder;
            await install.OnClickNext();
            Assert.IsType<ShortcutsViewModel>(wizard.CurrentStep);

            wizard.PrevCommand.Execute(null);
            var rebuilt = Assert.IsType<InstallViewModel>(wizard.CurrentStep);
            Assert.NotSame(install, rebuilt);
            Assert.Equal((false, true, folder), (rebuilt.SaveUserFiles, rebuilt.CheckAgreementViewModel.UserApprovedAgreement, rebuilt.SetupInstallSettingsViewModel.SelectedFolder));
        }
    }
}
