/*
 * Carries out the setup task chosen in the wizard on disk: installing from a distribution folder,
 * applying an update archive, copying a patch, changing the group, re-registering, removing the
 * program, or unpacking a distribution archive. Execute picks the path by task. Every path that
 * leaves an installed copy ends in Register, which rereads the program from its install folder
 * through InstallData, saves the installed-programs entry and writes a .url shortcut.
 * RemoveShortcut rebuilds the shortcut path from the same group and name through
 * GetShortcutFileName, so it must run before those change. Exceptions become result messages
 * instead of propagating.
 */
using System.IO.Compression;
using MileRex.Model.Shared;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.ProgramSettings;
using MileRex.Model.Shared.UIInteraction;

namespace MileRex.InstallationData
{
    /// <summary>
    /// The tasks that the wizard's execution step runs. Each step is reported to the progress
    /// interface; a failure ends the task and goes into the result messages.
    /// </summary>
    public static class InstallOperations
    {
        /// <summary>
        /// Runs the task of the parameters and returns its outcome. Success is read from the result
        /// messages, not from the switch, so any error already in the handler when Execute starts
        /// also makes the run unsuccessful.
        /// </summary>
        public static ExecutionSetupResults Execute(SetupProgramInfo programInfo, ExecutionSetupParameters parameters, UIInteractionClass uiInteraction)
        {
            IProgressInteraction progress = uiInteraction.ProgressInteraction;
            // Starting from the input means that a thrown step, or a task the switch does not
            // list, returns the program info unchanged.
            SetupProgramInfo result = programInfo;
            try
            {
                switch (parameters.SetupTask)
                {
                    case SetupTaskEnum.Install:
                    case SetupTaskEnum.Installation:
                        result = Install(programInfo, parameters, progress);
                        break;
                    case SetupTaskEnum.Options:
                        // The old shortcut is removed first because its path depends on the
                        // current group; Register then writes the new one under
                        // parameters.TargetGroup.
                        RemoveShortcut(programInfo);
                        result = Register(programInfo, programInfo.InstallDirectory, parameters.TargetGroup, progress);
                        break;
                    case SetupTaskEnum.Reregister:
                        result = Register(programInfo, programInfo.InstallDirectory, programInfo.TargetGroup, progress);
                        break;
                    case SetupTaskEnum.Patching:
                        progress.ReportStep("Копирование файлов дистрибутива в папку программы");
                        // Overwrites the installed files with those of the distribution; when both
                        // folders are the same, CopyDirectory does nothing and only registration
                        // follows.
                        CopyDirectory(programInfo.SetupDirectory, programInfo.InstallDirectory, true);
                        result = Register(programInfo, programInfo.InstallDirectory, programInfo.TargetGroup, progress);
                        break;
                    case SetupTaskEnum.Renew:
                    case SetupTaskEnum.Upgrading:
                        progress.ReportStep($"Применение обновления \"{parameters.RenewFile}\"");
                        // The update archive is extracted over the install folder with
                        // overwriting, so files it lacks keep their old content.
                        ZipFile.ExtractToDirectory(parameters.RenewFile, programInfo.InstallDirectory, true);
                        // The install folder, and the version that Register reads back, are
                        // written into the shared parameters for the later steps.
                        parameters.InstallDirectory = programInfo.InstallDirectory;
                        result = Register(programInfo, programInfo.InstallDirectory, programInfo.TargetGroup, progress);
                        parameters.ProgramVersionInstalled = result.ProgramVersion;
                        break;
                    case SetupTaskEnum.Remove:
                        progress.ReportStep("Удаление программы");
                        RemoveShortcut(programInfo);
                        // The shortcut is removed while TargetGroup still names its group; the
                        // whole folder is then deleted recursively, user files included.
                        Directory.Delete(programInfo.InstallDirectory, true);
                        InstalledPrograms.Remove(programInfo.ProgramId);
                        // With no install folder and no list entry left, the distribution's
                        // setup.ini is read again, and the result gets the default folder and
                        // group.
                        result = new InstallData(null, programInfo.SetupDirectory).GetProgramInfo();
                        break;
                    case SetupTaskEnum.Distrib:
                        progress.ReportStep($"Распаковка дистрибутива в \"{parameters.InstallDirectory}\"");
                        // Here MainFile is the archive to unpack; the unpacked folder is then read
                        // as a new distribution.
                        using (var archive = new MileRex.Model.Shared.External.SystemIOCompression.Compression.ZipArchive(File.OpenRead(programInfo.MainFile)))
                            archive.ExtractToDirectory(parameters.InstallDirectory, true);
                        result = new InstallData(null, parameters.InstallDirectory).GetProgramInfo();
                        break;
                }
            }
            catch (Exception e)
            {
                // Only the message is kept; result holds whatever was assigned before the throw.
                uiInteraction.ResultMessagesHandler.AddError(e.Message);
            }

            return new ExecutionSetupResults { Success = !uiInteraction.ResultMessagesHandler.ContainsErrors, ResultProgramInfo = result };
        }

