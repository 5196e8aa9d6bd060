/*
 * Exercises the installer model directly, without the wizard: reading a distribution's setup.ini
 * into a SetupProgramInfo, the registry of installed programs, the Install, Options, Reregister,
 * Remove, Patching, Upgrading and Distrib operations, version checking and repair, and the console
 * starter. Each test builds its own distribution under the per-run root of TestSupport with a
 * fresh id, so entries one test saves through InstalledPrograms do not match another test's
 * program. Several tests chain steps: the SetupProgramInfo returned by one Execute call, or read
 * again through InstallData, feeds the next call, so the steps must run in the order written.
 */
using System.IO.Compression;
using MileRex.CheckVersion;
using MileRex.CheckVersion.ErrorResults;
using MileRex.InstallationData;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Commands;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.ProgramSettings;

namespace MileRex.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// GetProgramInfo joins two sources. The names, version, mask and main file equal what
        /// CreateDistribution writes into setup.ini. Installed state comes from InstalledPrograms:
        /// before any entry is saved, the program is not installed and the target folder and group
        /// take defaults; after Save, the saved values replace them.
        /// </summary>
        [Fact]
        public void ProgramInfo_JoinsSetupIniWithInstalledEntry()
        {
            string id = TestSupport.NewId();
            string setup = TestSupport.CreateDistribution(id, "2.0");

            SetupProgramInfo info = new InstallData(null, setup).GetProgramInfo();
            // ProgramNameEng matches the ProductName1 that CreateDistribution writes in its second
            // section, and SetupDirectory is the folder handed to InstallData.
            Assert.Equal(("Программа " + id, "Program " + id, "2.0", id + "*.up*", "prog.exe", setup),
                (info.ProgramNameRu, info.ProgramNameEng, info.ProgramVersion, info.RenewMask, info.MainFile, info.SetupDirectory));
            Assert.False(info.IsProgramInstalled);
            // Only the tail is checked, because the leading part depends on the user folders that
            // TestSupport redirects.
            Assert.EndsWith(Path.Combine("Programs", "Ralvenor", id), info.TargetInstallDirectory);
            Assert.Equal(CommonInfo.CompanyNameByLang, info.TargetGroup);

            // The saved entry carries only id, directory and group. On the next read, both
            // InstallDirectory and TargetInstallDirectory take the saved directory, and the saved
            // group replaces the default.
            InstalledPrograms.Save(new SetupProgramInfo { ProgramId = id, InstallDirectory = "inst", TargetGroup = "Группа" });
            info = new InstallData(null, setup).GetProgramInfo();
            Assert.True(info.IsProgramInstalled);
            Assert.Equal(("inst", "inst", "Группа"), (info.InstallDirectory, info.TargetInstallDirectory, info.TargetGroup));
        }

        /// <summary>
        /// The name is compared against each saved RenewMask. The mask starts with an uppercase P,
        /// and ToLower makes the name start with p, so for id Pab12cd34 the name pab12cd34_5.up2
        /// still matches Pab12cd34*.up*. On a match, the entry's SetupDirectory comes back through
        /// the out parameter; on no match, the call returns false.
        /// </summary>
        [Fact]
        public void RenewSearch_FindsProgramByMaskOrReportsNone()
        {
            string id = TestSupport.NewId();
            InstalledPrograms.Save(new SetupProgramInfo { ProgramId = id, SetupDirectory = "dist", RenewMask = id + "*.up*" });
            var errors = new List<string>();

            // The first callback ignores its messages, so only the second one, errors.Add, is
            // counted.
            Assert.True(ProgramSearcher.FindProgramInRalvenorIniByRenew(id.ToLower() + "_5.up2", out string setupPath, _ => { }, errors.Add));
            Assert.Equal("dist", setupPath);
            Assert.False(ProgramSearcher.FindProgramInRalvenorIniByRenew("other.up1", out _, _ => { }, errors.Add));
            // Both calls share the errors list, so the single entry shows the successful search
            // added nothing and the failed one added exactly one.
            Assert.Single(errors);
        }

        /// <summary>
        /// One program goes through its life. Install copies the distribution, subfolders included,
        /// records the folder and group, and creates a shortcut. Options with a new group leaves
        /// the old shortcut's folder gone. Reregister writes a removed entry back from the info it
        /// is given. Remove deletes the folder, the shortcut and the entry.
        /// </summary>
        [Fact]
        public void Operations_InstallMoveShortcutReregisterAndRemove()
        {
            string id = TestSupport.NewId();
            string setup = TestSupport.CreateDistribution(id);
            Directory.CreateDirectory(Path.Combine(setup, "data"));
            File.WriteAllText(Path.Combine(setup, "data", "a.txt"), "a");
            string install = Path.Combine(TestSupport.NewFolder(), id);
            var ui = TestQuestions.Create(out TestQuestions questions);

            var parameters = new ExecutionSetupParameters { SetupTask = SetupTaskEnum.Install, InstallDirectory = install, TargetGroup = "Группа1" };
            ExecutionSetupResults results = InstallOperations.Execute(new InstallData(null, setup).GetProgramInfo(), parameters, ui);
            Assert.True(results.Success);
            Assert.True(File.Exists(Path.Combine(install, "data", "a.txt")));
            SetupProgramInfo installed = new InstallData(null, setup).GetProgramInfo();
            Assert.Equal((install, "Группа1"), (installed.InstallDirectory, installed.TargetGroup));
            string shortcut1 = InstallOperations.GetShortcutFileName(installed);
            Assert.Contains(new Uri(Path.Combine(install, "prog.exe")).AbsoluteUri, File.ReadAllText(shortcut1));
            // questions collects every text passed to ReportStep; the install must report at least
            // one step.
            Assert.NotEmpty(questions.Steps);

            parameters = new ExecutionSetupParameters { SetupTask = SetupTaskEnum.Options, TargetGroup = "Группа2" };
            // Only the group is given. ResultProgramInfo becomes the current state for the
            // remaining steps.
            installed = InstallOperations.Execute(installed, parameters, ui).ResultProgramInfo;
            Assert.False(Directory.Exists(Path.GetDirectoryName(shortcut1)));
            Assert.True(File.Exists(InstallOperations.GetShortcutFileName(installed)));

            // The entry is removed first, so finding Группа2 afterwards proves Reregister rebuilt
            // the entry from the passed info.
            InstalledPrograms.Remove(id);
            InstallOperations.Execute(installed, new ExecutionSetupParameters { SetupTask = SetupTaskEnum.Reregister }, ui);
            Assert.Equal("Группа2", InstalledPrograms.Find(id).TargetGroup);

            // The shortcut folder is deleted beforehand, so Remove must still succeed when the
            // shortcut is already gone.
            Directory.Delete(Path.GetDirectoryName(InstallOperations.GetShortcutFileName(installed)), true);
            results = InstallOperations.Execute(installed, new ExecutionSetupParameters { SetupTask = SetupTaskEnum.Remove }, ui);
            Assert.True(results.Success);
            Assert.False(results.ResultProgramInfo.IsProgramInstalled);
            Assert.False(Directory.Exists(install));
            Assert.False(File.Exists(InstallOperations.GetShortcutFileName(installed)));
            Assert.Null(InstalledPrograms.Find(id));
        }

        /// <summary>
        /// Patching overwrites the installed files from a newer distribution in the same setup
        /// folder and records its version. Upgrading takes a renew file, which is a zip of another
        /// distribution. It also writes the installed version and folder back into the parameters
        /// object.
        /// </summary>
        [Fact]
        public void Operations_PatchingAndRenewRecordTheNewVersion()
        {
            string id = TestSupport.NewId();
            string setup = TestSupport.CreateDistribution(id, "1.0");
            string install = TestSupport.NewFolder();
            var ui = TestQuestions.Create(out _);
            InstallOperations.Execute(new InstallData(null, setup).GetProgramInfo(),
                new ExecutionSetupParameters { SetupTask = SetupTaskEnum.Install, InstallDirectory = install, TargetGroup = "G" }, ui);

            // Rewriting setup.ini and prog.exe in place turns the setup folder into version 1.1
            // without touching the installed copy.
            TestSupport.CreateDistribution(id, "1.1", setup);
            InstallOperations.Execute(new InstallData(null, setup).GetProgramInfo(), new ExecutionSetupParameters { SetupTask = SetupTaskEnum.Patching }, ui);
            Assert.Equal("program 1.1", File.ReadAllText(Path.Combine(install, "prog.exe")));
            Assert.Equal("1.1", InstalledPrograms.Find(id).ProgramVersion);

            // The name fits the id*.up* mask that setup.ini declares, for example Pab12cd34_2.up1.
            string renew = Path.Combine(TestSupport.NewFolder(), id + "_2.up1");
            ZipFile.CreateFromDirectory(TestSupport.CreateDistribution(id, "2.0"), renew);
            var parameters = new ExecutionSetupParameters { SetupTask = SetupTaskEnum.Upgrading, RenewFile = renew };
            Assert.True(InstallOperations.Execute(new InstallData(null, setup).GetProgramInfo(), parameters, ui).Success);
            // Execute fills these values into the parameters object the caller passed, so the
            // caller reads them back from its own object.
            Assert.Equal(("2.0", install), (parameters.ProgramVersionInstalled, parameters.InstallDirectory));
            Assert.Equal("program 2.0", File.ReadAllText(Path.Combine(install, "prog.exe")));
            Assert.Equal("2.0", InstalledPrograms.Find(id).ProgramVersion);

            // The same parameters object is reused and only the path changes, so the failure and
            // its one message come from the missing renew file.
            parameters.RenewFile = renew + ".missing";
            Assert.False(InstallOperations.Execute(new InstallData(null, setup).GetProgramInfo(), parameters, ui).Success);
            Assert.Single(ui.ResultMessagesHandler.Messages);
        }

        /// <summary>
        /// Distrib needs only MainFile. The archive, a stub of bytes followed by a zip of a
        /// distribution, is unpacked into InstallDirectory. The result's SetupDirectory is that
        /// folder, and its ProgramId is the id of the unpacked distribution, although the input
        /// info had none.
        /// </summary>
        [Fact]
        public void Operations_DistribUnpacksSelfExtractingArchive()
        {
            string id = TestSupport.NewId();
            string archive = TestSupport.CreateArchive("setup.exe", new byte[] { 0x4D, 0x5A, 1, 2, 3 }, TestSupport.CreateDistribution(id));

            string target = Path.Combine(TestSupport.NewFolder(), "UP");
            ExecutionSetupResults results = InstallOperations.Execute(new SetupProgramInfo { MainFile = archive },
                new ExecutionSetupParameters { SetupTask = SetupTaskEnum.Distrib, InstallDirectory = target }, TestQuestions.Create(out _));
            Assert.True(File.Exists(Path.Combine(target, "prog.exe")));
            Assert.Equal((target, id), (results.ResultProgramInfo.SetupDirectory, results.ResultProgramInfo.ProgramId));
        }

        /// <summary>
        /// Right after install, Check returns no errors. After the distribution drops to 0.9 and
        /// prog.exe is deleted, Check reports a newer installed version whose message contains 1.0,
        /// and exactly one missing file, prog.exe. Repair with the same info brings the file back.
        /// </summary>
        [Fact]
        public void Check_ReportsNewerVersionAndMissingFile_RepairRestoresFile()
        {
            string id = TestSupport.NewId();
            string setup = TestSupport.CreateDistribution(id, "1.0");
            string install = TestSupport.NewFolder();
            InstallOperations.Execute(new InstallData(null, setup).GetProgramInfo(),
                new ExecutionSetupParameters { SetupTask = SetupTaskEnum.Install, InstallDirectory = install, TargetGroup = "G" }, TestQuestions.Create(out _));
            SetupProgramInfo info = new InstallData(null, setup).GetProgramInfo();
            Assert.Empty(VersionChecker.Check(info));

            TestSupport.CreateDistribution(id, "0.9", setup);
            File.Delete(Path.Combine(install, "prog.exe"));
            info = new InstallData(null, setup).GetProgramInfo();
            List<CheckVerError> errors = VersionChecker.Check(info);
            Assert.Contains(errors, m => m is CheckVerErrorNewerVersionInstalled && m.GetMessage().Contains("1.0"));
            Assert.Equal("prog.exe", Assert.Single(errors.OfType<CheckVerErrorFileMissing>()).FileName);

            VersionChecker.Repair(info);
            Assert.DoesNotContain(VersionChecker.Check(info), m => m is CheckVerErrorFileMissing);
        }

        /// <summary>
        /// The STARTUP value is quoted while startup_original is not, and the switch names differ
        /// in case. Run hands the parsed task to the Executor, whose callback receives the program
        /// info and the auto-run details for the wizard. Run returns 0, the callback sees the
        /// distribution's id and folder, the Upgrading task and the unquoted renew name, and
        /// /DELSOURCE leaves the setup folder deleted.
        /// </summary>
        [Fact]
        public void ConsoleStarterAndExecutor_HandStartupProgramToWizardAndDeleteSource()
        {
            string id = TestSupport.NewId();
            string setup = TestSupport.CreateDistribution(id);
            SetupProgramInfo shown = null;
            SetupAutoRunDetails details = null;

            int exitCode = new MileRexConsoleStarter(new[] { $"/STARTUP=\"{setup}\"", $"/startup_original={setup}", "/UPGRADE", "/RNW=\"r.up1\"", "/DELSOURCE" })
                .Run(task => new Executor().Execute(task, (m, n) => { shown = m; details = n; }));

            Assert.Equal(0, exitCode);
            Assert.Equal((id, setup), (shown.ProgramId, shown.SetupDirectory));
            Assert.Equal((SetupTaskEnum.Upgrading, "r.up1"), (details.SetupTask, details.RenewFile));
            Assert.False(Directory.Exists(setup));
        }
    }
}
