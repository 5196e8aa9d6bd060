/*
 * Entry point of setup: prepares encodings, localization, language and logging, then parses the
 * command line. With /UNPACK_TARGET it finds a self-extracting .exe or .zip archive and reads
 * product data from its setup.ini. It hands that data to Starter on a separate STA thread and, on
 * success, runs MileRexRunner against the unpacked setup folder. Without /UNPACK_TARGET,
 * MileRexRunner runs directly on the given arguments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Helpers;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.WinApi;
using MileRex.UI;
using MileRex.ViewModels.ModelInteraction;
using Ralvenor.Exceptions.Setup;
using Ralvenor.Localization;
using NLog;
using Task = System.Threading.Tasks.Task;

namespace Setup
{
    class Program
    {
        static void Main(string[] args)
        {
            // Registers the code-page provider so Encoding.GetEncoding(1251) works on .NET Core;
            // setup.ini is later read with that code page, and the result of this call is
            // discarded.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Encoding.GetEncoding(1251);

            // Localizer receives the assemblies holding resources, plus a pair mapping
            // MileRex.ViewModels to MileRex.UI.
            Localizer.Instance.AddAssemblies(new[]
            {
                System.Reflection.Assembly.Load("MileRex.ViewModels"),
                System.Reflection.Assembly.Load("MileRex.Model.Shared"),
                System.Reflection.Assembly.Load("Distrib.Model.Common"),
                System.Reflection.Assembly.Load("MileRex.Model"),
                System.Reflection.Assembly.Load("Ralvenor.UI.Common"),
                System.Reflection.Assembly.Load("Ralvenor.Exceptions"),
                System.Reflection.Assembly.Load("Setup"),
                System.Reflection.Assembly.Load("Ralvenor.UI.Wpf")
            }, new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("MileRex.ViewModels", "MileRex.UI")
            });
            LanguageSelectorHelper.SelectLanguage(false);
            // The log file is named "setup", from "setup.exe" without its extension, inside the
            // setup log folder.
            NLogHelper.InitLogger(IOHelperShared.GetSetupLogFolder(), Path.GetFileNameWithoutExtension("setup.exe"));
            var logger = LogManager.GetCurrentClassLogger();
            logger.Info("Running command: " + string.Join(' ', args));

            MsgBoxHelper msgBoxHelper = new MsgBoxHelper(logger);
            Command command = new Command(args);

            // /STARTUP_CONT, or the current directory when it is blank, is turned into UNC form if
            // it is a network path; it is the folder searched for archives.
            string startUpCont = CmdHelper.CorrectParamFromDelphi(command.GetArgValue(Command.ArgumentNameStartupCont));
            if (string.IsNullOrWhiteSpace(startUpCont))
                startUpCont = IOHelperShared.GetCurrentDirectory();

            if (IOHelperShared.IsNetworkPath(startUpCont))
                startUpCont = MappedDriveResolver.ResolveToUNC(startUpCont);

            if (command.ArgExists(Command.ArgumentNameUnpackTarget)) // самораспаковывающийся установщик
            {
                string targetFile = CmdHelper.CorrectParamFromDelphi(command.GetArgValue(Command.ArgumentNameUnpackTarget));
                if (!string.IsNullOrWhiteSpace(targetFile) && IOHelperShared.IsNetworkPath(targetFile))
                    targetFile = MappedDriveResolver.ResolveToUNC(targetFile);

                // Without an explicit target, the first .exe in that folder is used, then the
                // first .zip; GetArchive returns an empty string when nothing matches.
                if (string.IsNullOrEmpty(targetFile))
                    targetFile = GetArchive(".exe", startUpCont);

                if (string.IsNullOrEmpty(targetFile))
                    targetFile = GetArchive(".zip", startUpCont);

                // With no archive found the error is shown and setup ends without unpacking.
                if (string.IsNullOrEmpty(targetFile))
                {
                    msgBoxHelper.ShowErrorMessageBox(new ArchiveNotFoundException().Message);
                    return;
                }

                // The unpack work runs on a foreground STA thread, so the process stays alive
                // until that thread ends after Main returns; the exit message below may be logged
                // before the thread finishes.
                Thread thread = new Thread(() =>
                {
                    SetupProgramInfo programInfo = GetSetupProgramInfo(targetFile);

                    Starter starter = new Starter();
                    starter.Start(programInfo, new SetupAutoRunDetails(), null, IntPtr.Zero, out ExecutionSetupResults executionSetupResults);

                    if (executionSetupResults.Success)
                    {
                        string productSetupFileName = IOHelperShared.ExcludeTrailingPathDelimiter(executionSetupResults.ResultProgramInfo.SetupDirectory);
                        // The new Command holds only /STARTUP_CONT and /DELSOURCE, both ignored by
                        // IsRenewCommand, and no /STARTUP. MileRexRunner therefore copies or
                        // extracts milerex.exe from the unpacked SetupDirectory.
                        var mileRexRunner = new MileRexRunner(new Command(new[] { $"/STARTUP_CONT=\"{productSetupFileName}\"", Command.ArgumentNameDelSource }), msgBoxHelper);
                        mileRexRunner.Run();
                    }
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = false;
                thread.Start();
            }
            else
            {
                MileRexRunner mileRexRunner = new MileRexRunner(command, msgBoxHelper);
                mileRexRunner.Run();
            }

            logger.Info("Выход из приложения setup.exe");
        }

        /// <summary>
        /// Checks only the top level of curDir, comparing extensions case-insensitively, so
        /// "Product.EXE" matches ".exe"; the first match in Directory.GetFiles order is returned.
        /// </summary>
        static string GetArchive(string ext, string curDir)
        {
            string[] exeZipFilesInDir = Directory.GetFiles(curDir);

            foreach (string exeZipFileInDir in exeZipFilesInDir)
            {
                if (string.Equals(Path.GetExtension(exeZipFileInDir), ext, StringComparison.InvariantCultureIgnoreCase))
                    return exeZipFileInDir;
            }

            return string.Empty;
        }

        /// <summary>
        /// Extracts setup.ini into the current directory and fills the info from it. Key Product1
        /// of [Products] gives ProgramId; the section named by that id gives ProductName1 as
        /// ProgramNameRu, Version, and Tmpl as RenewMask; section $00000409 gives ProgramNameEng.
        /// If extraction fails, only MainFile is set.
        /// </summary>
        static SetupProgramInfo GetSetupProgramInfo(string targetFile)
        {
            SetupProgramInfo setupProgramInfo = new SetupProgramInfo { MainFile = targetFile };
            string destinationPath = IOHelperShared.GetCurrentDirectory();
            if (ArchiveHelper.ExtractFileNew(targetFile, "setup.ini", destinationPath, out _, true))
            {
                IniParser.Model.IniData data = new IniParser.Parser.IniDataParser().Parse(File.ReadAllText(Path.Combine(destinationPath, "setup.ini"), Encoding.GetEncoding(1251)));

                if (data.Sections.ContainsSection("Products"))
                {
                    var productsSection = data.Sections["Products"];
                    if (productsSection.ContainsKey("Product1"))
                    {
                        setupProgramInfo.ProgramId = productsSection["Product1"];

                        if (data.Sections.ContainsSection(setupProgramInfo.ProgramId))
                        {
                            var product1Section = data.Sections[setupProgramInfo.ProgramId];
                            setupProgramInfo.ProgramNameRu = product1Section["ProductName1"];
                            setupProgramInfo.ProgramVersion = product1Section["Version"];
                            setupProgramInfo.RenewMask = product1Section["Tmpl"];
                        }
                    }
                }

                if (data.Sections.ContainsSection("$00000409"))
                {
                    var section = data.Sections["$00000409"];
                    if (section.ContainsKey("ProductName1"))
                    {
                        setupProgramInfo.ProgramNameEng = section["ProductName1"];
                    }
                }
            }
            return setupProgramInfo;
        }
    }
}