        /// <summary>
        /// Copies the distribution into the chosen folder; a reinstall without keeping user files
        /// first deletes the old folder.
        /// </summary>
        private static SetupProgramInfo Install(SetupProgramInfo programInfo, ExecutionSetupParameters parameters, IProgressInteraction progress)
        {
            if (programInfo.IsProgramInstalled)
            {
                RemoveShortcut(programInfo);
                // Only a full reinstall without keeping user files deletes the old folder;
                // otherwise the distribution is copied over it.
                if (parameters.SetupTask == SetupTaskEnum.Installation && !parameters.SaveUserFiles)
                {
                    progress.ReportStep($"Удаление папки \"{programInfo.InstallDirectory}\"");
                    Directory.Delete(programInfo.InstallDirectory, true);
                }
            }

            progress.ReportStep($"Копирование файлов в \"{parameters.InstallDirectory}\"");
            CopyDirectory(programInfo.SetupDirectory, parameters.InstallDirectory, true);
            return Register(programInfo, parameters.InstallDirectory, parameters.TargetGroup, progress);
        }

        /// <summary>
        /// Records the program as its install folder now holds it and puts its shortcut into the
        /// group.
        /// </summary>
        private static SetupProgramInfo Register(SetupProgramInfo programInfo, string installDirectory, string group, IProgressInteraction progress)
        {
            progress.ReportStep("Регистрация программы");
            // InstallData looks for setup.ini in the install folder before the distribution, so
            // the version and main file recorded are those now on disk, for example after an
            // update.
            SetupProgramInfo installed = new InstallData(installDirectory, programInfo.SetupDirectory).GetProgramInfo();
            // Set explicitly, because GetProgramInfo fills these from the old list entry or from
            // defaults.
            installed.InstallDirectory = installDirectory;
            installed.TargetInstallDirectory = installDirectory;
            installed.TargetGroup = group;
            // The entry is saved before the shortcut is written, so a failure there still leaves
            // the program registered.
            InstalledPrograms.Save(installed);

            progress.ReportStep($"Создание ярлыка в группе \"{group}\"");
            string shortcutFileName = GetShortcutFileName(installed);
            Directory.CreateDirectory(Path.GetDirectoryName(shortcutFileName));
            File.WriteAllText(shortcutFileName, "[InternetShortcut]" + Environment.NewLine +
                "URL=" + new Uri(Path.Combine(installDirectory, installed.MainFile ?? string.Empty)).AbsoluteUri + Environment.NewLine);
            return installed;
        }

        /// <summary>
        /// Deletes the shortcut, and its group when nothing else is left in it; a missing group or
        /// shortcut leaves nothing to remove.
        /// </summary>
        private static void RemoveShortcut(SetupProgramInfo programInfo)
        {
            string shortcutFileName = GetShortcutFileName(programInfo);
            if (File.Exists(shortcutFileName))
                File.Delete(shortcutFileName);
            string group = Path.GetDirectoryName(shortcutFileName);
            // The group folder is deleted without recursion and only when empty, so other
            // shortcuts in it stay.
            if (Directory.Exists(group) && !Directory.EnumerateFileSystemEntries(group).Any())
                Directory.Delete(group);
        }

        /// <summary>
        /// The shortcut of the program in its group of the Start menu's Programs folder, or of
        /// ApplicationData where the system has no such folder.
        /// </summary>
        public static string GetShortcutFileName(SetupProgramInfo programInfo)
        {
            string programs = Environment.GetFolderPath(Environment.SpecialFolder.Programs);
            if (string.IsNullOrEmpty(programs))
                programs = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            return Path.Combine(programs, programInfo.TargetGroup, programInfo.ProgramName + ".url");
        }

        /// <summary>
        /// Copies every file of the source folder into the target one, keeping the subfolders;
        /// without overwrite only the missing files. A folder is not copied onto itself.
        /// </summary>
        internal static void CopyDirectory(string sourceDirectory, string targetDirectory, bool overwrite)
        {
            // Full paths are compared ignoring case, so C:\Dist and c:\DIST count as one folder
            // and no file is copied onto itself.
            if (string.Equals(Path.GetFullPath(sourceDirectory), Path.GetFullPath(targetDirectory), StringComparison.OrdinalIgnoreCase))
                return;
            foreach (string file in Directory.GetFiles(sourceDirectory, "*", SearchOption.AllDirectories))
            {
                // The path relative to the source keeps the subfolder layout; empty source
                // subfolders are not recreated.
                string targetFile = Path.Combine(targetDirectory, Path.GetRelativePath(sourceDirectory, file));
                Directory.CreateDirectory(Path.GetDirectoryName(targetFile));
                if (overwrite || !File.Exists(targetFile))
                    File.Copy(file, targetFile, true);
            }
        }
    }
}
