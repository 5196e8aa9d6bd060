/*
 * Launches the engine executable for setup in one of three ways. With /STARTUP it runs milerex.exe
 * from the current directory with the caller's arguments. Otherwise it stages a copy in the setup
 * temp folder. If the only argument is an update file, it finds the installed program and passes
 * /UPGRADE; if not, it copies or unzips milerex.exe from the /STARTUP_CONT folder. SetPermLevel
 * gives the staged copy an external manifest that sets its requested elevation, and the copy may
 * be swapped for a copy of the running setup process before launch. Errors reach the user through
 * MsgBoxHelper and the shared NLog logger.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Helpers;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.External.SystemIOCompression.Compression;
using MileRex.Model.Shared.WinApi;
using Ralvenor.Exceptions.Setup;
using NLog;
using Task = System.Threading.Tasks.Task;

namespace Setup
{
    /// <summary>
    /// Finds milerex.exe, copies or extracts it into the setup temp folder, writes its elevation
    /// manifest and starts it.
    /// </summary>
    internal class MileRexRunner
    {
        /// <summary>
        /// Parsed arguments, read by Run and IsRenewCommand and never changed here.
        /// </summary>
        private readonly Command _command;
        private readonly MsgBoxHelper _msgBoxHelper;

        public MileRexRunner(Command command, MsgBoxHelper msgBoxHelper)
        {
            _command = command;
            _msgBoxHelper = msgBoxHelper;
        }

        public void Run()
        {
            string startupArgs = string.Empty;
            string mileRexFileName = string.Empty;
            string startUpPath = string.Empty;
            // Local function: any /ASINVOKER or /CHECK argument keeps the staged copy at its
            // embedded manifest level instead of raising it.
            bool AsInvoker() => _command.ArgExists(Command.ArgumentNameAsInvoker) || _command.ArgExists(Command.ArgumentNameCheck);

            bool doWait = false;

            // Both values pass through CorrectParamFromDelphi before use; an empty or whitespace
            // /STARTUP_CONT falls back to the current directory.
            string startUp = CmdHelper.CorrectParamFromDelphi(_command.GetArgValue(Command.ArgumentNameStartup));
            string startUpCont = CmdHelper.CorrectParamFromDelphi(_command.GetArgValue(Command.ArgumentNameStartupCont));
            if (string.IsNullOrWhiteSpace(startUpCont))
                startUpCont = IOHelperShared.GetCurrentDirectory();

            // A non-empty /STARTUP runs the executable in place from the current directory: no
            // copy, manifest or renew check happens, and the caller's arguments are forwarded
            // without /STARTEDEVENT.
            if (!string.IsNullOrEmpty(startUp))
            {
                mileRexFileName = Path.Combine(IOHelperShared.GetCurrentDirectory(), "milerex.exe");
                startupArgs = _command.GetArgString();
            }
            else
            {
                // From here on the executable runs from the setup temp folder, which is created if
                // missing.
                string tempDir = IOHelperShared.GetSetupTempDirectory();
                startUp = startUpCont;
                Directory.CreateDirectory(tempDir);
                mileRexFileName = Path.Combine(tempDir, "milerex.exe");

                if (IsRenewCommand(out string renewFileName))
                {
                    if (IOHelperShared.IsNetworkPath(renewFileName))
                        renewFileName = MappedDriveResolver.ResolveToUNC(renewFileName);

                    // A missing update file is looked for under its bare file name in the
                    // /STARTUP_CONT folder.
                    if (!File.Exists(renewFileName))
                        renewFileName = Path.Combine(startUpCont, Path.GetFileName(renewFileName));

                    // The searcher reports through the log and message-box callbacks, so a failed
                    // search just ends Run; on success startUpPath holds the found program's
                    // folder.
                    if (!ProgramSearcher.FindProgramInRalvenorIniByRenew(Path.GetFileName(renewFileName), out startUpPath, (m) => _logger.Info(m), (m) => ShowErrorMessageBox(m)))
                        return;

                    string src = Path.Combine(startUpPath, "milerex.exe");
                    if (!File.Exists(src))
                    {
                        ShowErrorMessageBox(new SetupFileNotFoundSetupException("milerex.exe").Message);
                        return;
                    }

                    // Overwrites any copy left in the temp folder by an earlier run.
                    File.Copy(src, mileRexFileName, true);

                    // Renew mode replaces the caller's arguments entirely with /UPGRADE and the
                    // full update-file path.
                    startupArgs = $" /UPGRADE /RNW=\"{Path.GetFullPath(renewFileName)}\"";
                    startUp = startUpPath;
                }
                else
                {
                    if (IOHelperShared.IsNetworkPath(startUp))
                        startUp = MappedDriveResolver.ResolveToUNC(startUp);


                    startUpPath = startUp;
                    string src = Path.Combine(startUpPath, "milerex.exe");
                    if (File.Exists(src))
                    {
                        File.Copy(src, mileRexFileName, true);
                    }
                    else // распаковка из архива
                    {
                        // Without a loose milerex.exe, only that entry is extracted from
                        // milerex.zip in the same folder into the temp folder; success is judged
                        // by the file existing afterwards, not by the extract call.
                        src = Path.Combine(startUpPath, "milerex.zip");
                        if (File.Exists(src))
                        {
                            ArchiveHelper.ExtractFileNew(src, "milerex.exe", Path.GetDirectoryName(mileRexFileName), out ZipArchive _,true);
                        }

                        if (!File.Exists(mileRexFileName))
                        {
                            ShowErrorMessageBox(new SetupFileNotFoundSetupException("milerex.exe").Message);
                            return;
                        }
                    }

                    startupArgs = _command.GetArgString();
                }
                // Trailing separators are stripped from both values; in both sub-branches startUp
                // and startUpPath are equal at this point, so /STARTUP and /STARTUP_ORIGINAL carry
                // the same folder.
                startupArgs += $" /STARTUP=\"{IOHelperShared.ExcludeTrailingPathDelimiter(startUpPath)}\" /STARTUP_ORIGINAL=\"{IOHelperShared.ExcludeTrailingPathDelimiter(startUp)}\"";


                // Called with no level, SetPermLevel writes the embedded manifest out unchanged.
                if (AsInvoker())
                {
                    SetPermLevel(mileRexFileName);
                }
                else
                {
                    // An InstCfg.ini in the source folder selects highestAvailable over
                    // requireAdministrator. It also makes the launch target a copy of the running
                    // setup process named setup.exe in the temp folder, started with the same
                    // arguments; the manifest written just before stays next to milerex.exe.
                    bool hasRightToInst = File.Exists(Path.Combine(startUpPath, "InstCfg.ini"));
                    SetPermLevel(mileRexFileName, hasRightToInst ? "highestAvailable" : "requireAdministrator");
                    if (hasRightToInst)
                    {
                        mileRexFileName = Path.Combine(Path.GetDirectoryName(mileRexFileName), "setup.exe");
                        File.Copy(IOHelperShared.GetCurrentProcessFileName(), mileRexFileName, true);
                    }
                }
            }

            try
            {
                _logger.Info($"Запуск \"{mileRexFileName}\" с параметрами \"{startupArgs}\". doWait=\"{doWait}\"");

                // установка milerex
                if (CmdHelper.RunCmd(mileRexFileName, startupArgs, doWait, false, true, false, Path.GetDirectoryName(mileRexFileName)) != 0)
                {
                    // A non-zero result from RunCmd is reported as a start error for milerex.exe.
                    ShowErrorMessageBox(new ErrorOnStartException("milerex.exe").Message);
                }
            }
            catch (Exception e)
            {
                // Logs the exception and shows its message.
                _msgBoxHelper.ShowErrorMessageBoxEx(e);
            }
        }

        /// <summary>
        /// Treats the call as a renew only when exactly one argument remains after ignoring
        /// /NCHECKPREREQ, /STARTUP_CONT and /DELSOURCE in any case, and the extension of its name
        /// starts with ".up" (case-sensitive). Example: "prod.upd" plus /DELSOURCE gives 2 - 1 = 1
        /// with extension ".upd", so it returns true; adding /LANGUAGE=ru leaves two candidates and
        /// it returns false.
        /// </summary>
        private bool IsRenewCommand(out string renewFileName)
        {
            renewFileName = string.Empty;
            KeyValuePair<string, string> lastSuitableArg = new KeyValuePair<string, string>();
            int checkCount = 0;
            HashSet<string> argsRestricted = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                Command.ArgumentNameNCheckPreReq,
                Command.ArgumentNameStartupCont,
                Command.ArgumentNameDelSource
            };
            for (int i = 0; i < _command.ArgCount; i++)
            {
                KeyValuePair<string, string> arg = _command.GetArgumentByNum(i);
                if (argsRestricted.Contains(arg.Key))
                    checkCount++;
                else
                    lastSuitableArg = arg;
            }

            if (_command.ArgCount - checkCount == 1)
            {
                if ((Path.GetExtension(lastSuitableArg.Key) ?? string.Empty).StartsWith(".up"))
                {
                    renewFileName = lastSuitableArg.Key;
                }
            }

            return !string.IsNullOrEmpty(renewFileName);
        }

        /// <summary>
        /// Установка типа запрашиваемого уровня доступа для приложения. Манифестный способ.
        /// </summary>
        /// <param name="mileRexFileName">Путь к файлу</param>
        /// <param name="permLevel">Уровень допуска для выполнения приложения. Если не указан, то реально ничего не меняется</param>
        internal static void SetPermLevel(string mileRexFileName, string permLevel = "")
        {
            _logger.Info($"Извлечение манифеста из файла \"{mileRexFileName}\". Установка уровня пермиссий \"{permLevel}\"");

            // The file is loaded as a data file only, so none of its code runs. A failure at any
            // step (no module, no resource, zero size, no data or empty text) skips writing
            // without error, and FreeLibrary runs whenever loading succeeded.
            IntPtr module = Kernel32.LoadLibraryEx(mileRexFileName, IntPtr.Zero, Kernel32.LoadLibraryFlags.LOAD_LIBRARY_AS_DATAFILE);
            if (module != IntPtr.Zero)
            {
                try
                {
                    // Resource "#1" of type 24 is what the following logs treat as the manifest.
                    IntPtr resourceInfo = Kernel32.FindResource(module, "#1", 24U);
                    if (resourceInfo != IntPtr.Zero)
                    {
                        _logger.Info($"Манифест найден.");

                        int sizeOfResource = Kernel32.SizeofResource(module, resourceInfo);
                        if (sizeOfResource > 0)
                        {
                            IntPtr resourceData = Kernel32.LoadResource(module, resourceInfo);
                            if (resourceData != IntPtr.Zero)
                            {
                                _logger.Info("Манифест загружен.");

                                string manifest = "";
                                try
                                {
                                    IntPtr data = Kernel32.LockResource(resourceData);
                                    byte[] buffer = new byte[sizeOfResource];
                                    Marshal.Copy(data, buffer, 0, sizeOfResource);
                                    // The raw bytes are decoded as UTF-8 text; the resource is
                                    // freed even if copying throws.
                                    manifest = Encoding.UTF8.GetString(buffer);
                                    _logger.Info($"Манифест преобразован в строковый вид.");
                                }
                                finally
                                {
                                    Kernel32.FreeResource(resourceData);
                                }
                                if (!string.IsNullOrEmpty(manifest))
                                {
                                    // Every occurrence of "asInvoker" is replaced, and a manifest
                                    // without that text is written unchanged. The result goes to
                                    // the executable path plus ".manifest", overwriting any older
                                    // file.
                                    if (!string.IsNullOrEmpty(permLevel))
                                        manifest = manifest.Replace("asInvoker", permLevel);

                                    string manifestFileName = mileRexFileName + ".manifest";
                                    _logger.Info("Сохранение манифеста в файл \"" + manifestFileName + "\"");
                                    File.WriteAllText(manifestFileName, manifest);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    Kernel32.FreeLibrary(module);
                }
            }
        }

        #region functions

        /// <summary>
        /// Static so the static SetPermLevel can log; shared by all instances.
        /// </summary>
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Routes local errors to MsgBoxHelper, which logs and shows them.
        /// </summary>
        private void ShowErrorMessageBox(string m)
        {
            _msgBoxHelper.ShowErrorMessageBox(m);
        }

        #endregion
    }
}
