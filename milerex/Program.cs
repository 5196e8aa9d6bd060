/*
 * Sets up logging and localization, then hands the command-line arguments to the console starter,
 * whose tasks are run by an Executor that can open the WPF UI on its own thread. The process exit
 * code comes from the starter's result, or is 1 when an exception escapes.
 */
using MileRex;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Commands;
using MileRex.Model.Shared.Helpers;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.Tasks;
using MileRex.UI;
using MileRex.ViewModels;
using Ralvenor.Localization;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Interop;

internal class Program {
    private static void Main(string[] args) {
        int exitCode= 0;
        try {
            // Logging is set up first so that failures in later steps are recorded, with the log
            // named "milerex" in the setup log folder.
            NLogHelper.InitLogger(IOHelperShared.GetSetupLogFolder(), Path.GetFileNameWithoutExtension("milerex.exe"));

            Localizer.Instance.AddAssemblies([Assembly.Load(nameof(MileRex) + ".ViewModels"), Assembly.Load("Ralvenor.UI.Wpf")], [new KeyValuePair<string, string>(nameof(MileRex) + ".ViewModels", nameof(MileRex) + ".UI") ]);

            exitCode=new MileRexConsoleStarter(args).Run(task => new Executor().Execute(task, ( SetupProgramInfo setupProgramInfo,  SetupAutoRunDetails setupAutoRunDetails) => {
                var thread = new Thread(() => {
                    _ = new Starter().Start(setupProgramInfo, setupAutoRunDetails, null, IntPtr.Zero, out var _);
                });
                // WPF needs an STA thread, and Join blocks the task until the UI closes; the Start
                // result is discarded.
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = false;
                thread.Start();
                thread.Join();
            }));
            return;
        } catch (Exception e) {
            LogManager.GetCurrentClassLogger().Error(e);
            exitCode = 1;
            // The exception is rethrown after the exit code is set to 1, and the finally block
            // still runs.
            throw;
        } finally {
            // This runs on both the normal return and the rethrow, so the exit code is always
            // logged and applied, and NLog is shut down to flush its output.
            LogManager.GetCurrentClassLogger().Info($"ExitCode=\"{exitCode}\"");
            LogManager.Shutdown();
            Environment.ExitCode = exitCode;
        }
    }
}
